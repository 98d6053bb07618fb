/*
 * Slides two doors open along their forward axes and back to their start positions, with an
 * optional delay and sound. Start records the shut positions and each door's collider. Every
 * Activate or Deactivate stops the running slide and starts a new one from wherever the doors are.
 * Both doors are solid while moving; at the end they become triggers only if they opened.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class TrainDoors : TriggeredEvent
{
	public Transform doorA;
	public Transform doorB;
	
	public string openSoundID = "traindooropen";
	public string closeSoundID = "traindooropen";
	
	public float openTime = 0.5f;
	public float shiftDistance = 2;
	
	public float openAfterSecs;
	
	private Vector3 origPosA;
	private Vector3 origPosB;
	private ManagedClip openSound;
	private ManagedClip closeSound;
	private List<Collider> colliders;
	
	
	void Start()
	{
		origPosA = doorA.position;
		origPosB = doorB.position;
		openSound = ManagedAudio.GetClip(openSoundID);
		closeSound = ManagedAudio.GetClip(closeSoundID);
		colliders = new List<Collider>();
		colliders.Add(doorA.gameObject.GetComponentInChildren<Collider>());
		colliders.Add(doorB.gameObject.GetComponentInChildren<Collider>());
	}
	
	public override void Activate ()
	{
		// The targets are computed from the shut positions, so repeated Activate calls open the
		// doors no further.
		Vector3 targetA = origPosA + doorA.forward * shiftDistance;
		Vector3 targetB = origPosB + doorB.forward * shiftDistance;
		// Stops any slide in progress, so the new one starts from the doors' current positions.
		StopAllCoroutines();
		StartCoroutine(SlideDoors (targetA, targetB, true));
	}
	
	public override void Deactivate ()
	{
		StopAllCoroutines();
		StartCoroutine(SlideDoors (origPosA, origPosB, false));
	}
	
	private void SetPassable(bool pass)
	{
		foreach (Collider col in colliders) {
			col.isTrigger = pass;
		}
	}
	
	IEnumerator SlideDoors (Vector3 targetA, Vector3 targetB, bool opening)
	{
		yield return new WaitForSeconds(openAfterSecs);
		
		// Only opening plays a sound, and closeSound stands in when openSound is null.
		if (opening) {
			if (openSound != null) openSound.PlayOnce(gameObject);
			else if (closeSound != null) closeSound.PlayOnce(gameObject);
		}

		// Both doors block while moving.
		SetPassable(false);
		Timer timer = new Timer(openTime);
		Vector3 srcA = doorA.position;
		Vector3 srcB = doorB.position;
		
		while (timer) {
			doorA.position = Vector3.Lerp(srcA, targetA, timer.progress); 
			doorB.position = Vector3.Lerp(srcB, targetB, timer.progress); 
			yield return null;
		}
		// Opened doors become triggers; closed doors stay solid.
		SetPassable(opening);
	}
}
