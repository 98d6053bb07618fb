using UnityEngine;
using Xunit;

public class MenuTests : ScreenTest
{
    [Fact]
    public void BootShowsTheTranslatedLoadingScreenThenTheMainMenu()
    {
        Boot("language=us");
        Frames(70);
        Assert.Contains("Loading...", Shown());
        // The bar fills as the game loads.
        float width = Engine.screen.Find(g => g.texture == "loadingbar_fg").rect.width;
        Frames(40);
        Assert.True(Engine.screen.Find(g => g.texture == "loadingbar_fg").rect.width > width);
        Until(() => Application.loadedLevelName == "_Menu_Main");
        // The boot scene's objects are gone; what the game keeps across loads stays.
        Assert.Null(Object.FindObjectOfType(typeof(MainLoadingScreen)));
        Assert.NotNull(GameObject.Find("Coroutine Runner"));
    }

    [Fact]
    public void MainMenuOffersChallengesOnlyWhenSignedInAndPlayLoadsTheSelectionOnce()
    {
        BootInto("facebook=0&language=us", "_Menu_Main");
        Assert.Contains("Play", Shown());
        Assert.Contains("Highscores", Shown());
        Assert.DoesNotContain("Challenges", Shown());

        BootInto("facebook=1&language=us", "_Menu_Main");
        Assert.Contains("Challenges", Shown());
        Click("BUTTON_PLAY");
        // The pointer's roll-over sound has ended when the button goes down, so the click sounds.
        Assert.Contains(Engine.log, l => l.StartsWith("Audio: sfx_btn_next plays"));
        Click("BUTTON_HIGHSCORES");
        Until(() => Application.loadedLevelName == "_Menu_LevelSelection");
    }

    [Fact]
    public void TheDisclaimerShowsForALanguageOtherThanUs()
    {
        BootInto("language=us", "_Menu_Main");
        Assert.DoesNotContain("html_copyright", Shown());
        BootInto("language=de", "_Menu_Main");
        Assert.Contains("html_copyright", Shown());
    }

    [Fact]
    public void TheHelpButtonTogglesTheHelpOverlay()
    {
        BootInto("language=us", "_Menu_Main");
        Assert.DoesNotContain("Close", Shown());
        Click("BUTTON_HELP");
        Frames(60);
        Assert.Contains("Close", Shown());
        Click("HELP_BUTTON_CLOSE");
        Frames(60);
        Assert.DoesNotContain("Close", Shown());

        // A menu without the help overlay works; its help button does nothing.
        Engine.LoadScene("_Menu_Main");
        GameObject.FindWithTag("HelpScreen").active = false;
        Frames(90);
        Click("BUTTON_HELP");
        Assert.Contains("Play", Shown());
    }

    [Fact]
    public void AudioCyclesOnSfxOffAndIsReadBackOnTheNextLoad()
    {
        BootInto("language=us", "_Menu_Main");
        AudioSource music = System.Array.Find((AudioSource[])Object.FindObjectsOfType(typeof(AudioSource)), a => a.clip.name == "music_mainmenu");
        Assert.True(music.isPlaying);
        Assert.Equal(1f, music.volume);

        Click("AUDIO_ICON");
        Assert.Equal(GameSettings.AudioMode.sfx, GameSettings.audioMode);
        Assert.Equal(0f, music.volume);
        Assert.Equal(1f, Channels.GetVolumeForChannel("sfx"));
        Click("AUDIO_ICON");
        Assert.Equal(0f, Channels.GetVolumeForChannel("sfx"));

        Reload("language=us");
        Frames(5);
        Assert.Equal(GameSettings.AudioMode.off, GameSettings.audioMode);
        Assert.Equal(0f, Channels.GetVolumeForChannel("music"));
    }

    [Fact]
    public void FullScreenTogglesAndLogOffSignsOutThroughTheServer()
    {
        BootInto("facebook=1&language=us", "_Menu_Main");
        Click("FULLSCREEN_ICON");
        Assert.True(Screen.fullScreen);
        Frames(5);
        Click("FULLSCREEN_ICON");
        Assert.False(Screen.fullScreen);
        // Leaving full screen gives the page's size back.
        Frames(5);
        Assert.Equal(new Rect(642, 2, 156, 26), Engine.screen.Find(g => g.text == "Play").rect);

        Click("AV_LOGOFF");
        Frames(30);
        Assert.False(GameSession.loggedIn);
        Assert.DoesNotContain("Challenges", Shown());
        Assert.DoesNotContain("Log off", Shown());
        Reload("facebook=1&language=us");
        Frames(30);
        Assert.False(GameSession.loggedIn);
    }

    [Fact]
    public void LayoutFollowsTheResolutionAndButtonsAnswerTheKeyboard()
    {
        BootInto("language=us", "_Menu_Main");
        Rect play = Master2D.Rectangle("BUTTON_PLAY");
        Screen.SetResolution(1600, 1200, false);
        Frames(2);
        Rect scaled = Master2D.Rectangle("BUTTON_PLAY");
        Assert.Equal(play.x * 2, scaled.x, 0);
        Assert.Equal(play.width * 2, scaled.width, 0);

        // A stick or arrow movement selects the first button, the next one moves the selection
        // towards the nearest button that way; the selection key presses it.
        Engine.SetAxis("Vertical", -1);
        Frames(2);
        Assert.Equal("BUTTON_PLAY", ButtonManager.activeButton);
        Engine.SetAxis("Vertical", 0);
        Frames(2);
        Engine.SetAxis("Vertical", -1);
        Frames(2);
        Assert.Equal("HELP_ICON", ButtonManager.activeButton);
        Engine.Key(KeyCode.Return);
        Frames(60);
        Assert.Contains("Close", Shown());
    }
}
