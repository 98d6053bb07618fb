/*
 * Receives a callback when it acquires a target, given as that target's eyes.
 */
using UnityEngine;

public interface Targeter {
	void OnTargetAcquired(Eyes target);
}
