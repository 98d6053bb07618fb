/*
 * Runs one refraction effect at a time. StartEffect enables the camera and broadcasts the effect
 * name, then returns a coroutine that lasts until EffectDone turns the camera off. While it is on,
 * further calls return null.
 */
using UnityEngine;
using System.Collections;

public class RefractionControl : MonoBehaviour
{
    public Camera cam;


    private void Awake()
    {
        cam.enabled = false;
    }


    public Coroutine StartEffect(string effect)
    {
        if (cam.enabled) {
            return null;
        }

        cam.enabled = true;
        BroadcastMessage(effect);

        return StartCoroutine("MonitorEffect");
    }


    private IEnumerator MonitorEffect()
    {
        while (cam.enabled) {
            yield return null;
        }
    }


    private void EffectDone()
    {
        cam.enabled = false;
    }
}
