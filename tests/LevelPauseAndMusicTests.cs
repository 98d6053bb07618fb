/*
 * Runs the default level and several small hand-built audio scenes, checking pause, help and quit
 * against time scale and on-screen text, and music against AudioSource volumes. StartLevel fills
 * LevelLoading's static level and character before it loads the scene, then presses space during
 * the intro so the level tests begin with the hero under control. Source finds a source anywhere
 * in the scene by its clip's name. Sounds builds the camera, listener and ManagedAudio list that
 * the small scenes need before their music components start, so it runs first inside each scene's
 * builder.
 */
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using Xunit;

/// <summary>
/// Help, pause and quit in the default level, and the music and sounds of the level; then the
/// music classes the level does not hold, each in a small scene of its own.
/// </summary>
public class LevelPauseAndMusicTests : ScreenTest
{
    /// <summary>Boots to the main menu, then loads the level as LevelLoading does and skips its intro.</summary>
    void StartLevel()
    {
        BootInto("facebook=1&language=us", "_Menu_Main");
        LevelLoading.levelInfo = Prefabs.Levels()[0];
        LevelLoading.playerPrefab = Prefabs.Characters()[0];
        Application.LoadLevel(Scenes.FeudalJapan);
        Until(() => GameObject.FindWithTag("Player") != null);
        PlayerControl control = GameObject.FindWithTag("Player").GetComponent<PlayerControl>();
        // Waiting for movement to be taken away first makes sure the intro has begun, so the space
        // press skips it rather than landing before it starts.
        Until(() => !control.allowMovement);
        Engine.Key("space");
        Until(() => control.allowMovement);
    }

    [Fact]
    public void PauseOrTheHelpIconShowsHelpAndStopsTimeAndAConfirmedQuitEndsTheMatch()
    {
        StartLevel();
        HelpScreen help = GameObject.FindWithTag("HelpScreen").GetComponent<HelpScreen>();

        // The pause is ignored while the screen still fades in from the intro.
        Assert.True(Fader.fading);
        Tap("Pause");
        // Fifteen frames give an accepted pause time to show the help screen; it must still be
        // hidden.
        Frames(15);
        Assert.False(help.shown);
        Until(() => !Fader.fading);

        Tap("Pause");
        Until(() => help.shown);
        Assert.Equal(0f, Time.timeScale);
        Assert.Contains("Instructions", Shown());
        // With timeScale at 0, Time.time stops advancing, so it must read the same after 30
        // frames.
        float paused = Time.time;
        Frames(30);
        Assert.Equal(paused, Time.time);
        Tap("Pause");
        Until(() => !help.shown);
        Assert.Equal(1f, Time.timeScale);
        Assert.DoesNotContain("Instructions", Shown());

        Click("HELP_ICON");
        Until(() => help.shown);
        Assert.Equal(0f, Time.timeScale);
        // The quit button only asks for confirmation; one frame lets that text reach the screen
        // before Shown is read.
        Click("HELP_BUTTON_QUIT_GAME");
        Frames(1);
        Assert.Contains("Are you sure you want to quit this match?", Shown());
        Click("HELP_BUTTON_CLOSE_GAME");
        Until(() => Application.loadedLevelName == "_Menu_EndMatch");
        Assert.True(GameSession.saved);
    }

    static AudioSource Source(string clip)
    {
        // First throws when no source has that clip, failing the test; a source with no clip would
        // throw on a.clip.name.
        return ((AudioSource[])Object.FindObjectsOfType(typeof(AudioSource))).First(a => a.clip.name == clip);
    }

    [Fact]
    public void TheLevelFadesInItsAmbienceBringsInBattleMusicWithTheFirstWaveAndPlaysSoundsAtChannelVolume()
    {
        StartLevel();
        AudioSource music = Source("music_feudaljapan"), ambience = Source("music_ambience"), battle = Source("music_battle");
        // Battle music plays from the start but silent; the first wave later raises its volume
        // instead of starting it.
        Assert.True(music.isPlaying && ambience.isPlaying && battle.isPlaying);
        Assert.Equal(0f, battle.volume);
        // The level's tune is a track that fades in once the level is ready.
        Until(() => ambience.volume > 0.95f && music.volume > 0.95f);

        WaveManager waves = GameObject.FindWithTag("WaveManager").GetComponent<WaveManager>();
        Until(() => waves[0].state == Wave.State.Running);
        // Seventy frames after the wave starts running leave time for the battle fade to reach
        // full volume.
        Frames(70);
        Assert.InRange(battle.volume, 0.95f, 1f);

        // Channel volume scales each source: music tracks at 0.95–1 land at 0.475–0.5, while a new
        // sfx one-shot takes the sfx value, 0.25, directly.
        Channels.SetVolumeForChannel("music", 0.5f);
        Channels.SetVolumeForChannel("sfx", 0.25f);
        Assert.InRange(music.volume, 0.475f, 0.5f);
        Assert.InRange(battle.volume, 0.475f, 0.5f);
        AudioSource gong = ManagedAudio.GetClip("gong").PlayOnce();
        // A PlayOnce with no position puts its source on the main camera's object.
        Assert.Same(Camera.main.gameObject, gong.gameObject);
        Assert.Equal(0.25f, gong.volume);
        Frames(40);
        // The source component is destroyed once the clip is done; Unity's bool conversion is
        // false for destroyed objects, while the camera itself remains.
        Assert.False(gong);
    }

    // ---- the music classes the level does not hold, each in a small scene ----

    /// <summary>The camera with the listener, and a sound list whose ids are their clips' names.</summary>
    static void Sounds(params string[] clips)
    {
        GameObject cam = new GameObject("Main Camera");
        // The MainCamera tag is what lets Camera.main find this object.
        cam.tag = "MainCamera";
        cam.AddComponent<Camera>();
        cam.AddComponent<AudioListener>();
        AudioElement[] elements = new AudioElement[clips.Length];
        // Each clip is 0.5 s long and allows two sources at a time; the sounds test relies on both
        // numbers.
        for (int i = 0; i < clips.Length; i++)
            elements[i] = new AudioElement { name = clips[i], clip = new AudioClip { name = clips[i], length = 0.5f }, limit = 2 };
        new GameObject("Audio").AddComponent<ManagedAudio>().elements = elements;
    }

    [Fact]
    public void MusicTracksFadeInOrCrossFadeOnTriggerAndStreamsCrossFade()
    {
        Application.absoluteURL = server.address + "index.html";
        Music music = null;
        TriggerMusicTrack fight = null;
        TriggerStreamedMusicTrack battle = null;
        Load("tracks", () =>
        {
            Sounds("music_theme", "music_calm", "music_fight");
            GameObject go = new GameObject("Music");
            go.tag = "Music";
            music = go.AddComponent<Music>();
            music.clipName = "music_theme";
            music.trackIDs = new List<string> { "music_calm", "music_fight" };
            music.streams = new List<string> { "ambience", "battle" };
            // Calm starts on its own and fades in; fight waits for Activate and then cross-fades
            // from whatever track is playing.
            TriggerMusicTrack calm = new GameObject("Calm").AddComponent<TriggerMusicTrack>();
            calm.trackName = "music_calm";
            calm.playOnStart = true;
            fight = new GameObject("Fight").AddComponent<TriggerMusicTrack>();
            fight.trackName = "music_fight";
            fight.fadeMode = TriggerMusicTrack.FadeMode.crossfade;
            battle = new GameObject("Battle").AddComponent<TriggerStreamedMusicTrack>();
            battle.streamName = "battle";
            battle.fadeMode = TriggerStreamedMusicTrack.FadeMode.crossfade;
        });
        // Ninety frames in, the theme named by clipName is at exactly 1, calm has faded in and
        // fight is still silent.
        Frames(90);
        Assert.Equal(1f, Source("music_theme").volume);
        Assert.InRange(Source("music_calm").volume, 0.95f, 1f);
        Assert.Equal(0f, Source("music_fight").volume);

        // Activating fight fades calm to near 0 and fight to near 1 within 70 frames.
        fight.Activate();
        Frames(70);
        Assert.InRange(Source("music_calm").volume, 0f, 0.05f);
        Assert.InRange(Source("music_fight").volume, 0.95f, 1f);

        // A streamed track's cross-fade mode only logs; the music's own cross-fade swaps streams.
        battle.Activate();
        // Seventy frames after activation the battle stream is still silent; only the log line
        // shows the trigger ran.
        Frames(70);
        Assert.Contains("Crossfade stream battle", Engine.log);
        Assert.Equal(0f, Source("music_battle").volume);
        music.FadeStream("ambience", 1f);
        Frames(70);
        Assert.InRange(Source("music_ambience").volume, 0.95f, 1f);
        // Ambience, faded to 1 just before, falls to near 0 while battle rises to its target of
        // 0.5.
        music.CrossfadeStreams("battle", 0.5f, true);
        Frames(70);
        Assert.InRange(Source("music_ambience").volume, 0f, 0.05f);
        Assert.InRange(Source("music_battle").volume, 0.475f, 0.5f);
    }

    [Fact]
    public void GameMusicCrossFadesToBattleMusicAndThenStopsTheLevelTrack()
    {
        Load("game", () =>
        {
            Sounds("music_level", "music_battle");
            GameMusic game = new GameObject("GameMusic").AddComponent<GameMusic>();
            game.levelMusicID = "music_level";
            game.battleMusicID = "music_battle";
        });
        // At first only the level track plays; battle music has not been started.
        Frames(70);
        AudioSource level = Source("music_level"), battle = Source("music_battle");
        Assert.True(level.isPlaying);
        Assert.False(battle.isPlaying);

        GameMusic.PlayMusic("music_battle");
        // Thirty frames into the cross-fade the level track is about half down; after 40 more it
        // has stopped and battle sits at exactly 1.
        Frames(30);
        Assert.True(battle.isPlaying);
        Assert.InRange(level.volume, 0.4f, 0.6f);
        Frames(40);
        Assert.False(level.isPlaying);
        Assert.Equal(1f, battle.volume);

        // Switched back and again within the fade, the battle music plays on and the level's stops.
        GameMusic.PlayMusic("music_level");
        Frames(30);
        // Both PlayMusic calls land while a fade is still running; 70 frames after the last, only
        // battle is left playing.
        GameMusic.PlayMusic("music_battle");
        Frames(70);
        Assert.True(battle.isPlaying);
        Assert.InRange(battle.volume, 0.95f, 1f);
        Assert.False(level.isPlaying);
    }

    [Fact]
    public void AmbienceStartsAfterItsDelayAndAClipPlaysNoMoreSourcesThanItsLimit()
    {
        GameObject fire = null;
        Load("sounds", () =>
        {
            Sounds("sfx_fire", "sfx_step");
            PlayAmbient ambient = (fire = new GameObject("Fire")).AddComponent<PlayAmbient>();
            ambient.soundID = "sfx_fire";
            ambient.startAfterSeconds = 1f;
        });
        // Fifty frames fall short of the 1 s delay, so the fire has no AudioSource yet; 20 more
        // pass it, and the source added then loops.
        Frames(50);
        Assert.Null(fire.GetComponent<AudioSource>());
        Frames(20);
        AudioSource loop = fire.GetComponent<AudioSource>();
        Assert.True(loop.isPlaying && loop.loop);

        ManagedClip step = ManagedAudio.GetClip("sfx_step");
        // The limit of 2 from Sounds: two PlayOnce calls fill it, so the third returns null; 40
        // frames later the 0.5 s clip has ended and its object is gone, freeing a slot.
        AudioSource at = step.PlayOnce(new Vector3(5, 0, 0));
        Assert.Equal(new Vector3(5, 0, 0), at.transform.position);
        Assert.NotNull(step.PlayOnce());
        Assert.Null(step.PlayOnce());
        Frames(40);
        Assert.False(at.gameObject);
        Assert.NotNull(step.PlayOnce());
        // An unknown id gives null rather than throwing.
        Assert.Null(ManagedAudio.GetClip("missing"));
    }

    [Fact]
    public void MenuMusicKeepsOneTrackAcrossMenusAndFadesOutForGood()
    {
        System.Action menu = () =>
        {
            Sounds("music_mainmenu");
            new GameObject("MenuMusic").AddComponent<MenuMusic>();
        };
        // The same builder runs in two scenes; exactly one AudioSource remains, so the menu track
        // carries over and the second MenuMusic adds none.
        Load("menu", menu);
        Frames(5);
        Load("menu2", menu);
        Frames(5);
        AudioSource track = Source("music_mainmenu");
        Assert.Single((AudioSource[])Object.FindObjectsOfType(typeof(AudioSource)));
        Assert.True(track.isPlaying);

        // At half the music channel's volume, the fade starts from the track's half volume.
        Channels.SetVolumeForChannel("music", 0.5f);
        // From 0.5 over 1 s, the volume is near 0.25 after 30 frames; by 70 the track and
        // MenuMusic.instance are destroyed.
        MenuMusic.FadeOut(1f);
        Frames(30);
        Assert.InRange(track.volume, 0.2f, 0.3f);
        Frames(40);
        Assert.False(track);
        Assert.False(MenuMusic.instance);
    }
}
