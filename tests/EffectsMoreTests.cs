/*
 * Drives each effect component through Load and Engine.Step, then reads back transforms,
 * materials, velocities and, through reflection, private fields. Spawned copies of the prefabs are
 * found by their name plus "(Clone)" under the scene's root transform.
 */
using System.Collections;
using System.Linq;
using System.Reflection;
using UnityEngine;
using Xunit;

/// <summary>
/// The effects on objects, each in a small scene: weapon trails, slashes and hit flashes, the
/// ragdoll, the spawn fade, fire, blob shadows and the renderer toggle, and the text generator.
/// </summary>
public class EffectsMoreTests : GameTest
{
    /// <summary>
    /// Builds the object through Engine.Asset so it can serve as a prefab; its spawned copies are
    /// the "(Clone)" objects the assertions search for.
    /// </summary>
    static GameObject Prefab(string name) { return Engine.Asset(() => new GameObject(name)); }

    [Fact]
    public void WeaponTrailsFollowTheSwingAndFadeAndSlashesAndHitsSpawnTheirSparksAtMostEveryTenthSecond()
    {
        Transform back = null, tip = null;
        WeaponTrailRenderControl control = null; WeaponTrailRenderer trail = null; WeaponSlashEffect slash = null; PlayerHitFlash hit = null;
        GameObject spark = Prefab("Spark"), fire = Prefab("Fire");
        Material steel = new Material((Shader)null), flame = new Material((Shader)null);
        Load("sword", () =>
        {
            GameObject cam = new GameObject("Main Camera") { tag = "MainCamera" };
            cam.AddComponent<Camera>().transform.position = new Vector3(0, 0, -10);
            back = new GameObject("Back").transform;
            GameObject sword = new GameObject("Sword");
            sword.transform.parent = new GameObject("Hand").transform;
            (tip = new GameObject("Tip").transform).parent = sword.transform;
            tip.localPosition = Vector3.forward;
            control = sword.AddComponent<WeaponTrailRenderControl>();
            control.alternateTrailMaterial = flame;
            control.alternateHitFlash = fire;
            trail = sword.AddComponent<WeaponTrailRenderer>();
            trail.material = steel;
            slash = sword.AddComponent<WeaponSlashEffect>();
            hit = sword.AddComponent<PlayerHitFlash>();
            trail.pointA = slash.pointA = sword.transform;
            trail.pointB = slash.pointB = slash.pointC = hit.pointB = tip;
            slash.impactPrefab = slash.strikePrefab = hit.impactPrefab = spark;
        });
        // They follow the weapon from hand to back.
        Engine.Step(1);
        // Reparenting the hand under back moves the whole weapon; after the next step each
        // component's reference is the new topmost transform, back.
        tip.parent.parent = back;
        Engine.Step(1);
        Assert.True(trail.reference == back && slash.reference == back && hit.reference == back);

        // Each frame of a swing adds ten cross-sections; the ribbon keeps the last twenty-one.
        control.StartTrailRender();
        // Reads the private trail field by reflection as a sequence of ribbon meshes, each of
        // which exposes a vertices collection.
        IEnumerable meshes = (IEnumerable)typeof(WeaponTrailRenderer).GetField("trail", BindingFlags.Instance | BindingFlags.NonPublic).GetValue(trail);
        for (int i = 0; i < 4; i++, Engine.Step(1)) tip.parent.Rotate(0, 30, 0);
        object mesh = meshes.Cast<object>().Single();
        // 42 vertices are twenty-one cross-sections of two vertices each.
        Assert.Equal(42, ((ICollection)mesh.GetType().GetField("vertices").GetValue(mesh)).Count);
        control.StopTrailRender();
        // 62 frames is just over a second at 1/60 s, long enough for the stopped ribbon to fade
        // and be removed.
        Engine.Step(62);
        Assert.Empty(meshes.Cast<object>());
        // A stop called twice fades its own ribbon, not the one of the next swing.
        control.StartTrailRender();
        control.StopTrailRender();
        control.StopTrailRender();
        control.StartTrailRender();
        Engine.Step(62);
        // The second stop must leave alone the ribbon started after it, so exactly one ribbon is
        // left after the same 62 frames.
        Assert.Single(meshes.Cast<object>());

        // A slash sparks a unit towards the camera and strikes; another in the same tenth does nothing.
        slash.Flash();
        slash.Flash();
        hit.Flash();
        Engine.Step(1);
        // The first slash spawns two sparks, one impact and one strike, the hit spawns one, and
        // the second slash inside the same tenth of a second adds none.
        Assert.Equal(3, back.Cast<Transform>().Count(t => t.name == "Spark(Clone)"));
        // The spark found first sits one unit from the tip towards the camera at (0, 0, -10);
        // comparing strings needs only a match at Vector3.ToString's precision.
        Assert.Equal((tip.position + (new Vector3(0, 0, -10) - tip.position).normalized).ToString(), back.Find("Spark(Clone)").position.ToString());
        control.SwapToAlternateMaterial();
        Assert.Same(flame, trail.material);
        // Six frames takes the slash past its tenth-second guard, so it spawns again, this time
        // using the control's alternate hit flash.
        Engine.Step(6);
        slash.Flash();
        Assert.NotNull(back.Find("Fire(Clone)"));
        control.SwapToNormalMaterial();
        Assert.Same(steel, trail.material);
    }

    [Fact]
    public void ARagdollTakesTheCharactersPoseAndEachBoneItsOwnVelocity()
    {
        GameObject samurai = null;
        // The same bones, jointed bodies in the ragdoll.
        System.Func<bool, GameObject> build = ragdoll =>
        {
            GameObject root = new GameObject(ragdoll ? "Rag" : "Samurai");
            Transform parent = root.transform;
            foreach (string bone in new[] { "Spine", "Head" })
            {
                Transform t = new GameObject(bone).transform;
                t.parent = parent;
                t.localPosition = Vector3.up;
                parent = t;
                if (!ragdoll) continue;
                t.gameObject.AddComponent<Rigidbody>().useGravity = false;
                t.gameObject.AddComponent<CharacterJoint>();
            }
            if (ragdoll) root.AddComponent<MeshRenderer>();
            return root;
        };
        GameObject rag = Engine.Asset(() => build(true));
        Load("dojo", () => (samurai = build(false)).transform.position = new Vector3(3, 0, 4));
        Engine.Step(1);
        // The ragdoll is aligned to the pose at this step, and moving the head afterwards gives
        // the next frame a second pose to take velocities from.
        Ragdoll.CreateAlignedRagdoll(samurai, rag);
        samurai.transform.Find("Spine").Find("Head").position += new Vector3(0, 0, 0.5f);
        Engine.Step(1);
        GameObject body = ((Component)Object.FindObjectOfType(typeof(RagdollColliderManager))).gameObject;
        Transform ragSpine = body.transform.Find("Spine"), ragHead = ragSpine.Find("Head");
        // The ragdoll instance takes on the character's name.
        Assert.Equal("Samurai", body.name);
        // The character stands at (3, 0, 4); Head is two units up and shifted 0.5 in z, giving (3,
        // 2, 4.5).
        Assert.Equal(new Vector3(3, 2, 4.5f), ragHead.position);
        // The ragdoll's renderer stays off for the first frame and is on again after one more
        // step.
        Assert.False(body.GetComponent<Renderer>().enabled);
        Assert.NotNull(ragHead.GetComponent<RagdollCollider>());
        // Only the head moved in the frame between the two snapshots: 0.5 in 1/60 s.
        Assert.Equal(Vector3.zero, ragSpine.rigidbody.velocity);
        // A move of 0.5 units in 1/60 s is 30 units a second along z.
        Assert.Equal(30f, ragHead.rigidbody.velocity.z, 1);
        Engine.Step(1);
        Assert.True(body.GetComponent<Renderer>().enabled);
    }

    [Fact]
    public void ASpawnLeavesItsEffectAndFadesItsRenderersInOverTheirOwnMaterial()
    {
        Renderer look = null;
        Material stone = new Material(Shader.Find("Diffuse"));
        Transform area = null;
        Load("spawn", () =>
        {
            area = new GameObject("Area").transform;
            GameObject spot = new GameObject("Spot");
            spot.transform.parent = area;
            spot.transform.position = new Vector3(1, 0, 2);
            (look = spot.AddComponent<MeshRenderer>()).sharedMaterial = stone;
            SpawnAnimation spawn = spot.AddComponent<SpawnAnimation>();
            spawn.spawnPrefab = Prefab("Smoke");
            spawn.fadeMaterial = new Material(Shader.Find("Particles/Additive")) { color = new Color(1, 1, 1, 0.8f) };
        });
        // After 31 frames the renderer shows only the fade material, with an alpha of 0.4, half of
        // the 0.8 it was given.
        Engine.Step(31);
        Assert.Equal(new Vector3(1, 0, 2), area.Find("Smoke(Clone)").position);
        Assert.Single(look.sharedMaterials);
        Assert.Equal(0.4f, look.material.color.a, 1);
        Engine.Step(45);
        // Later the stone material returns at index 0 with the fade material above it at 0.6, and
        // after a further second only stone is left.
        Assert.Same(stone, look.sharedMaterials[0]);
        Assert.Equal(0.6f, look.sharedMaterials[1].color.a, 1);
        Engine.Step(60);
        Assert.Equal(new[] { stone }, look.sharedMaterials);
    }

    [Fact]
    public void FireFlickersAndCracklesBlobShadowsSitBetweenTheirFeetAndAKeyTogglesARenderer()
    {
        FireFlicker fire = null;
        BlobShadowController blob = null;
        Renderer box = null;
        Load("camp", () =>
        {
            new GameObject("Audio").AddComponent<ManagedAudio>().elements = new[] { new AudioElement { name = "fire", clip = new AudioClip { name = "sfx_fire" } } };
            (fire = new GameObject("Fire").AddComponent<FireFlicker>()).fireSound = "fire";
            (fire.fireLight = fire.gameObject.AddComponent<Light>()).intensity = 4;
            (blob = new GameObject("Blob").AddComponent<BlobShadowController>()).forceWorldUp = true;
            // One foot stays at the origin and the other moves to (4, 2, 2), so the blob goes to
            // their midpoint in x and z, (2, 1), and keeps its own height of 0.1.
            blob.stayBetween.Add(new GameObject("Foot").transform);
            blob.stayBetween.Add(new GameObject("Foot").transform);
            (box = new GameObject("Box").AddComponent<MeshRenderer>()).gameObject.AddComponent<RendererDisabler>().key = KeyCode.R;
        });
        blob.transform.position = new Vector3(0, 0.1f, 0);
        blob.stayBetween[1].position = new Vector3(4, 2, 2);
        float low = 99, high = 0;
        // Records the lowest and highest light intensity over 90 frames of flicker.
        for (int i = 0; i < 90; i++, Engine.Step(1))
        {
            low = Mathf.Min(low, fire.fireLight.intensity);
            high = Mathf.Max(high, fire.fireLight.intensity);
        }
        // The light swings between the low and high ends, each give or take intensityVar.
        Assert.True(low < 4 && high > 4 && low >= 2 && high <= 6, low + ".." + high);
        AudioSource crackle = fire.GetComponent<AudioSource>();
        // The "fire" sound from ManagedAudio plays on a looping AudioSource on the fire's own
        // object.
        Assert.True(crackle.isPlaying && crackle.loop);
        Assert.Equal(new Vector3(2, 0.1f, 1), blob.transform.position);
        // With forceWorldUp set, the blob faces straight down whatever its parent does.
        Assert.Equal(Vector3.down, blob.transform.forward);
        // Each press of R toggles the box's renderer: it is off after the first press and on again
        // after the second.
        for (int i = 0; i < 2; i++)
        {
            Engine.Key(KeyCode.R);
            Engine.Step(1);
            Assert.Equal(i == 1, box.enabled);
        }
    }

    [Fact]
    public void ChildMeshesCombineByMaterialWhereTheyStandUnderAScaledParent()
    {
        MeshFilter crate = null;
        Load("props", () =>
        {
            GameObject props = new GameObject("Props");
            props.transform.localScale = Vector3.one * 2;
            props.AddComponent<CombineChildrenByMaterial>();
            crate = new GameObject("Crate").AddComponent<MeshFilter>();
            crate.transform.parent = props.transform;
            crate.transform.localPosition = Vector3.right;
            // A single vertex at local (1, 0, 0), offset one unit right under a parent scaled by
            // 2.
            crate.sharedMesh = new Mesh { vertices = new[] { Vector3.right } };
            crate.gameObject.AddComponent<MeshRenderer>().sharedMaterial = new Material(Shader.Find("Diffuse")) { name = "wood" };
        });
        Engine.Step(1);
        // The combined object is named combine_for_ followed by the material's name.
        Transform combined = GameObject.Find("combine_for_wood").transform;
        Assert.False(crate.renderer.enabled);
        // The vertex's world position must be unchanged, so the combined mesh takes in the
        // parent's scale and the crate's offset.
        Assert.Equal(crate.transform.TransformPoint(Vector3.right), combined.TransformPoint(combined.GetComponent<MeshFilter>().sharedMesh.vertices[0]));
    }

    [Fact]
    public void TheTextGeneratorRendersEachTextOnceWithItsShadowsOnTheTextLayer()
    {
        TextGenerator gen = null;
        Load("text", () =>
        {
            Prefabs.Layers();
            GameObject go = new GameObject("TextGenerator");
            go.AddComponent<Camera>().targetTexture = new RenderTexture(512, 128, 0);
            gen = go.AddComponent<TextGenerator>();
            gen.dropShadowCount = 3;
        });
        Engine.Step(1);
        // After one frame the generator's own camera is disabled.
        Assert.False(gen.GetComponent<Camera>().enabled);
        Texture2D wave = gen.GetText("Wave 1", 20, new Vector2(2, -2), new Vector2(-2, -2));
        // Only the text's area of the render texture is read into it.
        Assert.DoesNotContain(Engine.log, l => l.StartsWith("Error:"));
        // The text itself, then three shadows on the text layer: two offset in black, one left clear.
        GUIText[] texts = gen.GetComponentsInChildren<GUIText>();
        // Dropping the white text and setting dropShadowCount to 3 gives two black shadows, one
        // per offset passed in, and a third that is clear.
        Assert.Equal(new[] { Color.white, Color.black, Color.black, Color.clear }, texts.Select(t => t.material.color));
        // The second offset passed to GetText goes to the second shadow.
        Assert.Equal(new Vector2(-2, -2), texts[2].pixelOffset);
        Assert.All(texts.Skip(1), t => Assert.Equal(Prefabs.TextGeneratorLayer, t.gameObject.layer));
        // The same text with the same arguments returns the same texture instance, while a
        // different string gets a new one.
        Assert.Same(wave, gen.GetText("Wave 1", 20, new Vector2(2, -2), new Vector2(-2, -2)));
        Assert.NotSame(wave, gen.GetText("Wave 2"));
    }
}
