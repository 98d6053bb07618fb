/*
 * Opens a pair of doors as a short cutscene once the final wave is finished. Start hides the
 * portal and subscribes to the WaveManager. When a completed wave's number equals the wave total,
 * Open runs: it freezes the player, snaps them to a marker and cuts the camera to a pan shot. It
 * then shows the portal and swings both doors, then fades back to the previous camera and returns
 * control.
 */
using UnityEngine;
using System.Collections;

public class OpenDoors : MonoBehaviour {

	public Transform doorA;
	public Transform doorB;
	public Transform playerPosition;
	public GameObject portal;
	public CameraScript pan;
	WaveManager waves;
	public float doorATargetAngle = 120.0f;
	public float doorBTargetAngle = -120.0f;
	public string sound = "dojodooropens";

	void Start() {
		if (portal != null)
			portal.active = false;
		waves = GameObject.FindWithTag("WaveManager").GetComponent<WaveManager>();
		waves.SubscribeToWaveUpdates(gameObject);
	}

	public IEnumerator Open() {
		GameObject player = GameObject.FindWithTag("Player");
		PlayerControl pc = player.GetComponent<PlayerControl>();
		pc.allowControl = false;
		yield return new WaitForSeconds(1.3f);
		CameraControl ctrl = GameObject.FindWithTag("CameraSystem").GetComponent<CameraControl>();
		// The active camera script is remembered before cutting to pan, so the crossfade at the
		// end can return to it.
		CameraScript cur = ctrl.currentScript;
		// Cloth is switched off for the teleport and back on a frame later, so its simulation does
		// not treat the jump as movement.
		if (pc.cloth)
			pc.cloth.enabled = false;
		player.transform.position = playerPosition.position;
		player.transform.forward = playerPosition.forward;
		ctrl.HardSwitchTo(pan);
		yield return null;
		if (pc.cloth)
			pc.cloth.enabled = true;
		if (portal != null)
			portal.active = true;
			
		ManagedAudio.GetClip(sound).PlayOnce(transform.position);
		
		// Door A runs on its own while only door B is awaited; both take three seconds, so they
		// finish together.
		StartCoroutine(OpenImpl(doorA, Quaternion.Euler(0,doorATargetAngle,0)));
		yield return StartCoroutine(OpenImpl(doorB, Quaternion.Euler(0,doorBTargetAngle,0)));

		ctrl.CrossFadeTo(cur, 1.0f, EasingType.easeOut);
		pc.allowControl = true;
	}

	void OnWaveStarted (WaveManager.WaveInformation wave)
	{

	}
	void OnWaveCompleted (WaveManager.WaveInformation wave)
	{
		if (wave.number == wave.total) {
			StartCoroutine ("Open");
		}
	}

	IEnumerator OpenImpl(Transform t, Quaternion to) {
		Quaternion from = t.rotation;
		Timer timer = new Timer(3.0f);

		while (timer) {
			t.rotation = Quaternion.Slerp(from, to, timer.progress);
			yield return null;
		}
	}
}
