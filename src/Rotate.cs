/*
 * Spins the object about its local z axis at x_Rot degrees per second.
 */
using UnityEngine;

public class Rotate : MonoBehaviour
{
    public float x_Rot = 50.0f;

    private void Update()
    {
        transform.Rotate(0, 0, x_Rot * Time.deltaTime);
    }

}
