using UnityEngine;
using System.Collections.Generic;

/// <summary>
/// A convex polygon of a NavigationMesh, its corners listed in order round it (either way round).
/// Two polygons whose edges join the same two corner points are neighbours across that edge. A
/// navigator may enter a polygon only when the polygon's layer is in its travelLayers. Whether a
/// point lies on the polygon is judged from above, on x and z.
/// </summary>
[System.Serializable]
public class NavigationPolygon : AStarNode
{
    public Transform[] corners;
    public int layer = 0;

    /// <summary>
    /// The middle of the polygon, where a navigator passing through it aims. Set by Link.
    /// </summary>
    [HideInInspector]
    public Vector3 playerPosition;

    private List<PolygonEdge> edges = new List<PolygonEdge>();
    private List<AStarNode> _neighbours = new List<AStarNode>();

    public List<AStarNode> neighbours
    {
        get
        {
            return _neighbours;
        }
    }

    /// <summary>
    /// Called by the mesh as it wakes: finds the middle and the polygon across each edge.
    /// </summary>
    public void Link(NavigationPolygon[] polygons)
    {
        playerPosition = Vector3.zero;
        foreach (Transform corner in corners)
        {
            playerPosition += corner.position;
        }
        playerPosition /= corners.Length;

        edges.Clear();
        _neighbours.Clear();
        for (int i = 0; i < corners.Length; i++)
        {
            Transform a = corners[i];
            Transform b = corners[(i + 1) % corners.Length];

            NavigationPolygon across = null;
            foreach (NavigationPolygon other in polygons)
            {
                if (other != this && other.HasEdge(a.position, b.position)) across = other;
            }

            edges.Add(new PolygonEdge(a, b, across));
            if (across != null) _neighbours.Add(across);
        }
    }

    private bool HasEdge(Vector3 a, Vector3 b)
    {
        for (int i = 0; i < corners.Length; i++)
        {
            Vector3 p = corners[i].position;
            Vector3 q = corners[(i + 1) % corners.Length].position;
            if (((p - a).sqrMagnitude < 0.0001f && (q - b).sqrMagnitude < 0.0001f) ||
                ((p - b).sqrMagnitude < 0.0001f && (q - a).sqrMagnitude < 0.0001f))
            {
                return true;
            }
        }
        return false;
    }

    /// <summary>
    /// True when the point lies inside or on the border (within a millimetre), seen from above.
    /// </summary>
    public bool Contains(Vector3 point)
    {
        foreach (PolygonEdge edge in edges)
        {
            Vector3 a = edge.from.position;
            Vector3 e = edge.to.position - a;
            // The middle tells which side of the edge is inside.
            float inside = Mathf.Sign(PolygonEdge.Cross(e, playerPosition - a));
            if (inside * PolygonEdge.Cross(e, point - a) < -0.001f * e.magnitude) return false;
        }
        return true;
    }

    /// <summary>
    /// The edge through which the line leaves this polygon, wall or not, and how far along the line
    /// (0..1) it does; null when the line does not leave it. A line through a corner counts as leaving
    /// through the edge it crosses farther from that edge's ends.
    /// </summary>
    public PolygonEdge GetExitEdge(Line l, out float time)
    {
        PolygonEdge exit = null;
        float best = -1f;
        time = 0f;
        // A centimetre of slack either way, in line time, for an origin or end on the border.
        float slack = 0.01f / Mathf.Max(l.length, 0.0001f);

        foreach (PolygonEdge edge in edges)
        {
            Vector3 a = edge.from.position;
            Vector3 e = edge.to.position - a;
            // Only an edge that the line crosses from the inside outwards.
            if (PolygonEdge.Cross(e, l.destination - l.origin) * PolygonEdge.Cross(e, playerPosition - a) >= 0f) continue;

            float t;
            float s = edge.GetEdgeIntersect(l, out t);
            float margin = Mathf.Min(s, 1f - s);
            if (t >= -slack && t <= 1f + slack && margin > -0.001f && margin > best)
            {
                exit = edge;
                best = margin;
                time = t;
            }
        }
        return exit;
    }

    /// <summary>
    /// The edge through which the line leaves into a polygon that the navigator may enter; null
    /// when it leaves through a wall or a polygon closed to it, or does not leave at all.
    /// </summary>
    public PolygonEdge GetEdgeIntersect(Line l, Navigator n)
    {
        float time;
        PolygonEdge edge = GetExitEdge(l, out time);
        if (edge == null || edge.polygon == null || !CanMoveTo(edge.polygon, n)) return null;
        return edge;
    }

    /// <summary>
    /// The edge of a that leads into b; null when they are not neighbours.
    /// </summary>
    public static PolygonEdge GetNeighbourEdge(NavigationPolygon a, NavigationPolygon b)
    {
        foreach (PolygonEdge edge in a.edges)
        {
            if (edge.polygon == b) return edge;
        }
        return null;
    }

    public bool CanMoveTo(AStarNode neighbour, AStarTraveller traveller)
    {
        return (traveller.travelLayers & (1 << ((NavigationPolygon)neighbour).layer)) != 0;
    }

    /// <summary>
    /// From middle to middle.
    /// </summary>
    public float DistanceTo(AStarNode neighbour, AStarNode comingFrom, AStarTraveller traveller)
    {
        return Vector3.Distance(playerPosition, ((NavigationPolygon)neighbour).playerPosition);
    }

    /// <summary>
    /// The straight distance, never more than a path of middle-to-middle steps.
    /// </summary>
    public float EstimatedDistanceTo(AStarNode goal)
    {
        return Vector3.Distance(playerPosition, ((NavigationPolygon)goal).playerPosition);
    }
}
