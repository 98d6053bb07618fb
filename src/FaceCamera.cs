using UnityEngine;
using System.Collections;

/// <summary>
/// Turns a sprite to face the camera horizontally, with tilt removed by flattening Y.
/// </summary>
public class FaceCamera : MonoBehaviour
{
    /// <summary>
    /// Static, so one shared coroutine works out the rotation for all instances each frame.
    /// </summary>
    private static bool hasCameraUpdateRoutine = false;
    private static Quaternion rotation;

    private Transform trans;
    private Transform cam;		
    private bool updatesCamera;

    void Start()
    {
        trans = transform;
        cam = Camera.main.transform;

        StartCoroutine("RotateToCamera");
    }

    void OnDestroy()
    {
        if (updatesCamera)
            hasCameraUpdateRoutine = false;
    }

    IEnumerator UpdateCamera()
    {
        while (true)
        {
            rotation = Quaternion.LookRotation(-cam.forward.FlattenY());
            yield return null;
        }
    }

    IEnumerator RotateToCamera()
    {
        while (true)
        {
            // The shared routine belongs to the instance that starts it; if that object is
            // destroyed, the next instance to rotate starts it again.
            if (!hasCameraUpdateRoutine)
            {
                hasCameraUpdateRoutine = updatesCamera = true;
                StartCoroutine("UpdateCamera");
            }
            trans.rotation = rotation;
            yield return null;
        }
    }
}
