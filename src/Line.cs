/*
 * Straight segment implementing the curve contract, where time is the fraction of the way from
 * origin to destination. The length is computed once when the segment is built, so later edits to
 * the public end points do not update it. Reparameterize is the identity because time is already
 * proportional to distance.
 */
using UnityEngine;

/* End-points of a segment, evaluate from 0..1. */
public class Line : Curve {
    public Vector3 origin;
    public Vector3 destination;
    private float len;

    public Line(Vector3 org, Vector3 dest) {
        origin = org;
        destination = dest;
        len = (dest - org).magnitude;
    }

    public float length { get { return len; } }

    public Vector3 Evaluate(float time) {
        // Not clamped: times outside 0..1 extend past the end points.
        return origin + (destination-origin) * time;
    }

    public Vector3 Derivative(float time) {
        return destination - origin;
    }

    public float Reparameterize(float s, int iterations) {
        return s;
    }

    public Vector3 ClosestPointOnCurve(Vector3 v, int iterations, out float time) {
        // Projects v onto the segment as dot(v-origin, d)/|d|². The point is clamped but the
        // returned time is not. Example: origin (0,0,0), destination (4,0,0) and v (6,1,0) give
        // time 1.5 and the point (4,0,0).
        time = -Vector3.Dot(origin - v, destination - origin) / (length * length);
        return origin + (destination-origin) * Mathf.Clamp01(time);
    }

    public Vector3 ClosestPointOnCurveBinary(Vector3 v, int iterations, out float time) {
        return ClosestPointOnCurve(v, iterations, out time);
    }

    public Vector3 MoveOverCurve(float currentTime, ref float distance, int iterations, out float time) {
        // Converts the world distance into a fraction of this segment.
        float delta = distance / length;

        float t = Mathf.Clamp01(currentTime + delta);
        float error = (currentTime + delta) - t;
        // Removes the overshoot, so distance comes back as the distance actually moved. Example:
        // length 10, time 0.8 and distance 5 clamp to time 1, and distance becomes 2.
        distance -= error * length;

        time = t;
        return Evaluate(t);
    }

    public Bounds Boundingbox(int iterations) {
        Bounds b = Utils.GetEmptyBox();
        b.Encapsulate(origin);
        b.Encapsulate(destination);
        return b;
    }

    public Curve Flipped() {
        return new Line(destination, origin);
    }

    /// <summary>
    /// Same projection as ClosestPointOnCurve, for any two end points; it uses the squared length
    /// directly.
    /// </summary>
    public static Vector3 ClosestPointOnLineSegment(Vector3 v, Vector3 origin, Vector3 destination, out float time) {
        float seglenSq = (origin - destination).sqrMagnitude;
        time = -Vector3.Dot(origin - v, destination - origin) / seglenSq;
        return origin + (destination-origin) * Mathf.Clamp01(time);
    }
}
