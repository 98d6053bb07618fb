/*
 * Holds an inspector GUIStyle; its per-frame Update does nothing.
 */
using UnityEngine;

public class Cheat : MonoBehaviour {

	public GUIStyle style;


	void Update () {
	}
}
