/*
 * Camera script for special moves: the camera sits on cameraNode, a bone that the move's animation
 * carries, and looks at targetNode. Both are set by CameraDirector.StartSpecialMove.
 */
using UnityEngine;

public class CameraCharacterAnimated : CameraScript
{
    public Transform cameraNode;
    public Transform targetNode;

    public override void GetPositionAndLookVector(ref Vector3 pos, ref Vector3 forward, ref Vector3 up)
    {
        pos = cameraNode.position;
        forward = targetNode.position - pos;
        up = Vector3.up;
    }
}
