using System.Net.Http;
using System.Text.Json;
using UnityEngine;
using Xunit;

/// <summary>Challenging a friend, viewing and accepting challenges, and the page bridge.</summary>
public class ChallengeTests : ScreenTest
{
    static readonly HttpClient http = new HttpClient();

    /// <summary>What the page's scripts answer, as the browser would get it.</summary>
    string Call(string path, string form = null)
    {
        HttpResponseMessage r = form == null ? http.GetAsync(server.address + path).Result
            : http.PostAsync(server.address + path, new StringContent(form, System.Text.Encoding.UTF8, "application/x-www-form-urlencoded")).Result;
        return r.Content.ReadAsStringAsync().Result;
    }

    /// <summary>Saves a game of the signed-in person (character 2, stats 3,4,5) and returns its id.</summary>
    int SaveGame(string uid, int score, int level)
    {
        string reply = Call("scripts/save.php", "score=" + score + "&character=2&stats=3,4,5&level=" + level + "&uid=" + uid
            + "&signature=" + GameServer.Hash(score + "2" + "3,4,5" + level + uid));
        return JsonDocument.Parse(reply).RootElement.GetProperty("game").GetInt32();
    }

    /// <summary>Bea challenges the page's user (Alex) with a game of hers; Alex is signed in again after.</summary>
    void ChallengeFromBea(int score)
    {
        Call("scripts/login.php?user=100002");
        int game = SaveGame("100002", score, 0);
        Call("scripts/connect.php", "action=challenge&game=" + game + "&challenged=100001&signature=" + GameServer.Hash(game + "100001"));
        Call("scripts/login.php?user=100001");
    }

    /// <summary>The page the login sends back after a game: signed in, with a signed game and score.</summary>
    static string Redirect(int game)
    {
        return "facebook=1&language=us&mode=redirect&game=" + game + "&score=100&ach=none&signature=" + GameServer.Hash(game + "100none");
    }

    [Fact]
    public void FriendsAreListedFilteredByNameAndChallenged()
    {
        int game = SaveGame("100001", 100, 0);
        BootInto(Redirect(game), "_Menu_Challenge");
        Until(() => Shown().Contains("Eli Carter"));
        Assert.Contains("Bea Lindqvist", Shown());

        Click("FriendSelector_FilterField");
        Engine.Type("carter");
        Engine.Key("Return");
        Until(() => Shown().Contains("Eli Carter") && !Shown().Contains("Bea Lindqvist"));

        Click("FriendSelector_Tile");
        Click("Challenge_Challenge");
        Until(() => Shown().Contains("Your challenge has been sent!"));
        Call("scripts/login.php?user=100005");
        Assert.Contains("\"score\":100", Call("scripts/connect.php", "action=collect&fields=challenges"));

        Click("EndChallenge_MessageButton");
        Until(() => Application.loadedLevelName == "_Menu_Main");
    }

    [Fact]
    public void FriendsArePagedFifteenAPage()
    {
        // The server knows 18 friends of the user; by name, Priya is the 15th and Quinn the 16th.
        BootInto(Redirect(1), "_Menu_Challenge");
        Until(() => Shown().Contains("Priya Nair"));
        Assert.DoesNotContain("Quinn Walsh", Shown());

        Click("FriendSelector_Next");
        Until(() => Shown().Contains("Sam Whitfield"));
        Assert.Contains("Quinn Walsh", Shown());
        Assert.DoesNotContain("Priya Nair", Shown());

        // A page the server cannot send leaves the friends shown.
        server.Stop();
        Click("FriendSelector_Prev");
        Frames(30);
        Assert.Contains("Quinn Walsh", Shown());
    }

    [Fact]
    public void AFailedChallengeShowsFailure()
    {
        // Game 1 is Bea's, not the user's, so the challenge is refused.
        BootInto(Redirect(1), "_Menu_Challenge");
        Until(() => Shown().Contains("Eli Carter"));
        Click("FriendSelector_Tile");
        Click("Challenge_Challenge");
        Until(() => Shown().Contains("Your challenge could not be sent."));
        Click("EndChallenge_MessageButton");
        Frames(30);
        Assert.Equal("_Menu_Challenge", Application.loadedLevelName);
        Assert.DoesNotContain("Your challenge could not be sent.", Shown());
        // The player can try again.
        Click("Challenge_Challenge");
        Until(() => Shown().Contains("Your challenge could not be sent."));
    }

    [Fact]
    public void OpenChallengesAreListedSelectedAndAccepted()
    {
        // The server holds Bea's challenge with 4321 from the start.
        ChallengeFromBea(999);
        BootInto("facebook=1&language=us", "_Menu_Main");
        Click("BUTTON_CHALLENGES");
        Until(() => Application.loadedLevelName == "_Menu_ViewChallenges");
        // The newest is selected first; the second row is the older one.
        Until(() => Shown().Contains("999"));
        Rect row = Master2D.Rectangle("Challenges_OpenChallenge");
        Engine.Click(row.center.x, row.center.y + row.height + 3);
        Frames(Engine.ClickFrames + 2);
        Assert.Contains("4321", Shown());
        Assert.Contains("Bea challenges you!", Shown());
        Assert.Contains("Feudal Japan", Shown());
        Assert.Contains("Rocket", Shown());

        Click("Challenges_Accept");
        Until(() => Application.loadedLevelName == "_Menu_LevelSelection");
        Assert.Equal(4321, GameSession.activeChallenge.score);
    }

    [Fact]
    public void ADuelPageOpensTheNamedChallenge()
    {
        ChallengeFromBea(999);
        string older = JsonDocument.Parse(Call("scripts/connect.php", "action=collect&fields=challenges"))
            .RootElement.GetProperty("challenges")[1].GetProperty("hash").GetString();
        BootInto("facebook=1&language=us&mode=duel&hash=" + older, "_Menu_ViewChallenges");
        Until(() => Shown().Contains("4321"));
        Assert.DoesNotContain("999", Shown());
    }

    [Fact]
    public void APageRequestGetsWhatThePageSendsBack()
    {
        Boot("language=us");
        // Two requests started at once each have their own receiver.
        CookieRequest request = new CookieRequest("language"), other = new CookieRequest("name");
        request.Start();
        other.Start();
        Frames(1);
        string script = Engine.log.FindLast(l => l.StartsWith("ExternalEval: unityPlayer.sendMessage('"));
        Assert.Contains("getCookie('name')", script);
        string receiver = Engine.log.FindLast(l => l.Contains("getCookie('language')")).Split('\'')[1], second = script.Split('\'')[1];

        // The page answers through the player: the host's send command.
        Assert.Equal("sent", Program.Run("send " + receiver + " OnJSResponse fr"));
        Assert.Equal("sent", Program.Run("send " + second + " OnJSResponse Alex"));
        Frames(2);
        Assert.Equal("fr", request.result);
        Assert.Equal("Alex", other.result);
        Assert.Null(GameObject.Find(receiver));
        Assert.Null(GameObject.Find(second));
    }
}
