/*
 * Test behaviour that draws one translated "playgame" string with an outline, using the "mainmenu"
 * table. It stays disabled until the translator is ready, so OnGUI never uses it earlier.
 */
using UnityEngine;
using System.Collections;

public class LoadAssetTest : MonoBehaviour
{
    public string fontName = "bank";

    private WWW download;
    private AssetBundle assetBundle;

    private GUIStyle myStyle;
    private Translator translator;

    IEnumerator Start()
    {
        enabled = false;
        translator = Languages.GetTranslator("mainmenu");
        yield return Languages.WaitForTranslator();
        enabled = true;
    }

    void OnGUI()
    {
        Master2D.TextWithOutline(Master2D.Rectangle("TEST"), translator.Translate("playgame"), GUIStyles.GetStyle("cent_yellow_30", translator.font));
    }
}
