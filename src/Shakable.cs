/*
 * Object that can be shaken with a given power.
 */
using UnityEngine;

public interface Shakable {
	void Shake(float power);
}
