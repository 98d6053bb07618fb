using System.Collections;
using System.Linq;
using System.Reflection;
using UnityEngine;
using Xunit;

/// <summary>
/// The train level as the host builds it, entered as LevelLoading enters it: the track laid round
/// its loop, the train, the cut-scenes that carry the hero from the platform to the roof and into
/// the carriage, the level's hazards (force field, crates, doors) and its cameras.
/// </summary>
public class TrainTests : ScreenTest
{
    GameObject player;
    PlayerControl control;

    /// <summary>Boots to the main menu, loads the train level with the first character and skips the intro.</summary>
    void StartLevel()
    {
        BootInto("facebook=1&language=us", "_Menu_Main");
        LevelLoading.levelInfo = Prefabs.Levels()[1];
        LevelLoading.playerPrefab = Prefabs.Characters()[0];
        Application.LoadLevel(Scenes.Train);
        Until(() => Application.loadedLevelName == Scenes.Train);
        FindPlayer();
        Until(() => !control.allowMovement);
        Engine.Key("space");
        Until(() => control.allowMovement);
    }

    void FindPlayer()
    {
        Until(() => GameObject.FindWithTag("Player") != null);
        player = GameObject.FindWithTag("Player");
        control = player.GetComponent<PlayerControl>();
    }

    static T Find<T>() where T : Object { return (T)Object.FindObjectOfType(typeof(T)); }

    static CameraScript Shot { get { return GameObject.FindWithTag("CameraSystem").GetComponent<CameraControl>().currentScript; } }

    /// <summary>The hero walks up to a running wave's samurai (they wake in his range) and they fall.</summary>
    void BeatWave(int index, int samurai)
    {
        Until(() => Waves[index].state == Wave.State.Running && Enemies.Length == samurai);
        Frames(5);
        player.transform.position = Enemies[0].transform.position + Vector3.back * 5f;
        Until(() => Enemies.All(a => a.state != AIState.asleep));
        foreach (AIObject a in Enemies) a.GetComponent<CharacterStats>().Kill(Scoring.MoveType.melee);
        Until(() => Waves[index].state == Wave.State.WaitingToRestart);
    }

    static void Near(Vector3 expected, Vector3 actual, float within = 0.01f)
    {
        Assert.True((expected - actual).magnitude <= within, "expected " + expected + " but was " + actual);
    }

    // ---- the job ----

    [Fact]
    public void TheTrackLiesAlongTheLoopTheTrainRunsItAndBeatingThePlatformBoardsTheHero()
    {
        StartLevel();
        Curve loop = Find<CurveObject>().curve;
        TrackInfo[] pieces = (TrackInfo[])Object.FindObjectsOfType(typeof(TrackInfo));
        float laid = 0f;
        for (int i = 0; i < pieces.Length; i++)
        {
            // Each piece sits on the loop facing along it, one piece's length and the gaps its
            // neighbours ask for after the one before.
            float t;
            Transform piece = pieces[i].transform;
            Near(loop.ClosestPointOnCurve(piece.position, 40, out t), piece.position, 0.02f);
            Assert.True(Vector3.Angle(loop.Derivative(t), piece.forward) < 1f);
            if (i == 0 || i == pieces.Length - 1) continue;
            float gap = (piece.position - pieces[i - 1].transform.position).magnitude;
            Assert.Equal(4f + pieces[i - 1].postOffset + pieces[i].preOffset, gap, 1);
            laid += gap;
        }
        Assert.InRange(loop.length - laid, 0f, 5f);

        // The cars wait nose to tail on the track until the train starts.
        Train train = Find<Train>();
        Vector3 parked = train.cars[0].position;
        Assert.Same(train.cars[0], GameObject.Find("EngineSmoke").transform.parent);
        Frames(60);
        Assert.Equal(parked, train.cars[0].position);

        StartTrain start = Find<StartTrain>();
        BeatWave(0, 2);
        Until(() => Shot == start.camScript);
        Near(start.playerPos.position, player.transform.position);
        Assert.False(control.allowMovement);
        Until(() => (train.cars[0].position - parked).magnitude > 20f);
        for (int i = 0; i < train.cars.Count; i++)
        {
            float t;
            Near(loop.ClosestPointOnCurve(train.cars[i].position, 40, out t), train.cars[i].position, 0.05f);
            if (i > 0) Near(Utils.FindTagged(train.cars[i - 1].gameObject, "Rear").transform.position, train.cars[i].position);
        }

        // After the fade the hero is on the roof, the station is gone and the field bars the hatch.
        Until(() => Shot == start.positionB);
        Near(start.newPlayerPos.position, player.transform.position);
        Assert.False(start.disableAfterFade.active);
        Until(() => control.allowMovement);
        Assert.IsType<CameraSingleAngleTrain>(Shot);
        Assert.True(train.GetComponent<TrainCameraShake>().shakeEnabled);
        TriggerForceField field = Find<TriggerForceField>();
        Until(() => !field.collider.isTrigger);

        // He rides the carriage the spot is on, the camera behind him on it, and a swing's trail
        // is laid in the carriage's place.
        Transform car = start.newPlayerPos.parent;
        Assert.Same(car, player.transform.parent);
        Assert.Same(car, GameObject.FindWithTag("CameraSystem").transform.parent);
        Vector3 seat = car.InverseTransformPoint(player.transform.position), from = car.position;
        WeaponTrailRenderer trail = player.GetComponentInChildren<WeaponTrailRenderer>();
        ICollection ribbons = (ICollection)typeof(WeaponTrailRenderer).GetField("trail", BindingFlags.Instance | BindingFlags.NonPublic).GetValue(trail);
        Engine.PressButton("Attack");
        Frames(2);
        Engine.ReleaseButton("Attack");
        Until(() => ribbons.Count == 1);
        Assert.Same(car, trail.reference);
        Until(() => ribbons.Count == 0);
        Assert.True((car.position - from).magnitude > 10f);
        Near(seat, car.InverseTransformPoint(player.transform.position));
        Near(seat + new Vector3(0f, 5.2f, -7f), car.InverseTransformPoint(Camera.main.transform.position), 2f);

        // The roof wave stops the train where it left the platform, a lap on.
        Until(() => !train.gameObject.active);
        Near(parked, train.cars[0].position, 1.5f);
    }

    [Fact]
    public void BeatingTheRoofBlowsTheCratesOpensTheHatchAndDropsTheHeroIntoTheCarriageWhereTheLastWaveWins()
    {
        StartLevel();
        ExplodeObstacles blast = Find<ExplodeObstacles>();
        CutSceneTrainEnds ends = Find<CutSceneTrainEnds>();
        GameObject[] crates = blast.objectsToRemove;
        BeatWave(0, 2);
        BeatWave(1, 3);

        // The crates lose their colliders for plain boxes on bodies thrown off the roof, and go.
        Frames(2);
        foreach (GameObject crate in crates)
        {
            Assert.Single(crate.GetComponents<Collider>());
            Vector3 away = crate.transform.position - blast.transform.position;
            Assert.True(Vector3.Dot(crate.rigidbody.velocity, away) > 0f);
        }
        Until(() => crates.All(c => c == null));

        // The hero is put at the hatch; the field drops and the hatch slides open.
        Vector3 hatch = ends.doorA.localPosition;
        Until(() => Shot == ends.camScript);
        Near(ends.playerPos.position, player.transform.position);
        Until(() => Shot == ends.newCameraPosition);
        Until(() => ends.forceField.collider.isTrigger);
        Until(() => ends.doorA.localPosition.x < hatch.x - 0.99f);
        Assert.Equal(0.75f, ends.doorA.localScale.x, 3);

        // Inside: the hero falls through the roof while the drop shot plays, then fights on.
        Until(() => Application.loadedLevelName == Scenes.TrainInterior);
        FindPlayer();
        CutSceneTrainInterior drop = Find<CutSceneTrainInterior>();
        Assert.True(player.transform.position.y > 2.5f);
        Until(() => drop.roof.isTrigger);
        Assert.Same(drop.camScript, Shot);
        Until(() => player.transform.position.y < 0.01f);
        Until(() => !drop.roof.isTrigger);
        Until(() => control.allowMovement);
        Assert.IsType<CameraSingleAngleTrain>(Shot);

        TrainDoors doors = Find<TrainDoors>();
        Vector3 shut = doors.doorA.position;
        BeatWave(0, 2);
        Until(() => doors.doorA.GetComponentInChildren<Collider>().isTrigger);
        Near(shut + doors.doorA.forward * doors.shiftDistance, doors.doorA.position, 0.1f);
        BeatWave(1, 3);
        Until(() => Application.loadedLevelName == "_Menu_EndMatch");
        Assert.True(GameSession.saved);
    }

    // ---- the hazards ----

    [Fact]
    public void TheForceFieldHardensOnlyOnceItsFadeInEndsAndALaterCallCancelsIt()
    {
        StartLevel();
        TriggerForceField field = Find<TriggerForceField>();
        Material look = field.renderer.material;
        Collider wall = field.collider;
        Assert.Equal(Color.clear, look.color);
        Assert.True(wall.isTrigger);
        Assert.Equal(Prefabs.Trigger, field.gameObject.layer);

        // Half way into the fade it is half seen and still lets the hero through.
        field.Activate();
        Frames(90);
        Assert.Equal(0.3f, look.color.a, 1);
        Assert.True(wall.isTrigger);
        Until(() => !wall.isTrigger);
        Assert.Equal(new Color(0.4f, 0.7f, 1f, 0.6f).ToString(), look.color.ToString());
        Assert.Equal(Prefabs.CameraOccluder, field.gameObject.layer);

        // Fading out, it flashes white first; a fade-in started meanwhile wins and it stays solid.
        field.Deactivate();
        Frames(6);
        Assert.True(look.color.r > 1f);
        field.Activate();
        Frames(300);
        Assert.False(wall.isTrigger);
        field.Deactivate();
        Until(() => wall.isTrigger);
        Assert.Equal(Color.clear, look.color);
        Assert.Equal(Prefabs.Trigger, field.gameObject.layer);
    }

    [Fact]
    public void TheCarriageDoorsAreSolidWhileTheySlideAndCloseBackWhereTheyStarted()
    {
        BootInto("facebook=1&language=us", "_Menu_Main");
        Application.LoadLevel(Scenes.Train);
        Until(() => Application.loadedLevelName == Scenes.Train);
        ObstaclesMarked();
        Application.LoadLevel(Scenes.TrainInterior);
        Until(() => Application.loadedLevelName == Scenes.TrainInterior);
        Frames(5);
        ObstaclesMarked();
        TrainDoors doors = Find<TrainDoors>();
        Collider a = doors.doorA.GetComponentInChildren<Collider>(), b = doors.doorB.GetComponentInChildren<Collider>();
        Vector3 shutA = doors.doorA.position, shutB = doors.doorB.position;

        doors.Activate();
        Frames(15);
        Assert.False(a.isTrigger);
        Until(() => a.isTrigger && b.isTrigger);
        // The slide stops on its last frame's step, short of the full distance by up to one step.
        Near(shutA + Vector3.left * 2.4f, doors.doorA.position, 0.1f);
        Near(shutB + Vector3.right * 2.4f, doors.doorB.position, 0.1f);

        doors.Deactivate();
        Frames(1);
        Assert.False(a.isTrigger);
        Frames(40);
        Assert.False(a.isTrigger || b.isTrigger);
        Near(shutA, doors.doorA.position, 0.1f);
        Near(shutB, doors.doorB.position, 0.1f);
    }

    // ---- the cameras ----

    [Fact]
    public void TheTrainSwaysTheCameraShakesItOnlyOnceRidingAndTheFollowShotTurnsWithWhatCarriesTheHero()
    {
        StartLevel();
        Waves.enabled = false;
        GameObject rig = GameObject.FindWithTag("CameraSystem");
        CameraTrainMover sway = rig.GetComponent<CameraTrainMover>();
        CameraShaker shaker = rig.GetComponent<CameraShaker>();
        TrainCameraShake ride = Find<TrainCameraShake>();
        float swayed = 0f, shaken = 0f;
        for (int i = 0; i < 240; i++)
        {
            Frames(1);
            Vector3 s = Vector3.zero, k = Vector3.zero;
            sway.GetPositionOffset(ref s, Vector3.forward, Vector3.up);
            shaker.GetPositionOffset(ref k, Vector3.forward, Vector3.up);
            swayed = Mathf.Max(swayed, s.magnitude);
            shaken = Mathf.Max(shaken, k.magnitude);
            // Each nudge runs along the rig's forward or up axis.
            Assert.True(s == Vector3.zero || Vector3.Cross(s, rig.transform.forward).magnitude < 1e-4f || Vector3.Cross(s, rig.transform.up).magnitude < 1e-4f);
        }
        Assert.Equal(sway.movement, swayed, 2);
        Assert.Equal(0f, shaken);

        ride.shakeEnabled = true;
        for (int i = 0; i < 150; i++)
        {
            Frames(1);
            Vector3 k = Vector3.zero;
            shaker.GetPositionOffset(ref k, Vector3.forward, Vector3.up);
            shaken = Mathf.Max(shaken, k.magnitude);
        }
        Assert.InRange(shaken, 0.01f, 2f * ride.shakePower);

        // A hero carried by a carriage is followed in its axes, whichever way he faces: turned to
        // run along +x, it has him seen from -x.
        sway.enabled = false;
        ride.shakeEnabled = false;
        Transform car = Find<Train>().cars[1];
        car.forward = Vector3.forward;
        player.transform.parent = car;
        car.forward = Vector3.right;
        player.transform.forward = Vector3.forward;
        Frames(240);
        Near(rig.GetComponent<CameraSingleAngleTrain>().player.position + new Vector3(-7f, 4f, 0f), Camera.main.transform.position, 0.1f);
    }
}
