/*
 * Turns gameplay events into points. ScoreEvent logs each event and asks every bonus method for
 * its share; each returns zero unless the event has its classification. The shares combine as kill
 * times quickness, plus hit times the clean-sheet multiplier, plus block, victory and achievement.
 * Scores at or above minScoreForFloater spawn a floater and add to the static total, and each
 * event is then forwarded to subscribed objects. A start event resets the total and the mission
 * timer that victory later reads.
 */
using UnityEngine;
using System.Collections.Generic;

public class Scoring : MonoBehaviour
{
    public static int total = 0;
    public enum Classification {
		hit,
		block,
		kill,
		impact,
		victory,
		start,
		pickupItem,
		achievement
	};
	public enum MoveType {
		heal,
		melee,
		arrow,
		bullet,
		laser, // unused
		special,
		explosion,
		crash,
		toss,
		specialMelee
	};
	public enum EnemyType {
		player,
		samuraiNaginata,
		samuraiKatana,
		samuraiMinigun
	};

	public class Type {
		public Classification bonusType;
		public EnemyType enemyType;
		public MoveType moveType;
		public float spawnTime;
		public float timeStamp;
		public ModifierType modifier;


		/// <summary>
		/// Defaults the modifier to full; the time argument is a spawn time, except for
		/// achievements, where it is read as the points.
		/// </summary>
		public Type(Classification bonus, EnemyType enemy, MoveType move, float time) : this(bonus, enemy, move, time, ModifierType.full) {}
		public Type(Classification bonus, EnemyType enemy, MoveType move, float time, ModifierType m) {
			bonusType = bonus;
			enemyType = enemy;
			moveType = move;
			spawnTime = time;
			modifier = m;
			timeStamp = Time.time;
		}
	};

	public enum ModifierType {
		full,
		half
	};
	public GameObject floaterPrefab;
	static Timer mission;
	List<Type> events = new List<Type>();
	List<GameObject> subscribers = new List<GameObject>();
	int killed;



	public float quicknessMinModifier = 1;
	public float quicknessMaxModifier = 10;
	public float quicknessMinTime = 20;
	public float quicknessMaxTime = 05;
	public float minScoreForFloater = 5;
	public float unhitIncreaseFactor = 2;
	public float maxCleanSheet = 10;
	public float minCleanSheet = 1;
	public float maxMissionTime = 120;
	public float minMissionTime = 80;
	public float maxTimeBonus = 2000;
	public float maxHealthBonus = 4000;

	/// <summary>
	/// Multiplier on hit points, clamped to minCleanSheet..maxCleanSheet by the property.
	/// </summary>
	float _cleanSheetBonus = 1.0f;
	float cleanSheetBonus {
		get {
			return _cleanSheetBonus;
		}
		set {
			_cleanSheetBonus = Mathf.Clamp(value, minCleanSheet, maxCleanSheet);
		}
	}

	public void Subscribe(GameObject go) {
		if (!subscribers.Contains(go))
			subscribers.Add(go);
	}

	public void Unsubscribe(GameObject go) {
		subscribers.Remove(go);
	}


	/// <summary>
	/// Also counts kills; an enemy type not listed, such as player, scores 0.
	/// </summary>
	public float KillBonus(Type t) {
		if (t.bonusType != Classification.kill)
			return 0;

		killed++;
		float score = 0;
		switch (t.enemyType) {
			case EnemyType.samuraiKatana: score = 50.0f; break;
			case EnemyType.samuraiMinigun: score = 75.0f; break;
			case EnemyType.samuraiNaginata: score = 125.0f; break;
		}
		return score;
	}


	public float HitBonus(Type t) {
		if (t.bonusType != Classification.hit)
			return 0;

		float score = 0;
		switch (t.moveType) {
			// The melee increase applies after ScoreEvent has read HitModifier, so it raises the
			// next hit: starting from 1, successive melee hits score 10, 30, 50, 70.
			case MoveType.melee: cleanSheetBonus += unhitIncreaseFactor; score = 10.0f; break;
			case MoveType.arrow: score = 0.0f; break;
			case MoveType.bullet: score = 0.0f; break;
			case MoveType.explosion: score = 5.0f; break;
			case MoveType.crash: score = 4.0f; break;
			case MoveType.specialMelee:
			case MoveType.special: score = 5.0f; break;
		}
		// Half-modifier events score half, e.g. an explosion hit gives 2.5.
		if (t.modifier == ModifierType.half)
			score *= 0.5f;
		return score;
	}

	public float BlockBonus(Type t) {
		if (t.bonusType != Classification.block)
			return 0;

		float score = 0;
		// Each block lowers the clean-sheet multiplier by the same step a melee hit raises it.
		cleanSheetBonus -= unhitIncreaseFactor;
		switch (t.moveType) {
			case MoveType.melee: score = 0.0f; break;
			case MoveType.arrow: score = 0.0f; break;
			case MoveType.bullet: score = 0.0f; break;
		}
		return score;
	}




	public float HitModifier(Type t) {
		// An impact event resets the multiplier to its minimum.
		if (t.bonusType == Classification.impact)
			cleanSheetBonus = minCleanSheet;
		return cleanSheetBonus;
	}

	public float QuicknessModifier(Type t) {
		float time = Time.time - t.spawnTime;
		// With defaults, 20 s or more after spawn gives 1 and 5 s or less gives 10, since Lerp
		// clamps; at 12.5 s the multiplier is 5.5.
		float interp = (time - quicknessMinTime) / (quicknessMaxTime - quicknessMinTime);
		return Mathf.Lerp(quicknessMinModifier, quicknessMaxModifier, interp);
	}



	public float VictoryBonus(Type t) {
		if (t.bonusType != Classification.victory && t.bonusType != Classification.start)
			return 0;

		float score = 0;
		if (t.bonusType == Classification.start) {
			total = 0;
			// This mission timer never runs out; victory reads its elapsed time.
			mission = new Timer(float.PositiveInfinity);
		}

		if (t.bonusType == Classification.victory) {
			// With min 80 and max 120, a mission of 80 s or less gives all of maxTimeBonus, 100 s
			// half and 120 s or more none; Lerp clamps outside that range.
			float interp = (mission.time - minMissionTime) / (maxMissionTime - minMissionTime);
			score = Mathf.Lerp(maxTimeBonus, 0, interp);
			CharacterStats stats = GameObject.FindWithTag("Player").GetComponent<CharacterStats>();


			// Health adds up to maxHealthBonus; a health percentage of 0.5 adds 2000, and Lerp
			// clamps values outside 0..1.
			score += Mathf.Lerp(0, maxHealthBonus, stats.healthPercentage);
		}
		return score;
	}

	public float AchievementBonus(Type t) {
		if (t.bonusType != Classification.achievement)
			return 0;
		return t.spawnTime;
	}

	public void ScoreEvent(Type t) {
		events.Add(t);

		float killedBonus = KillBonus(t);
		float speedKilledBonus = QuicknessModifier(t);
		float hitMod = HitModifier(t);
		float hit = HitBonus(t);
		float block = BlockBonus(t);
		float victory = VictoryBonus(t);
		float achievement = AchievementBonus(t);

		// A katana kill scores 50 times the quickness multiplier; for non-kill events killedBonus
		// is 0, so the quickness term drops out.
		float score = killedBonus * speedKilledBonus + hitMod * hit + block + victory + achievement;
		// Scores under the threshold show no floater and are not added to total, since only Float
		// adds to it.
		if (score >= minScoreForFloater)
        {
            Float ((int)score);
        }

		// Subscribers that have been destroyed are skipped but stay in the list.
		foreach (GameObject go in subscribers) {
			if (go)
				go.SendMessage("ScoreEvent", t);
		}
	}

	void Float(int score) {
		GameObject go = (GameObject)GameObject.Instantiate(floaterPrefab, Vector3.zero, Quaternion.identity);
		go.GetComponent<Floater>().Initialize(null, score);		
		total += score;
    }
}
