/*
 * Keeps a static map from channel name to Channel, seeded with music and sfx, and a global volume
 * that re-applies every channel's volumes when it is set. Audio sets register into the first
 * channel whose name appears in their clip's name. Volume setters and fades change a channel's
 * master volume and then push it to that channel's sources.
 */
using System.Collections.Generic;
using System;
using UnityEngine;

/// <summary>
/// Channels act as standardized groups of clips, whose parameters can then be assigned as a group.
/// </summary>
public class Channels {

    static private Dictionary<String, Channel> channelMap;

    static private float _globalVolume;
    static public float globalVolume { 
        get { 
            return _globalVolume;
        }
        set {
            _globalVolume = value;
            UpdateChannels();
        }
    }

    static Channels() {
        _globalVolume = 1.0f;
        channelMap = new Dictionary<string, Channel>();
        AddChannel("music");
        AddChannel("sfx");
    }

    public static Channel GetChannel(String name) {
        // An unknown name throws KeyNotFoundException, unlike GetVolumeForChannel, which logs and
        // returns 0.
        return channelMap[name];
    }

    public static void AddChannel(String channel) {
        // Dictionary.Add throws if a channel with this name already exists.
        channelMap.Add(channel, new ChannelData(channel));
    }

    public static Channel GetChannelFromClipName(String name) {
        foreach (KeyValuePair<string, Channel> kvp in channelMap) {
            // This is a substring match taken in dictionary enumeration order: a clip named
            // "music_sfx_hit" matches whichever of music or sfx is enumerated first.
            if (name.IndexOf(kvp.Key) >= 0) {
                return kvp.Value;
            }
        }
        Debug.LogError(name + "  is not recognized as Audio channel");
        return null;
    }
    public static void Register(ManagedAudioSet mc) {
		if(mc.clip != null){//the clip could be null, if this is a generic MAS
			// A clip name that matches no channel yields null and a logged error.
			Channel c = GetChannelFromClipName(mc.clip.name);
			c.Add(mc);
			mc.channel = c;
		}
    }

	public static void Unregister(ManagedAudioSet mc){
		if(mc.clip != null){//the clip could be null, if this is a generic MAS
			// Uses the channel stored on the set by Register.
			mc.channel.Remove(mc);
		}
	}

    public static Dictionary<String, Channel>.KeyCollection GetChannelNames() {
        return channelMap.Keys;
    }

    public static float VolumeForClip(ManagedAudioSet mc, float desired) {
        // This is the same product ChannelData applies: global 1, channel 0.5 and desired 0.6 give
        // 0.3.
        return globalVolume * mc.channel.masterVolume * desired;
    }

    public static void SetVolumeForChannel(string channel, float volume) {
        Channel c = channelMap[channel];
        SetVolumeForChannel(c, volume);
    }

    public static void SetVolumeForChannel(Channel c, float volume) {
        c.masterVolume = volume;
        c.Update();
    }

    public static float GetVolumeForChannel(string channel) {
        if (!channelMap.ContainsKey(channel)) {
            Debug.Log("Channel '" + channel + "' does not exist!");
            return 0f;
        }
        return channelMap[channel].masterVolume;
    }

    public static void FadeVolumeForChannel(string channel, float toVolume, float duration){
        Coroutines.Run(FadeChannel(channelMap[channel], toVolume, duration));
    }

    private static System.Collections.IEnumerator FadeChannel(Channel c, float toVolume, float duration){
        Timer t = new Timer(duration, true);
        float src = c.masterVolume;
        while(t){
            // Each step goes through SetVolumeForChannel, so the channel's sources are refreshed
            // every frame of the fade.
            Channels.SetVolumeForChannel(c, Mathf.Lerp(src,toVolume, t.progress));
            yield return null;
        }
    }

    public static void Update(ManagedAudioSet mas) {
        mas.channel.Update(mas);
    }

    private static void UpdateChannels() {
        foreach (Channel c in channelMap.Values) {
            c.Update();
        }
    }
}
