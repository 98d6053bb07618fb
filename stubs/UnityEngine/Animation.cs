// Stand-in for the engine's animation and audio: clips by name with a length; Play, CrossFade,
// Blend, Stop and AnimationState advance with game time (no skinning). Audio sources keep their
// state and play time; no sound is made.
using System;
using System.Collections;
using System.Collections.Generic;

namespace UnityEngine
{
    public enum WrapMode { Default = 0, Once = 1, Loop = 2, ClampForever = 8 }
    public enum PlayMode { StopSameLayer = 0, StopAll = 4 }

    public class AnimationClip : Object
    {
        /// <summary>
        /// A clip lasts one second unless this is set here, whereas Unity's AnimationClip.length is
        /// read-only and comes from the clip's keys.
        /// </summary>
        public float length = 1f;
        public WrapMode wrapMode;
    }

    /// <summary>
    /// An empty class here, with none of Unity's keys or Evaluate.
    /// </summary>
    [Serializable]
    public class AnimationCurve { }

    public class AnimationState
    {
        public AnimationClip clip;
        public string name;
        public bool enabled;
        public float weight, speed = 1f, time;
        public int layer;
        public WrapMode wrapMode;
        internal float targetWeight, fadeSpeed;
        internal bool stopWhenFaded;

        public float length { get { return clip != null ? clip.length : 0f; } }
        public static implicit operator bool(AnimationState s) { return s != null; }
        public float normalizedTime { get { return length > 0f ? time / length : 0f; } set { time = value * length; } }
    }

    public class Animation : Behaviour, IEnumerable
    {
        public AnimationClip clip;
        public bool playAutomatically = true;
        public WrapMode wrapMode;
        public List<AnimationState> states = new List<AnimationState>();

        public AnimationState this[string name] { get { return states.Find(s => s.name == name); } }
        public IEnumerator GetEnumerator() { return states.ToArray().GetEnumerator(); }

        public void AddClip(AnimationClip c, string name)
        {
            if (this[name] != null) states.Remove(this[name]);
            states.Add(new AnimationState { clip = c, name = name, wrapMode = c.wrapMode });
        }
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

        public bool Play(string name) { return Play(name, PlayMode.StopSameLayer); }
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
        public void Stop() { foreach (AnimationState s in states) { s.enabled = false; s.weight = 0f; s.time = 0f; } }
        public void Stop(string name) { AnimationState s = this[name]; if (s != null) { s.enabled = false; s.weight = 0f; s.time = 0f; } }
        public bool IsPlaying(string name) { AnimationState s = this[name]; return s != null && s.enabled; }

        internal override void EngineAwake()
        {
            if (clip != null && this[clip.name] == null) AddClip(clip, clip.name);
            if (playAutomatically && clip != null) Play(clip.name);
        }

        /// <summary>Advances the playing states with game time; a state that is not looped stops at its end.</summary>
        internal void Tick()
        {
            // Only times and weights move here; no curve is sampled onto the object's transforms,
            // as Unity would do.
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
        /// <summary>
        /// An audio clip also lasts one second unless set, whereas Unity takes the length from the
        /// sound data.
        /// </summary>
        public float length = 1f;
        internal bool loaded = true;
        public bool isReadyToPlay { get { return loaded; } }
    }

    public class AudioListener : Behaviour { }

    public class AudioSource : Behaviour
    {
        public AudioClip clip;
        /// <summary>
        /// time is only reset to 0 here and never advanced, whereas Unity's AudioSource.time
        /// reports the playback position.
        /// </summary>
        public float volume = 1f, pitch = 1f, minDistance = 1f, maxDistance = 500f, dopplerLevel = 1f, time;
        public bool loop, playOnAwake = true;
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
        /// <summary>
        /// delay is ignored here, whereas Unity starts the clip that many samples later.
        /// </summary>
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
        /// <summary>No sound is made: each start of a clip, and each stop of one still playing, is written to the engine's log instead.</summary>
        void Report(string what) { Engine.Log(string.Format("Audio: {0} {1} on {2}, volume {3:0.00}", clip.name, what, gameObject.name, volume)); }

        internal override void EngineAwake() { if (playOnAwake && clip != null) Play(); }
    }
}
