/*
 * Draws a modal help overlay with the game controls and, when a pause menu exists, a quit
 * confirmation page, fading it in and out through the alpha used in OnGUI. Start waits for the
 * translator, builds styles, checks for a "Pause"-tagged object to decide whether it is running in
 * game, and then launches two endless coroutines: one toggles the overlay on the Pause button, the
 * other steps a sprite-sheet animation. Show and Hide both go through SetVisible, which pauses or
 * resumes the pause menu and restarts Fade. Fade flips _shown only after its 0.2 second blend
 * ends, and disables the component when hidden so OnGUI stops drawing. Page switches wait one
 * frame in ChangeScreenModeImpl.
 */
using UnityEngine;
using System.Collections;

public class HelpScreen : MonoBehaviour
{
    /// <summary>
    /// Selects which page OnGUI draws; Show always resets it to controls.
    /// </summary>
    private enum ScreenMode
    {
        controls,
        quit
    }

    private ScreenMode screenMode;

    private GUIStyle titleStyle;
    private GUIStyle bodyStyle;
    private GUIStyle quitStyle;
    private GUIStyle bodyStyleCentered;

    public Texture2D flameBar;

    /// <summary>
    /// Passed to Utils.SplitSpriteSheet, and their product bounds the frame indices LoopMovie steps
    /// through.
    /// </summary>
    public int movieWidth;
    public int movieHeight;

    /// <summary>
    /// First sprite-sheet index of the looping animation; with a 4 by 4 sheet and the default 12,
    /// LoopMovie shows frames 12 to 15 over and over.
    /// </summary>
    public int loopFrame = 12;
    public float timePerFrame = 0.08f;

    private int frame = 0;

    private Texture2D[] movieTex;
    private Translator helpTranslator;
    private PauseMenu pauseMenu;

    /// <summary>
    /// cAlpha is the opacity OnGUI draws with; tAlpha is the target the next Fade blends towards.
    /// </summary>
    private float cAlpha = 0.0f;
    private float tAlpha = 1.0f;

    /// <summary>
    /// While false, Show and Hide return at once; Disable clears it after the player confirms
    /// quitting.
    /// </summary>
    private bool _active = true;
    /// <summary>
    /// True while Fade runs; SetVisible drops any request made during that time, so a toggle
    /// mid-fade is ignored rather than reversing the fade.
    /// </summary>
    private bool _fading = false;
    /// <summary>
    /// Flipped only when a fade completes, so it holds the last finished state, and Toggle decides
    /// from it.
    /// </summary>
    private bool _shown = false;
    private bool _inGame = false;

    /// <summary>
    /// Blocks further page switches until ChangeScreenModeImpl has applied the pending one.
    /// </summary>
    private bool changing = false;

    public bool shown
    {
        get { return this._shown; }
    }

    public void Enable()
    {
        this._active = true;
    }

    /// <summary>
    /// Turns off OnGUI and snaps both alphas to zero, so the overlay vanishes instead of fading.
    /// </summary>
    public void Disable()
    {
        this._active = false;
        enabled = false;
        this.cAlpha = this.tAlpha = 0f;
    }

    /// <summary>
    /// Because _shown changes only at the end of a fade, a second toggle during a fade reaches
    /// SetVisible and is dropped there.
    /// </summary>
    public void Toggle()
    {
        if (_shown)
        {
            Hide();
        }
        else
        {
            Show();
        }
    }

    /// <summary>
    /// Refuses to open while a scene fade is running, and always opens on the controls page.
    /// </summary>
    public void Show()
    {
        if (!_active) return;
        if (Fader.fading || FaderOnGUI.fading) return;

        screenMode = ScreenMode.controls;

        SetVisible(true);
    }

    public void Hide()
    {
        if (!_active) return;
        SetVisible(false);
    }

    /// <summary>
    /// Sets enabled to true in both directions so OnGUI keeps drawing during a fade-out. Fade is
    /// started by name so that StopCoroutine("Fade") can find it.
    /// </summary>
    void SetVisible(bool visible)
    {
        if (_fading) return;
        enabled = true;

        if (pauseMenu != null)
        {
            if (visible)
            {
                pauseMenu.Pause();
            }
            else
            {
                pauseMenu.Resume();
            }
        }

        tAlpha = visible ? 1f : 0f;
        StopCoroutine("Fade");
        StartCoroutine("Fade");
    }

    /// <summary>
    /// Blends cAlpha from its value at the start to tAlpha over 0.2 seconds, looping while the
    /// Timer evaluates true. After it, _shown is inverted, which assumes every fade changes the
    /// state: opening from hidden sets tAlpha to 1, and after 0.2 seconds _shown is true and the
    /// component stays enabled.
    /// </summary>
    IEnumerator Fade()
    {
        this._fading = true;
        Timer timer = new Timer(0.2f, true);
        float source = this.cAlpha;
        float dest = this.tAlpha;
        while (timer)
        {
            this.cAlpha = Mathf.Lerp(source, dest, timer.progress);
            yield return null;
        }
        this._fading = false;
        this._shown = !this._shown;
        this.enabled = this._shown;
        this.cAlpha = this.tAlpha;
        // Both drawing pages leave ButtonManager.activated false after each draw, so it is set
        // back to true once the overlay is hidden.
        if (!this._shown)
        {
            ButtonManager.activated = true;
        }
    }

    /// <summary>
    /// Disables the component first so OnGUI cannot run before the styles and translator exist; it
    /// ends disabled again so the overlay starts hidden.
    /// </summary>
    IEnumerator Start()
    {
        enabled = false;
        this.helpTranslator = Languages.GetTranslator("localization");
        this.movieTex = Utils.SplitSpriteSheet(movieWidth, movieHeight, flameBar);

        yield return Languages.WaitForTranslator();

        this.titleStyle = GUIStyles.GetStyle("helpscreen_title", this.helpTranslator.font);
        this.bodyStyle = GUIStyles.GetStyle("helpscreen_body", this.helpTranslator.font);
        this.quitStyle = GUIStyles.GetStyle("helpscreen_quit", this.helpTranslator.font);
        // Copied so that changing the alignment and word wrap does not alter the shared body
        // style.
        this.bodyStyleCentered = new GUIStyle(this.bodyStyle);
        this.bodyStyleCentered.alignment = TextAnchor.MiddleCenter;
        this.bodyStyleCentered.wordWrap = true;

        // A "Pause"-tagged object means this runs inside a level: _inGame adds the quit button,
        // and SetVisible pauses and resumes that menu.
        GameObject pm = GameObject.FindWithTag("Pause");
        if (pm != null)
        {
            this.pauseMenu = pm.GetComponent<PauseMenu>();
            this._inGame = true;
        }

        StartCoroutine("LoopMovie");
        StartCoroutine("OnUpdate");
        enabled = false;
    }

    /// <summary>
    /// Polls the Pause button once per frame. As a coroutine it keeps running after enabled is set
    /// false, because disabling a behaviour does not stop its coroutines, so the key can reopen the
    /// overlay.
    /// </summary>
    IEnumerator OnUpdate()
    {
        while (true)
        {
            if (Input.GetButtonDown("Pause"))
            {
                Toggle();
            }
            yield return null;
        }
    }

    /// <summary>
    /// Draws nothing while a scene fade runs; depth -10000 places this GUI in front of GUI with a
    /// higher depth.
    /// </summary>
    void OnGUI()
    {
        if (Fader.fading || FaderOnGUI.fading) return;

        GUI.depth = -10000;

        // tint overlay
        GUI.color = Color.white * cAlpha * 0.6f;
        Master2D.Image("HELP_OVERLAY");

        // Multiplying white by cAlpha scales its alpha as well, so at cAlpha 0.5 the frame is
        // drawn at half opacity and the overlay above at 0.3.
        GUI.color = Color.white * cAlpha;

        Master2D.Image("HELP_FRAME");

        if (screenMode == ScreenMode.controls)
        {
            DrawControls();
        }

        if (screenMode == ScreenMode.quit)
        {
            DrawQuit();
        }
    }

    /// <summary>
    /// Buttons are active only between the two activated assignments. Confirming hides the overlay,
    /// calls QuitGame on the "HUD"-tagged object's HUD, then disables the overlay so it cannot
    /// reopen.
    /// </summary>
    private void DrawQuit()
    {
        Master2D.TextWithOutline(Master2D.Rectangle("HELP_TITLE"), helpTranslator.Translate("quitgame"), titleStyle);
        Master2D.TextWithOutline(Master2D.Rectangle("HELP_QUIT_CONFIRM"), helpTranslator.Translate("quitconfirm"), quitStyle);

        ButtonManager.activated = true;

        if (ButtonManager.Button("HELP_BUTTON_CLOSE_GAME", new GUIContent(helpTranslator.Translate("confirm"))))
        {
            Hide();
            HUD hud = GameObject.FindWithTag("HUD").GetComponent<HUD>();
            hud.QuitGame();
            Disable();
        }

        if (ButtonManager.Button("HELP_BUTTON_QUIT_GAME", new GUIContent(helpTranslator.Translate("cancel"))))
        {
            ChangeScreenMode(ScreenMode.controls);
        }

        ButtonManager.activated = false;
    }

    /// <summary>
    /// Defers the switch by one frame, so the rest of the GUI events in the current frame still
    /// draw the page whose button was clicked.
    /// </summary>
    void ChangeScreenMode(ScreenMode mode)
    {
        if (changing) return;
        changing = true;
        StartCoroutine("ChangeScreenModeImpl", mode);
    }

    IEnumerator ChangeScreenModeImpl(ScreenMode mode)
    {
        yield return null;

        screenMode = mode;
        changing = false;
    }

    /// <summary>
    /// Lays out each key icon, its key label and its action text from named Master2D rectangles;
    /// key labels use the centred style with a one-pixel black offset outline.
    /// </summary>
    void DrawControls()
    {
        Master2D.TextWithOutline(Master2D.Rectangle("HELP_TITLE"), helpTranslator.Translate("instructions"), titleStyle);

        Master2D.Image("HELP_ARROWS");
        Master2D.TextWithOutline(
            Master2D.Rectangle("HELP_ARROWS_TXT"),
            helpTranslator.Translate("movearound"),
            bodyStyle
        );

        Master2D.Image("HELP_SPACE");
        Master2D.TextWithOutline(
            Master2D.Rectangle("HELP_SPACE_BUT"),
            helpTranslator.Translate("key_space"),
            bodyStyleCentered, Color.black, new Vector2[] { new Vector2(-1, -1) }
        );
        Master2D.TextWithOutline(
            Master2D.Rectangle("HELP_SPACE_TXT"),
            helpTranslator.Translate("jump"),
            bodyStyle
        );

        Master2D.Image("HELP_Z");
        Master2D.TextWithOutline(
            Master2D.Rectangle("HELP_Z_BUT"),
            helpTranslator.Translate("key_attack"),
            bodyStyleCentered, Color.black, new Vector2[] { new Vector2(-1, -1) }
        );
        Master2D.TextWithOutline(
            Master2D.Rectangle("HELP_Z_TXT"),
            helpTranslator.Translate("attack"),
            bodyStyle
        );

        Master2D.Image("HELP_X");
        Master2D.TextWithOutline(
            Master2D.Rectangle("HELP_X_BUT"),
            helpTranslator.Translate("key_defend"),
            bodyStyleCentered, Color.black, new Vector2[] { new Vector2(-1, -1) }
        );
        Master2D.TextWithOutline(
            Master2D.Rectangle("HELP_X_TXT"),
            helpTranslator.Translate("defend"),
            bodyStyle
        );

        Master2D.Image("HELP_C");
        Master2D.TextWithOutline(
            Master2D.Rectangle("HELP_C_BUT"),
            helpTranslator.Translate("key_special"),
            bodyStyleCentered, Color.black, new Vector2[] { new Vector2(-1, -1) }
        );
        Master2D.TextWithOutline(
            Master2D.Rectangle("HELP_C_TXT"),
            helpTranslator.Translate("special_1"),
            bodyStyle
        );

        Master2D.Image("HELP_SPECIAL_MOVIE");
        GUI.DrawTexture(Master2D.Rectangle("HELP_FLAME"), movieTex[frame]);
        GUI.DrawTexture(Master2D.Rectangle("HELP_FLAME"), movieTex[frame]);
        Master2D.TextWithOutline(
            Master2D.Rectangle("HELP_SPECIAL_MOVIE_TXT"),
            helpTranslator.Translate("special_expl"),
            bodyStyleCentered
        );

        Master2D.Image("HELP_GP_SPACE");
        Master2D.TextWithOutline(
            Master2D.Rectangle("HELP_GP_SPACE_TXT"),
            helpTranslator.Translate("key_space"),
            bodyStyleCentered, Color.black, new Vector2[] { new Vector2(-1, -1) }
        );
        Master2D.Image("HELP_GP_X_BUT");
        Master2D.TextWithOutline(
            Master2D.Rectangle("HELP_GP_X_TXT"),
            helpTranslator.Translate("key_defend"),
            bodyStyleCentered, Color.black, new Vector2[] { new Vector2(-1, -1) }
        );
        Master2D.TextWithOutline(
            Master2D.Rectangle("HELP_GP_TXT"),
            helpTranslator.Translate("groundpunch"),
            bodyStyle
        );
        Master2D.TextWithOutline(
            Master2D.Rectangle("HELP_GP_PLUS"),
            helpTranslator.Translate("+"),
            bodyStyleCentered
        );

        ButtonManager.activated = true;

        // Outside a level there is only a close button. In a level there is a close button and a
        // quit button that moves to the confirmation page. A close click is ignored while a fade
        // runs.
        if (!_inGame)
        {
            if (ButtonManager.Button("HELP_BUTTON_CLOSE", new GUIContent(helpTranslator.Translate("close"))) && !_fading)
            {
                Hide();
            }
        }
        else if (_inGame)
        {
            if (ButtonManager.Button("HELP_BUTTON_CLOSE_GAME", new GUIContent(helpTranslator.Translate("close"))) && !_fading)
            {
                Hide();
            }
            if (ButtonManager.Button("HELP_BUTTON_QUIT_GAME", new GUIContent(helpTranslator.Translate("quitgame"))))
            {
                ChangeScreenMode(ScreenMode.quit);
            }
        }

        ButtonManager.activated = false;
    }

    /// <summary>
    /// Holds each frame for timePerFrame seconds; with 0.08 seconds and frames 12 to 15, one cycle
    /// lasts 0.32 seconds before it starts again at loopFrame.
    /// </summary>
    IEnumerator LoopMovie()
    {
        while (true)
        {
            for (int i = loopFrame; i < (movieWidth * movieHeight); ++i)
            {
                frame = i;
                Timer timer = new Timer(timePerFrame, true);
                while (timer)
                {
                    yield return null;
                }
            }
        }
    }
}
