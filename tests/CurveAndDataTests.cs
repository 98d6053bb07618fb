/*
 * Checks a translator loaded from JSON, its rejection of malformed text, a three-point curve
 * chain's arc length, reparameterization and closest-point searches, and a flipbook's cell layout.
 * Each test builds its data inline and compares the results against values worked out by hand.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using Xunit;

public class CurveAndDataTests : GameTest
{
    [Fact]
    public void TranslatorLoadedFromJsonTranslatesReplacesAndFallsBack()
    {
        Translator t = new Translator(
            "{\"language\": \"en\", \"subject\": \"menu\", \"dictionary\": {\"level\": \"Level <<1>> of <<2>>\", \"start\": \"Start\"}}",
            "menu");
        Assert.Equal("menu", t.subject);
        Assert.Equal("Start", t.Translate("start"));
        // The <<1>> and <<2>> markers take the extra arguments in order, giving "Level 3 of 10".
        Assert.Equal("Level 3 of 10", t.TranslateReplace("level", "3", "10"));
        // A key that is absent from the dictionary comes back unchanged rather than throwing.
        Assert.Equal("missing", t.Translate("missing"));
    }

    [Fact]
    public void MalformedTranslationIsRejectedAndItsErrorPositionLogged()
    {
        // The comma is missing before "dictionary"; the non-ASCII ü before it takes two UTF-8 bytes.
        string text = "{\n \"language\": \"en\",\n \"subject\": \"menü\" \"dictionary\": {}\n}";
        Assert.Throws<Exception>(() => new Translator(text, "bad"));
        int at = text.IndexOf("\"dictionary\"");
        // The expected position is a character index from IndexOf, so the two-byte ü counts as
        // one; the logged line carries the rest of the text from that point.
        Assert.Equal("Error: " + at + ": \"dictionary\": {}\n}", Engine.log[0]);
    }

    [Fact]
    public void CurveObjectChainMeasuresArcLengthAndFindsClosestPoints()
    {
        CurveObject cv = null;
        Load("track", () =>
        {
            cv = new GameObject("Track").AddComponent<CurveObject>();
            // A quarter circle of radius 10 (handles 0.5523 of the radius), then a straight
            // 10 units along -x whose handles both sit near its far end, so its time runs unevenly.
            CurveControlPoint a = new CurveControlPoint(new Vector3(10, 0, 0), Vector3.forward);
            CurveControlPoint b = new CurveControlPoint(new Vector3(0, 0, 10), Vector3.left);
            CurveControlPoint c = new CurveControlPoint(new Vector3(-10, 0, 10), Vector3.left);
            a.ctrlOut = 5.523f;
            b.ctrlIn = -5.523f;
            b.ctrlOut = 9;
            c.ctrlIn = -1;
            cv.points = new List<CurveControlPoint> { a, b, c };
        });
        Curve curve = cv.curve;
        // A quarter circle of radius 10 measures 2π·10/4 = 5π ≈ 15.71, so the whole chain comes to
        // about 25.71.
        float arc = Mathf.PI * 5;
        Assert.Equal(arc + 10, curve.length, 0.01f);

        // A third of the way along the straight part is x = -10/3, which its own time 1/3 is not.
        float s = (arc + 10f / 3) / curve.length;
        // Reparameterize with 60 steps turns the length fraction s into curve time and lands at x
        // ≈ -3.333; using s directly as time lands past x = -6.
        Assert.Equal(-3.333f, curve.Evaluate(curve.Reparameterize(s, 60)).x, 0.01f);
        Assert.True(curve.Evaluate(s).x < -6);

        float time;
        // The point (20, 3, 20) drops onto the arc's 45-degree midpoint (7.071, 0, 7.071), which
        // is half the arc's length, so time ≈ (5π/2)/25.71 ≈ 0.305.
        Vector3 p = curve.ClosestPointOnCurveBinary(new Vector3(20, 3, 20), 20, out time);
        Assert.True((p - new Vector3(7.071f, 0, 7.071f)).magnitude < 0.01f);
        Assert.Equal(arc / 2 / curve.length, time, 0.001f);
        p = curve.ClosestPointOnCurve(new Vector3(-4, 5, 12), 16, out time);
        // The point (-4, 5, 12) drops straight onto the straight segment at z = 10, giving (-4, 0,
        // 10).
        Assert.True((p - new Vector3(-4, 0, 10)).magnitude < 0.001f);
    }

    [Fact]
    public void TextureAnimationShowsItsFrameCellFromTheTopLeft()
    {
        TextureAnimation anim = null;
        Load("sheet", () =>
        {
            new GameObject("Camera").AddComponent<Camera>().gameObject.tag = "MainCamera";
            GameObject go = new GameObject("Flipbook");
            go.AddComponent<MeshRenderer>();
            anim = go.AddComponent<TextureAnimation>();
            anim.width = 4;
            anim.height = 2;
            anim.materials = new List<Material> { new Material((Shader)null) };
        });
        Engine.Step(1);
        // On a 4-by-2 sheet each cell is 0.25 by 0.5. Counting from the top left, frame 5 is
        // column 1 of the second row, which in bottom-up texture space sits at offset (0.25, 0).
        anim.frame = 5;
        Engine.Step(6);
        Material m = anim.GetComponent<Renderer>().material;
        Assert.Equal(new Vector2(0.25f, 0.5f), m.mainTextureScale);
        Assert.Equal(new Vector2(0.25f, 0f), m.mainTextureOffset);
    }
}
