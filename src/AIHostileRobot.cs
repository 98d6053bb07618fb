/*
 * Drives a robot enemy while its AI is in the hostile state. Enter registers it with MetaAI and
 * starts Operate, a loop that walks toward the target and then either keeps up melee strikes while
 * the target stays close or, if MetaAI allows and no cooldown runs, plays a repeated shooting
 * animation. A parallel Hitting coroutine runs a melee strike whenever Operate raises the hitting
 * flag. Hit and Block start hit reactions, and enough hits in a short window start Toss, a
 * knock-back sequence that can kill the robot. The shared flags takingHit, tossing and block hold
 * back other actions while set, and Exit clears them.
 */
using UnityEngine;
using System.Collections;

[AddComponentMenu ("AI/AIHostileRobot")]
public class AIHostileRobot : MonoBehaviour, AIStateScript {

	protected AIObject ai;
	private MetaAI meta;

	public Vector3 aimOffset = new Vector3 (0, -3, 0);

	public float attackDuration = 4.0f;
	public float shotInterval = 2.0f;
	public float shotCooldown = 2.0f;
	public float rewindAttackAnimationAfter = 1.0f;
	public float breakOffDuration = 1.0f;
	/// <summary>
	/// stopRunningRange and resumeRunningRange form a gap: melee starts only inside 5 units and
	/// goes on until the target is beyond 6, so a target near the 5 unit edge does not flip the
	/// robot in and out of melee.
	/// </summary>
	public float stopRunningRange = 5.0f;
	public float resumeRunningRange = 6.0f;
	public float shootingRange = 8.0f;
	protected bool takingHit = false;
	public Character character;
	private CharacterStats charStats;

	public PlayMode hitAnimsPlayMode;
	public int hitsBeforeToss = 3;
	public int maxShotsPerAttack = 3;
	public float prepareAttackEndTime = 0.4f;
	public float unsetAttackingAfterTime = 0.5f;
	public float relocationDistanceThreshold = 7.0f;
	public float knockDownMinTime = 2.0f;
	public float knockDownMaxTime = 3.0f;
	public float rewindTo = 0.0f;
	public float attackDamage = 10.0f;
	public float tossSpeed = 5.0f;
	public float tossDownTime = 1.0f;

	private int shotsFiredPerAttack = 0;
	public float meleeRange = 5.0f;
	public float dropAnimationEnd = 0.7f;

	public string tossAnim = "fallup";
	public string dropAnim = "falldown";
	public string standUp = "standup";
	public string[] hitAnims = {"gethit1", "gethit2"};
	public string[] meleeAttackAnimations = {"attack1", "attack2"};
	public string attackAnimation = "shoot";
	private AnimationState attackAnimationState;
	private ProjectileWeapon weapon;
	private AIMoveType restoreMove;
	private bool block;
	private bool hitting;
	private bool inMelee;
	private bool tossing;

	public bool hasToss = true;

	/// <summary>
	/// hitTimer bounds the window in which hits count toward a toss; cooldown spaces ranged
	/// attacks. Both are tested as booleans, as every Timer in this file is.
	/// </summary>
	private Timer hitTimer;
	private Timer cooldown;
	private int hitCount = 0;

	public Transform headBone;
	public Transform footBone;
	public LayerMask tossMask;
	private bool attacking;
	private bool knockedDown;
	private bool dropDown;

	public AIState implementsState {
		get { return AIState.hostile; }
	}

	/// <summary>
	/// Needs an object tagged MetaAI in the scene. The attack animation state is looked up once
	/// here by the attackAnimation name.
	/// </summary>
	protected virtual void Awake() {
		ai = GetComponent<AIObject>();
		character = GetComponent<Character>();
		charStats = GetComponent<CharacterStats>();
		meta = GameObject.FindWithTag("MetaAI").GetComponent<MetaAI>();
		weapon = GetComponentInChildren<ProjectileWeapon>();
		attackAnimationState = character.animation[attackAnimation];
	}

	public void Enter() {
		Debug.Log("Enter Hostile mode");
		enabled = true;
		ai.eyes.isActive = true;
		foreach(Renderer r in ai.renderers)
			r.enabled = true;
		meta.Register(gameObject);
		StartCoroutine(Operate());
	}
	

	public void Exit() {
		Debug.Log("Exit Hostile mode");
		// This ends Operate, Hitting and any running toss, hit reaction, strike or DieAfter
		// timeout at once.
		StopAllCoroutines();
		// A stopped strike, hit reaction or toss cannot clear what it set, so it is cleared here.
		attacking = false;
		takingHit = false;
		tossing = false;
		ai.navigation.blockRotation = false;
		ai.navigation.blockForces = false;
		ai.navigation.FocusOff();
		enabled = false;
		meta.Unregister(gameObject);
	}

	/// <summary>
	/// Saves the current move type and sets block, which makes Operate skip walking and both attack
	/// kinds. ContinueAllAction restores the saved move type, so the two must be used as a pair.
	/// </summary>
	private void BlockAllAction() {
		restoreMove = ai.motion.moveType;
		ai.motion.moveType = AIMoveType.stand;
		block = true;
	}

	private void ContinueAllAction() {
		ai.motion.moveType = restoreMove;
		block = false;
	}

	/// <summary>
	/// The random start delay of 0 to 5 seconds makes robots that enter together begin at different
	/// times.
	/// </summary>
	protected IEnumerator Operate() {
		yield return new WaitForSeconds(Random.Range(0f, 5f));

		StartCoroutine("Hitting");
		while(true) {
			// Set idle posture
			ai.motion.moveType = AIMoveType.stand;
			// Rewinds the shooting animation so every ranged attack starts from its first frame.
			attackAnimationState.normalizedTime = 0;
			meta.RequestIdleRanged(gameObject);

			// Walk towards any target but stop shortly in front of it.
			if(!block && !tossing) {
				ai.navigation.useCustomRotation = false;
				ai.navigation.FocusOff();
				yield return ai.motion.SetRangedTargetWhileScanning(ai.targetNavigator, shootingRange, stopRunningRange, AIMoveType.walk, !ai.motion.isStuck);
			}
			else
				yield return null;

			// When the target is close enough, initiate a melee strike.
			if((ai.targetNavigator.position - transform.position).FlattenY().sqrMagnitude < stopRunningRange * stopRunningRange) {
				inMelee = true;

				// Each pass asks MetaAI again for melee permission, so MetaAI can end melee
				// between strikes.
				while((ai.targetNavigator.position - transform.position).FlattenY().sqrMagnitude < resumeRunningRange * resumeRunningRange &&
						meta.RequestMeleeAttack(gameObject) && !block && !tossing) {
					ai.motion.desiredDistance = 2f;
					hitting = true;
					ai.motion.moveType = AIMoveType.stand;
					yield return ai.motion.WhileInMelee(ai.targetNavigator, 0f);
					hitting = false;
				}
				inMelee = false;
				// Ends any registered melee attack once the robot leaves melee.
				RemoveLethal();
			}
			// Otherwise, prepare, aim and fire at the player.
			else if(!cooldown && meta.RequestRangedAttack(gameObject) && !block && !tossing) {
				ai.motion.moveType = AIMoveType.stand;

				ai.navigation.FocusOn(ai.targetNavigator.connectedGameObject);
				attackAnimationState.time = 0f;
				character.animation.CrossFade(attackAnimation, character.properties.GetFadeInTime(attackAnimation));

				// Aim at the player for at most attackDuration seconds.
				Timer t = new Timer(attackDuration);
				ai.navigation.FocusOn(ai.currentTarget);
				// True only when the target is farther than relocationDistanceThreshold; the aim
				// loop then runs only for such targets or while the robot is stuck.
				bool beyondRelocationDistance = (ai.targetNavigator.position - transform.position).FlattenY().sqrMagnitude > relocationDistanceThreshold * relocationDistanceThreshold;

				// Each time the shooting animation passes rewindAttackAnimationAfter (1.0 is one
				// full play), a shot is counted, the loop waits shotInterval and rewinds the clip
				// to rewindTo. After maxShotsPerAttack rewinds, the clip is no longer rewound. The
				// loop ends when attackDuration runs out, on a toss or block, or right after a
				// rewind if the robot is stuck.
				while(t && (beyondRelocationDistance || ai.motion.isStuck) && !tossing && !block) {
					if(attackAnimationState.normalizedTime > rewindAttackAnimationAfter && shotsFiredPerAttack < maxShotsPerAttack) {
						shotsFiredPerAttack++;
						
						yield return new WaitForSeconds(shotInterval);
						attackAnimationState.time = rewindTo;

						if(ai.motion.isStuck)
							break;
					}
					yield return null;
				}
				// After every ranged attack, a new one cannot start for shotCooldown seconds.
				// Resetting the shot count here lets the next attack fire the full number again.
				cooldown = new Timer(shotCooldown);
				shotsFiredPerAttack = 0;
				character.animation.Blend(attackAnimation, 0f, character.properties.GetFadeInTime(attackAnimation));
			}
			else
				yield return null;
		}
	}

	/// <summary>
	/// Fires only while the robot stands still, is alive, is out of melee and is not tossed, and
	/// not once the rewind count of the current attack has reached its maximum.
	/// </summary>
	private void Shoot() {
		Debug.Log(gameObject.name + " shoots!");
		if(shotsFiredPerAttack >= maxShotsPerAttack)
			return;
		if(ai.motion.moveType == AIMoveType.stand && charStats.health > 0 && !inMelee && !tossing)
			weapon.Shoot();
	}

	/// <summary>
	/// While hitting is true, runs one strike and then pauses a second. When hitting turns false,
	/// it waits frame by frame for it to turn true again.
	/// </summary>
	private IEnumerator Hitting() {
		while(true) {
			while(hitting) {
				yield return DoAttack();

				// Wait for a second to avoid spamming
				yield return new WaitForSeconds(1f);
			}

			while(!hitting)
				yield return null;
			
			yield return null;
		}
	}

	/// <summary>
	/// Returns null, so Hitting waits a single frame, when a strike is running, the robot is
	/// knocked down or reacting to a hit, or attacks are disabled. Otherwise StopAttack is
	/// broadcast to this object and its children before the new strike starts.
	/// </summary>
	private Coroutine DoAttack() {
		if(attacking || knockedDown || takingHit || character.attackState.state == CharacterAttackState.AttackState.disabled)
			return null;
		
		gameObject.BroadcastMessage("StopAttack");
		return StartCoroutine("AttackImpl");
	}
	
	private IEnumerator AttackImpl() {
		attacking = true;
		ai.navigation.blockRotation = true;

		// The local name hides the shooting-animation field; it holds a random melee clip.
		string attackAnimation = (string) meleeAttackAnimations.PickRandom();
		float fadeTime = character.properties.GetFadeInTime(attackAnimation);
		var anim = character.animation;
		anim.CrossFade(attackAnimation, fadeTime);
		anim[attackAnimation].normalizedTime = 0;
		float endTime = 1.0f;
		// Waits until the clip stops or reaches one full play.
		while(anim.IsPlaying(attackAnimation) && anim[attackAnimation].normalizedTime < endTime) {
			yield return null;
		}
		// Rotation is unlocked and attacking is cleared as soon as the fade-out starts. The clip
		// itself is stopped only after its weight has faded.
		anim.Blend(attackAnimation, 0, fadeTime);
		ai.navigation.blockRotation = false;
		attacking = false;

		yield return StartCoroutine(Utils.WaitForAnimWeight(anim, attackAnimation));
		anim.Stop(attackAnimation);
	}

	/// <summary>
	/// Registers a melee attack of attackDamage with the character's attack state. RemoveLethal
	/// ends it.
	/// </summary>
	private void SetLethal() {
		character.attackState.DoAttack(new CharacterAttackState.AttackType(attackDamage, Scoring.MoveType.melee));
	}
		
	private void RemoveLethal() {
		character.attackState.StopAttack();
	}

	/// <summary>
	/// Hits outside the hostile state are ignored. With hitsBeforeToss at 3, the first hit opens a
	/// 5 second window with a count of 0, and hits two, three and four raise it to 1, 2 and 3. The
	/// fourth hit therefore starts Toss instead of a hit reaction. A hit after the window has
	/// expired, or during a toss, opens a new window.
	/// </summary>
	private void Hit(CharacterAttackState.AttackType damageType) {
		if(ai.state != implementsState)
			return;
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
	
	private void Block(CharacterAttackState.AttackType damageType) {
		TakeHit(damageType.source, true);
	}
	
	/// <summary>
	/// The attacker and the blocking flag are not used. A new reaction is refused while a reaction
	/// or a toss has takingHit set.
	/// </summary>
	private void TakeHit(GameObject from, bool blocking) {
		if(takingHit)
			return;
		
		StartCoroutine(TakeHitImpl(hitAnims));
	}

	/// <summary>
	/// A null current polygon means the robot has left the navigation mesh. It is then marked to
	/// die at once, and dropDown stays set for the rest of the toss.
	/// </summary>
	private void TestDead() {
		if(ai.navigation.currentPolygon == null && !dropDown) {
			GetComponent<AIDead>().dieInstant = true;
			dropDown = true;
		}
	}
	
	private IEnumerator DieAfter(float time) {
		yield return new WaitForSeconds(time);
		GetComponent<CharacterStats>().Kill(Scoring.MoveType.toss);
	}

	/// <summary>
	/// Casts a line along the body from foot to head, stretched by 20% of that vector at both ends.
	/// A 2 unit body gives a 2.8 unit line. While the line touches tossMask, the robot is killed
	/// every frame.
	/// </summary>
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
	/// Starts the check by name, so that DestroyCollider can stop it by name.
	/// </summary>
	private void BuildCollider() {
		StartCoroutine("DoTossCollisionChecks");
	}

	private void DestroyCollider() {
		StopCoroutine("DoTossCollisionChecks");
	}

	/// <summary>
	/// Knocks the robot backwards through four phases: flying up, falling down, lying, and standing
	/// up. The robot is set to die instantly for the whole sequence, and an 8 second DieAfter kills
	/// it if the sequence is not over by then.
	/// </summary>
	protected IEnumerator Toss() {
		if(tossing)
			yield break;

		takingHit = true;
		tossing = true;
		
		AIMoveType cur = ai.motion.moveType;
		ai.motion.moveType = AIMoveType.stand;
		ai.navigation.FocusOff();
		ai.navigation.blockRotation = true;
		ai.navigation.blockForces = true;
		ai.motion.StopAllMotion();

		AIDead death = GetComponent<AIDead>();
		death.dieInstant = true;
		
		Animation anim = character.animation;
		BuildCollider();
		
		string name = tossAnim;
		float fadeTime = character.properties.GetFadeInTime(name);
		// The direction is taken once, so the robot keeps sliding straight back even if it turns.
		// At tossSpeed 5 it moves 5 units a second.
		Vector3 dir = transform.forward;
		anim[name].time = 0f;
		anim.CrossFade(name, fadeTime);

		StartCoroutine("DieAfter", 8f);

		Debug.Log("FLying up...");
		while(anim[name].normalizedTime < 1f) {
			transform.localPosition -= dir * Time.deltaTime * tossSpeed;
			TestDead();
			yield return null;
		}
		Debug.Log(gameObject.name + "has now finished falling!");

		anim.Blend(name, 0f, 0f);
		anim.Stop(name);
		
		Debug.Log("Falling down...");
		name = dropAnim;
		anim[name].time = 0f;
		anim.CrossFade(name, 0f);
		
		while(anim[name].normalizedTime < 1f) {
			TestDead();

			// Only the first dropAnimationEnd part of the fall (70% by default) still slides. A
			// robot found off the mesh during that part is killed.
			if(anim[name].normalizedTime < dropAnimationEnd) {
				transform.localPosition -= dir * Time.deltaTime * tossSpeed;

				if(dropDown) {
					GetComponent<CharacterStats>().Kill(Scoring.MoveType.toss);
				}
			}

			yield return null;
		}
		
		DestroyCollider();
		
		// Lies for tossDownTime seconds, killed if it is off the mesh.
		Timer downTimer = new Timer(tossDownTime);
		Debug.Log("Lying down...");
		while(downTimer) {
			TestDead();

			if(dropDown) {
				GetComponent<CharacterStats>().Kill(Scoring.MoveType.toss);
			}
			yield return null;
		}
		anim.Blend(name, 0f, fadeTime);
		
		name = standUp;
		anim[name].time = 0f;
		anim.CrossFade(name, fadeTime);
		
		while(anim[name].normalizedTime < 1f) {
			TestDead();
			if(dropDown) {
				GetComponent<CharacterStats>().Kill(Scoring.MoveType.toss);
			}
			
			yield return null;
		}
		anim.Blend(name, 0f, fadeTime);
		// Standing back up cancels the 8 second timeout. It was started by name so it can be
		// stopped here by name.
		StopCoroutine("DieAfter");
		
		death.dieInstant = false;
		takingHit = false;
		tossing = false;
		ai.navigation.blockRotation = false;
		ai.navigation.blockForces = false;
		ai.motion.moveType = cur;
	}
	
	/// <summary>
	/// An empty array plays nothing and leaves takingHit untouched. Otherwise one clip is picked at
	/// random, played once, and the earlier move type is restored afterwards.
	/// </summary>
	protected IEnumerator TakeHitImpl(string[] anims) {
		if(anims.Length == 0)
			yield break;

		AIMoveType cur = ai.motion.moveType;
		ai.motion.moveType = AIMoveType.stand;
		takingHit = true;
		
		int index = Random.Range(0, anims.Length);
		string name = anims[index];
		
		Animation anim = character.animation;
		float fadeTime = character.properties.GetFadeInTime(name);
		anim[name].time = 0f;
		anim.CrossFade(name, fadeTime);

		while(anim[name].normalizedTime < 1f) {
			yield return null;
		}
		anim.Blend(name, 0f, fadeTime);

		takingHit = false;
		ai.motion.moveType = cur;
	}

	private void OnDrawGizmosSelected() {
		// Red marks a robot in the middle of a toss.
		Gizmos.color = tossing ? Color.red : Color.green;
		Gizmos.DrawCube(transform.position + Vector3.up, Vector3.one * 0.4f);
	}
}
