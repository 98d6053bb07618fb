using System;
using UnityEngine;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

/// <summary>Every test starts from a clean engine: the game keeps static state.</summary>
public abstract class GameTest : IDisposable
{
    protected GameTest() { Engine.Reset(); }
    public virtual void Dispose() { Engine.Reset(); }

    /// <summary>Registers a one-off scene and loads it, as the player loads a level.</summary>
    protected static void Load(string name, Action build)
    {
        Engine.RegisterScene(name, build);
        Engine.LoadScene(name);
    }
}
