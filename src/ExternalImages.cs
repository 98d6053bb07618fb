/*
 * Downloads localized menu images once into a static cache, keyed by identifier and shared by all
 * instances. Initialize drains the imagesToLoad queue and gives each uncached image a transparent
 * 2x2 placeholder texture, which LoadImage fills through DownloadImage at an address built by
 * GetAddress. A static loading flag makes a second run wait for the first. The downloading list
 * makes concurrent requests for the same identifier wait for the cached result. GetImage reads the
 * cache and returns null until an image is stored.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using System.Text;
/*
	This is intended as a global service, but uses a initializer, because we
	need to delay the execution until all the other systems are ready whn they're needed.
*/
public class ExternalImages : Initializer {
  //public fields
    public List<Image> imagesToLoad = new List<Image> ();
    //public static fields
    public static string language = string.Empty;
    public static string baseURL =  string.Empty;
    public static string directory = "lang/";
    public static string imageDirectory = "mainmenu/";
    public static List<string> downloading = new List<string> ();
    private static Dictionary<string, Texture2D> images = new Dictionary<string, Texture2D> ();
    public static bool loadingFinished = false;
    private static bool loading = false;

    /// <summary>
    /// Sets loadingFinished to false first, so WaitUntilReady callers block until this pass or the
    /// one already running completes.
    /// </summary>
    public override IEnumerator Initialize() {
        loadingFinished = false;
        if (loading) { //don't run this more than once
            yield return WaitUntilReady ();
        } else {
            loading = true; //lock the system
            if (language == string.Empty) //don't need to do this if it was already set
            {
                    // Waits for Support's parameters so the language can be read from them, with
                    // the current value as the fallback.
                    yield return Support.WaitForParameters ();
                language = Support.GetParameter ("language", language);
            }
            while (imagesToLoad.Count > 0) {
                Image img = imagesToLoad [0];
                if (!images.ContainsKey (img.identifier)) {
                    Texture2D holder = new Texture2D (2, 2, TextureFormat.ARGB32, false);
                    holder.SetPixels (new Color [] { Color.clear, Color.clear, Color.clear, Color.clear });
                    holder.Apply ();
                    string address = GetAddress (img.fileName);
                    yield return Coroutines.Run (LoadImage (img.identifier, holder, address));
                }
                imagesToLoad.RemoveAt (0);//remove img Image from the list of images
            }
            loading = false; //unlock the system
        }
        loadingFinished = true;
    }

    static IEnumerator LoadImage (string imageID, Texture2D img, string address) {
        yield return Coroutines.Run (LoadImage (imageID, img, address, false));
    }

    static IEnumerator LoadImage (string imageID, Texture2D img, string address, bool reload) {
        // WaitForImage only returns once the identifier is in images, which the other download
        // adds when it ends.
        if (downloading.Contains (imageID)) { //if another thread is downloading the same imageID, then come back to this one after the other is done
            yield return WaitForImage (imageID);
        }
        if (images.ContainsKey (imageID)) { //premature break if the image has already been loaded
            if (!reload) {
                img = GetImage (imageID);
                yield break;
            } else {
                images.Remove (imageID);
            }
        }
        // Marking the identifier before the download lets other callers see that a request is in
        // progress.
        downloading.Add (imageID);
        // Keeps the texture alive across scene loads, because the cache outlives any single scene.
        DontDestroyOnLoad (img);
        yield return Coroutines.Run (DownloadImage (img, address));
        downloading.Remove (imageID);
        // A failed download still stores the texture, so the identifier keeps its transparent
        // placeholder.
        images.Add(imageID, img);
    }

    public static IEnumerator DownloadImage (Texture2D img, string address) {
        Debug.Log ("Downloading image: " + address);
        WWW www = new WWW (address);
        yield return www;

        if (!string.IsNullOrEmpty (www.error)) {
            Debug.LogError ("EXTERNAL IMAGES: Error downloading image from: " + address + "\n" + www.error);
            yield break;
        }
        www.LoadImageIntoTexture (img);
    }

    public static string GetAddress(string filename) {
        // if is in the editor
        if (Application.platform == RuntimePlatform.OSXEditor ||
            Application.platform == RuntimePlatform.WindowsEditor) {
            // In the editor, baseURL is replaced by a file URL to the project's Assets folder; on
            // other platforms its current value is used.
            baseURL = "file://" + Application.dataPath + "/";
        }
        StringBuilder builder = new StringBuilder();
        builder.Append(baseURL);
        builder.Append(directory);
        builder.Append(language);
        builder.Append("/");
        builder.Append(imageDirectory);
        builder.Append(filename);
        // With an empty baseURL, language us and file play.png, the result is
        // lang/us/mainmenu/play.png.
        return builder.ToString();
    }

    public static Texture2D GetImage (string imageID) {
        if (images.ContainsKey (imageID))
            return images[imageID];
        else
            return null;
    }

    [System.Serializable]
    public class Image {
        public string identifier;
        public string fileName;
    }

    public static Coroutine WaitUntilReady () {
        return Coroutines.Run (Wait ());
    }

    static IEnumerator Wait () {
        while (!loadingFinished) {
            yield return null;
        }
    }

    public static Coroutine WaitForImage (string imageId) {
        return Coroutines.Run (WaitImage (imageId));
    }

    static IEnumerator WaitImage(string id) {
        while (!images.ContainsKey (id)) {
            yield return null;
        }
    }
}
