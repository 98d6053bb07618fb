using UnityEngine;
using System.Collections.Generic;

/// <summary>
/// The scene's sound list: each AudioElement names a clip and its settings. GetClip gives the
/// shared ManagedClip of a name, built with the element's settings the first time the clip is
/// used; the channel comes from the clip's name ("music" or "sfx").
/// </summary>
public class ManagedAudio : MonoBehaviour {
	public AudioElement[] elements = new AudioElement[0];

	private static Dictionary<string, AudioElement> registered = new Dictionary<string, AudioElement>();

	void Awake() {
		Register();
	}

	void OnDestroy() {
		foreach (AudioElement e in elements) {
			AudioElement known;
			if (e.name != null && registered.TryGetValue(e.name, out known) && known == e) {
				registered.Remove(e.name);
			}
		}
	}

	void Register() {
		foreach (AudioElement e in elements) {
			if (!string.IsNullOrEmpty(e.name)) {
				registered[e.name] = e;
			}
		}
	}

	/// <summary>
	/// Null for an unknown name or an element without a clip.
	/// </summary>
	public static ManagedClip GetClip(string id) {
		if (id == null) {
			return null;
		}
		AudioElement e;
		if (!registered.TryGetValue(id, out e)) {
			// Asked from another script's Awake before the list's own Awake has run.
			foreach (ManagedAudio ma in FindObjectsOfType(typeof(ManagedAudio))) {
				ma.Register();
			}
			if (!registered.TryGetValue(id, out e)) {
				Debug.LogWarning("ManagedAudio: no sound named '" + id + "'");
				return null;
			}
		}
		if (e.clip == null) {
			return null;
		}
		// The settings go in once; callers may change the shared clip afterwards (Music moves
		// its distances, fades set its volume).
		bool fresh = !ManagedClip.allClips.ContainsKey(e.clip);
		ManagedClip clip = ManagedClip.CreateClip(e.clip, e.baseVolume, e.basePitch);
		if (fresh) {
			clip.minDistance = e.minDistance;
			clip.maxDistance = e.maxDistance;
			clip.dopplerLevel = e.dopplerLevel;
			clip.concurrencyLimit = e.limit;
		}
		return clip;
	}
}
