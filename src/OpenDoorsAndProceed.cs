/*
 * Plays a door-opening cutscene after a chosen wave, then moves the player into the next area.
 * Start waits for level initialization, subscribes to wave updates and caches the player, the
 * camera system and the doors' closed rotations. When the completed wave's number equals
 * startAfterWave, Open activates the listed objects, freezes and teleports the player, pans the
 * camera and swings the doors. PlayProceed then restores the old camera, hides the listed objects
 * and shuts the doors again. It places the player at the new position and switches to a
 * reconfigured follow camera.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class OpenDoorsAndProceed : MonoBehaviour
{
    public Transform doorA;
    public Transform doorB;
    public Transform exitPositionA;
    public Transform exitPositionB;
    public Transform playerNewPosition;
    public Vector3 newLookOffset;
    public CameraScript pan;
    public CameraPanToTarget panToTarget;
    public CameraSingleAngle switchToCameraScript;
    public int startAfterWave = 1;
    WaveManager waves;
    public float doorATargetAngle = 120.0f;
    public float doorBTargetAngle = -120.0f;
    public List<GameObject> activateOnFinish;
    public List<GameObject> deactivateOnFinish;
    public string sound = "dojodooropens";
    public float moveTime = 5.0f;
    public Vector3 newOffsetClose = new Vector3 (0, 3, 4);
    public Vector3 newOffsetFar = new Vector3 (0, 4, 8);

    GameObject player;
    PlayerControl pc;
    CameraControl ctrl;
    CameraScript cur;
    Animation playerAnim;
    /// <summary>
    /// Closed rotations captured in Start; PlayProceed puts the doors back to these after the
    /// cutscene.
    /// </summary>
    Quaternion doorARot;
    Quaternion doorBRot;

    IEnumerator Start ()
    {
        // The lookups wait until level initialization is ready; until this finishes, no wave
        // events arrive and the cached fields are unset.
        yield return LevelInitialization.WaitUntilReady ();
        waves = GameObject.FindWithTag ("WaveManager").GetComponent<WaveManager> ();
        waves.SubscribeToWaveUpdates (gameObject);

        player = GameObject.FindWithTag ("Player");
        pc = player.GetComponent<PlayerControl> ();
        ctrl = GameObject.FindWithTag ("CameraSystem").GetComponent<CameraControl> ();
        playerAnim = player.GetComponentInChildren<Animation> ();

        doorARot = doorA.transform.rotation;
        doorBRot = doorB.transform.rotation;
    }

    public IEnumerator Open ()
    {
        if (activateOnFinish.Count > 0) {
            foreach (GameObject go in activateOnFinish) {
                if (go != null)
                    go.SetActiveRecursively (true);
            }
        }

        // Control stays off through the whole sequence and is only given back near the end of
        // PlayProceed.
        pc.allowControl = false;
        playerAnim.CrossFade ("idle");
        yield return new WaitForSeconds(1.3f);
        if (pc.cloth)
            pc.cloth.enabled = false;
        player.transform.position = exitPositionA.position;
        player.transform.forward = exitPositionA.forward;
        // The camera script is captured here, after the wait, and PlayProceed switches back to it
        // first.
        cur = ctrl.currentScript;
        ctrl.HardSwitchTo (pan);
        yield return null;
        if (pc.cloth)
            pc.cloth.enabled = true;
		ManagedAudio.GetClip(sound).PlayOnce(transform.position);

		StartCoroutine(OpenImpl(doorA, Quaternion.Euler(0,doorATargetAngle,0)));
		// Only door B is awaited; door A runs alongside it for the same three seconds.
		yield return StartCoroutine(OpenImpl(doorB, Quaternion.Euler(0,doorBTargetAngle,0)));
		
        StartCoroutine ("PlayProceed");
    }

    void OnWaveStarted (WaveManager.WaveInformation wave)
    {

    }

    void OnWaveCompleted (WaveManager.WaveInformation wave)
    {
        // Fires for the matching wave number; with the default of 1, the doors open after the
        // first wave.
        if (wave.number == startAfterWave) {
            StartCoroutine ("Open");
		}
    }

    IEnumerator OpenImpl (Transform t, Quaternion to)
    {
        Quaternion from = t.rotation;
        Timer timer = new Timer (3.0f);

        while (timer) {
            t.rotation = Quaternion.Slerp (from, to, timer.progress);
            yield return null;
        }
    }

    IEnumerator PlayProceed ()
    {
        // Switches back to the camera saved in Open, then resets both doors to their closed
        // rotations from Start in the same frame.
        ctrl.HardSwitchTo (cur);
        if (deactivateOnFinish.Count > 0) {
            foreach (GameObject go in deactivateOnFinish) {
                if (go != null)
                    go.SetActiveRecursively (false);
            }
        }
        doorA.rotation = doorARot;
        doorB.rotation = doorBRot;
        // Movement animation and cloth are off while the player is teleported and come back one
        // frame later.
        player.GetComponent<CharacterMovementAnimation> ().enabled = false;
        if (pc.cloth)
            pc.cloth.enabled = false;
        player.transform.position = playerNewPosition.position;
        player.transform.forward = playerNewPosition.forward;
        yield return null;
        if (pc.cloth)
            pc.cloth.enabled = true;
        player.GetComponent<CharacterMovementAnimation> ().enabled = true;
        playerAnim.Play ("idle");
        pc.allowControl = true;
        // The follow camera gets its new offsets before the switch, so its first frame already
        // uses them.
        switchToCameraScript.offsetFar = newOffsetFar;
        switchToCameraScript.offsetClose = newOffsetClose;
        switchToCameraScript.lookOffset = newLookOffset;
        ctrl.HardSwitchTo (switchToCameraScript);
    }
}
