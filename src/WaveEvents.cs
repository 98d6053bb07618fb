using UnityEngine;

/// <summary>
/// Bundles together a list of WaveEvents and invokes them
/// at the appropriate time.
/// </summary>
public class WaveEvents :  MonoBehaviour {

    /// <summary>
    /// Filled once in Start from the child WaveEvent components; children added later are never
    /// checked.
    /// </summary>
    private WaveEvent[] events;
    private WaveManager waves;

    void Start()
    {
        // Get my list of events.
        events = GetComponentsInChildren<WaveEvent>();

        // Subscribe to wave update messages.
        waves = GameObject.FindWithTag("WaveManager").GetComponent<WaveManager>();
        waves.SubscribeToWaveUpdates(gameObject);
    }

    /// <summary>
    /// Invoked by message from the WaveManager after subscribing; only events set to fire on wave
    /// start and matching this wave's number run.
    /// </summary>
    void OnWaveStarted(WaveManager.WaveInformation wave)
    {
        foreach (WaveEvent evt in events)
        {
            if (evt.startMode == WaveEvent.StartEvent.waveStarts && evt.waveNumber == wave.number)
                evt.Activate();
        }
    }

    /// <summary>
    /// Same matching as wave start, but for events set to fire when the wave completes.
    /// </summary>
    void OnWaveCompleted(WaveManager.WaveInformation wave)
    {
        foreach (WaveEvent evt in events)
        {
            if (evt.startMode == WaveEvent.StartEvent.waveEnds && evt.waveNumber == wave.number)
                evt.Activate();
        }
    }
}
