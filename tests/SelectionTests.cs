/*
 * Tests of the level-selection screen, driven through ScreenTest. Each test boots the game with
 * page parameters, goes from the main menu to the selection screen, then clicks layout elements or
 * moves input axes. It then checks what the last frame drew and what PlayerCharSettings,
 * LevelLoading and ButtonManager hold. OpenSelection is the shared path to the screen, and Axis is
 * the shared input step.
 */
using UnityEngine;
using Xunit;

public class SelectionTests : ScreenTest
{
    /// <summary>Boots (or loads the page again), goes from the main menu to the selection screen and lets it settle.</summary>
    void OpenSelection(string query, bool reload = false)
    {
        // Reload clears the statics but keeps the same prefs file, so a choice saved before is
        // read back on the new boot.
        if (reload) Reload(query);
        else Boot(query);
        Until(() => Application.loadedLevelName == "_Menu_Main");
        // The main menu gets 90 frames to settle before Play is clicked, matching what BootInto
        // waits.
        Frames(90);
        Click("BUTTON_PLAY");
        Until(() => Application.loadedLevelName == "_Menu_LevelSelection");
        Frames(60);
    }

    /// <summary>
    /// Sets an axis and steps two frames so the screen reads it; a held value counts as one press,
    /// so tests return the axis to 0 before the next press.
    /// </summary>
    static void Axis(string name, float value)
    {
        Engine.SetAxis(name, value);
        Frames(2);
    }

    [Fact]
    public void TheChosenCharacterAndLevelAreSavedAndStartLoadsThatLevelWithThatCharacter()
    {
        OpenSelection("facebook=0&language=us");
        Assert.Contains("Babydoll", Shown());
        Click("SELECTION_ROCKET");
        Click("LEVEL_SELECTION_TRAIN");
        Frames(30);
        Assert.Contains("Rocket", Shown());

        Click("START_BUTTON");
        Frames(10);
        Assert.Contains("Loading...", Shown());
        Assert.Contains("<background_train>", Shown());
        Until(() => Application.loadedLevelName == Scenes.Train);
        // Choosing Rocket must hand LevelLoading the third character prefab, not a copy.
        Assert.Same(Prefabs.Characters()[2], LevelLoading.playerPrefab);

        // A new page load reads the choice back and the screen starts from it; Menu returns.
        OpenSelection("facebook=0&language=us", true);
        Assert.Equal("rocket", PlayerCharSettings.characterName);
        Assert.Contains("Rocket", Shown());
        Assert.Contains(Engine.screen, g => g.texture == "selector" && g.rect == Master2D.Rectangle("LEVEL_SELECTOR_TRAIN"));
        Click("MENU_BUTTON");
        Until(() => Application.loadedLevelName == "_Menu_Main");
    }

    [Fact]
    public void ASavedCharacterThatIsNoLongerThereGivesWayToTheFirst()
    {
        BootInto("facebook=0&language=us", "_Menu_Main");
        // A name no character has is set before the screen opens; the screen must fall back to the
        // first character.
        PlayerCharSettings.characterName = "removed";
        Click("BUTTON_PLAY");
        Until(() => Application.loadedLevelName == "_Menu_LevelSelection");
        Frames(60);
        Assert.Contains("Babydoll", Shown());
        Assert.Same(Prefabs.Characters()[0], LevelLoading.playerPrefab);
    }

    [Fact]
    public void AnUnavailableLevelCannotBeChosen()
    {
        OpenSelection("facebook=0&language=us");
        // Train is made unavailable after the screen has opened, so the click below meets a level
        // that cannot be chosen and the selector stays on Feudal Japan.
        GameObject.FindWithTag("LevelInfoDict").GetComponent<LevelInfoDict>().GetLevel(Scenes.Train).available = false;
        Click("LEVEL_SELECTION_TRAIN");
        Frames(30);

        Assert.Null(LevelLoading.levelInfo);
        Assert.Contains(Engine.screen, g => g.texture == "selector" && g.rect == Master2D.Rectangle("LEVEL_SELECTOR_FEUDALJAPAN"));
        Assert.DoesNotContain(Engine.screen, g => g.texture == "selector" && g.rect == Master2D.Rectangle("LEVEL_SELECTOR_TRAIN"));
    }

    [Fact]
    public void InAChallengeStartShowsBothFightersVersusAndLoadsTheChallengesLevel()
    {
        BootInto("facebook=1&language=us", "_Menu_Main");
        // What accepting a challenge on the open-challenges screen sets.
        Person challenger = Person.Create("100002", "Bea Lindqvist", "Bea", server.address + "pictures/100002.png");
        GameSession.activeChallenge = new Challenge(1, "hash", 1234, "2011-05-01", challenger, new CharBlueprint(3, 2, 4, 6), 1);
        PlayerCharSettings.lastLevelID = Scenes.Train;
        Click("BUTTON_PLAY");
        Until(() => Application.loadedLevelName == "_Menu_LevelSelection");
        Frames(60);
        // With an active challenge the level prompt is left out.
        Assert.DoesNotContain("Choose a level", Shown());

        // Start pressed again while the turntable fades starts the loading only once.
        Rect start = Master2D.Rectangle("START_BUTTON");
        // A raw click without Click's extra stepping, so the second Start press lands while the
        // first is still fading the turntable.
        Engine.Click(start.center.x, start.center.y);
        Frames(10);
        Click("START_BUTTON");
        Frames(30);
        foreach (string text in new[] { "VS", "Bea", "1234", "Amber", "Alex", "???", "Babydoll" })
            Assert.Contains(text, Shown());
        // One turntable per fighter: the challenger and the player.
        Assert.Equal(2, Object.FindObjectsOfType(typeof(Turntable)).Length);
        Until(() => Application.loadedLevelName == Scenes.Train);
    }

    [Fact]
    public void TheArrowKeysMoveBetweenTheButtonsAndReturnPressesTheHighlightedOne()
    {
        OpenSelection("facebook=0&language=us");
        // The first arrow press highlights the first button (Start); up from Start is the second level.
        Axis("Vertical", 1);
        Axis("Vertical", 0);
        Axis("Vertical", 1);
        Axis("Vertical", 0);
        Assert.Equal("LEVEL_SELECTION_TRAIN", ButtonManager.activeButton);
        Engine.Key("Return");
        Frames(2);
        Assert.Equal(Scenes.Train, PlayerCharSettings.lastLevelID);

        Axis("Vertical", -1);
        Engine.Key("Return");
        Until(() => Application.loadedLevelName == "_Menu_Main");
    }
}
