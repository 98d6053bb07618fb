/*
 * A bomb that, on collision, spawns explosionPrefab at its position, parented to the bomb's
 * grandparent or to the scene root, and destroys itself.
 */
using UnityEngine;

public class Bomb : MonoBehaviour {
    public GameObject explosionPrefab;

    private void Start() {
        rigidbody.centerOfMass = Vector3.up * 2;
    }

    private void OnCollisionEnter() {
        GameObject explosion = (GameObject) Instantiate(explosionPrefab, transform.position, Quaternion.identity);
        explosion.transform.parent = transform.parent == null ? null : transform.parent.parent;

        Destroy(gameObject);
    }
}
