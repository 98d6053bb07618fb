/*
 * Checks the game's curve classes and small helpers against worked numbers. Each test starts from
 * GameTest's reset engine and statics. Tests that need a scene register and load one through Load,
 * then advance frames with Engine.Step. The nested Probe component records the power of a shake
 * and whether OnSafeDestroy reached it, so the shaker and destruction tests read their results
 * from its fields.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using Xunit;

/// <summary>
/// Curves and easing (what CurveAndDataTests leaves out) and the helpers: Utils, JSONReader,
/// SerializedStructure, Coroutines, Helpers and Shaker.
/// </summary>
public class HelpersTests : GameTest
{
    [Fact]
    public void EasingCurvesSolveTheirBezierAtTheGivenTime()
    {
        // Reference values of each curve's cubic, solved for x to 1e-6.
        Assert.Equal(0.1292f, EasingFunction.easeInOut.Ease(0.25f), 3);
        Assert.Equal(0.5137f, EasingFunction.easeOut.Ease(0.25f), 3);
        Assert.Equal(0.2423f, EasingFunction.easeIn.Ease(0.5f), 3);
        Assert.Equal(0.2254f, EasingFunction.easeInOutMild.Ease(0.25f), 3);
        foreach (EasingType type in new[] { EasingType.easeIn, EasingType.easeOut, EasingType.easeInOut, EasingType.easeInOutMild })
        {
            // At times 0 and 1 every easing type must return its end points, to five decimals.
            Assert.Equal(0f, EasingFunction.Create(type).Ease(0), 5);
            Assert.Equal(1f, EasingFunction.Create(type).Ease(1), 5);
        }
        // The none type gives no function at all.
        Assert.Null(EasingFunction.Create(EasingType.none));
    }

    [Fact]
    public void ALineProjectsOntoItsSegmentAndMovesNoFurtherThanItsEnds()
    {
        float time;
        Line line = new Line(Vector3.zero, new Vector3(4, 0, 0));
        // The point (6,1,0) lies past the end of a 4-long segment: its time comes back unclamped
        // as 6/4 = 1.5, while the point returned is clamped to the end (4,0,0).
        Assert.Equal(new Vector3(4, 0, 0), line.ClosestPointOnCurve(new Vector3(6, 1, 0), 8, out time));
        Assert.Equal(1.5f, time);
        // Flipped runs the segment backwards, so time 0.25 lands at x 3 instead of x 1.
        Assert.Equal(new Vector3(3, 0, 0), line.Flipped().Evaluate(0.25f));

        Line ten = new Line(Vector3.zero, new Vector3(0, 0, 10));
        float distance = 5;
        // From time 0.8 on a 10-long line, asking for 5 would reach 13. The move stops at the end
        // (time 1), and distance comes back as the 2 units actually covered.
        Assert.Equal(new Vector3(0, 0, 10), ten.MoveOverCurve(0.8f, ref distance, 8, out time));
        Assert.Equal(1f, time);
        Assert.Equal(2f, distance, 4);
        distance = -4;
        // A negative distance moves backwards: from time 1, -4 reaches z 6 and is covered in full.
        Assert.Equal(new Vector3(0, 0, 6), ten.MoveOverCurve(1f, ref distance, 8, out time));
        Assert.Equal(-4f, distance, 4);
    }

    [Fact]
    public void AChainRunsItsTimeOverItsTotalLengthAcrossSegments()
    {
        CompoundedCurve chain = new CompoundedCurve(new List<Curve> {
            new Line(Vector3.zero, new Vector3(4, 0, 0)), new Line(new Vector3(4, 0, 0), new Vector3(4, 0, 6)) });
        float time, distance = 2;
        // Segment lengths 4 and 6 add up to 10, and time maps over the total: 0.3 is 3 along the
        // first line, and 0.5 is 5 in total, which is 1 along the second line.
        Assert.Equal(10f, chain.length);
        Assert.Equal(new Vector3(3, 0, 0), chain.Evaluate(0.3f));
        Assert.Equal(new Vector3(4, 0, 1), chain.Evaluate(0.5f));
        // From time 0.3, moving 2 covers the stretch from 3 to 5 and ends at time 0.5.
        Assert.Equal(new Vector3(4, 0, 1), chain.MoveOverCurve(0.3f, ref distance, 8, out time));
        Assert.Equal(0.5f, time, 5);
        // The point (6,0,3) is nearest the spot 3 along the second line, which is 7 of 10 in
        // total, so its time is 0.7.
        Assert.Equal(new Vector3(4, 0, 3), chain.ClosestPointOnCurve(new Vector3(6, 0, 3), 8, out time));
        Assert.Equal(0.7f, time, 5);
        // Flipped, time 0.3 lies 3 from the far end (4,0,6), at (4,0,3).
        Assert.Equal(new Vector3(4, 0, 3), chain.Flipped().Evaluate(0.3f));
    }

    [Fact]
    public void ACurveObjectAddsPointsTenUnitsOnAndClosesIntoALoop()
    {
        CurveObject track = null;
        Load("track", () => track = new GameObject("Track").AddComponent<CurveObject>());
        // Three additions leave points 10 apart along z: (0,0,0), (0,0,10) and (0,0,20).
        track.AddAfter(null);
        track.AddAfter(null);
        track.AddAfter(track.points[1]);
        Assert.Equal(new[] { Vector3.zero, new Vector3(0, 0, 10), new Vector3(0, 0, 20) }, track.points.ConvertAll(p => p.position));
        Assert.Equal(20f, track.curve.length, 2);
        track.points[2].position = new Vector3(10, 0, 10);
        track.UpdateTangents(track.points[2]);
        // Moving the last point to (10,0,10) turns the middle point's tangent direction to
        // (0.5,0,0.5).
        Assert.Equal(new Vector3(0.5f, 0, 0.5f), track.points[1].tangentDirection);
        // The chain is kept until marked dirty.
        Assert.Equal(new Vector3(0, 0, 20), track.curve.Evaluate(1));
        track.MarkDirty();
        Assert.Equal(new Vector3(10, 0, 10), track.curve.Evaluate(1));
        track.circle = true;
        track.MarkDirty();
        // With circle on, the rebuilt chain ends back at the first point, so time 1 gives the
        // origin.
        Assert.Equal(Vector3.zero, track.curve.Evaluate(1));
        // The loop's points can all be deleted, the last one too.
        foreach (CurveControlPoint p in track.points.ToArray()) track.Delete(p);
        Assert.Null(track.curve);
    }

    // ---- helpers ----

    class Probe : MonoBehaviour, Shakable
    {
        public float shaken;
        public bool warned;
        /// <summary>
        /// Keeps the power it receives so a test can read how strongly this object was shaken.
        /// </summary>
        public void Shake(float power) { shaken = power; }
        /// <summary>
        /// Set when SafeDestroy warns this object's scripts.
        /// </summary>
        void OnSafeDestroy() { warned = true; }
    }

    [Fact]
    public void UtilsWrapRoundClampAndMeasureAsTheirCommentsSay()
    {
        // CyclicAdd wraps within 360: 350 + 20 gives 10, and 10 - 20 gives 350.
        Assert.Equal(10f, Utils.CyclicAdd(350f, 20f, 360f));
        Assert.Equal(350f, Utils.CyclicAdd(10f, -20f, 360f));
        // Cycle wraps -1 round to 4 in a range of 5.
        Assert.Equal(4, Utils.Cycle(-1, 5));
        Assert.Equal(GameSettings.AudioMode.on, Utils.CycleEnum(GameSettings.AudioMode.off, 1));
        Assert.Equal(GameSettings.AudioMode.off, Utils.CycleEnum(GameSettings.AudioMode.on, -1));
        // Digits count from the right starting at 0, so digit 2 of 4721 is 7.
        Assert.Equal(7, Utils.GetDigit(4721, 2));
        Assert.True(Utils.HasDigit(0, 0) && !Utils.HasDigit(47, 2));
        // Turning from forward to left gives -90 degrees.
        Assert.Equal(-90f, Utils.SignedAngle(Vector3.forward, Vector3.left), 3);
        // SquareWave reads -1 at 0.25 and at 2.25 and 1 at 1.75, consistent with a period of 2.
        Assert.Equal(new[] { -1f, 1f, -1f }, new[] { Utils.SquareWave(0.25f), Utils.SquareWave(1.75f), Utils.SquareWave(2.25f) });
        // A vector of length 10, clamped with the bounds 5 and 2, ends at length 5.
        Assert.Equal(5f, Utils.ClampMagnitude(new Vector3(0, 0, 10), 5, 2).magnitude, 4);
        Assert.Equal(3, Utils.ClampInt(3, 5, 1));
        // An unknown layer name gives 1 << 31.
        Assert.Equal(1 << 31, (int)Utils.GetLayer("no such layer"));
        // Merge spans both rects: x from 0 to 30 and y from 0 to 20.
        Assert.Equal(new Rect(0, 0, 30, 20), Utils.Merge(new Rect(0, 0, 10, 20), new Rect(20, 5, 10, 10)));
        // Each of twenty draws must be 2 or 4; with the arguments 2, 3, 3 the result must be 3.
        for (int i = 0; i < 20; i++) Assert.Contains(Utils.PickRandomNotSame(5, 2, 3), new[] { 2, 4 });
        Assert.Equal(3, Utils.PickRandomNotSame(2, 3, 3));

        // A sprite sheet splits into its cells from the top left.
        Texture2D sheet = new Texture2D(4, 4);
        // Pixel (0,3) lies in the top-left 2x2 cell, index 0, and pixel (2,1) in the bottom-right
        // cell, index 3; within its cell each lands at (0,1).
        sheet.SetPixel(0, 3, Color.red);
        sheet.SetPixel(2, 1, Color.green);
        Texture2D[] cells = Utils.SplitSpriteSheet(2, 2, sheet);
        Assert.Equal(Color.red, cells[0].GetPixel(0, 1));
        Assert.Equal(Color.green, cells[3].GetPixel(0, 1));
    }

    [Fact]
    public void SafeDestroyWarnsTheObjectsScriptsAndLoadSceneWaitsForAKnownScene()
    {
        Probe probe = null;
        Load("here", () => (probe = new GameObject("Child").AddComponent<Probe>()).transform.parent = new GameObject("Parent").transform);
        Engine.RegisterScene("there", () => { });
        GameObject parent = probe.transform.parent.gameObject;
        // SafeDestroy on the parent must reach the child's OnSafeDestroy at once, while the parent
        // still exists in the same frame.
        Utils.SafeDestroy(parent);
        Assert.True(probe.warned && parent);
        // Of the two calls only the registered scene is loaded: after three steps the parent is
        // gone and "there" is the loaded scene.
        Utils.LoadScene("nowhere");
        Utils.LoadScene("there");
        Engine.Step(3);
        Assert.False(parent);
        Assert.Equal("there", Application.loadedLevelName);
    }

    [Fact]
    public void JsonReaderFindsTheFirstKeyDepthFirstAndSerializedStructuresRoundTrip()
    {
        object data = JSON.JsonDecode("{\"user\": {\"name\": \"Ann\", \"user\": \"inner\"}, \"games\": [{\"id\": 7}, {\"score\": 900}]}");
        // The key "user" first matches at the top level, so the outer object holding the name Ann
        // is returned, not the inner string.
        Assert.Equal("Ann", ((Hashtable)JSONReader.SearchValueForKey(data, "user"))["name"]);
        // The search descends into arrays, and numbers come back as double, so 900 is 900.0.
        Assert.Equal(900.0, JSONReader.SearchValueForKey(data, "score"));
        Assert.Null(JSONReader.SearchValueForKey(data, "missing"));

        SerializedStructure stored = new SerializedStructure(new List<string> { "babydoll", "rocket" });
        Assert.Equal(new List<string> { "babydoll", "rocket" }, stored.Get<List<string>>());
        // Asking for any type other than the stored List<string> throws InvalidCastException.
        Assert.Throws<InvalidCastException>(() => stored.Get<string[]>());
    }

    /// <summary>
    /// Adds one tick per step of the coroutine, up to 100 ticks.
    /// </summary>
    static IEnumerator Count(List<int> ticks)
    {
        for (int i = 0; i < 100; i++)
        {
            ticks.Add(i);
            yield return null;
        }
    }

    [Fact]
    public void CoroutinesRunAcrossSceneLoadsAndHelpersAndShakersReachEveryObject()
    {
        List<int> ticks = new List<int>();
        Probe near = null, far = null;
        Load("one", () =>
        {
            (near = new GameObject("Near").AddComponent<Probe>()).transform.position = new Vector3(4, 0, 0);
            (far = new GameObject("Far").AddComponent<Probe>()).transform.position = new Vector3(0, 0, 12);
        });
        // Power 2 at the origin with radius 10: the near probe at distance 4 gets 2 × (1 - 4/10) =
        // 1.2, consistent with a linear falloff, and the far probe at 12 lies outside and gets
        // nothing.
        Shaker.Shake(2, Vector3.zero, 10);
        Assert.Equal(1.2f, near.shaken, 4);
        Assert.Equal(0f, far.shaken);

        GameObject helper = Helpers.GetGameObject();
        Coroutines.Run(Count(ticks));
        Load("two", () => { });
        Engine.Step(5);
        // Six ticks after five steps shows that the coroutine kept running through the load of
        // scene two.
        Assert.Equal(6, ticks.Count);
        // The helper object must be the same one after the load, and it must carry the tag
        // HelperGameObject.
        Assert.Same(helper, Helpers.GetGameObject());
        Assert.Equal("HelperGameObject", helper.tag);
    }
}
