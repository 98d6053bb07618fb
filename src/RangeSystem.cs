using UnityEngine;
using System.Collections.Generic;

/// <summary>
/// Wakes sleepers near the player and puts far ones to sleep. A sleeper is within reach while its
/// distance to the player's PlayerEyesAndRange is at most the two ranges added up. Every frame each
/// sleeper is told where it stands, with OnEnterRange or OnExitRange, so one that woke by other
/// means (a sighting, a hit) while out of reach goes back to sleep.
/// </summary>
public class RangeSystem : MonoBehaviour {
	public static RangeSystem instance;
	
	private List<RangeEntity> sleepers = new List<RangeEntity>();
	private PlayerEyesAndRange player;
	
	void Awake() {
		instance = this;
	}
	
	public void SubscribeSleeper(RangeEntity e) {
		if(!sleepers.Contains(e)) {
			sleepers.Add(e);
		}
	}
	
	public void UnsubscribeSleeper(RangeEntity e) {
		sleepers.Remove(e);
	}
	
	void LateUpdate() {
		if(player == null) {
			GameObject go = GameObject.FindWithTag("Player");
			if(go == null) {
				return;
			}
			player = go.GetComponentInChildren<PlayerEyesAndRange>();
			if(player == null) {
				return;
			}
		}
		
		// A copy: a sleeper may leave the list while it wakes or falls asleep.
		foreach(RangeEntity sleeper in sleepers.ToArray()) {
			float reach = sleeper.range + player.range;
			if((sleeper.position - player.position).sqrMagnitude <= reach * reach) {
				sleeper.OnEnterRange(player);
			}
			else {
				sleeper.OnExitRange(player);
			}
		}
	}
}
