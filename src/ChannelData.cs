/*
 * Holds one named channel's audio sets and volume. It sets each source's volume to the global
 * volume times the channel volume times the set's desired volume, optionally times a fade factor.
 * Update pushes this product to the sources of one set or of every set. The fade methods run a
 * coroutine that lerps the factor and recomputes the whole product each frame, so volume changes
 * made mid-fade still apply.
 */
using System.Collections.Generic;
using UnityEngine;

public class ChannelData : Channel {
    public List<ManagedAudioSet> clips;
    private float volume;
    private string _name = string.Empty;


    public ChannelData(string n) {
        _name = n;
        clips = new List<ManagedAudioSet>();
        masterVolume = 1.0f;
    }

    public float masterVolume{
        get{return volume;}
        set{volume = value;}
    }

    public string name {
        get {
            return _name;
        }
    }

    public ManagedAudioSet this[int index] {
        get {
            return clips[index];
        }
    }

    public int Count {
        get {
            return clips.Count;
        }
    }

    public void Add(ManagedAudioSet clip) {
        clips.Add(clip);
    }

    public void Remove(ManagedAudioSet clip) {
        clips.Remove(clip);
    }

    
    /// <summary>
    /// Starts from the source's current volume, taken back to a fade factor; returns null without
    /// fading if the source is gone.
    /// </summary>
    public Coroutine FadeSingleSource(ManagedAudioSet mas, AudioSource aus, float tgt, float duration) {
        float src;
        if (aus)
        {
            float factors = Channels.globalVolume * masterVolume * mas.desiredVolume;
            // Dividing out the other factors recovers the fade factor. With global 1, channel 0.5,
            // desired 0.8 and source volume 0.2, src is 0.5. A zero product gives 0 instead of a
            // division by zero.
            src = factors > 0 ? aus.volume / factors : 0;
        }
        else
        {
            return null;
        }
        return Coroutines.Run(Fade(mas, aus, src, tgt, duration));
    }

/// <summary>
/// Takes the starting factor from the caller instead of deriving it from the source's volume.
/// </summary>
public Coroutine FadeSingleSource(ManagedAudioSet mas, AudioSource aus, float src, float tgt, float duration){
        return Coroutines.Run(Fade(mas, aus, src, tgt, duration));
    }


private System.Collections.IEnumerator Fade(ManagedAudioSet mas, AudioSource aus, float src, float tgt, float duration){
    Timer timer = new Timer(duration);
    while(timer){
        if (aus)
        {
            aus.volume = Channels.globalVolume * masterVolume * mas.desiredVolume *
                Mathf.Lerp(src, tgt, timer.progress);
        }
        else
        {
            // Ends quietly once the source has been destroyed.
            yield break;
        }
        yield return null;
    }
    // The exact target is applied after the loop, because the last frame's progress may stop short
    // of 1.
    if (aus)
    {
        aus.volume = Channels.globalVolume * masterVolume * mas.desiredVolume * tgt;
    }
    }

    public void Update(ManagedAudioSet mas) {
        foreach (AudioSource aus in mas.sources)
        {
            if (aus)
            {
                aus.volume = Channels.globalVolume * masterVolume * mas.desiredVolume;
            }
        }
    }


    public void Update () {
        foreach(ManagedAudioSet mas in this.clips){
            Update(mas);
        }
	}
}
