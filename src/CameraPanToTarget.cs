/*
 * Camera script for fly-through shots: from the switch to it, the camera moves from the pose of
 * startNode (its position and its forward and up axes) to the pose of targetNode over tweenTime
 * seconds, easing in and out, and stays there. playing is true from the switch until the camera
 * has arrived.
 */
using UnityEngine;

public class CameraPanToTarget : CameraScript
{
    public Transform startNode;
    public Transform targetNode;
    public float tweenTime = 5;

    private float startTime;
    private bool _playing;

    public bool playing
    {
        get { return _playing; }
    }

    public override void OnStartMoving()
    {
        startTime = Time.time;
        _playing = true;
    }

    public override void GetPositionAndLookVector(ref Vector3 pos, ref Vector3 forward, ref Vector3 up)
    {
        float t = tweenTime > 0 ? Mathf.Clamp01((Time.time - startTime) / tweenTime) : 1;
        float eased = EasingFunction.easeInOut.Ease(t);

        pos = Vector3.Lerp(startNode.position, targetNode.position, eased);
        forward = Vector3.Slerp(startNode.forward, targetNode.forward, eased);
        up = Vector3.Slerp(startNode.up, targetNode.up, eased);
        _playing = t < 1;
    }
}
