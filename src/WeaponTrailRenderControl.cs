/*
 * Coordinates the weapon's trail renderers, slash effects and hit flashes found among its
 * children. At start it records each trail's material and each slash's strike prefab, and it
 * points all of them at the weapon's parent transform. A coroutine re-points them whenever the
 * weapon is reparented. Callers start and stop all trails together and can swap every trail and
 * slash to the alternate look and back.
 */
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

public class WeaponTrailRenderControl : MonoBehaviour {
	private List<WeaponTrailRenderer> rens;
	private List<WeaponSlashEffect> slashes;
	private List<PlayerHitFlash> flashes;
	
	private List<Material> normalMats;
	private List<GameObject> normalFlashes;
	
	public Material alternateTrailMaterial;
	public GameObject alternateHitFlash;
	
	private Transform lastParent;
	// Use this for initialization
	void Start () {
		// Children are gathered only here, so components added later are not controlled.
		rens = new List<WeaponTrailRenderer>(GetComponentsInChildren<WeaponTrailRenderer>());
		flashes = new List<PlayerHitFlash>(GetComponentsInChildren<PlayerHitFlash>());
		slashes = new List<WeaponSlashEffect>(GetComponentsInChildren<WeaponSlashEffect>());
		
		// normalMats and normalFlashes line up with rens and slashes by index, which
		// SwapToNormalMaterial relies on.
		normalMats = new List<Material>(rens.Count);
		normalFlashes = new List<GameObject>(slashes.Count);
		
		lastParent = transform.parent;
		for(int i=0; i<rens.Count; i++){
			normalMats.Add(rens[i].material);
			rens[i].reference = lastParent;
		}
		
		for(int i=0; i<flashes.Count; i++){
			flashes[i].reference = lastParent;
		}
		
		for(int i=0; i<slashes.Count; i++){
			normalFlashes.Add(slashes[i].strikePrefab);
			slashes[i].reference = lastParent;
		}
		
		StartCoroutine("CheckParent");
	}
	
	IEnumerator CheckParent(){
		while(true){
			// The parent is polled every frame, so a reparent is picked up within one frame.
			if(transform.parent != lastParent){
				lastParent = transform.parent;
				for(int i=0; i<rens.Count; i++){
					rens[i].reference = lastParent;
				}
				
				for(int i=0; i<flashes.Count; i++){
					flashes[i].reference = lastParent;
				}
				
				for(int i=0; i<slashes.Count; i++){
					slashes[i].reference = lastParent;
				}
			}
			
			yield return null;
		}
	}
	
	public void StartTrailRender(){
		foreach(WeaponTrailRenderer wtr in rens){
			wtr.StartAttack();
		}
	}
	
	public void StopTrailRender(){
		foreach(WeaponTrailRenderer wtr in rens){
			wtr.StopAttack();
		}
	}
	
	public void SwapToAlternateMaterial(){
		if(alternateTrailMaterial){
			for(int i=0; i<rens.Count; i++){
				rens[i].material = alternateTrailMaterial;
			}
		}
		
		if(alternateHitFlash){
			for(int i=0; i<slashes.Count; i++){
				slashes[i].strikePrefab = alternateHitFlash;
			}
		}
	}
	
	public void SwapToNormalMaterial(){
		// Restores only what the swap changed, because it checks the same fields as
		// SwapToAlternateMaterial.
		if(alternateTrailMaterial){
			for(int i=0; i<rens.Count; i++){
				rens[i].material = normalMats[i];
			}
		}
		
		if(alternateHitFlash){
			for(int i=0; i<slashes.Count; i++){
				slashes[i].strikePrefab = normalFlashes[i];
			}
		}
	}
}
