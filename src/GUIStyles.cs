/*
 * Looks up a GUIStyle by string key in an inspector-filled list, through a static method that
 * reads the first instance to awake. Any later instance destroys its own component in Awake. A
 * font passed in is written onto the stored style itself, so later callers see it even when they
 * pass no font.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

[Serializable]
public class GUIStyleDefinition
{
    public string identifier;
    public GUIStyle GUIstyle;
}


public class GUIStyles : MonoBehaviour
{
    static GUIStyles instance;

    public List<GUIStyleDefinition> styleDefinitions;

    // Use this for initialization
    void Awake()
    {
        if (instance != null)
        {
            Destroy(this);
            return;
        }
        instance = this;
    }

    public GUIStyle defaultStyle;
    public static GUIStyle GetStyle(string identifier, Font font)
    {
        foreach (GUIStyleDefinition style in instance.styleDefinitions)
        {
            if (style.identifier == identifier)
            {
                if (font != null)
                {
                    style.GUIstyle.font = font;
                }
                return style.GUIstyle;
            }
        }

        // An unknown key is only logged, not thrown. It falls back to defaultStyle, which also
        // takes the font.
        Debug.Log("GUIStyle with name '" + identifier + "' does not exist!");

        if (font != null)
        {
            instance.defaultStyle.font = font;
        }

        return instance.defaultStyle;
    }

}
