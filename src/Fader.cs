/*
 * Fades the whole screen to or from a colour by drawing a full-viewport quad with GL after each
 * camera renders, except for cameras that cull the Refraction layer. One lazily created component
 * and shared static state hold the colour, its alpha and whether a fade is running. FadeIn,
 * FadeOut and FadeTo stop a running fade and start a new one from the current alpha. Disabling the
 * component, which Clear and any fade ending at alpha 0 do, destroys its object, so the next call
 * creates a fresh one.
 */
using System;
using System.Collections;
using UnityEngine;
public class Fader : MonoBehaviour
{
    public const int fadeDepth = -1000;
    /// <summary>
    /// Shader source of the overlay's material.
    /// </summary>
    public const string shader = "Shader \"Hidden/Fader\"{\tProperties\t{\t}\tCategory\t{\t    Tags { \"Queue\"=\"Overlay\" }\t    Lighting Off\t\tBlend SrcAlpha OneMinusSrcAlpha\t    ZTest Always\t    ColorMask RGB\t    BindChannels \t    {\t        Bind \"Color\", color\t        Bind \"Vertex\", vertex\t    }\t    SubShader\t    {\t        Pass\t        {\t        }\t    }\t}}";
    private static Fader _instance = null;
    private static Material _material = null;
    private static bool _fading = false;
    private static Color fadeColor = Color.black;
    public static Fader instance
    {
        get
        {
            if (_instance == null)
            {
                GameObject gameObject = new GameObject("Fader");
                _instance = (gameObject.AddComponent(typeof(Fader)) as Fader);
            }
            return _instance;
        }
    }
    public static Material material
    {
        get
        {
            if (_material == null)
            {
                // The material is kept across scene loads, so components created later reuse it.
                _material = new Material(Fader.shader);
                UnityEngine.Object.DontDestroyOnLoad(_material);
            }
            return _material;
        }
    }
    public static bool fading
    {
        get
        {
            return _fading;
        }
    }
    public static Color color
    {
        get
        {
            return Fader.fadeColor;
        }
        // Only RGB is copied; alpha stays under the control of the fade methods.
        set
        {
            Fader.fadeColor.r = value.r;
            Fader.fadeColor.g = value.g;
            Fader.fadeColor.b = value.b;
        }
    }
    private void OnDisable()
    {
        Fader._instance = null;
        UnityEngine.Object.Destroy(base.gameObject);
        Fader._fading = false;
        Fader.fadeColor.a = 0f;
    }
    private void OnRenderObject()
    {
        if (Utils.ContainsLayer(Camera.current.cullingMask, "Refraction"))
        {
            return;
        }
        GL.PushMatrix();
        // Orthographic 0..1 space, so the four vertices below cover the whole viewport.
        GL.LoadOrtho();
        Fader.material.SetPass(0);
        GL.Begin(GL.QUADS);
        GL.Color(Fader.fadeColor);
        GL.Vertex(new Vector3(0f, 0f, 0f));
        GL.Vertex(new Vector3(0f, 1f, 0f));
        GL.Vertex(new Vector3(1f, 1f, 0f));
        GL.Vertex(new Vector3(1f, 0f, 0f));
        GL.End();
        GL.PopMatrix();
    }
    public static Coroutine FadeIn(float time)
    {
        Fader.instance.enabled = true;
        if (Fader._fading)
        {
            Fader.instance.StopAllCoroutines();
        }
        // The returned Coroutine can be yielded to wait for the fade. Fade runs to its first yield
        // before StartCoroutine returns, so alpha and the fading flag are already set.
        return Fader.instance.StartCoroutine(Fader.instance.Fade(Fader.fadeColor.a, 0f, time));
    }
    public static Coroutine FadeOut(float time)
    {
        Fader.instance.enabled = true;
        if (Fader._fading)
        {
            Fader.instance.StopAllCoroutines();
        }
        return Fader.instance.StartCoroutine(Fader.instance.Fade(Fader.fadeColor.a, 1f, time));
    }
    public static Coroutine FadeTo(float to, float time)
    {
        if (Fader._fading)
        {
            Fader.instance.StopAllCoroutines();
        }
        return Fader.instance.StartCoroutine(Fader.instance.Fade(Fader.fadeColor.a, to, time));
    }
    public static void Clear()
    {
        Fader.instance.StopAllCoroutines();
        Fader._fading = false;
        Fader.fadeColor.a = 0f;
        Fader.instance.enabled = false;
    }
    /// <summary>
    /// Jumps to full opacity at once, cancelling any running fade.
    /// </summary>
    public static void Maxxed()
    {
        Fader.instance.enabled = true;
        Fader.instance.StopAllCoroutines();
        Fader._fading = false;
        Fader.fadeColor.a = 1f;
    }
    private IEnumerator Fade(float sourceAlpha, float targetAlpha, float time)
    {
        Fader.instance.enabled = true;
        Fader._fading = true;
        Fader.fadeColor.a = sourceAlpha;
        yield return 1;
        // Real time keeps the fade running while Time.timeScale is 0.
        float startTime = Time.realtimeSinceStartup;
        while (Time.realtimeSinceStartup - startTime < time)
        {
            yield return 1;
            // Lerp clamps its factor, so a factor above 1 still yields targetAlpha; e.g. 1 to 0
            // over 2 s gives alpha 0.75 at 0.5 s. A time of 0 or less skips the loop.
            Fader.fadeColor.a = Mathf.Lerp(sourceAlpha, targetAlpha, (Time.realtimeSinceStartup - startTime) / time);
        }
        yield return 1;
        Fader.fadeColor.a = targetAlpha;
        Fader._fading = false;
        if (Fader.fadeColor.a == 0f)
        {
            Fader.instance.enabled = false;
        }
        yield break;
    }
}
