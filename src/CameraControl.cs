/*
 * Places the main camera every frame (position, look, up and field of view) from the current
 * CameraScript. It lives on the object tagged "CameraSystem" and starts with startScript once the
 * level is ready, unless startScript has been cleared by then (CameraDirector plays its intro
 * first). HardSwitchTo cuts to a script, or with null holds the camera where it is; CrossFadeTo
 * blends from the pose on screen to the new script's moving pose over the given time, eased, and
 * its coroutine ends with the blend. Either way the new script starts from the pose on screen and
 * is told with OnStartMoving. A disabled script is not asked for a pose (CameraSingleAngle stays
 * disabled until the level is ready). Additive scripts add their offsets to the position last.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class CameraControl : MonoBehaviour
{
    public CameraScript startScript;

    private CameraScript current;
    private List<AdditiveCameraScript> additives = new List<AdditiveCameraScript>();

    // The pose the current script moves on each frame, and the pose a cross-fade started from.
    private Vector3 position, forward, up;
    private float fieldOfView;
    private Vector3 fromPosition, fromForward, fromUp;
    private float fromFieldOfView;

    // 0 shows the pose the cross-fade started from, 1 the script's pose; a switch ends any older
    // cross-fade.
    private float blend = 1;
    private int switches;
    private Vector3 offset;

    public CameraScript currentScript
    {
        get { return current; }
    }

    IEnumerator Start()
    {
        HoldCamera();
        yield return LevelInitialization.WaitUntilReady();
        if (startScript != null)
            HardSwitchTo(startScript);
    }

    public void AddAdditiveCamera(AdditiveCameraScript script)
    {
        if (script != null && !additives.Contains(script))
            additives.Add(script);
    }

    public void HardSwitchTo(CameraScript script)
    {
        HoldCamera();
        switches++;
        blend = 1;
        current = script;
        if (script != null)
            script.OnStartMoving();
    }

    public Coroutine CrossFadeTo(CameraScript script, float time)
    {
        return CrossFadeTo(script, time, EasingType.easeInOut);
    }

    public Coroutine CrossFadeTo(CameraScript script, float time, EasingType easing)
    {
        HardSwitchTo(script);
        blend = 0;
        return StartCoroutine(Fade(switches, time, EasingFunction.Create(easing)));
    }

    IEnumerator Fade(int fade, float time, EasingFunction easing)
    {
        float start = Time.time;
        while (fade == switches && Time.time - start < time)
        {
            float t = (Time.time - start) / time;
            // EasingType.none has no function: the blend is linear.
            blend = easing != null ? easing.Ease(t) : t;
            yield return null;
        }
        if (fade == switches)
            blend = 1;
    }

    /// <summary>
    /// Takes the pose on screen, without the additive offsets, as both the script's pose and the
    /// from-pose.
    /// </summary>
    void HoldCamera()
    {
        Camera cam = Camera.main;
        if (cam == null)
            return;
        position = fromPosition = cam.transform.position - offset;
        forward = fromForward = cam.transform.forward;
        up = fromUp = cam.transform.up;
        fieldOfView = fromFieldOfView = cam.fieldOfView;
    }

    void LateUpdate()
    {
        Camera cam = Camera.main;
        if (cam == null)
            return;

        if (current != null && current.enabled)
        {
            current.GetPositionAndLookVector(ref position, ref forward, ref up);
            current.GetFieldOfView(ref fieldOfView);
        }

        Vector3 fwd = Vector3.Slerp(fromForward, forward, blend);
        Vector3 upward = Vector3.Slerp(fromUp, up, blend);
        offset = Vector3.zero;
        foreach (AdditiveCameraScript a in additives)
        {
            if (a != null && a.enabled)
                a.GetPositionOffset(ref offset, fwd, upward);
        }

        cam.transform.position = Vector3.Lerp(fromPosition, position, blend) + offset;
        cam.transform.rotation = Quaternion.LookRotation(fwd, upward);
        cam.fieldOfView = Mathf.Lerp(fromFieldOfView, fieldOfView, blend);
    }
}
