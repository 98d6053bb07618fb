/*
 * Checks coroutine sequencing in the stepped test engine. In one test a level's initializers run
 * one after another, and a waiter is released once they have finished. In the other, a combined
 * coroutine ends only when its slowest member does. Each test advances whole frames with
 * Engine.Step and asserts on lists or flags that callbacks fill in.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using Xunit;

public class CoroutineTests : GameTest
{
    /// <summary>
    /// Yields null n times, so it finishes on the n-th resumed frame and then records its name; the
    /// order of names in done shows which coroutine finished first.
    /// </summary>
    static IEnumerator Frames(int n, List<string> done, string name)
    {
        for (int i = 0; i < n; i++) yield return null;
        done.Add(name);
    }

    [Fact]
    public void LevelInitializationRunsItsInitializersInOrderAndWaitUntilReadyWaitsForThem()
    {
        List<string> built = new List<string>();
        Engine.RegisterScene("first", () => built.Add("first"));
        Engine.RegisterScene("second", () => built.Add("second"));
        Load("level", () =>
        {
            GameObject go = new GameObject("Init");
            AdditiveSceneLoader a = go.AddComponent<AdditiveSceneLoader>();
            a.scenes = new List<string> { "first" };
            AdditiveSceneLoader b = go.AddComponent<AdditiveSceneLoader>();
            b.scenes = new List<string> { "second" };
            go.AddComponent<LevelInitialization>().initializers = new List<Initializer> { a, b };
        });
        int readyFrame = -1;
        // WaitReady stores the frame count at the moment LevelInitialization.WaitUntilReady lets
        // it go, so -1 means the waiter is still held.
        Coroutines.Run(WaitReady(() => readyFrame = Time.frameCount));

        // After two frames only the first loader's scene is built and the waiter is still held, so
        // the second initializer waits for the first.
        Engine.Step(2);
        Assert.Equal(new[] { "first" }, built);
        Assert.Equal(-1, readyFrame);
        Engine.Step(10);
        Assert.Equal(new[] { "first", "second" }, built);
        Assert.True(readyFrame > 0);
        // Once every initializer is done, the shared static progress reads exactly 1.
        Assert.Equal(1f, LevelInitialization.progress);
    }

    static IEnumerator WaitReady(System.Action onReady)
    {
        yield return LevelInitialization.WaitUntilReady();
        onReady();
    }

    [Fact]
    public void CoroutineSetCompletesOnlyAfterItsLongestMember()
    {
        List<string> done = new List<string>();
        Coroutine all = CoroutineSet.Combine(Frames(2, done, "short"), Frames(5, done, "long"));
        bool finished = false;
        Coroutines.Run(After(all, () => finished = true));

        // After four frames the two-frame member has finished but the five-frame one has not, so
        // the combined coroutine is still pending.
        Engine.Step(4);
        Assert.Equal(new[] { "short" }, done);
        Assert.False(finished);
        Engine.Step(4);
        Assert.Equal(new[] { "short", "long" }, done);
        Assert.True(finished);
    }
}
