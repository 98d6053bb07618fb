using UnityEngine;
using System.Collections;
using System.Collections.Generic;

/// <summary>
/// Ensure that we are ready to go before the level is initialized.
/// </summary>
public class LevelInitialization : MonoBehaviour
{
    // Our level initializers.
    public List<Initializer> initializers;

    // The singleton instance.
    public static LevelInitialization instance;

    // Ready flag.
    private bool ready = false;

    // Downloads
    private static List<WWW> downloads;

    // Progress
    private float count = 0.0f;
    /// <summary>
    /// Count goes up before each initializer runs, so progress counts the one in progress.
    /// </summary>
    public static float progress { get { return instance.count / instance.initializers.Count; } }

    void Awake()
    {
        StartCoroutine("Initialize");
    }

    IEnumerator Initialize()
    {
        // Set here, so WaitUntilReady returns null if called before this Awake.
        instance = this;

        foreach (Initializer init in initializers)
        {
            count += 1.0f;
            yield return StartCoroutine(init.Initialize());
            yield return null;
        }

        ready = true;
    }

    /// <summary>
    /// Callers that get null wait one frame and go on without waiting.
    /// </summary>
    public static Coroutine WaitUntilReady()
    {
        if (instance != null)
            return instance.StartCoroutine(instance.Wait());

        return null;
    }

	private IEnumerator Wait()
	{
		while (!ready)
			yield return null;

		yield break;
	}
}
