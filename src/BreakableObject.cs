/*
 * Caches child rigidbodies at start, then turns on their gravity whenever any trigger is entered.
 */
using UnityEngine;

public class BreakableObject : MonoBehaviour
{
    private Rigidbody[] bodies;

    void Start()
    {
        bodies = GetComponentsInChildren<Rigidbody>();
    }

    void OnTriggerEnter()
    {
        foreach (Rigidbody body in bodies)
        {
            body.useGravity = true;
        }
    }
}
