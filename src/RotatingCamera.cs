/*
 * Orbit camera rig: this object follows the target and spins around it, while cam sits on an arm
 * whose length the zoom input sets.
 */
using UnityEngine;

public class RotatingCamera : MonoBehaviour {

	public Transform target;
	public Transform cam;
	public float minRange = 3.0f;
	public float maxRange = 25.0f;
	public float height = 0.5f;
	public float zoomSpeed = 0.9f;
	public float rotateSpeed = 40.0f;
	public float autoRotateFraction = 0.6f;
	public float scrollWheelPower = 3.0f;

	bool autoRotate = true;
	public float curRange = 0.5f;

	void LateUpdate() {
		float x = -Input.GetAxis("Horizontal");
		float z = -Input.GetAxis("Vertical") - Input.GetAxis("Mouse ScrollWheel") * scrollWheelPower;

		if (x != 0.0f)
			autoRotate = false;

		// curRange is kept in 0..1 and mapped onto the arm length, e.g. 0.5 gives 14 between 3 and
		// 25.
		curRange = Mathf.Clamp01(curRange + z * Time.deltaTime * zoomSpeed);

		transform.position = target.position;
		cam.localPosition = (new Vector3(0,height,1)).normalized * Mathf.Lerp(minRange, maxRange, curRange);
		cam.LookAt(transform.position);

		// Auto-rotation stops at the first horizontal input, and nothing here turns it back on.
		if (autoRotate)
			x = autoRotateFraction;
		transform.Rotate(0.0f, x * rotateSpeed * Time.deltaTime, 0.0f);
	}
}
