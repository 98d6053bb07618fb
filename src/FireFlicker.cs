/*
 * Flickers a light by lerping its intensity toward low and high targets in turn, each with random
 * jitter and a random duration. It also loops a fire sound that starts after a short random delay.
 */
using UnityEngine;
using System.Collections;

public class FireFlicker : MonoBehaviour
{
    // Our fire light.
    public Light fireLight;

    // Settings for intensity.
    public float intensityMin = 3.0f;
    public float intensityMax = 5.0f;
    public float intensityVar = 1.0f;
    public float intensityFactor = 1.0f;
    public float phase = 0.2f;

    private bool goingUp;		// Which way the pendulum is swinging.	

    public string fireSound;
    private ManagedClip fireClip;	

    IEnumerator Start()
    {
        StartCoroutine("Flicker");
        // Flicker is already running; the looping sound waits up to 0.5 s before starting.
        yield return new WaitForSeconds(Random.Range(0.0f, 0.5f));
        fireClip = ManagedAudio.GetClip(fireSound);
        fireClip.PlayLooping(gameObject);
    }

    IEnumerator Flicker()
    {
        if (fireLight == null)
            yield break;

        // The light holds the swing's intensity times intensityFactor; the swing runs unscaled.
        float sourceInt = intensityFactor > 0 ? fireLight.intensity / intensityFactor : 0;
        float destInt = intensityMin;

        if (goingUp)
            destInt = intensityMax;

        // Jitter moves the target both ways: with intensityMin 3 and intensityVar 1, a low swing
        // ends somewhere between 2 and 4.
        destInt += Random.Range(-intensityVar, intensityVar);

        float flickerPhase = Random.Range(0.05f, phase);		

        Timer timer = new Timer(flickerPhase);

        while (timer)
        {
            if (fireLight != null)
                fireLight.intensity = Mathf.Lerp(sourceInt, destInt, timer.progress) * intensityFactor;

            yield return null;
        }

        goingUp = !goingUp;

        // Each pass starts itself again as a new coroutine, and the toggled goingUp makes low and
        // high targets alternate.
        StartCoroutine("Flicker");			
    }
}
