/*
 * Plays randomly chosen named sound clips for character events at the character's position, with
 * each category gated by its own probability. Every public Play method goes through
 * PlayRandomFromList, which also checks the soundsEnabled switch, and hurt sounds are further
 * rate-limited by a timer.
 */
using UnityEngine;
using System.Collections.Generic;

public class CharacterSounds : MonoBehaviour {
	
	[HideInInspector]public List<string> attackSounds;
	[HideInInspector]public List<string> deathSounds;
	[HideInInspector]public List<string> hurtSounds;
	[HideInInspector]public List<string> weaponSounds;
	[HideInInspector]public List<string> jumpSounds;
	[HideInInspector]public List<string> impactSounds;
	[HideInInspector]public List<string> blockSounds;
	
	[HideInInspector]public float attackSoundOdds = 0.7f;
	[HideInInspector]public float deathSoundOdds = 1;
	[HideInInspector]public float hurtSoundOdds = 1;
	[HideInInspector]public float weaponSoundOdds = 1;
	[HideInInspector]public float jumpSoundOdds = 1;
	[HideInInspector]public float impactSoundOdds = 1;
	[HideInInspector]public float blockSoundOdds = 1;
	
	public float minimumTimeBetweenHurt = 0.3f;
	public float maximumTimeBetweenHurt = 0.5f;
	Timer hurtTimer;
	
	public bool soundsEnabled = true;
	
	public void PlayAttackSound(){
		PlayRandomFromList(attackSounds, attackSoundOdds);
	}
	public void PlayDeathSound(){
		PlayRandomFromList(deathSounds, deathSoundOdds);
	}
	public void PlayHurtSound(){
		// While the previous hurt timer still evaluates true, the call is skipped; a new timer of
		// random length between the two limits starts even if the odds roll below fails.
		if(hurtTimer) return;
		hurtTimer = new Timer( Random.Range(minimumTimeBetweenHurt, maximumTimeBetweenHurt) );
		PlayRandomFromList(hurtSounds, hurtSoundOdds);
	}
	public void PlayWeaponSound(){
		PlayRandomFromList(weaponSounds, weaponSoundOdds);
	}
	public void PlayJumpSound(){
		PlayRandomFromList(jumpSounds, jumpSoundOdds);
	}
	public void PlayImpactSound(){
		PlayRandomFromList(impactSounds, impactSoundOdds);
	}
	public void PlayBlockSound(){
		PlayRandomFromList(blockSounds, blockSoundOdds);
	}
	
	public void PlayRandomFromList(List<string> sounds, float odds){
		if(!soundsEnabled) return;
		// Random.value is compared against odds, so 0.7 plays on about 70% of calls and 0 never
		// plays; an empty list plays nothing.
		if(sounds.Count>0 && Random.value<odds){
			string soundName = sounds.PickRandom();
			try{
				ManagedAudio.GetClip( soundName ).PlayOnce( transform.position );
			}catch{
				DoNothing();
			}
		}
	}
	
	void DoNothing(){
		
	}
}
