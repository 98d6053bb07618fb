// Stand-in for the engine's GUI styling types (GUIStyle, GUISkin, GUIContent, RectOffset, Font):
// they keep their settings; CalcSize estimates text size from the font size.
using System;

namespace UnityEngine
{
    /// <summary>
    /// GUIStyle keeps its settings, its copy constructor gives the copy its own state and offset
    /// objects, and GUISkin builds one named style per built-in slot. TextAnchor has four of
    /// Unity's nine anchors, and the numbers behind MiddleLeft, MiddleCenter and LowerRight differ
    /// from Unity's.
    /// </summary>
    public enum TextAnchor { UpperLeft, MiddleLeft, MiddleCenter, LowerRight }
    public enum FontStyle { Normal }
    public enum ImagePosition { ImageLeft }
    public enum TextClipping { Overflow }

    [Serializable]
    public class GUIContent
    {
        public string text = "";
        public Texture image;

        public GUIContent() { }
        public GUIContent(string text) { this.text = text; }
        public GUIContent(Texture image) { this.image = image; }
        public GUIContent(string text, Texture image) { this.text = text; this.image = image; }

        public static GUIContent none { get { return new GUIContent(""); } }
    }

    [Serializable]
    public class RectOffset
    {
        public int left, right, top, bottom;

        public RectOffset() { }
        public RectOffset(int left, int right, int top, int bottom) { this.left = left; this.right = right; this.top = top; this.bottom = bottom; }

        public int horizontal { get { return left + right; } }
        public int vertical { get { return top + bottom; } }
    }

    [Serializable]
    public class GUIStyleState
    {
        public Texture2D background;
        public Color textColor = Color.black;
    }

    [Serializable]
    public class GUIStyle
    {
        public string name = "";
        public GUIStyleState normal = new GUIStyleState(), hover = new GUIStyleState(), active = new GUIStyleState(), focused = new GUIStyleState();
        public GUIStyleState onNormal = new GUIStyleState(), onHover = new GUIStyleState(), onActive = new GUIStyleState(), onFocused = new GUIStyleState();
        public RectOffset border = new RectOffset(), padding = new RectOffset(), margin = new RectOffset(), overflow = new RectOffset();
        public Font font;
        public int fontSize;
        public FontStyle fontStyle;
        public TextAnchor alignment;
        public bool wordWrap, richText, stretchWidth = true, stretchHeight;
        public TextClipping clipping;
        public ImagePosition imagePosition;
        public Vector2 contentOffset;
        public float fixedWidth, fixedHeight;

        public GUIStyle() { }
        public GUIStyle(GUIStyle other)
        {
            if (other == null) return;
            name = other.name; font = other.font; fontSize = other.fontSize; fontStyle = other.fontStyle; alignment = other.alignment;
            wordWrap = other.wordWrap; richText = other.richText; stretchWidth = other.stretchWidth; stretchHeight = other.stretchHeight;
            clipping = other.clipping; imagePosition = other.imagePosition; contentOffset = other.contentOffset;
            fixedWidth = other.fixedWidth; fixedHeight = other.fixedHeight;
            normal = Copy(other.normal); hover = Copy(other.hover); active = Copy(other.active); focused = Copy(other.focused);
            onNormal = Copy(other.onNormal); onHover = Copy(other.onHover); onActive = Copy(other.onActive); onFocused = Copy(other.onFocused);
            border = Copy(other.border); padding = Copy(other.padding); margin = Copy(other.margin); overflow = Copy(other.overflow);
        }
        static GUIStyleState Copy(GUIStyleState s) { return new GUIStyleState { background = s.background, textColor = s.textColor }; }
        static RectOffset Copy(RectOffset o) { return new RectOffset(o.left, o.right, o.top, o.bottom); }

        public static GUIStyle none { get { return new GUIStyle { name = "none" }; } }
        public float lineHeight { get { return Mathf.Round(EffectiveSize * 1.2f); } }
        int EffectiveSize { get { return fontSize > 0 ? fontSize : font != null && font.fontSize > 0 ? font.fontSize : 13; } }

        /// <summary>An estimate: each character is half the font size wide, each line 1.2 times its height.</summary>
        public Vector2 CalcSize(GUIContent content)
        {
            Vector2 size = Vector2.zero;
            if (content != null && !string.IsNullOrEmpty(content.text))
            {
                string[] lines = content.text.Split('\n');
                int longest = 0;
                foreach (string l in lines) longest = Math.Max(longest, l.Length);
                size = new Vector2(longest * EffectiveSize * 0.5f, lines.Length * lineHeight);
            }
            if (content != null && content.image != null)
                size = new Vector2(size.x + content.image.width, Math.Max(size.y, content.image.height));
            size += new Vector2(padding.horizontal, padding.vertical);
            if (fixedWidth > 0f) size.x = fixedWidth;
            if (fixedHeight > 0f) size.y = fixedHeight;
            return size;
        }
        /// <summary>
        /// This only records a label rect and ignores the state flags; Unity's GUIStyle.Draw
        /// renders the style's background and content.
        /// </summary>
        public void Draw(Rect position, GUIContent content, bool isHover, bool isActive, bool on, bool hasKeyboardFocus) { GUI.Record("label", position, content); }

        public override string ToString() { return "GUIStyle '" + name + "'"; }
    }

    public class GUISkin : ScriptableObject
    {
        public GUIStyle box = new GUIStyle { name = "box" }, button = new GUIStyle { name = "button" }, label = new GUIStyle { name = "label" };
        public GUIStyle textField = new GUIStyle { name = "textfield" }, textArea = new GUIStyle { name = "textarea" }, toggle = new GUIStyle { name = "toggle" };
        public GUIStyle window = new GUIStyle { name = "window" }, horizontalSlider = new GUIStyle { name = "horizontalslider" }, verticalSlider = new GUIStyle { name = "verticalslider" };
        public GUIStyle horizontalSliderThumb = new GUIStyle { name = "horizontalsliderthumb" }, horizontalScrollbar = new GUIStyle { name = "horizontalscrollbar" }, verticalScrollbar = new GUIStyle { name = "verticalscrollbar" };
        public GUIStyle verticalScrollbarThumb = new GUIStyle { name = "verticalscrollbarthumb" }, verticalScrollbarUpButton = new GUIStyle { name = "verticalscrollbarupbutton" }, verticalScrollbarDownButton = new GUIStyle { name = "verticalscrollbardownbutton" };
        public GUIStyle[] customStyles = new GUIStyle[0];

        static GUISkin builtin;
        internal static GUISkin Default { get { return builtin ?? (builtin = new GUISkin { name = "Default" }); } }

        public GUIStyle FindStyle(string styleName)
        {
            // verticalScrollbarThumb and the two scrollbar buttons are not searched, so FindStyle
            // gives null for their names, while Unity's finds every built-in style.
            foreach (GUIStyle s in new[] { box, button, label, textField, textArea, toggle, window, horizontalSlider, verticalSlider, horizontalSliderThumb, horizontalScrollbar, verticalScrollbar })
                if (string.Equals(s.name, styleName, StringComparison.OrdinalIgnoreCase)) return s;
            foreach (GUIStyle s in customStyles)
                if (s != null && string.Equals(s.name, styleName, StringComparison.OrdinalIgnoreCase)) return s;
            return null;
        }
    }

    public class Font : Object
    {
        /// <summary>The size the font was imported at (0: the default).</summary>
        public int fontSize;
    }
}
