/*
 * Builds a level shaped like the real scene: the player, a help screen, and a "CameraSystem"
 * holding CameraControl, shaker, freezer, fading, the follow script and the CameraDirector with
 * its intro pans. Each test then drives this level frame by frame. The tests track
 * control.currentScript and the main camera's position to check the intro sequence and its skip,
 * the shake after an explosion, the hold before a sword hit's shake, and a cut scene's cross-fade
 * between two still shots. Expected positions come from the node placements, and from the follow
 * camera's close offset added to the player's bone.
 */
using System.Collections.Generic;
using UnityEngine;
using Xunit;

public class CameraTests : GameTest
{
    CameraControl control;
    CameraDirector director;
    CameraSingleAngle follow;
    PlayerControl player;

    Vector3 camera { get { return Camera.main.transform.position; } }

    static void Near(Vector3 expected, Vector3 actual)
    {
        Assert.True((expected - actual).magnitude < 1e-3f, "expected " + expected + ", was " + actual);
    }

    /// <summary>
    /// Each node looks at the origin, so a pan or shot ending on it faces the centre of the scene.
    /// </summary>
    static Transform Node(Transform parent, Vector3 position)
    {
        Transform t = new GameObject("Node").transform;
        t.parent = parent;
        t.position = position;
        t.LookAt(Vector3.zero);
        return t;
    }

    /// <summary>
    /// A level as its scene holds it: the player (target bone at 0,1,0), a help screen, and the
    /// "CameraSystem" with control, shaker, freezer, occluder fading, follow camera and director,
    /// the main camera under it and the director's intro pans, each 2 s along x.
    /// </summary>
    void Level(int pans)
    {
        Load("level", () =>
        {
            GameObject p = new GameObject("Player");
            p.tag = "Player";
            player = p.AddComponent<PlayerControl>();
            // The player scripts are disabled so the player does not act on its own; the tests
            // read only allowMovement.
            player.enabled = false;
            p.AddComponent<CharacterStats>().enabled = false;
            player.targetBone = Node(p.transform, new Vector3(0, 1, 0));
            GameObject help = new GameObject("Help");
            help.tag = "HelpScreen";
            help.AddComponent<HelpScreen>().enabled = false;

            GameObject sys = new GameObject("CameraSystem");
            sys.tag = "CameraSystem";
            GameObject cam = new GameObject("Main Camera");
            cam.tag = "MainCamera";
            cam.AddComponent<Camera>();
            cam.transform.parent = sys.transform;
            control = sys.AddComponent<CameraControl>();
            sys.AddComponent<CameraShaker>();
            sys.AddComponent<CameraFreezer>();
            sys.AddComponent<ObjectFading>();
            follow = sys.AddComponent<CameraSingleAngle>();
            control.startScript = follow;
            director = sys.AddComponent<CameraDirector>();
            director.mainScript = follow;
            director.introPans = new List<CameraPanToTarget>();
            // Pan i runs from x 20i to x 20i+10 at height 10 and 20 back, so every start and
            // target is distinct.
            for (int i = 0; i < pans; i++) {
                CameraPanToTarget pan = new GameObject("Pan").AddComponent<CameraPanToTarget>();
                pan.transform.parent = sys.transform;
                pan.startNode = Node(pan.transform, new Vector3(20 * i, 10, -20));
                pan.targetNode = Node(pan.transform, new Vector3(20 * i + 10, 10, -20));
                pan.tweenTime = 2;
                director.introPans.Add(pan);
            }
        });
    }

    [Fact]
    public void DirectorPlaysEachIntroPanToItsTargetThenHandsTheCameraToTheFollowScript()
    {
        Level(2);
        List<CameraScript> shots = new List<CameraScript>();
        List<Vector3> at = new List<Vector3>();
        CameraScript last = null;
        // Logs each change of the current script along with the camera position on that frame. The
        // 600 steps cover both 2 s pans and their fades.
        for (int i = 0; i < 600; i++) {
            Engine.Step();
            if (control.currentScript != last) {
                last = control.currentScript;
                shots.Add(last);
                at.Add(camera);
            }
        }

        CameraPanToTarget a = director.introPans[0], b = director.introPans[1];
        // The null entries are the cuts to black between shots, when no script is active.
        Assert.Equal(new CameraScript[] { a, null, b, null, follow }, shots);
        // Each pan starts at its start node and the cut to black holds the camera at its target.
        Near(a.startNode.position, at[0]);
        Near(a.targetNode.position, at[1]);
        Near(b.startNode.position, at[2]);
        Near(b.targetNode.position, at[3]);
        // The follow camera sits at the player's bone plus its close offset (0, 3, 4).
        Near(new Vector3(0, 4, 4), at[4]);
        // Movement is handed back to the player only at the end of the intro.
        Assert.True(player.allowMovement);
    }

    [Fact]
    public void AKeyDuringTheIntroSkipsTheRemainingPans()
    {
        Level(2);
        // Ten steps in, the first pan is playing and the player is still held.
        Engine.Step(10);
        Assert.Same(director.introPans[0], control.currentScript);
        Assert.False(player.allowMovement);

        Engine.Key(KeyCode.Space);
        // The fade to black takes half a second; the first pan alone would run two.
        Engine.Step(45);
        Assert.Same(follow, control.currentScript);
        Assert.True(player.allowMovement);
    }

    [Fact]
    public void AnExplosionShakesTheCameraWhichThenSettlesBackOnItsShot()
    {
        Level(0);
        Engine.Step(5);
        Vector3 rest = camera;
        // This is the bone at (0,1,0) plus the close offset (0,3,4).
        Near(new Vector3(0, 4, 4), rest);

        // An empty sound list lets the explosion run with no clips to play.
        new GameObject("Explosion").AddComponent<Explosion>().explosionSounds = new List<string>();
        Engine.Step();
        // On the very next frame the camera is pushed off its rest point.
        Assert.True((camera - rest).magnitude > 0.05f);
        Engine.Step(40);
        Near(rest, camera);
    }

    [Fact]
    public void ASwordHitHoldsThePictureForAMomentBeforeItsShakeShows()
    {
        Level(0);
        WeaponSlashEffect slash = new GameObject("Sword").AddComponent<WeaponSlashEffect>();
        // Both slash points are on the sword itself.
        slash.pointB = slash.pointC = slash.transform;
        Engine.Step(5);
        Vector3 rest = camera;

        slash.Flash();
        // For ten frames the picture is held exactly at rest, and by fifteen the shake shows.
        Engine.Step(10);
        Near(rest, camera);
        Engine.Step(5);
        Assert.True((camera - rest).magnitude > 0.01f);
    }

    /// <summary>
    /// Start and target are the same node and tweenTime is 0, so the pan acts as a still shot.
    /// </summary>
    static CameraPanToTarget Shot(Transform parent, Vector3 position)
    {
        CameraPanToTarget shot = new GameObject("Shot").AddComponent<CameraPanToTarget>();
        shot.transform.parent = parent;
        shot.startNode = shot.targetNode = Node(shot.transform, position);
        shot.tweenTime = 0;
        return shot;
    }

    [Fact]
    public void ACutSceneWaitsForItsCrossFadeWhichEndsOnTheNewShot()
    {
        Level(0);
        CutSceneTrainEnds scene = null;
        // Builds into the loaded level instead of loading a new one, so the camera system from
        // Level stays in place.
        Engine.Build(() =>
        {
            AudioClip hatch = new AudioClip();
            hatch.name = "sfx_hatch";
            // The cut scene's hatchOpenSound refers to this "hatch" element.
            new GameObject("Audio").AddComponent<ManagedAudio>().elements = new AudioElement[] { new AudioElement { name = "hatch", clip = hatch } };

            Transform sys = control.transform;
            scene = new GameObject("CutScene").AddComponent<CutSceneTrainEnds>();
            scene.camScript = Shot(sys, new Vector3(0, 5, -10));
            scene.newCameraPosition = Shot(sys, new Vector3(10, 5, 0));
            scene.playerPos = Node(scene.transform, new Vector3(0, 0, 5));
            GameObject field = new GameObject("Field");
            field.AddComponent<MeshRenderer>().material = new Material((Shader)null);
            scene.forceField = field.AddComponent<TriggerForceField>();
            scene.doorA = new GameObject("DoorA").transform;
            scene.doorB = new GameObject("DoorB").transform;
            scene.hatchOpenSound = "hatch";
        });
        Engine.Step(2);
        scene.Activate();
        Engine.Step();
        // Activation puts the camera on the first shot on the next frame.
        Near(new Vector3(0, 5, -10), camera);

        // One second on the first shot, then a two second cross-fade, one second more, and the
        // doors open.
        Engine.Step(120);
        // At 121 steps the cross-fade is under way, with the camera more than 1 unit from both
        // shot positions.
        Assert.True((camera - new Vector3(0, 5, -10)).magnitude > 1 && (camera - new Vector3(10, 5, 0)).magnitude > 1);
        Engine.Step(75);
        // By 196 steps the new shot is in place and the doors have not moved yet.
        Near(new Vector3(10, 5, 0), camera);
        Near(Vector3.zero, scene.doorA.localPosition);
        Engine.Step(75);
        // By 271 steps door A has slid more than half a unit toward -x.
        Assert.True(scene.doorA.localPosition.x < -0.5f);
    }
}
