using UnityEngine;
using System.Collections.Generic;

/// <summary>
/// Pairs watchers (enemy eyes) with prey (the player's eyes). Each frame a watcher is told with
/// OnEnterView when a prey comes into its view, and with OnExitView when it leaves. A prey is in
/// view while both eyes are active, it is within the watcher's viewRange and half its viewAngle
/// of its forward, and nothing on the watcher's layerMask lies between them.
/// </summary>
public class VisibilitySystem : MonoBehaviour {
	public static VisibilitySystem instance;
	
	private List<Eyes> watchers = new List<Eyes>();
	private List<Eyes> prey = new List<Eyes>();
	// The prey each watcher sees now.
	private Dictionary<Eyes, List<Eyes>> seen = new Dictionary<Eyes, List<Eyes>>();
	
	void Awake() {
		instance = this;
	}
	
	public void SubscribeWatcher(Eyes e) {
		if(!watchers.Contains(e)) {
			watchers.Add(e);
			seen[e] = new List<Eyes>();
		}
	}
	
	public void UnsubscribeWatcher(Eyes e) {
		watchers.Remove(e);
		seen.Remove(e);
	}
	
	public void SubscribePrey(Eyes e) {
		if(!prey.Contains(e)) {
			prey.Add(e);
		}
	}
	
	/// <summary>
	/// Watchers that saw the prey lose sight of it.
	/// </summary>
	public void UnsubscribePrey(Eyes e) {
		prey.Remove(e);
		foreach(Eyes w in watchers.ToArray()) {
			if(seen.ContainsKey(w) && seen[w].Remove(e)) {
				w.OnExitView(e);
			}
		}
	}
	
	void Update() {
		// Copies: a callback may subscribe or unsubscribe eyes.
		foreach(Eyes w in watchers.ToArray()) {
			foreach(Eyes p in prey.ToArray()) {
				if(!seen.ContainsKey(w)) {
					break;
				}
				bool sees = CanSee(w, p);
				if(sees && !seen[w].Contains(p)) {
					seen[w].Add(p);
					w.OnEnterView(p);
				}
				else if(!sees && seen[w].Remove(p)) {
					w.OnExitView(p);
				}
			}
		}
	}
	
	private bool CanSee(Eyes w, Eyes p) {
		if(!w.isActive || !p.isActive) {
			return false;
		}
		
		Vector3 toPrey = p.position - w.position;
		if(toPrey.sqrMagnitude > w.viewRange * w.viewRange) {
			return false;
		}
		if(Vector3.Angle(w.forward, toPrey) > w.viewAngle * 0.5f) {
			return false;
		}
		return !Physics.Linecast(w.position, p.position, w.layerMask);
	}
}
