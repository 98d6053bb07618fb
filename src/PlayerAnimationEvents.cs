/*
 * Receives named calls on an animated object and either forwards a message to forwardTo, which
 * defaults to the parent, or plays a named clip attached to this object, at its position, or
 * without a position.
 */
using UnityEngine;

[AddComponentMenu("Animation/Player Animation Events")]
public class PlayerAnimationEvents : MonoBehaviour {
	public GameObject forwardTo;
	
	
	void Start () {
		if(forwardTo == null) forwardTo = transform.parent.gameObject;
	}
	
	void Forward(string func){
		forwardTo.SendMessage(func);
	}
	
	void PlaySoundOnObject(string soundName){
		ManagedAudio.GetClip( soundName ).PlayOnce(gameObject);
	}
	void PlaySoundOnPosition(string soundName){
		ManagedAudio.GetClip( soundName ).PlayOnce(transform.position);
	}
	void PlaySoundOnListener(string soundName){
		ManagedAudio.GetClip( soundName ).PlayOnce();
	}
	
}
