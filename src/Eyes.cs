/*
 * Sight sensor: position, facing, range, angle and layer mask. It is notified when other eyes
 * enter or leave its view.
 */
using UnityEngine;

public interface Eyes {
    Vector3  position		{ get; }
    Vector3  forward		{ get; }
    float    viewRange		{ get; }
    float    viewAngle		{ get; }
    LayerMask layerMask		{ get; }
    bool     isActive		{ get; set; }
    // as a convenience.
    GameObject objectRoot	{ get; }

    void OnEnterView(Eyes other);
    void OnExitView(Eyes other);
}
