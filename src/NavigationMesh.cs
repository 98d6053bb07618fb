using UnityEngine;
using System.Collections.Generic;

/// <summary>
/// The floor that enemies walk on: convex polygons whose corners are transforms, usually children
/// of this object, with neighbours found where two polygons share an edge. Navigators register
/// with it, and each frame it finds the polygon under each one.
/// </summary>
[AddComponentMenu("AI/NavigationMesh")]
public class NavigationMesh : MonoBehaviour
{
    public NavigationPolygon[] polygons = new NavigationPolygon[0];

    // How far short of a wall a clamped move stops, so the navigator stays inside its polygon.
    private const float wallMargin = 0.05f;

    private List<Navigator> navigators = new List<Navigator>();

    void Awake()
    {
        foreach (NavigationPolygon polygon in polygons)
        {
            polygon.Link(polygons);
        }
    }

    /// <summary>
    /// Registers the navigator with the mesh under it, or with the first mesh when it stands on
    /// none, and sets its polygon at once. Null when the level has no mesh.
    /// </summary>
    public static NavigationMesh RegisterNavigator(Navigator n)
    {
        NavigationMesh[] meshes = (NavigationMesh[])FindObjectsOfType(typeof(NavigationMesh));
        if (meshes.Length == 0) return null;

        NavigationMesh mesh = meshes[0];
        foreach (NavigationMesh m in meshes)
        {
            if (m.FindQuadForPoint(n.position) != null)
            {
                mesh = m;
                break;
            }
        }

        mesh.navigators.Add(n);
        n.ownerMesh = mesh;
        mesh.UpdateNavigator(n);
        return mesh;
    }

    public void UnregisterNavigator(Navigator n)
    {
        navigators.Remove(n);
    }

    void LateUpdate()
    {
        // Late, so every move of the frame is counted.
        foreach (Navigator n in navigators.ToArray())
        {
            if (n.connectedGameObject == null)
            {
                navigators.Remove(n);
                continue;
            }
            UpdateNavigator(n);
        }
    }

    private void UpdateNavigator(Navigator n)
    {
        NavigationPolygon polygon = FindQuadForPoint(n.position);
        n.isReachable = polygon != null;

        if (polygon != null || !n.forceOnMesh)
        {
            n.currentPolygon = polygon;
            n.currentMesh = (polygon != null ? this : null);
        }
    }

    /// <summary>
    /// The polygon under the point, seen from above; where polygons lie over each other, the one
    /// nearest in height. Null off the mesh.
    /// </summary>
    public NavigationPolygon FindQuadForPoint(Vector3 p)
    {
        NavigationPolygon found = null;
        foreach (NavigationPolygon polygon in polygons)
        {
            if (polygon.Contains(p) && (found == null ||
                Mathf.Abs(polygon.playerPosition.y - p.y) < Mathf.Abs(found.playerPosition.y - p.y)))
            {
                found = polygon;
            }
        }
        return found;
    }

    public Vector3 ClampMoveVector(Navigator n, Vector3 move)
    {
        return ClampMoveVector(n, move, ~0);
    }

    /// <summary>
    /// Shortens the move from the navigator's position so that it ends on the mesh, crossing only
    /// into polygons whose layer is in travelLayers; it stops just short of the first edge that
    /// it may not cross. A navigator off the mesh moves freely.
    /// </summary>
    public Vector3 ClampMoveVector(Navigator n, Vector3 move, int travelLayers)
    {
        Vector3 start = n.position;
        NavigationPolygon polygon = n.currentPolygon;
        if (polygon == null || !polygon.Contains(start)) polygon = FindQuadForPoint(start);
        if (polygon == null) return move;

        Line line = new Line(start, start + move);

        // Follows the move from polygon to polygon; a convex polygon is crossed at most once.
        for (int i = 0; i < polygons.Length; i++)
        {
            if (polygon.Contains(line.destination)) return move;

            float time;
            PolygonEdge edge = polygon.GetExitEdge(line, out time);
            if (edge == null) return Vector3.zero;

            if (edge.polygon == null || (travelLayers & (1 << edge.polygon.layer)) == 0)
            {
                return move * Mathf.Max(0f, time - wallMargin / line.length);
            }
            polygon = edge.polygon;
        }
        return move;
    }
}
