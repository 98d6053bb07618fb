/*
 * Runs a hostile ranged enemy as coroutines. Enter registers with the MetaAI coordinator and
 * starts Operate, which loops: it walks into shooting range, then either fights in melee while the
 * target stays close or plays a looping shoot animation while the target stays far. Operate sets
 * the hitting flag, and a second coroutine, Hitting, launches melee swings while that flag is up.
 * Hit reactions and the toss knockback run as their own coroutines and set takingHit and tossing,
 * which Operate and DoAttack check before acting. Exit stops every coroutine and clears those
 * flags.
 */
using UnityEngine;
using System.Collections;

[AddComponentMenu("AI/AIHostileArcher")]
public class AIHostileArcher : MonoBehaviour, AIStateScript
{
	public AIState implementsState
	{
		get { return AIState.hostile; }
	}
	
	protected AIObject ai;
	protected bool takingHit = false;
	
	public Character character;
	private CharacterStats charStats;
	public float prepDuration = 1.0f;
	public float attackDuration = 4.0f;
	public float rewindAttackAnimationTo = 0.0f; //rewind animation to here, until shotsThisAttack reaches...
	public float rewindAttackAnimationAfter = 1.0f; //...maxShotsPerAttack once the anim is over here
	public float breakOffDuration = 1.0f;
	public float stopRunningRange = 5.0f;
	/// <summary>
	/// Being larger than stopRunningRange gives hysteresis: melee starts inside 5 units but lasts
	/// until the target passes 6.
	/// </summary>
	public float resumeRunningRange = 6.0f;
	public float shootingRange = 8.0f;
	public float dieTimeout = 4.0f;
	public Vector3 aimOffset = new Vector3(0.0f, -3.0f, 0.0f);
	public string[] hitAnims = new string[] { "gethit1", "gethit2" };
	public string[] meleeAttackAnimations = new string[] { "attack1", "attack2" };
	public int hitsBeforeToss = 3;
	public string attackAnimation = "shoot";
	public PersonalLog log;
	/// <summary>
	/// Counts Shoot calls in the current ranged attack. It caps both firing and animation rewinds,
	/// and Operate resets it after each attack.
	/// </summary>
	private int shotsThisAttack = 0;
	public int maxShotsPerAttack = 20;
	AnimationState attackAnimationState;
	public float prepareAttackEndTime = 0.4f;
	public float unsetAttackingAfterTime = 0.5f;
	public float relocationDistanceThreshold = 7.0f;
	public float knockDownMinTime = 2, knockDownMaxTime = 3;
	public float attackDamage = 10;
	public bool hasToss = true;
	public float tossSpeed = 5.0f;
	public float tossDownTime = 1.0f;
	public float meleeRange = 5.0f;
	public Transform headBone, footBone;
	public LayerMask tossMask;
	public float dropAnimationEnd = 0.7f;
	public string tossAnim = "fallup";
	public string dropAnim = "falldown";
	public string standUp = "standup";
	private bool attacking = false, knockedDown = false, dropDown = false;
	
	protected virtual void Awake()
	{
		ai = GetComponent<AIObject>();
		character = GetComponent<Character>();
		charStats = GetComponent<CharacterStats>();
		meta = GameObject.FindWithTag("MetaAI").GetComponent<MetaAI>();
		weapon = GetComponentInChildren<ProjectileWeapon>();
		// Operate resets and rewinds this cached state every pass, so the character's Animation
		// needs a clip named attackAnimation.
		attackAnimationState = character.animation[attackAnimation];
	}
	
	void Start()
	{
		log = new PersonalLog("hostile archer: " + gameObject.name);
	}
	
	public void Enter()
	{
		enabled = true;
		ai.eyes.isActive = true;
		foreach(var r in ai.renderers)
		{
			r.enabled = true;
		}
		meta.Register(gameObject);
		StartCoroutine(Operate());
	}
	
	public void Exit()
	{
		StopAllCoroutines();
		// A stopped attack, hit reaction or toss cannot clear what it set, so it is cleared here.
		attacking = false;
		takingHit = false;
		tossing = false;
		ai.navigation.blockRotation = false;
		ai.navigation.blockForces = false;
		ai.navigation.FocusOff();
		enabled = false;
		meta.Unregister(gameObject);
	}
	
	private MetaAI meta;
	private AIMoveType restoreMove;
	private bool block = false;
	
	/// <summary>
	/// Pairs with ContinueAllAction, which restores the move type saved here. A second call before
	/// ContinueAllAction would save stand instead.
	/// </summary>
	private void BlockAllAction()
	{
		restoreMove = ai.motion.moveType;
		ai.motion.moveType = AIMoveType.stand;
		block = true;
	}
	
	private void ContinueAllAction()
	{
		ai.motion.moveType = restoreMove;
		block = false;
	}
	
	protected IEnumerator Operate()
	{
		bool x = true;
		ai.navigation.FocusOn(ai.currentTarget);
		// Waits a random 0 to 1 s before Hitting and the main loop begin.
		yield return new WaitForSeconds(Random.Range(0.0f,1.0f));
		// Hitting runs alongside Operate for the whole state but only swings while hitting is
		// true.
		StartCoroutine("Hitting");
		
		while(true)
		{
			ai.motion.moveType = AIMoveType.stand;
			attackAnimationState.normalizedTime = 0;
			
			if(meta.RequestIdleRanged(gameObject) && !block && !tossing)
			{
				ai.navigation.useCustomRotation = false;
				ai.navigation.FocusOff();
				log.Write("moving to range, stuck: " + ai.motion.isStuck);
				yield return ai.motion.SetRangedTargetWhileScanning(ai.targetNavigator, shootingRange, stopRunningRange, AIMoveType.walk, !ai.motion.isStuck);
				ai.navigation.FocusOn(ai.currentTarget);
				log.Write("arrived at range");
			}
			else
			{
				log.Write("moving ranged not allowed");
				yield return null;
			}
			
			// Distances are compared squared after FlattenY. With stopRunningRange 5 the limit is
			// 25, so a target 4 units away (16) counts as melee.
			if((ai.targetNavigator.position - transform.position).FlattenY().sqrMagnitude < stopRunningRange*stopRunningRange)
			{
				log.Write("in melee range: " + (ai.targetNavigator.position - transform.position).FlattenY().sqrMagnitude + " < " + stopRunningRange*stopRunningRange);
				inMelee = true;
				// This holds while the target is within resumeRunningRange (6, squared 36) and the
				// coordinator keeps granting melee. Each pass raises hitting so that Hitting
				// swings.
				while((ai.targetNavigator.position - transform.position).FlattenY().sqrMagnitude < resumeRunningRange*resumeRunningRange && meta.RequestMeleeAttack(gameObject) && !block && !tossing)
				{
					ai.motion.desiredDistance = 2.0f;
					hitting = true;
					ai.motion.moveType = AIMoveType.stand;
					log.Write("while in melee range");
					yield return ai.motion.WhileInMelee(ai.targetNavigator, 0f);
					log.Write("out of melee range");
					hitting = false;
				}
				// Clearing inMelee lets Shoot fire again, and RemoveLethal ends any melee attack
				// state left active.
				inMelee = false;
				RemoveLethal();
			}
			else if(meta.RequestRangedAttack(gameObject) && !block && !tossing)
			{
				ai.motion.moveType = AIMoveType.stand;
				ai.navigation.FocusOn(ai.targetNavigator.connectedGameObject);
				
				attackAnimationState.time = 0;
				character.animation.CrossFade(attackAnimation, character.properties.GetFadeInTime(attackAnimation));
				
				Timer t = new Timer(attackDuration);
				ai.navigation.FocusOn(ai.currentTarget);
				
				log.Write("start attack");
				// This is computed once at the start of the attack. With threshold 7 (49), a
				// target nearer than 7 at that moment makes the loop exit at once unless the
				// archer is stuck.
				var beyondRelocationDistance = (ai.targetNavigator.position - transform.position).FlattenY().sqrMagnitude > relocationDistanceThreshold*relocationDistanceThreshold;
				while(t && (beyondRelocationDistance || ai.motion.isStuck) && !tossing && !block)
				{
					// Once the clip passes rewindAttackAnimationAfter, it jumps back to
					// rewindAttackAnimationTo, looping the shooting part until maxShotsPerAttack
					// shots. The default 1.0 means after one full play. When stuck, the loop ends
					// after the first rewind.
					if(shotsThisAttack < maxShotsPerAttack && attackAnimationState.normalizedTime > rewindAttackAnimationAfter)
					{
						attackAnimationState.time = rewindAttackAnimationTo;
						
						if(ai.motion.isStuck)
							break;
					}
					yield return null;
				}
				log.Write("stop attack: " + ((bool)t == x) + " " + (beyondRelocationDistance || ai.motion.isStuck) + " " + !tossing + " " + !block);
				
				// The clip keeps playing for a random 1 to 2.5 s before its weight fades to zero.
				// Only after the fade time does Stop cut it.
				yield return new WaitForSeconds(Random.Range(1.0f,2.5f));
				log.Write("wait over");
				shotsThisAttack = 0;
				character.animation.Blend(attackAnimation, 0f, character.properties.GetFadeInTime(attackAnimation));
				
				yield return new WaitForSeconds(character.properties.GetFadeInTime(attackAnimation));
				character.animation.Stop(attackAnimation);
			}
			else
			{
				log.Write("attack not allowed");
				yield return null;
			}
		}
	}
	
	void Update()
	{
		log.Update();
	}
	
	private ProjectileWeapon weapon;
	
	/// <summary>
	/// A shot is counted even when it is not fired (dead or in melee), so the cap still applies.
	/// </summary>
	private void Shoot()
	{
		if(shotsThisAttack >= maxShotsPerAttack)
			return;
		shotsThisAttack++;
		
		if(charStats.health > 0 && !inMelee)
			weapon.Shoot();
	}
	
	private bool hitting = false;
	private bool inMelee = false;
	private bool tossing = false;
	private Timer hitTimer;
	private int hitCount;
	/// <summary>
	/// Each pass while hitting is true yields DoAttack, which waits for the whole swing or just a
	/// frame when DoAttack refuses with null. A 1 s pause follows, then it idles until hitting is
	/// raised again.
	/// </summary>
	IEnumerator Hitting()
	{
		while(true)
		{
			while(hitting)
			{
				yield return DoAttack();
				yield return new WaitForSeconds(1.0f);
			}
			while(!hitting)
			{
				yield return null;
			}
			yield return null;
		}
	}
	
	Coroutine DoAttack()
	{
		// No attack starts while one is running, while knocked down or reacting to a hit, or while
		// the attack state is disabled.
		if(attacking || knockedDown || takingHit || character.attackState.state == CharacterAttackState.AttackState.disabled)
			return null;
		
		// Other components on this object and its children receive StopAttack first. The returned
		// Coroutine lets Hitting wait for AttackImpl to finish.
		gameObject.BroadcastMessage("StopAttack");
		return StartCoroutine("AttackImpl");
	}
	
	IEnumerator AttackImpl()
	{
		attacking = true;
		ai.navigation.blockRotation = true;
		
		string attackAnimation = (string) meleeAttackAnimations.PickRandom();
		float fadeTime = character.properties.GetFadeInTime(attackAnimation);
		var a = character.animation;
		a.CrossFade(attackAnimation,fadeTime);
		// Set after CrossFade so that a clip already playing restarts from its start.
		a[attackAnimation].normalizedTime = 0;
		
		float endTime = 1.0f;
		// The loop ends when the clip reaches its end or something else stops it.
		while(a.IsPlaying(attackAnimation) && a[attackAnimation].normalizedTime < endTime)
		{
			yield return null;
		}
		
		a.Blend(attackAnimation, 0, fadeTime);
		ai.navigation.blockRotation = false;
		// Rotation and the attacking flag are released as the fade-out starts. The coroutine still
		// waits for the weight to drop before Stop.
		attacking = false;
		yield return StartCoroutine(Utils.WaitForAnimWeight(a, attackAnimation));
		a.Stop(attackAnimation);
	}
	
	void SetLethal()
	{
		character.attackState.DoAttack(new CharacterAttackState.AttackType(attackDamage, Scoring.MoveType.melee));
	}
	
	void RemoveLethal()
	{
		character.attackState.StopAttack();
	}
	
	/// <summary>
	/// Only counts while the AI is in the hostile state. A hit with no running window, or one
	/// arriving mid-toss, restarts the 5 s window with count 0. With hitsBeforeToss 3, the hits in
	/// a window count 0, 1, 2, 3, so the fourth hit within 5 s of the first starts Toss instead of
	/// a hit reaction.
	/// </summary>
	private void Hit(CharacterAttackState.AttackType damageType)
	{
		if(ai.state != implementsState)
			return;
		
		if(hasToss)
		{
			if(hitTimer && !tossing)
			{
				hitCount++;
				if(hitCount >= hitsBeforeToss)
				{
					hitCount = 0;
					StartCoroutine("Toss");
					return;
				}
			}
			else
			{
				hitTimer = new Timer(5.0f);
				hitCount = 0;
			}
		}
		
		TakeHit(damageType.source, false);
	}
	
	private void Block(CharacterAttackState.AttackType damageType)
	{
		TakeHit(damageType.source, true);
	}
	
	/// <summary>
	/// The source and blocking are ignored. A new reaction starts only when none is running,
	/// including during a toss.
	/// </summary>
	private void TakeHit(GameObject from, bool blocking)
	{
		if(takingHit)
			return;
		
		StartCoroutine(TakeHitImpl(hitAnims));
	}
	
	/// <summary>
	/// Leaving the navigation mesh (no current polygon) marks the archer for instant death once.
	/// dropDown then makes the Toss loops call Kill each frame.
	/// </summary>
	private void TestDead()
	{
		if(ai.navigation.currentPolygon == null && !dropDown)
		{
			GetComponent<AIDead>().dieInstant = true;
			dropDown = true;
		}
	}
	
	IEnumerator DieAfter(float time)
	{
		yield return new WaitForSeconds(time);
		GetComponent<CharacterStats>().Kill(Scoring.MoveType.toss);
	}
	
	IEnumerator DoTossCollisionChecks()
	{
		if(headBone == null || footBone == null)
			yield break;
		while(true)
		{
			// This extends the foot-to-head line by 20% at each end. With the head 1.8 above the
			// foot, each end grows by 0.36 for a 2.52 cast, and any tossMask hit kills.
			Vector3 linecastExtraDistance = (headBone.position - footBone.position) * 0.2f;
			if(Physics.Linecast(
				footBone.position - linecastExtraDistance,
				headBone.position + linecastExtraDistance,
				tossMask))
			{
				GetComponent<CharacterStats>().Kill(Scoring.MoveType.toss);
				GetComponent<AIDead>().dieInstant = true;
				dropDown = true;
			}
			yield return null;
		}
	}
	
	void BuildCollider()
	{
		// It is started by name because StopCoroutine with a string only stops coroutines that
		// were started by name.
		StartCoroutine("DoTossCollisionChecks");
	}
	
	void DestroyCollider()
	{
		StopCoroutine("DoTossCollisionChecks");
	}

	/// <summary>
	/// It slides the archer backward at tossSpeed through the fall-up clip and the first
	/// dropAnimationEnd fraction of the fall-down clip. It then lies for tossDownTime, stands up
	/// and restores movement. dieInstant stays true throughout and is reset at the end.
	/// </summary>
	protected IEnumerator Toss()
	{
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
		
		// The direction is in the parent's space because movement is applied to localPosition.
		// Subtracting it pushes the archer backward.
		Vector3 dir = transform.parent ? transform.parent.InverseTransformDirection(transform.forward) : transform.forward;
		anim[name].time = 0;
		anim.CrossFade(name, fadeTime);
		
		// If the sequence outlasts dieTimeout (4 s) the archer is killed.
		// StopCoroutine("DieAfter") at the end cancels it otherwise.
		StartCoroutine("DieAfter", dieTimeout);
		
	    while(anim[name].normalizedTime < 1.0f)
		{
			transform.localPosition -= (dir * Time.deltaTime * tossSpeed);
			TestDead();
		    yield return null;
		}
		anim.Blend(name, 0.0f, 0.0f);
		anim.Stop(name);
		
		name = dropAnim;
		anim[name].time = 0;
		anim.CrossFade(name, 0f);
		while(anim[name].normalizedTime < 1.0f)
		{
			TestDead();
			if(anim[name].normalizedTime < dropAnimationEnd)
			{
				transform.localPosition -= (dir * Time.deltaTime * tossSpeed);
				if(dropDown)
					GetComponent<CharacterStats>().Kill(Scoring.MoveType.toss);
			}
		    yield return null;
		}
		DestroyCollider();
		Timer downTimer = new Timer(tossDownTime);
		while(downTimer)
		{
			TestDead();
			if(dropDown)
				GetComponent<CharacterStats>().Kill(Scoring.MoveType.toss);
			
			yield return null;
		}
		anim.Blend(name, 0.0f, fadeTime);
		
		name = standUp;
		anim[name].time = 0;
		anim.CrossFade(name, fadeTime);
	    while(anim[name].normalizedTime < 1.0f)
		{
			TestDead();
			if(dropDown)
				GetComponent<CharacterStats>().Kill(Scoring.MoveType.toss);
		    yield return null;
		}
		anim.Blend(name, 0.0f, fadeTime);
		
		StopCoroutine("DieAfter");
		death.dieInstant = false;
		takingHit = false;
		tossing = false;
		ai.navigation.blockRotation = false;
		ai.navigation.blockForces = false;
		ai.motion.moveType = cur;
	}
	
	protected IEnumerator TakeHitImpl(string[] anims)
	{
		if(anims.Length == 0)
			yield break;
		
		AIMoveType cur = ai.motion.moveType;
		ai.motion.moveType = AIMoveType.stand;
		
		takingHit = true;
		
		// The integer Range excludes its maximum, so the index runs from 0 to Length-1. An empty
		// array returns before takingHit is set.
		int index = UnityEngine.Random.Range(0, anims.Length);
		
		string name = anims[index];
		Animation anim = character.animation;
		float fadeTime = character.properties.GetFadeInTime(name);
		anim[name].time = 0;
		anim.CrossFade(name, fadeTime);
		while(anim[name].normalizedTime < 1.0f)
		{
		    yield return null;
		}
		anim.Blend(name, 0.0f, fadeTime);
		
		takingHit = false;
		ai.motion.moveType = cur;
	}
	
	private void OnDrawGizmosSelected()
	{
		// Shows red while a toss is in progress.
		Gizmos.color = tossing ? Color.red : Color.green;
		Gizmos.DrawCube(transform.position + Vector3.up, Vector3.one*0.4f);
	}
}
