/*
 * A pickup that pops upward on spawn and settles on its first collision. When touched by anything
 * carrying an Inventory, it is consumed with a fade-and-rise animation and then destroyed.
 */
using UnityEngine;
using System.Collections;

public class PickupItem : MonoBehaviour
{
	public enum Type {
		cherry,
		shield
	}
	public Type type;
	public Shader fadeShader;
	public GameObject pickupEffectPrefab;
	public float power = 500;
	public float popupHeight = 1.3f;

	void Start() {
		rigidbody.AddForce(Vector3.up * power);
	}

	void OnCollisionEnter (Collision c) {
		// Any first contact turns it into a static trigger, so later touches arrive through
		// OnTriggerEnter.
		collider.isTrigger = true;
		rigidbody.useGravity = false;
		rigidbody.isKinematic = true;
		if (c.gameObject.GetComponent<Inventory>())
			OnTriggerEnter(c.collider);
	}

	void OnTriggerEnter(Collider c) {
		Inventory inv = c.gameObject.GetComponent<Inventory>();
		if (inv) {
			// The pickup is consumed even when CanPickup refuses it; only the inventory grant
			// depends on that check.
			if (inv.CanPickup(type))
				inv.ReceiveItem(type);
			Destroy(collider);
			Destroy(rigidbody);
			StartCoroutine("AnimatePickup");
		}
	}

	IEnumerator AnimatePickup() {
		if (pickupEffectPrefab)
			Instantiate(pickupEffectPrefab, transform.position, Quaternion.identity);
		Renderer r = GetComponentInChildren<Renderer>();
		Color c = r.material.color;
		c.a = 1.0f;
		r.material.shader = fadeShader;
		r.material.color = c;
		Timer t = new Timer(1.0f);
		Vector3 from = transform.position;
		Vector3 to = from + Vector3.up * popupHeight;
		while (t) {
			c.a = Mathf.Lerp(1.0f, 0.0f, t.progress);
			r.material.color = c;
			// Square-root easing rises fast, then slows: at a quarter of the second it is already
			// half of popupHeight up.
			transform.position = Vector3.Lerp(from, to, Mathf.Sqrt(t.progress));
			yield return null;
		}
		Utils.SafeDestroy(gameObject);
	}
}
