using UnityEngine;
using System.Collections;

using System.Collections.Generic;

/// <summary>
/// Static music state, shared by the whole game and replaced whenever an instance wakes.
/// </summary>
public class GameMusic : MonoBehaviour
{
    public string levelMusicID = "BattleBot-mystery";
    public string battleMusicID = "BattleBot-under-attack";

    public static string levelMusic;
    public static string battleMusic;

    private static Dictionary<string, AudioSource> tracks;
    private static Dictionary<string, ManagedClip> clips;

    private static string currentTune;

    public static float fadeTime = 1;


    private void Awake()
    {
        Initialize();
    }


    private void Initialize()
    {
        levelMusic = levelMusicID;
        battleMusic = battleMusicID;

        clips = new Dictionary<string, ManagedClip>();

        clips.Add(levelMusic, ManagedAudio.GetClip(levelMusic));
        clips.Add(battleMusic, ManagedAudio.GetClip(battleMusic));

        tracks = new Dictionary<string, AudioSource>();
        // Both sources are created looping and stopped at once, so they exist before a crossfade
        // plays them.
        tracks.Add(levelMusic, clips[levelMusic].PlayLooping());
        tracks.Add(battleMusic, clips[battleMusic].PlayLooping());

        tracks[levelMusic].Stop();
        tracks[battleMusic].Stop();

        currentTune = levelMusic;

        // currentTune equals the target here, so this fades in level music without stopping
        // anything.
        PlayMusic(levelMusic);
    }


    public static void PlayMusic(string trackname)
    {
        Coroutines.Run(CrossFade(currentTune, trackname));
        currentTune = trackname;
    }


    private static IEnumerator CrossFade(string currentT, string targetT)
    {
        tracks[targetT].Play();

        bool sameTrack = currentT == targetT;

        Timer timer = new Timer(fadeTime);

        // Fades start from each clip's current volume, so a crossfade started mid-fade carries on
        // smoothly. Once a newer crossfade has made a track current, or taken this one's target
        // away, this one leaves that track to the newer one: it neither fades nor stops it.
        float targetTsrcVol = clips[targetT].desiredVolume;
        float currentTsrcVol = clips[currentT].desiredVolume;

        while (timer) {
            if (targetT == currentTune) {
                clips[targetT].desiredVolume = Mathf.Lerp(targetTsrcVol, 1, timer.progress);
            }

            if (!sameTrack && currentT != currentTune) {
                clips[currentT].desiredVolume = Mathf.Lerp(currentTsrcVol, 0, timer.progress);
            }
            yield return null;
        }

        if (!sameTrack && currentT != currentTune) {
            tracks[currentT].Stop();
        }

    }
}
