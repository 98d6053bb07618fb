using UnityEngine;
using System.Collections;

public class MainMenu : MonoBehaviour
{
    public string loadOnPlay;
    public string loadOnInstructions;
    public string loadOnChallenges;
    public HUDIcon backgroundIcon;

    private Translator translator;
    private bool loading = false;
    private HelpScreen helpScreen;
    public ParticleEmitter snowEmitter;
    private bool showDisclaimer = false;
    private string disclaimer = string.Empty;
    private GUIStyle disclaimerStyle;

    void Awake()
    {
    }

    IEnumerator Start()
    {
        GameObject helpObject = GameObject.FindWithTag("HelpScreen");
        // Null when no "HelpScreen"-tagged object exists; the help button then does nothing.
        this.helpScreen = helpObject ? helpObject.GetComponent<HelpScreen>() : null;
        GameSession.Reset();
        // Disabled until the translator and level setup are ready, so OnGUI never draws with
        // missing fonts.
        enabled = false;
        this.translator = Languages.GetTranslator("localization");
        yield return Languages.WaitForTranslator();

        yield return LevelInitialization.WaitUntilReady();
        // Lowercased first, so "US" also hides the disclaimer.
        if (Languages.language.ToLower() != "us")
        {
            this.showDisclaimer = true;
            this.disclaimerStyle = new GUIStyle();
            this.disclaimerStyle.normal.textColor = Color.white;
            this.disclaimerStyle.wordWrap = true;
            this.disclaimerStyle.alignment = TextAnchor.LowerRight;
            this.disclaimerStyle.font = this.translator.font;
            this.disclaimerStyle.fontSize = 11;
            this.disclaimer = this.translator.Translate("html_copyright");
            // The translated string carries HTML markup. Line breaks and &copy; are converted
            // because GUI.Label does not render HTML.
            this.disclaimer = this.disclaimer.Replace("<br/>", "\n").Replace("<br />", "\n").Replace("&copy;", "©");
            Debug.Log("Show disclaimer: \"" + this.disclaimer + "\"");
        }
        else
        {
            Debug.Log("Disclaimer hidden");
        }
        enabled = true;
    }

    void OnGUI()
    {
        Texture2D tex = ExternalImages.GetImage("main_bg");
        if (tex)
        {
            GUI.DrawTexture(Master2D.Rectangle("BACKGROUND"), tex);
        }

        tex = ExternalImages.GetImage("main_robot");
        if (tex)
        {
            GUI.DrawTexture(Master2D.Rectangle("ROBOT"), tex);
        }

        tex = ExternalImages.GetImage("main_girls");
        if (tex != null)
        {
            GUI.DrawTexture(Master2D.Rectangle("GIRLS"), tex);
        }

        tex = ExternalImages.GetImage("logo_main");
        if (tex != null)
        {
            GUI.DrawTexture(Master2D.Rectangle("LOGO"), tex);
        }

        // The button call comes first in the condition, so it is still drawn every frame; once
        // loading is true, later clicks are ignored.
        if (ButtonManager.Button("BUTTON_PLAY", new GUIContent(translator.Translate("playgame")), GUIStyles.GetStyle("new_button_WB", translator.font)) && !loading)
        {
            SceneLoader.FadeAndLoadScene(loadOnPlay);
            loading = true;
        }

        // Help is not gated by loading; it toggles the overlay whenever the component exists.
        if (ButtonManager.Button("BUTTON_HELP", new GUIContent(translator.Translate("instructions")), GUIStyles.GetStyle("new_button_WB", translator.font)) && helpScreen != null)
        {
            helpScreen.Toggle();
        }

        if (ButtonManager.Button("BUTTON_HIGHSCORES", new GUIContent(translator.Translate("highscores")), GUIStyles.GetStyle("new_button_WB", translator.font)) && !loading)
        {
            SceneLoader.FadeAndLoadScene("_Menu_Highscores");
            loading = true;
        }

        // Challenges are offered only to a logged-in session.
        if (GameSession.loggedIn)
        {
            if (ButtonManager.Button("BUTTON_CHALLENGES", new GUIContent(translator.Translate("challenges")), GUIStyles.GetStyle("new_button_WB", translator.font)) && !loading)
            {
                SceneLoader.FadeAndLoadScene(loadOnChallenges);
                loading = true;
            }
        }

        if (this.showDisclaimer)
        {
            GUI.Label(Master2D.Rectangle("COPYRIGHT"), this.disclaimer, this.disclaimerStyle);
        }
    }
}
