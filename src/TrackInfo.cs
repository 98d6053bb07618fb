/*
 * Per-piece gaps read by TrackGenerator: preOffset is added before the piece and postOffset before
 * the next one, in the units of the curve length.
 */
using UnityEngine;

public class TrackInfo : MonoBehaviour {

    public float preOffset;
    public float postOffset;
}
