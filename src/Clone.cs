/*
 * On start, spawns the assigned ragdoll prefab aligned to this object's pose and motion.
 */
using UnityEngine;


public class Clone : MonoBehaviour {

    public GameObject ragdoll;

	// Use this for initialization
	void Start () {
        Ragdoll.CreateAlignedRagdoll(gameObject, ragdoll);
	}
}
