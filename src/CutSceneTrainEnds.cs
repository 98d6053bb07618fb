/*
 * Plays a scripted ending when activated. The player is frozen and placed at playerPos, and the
 * camera cuts to camScript, then cross-fades to newCameraPosition. Two door transforms then slide
 * apart while narrowing, and after a pause the scene named nextLevel is loaded with a fade.
 * Everything runs in one coroutine started by Activate, so each step waits for the one before it
 * across frames.
 */
using UnityEngine;
using System.Collections;

public class CutSceneTrainEnds : TriggeredEvent
{
    public Train train;
	public CameraScript camScript;
	public CameraScript newCameraPosition;
	public Transform playerPos;
	
	public TriggerForceField forceField;

	public Transform doorA;
	public Transform doorB;

	public string hatchOpenSound;
	public string nextLevel;
	
	private CameraControl ctrl;
	private CameraScript cur;
	private GameObject player;
	private PlayerControl pc;
	
	public float moveDistance = 1f;
	public float moveTime = 0.75f;
	
	public override void Activate()
	{
		StartCoroutine ("Operate");
	}

	IEnumerator Operate ()
	{
		ctrl = GameObject.FindWithTag("CameraSystem").GetComponent<CameraControl>();
		player = GameObject.FindWithTag ("Player");
		pc = player.GetComponent<PlayerControl>();
		pc.allowControl = false;
		// Cloth is off for the frame in which the player is moved and is switched back on after
		// the yield below.
		if (pc.cloth) pc.cloth.enabled = false;
		player.transform.position = playerPos.position;
		player.transform.forward = playerPos.forward;
		yield return null;
		if (pc.cloth) pc.cloth.enabled = true;
		forceField.Deactivate();
		ctrl.HardSwitchTo(camScript);
		yield return new WaitForSeconds(1.0f);
		yield return ctrl.CrossFadeTo(newCameraPosition, 2f);
		yield return new WaitForSeconds(1.0f);
		
		Timer timer = new Timer(moveTime);
		Vector3 startA = doorA.localPosition;
		Vector3 startB = doorB.localPosition;
		// The doors move in opposite directions along local x. With moveDistance 1, door A ends 1
		// unit left of its start and door B 1 unit right.
		Vector3 destA = doorA.localPosition - Vector3.right * moveDistance;
		Vector3 destB = doorB.localPosition + Vector3.right * moveDistance;
		Vector3 startScaleA = doorA.localScale;
		Vector3 startScaleB = doorB.localScale;
		// Only the x scale halves, so both doors narrow to half width over moveTime while they
		// slide.
		Vector3 destScaleA = new Vector3(startScaleA.x*0.5f, startScaleA.y, startScaleA.z);
		Vector3 destScaleB = new Vector3(startScaleB.x*0.5f, startScaleB.y, startScaleB.z);
		
		ManagedAudio.GetClip(hatchOpenSound).PlayOnce(doorA.gameObject);
		while (timer) {
			doorA.localPosition = Vector3.Lerp(startA, destA, timer.progress);
			doorB.localPosition = Vector3.Lerp(startB, destB, timer.progress);
			doorA.localScale = Vector3.Lerp(startScaleA, destScaleA, timer.progress);
			doorB.localScale = Vector3.Lerp(startScaleB, destScaleB, timer.progress);
			yield return null;
		}
		yield return new WaitForSeconds(1.0f);
		SceneLoader.FadeAndLoadScene(nextLevel);
	}
	
	public override void Deactivate ()
	{
		// Don't care.
	}
}
