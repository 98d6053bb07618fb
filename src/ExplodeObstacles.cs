/*
 * On activation this spawns the explosion prefab here and plays one random sound from
 * explosionSounds. It strips every collider from each object in objectsToRemove. On the next frame
 * it gives each object a box collider and a rigidbody and pushes it away, then destroys them all
 * three seconds later.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

/**
  * This class explodes objects in the scene. CRACK THEM WALLS
  */
public class ExplodeObstacles : TriggeredEvent
{
	public GameObject explosion;
	public GameObject[] objectsToRemove;
	public List<string> explosionSounds;

	private Transform trans;

	void Start()
	{
		trans = transform;
	}

	public override void Activate()
	{
		StartCoroutine("Explode");
	}
	
	IEnumerator Explode()
	{
		GameObject gex = (GameObject) Instantiate(explosion, trans.position, Quaternion.identity);
		Explosion ex = gex.GetComponentInChildren<Explosion>();
		// Clears the spawned Explosion's sound list; the sound comes from this component's list
		// instead.
		ex.explosionSounds = null;
		ManagedAudio.GetClip(Utils.PickRandom(explosionSounds)).PlayOnce();

		foreach (GameObject go in objectsToRemove) {
			Collider[] colls = go.GetComponentsInChildren<Collider>();
			if (colls != null) {
				foreach (Collider col in colls) {
					Destroy (col);
				}
			}
		}

		// Destroy takes effect at the end of the frame, so waiting one frame removes the old
		// colliders before the BoxCollider is added.
		yield return null;
		
		foreach (GameObject go in objectsToRemove) {
			go.AddComponent<BoxCollider>();

			Rigidbody rb = go.GetComponentInChildren<Rigidbody>();
			if (rb == null) {
				rb = go.AddComponent<Rigidbody>();
			}

			// Explosion force of 500 within radius 100 with upward modifier 5, plus a push of 150
			// straight away from this object.
			rb.AddExplosionForce(500f, this.transform.position, 100f, 5f);
			rb.AddForce((go.transform.position - trans.position).normalized * 150f);
		}
		yield return new WaitForSeconds(3);
		foreach (GameObject go in objectsToRemove) {
			Utils.SafeDestroy(go);
		}
	}

	public override void Deactivate()
	{
		// Don't care.
	}
	
	void OnDrawGizmos()
	{
		Gizmos.color = Color.yellow * 0.7f;
		Gizmos.DrawSphere(transform.position, 1f);
	}
}
