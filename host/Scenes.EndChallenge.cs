// The end of a challenge: the challenger's and the player's panels side by side (portrait, name,
// picture and score, winner or loser), and the message box that tells whether the result reached
// the server, with Next to the end-of-match screen.
using UnityEngine;

public static partial class Scenes
{
    static partial void BuildEndChallenge()
    {
        GameObject gui = MenuBase("EndChallenge_Title", "EndChallenge_LPanel", "EndChallenge_RPanel",
            "EndChallenge_LPanelTitle", "EndChallenge_RPanelTitle", "EndChallenge_LPanelPortrait", "EndChallenge_RPanelPortrait",
            "EndChallenge_LPanelName", "EndChallenge_RPanelName", "EndChallenge_LPanelUser", "EndChallenge_RPanelUser",
            "EndChallenge_LPanelScoreLabel", "EndChallenge_RPanelScoreLabel", "EndChallenge_LPanelScoreValue", "EndChallenge_RPanelScoreValue",
            "EndChallenge_MessagePanel", "EndChallenge_MessageLabel", "EndChallenge_MessageValue", "EndChallenge_MessageButton");
        Help();
        AudioVideo();
        Prefabs.Dictionaries();

        // The level's backdrop fills the screen.
        Build.Element("EndChallenge_Backdrop", 0, 0, Screen.width, Screen.height);
        gui.AddComponent<EndChallenge>().nameBackground = Build.Texture("name_background");
    }
}
