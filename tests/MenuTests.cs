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
        // Behind the open help the menu's buttons are locked: the key presses none under the pointer.
        Click("BUTTON_PLAY");
        Engine.Key(KeyCode.Return);
        Frames(90);
        Assert.Equal("_Menu_Main", Application.loadedLevelName);
    }

    [Fact]
    public void TheSelectionKeyPressesAPortraitAndAStatArrow()
    {
        BootInto("facebook=0&language=us", "_Menu_Main");
        Click("BUTTON_PLAY");
        Until(() => Application.loadedLevelName == "_Menu_LevelSelection");
        Frames(60);
        // The first press selects Start; left of it is the last portrait, which the selection key picks.
        Engine.SetAxis("Vertical", 1);
        Frames(2);
        Engine.SetAxis("Horizontal", -1);
        Frames(2);
        Engine.Key(KeyCode.Return);
        Frames(2);
        Assert.Equal("blondie", PlayerCharSettings.characterName);
        Engine.SetAxis("Horizontal", 0);
        Engine.SetAxis("Vertical", 0);

        // At the end of a match the first press selects the first stat's plus arrow.
        PlayerCharSettings.AddLevelPoints(1);
        EndMatch.initializationSet = new EndMatch.InitializationSet(100, new string[0]);
        Application.LoadLevel("_Menu_EndMatch");
        Frames(90);
        Engine.SetAxis("Vertical", 1);
        Frames(2);
        Engine.Key(KeyCode.Return);
        Frames(2);
        Assert.Equal(new[] { 1, 0 }, new[] { PlayerCharSettings.GetAttackFor("blondie"), PlayerCharSettings.GetLevelPoints() });
    }

    [Fact]
    public void BehindTheHelpALevelTakesNoClickAndAFriendNoKey()
    {
        BootInto("facebook=0&language=us", "_Menu_Main");
        Click("BUTTON_PLAY");
        Until(() => Application.loadedLevelName == "_Menu_LevelSelection");
        Frames(60);
        // The open help locks the screen's buttons: a level bar takes no click, a friend under the pointer no key.
        Click("HELP_ICON");
        Click("LEVEL_SELECTION_TRAIN");
        Assert.Null(LevelLoading.levelInfo);

        Reload("facebook=1&language=us&mode=redirect&game=1&score=100&ach=none&signature=" + GameServer.Hash("1100none"));
        Until(() => Shown().Contains("Eli Carter"));
        Click("HELP_ICON");
        Click("FriendSelector_Tile");
        Engine.Key(KeyCode.Return);
        Frames(2);
        Assert.DoesNotContain(Engine.screen, g => g.texture == "thumb_border_selected");
    }

    [Fact]
    public void AnObjectTaggedAsAnElementWithoutTheScriptIsPassedOver()
    {
        Load("layout", () =>
        {
            new GameObject("Stray").tag = "Element2D";
            Element2D e = new GameObject("Box") { tag = "Element2D" }.AddComponent<Element2D>();
            e.identifier = "BOX";
            e.rect = new Rect(10, 20, 30, 40);
            new GameObject("Master2D").AddComponent<Master2D>();
        });
        Screen.SetResolution(1600, 1200, false);
        Engine.Step(2);
        Assert.Equal(new Rect(20, 40, 60, 80), Master2D.Rectangle("BOX"));
    }
}
