using UnityEngine;
using System.Collections.Generic;

/// <summary>
/// Character attack state collider.
/// Our enemies and our main character will have many of these colliders attached
/// which need to coordinate over who is hitting who.
/// 
/// Has a pointer to the parent CharacterAttackState component
/// of this object's God.  Each entity (Player, Zombie1, etc) only has
/// one CharacterAttackState (weapon, body, etc, are all included).
/// 
/// </summary>
[AddComponentMenu("Combat/Character Attack State Collider")]
public class CharacterAttackStateCollider : MonoBehaviour {
	
	// reference to the attack state class which describes state
	// of this object's parent attack state
	public CharacterAttackState attackState;
	public CharacterAttackState.ColliderType type;
	
	public bool debug;
	
	/// <summary>
	/// A collider that enters twice is listed twice, and Remove takes out one entry.
	/// </summary>
	public LinkedList<CharacterAttackStateCollider> insiders = new LinkedList<CharacterAttackStateCollider>();
	
	void OnTriggerEnter (Collider other)
	{
		if(debug)
			Debug.Log("added: " + other.gameObject.name);
	
		// Only triggers that carry this component are tracked.
		CharacterAttackStateCollider collider = other.GetComponent<CharacterAttackStateCollider>();
		
		if( collider )
		{
			insiders.AddLast( collider );
			
			// Main Character might be NULL if the parent object was destroyed but I
			// missed a child collider.
			if(this.attackState != null)
			{
				attackState.Enter( this, collider);
			}
		}
	}
	
	void OnTriggerExit(Collider other)
	{
		if(debug)
			Debug.Log("removed: " + other.gameObject.name);
		
		CharacterAttackStateCollider collider = other.GetComponent<CharacterAttackStateCollider>();
		
		if(collider)
		{
			insiders.Remove( collider );
			
			if(attackState)
			{
				attackState.Exit( this, collider);
			}
		}
	}
	
	public void DoHarm(CharacterAttackState.AttackType harm)
	{
		// Harm is dropped when no parent attack state is set.
		if( attackState )
		{
			attackState.Harm( harm, this );
		}
	}
}
