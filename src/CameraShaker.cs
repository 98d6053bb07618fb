/*
 * Additive camera script that shakes the camera. Shake adds its power to what is left of the
 * current shake, which then falls off linearly to nothing over shakeTime seconds. Each frame the
 * camera is pushed by up to that strength in a random direction across its view.
 */
using UnityEngine;

public class CameraShaker : AdditiveCameraScript
{
    private float shakeTime = 0.5f;

    private float power;
    private float startTime;

    private float strength
    {
        get { return power * Mathf.Clamp01(1 - (Time.time - startTime) / shakeTime); }
    }

    public void Shake(float power)
    {
        this.power = strength + power;
        startTime = Time.time;
    }

    public override void GetPositionOffset(ref Vector3 offset, Vector3 fwd, Vector3 up)
    {
        float s = strength;
        if (s <= 0)
            return;

        Vector3 right = Vector3.Cross(up, fwd).normalized;
        Vector2 dir = Random.insideUnitCircle;
        offset += (right * dir.x + up.normalized * dir.y) * s;
    }
}
