/*
 * Spawns fireballPrefab here on each activation. It fires at target's position, or straight along
 * this object's forward when fireBlind is set; with playerIsTarget, Start sets target to the
 * Player-tagged object.
 */
using UnityEngine;

public class LaunchFireball : TriggeredEvent
{
	public GameObject fireballPrefab;
	public Transform target;
	public TriggeredEvent[] triggerEvents;
	public float launchSpeed = 10;
	public bool playerIsTarget;
	public bool fireBlind;
	
	void Start ()
	{
		if (playerIsTarget)
			target = GameObject.FindWithTag("Player").transform;
	}

	public override void Activate()
	{
		Launch();
	}
	
	void Launch()
	{
		GameObject go = (GameObject)Instantiate(fireballPrefab, transform.position, Quaternion.identity);
		Fireball fb = go.GetComponentInChildren<Fireball>();
		// Leaving the array unassigned or empty keeps the fireball's own events.
		if (triggerEvents != null && triggerEvents.Length > 0)
			fb.triggerEvents = triggerEvents;
		if (fireBlind)
			fb.FireBlind(transform.forward);
		else
			fb.Fire(target.position);
	}

	public override void Deactivate()
	{
		// Don't care.
	}
}
