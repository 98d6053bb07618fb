/*
 * Draws immediate-mode GUI buttons of several kinds through static methods and lets axis or
 * keyboard input move a highlight among them. Each draw call registers the button's identifier and
 * rect in a shared static list during the Layout event, but only while it is activated and
 * keyboard navigation is on. Once per frame, Update reads that list and moves activeButton on a
 * fresh axis push, or resets it when the mouse moves, then clears the list. Draw calls set
 * Master2D.highlight from activeButton while drawing and treat a selection key on KeyDown as a
 * press of the highlighted button. They play rollover and click sounds through the single
 * instance, whose Awake must run before any draw call. Start loads the clips and applies the
 * translator's font to the styles once it is ready.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class ButtonManager : MonoBehaviour
{
	public GUIStyle buttonStyle;
	public GUIStyle longButtonStyle;
	public GUIStyle arrowStyle;
	/// <summary>
	/// Loaded in Start from ManagedAudio by the names below; a null clip makes the matching sound
	/// request do nothing.
	/// </summary>
	private ManagedClip rollOverClip;
	private ManagedClip clickClip;
	private ManagedClip backClickClip;
	private Font buttonFont;
	/// <summary>
	/// Axis reading from the previous Update, used by GetInputVector to detect a new push rather
	/// than a held stick.
	/// </summary>
	private Vector2 last;
	/// <summary>
	/// Mouse position at the previous Update; moving more than one unit (squared distance above 1)
	/// hands control back to the mouse.
	/// </summary>
	private Vector3 lastMouse;
	/// <summary>
	/// Shared by all buttons: while it tests true, PlaySound returns without playing, and each
	/// played sound replaces it with a Timer sized to that clip's length.
	/// </summary>
	private static Timer t;
	/// <summary>
	/// Identifier whose rollover sound has already played; the sound plays again only after the
	/// pointer or highlight reaches a different identifier.
	/// </summary>
	private string currentElement = string.Empty;
	public static ButtonManager instance = null;
	
	public float scaleOver = 1.2f;
	public float scaleOut = 1f;
	public float rolloverTime = 0.1f;
	/// <summary>
	/// Keys that press the highlighted button; compared against Event.current.keyCode on KeyDown
	/// events.
	/// </summary>
	public KeyCode[] selectionKeys = new KeyCode []{KeyCode.Space, KeyCode.Return};
	public float arrowScaleOver = 1.3f;
	public float arrowScaleOut = 1f;
	public float arrowRolloverTime = 0.1f;
	
	public string rollOverSound = "btn_over";
	public string clickSound = "btn_next";
	public string backClickSound = "btn_back";
	
	/// <summary>
	/// Filled by the draw methods during Layout events and emptied by Update, so it holds the
	/// buttons drawn since the previous Update.
	/// </summary>
	static List<ButtonInfo> currentButtons = new List<ButtonInfo>();
	/// <summary>
	/// Identifier of the keyboard-selected or hovered button, or null; Update resets it to null
	/// when it is not among the registered buttons.
	/// </summary>
	public static string activeButton = null;
	/// <summary>
	/// When false, each draw method turns GUI.enabled off while it runs and restores the caller's
	/// value afterwards, so the button is not registered for navigation.
	/// </summary>
	static bool _activated = true;
	/// <summary>
	/// When false, buttons are drawn but not registered, so Update has nothing to navigate between.
	/// </summary>
	static bool _keyboardEnabled = true;
	
	public static string currentHighlight
	{
		get
		{
			return activeButton; 
		}
	}
	/// <summary>
	/// Keeps one instance: a later ButtonManager destroys its own GameObject. The static draw
	/// methods read styles, clips and keys from instance, so one must have woken before they run.
	/// </summary>
	void Awake () 
	{
		if (instance != null) {
			GameObject.Destroy (gameObject);
			return;
		}
		instance = this;
	}
	public static bool activated
	{
		get{ return _activated; }
		set{ _activated = value; }
	}
	public static bool keyboardEnabled
	{
		get{ return _keyboardEnabled; }
		set{ _keyboardEnabled = value; }
	}
	/// <summary>
	/// Needs instance. It returns early while t tests true or while GUI is disabled, and an
	/// unmatched ButtonSound leaves c null so nothing plays.
	/// </summary>
	public static void PlaySound(ButtonSound buttonSound)
	{
		if(t)
			return;
		if(!GUI.enabled)
			return;
		
		ManagedClip c = null;
		switch(buttonSound)
		{
			case ButtonSound.click:
				c = instance.clickClip;
				break;
			case ButtonSound.rollover:
				c = instance.rollOverClip;
				break;
			case ButtonSound.clickback:
				c = instance.backClickClip;
				break;
		}
		if(c != null)
		{
			t = new Timer(c.clip.length); 
			c.PlayOnce();
		}
	}
	/// <summary>
	/// Coroutine: clips load at once, but fonts are applied only after the translator is ready, so
	/// buttons drawn earlier use the styles' own fonts.
	/// </summary>
	IEnumerator Start () 
	{
		rollOverClip = ManagedAudio.GetClip(rollOverSound);	
		clickClip = ManagedAudio.GetClip(clickSound);	
		backClickClip = ManagedAudio.GetClip(backClickSound);	
		Translator tr = Languages.GetTranslator("localization");
		yield return Languages.WaitForTranslator();
		buttonFont = tr.font;
		buttonStyle.font = buttonFont;
		longButtonStyle.font = buttonFont;
		arrowStyle.font = buttonFont;
	}
	/// <summary>
	/// Reads only keyCode, so callers pair it with an EventType.KeyDown check.
	/// </summary>
	static bool SelectionKey()
	{
		foreach (KeyCode k in instance.selectionKeys) {
			if(Event.current.keyCode == k)
				return true;
		}
		return false;
	}
	/// <summary>
	/// Registers without a rect, so ButtonInfo reads the rect live from the Master2D element with
	/// this identifier. Here hover changes only highlight and sound, not activeButton.
	/// </summary>
	public static bool ToggleButton(string identifier, Texture2D texture)
	{
		bool enabled = GUI.enabled;
		if (!_activated)
			GUI.enabled = false;
		if(Event.current.type == EventType.Layout && GUI.enabled && _keyboardEnabled)
			currentButtons.Add(new ButtonInfo(identifier));
		GUIContent content = new GUIContent(texture);
		Master2D.highlight = activeButton == identifier;
		if(GUI.enabled)
			RolloverSound(identifier, ButtonType.regular);
		bool pressed = Master2D.Button(identifier, content, instance.scaleOver, instance.rolloverTime); 
		// A highlighted button also counts as pressed when a selection key goes down.
		pressed |= Master2D.highlight && Event.current.type == EventType.KeyDown && SelectionKey();
		Master2D.highlight = false;
		if(GUI.enabled)
			ClickSound(pressed, false, ButtonType.regular);
		GUI.enabled = enabled;
		return pressed;
	}
	public static bool ArrowButton(string identifier)
	{
		bool enabled = GUI.enabled;
		if (!_activated)
			GUI.enabled = false;
		if(Event.current.type == EventType.Layout && GUI.enabled && _keyboardEnabled)
			currentButtons.Add(new ButtonInfo(identifier));
		// Enabled arrows use arrowScaleOver; disabled ones use arrowScaleOut.
		float scale = GUI.enabled ? instance.arrowScaleOver : instance.arrowScaleOut;
		Master2D.highlight = activeButton == identifier;
		if(GUI.enabled)
			RolloverSound(identifier, ButtonType.arrow);
		bool pressed = Master2D.Button(identifier, scale, instance.arrowRolloverTime); 
		pressed |= Master2D.highlight && Event.current.type == EventType.KeyDown && SelectionKey();
		Master2D.highlight = false;
		if(GUI.enabled)
			ClickSound(pressed, false, ButtonType.arrow);
		GUI.enabled = enabled;
		return pressed;
	}
	/// <summary>
	/// Swaps the font into the given style for this one call and restores the previous font
	/// afterwards, so later callers see the style unchanged.
	/// </summary>
	public static bool Button(string identifier, GUIContent content, GUIStyle style, Font font)
	{
		Font orig = style.font;
		style.font = font;
		bool pressed = Button(identifier, content, style);
		style.font = orig;
		return pressed;
	}
	/// <summary>
	/// The same swap on the shared buttonStyle, so other buttons keep its usual font.
	/// </summary>
	public static bool Button(string identifier, GUIContent content, Font font)
	{
		GUIStyle style = instance.buttonStyle;
		Font orig = style.font;
		style.font = font;
		bool pressed = Button(identifier, content, style);
		style.font = orig;
		return pressed;
	}
	/// <summary>
	/// A fontSize of 0 makes the GUIStyle use the font's default size.
	/// </summary>
	public static bool Button(string identifier, GUIContent content)
	{
		return Button(identifier, content, false, ButtonType.regular, 0);
	}
	public static bool Button(string identifier, GUIContent content, int fontSize)
	{
		return Button(identifier, content, false, ButtonType.regular, fontSize);
	}
	public static bool Button(string identifier, GUIContent content, bool isBackButton)
	{
		return Button(identifier, content, isBackButton, ButtonType.regular, 0);
	}
	public static bool Button(string identifier, GUIContent content, GUIStyle style)
	{
		return Button(identifier, content, false, ButtonType.regular, style, style.fontSize);
	}
	public static bool Button(string identifier, GUIContent content, bool isBackButton, ButtonType buttonType, GUIStyle style)
	{
		return Button(identifier, content, isBackButton, buttonType, style, style.fontSize);
	}
	public static bool Button(string identifier, GUIContent content, bool isBackButton, ButtonType buttonType, int fontSize)
	{
		return Button(identifier, content, isBackButton, buttonType, instance.buttonStyle, fontSize);
	}
	/// <summary>
	/// Core of the text buttons. The rect comes from Master2D, scaled to the content. Mouse hover
	/// claims activeButton unless keyboard navigation has disabled the mouse. Master2D.highlight
	/// stays set only while this button draws, so it affects just this button.
	/// </summary>
	public static bool Button(string identifier, GUIContent content, bool isBackButton, ButtonType buttonType, GUIStyle style, int fontSize)
	{
		bool enabled = GUI.enabled;
		if (!_activated)
			GUI.enabled = false;
		
		Rect rect = Master2D.ScaledRectangle(identifier, style, content);
		if(Event.current.type == EventType.Layout && GUI.enabled && _keyboardEnabled)
			currentButtons.Add(new ButtonInfo(identifier, rect));
		if(!Master2D.disableMouse && rect.Contains(Event.current.mousePosition))
			activeButton = identifier;
		Master2D.highlight = activeButton == identifier;
		if(GUI.enabled)
			RolloverSound(rect, identifier, buttonType);
		
		// Writes fontSize into the style itself, so that size stays on the style after the call.
		style.fontSize = fontSize;
		bool pressed = Master2D.ButtonWithStyle(rect, style, content); 
		// Here the selection key also requires GUI.enabled, so a deactivated button cannot be
		// pressed from the keyboard.
		pressed |= Master2D.highlight && GUI.enabled && Event.current.type == EventType.KeyDown && SelectionKey();
		Master2D.highlight = false;
		
		if(GUI.enabled)
			ClickSound(pressed, isBackButton, buttonType);
		GUI.enabled = enabled;
		return pressed;
	}
	/// <summary>
	/// The caller supplies the rect. A press is a mouseDown inside it while the mouse is in use, or
	/// the selection key while highlighted, and either needs GUI.enabled.
	/// </summary>
	public static bool DrawImageButton(Rect r, string keyboardSelectionIdentifier, Texture2D image)
	{
		bool enabled = GUI.enabled;
		if (!_activated)
			GUI.enabled = false;
		if(Event.current.type == EventType.Layout && GUI.enabled && _keyboardEnabled)
			currentButtons.Add(new ButtonInfo(keyboardSelectionIdentifier, r));
		Master2D.highlight = activeButton == keyboardSelectionIdentifier;
		if(GUI.enabled)
			RolloverSound(r, keyboardSelectionIdentifier, ButtonType.regular);
		GUI.DrawTexture(r, image);
		bool pressed = (((r.Contains(Event.current.mousePosition) && !Master2D.disableMouse && Event.current.type == EventType.mouseDown) || 
		               (Master2D.highlight && Event.current.type == EventType.KeyDown && SelectionKey())) && GUI.enabled);
		Master2D.highlight = false;
		if(GUI.enabled)
				ClickSound(pressed, false, ButtonType.regular);
		GUI.enabled = enabled;
		return pressed;
	}
	public static bool DrawDoubleImageButton(string identifier, Texture2D image, Texture2D bg, float fgscale, Color bgNormal, Color bgHighlight)
	{
		bool enabled = GUI.enabled;
		if (!_activated)
			GUI.enabled = false;
		Rect r = Master2D.Rectangle(identifier);
		GUIUtility.ScaleAroundPivot(new Vector2(fgscale, fgscale), r.Center());
		if(Event.current.type == EventType.Layout && GUI.enabled && _keyboardEnabled)
			currentButtons.Add(new ButtonInfo(identifier, r));
		// Highlighted either by keyboard selection or by the mouse being over the rect.
		Master2D.highlight = activeButton == identifier || r.Contains(Event.current.mousePosition);
		if(GUI.enabled)
			RolloverSound(r, identifier, ButtonType.regular);
		GUI.color = Master2D.highlight ? bgHighlight : bgNormal;
		// Reset so the background draws at the unscaled rect. The foreground is then scaled by
		// fgscale around the rect's centre; for example, 0.8 draws the image at 80% size inside
		// the background.
		GUI.matrix = Matrix4x4.identity;
		GUI.DrawTexture(r, bg);
		GUI.color = Color.white;
		GUIUtility.ScaleAroundPivot(new Vector2(fgscale, fgscale), r.Center());
		GUI.DrawTexture(r, image);
		GUI.matrix = Matrix4x4.identity;
		bool pressed = (((r.Contains(Event.current.mousePosition) && !Master2D.disableMouse && Event.current.type == EventType.mouseDown ) || 
		               (Master2D.highlight && Event.current.type == EventType.KeyDown && SelectionKey())) && 
		               GUI.enabled);
		Master2D.highlight = false;
		if(GUI.enabled)
				ClickSound(pressed, false, ButtonType.regular);
		GUI.enabled = enabled;
		return pressed;
	}
	public static bool DrawTextBarButton(string identifier, string style, string text, Texture2D barTexture, Color normal, Color highlight)
	{
		bool enabled = GUI.enabled;
		if (!_activated)
			GUI.enabled = false;
		Rect r = Master2D.Rectangle(identifier);
		if(Event.current.type == EventType.Layout && GUI.enabled && _keyboardEnabled)
			currentButtons.Add(new ButtonInfo(identifier, r));
		Master2D.highlight = activeButton == identifier || r.Contains(Event.current.mousePosition);
		if(GUI.enabled)
			RolloverSound(r, identifier, ButtonType.regular);
		GUI.color = Master2D.highlight ? highlight : normal;
		// Text and bar use Master2D.Rectangle(identifier, 0, 0) and (identifier, 0, 1). The bar's
		// height is forced to 1 pixel, and both draw with the tint chosen above.
		Master2D.TextWithOutline(Master2D.Rectangle(identifier, 0,0 ), text, GUIStyles.GetStyle(style, instance.buttonFont));
		Rect barRect = Master2D.Rectangle(identifier, 0,1);
		barRect.height = 1;
		GUI.DrawTexture(barRect, barTexture);
		bool mouseInput = ((r.Contains(Event.current.mousePosition) && !Master2D.disableMouse && Event.current.type == EventType.mouseDown));
		bool keyInput = (Master2D.highlight && Event.current.type == EventType.KeyDown && SelectionKey());
		bool pressed = ((mouseInput ||
		               keyInput) && GUI.enabled); 
		Master2D.highlight = false;
		if(GUI.enabled)
				ClickSound(pressed, false, ButtonType.regular);
		GUI.enabled = enabled;
		return pressed;
	}
	/// <summary>
	/// The hit area is refRect. The thumbnail and name are placed at picOffset and nameOffset from
	/// its corner, using only the sizes of thumbRect and nmRect, not their positions.
	/// </summary>
	public static bool ChallengeFriendButton(string id, Rect refRect, Rect thumbRect, Rect nmRect, bool forceHighlight, string text, GUIStyle textStyle, Texture2D pic, Texture2D thumbBorderSelected, Texture2D thumbBorderNormal, float borderThickness, Vector2 picOffset, Vector2 nameOffset)
	{
		bool enabled = GUI.enabled;
		if (!_activated)
			GUI.enabled = false;
		if(Event.current.type == EventType.Layout && GUI.enabled && _keyboardEnabled)
			currentButtons.Add(new ButtonInfo(id, refRect));
		Master2D.highlight = activeButton == id || refRect.Contains(Event.current.mousePosition);
		RolloverSound(refRect, id, ButtonType.regular);
		Rect thumbSelRect = new Rect(refRect.x + picOffset.x, refRect.y + picOffset.y, thumbRect.width, thumbRect.height);
		// The border grows by borderThickness on every side: a 64x64 thumbnail at (10,10) with
		// thickness 2 gives a border rect at (8,8) of 68x68.
		Rect thumbBorderRect = new Rect(thumbSelRect.x - borderThickness, thumbSelRect.y - borderThickness,
		               thumbSelRect.width + 2*borderThickness, thumbSelRect.height + 2*borderThickness);
		Rect nameSelRect = new Rect(refRect.x + nameOffset.x, refRect.y + nameOffset.y, nmRect.width, nmRect.height);
		
		// The invisible GUI.Button supplies mouse clicks; the selection key is checked on KeyDown,
		// as in the other buttons.
		bool pressed = GUI.Button(refRect, string.Empty, GUIStyle.none);
		pressed |= (Master2D.highlight && GUI.enabled && Event.current.type == EventType.KeyDown && SelectionKey());

		// Name text is white when forced or highlighted, otherwise a dimmer fixed colour.
		GUI.contentColor = forceHighlight || Master2D.highlight ? UnityEngine.Color.white : new UnityEngine.Color(204f/256f, 200f/256f, 152f/256f, 1);
        GUI.Label(nameSelRect, text, textStyle);
		
		// The border texture depends only on forceHighlight; hover changes just its tint, from
		// dark translucent grey to white.
		Texture2D b = forceHighlight ? thumbBorderSelected : thumbBorderNormal;
		GUI.color = (forceHighlight || Master2D.highlight) ? Color.white : new Color(0.2f, 0.2f, 0.2f, 0.7f);
		GUI.DrawTexture(thumbBorderRect, b, ScaleMode.ScaleAndCrop); 	
		GUI.color = Color.white;
		GUI.DrawTexture(thumbSelRect, pic, ScaleMode.ScaleAndCrop);
		GUI.contentColor = Color.white;
		GUI.color = Color.white;
		ClickSound(pressed, false, ButtonType.regular);
		Master2D.highlight = false;
		GUI.enabled = enabled;
		return pressed;
    }
	/// <summary>
	/// Only when pressed, plays the back sound for back buttons and the normal click sound
	/// otherwise; buttonType does not affect the choice.
	/// </summary>
	static void ClickSound(bool pressed, bool isBackButton, ButtonType buttonType)
	{
		if(pressed)
		{
			if(isBackButton)
			{
				if(instance.backClickClip != null)
					ButtonManager.PlaySound(ButtonSound.clickback);
			}
			else
			{
				if(instance.clickClip != null)
					ButtonManager.PlaySound(ButtonSound.click);
			}
		}
	}
	static void RolloverSound(string identifier)
	{
		RolloverSound(identifier, ButtonType.regular);
	}
	static void RolloverSound(string identifier, ButtonType buttonType)
	{
		RolloverSound(Master2D.Rectangle(identifier), identifier, buttonType);
	}
	/// <summary>
	/// Plays the rollover sound once on entry. For example, moving from A to B: B's call sees
	/// currentElement "A", plays the sound and stores "B". While B stays hovered nothing replays,
	/// and B's call clears currentElement once B is left.
	/// </summary>
	static void RolloverSound(Rect rect, string identifier, ButtonType buttonType)
	{
			if((rect.Contains(Event.current.mousePosition) && !Master2D.disableMouse)|| Master2D.highlight)
			{
				if(instance.currentElement != identifier)
				{ 
					if(instance.rollOverClip != null)
						ButtonManager.PlaySound(ButtonSound.rollover);
					instance.currentElement = identifier;
				}
			}
			else if(instance.currentElement == identifier)
				instance.currentElement = string.Empty;
	}
	
	/// <summary>
	/// Moves activeButton to the button that lies best along dir from the current one. It needs
	/// activeButton to be registered, which Update ensures by nulling it otherwise.
	/// </summary>
	void Select(Vector2 dir)
	{
		ButtonInfo a = FindIdentifier(activeButton).Value;
		Vector2 aCenter = a.rect.Center();
		float minDist = Mathf.Infinity;
		string minButton = activeButton;
		foreach (ButtonInfo b in currentButtons) {
			if(b.name != activeButton)
			{
				Vector2 bCenter = b.rect.Center();
				// comp is the unit direction to b projected on dir, so its length is the cosine of
				// the angle between them; buttons behind are skipped.
				Vector2 comp = Vector3.Project((bCenter - aCenter).normalized, dir);
				if(Sign(Vector2.Dot(comp, dir)) < 0)
					continue;
				// Squared distance over squared cosine favours aligned buttons: with dir (1,0),
				// offset (3,0) scores 9/1 = 9 and offset (2,2) scores 8/0.5 = 16, so the first
				// wins. A perpendicular button scores infinity and a coincident one NaN, so
				// neither is chosen; if none qualifies, activeButton stays.
				float dist = ( bCenter - aCenter ).sqrMagnitude / comp.sqrMagnitude;
				if(dist < minDist)
				{
					minDist = dist;
					minButton = b.name;
				}
			}
		}
		activeButton = minButton;
	}
	/// <summary>
	/// Unlike Mathf.Sign, which gives 1 for 0, this returns 0 for 0.
	/// </summary>
	float Sign(float num)
	{
		if(num < 0) 
			return -1;
		else if(num > 0) 
			return 1;
		return 0;
	}
	/// <summary>
	/// Edge-triggered: compares Mathf.Sign of the new reading (1 at rest) with Sign of the last one
	/// (0 at rest). Rest after rest differs but yields Sign(0) = 0. Pushing right from rest gives 1
	/// once; holding it gives 0 because both signs are 1. Going straight from right to left gives
	/// -1.
	/// </summary>
	Vector2 GetInputVector()
	{
		Vector2 inputVector = Vector2.zero;
		Vector2 current = new Vector2(Input.GetAxisRaw ("Horizontal"), Input.GetAxisRaw ("Vertical"));
		if(Mathf.Sign(current.x) != Sign(last.x)) 
			inputVector.x = Sign(current.x);
		if(Mathf.Sign(current.y) != Sign(last.y)) 
			inputVector.y = -Sign(current.y);
		last = current;
		
		return inputVector;
	}
	public static string GetCurrentBut()
	{
		return activeButton;
	}
	public static bool ButtonOver(string identifier)
	{
		return activeButton == identifier;
	}
	/// <summary>
	/// Update calls this only when the list is non-empty, so index 0 exists as the fallback.
	/// </summary>
	void GetClosestButton()
	{
		foreach (ButtonInfo b in currentButtons) {
			if(b.rect.Contains(Input.mousePosition))
			{
				activeButton = b.name;
				return;
			}
		}
		activeButton = currentButtons[0].name;
	}
	/// <summary>
	/// Returns the first match, or null when the identifier, including a null activeButton, is not
	/// registered.
	/// </summary>
	ButtonInfo? FindIdentifier(string s)
	{
		foreach (ButtonInfo b in currentButtons) {
			if(b.name == s)
				return b;
		}
		return null;
	}
	bool HasIdentifier(string s)
	{
		return FindIdentifier(s).HasValue;
	}
	/// <summary>
	/// Works on the buttons drawn since the previous Update. A stale activeButton or mouse movement
	/// hands control to the mouse. A fresh axis push then turns the mouse off and either picks a
	/// starting button or steps in that direction.
	/// </summary>
	void Update()
	{
		if(currentButtons.Count > 0)
		{
			// Example: a mouse move of (1,1) has squared length 2, above 1, so the keyboard
			// highlight is dropped.
			if(!HasIdentifier(activeButton) || (Input.mousePosition - lastMouse).sqrMagnitude > 1)
			{
				Master2D.disableMouse = false;
				activeButton = null;
			}
			lastMouse = Input.mousePosition;
			Vector2 inputVector = GetInputVector();
			// Each component of inputVector is -1, 0 or 1, so this holds for any fresh push; a
			// diagonal push is normalized before Select.
			if( inputVector.sqrMagnitude > 0.5f)
			{
				Master2D.disableMouse = true;
				if(activeButton == null)
					GetClosestButton();
				else
					Select(inputVector.normalized);	
			}				
			// Cleared so that only buttons drawn again before the next Update can be navigated to.
			currentButtons.Clear();
		}
	}
	/// <summary>
	/// Either tied to a Master2D element, whose rect is read live, or holding a fixed rect; if the
	/// element lookup returns null, rect is an all-zero Rect.
	/// </summary>
	struct ButtonInfo
	{
		Element2D element;
		Rect nonElement;
		public readonly string name; 
		
		public ButtonInfo(string element2DID)
		{
			nonElement = new Rect();
			name = element2DID;
			element = Master2D.GetElement2D(element2DID);
		}
		public ButtonInfo(string n, Rect r)
		{
			name = n;
			element = null;
			nonElement = r;
		}
		public Rect rect
		{
			get{ return element == null ? nonElement : element.rect; }
		}
	}
}
