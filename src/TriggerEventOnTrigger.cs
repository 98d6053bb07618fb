/*
 * Passes a Player-tagged object entering this trigger to triggerEvent as Activate or Deactivate,
 * according to action. With triggerOnce set, only the first such entry counts; other action values
 * do nothing.
 */
using UnityEngine;

public class TriggerEventOnTrigger : MonoBehaviour
{
	public TriggeredEvent triggerEvent;
	public TriggerAction action;
	public bool triggerOnce = false;
	private bool triggered;
	
	private void OnTriggerEnter(Collider other)
	{
		if (triggered) return;
		
		if (other.gameObject.tag == "Player") {
			if (action == TriggerAction.activate) {
				triggerEvent.Activate();
			}
			if (action == TriggerAction.deactivate) {
				triggerEvent.Deactivate();
			}
			if (triggerOnce) {
				triggered = true;
			}
		}
	}	
}
