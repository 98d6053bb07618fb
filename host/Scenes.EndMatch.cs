// The end-of-match screen: the score, level-up or game over with the level points to spend on the
// three stats, the match's achievements (from the additive _Achievements scene), and the buttons
// to challenge a friend (or log in to) and to return to the main menu.
using UnityEngine;

public static partial class Scenes
{
    static partial void BuildEndMatch()
    {
        GameObject gui = MenuBase("TITLE", "SCORE", "LEVELUP", "POINTSTOSPEND", "POINTSVAL",
            "PANEL_UPGRADE", "CHARNAME", "PORTRAIT", "LINE", "DESCRIPTION",
            "MAIN_attack", "attack_NAME", "attack_VAL", "attack_MIN", "attack_PLUS",
            "MAIN_defence", "defence_NAME", "defence_VAL", "defence_MIN", "defence_PLUS",
            "MAIN_speed", "speed_NAME", "speed_VAL", "speed_MIN", "speed_PLUS",
            "PANEL_ACHIEVEMENTS", "ACHI_TITLE", "CHALLENGE_BUTTON", "LOGO_FB", "MENU_BUTTON");
        Help();
        AudioVideo();
        Prefabs.Dictionaries();

        // The level's backdrop fills the screen; the achievements are drawn one a row below the
        // first, the icon, name and description at the same offsets in each row.
        Build.Element("BACKGROUND", 0, 0, Screen.width, Screen.height);
        Build.Element("ACHIEVEMENT", 2, 422, Screen.width - 4, 26);
        Build.Element("ACHI_ICON", 4, 423, 24, 24);
        Build.Element("ACHI_NAME", 32, 422, 200, 26);
        Build.Element("ACHI_DESC", 236, 422, Screen.width - 240, 26);

        EndMatch screen = gui.AddComponent<EndMatch>();
        screen.statBoxOverlay = Build.Texture("stat_box_overlay", 440, 51);
        screen.dividingLine = Build.Texture("dividing_line", 298, 1);
        screen.plainWhite = Build.Texture("plain_white", 1, 1);
        screen.achiIconStyle = new GUIStyle { name = "achievement_icon", font = Build.Font };
    }
}
