/*
 * Editor-visible component that keeps a list of control points and builds from them a chain of
 * Bezier segments, closed into a loop when circle is set. The chain is built on first access and
 * cached until MarkDirty clears it. Adding or deleting a point marks the cache dirty and
 * recomputes the tangents of the affected neighbours. When selected it draws the curve, plus red
 * marks where stepping 10 units back along the curve lands at a straight-line distance far from
 * 10.
 */
using UnityEngine;
using System.Collections.Generic;

[ExecuteInEditMode]
public class CurveObject : MonoBehaviour {

    public List<CurveControlPoint> points = new List<CurveControlPoint>();
    /// <summary>
    /// Index of the selected point; any value outside the list means nothing is selected.
    /// </summary>
    public int _current = -1;
    public bool circle;
    public float handleScale = 1;

    private CompoundedCurve curveSequence;

    public CurveControlPoint current {
        get { return (_current >= 0 && _current < points.Count) ? points[_current] : null; }
        // A point that is not in the list makes the index -1, so current then reads as null.
        set { _current = points.IndexOf(value); } // Expensive.
    }

    /// <summary>
    /// With fewer than two points GenerateCurve returns null, so the curve stays dirty and is
    /// rebuilt on every access.
    /// </summary>
    public bool dirty { get { return curveSequence == null; } }

    public Curve curve {
        get {
            if (dirty) {
                curveSequence = GenerateCurve(points);
            }
            return curveSequence;
        }
    }

    /// <summary>
    /// Must be called after editing point positions or handles directly, or curve keeps returning
    /// the old chain.
    /// </summary>
    public void MarkDirty() {
        curveSequence = null;
    }

    // Create curve object from two points.
    private Curve CreateCurveFromPoints(CurveControlPoint p1, CurveControlPoint p2) {
        // The segment runs from p1 through its out-handle and p2's in-handle to p2.
        return new Bezier(p1.position, p1.outPoint, p2.inPoint, p2.position);
    }

    // Create curve sequence from all points.
    private CompoundedCurve GenerateCurve(List<CurveControlPoint> ccpl) {
        // N points give N-1 segments, plus one closing segment from the last point back to the
        // first when circle is set.
        if (ccpl.Count >= 2) {
            CompoundedCurve cs = new CompoundedCurve();
            CurveControlPoint p1 = ccpl[0];
            for (int i = 1; i < ccpl.Count; i++) {
                cs.Add(CreateCurveFromPoints(p1, ccpl[i]));
                p1 = ccpl[i];
            }
            if (circle) {
                cs.Add(CreateCurveFromPoints(p1, ccpl[0]));
            }
            return cs;
        }
        return null;
    }

    // Get point at index, optionally wrapped if circle.
    private CurveControlPoint GetPointAtIndex(int index) {
        // Out-of-range indices give null on an open curve or one with no points. On a loop they
        // are passed through Utils.Cycle with the point count.
        if (index < 0 || index >= points.Count) {
            if (!circle || points.Count == 0) { return null; }
        }
        index = Utils.Cycle(index, points.Count);
        return points[index];
    }

    // Update tangents for indices.
    private void UpdateTangents(int index) {
        // Updates the middle points of the triples starting at index-2 through index, so the
        // points at index-1, index and index+1 are refreshed. Example: index 3 refreshes points 2,
        // 3 and 4.
        for (int i = index-2; i <= index; i++) {
            UpdateTangents(GetPointAtIndex(i), GetPointAtIndex(i+1), GetPointAtIndex(i+2));
        }
    }

    // Update tangents for point.
    public void UpdateTangents(CurveControlPoint pt) {
        int i = points.IndexOf(pt);
        if (i >= 0) {
            UpdateTangents(i);
        }
    }

    // Update direction from a to c by b.
    private void UpdateTangents(CurveControlPoint prev, CurveControlPoint mid, CurveControlPoint next) {
        // A point with no neighbours on either side keeps its tangent.
        if (mid == null || (prev == null && next == null)) { return; }
        if (prev == null) {
            mid.tangentDirection = (next.position - mid.position).normalized;
        } else if (next == null) {
            mid.tangentDirection = (mid.position - prev.position).normalized;
        } else {
            // The two unit directions are averaged without renormalizing, so the tangent shortens
            // at sharp bends (about 0.71 at a right angle). Handle positions scale with it.
            mid.tangentDirection = ((next.position - mid.position).normalized
                                  + (mid.position - prev.position).normalized) / 2;
        }
    }

    /// <summary>
    /// With no reference point the last point is used. With no points at all the new point is
    /// placed at the object's position and faces its forward direction.
    /// </summary>
    private CurveControlPoint GetNewPoint(CurveControlPoint from) {
        if (from == null && points.Count > 0) {
            from = points[points.Count-1];
        }
        Vector3 position, tangent;
        if (from == null) {
            position = transform.position;
            tangent = transform.forward;
        } else {
            // The new point is placed 10 units along world +Z from the reference, so its tangent
            // is always world forward.
            position = from.position + Vector3.forward * 10;
            tangent = (position - from.position).normalized;
        }
        return new CurveControlPoint(position, tangent);
    }

    public void AddAfter(CurveControlPoint cp) {
        MarkDirty();
        int i = points.IndexOf(cp);
        // Points that are not in the list, including null, cause the new point to be appended.
        if (i < 0) { i = points.Count - 1; } // add to end.
        i++;
        points.Insert(i, GetNewPoint(cp));
        UpdateTangents(i);
    }

    public void Delete(CurveControlPoint cp) {
        MarkDirty();
        int i = points.IndexOf(cp);
        if (i < 0) { return; }
        points.RemoveAt(i);
        // After removal, index i holds the former successor, so the refresh covers the points on
        // both sides of the gap.
        UpdateTangents(i);
    }

    // Render curve.
    private void OnDrawGizmosSelected() {
        if (curve == null) { return; }
        // 200 straight segments from time 0 to 1 approximate the curve.
        float steps = 200;
        for (float t = 0f; t < steps; t++) {
            Gizmos.DrawLine(curve.Evaluate(t/steps),
                curve.Evaluate((t+1)/steps));
        }

        steps = 1000;

        Gizmos.color = Color.red;
        for (float t = 0; t < steps; t++) {
            // Asks MoveOverCurve to step 10 units backwards from each of 1000 sample times. It
            // then compares the straight-line distance to 10, so bends as well as stepping error
            // show up.
            float dist = -10;
            float tm;
            float err = Mathf.Abs(Vector3.Distance(curve.Evaluate(t/steps),
                curve.MoveOverCurve(t/steps, ref dist, 16, out tm))-10);
            if (err > 0.3333f) {
                // The red gets stronger as the error grows: an error of 5 gives half intensity.
                Gizmos.color =  Color.red * err/10;
                // The distance is reset because MoveOverCurve takes it by reference.
                dist = -10;
                Gizmos.DrawLine(curve.Evaluate(t/steps), curve.MoveOverCurve(t/steps, ref dist, 16, out tm));
            }
        }
    }
}
