/*
 * Reparents this object under `parentTo` in Awake; a null `parentTo` moves it to the scene root.
 */
using UnityEngine;

public class TrainParenter : MonoBehaviour {
    public Transform parentTo;

    void Awake() {
        transform.parent = parentTo;
    }
}
