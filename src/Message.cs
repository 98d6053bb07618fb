/*
 * Draws a modal message panel in OnGUI while messageKey is non-empty. SetMessage stores the key,
 * disables ButtonManager and returns a coroutine that waits until the close button clears the key,
 * then enables buttons again. Start keeps the component disabled until the translator is ready.
 */
using UnityEngine;
using System.Collections;

/// <summary>
/// For simple modal messages that happen throughout the game without requiring
/// a lot of GUI maintenance.
/// </summary>
public class Message : MonoBehaviour {

    protected Translator screenTranslator;
    private string messageKey = string.Empty;

    IEnumerator Start()
    {
        this.enabled = false;

        screenTranslator = Languages.GetTranslator("localization");
        yield return Languages.WaitForTranslator();

        this.enabled = true;
    }

    public Coroutine SetMessage(string text)
    {
        messageKey = text;
        ButtonManager.activated = false;
        return StartCoroutine("CheckMSG");
    }

    IEnumerator CheckMSG()
    {
        // Polls each frame until the close button in OnGUI resets messageKey to empty.
        while (messageKey != string.Empty)
            yield return null;

        ButtonManager.activated = true;
    }

    void OnGUI()
    {
        GUI.depth = -100;

        if (messageKey != string.Empty)
        {
            Master2D.Image("EndChallenge_MessagePanel");

            GUIStyle labelStyle = GUIStyles.GetStyle("cent_white_12", screenTranslator.font);
            Master2D.TextWithOutline(Master2D.Rectangle("EndChallenge_MessageLabel"), screenTranslator.Translate("message"), labelStyle);

            Master2D.TextWithOutline(Master2D.Rectangle("EndChallenge_MessageValue"), screenTranslator.Translate(messageKey), labelStyle);

            // activated is raised only while the close button is drawn, then dropped again,
            // restoring the state SetMessage set.
            ButtonManager.activated = true;

            if (ButtonManager.Button("EndChallenge_MessageButton", new GUIContent(screenTranslator.Translate("close"))))
                messageKey = string.Empty;

            ButtonManager.activated = false;
        }
    }
}
