// The open-challenges screen: the challenges friends sent the signed-in user (or the one the page
// names), the details of the selected one, and Accept / Back.
using System.Collections.Generic;
using UnityEngine;

public static partial class Scenes
{
    static partial void BuildViewChallenges()
    {
        GameObject gui = MenuBase("BACKGROUND", "Challenges_Title", "Challenges_OpenTitle", "Challenges_OpenFeedback",
            "Challenges_SelectedPanel", "Challenges_SelectedTitle", "Challenges_SelectedStats", "Challenges_SelectedCharacter",
            "Challenges_SelectedPortrait", "Challenges_Accept", "Challenges_Back");
        Help();
        AudioVideo();
        Prefabs.Dictionaries();

        // Tables: the level and score rows (caption | value) and the three stat bars (name | bar).
        Build.Element("Challenges_SelectedDetails", 410, 360, 380, 60).tableSettings = new TableSettings
        {
            columns = 2, rows = 2, columnWidths = new List<float> { 0f, 0.4f, 1f }, rowHeights = new List<float> { 0f, 0.5f, 1f }
        };
        Build.Element("Challenges_SelectedBars", 410, 430, 380, 90).tableSettings = new TableSettings
        {
            columns = 2, rows = 3, columnWidths = new List<float> { 0f, 0.4f, 1f }, rowHeights = new List<float> { 0f, 1f / 3f, 2f / 3f, 1f }
        };
        // The open challenges, one row each below the first (up to five), the picture and the
        // detail lines at the same offsets in each row.
        Build.Element("Challenges_OpenPanel", 10, 340, 390, 258, Build.Texture("challenges_openpanel"));
        Build.Element("Challenges_OpenChallenge", 15, 345, 380, 44);
        Build.Element("Challenges_OpenPicture", 17, 347, 40, 40);
        Build.Element("Challenges_OpenDetails", 62, 346, 330, 10);

        ViewChallenges screen = gui.AddComponent<ViewChallenges>();
        screen.backdrop = Build.Texture("challenges_bg", 800, 600);
        screen.plainWhite = Build.Texture("plain_white", 4, 4);
        screen.statBarFG = Build.Texture("statbar_fg", 128, 8);
        screen.statBarBG = Build.Texture("statbar_bg", 128, 10);
        screen.styleBorderYellow = new GUIStyle { name = "border_yellow", font = Build.Font };
        screen.styleChallengesTitle = new GUIStyle { name = "challenges_title", font = Build.Font, fontSize = 16 };
        screen.styleOpenChallengeDetails = new GUIStyle { name = "open_details", font = Build.Font, fontSize = 11 };
        screen.styleSelectedChallengeDetailsRight = new GUIStyle { name = "selected_right", font = Build.Font };
        screen.styleSelectedChallengeDetailsLeft = new GUIStyle { name = "selected_left", font = Build.Font };
        screen.styleSelectedChallengeDetailsScore = new GUIStyle { name = "selected_score", font = Build.Font, fontSize = 22 };
        screen.styleSelectedCharacter = new GUIStyle { name = "selected_character", font = Build.Font, fontSize = 16 };
        screen.styleSelectedTitle = new GUIStyle { name = "selected_title", font = Build.Font, fontSize = 16 };
        screen.styleFeedback = new GUIStyle { name = "feedback", font = Build.Font };
    }
}
