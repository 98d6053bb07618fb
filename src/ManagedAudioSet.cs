/*
 * Group of audio sources that play one clip at a desired volume within a channel.
 */
using System.Collections.Generic;
using UnityEngine;

public interface ManagedAudioSet {
	List<AudioSource> sources { get; }
	float desiredVolume { get; set; }
	AudioClip clip { get; }
	Channel channel { get; set; }
}
