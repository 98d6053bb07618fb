using UnityEngine;

/// <summary>
/// This singleton class is the gateway to modify
/// gameplay settings in realtime or others that must
/// be saved between scenes.
/// </summary>
public class GameSettings
{		
    // Makes it possible to turn off all sound.
    public enum AudioMode { on, sfx, off }
    public static AudioMode audioMode = AudioMode.on;
    public static Vector3 gravity = new Vector3(0.0f, -20.0f, 0.0f);

	
    /// <summary>
    /// Loads the preferences.
    /// </summary>
    public static void Load()
    {
        // 0 means on, so sound is on when nothing is saved.
        audioMode = (AudioMode)EncryptedPrefs.GetInt("_audio", 0);

        ApplyAudio();
    }

    private static Resolution[] resolutions;
    private static Resolution nativeResolution;
    private static Resolution windowedResolution;

    /// <summary>
    /// Uses the last entry as native, which assumes the list runs from low to high; an empty list
    /// would throw.
    /// </summary>
    private static void GetResolutions ()
	{
        resolutions = Screen.resolutions;
        windowedResolution = new Resolution();
        windowedResolution.width = 950;
        windowedResolution.height = 500;

        nativeResolution = resolutions[resolutions.Length - 1];

        Debug.Log ("Resolutions acquired: ");
        for (int i = 0; i < resolutions.Length; i++)
        {
            Resolution r = resolutions[i];

            Debug.Log ("Resolution[" + i + "] = (" + r.width + "x" + r.height + ")");
        }
	}
	
	/// <summary>
	/// Toggles the aspect ratio between full screen and windowed mode.
	/// </summary>
	public static void ToggleFullScreen()
	{
		if (resolutions == null)
			GetResolutions ();
		
		// Leaving full screen keeps the current size; entering full screen uses the native
		// resolution.
		if (Screen.fullScreen)
        {	
            Screen.fullScreen = false;
		}
		else
		{
            Screen.SetResolution(nativeResolution.width, nativeResolution.height, true);					
        }
    }

    /// <summary>
    /// Toggles the state of the audio.
    /// </summary>
    public static AudioMode ToggleAudio()
	{
        // Moves to the next mode, assumed to wrap from off back to on.
        SetAudio((AudioMode)(Utils.CycleEnum(audioMode, 1)));

        return GameSettings.audioMode;
	}


    public static void SetAudio(AudioMode target)
    {
        audioMode = target;

        // Saved as a string under the same key that Load reads as an int.
        EncryptedPrefs.Set("_audio", ((int)(audioMode)).ToString());

        ApplyAudio();
    }

    private static void ApplyAudio()
    {
        Channel sfxch = Channels.GetChannel("sfx");
        Channel musch = Channels.GetChannel("music");
                
        switch (audioMode)
        {
            case AudioMode.on:
			    Channels.SetVolumeForChannel(sfxch, 1f);
                Channels.SetVolumeForChannel(musch, 1f);
                break;				
		    case AudioMode.off:
			    Channels.SetVolumeForChannel(sfxch, 0f);
                Channels.SetVolumeForChannel(musch, 0f);
                break;
            case AudioMode.sfx:
                Channels.SetVolumeForChannel(sfxch, 1.0f);
                Channels.SetVolumeForChannel(musch, 0.0f);
                break;
        }
    }
}
