using UnityEngine;

public class BombersDrawGizmo : MonoBehaviour {
    /// <summary>
    /// Editor marker showing position and facing.
    /// </summary>
    private void OnDrawGizmos() {
        Gizmos.color = Color.cyan;
        Gizmos.DrawSphere(transform.position, 1);
        Gizmos.DrawLine(transform.position, transform.position + transform.forward * 2);
    }
}
