// The train level, in two scenes as its code chains them. "_Train Exterior": the hero fights on a
// station platform while the train waits on its loop of track (TrackGenerator lays the track along
// the loop as the level starts). Beating the first wave starts the train (StartTrain): a shot
// watches it pull out, and after a fade the hero stands on a carriage's roof, riding it round the
// loop (he and the camera system are its children), the station gone, a force field closing the
// roof hatch and the camera shaking with the ride. The second wave comes on the roof when the
// train is back at the platform, and stops it there. Beating it blows the crates off the hatch
// (ExplodeObstacles), and CutSceneTrainEnds opens the hatch and loads "_Train Interior": there
// the hero drops through the roof (CutSceneTrainInterior), fights one wave in the carriage and
// one that comes through the doors from the next (TrainDoors); beating it wins. Both hold the
// camera system, the navigation mesh, the AI systems, waves, scoring, the HUD, music, sounds,
// help and pause as the first level does.
using System.Collections.Generic;
using UnityEngine;

public static partial class Scenes
{
    public const string TrainInterior = "_Train Interior";

    static partial void BuildTrain()
    {
        Prefabs.Layers();
        Physics.groundHeight = 0f;
        Build.NewLayout();
        Build.Object("Environment", "Environment").AddComponent<Environment>().environmentType = Environment.EnvironmentType.outside;

        // The station, left behind once the hero is on the train.
        GameObject station = Build.Object("Station");
        TrainFloor("Platform", "Floor_Stone", station.transform, new Vector3(0f, 0f, 5f), new Vector3(20f, 1f, 40f));

        // The loop of track: a straight along the platform, a half circle of radius 25, the straight
        // back and a half circle home. Each point's handles are 0.55 of the radius long, so the
        // straights stay straight.
        CurveObject loop = Build.Object("TrackCurve").AddComponent<CurveObject>();
        loop.circle = true;
        Vector3[,] rim =
        {
            { new Vector3(14f, 0f, -45f), Vector3.forward }, { new Vector3(14f, 0f, 25f), Vector3.forward },
            { new Vector3(39f, 0f, 50f), Vector3.right }, { new Vector3(64f, 0f, 25f), Vector3.back },
            { new Vector3(64f, 0f, -45f), Vector3.back }, { new Vector3(39f, 0f, -70f), Vector3.left },
        };
        for (int i = 0; i < rim.GetLength(0); i++)
        {
            CurveControlPoint p = new CurveControlPoint(rim[i, 0], rim[i, 1]);
            p.ctrlIn = -13.75f;
            p.ctrlOut = 13.75f;
            loop.points.Add(p);
        }

        Train train = TrainCars(loop);
        // The carriage the hero boards and fights on: its roof, what stands on it and the shots of
        // it ride with it (c is its front on the track, the roof 3 up, its rear 30 back).
        Transform car = train.cars[1];
        Vector3 c = car.position;
        TrainFloor("Roof", "Floor_Wood", car, c + new Vector3(0f, 3f, -15f), new Vector3(5f, 1f, 30f));
        // The hero stays on the roof: rails along its sides, and not past its rear end while he
        // rides it. The rails come in short lengths: the stand-in's contacts take a turned box's
        // upright bounds, which for one long rail would cover the roof on the loop's bends.
        foreach (float x in new[] { -2.6f, 2.6f })
            for (float z = -29f; z < 0f; z += 2f)
            {
                GameObject rail = Build.Object("Rail", c + new Vector3(x, 3.6f, z), null, car);
                rail.layer = Prefabs.Obstacle;
                rail.AddComponent<BoxCollider>().size = new Vector3(0.2f, 1.2f, 2f);
                rail.AddComponent<Obstacle>();
            }
        Build.Object("RearLimit", c + new Vector3(0f, 3f, -29f), null, car).AddComponent<LockPlayerPosition>();
        GameObject navigation = Build.Object("NavigationMesh");
        navigation.AddComponent<NavigationMesh>().polygons = new[]
        {
            TrainPolygon(navigation.transform, new Rect(-10f, -15f, 20f, 40f), 0f),
            TrainPolygon(car, new Rect(c.x - 2.5f, c.z - 30f, 5f, 30f), 3f),
        };

        Transform spawn = Build.Object("PlayerSpawn", new Vector3(0f, 0f, -8f)).transform;
        GameObject init = Build.Object("LevelInitialization");
        // The hero first: StartTrain looks for him as the level starts.
        PlayerPosition position = init.AddComponent<PlayerPosition>();
        position.fallbackPrefab = Prefabs.Characters()[0];
        position.spawnAt = spawn;
        TrackGenerator track = init.AddComponent<TrackGenerator>();
        track.cv = loop;
        track.spawnOrder = new List<GameObject> { Prefabs.TrackRails(), Prefabs.TrackRails(), Prefabs.TrackSignal() };
        AdditiveSceneLoader loader = init.AddComponent<AdditiveSceneLoader>();
        loader.scenes = new List<string> { "_Achievements" };
        init.AddComponent<LevelInitialization>().initializers = new List<Initializer> { position, track, loader };

        CameraDirector director = TrainCameras(spawn.position, new Vector3(0f, 4f, -7f), new Vector3(0f, 6f, -11f));
        // The shots stay out of the rig, which the train's follow camera hangs on the hero.
        Transform shots = Build.Object("CameraShots").transform;
        director.introPans = new List<CameraPanToTarget>
        {
            Pan("IntroPan1", shots, new Vector3(24f, 5f, -20f), new Vector3(24f, 5f, 15f), new Vector3(14f, 1f, 0f), 3f),
            Pan("IntroPan2", shots, new Vector3(0f, 8f, 25f), spawn.position + new Vector3(0f, 4f, -7f), spawn.position, 3f),
        };
        director.sendStartEventAfterPans = true;

        WaveManager manager = WaveManager(AISystems(), Prefabs.NaginataSamurai());
        SpawnGroup platform = SpawnGroup("SpawnGroup Platform", new Vector3(-6f, 0f, 20f), new Vector3(6f, 0f, 20f), new Vector3(0f, 0f, 24f));
        SpawnGroup roofGroup = SpawnGroup("SpawnGroup Roof", c + new Vector3(-1.5f, 3f, -12f), c + new Vector3(1.5f, 3f, -12f), c + new Vector3(0f, 3f, -9f));
        roofGroup.transform.parent = car;
        manager.spawnManager.groups = new List<SpawnGroup> { platform, roofGroup };
        manager.defaultSpawnGroup = platform;
        Wave first = TimedWave("Platform", platform, 4f, 2);
        // The roof wave comes when the train has run one lap (the boarding takes the first 12
        // seconds of it): 4 seconds for the lap's start at 6 / 3 of top speed, then the rest at
        // top speed, less the 4.4 seconds the wave's popup holds it before its samurai come
        // (HUD: 1 + 0.2 + 3 + 0.2). Spawned samurai stand where they are put and would not
        // ride, so the train stops as they come, back beside the platform it left.
        Wave second = Wave("Roof", roofGroup, 3);
        WaveCondition boarded = new WaveCondition(WaveConditionType.Timer, second);
        boarded.timer.time = 4f + LapLength / TrainSpeed - 4.4f;
        boarded.timer.relativeTo = first;
        boarded.timer.startCondition = TimerConditionLogic.ConditionType.completes;
        second.startConditions.Add(boarded);
        second.completeConditions.Add(AllKilled(second));
        manager.waves = new List<Wave> { first, second };
        ObjectGroup halt = Build.Object("StopTrain").AddComponent<ObjectGroup>();
        halt.objects.Add(train.gameObject);
        second.disableOnStart.Add(halt);

        // What the roof holds: crates on the hatch, the force field before it, the hatch.
        GameObject crates = Build.Object("Crates", null, car);
        List<GameObject> blocking = new List<GameObject>();
        foreach (float x in new[] { -1.6f, 0f, 1.6f })
        {
            GameObject crate = Build.Object("Crate", c + new Vector3(x, 4f, -6f), null, crates.transform);
            crate.layer = Prefabs.Obstacle;
            crate.AddComponent<BoxCollider>().size = new Vector3(1.5f, 2f, 2f);
            crate.AddComponent<MeshFilter>().sharedMesh = new Mesh { name = "crate" };
            crate.AddComponent<MeshRenderer>().sharedMaterial = new Material(Shader.Find("Diffuse")) { name = "crate" };
            crate.AddComponent<Obstacle>();
            blocking.Add(crate);
        }
        ExplodeObstacles blast = Build.Object("ExplodeCrates", c + new Vector3(0f, 4f, -7f), null, car).AddComponent<ExplodeObstacles>();
        blast.explosion = Prefabs.AirStrikeExplosion();
        blast.objectsToRemove = blocking.ToArray();
        blast.explosionSounds = new List<string> { "airstrikeexplosion1", "airstrikeexplosion2" };

        GameObject fieldGo = Build.Object("ForceField", c + new Vector3(0f, 4.5f, -3.6f), null, car);
        fieldGo.AddComponent<MeshFilter>().sharedMesh = new Mesh { name = "forcefield" };
        fieldGo.AddComponent<MeshRenderer>().sharedMaterial = new Material(Shader.Find("Transparent/Diffuse")) { name = "forcefield", color = new Color(0.4f, 0.7f, 1f, 0.6f) };
        BoxCollider fieldBox = fieldGo.AddComponent<BoxCollider>();
        fieldBox.size = new Vector3(5f, 3f, 0.4f);
        TriggerForceField field = fieldGo.AddComponent<TriggerForceField>();
        field.triggerColliders = new List<Collider> { fieldBox };

        Transform hatchA = TrainPanel("HatchA", car, c + new Vector3(-0.75f, 3.05f, -1.2f), new Vector3(1.5f, 0.1f, 2f));
        Transform hatchB = TrainPanel("HatchB", car, c + new Vector3(0.75f, 3.05f, -1.2f), new Vector3(1.5f, 0.1f, 2f));

        // Boarding: the train pulls out past the hero, then he is on the roof behind the crates.
        StartTrain start = Build.Object("StartTrain").AddComponent<StartTrain>();
        start.train = train;
        // The drive-by shot turns from the train at the platform to the track ahead as it leaves.
        CameraPanToTarget driveBy = Pan("DriveByShot", shots, new Vector3(6f, 2f, -18f), new Vector3(6f, 2f, -18f), new Vector3(14f, 1f, -5f), 5f);
        driveBy.targetNode.forward = new Vector3(10f, -1f, 43f);
        start.camScript = driveBy;
        start.positionB = Pan("RoofShot", car, c + new Vector3(5f, 7f, -34f), c + new Vector3(3f, 6f, -32f), c + new Vector3(0f, 4f, -24f), 2f);
        start.newCameraSettings = field;
        start.playerPos = TrainSpot("WatchSpot", new Vector3(8f, 0f, -12f), Vector3.right);
        // The boarding puts the hero at this spot and on what holds it: the moving carriage.
        start.newPlayerPos = TrainSpot("RoofSpot", c + new Vector3(0f, 3f, -26f), Vector3.forward, car);
        start.disableAfterFade = station;

        // The end of the roof: the hero at the hatch, the field down, the hatch open, the interior.
        CutSceneTrainEnds ends = Build.Object("CutSceneTrainEnds").AddComponent<CutSceneTrainEnds>();
        ends.train = train;
        ends.camScript = Pan("HatchShot", car, c + new Vector3(4f, 6f, -8f), c + new Vector3(4f, 6f, -8f), c + new Vector3(0f, 3f, -1.2f), 0f);
        ends.newCameraPosition = Pan("HatchCloseShot", car, c + new Vector3(1f, 7f, -5f), c + new Vector3(1f, 7f, -5f), c + new Vector3(0f, 3f, -1.2f), 0f);
        ends.playerPos = TrainSpot("HatchSpot", c + new Vector3(0f, 3f, -2.8f), Vector3.forward, car);
        ends.forceField = field;
        ends.doorA = hatchA;
        ends.doorB = hatchB;
        ends.hatchOpenSound = "hatchopen";
        ends.nextLevel = TrainInterior;

        GameObject events = TrainBattleMusic();
        WaveEventFor(events.transform, "Board", 1, WaveEvent.StartEvent.waveEnds, TriggerAction.activate, start);
        WaveEventFor(events.transform, "BlowCrates", 2, WaveEvent.StartEvent.waveEnds, TriggerAction.activate, blast);
        WaveEventFor(events.transform, "OpenHatch", 2, WaveEvent.StartEvent.waveEnds, TriggerAction.activate, ends).delay = 4f;

        Build.Object("Scoring", "Scoring").AddComponent<Scoring>().floaterPrefab = Prefabs.Floater();
        LevelMusic("music_train", "ambience");
        LevelGui();
        TrainSounds();
    }

    /// <summary>
    /// The carriage: the hero lands on its roof and drops through it, a wave waits inside, the
    /// next comes through the doors from the carriage ahead, and beating it wins.
    /// </summary>
    static void BuildTrainInterior()
    {
        Prefabs.Layers();
        Physics.groundHeight = 0f;
        Build.NewLayout();
        Build.Object("Environment", "Environment").AddComponent<Environment>().environmentType = Environment.EnvironmentType.inside;

        GameObject carriage = Build.Object("Carriage");
        carriage.AddComponent<TrainCameraShake>().shakeEnabled = true;
        TrainFloor("Floor", "Floor_Wood", carriage.transform, new Vector3(0f, 0f, 5f), new Vector3(5f, 1f, 40f));
        // The roof stops the hero until the cut-scene lets him through; enemies do not stand on it.
        GameObject roof = Build.Object("Roof", new Vector3(0f, 2.85f, 0f), null, carriage.transform);
        BoxCollider roofBox = roof.AddComponent<BoxCollider>();
        roofBox.size = new Vector3(5f, 0.3f, 30f);
        GameObject navigation = Build.Object("NavigationMesh");
        navigation.AddComponent<NavigationMesh>().polygons = new[] { TrainPolygon(navigation.transform, new Rect(-2.5f, -15f, 5f, 40f), 0f) };

        // The doors to the carriage ahead slide apart along their forward axes.
        TrainDoors doors = Build.Object("CarriageDoors", new Vector3(0f, 1f, 15f), null, carriage.transform).AddComponent<TrainDoors>();
        doors.doorA = TrainDoor("DoorA", doors.transform, new Vector3(-1.25f, 1f, 15f), Vector3.left);
        doors.doorB = TrainDoor("DoorB", doors.transform, new Vector3(1.25f, 1f, 15f), Vector3.right);
        doors.shiftDistance = 2.4f;

        Transform spawn = Build.Object("PlayerSpawn", new Vector3(0f, 3f, -8f)).transform;
        GameObject init = Build.Object("LevelInitialization");
        PlayerPosition position = init.AddComponent<PlayerPosition>();
        position.fallbackPrefab = Prefabs.Characters()[0];
        position.spawnAt = spawn;
        init.AddComponent<LevelInitialization>().initializers = new List<Initializer> { position };

        // No intro: the score and the mission clock go on from the roof.
        CameraDirector director = TrainCameras(new Vector3(0f, 1f, -8f), new Vector3(0f, 1.8f, -3.5f), new Vector3(0f, 2.2f, -5f));
        director.introPans = new List<CameraPanToTarget>();
        Transform shots = Build.Object("CameraShots").transform;

        Victory victory = Build.Object("Victory").AddComponent<Victory>();
        victory.exitPositionA = Build.Object("ExitA", new Vector3(0f, 0f, -12f)).transform;
        victory.exitPositionB = Build.Object("ExitB", new Vector3(0f, 0f, -14f)).transform;
        victory.pan = Pan("VictoryPan", shots, new Vector3(2f, 2.2f, -6f), new Vector3(0f, 2.5f, -4f), new Vector3(0f, 1f, -13f), 5f);

        CutSceneTrainInterior drop = Build.Object("CutSceneTrainInterior").AddComponent<CutSceneTrainInterior>();
        drop.camScript = Pan("DropShot", shots, new Vector3(1.8f, 2.2f, -3f), new Vector3(1.5f, 2f, -4f), new Vector3(0f, 1f, -8f), 2f);
        drop.roof = roofBox;
        TriggerEventOnStartLevel onStart = drop.gameObject.AddComponent<TriggerEventOnStartLevel>();
        onStart.triggerEvent = drop;
        onStart.action = TriggerAction.activate;

        WaveManager manager = WaveManager(AISystems(), Prefabs.NaginataSamurai());
        SpawnGroup inside = SpawnGroup("SpawnGroup Carriage", new Vector3(-1.2f, 0f, 8f), new Vector3(1.2f, 0f, 10f));
        SpawnGroup ahead = SpawnGroup("SpawnGroup NextCarriage", new Vector3(-1f, 0f, 20f), new Vector3(1f, 0f, 21f), new Vector3(0f, 0f, 23f));
        manager.spawnManager.groups = new List<SpawnGroup> { inside, ahead };
        manager.defaultSpawnGroup = inside;
        Wave first = TimedWave("Carriage", inside, 4f, 2);
        Wave second = Wave("NextCarriage", ahead, 3);
        WaveCondition afterFirst = new WaveCondition(WaveConditionType.WavesCompleted, second);
        afterFirst.wavesCompleted.waves[0] = first;
        second.startConditions.Add(afterFirst);
        second.completeConditions.Add(AllKilled(second));
        manager.waves = new List<Wave> { first, second };

        GameObject events = TrainBattleMusic();
        WaveEventFor(events.transform, "OpenDoors", 2, WaveEvent.StartEvent.waveStarts, TriggerAction.activate, doors);

        Build.Object("Scoring", "Scoring").AddComponent<Scoring>().floaterPrefab = Prefabs.Floater();
        Prefabs.Pickup(PickupItem.Type.cherry, new Vector3(0f, 0.5f, 0f));
        LevelMusic("music_train", "battle");
        LevelGui();
        TrainSounds();
    }

    // ---- what the train scenes build alike ----

    /// <summary>A floor box on the surface layer, its top at the given height, tagged for footsteps.</summary>
    static void TrainFloor(string name, string tag, Transform parent, Vector3 top, Vector3 size)
    {
        GameObject go = Build.Object(name, tag, parent);
        go.layer = Prefabs.Surface;
        BoxCollider box = go.AddComponent<BoxCollider>();
        box.center = top + new Vector3(0f, -0.51f, 0f);
        box.size = size;
    }

    /// <summary>A navigation polygon over a floor rectangle (x, z, width, depth) at a height, its corners under the parent.</summary>
    static NavigationPolygon TrainPolygon(Transform parent, Rect a, float y)
    {
        Vector3[] at = { new Vector3(a.xMin, y, a.yMin), new Vector3(a.xMax, y, a.yMin), new Vector3(a.xMax, y, a.yMax), new Vector3(a.xMin, y, a.yMax) };
        Transform[] corners = new Transform[4];
        for (int i = 0; i < 4; i++) corners[i] = Build.Object("Corner", at[i], null, parent).transform;
        return new NavigationPolygon { corners = corners };
    }

    // The length of the exterior's loop (two straights of 70, two half circles of radius 25) and
    // the train's top speed on it.
    const float LapLength = 140f + 50f * Mathf.PI, TrainSpeed = 15f;

    /// <summary>
    /// The train on the loop, waiting along the platform: an engine, the long carriage the hero
    /// rides and a short one, each with its rear marked, the smoke riding on the engine, and the
    /// shake the ride gives the camera.
    /// </summary>
    static Train TrainCars(CurveObject loop)
    {
        GameObject go = Build.Object("Train", new Vector3(14f, 0f, 5f));
        Train train = go.AddComponent<Train>();
        train.cv = loop;
        train.maxSpeed = TrainSpeed;
        train.speedUpTime = 6f;
        train.cars = new List<Transform>();
        string[] names = { "Engine", "Carriage1", "Carriage2" };
        float[] lengths = { 10f, 30f, 10f };
        float front = 5f;
        for (int i = 0; i < names.Length; i++)
        {
            GameObject car = Build.Object(names[i], new Vector3(14f, 0f, front), null, go.transform);
            car.AddComponent<MeshFilter>().sharedMesh = new Mesh { name = "train_" + (i == 0 ? "engine" : "carriage"), bounds = new Bounds(new Vector3(0f, 1.5f, -lengths[i] / 2f), new Vector3(5f, 3f, lengths[i])) };
            car.AddComponent<MeshRenderer>().sharedMaterial = new Material(Shader.Find("Diffuse")) { name = "train" };
            front -= lengths[i];
            Build.Object("Rear", new Vector3(14f, 0f, front), "Rear", car.transform);
            train.cars.Add(car.transform);
        }
        TrainCameraShake shake = go.AddComponent<TrainCameraShake>();
        shake.shakePower = 0.1f;

        GameObject smoke = Build.Object("EngineSmoke", new Vector3(14f, 4f, 3f));
        smoke.AddComponent<ParticleEmitter>();
        smoke.AddComponent<ParticleRenderer>();
        smoke.AddComponent<TrainParenter>().parentTo = train.cars[0];
        return train;
    }

    /// <summary>
    /// The camera rig of a train scene, as the first level's with the train's follow camera and
    /// sway: control, shake, hit-stop, occluder fading, the special-move shot and the director.
    /// </summary>
    static CameraDirector TrainCameras(Vector3 spawn, Vector3 offsetClose, Vector3 offsetFar)
    {
        GameObject rig = Build.Object("CameraSystem", "CameraSystem");
        CameraControl control = rig.AddComponent<CameraControl>();
        rig.AddComponent<CameraShaker>();
        rig.AddComponent<CameraFreezer>();
        rig.AddComponent<ObjectFading>().transparentMaterial = new Material(Shader.Find("Transparent/Diffuse")) { name = "occluder_fade" };
        CameraSingleAngleTrain follow = rig.AddComponent<CameraSingleAngleTrain>();
        follow.offsetClose = offsetClose;
        follow.offsetFar = offsetFar;
        follow.lookOffset = new Vector3(0f, 0.5f, 0f);
        // Quick enough to keep up with a carriage at the train's top speed.
        follow.positionAdjustment = 10f;
        follow.rotationSpeed = 5f;
        control.startScript = follow;
        CameraCharacterAnimated special = rig.AddComponent<CameraCharacterAnimated>();
        CameraTrainMover sway = rig.AddComponent<CameraTrainMover>();
        sway.movement = 0.1f;

        MonochromeEffect monochrome = MainCamera(rig.transform, spawn + offsetClose, spawn + new Vector3(0f, 1f, 6f));

        CameraDirector director = rig.AddComponent<CameraDirector>();
        director.mainScript = follow;
        director.specialMoveScript = special;
        director.monochrome = monochrome;
        return director;
    }

    /// <summary>Sight and range, MetaAI's turns and the flocks, as each level holds them.</summary>
    static FlockCreator AISystems()
    {
        GameObject systems = Build.Object("AISystems");
        systems.AddComponent<VisibilitySystem>();
        systems.AddComponent<RangeSystem>();
        MetaAI meta = Build.Object("MetaAI", "MetaAI").AddComponent<MetaAI>();
        meta.maxInMelee = 2;
        meta.minFighters = 2;
        Build.Object("FlockManager", "FlockManager").AddComponent<FlockManager>();
        return Build.Object("FlockCreator", "FlockCreator").AddComponent<FlockCreator>();
    }

    /// <summary>The wave manager with its spawner, spawning these enemies by index; the caller adds groups and waves.</summary>
    static WaveManager WaveManager(FlockCreator flock, params GameObject[] enemies)
    {
        GameObject go = Build.Object("WaveManager", "WaveManager");
        WaveManager manager = go.AddComponent<WaveManager>();
        SpawnManager spawner = go.AddComponent<SpawnManager>();
        spawner.flockCreator = flock;
        manager.spawnManager = spawner;
        manager.prefabs = new List<AIObject>(System.Array.ConvertAll(enemies, e => e.GetComponent<AIObject>()));
        manager.startSounds = new[] { "gong" };
        return manager;
    }

    /// <summary>The wave events, starting with the battle music that comes in with the first wave.</summary>
    static GameObject TrainBattleMusic()
    {
        GameObject events = Build.Object("WaveEvents");
        events.AddComponent<WaveEvents>();
        TriggerStreamedMusicTrack track = Build.Object("BattleMusicTrack", null, events.transform).AddComponent<TriggerStreamedMusicTrack>();
        track.streamName = "battle";
        WaveEventFor(events.transform, "BattleMusic", 1, WaveEvent.StartEvent.waveStarts, TriggerAction.activate, track);
        return events;
    }

    /// <summary>
    /// The level's music: its tune as a track that fades in once the level is ready (and out at
    /// victory), beside the ambience and battle streams, starting with the given one.
    /// </summary>
    static void LevelMusic(string track, string stream)
    {
        GameObject music = Build.Object("Music", "Music");
        Music m = music.AddComponent<Music>();
        m.clipName = null;
        m.trackIDs = new List<string> { track };
        m.streams = new List<string> { "ambience", "battle" };
        music.AddComponent<PlayMusicTrackOnStartLevel>().streamName = stream;
        TriggerMusicTrack tune = music.AddComponent<TriggerMusicTrack>();
        tune.trackName = track;
        tune.playOnStart = true;
    }

    /// <summary>The sounds the train's own code plays, beside the level sounds the HUD's object holds.</summary>
    static void TrainSounds()
    {
        ManagedAudio audio = Build.Object("TrainSounds").AddComponent<ManagedAudio>();
        List<AudioElement> list = new List<AudioElement>();
        foreach (string id in new[] { "train_driveby", "traindooropen", "hatchopen", "airstrikeplane", "airstrikeexplosion1", "airstrikeexplosion2", "airstrikeexplosion3" })
            list.Add(new AudioElement { name = id, clip = Build.Clip("sfx_" + id, id == "train_driveby" ? 4f : 1f) });
        list.Add(new AudioElement { name = "music_train", clip = Build.Clip("music_train", 60f) });
        audio.elements = list.ToArray();
    }

    /// <summary>A place a cut-scene puts the hero, facing a direction.</summary>
    static Transform TrainSpot(string name, Vector3 at, Vector3 facing, Transform parent = null)
    {
        Transform t = Build.Object(name, at, null, parent).transform;
        t.forward = facing;
        return t;
    }

    /// <summary>A flat half of the roof hatch.</summary>
    static Transform TrainPanel(string name, Transform parent, Vector3 at, Vector3 scale)
    {
        GameObject go = Build.Object(name, at, null, parent);
        go.transform.localScale = scale;
        go.AddComponent<MeshFilter>().sharedMesh = new Mesh { name = "hatch" };
        go.AddComponent<MeshRenderer>().sharedMaterial = new Material(Shader.Find("Diffuse")) { name = "hatch" };
        return go.transform;
    }

    /// <summary>A sliding door facing the way it opens, its solid panel a child (TrainDoors finds it there).</summary>
    static Transform TrainDoor(string name, Transform parent, Vector3 at, Vector3 opens)
    {
        GameObject go = Build.Object(name, at, null, parent);
        go.transform.forward = opens;
        GameObject panel = Build.Object("Panel", null, go.transform);
        panel.transform.localPosition = Vector3.zero;
        panel.transform.localRotation = Quaternion.identity;
        panel.layer = Prefabs.Obstacle;
        // Half the aisle across (the door's forward), thin along the carriage, 2 high.
        panel.AddComponent<BoxCollider>().size = new Vector3(0.1f, 2f, 2.5f);
        panel.AddComponent<MeshFilter>().sharedMesh = new Mesh { name = "train_door" };
        panel.AddComponent<MeshRenderer>().sharedMaterial = new Material(Shader.Find("Diffuse")) { name = "train_door" };
        panel.AddComponent<Obstacle>();
        return go.transform;
    }
}
