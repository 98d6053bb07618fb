using UnityEngine;
using System.Collections;
using System.Collections.Generic;

/// <summary>
/// One image of the HUD drawn in OnGUI: at the rect last set, or else at the Master2D element
/// named by identifier. It is tinted by mainColor and faded by alpha, and cutoffSettings.right
/// cuts it off on the right (a health bar at 0.5 shows its left half). frames are the images that
/// NextFrame steps through; a score digit holds the ten digit images 0..9 there.
/// </summary>
public class HUDIcon : MonoBehaviour {
	public string identifier;
	public Texture2D texture;
	public Texture2D[] frames = new Texture2D[0];
	public Color mainColor = Color.white;
	public float alpha = 1f;
	public int depth = 0;
	public CutoffSettings cutoffSettings = new CutoffSettings();

	private Rect area;
	private bool hasArea = false;
	private int frame = 0;
	private int fades = 0;

	[System.Serializable]
	public class CutoffSettings {
		/// <summary>
		/// The part of the width shown, from the left: 1 shows all of it, 0 none.
		/// </summary>
		public float right = 1f;
	}

	public Rect rect {
		set {
			area = value;
			hasArea = true;
		}
	}

	/// <summary>
	/// A later fade takes over from one still running.
	/// </summary>
	public Coroutine FadeAlphaTo(float target, float seconds) {
		fades++;
		return StartCoroutine(FadeAlpha(target, seconds, fades));
	}

	IEnumerator FadeAlpha(float target, float seconds, int fade) {
		float from = alpha;
		Timer timer = new Timer(seconds);
		while (timer) {
			if (fade != fades) {
				yield break;
			}
			alpha = Mathf.Lerp(from, target, timer.progress);
			yield return null;
		}
		if (fade == fades) {
			alpha = target;
		}
	}

	/// <summary>
	/// Shows the next image of frames, back to the first after the last.
	/// </summary>
	public void NextFrame() {
		if (frames.Length == 0) {
			return;
		}
		frame = (frame + 1) % frames.Length;
		texture = frames[frame];
	}

	/// <summary>
	/// Writes a number with one icon per decimal place: digits[0] shows the ones, digits[1] the
	/// tens, and so on. Places above the number's first digit show nothing (0 shows a single 0);
	/// places beyond the icons are dropped.
	/// </summary>
	public static void WriteDigits(IList<HUDIcon> digits, int value) {
		int rest = Mathf.Abs(value);
		for (int i = 0; i < digits.Count; i++) {
			HUDIcon digit = digits[i];
			if (i > 0 && rest == 0) {
				digit.texture = null;
			}
			else if (digit.frames.Length >= 10) {
				digit.texture = digit.frames[rest % 10];
			}
			rest /= 10;
		}
	}

	void OnGUI() {
		if (texture == null || alpha <= 0f || cutoffSettings.right <= 0f) {
			return;
		}
		if (!hasArea && string.IsNullOrEmpty(identifier)) {
			return;
		}
		Rect r = hasArea ? area : Master2D.Rectangle(identifier);
		GUI.depth = depth;
		GUI.color = new Color(mainColor.r, mainColor.g, mainColor.b, mainColor.a * alpha);
		if (cutoffSettings.right < 1f) {
			Utils.SimpleStatBar(r, texture, cutoffSettings.right, Utils.DrainDirection.left);
		}
		else {
			GUI.DrawTexture(r, texture);
		}
	}
}
