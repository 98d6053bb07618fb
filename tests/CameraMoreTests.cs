/*
 * Builds one small scene per camera script and checks the camera's position and rotation frame by
 * frame against expected offsets. Rig creates the shared "CameraSystem" with CameraControl,
 * ObjectFading and a chosen CameraScript, and stores the control and the hero in fields for the
 * test to drive. Walk moves the hero in tiny per-frame steps so the expected positions can ignore
 * lag. The chase, orbit and sprite tests build their own scenes with MainCamera instead. Expected
 * values come from the scripts' offsets, such as the follow camera's close (0,3,4) and far
 * (0,4,8).
 */
using UnityEngine;
using Xunit;

/// <summary>
/// The camera scripts CameraTests leaves out, each in a small scene: the follow cameras with
/// occluder fading, the pan's easing and the special-move shot, the chase camera, the orbit camera
/// and the sprites that turn to the camera.
/// </summary>
public class CameraMoreTests : GameTest
{
    /// <summary>
    /// Rig sets this for tests that switch shots, as the pan test does with HardSwitchTo.
    /// </summary>
    CameraControl control;
    Transform hero;

    /// <summary>
    /// This is whichever camera is tagged MainCamera in the loaded scene.
    /// </summary>
    static Transform cam { get { return Camera.main.transform; } }

    /// <summary>
    /// The default tolerance of 0.05 allows for the follow scripts' small leftover lag, while exact
    /// placements are checked at 1e-3.
    /// </summary>
    static void Near(Vector3 expected, Vector3 actual, float within = 0.05f)
    {
        Assert.True((expected - actual).magnitude < within, "expected " + expected + ", was " + actual);
    }

    /// <summary>
    /// The "MainCamera" tag is what makes Camera.main return this camera.
    /// </summary>
    static GameObject MainCamera(Transform parent)
    {
        GameObject go = new GameObject("Main Camera");
        go.tag = "MainCamera";
        go.AddComponent<Camera>();
        go.transform.parent = parent;
        return go;
    }

    /// <summary>The "CameraSystem" with control, occluder fading and the given follow script, and the hero it follows.</summary>
    T Rig<T>() where T : CameraScript
    {
        T follow = null;
        Load("level", () =>
        {
            Prefabs.Layers();
            hero = new GameObject("Hero").transform;
            hero.gameObject.tag = "Player";
            GameObject sys = new GameObject("CameraSystem");
            sys.tag = "CameraSystem";
            MainCamera(sys.transform);
            control = sys.AddComponent<CameraControl>();
            // The fading swaps occluders to this shader, and the follow test checks for it by
            // name.
            sys.AddComponent<ObjectFading>().transparentMaterial = new Material(Shader.Find("Transparent/Diffuse"));
            follow = sys.AddComponent<T>();
            control.startScript = follow;
        });
        return follow;
    }

    /// <summary>Walks the hero slowly (so the camera's lag is negligible) for a number of frames.</summary>
    void Walk(Vector3 perFrame, int frames)
    {
        // At 0.001 per frame, 240 frames move the hero only 0.24 units.
        for (int i = 0; i < frames; i++)
        {
            hero.position += perFrame;
            Engine.Step();
        }
    }

    [Fact]
    public void FollowCameraBacksOffWhileTheHeroComesTowardItAndFadesWhatStandsBetween()
    {
        CameraSingleAngle follow = Rig<CameraSingleAngle>();
        follow.player = hero;
        Engine.Step(3);
        // It starts on the hero plus its close offset, looking at him.
        Near(new Vector3(0, 3, 4), cam.position, 1e-3f);
        // Walking toward the camera's side (+z) makes it back off to the far offset.
        Walk(new Vector3(0, 0, 0.001f), 240);
        Near(hero.position + new Vector3(0, 4, 8), cam.position);
        // Walking away brings it back to the close offset.
        Walk(new Vector3(0, 0, -0.001f), 240);
        Near(hero.position + new Vector3(0, 3, 4), cam.position);
        Assert.True(Vector3.Angle(hero.position - cam.position, cam.forward) < 2);

        // A wall on the occluder layer between camera and hero turns see-through, and back.
        GameObject wall = new GameObject("Wall");
        wall.layer = Prefabs.CameraOccluder;
        // The wall is placed roughly on the line from the camera at its close offset (0,3,4) down
        // to the hero.
        wall.transform.position = hero.position + new Vector3(0, 2, 2);
        wall.AddComponent<BoxCollider>();
        Material stone = new Material(Shader.Find("Diffuse")) { color = Color.gray };
        MeshRenderer look = wall.AddComponent<MeshRenderer>();
        look.sharedMaterial = stone;
        Engine.Step(20);
        Assert.Equal("Transparent/Diffuse", look.sharedMaterial.shader.name);
        // The fading keeps the gray's colour and lowers only alpha, to 0.2, on the renderer's own
        // material instance.
        Assert.Equal(new Color(0.5f, 0.5f, 0.5f, 0.2f), look.material.color);
        wall.transform.position += new Vector3(10, 0, 0);
        Engine.Step(20);
        // Once the wall is out of the way, the original shared material object is put back, not a
        // copy of it.
        Assert.Same(stone, look.sharedMaterial);
        // Back in the way during its fade back, it stays see-through.
        wall.transform.position -= new Vector3(10, 0, 0);
        Engine.Step(20);
        wall.transform.position += new Vector3(10, 0, 0);
        // Five steps is partway through the fade back, so the wall returns before the original
        // material is restored.
        Engine.Step(5);
        wall.transform.position -= new Vector3(10, 0, 0);
        Engine.Step(20);
        Assert.Equal("Transparent/Diffuse", look.sharedMaterial.shader.name);
        Assert.Equal(0.2f, look.material.color.a);
    }

    [Fact]
    public void SidewaysCameraLeadsTheRunningHeroAlongZAndCentresWhenHeStops()
    {
        CameraSingleAngleSideways side = Rig<CameraSingleAngleSideways>();
        // The close and far offsets are equal, so walking toward or away does not change the
        // distance.
        side.offsetClose = side.offsetFar = new Vector3(-10, 2, 0);
        side.lookOffset = new Vector3(0, 0, 2);
        Engine.Step(3);
        Near(new Vector3(-10, 2, 0), cam.position, 1e-3f);
        Walk(new Vector3(0, 0, 0.001f), 240);
        // The camera ends 2 units ahead of the hero along +z, the way he walks and faces.
        Near(hero.position + new Vector3(-10, 2, 2), cam.position);
        // The look-ahead's depth flips with the hero's facing along z, and is 0 while he faces across.
        Assert.Equal(-2f, side.lookOffset.z, 1);
        hero.forward = Vector3.back;
        Walk(new Vector3(0, 0, -0.001f), 240);
        Near(hero.position + new Vector3(-10, 2, -2), cam.position);
        Assert.Equal(2f, side.lookOffset.z, 1);
        // Facing +x, across the track, drops the look-ahead depth to 0.
        hero.forward = Vector3.right;
        Walk(new Vector3(0, 0, -0.001f), 120);
        Assert.Equal(0f, side.lookOffset.z, 1);
        // Standing still for 300 frames lets the camera settle back on the plain offset.
        Walk(Vector3.zero, 300);
        Near(hero.position + new Vector3(-10, 2, 0), cam.position);
    }

    [Fact]
    public void APanEasesInAndOutBetweenItsNodesAndTheSpecialMoveShotRidesItsBone()
    {
        CameraPanToTarget pan = Rig<CameraPanToTarget>();
        Transform from = new GameObject("From").transform, to = new GameObject("To").transform;
        to.position = new Vector3(12, 0, 0);
        pan.startNode = from;
        pan.targetNode = to;
        pan.tweenTime = 2;
        while (!pan.playing) Engine.Step();
        Engine.Step(30);
        // After 30 of the 2 s pan's roughly 120 steps, linear motion would give x = 3. A value
        // between 0.5 and 2 shows the ease-in.
        Assert.InRange(cam.position.x, 0.5f, 2f);
        Engine.Step(30);
        // Halfway through, the eased path is exactly midway, at 6 of 12.
        Assert.Equal(6f, cam.position.x, 3);
        // At 121 steps in all the pan is past its end and stops on its target.
        Engine.Step(61);
        Assert.False(pan.playing);
        Assert.Equal(12f, cam.position.x, 3);

        CameraCharacterAnimated special = new GameObject("Special").AddComponent<CameraCharacterAnimated>();
        special.cameraNode = new GameObject("CameraBone").transform;
        special.cameraNode.parent = hero;
        // The bone moves with the hero, and the shot must place the camera on it every frame.
        special.cameraNode.localPosition = new Vector3(2, 2, -3);
        special.targetNode = hero;
        control.HardSwitchTo(special);
        for (int i = 0; i < 3; i++)
        {
            hero.position += new Vector3(1, 0, 1);
            Engine.Step();
            // On the same frame the hero moved, the camera is exactly on the bone and looking at
            // the hero, with no lag.
            Near(special.cameraNode.position, cam.position, 1e-3f);
            Assert.True(Vector3.Angle(hero.position - cam.position, cam.forward) < 0.1f);
        }
    }

    [Fact]
    public void ChaseCameraSwingsBehindTheHeadingBlendsToTheTargetsOwnAxesInAFixedZoneAndShakes()
    {
        SmoothFollowMixed chase = null;
        Rigidbody ship = null;
        GameObject zone = null;
        Load("sea", () =>
        {
            ship = new GameObject("Ship").AddComponent<Rigidbody>();
            // The ship moves along +z while its forward points +x, so its heading and its facing
            // differ.
            ship.isKinematic = true;
            ship.velocity = new Vector3(0, 0, 10);
            ship.transform.forward = Vector3.right;
            zone = new GameObject("Zone");
            zone.tag = "FixedCameraZone";
            zone.AddComponent<BoxCollider>().size = new Vector3(40, 40, 40);
            // The zone starts far away, so the camera follows the heading.
            zone.transform.position = new Vector3(200, 0, 0);
            chase = MainCamera(null).AddComponent<SmoothFollowMixed>();
            chase.transform.position = new Vector3(-5, 2, 0);
            chase.target = ship.transform;
        });
        Engine.Step(240);
        // The camera sits five units behind the +z heading and two units up.
        Near(new Vector3(0, 2, -5), cam.position);

        // In the zone the camera sits behind the ship's own forward (+x), blending over a second.
        zone.transform.position = Vector3.zero;
        Engine.Step(10);
        // Ten steps into the one-second blend, the camera is between the two placements and off
        // both axes.
        Assert.True(cam.position.x < -1 && cam.position.z < -1, "mid-blend at " + cam.position);
        Engine.Step(60);
        // It ends five units behind along the ship's +x forward, matching its starting position.
        Near(new Vector3(-5, 2, 0), cam.position, 1e-3f);

        chase.Shake(1);
        Engine.Step(3);
        // Three steps into the shake, the camera is more than 0.3 off its height.
        Assert.True(Mathf.Abs(cam.position.y - 2) > 0.3f);
        Engine.Step(30);
        // Thirty steps later the shake has died out and the camera is back in place.
        Near(new Vector3(-5, 2, 0), cam.position, 1e-3f);
    }

    [Fact]
    public void OrbitCameraTurnsByItselfUntilSteeredAndZoomsOnTheVerticalAxis()
    {
        RotatingCamera orbit = null;
        Load("turntable", () =>
        {
            orbit = new GameObject("Pivot").AddComponent<RotatingCamera>();
            orbit.target = new GameObject("Model").transform;
            orbit.target.position = new Vector3(3, 0, 3);
            // The camera is a child of the pivot, so turning the pivot orbits the camera around
            // the model.
            orbit.cam = MainCamera(orbit.transform).transform;
        });
        Engine.Step(60);
        Near(new Vector3(3, 0, 3), orbit.transform.position, 1e-3f);
        // With no input, the pivot has turned by itself to 24 degrees after 60 steps, and the
        // camera sits 14 units from the model.
        Assert.Equal(24f, orbit.transform.eulerAngles.y, 0);
        Assert.Equal(14f, (cam.position - orbit.target.position).magnitude, 2);

        // Holding Horizontal at -1 steers the pivot, and after release and 60 more steps the yaw
        // reads 44.
        Engine.SetAxis("Horizontal", -1);
        Engine.Step(30);
        Engine.SetAxis("Horizontal", 0);
        // Holding Vertical at 1 brings the camera in to 3 units from the model.
        Engine.SetAxis("Vertical", 1);
        Engine.Step(60);
        Assert.Equal(44f, orbit.transform.eulerAngles.y, 0);
        Assert.Equal(3f, (cam.position - orbit.target.position).magnitude, 2);
    }

    [Fact]
    public void SpritesTurnToTheCameraFlatOrWithTheirUpTowardIt()
    {
        FaceCamera flat = null;
        KeepCameraAligned aligned = null;
        Load("sprites", () =>
        {
            // The camera sits 10 up and 10 back, looking down at the origin at 45 degrees.
            MainCamera(null).transform.position = new Vector3(0, 10, -10);
            cam.LookAt(Vector3.zero);
            flat = new GameObject("Flat").AddComponent<FaceCamera>();
            aligned = new GameObject("Aligned").AddComponent<KeepCameraAligned>();
            aligned.transform.forward = Vector3.right;
        });
        Engine.Step(2);
        // The flat sprite faces back toward the camera along the level, ignoring the camera's
        // downward tilt.
        Near(new Vector3(0, 0, -1), flat.transform.forward, 1e-3f);
        // The aligned sprite keeps its own forward and only tilts its up toward the camera, to
        // (0,1,-1) normalised.
        Near(Vector3.right, aligned.transform.forward, 1e-3f);
        Near(new Vector3(0, 1, -1).normalized, aligned.transform.up, 1e-3f);

        // With the first flat sprite gone, the others still turn with the camera.
        FaceCamera other = new GameObject("Other").AddComponent<FaceCamera>();
        Engine.Step(2);
        Object.Destroy(flat.gameObject);
        Engine.Step(1);
        // The camera moves to the +x side, and the remaining sprite then faces +x toward it.
        cam.position = new Vector3(10, 10, 0);
        cam.LookAt(Vector3.zero);
        Engine.Step(2);
        Near(Vector3.right, other.transform.forward, 1e-3f);
    }
}
