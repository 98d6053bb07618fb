using UnityEngine;

/// <summary>
/// A navigator that is only a point on the mesh, a spot for an enemy to walk to. It belongs to an
/// object but does not move with it: only Relocate moves it, and only onto the mesh.
/// </summary>
public class SimpleWaypoint : Navigator
{
    private string name;
    private Transform owner;
    private Vector3 _position;
    private int _travelLayers = ~0;

    public static Navigator Create(Transform parent, string name)
    {
        SimpleWaypoint waypoint = new SimpleWaypoint();
        waypoint.name = name;
        waypoint.owner = parent;
        waypoint._position = parent.position;
        waypoint.isActive = true;
        return waypoint;
    }

    /// <summary>
    /// Moves the waypoint to the point and gives it the polygon there; false, leaving it where it
    /// was, when no mesh lies under the point.
    /// </summary>
    public static bool Relocate(Navigator n, Vector3 p)
    {
        foreach (NavigationMesh mesh in (NavigationMesh[])Object.FindObjectsOfType(typeof(NavigationMesh)))
        {
            NavigationPolygon polygon = mesh.FindQuadForPoint(p);
            if (polygon != null)
            {
                n.position = p;
                n.currentPolygon = polygon;
                n.currentMesh = mesh;
                n.ownerMesh = mesh;
                n.isReachable = true;
                return true;
            }
        }
        return false;
    }

    public string objectName
    {
        get
        {
            return owner.name + "/" + name;
        }
    }

    public NavigationPolygon currentPolygon { get; set; }
    public NavigationMesh currentMesh { get; set; }
    public NavigationMesh ownerMesh { get; set; }

    public Vector3 position
    {
        get
        {
            return _position;
        }
        set
        {
            _position = value;
        }
    }

    public bool isActive { get; set; }
    public bool isReachable { get; set; }

    /// <summary>
    /// Relocate never puts it off the mesh.
    /// </summary>
    public bool forceOnMesh
    {
        get
        {
            return true;
        }
    }

    public GameObject connectedGameObject
    {
        get
        {
            return owner.gameObject;
        }
    }

    public Transform connectedTransform
    {
        get
        {
            return owner;
        }
    }

    public int travelLayers
    {
        get
        {
            return _travelLayers;
        }
        set
        {
            _travelLayers = value;
        }
    }
}
