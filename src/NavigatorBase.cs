using UnityEngine;

/// <summary>
/// A navigator that is an object of the scene: its position is its transform's, and the
/// NavigationMesh it registers with keeps its polygon, mesh and reachability up to date.
/// </summary>
public abstract class NavigatorBase : MonoBehaviour, Navigator
{
    [HideInInspector]
    public Transform cachedTransform;

    private bool _isActive = true;
    // Every travel layer by default.
    private int _travelLayers = ~0;

    protected virtual void Awake()
    {
        cachedTransform = transform;
    }

    public string objectName
    {
        get
        {
            return gameObject.name;
        }
    }

    public NavigationPolygon currentPolygon { get; set; }
    public NavigationMesh currentMesh { get; set; }
    public NavigationMesh ownerMesh { get; set; }

    public Vector3 position
    {
        get
        {
            return cachedTransform.position;
        }
        set
        {
            cachedTransform.position = value;
        }
    }

    public bool isActive
    {
        get
        {
            return _isActive;
        }
        set
        {
            _isActive = value;
        }
    }

    public bool isReachable { get; set; }

    /// <summary>
    /// A navigator forced on the mesh keeps its last polygon while it stands off the mesh.
    /// </summary>
    public bool forceOnMesh
    {
        get
        {
            return false;
        }
    }

    public GameObject connectedGameObject
    {
        get
        {
            return gameObject;
        }
    }

    public Transform connectedTransform
    {
        get
        {
            return cachedTransform;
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
