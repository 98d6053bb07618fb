using UnityEngine;
using System.Collections.Generic;

/// <summary>
/// Localized name and description, the counter it watches with its threshold, and the bonus score
/// granted once it is achieved.
/// </summary>
[System.Serializable]
public class Achievement
{	
	// keys to local txt file to find strings
	public string _nameID;
	public string _descriptionID;
	public static Texture2D uncompleted;
	
	public Achievements.Counter counterType;
	public Texture2D icon;
	/// <summary>
	/// Threshold compared with &gt;= against the counter picked by counterType.
	/// </summary>
	public int achieveValue = 1;				// when does it count?
	
	public int bonusPoints = 1;
	public int bonusScore = 500;
	
	public bool completed = false;				// is it complete?
	
	private Translator _translator;
	private Translator translator
	{
		get
		{
			if( _translator == null )
			{
				_translator = Languages.GetTranslator( "localization" );
			}
			
			return _translator;
		}
	}
	
	public string screenName
	{
		get
		{
			return translator.Translate( _nameID );			
		}				
	}
	
	public string description
	{
		get
		{
			return translator.Translate( _descriptionID );
		}
	}
	
	public void Achieve()
	{
		completed = true;	
		
		// give a message on the HUD
		HUD hud = GameObject.FindWithTag("HUD").GetComponent<HUD>();
		hud.Achieve( this );

		// find the player to give bonus points
		GameObject go = GameObject.FindWithTag( "Scoring" );
		if( go )
		{
			// The bonus is sent as an achievement scoring event worth bonusScore; it is skipped
			// when no Scoring object exists, while the HUD lookup above has no such check.
			go.GetComponent<Scoring>().ScoreEvent(	new Scoring.Type( Scoring.Classification.achievement,
			                                                          Scoring.EnemyType.player,
			                                                          Scoring.MoveType.heal,
			                                                          bonusScore,
			                                                          Scoring.ModifierType.full ) );
		}
	}
}

// counts scoring events and awards achievements when their counters are reached
[System.Serializable]
public class Achievements : MonoBehaviour
{	
	/// <summary>
	/// Each achievement picks one of these counters; pickups has no entry and only feeds
	/// finishedNoItem.
	/// </summary>
	public enum Counter
	{
		kills, unhitKills, specialKills, speedKills, finished, finishedNoItem
	}

	public List<Achievement> achievements;

	[HideInInspector]
	public int kills = 0;
	[HideInInspector]
	public int pickups = 0;
	[HideInInspector]
	public int unhitKills = 0;
	[HideInInspector]
	public int specialKills = 0;
	[HideInInspector]
	public int speedKills = 0;

	private Timer speedKillTimer;
	public float speedKillDuration = 4;

	[HideInInspector]
	public int finished = 0;
	[HideInInspector]
	public int finishedNoItem = 0;
	
	public void KillCounters( Scoring.Type t )
	{		
		if( t.bonusType != Scoring.Classification.kill )
			return;
		// still counts as kills if the player killed themselves
		kills++;

		// if the player killed by wall slamming
		if( t.moveType == Scoring.MoveType.special )
		{
			specialKills++;
		} // or a normal kill
		else
		{
			unhitKills++;
			// A non-special kill counts toward both the unhit-kill streak and the timed speed-kill
			// burst.
			speedKills++;
		}

		// reset speedKills counter after this amount of time; the kill that opens the window counts
		if( !speedKillTimer )
		{
			speedKillTimer = new Timer( speedKillDuration );
			speedKills = t.moveType == Scoring.MoveType.special ? 0 : 1;
		}
	}

	void OnLevelWasLoaded()
	{
		// The parent is kept alive across loads and subscribes to each new scene's Scoring, so
		// counters carry over between levels.
		DontDestroyOnLoad( transform.parent.gameObject );
		GameObject go = GameObject.FindWithTag( "Scoring" );
		if( go )
		{
			go.GetComponent<Scoring>().Subscribe( gameObject );
		}
	}

	public void Reset()
	{
		foreach( Achievement a in achievements )
			a.completed = false;
	}
	
	public void HitCounters( Scoring.Type t )
	{
		if( t.bonusType != Scoring.Classification.hit )
			return;
	}
	
	public void BlockCounters( Scoring.Type t )
	{						
		if( t.bonusType != Scoring.Classification.block )
			return;
	}
	
	public void ImpactCounters( Scoring.Type t )
	{
		if( t.bonusType != Scoring.Classification.impact )
			return;			

		// after being impacted, reset the count of unhit kills			
		unhitKills = 0;
	}
	
	public void GameCounters( Scoring.Type t )
	{
		if( t.bonusType != Scoring.Classification.victory )
			return;

		// Set to 1 instead of incremented, so these achievements only make sense with achieveValue
		// 1.
		finished = 1;
		// if the level was beaten without any item pickups we get a new achievement
		if( pickups == 0 )
			finishedNoItem = 1;
	}

	public void PickupCounters( Scoring.Type t )
	{
		if( t.bonusType != Scoring.Classification.pickupItem )
			return;
		pickups++;
	}
		
	// called on background stuff
	void Start()
	{		
		// so scoring events can be passed to us
		DontDestroyOnLoad( transform.parent.gameObject );
		GameObject go = GameObject.FindWithTag( "Scoring" );
		if( go )
		{
			go.GetComponent<Scoring>().Subscribe( gameObject );
		}
	}
	
	void ScoreEvent( Scoring.Type t )
	{		
		// update counting variables of dict
		KillCounters( t );
		HitCounters( t );
		BlockCounters( t );
		ImpactCounters( t );
		GameCounters( t );
		PickupCounters( t );
		
		// check for an achievement
		foreach( Achievement a in achievements )
		{
			// Completed achievements are skipped, so each one is granted at most once until Reset.
			if( a.completed )
				continue;
				
			// just switch for now. No real need for communicating between classes yet
			switch( a.counterType )
			{
				case Counter.kills:
				if( kills >= a.achieveValue )
				a.Achieve();
				break;
				
				case Counter.specialKills:
				if( specialKills >= a.achieveValue )
				a.Achieve();
				break;
				
				case Counter.speedKills:
				if( speedKills >= a.achieveValue )
				a.Achieve();
				break;
				
				case Counter.unhitKills:
				if( unhitKills >= a.achieveValue )
				a.Achieve();
				break;

				case Counter.finished:
				if( finished >= a.achieveValue )
					a.Achieve();
				break;

				case Counter.finishedNoItem:
				if( finishedNoItem >= a.achieveValue )
					a.Achieve();				
				break;
			}
		}
		
	}
	
}
