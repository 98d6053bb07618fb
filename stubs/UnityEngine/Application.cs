// Stand-in for the engine's web player services: Application (levels, page address, ExternalEval),
// Screen, PlayerPrefs, Resources, SystemInfo, and WWW / WWWForm doing real HTTP through HttpClient.
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Net.Http;
using System.Threading.Tasks;

namespace UnityEngine
{
    public enum RuntimePlatform
    {
        OSXEditor = 0, OSXPlayer = 1, OSXWebPlayer = 3, OSXDashboardPlayer = 4, WindowsWebPlayer = 5, WindowsEditor = 7
    }

    public static class Application
    {
        /// <summary>The page's address with its query (set by the host).</summary>
        public static string absoluteURL { get; set; }
        public static string dataPath { get; set; }
        /// <summary>
        /// Always the Windows web player, and isEditor and isPlaying below are fixed too, whereas
        /// Unity reports the platform and state it actually runs in.
        /// </summary>
        public static RuntimePlatform platform { get { return RuntimePlatform.WindowsWebPlayer; } }
        public static bool isEditor { get { return false; } }
        public static bool isPlaying { get { return true; } }
        public static int loadedLevel { get { return Engine.loadedLevel; } }
        public static string loadedLevelName { get { return Engine.loadedLevelName; } }

        public static void LoadLevel(string name) { Engine.RequestLoad(name, false); }
        public static void LoadLevel(int index) { Engine.RequestLoad(Engine.SceneName(index), false); }
        public static void LoadLevelAdditive(string name) { Engine.RequestLoad(name, true); }
        public static bool CanStreamedLevelBeLoaded(string name) { return Engine.SceneIndex(name) >= 0; }
        public static bool CanStreamedLevelBeLoaded(int index) { return Engine.SceneName(index) != null; }
        /// <summary>
        /// Nothing is streamed here, so a known level reads as fully loaded at once; Unity reports
        /// how much of it has downloaded.
        /// </summary>
        public static float GetStreamProgressForLevel(string name) { return CanStreamedLevelBeLoaded(name) ? 1f : 0f; }

        /// <summary>Recorded for the host to print; nothing answers it (the host plays the page).</summary>
        public static void ExternalEval(string script) { Engine.Log("ExternalEval: " + script); }

        internal static void Reset() { absoluteURL = "http://localhost/index.html"; dataPath = "http://localhost"; }
        static Application() { Reset(); }
    }

    public struct Resolution
    {
        public int width, height;
    }

    public static class Screen
    {
        public static int width { get; private set; }
        public static int height { get; private set; }
        // The page's size, which the player has when it is not full screen.
        const int pageWidth = 800, pageHeight = 600;
        static bool full;
        /// <summary>Leaving full screen gives the page's size back, as the web player does.</summary>
        public static bool fullScreen
        {
            get { return full; }
            set { if (full && !value) { width = pageWidth; height = pageHeight; } full = value; }
        }
        public static Resolution[] resolutions
        {
            get
            {
                // A fixed list of four sizes, whereas Unity lists the modes the display supports.
                return new[] { new Resolution { width = 800, height = 600 }, new Resolution { width = 1024, height = 768 },
                    new Resolution { width = 1280, height = 720 }, new Resolution { width = 1920, height = 1080 } };
            }
        }
        /// <summary>
        /// The new size shows at once, whereas Unity applies a resolution change only when the
        /// current frame ends.
        /// </summary>
        public static void SetResolution(int w, int h, bool full) { width = w; height = h; fullScreen = full; }
        internal static void Reset() { width = pageWidth; height = pageHeight; fullScreen = false; }
        static Screen() { Reset(); }
    }

    public static class PlayerPrefs
    {
        static readonly Dictionary<string, object> values = new Dictionary<string, object>();
        /// <summary>Where Save keeps the values between runs (set by the host; none by default).</summary>
        public static string file;

        public static bool HasKey(string key) { return values.ContainsKey(key); }
        public static void DeleteAll() { values.Clear(); }
        public static string GetString(string key) { return GetString(key, ""); }
        public static string GetString(string key, string defaultValue) { object v; return values.TryGetValue(key, out v) && v is string ? (string)v : defaultValue; }
        /// <summary>
        /// Each SetString writes the file at once; Unity writes preferences when the application
        /// quits or Save is called.
        /// </summary>
        public static void SetString(string key, string value) { values[key] = value; Save(); }

        public static void Save()
        {
            if (string.IsNullOrEmpty(file)) return;
            List<string> lines = new List<string>();
            foreach (KeyValuePair<string, object> kv in values)
                lines.Add((kv.Value is int ? "i" : kv.Value is float ? "f" : "s") + "\t" + Escape(kv.Key) + "\t" + Escape(Convert.ToString(kv.Value, System.Globalization.CultureInfo.InvariantCulture)));
            File.WriteAllLines(file, lines);
        }
        /// <summary>Reads the values the host's file holds (called by the host at start).</summary>
        public static void Load()
        {
            values.Clear();
            if (string.IsNullOrEmpty(file) || !File.Exists(file)) return;
            foreach (string line in File.ReadAllLines(file))
            {
                string[] p = line.Split('\t');
                if (p.Length != 3) continue;
                string v = Unescape(p[2]);
                values[Unescape(p[1])] = p[0] == "i" ? int.Parse(v) : p[0] == "f" ? float.Parse(v, System.Globalization.CultureInfo.InvariantCulture) : v;
            }
        }
        static string Escape(string s) { return s.Replace("\\", "\\\\").Replace("\t", "\\t").Replace("\n", "\\n"); }
        static string Unescape(string s) { return s.Replace("\\n", "\n").Replace("\\t", "\t").Replace("\\\\", "\\"); }
    }

    public static class Resources
    {
        /// <summary>The folder placeholder assets are loaded from (set by the host).</summary>
        public static string folder;

        public static Object Load(string path) { return Load(path, typeof(Object)); }
        public static Object Load(string path, Type type)
        {
            if (string.IsNullOrEmpty(folder) || !Directory.Exists(folder)) return null;
            // Only the file name of path is matched, in one flat folder, and only images, text and
            // audio are made; Unity looks the whole path up under its Resources folders and loads
            // any asset type.
            foreach (string f in Directory.GetFiles(folder, Path.GetFileName(path) + ".*"))
            {
                string ext = Path.GetExtension(f).ToLowerInvariant();
                Object o = ext == ".png" || ext == ".jpg" ? Texture2D.FromBytes(Path.GetFileNameWithoutExtension(f), File.ReadAllBytes(f))
                    : ext == ".txt" ? new TextAsset(File.ReadAllText(f)) { name = path }
                    : ext == ".ogg" || ext == ".wav" ? (Object)new AudioClip { name = path } : null;
                if (o != null && type.IsInstanceOfType(o)) return o;
            }
            return null;
        }
    }

    public class ScriptableObject : Object
    {
        public static ScriptableObject CreateInstance(Type t) { return (ScriptableObject)Activator.CreateInstance(t, true); }
        public static T CreateInstance<T>() where T : ScriptableObject { return (T)CreateInstance(typeof(T)); }
    }

    public class TextAsset : Object
    {
        readonly string content;
        public TextAsset(string text) { content = text; }
        public string text { get { return content; } }
    }

    /// <summary>There are no asset bundles here; WWW.assetBundle is always null.</summary>
    public class AssetBundle : Object
    {
        public Object mainAsset { get { return null; } }
        public void Unload(bool unloadAllLoadedObjects) { }
    }

    public static class SystemInfo
    {
        /// <summary>
        /// Always true here, whatever the graphics hardware, unlike Unity.
        /// </summary>
        public static bool supportsImageEffects { get { return true; } }
    }

    public sealed class WWWForm
    {
        internal readonly List<KeyValuePair<string, string>> fields = new List<KeyValuePair<string, string>>();
        public void AddField(string fieldName, string value) { fields.Add(new KeyValuePair<string, string>(fieldName, value ?? "")); }
        public void AddField(string fieldName, int value) { AddField(fieldName, value.ToString()); }
    }

    public sealed class WWW
    {
        static readonly HttpClient client = new HttpClient { Timeout = TimeSpan.FromSeconds(30) };
        readonly Task<KeyValuePair<string, byte[]>> task;
        readonly string address;

        public WWW(string url) : this(url, null) { }
        public WWW(string url, WWWForm form)
        {
            address = url;
            task = Fetch(Resolve(url), form);
        }

        /// <summary>A relative address is taken against the page's address, as the browser does.</summary>
        static string Resolve(string url)
        {
            Uri abs;
            if (Uri.TryCreate(url, UriKind.Absolute, out abs) && (abs.Scheme == "http" || abs.Scheme == "https" || abs.Scheme == "file")) return url;
            return new Uri(new Uri(Application.absoluteURL), url).ToString();
        }

        static async Task<KeyValuePair<string, byte[]>> Fetch(string url, WWWForm form)
        {
            try
            {
                Uri u = new Uri(url);
                if (u.IsFile)
                    return File.Exists(u.LocalPath) ? new KeyValuePair<string, byte[]>(null, File.ReadAllBytes(u.LocalPath))
                        : new KeyValuePair<string, byte[]>("Couldn't open file " + u.LocalPath, new byte[0]);
                HttpResponseMessage r = form == null ? await client.GetAsync(u).ConfigureAwait(false)
                    : await client.PostAsync(u, new FormUrlEncodedContent(form.fields)).ConfigureAwait(false);
                byte[] body = await r.Content.ReadAsByteArrayAsync().ConfigureAwait(false);
                return new KeyValuePair<string, byte[]>(r.IsSuccessStatusCode ? null : (int)r.StatusCode + " " + r.ReasonPhrase, body);
            }
            catch (Exception e)
            {
                return new KeyValuePair<string, byte[]>(e.InnerException != null ? e.InnerException.Message : e.Message, new byte[0]);
            }
        }

        /// <summary>Waits for the reply, so that runs do not depend on the network's speed.</summary>
        public bool isDone { get { task.Wait(TimeSpan.FromSeconds(40)); return task.IsCompleted; } }
        public string url { get { return address; } }
        public string error { get { return isDone ? task.Result.Key : null; } }
        public byte[] bytes { get { return isDone ? task.Result.Value : new byte[0]; } }
        public string text { get { return System.Text.Encoding.UTF8.GetString(bytes); } }
        public AudioClip audioClip { get { return GetAudioClip(false); } }
        /// <summary>
        /// The clip holds no sound data and keeps the default length, whereas Unity decodes the
        /// downloaded audio into it.
        /// </summary>
        public AudioClip GetAudioClip(bool threeD) { return new AudioClip { name = FileName, loaded = isDone && error == null }; }
        public AssetBundle assetBundle { get { return null; } }
        public void LoadImageIntoTexture(Texture2D tex) { tex.LoadImage(bytes); if (string.IsNullOrEmpty(tex.name)) tex.name = FileName; }

        string FileName
        {
            get
            {
                string path = address.Split('?')[0];
                return Path.GetFileNameWithoutExtension(path.TrimEnd('/'));
            }
        }
    }
}
