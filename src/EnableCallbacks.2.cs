/*
 * Enable and disable hooks that can be called on objects which are not components.
 */
using UnityEngine;

public interface EnableCallbacks {
	void OnEnable();
	void OnDisable();
}
