/*
 * Fires every child ArrowSpawner when the event is activated, and keeps firing while repeat is set
 * until Deactivate cancels it.
 */
using UnityEngine;

public class ArrowVolley : TriggeredEvent {
	private ArrowSpawner[] spawners;
	public bool repeat = false;
	public float minWaitTime = 3f;
	public float maxWaitTime = 6f;
	private float waitTime = 0f;
	public float arrowSpeed = 40f;

	void Start() {
		spawners = GetComponentsInChildren<ArrowSpawner>();
	}
	
	public override void Activate() {
		if(repeat) {
			waitTime = Random.Range(minWaitTime, maxWaitTime);
			// The repeat interval is drawn once per activation, between 3 and 6 seconds by
			// default.
			InvokeRepeating("Volley", 0f, waitTime);
		}
		else
			Volley();
	}

	public override void Deactivate() {
		CancelInvoke();
	}

	private void Volley() {
		foreach(ArrowSpawner spawner in spawners) {
			// Each spawner gets a speed up to 1.5 above or below arrowSpeed, so with 40 the speeds
			// fall between 38.5 and 41.5.
			spawner.arrowSpeed = arrowSpeed + Random.Range(-1.5f, 1.5f);
			spawner.Loose();
		}
		waitTime = Random.Range(minWaitTime, maxWaitTime);
	}
}
