/*
 * Contract for parametric curves whose time runs from 0 to 1. Implementations can be evaluated,
 * measured, stepped along by distance, searched for closest points, boxed and reversed.
 */
using UnityEngine;

public interface Curve {
    float length { get; }
    Vector3 Evaluate(float time);
    Vector3 Derivative(float time);
    /// <summary>
    /// The iterations arguments here and below set how much effort an implementation may spend on
    /// its numeric search.
    /// </summary>
    float Reparameterize(float time, int iterations);
    Vector3 MoveOverCurve(float currentTime, ref float distance, int iterations, out float time);
    Vector3 ClosestPointOnCurve(Vector3 v, int iterations, out float time);
    Vector3 ClosestPointOnCurveBinary(Vector3 v, int iterations, out float time);
    Bounds Boundingbox(int iterations);
    Curve Flipped();
}
