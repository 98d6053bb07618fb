// The character and level selection screen: the five characters' portraits, the chosen one on a
// turning pedestal with its name and stats, the levels, Start and Menu; and its loading screen,
// which shows the chosen level's background and a bar (in a challenge both fighters side by side)
// and then loads the level.
using System.Collections.Generic;
using UnityEngine;

public static partial class Scenes
{
    static partial void BuildLevelSelection()
    {
        GameObject gui = MenuBase("LOGO", "COMING_SOON");
        Help();
        AudioVideo();
        Build.Object("MenuMusic").AddComponent<MenuMusic>();
        Prefabs.Dictionaries();

        // Below the menu's cells: the characters on the left, the turntable in the middle, the
        // levels, Start and Menu on the right. Titles and level entries are a text row over a
        // one-pixel bar row.
        Build.Element("BACKGROUND", 0, 0, 800, 600);
        Build.Element("CHARACTER_SELECTION_TITLE", 10, 244, 250, 40).tableSettings = TextOverBar();
        for (int i = 0; i < Prefabs.characterKeys.Length; i++)
            Build.Element("SELECTION_" + Prefabs.characterKeys[i].ToUpperInvariant(), 10 + (i % 3) * 85, 290 + (i / 3) * 150, 80, 140);
        Build.Element("LEVEL_SELECTION_MENU", 540, 244, 250, 200);
        Build.Element("LEVEL_SELECTION_STAIN", 540, 244, 250, 200, Build.Texture("level_selection_stain", 256, 200));
        Build.Element("LEVEL_SELECTION_TITLE", 550, 250, 230, 40).tableSettings = TextOverBar();
        Build.Element("LEVEL_SELECTION_FEUDALJAPAN", 570, 300, 210, 40).tableSettings = TextOverBar();
        Build.Element("LEVEL_SELECTOR_FEUDALJAPAN", 546, 306, 20, 20);
        Build.Element("LEVEL_SELECTION_TRAIN", 570, 350, 210, 40).tableSettings = TextOverBar();
        Build.Element("LEVEL_SELECTOR_TRAIN", 546, 356, 20, 20);
        Build.Element("START_BUTTON", 560, 540, 100, 40);
        Build.Element("MENU_BUTTON", 680, 540, 100, 40);

        SelectionScreen screen = gui.AddComponent<SelectionScreen>();
        screen.barTexture = Build.Texture("bar", 4, 1);
        screen.selector = Build.Texture("selector", 20, 20);
        screen.highlight = Build.Texture("portrait_highlight", 80, 140);
        screen.backdrop = Build.Texture("portrait_backdrop", 80, 140);
        screen.centerTurntablePrefab = TurntablePrefab("", 280, true);

        // The loading screen: progress bar and text at the bottom; in a challenge the challenger
        // on the left, the player on the right (each on a turntable), "versus" between them.
        Build.Element("PROGBAR", 296, 556, 208, 28, Build.Texture("progbar", 208, 28));
        Build.Element("PROGBAR_BG", 300, 560, 200, 20, Build.Texture("progbar_bg", 200, 20));
        Build.Element("LOAD_TEXT", 300, 526, 200, 26);
        Build.Element("VERSUS", 360, 220, 80, 40, Build.Texture("versus", 80, 40));
        foreach (string side in new[] { "LEFT", "RIGHT" })
        {
            float x = side == "LEFT" ? 40 : 520;
            Build.Element("CHARACTER_PICTURE_" + side, x, 40, 50, 50);
            Build.Element("CHARACTER_NAME_" + side, x + 55, 40, 185, 24);
            Build.Element("CHARACTER_SCORE_" + side, x + 55, 66, 90, 24);
            Build.Element("CHARACTER_SCORE_NUMBER_" + side, x + 150, 66, 90, 24);
        }
        LevelLoading loading = Build.Object("LevelLoading").AddComponent<LevelLoading>();
        loading.progressBarFG = Build.Texture("progbar_fg", 200, 20);
        loading.selection = screen;
        loading.leftTurntablePrefab = TurntablePrefab("_LEFT", 40, false);
        loading.rightTurntablePrefab = TurntablePrefab("_RIGHT", 520, false);
        screen.levelLoading = loading;
    }

    /// <summary>A text row over a thin bar row.</summary>
    static TableSettings TextOverBar()
    {
        return new TableSettings { rows = 2, rowHeights = new List<float> { 0f, 0.9f, 1f } };
    }

    /// <summary>
    /// A turntable (built once per scene as an asset) drawing into the elements named with the
    /// suffix at x: the character's view, its name and three stat bars over a backdrop. Its camera
    /// sees only the layer the character's renderers are all moved to.
    /// </summary>
    static GameObject TurntablePrefab(string suffix, float x, bool rotate)
    {
        Build.Element("CHARACTERVIEW" + suffix, x, 244, 240, 250);
        Build.Element("CHARACTERSTATS" + suffix, x, 498, 240, 100, Build.Texture("characterstats_bg", 240, 100));
        Build.Element("CHAR_NAME" + suffix, x, 500, 240, 24);
        Build.Element("CHAR_STATS" + suffix, x + 4, 526, 232, 70).tableSettings = new TableSettings
        {
            columns = 2, rows = 3, columnWidths = new List<float> { 0f, 0.4f, 1f }, rowHeights = new List<float> { 0f, 1f / 3f, 2f / 3f, 1f }
        };
        return Engine.Asset(() =>
        {
            GameObject cam = Build.Object("TurntableCamera");
            Camera c = cam.AddComponent<Camera>();
            c.clearFlags = CameraClearFlags.SolidColor;
            c.backgroundColor = Color.clear;
            c.depth = -2;

            GameObject go = Build.Object("Turntable" + suffix);
            Turntable t = go.AddComponent<Turntable>();
            t.turnTableCamPrefab = cam;
            t.statBarBG = Build.Texture("statbar_bg", 128, 10);
            t.statBarFG = Build.Texture("statbar_fg", 128, 8);
            t.pedestal = Build.Texture("pedestal", 256, 64);
            t.backdrop = Build.Texture("turntable_backdrop", 128, 256);
            t.overlayMaterial = new Material(Shader.Find("Outlined/Silhouette Only")) { name = "outline" };
            t.bgElement = "CHARACTERSTATS" + suffix;
            t.nameElement = "CHAR_NAME" + suffix;
            t.statsElement = "CHAR_STATS" + suffix;
            t.characterViewElement = "CHARACTERVIEW" + suffix;
            t.replaceLayers = ~0;
            t.rotateCharacter = rotate;
            return go;
        });
    }
}
