/*
 * Hands out Translator objects per subject and language, cached statically under a
 * subject_language key so every scene shares them. On a cache miss it returns a placeholder
 * translator at once, built from the mirror JSON, whose empty dictionary makes every lookup return
 * its key. Download then fetches the real JSON and reloads that same object in place, and
 * DownloadFont attaches the font from the cache or from an asset bundle. runCount counts requests
 * in flight, and WaitForTranslator yields until it reaches zero.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using System.Text;
/*
	This script should be instantiated in each scene that needs it,
	it uses are JSON file with an internal structure to load the
	correct dictionary for a given language.
*/

public class Languages : MonoBehaviour {
	//public static fields
	public static string language = "us";
	public static string directory = "lang/";
	public static string fileExtension = ".json.txt";
  public static string imageDirectory = "mainmenu/";
	public static bool isLocal = false;
	//mirror file, used to test key entries, language = "mirror", so all getters send back the key
    public const string mirrorFile = "{\"language\":\"mirror\",\"subject\":\"mirror\",\"dictionary\":{}}";
    /// <summary>
    /// Raised before and lowered after each translator or font request; zero means nothing is
    /// pending.
    /// </summary>
    private static int runCount = 0;
	private static Dictionary<string,Translator> translators = new Dictionary<string, Translator>();
    //if this has not been defined yet, creates a new translator with all entries being the same as the key for translation
    private static Translator _mirror = null;
    private static Translator mirror {
        get {
            if (_mirror == null)
                _mirror = new Translator (mirrorFile, "mirror");
            return _mirror;
        }
    }
	//public fields
	public Font defaultFont;
	//private properties
    private static Font _defaultFont;
	private static Dictionary<string,Font> fonts = new Dictionary<string, Font> ();
	//cleanup
    private static List<AssetBundle> cleanupList = new List<AssetBundle> ();
	void OnApplicationQuit() {
        foreach (AssetBundle a in cleanupList) {
            // Unload(false) frees the bundle's data but keeps the fonts already loaded from it.
            a.Unload(false);
        }
    }
	
	static void CheckOnline () {
		// Only the web player and editor change isLocal; other platforms keep its current value.
		if(Application.platform == RuntimePlatform.OSXWebPlayer ||
            Application.platform == RuntimePlatform.WindowsWebPlayer)
				isLocal = false;
		else if (Application.platform == RuntimePlatform.OSXEditor ||
            Application.platform == RuntimePlatform.WindowsEditor) 
				isLocal = true;
	}

  void Awake () {
    CheckOnline ();
      // Only the first instance's defaultFont is kept, and it is marked to survive scene loads.
      if (_defaultFont == null) {
          _defaultFont = defaultFont;
          DontDestroyOnLoad(_defaultFont);
      }
    language = Support.GetParameter ("language", language);
  }

	static IEnumerator WaitForTranslatorImpl () {
		while (runCount > 0) {
			yield return null;
		}
	}
	public static Coroutine WaitForTranslator() {
		return Coroutines.Run(WaitForTranslatorImpl());
	}
	
	static IEnumerator Download (Translator t, string address) {
        WWW www = new WWW (address);
        runCount ++;
        yield return www;
        runCount --;

        if (!string.IsNullOrEmpty (www.error)) {
            Debug.LogError ("Error downloading translator from: " + address + "\n" + www.error);
            yield break;
        }
        // Reloads the placeholder translator already returned to callers, so they get the real
        // text without fetching it again; invalid JSON makes LoadDictionary throw here.
        t.LoadDictionary (www.text, address);
        if (fonts.ContainsKey(t.fontName)) {
            t.font = fonts[t.fontName];
        } else {
            // Started without waiting, so a translator's text can be ready before its font.
            Coroutines.Run(DownloadFont(t));
        }   
    }

    static IEnumerator DownloadFont(Translator t) {

        StringBuilder builder = new StringBuilder();
        string baseURL = string.Empty;
        string fileName = t.fontName + ".unity3d";
        	if(Application.platform == RuntimePlatform.OSXWebPlayer ||
               Application.platform == RuntimePlatform.WindowsWebPlayer) {
        	    baseURL = string.Empty;
        	} else if(Application.platform == RuntimePlatform.OSXEditor ||
                      Application.platform == RuntimePlatform.WindowsEditor) {
        	    baseURL = "file://" + Application.dataPath + "/";
        	}
        builder.Append(baseURL);
        builder.Append(directory);
        builder.Append(language);
        builder.Append("/fonts/");
        builder.Append(fileName);
        string address = builder.ToString();
        WWW www = new WWW (address);
        runCount ++;
        yield return www;
        runCount --;
        // On failure the font name is mapped to the default font, so later translators that use it
        // take the cached default instead of downloading again.
        if (!string.IsNullOrEmpty (www.error)) {
            Debug.LogError ("Error downloading font from '" + baseURL + "'. Reverting to default: '" + _defaultFont.name + "'");
            if (fonts.ContainsKey(t.fontName)) {
                t.font = fonts[t.fontName];
            } else {
                t.font = _defaultFont;
                fonts.Add(t.fontName, t.font);
            }
            yield break;
        }
        // Checked again after the wait, because another translator's download of the same font may
        // have finished first.
        if (fonts.ContainsKey(t.fontName)) {
            t.font = fonts[t.fontName];
            yield break;
        }
        AssetBundle bundle = www.assetBundle;
        if (bundle != null) {
            cleanupList.Add (bundle);
            Object go = bundle.mainAsset;
            if (go != null) {
                // The bundle's main asset is taken as the font; the cast throws if it is another
                // type.
                t.font = (Font)go;
                fonts.Add(t.fontName, (Font)go);
                DontDestroyOnLoad(go);
            } else {
                Debug.Log("Couldn't load resource");
            }
        } else {
            Debug.Log("Couldn't load resource");
        }
    
    }

	static Translator AttemptDownload (string subject, string language, string key) {
        StringBuilder builder = new StringBuilder();
        string baseURL = string.Empty;
        	if(Application.platform == RuntimePlatform.OSXWebPlayer || Application.platform == RuntimePlatform.WindowsWebPlayer) {
        	    baseURL = string.Empty;
        	} else if(Application.platform == RuntimePlatform.OSXEditor || Application.platform == RuntimePlatform.WindowsEditor) {
        	    baseURL = "file://" + Application.dataPath + "/";
        	}
        builder.Append(baseURL);
        builder.Append(directory);
        builder.Append(language);
        builder.Append("/");
        builder.Append(subject);
        builder.Append(fileExtension);
        // With no base URL, language us and subject Menu, the address is lang/us/Menu.json.txt.
        string address = builder.ToString();
		// Starts as a mirror translator and is stored before the download begins, so callers can
		// use it at once.
		Translator t = new Translator (mirrorFile, address);
		if (!translators.ContainsKey(key)) {
		    translators.Add (key, t);
		} else {
		    translators[key] = t;
		}
		Coroutines.Run (Download (t, address));
		return t;
	}

    public static Translator GetTranslator (string subject) {
		CheckOnline ();
        StringBuilder builder = new StringBuilder(subject);
        builder.Append("_");
        builder.Append(language);
        // Subject Menu with language us gives the key Menu_us, so changing the language selects a
        // different cache entry.
        string key = builder.ToString();
        if (translators.ContainsKey (key)) {
            return translators[key];
        } else {
            
            return AttemptDownload (subject, language, key);
        }
    }
}
