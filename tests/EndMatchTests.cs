using System.Net.Http;
using UnityEngine;
using Xunit;

/// <summary>The end of a match, of a challenge and the saving of a finished game.</summary>
public class EndMatchTests : ScreenTest
{
    /// <summary>Loads the page into the main menu, then opens the end-of-match screen as a match with this score and these achievements ends.</summary>
    void EndMatchOf(string query, int levelPoints, int score, params string[] achievements)
    {
        Reload(query);
        Until(() => Application.loadedLevelName == "_Menu_Main");
        PlayerCharSettings.AddLevelPoints(levelPoints);
        EndMatch.initializationSet = new EndMatch.InitializationSet(score, achievements);
        Application.LoadLevel("_Menu_EndMatch");
        Frames(90);
    }

    static T Run<T>(Request<T> request)
    {
        bool done = false;
        Coroutines.Run(After(request.Start(), () => done = true));
        Until(() => done);
        return request.result;
    }

    /// <summary>What the page's script does: a plain request to the server (log in or out).</summary>
    HttpResponseMessage Page(string url)
    {
        using (HttpClient http = new HttpClient()) return http.GetAsync(url.StartsWith("http") ? url : server.address + url).Result;
    }

    const string Redirect = "language=us&mode=redirect&game=5&score=1200&ach=slayer,survivor&signature=";

    [Fact]
    public void EndOfMatchShowsScoreAndAchievementsAndSpentPointsPersist()
    {
        EndMatchOf("facebook=0&language=us", 2, 1200, "survivor", "slayer");
        Assert.Contains("Score: 1200", Shown());
        Assert.Contains("Level up!", Shown());
        Assert.Contains("Achievements this match 2/6", Shown());
        Assert.Contains("Finish the level without picking up an item", Shown());
        Assert.DoesNotContain("Log in and challenge a friend", Shown());

        Click("speed_PLUS");
        Click("speed_PLUS");
        Click("speed_MIN");
        Assert.Equal(new[] { 1, 1 }, new[] { PlayerCharSettings.GetSpeedFor("babydoll"), PlayerCharSettings.GetLevelPoints() });

        // Loaded again, the point stays spent: with nothing spent on this visit there is nothing to refund.
        EndMatchOf("facebook=0&language=us", 0, 0);
        Assert.Contains("Game over", Shown());
        Click("speed_MIN");
        Assert.Equal(new[] { 1, 1 }, new[] { PlayerCharSettings.GetSpeedFor("babydoll"), PlayerCharSettings.GetLevelPoints() });
        Click("MENU_BUTTON");
        Until(() => Application.loadedLevelName == "_Menu_Main");
    }

    [Fact]
    public void ChallengeGoesToTheChallengeScreenWhenSignedIn()
    {
        EndMatchOf("facebook=1&language=us", 0, 1200);
        Click("CHALLENGE_BUTTON");
        Assert.Contains("Challenge a friend", Shown());
        Until(() => Application.loadedLevelName == "_Menu_Challenge");
    }

    [Fact]
    public void LoginSendsASignedRedirectThatTheGameTakesBackSignedIn()
    {
        // Not signed in, the page comes back from a finished match with its signed result.
        Page("scripts/connect.php?action=logout");
        BootInto(Redirect + GameServer.Hash("51200slayer,survivor"), "_Menu_EndMatch");
        Assert.Contains("Score: 1200", Shown());
        Click("CHALLENGE_BUTTON");
        Assert.Contains("Log in and challenge a friend", Shown());

        string script = Engine.log.FindLast(l => l.StartsWith("ExternalEval: "));
        string login = script.Split('\'')[1];
        Assert.StartsWith(server.address + "scripts/login.php?mode=redirect", login);

        // The server signs in and sends the page back with the same parameters.
        Reload(Page(login).RequestMessage.RequestUri.Query.TrimStart('?'));
        Until(() => Application.loadedLevelName == "_Menu_Challenge");
        Assert.Equal(5, GameSession.gameId);
    }

    [Fact]
    public void ABadRedirectSignatureIsLoggedAndIgnored()
    {
        BootInto(Redirect + GameServer.Hash("59999slayer,survivor"), "_Menu_Main");
        Assert.Contains(Engine.log, l => l.Contains("Invalid Parameter Signature"));
        Assert.Null(EndMatch.initializationSet);
    }

    /// <summary>What the level leaves behind: the chosen fighter and level, and the match's score.</summary>
    static void FinishLevel(int score)
    {
        LevelLoading.playerPrefab = Prefabs.Characters()[2];
        LevelLoading.levelInfo = new LevelInfo { id = 1, scene = Scenes.Train };
        Scoring.total = score;
    }

    [Fact]
    public void AFinishedGameIsSavedWithItsIdAndShowsInTheHighscores()
    {
        BootInto("facebook=1&language=us", "_Menu_Main");
        FinishLevel(4321);
        GameSession.Save();
        Until(() => GameSession.saved && !GameSession.busy);
        Assert.Equal(2, GameSession.gameId);   // game 1 is the seeded one of Bea's
        HighscoreEntry best = Run(new HighscoreRequest(1))[0];
        Assert.Equal("Alex Carter 4321", best.person.name + " " + best.score);
    }

    [Fact]
    public void AGameSavedWhenNotSignedInGetsAnIdButNoHighscore()
    {
        Page("scripts/connect.php?action=logout");
        BootInto("facebook=1&language=us", "_Menu_Main");
        FinishLevel(4321);
        GameSession.Save();
        Until(() => GameSession.saved && !GameSession.busy);
        Assert.Empty(Run(new HighscoreRequest(1)));
    }

    [Fact]
    public void EndChallengeComparesOnTheServerAndShowsBothScores()
    {
        // Alex challenges Bea with 4200 on level 0; Bea signs in and the game loads her challenge.
        Application.absoluteURL = server.address + "index.html";
        Assert.True(Run(new SetChallengeRequest(Run(new SaveRequest(4200, 0, 1, 1, 1, 0, "100001")), "100002", "us")));
        Page("scripts/login.php?user=100002");
        BootInto("facebook=1&language=us", "_Menu_Main");
        GameSession.activeChallenge = Run(new GetChallengeRequest(1))[0];

        FinishLevel(5000);
        GameSession.Save();
        Application.LoadLevel("_Menu_EndChallenge");
        Until(() => GameSession.challengeComplete && !GameSession.busy);
        Frames(2);
        Assert.Contains("You won the challenge!", Shown());
        foreach (string s in new[] { "Alex Carter", "4200", "Bea Lindqvist", "5000" }) Assert.Contains(s, Shown());
        Assert.Contains("Your result has been sent.", Shown());
        Assert.Null(Run(new GetChallengeRequest(1)));
    }
}
