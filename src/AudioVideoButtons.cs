/*
 * Draws the top-bar controls for fullscreen, audio mode and help, plus a log-off button and a
 * background strip while a session is logged in. Start keeps the component disabled, so Update and
 * OnGUI do not run, until the translator has loaded and the log-off font and label are set. The
 * help screen is optional: it is found by tag and toggled from the Pause button or the help icon.
 */
using System.Collections;
using UnityEngine;
public class AudioVideoButtons : MonoBehaviour
{
	public int guiDepth = -999;
	public Texture2D icon_goFullScreen;
	public Texture2D icon_goWindowed;
	public Texture2D icon_audioOn;
	public Texture2D icon_audioOff;
	public Texture2D icon_audioSfx;
	public Texture2D icon_help;
	public Texture2D icon_fb_normal;
	public Texture2D icon_fb_hover;
	public Texture2D backgroundStroke;
	public int backgroundMargin;
	public GUIStyle logOffStyle;
	private GUIContent logOffContent;
	private HelpScreen helpScreen;
	private Translator translator;
	private bool loggingOff = false;

	private IEnumerator Start()
	{
		base.enabled = false;
		this.translator = Languages.GetTranslator("localization");
		yield return Languages.WaitForTranslator();
		this.logOffStyle.font = this.translator.font;
		this.logOffContent = new GUIContent(this.translator.Translate("logoff"));
		GameObject helpScreenGO = GameObject.FindWithTag("HelpScreen");
		if (helpScreenGO != null)
		{
			this.helpScreen = helpScreenGO.GetComponent<HelpScreen>();
		}
		base.enabled = true;
		yield break;
	}

	private void Update()
	{
		if (Input.GetButtonDown("Pause") && this.helpScreen != null)
		{
			this.helpScreen.Toggle();
		}
	}

	private void OnGUI()
	{
		GUI.depth = this.guiDepth;
		if (GameSession.loggedIn)
		{
			Rect logOff = Master2D.ScaledRectangle("AV_LOGOFF", this.logOffStyle, this.logOffContent);
			Rect bgRect = Master2D.Rectangle("AV_BG");
			// The strip starts backgroundMargin to the left of the log-off button and runs to the
			// screen's right edge; e.g. button x 600, margin 10 and screen width 1024 give x 590
			// and width 434.
			Rect rect = new Rect(logOff.x - this.backgroundMargin, bgRect.y, Screen.width - (logOff.x - this.backgroundMargin), bgRect.height);
			GUI.DrawTexture(rect, this.backgroundStroke, ScaleMode.StretchToFill);
			if (ButtonManager.Button("AV_LOGOFF", this.logOffContent, this.logOffStyle))
			{
				// The flag blocks a second log-off coroutine while the first is still waiting on
				// GameSession.LogOff.
				if (!this.loggingOff)
				{
					base.StartCoroutine(this.DoLogOff());
				}
			}
			Texture2D icon_fb = (!ButtonManager.ButtonOver("AV_LOGOFF") || !ButtonManager.activated) ? this.icon_fb_normal : this.icon_fb_hover;
			GUI.DrawTexture(Master2D.Rectangle("LOGOFF_ICON"), icon_fb, ScaleMode.StretchToFill);
		}
		else
		{
			Master2D.Image("AV_BG");
		}
		// Shows the icon for the mode that a click switches to.
		Texture2D icon = (!Screen.fullScreen) ? this.icon_goFullScreen : this.icon_goWindowed;
		if (ButtonManager.ToggleButton("FULLSCREEN_ICON", icon))
		{
			GameSettings.ToggleFullScreen();
		}
		// This default covers any audio mode without a case below.
		Texture2D icon2 = this.icon_audioOn;
		switch (GameSettings.audioMode)
		{
		case GameSettings.AudioMode.on:
			icon2 = this.icon_audioOn;
			break;
		case GameSettings.AudioMode.off:
			icon2 = this.icon_audioOff;
			break;
		case GameSettings.AudioMode.sfx:
			icon2 = this.icon_audioSfx;
			break;
		}
		// Toggles only on an event where the left mouse button is also released.
		if (ButtonManager.ToggleButton("AUDIO_ICON", icon2) && Input.GetMouseButtonUp(0))
		{
			GameSettings.ToggleAudio();
		}
		if (ButtonManager.ToggleButton("HELP_ICON", this.icon_help))
		{
			if (this.helpScreen != null)
			{
				this.helpScreen.Toggle();
			}
		}
	}

	private IEnumerator DoLogOff()
	{
		this.loggingOff = true;
		yield return base.StartCoroutine(GameSession.LogOff());
		this.loggingOff = false;
		yield break;
	}
}
