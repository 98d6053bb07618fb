/*
 * Fades in the named music stream once the level is ready, with the volume clamped to 0..1. An
 * empty name logs and stops, and a scene without a Music-tagged object gets nothing.
 */
using UnityEngine;
using System.Collections;

public class PlayMusicTrackOnStartLevel : MonoBehaviour
{
	public string streamName;
	public float streamVolume = 1.0f;
	private Music m;
	

	IEnumerator Start()
	{
		if (streamName.Length == 0) {
			Debug.Log ("No stream defined...");
			yield break;
		}
		yield return LevelInitialization.WaitUntilReady();
		GameObject go = GameObject.FindWithTag("Music");
		if (go != null) {
			m = go.GetComponent<Music>();
			m.FadeStream(streamName, Mathf.Clamp(streamVolume, 0, 1));
		}
	}
}
