/*
 * A trigger volume whose flag is set when a collider enters; entering also deactivates its object,
 * and exiting clears the flag.
 */
using UnityEngine;

[AddComponentMenu("Waves and Spawning/Wave Trigger")]
public class WaveTrigger : MonoBehaviour
{
	protected bool		_triggered;
	
	public string		playerTag = "Player";
	
	public bool triggered
	{
		get
		{
			return _triggered;
		}
		set
		{
			_triggered = value;
		}
	}
	
	public void On()
	{
		// Uses the game object that this component's collider belongs to.
		collider.gameObject.active = true;
		triggered = false;
	}
	
	public void Off()
	{
		collider.gameObject.active = false;
		triggered = false;
	}
	
	private void OnTriggerEnter(Collider other)
	{
		// Off clears the flag, so the flag is set after it.
		Off();
		_triggered = true;
	}
	
	private void OnTriggerExit(Collider other)
	{
		_triggered = false;
	}
}
