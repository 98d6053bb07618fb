/*
 * Turns a fire hazard on and off. Activate starts all child particle emitters, makes the child
 * capsule colliders solid and fades the flicker intensity to 1 over a second; Deactivate reverses
 * each of these. Each property reads the first child component and writes to all of them, so Start
 * must find at least one of each type.
 */
using UnityEngine;
using System.Collections;

public class FireObstacle : TriggeredEvent
{
	private ParticleEmitter[] emitters;
	private CapsuleCollider[] colliders;
	private FireFlicker[] flickers;
	
	void Start ()
	{
		emitters = GetComponentsInChildren<ParticleEmitter>();
		colliders = GetComponentsInChildren<CapsuleCollider>();
		flickers = GetComponentsInChildren<FireFlicker>();
	}
	
	bool emitting {
		get {
			return emitters[0].emit;
		}
		set {
			foreach (ParticleEmitter pe in emitters) {
				pe.emit = value;
			}
		}
	}
	
	bool colliding {
		get {
			return !colliders[0].isTrigger;
		}
		set {
			foreach (CapsuleCollider cc in colliders) {
				cc.isTrigger = !value;
			}
		}
	}
	
	float flickerIntensity {
		get {
			return flickers[0].intensityFactor;
		}
		set {
			foreach (FireFlicker ff in flickers) {
				ff.intensityFactor = value;
			}
		}
	}

	public override void Activate ()
	{
		emitting = true;
		colliding = true;
		// Stopping by name first keeps a single fade running when calls alternate quickly.
		StopCoroutine("FadeLights");
		StartCoroutine("FadeLights", 1f);
	}
	
	public override void Deactivate ()
	{
		emitting = false;
		colliding = false;
		StopCoroutine("FadeLights");
		StartCoroutine("FadeLights", 0f);
	}
	
	IEnumerator FadeLights (float targetValue)
	{
		Timer timer = new Timer(1f, true);
		
		// The fade starts from the current intensity, so an interrupted fade carries on from where
		// it stopped.
		float source = flickerIntensity;
		float dest = targetValue;
		
		while(timer) {
			flickerIntensity = Mathf.Lerp(source, dest, timer.progress);
			yield return null;
		}
		
		// Snaps to the exact target once the timer ends.
		flickerIntensity = targetValue;	
	}

}
