/*
 * Plays background music from one managed clip plus two groups of looping layers that start at
 * zero volume. One group is named tracks fetched in Reset; the other is streams loaded from .ogg
 * files by LoadStreams. Start makes the first instance the static one and destroys later copies,
 * then after one frame calls Reset and begins loading. Fades move a clip's desiredVolume linearly
 * over a Timer. The fade coroutines wait for the ready flag, which LoadStreams sets once every
 * stream has loaded. Parent keeps the object on the main camera.
 */
using UnityEngine;

using System.Collections;
using System.Collections.Generic;
using System.Text;

public class Music : MonoBehaviour {

    #region Inspector setup.
    // Stream of the background music.
    public ManagedClip musicClip;
    private AudioSource myAudio;

    public List<string> streams;
    /// <summary>
    /// lastStream and lastTrack name the layer that a non-exclusive crossfade fades out.
    /// </summary>
    public string lastStream;
    public string lastTrack;

    public List<string> trackIDs;
    private Dictionary<string, ManagedClip> tracks;

    public string clipName = "soundtrack";
    #endregion


    public bool dontDestroyOnLoad = false;

    private Transform trans;


    private Transform audioListener;

    private static Music instance;


    /// <summary>
    /// Coroutines stop before the object is destroyed, and instance is cleared in both cases.
    /// </summary>
    public static void Destroy()
    {
        if (instance != null) {
            instance.StopAllCoroutines();
            Utils.SafeDestroy(instance.gameObject);
        }
        instance = null;
    }


    public void Reset()
    {
        // The previous source is passed to CleanUp before the clip is replaced, so Reset can run
        // again.
        if (musicClip != null && myAudio != null) {
            musicClip.CleanUp(myAudio);
        }

        musicClip = ManagedAudio.GetClip(clipName);

        if (musicClip != null) {
            myAudio = musicClip.PlayLooping();
        }

        trans = transform;

        // With no track IDs the dictionary is not created.
        if (trackIDs.Count > 0) {
            tracks = new Dictionary<string, ManagedClip>();

            foreach (string trackName in trackIDs) {
                ManagedClip c = ManagedAudio.GetClip(trackName);
                // Dictionary.Add throws on a duplicate track ID.
                tracks.Add(trackName, c);

                // Tracks start silent and are faded in later by FadeTrack or CrossfadeTracks.
                c.desiredVolume = 0.0f;
                c.PlayLooping(gameObject, dontDestroyOnLoad);
            }
        }

        // Parent works through the static instance, which Start sets before calling Reset.
        Parent();
    }


    public static void Unparent()
    {
        if (instance != null) {
            // trans is assigned in Reset, so Unparent relies on Reset having run.
            instance.trans.parent = null;
        }
    }


    public static void Parent()
    {
        if (instance != null && Camera.main) {
            Transform o = Camera.main.transform;

            // Moving to the camera's position before parenting leaves a zero local offset.
            instance.transform.position = o.position;
            instance.transform.parent = o;
        }
    }


    public Coroutine FadeTrack(string trackName, float to)
    {
        return StartCoroutine(FadeTrackImpl(trackName, to));
    }


    private IEnumerator FadeTrackImpl(string name, float to)
    {
        // Track fades also wait for ready, which depends on the streams finishing, not on the
        // tracks.
        while (! ready) {
            yield return null;
        }

        ManagedClip clip = tracks[name];

        // Starts from the clip's current desiredVolume, so a fade begun mid-fade carries on from
        // there; the length is fixed at one second.
        float from = clip.desiredVolume;
        Timer t = new Timer(1.0f);

        while (t) {
            clip.desiredVolume = Mathf.Lerp(from, to, t.progress);
            yield return null;
        }
    }


    public Coroutine FadeAllTracks(float to, float duration)
    {
        return StartCoroutine(FadeAllTracksImpl(to, duration));
    }


    private IEnumerator FadeAllTracksImpl(float to, float duration)
    {
        while (! ready) {
            yield return null;
        }

        Dictionary<string, float> sources = new Dictionary<string, float>();

        foreach (string s in trackIDs) {
            // Start volumes are captured once so each lerp has a fixed origin; e.g. 0.8 fading to
            // 0 over 2 s is 0.4 at 1 s.
            sources.Add(s, tracks[s].desiredVolume);
        }

        Timer t = new Timer(duration);

        while (t) {

            foreach (KeyValuePair<string, float> kvp in sources) {
                tracks[kvp.Key].desiredVolume = Mathf.Lerp(kvp.Value, to, t.progress);
            }

            yield return null;
        }
    }


    public Coroutine CrossfadeTracks(string newTrack, float to, bool fadeOutAllCurrent)
    {
        return StartCoroutine(CrossfadeTracksImpl(newTrack, to, fadeOutAllCurrent));
    }


    private IEnumerator CrossfadeTracksImpl(string newTrack, float to, bool fadeOutAllCurrent)
    {
        // The exclusive form fades every other track; otherwise only lastTrack is faded.
        if (fadeOutAllCurrent) {
            foreach (string trackName in trackIDs) {
                if (trackName == newTrack) {
                    continue;
                }

                StartCoroutine(FadeTrackImpl(trackName, 0.0f));
            }
        }
        else {
            StartCoroutine(FadeTrackImpl(lastTrack, 0.0f));
        }

        // lastTrack changes before the wait, so a crossfade started meanwhile fades this new
        // track.
        lastTrack = newTrack;
        // Completes when the new track's fade ends; the fade-outs run on their own.
        yield return StartCoroutine(FadeTrackImpl(newTrack, to));
    }


    #region methods.
    // Once everything is established, play music.
    private IEnumerator Start()
    {
        // A later copy destroys itself, keeping one static instance.
        if (instance != null) {
            Utils.SafeDestroy(gameObject);
            yield break;
        }

        instance = this;

        if (dontDestroyOnLoad) {
            DontDestroyOnLoad(gameObject);
        }

        // Reset runs one frame after Start rather than within it.
        yield return null;
        Reset();
        StartCoroutine("LoadStreams");
    }

    public void FadeOut()
    {
        musicClip.channel.FadeSingleSource(
            musicClip, myAudio, 1.0f, 0.0f, 2.0f
        );
    }


    public void SwapAndPlay(string newClipId)
    {
        if (musicClip != null && myAudio != null) {
            musicClip.CleanUp(myAudio);
        }

        // The clip comes from the given ID and clipName is left unchanged, so a later Reset
        // returns to clipName.
        musicClip = ManagedAudio.GetClip(newClipId);

        myAudio = musicClip.PlayLooping();
    }

    private static string GetAddress(params string[] file)
    {
        StringBuilder bob = new StringBuilder();

        if (Application.platform == RuntimePlatform.OSXEditor || 
            Application.platform == RuntimePlatform.WindowsEditor) {
            bob.Append("file://");
            bob.Append(Application.dataPath);
            bob.Append("/");
        }

        foreach (string s in file) {
            bob.Append(s);
        }

        return bob.ToString();
    }

    #endregion



    #region streaming.
    /// <summary>
    /// Entries are added before loading begins, so a name exists here while its clip is still
    /// loading.
    /// </summary>
    private Dictionary<string, MusicStream> streamData = new Dictionary<string, MusicStream>();

    internal class MusicStream
    {
        public ManagedClip clip;
        public AudioSource src;
        /// <summary>
        /// Set marks the entry done after storing the clip and source.
        /// </summary>
        public bool done;

        public MusicStream()
        {
            clip = null;
            src = null;
            done = false;
        }

        public void Set(ManagedClip mc, AudioSource aus)
        {
            clip = mc;
            src = aus;
            done = true;
        }
    }


    private IEnumerator LoadStreams()
    {
        foreach (string s in streams) {
            streamData.Add(s, new MusicStream());
            // Streams load one after another; each waits until it is ready to play before the next
            // request starts.
            WWW www = new WWW(GetAddress("music/", s, ".ogg"));
            AudioClip clip = www.audioClip;
            clip.name = "music_" + s;

            if (dontDestroyOnLoad) {
                DontDestroyOnLoad(clip);
            }

            while (! clip.isReadyToPlay) {
                yield return null;
            }

            ManagedClip mc = ManagedClip.CreateClip(clip);
            mc.minDistance = 1500.0f;
            mc.maxDistance = 1500.0f;
            mc.desiredVolume = 0.0f;

            var aus = mc.PlayLooping(gameObject, dontDestroyOnLoad);
            streamData[s].Set(mc, aus);

            // The first stream's source becomes the reference, and each later one jumps to its
            // playback time so the layers line up.
            if (synch == null) {
                synch = aus;
            }
            else {
                aus.time = synch.time;
            }
        }

        // Set only after every stream; with an empty list it is set right away.
        ready = true;
    }

    private AudioSource synch;
    private bool ready;


    public Coroutine CrossfadeStreams(string newStream, float to, bool fadeOutAllCurrent)
    {
        return StartCoroutine(Crossfade(newStream, to, fadeOutAllCurrent));
    }


    private IEnumerator Crossfade(string newStream, float to, bool fadeOutAllCurrent)
    {
        if (fadeOutAllCurrent) {
            foreach (string stream in streams) {
                if (stream == newStream) {
                    continue;
                }

                StartCoroutine(Fade(stream, 0.0f));
            }
        }
        else {
            // Only the stream named by lastStream is faded out here.
            StartCoroutine(Fade(lastStream, 0.0f));
        }

        lastStream = newStream;
        yield return StartCoroutine(Fade(newStream, to));
    }


    public Coroutine FadeStream(string name, float to)
    {
        // Recording the name lets the next non-exclusive crossfade fade this stream out.
        lastStream = name;
        return StartCoroutine(Fade(name, to));
    }


    private IEnumerator Fade(string name, float to)
    {
        while (! ready) {
            yield return null;
        }

        // Unlike track fades, this starts from the source's actual volume rather than the clip's
        // desiredVolume.
        float from = streamData[name].src.volume;
        Timer t = new Timer(1.0f);

        while (t) {
            streamData[name].clip.desiredVolume = Mathf.Lerp(from, to, t.progress);
            yield return null;
        }
    }


    public Coroutine FadeAllStreams(float to, float duration)
    {
        return StartCoroutine(FadeAll(to, duration));
    }


    private IEnumerator FadeAll(float to, float duration)
    {
        while (! ready) {
            yield return null;
        }

        Dictionary<string, float> sources = new Dictionary<string, float>();

        foreach (string s in streams) {
            sources.Add(s, streamData[s].src.volume);
        }

        Timer t = new Timer(duration);

        while (t) {

            foreach (KeyValuePair<string, float> kvp in sources) {
                streamData[kvp.Key].clip.desiredVolume = Mathf.Lerp(kvp.Value, to, t.progress);
            }

            yield return null;
        }
    }
    #endregion
}
