/*
 * Periodically shakes the camera while `shakeEnabled` is set. Starting once the level is ready,
 * each repeat gives two shakes `shakeInterval` seconds apart. With the defaults, that is at 0 and
 * 0.5 seconds, then at 2 and 2.5, and so on.
 */
using System.Collections;

using UnityEngine;

public class TrainCameraShake : MonoBehaviour {
    private CameraShaker shaker;

    public bool shakeEnabled = false;
    public float shakePower = 0.1f;

    public float shakeInterval = 0.5f;
    public float repeatRate = 2.0f;

    private IEnumerator Start() {
        // Camera not available until level starts
        yield return LevelInitialization.WaitUntilReady();
        // The shaker is looked up only after the level is ready, because the camera system does
        // not exist before that.
        shaker = GameObject.FindWithTag("CameraSystem").GetComponentInChildren<CameraShaker>();

        InvokeRepeating("Shake", 0.0f, repeatRate);
    }

    private void Shake() {
        StartCoroutine("ShakeImpl");
    }

    private IEnumerator ShakeImpl() {
        // The flag is checked at each pulse, so turning it off mid-pair stops the second shake.
        if(shakeEnabled) {
            shaker.Shake(shakePower);
        }

        // Each pair runs as its own coroutine, so an interval longer than repeatRate makes the
        // pairs overlap.
        yield return new WaitForSeconds(shakeInterval);

        if(shakeEnabled) {
            shaker.Shake(shakePower);
        }
    }
}
