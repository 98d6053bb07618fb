/*
 * Runs the train departure sequence. Activate freezes the player and starts the train; three
 * seconds later it places the player at playerPos and cuts to camScript. After five more seconds a
 * second coroutine fades out, moves and reparents the player to newPlayerPos, and switches cameras
 * and settings. It then fades in, cross-fades back to the saved camera and restores control,
 * sounds and train shake. The references used throughout are looked up in Start.
 */
using UnityEngine;
using System.Collections;

public class StartTrain : TriggeredEvent
{
	public Train train;
	public CameraScript camScript;
	public CameraScript positionB;
	public TriggeredEvent newCameraSettings;
	public Transform playerPos;
	public Transform newPlayerPos;
	public GameObject disableAfterFade;
	
	private CameraControl ctrl;
	private CameraScript cur;
	private GameObject player;
	private PlayerControl pc;
	private CharacterSounds sounds;
	private TrainCameraShake trainShake;
	
	void Start()
	{
		ctrl = GameObject.FindWithTag("CameraSystem").GetComponent<CameraControl>();
		player = GameObject.FindWithTag ("Player");
		pc = player.GetComponent<PlayerControl>();
		trainShake = train.GetComponentInChildren<TrainCameraShake>();
	}
	
	public override void Activate()
	{
		StartCoroutine ("ActivateMe");
	}
	
	IEnumerator ActivateMe ()
	{
		pc.allowControl = false;

		train.StartMoving();
 
		yield return new WaitForSeconds(3f);
		// Cloth is off while the player is moved and comes back on after the camera cut.
		if (pc.cloth) pc.cloth.enabled = false;
		sounds = player.GetComponentInChildren<CharacterSounds>();
		sounds.soundsEnabled = false;
		player.transform.position = playerPos.position;
		player.transform.forward = playerPos.forward;
		// The saved camera is the one the final cross-fade returns to.
		cur = ctrl.currentScript;
		// Run separately so the drive-by sound plays 1.5 seconds later without delaying the
		// sequence.
		StartCoroutine("PlayTrainSound");
		ctrl.HardSwitchTo(camScript);
 		if (pc.cloth) pc.cloth.enabled = true;
		yield return new WaitForSeconds(5f);
		StartCoroutine("FadeOutAndGo");
	}
	
	IEnumerator PlayTrainSound ()
	{
		yield return new WaitForSeconds(1.5f);
		ManagedAudio.GetClip ("train_driveby").PlayOnce();
	}
	
	IEnumerator FadeOutAndGo()
	{
		yield return Fader.FadeOut(1.0f);
		if (pc.cloth) pc.cloth.enabled = false;
		yield return new WaitForSeconds(0.3f);
		ctrl.HardSwitchTo(positionB);
		player.transform.position = newPlayerPos.position;
		player.transform.forward = newPlayerPos.forward;
		// Parenting to newPlayerPos's parent makes the player move with that transform from now
		// on.
		player.transform.parent = newPlayerPos.parent;
		disableAfterFade.SetActiveRecursively(false);
		newCameraSettings.Activate();
		// Not awaited, so the camera cross-fade begins half a second into the one-second fade-in.
		Fader.FadeIn(1.0f);
		yield return new WaitForSeconds(0.5f);
		yield return ctrl.CrossFadeTo(cur, 2f, EasingType.easeOut);
		if (pc.cloth) pc.cloth.enabled = true;
		trainShake.shakeEnabled = true;
		pc.allowControl = true;
		sounds.soundsEnabled = true;
		yield return new WaitForSeconds(2f);
	}

	public override void Deactivate ()
	{
		// Don't care.
	}
}
