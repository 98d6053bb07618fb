/*
 * Waits for level initialization, subscribes to the visibility system, and passes each view-entry
 * event to every registered targeter. At start the player's eyes are reported as entering view
 * once. Exit events are ignored.
 */
using UnityEngine;
using System.Collections.Generic;
using System.Collections;

[AddComponentMenu("AI/AIEyes")]
public class AIEyes : EyesBase
{
	private VisibilitySystem visi;
	private List<Targeter> listeners = new List<Targeter>(); 

	private IEnumerator Start()
	{
		yield return LevelInitialization.WaitUntilReady();

		visi = VisibilitySystem.instance;
		visi.SubscribeWatcher(this);

		GameObject player = GameObject.FindGameObjectWithTag("Player");
		// Only targeters registered by this point receive this initial player event; later
		// registrations see only later view events.
		this.OnEnterView(player.GetComponentInChildren<PlayerEyesAndRange>());
	}

	private void OnSafeDestroy()
	{
		visi.UnsubscribeWatcher(this);
	}

	public void RegisterTargeter(Targeter t)
	{
		listeners.Add(t);
	}

	public override void OnEnterView (Eyes other)
	{
		foreach(Targeter t in listeners)
		{
			t.OnTargetAcquired(other);
		}
	}

	public override void OnExitView(Eyes other)
	{
	}
}
