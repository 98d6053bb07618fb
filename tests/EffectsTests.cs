/*
 * Covers faders, image effects, the refraction system, sprite sets, flipbooks, smoke and a fly-in
 * GUI animation. Reflection helpers read private fields and the non-public material property of
 * ImageEffectBase. The camera helper tags its object MainCamera so that Camera.main finds it.
 * Several tests set Time.timeScale to 0 to show that the fades advance on real time.
 */
using System.Collections;
using System.Collections.Generic;
using System.Reflection;
using UnityEngine;
using Xunit;

/// <summary>
/// The screen effects, each in a small scene: the stand-in draws nothing, so each is checked by the state
/// and the material properties its code sets.
/// </summary>
public class EffectsTests : GameTest
{
    /// <summary>
    /// Private instance members, used by both Field and Mat.
    /// </summary>
    const BindingFlags Own = BindingFlags.Instance | BindingFlags.NonPublic;

    /// <summary>
    /// Reads a private instance field by name and casts it to T; a name that does not exist ends in
    /// an exception.
    /// </summary>
    static T Field<T>(object o, string name) { return (T)o.GetType().GetField(name, Own).GetValue(o); }

    /// <summary>
    /// Reads the effect's non-public material property, where each effect writes its settings.
    /// </summary>
    static Material Mat(ImageEffectBase e) { return (Material)typeof(ImageEffectBase).GetProperty("material", Own).GetValue(e); }

    static GameObject Camera(Vector3 at)
    {
        GameObject go = new GameObject("Main Camera");
        go.tag = "MainCamera";
        go.AddComponent<Camera>();
        go.transform.position = at;
        return go;
    }

    [Fact]
    public void FadersFadeOnRealTimeWhileTimeStandsStillAndOnlyAFullFadeInSwitchesThemOff()
    {
        Load("fade", () => Camera(Vector3.zero));
        // With time scaled to 0, only fades that run on real time can advance.
        Time.timeScale = 0;
        // Both start black; each fade starts from the alpha it finds.
        Fader.FadeIn(1);
        FaderOnGUI.FadeTo(0.5f, 1);
        // 31 frames is about half a second: Fader, fading in over 1 s from black, is at alpha 0.5,
        // and FaderOnGUI, going from 1 to 0.5 over 1 s, is at 0.75.
        Engine.Step(31);
        Assert.True(Fader.fading && FaderOnGUI.fading);
        Assert.Equal(0.5f, Fader.color.a, 2);
        Assert.Equal(0.75f, FaderOnGUI.color.a, 2);
        // Setting the colour changes only RGB and keeps the alpha the fade has reached.
        FaderOnGUI.color = Color.red;
        Assert.Equal(0.75f, FaderOnGUI.color.a, 2);
        Engine.Step(35);
        // After 66 frames the GUI fader has reached 0.5 and stays enabled because that fade was
        // partial, while Fader reached 0 and removed itself.
        Assert.Equal(new Color(1, 0, 0, 0.5f), FaderOnGUI.color);
        // The fader's overlay is drawn as a rect 20 pixels wider than the screen.
        Assert.Contains(Engine.screen, g => g.rect.width == Screen.width + 20);
        Assert.True(FaderOnGUI.instance.enabled && !FaderOnGUI.fading);
        Assert.Equal(0f, Fader.color.a);
        Assert.Null(Object.FindObjectOfType(typeof(Fader)));

        FaderOnGUI.FadeIn(0.5f);
        // A full fade-in over half a second, done within 40 frames, removes FaderOnGUI and its
        // overlay.
        Engine.Step(40);
        Assert.Null(Object.FindObjectOfType(typeof(FaderOnGUI)));
        Assert.DoesNotContain(Engine.screen, g => g.rect.width == Screen.width + 20);
    }

    [Fact]
    public void ImageEffectsHandTheirSettingsToTheirMaterialsEachFrameTheCameraRenders()
    {
        Texture ramp = new Texture2D(256, 1);
        RenderTexture bump = new RenderTexture(64, 64, 0);
        ImageEffectBase[] e = null;
        Load("effects", () =>
        {
            GameObject cam = Camera(Vector3.zero);
            e = new ImageEffectBase[] { cam.AddComponent<ColorCorrectionEffect>(), cam.AddComponent<EdgeDetectEffect>(), cam.AddComponent<GrayscaleEffect>(),
                cam.AddComponent<MonochromeEffect>(), cam.AddComponent<VortexEffect>(), cam.AddComponent<PostRefract>(), cam.AddComponent<TwirlEffect>() };
            // Each shader is looked up as "Hidden/" plus the effect's class name, and the twirl is
            // then left with none.
            foreach (ImageEffectBase i in e) i.shader = Shader.Find("Hidden/" + i.GetType().Name);
            e[6].shader = null;
            ((ColorCorrectionEffect)e[0]).textureRamp = ((GrayscaleEffect)e[2]).textureRamp = ramp;
            ((EdgeDetectEffect)e[1]).threshold = 0.5f;
            ((GrayscaleEffect)e[2]).rampOffset = -0.1f;
            ((PostRefract)e[5]).sceneBump = bump;
        });
        Engine.Step(1);
        // Without a shader an effect switches itself off.
        Assert.False(e[6].enabled);
        Assert.Same(ramp, Mat(e[0]).GetTexture("_RampTex"));
        // A threshold of 0.5 reaches the material as 0.25.
        Assert.Equal(0.25f, Mat(e[1]).GetFloat("_Treshold"));
        Assert.Same(ramp, Mat(e[2]).GetTexture("_RampTex"));
        Assert.Equal(-0.1f, Mat(e[2]).GetFloat("_RampOffset"));
        Assert.Equal(new Vector4(0.191f, -0.054f, -0.221f, 0f), Mat(e[3]).GetVector("_Color"));
        Assert.Equal(0.5f, Mat(e[4]).GetVector("_CenterRadius").x);
        Assert.Same(bump, Mat(e[5]).GetTexture("_Bump"));
        // PostRefract hands over one pixel's width as a fraction of the screen.
        Assert.Equal(1f / Screen.width, Mat(e[5]).GetFloat("_XFrac"));

        // The sepia tone fades in on real time, over fadeInTime for the whole way, and out again.
        MonochromeEffect mono = (MonochromeEffect)e[3];
        mono.enabled = false;
        Time.timeScale = 0;
        // Setting showEffect enables the component again, even though time is stopped.
        mono.showEffect = true;
        Assert.True(mono.enabled);
        Engine.Step(15);
        // Fifteen frames in, _Blend is near 0.5, and after 35 frames it is full.
        Assert.Equal(0.5f, Mat(mono).GetFloat("_Blend"), 1);
        Engine.Step(20);
        Material used = Mat(mono);
        Assert.Equal(1f, used.GetFloat("_Blend"));
        mono.showEffect = false;
        Engine.Step(35);
        // Once it has faded out, the effect disables itself and its material is destroyed, which
        // Unity's null check on used detects.
        Assert.False(mono.enabled || used);
    }

    /// <summary>
    /// Counts the Pulse messages that reach the refraction camera's object.
    /// </summary>
    class RefractionPulse : MonoBehaviour
    {
        public int pulses;
        void Pulse() { pulses++; }
    }

    [Fact]
    public void TheRefractionSystemRunsOneEffectAtATimeUntilItsPartsReportDone()
    {
        RefractionControl control = null;
        RefractionPulse part = null;
        RefractionEffect first = null, second = null;
        Load("refraction", () =>
        {
            GameObject sys = new GameObject("Refraction");
            sys.tag = "RefractionSystem";
            control = sys.AddComponent<RefractionControl>();
            control.cam = new GameObject("RefractionCamera").AddComponent<Camera>();
            control.cam.transform.parent = sys.transform;
            part = control.cam.gameObject.AddComponent<RefractionPulse>();
            first = new GameObject("Shock").AddComponent<RefractionEffect>();
            second = new GameObject("Shock").AddComponent<RefractionEffect>();
        });
        // Two frames in, the control has pulsed its parts once, enabled its camera and kept the
        // first effect, while the second has been destroyed.
        Engine.Step(2);
        Assert.Equal(1, part.pulses);
        Assert.True(control.cam.enabled && first);
        Assert.False(second);
        // EffectDone ends the running effect: the camera is switched off and the first effect is
        // destroyed.
        control.SendMessage("EffectDone");
        Engine.Step(2);
        Assert.False(control.cam.enabled || first);
    }

    [Fact]
    public void SpriteSetsFlipTheirCellsSortNearestFirstAndFlipbooksAndSmokeScrollAndCull()
    {
        AnimatedSpriteSet set = null, every = null;
        TextureAnimation book = null;
        Renderer smoke = null;
        Load("sprites", () =>
        {
            Camera(new Vector3(0, 0, -10));
            set = new GameObject("Sparks").AddComponent<AnimatedSpriteSet>();
            set.spriteTag = "Spark";
            set.horizontalCount = 4;
            set.verticalCount = 2;
            set.playMode = AnimatedSpriteSet.MovieType.autoPlay;
            set.material = new Material((Shader)null);
            // A set that looks for its sprites every frame keeps the frames of those it knows.
            every = Object.Instantiate(set);
            every.searchMode = AnimatedSpriteSet.SearchMode.everyFrame;
            // Two sparks, at z 5 and z 0; with the camera at -10, the one at z 0 is nearer and
            // sorts first.
            foreach (float z in new[] { 5f, 0f })
            {
                GameObject spark = new GameObject("Spark");
                spark.tag = "Spark";
                spark.transform.position = new Vector3(0, 0, z);
                spark.transform.localScale = new Vector3(1, 2, 3);
            }
            book = new GameObject("Flipbook").AddComponent<TextureAnimation>();
            book.gameObject.AddComponent<MeshRenderer>().sharedMaterial = new Material((Shader)null);
            book.width = book.height = 2;
            book.cullDistance = 20;
            book.transform.position = new Vector3(0, 0, 30);
            smoke = new GameObject("Smoke").AddComponent<MeshRenderer>();
            smoke.sharedMaterial = new Material((Shader)null);
            smoke.gameObject.AddComponent<SmokeAnimator>().speed = 0.6f;
        });
        Engine.Step(1);
        float scroll = smoke.material.mainTextureOffset.x;
        List<AnimatedSpriteSet.Sprite> sprites = Field<List<AnimatedSpriteSet.Sprite>>(set, "sortedSprites");
        int flips = 0, last = 0;
        // Counts frame changes of the nearest sprite; on a 4-by-2 sheet of eight cells, nine
        // changes wrap it round from 7 to 0 and on to 1.
        while (flips < 9)
        {
            Engine.Step();
            if (sprites[0].frameCount != last) { flips++; last = sprites[0].frameCount; }
        }
        Assert.Equal(1, last);
        Assert.Equal(1, Field<List<AnimatedSpriteSet.Sprite>>(every, "sortedSprites")[0].frameCount);
        // Frame 1 on the 4-by-2 sheet is column 1 of the top row: x 0.25, y 0.5, 0.25 wide and 0.5
        // high.
        Assert.Equal(new Rect(0.25f, 0.5f, 0.25f, 0.5f), sprites[0].frame);
        Assert.Equal(0f, sprites[0].position.z);
        // The size equals the y component of the sparks' scale (1, 2, 3).
        Assert.Equal(2f, sprites[1].size, 3);

        // The flipbook at z 30 is 40 from the camera, beyond its cullDistance of 20; moving the
        // camera to z 20 cuts that to 10.
        Assert.False(book.GetComponent<Renderer>().enabled);
        UnityEngine.Camera.main.transform.position = new Vector3(0, 0, 20);
        Engine.Step(7);
        Assert.True(book.GetComponent<Renderer>().enabled);
        // The smoke's offset runs down 0.6 a second from where it started.
        Assert.Equal(scroll - 0.6f * (Time.time - 1f / 60), smoke.material.mainTextureOffset.x, 3);
    }

    [Fact]
    public void FlyInMovesFromItsOffsetAfterItsDelayAndShiftsTheGuiMatrixWhileDrawn()
    {
        // Starts 100 pixels to the right and waits half a second before it moves.
        FlyInAnimation fly = new FlyInAnimation { offset = new Vector2(100, 0), delay = 0.5f };
        fly.Play(1);
        System.Func<float> x = () =>
        {
            fly.BeginAnimate();
            float at = GUI.matrix.m03;
            fly.EndAnimate();
            // EndAnimate must put the GUI matrix back to identity.
            Assert.Equal(Matrix4x4.identity, GUI.matrix);
            return at;
        };
        // 25 frames is inside the half-second delay, so the full 100-pixel shift still applies.
        Engine.Step(25);
        Assert.Equal(100f, x());
        // At one second, half of the one-second move after the delay has run, so the shift is 50.
        Engine.Step(35);
        Assert.Equal(50f, x(), 0);
        // At about 1.58 s the move has run past its end and the shift is 0.
        Engine.Step(35);
        Assert.Equal(0f, x());
        fly.Play(1, 0.5f, 1);
        // Played with the extra arguments, it shows the halfway shift of 50 at once.
        Assert.Equal(50f, x());
        Assert.Throws<System.Exception>(() => fly.Stop());
    }
}
