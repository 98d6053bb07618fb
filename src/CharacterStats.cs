/*
 * Holds a character's health and rage, applies incoming hits and blocks, and reports hits, blocks,
 * impacts and kills to the Scoring object found by tag. Hit and Block take a rage modifier from
 * the attacker and route damage through AddHealth, which applies cooldown and defence scaling and
 * calls Kill when health reaches zero. Kill runs once, notifying subscribed objects and
 * broadcasting Die. For the player, health and rage are saved in a static field on disable and
 * restored on the next Start.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class CharacterStats : MonoBehaviour {
	
	Character character;
	public int maxHealth = 100;
	public int maxRage = 100;
	public Renderer characterRenderer;
	public Color flashColor;
	public float colorPower = 6;
	Material charmat;
	Color defColor;
	public bool useCooldown = false;
	public Scoring.EnemyType type;
	public float blockDamageFraction = 0.25f;
	public float healthBoostPercentage = 0.25f;
	
	/// <summary>
	/// Set for 0.5 s after an accepted health change when useCooldown is on; AddHealth ignores any
	/// change during that window, healing included.
	/// </summary>
	bool coolingDown;
	
	public int _health = 0;
	public int _rage = 0;
	
	//for scoring/death, listen to who killed me
	float spawnTime;
	List<GameObject> subscribed = new List<GameObject>();
	
	Scoring scoring;
	
	public Scoring.ModifierType modifier;
	
	PlayerControl pc;
	
	bool dead;
	
	public bool immune {
		get{
			if(pc==null) return false;
			return pc.immune;
		}
	}
	
	IEnumerator CoolDown(){
		coolingDown = true;
		yield return new WaitForSeconds(0.5f);
		coolingDown = false;
	}
	
	public int health {
		get{
			return _health;
		}
		set{
			// Clamped, so health never leaves 0..maxHealth; a 150-damage hit on 40 health leaves
			// 0.
			_health = Mathf.Clamp(value, 0, maxHealth);
		}
	}
	public int rage {
		get{
			return _rage;
		}
		set{
			_rage = Mathf.Clamp(value, 0, maxRage);
		}
	}
	
	public float healthPercentage { get{ return (float)health / maxHealth;} }
	public float ragePercentage { get{ return (float)rage / maxRage;} }
	
	void Start () {
		
		pc = GetComponent<PlayerControl>();
		
		GameObject go = GameObject.FindWithTag("Scoring");
		if(go){
			scoring = go.GetComponent<Scoring>();
		}
		
		spawnTime = Time.time;
		
		character = GetComponent<Character>();
		
		//if this is the player, then use the ability to reset in-between levels
		if(type == Scoring.EnemyType.player && startStats!=null && startStats.health>0){
			health = startStats.health;
			rage = startStats.rage;
			// Cleared so the saved values are applied by one Start only.
			startStats = null;
		}else{
			health = maxHealth;
			rage = 0;
		}
		
		if(characterRenderer != null){
			charmat = characterRenderer.material;
			defColor = charmat.GetColor();
		}
	}
	
	public static InitialStats startStats = null;
	public class InitialStats {
		public int health;
		public int rage;
		public InitialStats(int h, int r){
			health = h;
			rage = r;
		}
	}
	void Reset(){
		if(type == Scoring.EnemyType.player) startStats = null;
	}
	
	void OnDisable(){
		// Snapshot that the next player Start restores, carrying health and rage across a disable.
		if(type == Scoring.EnemyType.player) startStats = new InitialStats(health, rage);
	}
	
	public void SubscribeToDeathMessages(GameObject go){
		subscribed.Add( go );
	}
	public void UnsubscribeToDeathMessages( GameObject go ){
		subscribed.Remove( go );
	}
	
	void AddHealth(int amount, Scoring.MoveType moveType){
		if(useCooldown){
			if(coolingDown) return;
			StartCoroutine("CoolDown");
		}
		CharacterInformation info = GetComponent<CharacterInformation>();
		if(info != null)//health reduction due to being a heavy character
			amount = (int) (amount / info.defenceFactor);
		
		
		health += amount;
		// Because health is clamped, this fires once health reaches exactly 0.
		if(health <= 0)
			Kill(moveType);
	}
	
	public void Kill(Scoring.MoveType moveType){
		if(dead) return;
		dead = true;
		foreach( GameObject go in subscribed) go.SendMessage( "OnCharacterDied", this );
		character.Broadcast("Die");
		
		//is the character the player or not?
		if(type != Scoring.EnemyType.player) scoring.ScoreEvent( new Scoring.Type( Scoring.Classification.kill, type, moveType, spawnTime) );
	}
	
	public void HealthBoost(){
		// With maxHealth 100 and 0.25 this requests +25, which still goes through the cooldown and
		// defence division in AddHealth.
		AddHealth( (int)(maxHealth * healthBoostPercentage), Scoring.MoveType.heal);
	}
	
	void AddRage(int amount){
		rage += amount;
	}
	public void Subtract(int rage){
		AddRage(-rage);
	}
	
	void Hit(CharacterAttackState.AttackType damageType){
		float rageModifier = GetRageModifier(damageType);
		// An immune or already dead character takes no damage, gains no rage, and triggers no
		// sound, flash or score.
		if(health > 0 && !immune){
			AddHealth( -(int)damageType.damage, damageType.type);
			//reward for solid hit
			if(damageType.type==Scoring.MoveType.melee){
				// Melee hits give 8 rage times the modifier and other hits give 2; with a modifier
				// of 1.3 that is 10 and 2 after truncation.
				AddRage( (int)(1*8*rageModifier) );
			}else{
				AddRage( (int)(1*2*rageModifier) );
			}
			this.gameObject.BroadcastMessage("PlayHurtSound",SendMessageOptions.DontRequireReceiver);
			this.gameObject.BroadcastMessage("PlayImpactSound",SendMessageOptions.DontRequireReceiver);
			
			//flash the "enemy"
			if(characterRenderer != null){
				
				StartCoroutine("Flash");
				
			}
			
			//send in we got hit by you to the score keeper
			if(type != Scoring.EnemyType.player){
				CharacterStats other = null;
				if(damageType.source){
					other = damageType.source.GetComponent<CharacterStats>();
				}
				// Hits on non-players carry the attacker's modifier, or full when the source has
				// no CharacterStats.
				scoring.ScoreEvent( new Scoring.Type( Scoring.Classification.hit, type, damageType.type, spawnTime, other ? other.modifier : Scoring.ModifierType.full));
			}else{
				scoring.ScoreEvent( new Scoring.Type( Scoring.Classification.impact, type, damageType.type, spawnTime ));
			}
		}
	}
	void Block(CharacterAttackState.AttackType damageType){
		float rageModifier = GetRageModifier(damageType);
		if(health > 0){
			// Immunity only skips the damage here, and rage is still awarded; blocked damage is
			// scaled, so 40 with a fraction of 0.25 becomes -10.
			if(!immune)
			AddHealth( -(int)(damageType.damage * blockDamageFraction) , damageType.type);
			
			//award less rage, but some if you intensely blocked it
			if(damageType.type==Scoring.MoveType.melee){
				AddRage( (int)(3 * rageModifier) );
			}else{
				AddRage( 0 );
			}
			
			//send in you blocked stuff for score and combo tracker
			if(type == Scoring.EnemyType.player){
				scoring.ScoreEvent( new Scoring.Type( Scoring.Classification.block, type, damageType.type, spawnTime ));
			}
		}
	}
	
	float GetRageModifier(CharacterAttackState.AttackType damageType){
		//rage modifier
		float rageModifier = 1;
		if(damageType.source != null){
			CharacterAttackState cas = damageType.source.GetComponent<CharacterAttackState>();
			if(cas != null){
				// An attacker's CharacterAttackState takes precedence; the laser bonus only
				// applies to a source without one, and a hit with no source always uses 1.
				rageModifier = cas.rageModifier;
				return rageModifier;
			}
			
			if(damageType.type == Scoring.MoveType.laser){
				rageModifier = 1.3f;
				return rageModifier;
			}
			
		}
		
		
		return rageModifier;
	}
	
	IEnumerator Flash(){
		
		// Tints the material to flashColor times colorPower for 0.2 s, then restores the colour
		// saved in Start.
		charmat.SetColor(flashColor * colorPower);
		
		yield return new WaitForSeconds(0.2f);
		
		charmat.SetColor(defColor);
		
		yield break;
	}
}
