using UnityEngine;

/// <summary>
/// One side of a NavigationPolygon, from one corner to the next, with the polygon across it (null
/// when the side is a wall). Crossings are worked out on the ground plane (x and z).
/// </summary>
public class PolygonEdge
{
    public Transform from;
    public Transform to;
    public NavigationPolygon polygon;

    public PolygonEdge(Transform from, Transform to, NavigationPolygon polygon)
    {
        this.from = from;
        this.to = to;
        this.polygon = polygon;
    }

    /// <summary>
    /// Where the line, extended both ways, crosses this edge: 0 at from, 1 at to, outside 0..1
    /// when it passes beside the edge, and 0.5 when it runs parallel to it.
    /// </summary>
    public float GetEdgeIntersect(Line l)
    {
        float lineTime;
        return GetEdgeIntersect(l, out lineTime);
    }

    /// <summary>
    /// Also gives where the crossing lies along the line (0 at its origin, 1 at its destination).
    /// </summary>
    public float GetEdgeIntersect(Line l, out float lineTime)
    {
        Vector3 d = l.destination - l.origin;
        Vector3 e = to.position - from.position;
        Vector3 w = from.position - l.origin;

        float denominator = Cross(d, e);
        if (Mathf.Abs(denominator) < 0.000001f)
        {
            lineTime = float.PositiveInfinity;
            return 0.5f;
        }

        lineTime = Cross(w, e) / denominator;
        return Cross(w, d) / denominator;
    }

    /// <summary>
    /// The ground-plane cross product: positive when b turns left of a, seen from above.
    /// </summary>
    public static float Cross(Vector3 a, Vector3 b)
    {
        return a.x * b.z - a.z * b.x;
    }
}
