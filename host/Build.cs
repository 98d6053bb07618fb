// What the scene builders use to create a scene's objects in code, with the values an inspector
// would set: plain objects, Element2D layout elements, styles, and blank placeholder assets named
// as the game's code asks for them.
using System;
using System.Collections.Generic;
using UnityEngine;

public static class Build
{
    static readonly Dictionary<string, Texture2D> textures = new Dictionary<string, Texture2D>();
    static readonly Dictionary<string, AudioClip> clips = new Dictionary<string, AudioClip>();
    static Font defaultFont;

    /// <summary>Forgets the placeholder assets (a test's engine reset destroys them).</summary>
    public static void Reset() { textures.Clear(); clips.Clear(); defaultFont = null; }

    public static GameObject Object(string name, string tag = null, Transform parent = null)
    {
        GameObject go = new GameObject(name);
        if (tag != null) go.tag = tag;
        if (parent != null) go.transform.parent = parent;
        return go;
    }

    public static GameObject Object(string name, Vector3 position, string tag = null, Transform parent = null)
    {
        GameObject go = Object(name, tag, parent);
        go.transform.position = position;
        return go;
    }

    /// <summary>A blank placeholder texture, one per name.</summary>
    public static Texture2D Texture(string name, int width = 64, int height = 64)
    {
        Texture2D t;
        if (!textures.TryGetValue(name, out t) || t == null)
        {
            t = new Texture2D(width, height) { name = name };
            textures[name] = t;
        }
        return t;
    }

    /// <summary>A silent placeholder clip, one per name.</summary>
    public static AudioClip Clip(string name, float length = 1f)
    {
        AudioClip c;
        if (!clips.TryGetValue(name, out c) || c == null)
        {
            c = new AudioClip { name = name, length = length };
            clips[name] = c;
        }
        return c;
    }

    public static Font Font
    {
        get { return defaultFont ?? (defaultFont = new Font { name = "default", fontSize = 14 }); }
    }

    /// <summary>A layout element found by its identifier (Master2D registers the tagged ones).</summary>
    public static Element2D Element(string id, float x, float y, float width, float height, Texture image = null, string text = null)
    {
        GameObject go = Object("Element2D (" + id + ")", "Element2D");
        Element2D e = go.AddComponent<Element2D>();
        e._identifier = id;
        e._rect = new Rect(x, y, width, height);
        e.style = image != null ? StyleType.image : StyleType.label;
        e.content = new GUIContent(text ?? "", image);
        e.screenWidth = Screen.width;
        e.screenHeight = Screen.height;
        return e;
    }

    static int nextCell;

    /// <summary>Starts a new scene's layout at the top left.</summary>
    public static void NewLayout() { nextCell = 0; }

    /// <summary>
    /// Elements placed simply: cells of a 5 x 20 grid over the screen, taken in order through the
    /// scene, so no two elements overlap. Each gets a placeholder image of its own name.
    /// </summary>
    public static void Elements(params string[] ids)
    {
        float w = Screen.width / 5f, h = Screen.height / 20f;
        foreach (string id in ids)
        {
            int i = nextCell++;
            Element(id, (i % 5) * w + 2, (i / 5 % 20) * h + 2, w - 4, h - 4, Texture(id.ToLowerInvariant()));
        }
    }

    /// <summary>The GUIStyles every screen asks for by name, all with the default font.</summary>
    public static GUIStyles Styles(GameObject go)
    {
        GUIStyles styles = go.AddComponent<GUIStyles>();
        styles.defaultStyle = new GUIStyle { name = "default", font = Font };
        foreach (string name in new[] { "screen_title", "cent_white_16", "new_button_WB", "cent_white_22", "cent_white_12",
            "score_title", "right_drab_22", "loadingscreen", "left_yellow_22", "left_white_16", "left_drab_22",
            "helpscreen_title", "helpscreen_quit", "helpscreen_body", "cent_yellow_30", "cent_yellow_20", "cent_white_11",
            "cent_grey_22", "cent_drab_14", "button_blank", "achievement_title", "menu_entry", "stats_table", "border_1px" })
        {
            int size;
            if (!int.TryParse(name.Substring(name.LastIndexOf('_') + 1), out size)) size = 14;
            styles.styleDefinitions.Add(new GUIStyleDefinition { identifier = name, GUIstyle = new GUIStyle { name = name, font = Font, fontSize = size } });
        }
        return styles;
    }
}
