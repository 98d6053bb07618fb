/*
 * Relays sound calls received on this object to the CharacterSounds and FootSteps components found
 * in its children, so messages sent here reach them. The FootSteps child is optional, while a
 * CharacterSounds child is expected.
 */
using UnityEngine;

public class ForwardCharacterSounds : MonoBehaviour {
	CharacterSounds sounds;
	FootSteps footsteps;
	
	// Use this for initialization
	void Start () {
		sounds = GetComponentInChildren<CharacterSounds>();
		footsteps = GetComponentInChildren<FootSteps>();
	}
	
	public void PlayAttackSound(){
		sounds.PlayAttackSound();
	}
	public void PlayDeathSound(){
		sounds.PlayDeathSound();
	}
	public void PlayHurtSound(){
		sounds.PlayHurtSound();
	}
	public void PlayWeaponSound(){
		sounds.PlayWeaponSound();
	}
	public void PlayJumpSound(){
		sounds.PlayJumpSound();
	}
	public void PlayImpactSound(){
		sounds.PlayImpactSound();
	}
	public void PlayBlockSound(){
		sounds.PlayBlockSound();
	}
	
	public void PlayFootstep(){
		if(footsteps!=null){
			footsteps.PlayFootstep();
		}
	}
}
