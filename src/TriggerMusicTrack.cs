/*
 * Starts the named track through the scene's Music object, either layered over the current music
 * or crossfaded into it. After level setup, Start finds that object and, with playOnStart set,
 * activates one frame later. With no Music-tagged object, Start stops before m is set.
 */
using UnityEngine;
using System.Collections;

public class TriggerMusicTrack : TriggeredEvent
{
	public enum FadeMode
	{
		overlay,
		crossfade
	};

	public string trackName;
	public FadeMode fadeMode = FadeMode.overlay;
	public bool playOnStart;
	
	private Music m;

	IEnumerator Start()
	{
		yield return LevelInitialization.WaitUntilReady();
		GameObject mo = GameObject.FindWithTag("Music");
		if (mo == null)
			yield break;
		
		m = mo.GetComponent<Music>();
		if (playOnStart) {
			yield return null;
			Activate();
		}
	}
	
	public override void Activate()
	{
		if (fadeMode == FadeMode.overlay) {
			m.FadeTrack(trackName, 1f);
		}
		else {
			m.CrossfadeTracks(trackName, 1f, true);
		}
	}
	
	public override void Deactivate()
	{
		// Don't care.
	}
}
