// The stand-in's host-facing side (not engine API): registers scenes, loads them, steps frames in the
// engine's order, dispatches messages by name, and resets all engine state between runs.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;

namespace UnityEngine
{
    public static class Engine
    {
        internal class Invocation { public MonoBehaviour owner; public string method; public float at, rate; }

        internal static List<GameObject> objects = new List<GameObject>();
        internal static List<Coroutine> coroutines = new List<Coroutine>();
        internal static List<Invocation> invokes = new List<Invocation>();
        internal static List<Object> pendingDestroys = new List<Object>();
        internal static List<KeyValuePair<Object, float>> delayedDestroys = new List<KeyValuePair<Object, float>>();
        static List<Component> pendingAwake = new List<Component>();
        internal static int loading;
        /// <summary>The thread that runs the frames; the engine's objects belong to it.</summary>
        internal static int thread;
        internal static float levelLoadTime;

        static readonly List<KeyValuePair<string, Action>> scenes = new List<KeyValuePair<string, Action>>();
        static string pendingLevel;
        static bool pendingAdditive;
        internal static int loadedLevel = -1;
        internal static string loadedLevelName = "";

        /// <summary>Seconds of game time one frame lasts (before timeScale).</summary>
        public static float frameTime = 1f / 60f;
        /// <summary>While true, new GameObjects are assets (prefabs): no callbacks, not in the scene.</summary>
        public static bool buildingAssets;
        /// <summary>Every Debug line and ExternalEval script, in order.</summary>
        public static readonly List<string> log = new List<string>();
        /// <summary>Called with each new log line (the host prints them).</summary>
        public static Action<string> onLog;

        // ---- scenes ----

        public static void RegisterScene(string name, Action build) { scenes.Add(new KeyValuePair<string, Action>(name, build)); }
        internal static int SceneIndex(string name) { return scenes.FindIndex(s => s.Key == name); }
        internal static string SceneName(int index) { return index >= 0 && index < scenes.Count ? scenes[index].Key : null; }
        internal static void RequestLoad(string name, bool additive)
        {
            if (SceneIndex(name) < 0) { Debug.LogError("Level '" + name + "' couldn't be loaded because it is not registered."); return; }
            pendingLevel = name;
            pendingAdditive = additive;
        }

        /// <summary>Loads a registered scene now (the player's first load, or a test's).</summary>
        public static void LoadScene(string name) { LoadScene(name, false); }
        public static void LoadScene(string name, bool additive)
        {
            int index = SceneIndex(name);
            if (index < 0) throw new ArgumentException("Unknown scene " + name);
            if (!additive)
            {
                foreach (GameObject go in objects.ToArray())
                    if (!go.destroyed && go.transform.parent == null && !go.persistent) DestroyNow(go);
                loadedLevel = index;
                loadedLevelName = name;
                levelLoadTime = Time.time;
            }
            Build(scenes[index].Value);
            foreach (MonoBehaviour mb in Behaviours()) Send(mb, "OnLevelWasLoaded", index);
        }

        /// <summary>Runs a builder with Awake deferred until it ends, as a scene or prefab is loaded.</summary>
        public static void Build(Action build)
        {
            loading++;
            try { build(); }
            finally { loading--; }
            if (loading > 0) return;
            while (pendingAwake.Count > 0)
            {
                Component[] batch = pendingAwake.ToArray();
                pendingAwake.Clear();
                foreach (Component c in batch) Wake(c);
            }
        }

        /// <summary>Builds prefabs: objects that are assets, not in the scene, until instantiated.</summary>
        public static GameObject Asset(Func<GameObject> build)
        {
            bool was = buildingAssets;
            buildingAssets = true;
            try { return build(); }
            finally { buildingAssets = was; }
        }

        // ---- lifecycle ----

        internal static void Added(Component c)
        {
            if (c.gameObject.isAsset) return;
            if (loading > 0) pendingAwake.Add(c);
            else Wake(c);
        }

        static void Wake(Component c)
        {
            MonoBehaviour mb = c as MonoBehaviour;
            if (mb == null) { if (!c.destroyed && c.gameObject.active) c.EngineAwake(); return; }
            if (mb.destroyed || mb.awoken || !mb.gameObject.active) return;
            mb.awoken = true;
            Send(mb, "Awake");
            if (mb.enabled && !mb.destroyed && mb.gameObject.active) Send(mb, "OnEnable");
        }

        internal static void Activate(MonoBehaviour mb)
        {
            if (!mb.awoken) { if (loading > 0) pendingAwake.Add(mb); else Wake(mb); }
            else if (mb.enabled) Send(mb, "OnEnable");
        }

        internal static IEnumerable<MonoBehaviour> Behaviours()
        {
            foreach (GameObject go in objects.ToArray())
            {
                if (go.destroyed || !go.active) continue;
                foreach (Component c in go.components.ToArray())
                {
                    MonoBehaviour mb = c as MonoBehaviour;
                    if (mb != null && !mb.destroyed && mb.awoken && mb.enabled && go.active) yield return mb;
                }
            }
        }

        static void CallAll(string method)
        {
            foreach (MonoBehaviour mb in Behaviours())
                if (mb.started && HasMethod(mb.GetType(), method)) Send(mb, method);
        }

        internal static void DestroyNow(Object obj)
        {
            if (obj.destroyed) return;
            GameObject go = obj as GameObject;
            if (go != null)
            {
                foreach (Transform child in go.transform) DestroyNow(child.gameObject);
                foreach (Component c in go.components.ToArray()) DestroyComponent(c);
                go.destroyed = true;
                objects.Remove(go);
                Transform p = go.transform.parent;
                if (p != null) p.children.Remove(go.transform);
                return;
            }
            Component comp = obj as Component;
            if (comp is Transform) { DestroyNow(comp.gameObject); return; }
            if (comp != null) { DestroyComponent(comp); comp.gameObject.components.Remove(comp); return; }
            obj.destroyed = true;
        }

        static void DestroyComponent(Component c)
        {
            if (c.destroyed) return;
            if (c is AudioSource) ((AudioSource)c).Stop();
            MonoBehaviour mb = c as MonoBehaviour;
            if (mb != null && mb.awoken)
            {
                if (mb.enabled && mb.gameObject.active) Send(mb, "OnDisable");
                Send(mb, "OnDestroy");
                mb.StopAllCoroutines();
                invokes.RemoveAll(i => i.owner == (object)mb);
            }
            c.destroyed = true;
        }

        // ---- frames ----

        /// <summary>Runs frames in the engine's order.</summary>
        public static void Step(int frames = 1)
        {
            for (int i = 0; i < frames; i++) Frame();
        }

        static void Frame()
        {
            thread = Environment.CurrentManagedThreadId;
            Time.frameCount++;
            Time.deltaTime = frameTime * Time.timeScale;
            Time.time += Time.deltaTime;
            // realtimeSinceStartup advances by exactly one frameTime each frame, unaffected by
            // timeScale, instead of following the wall clock as it does in Unity.
            Time.realtimeSinceStartup += frameTime;
            Input.BeginFrame();

            foreach (MonoBehaviour mb in Behaviours())
                if (!mb.started) { mb.started = true; Send(mb, "Start"); }
            // FixedUpdate and the physics step run once per frame whenever deltaTime is positive,
            // so their rate follows frameTime. Unity instead runs them on its own fixed timestep,
            // zero or several times in one frame depending on the elapsed time.
            if (Time.deltaTime > 0f)
            {
                CallAll("FixedUpdate");
                Physics.Simulate();
            }
            CallAll("Update");
            foreach (Object a in Object.FindObjectsOfType(typeof(Animation))) if (((Animation)a).enabled) ((Animation)a).Tick();
            foreach (Object e in Object.FindObjectsOfType(typeof(ParticleEmitter))) ((ParticleEmitter)e).Tick(Time.deltaTime);
            foreach (Object p in Object.FindObjectsOfType(typeof(ParticleAnimator))) ((ParticleAnimator)p).Tick();
            foreach (Invocation inv in invokes.ToArray())
            {
                if (inv.at > Time.time || !invokes.Contains(inv)) continue;
                if (inv.rate > 0f) inv.at += inv.rate; else invokes.Remove(inv);
                if (inv.owner.destroyed) { invokes.Remove(inv); continue; }
                CallMethod(inv.owner, inv.method, null, false);
            }
            foreach (Coroutine c in coroutines.ToArray())
            {
                if (c.owner.destroyed) c.Stop();
                if (c.done) { coroutines.Remove(c); continue; }
                if (c.Ready()) c.Advance();
            }
            CallAll("LateUpdate");
            Camera.RenderAll();
            GUI.RunFrame();

            foreach (KeyValuePair<Object, float> d in delayedDestroys.ToArray())
                if (d.Value <= Time.time) { delayedDestroys.Remove(d); if (!pendingDestroys.Contains(d.Key)) pendingDestroys.Add(d.Key); }
            while (pendingDestroys.Count > 0)
            {
                Object[] batch = pendingDestroys.ToArray();
                pendingDestroys.Clear();
                foreach (Object o in batch) DestroyNow(o);
            }
            if (pendingLevel != null)
            {
                string level = pendingLevel;
                pendingLevel = null;
                LoadScene(level, pendingAdditive);
            }
            Input.EndFrame();
        }

        // ---- input, fed by the host; it takes effect at the start of the next frame ----

        /// <summary>Frames a user's pointer rests on what it clicks before the button goes down (half a second).</summary>
        public const int ClickFrames = 30;

        /// <summary>
        /// A mouse click at a point of the screen (GUI coordinates: y grows downwards): the pointer
        /// moves there in the next frame and rests there, as a user's does, before the button goes
        /// down ClickFrames frames later and up in the frame after.
        /// </summary>
        public static void Click(float x, float y)
        {
            Input.Queue(() =>
            {
                Input.MoveMouse(new Vector2(x, y));
                Later(ClickFrames, () =>
                {
                    Input.Press("m:0");
                    Input.AddEvent(EventType.MouseDown, KeyCode.None, '\0');
                    Input.NextFrame(() =>
                    {
                        Input.Release("m:0");
                        Input.AddEvent(EventType.MouseUp, KeyCode.None, '\0');
                    });
                });
            });
        }
        static void Later(int frames, Action a) { Input.NextFrame(frames <= 1 ? a : () => Later(frames - 1, a)); }
        /// <summary>A key pressed and released (held for one frame).</summary>
        public static void Key(KeyCode key) { Key(key, '\0'); }
        public static void Key(string key) { Key(Input.Key(key)); }
        static void Key(KeyCode key, char character)
        {
            Input.Queue(() =>
            {
                Input.Press("k:" + key);
                Input.AddEvent(EventType.KeyDown, key, character);
                Input.ReleaseNextFrame("k:" + key);
            });
        }
        /// <summary>Typed text: one key event a character.</summary>
        public static void Type(string text)
        {
            foreach (char c in text)
            {
                KeyCode k = char.IsLetter(c) ? (KeyCode)((int)KeyCode.A + char.ToLowerInvariant(c) - 'a')
                    : char.IsDigit(c) ? (KeyCode)((int)KeyCode.Alpha0 + c - '0') : c == ' ' ? KeyCode.Space : KeyCode.None;
                Key(k, c);
            }
        }
        /// <summary>A named button (Jump, Attack, Fire1...) held down until released.</summary>
        public static void PressButton(string name) { Input.Queue(() => Input.Press("b:" + name)); }
        public static void ReleaseButton(string name) { Input.Queue(() => Input.Release("b:" + name)); }
        public static void SetAxis(string name, float value) { Input.Queue(() => Input.SetAxis(name, value)); }

        /// <summary>What the last frame's GUI drew: labels, buttons, boxes, fields and images with their screen rects.</summary>
        public static List<GUIRecord> screen { get { return new List<GUIRecord>(GUI.records); } }

        // ---- messages ----

        static readonly Dictionary<string, MethodInfo[]> methodCache = new Dictionary<string, MethodInfo[]>();

        static MethodInfo[] Methods(Type type, string name)
        {
            string key = type.FullName + ":" + name;
            MethodInfo[] found;
            if (methodCache.TryGetValue(key, out found)) return found;
            List<MethodInfo> list = new List<MethodInfo>();
            for (Type t = type; t != null && t != typeof(MonoBehaviour); t = t.BaseType)
                foreach (MethodInfo m in t.GetMethods(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                    if (m.Name == name && m.GetParameters().Length <= 1 && !m.IsAbstract && !list.Exists(o => o.GetBaseDefinition() == m.GetBaseDefinition())) list.Add(m);
            found = list.ToArray();
            methodCache[key] = found;
            return found;
        }

        static bool HasMethod(Type type, string name) { return Methods(type, name).Length > 0; }

        /// <summary>An image effect's OnRenderImage(source, destination), where the script has one.</summary>
        internal static bool SendImage(MonoBehaviour target, RenderTexture src, RenderTexture dst)
        {
            MethodInfo m = null;
            for (Type t = target.GetType(); t != null && t != typeof(MonoBehaviour) && m == null; t = t.BaseType)
                m = t.GetMethod("OnRenderImage", BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly, null, new[] { typeof(RenderTexture), typeof(RenderTexture) }, null);
            if (m == null) return false;
            try { m.Invoke(target, new object[] { src, dst }); }
            catch (TargetInvocationException e) { Debug.LogException(e.InnerException); }
            return true;
        }

        /// <summary>Calls a method by name, public or not, with or without its parameter; starts a coroutine when it returns one.</summary>
        internal static bool Send(MonoBehaviour target, string name) { return Send(target, name, null); }
        internal static bool Send(MonoBehaviour target, string name, object value)
        {
            if (!HasMethod(target.GetType(), name)) return false;
            object result = CallMethod(target, name, value, value != null);
            IEnumerator routine = result as IEnumerator;
            if (routine != null && !target.destroyed) target.StartCoroutine(routine, null);
            return true;
        }

        internal static object CallMethod(MonoBehaviour target, string name, object value, bool hasArg)
        {
            MethodInfo[] ms = Methods(target.GetType(), name);
            if (ms.Length == 0) return null;
            MethodInfo m = Array.Find(ms, x => x.GetParameters().Length == (hasArg ? 1 : 0)) ?? ms[0];
            ParameterInfo[] ps = m.GetParameters();
            object[] args = new object[ps.Length];
            if (ps.Length == 1)
            {
                Type pt = ps[0].ParameterType;
                if (value != null && !pt.IsInstanceOfType(value) && value is IConvertible)
                    value = pt.IsEnum ? Enum.Parse(pt, value.ToString()) : Convert.ChangeType(value, pt, System.Globalization.CultureInfo.InvariantCulture);
                args[0] = value ?? (pt.IsValueType ? Activator.CreateInstance(pt) : null);
            }
            try { return m.Invoke(target, args); }
            catch (TargetInvocationException e) { Debug.LogException(e.InnerException); return null; }
        }

        // ---- helpers ----

        internal static Component[] ToArray(List<Component> list, Type type)
        {
            Component[] a = (Component[])Array.CreateInstance(typeof(Component).IsAssignableFrom(type) ? type : typeof(Component), list.Count);
            list.CopyTo(a);
            return a;
        }
        internal static T[] ToArray<T>(List<Component> list)
        {
            T[] a = new T[list.Count];
            for (int i = 0; i < a.Length; i++) a[i] = (T)(object)list[i];
            return a;
        }

        internal static void Log(string line)
        {
            log.Add(line);
            if (onLog != null) onLog(line);
        }

        /// <summary>Forgets every object, scene, input and setting, so the next run starts clean.</summary>
        public static void Reset()
        {
            thread = Environment.CurrentManagedThreadId;
            foreach (GameObject go in objects.ToArray())
            {
                go.destroyed = true;
                foreach (Component c in go.components) c.destroyed = true;
            }
            objects.Clear(); coroutines.Clear(); invokes.Clear(); pendingDestroys.Clear(); delayedDestroys.Clear(); pendingAwake.Clear();
            scenes.Clear(); pendingLevel = null; loadedLevel = -1; loadedLevelName = ""; loading = 0; buildingAssets = false;
            log.Clear(); onLog = null; frameTime = 1f / 60f; levelLoadTime = 0f;
            Time.time = 0f; Time.deltaTime = 0f; Time.realtimeSinceStartup = 0f; Time.frameCount = 0; Time.timeScale = 1f;
            // Each run starts from the same random seed, so runs repeat, whereas Unity seeds its
            // generator differently each launch.
            Random.seed = 0;
            Input.Reset(); GUI.Reset(); Screen.Reset(); Application.Reset(); PlayerPrefs.DeleteAll(); PlayerPrefs.file = null; Resources.folder = null; Physics.Reset(); Camera.Reset();
        }

        static Engine() { Time.timeScale = 1f; }
    }
}
