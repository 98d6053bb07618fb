using UnityEngine;
using System.Collections;

/// <summary>
/// Fades the screen out, loads a scene and fades the new one in. FadeAndLoadScene fades with
/// FaderOnGUI, which covers the GUI too (the menus); the NoGUI forms fade with the GL Fader,
/// which leaves the GUI drawn above it (the HUD while a match ends). The fades count real time
/// and the loading runs on the shared Coroutines runner, so both go on while timeScale is 0.
/// </summary>
public static class SceneLoader {
	public static Texture2D loadingBarBackground;
	public static Texture2D loadingBarForeground;

	private const float defaultFade = 1f;

	public static void FadeAndLoadScene(string scene) {
		FadeAndLoadScene(scene, defaultFade, defaultFade);
	}

	public static void FadeAndLoadScene(string scene, float fadeOut, float fadeIn) {
		Coroutines.Run(FadeAndLoad(scene, fadeOut, fadeIn, true));
	}

	public static void FadeAndLoadSceneNoGUI(string scene) {
		FadeAndLoadSceneNoGUI(scene, defaultFade);
	}

	public static void FadeAndLoadSceneNoGUI(string scene, float fadeOut) {
		Coroutines.Run(FadeAndLoad(scene, fadeOut, defaultFade, false));
	}

	private static IEnumerator FadeAndLoad(string scene, float fadeOut, float fadeIn, bool onGUI) {
		if (onGUI) {
			yield return FaderOnGUI.FadeOut(fadeOut);
		}
		else {
			yield return Fader.FadeOut(fadeOut);
		}
		// A scene still streaming shows the bar until it can load; the load destroys the bar.
		if (!Application.CanStreamedLevelBeLoaded(scene) && loadingBarBackground != null && loadingBarForeground != null) {
			LoadingBar.Create(scene, loadingBarBackground, loadingBarForeground);
		}
		// The level loads at the end of the frame that asks for it, so this goes on in the new
		// scene; the fader's object went with the old one, so the new scene starts black.
		yield return Utils.LoadScene(scene);
		if (onGUI) {
			FaderOnGUI.Maxxed();
			yield return FaderOnGUI.FadeIn(fadeIn);
		}
		else {
			Fader.Maxxed();
			yield return Fader.FadeIn(fadeIn);
		}
	}
}
