// Stand-in for the engine's immediate-mode GUI (GUI, GUILayout, GUIUtility): controls answer the
// queued input, and every control drawn during Repaint is recorded (text or texture, screen rect)
// so the host and tests can read the screen. Nothing is rasterized.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
    /// <summary>
    /// RunFrame sends OnGUI to the started behaviours that define it, ordered by the depth each
    /// left last frame, first for a Layout event, then for the queued input events, then for a
    /// Repaint. GUI state is reset before each call. Controls record themselves only during
    /// Repaint, through the offset, clip and matrix that scroll views and GUIUtility set, and
    /// GUILayout stacks rects by their estimated size.
    /// </summary>
    public enum ScaleMode { StretchToFill, ScaleAndCrop, ScaleToFit }

    /// <summary>One control drawn in the last frame: its kind, text, texture name and screen rect.</summary>
    public sealed class GUIRecord
    {
        public string kind, text, texture;
        public Rect rect;
        public override string ToString()
        {
            return string.Format("{0,-7} {1} [{2:0},{3:0} {4:0}x{5:0}]", kind,
                !string.IsNullOrEmpty(text) ? "\"" + text + "\"" : "<" + texture + ">", rect.x, rect.y, rect.width, rect.height);
        }
    }

    public static class GUI
    {
        public static Matrix4x4 matrix = Matrix4x4.identity;
        public static Color color = Color.white, contentColor = Color.white;
        public static bool enabled = true;
        public static int depth;
        static GUISkin currentSkin;
        internal static Vector2 offset;
        // What a scroll view shows: its visible rect (before GUI.matrix); what lies outside is clipped.
        static readonly Rect Everything = Rect.MinMaxRect(-1e9f, -1e9f, 1e9f, 1e9f);
        static Rect clip = Everything;
        static readonly Stack<KeyValuePair<Vector2, Rect>> views = new Stack<KeyValuePair<Vector2, Rect>>();
        internal static readonly List<GUIRecord> records = new List<GUIRecord>();
        static List<GUIRecord> drawing = new List<GUIRecord>();
        static readonly Dictionary<MonoBehaviour, int> depths = new Dictionary<MonoBehaviour, int>();
        static string nextControlName, focused;
        static int controlCount;

        public static GUISkin skin
        {
            get { return currentSkin ?? (currentSkin = GUISkin.Default); }
            set { currentSkin = value; }
        }

        internal static void RunFrame()
        {
            List<MonoBehaviour> list = new List<MonoBehaviour>();
            foreach (MonoBehaviour mb in Engine.Behaviours()) if (mb.started && HasGUI(mb)) list.Add(mb);
            List<MonoBehaviour> ordered = new List<MonoBehaviour>(list);
            ordered.Sort((a, b) => Depth(b).CompareTo(Depth(a)) != 0 ? Depth(b).CompareTo(Depth(a)) : list.IndexOf(a).CompareTo(list.IndexOf(b)));
            List<Event> events = new List<Event>();
            // Layout goes to every OnGUI here, whatever useGUILayout says, while Unity skips
            // Layout events for a behaviour that sets it to false.
            events.Add(new Event { type = EventType.Layout, screenPosition = Input.guiMouse });
            events.AddRange(Input.events);
            events.Add(new Event { type = EventType.Repaint, screenPosition = Input.guiMouse });
            drawing = new List<GUIRecord>();
            foreach (Event e in events)
            {
                EventType original = e.type;
                foreach (MonoBehaviour mb in ordered)
                {
                    if (mb.destroyed || !mb.enabled || !mb.gameObject.active) continue;
                    if (e.type == EventType.Used && original != EventType.Repaint && original != EventType.Layout) break;
                    Event.current = e;
                    BeginScript(mb);
                    Engine.Send(mb, "OnGUI");
                    depths[mb] = depth;
                }
            }
            Event.current = null;
            records.Clear();
            records.AddRange(drawing);
        }

        static int Depth(MonoBehaviour mb) { int d; return depths.TryGetValue(mb, out d) ? d : 0; }
        static readonly Dictionary<Type, bool> guiTypes = new Dictionary<Type, bool>();
        static bool HasGUI(MonoBehaviour mb)
        {
            bool has;
            Type t = mb.GetType();
            if (!guiTypes.TryGetValue(t, out has))
            {
                for (Type b = t; b != typeof(MonoBehaviour) && !has; b = b.BaseType)
                    has = b.GetMethod("OnGUI", System.Reflection.BindingFlags.Instance | System.Reflection.BindingFlags.Public | System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.DeclaredOnly) != null;
                guiTypes[t] = has;
            }
            return has;
        }

        static void BeginScript(MonoBehaviour mb)
        {
            matrix = Matrix4x4.identity;
            color = contentColor = Color.white;
            enabled = true;
            currentSkin = null;
            depth = Depth(mb);
            offset = Vector2.zero;
            clip = Everything;
            views.Clear();
            controlCount = 0;
            GUILayout.Begin();
        }

        internal static void Reset()
        {
            matrix = Matrix4x4.identity; color = contentColor = Color.white; enabled = true; depth = 0;
            currentSkin = null; offset = Vector2.zero; clip = Everything; views.Clear(); nextControlName = focused = null; Event.current = null;
        }

        static bool Repainting { get { return Event.current != null && Event.current.type == EventType.Repaint; } }

        internal static void Record(string kind, Rect r, GUIContent content)
        {
            if (!Repainting) return;
            Rect local = Visible(r);
            if (local.width <= 0f || local.height <= 0f) return;
            Vector3 a = matrix.MultiplyPoint3x4(new Vector3(local.xMin, local.yMin, 0f));
            Vector3 b = matrix.MultiplyPoint3x4(new Vector3(local.xMax, local.yMax, 0f));
            drawing.Add(new GUIRecord
            {
                kind = kind,
                text = content == null ? null : content.text,
                texture = content == null || content.image == null ? null : content.image.name,
                rect = Rect.MinMaxRect(Math.Min(a.x, b.x), Math.Min(a.y, b.y), Math.Max(a.x, b.x), Math.Max(a.y, b.y))
            });
        }

        /// <summary>The part of a rect, placed at the current offset, that the current clip shows.</summary>
        static Rect Visible(Rect r)
        {
            return Rect.MinMaxRect(Math.Max(r.xMin + offset.x, clip.xMin), Math.Max(r.yMin + offset.y, clip.yMin),
                Math.Min(r.xMax + offset.x, clip.xMax), Math.Min(r.yMax + offset.y, clip.yMax));
        }

        static bool Hit(Rect r, EventType type)
        {
            Event e = Event.current;
            return e != null && enabled && e.type == type && r.Contains(e.mousePosition);
        }

        public static void Label(Rect r, string text, GUIStyle style) { Label(r, new GUIContent(text), style); }
        public static void Label(Rect r, Texture image, GUIStyle style) { Label(r, new GUIContent(image), style); }
        public static void Label(Rect r, GUIContent content, GUIStyle style) { Record("label", r, content); }

        public static void Box(Rect r, GUIContent content) { Box(r, content, skin.box); }
        public static void Box(Rect r, string text, GUIStyle style) { Box(r, new GUIContent(text), style); }
        public static void Box(Rect r, GUIContent content, GUIStyle style) { Record("box", r, content); }

        public static bool Button(Rect r, string text, GUIStyle style) { return Button(r, new GUIContent(text), style); }
        public static bool Button(Rect r, GUIContent content, GUIStyle style)
        {
            Record("button", r, content);
            // This is true on any mouse-up inside the rect, even if the press began elsewhere;
            // Unity returns true only when the press also started on this button.
            if (!Hit(r, EventType.MouseUp)) return false;
            Event.current.Use();
            return true;
        }

        public static bool RepeatButton(Rect r, string text, GUIStyle style) { return RepeatButton(r, new GUIContent(text), style); }
        public static bool RepeatButton(Rect r, GUIContent content, GUIStyle style)
        {
            Record("button", r, content);
            return enabled && Input.GetMouseButton(0) && Event.current != null && r.Contains(Event.current.mousePosition)
                && (Event.current.type == EventType.Repaint || Event.current.type == EventType.MouseDown);
        }

        public static string TextField(Rect r, string text, GUIStyle style) { return TextField(r, text, -1, style); }
        /// <summary>
        /// Typed characters are only appended, and Backspace only drops the last one; there is no
        /// caret, selection, arrow-key movement or clipboard as in Unity's text field.
        /// </summary>
        public static string TextField(Rect r, string text, int maxLength, GUIStyle style)
        {
            string name = nextControlName ?? "field" + controlCount;
            nextControlName = null;
            controlCount++;
            Record("field", r, new GUIContent(text ?? ""));
            Event e = Event.current;
            if (e == null || !enabled) return text;
            if (e.type == EventType.MouseDown)
            {
                if (r.Contains(e.mousePosition)) { focused = name; e.Use(); }
                else if (focused == name) focused = null;
            }
            else if (e.type == EventType.KeyDown && focused == name)
            {
                if (e.keyCode == KeyCode.Backspace) { if (!string.IsNullOrEmpty(text)) text = text.Substring(0, text.Length - 1); }
                else if (e.character >= ' ' && (maxLength < 0 || (text ?? "").Length < maxLength)) text = (text ?? "") + e.character;
                else return text;
                e.Use();
            }
            return text;
        }

        public static void SetNextControlName(string name) { nextControlName = name; }
        public static string GetNameOfFocusedControl() { return focused ?? ""; }

        public static void DrawTexture(Rect r, Texture image) { DrawTexture(r, image, ScaleMode.StretchToFill, true, 0f); }
        public static void DrawTexture(Rect r, Texture image, ScaleMode mode) { DrawTexture(r, image, mode, true, 0f); }
        public static void DrawTexture(Rect r, Texture image, ScaleMode mode, bool alphaBlend, float imageAspect)
        {
            if (image == null) { Debug.LogError("GUI.DrawTexture: texture is null"); return; }
            Record("image", r, new GUIContent(image));
        }

        public static Vector2 BeginScrollView(Rect position, Vector2 scroll, Rect view)
        {
            views.Push(new KeyValuePair<Vector2, Rect>(offset, clip));
            Event e = Event.current;
            if (e != null && e.type == EventType.ScrollWheel && position.Contains(e.mousePosition))
            {
                // Only the vertical position moves, by delta.y times 20; Unity also scrolls
                // horizontally by delta.x.
                scroll.y = Mathf.Clamp(scroll.y + e.delta.y * 20f, 0f, Math.Max(0f, view.height - position.height));
                e.Use();
            }
            clip = Visible(position);
            offset += new Vector2(position.x - scroll.x - view.x, position.y - scroll.y - view.y);
            return scroll;
        }
        /// <summary>
        /// The scrollbar styles are ignored and no scrollbars are drawn, unlike Unity.
        /// </summary>
        public static Vector2 BeginScrollView(Rect position, Vector2 scroll, Rect view, GUIStyle horizontalScrollbar, GUIStyle verticalScrollbar) { return BeginScrollView(position, scroll, view); }
        public static void EndScrollView()
        {
            if (views.Count == 0) return;
            KeyValuePair<Vector2, Rect> outer = views.Pop();
            offset = outer.Key;
            clip = outer.Value;
        }

        public static float HorizontalSlider(Rect r, float value, float left, float right)
        {
            Record("slider", r, new GUIContent(value.ToString("0.##")));
            Event e = Event.current;
            // The value follows the mouse only while it is inside the rect; Unity keeps tracking a
            // dragged slider once the mouse leaves it.
            if (e == null || !enabled || (e.type != EventType.MouseDown && e.type != EventType.MouseDrag) || !r.Contains(e.mousePosition)) return value;
            e.Use();
            return left + (right - left) * Mathf.Clamp01((e.mousePosition.x - r.x) / r.width);
        }
    }

    public sealed class GUILayoutOption
    {
        internal float width = -1f, height = -1f;
    }

    public static class GUILayout
    {
        static Vector2 cursor;
        static readonly Stack<bool> horizontal = new Stack<bool>();
        static float rowHeight;

        internal static void Begin() { cursor = Vector2.zero; horizontal.Clear(); rowHeight = 0f; }

        static Rect Next(GUIContent content, GUIStyle style, GUILayoutOption[] options)
        {
            Vector2 size = (style ?? GUI.skin.label).CalcSize(content);
            foreach (GUILayoutOption o in options)
            {
                if (o.width >= 0f) size.x = o.width;
                if (o.height >= 0f) size.y = o.height;
            }
            Rect r = new Rect(cursor.x, cursor.y, size.x, size.y);
            if (horizontal.Count > 0 && horizontal.Peek()) { cursor.x += size.x; rowHeight = Math.Max(rowHeight, size.y); }
            else cursor.y += size.y;
            return r;
        }

        public static GUILayoutOption Width(float w) { return new GUILayoutOption { width = w }; }

        public static void BeginHorizontal(params GUILayoutOption[] options) { horizontal.Push(true); rowHeight = 0f; }
        public static void EndHorizontal()
        {
            if (horizontal.Count > 0) horizontal.Pop();
            cursor = new Vector2(0f, cursor.y + rowHeight);
            rowHeight = 0f;
        }

        public static void Label(string text, params GUILayoutOption[] options) { Label(new GUIContent(text), GUI.skin.label, options); }
        public static void Label(GUIContent content, GUIStyle style, params GUILayoutOption[] options) { GUI.Label(Next(content, style, options), content, style); }
        public static void Box(string text, params GUILayoutOption[] options) { Box(new GUIContent(text), GUI.skin.box, options); }
        public static void Box(GUIContent content, GUIStyle style, params GUILayoutOption[] options) { GUI.Box(Next(content, style, options), content, style); }
        public static bool Button(string text, params GUILayoutOption[] options) { return Button(new GUIContent(text), GUI.skin.button, options); }
        public static bool Button(GUIContent content, GUIStyle style, params GUILayoutOption[] options) { return GUI.Button(Next(content, style, options), content, style); }
        public static float HorizontalSlider(float value, float left, float right, params GUILayoutOption[] options)
        {
            return GUI.HorizontalSlider(Next(new GUIContent("0000000000"), GUI.skin.label, options), value, left, right);
        }
    }

    public static class GUIUtility
    {
        public static void ScaleAroundPivot(Vector2 scale, Vector2 pivot)
        {
            Vector3 p = new Vector3(pivot.x + GUI.offset.x, pivot.y + GUI.offset.y, 0f);
            GUI.matrix = GUI.matrix * Matrix4x4.TRS(p, Quaternion.identity, Vector3.one)
                * Matrix4x4.Scale(new Vector3(scale.x, scale.y, 1f)) * Matrix4x4.TRS(-p, Quaternion.identity, Vector3.one);
        }
        public static void RotateAroundPivot(float angle, Vector2 pivot)
        {
            Vector3 p = new Vector3(pivot.x + GUI.offset.x, pivot.y + GUI.offset.y, 0f);
            GUI.matrix = GUI.matrix * Matrix4x4.TRS(p, Quaternion.AngleAxis(angle, Vector3.forward), Vector3.one)
                * Matrix4x4.TRS(-p, Quaternion.identity, Vector3.one);
        }
    }
}
