/*
 * Fades in a named music stream on activation, using the Music object found after level setup.
 * Crossfade mode only logs the stream name and starts nothing.
 */
using UnityEngine;
using System.Collections;

public class TriggerStreamedMusicTrack : TriggeredEvent
{
	public enum FadeMode
	{
		overlay,
		crossfade
	};

	public string streamName;
	public FadeMode fadeMode = FadeMode.overlay;
	
	private Music m;

	IEnumerator Start()
	{
		yield return LevelInitialization.WaitUntilReady();
		m = GameObject.FindWithTag("Music").GetComponent<Music>();
	}
	
	public override void Activate()
	{
		if (fadeMode == FadeMode.overlay) {
			m.FadeStream(streamName, 1f);
		}
		else {
			Debug.Log ("Crossfade stream " + streamName);
		}
	}
	
	public override void Deactivate()
	{
		// Don't care.
	}
}
