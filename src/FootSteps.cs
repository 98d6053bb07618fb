/*
 * Plays surface-dependent footstep sounds and impact effects, choosing a SoundSet by the surface
 * tag reported by a SurfaceTagGetter in the parents. The surface lookup happens one frame after
 * start. The matching set is cached and searched again only when the tag changes. Footsteps can be
 * switched off and on, and a separate helper shakes the camera by an amount scaled to distance.
 */
using UnityEngine;
using System.Collections.Generic;
using System.Collections;

public class FootSteps : MonoBehaviour {
	
	public GameObject stepDustPrefab;
	
	SurfaceTagGetter surface;
	
	public List<SoundSet> soundSets = new List<SoundSet>(2);
	
	SoundSet currentSoundSet;
	string currentSurfaceTag;
	
	bool allowFootsteps = true;
	
	// Use this for initialization
	IEnumerator Start () {
		yield return null;
		surface = transform.GetComponentInParents<SurfaceTagGetter>();
		currentSurfaceTag = surface.currentSurfaceTag;
		GetSoundSet( currentSurfaceTag );
	}
	
	void ShakeCamera(){
		GameObject cameraObject = GameObject.FindGameObjectWithTag("CameraSystem");
		CameraShaker shaker = cameraObject.GetComponent<CameraShaker>();
		float distance = Vector3.Distance( Camera.main.transform.position, transform.position );
		float maxDistance = 20;
		float power = maxDistance / distance;
		power *= 0.5f;
		// The power works out to 10 divided by distance and is then clamped, so anything closer
		// than 2000 units gives the 0.005 maximum.
		power = Mathf.Clamp(power, 0.0005f, 0.005f);
		shaker.Shake( power );
	}
	
	void DisableFootsteps(){
		allowFootsteps = false;
	}
	void EnableFootsteps(){
		allowFootsteps = true;
	}
	
	public void PlayFootstep(){
		
		//special case for no footsteps at all
		if(soundSets.Count == 0 || !allowFootsteps) return;
		
		string tag = surface.currentSurfaceTag;
		//hack out the NotGrounded to ignore
		if(tag=="notgrounded"){
			return;
		}
		//find the correct soundSet for the tag
		if(tag != currentSurfaceTag)
			GetSoundSet( tag );
		if(currentSoundSet.impactPrefab != null)
			Instantiate(currentSoundSet.impactPrefab, transform.position, transform.rotation);
		
		currentSurfaceTag = tag;
		
		string footstep = currentSoundSet.soundIDs.PickRandom();
		try{
			ManagedAudio.GetClip( footstep ).PlayOnce(gameObject);
		}catch{
			DoNothing();
		}
	}
	void DoNothing(){}
	
	void GetSoundSet(string tag){
		foreach(SoundSet set in soundSets){
			if(set.surfaceTag == tag){
				currentSoundSet = set;
				return;
			}
		}
		// Unmatched tags fall back to the first set, so soundSets must not be empty when this
		// runs.
		currentSoundSet = soundSets[0];//fall back on default sound
	}
}
