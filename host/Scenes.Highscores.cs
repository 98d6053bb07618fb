// The highscores screen: one panel per available level with the server's best scores (rank,
// picture, first name, score), the menu's backdrop images, and Back to the main menu.
using UnityEngine;

public static partial class Scenes
{
    static partial void BuildHighscores()
    {
        GameObject gui = MenuBase("SCORE_TITLE", "SCORE_BACKBUTTON");
        Help();
        AudioVideo();
        Build.Object("MenuMusic").AddComponent<MenuMusic>();
        Prefabs.Dictionaries();

        // The backdrop fills the screen; robot, girls and logo sit on it as on the main menu.
        Build.Element("SCORE_BACKDROP", 0, 0, 800, 600);
        Build.Element("SCORE_LOGO", 20, 60, 160, 60);
        Build.Element("SCORE_ROBOT", 560, 200, 240, 400);
        Build.Element("SCORE_GIRLS", 0, 220, 240, 380);
        // One panel below the menu's cells (the first; Highscores centres the row and repeats it
        // per level): the level's name on top, then up to ten rows of rank | picture | name | score.
        Build.Element("SCORE_PANEL", 90, 244, 300, 340, Build.Texture("score_panel", 300, 340));
        Build.Element("SCORE_HEADER", 90, 246, 300, 24);
        Build.Element("SCORE_RANK", 96, 274, 44, 28);
        Build.Element("SCORE_THUMB", 142, 274, 28, 28);
        Build.Element("SCORE_NAME", 172, 274, 142, 28);
        Build.Element("SCORE_SCORE", 316, 274, 68, 28);

        gui.AddComponent<Highscores>();
    }
}
