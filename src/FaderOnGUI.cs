/*
 * Provides the same fade API as the GL-based fader but draws the overlay in OnGUI as a tinted
 * texture. Shared static state holds the colour, the alpha and the running flag, and a single
 * lazily created component runs the fade coroutines. Each new fade stops the current one and
 * starts from the present alpha. Clear and any fade finishing at alpha 0 disable the component,
 * whose OnDisable destroys its object and resets the state.
 */
using System.Collections;
using UnityEngine;
public class FaderOnGUI : MonoBehaviour
{
    /// <summary>
    /// This is lower than the top-bar buttons' -999, so the overlay is drawn above them.
    /// </summary>
    public const int fadeDepth = -1000;
    private static FaderOnGUI _instance = null;
    private static Texture2D _black;
    private static bool _fading = false;
    private static Color fadeColor = Color.black;
    public static FaderOnGUI instance
    {
        get
        {
            if (FaderOnGUI._instance == null)
            {
                GameObject gameObject = new GameObject("FaderOnGUI");
                FaderOnGUI._instance = (gameObject.AddComponent(typeof(FaderOnGUI)) as FaderOnGUI);
            }
            return FaderOnGUI._instance;
        }
    }
    public static Texture black
    {
        get
        {
            if (FaderOnGUI._black == null)
            {
                FaderOnGUI._black = new Texture2D(2, 2);
                // White pixels let GUI.color alone set the drawn colour and alpha.
                Color[] pixels = new Color[]
                {
                    Color.white,
                    Color.white,
                    Color.white,
                    Color.white
                };
                FaderOnGUI._black.SetPixels(pixels);
                FaderOnGUI._black.Apply(false);
            }
            return FaderOnGUI._black;
        }
    }
    public static bool fading
    {
        get
        {
            return FaderOnGUI._fading;
        }
    }
    public static Color color
    {
        get
        {
            return FaderOnGUI.fadeColor;
        }
        set
        {
            // Alpha is left to the fade methods.
            FaderOnGUI.fadeColor.r = value.r;
            FaderOnGUI.fadeColor.g = value.g;
            FaderOnGUI.fadeColor.b = value.b;
        }
    }
    private void OnDisable()
    {
        FaderOnGUI._instance = null;
        UnityEngine.Object.Destroy(base.gameObject);
        FaderOnGUI._fading = false;
        FaderOnGUI.fadeColor.a = 0f;
        base.useGUILayout = false;
    }
    private void OnGUI()
    {
        // Skips drawing when alpha is 0 or below.
        if (FaderOnGUI.fadeColor.a <= 0f)
        {
            return;
        }
        Matrix4x4 matrix = GUI.matrix;
        // The identity matrix keeps scaling set by other GUI code from shrinking the overlay; the
        // previous matrix is restored afterwards.
        GUI.matrix = Matrix4x4.identity;
        GUI.depth = FaderOnGUI.fadeDepth;
        GUI.color = FaderOnGUI.fadeColor;
        // Overlaps each screen edge by 10 px so no border shows.
        GUI.DrawTexture(new Rect(-10f, -10f, Screen.width + 20, Screen.height + 20), FaderOnGUI.black);
        GUI.matrix = matrix;
    }
    public static Coroutine FadeIn(float time)
    {
        FaderOnGUI.instance.enabled = true;
        if (FaderOnGUI._fading)
        {
            FaderOnGUI.instance.StopAllCoroutines();
        }
        // Fade runs to its first yield inside StartCoroutine, so alpha and the flag are set before
        // this returns; callers can yield the Coroutine to wait for the fade to finish.
        return FaderOnGUI.instance.StartCoroutine(FaderOnGUI.instance.Fade(FaderOnGUI.fadeColor.a, 0f, time));
    }
    public static Coroutine FadeOut(float time)
    {
        FaderOnGUI.instance.enabled = true;
        if (FaderOnGUI._fading)
        {
            FaderOnGUI.instance.StopAllCoroutines();
        }
        return FaderOnGUI.instance.StartCoroutine(FaderOnGUI.instance.Fade(FaderOnGUI.fadeColor.a, 1f, time));
    }
    /// <summary>
    /// Unlike FadeIn and FadeOut, this does not enable the component itself; Fade does so on its
    /// first step.
    /// </summary>
    public static Coroutine FadeTo(float to, float time)
    {
        if (FaderOnGUI._fading)
        {
            FaderOnGUI.instance.StopAllCoroutines();
        }
        return FaderOnGUI.instance.StartCoroutine(FaderOnGUI.instance.Fade(FaderOnGUI.fadeColor.a, to, time));
    }
    public static void Clear()
    {
        FaderOnGUI.instance.StopAllCoroutines();
        FaderOnGUI._fading = false;
        FaderOnGUI.fadeColor.a = 0f;
        FaderOnGUI.instance.enabled = false;
    }
    public static void Maxxed()
    {
        FaderOnGUI.instance.enabled = true;
        FaderOnGUI.instance.StopAllCoroutines();
        FaderOnGUI._fading = false;
        FaderOnGUI.fadeColor.a = 1f;
    }
    private IEnumerator Fade(float sourceAlpha, float targetAlpha, float time)
    {
        FaderOnGUI.instance.enabled = true;
        FaderOnGUI._fading = true;
        FaderOnGUI.fadeColor.a = sourceAlpha;
        yield return 1;
        // Timing uses real time, so Time.timeScale does not slow the fade.
        float startTime = Time.realtimeSinceStartup;
        while (Time.realtimeSinceStartup - startTime < time)
        {
            yield return 1;
            // E.g. 0 to 1 over 4 s gives 0.25 at 1 s; Lerp clamps factors above 1.
            FaderOnGUI.fadeColor.a = Mathf.Lerp(sourceAlpha, targetAlpha, (Time.realtimeSinceStartup - startTime) / time);
        }
        yield return 1;
        FaderOnGUI.fadeColor.a = targetAlpha;
        FaderOnGUI._fading = false;
        if (FaderOnGUI.fadeColor.a == 0f)
        {
            FaderOnGUI.instance.enabled = false;
        }
        yield break;
    }
}
