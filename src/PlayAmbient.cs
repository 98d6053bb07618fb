/*
 * Looks up a managed clip by ID on Awake and starts it looping on this object after the configured
 * delay.
 */
using UnityEngine;
using System.Collections;

public class PlayAmbient : MonoBehaviour {
	
	public string soundID;
	public float startAfterSeconds = 0;
	
	ManagedClip sound;
	
	void Awake() {
		sound = ManagedAudio.GetClip( soundID );
		StartCoroutine( "PlayOffset" );
	}

	IEnumerator PlayOffset() {
		yield return new WaitForSeconds( startAfterSeconds );
		sound.PlayLooping( gameObject );
	}
}
