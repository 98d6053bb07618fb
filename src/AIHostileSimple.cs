/*
 * Base for hostile-state behaviours. Subclasses supply Operate, which Enter starts as a coroutine,
 * and TakeHit, which Hit and Block call. Awake caches the AI, the character and the MetaAI object
 * tagged MetaAI, then calls the Initialize hook. Hit counts hits within a 5 second window and
 * starts Toss when hasToss is set. Toss is a knock-back sequence that kills the character if it
 * leaves the navigation mesh or if its body line touches tossMask.
 */
using UnityEngine;
using System.Collections;

public abstract class AIHostileSimple : MonoBehaviour, AIStateScript {

	protected AIObject ai;
	public Character character;
	protected MetaAI meta;

	protected AIMoveType restoreMove;
	public Transform headBone;
	public Transform footBone;
	public LayerMask tossMask;
	public bool hasToss = false;
	protected bool takingHit = false;
	protected bool tossing = false;
	private bool dropDown;
	public string tossAnim = "fallup";
	public string dropAnim = "falldown";
	public string standUp = "standup";
	public int hitsBeforeToss = 3;
	public float tossSpeed = 5f;
	public float tossDownTime = 1f;
	public float dropAnimationEnd = 0.7f;
	private Timer hitTimer;
	private int hitCount;

	public AIState implementsState {
		get { return AIState.hostile; }
	}

	protected void Awake() {
		ai = GetComponent<AIObject>();
		character = GetComponent<Character>();
		meta = GameObject.FindWithTag("MetaAI").GetComponent<MetaAI>();
		Initialize();
	}

	/// <summary>
	/// Runs at the end of Awake, after ai, character and meta are set.
	/// </summary>
	protected virtual void Initialize() {}

	public virtual void Enter() {
		enabled = true;
		meta.Register(gameObject);
		ai.eyes.isActive = true;
		foreach(Renderer r in ai.renderers)
			r.enabled = true;
		StartCoroutine(Operate());
	}
	
	public virtual void Exit() {
		enabled = false;
		meta.Unregister(gameObject);
		StopAllCoroutines();
		// A stopped toss or hit reaction cannot clear what it set, so it is cleared here.
		takingHit = false;
		tossing = false;
		ai.navigation.blockRotation = false;
		ai.navigation.blockForces = false;
		ai.navigation.FocusOff();
		// Stops every animation on the character, including one left playing by a stopped toss.
		character.animation.Stop();
	}

	private void BlockAllAction() {
		restoreMove = ai.motion.moveType;
		ai.motion.moveType = AIMoveType.stand;
	}

	private void ContinueAllAction() {
		ai.motion.moveType = restoreMove;
	}

	protected void TestDead() {
		if(ai.navigation.currentPolygon == null && !dropDown) {
			GetComponent<AIDead>().dieInstant = true;
			dropDown = true;
		}
	}
	
	protected IEnumerator DieAfter(float time) {
		yield return new WaitForSeconds(time);
		GetComponent<CharacterStats>().Kill(Scoring.MoveType.toss);
	}

	/// <summary>
	/// Hits outside the hostile state are ignored. With hitsBeforeToss at 3, the fourth hit inside
	/// one 5 second window starts Toss and plays no hit reaction. Hits during a toss or after the
	/// window has expired open a new window.
	/// </summary>
	public void Hit(CharacterAttackState.AttackType damageType) {
		if(ai.state != implementsState) {
			Debug.Log("Hit broadcast from different state.");
			return;
		}
		if(hasToss) {
			if(hitTimer && !tossing) {
				hitCount++;
				if(hitCount >= hitsBeforeToss) {
					hitCount = 0;
					StartCoroutine("Toss");
					return;
				}
			}
			else {
				hitTimer = new Timer(5f);
				hitCount = 0;
			}
		}

		TakeHit(damageType.source, false);
	}
	
	public void Block(CharacterAttackState.AttackType damageType) {
		if(ai.state != implementsState)
			return;
		TakeHit(damageType.source, true);
	}
	
	protected abstract IEnumerator Operate();
	protected abstract void TakeHit(GameObject attacker, bool blocking);

	private void BuildCollider() {
		StartCoroutine("DoTossCollisionChecks");
	}

	private void DestroyCollider() {
		StopCoroutine("DoTossCollisionChecks");
	}

	private IEnumerator DoTossCollisionChecks() {
		if(!headBone || !footBone) {
			yield break;
		}
		
		while(true) {
			Vector3 diff = (headBone.position - footBone.position) * 0.2f;
			if(Physics.Linecast(footBone.position - diff, headBone.position + diff, tossMask)) {
				GetComponent<CharacterStats>().Kill(Scoring.MoveType.toss);
				GetComponent<AIDead>().dieInstant = true;
				dropDown = true;
			}
			
			yield return null;
		}
	}
	/// <summary>
	/// Waits one frame, then gives up if the AI has left the hostile state. It then sets the
	/// character to die instantly and starts a 4 second DieAfter timeout, which is cancelled only
	/// once the character is standing again.
	/// </summary>
	protected IEnumerator Toss() {
		// Wait a little bit to make the body fall on the next frame, making the collision algorithm work
		Debug.Log("Starting toss for " + character.name + ".");
		yield return null;
		if(ai.state != implementsState) {
			yield break;
		}
		AIMoveType cur = ai.motion.moveType;
		ai.motion.moveType = AIMoveType.stand;
		ai.navigation.FocusOff();
		ai.navigation.blockRotation = true;
		ai.navigation.blockForces = true;
		ai.motion.StopAllMotion();
		BuildCollider();

		takingHit = true;
		tossing = true;

		GetComponent<AIDead>().dieInstant = true;
		Animation anim = character.animation;
		Debug.Log(character.name + " is flying through the air.");

		string name = tossAnim;
		float fadeTime = character.properties.GetFadeInTime(name);
		Vector3 dir = transform.forward;
		anim[name].time = 0f;
		anim.CrossFade(name, fadeTime);

		StartCoroutine("DieAfter", 4f);
		while(anim[name].normalizedTime < 1) {
			// Moves in world space, straight back along the direction taken at the start, at
			// tossSpeed units a second.
			transform.position -= dir * Time.deltaTime * tossSpeed;
			TestDead();
			yield return null;
		}
		anim.Blend(name, 0f, 0f);
		anim.Stop(name);
		
		Debug.Log(character.name + " is falling down.");
		name = dropAnim;
		anim[name].time = 0f;
		anim.CrossFade(name, 0f);
		
		while(anim[name].normalizedTime < 1) {
			TestDead();
			// Only the first dropAnimationEnd part of the fall slides, and during it a character
			// found off the mesh is killed.
			if(anim[name].normalizedTime < dropAnimationEnd) {
				transform.position -= dir * Time.deltaTime * tossSpeed;

				if(dropDown) {
					Debug.Log(character.name + " died in mid-air.");
					GetComponent<CharacterStats>().Kill(Scoring.MoveType.toss);
				}
			}
			yield return null;
		}
		
		Debug.Log(character.name + " is dazed by the fall.");
		DestroyCollider();
		
		Timer downTimer = new Timer(tossDownTime);
		while(downTimer) {
			TestDead();
			yield return null;
		}

		// During the lying phase, leaving the mesh is only recorded. The kill for it comes in this
		// single check after the phase.
		TestDead();
		if(dropDown) {
			GetComponent<CharacterStats>().Kill(Scoring.MoveType.toss);
		}


		anim.Blend(name, 0f, fadeTime);
		
		Debug.Log(character.name + " is trying to get back up.");
		name = standUp;
		anim[name].time = 0f;
		anim.CrossFade(name, fadeTime);

		while(anim[name].normalizedTime < 1) {
			TestDead();
			if(dropDown) {
				Debug.Log(character.name + " was unable to stand back up.");
				GetComponent<CharacterStats>().Kill(Scoring.MoveType.toss);
			}
			
			yield return null;
		}
		anim.Blend(name, 0f, fadeTime);
		
		takingHit = false;
		tossing = false;
		StopCoroutine("DieAfter");
		ai.navigation.blockRotation = false;
		ai.navigation.blockForces = false;
		ai.motion.moveType = cur;
		// Normal death handling returns only after the character has fully stood up.
		GetComponent<AIDead>().dieInstant = false;
		
		
		Debug.Log(character.name + " is back on his feet.\nstate: " + ai.state.ToString() + "\nhealth: " + character.stats.health);
	}
}
