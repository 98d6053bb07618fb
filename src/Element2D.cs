/*
 * Makes a rectangular GUI element that is drawn and edited in the Scene while the editor is not in
 * play mode: OnGUI returns at once during play, and Awake disables the component then. In the
 * editor each OnGUI event runs ExecuteEditorMode, which handles input through DoInteraction and
 * then draws through DoRendering. A plain mouse drag moves the element or resizes it from a
 * border. Alt plus a drag rotates it around a pivot, and a right-click drag sets the anchor. Every
 * rect change is rounded to whole pixels and passed to child elements as their new context.
 */
using System.Collections;
using UnityEngine;

[ExecuteInEditMode]
public class Element2D : MonoBehaviour
{
	public StyleType style;


	public int depth = 0;

	public bool lockPosition = false;
	public bool hide = false;

	public bool persistent = false;


    /// <summary>
    /// Setting a new value also renames the GameObject so the hierarchy shows the identifier; the
    /// default placeholder text gives a name that flags the element as needing one.
    /// </summary>
    public string identifier
    {
        get { return this._identifier; }
        set
        {
			if(value != this._identifier)
			{
				this._identifier = value;

				if(this._identifier == "enter GUI element name here")
				{
					this.name = "Element2D (REQUIRES IDENTIFIER)";
				}
				else
				{
					this.name = "Element2D (" + this.identifier + ")";
				}
			}
        }
    }

	public string _identifier = "enter GUI element name here";


	/// <summary>
	/// The setter rounds to whole pixels with a minimum size of 1, so (10.4, 20.6, 0.2, 3.7) is
	/// stored as (10, 21, 1, 4). Only a real change rescales the children, using the old and new
	/// rect as their contexts, and touches the transform.
	/// </summary>
	public Rect rect
	{
		get { return this._rect; }
		set
		{
			Rect intRect = new Rect (Mathf.RoundToInt(value.x), Mathf.RoundToInt(value.y), Mathf.RoundToInt(Mathf.Max(value.width, 1.0f)), Mathf.RoundToInt(Mathf.Max(value.height, 1.0f)));

			if(intRect != this._rect)
			{
				Rect oldValue = this._rect;
				this._rect = intRect;
				this.UpdateChildren(oldValue, this._rect);
				this.RefreshGraphic();
			}
		}
	}

	public Rect _rect = new Rect(100, 100, 100, 100);

	public GUIContent content = new GUIContent();

	public Aspect aspectSettings = new Aspect();
	public RotationSettings rotation = new RotationSettings();
	public TableSettings tableSettings = new TableSettings();



	/// <summary>
	/// Stays at -100 until the first click inside the rect sets it to the real time.
	/// </summary>
	private float _ct = -100;

	public float clickTime { get { return this._ct; } }

	/// <summary>
	/// -1 means not yet recorded; Awake then fills in the current screen size, which is later used
	/// as the old context when the resolution changes.
	/// </summary>
	public int screenWidth = -1;
	public int screenHeight = -1;



	public bool wasClicked { get { return this._wc; } }
	private bool _wc = false;

	private bool contained;

	public bool selected { get { return Master2D.selection == this; } }

	private float currentScale = 1.0f;

	void Awake()
	{
		// A stored value of zero or more is kept, so a saved size survives reloading.
		if(this.screenWidth < 0)
		{
			this.screenWidth = Screen.width;
		}

		if(this.screenHeight < 0)
		{
			this.screenHeight = Screen.height;
		}

		if(Application.isPlaying)
		{
			this.enabled = false;
		}
	}

	/// <summary>
	/// When this element is persistent, the whole root hierarchy is kept across scene loads, so
	/// every Element2D under that root is marked persistent too.
	/// </summary>
	public void CheckPersistence()
	{
		if(this.persistent)
		{
			DontDestroyOnLoad(this.transform.root.gameObject);

			foreach(Element2D rem in this.transform.root.GetComponentsInChildren (typeof(Element2D)))
			{
				if(!rem.persistent)
				{
					Debug.LogWarning(rem.name + " is not persistent. Since at least one of the elements in its group is, it will automatically be marked as persistent!");

					rem.persistent = true;
				}
			}
		}
	}

	/// <summary>
	/// Assigns the position back unchanged, so no value moves, but the transform is written.
	/// </summary>
	private void RefreshGraphic()
	{
		this.transform.position += new Vector3(0, 0);
	}

	/// <summary>
	/// Runs on mouse down. A hit records the click time, the absolute and rect-relative click
	/// point, and a snapshot of the rect; later drags measure from these values.
	/// </summary>
	private void CheckSelection()
	{
		if(this.rect.Contains(Event.current.mousePosition))
		{
			this._wc = true;
			this._ct = Time.realtimeSinceStartup;

			this.selectionPointAbsolute = Event.current.mousePosition;
			this.selectionPointRelative = this.selectionPointAbsolute - new Vector2(this.rect.x, this.rect.y);

			this.selectionRect = this.rect;
		}
		else
		{
			this._wc = false;
		}

		Master2D.UpdateSelection();
	}

	Vector2 selectionPointRelative;
	Vector2 selectionPointAbsolute;

	Vector2 baseVector;
	Vector2 baseSide;
	float baseAngle;

	Rect selectionRect;

	/// <summary>
	/// Which border zone held the click decides the action. A border zone resizes that edge, and a
	/// click in the middle moves the whole rect. GUI y grows downward, so bottomBorder tests the
	/// yMin edge and topBorder tests the yMax edge.
	/// </summary>
	private void PerformEditorInteract()
	{
		Vector3 curMousePosition = Event.current.mousePosition;

		bool leftBorder = selectionPointRelative.x <= Master2D.manipulatorStyle.border.left;
		bool rightBorder = selectionPointRelative.x >= selectionRect.width - Master2D.manipulatorStyle.border.right;
		bool bottomBorder = selectionPointRelative.y <= Master2D.manipulatorStyle.border.bottom;
		bool topBorder = selectionPointRelative.y >= selectionRect.height - Master2D.manipulatorStyle.border.top;
	
		Rect newRect = this.rect;

		if(leftBorder)
		{
			// The new edge is the snapshot edge plus the mouse movement: with xMin at 100, a click
			// at x 102 and the mouse now at 150, the result is 148. It is clamped so the width
			// never drops below the left and right border widths combined.
			newRect.xMin = Mathf.Min(rect.xMax - Master2D.manipulatorStyle.border.left - Master2D.manipulatorStyle.border.right, selectionRect.xMin - (selectionPointAbsolute.x - curMousePosition.x));
		}
		else if(rightBorder)
		{
			newRect.xMax = Mathf.Max(rect.xMin + Master2D.manipulatorStyle.border.left + Master2D.manipulatorStyle.border.right, selectionRect.xMax - (selectionPointAbsolute.x - curMousePosition.x));
		}
	
		if(bottomBorder) { 
			newRect.yMin = Mathf.Min(rect.yMax - Master2D.manipulatorStyle.border.top - Master2D.manipulatorStyle.border.bottom, selectionRect.yMin - (selectionPointAbsolute.y - curMousePosition.y));
		}
		else if(topBorder)
		{
			newRect.yMax = Mathf.Max(rect.yMin + Master2D.manipulatorStyle.border.top + Master2D.manipulatorStyle.border.bottom, selectionRect.yMax - (selectionPointAbsolute.y - curMousePosition.y));
		}

		if(!leftBorder && !rightBorder && !topBorder && !bottomBorder)
		{
			// Keeps the grabbed point under the cursor by taking away the offset the click had
			// from the rect origin.
			newRect.x = curMousePosition.x - selectionPointRelative.x;
			newRect.y = curMousePosition.y - selectionPointRelative.y;
		}
		
		// Goes through the rect setter, so the result is rounded and passed on to the children.
		this.rect = newRect;
	}

	/// <summary>
	/// Maps a point into the rect's 0..1 space: (150,125) in (100,100,100,100) gives (0.5,0.25).
	/// </summary>
	public static Vector2 TransformToRect(Vector2 vec, Rect bbx)
	{
		return new Vector2((vec.x - bbx.x) / bbx.width, (vec.y - bbx.y) / bbx.height);
	}

	/// <summary>
	/// Snaps to 0, 0.5 or 1: 0.25 gives 0, 0.3 gives 0.5, and 0.75 gives 1.
	/// </summary>
	private float SetVal(float x)
	{
		if(x <= 0.25f) {return 0;} else if(x < 0.75f) {return 0.5f;} else {return 1;}
	}

	/// <summary>
	/// fixedAlign clamps and snaps each axis to an edge or the center. freeAlign keeps the raw
	/// value, which may lie outside 0..1. Any other type gives (0,0).
	/// </summary>
	private Vector2 GetAnchorValue(Vector2 click, PivotType type)
	{
		Vector2 result = new Vector2();

		if(type == PivotType.fixedAlign)
		{
			result.x = SetVal(Mathf.Clamp01(click.x));
			result.y = SetVal(Mathf.Clamp01(click.y));
		}
		else if(type == PivotType.freeAlign)
		{
			result = click;
		}

		return result;
	}

	private void SetAnchor()
	{
		Vector2 relative = TransformToRect(Event.current.mousePosition, this.rect);

		this.aspectSettings.anchor.anchorPoint = GetAnchorValue(relative, this.aspectSettings.anchor.anchorType);
	}

	private void SetRotation()
	{
		Vector2 relative = TransformToRect(Event.current.mousePosition, this.rect);

		if(Event.current.type == EventType.MouseDown || Event.current.type == EventType.MouseDrag)
		{
			// In rotation mode the right button moves the pivot. Any other button rotates the
			// element.
			if(Event.current.button == 1)
			{
				rotation.pivot = GetAnchorValue(relative, rotation.type);
			}
			else
			{
				Vector2 cur = Vector3.Normalize(relative - rotation.pivot);

				if(Event.current.type == EventType.MouseDown)
				{
					// Mouse down records the starting direction from the pivot and a vector
					// perpendicular to it, plus the angle at that moment.
					baseVector = cur;
					baseSide = Vector3.Cross(baseVector, Vector3.forward).normalized;
					baseAngle = rotation.angle;
				}
				else
				{
					// Vector3.Angle is never negative, so the side of the perpendicular that the
					// current direction lies on gives the sign of the turn.
					float sign = Vector2.Dot(baseSide, cur) > 0 ? -1 : 1;
					
					rotation.angle = baseAngle + (sign) * Vector3.Angle(cur, baseVector);
				}
			}
		}
	}

	bool rotationMode = false;
	bool anchorMode = false;

	private void DoInteraction()
	{
		// Rotation mode follows the Alt key on each event. Anchor mode starts with a right-click
		// without Alt and lasts until mouse up.
		this.rotationMode = Event.current.alt;

		if(!this.rotationMode)
		{
			if(Event.current.type == EventType.MouseDown && Event.current.button == 1)
			{
				this.anchorMode = true;
			}
		}

		// Anchor editing comes first, then rotation, then selection and drag. If the anchor type
		// is none, a right-click falls through to selection.
		if(this.selected && this.anchorMode && this.aspectSettings.anchor.anchorType != PivotType.none)
		{
			this.SetAnchor();
		}
		else if(this.selected && this.rotationMode)
		{
			this.SetRotation();
		}
		else
		{
			if(Event.current.type == EventType.MouseDown)
			{
				this.CheckSelection();
			}
			
			if(this.selected)
			{
				if(Event.current.type == EventType.MouseDrag)
				{
					this.PerformEditorInteract();
				}
			}
		}

		if(Event.current.type == EventType.MouseUp)
		{
			this.anchorMode = false;
		}
	}

	/// <summary>
	/// Stops any running scale tween before it starts the new one, so only one coroutine writes
	/// currentScale.
	/// </summary>
	private void SetHoverState(bool state, float scale, float time)
	{
		this.contained = state;

		this.StopAllCoroutines();
		this.StartCoroutine(this.ScaleTo(state ? scale : 1.0f, time));
	}

	/// <summary>
	/// Tweens from the current scale, which may be mid-tween, to the target. It sets the exact
	/// target at the end because the last timer step may fall short of it.
	/// </summary>
	IEnumerator ScaleTo(float to, float time)
	{
		Timer timer = new Timer(time, true);
		float from = currentScale;

		while(timer)
		{
			currentScale = Mathf.Lerp(from, to, timer.progress);

			yield return null;
		}

		currentScale = to;
	}

	private void CheckScaleMatrix(float scale, float time)
	{
		// Master2D.highlight counts as hovered even when the mouse is outside the rect or mouse
		// input is disabled.
		bool contained = (this.rect.Contains(Event.current.mousePosition) && !Master2D.disableMouse) || Master2D.highlight;

		if(contained != this.contained)
		{
			this.SetHoverState(contained, scale, time);
		}
	}

	private void SetScaleMatrix()
	{
		if(currentScale != 1)
		{
			// The pivot is converted to pixels: pivot (0.5,0.5) on rect (100,100,100,100) gives
			// (150,150).
			GUIUtility.ScaleAroundPivot(new Vector2(this.currentScale, this.currentScale), new Vector2(this.rect.x + this.rotation.pivot.x * this.rect.width, this.rect.y + this.rotation.pivot.y * this.rect.height));
		}
	}

	public void SetGUIMatrix()
	{
		if(this.rotation.angle != 0)
		{
			GUIUtility.RotateAroundPivot(this.rotation.angle, new Vector2(this.rect.x + this.rotation.pivot.x * this.rect.width, this.rect.y + this.rotation.pivot.y * this.rect.height));
		}
	}

	/// <summary>
	/// Applies rotation, then the scale from earlier tweens. Only after that does it check hover,
	/// so a tween started here affects later frames.
	/// </summary>
	public void SetGUIMatrix(float scale, float time)
	{
		this.SetGUIMatrix();
		this.SetScaleMatrix();
		this.CheckScaleMatrix(scale, time);
	}

	public void SetDepth()
	{
		GUI.depth = this.depth;
	}

	private void DrawContent()
	{
		this.SetDepth();
		this.SetGUIMatrix();

		switch(this.style)
		{
		default:
			GUI.Label(this.rect, this.content, Master2D.StyleEditor(this));
			break;

		case StyleType.image:
			if(this.content.image != null)
			{
				GUI.DrawTexture(this.rect, this.content.image);
			}
			break;
		}

		// Resets the matrix after a rotated draw so the border and later GUI calls are drawn
		// upright.
		if(this.rotation.angle != 0f)
		{
			GUI.matrix = Matrix4x4.identity;
		}
	}

	private void DrawIcon(Texture image, Vector2 pos, Color col)
	{
		// Centers the texture on the normalized point: a 16-pixel icon at (0.5,0.5) on rect
		// (100,100,100,100) lands at (142,142).
		Rect iconPos = new Rect(rect.x + pos.x * rect.width - image.width / 2, rect.y + pos.y * rect.height - image.height / 2, image.width, image.height);

		GUI.color = col;

		GUI.DrawTexture(iconPos, image);
	}

	private void DrawTable()
	{
		// Each column entry gives a vertical line whose x is that value, drawn from its y-0 end to
		// its y-1 end. Each row entry gives a horizontal line in the same way. The line thickness
		// is the width of the line style's background texture, centered on the position.
		if(tableSettings.columns > 0 || tableSettings.rows > 0)
		{
			GUI.color = new Color(1, 1, 1, 0.3f);

			this.tableSettings.UpdateArrays();

			for(int i=0; i<tableSettings.columnWidths.Count; i++)
			{
				GUIStyle lineStyle = Master2D.lineStyle;
				float u = lineStyle.normal.background.width;
				Vector2 to = Aspect.TransformFromRect(new Vector2(tableSettings.columnWidths[i], 1), rect);
				Vector2 from = Aspect.TransformFromRect(new Vector2(tableSettings.columnWidths[i], 0), rect);
				Rect e1 = new Rect(from.x - u / 2, from.y, u, to.y - from.y);

				GUI.Box(e1, string.Empty, lineStyle);
			}

			for(int i=0; i<tableSettings.rowHeights.Count; i++)
			{
				GUIStyle lineStyle = Master2D.lineStyle;
				float u = lineStyle.normal.background.width;
				Vector2 from = Aspect.TransformFromRect(new Vector2( 0, tableSettings.rowHeights[i]), rect);
				Vector2 to = Aspect.TransformFromRect(new Vector2( 1, tableSettings.rowHeights[i]), rect);
				Rect e1 = new Rect(from.x, from.y - u / 2, to.x - from.x, u);

				GUI.Box(e1, string.Empty, lineStyle);
			}
		}
	}

	private void DrawBorder()
	{
		// Selected unlocked elements get the manipulator frame and their pivot and anchor markers.
		// Locked elements get a plain border, red when selected and faint white otherwise.
		if(this.selected && !this.lockPosition)
		{
			GUI.Box(this.rect, string.Empty, Master2D.manipulatorStyle);

			if(this.rotation.type != PivotType.none)
			{
				this.DrawIcon(Master2D.pivotIcon, this.rotation.pivot, Master2D.pivotColor);
			}
			
			if(this.aspectSettings.anchor.anchorType != PivotType.none)
			{
				this.DrawIcon(Master2D.anchorIcon, this.aspectSettings.anchor.anchorPoint, Master2D.anchorColor);
			}
		}
		else
		{
			if (lockPosition) 
			{
				if(this.selected)
				{
					GUI.color = new Color(1, 0, 0, 0.4f);
				}
				else
				{
					GUI.color = new Color(1, 1, 1, 0.2f);
				}
			}

			GUI.Box(this.rect, string.Empty, Master2D.borderStyle);
		}

		this.DrawTable();
	}

	private void DoRendering()
	{
		this.DrawContent();
		this.DrawBorder();
	}

	private void ExecuteEditorMode()
	{
		if(Master2D.hide)
		{
			return;
		}

		if(this.hide)
		{
			return;
		}

		// Locked elements are still drawn but ignore mouse input.
		if(!this.lockPosition)
		{
			this.DoInteraction();
		}

		this.DoRendering();

		if(!this.lockPosition)
		{
			this.RefreshGraphic();
		}
	}

	/// <summary>
	/// Uses the stored screen size as the old context and the current Screen size as the new one.
	/// </summary>
	public void OnResolutionChanged(int oldWidth, int oldHeight)
	{
		this.OnResolution(new Rect(0, 0, this.screenWidth, this.screenHeight), new Rect(0, 0, Screen.width, Screen.height));
	}

	/// <summary>
	/// Converts the rect and then records the new screen size. Setting rect here passes the change
	/// on to this element's own children.
	/// </summary>
	private void OnResolution(Rect oldContext, Rect newContext)
	{
		this.rect = this.aspectSettings.ConvertRectToNewContext(this.rect, oldContext, newContext);

		this.screenWidth = Screen.width;
		this.screenHeight = Screen.height;
	}

	/// <summary>
	/// Only direct children are visited. Deeper levels are reached because each child's rect setter
	/// calls this again.
	/// </summary>
	private void UpdateChildren(Rect oldContext, Rect newContext)
	{
		foreach(Transform tran in transform)
		{
			Element2D r2d = (Element2D) tran.GetComponent(typeof(Element2D));

			if(r2d != null)
			{
				r2d.OnResolution(oldContext, newContext);
			}
		}
	}

	private void OnGUI()
	{
		if(Application.isPlaying)
		{
			return;
		}

		this.ExecuteEditorMode();
	}
}
