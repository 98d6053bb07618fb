/*
 * Once the level reports ready, this calls Activate on triggerEvent when action is activate, and
 * Deactivate for any other action.
 */
using UnityEngine;
using System.Collections;

public class TriggerEventOnStartLevel : MonoBehaviour
{
	public TriggeredEvent triggerEvent;
	public TriggerAction action;

	IEnumerator Start()
	{
		yield return LevelInitialization.WaitUntilReady();

		if (action == TriggerAction.activate) {
			triggerEvent.Activate();
		}
		else {
			triggerEvent.Deactivate();
		}
	}
}
