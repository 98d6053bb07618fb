/*
 * Navigator interface: an A* traveller placed on a navigation mesh. It tracks its current polygon
 * and mesh, its owner mesh, reachability and the object it is attached to.
 */
using UnityEngine;

// Component for navigation mesh.
public interface Navigator : AStarTraveller {
    string objectName { get; }
    NavigationPolygon currentPolygon { get; set; }
    NavigationMesh currentMesh { get; set; }
    NavigationMesh ownerMesh { get; set; }

    Vector3 position { get; set; }

    bool isActive { get; set; }
    bool isReachable { get; set; }
    bool forceOnMesh { get; }
    GameObject connectedGameObject { get; }
    Transform connectedTransform { get; }
}
