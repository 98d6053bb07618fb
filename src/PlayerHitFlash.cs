/*
 * Flash spawns an impact prefab one unit from pointB toward the main camera, at most once per 0.1
 * seconds. It fires only after the timer from the previous flash has run out, and the zero-length
 * timer from Start lets the first call through.
 */
using UnityEngine;

public class PlayerHitFlash : MonoBehaviour
{
    public Transform pointA, pointB, reference;
    public float width = 0.1f;

    private Timer timer;


    private void Start()
    {
        timer = new Timer(0.0f);
    }


    public GameObject impactPrefab;


    public void Flash()
    {
        if (!timer) {
            // Normalizing makes the offset exactly one unit toward the camera.
            Vector3 toCam = (Camera.main.transform.position - pointB.position).normalized;

            if (impactPrefab) {
                GameObject p = (GameObject)Instantiate(impactPrefab, pointB.position + toCam, Quaternion.identity);

                if (reference) {
                    // Parenting to reference makes the effect follow it.
                    p.transform.parent = reference;
                }
            }


            timer = new Timer(0.1f);
        }
    }
}
