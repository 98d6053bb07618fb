/*
 * Tracks which attack-state colliders are currently inside this trigger volume so a shooter can
 * read them as targets. On entry, the nearest CharacterAttackStateCollider in the other collider's
 * parents is added to the list. On exit, it is removed again.
 */
using UnityEngine;
using System.Collections.Generic;

public class CharacterShootProd : MonoBehaviour {
	List<CharacterAttackStateCollider> insiders;
	
	void Start () {
		insiders = new List<CharacterAttackStateCollider>();
	}
	public void Reset(){
		insiders = new List<CharacterAttackStateCollider>();
	}
	
	void OnTriggerEnter(Collider other){
		Transform go = other.transform;
		CharacterAttackStateCollider casc = go.GetComponentInParents<CharacterAttackStateCollider>();
		if(casc){
			insiders.Add(casc);
		}
	}
	void OnTriggerExit(Collider other){
		Transform go = other.transform;
		CharacterAttackStateCollider casc = go.GetComponentInParents<CharacterAttackStateCollider>();
		if(casc==null) return;
		if(insiders.Contains(casc)){
			insiders.Remove(casc);
		}
	}
	public List<CharacterAttackStateCollider> targets {get {return insiders;}}
}
