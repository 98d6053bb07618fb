/*
 * Bezier control point with a single tangent direction shared by its two handles. ctrlIn and
 * ctrlOut are signed distances along that tangent. The default in-handle therefore sits one unit
 * behind the point and the out-handle one unit ahead.
 */
using UnityEngine;

[System.Serializable]
public class CurveControlPoint {
    public Vector3 position;
    public Vector3 tangentDirection;
    public float ctrlIn = -1;
    public float ctrlOut = 1;

    public CurveControlPoint(Vector3 pos, Vector3 tangent) {
        position = pos;
        tangentDirection = tangent;
    }

    // Derived control points.

    // Inpoint
    public Vector3 inPoint {
        // Because ctrlIn is normally negative, the in-handle lies behind the position along the
        // tangent.
        get { return position + ctrlIn * tangentDirection; }
        set {
            // The direction runs from the handle toward the point, so it keeps the tangent's
            // forward sense. Setting either handle also turns the other handle, which keeps its
            // own distance. Example: position at the origin and an in-handle set to (-2,0,0) give
            // tangent (1,0,0) and ctrlIn -2.
            Vector3 dir = (position - value);
            float dirMag = dir.magnitude;
            // A handle placed exactly on the point is ignored, which avoids dividing by zero.
            if (dirMag > 0) {
                tangentDirection = dir / dirMag;
                ctrlIn = -dirMag;
            }
        }
    }

    // and outpoint
    public Vector3 outPoint {
        get { return position + ctrlOut * tangentDirection; }
        set {
            Vector3 dir = (value - position);
            float dirMag = dir.magnitude;
            if (dirMag > 0) {
                tangentDirection = dir / dirMag;
                ctrlOut = dirMag;
            }
        }
    }
}
