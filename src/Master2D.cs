/*
 * Keeps a play-time registry of Element2D objects keyed by identifier, and offers static helpers
 * that draw or measure an element given only that key. Awake records the screen size and keeps any
 * earlier master as a backup that OnDisable restores. In play mode it first calls CheckPersistence
 * on every tagged element, then fills the map, and finally lays elements out. Each drawing helper
 * saves GUI.matrix, applies the element's own matrix, draws, and restores the old matrix.
 * Editor-only properties instead find the master by tag on every call, and they throw while
 * playing.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

// This is a helper script to manage different gui elements.
// Get an instance because of global variables etc.
[ExecuteInEditMode]
public class Master2D : MonoBehaviour
{
    // Editor graphical help for manipulators
    public GUIStyle editorManipulatorStyle;
    public GUIStyle editorSimpleBorderStyle;
    public GUIStyle editorLineStyle;
    public Texture2D editorAnchorIcon;
    public Texture2D editorPivotIcon;
    public Color editorAnchorColor;
    public Color editorPivotColor;
    public bool hideAllElements;

    public GUISkin gameSkin;

    /// <summary>
    /// When set, buttons drawn through ButtonWithStyle and RepeatButtonWithStyle are painted in
    /// hover state wherever the mouse is.
    /// </summary>
    public static bool highlight;
    /// <summary>
    /// When set, those buttons never report clicks and ignore the real mouse for hover, though
    /// highlight can still force hover.
    /// </summary>
    public static bool disableMouse;

    Element2D editorSelection;

    /// <summary>
    /// Screen size last handled. Update compares against it, and OnResolutionChanged passes it to
    /// elements before refreshing it.
    /// </summary>
    [HideInInspector]
    public int currentWidth;
    [HideInInspector]
    public int currentHeight;

    /// <summary>
    /// Play-time master used by every static runtime helper. It is set in Awake, so those helpers
    /// need a Master2D to have awoken first.
    /// </summary>
    static Master2D instance = null;

    /// <summary>
    /// Looks the master up by the Master2D tag on every call rather than caching it. Outside edit
    /// mode it throws.
    /// </summary>
    public static Master2D getMasterInEditor
    {
        get
        {
            if (!Application.isPlaying)
            {
                Master2D master2d = GameObject.FindWithTag("Master2D").GetComponent<Master2D>();
                if (master2d == null)
                {
                    throw new Exception("A Master2D object is required to use Element2D objects!");
                }
                return master2d;
            }
            else
            {
                throw new Exception("getMasterInEditor requires editor mode!");
            }
        }
    }

    /// <summary>
    /// This and the static editor properties below all go through getMasterInEditor, so each one
    /// throws while the game is playing.
    /// </summary>
    public static bool hide
    {
        set
        {
            getMasterInEditor.hideAllElements = value;
        }
        get
        {
            return getMasterInEditor.hideAllElements;
        }
    }

    public static Element2D selection
    {
        set
        {
            getMasterInEditor.editorSelection = value;
        }
        get
        {
            return getMasterInEditor.editorSelection;
        }
    }
    public static GUIStyle manipulatorStyle
    {
        get
        {
            return getMasterInEditor.editorManipulatorStyle;
        }
    }
    public static GUIStyle borderStyle
    {
        get
        {
            return getMasterInEditor.editorSimpleBorderStyle;
        }
    }
    public static GUIStyle lineStyle
    {
        get
        {
            return getMasterInEditor.editorLineStyle;
        }
    }
    public static Texture2D anchorIcon
    {
        get
        {
            return getMasterInEditor.editorAnchorIcon;
        }
    }
    public static Color anchorColor
    {
        get
        {
            return getMasterInEditor.editorAnchorColor;
        }
    }
    public static Texture2D pivotIcon
    {
        get
        {
            return getMasterInEditor.editorPivotIcon;
        }
    }
    public static Color pivotColor
    {
        get
        {
            return getMasterInEditor.editorPivotColor;
        }
    }

    /// <summary>
    /// Scans every object tagged Element2D for the smallest depth, skipping tagged objects without
    /// the script. With depths 5, 2 and 9 it returns 2. With no elements, or none below 1000, it
    /// returns 1000.
    /// </summary>
    public static int GetMinimumDepth()
    {
        int minDepth = 1000;
        GameObject[] elements = GameObject.FindGameObjectsWithTag("Element2D");
        foreach (GameObject go in elements)
        {
            Element2D e2d = go.GetComponent<Element2D>();
            if (e2d && e2d.depth < minDepth)
            {
                minDepth = e2d.depth;
            }
        }
        return minDepth;
    }

    /// <summary>
    /// Identifier-to-element map rebuilt in each Awake. It is filled only in play mode, so runtime
    /// lookups find nothing in the editor.
    /// </summary>
    Dictionary<string, Element2D> namesToElement;

    /// <summary>
    /// Components that are sent an OnResolutionChanged message after root elements are re-laid out.
    /// List semantics apply: a component added twice is messaged twice, and Remove drops one entry.
    /// </summary>
    List<Component> subscribed = new List<Component>();

    /// <summary>
    /// Orders clicked elements in SelectionChanged; the first one after sorting becomes the
    /// selection.
    /// </summary>
    ElementSorter elementSorter = new ElementSorter();


    // Use this for initialization
    void Awake()
    {
        currentWidth = Screen.width;
        currentHeight = Screen.height;

        // An already active master is kept as backup and becomes instance again when this one is
        // disabled.
        if (instance)
        {
            backupMaster2D = instance;
        }

        instance = this;
        namesToElement = new Dictionary<string, Element2D>();

        if (Application.isPlaying)
        {
            // The first pass calls CheckPersistence on every element before the second pass reads
            // persistent to settle duplicate identifiers.
            GameObject[] elements = GameObject.FindGameObjectsWithTag("Element2D");
            foreach (GameObject go in elements)
            {
                Element2D e2d = go.GetComponent<Element2D>();
                if (e2d == null)
                {
                    Debug.LogWarning(go.name + " has Element2D tag but no Element2D script");
                    continue;
                }

                e2d.CheckPersistence();
            }
            foreach (GameObject go in elements)
            {
                Element2D e2d = go.GetComponent<Element2D>();
                if (e2d == null)
                {
                    continue;
                }

                // A repeated identifier is allowed only when the later element is persistent. That
                // object is destroyed, and the first one found keeps the name. A non-persistent
                // duplicate makes Awake throw.
                if (namesToElement.ContainsKey(e2d.identifier))
                {
                    if (e2d.persistent)
                    {
                        GameObject.Destroy(e2d.gameObject);
                    }
                    else
                    {
                        throw new Exception("Duplicate identifier '" + e2d.identifier + "' detected");
                    }
                }
                else
                {
                    namesToElement.Add(e2d.identifier, e2d);
                }
            }
        }

        // Initial layout uses the current screen size stored at the top of Awake, in both play and
        // edit mode.
        OnResolutionChanged();
    }

    /// <summary>
    /// Both calls read instance, so they need a master that has already awoken.
    /// </summary>
    public static void SubscribeToResolutionUpdates(Component go)
    {
        instance.subscribed.Add(go);
    }
    public static void UnsubscribeFromResolutionUpdates(Component go)
    {
        instance.subscribed.Remove(go);
    }

    Master2D backupMaster2D = null;

    /// <summary>
    /// Gives the static instance back to the master that was active before this one awoke, or to
    /// null if there was none.
    /// </summary>
    void OnDisable()
    {
        instance = backupMaster2D;
    }


    /// <summary>
    /// A few utility functions to help access some elements
    /// </summary>
    public static int GetColumnCount(string identifier)
    {
        // Every identifier-based helper here resolves through GetElement, so an unknown identifier
        // throws instead of returning a default.
        Element2D element = instance.GetElement(identifier);
        return element.tableSettings.columns;
    }
    public static int GetRowCount(string identifier)
    {
        Element2D element = instance.GetElement(identifier);
        return element.tableSettings.rows;
    }
    public static Rect Rectangle(string identifier)
    {
        return instance.GetElement(identifier).rect;
    }
    public static Rect Rectangle(string identifier, int column, int row)
    {
        Element2D element = instance.GetElement(identifier);
        // Column and row are clamped inside TableSettings.GetRect before the cell is mapped into
        // the element rect.
        return element.tableSettings.GetRect(element.rect, column, row);
    }
    public static Rect RectangleRow(string identifier, int row)
    {
        Element2D element = instance.GetElement(identifier);
        return element.tableSettings.GetRectRow(element.rect, row);
    }
    public static Rect RectangleColumn(string identifier, int col)
    {
        Element2D element = instance.GetElement(identifier);
        return element.tableSettings.GetRectColumn(element.rect, col);
    }

    /// <summary>
    /// Covers every cell from (cola, rowa) to (colb, rowb) inclusive, taking its origin from the
    /// first cell and its far edges from the second. Reversed bounds are put in ascending order
    /// first.
    /// </summary>
    public static Rect RectangleStretch(string identifier, int rowa, int rowb, int cola, int colb)
    {
        if (rowa > rowb)
        {
            // Swap done with arithmetic and no temporary. With rowa 3 and rowb 1, rowa becomes 4,
            // then rowb becomes 3, then rowa becomes 1.
            rowa = rowa + rowb;
            rowb = rowa - rowb;
            rowa = rowa - rowb;
        }

        if (cola > colb)
        {
            cola = cola + colb;
            colb = cola - colb;
            cola = cola - colb;
        }

        Element2D element = instance.GetElement(identifier);

        Rect rect0 = element.tableSettings.GetRect(element.rect, cola, rowa);
        Rect rect1 = element.tableSettings.GetRect(element.rect, colb, rowb);

        // Setting xMax and yMax keeps rect0's x and y and widens it. The shrinkCellPixels inset of
        // the two corner cells remains at the outer edges.
        rect0.xMax = rect1.xMax;
        rect0.yMax = rect1.yMax;

        return rect0;
    }

    public static void SetRectangle(string identifier, Rect r)
    {
        instance.GetElement(identifier).rect = r;
    }
    public static Rect ScaledRectangle(string identifier, Vector2 scale)
    {
        Element2D element = instance.GetElement(identifier);
        return element.aspectSettings.ScaleAroundAnchor(element.rect, scale);
    }
    /// <summary>
    /// Grows the element rect so the content fits. The content size plus the style's borders is
    /// divided by the rect size, and each axis factor is at least 1, so the rect never shrinks. For
    /// example, content 150 wide with borders 5 and 5 in a 100-wide rect gives an x scale of 1.6,
    /// applied through aspectSettings.ScaleAroundAnchor.
    /// </summary>
    public static Rect ScaledRectangle(string identifier, GUIStyle s, GUIContent c)
    {
        Element2D element = instance.GetElement(identifier);

        Rect r = element.rect;
        Vector2 org = s.CalcSize(c);
        org.x = org.x + s.border.left + s.border.right;
        org.y = org.y + s.border.top + s.border.bottom;
        Vector2 scale = new Vector2(Mathf.Max(1.0f, org.x / r.width), Mathf.Max(1.0f, org.y / r.height));
        return element.aspectSettings.ScaleAroundAnchor(r, scale);
    }



    public static GUIContent Content(string identifier)
    {
        return instance.GetElement(identifier).content;
    }

    public static void ApplyGUIMatrix(string identifier)
    {
        instance.GetElement(identifier).SetGUIMatrix();
    }

    public static void ApplyGUIMatrix(string identifier, float scaleOnHover, float scaleTime)
    {
        instance.GetElement(identifier).SetGUIMatrix(scaleOnHover, scaleTime);
    }

    // Core function to get style from master->element
    static GUIStyle StyleImpl(Master2D src, Element2D elem)
    {
        // Name convention: Each element must have at least some arbitrary default style in style list
        GUIStyle style = null;
        // gameSkin wins when set; a null gameSkin falls back to the skin currently in GUI.skin.
        GUISkin skin = src.gameSkin ?? GUI.skin;

        // The identifier type asks the skin for a custom style named exactly like the element's
        // identifier, and throws when the skin has none.
        if (elem.style == StyleType.identifier)
        {
            style = skin.FindStyle(elem.identifier);
            if (style == null)
            {
                throw new Exception("element '" + elem.name + "' uses style type 'identifier', but the master does not have a style defined for " + elem.identifier);
            }
        }
        else if (elem.style == StyleType.none)
        {
            style = GUIStyle.none;
        }
        else
        {
            // Other StyleType values map to the skin's built-in styles. A value not listed leaves
            // style null, which Button, RepeatButton and Box answer with default skin styles.
            switch (elem.style)
            {
                case StyleType.button: style = skin.button; break;
                case StyleType.box: style = skin.box; break;
                case StyleType.label: style = skin.label; break;
                case StyleType.textField: style = skin.textField; break;
                case StyleType.textArea: style = skin.textArea; break;
                case StyleType.toggle: style = skin.toggle; break;
            }
        }

        return style;
    }

    /// <summary>
    /// Editor-time version that resolves against the skin of the master found by tag.
    /// </summary>
    public static GUIStyle StyleEditor(Element2D elem)
    {
        return StyleImpl(getMasterInEditor, elem);
    }

    // Public version that is used while executing game
    public static GUIStyle Style(string identifier)
    {
        Element2D e = instance.GetElement(identifier);
        return StyleImpl(instance, e);
    }

    /// <summary>
    /// Returns the cell style pre-blended by TableSettings. styleBlend is indexed directly with no
    /// clamping, unlike the rect helpers.
    /// </summary>
    public static GUIStyle Style(string identifier, int column, int row)
    {
        Element2D e = instance.GetElement(identifier);
        return e.tableSettings.GetSyle(column, row);
    }

    /// <summary>
    /// Reads the static instance's map whatever object it is called on. An unknown key throws, so
    /// HasElement2D is the check that does not throw.
    /// </summary>
    Element2D GetElement(string identifier)
    {
        Element2D value;
        if (!instance.namesToElement.TryGetValue(identifier, out value))
        {
            throw new Exception("GUI Element '" + identifier + "' not found");
        }
        return value;
    }

    public static bool HasElement2D(string identifier)
    {
        return instance.namesToElement.ContainsKey(identifier);
    }

    public static Element2D GetElement2D(string identifier)
    {
        return instance.GetElement(identifier);
    }

    public static bool Button(string identifier)
    {
        // Passing -1 for scale and time selects the plain element matrix in the full overload
        // below.
        return Button(identifier, -1, -1);
    }

    public static bool Button(string identifier, float scale, float time)
    {
        Element2D element = instance.GetElement(identifier);
        return Button(identifier, StyleImpl(instance, element), element.content, scale, time);
    }

    public static bool Button(string identifier, GUIStyle style, float scale, float time)
    {
        Element2D element = instance.GetElement(identifier);
        return Button(identifier, style, element.content, scale, time);
    }

    public static bool Button(string identifier, GUIContent content, float scale, float time)
    {
        Element2D element = instance.GetElement(identifier);
        return Button(identifier, StyleImpl(instance, element), content, scale, time);
    }

    /// <summary>
    /// The overload every other Button overload ends in; it looks the element up again. The element
    /// rect serves as both the drawing and the click area, and GUI.matrix is restored afterwards so
    /// later GUI calls are not affected.
    /// </summary>
    public static bool Button(string identifier, GUIStyle style, GUIContent content, float scale, float time)
    {
        Element2D element = instance.GetElement(identifier);
        Matrix4x4 old = GUI.matrix;
        // Hover scaling is used only when scale and time are both positive; zero or a negative
        // value for either gives the plain matrix.
        if (scale > 0 && time > 0)
        {
            element.SetGUIMatrix(scale, time);
        }
        else
        {
            element.SetGUIMatrix();
        }
        bool retVal;
        if (style != null)
        {
            retVal = ButtonWithStyle(element.rect, element.rect, style, content, highlight);
        }
        else
        {
            retVal = ButtonWithStyle(element.rect, element.rect, GUI.skin.button, content, highlight);
        }
        GUI.matrix = old;
        return retVal;
    }



    /// <summary>
    /// Same flow as Button, but it ends in GUI.RepeatButton, which reports true on each event while
    /// the button is held rather than once per click.
    /// </summary>
    public static bool RepeatButton(string identifier)
    {
        return RepeatButton(identifier, -1, -1);
    }

    public static bool RepeatButton(string identifier, float scale, float time)
    {
        Element2D element = instance.GetElement(identifier);
        return RepeatButton(identifier, StyleImpl(instance, element), element.content, scale, time);
    }

    public static bool RepeatButton(string identifier, GUIStyle style, float scale, float time)
    {
        Element2D element = instance.GetElement(identifier);
        return RepeatButton(identifier, style, element.content, scale, time);
    }

    public static bool RepeatButton(string identifier, GUIContent content, float scale, float time)
    {
        Element2D element = instance.GetElement(identifier);
        return RepeatButton(identifier, StyleImpl(instance, element), content, scale, time);
    }

    public static bool RepeatButton(string identifier, GUIStyle style, GUIContent content, float scale, float time)
    {
        Element2D element = instance.GetElement(identifier);
        Matrix4x4 old = GUI.matrix;
        if (scale > 0 && time > 0)
        {
            element.SetGUIMatrix(scale, time);
        }
        else
        {
            element.SetGUIMatrix();
        }
        bool retVal;
        if (style != null)
        {
            retVal = RepeatButtonWithStyle(element.rect, element.rect, style, content, highlight);
        }
        else
        {
            retVal = RepeatButtonWithStyle(element.rect, element.rect, GUI.skin.button, content, highlight);
        }
        GUI.matrix = old;
        return retVal;
    }


    /// <summary>
    /// A null style falls back to GUI.Box with its default skin style. The element content is drawn
    /// inside the element's matrix.
    /// </summary>
    public static void Box(string identifier)
    {
        Element2D element = instance.GetElement(identifier);
        GUIStyle style = StyleImpl(instance, element);
        Matrix4x4 old = GUI.matrix;
        element.SetGUIMatrix();


        if (style != null)
        {
            GUI.Box(element.rect, element.content, style);
        }
        else
        {
            GUI.Box(element.rect, element.content);
        }
        GUI.matrix = old;
    }

    /// <summary>
    /// Draws only content.image, stretched to fill the rect under the element's matrix. Without an
    /// image nothing is drawn, though the matrix is still restored.
    /// </summary>
    public static void Image(string identifier)
    {
        Element2D element = instance.GetElement(identifier);
        Matrix4x4 old = GUI.matrix;
        element.SetGUIMatrix();
        if (element.content.image != null)
        {
            GUI.DrawTexture(element.rect, element.content.image);
        }
        GUI.matrix = old;
    }

    /// <summary>
    /// True only when the mouse is inside the rect and the texture alpha sampled there by
    /// Utils.ReadTexture exceeds threshold. The texture is content.image if set, otherwise the
    /// style's normal background. With neither, the result is false.
    /// </summary>
    public static bool OnPixelPerfectMouseOver(string identifier, float threshold)
    {
        Element2D element = instance.GetElement(identifier);
        Vector2 mousePos = Event.current.mousePosition;

        if (element.rect.Contains(mousePos))
        {
            Texture2D myTexture = null;
            if (element.content.image != null)
            {
                myTexture = (Texture2D)element.content.image;
            }
            else
            {
                GUIStyle style = StyleImpl(instance, element);
                if (style != null && style.normal.background != null)
                {
                    myTexture = style.normal.background;
                }
            }

            if (myTexture != null)
            {
                return Utils.ReadTexture(mousePos, element.rect, myTexture).a > threshold;
            }
        }

        return false;
    }


    /// <summary>
    /// Default outline is a single black copy shifted one pixel right and down, since GUI y grows
    /// downward.
    /// </summary>
    public static void TextWithOutline(Rect r, string text, GUIStyle style)
    {
        TextWithOutline(r, text, style, Color.black, new Vector2(1, 1));
    }

    /// <summary>
    /// Draws the text once per offset in dropColor, then once in the style's own color on top, so
    /// each offset becomes a shadow copy. The passed style is changed during the call (background,
    /// text color, contentOffset) and set back before returning.
    /// </summary>
    public static void TextWithOutline(Rect r, string text, GUIStyle style, Color dropColor, params Vector2[] offset)
    {
        Color main = style.normal.textColor;
        Texture2D backup = style.normal.background;

        // Clear background of default style
        GUI.Label(r, string.Empty, style);

        // The background is painted only once, above. Clearing it stops each text pass from
        // repainting it over earlier passes.
        style.normal.background = null;

        style.normal.textColor = dropColor;
        for (int i = 0; i < offset.Length; ++i)
        {
            // The offset is added before each draw and subtracted after, so contentOffset ends at
            // its starting value. Offsets (1,1) and (-1,-1) give shadows on both sides.
            style.contentOffset = style.contentOffset + offset[i];
            GUI.Label(r, text, style);
            style.contentOffset = style.contentOffset - offset[i];
        }
        style.normal.textColor = main;

        GUI.Label(r, text, style);

        style.normal.background = backup;
    }

    /// <summary>
    /// A drop shadow is the outline routine called with a single offset.
    /// </summary>
    public static void TextWithDropShadow(Rect r, string text, GUIStyle style, Color dropColor, Vector2 offset)
    {
        TextWithOutline(r, text, style, dropColor, offset);
    }

    /// <summary>
    /// Uses the element's rect and matrix but a caller-given style; the overload below takes the
    /// element's own style instead.
    /// </summary>
    public static void TextWithDropShadow(string identifier, string text, GUIStyle style, Color dropColor, Vector2 offset)
    {
        Element2D element = instance.GetElement(identifier);
        Matrix4x4 old = GUI.matrix;
        element.SetGUIMatrix();
        TextWithOutline(element.rect, text, style, dropColor, offset);
        GUI.matrix = old;
    }

    public static void TextWithDropShadow(string identifier, string text, Color dropColor, Vector2 offset)
    {
        Element2D element = instance.GetElement(identifier);
        Matrix4x4 old = GUI.matrix;
        element.SetGUIMatrix();
        TextWithOutline(element.rect, text, StyleImpl(instance, element), dropColor, offset);
        GUI.matrix = old;
    }



    /// <summary>
    /// Keeps drawing apart from hit-testing. On Repaint the style is drawn in art with hover and
    /// active computed here, and false is returned. On other events an invisible GUI.Button over
    /// click detects the click, unless disableMouse is set. Every caller in this class passes the
    /// same rect for art and click.
    /// </summary>
    static bool ButtonWithStyle(Rect art, Rect click, GUIStyle t, GUIContent content, bool forceHover)
    {
        if (Event.current.type == EventType.Repaint)
        {
            // && binds before ||, so forceHover shows hover even when the mouse is outside or
            // disabled.
            bool over = click.Contains(Event.current.mousePosition) && (disableMouse == false) || forceHover;
            // The pressed look reads the left mouse button through Input, so holding it while
            // hovering is enough without a click starting on this button.
            bool state = over && Input.GetMouseButton(0);
            t.Draw(art, content, over, state, false, false);
            return false;
        }
        else if (disableMouse == false)
        {
            // Empty text with GUIStyle.none keeps this button invisible; it only reports the
            // click.
            return GUI.Button(click, string.Empty, GUIStyle.none);
        }
        return false;
    }

    public static bool ButtonWithStyle(Rect art, GUIStyle t, GUIContent content)
    {
        return ButtonWithStyle(art, art, t, content, highlight);
    }

    /// <summary>
    /// Same split as ButtonWithStyle, with GUI.RepeatButton reporting the held state on non-Repaint
    /// events.
    /// </summary>
    static bool RepeatButtonWithStyle(Rect art, Rect click, GUIStyle t, GUIContent content, bool forceHover)
    {
        if (Event.current.type == EventType.Repaint)
        {
            bool over = click.Contains(Event.current.mousePosition) && (disableMouse == false) || forceHover;
            bool state = over && Input.GetMouseButton(0);
            t.Draw(art, content, over, state, false, false);
            return false;
        }
        else if (disableMouse == false)
        {
            return GUI.RepeatButton(click, string.Empty, GUIStyle.none);
        }
        return false;
    }

    public static void UpdateSelection()
    {
        SelectionChanged();
    }

    /// <summary>
    /// Among tagged elements flagged wasClicked and not locked, selects the first after sorting
    /// with elementSorter, or clears the selection when none qualify. It goes through
    /// getMasterInEditor, so it throws in play mode.
    /// </summary>
    public static void SelectionChanged()
    {
        List<Element2D> clicked = new List<Element2D>();
        GameObject[] elements = GameObject.FindGameObjectsWithTag("Element2D");
        foreach (GameObject go in elements)
        {
            Element2D e2d = go.GetComponent<Element2D>();
            if (e2d.wasClicked && !e2d.lockPosition)
            {
                clicked.Add(e2d);
            }
        }
        clicked.Sort(getMasterInEditor.elementSorter);

        if (clicked.Count > 0)
        {
            getMasterInEditor.editorSelection = clicked[0];
        }
        else
        {
            getMasterInEditor.editorSelection = null;
        }
    }

    /// <summary>
    /// Only root elements are notified: those with no parent, or with a parent not tagged
    /// Element2D. Subscribers then get OnResolutionChanged by SendMessage with default options,
    /// which log an error if nothing on their object handles it.
    /// </summary>
    void OnResolutionChanged()
    {
        GameObject[] elements = GameObject.FindGameObjectsWithTag("Element2D");
        foreach (GameObject go in elements)
        {
            Element2D e2d = go.GetComponent<Element2D>();
            if (e2d != null && (e2d.transform.parent == null || e2d.transform.parent.tag != "Element2D"))
            {
                e2d.OnResolutionChanged(currentWidth, currentHeight);
            }
        }
        foreach (Component comp in subscribed)
        {
            comp.SendMessage("OnResolutionChanged");
        }
        // The stored size is refreshed only after notifying, so on a change found by Update
        // elements receive the previous size.
        currentWidth = Screen.width;
        currentHeight = Screen.height;
    }

    /// <summary>
    /// Polls the screen size each frame. Under ExecuteInEditMode, Update also runs in the editor
    /// when something in the scene changes.
    /// </summary>
    void Update()
    {
        if (currentWidth != Screen.width || currentHeight != Screen.height)
        {
            OnResolutionChanged();
        }
    }
}
