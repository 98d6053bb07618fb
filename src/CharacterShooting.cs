/*
 * Drives a character's pistol and machine-gun visuals, sounds and damage. A single shot lights the
 * flare and light at currentShot, harms the first body collider under the control's special-move
 * target, then moves currentShot on to the next barrel. The machine gun enables the target prod
 * and, until stopped, keeps flashing and damaging every collider the prod currently holds. ShowGun
 * resets the barrel index to zero.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class CharacterShooting : MonoBehaviour {

	public List<Renderer> meleeWeapons;
	public List<Renderer> pistolRenderers;
	public List<Renderer> pistolFlares;
	public List<Light> pistolLights;
	public List<string> machinegunSounds;
	
	PlayerControl ctrl;
	Character character;
	public LayerMask layers;
	
	/// <summary>
	/// Index into pistolFlares and pistolLights; both lists need at least pistolRenderers.Count
	/// entries because the index wraps on that count.
	/// </summary>
	int currentShot;
	
	public string shotSound="special_babydoll_fire";
	public float machinegunDamage = 150;
	public GameObject targetProd;
	CharacterShootProd prod;
	
	void Start(){
		ctrl = GetComponent<PlayerControl>();
		character = GetComponent<Character>();
		if(targetProd) prod = targetProd.GetComponentInChildren<CharacterShootProd>();
	}
	void ShowGun(){
		currentShot = 0;
		foreach(Renderer r in pistolRenderers)
			r.enabled = true;
	}
	void HideGun(){
		foreach(Renderer r in pistolRenderers)
			r.enabled = false;
	}
	void HideMelee(){
		foreach(Renderer r in meleeWeapons)
			r.enabled = false;
	}
	void ShowMelee(){
		foreach(Renderer r in meleeWeapons)
			r.enabled = true;
	}
	
	void StartMachinegun(){
		// Started by name so that StopMachinegun can end it with StopCoroutine using the same
		// name.
		StartCoroutine("FireMachinegun");
	}
	void StopMachinegun(){
		StopCoroutine("FireMachinegun");
		targetProd.active = false;
		pistolFlares[currentShot].enabled = false;
		pistolLights[currentShot].enabled = false;
	}
	IEnumerator FireMachinegun(){
		if(targetProd==null) yield break;
		targetProd.active = true;
		// Clears targets left over from an earlier burst before firing starts.
		prod.Reset();
		while(true){
			pistolFlares[currentShot].enabled = true;
			pistolLights[currentShot].enabled = true;
			ManagedAudio.GetClip(machinegunSounds.PickRandom()).PlayOnce();
			var targets = prod.targets;
			if(targets.Count>0){
				foreach(CharacterAttackStateCollider casc in targets){
					casc.DoHarm( new CharacterAttackState.AttackType(machinegunDamage,Scoring.MoveType.special));
				}
			}
			// Each loop lasts 0.1 s, half with the flash on and half with it off, so damage lands
			// on every prod target about ten times per second.
			yield return new WaitForSeconds(0.05f);
			pistolFlares[currentShot].enabled = false;
			pistolLights[currentShot].enabled = false;
			yield return new WaitForSeconds(0.05f);
		}
	}
	
	
	void FireGun(){
		StartCoroutine("FireGunImpl");
	}
	IEnumerator FireGunImpl(){
		pistolFlares[currentShot].enabled = true;
		pistolLights[currentShot].enabled = true;
		ManagedAudio.GetClip(shotSound).PlayOnce();
		if(ctrl.specialMoveTarget!=null){
			CharacterAttackStateCollider[] cols = ctrl.specialMoveTarget.GetComponentsInChildren<CharacterAttackStateCollider>();
			foreach(CharacterAttackStateCollider c in cols){
				if(c.type == CharacterAttackState.ColliderType.body){
					c.DoHarm(character.attackState.attackType);
					break;
				}
			}
		}
		yield return new WaitForSeconds(0.05f);
		pistolFlares[currentShot].enabled = false;
		pistolLights[currentShot].enabled = false;
		// Cycles through the barrels: with two pistol renderers the index goes 0, 1, 0.
		currentShot = ( currentShot + 1 ) % pistolRenderers.Count;
	}
	
}
