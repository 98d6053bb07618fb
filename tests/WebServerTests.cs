using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Net.Http;
using UnityEngine;
using Xunit;

/// <summary>The game's requests against the web server stand-in on loopback.</summary>
public class WebServerTests : ScreenTest
{
    public WebServerTests()
    {
        Application.absoluteURL = server.address + "index.html?facebook=1&language=us";
        // Person copies its default picture from the host's resources.
        Resources.folder = Path.Combine(AppContext.BaseDirectory, "Resources");
    }

    static void StepUntil(Func<bool> done)
    {
        for (int i = 0; i < 200 && !done(); i++) Engine.Step();
        Assert.True(done(), string.Join("\n", Engine.log));
    }

    static T Run<T>(Request<T> req)
    {
        bool done = false;
        Coroutines.Run(Await(req.Start(), () => done = true));
        StepUntil(() => done);
        return req.result;
    }

    static IEnumerator Await(Coroutine c, Action then)
    {
        yield return c;
        then();
    }

    void LogIn(string facebookId)
    {
        using (HttpClient http = new HttpClient())
            Assert.True(http.GetAsync(server.address + "scripts/login.php?user=" + facebookId).Result.IsSuccessStatusCode);
    }

    [Fact]
    public void TheSignedInUserLoadsWithItsPicture()
    {
        Coroutines.Run(GameSession.LoadUser());
        StepUntil(() => GameSession.user != null && GameSession.user.picture.width == 50);
        Assert.Equal("Alex Carter", GameSession.user.name);
        Assert.Equal(server.address + "pictures/100001.png", GameSession.user.pictureUrl);
    }

    [Fact]
    public void FriendsComeByPageAndByNameFilter()
    {
        FriendsRequest page = new FriendsRequest();
        page.SetLimit(2, 1);
        Assert.Equal(new[] { "Carl Mendes", "Dana Brooks" }, Run(page).ConvertAll(p => p.name));

        FriendsRequest filtered = new FriendsRequest();
        filtered.SetFilter("car");
        Assert.Equal(new[] { "Carl Mendes", "Eli Carter" }, Run(filtered).ConvertAll(p => p.name));

        FriendsRequest nobody = new FriendsRequest();
        nobody.SetFilter("zed,carter");
        Assert.Empty(Run(nobody));
    }

    [Fact]
    public void AChallengeIsCollectedAndCompletedByTheChallengedFriend()
    {
        int game = Run(new SaveRequest(4200, 2, 3, 4, 5, 1, "100001"));
        Assert.True(Run(new SetChallengeRequest(game, "100002", "us")));
        Assert.Null(Run(new GetChallengeRequest(5)));

        Assert.True(Run(new LogoutRequest()));
        Assert.Null(Run(new UserRequest()));
        LogIn("100002");

        Challenge c = Run(new GetChallengeRequest(5))[0];
        Assert.Equal(new object[] { "100001", 4200, 1, "rocket", 3, 4, 5 },
            new object[] { c.challenger.id, c.score, c.levelId, c.character.name, c.character.speed, c.character.attack, c.character.defence });
        Assert.Equal(c, Run(new GetChallengeRequest(c.hash))[0]);

        Assert.True(Run(new CompleteRequest(c.hash, 5000, 0, 1, 1, 1, "us")));
        Assert.Null(Run(new GetChallengeRequest(5)));
    }

    [Fact]
    public void SavedGamesShowInTheirLevelsHighscoresBestFirst()
    {
        Run(new SaveRequest(300, 0, 1, 1, 1, 1, "100001"));
        Run(new SaveRequest(500, 0, 1, 1, 1, 1, "100001"));
        Run(new SaveRequest(900, 0, 1, 1, 1, 2, "100001"));
        LogIn("100003");
        Run(new SaveRequest(400, 0, 1, 1, 1, 1, "100003"));

        List<HighscoreEntry> scores = Run(new HighscoreRequest(1));
        Assert.Equal(new[] { "Alex:500", "Carl:400" }, scores.ConvertAll(e => e.person.firstName + ":" + e.score));
    }

    /// <summary>A save whose signature does not match its fields.</summary>
    class ForgedSave : SaveRequest
    {
        public ForgedSave() : base(999999, 0, 9, 9, 9, 1, "100001") { }

        protected override WWW CreateRequest()
        {
            WWWForm form = new WWWForm();
            form.AddField("score", _score);
            form.AddField("character", _charId);
            form.AddField("stats", _charStats);
            form.AddField("level", _levelId);
            form.AddField("uid", _fbId);
            form.AddField("signature", Support.GetHash("1" + _score));
            return new WWW(Support.absoluteAddress + "scripts/save.php", form);
        }
    }

    [Fact]
    public void AWronglySignedSaveIsRefusedAndNotScored()
    {
        Assert.Equal(-1, Run(new ForgedSave()));
        Assert.Contains(Engine.log, l => l.StartsWith("Error: [ERROR] - Upload failed"));
        Assert.Empty(Run(new HighscoreRequest(1)));
    }

    [Fact]
    public void LanguagesLoadsASubjectAndFallsBackToTheDefaultFont()
    {
        // "mainmenu" rather than "localization": other tests leave their failed "localization" in
        // Languages' static cache, and the game never fetches a cached subject again.
        Engine.Build(() => new GameObject("Languages").AddComponent<Languages>().defaultFont = new Font());
        Translator t = Languages.GetTranslator("mainmenu");
        bool done = false;
        Coroutines.Run(Await(Languages.WaitForTranslator(), () => done = true));
        StepUntil(() => done && t.font != null);
        Assert.Equal("Play", t.Translate("playgame"));
    }
}
