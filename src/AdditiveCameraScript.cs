/*
 * Base of the scripts that CameraControl asks every frame, after the current script has placed the
 * camera, to add their own offset to the camera's position. The offset starts at zero each frame;
 * fwd and up are the camera's look and up vectors for that frame.
 */
using UnityEngine;

public abstract class AdditiveCameraScript : MonoBehaviour
{
    public virtual void GetPositionOffset(ref Vector3 offset, Vector3 fwd, Vector3 up)
    {
    }
}
