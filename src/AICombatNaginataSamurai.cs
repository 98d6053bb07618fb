/*
 * Hostile combat state for an enemy that takes turns granted by a shared MetaAI, either closing to
 * melee range or hovering at a distance. A second coroutine attacks whenever the enemy is standing
 * in melee. Incoming hits play hit or block reactions. When hasToss is set, repeated hits throw
 * the enemy backwards through fly, drop, lie and stand-up animations, and leaving the navigation
 * mesh or striking tossMask geometry during that sequence kills it. The attacking, takingHit and
 * tossing flags keep these coroutines from overlapping.
 */
using UnityEngine;
using System;
using System.Collections;

[AddComponentMenu("AI/AIHostile")]
public class AICombatNaginataSamurai : MonoBehaviour, AIStateScript 
{
	/// AI object.
	protected AIObject ai;
	public Character	character;
	
	protected bool takingHit;
	protected bool attacking;
	protected bool knockedDown;
	/// Different hit animations.
	public string[] hitAnims = new string[] { "hit1", "hit2" } ;

    /// Different blocked animations.
    public string[] blockAnims = new string[] { "block1"} ;

	/// Attack animations.
	public string[] attackAnimations = new string[] { "attack1","attack2" };
	public string tossAnim = "fallup";
		public string dropAnim = "falldown";
		public string standUp = "standup";
	
	/// Attack preparation must take less than X% of attack animation.
	public float prepareAttackEndTime = 0.4f;

	/// The attack should end within X%
	public float unsetAttackingAfterTime = 0.5f;
	
	public float relocationDistanceThreshold = 4.0f;

	public int minHitsBeforeKnockDown = 1;
		
	/// How many hits are needed to throw 
	public int hitsBeforeToss = 3;

	public float dropAnimationEnd = 0.5f;


	public UnityEngine.Transform	headBone;
	public UnityEngine.Transform	footBone;
	public LayerMask				tossMask;
	bool				dropDown;

	public float attackDamage  = 10;
	public float meleeRange = 5;
	public bool hasToss;
	public float tossSpeed = 5;
	public float tossDownTime = 1;

	bool hitting;
	MetaAI meta;
	
	public AIState implementsState
	{
		get
		{
			return AIState.hostile;
		}
	}
	
	protected virtual void Awake()
	{
		ai = GetComponent<AIObject>();
		character = GetComponent<Character>();
		meta = GameObject.FindWithTag("MetaAI").GetComponent<MetaAI>();
	}
	
	public void Enter()
	{
		// Registering lets the MetaAI grant melee and idle turns. Exit undoes the registration and
		// stops every coroutine on this component, including Hitting and any toss in progress.
		meta.Register(gameObject);
		ai.eyes.isActive = true;
		
		foreach(Renderer r in ai.renderers)
			r.enabled = true;

		StartCoroutine(Operate());
	}
	
	public void Exit()
	{
		meta.Unregister(gameObject);
		StopAllCoroutines();
		// A stopped attack, hit reaction or toss cannot clear what it set, so it is cleared here.
		attacking = false;
		takingHit = false;
		tossing = false;
		ai.navigation.blockRotation = false;
		ai.navigation.blockForces = false;
		ai.navigation.FocusOff();
	}

	AIMoveType restoreMove;
	bool block;


	/// <summary>
	/// Saves the current move type and forces standing. Setting block stops Operate from taking new
	/// turns until ContinueAllAction restores the saved move type.
	/// </summary>
	void BlockAllAction()
	{
		restoreMove = ai.motion.moveType;
		ai.motion.moveType = AIMoveType.stand;
		block = true;

	}

	void ContinueAllAction()
	{
		ai.motion.moveType = restoreMove;
		block = false;
	}

	protected IEnumerator Operate()
	{
		ai.motion.moveType = AIMoveType.stand;

		// A random delay of up to five seconds staggers the start of enemies that enter this state
		// at the same time.
		yield return new WaitForSeconds(UnityEngine.Random.Range(0.0f, 5.0f));
		StartCoroutine("Hitting");
		while(true)
		{
			// time is the melee budget for one granted turn. Each pass spends part of it in
			// WhileInMelee and carries ai.motion.remaining into the next pass, so a target that
			// steps away is chased again until the three seconds are used up.
			float time = 3;
			if(meta.RequestMeleeAttack(gameObject) && !block && !tossing)
			{
				ai.navigation.FocusOn(ai.currentTarget);
				do
				{
					
					if(!tossing)
					{
						yield return ai.motion.SetMeleeTarget(ai.targetNavigator, meleeRange, AIMoveType.run);
						
					}
					// Setting hitting is what lets the Hitting coroutine attack, so attacks happen
					// only while standing in melee and never while running to the target.
					hitting = true;
					ai.motion.moveType = AIMoveType.stand;
					if(!tossing)
					{
						yield return ai.motion.WhileInMelee(ai.targetNavigator, time);		
					}
					hitting = false;
					time = ai.motion.remaining;
				} while(ai.motion.remaining > 0 && !block && !tossing);
				ai.navigation.FocusOff();
			}
			else
				yield return null;
				
			// After each melee turn, or after a refused request, an idle turn may be granted: the
			// enemy walks to range 10 of the target and hovers at range 5 unless it got stuck on
			// the way.
			if(meta.RequestIdle(gameObject) && !block && !tossing)
			{
				
				if(!tossing)
				{
				yield return ai.motion.SetRangedTarget(ai.targetNavigator, 10, AIMoveType.walk);
				}
				ai.navigation.FocusOn(ai.currentTarget);
				if (!ai.motion.isStuck&&!tossing)
				{
					yield return ai.motion.WhileAtRange(ai.targetNavigator, 5);
				}
			}
            else
                yield return null;
		}
	}

	int hitCount;
		Timer hitTimer;
	/// <summary>
	/// While hitting is set, this starts an attack and then waits one second, so attacks are at
	/// least a second apart. When DoAttack refuses and returns null, the loop waits one frame and
	/// then still waits the full second.
	/// </summary>
	IEnumerator Hitting()
	{
		while(true)
		{
			while(hitting)
			{
				yield return DoAttack();
				yield return new WaitForSeconds(1);
			}
			while(!hitting)
			{
				yield return null;
			}
			yield return null;
		}
	}

	void SetLethal()
	{
		character.attackState.DoAttack(new CharacterAttackState.AttackType(attackDamage, Scoring.MoveType.melee));	
	}
	void RemoveLethal()
	{
		character.attackState.StopAttack();			
	}

	Coroutine DoAttack()
	{
		// No new attack starts while one is already running, while the enemy is knocked down or
		// reacting to a hit, or while the attack state is disabled.
		if(attacking || knockedDown || takingHit || character.attackState.state == CharacterAttackState.AttackState.disabled)
			return null;

		gameObject.BroadcastMessage("StopAttack");
		return StartCoroutine("AttackImpl");
	}

	IEnumerator AttackImpl()
	{

		attacking = true;
		ai.navigation.blockRotation = true;
		
		// Play random attack.
		string attackAnimation = (string)Utils.PickRandom(attackAnimations);
		float fadeTime = character.properties.GetFadeInTime(attackAnimation);
		UnityEngine.Animation anim = character.animation;
		anim.CrossFade(attackAnimation, fadeTime);
		anim[attackAnimation].normalizedTime = 0;
		
		// Wait for the end of attack prepare
		bool preparing = true;
		
		// Wait until has finished prepare
		float endTime = 1;
		while(anim.IsPlaying(attackAnimation) && anim[attackAnimation].normalizedTime < endTime)
		{
			yield return null;
			
			if(preparing && !knockedDown && !takingHit && anim[attackAnimation].normalizedTime >= prepareAttackEndTime)
			{	
				preparing = false;
			}
			
			// We might have been forced to abort the attack.
			// Check that after the actual attack, ok.
			if(attacking && anim[attackAnimation].normalizedTime >= unsetAttackingAfterTime)
				break;
			if(!attacking)
				break;
		}

		// Slowly blend back to zero weight
		anim.Blend(attackAnimation, 0, fadeTime);
		// Waits for the fade-out to finish before stopping the clip and releasing rotation, so the
		// enemy does not turn during the swing.
		yield return StartCoroutine(Utils.WaitForAnimWeight(anim, attackAnimation));
		anim.Stop(attackAnimation);
		
		// Done.
		ai.navigation.blockRotation = false;
		attacking = false;
	}
		

	
	/// <summary>
	/// Hits are ignored unless this is the current AI state. With hasToss, the first hit starts a
	/// five-second Timer and sets the count to 0. While the timer evaluates true, later hits count
	/// 1, 2 and then 3, so the fourth hit starts a toss instead of a reaction. A hit during a toss
	/// restarts the window.
	/// </summary>
	private void Hit(CharacterAttackState.AttackType damageType)
	{
		if(ai.state != implementsState)
			return;
		
		if(hasToss)
		{
			if(hitTimer && !tossing)
			{
				hitCount ++;
				if(hitCount >= hitsBeforeToss)
				{
					hitCount = 0;
					StartCoroutine("Toss");
					return;
				}
			}
			else
			{
				hitTimer = new Timer( 5.0f );
				hitCount = 0;
			}
		}
		
		TakeHit(damageType.source, false);

	}
	
	private void Block(CharacterAttackState.AttackType damageType)
	{
		TakeHit(damageType.source, true);
	}
	
	private void TakeHit(GameObject from, bool blocking)
	{
		if(!takingHit)
		{
			string[] anims = 	blocking? blockAnims : hitAnims;
			StartCoroutine(TakeHitImpl(anims));
		}
	}
	
	protected IEnumerator TakeHitImpl(string[] anims)
	{
		// An attack in progress is never interrupted: a hit arriving then plays no reaction and
		// leaves the move type unchanged.
		if(attacking || anims.Length == 0)
			yield break;
		
		AIMoveType cur = ai.motion.moveType;
		ai.motion.moveType = AIMoveType.stand;

		takingHit = true;
		
		// Pick hit animation and blend to it.
		int index = UnityEngine.Random.Range(0, anims.Length);
		string name = anims[index];
		UnityEngine.Animation anim = character.animation;
		float fadeTime = character.properties.GetFadeInTime(name);
		anim.CrossFade(name, fadeTime);
		
		while(anim[name].normalizedTime < 1.0f)
			yield return null;
		
		// Slowly blend back to no hit.
		anim.Blend(name, 0, fadeTime);
		takingHit = false;
		ai.motion.moveType = cur;

	}
	
	void TestDead ()
	{
		// Losing the current navigation polygon during a toss marks the enemy for instant death.
		// Toss then kills it on the next drop, lie or stand-up frame, and dropDown is never
		// cleared afterwards.
		if (ai.navigation.currentPolygon == null && !dropDown)
		{
		 	GetComponent<AIDead>().dieInstant = true;
			dropDown = true;
		}
		
		
	}
	/// <summary>
	/// Toss starts this with four seconds and stops it after the stand-up, so a toss that runs
	/// longer than four seconds ends in a kill.
	/// </summary>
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
			// Linecast for death
			Vector3 v = (headBone.position - footBone.position) * 0.2f;
			if(Physics.Linecast(footBone.position - v, headBone.position + v, tossMask))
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
		StartCoroutine("DoTossCollisionChecks");
	}
	
	void DestroyCollider()
	{
		StopCoroutine("DoTossCollisionChecks");
	}
	
	protected bool tossing;
	protected IEnumerator Toss()
	{
		
		// Ignore if we're already tossing.
		if(tossing)
			yield break;
		
		// takingHit blocks new attacks and hit reactions for the whole toss. These flags are
		// restored when the sequence runs to its end, or by Exit.
		takingHit = true;
		tossing = true;
		
		AIMoveType cur = ai.motion.moveType;
		ai.motion.moveType = AIMoveType.stand;
		
		// Since we're thrown away from our target, focus off.
		ai.navigation.FocusOff();
		
		// Stop all turning motions the AI has.
		ai.navigation.blockRotation = true;
		ai.navigation.blockForces = true;
		ai.motion.StopAllMotion();
		AIDead death = GetComponent<AIDead>();
		// With dieInstant set, a death during the toss skips the death animation and goes straight
		// to the ragdoll.
		death.dieInstant = true;
	
		UnityEngine.Animation anim = character.animation;
		BuildCollider();
	
		string name = tossAnim;
		float fadeTime = character.properties.GetFadeInTime(name);
		// The direction is captured once, so the enemy keeps sliding backwards along its facing at
		// tossSpeed units per second, whatever turning happens later.
		Vector3 dir = transform.forward;
		
		anim[name].time = 0;
		anim.CrossFade(name, fadeTime);
		StartCoroutine("DieAfter", 4.0f);
		// Wait until fly is done playing.
		while(anim[name].normalizedTime < 1.0f)
		{
			// Move backwards during the toss flight...
			transform.localPosition -= dir * Time.deltaTime * tossSpeed;
			TestDead ();
				
			yield return null;
		}
		
		anim.Blend(name, 0, 0);
		anim.Stop(name);

		name = dropAnim;
		anim[name].time = 0;
		anim.CrossFade(name, 0);
		// Wait until fly is done playing.
		while(anim[name].normalizedTime < 1.0f)
		{
			TestDead ();
			// Move backwards during the toss flight...
			if (anim[name].normalizedTime < dropAnimationEnd) 
			{
				transform.localPosition -= dir * Time.deltaTime * tossSpeed;
				if (dropDown)
				{
					GetComponent<CharacterStats>().Kill(Scoring.MoveType.toss);
				}
			}
			yield return null;
		}
		DestroyCollider();

	
		Timer downTimer = new Timer(tossDownTime);

		
		while(downTimer)
		{
			TestDead ();
			if (dropDown)
			{
				GetComponent<CharacterStats>().Kill(Scoring.MoveType.toss);
			}
			yield return null;
		}
		
		anim.Blend(name, 0, fadeTime);
		name = standUp;
		anim[name].time = 0;
		anim.CrossFade(name, fadeTime);
		while(anim[name].normalizedTime < 1.0f)
		{
			TestDead ();
			if (dropDown)
			{
				GetComponent<CharacterStats>().Kill(Scoring.MoveType.toss);
			}
			yield return null;
		}
		


		anim.Blend(name, 0, fadeTime);
		// Surviving the whole sequence cancels the four-second kill and restores normal death,
		// rotation, forces and movement.
		StopCoroutine("DieAfter");
		death.dieInstant = false;
		takingHit = false;
		tossing = false;
		ai.navigation.blockRotation = false;
		ai.navigation.blockForces = false;
		ai.motion.moveType = cur;
	}
}
