/*
 * At level start this waits for initialization and takes control from the player. On activation it
 * cuts to camScript and makes the roof collider a trigger for two seconds. It then cross-fades
 * back to the earlier camera and returns control.
 */
using UnityEngine;
using System.Collections;

public class CutSceneTrainInterior : TriggeredEvent
{
	public CameraScript camScript;
	public Collider roof;
	
	private CameraControl ctrl;
	private CameraScript cur;
	private GameObject player;
	private PlayerControl pc;
	
	IEnumerator Start()
	{
		yield return LevelInitialization.WaitUntilReady();
		ctrl = GameObject.FindWithTag("CameraSystem").GetComponent<CameraControl>();
		player = GameObject.FindWithTag("Player");
		pc = player.GetComponent<PlayerControl>();
		pc.allowControl = false;
	}

	public override void Activate()
	{
		StartCoroutine ("Operate");
	}

	IEnumerator Operate ()
	{
		yield return null;
		// Remembered so the cross-fade at the end returns to the view active before the cut.
		cur = ctrl.currentScript;
		ctrl.HardSwitchTo(camScript);
		yield return new WaitForSeconds(0.2f);
		roof.isTrigger = true;
		yield return new WaitForSeconds(2.0f);
		roof.isTrigger = false;
		ctrl.CrossFadeTo(cur, 1f);
		pc.enabled = true;
		pc.allowControl = true;
	}

	public override void Deactivate ()
	{
		// Don't care.
	}
}
