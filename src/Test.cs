/*
 * Moves the object on the X-Z plane from input axes, scaled by frame time.
 */
using UnityEngine;

public class Test: MonoBehaviour {
	
	void LateUpdate() {
		transform.position += new Vector3( Input.GetAxis( "Horizontal" ), 0, Input.GetAxis( "Vertical" ) ) * Time.deltaTime;
	}
}
