/*
 * Gizmo helpers that draw circles and rings flat in the XZ plane by rotating a radius vector
 * around the Y axis.
 */
using UnityEngine;

public static class GizmosUtils {
    // Draw a circle in the XZ plane.
    public static void DrawCircleXZ(Vector3 p, float r) {
        // Steps of 12 degrees give 30 chords for a full turn.
        int increment = 12;
        Quaternion quat = Quaternion.Euler(0, increment, 0);
        Vector3 vector = new Vector3(r, 0, 0);
        Vector3 nextVector;
        // Each step draws a chord from the current radius vector to the vector rotated by one more
        // step.
        for (int i = increment; i <= 360; i+= increment) {
            nextVector = quat * vector;
            Gizmos.DrawLine(p + vector, p + nextVector);
            vector = nextVector;
        }
    }

    // Draw a ring (empty circle) in the XZ plane.
    public static void DrawRingXZ(Vector3 p, float r1, float r2) {
        // Steps of 24 degrees give 15 segments on each of the two circles.
        int increment = 24;
        Quaternion quat = Quaternion.Euler(0, increment, 0);
        Vector3 n1, n2, v1 = new Vector3(r1, 0, 0), v2 = new Vector3(r2, 0, 0);
        for (int i = increment; i <= 360; i+= increment) {
            n1 = quat * v1;
            n2 = quat * v2;
            Gizmos.DrawLine(p + v1, p + n1);
            Gizmos.DrawLine(p + v2, p + n2);
            // A spoke joins the inner and outer circles at every step.
            Gizmos.DrawLine(p + v1, p + v2);
            v1 = n1; v2 = n2;
        }
    }

}
