/*
 * Handles clicks on the help, sound and fullscreen HUD icons and keeps their textures in step with
 * the current settings. Start looks up a tagged help screen. Update refreshes the fullscreen icon
 * every frame, then hit-tests named rectangles when the left button is released and calls the
 * matching toggle.
 */
using UnityEngine;

public class AudioVideoButtonsHUD : MonoBehaviour{
	public HUDIcon btn_fullScreen;
	public HUDIcon btn_help;
	public HUDIcon btn_audio;
	
	public Texture2D icon_goFullScreen;
	public Texture2D icon_goWindowed;
	public Texture2D icon_audioOn;
	public Texture2D icon_audioOff;
	public Texture2D icon_audioSfx;
	public Texture2D icon_help;
	
	HelpScreen helpScreen;
	
	void Start(){
		GameObject helpObject = GameObject.FindWithTag("HelpScreen");
		if(helpObject != null){
			helpScreen = helpObject.GetComponent<HelpScreen>();
		}
		btn_fullScreen.texture = Screen.fullScreen ? icon_goWindowed : icon_goFullScreen;
	}
	
	void Update(){
		btn_fullScreen.texture = Screen.fullScreen ? icon_goWindowed : icon_goFullScreen;
		// With no help screen found, or while it is shown, no clicks are handled.
		if(helpScreen == null || helpScreen.shown) return;
		
		Vector3 mouse = Input.mousePosition;
		// Input.mousePosition counts y from the bottom; flipping it puts the origin at the top
		// left, as in GUI coordinates.
		mouse.y = Screen.height - mouse.y;
		if(Input.GetMouseButtonUp(0)){
			if(Master2D.Rectangle("HELP_ICON").Contains(mouse)){
				helpScreen.Toggle();
			}
			if(Master2D.Rectangle("SOUND_ICON").Contains(mouse)){
				ToggleAudio();
			}
			if(Master2D.Rectangle("FULLSCREEN_ICON").Contains(mouse)){
				ToggleFullScreen();
			}
		}
	}
	
	void ToggleAudio(){
		GameSettings.ToggleAudio();
		Texture2D icon = icon_audioOn;
		// The icon is chosen after toggling, so it shows the new mode.
		switch(GameSettings.audioMode){
			case GameSettings.AudioMode.on:
				icon = icon_audioOn;
				break;
			case GameSettings.AudioMode.off:
				icon = icon_audioOff;
				break;
			case GameSettings.AudioMode.sfx:
				icon = icon_audioSfx;
				break;
		}
		btn_audio.texture = icon;
	}
	
	void ToggleFullScreen(){
		GameSettings.ToggleFullScreen();
	}
}
