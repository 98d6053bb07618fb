// Stand-in for the engine's animation and audio: clips by name with a length; Play, CrossFade,
// Blend, Stop and AnimationState advance with game time (no skinning). Audio sources keep their
// state and play time; no sound is made.
using System;
using System.Collections;
using System.Collections.Generic;

namespace UnityEngine
{
    public enum WrapMode { Default = 0, Once = 1, Clamp = 1, Loop = 2, PingPong = 4, ClampForever = 8 }
    public enum PlayMode { StopSameLayer = 0, StopAll = 4 }
    public enum QueueMode { CompleteOthers = 0, PlayNow = 2 }
    public enum AnimationBlendMode { Blend, Additive }
    public enum AudioRolloffMode { Logarithmic, Linear, Custom }

    public class AnimationClip : Object
    {
        public float length = 1f;
        public float frameRate = 30f;
        public WrapMode wrapMode;
        public void SetCurve(string relativePath, Type type, string propertyName, AnimationCurve curve) { }
        public void AddEvent(AnimationEvent e) { }
    }

    public class AnimationEvent
    {
        public string functionName = "", stringParameter = "";
        public float time, floatParameter;
        public int intParameter;
    }

    [Serializable]
    public struct Keyframe
    {
        public float time, value, inTangent, outTangent;
        public Keyframe(float time, float value) { this.time = time; this.value = value; inTangent = outTangent = 0f; }
        public Keyframe(float time, float value, float inTangent, float outTangent) { this.time = time; this.value = value; this.inTangent = inTangent; this.outTangent = outTangent; }
    }

    [Serializable]
    public class AnimationCurve
    {
        public Keyframe[] keys = new Keyframe[0];
        public WrapMode preWrapMode, postWrapMode;

        public AnimationCurve(params Keyframe[] keys) { this.keys = keys; }
        public int length { get { return keys.Length; } }
        public Keyframe this[int i] { get { return keys[i]; } }
        public int AddKey(float time, float value) { return AddKey(new Keyframe(time, value)); }
        public int AddKey(Keyframe k)
        {
            List<Keyframe> l = new List<Keyframe>(keys) { k };
            l.Sort((a, b) => a.time.CompareTo(b.time));
            keys = l.ToArray();
            return l.IndexOf(k);
        }
        /// <summary>Hermite interpolation between the keys, clamped at the ends.</summary>
        public float Evaluate(float t)
        {
            if (keys.Length == 0) return 0f;
            if (t <= keys[0].time) return keys[0].value;
            if (t >= keys[keys.Length - 1].time) return keys[keys.Length - 1].value;
            int i = 0;
            while (keys[i + 1].time < t) i++;
            Keyframe a = keys[i], b = keys[i + 1];
            float dt = b.time - a.time, s = (t - a.time) / dt, s2 = s * s, s3 = s2 * s;
            return (2 * s3 - 3 * s2 + 1) * a.value + (s3 - 2 * s2 + s) * a.outTangent * dt + (-2 * s3 + 3 * s2) * b.value + (s3 - s2) * b.inTangent * dt;
        }
        public static AnimationCurve Linear(float t0, float v0, float t1, float v1)
        {
            float slope = (v1 - v0) / (t1 - t0);
            return new AnimationCurve(new Keyframe(t0, v0, 0f, slope), new Keyframe(t1, v1, slope, 0f));
        }
        public static AnimationCurve EaseInOut(float t0, float v0, float t1, float v1) { return new AnimationCurve(new Keyframe(t0, v0), new Keyframe(t1, v1)); }
    }

    public class AnimationState
    {
        public AnimationClip clip;
        public string name;
        public bool enabled;
        public float weight, speed = 1f, time;
        public int layer;
        public WrapMode wrapMode;
        public AnimationBlendMode blendMode;
        internal float targetWeight, fadeSpeed;
        internal bool stopWhenFaded;

        public float length { get { return clip != null ? clip.length : 0f; } }
        public static implicit operator bool(AnimationState s) { return s != null; }
        public float normalizedTime { get { return length > 0f ? time / length : 0f; } set { time = value * length; } }
        public float normalizedSpeed { get { return length > 0f ? speed / length : 0f; } set { speed = value * length; } }
        public void AddMixingTransform(Transform mix) { }
        public void AddMixingTransform(Transform mix, bool recursive) { }
    }

    public class Animation : Behaviour, IEnumerable
    {
        public AnimationClip clip;
        public bool playAutomatically = true, animatePhysics;
        public WrapMode wrapMode;
        public List<AnimationState> states = new List<AnimationState>();

        public AnimationState this[string name] { get { return states.Find(s => s.name == name); } }
        public IEnumerator GetEnumerator() { return states.ToArray().GetEnumerator(); }
        public int GetClipCount() { return states.Count; }
        public bool isPlaying { get { return states.Exists(s => s.enabled); } }

        public void AddClip(AnimationClip c, string name)
        {
            if (this[name] != null) states.Remove(this[name]);
            states.Add(new AnimationState { clip = c, name = name, wrapMode = c.wrapMode });
        }
        public void AddClip(AnimationClip c, string name, int firstFrame, int lastFrame) { AddClip(c, name); }
        public void RemoveClip(string name) { states.RemoveAll(s => s.name == name); }
        public AnimationClip GetClip(string name) { AnimationState s = this[name]; return s == null ? null : s.clip; }

        AnimationState Start(string name)
        {
            AnimationState s = this[name];
            if (s == null) { Debug.LogWarning("The animation state " + name + " could not be played because it couldn't be found!"); return null; }
            if (!s.enabled) s.time = 0f;
            s.enabled = true;
            s.stopWhenFaded = false;
            return s;
        }

        public bool Play() { return clip != null && Play(clip.name); }
        public bool Play(string name) { return Play(name, PlayMode.StopSameLayer); }
        public bool Play(PlayMode mode) { return clip != null && Play(clip.name, mode); }
        public bool Play(string name, PlayMode mode)
        {
            AnimationState s = Start(name);
            if (s == null) return false;
            foreach (AnimationState o in states)
                if (o != s && (mode == PlayMode.StopAll || o.layer == s.layer)) { o.enabled = false; o.weight = 0f; }
            s.weight = s.targetWeight = 1f; s.fadeSpeed = 0f;
            return true;
        }
        public void CrossFade(string name) { CrossFade(name, 0.3f, PlayMode.StopSameLayer); }
        public void CrossFade(string name, float fadeLength) { CrossFade(name, fadeLength, PlayMode.StopSameLayer); }
        public void CrossFade(string name, float fadeLength, PlayMode mode)
        {
            AnimationState s = Start(name);
            if (s == null) return;
            Fade(s, 1f, fadeLength);
            foreach (AnimationState o in states)
                if (o != s && o.enabled && (mode == PlayMode.StopAll || o.layer == s.layer)) { Fade(o, 0f, fadeLength); o.stopWhenFaded = true; }
        }
        public void Blend(string name) { Blend(name, 1f, 0.3f); }
        public void Blend(string name, float targetWeight) { Blend(name, targetWeight, 0.3f); }
        public void Blend(string name, float targetWeight, float fadeLength)
        {
            AnimationState s = Start(name);
            if (s != null) Fade(s, targetWeight, fadeLength);
        }
        static void Fade(AnimationState s, float target, float length)
        {
            s.targetWeight = target;
            s.fadeSpeed = length > 0f ? 1f / length : 0f;
            if (length <= 0f) s.weight = target;
        }
        public AnimationState CrossFadeQueued(string name) { CrossFade(name); return this[name]; }
        public AnimationState CrossFadeQueued(string name, float fadeLength, QueueMode queue) { CrossFade(name, fadeLength); return this[name]; }
        public AnimationState PlayQueued(string name) { Play(name); return this[name]; }
        public AnimationState PlayQueued(string name, QueueMode queue) { Play(name); return this[name]; }
        public void Stop() { foreach (AnimationState s in states) { s.enabled = false; s.weight = 0f; s.time = 0f; } }
        public void Stop(string name) { AnimationState s = this[name]; if (s != null) { s.enabled = false; s.weight = 0f; s.time = 0f; } }
        public bool IsPlaying(string name) { AnimationState s = this[name]; return s != null && s.enabled; }
        public void Rewind() { foreach (AnimationState s in states) s.time = 0f; }
        public void Rewind(string name) { AnimationState s = this[name]; if (s != null) s.time = 0f; }
        public void Sample() { }
        public void SyncLayer(int layer) { }

        internal override void EngineAwake()
        {
            if (clip != null && this[clip.name] == null) AddClip(clip, clip.name);
            if (playAutomatically && clip != null) Play(clip.name);
        }

        /// <summary>Advances the playing states with game time; a state that is not looped stops at its end.</summary>
        internal void Tick()
        {
            float dt = Time.deltaTime;
            foreach (AnimationState s in states.ToArray())
            {
                if (!s.enabled) continue;
                if (s.fadeSpeed > 0f)
                {
                    s.weight = Mathf.MoveTowards(s.weight, s.targetWeight, s.fadeSpeed * dt);
                    if (s.weight == s.targetWeight) { s.fadeSpeed = 0f; if (s.stopWhenFaded && s.weight == 0f) { s.enabled = false; s.time = 0f; continue; } }
                }
                s.time += dt * s.speed;
                WrapMode w = s.wrapMode != WrapMode.Default ? s.wrapMode : wrapMode;
                if (s.time >= s.length && s.length > 0f && (w == WrapMode.Default || w == WrapMode.Once))
                {
                    s.enabled = false; s.weight = 0f; s.time = 0f;
                }
            }
        }
    }

    public class AudioClip : Object
    {
        public float length = 1f;
        public int samples = 44100, channels = 2, frequency = 44100;
        internal bool loaded = true;
        public bool isReadyToPlay { get { return loaded; } }
    }

    public class AudioListener : Behaviour
    {
        public static float volume = 1f;
        public static bool pause;
    }

    public class AudioSource : Behaviour
    {
        public AudioClip clip;
        public float volume = 1f, pitch = 1f, minDistance = 1f, maxDistance = 500f, dopplerLevel = 1f, panLevel = 1f, spread, pan, time;
        public bool loop, playOnAwake = true, mute, ignoreListenerVolume, bypassEffects;
        public int priority = 128;
        public AudioRolloffMode rolloffMode;
        bool playing;
        float startTime;

        public bool isPlaying
        {
            get
            {
                if (playing && !loop && clip != null && Time.time - startTime >= clip.length / Math.Max(0.01f, Math.Abs(pitch))) playing = false;
                return playing;
            }
        }
        public void Play() { Play(0UL); }
        public void Play(ulong delay)
        {
            playing = clip != null;
            startTime = Time.time;
            time = 0f;
            if (playing) Report("plays");
        }
        public void Stop()
        {
            if (isPlaying) Report("stops");
            playing = false;
            time = 0f;
        }
        /// <summary>No sound is made: each start and end of a clip is written to the engine's log instead.</summary>
        void Report(string what) { Engine.Log(string.Format("Audio: {0} {1} on {2}, volume {3:0.00}", clip.name, what, gameObject.name, volume)); }
        public void Pause() { playing = false; }
        public static void PlayClipAtPoint(AudioClip c, Vector3 position) { }
        public static void PlayClipAtPoint(AudioClip c, Vector3 position, float volume) { }

        internal override void EngineAwake() { if (playOnAwake && clip != null) Play(); }
    }
}
