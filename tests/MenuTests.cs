using UnityEngine;
using Xunit;

public class MenuTests : ScreenTest
{
    [Fact]
    public void BootShowsTheTranslatedLoadingScreenThenTheMainMenu()
    {
        Boot("language=us");
        Frames(30);
        Assert.Contains("Loading...", Shown());
        Assert.Contains("<loadingbar_fg>", Shown());
        Until(() => Application.loadedLevelName == "_Menu_Main");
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
        Click("BUTTON_HIGHSCORES");
        Until(() => Application.loadedLevelName == "_Menu_LevelSelection");
    }
}
