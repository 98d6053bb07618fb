using UnityEngine;
using System;

/// <summary>
/// Each character has one of these. It decides hits and blocks from overlaps between its child
/// colliders and those of other characters.
/// </summary>
public class CharacterAttackState : MonoBehaviour 
{
	AttackState _state = AttackState.idle;
	AttackStateType stateType;
	Character character;

	CharacterAttackState.AttackType currentAttack;
	
	// reference to all the colliders that are attached to the player's avatar, and
	// we'll tell them a reference to this object so that they can call back to notify
	// attack states of the collision info.
	CharacterAttackStateCollider[] colliders;
	
	public float rageModifier = 1;
	
	public enum AttackState
	{
		disabled,
		idle,
		lethal,
		blocking
	}

	public enum AttackStateType
	{
		player,
		enemy
	}

	public enum ColliderType
	{
		body,
		weapon
	}
	
	public struct AttackType
	{
		public float damage;
		public GameObject source;
		
		public Scoring.MoveType type;
		
		public AttackType(float dmg, Scoring.MoveType attackType)
		{
			damage = dmg;
			source = null;
			type = attackType;
		}
	}

	public AttackType attackType
	{
		get
		{
			return currentAttack;
		}
	}
	
	public AttackState state
	{
		get { return _state; }
		set {
			// Fires only on a real change; setting the same state again does not re-check
			// overlaps.
			if(value != state)
			{
				_state = value;
				UpdateState(state, value);
			}
		}
	}
	
	/// <summary>
	/// The "Player" tag decides the side. Only interactions that involve the player are resolved.
	/// </summary>
	void Awake()
	{
		character = this.GetComponent<Character>();
		this.stateType = gameObject.tag == "Player" ? AttackStateType.player : AttackStateType.enemy;
	}
	
	/// <summary>
	/// Returns the first body collider, or null if there is none. colliders is set only in
	/// OnEnable.
	/// </summary>
	public CharacterAttackStateCollider GetBodyCollider()
	{
		// return the body collider.
		foreach(CharacterAttackStateCollider collider in colliders)
		{
			if( collider.type == ColliderType.body )
			{
				return collider;
			}
		}
		return null;
	}
	
	
	// these get cached into the root object with CharacterAttackState
	public void OnEnable()
	{
		colliders = GetComponentsInChildren<CharacterAttackStateCollider>();
		foreach(CharacterAttackStateCollider cc in colliders)
		{
			cc.attackState = this;
		}
	}
	
	/// <summary>
	/// Only the physics colliders are destroyed; the attack-state components stay in place.
	/// </summary>
	void Die()
	{
		// turn off the colliders
		foreach(CharacterAttackStateCollider collider in colliders)
		{
			Destroy(collider.collider);
		}
	}
	
	/// <summary>
	/// Attack the specified damage.
	/// Tells the CharacterAttackState that this character is attacking so that we can go to the lethal state.
	/// </summary>
	public void DoAttack(AttackType type)
	{
		this.currentAttack = type;
		// The source is always this character, overwriting whatever the caller put there.
		this.currentAttack.source = this.gameObject;
		state=AttackState.lethal;
	}
	/// <summary>
	/// Stops the attack.
	/// Reset the attack state to idle. Coming back out of lethal, no longer attacking.
	/// </summary>
	public void StopAttack()
	{
		state = AttackState.idle;
	}
	
	// state that we're NOW in, just switched to.
	void UpdateState(AttackState from, AttackState to)
	{
		foreach(CharacterAttackStateCollider me in colliders)
		{
			foreach(CharacterAttackStateCollider other in me.insiders)
			{
				Enter( me, other );
				if(other && me)
				{
					other.attackState.Enter(other, me);
				}
			}
		}
	}
	
	private bool CheckForPlayer(CharacterAttackStateCollider a, CharacterAttackStateCollider b)
	{
		return a.attackState.stateType == AttackStateType.player ||
			   b.attackState.stateType == AttackStateType.player;
	}
	
	// there are more conditions than this for things which are lethal
	private bool IsLethal(CharacterAttackStateCollider col)
	{
		return col.type == ColliderType.weapon &&
			   col.attackState.state == AttackState.lethal;
	}
	
	private bool IsVulnerable(CharacterAttackStateCollider col)
	{
		return col.type == ColliderType.body && (
			col.attackState.state == AttackState.idle ||
			col.attackState.state == AttackState.lethal);
	}

	private bool IsBlocking(CharacterAttackStateCollider col)
	{
		return col.type == ColliderType.body &&
		       col.attackState.state == AttackState.blocking;
	}
	
	// expect Harm() to be called on the thing which is reacting to the harm
	// so 'me' will get harmed, and 'other' will just get a sendmessage call.
	public void Harm(AttackType harm, CharacterAttackStateCollider on)
	{
		if(IsVulnerable(on))
		{
			character.Broadcast("Hit", harm);
		}
		
		if(IsBlocking(on))
		{
			character.Broadcast("Block", harm );
		}
	}
	
	// called by our CharacterAttackStateCollider objects when two colliders enter each other
	public void Enter (CharacterAttackStateCollider me, CharacterAttackStateCollider other)
	{
		if(!me || !other)
		{
			return;
		}
		
		if(!CheckForPlayer(me, other))
		{
			// Player is not in this interaction
			return;
		}
		
		// Overlaps between two colliders of this same character are skipped.
		if(Array.IndexOf(colliders, me)>=0 && Array.IndexOf(colliders, other)>=0)
		{
			// shouldn't collide with other sub-colliders of this object
			return;
		}
		
		// Hit and block are checked separately, but a body can never be both vulnerable and
		// blocking.
		if(IsVulnerable(me)&&IsLethal(other))
		{
			character.Broadcast("Hit", other.attackState.currentAttack );
			
			if(other.attackState.character.gameObject)
			{
				other.attackState.character.Broadcast("DealtHit", me);
			}
		}
		if(IsBlocking(me)&&IsLethal(other))
		{
			character.Broadcast("Block", other.attackState.currentAttack );
			
			if(other.attackState.character.gameObject)
			{
				other.attackState.character.Broadcast("WasBlocked", me);
			}
		}
	}
	
	public void Exit(CharacterAttackStateCollider mine, CharacterAttackStateCollider other)
	{
	}
}
