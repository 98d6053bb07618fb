/*
 * Audio channel that owns managed audio sets under a master volume. It updates them and fades
 * single sources to a target volume over a duration.
 */
using UnityEngine;

public interface Channel {
    float masterVolume { get; set; }
    string name { get; }
    void Add(ManagedAudioSet clip);
    void Remove(ManagedAudioSet clip);
    void Update();
    void Update(ManagedAudioSet clip);
    Coroutine FadeSingleSource(ManagedAudioSet mas, AudioSource aus, float tgt, float duration);
    /// <summary>
    /// This overload also takes a starting volume, while the other begins from the source's current
    /// level.
    /// </summary>
    Coroutine FadeSingleSource(ManagedAudioSet mas, AudioSource aus, float src, float tgt, float duration);
}
