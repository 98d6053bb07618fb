/*
 * Holds the picture for a moment when a blow lands (a hit-stop): the CameraControl beside it stops
 * placing the camera, so the camera keeps its pose, shake included, until the time is up. The game
 * itself runs on. A shorter freeze never cuts a longer one short.
 */
using UnityEngine;
using System.Collections;

public class CameraFreezer : MonoBehaviour
{
    private float until;

    public void Freeze(float seconds)
    {
        bool frozen = Time.time < until;
        until = Mathf.Max(until, Time.time + seconds);
        if (!frozen)
            StartCoroutine(Hold());
    }

    IEnumerator Hold()
    {
        CameraControl ctrl = GetComponent<CameraControl>();
        ctrl.enabled = false;
        while (Time.time < until)
            yield return null;
        ctrl.enabled = true;
    }
}
