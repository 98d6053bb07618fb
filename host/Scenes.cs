// The scenes of the game, built in code as the engine would load them from its scene files: each
// builder creates what that scene holds, with the values an inspector would set, and nothing more.
using System.Collections.Generic;
using UnityEngine;

public static partial class Scenes
{
    public const string Boot = "MainLoadingScreen";
    public const string FeudalJapan = "_FeudalJapan Exterior";
    public const string Train = "_Train Exterior";

    /// <summary>Registers every scene under its name, in build order.</summary>
    public static void RegisterAll()
    {
        Build.Reset();
        Prefabs.Reset();
        Engine.RegisterScene(Boot, BuildBoot);
        Engine.RegisterScene("_Menu_Main", BuildMainMenu);
        Engine.RegisterScene("_Menu_Highscores", () => BuildHighscores());
        Engine.RegisterScene("_Menu_LevelSelection", () => BuildLevelSelection());
        Engine.RegisterScene("_Menu_ViewChallenges", () => BuildViewChallenges());
        Engine.RegisterScene("_Menu_Challenge", () => BuildChallenge());
        Engine.RegisterScene("_Menu_EndMatch", () => BuildEndMatch());
        Engine.RegisterScene("_Menu_EndChallenge", () => BuildEndChallenge());
        Engine.RegisterScene("_Achievements", () => BuildAchievements());
        Engine.RegisterScene(FeudalJapan, () => BuildFeudalJapan());
        Engine.RegisterScene(Train, () => BuildTrain());
        // The train level goes on in a scene of its own, which CutSceneTrainEnds loads by name.
        Engine.RegisterScene(TrainInterior, BuildTrainInterior);
    }

    // Each of these is built in a file of its own (Scenes.<name>.cs).
    static partial void BuildHighscores();
    static partial void BuildLevelSelection();
    static partial void BuildViewChallenges();
    static partial void BuildChallenge();
    static partial void BuildEndMatch();
    static partial void BuildEndChallenge();
    static partial void BuildAchievements();
    static partial void BuildFeudalJapan();
    static partial void BuildTrain();

    // ---- what several scenes hold ----

    /// <summary>The camera every scene has; sounds are placed at its listener.</summary>
    static Camera MainCamera()
    {
        GameObject go = Build.Object("Main Camera", new Vector3(0, 1, -10), "MainCamera");
        go.AddComponent<AudioListener>();
        return go.AddComponent<Camera>();
    }

    /// <summary>
    /// The objects every menu screen holds: the 2D layout master with the styles, the button
    /// manager, translations, the menu images, the sounds and the help overlay.
    /// </summary>
    static GameObject MenuBase(params string[] elements)
    {
        Build.NewLayout();
        MainCamera();
        GameObject gui = Gui();
        Sounds(gui);

        GameObject init = Build.Object("LevelInitialization");
        ExternalImages images = init.AddComponent<ExternalImages>();
        foreach (string id in new[] { "logo_main", "main_bg", "main_robot", "main_girls" })
            images.imagesToLoad.Add(new ExternalImages.Image { identifier = id, fileName = id + ".png" });
        init.AddComponent<LevelInitialization>().initializers = new List<Initializer> { images };

        Build.Elements(elements);
        return gui;
    }

    /// <summary>The 2D layout master with the styles, the button manager and the translations.</summary>
    static GameObject Gui()
    {
        GameObject gui = Build.Object("GUI", "Master2D");
        gui.AddComponent<Master2D>();
        Build.Styles(gui);
        ButtonManager buttons = gui.AddComponent<ButtonManager>();
        buttons.buttonStyle = new GUIStyle { name = "button", font = Build.Font };
        buttons.longButtonStyle = new GUIStyle { name = "longbutton", font = Build.Font };
        buttons.arrowStyle = new GUIStyle { name = "arrow", font = Build.Font };
        gui.AddComponent<Languages>().defaultFont = Build.Font;
        return gui;
    }

    /// <summary>The sound ids the menus play, each on the channel its name gives.</summary>
    static void Sounds(GameObject go)
    {
        ManagedAudio audio = go.AddComponent<ManagedAudio>();
        List<AudioElement> list = new List<AudioElement>();
        foreach (string id in new[] { "btn_over", "btn_next", "btn_back", "music_mainmenu" })
            list.Add(new AudioElement { name = id, clip = Build.Clip((id.StartsWith("music") ? "" : "sfx_") + id, 0.3f) });
        audio.elements = list.ToArray();
    }

    /// <summary>The help overlay (and its pause), with the elements its screen draws.</summary>
    static void Help()
    {
        GameObject help = Build.Object("HelpScreen", "HelpScreen");
        HelpScreen screen = help.AddComponent<HelpScreen>();
        // The special-move movie: a 4 x 5 sheet that loops from frame 12.
        screen.flameBar = Build.Texture("flame_bar", 256, 320);
        screen.movieWidth = 4;
        screen.movieHeight = 5;
        Build.Elements("HELP_ARROWS", "HELP_ARROWS_TXT", "HELP_BUTTON_CLOSE", "HELP_BUTTON_CLOSE_GAME", "HELP_BUTTON_QUIT_GAME",
            "HELP_C", "HELP_C_BUT", "HELP_C_TXT", "HELP_FLAME", "HELP_FRAME", "HELP_GP_PLUS", "HELP_GP_SPACE", "HELP_GP_SPACE_TXT",
            "HELP_GP_TXT", "HELP_GP_X_BUT", "HELP_GP_X_TXT", "HELP_OVERLAY", "HELP_QUIT_CONFIRM", "HELP_SPACE", "HELP_SPACE_BUT",
            "HELP_SPACE_TXT", "HELP_SPECIAL_MOVIE", "HELP_SPECIAL_MOVIE_TXT", "HELP_TITLE", "HELP_X", "HELP_X_BUT", "HELP_X_TXT",
            "HELP_Z", "HELP_Z_BUT", "HELP_Z_TXT");
    }

    /// <summary>The audio, full screen, help and log-off buttons of the menus.</summary>
    static void AudioVideo()
    {
        AudioVideoButtons av = Build.Object("AudioVideoButtons").AddComponent<AudioVideoButtons>();
        AudioVideoIcons(av);
        av.icon_fb_normal = Build.Texture("icon_logoff");
        av.icon_fb_hover = Build.Texture("icon_logoff_hover");
        av.backgroundStroke = Build.Texture("av_stroke");
        av.logOffStyle = new GUIStyle { name = "logoff", font = Build.Font };
        Build.Elements("AV_BG", "AV_LOGOFF", "AUDIO_ICON", "FULLSCREEN_ICON", "HELP_ICON", "LOGOFF_ICON");
    }

    /// <summary>The icons the menus' and the HUD's audio-video buttons both show, in fields of the same names.</summary>
    static void AudioVideoIcons(MonoBehaviour buttons)
    {
        string[] fields = { "icon_goFullScreen", "icon_goWindowed", "icon_audioOn", "icon_audioOff", "icon_audioSfx", "icon_help" };
        string[] textures = { "icon_fullscreen", "icon_windowed", "icon_audio_on", "icon_audio_off", "icon_audio_sfx", "icon_help" };
        for (int i = 0; i < fields.Length; i++) Utils.TrySetField(fields[i], buttons, Build.Texture(textures[i]));
    }

    // ---- the scenes ----

    /// <summary>The boot scene: logo, translated "loading" text and a bar, then the main menu.</summary>
    static void BuildBoot()
    {
        GameObject gui = MenuBase("BACKGROUND", "LOGO", "LOADINGTEXT", "LOADINGBAR");
        MainLoadingScreen screen = gui.AddComponent<MainLoadingScreen>();
        screen.barFG = Build.Texture("loadingbar_fg");
        screen.logoFallback = Build.Texture("logo_fallback");
        screen.loadingTextStyle = new GUIStyle { name = "loading", font = Build.Font };
    }

    /// <summary>The main menu: Play, Instructions, Highscores and (signed in) Challenges.</summary>
    static void BuildMainMenu()
    {
        GameObject gui = MenuBase("BACKGROUND", "LOGO", "ROBOT", "GIRLS", "BUTTON_PLAY", "BUTTON_HELP", "BUTTON_HIGHSCORES", "BUTTON_CHALLENGES", "COPYRIGHT");
        Help();
        AudioVideo();
        Build.Object("MenuMusic").AddComponent<MenuMusic>();
        MainMenu menu = gui.AddComponent<MainMenu>();
        menu.loadOnPlay = "_Menu_LevelSelection";
        menu.loadOnInstructions = "";
        menu.loadOnChallenges = "_Menu_ViewChallenges";
    }
}
