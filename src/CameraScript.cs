/*
 * Base of the camera scripts that CameraControl switches between. Each frame the control hands the
 * current script the pose it gave last frame (or, just after a switch, the pose the camera showed),
 * and the script moves it on. A script that changes nothing leaves the camera where it is.
 */
using UnityEngine;

public abstract class CameraScript : MonoBehaviour
{
    /// <summary>
    /// Called when CameraControl switches to this script, before the script's first pose.
    /// </summary>
    public virtual void OnStartMoving()
    {
    }

    public virtual void GetPositionAndLookVector(ref Vector3 pos, ref Vector3 forward, ref Vector3 up)
    {
    }

    public virtual void GetFieldOfView(ref float fov)
    {
    }
}
