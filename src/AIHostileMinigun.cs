/*
 * Runs a hostile minigun enemy. Enter registers with the MetaAI coordinator, sends the enemy
 * running toward the target and starts Operate. Operate alternates between walking to 15 units
 * and, when the coordinator allows, firing a burst through the Minigun component while the target
 * stays beyond 8 units. A hit plays one random reaction clip with movement paused. Exit stops the
 * coroutines and kills the minigun.
 */
using UnityEngine;
using System.Collections;

[AddComponentMenu("AI/AIHostileMinigun")]
public class AIHostileMinigun : MonoBehaviour, AIStateScript
{
	public AIState implementsState
	{
		get { return AIState.hostile; }
	}
	
	protected AIObject ai;
	protected bool takingHit = false;
	
	public Character character;
	public float prepDuration = 1.0f;
	public float attackDuration = 4.0f;
	public float breakOffDuration = 1.0f;
	public Vector3 aimOffset = new Vector3(0.0f, -3.0f, 0.0f);
	public string[] hitAnims = new string[] { "gethit1", "gethit2" };
	public PlayMode hitAnimsPlayMode;
	public string attackAnimation = "shoot";
	
	protected virtual void Awake()
	{
		ai = GetComponent<AIObject>();
		character = GetComponent<Character>();
		meta = GameObject.FindWithTag("MetaAI").GetComponent<MetaAI>();
	}
	
	/// <summary>
	/// ResumeMove always sets walk, whatever the move type was before PauseMove.
	/// </summary>
	private void PauseMove()
	{ ai.motion.moveType = AIMoveType.stand; }
	
	private void ResumeMove()
	{ ai.motion.moveType = AIMoveType.walk; }

	public void Enter()
	{
		enabled = true;
		ai.eyes.isActive = true;
		foreach(var r in ai.renderers)
		{
			r.enabled = true;
		}
		meta.Register(gameObject);
		
		// This run order lasts only until Operate's first pass sets stand and issues its own move.
		ai.motion.SetRangedTarget(ai.targetNavigator, 1.0f, AIMoveType.run);

		StartCoroutine(Operate());
	}
	
	public void Exit()
	{
		StopAllCoroutines();
		// StopAllCoroutines can cut Operate between StartFire and CeaseFire, so the minigun is
		// also killed here.
		minigun.Kill();
		ai.navigation.FocusOff();
		enabled = false;
		meta.Unregister(gameObject);
	}
	
	public Transform spineMover, spinePivot;
	public GameObject fireTarget;
	
	private MetaAI meta;
	private AIMoveType restoreMove;
	private bool block = false;
	public Minigun minigun;
	
	/// <summary>
	/// Pairs with ContinueAllAction, which restores the saved move type. Operate does not act while
	/// block is set.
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
		while(true)
		{
			ai.motion.moveType = AIMoveType.stand;
			if(meta.RequestIdleRanged(gameObject) && !block)
			{
				ai.navigation.useCustomRotation = false;
				ai.navigation.FocusOff();
				yield return ai.motion.SetRangedTarget(ai.targetNavigator, 15.0f, AIMoveType.walk);
			}
			else
				yield return null;
			
			if(meta.RequestRangedAttack(gameObject) && !block)
			{
				ai.motion.moveType = AIMoveType.stand;
				ai.navigation.FocusOn(ai.currentTarget);
				yield return minigun.SpinUp();
				// It is passed half the attack duration, 2 s with the default 4.
				minigun.StartFire(attackDuration * 0.5f);
				character.animation.CrossFade(attackAnimation, character.properties.GetFadeInTime(attackAnimation));
				
				Timer t = new Timer(attackDuration);
				// 64 is 8 squared: the burst ends when the timer runs out or the target comes
				// within 8 units horizontally.
				while(t && (ai.targetNavigator.position - transform.position).FlattenY().sqrMagnitude > 64)
				{
					yield return null;
				}
				character.animation.Blend(attackAnimation, 0.0f, character.properties.GetFadeInTime(attackAnimation));
				yield return minigun.CeaseFire();
			}
			else
				yield return null;
		}
	}
	
	private void Hit(CharacterAttackState.AttackType damageType)
	{
		TakeHit(damageType.source, false);
	}
	
	private void Block(CharacterAttackState.AttackType damageType)
	{
		TakeHit(damageType.source, true);
	}
	
	private void TakeHit(GameObject from, bool blocking)
	{
		if(takingHit)
			return;
		
		StartCoroutine(TakeHitImpl(hitAnims));
	}
	
	/// <summary>
	/// The move type is saved before pausing and restored after the clip, so movement resumes as it
	/// was. An empty array returns without setting takingHit.
	/// </summary>
	protected IEnumerator TakeHitImpl(string[] anims)
	{
		if(anims.Length == 0)
			yield break;
		
		AIMoveType cur = ai.motion.moveType;
		ai.motion.moveType = AIMoveType.stand;
		
		takingHit = true;
		
		int index = Random.Range(0, anims.Length);
		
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
	}
}
