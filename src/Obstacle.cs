using UnityEngine;

/// <summary>
/// Marks a box that enemies walk around (on the "Obstacle" layer). Its footprint is its
/// collider's bounds, seen from above.
/// </summary>
[AddComponentMenu("AI/Obstacle")]
public class Obstacle : MonoBehaviour
{
    /// <summary>
    /// The side of the footprint that faces along the normal (a hit normal), as a Face whose own
    /// normal points out of that side.
    /// </summary>
    public Face GetFace(Vector3 normal)
    {
        Bounds bounds = collider.bounds;

        // The side most nearly facing the normal: +x, -x, +z or -z.
        Vector3 side;
        if (Mathf.Abs(normal.x) > Mathf.Abs(normal.z))
        {
            side = new Vector3(Mathf.Sign(normal.x), 0f, 0f);
        }
        else
        {
            side = new Vector3(0f, 0f, Mathf.Sign(normal.z));
        }

        // Face takes its normal as cross(direction, up), so the side runs along cross(up, side).
        Vector3 along = Vector3.Cross(Vector3.up, side);
        Vector3 middle = bounds.center + Vector3.Scale(side, bounds.extents);
        middle.y = bounds.min.y;
        Vector3 half = Vector3.Scale(along, bounds.extents);

        return new Face(middle - half, middle + half);
    }
}
