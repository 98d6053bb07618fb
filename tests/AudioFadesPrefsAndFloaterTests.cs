/*
 * Drives several game components through small scenes built with Load and advanced with
 * Engine.Step, and checks what they visibly do. The components covered are button sounds routed
 * through ManagedAudio and the sfx channel, channel volume fades and portal screen fades that both
 * run with Time.timeScale at zero, EncryptedPrefs values across a forced reload, and a Floater
 * drawing a number from HUDIcon digit frames. Helpers build the Element2D layout rectangles and
 * read back what Engine.screen drew. Channels and EncryptedPrefs are static, so the tests that
 * touch them put that state back before returning.
 */
using System.Collections.Generic;
using System.Reflection;
using UnityEngine;
using Xunit;

/// <summary>Timer, Support, SceneLoader, ManagedAudio and HUDIcon through the game code that uses them.</summary>
public class AudioFadesPrefsAndFloaterTests : GameTest
{
    [Fact]
    public void ButtonSoundPlaysOnItsChannelAndHoldsOtherButtonSoundsForTheClipLength()
    {
        AudioClip click = new AudioClip { name = "sfx_btn_next", length = 0.5f };
        GameObject listener = null;
        Load("menu", () =>
        {
            listener = new GameObject("Listener");
            listener.AddComponent<AudioListener>();
            new GameObject("Audio").AddComponent<ManagedAudio>().elements =
                new[] { new AudioElement { name = "btn_next", clip = click, baseVolume = 0.6f } };
            // The back-click sound names no audio element, so the clickback call below finds
            // nothing to play and adds no AudioSource.
            new GameObject("Buttons").AddComponent<ButtonManager>().backClickSound = "no_such_sound";
        });
        Engine.Step(1);

        ButtonManager.PlaySound(ButtonSound.clickback);
        Assert.Null(listener.GetComponent<AudioSource>());
        ButtonManager.PlaySound(ButtonSound.click);
        AudioSource first = listener.GetComponent<AudioSource>();
        Assert.True(first.isPlaying);
        Assert.Same(Channels.GetChannel("sfx"), ManagedAudio.GetClip("btn_next").channel);
        // The played volume is the global volume times the sfx channel's volume times the
        // element's base volume of 0.6.
        Assert.Equal(Channels.globalVolume * Channels.GetVolumeForChannel("sfx") * 0.6f, first.volume, 4);

        // By the pacing the fade test relies on, 30 steps is about half a second, so 24 steps
        // still falls inside the 0.5 s clip. This click is held back, and the listener keeps a
        // single source.
        Engine.Step(24);
        ButtonManager.PlaySound(ButtonSound.click);
        Assert.Single(listener.GetComponents<AudioSource>());
        // Eight steps more makes 32 in all, which passes the clip length, so the next click plays
        // on a source other than the first.
        Engine.Step(8);
        ButtonManager.PlaySound(ButtonSound.click);
        AudioSource second = listener.GetComponent<AudioSource>();
        Assert.NotSame(first, second);
        Assert.True(second.isPlaying);
    }

    [Fact]
    public void ChannelFadeRunsOnRealTimeWhileTheGameIsPaused()
    {
        float volume = Channels.GetVolumeForChannel("music");
        // Channels is static, so the previous music volume is restored in finally and other tests
        // see it unchanged.
        try
        {
            Channels.SetVolumeForChannel("music", 1f);
            // With time stopped, only a fade driven by unscaled time can move the volume.
            Time.timeScale = 0f;
            Channels.FadeVolumeForChannel("music", 0f, 1f);
            Engine.Step(30);
            // Thirty steps is about halfway through the one-second fade from 1 to 0.
            Assert.InRange(Channels.GetVolumeForChannel("music"), 0.45f, 0.55f);
            Engine.Step(40);
            Assert.InRange(Channels.GetVolumeForChannel("music"), 0f, 0.05f);
        }
        finally
        {
            Channels.SetVolumeForChannel("music", volume);
        }
    }

    [Fact]
    public void PortalFadesOutLoadsTheLevelAndFadesInWhileTimeIsStopped()
    {
        // The scene is registered before loading so the portal has a scene named "next" to go to.
        Engine.RegisterScene("next", () => new GameObject("Arrived"));
        Load("portal", () =>
        {
            GameObject portal = new GameObject("Portal");
            // The trigger and the player are both created at the origin, so the player stands
            // inside the portal from the start.
            portal.AddComponent<BoxCollider>().isTrigger = true;
            portal.AddComponent<LevelPortal>().levelName = "next";
            GameObject player = new GameObject("Player");
            player.tag = "Player";
            player.AddComponent<CharacterController>();
        });
        Engine.Step(1);
        // Time is stopped after the first step, so every phase below has to run on real time.
        Time.timeScale = 0f;

        Engine.Step(30);
        Assert.Equal("portal", Application.loadedLevelName);
        Assert.True(Covered());
        // Seventy steps in, the new level is loaded and the cover is still up for the fade-in.
        Engine.Step(40);
        Assert.Equal("next", Application.loadedLevelName);
        Assert.True(Covered());
        Engine.Step(70);
        Assert.False(Covered());
    }

    /// <summary>
    /// The fade overlay is recognised as a drawn image wider than the screen.
    /// </summary>
    static bool Covered()
    {
        return Engine.screen.Exists(r => r.kind == "image" && r.rect.width > Screen.width);
    }

    [Fact]
    public void EncryptedPrefsKeepValuesForTheNextSessionAndDropTamperedOnes()
    {
        // Clearing the private static flag makes the next call read the stored "_ep" string again,
        // as a new session would.
        FieldInfo loaded = typeof(EncryptedPrefs).GetField("loaded", BindingFlags.NonPublic | BindingFlags.Static);
        loaded.SetValue(null, false);
        EncryptedPrefs.Set("best", "900");

        loaded.SetValue(null, false);
        Assert.Equal("900", EncryptedPrefs.Get("best", "none"));

        // This alters the stored string so it no longer matches what was saved, and Get must then
        // return the default.
        PlayerPrefs.SetString("_ep", PlayerPrefs.GetString("_ep").Replace("900", "9000"));
        loaded.SetValue(null, false);
        Assert.Equal("none", EncryptedPrefs.Get("best", "none"));
        // The flag is left cleared so a later test reloads from PlayerPrefs instead of keeping
        // state from this one.
        loaded.SetValue(null, false);
    }

    [Fact]
    public void FloaterWritesTheScoreDigitByDigitAndGoesWhenFaded()
    {
        Floater floater = null;
        Load("level", () =>
        {
            // Both the normal and the "_BIG" layouts get a text rectangle at x 100 and five digit
            // rectangles stepping left from x 300 in steps of 20.
            foreach (string size in new[] { "", "_BIG" })
            {
                Element("FLOATER_TEXT" + size, new Rect(100, 300, 80, 20));
                for (int i = 0; i < 5; i++) Element("FLOATER_DIGIT" + i + size, new Rect(300 - 20 * i, 300, 20, 20));
            }
            new GameObject("Master2D").AddComponent<Master2D>();
            floater = new GameObject("Floater").AddComponent<Floater>();
            // With no random offset, the drawn x positions equal the layout rectangles exactly.
            floater.randomOffset = 0f;
            floater.text = Child(floater, "Text");
            floater.digits = new List<HUDIcon>();
            for (int i = 0; i < 5; i++)
            {
                HUDIcon digit = Child(floater, "Digit" + i);
                digit.frames = new Texture2D[10];
                for (int d = 0; d < 10; d++) digit.frames[d] = new Texture2D(2, 2) { name = "digit" + d };
                floater.digits.Add(digit);
            }
        });
        // The value 105 is drawn as 5, 0 and 1 from the rightmost slot leftward, and the expected
        // list shows the two upper slots draw nothing.
        floater.Initialize(new Texture2D(2, 2) { name = "ups" }, 105);
        Engine.Step(1);

        Assert.Equal(new[] { "ups@100", "digit5@300", "digit0@280", "digit1@260" }, Images());
        Engine.Step(140);
        // Unity's bool conversion of a component turns false once it is destroyed. The floater
        // still exists after 140 steps and is gone by 152.
        Assert.True(floater);
        Engine.Step(12);
        Assert.False(floater);
        Assert.Empty(Images());
    }

    static HUDIcon Child(Floater floater, string name)
    {
        GameObject go = new GameObject(name);
        go.transform.parent = floater.transform;
        return go.AddComponent<HUDIcon>();
    }

    /// <summary>
    /// Creates a tagged Element2D layout entry, and the expected draw positions in the floater test
    /// come from these rectangles.
    /// </summary>
    static void Element(string id, Rect r)
    {
        GameObject go = new GameObject(id);
        go.tag = "Element2D";
        Element2D e = go.AddComponent<Element2D>();
        e.identifier = id;
        e.rect = r;
    }

    /// <summary>
    /// Lists each drawn image as its texture name and x position, in draw order, e.g. "digit5@300".
    /// </summary>
    static string[] Images()
    {
        List<string> drawn = new List<string>();
        foreach (GUIRecord r in Engine.screen) if (r.kind == "image") drawn.Add(r.texture + "@" + r.rect.x);
        return drawn.ToArray();
    }
}
