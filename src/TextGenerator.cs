using UnityEngine;
using System.Collections.Generic;

public class TextGenerator : MonoBehaviour {

	private new GUIText guiText;
	private GUIText[] dropshadows; //holder for our GUI text that will make drop shadows

	public Color foregroundColor = Color.white; //color of the text
	public Color dropshadowColor = Color.black; //color of the drop shadows

	public Font font; //font of the text
	public Vector2[] offsets;

	public int fontSize = 22; //size of the text
	public int dropShadowCount = 8;

	private Dictionary<string, Texture2D> textures = new Dictionary<string, Texture2D>();

	void Start() {

		transform.parent = null;
		transform.position = Vector3.up; //move our TextGenerator gameObject
		transform.rotation = Quaternion.identity; //reset the gameObject rotation
		transform.localScale = Vector3.one; //reset the gameObject scale

		guiText = gameObject.AddComponent<GUIText>(); //add an instance of guiText

		dropshadows = new GUIText[dropShadowCount];
		for (int i = 0; i < dropShadowCount; i++) {
			GameObject go = new GameObject("dropshadow " + i);
			// Shadow objects need the TextGenerator layer for the off-screen camera to draw them.
			go.layer = LayerMask.NameToLayer("TextGenerator");
			go.transform.parent = transform;
			go.transform.position = Vector3.up;
			dropshadows[i] = go.AddComponent<GUIText>();
		}

		// The camera is disabled so it only draws when Render is called explicitly from
		// CreateText.
		GetComponent<Camera>().enabled = false;
	}
	
	public void SetFont(Font newFont) {
		font = newFont;
	}
	private void SetFont(Font f, ref GUIText gt) {
		gt.font = f;
	}
	

	public Texture2D GetText(string text) {
		 return GetText(text, font, fontSize, foregroundColor, dropshadowColor, offsets);
	}
	
	public Texture2D GetText(string text, int fontSize) {
		return GetText(text, font, fontSize, foregroundColor, dropshadowColor, offsets);
	}
	
	public Texture2D GetText(string text, int fontSize, params Vector2[] offsets) {
		return GetText(text, font, fontSize, foregroundColor, dropshadowColor, offsets);
	}
	
	public Texture2D GetText(string text, int fontSize, Color foreground, params Vector2[] offsets) {
		return GetText(text, font, fontSize, foreground, dropshadowColor, offsets);
	}
	
	public Texture2D GetText(string text, Font font, int fontSize, Color foregroundColor, Color backgroundColor, params Vector2[] offsets) {
		// The cache is keyed on the text with its font, size, colours and offsets.
		string key = text + font + fontSize + foregroundColor + backgroundColor + string.Join(",", System.Array.ConvertAll(offsets, o => o.ToString()));
		if (!textures.ContainsKey(key)) {
			textures.Add(key, CreateText(text, font, fontSize, foregroundColor, backgroundColor, offsets));
		}
		return textures[key];
	}

	
	private Texture2D CreateText(string text, Font font, int fontSize, Color foregroundColor, Color backgroundColor, params Vector2[] offsets) {
		SetFont(font, ref guiText);

		guiText.material.color = foregroundColor; //color of the text
		guiText.fontSize = fontSize; //size of the text
		guiText.text = text; // the text

		//setup the drop shadows to match
		for (int i = 0; i < dropshadows.Length; i++) {
			
			GUIText txt = dropshadows[i];
			txt.fontSize = fontSize;
			txt.text = text;
			txt.font = font;
			// Shadows beyond the supplied offsets are made fully transparent instead of removed,
			// so dropShadowCount is the upper limit on usable offsets.
			if (i < offsets.Length) {
				txt.pixelOffset = offsets[i];
				txt.material.color = backgroundColor;
			}
			else {
				txt.material.color = Color.clear;
			}
		}
		GetComponent<Camera>().Render(); //render the text to our RenderTexture

		Rect rect = guiText.GetScreenRect(GetComponent<Camera>()); //get the screen dimensions of our rendered text
		// Only visible shadows widen the bounds; merging the clear ones would pad the texture with
		// empty space.
		for (int i = 0; i < offsets.Length && i < dropshadows.Length; i++) {
			rect = Utils.Merge(rect, dropshadows[i].GetScreenRect(GetComponent<Camera>()));
		}

		RenderTexture.active = GetComponent<Camera>().targetTexture;
		Texture2D newText = new Texture2D((int)rect.width, (int)rect.height, TextureFormat.ARGB32, false);
		newText.wrapMode = TextureWrapMode.Clamp;
		
		// On OSX only the text's own area is read, anchored to the bottom of the render texture;
		// elsewhere the text's own area is read starting at its corner.
		if (Application.platform == RuntimePlatform.OSXDashboardPlayer ||
			Application.platform == RuntimePlatform.OSXEditor ||
			Application.platform == RuntimePlatform.OSXPlayer ||
			Application.platform == RuntimePlatform.OSXWebPlayer)
			rect.y = (RenderTexture.active.height - rect.height);
		else
			rect = new Rect(0, 0, rect.width, rect.height);
		
		newText.ReadPixels(rect, 0, 0, false);
		newText.Apply(false);

		// Clearing the active render texture stops later rendering or reads from using the
		// camera's target.
		RenderTexture.active = null;
		return newText;
	}
	
}
