using System.Collections.Generic;
using UnityEngine;
using Xunit;

public class HighscoresTests : ScreenTest
{
    /// <summary>Signs the person in on the server and saves a game of theirs with the game's SaveRequest.</summary>
    void Save(string facebookId, int score, int level)
    {
        Assert.Null(new WWW(server.address + "scripts/login.php?user=" + facebookId).error);
        SaveRequest save = new SaveRequest(score, 0, 1, 1, 1, level, facebookId);
        save.Start();
        Until(() => save.result != -1);
        Assert.True(save.result > 0);
    }

    [Fact]
    public void HighscoresShowEachLevelsBestScoresInOrderAndBackReturnsToTheMenu()
    {
        BootInto("facebook=0&language=us", "_Menu_Main");
        // Bea's 4321 in Feudal Japan is on the server from the start.
        Save("100001", 500, 0);
        Save("100003", 700, 0);
        Save("100001", 650, 0);
        Save("100004", 300, 1);

        Click("BUTTON_HIGHSCORES");
        Until(() => Application.loadedLevelName == "_Menu_Highscores");
        // The scores and the four pictures come over HTTP, so the screen is read once they are in.
        Until(() => Shown().FindAll(s => s.StartsWith("<1000")).Count == 4);
        // Each panel: the level's name, then per row the picture, rank, first name and score.
        List<string> panels = Shown().FindAll(s => s == "Feudal Japan" || s == "Train" || s.StartsWith("<1000") || char.IsDigit(s[0])
            || s == "Alex" || s == "Bea" || s == "Carl" || s == "Dana");
        Assert.Equal(new[] { "Feudal Japan", "<100002>", "1st", "Bea", "4321", "<100003>", "2nd", "Carl", "700", "<100001>", "3rd", "Alex", "650",
            "Train", "<100004>", "1st", "Dana", "300" }, panels);

        Click("SCORE_BACKBUTTON");
        Until(() => Application.loadedLevelName == "_Menu_Main");
    }

    [Fact]
    public void AFailedHighscoreRequestLeavesTheLevelsPanelEmptyAndTheScreenUsable()
    {
        BootInto("facebook=0&language=us", "_Menu_Main");
        server.Stop();
        Click("BUTTON_HIGHSCORES");
        Until(() => Application.loadedLevelName == "_Menu_Highscores");
        Frames(90);

        Assert.DoesNotContain("Bea", Shown());
        Assert.Contains("Feudal Japan", Shown());
        Assert.Contains("Train", Shown());
        Assert.DoesNotContain("Loading...", Shown());
        Click("SCORE_BACKBUTTON");
        Until(() => Application.loadedLevelName == "_Menu_Main");
    }
}
