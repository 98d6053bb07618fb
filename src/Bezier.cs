/*
 * Cubic Bezier segment implementing the curve contract. Time is the curve's own parameter: time 0
 * is p0, time 1 is p1, and the control points c0 and c1 pull the path towards them. That time is
 * not proportional to distance, so Reparameterize and MoveOverCurve search for the time that lies
 * a given arc length along. The length is measured once when the segment is built, with the
 * bezierLengthPrecision of that moment, like Line's length.
 */
using UnityEngine;

public class Bezier : Curve {
    private Vector3 p0, c0, c1, p1;
    private float len;

    /// <summary>
    /// Pieces are halved at most this often while measuring, so a precision of 0 means 1024 pieces.
    /// </summary>
    private const int maxLengthDepth = 10;
    private static float lengthPrecision = 0.01f;

    /// <summary>
    /// Largest difference, in world units, between a piece's control polygon and its chord before
    /// the piece is halved again while measuring length. 0 gives the most accurate length.
    /// </summary>
    public static float bezierLengthPrecision {
        get { return lengthPrecision; }
        set { lengthPrecision = value; }
    }

    public Bezier(Vector3 start, Vector3 control0, Vector3 control1, Vector3 end) {
        p0 = start;
        c0 = control0;
        c1 = control1;
        p1 = end;
        len = LengthTo(1f);
    }

    public float length { get { return len; } }

    public Vector3 Evaluate(float time) {
        // Not clamped, as with Line: times outside 0..1 follow the cubic past the end points.
        float u = 1f - time;
        return p0 * (u * u * u) + c0 * (3f * u * u * time) + c1 * (3f * u * time * time) + p1 * (time * time * time);
    }

    public Vector3 Derivative(float time) {
        // With respect to the curve's own time, so its size is not a speed along the arc.
        float u = 1f - time;
        return (c0 - p0) * (3f * u * u) + (c1 - c0) * (6f * u * time) + (p1 - c1) * (3f * time * time);
    }

    /// <summary>
    /// Turns a fraction of the arc length into curve time by halving the time interval iterations
    /// times. Fractions outside 0..1 give the end points' times.
    /// </summary>
    public float Reparameterize(float s, int iterations) {
        if (s <= 0f) { return 0f; }
        if (s >= 1f) { return 1f; }
        float target = s * len;
        float lo = 0f, hi = 1f;
        for (int i = 0; i < iterations && hi - lo > 1e-6f; i++) {
            float mid = (lo + hi) / 2;
            if (LengthTo(mid) < target) { lo = mid; } else { hi = mid; }
        }
        return (lo + hi) / 2;
    }

    public Vector3 MoveOverCurve(float currentTime, ref float distance, int iterations, out float time) {
        float target = LengthTo(currentTime) + distance;
        float reached = Mathf.Clamp(target, 0f, len);
        // As with Line, the overshoot past either end is removed, so distance comes back as the
        // distance actually moved.
        distance -= target - reached;
        time = Reparameterize(reached / len, iterations);
        return Evaluate(time);
    }

    /// <summary>
    /// Splits the curve into iterations straight pieces and projects v on each. The nearest
    /// projection's time is then refined within a piece either side of it, and the returned point
    /// is the curve at the refined time.
    /// </summary>
    public Vector3 ClosestPointOnCurve(Vector3 v, int iterations, out float time) {
        int n = Mathf.Max(iterations, 1);
        float best = float.PositiveInfinity;
        float near = 0f;
        Vector3 a = Evaluate(0f);
        for (int i = 1; i <= n; i++) {
            Vector3 b = Evaluate((float)i / n);
            float t;
            float d = (v - Line.ClosestPointOnLineSegment(v, a, b, out t)).sqrMagnitude;
            if (d < best) {
                best = d;
                near = (i - 1 + Mathf.Clamp01(t)) / n;
            }
            a = b;
        }
        time = Refine(v, Mathf.Max(near - 1f / n, 0f), Mathf.Min(near + 1f / n, 1f), 32);
        return Evaluate(time);
    }

    /// <summary>
    /// A coarse pass over 10 samples brackets the nearest one, and the bracket is then halved
    /// iterations times.
    /// </summary>
    public Vector3 ClosestPointOnCurveBinary(Vector3 v, int iterations, out float time) {
        const int coarse = 10;
        int nearest = 0;
        float best = float.PositiveInfinity;
        for (int i = 0; i <= coarse; i++) {
            float d = (Evaluate((float)i / coarse) - v).sqrMagnitude;
            if (d < best) {
                best = d;
                nearest = i;
            }
        }
        time = Refine(v, Mathf.Max(nearest - 1, 0) / (float)coarse, Mathf.Min(nearest + 1, coarse) / (float)coarse, iterations);
        return Evaluate(time);
    }

    // Halves lo..hi up to steps times, keeping the half where the distance to v still falls: the
    // sign of (point - v)·derivative at the middle tells which side the nearest point is on.
    private float Refine(Vector3 v, float lo, float hi, int steps) {
        for (int i = 0; i < steps && hi - lo > 1e-6f; i++) {
            float mid = (lo + hi) / 2;
            if (Vector3.Dot(Evaluate(mid) - v, Derivative(mid)) > 0f) { hi = mid; } else { lo = mid; }
        }
        return (lo + hi) / 2;
    }

    /// <summary>
    /// Box of iterations+1 samples from time 0 to 1, so both end points are inside.
    /// </summary>
    public Bounds Boundingbox(int iterations) {
        int n = Mathf.Max(iterations, 1);
        Bounds b = Utils.GetEmptyBox();
        for (int i = 0; i <= n; i++) {
            b.Encapsulate(Evaluate((float)i / n));
        }
        return b;
    }

    public Curve Flipped() {
        return new Bezier(p1, c1, c0, p0);
    }

    // Arc length from time 0 to time t (clamped to 0..1).
    private float LengthTo(float t) {
        t = Mathf.Clamp01(t);
        // De Casteljau split at t: p0, ab, abc, m are the control points of the part before t.
        Vector3 ab = p0 + (c0 - p0) * t;
        Vector3 bc = c0 + (c1 - c0) * t;
        Vector3 cd = c1 + (p1 - c1) * t;
        Vector3 abc = ab + (bc - ab) * t;
        Vector3 bcd = bc + (cd - bc) * t;
        Vector3 m = abc + (bcd - abc) * t;
        return PieceLength(p0, ab, abc, m, maxLengthDepth);
    }

    // The arc lies between the chord and the control polygon; a piece whose two are close enough
    // counts as their mean, otherwise it is halved.
    private static float PieceLength(Vector3 a, Vector3 b, Vector3 c, Vector3 d, int depth) {
        float chord = (d - a).magnitude;
        float polygon = (b - a).magnitude + (c - b).magnitude + (d - c).magnitude;
        if (depth <= 0 || polygon - chord <= lengthPrecision) {
            return (chord + polygon) / 2;
        }
        Vector3 ab = (a + b) / 2, bc = (b + c) / 2, cd = (c + d) / 2;
        Vector3 abc = (ab + bc) / 2, bcd = (bc + cd) / 2;
        Vector3 m = (abc + bcd) / 2;
        return PieceLength(a, ab, abc, m, depth - 1) + PieceLength(m, bcd, cd, d, depth - 1);
    }
}
