using UnityEngine;

/// <summary>
/// Cross-fade times of a character's animation clips, set per clip in the inspector; clips not
/// listed fade in over defaultFadeInTime.
/// </summary>
public class AnimationProperties : MonoBehaviour {
	public float defaultFadeInTime = 0.3f;
	public ClipProperties[] clips = new ClipProperties[0];

	public float GetFadeInTime(string clip) {
		foreach (ClipProperties c in clips) {
			if (c.name == clip) {
				return c.fadeInTime;
			}
		}
		return defaultFadeInTime;
	}

	[System.Serializable]
	public class ClipProperties {
		public string name;
		public float fadeInTime = 0.3f;
	}
}
