/*
 * On receiving OnSafeDestroy, drops one random pickup from the list a unit above this object,
 * under the same parent; an empty list drops nothing.
 */
using UnityEngine;
using System.Collections.Generic;

public class SpawnPickupOnDestroy : MonoBehaviour
{
    public List<GameObject> pickupPrefabs;

    void OnSafeDestroy ()
    {
        if (pickupPrefabs.Count > 0) {
            GameObject g = (GameObject)GameObject.Instantiate (Utils.PickRandom (pickupPrefabs), transform.position + Vector3.up, Quaternion.identity);
            g.transform.parent = transform.parent;
        }
    }
}
