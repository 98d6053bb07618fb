/*
 * Each LateUpdate moves this shadow to the average x and z of the stayBetween transforms while
 * keeping its own height, and with forceWorldUp points its forward axis straight down.
 */
using UnityEngine;
using System.Collections.Generic;


public class BlobShadowController : MonoBehaviour {
    private Transform trans;

    public bool forceWorldUp;
    public List<Transform> stayBetween = new List<Transform>();

    private void Start() {
        trans = transform;
    }

    private void LateUpdate() {
        if (stayBetween.Count > 0) {
            Vector3 pos = Vector3.zero;

            foreach (Transform t in stayBetween) {
                pos += t.position;
            }

            pos /= stayBetween.Count;

            trans.position = new Vector3(pos.x, trans.position.y, pos.z);
        }

        if (forceWorldUp) {
            trans.forward = -Vector3.up;
        }
    }
}
