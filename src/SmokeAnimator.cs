/*
 * Scrolls a material's texture horizontally at speed per second, wrapping the offset back into
 * 0..1.
 */
using UnityEngine;

public class SmokeAnimator : MonoBehaviour {
	public float speed = 0.3f;
	Material m;
	Vector2 offset;

	void Start() {
		m = renderer.material;
		// The random start keeps several copies of the smoke out of step.
		offset = new Vector2(Random.value, 0.0f);
		m.mainTextureOffset = offset;
	}

	void FixedUpdate() {
		offset.x -= Time.deltaTime * speed;
		m.mainTextureOffset = offset;
		if (offset.x < 0.0f)
			offset.x = 1.0f + offset.x;
	}
}
