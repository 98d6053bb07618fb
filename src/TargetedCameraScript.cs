/*
 * Abstract CameraScript base that adds a settable target transform.
 */
using UnityEngine;

public abstract class TargetedCameraScript : CameraScript
{

    private Transform _target;



    public Transform target
    {
        get { return _target; }
        set { _target = value; }
    }
}
