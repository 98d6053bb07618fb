/*
 * Applies Activate or Deactivate to every event in triggeredEvents after delay seconds; an action
 * of neither kind does nothing. startMode and waveNumber are only stored here.
 */
using UnityEngine;
using System.Collections;

public class WaveEvent : MonoBehaviour 
{
	public enum StartEvent
	{
		waveEnds,
		waveStarts
	};
	
	public StartEvent startMode = StartEvent.waveStarts;
	
	public int waveNumber = -1;
	public TriggerAction action;

	public float delay = 0;
	
	public TriggeredEvent[] triggeredEvents;

	public void Activate()
	{
		StartCoroutine(ActivateImpl());
	}

	protected IEnumerator ActivateImpl()
	{
		// The delay runs inside a coroutine, so Activate returns at once.
		yield return new WaitForSeconds(delay);
		
		if (action == TriggerAction.activate) {
			foreach (TriggeredEvent t in triggeredEvents) {
				t.Activate();
			}
		}
		else if (action == TriggerAction.deactivate) {
			foreach (TriggeredEvent t in triggeredEvents) {
				t.Deactivate();
			}
		}
	}
}
