/*
 * Chains curves end to end into one curve whose time 0..1 runs over the total length of the chain.
 * Each added curve is stored with its start distance, which is the sum of the lengths of the
 * curves before it. A public time is turned into a distance along the chain. FindCurve then picks
 * the segment that holds that distance, and InnerTime gives the segment's own time. OuterTime and
 * a division by the total length map results back to the public time. At least one segment must be
 * added before Evaluate, Derivative, Reparameterize or MoveOverCurve is called, because FindCurve
 * indexes the last segment.
 */
using UnityEngine;
using System.Collections.Generic;

public class CompoundedCurve : Curve {
    /// <summary>
    /// Segments are kept in travel order, and their startTime values increase along the list.
    /// </summary>
    private List<CurveSegment> curves;
    /// <summary>
    /// Running total of segment lengths, in world units.
    /// </summary>
    private float len;

    /// <summary>
    /// Number of samples taken along each added curve to build its box; the samples run from time 0
    /// to time 1 inclusive.
    /// </summary>
    public static int boundingSpherePrecision = 50;

    public CompoundedCurve() {
        curves = new List<CurveSegment>();
        len = 0f;
    }

    // Constructor from curves.
    public CompoundedCurve(List<Curve> input) {
        curves = new List<CurveSegment>();
        len = 0f;
        foreach (Curve c in input) {
            Add(c);
        }
    }

    // Return length of compounded curve.
    public float length { get { return len; } }

    // Add segment to end of chain.
    public void Add(Curve c) {
        // The segment starts at the current total length, so it must be created before len is
        // increased.
        CurveSegment cs = new CurveSegment(c, len);
        float p = boundingSpherePrecision;
        Bounds b = Utils.GetEmptyBox();
        for (float i = 0; i < p; i++) {
            // i/(p-1) spreads 50 samples over 0..1, so both end points are included.
            b.Encapsulate(c.Evaluate(i/(p-1)));
        }
        cs.center = b.center;
        cs.sqrRadius = b.extents.sqrMagnitude;
        curves.Add(cs);
        if (c != null) { len += c.length; }
    }

    // Find the appropriate CurveSegment.
    private CurveSegment FindCurve(float time) {
        // Linear scan: segment i is taken when time is below the next segment's start. Example
        // with lengths 4 and 6, which start at 0 and 4: time 3 returns the first segment. Time 5
        // fails the test for i = 0 and falls through to the last segment.
        for (int i = 0; i < curves.Count-1; i++) {
            // The i == 0 case lets times below the first start, such as negative distances, fall
            // to the first segment.
            if (time >= curves[i].startTime || i == 0) {
                if (time < curves[i+1].startTime) {
                    return curves[i];
                }
            }
        }
        // Times at or past the last start, and any list with a single segment, use the last
        // segment.
        return curves[curves.Count-1];
    }

    // Evaluate curve at point [0,1].
    public Vector3 Evaluate(float time) {
        // The clamped time becomes a distance along the chain. Example: total length 10 and time
        // 0.5 give 5, which falls in the segment starting at 4 with length 6, so the inner time is
        // 1/6.
        time = Mathf.Clamp01(time) * length;
        CurveSegment cs = FindCurve(time);
        return cs.curve.Evaluate(cs.InnerTime(time));
    }

    // Evaluate derivative at point [0,1].
    public Vector3 Derivative(float time) {
        time = Mathf.Clamp01(time) * length;
        CurveSegment cs = FindCurve(time);
        // The derivative is the segment's derivative with respect to its own time; it is not
        // rescaled to the chain's time.
        return cs.curve.Derivative(cs.InnerTime(time));
    }

    // Reparameterize over [0,1].
    public float Reparameterize(float time, int iterations) {
        time = Mathf.Clamp01(time) * length;
        CurveSegment cs = FindCurve(time);
        float t = cs.curve.Reparameterize(cs.InnerTime(time), iterations);
        // The segment's result is mapped back to a distance and divided by the total length, so
        // the value returned is again a chain time in 0..1.
        return (cs.startTime + t * cs.curve.length) / length;
    }

    // Find closest point on curve by testing each curve and taking closest.
    public Vector3 ClosestPointOnCurve(Vector3 v, int iterations, out float time) {
        Vector3 result = Vector3.zero;
        float dist = float.PositiveInfinity;
        float tm;
        time = 0f;
        // Every segment is searched, and the point with the smallest squared distance wins.
        // Because the test is strict, an earlier segment keeps a tie, for example at a shared end
        // point.
        foreach (CurveSegment cs in curves) {
            Vector3 p = cs.curve.ClosestPointOnCurve(v, iterations, out tm);
            float d = (v - p).sqrMagnitude;
            if (d < dist) {
                // The segment time from the search is turned into a chain time through its start
                // and length.
                time = cs.OuterTime(tm) / length;
                result = p;
                dist = d;
            }
        }
        return result;
    }


    // Find closest point on curve by testing each curve and taking closest.
    public Vector3 ClosestPointOnCurveBinary(Vector3 v, int iterations, out float time) {
        Vector3 result = Vector3.zero;
        float dist = float.PositiveInfinity;
        float tm;
        time = 0f;
        // Same selection as ClosestPointOnCurve, but each segment is searched with its binary
        // variant.
        foreach (CurveSegment cs in curves) {
            Vector3 p = cs.curve.ClosestPointOnCurveBinary(v, iterations, out tm);
            float d = (v - p).sqrMagnitude;
            if (d < dist) {
                time = cs.OuterTime(tm) / length;
                result = p;
                dist = d;
            }
        }
        return result;
    }

    // Move over [0,1] curve.
    public Vector3 MoveOverCurve(float currentTime, ref float distance, int iterations, out float time) {
        // The target is a distance along the chain. Example: length 10, currentTime 0.3 and
        // distance 2 give 5. The value is not clamped here, and distance is only read.
        float nt = currentTime * length + distance;
        CurveSegment curSeg = FindCurve(nt);
        // The segment's Reparameterize turns the inner fraction into the segment time that is used
        // for both the point and the returned time.
        float rt = curSeg.curve.Reparameterize(curSeg.InnerTime(nt), iterations);
        time = curSeg.OuterTime(rt) / length;
        return curSeg.curve.Evaluate(rt);
    }

    // Return bounding box.
    public Bounds Boundingbox(int iterations) {
        Bounds b = Utils.GetEmptyBox();
        foreach (CurveSegment cs in curves) {
            // Box that covers each segment's own bounding box.
            b.Encapsulate(cs.curve.Boundingbox(iterations));
        }
        return b;
    }

    // Create inverse of the curve, same shape, flipped direction.
    public Curve Flipped() {
        // Segments are added in reverse order, each one flipped, so the start distances are
        // rebuilt from the new order.
        CompoundedCurve f = new CompoundedCurve();
        for (int i = curves.Count-1; i >= 0; i--) {
            f.Add(curves[i].curve.Flipped());
        }
        return f;
    }

    /// <summary>
    /// One link of the chain: the curve, where it starts along the chain, and the center and squared
    /// radius (half-diagonal) of its sampled box.
    /// </summary>
    internal class CurveSegment {
        public Curve curve;
        public float startTime;
        public float sqrRadius;
        public Vector3 center;

        public CurveSegment(Curve c, float d) {
            curve = c;
            startTime = d;
        }

        // Get time on inner curve.
        public float InnerTime(float t) {
            // Converts a chain distance into the segment's time, measured as a fraction of its
            // length. OuterTime is the inverse.
            return (t - startTime) / curve.length;
        }
        
        public float OuterTime(float t) {
            return startTime + t * curve.length;
        }
    }
}
