// The default level, "_FeudalJapan Exterior": a walled courtyard walked by samurai. The hero
// spawns at the gate, the camera pans over the yard, and two waves come: the first on a timer, the
// second (with an archer, a minigun samurai and a robot) when the first is beaten or the hero runs
// to the back of the yard; beating the second wins. Crates, powder barrels, a burning side alley
// with an arrow trap, a catapult and a portcullis at the back gate stand about. It holds what the
// level's code looks for: the camera system, the navigation mesh and the AI systems, the waves
// with their spawns, scoring, the HUD, music, sounds, help and pause.
using System.Collections.Generic;
using UnityEngine;

public static partial class Scenes
{
    static partial void BuildFeudalJapan()
    {
        Prefabs.Layers();
        Physics.groundHeight = 0f;
        Build.NewLayout();

        // The yard's stone floor, just under the ground plane the hero stands on; enemies keep to
        // it (AINavigation grounds on "surface") and pickups land on it.
        GameObject ground = Build.Object("Ground", "Floor_Stone");
        ground.layer = Prefabs.Surface;
        BoxCollider floor = ground.AddComponent<BoxCollider>();
        floor.center = new Vector3(0f, -0.51f, 10f);
        floor.size = new Vector3(60f, 1f, 70f);
        Build.Object("Environment", "Environment").AddComponent<Environment>().environmentType = Environment.EnvironmentType.outside;

        NavigationMesh(new Vector3(-20f, 0f, -15f), 2, 2, 20f, 25f);
        // The yard's walls stand where the mesh ends; the back one leaves the gateway open.
        Wall("WallFront", -21f, -16f, 21f, -15f);
        Wall("WallLeft", -21f, -15f, -20f, 36f);
        Wall("WallRight", 20f, -15f, 21f, 36f);
        Wall("WallBackLeft", -20f, 35f, -4f, 36f);
        Wall("WallBackRight", 4f, 35f, 20f, 36f);

        Transform spawn = Build.Object("PlayerSpawn", new Vector3(0f, 0f, -8f)).transform;
        GameObject init = Build.Object("LevelInitialization");
        AdditiveSceneLoader loader = init.AddComponent<AdditiveSceneLoader>();
        loader.scenes = new List<string> { "_Achievements" };
        PlayerPosition position = init.AddComponent<PlayerPosition>();
        position.fallbackPrefab = Prefabs.Characters()[0];
        position.spawnAt = spawn;
        init.AddComponent<LevelInitialization>().initializers = new List<Initializer> { loader, position };

        CameraSystem(spawn.position);

        FlockCreator flock = AISystems();

        WaveEvents events = Waves(flock);
        Build.Object("Scoring", "Scoring").AddComponent<Scoring>().floaterPrefab = Prefabs.Floater();

        Prefabs.Pickup(PickupItem.Type.cherry, new Vector3(-12f, 0.5f, 0f));
        Prefabs.Pickup(PickupItem.Type.shield, new Vector3(12f, 0.5f, 0f));

        LevelMusic("music_feudaljapan", "ambience");

        LevelGui();
        Hazards(events);
    }

    /// <summary>
    /// A mesh of columns x rows rectangles from a corner, with the corners shared between
    /// neighbours, as children of the mesh object.
    /// </summary>
    static NavigationMesh NavigationMesh(Vector3 from, int columns, int rows, float width, float depth)
    {
        GameObject go = Build.Object("NavigationMesh");
        Transform[,] corners = new Transform[columns + 1, rows + 1];
        for (int x = 0; x <= columns; x++)
            for (int z = 0; z <= rows; z++)
                corners[x, z] = Build.Object("Corner " + x + "," + z, from + new Vector3(x * width, 0f, z * depth), null, go.transform).transform;
        List<NavigationPolygon> polygons = new List<NavigationPolygon>();
        for (int x = 0; x < columns; x++)
            for (int z = 0; z < rows; z++)
                polygons.Add(new NavigationPolygon { corners = new[] { corners[x, z], corners[x + 1, z], corners[x + 1, z + 1], corners[x, z + 1] } });
        NavigationMesh mesh = go.AddComponent<NavigationMesh>();
        mesh.polygons = polygons.ToArray();
        return mesh;
    }

    /// <summary>A wall 3 high over a rectangle of the floor (x, z corners), that enemies walk round.</summary>
    static void Wall(string name, float x0, float z0, float x1, float z1)
    {
        GameObject go = Build.Object(name, new Vector3((x0 + x1) / 2f, 1.5f, (z0 + z1) / 2f));
        go.layer = Prefabs.Obstacle;
        go.AddComponent<BoxCollider>().size = new Vector3(x1 - x0, 3f, z1 - z0);
        go.AddComponent<Obstacle>();
    }

    /// <summary>A camera node looking from a point at another.</summary>
    static Transform Node(string name, Transform parent, Vector3 at, Vector3 lookAt)
    {
        Transform t = Build.Object(name, at, null, parent).transform;
        t.forward = lookAt - at;
        return t;
    }

    /// <summary>The main camera, looking from where it stands at a point, with the sepia effect of the special move.</summary>
    static MonochromeEffect MainCamera(Transform rig, Vector3 position, Vector3 lookAt)
    {
        GameObject cam = Build.Object("Main Camera", position, "MainCamera", rig);
        cam.transform.forward = lookAt - position;
        cam.AddComponent<Camera>().fieldOfView = 50f;
        cam.AddComponent<AudioListener>();
        MonochromeEffect monochrome = cam.AddComponent<MonochromeEffect>();
        monochrome.shader = Shader.Find("Hidden/Sepiatone Effect");
        return monochrome;
    }

    static CameraPanToTarget Pan(string name, Transform parent, Vector3 from, Vector3 to, Vector3 lookAt, float time)
    {
        GameObject go = Build.Object(name, null, parent);
        CameraPanToTarget pan = go.AddComponent<CameraPanToTarget>();
        pan.startNode = Node("StartNode", go.transform, from, lookAt);
        pan.targetNode = Node("TargetNode", go.transform, to, lookAt);
        pan.tweenTime = time;
        return pan;
    }

    /// <summary>
    /// The camera rig: control, shake, hit-stop, the intro director with two pans over the yard,
    /// the follow camera behind the hero, the special-move shot, occluder fading and the camera.
    /// </summary>
    static void CameraSystem(Vector3 spawn)
    {
        GameObject rig = Build.Object("CameraSystem", "CameraSystem");
        CameraControl control = rig.AddComponent<CameraControl>();
        rig.AddComponent<CameraShaker>();
        rig.AddComponent<CameraFreezer>();
        rig.AddComponent<ObjectFading>().transparentMaterial = new Material(Shader.Find("Transparent/Diffuse")) { name = "occluder_fade" };
        CameraSingleAngle follow = rig.AddComponent<CameraSingleAngle>();
        follow.offsetClose = new Vector3(0f, 4f, -7f);
        follow.offsetFar = new Vector3(0f, 6f, -11f);
        follow.lookOffset = new Vector3(0f, 0.5f, 0f);
        control.startScript = follow;
        CameraCharacterAnimated special = rig.AddComponent<CameraCharacterAnimated>();

        // The camera starts behind the gate looking into the yard (the hero's axes follow it).
        MonochromeEffect monochrome = MainCamera(rig.transform, spawn + new Vector3(0f, 4f, -7f), spawn + new Vector3(0f, 1f, 6f));

        CameraDirector director = rig.AddComponent<CameraDirector>();
        director.introPans = new List<CameraPanToTarget>
        {
            Pan("IntroPan1", rig.transform, new Vector3(-18f, 12f, 30f), new Vector3(18f, 12f, 30f), new Vector3(0f, 0f, 15f), 3f),
            Pan("IntroPan2", rig.transform, new Vector3(0f, 8f, 25f), spawn + new Vector3(0f, 4f, -7f), spawn, 3f),
        };
        director.mainScript = follow;
        director.specialMoveScript = special;
        director.monochrome = monochrome;
        director.sendStartEventAfterPans = true;

        // Victory walks the hero out of the gate while the camera pans after.
        Victory victory = Build.Object("Victory").AddComponent<Victory>();
        victory.exitPositionA = Build.Object("ExitA", spawn + new Vector3(0f, 0f, 2f)).transform;
        victory.exitPositionB = Build.Object("ExitB", spawn + new Vector3(0f, 0f, -6f)).transform;
        victory.pan = Pan("VictoryPan", rig.transform, spawn + new Vector3(4f, 3f, 6f), spawn + new Vector3(0f, 8f, 12f), spawn, 5f);
    }

    /// <summary>
    /// Two waves: two naginata samurai, then an archer, a minigun samurai and a robot. The
    /// first starts 4 seconds into the level; the second when the first is beaten or the hero
    /// reaches the back of the yard. Each ends when all its enemies are dead. Battle music comes
    /// in with the first.
    /// </summary>
    static WaveEvents Waves(FlockCreator flock)
    {
        WaveManager manager = WaveManager(flock, Prefabs.NaginataSamurai(), Prefabs.Archer(), Prefabs.MinigunSamurai(), Prefabs.Robot());
        SpawnManager spawner = manager.spawnManager;

        SpawnGroup yard = SpawnGroup("SpawnGroup Yard", new Vector3(-8f, 0f, 20f), new Vector3(8f, 0f, 20f), new Vector3(0f, 0f, 26f));
        SpawnGroup back = SpawnGroup("SpawnGroup Back", new Vector3(-14f, 0f, 30f), new Vector3(14f, 0f, 30f), new Vector3(0f, 0f, 32f));
        spawner.groups = new List<SpawnGroup> { yard, back };
        manager.defaultSpawnGroup = yard;

        GameObject gate = Build.Object("WaveTrigger BackGate", new Vector3(0f, 1f, 31f));
        gate.layer = Prefabs.Trigger;
        BoxCollider box = gate.AddComponent<BoxCollider>();
        box.isTrigger = true;
        box.size = new Vector3(40f, 2f, 4f);
        WaveTrigger trigger = gate.AddComponent<WaveTrigger>();

        Wave first = TimedWave("Yard", yard, 4f, 2);

        Wave second = Wave("Back", back, 0, 1, 1, 1);
        WaveCondition afterFirst = new WaveCondition(WaveConditionType.WavesCompleted, second);
        afterFirst.wavesCompleted.waves[0] = first;
        second.startConditions.Add(afterFirst);
        WaveCondition byGate = new WaveCondition(WaveConditionType.Triggers, second);
        byGate.triggers.triggers.Add(trigger);
        second.startConditions.Add(byGate);
        second.completeConditions.Add(AllKilled(second));
        manager.waves = new List<Wave> { first, second };

        GameObject events = Build.Object("WaveEvents");
        WaveEvents waveEvents = events.AddComponent<WaveEvents>();
        WaveEvent battle = Build.Object("BattleMusic", null, events.transform).AddComponent<WaveEvent>();
        battle.waveNumber = 1;
        battle.startMode = WaveEvent.StartEvent.waveStarts;
        battle.action = TriggerAction.activate;
        TriggerStreamedMusicTrack track = battle.gameObject.AddComponent<TriggerStreamedMusicTrack>();
        track.streamName = "battle";
        battle.triggeredEvents = new TriggeredEvent[] { track };
        return waveEvents;
    }

    /// <summary>
    /// What stands about the yard: a crate either side of the gate, two powder barrels by the left
    /// wall, the right side alley (walled off but for a fire wall that burns from the start until
    /// the first wave is beaten) with an arrow trap in it, a catapult beyond the back wall that
    /// lobs a fireball at the back left corner when the hero is there, and a portcullis that slams
    /// down across the back gateway when the hero reaches it and rises when the last wave is beaten.
    /// </summary>
    static void Hazards(WaveEvents events)
    {
        Prefabs.Crate(new Vector3(-6f, 0f, -8f));
        Prefabs.Crate(new Vector3(6f, 0f, -8f));
        Prefabs.Barrel(new Vector3(-12f, 0f, 14f));
        Prefabs.Barrel(new Vector3(-13.2f, 0f, 15.4f));

        FireObstacle fire = Prefabs.FireWall(new Vector3(15f, 0f, 0f), 6, new Vector3(0f, 0f, 1.5f));
        TriggerEventOnStartLevel lit = fire.gameObject.AddComponent<TriggerEventOnStartLevel>();
        lit.triggerEvent = fire;
        lit.action = TriggerAction.activate;
        WaveEventFor(events.transform, "PutOutFire", 1, WaveEvent.StartEvent.waveEnds, TriggerAction.deactivate, fire);
        // The alley's walls meet the fire wall's ends.
        Wall("AlleyWallFront", 14f, -2f, 20f, -1f);
        Wall("AlleyWallBack", 14f, 9f, 20f, 10f);

        ArrowVolley volley = Build.Object("ArrowTrap", new Vector3(19.5f, 5f, 4f)).AddComponent<ArrowVolley>();
        foreach (float z in new[] { -3f, 0f, 3f })
        {
            ArrowSpawner spawner = Build.Object("ArrowSpawner", null, volley.transform).AddComponent<ArrowSpawner>();
            spawner.transform.localPosition = new Vector3(0f, 0f, z);
            spawner.transform.forward = new Vector3(-1f, -1.5f, 0f);
            spawner.arrowPrefab = Prefabs.Arrow();
        }
        TriggerZone("ArrowTrapTrigger", new Vector3(17.5f, 1f, 4f), new Vector3(5f, 2f, 10f), volley, TriggerAction.activate, false);

        LaunchFireball catapult = Build.Object("Catapult", new Vector3(-10f, 0.5f, 45f)).AddComponent<LaunchFireball>();
        catapult.fireballPrefab = Prefabs.Fireball();
        catapult.target = Build.Object("CatapultTarget", new Vector3(-17.5f, 0f, 29.5f)).transform;
        TriggerZone("CatapultTrigger", catapult.target.position + Vector3.up, new Vector3(5f, 2f, 11f), catapult, TriggerAction.activate, false);

        // The bars come down flush with the back wall's face, where the mesh ends.
        Portcullis gate = Prefabs.Portcullis(new Vector3(0f, 0f, 35.25f), 8f);
        TriggerZone("PortcullisTrigger", new Vector3(0f, 1f, 33f), new Vector3(8f, 2f, 2f), gate, TriggerAction.activate, true);
        WaveEventFor(events.transform, "RaiseGate", 2, WaveEvent.StartEvent.waveEnds, TriggerAction.deactivate, gate);
    }

    /// <summary>A box the hero walks into to set off an event.</summary>
    static TriggerEventOnTrigger TriggerZone(string name, Vector3 at, Vector3 size, TriggeredEvent triggered, TriggerAction action, bool once)
    {
        GameObject go = Build.Object(name, at);
        go.layer = Prefabs.Trigger;
        BoxCollider box = go.AddComponent<BoxCollider>();
        box.isTrigger = true;
        box.size = size;
        TriggerEventOnTrigger trigger = go.AddComponent<TriggerEventOnTrigger>();
        trigger.triggerEvent = triggered;
        trigger.action = action;
        trigger.triggerOnce = once;
        return trigger;
    }

    static WaveEvent WaveEventFor(Transform parent, string name, int wave, WaveEvent.StartEvent mode, TriggerAction action, TriggeredEvent triggered)
    {
        WaveEvent e = Build.Object(name, null, parent).AddComponent<WaveEvent>();
        e.waveNumber = wave;
        e.startMode = mode;
        e.action = action;
        e.triggeredEvents = new[] { triggered };
        return e;
    }

    static SpawnGroup SpawnGroup(string name, params Vector3[] points)
    {
        GameObject go = Build.Object(name);
        SpawnGroup group = go.AddComponent<SpawnGroup>();
        group.Init();
        foreach (Vector3 p in points)
        {
            // Spawned samurai face the gate the hero comes in by.
            Transform t = Build.Object("SpawnPoint", p, null, go.transform).transform;
            t.forward = Vector3.back;
            group.points.Add(t);
        }
        return group;
    }

    /// <summary>A wave of so many of each of the wave manager's prefabs, in its order.</summary>
    static Wave Wave(string label, SpawnGroup group, params int[] numbers)
    {
        Wave wave = ScriptableObject.CreateInstance<Wave>();
        wave.name = label;
        wave.label = label;
        wave.spawnGroup = group;
        wave.spawnData = new List<WaveManager.WaveSpawnData>();
        for (int i = 0; i < numbers.Length; i++)
            if (numbers[i] > 0) wave.spawnData.Add(new WaveManager.WaveSpawnData { prefabIndex = i, number = numbers[i] });
        return wave;
    }

    /// <summary>A wave that starts so many seconds into the level and ends when all its enemies are dead.</summary>
    static Wave TimedWave(string label, SpawnGroup group, float seconds, params int[] numbers)
    {
        Wave wave = Wave(label, group, numbers);
        WaveCondition timer = new WaveCondition(WaveConditionType.Timer, wave);
        timer.timer.time = seconds;
        wave.startConditions.Add(timer);
        wave.completeConditions.Add(AllKilled(wave));
        return wave;
    }

    static WaveCondition AllKilled(Wave wave)
    {
        WaveCondition killed = new WaveCondition(WaveConditionType.PercentKilled, wave);
        killed.percentKilled.progress = 1f;
        return killed;
    }

    /// <summary>
    /// The 2D layer of the level: layout, styles, translations, the sounds, the HUD with its
    /// icons, the text generator, the help overlay with the pause, and the HUD's audio buttons.
    /// </summary>
    static void LevelGui()
    {
        GameObject gui = Gui();
        LevelSounds(gui);

        GameObject textGen = Build.Object("TextGenerator", "TextGenerator");
        textGen.layer = Prefabs.TextGeneratorLayer;
        Camera textCam = textGen.AddComponent<Camera>();
        textCam.targetTexture = new RenderTexture(512, 128, 0) { name = "textgenerator" };
        textCam.cullingMask = 1 << Prefabs.TextGeneratorLayer;
        textGen.AddComponent<TextGenerator>().font = Build.Font;

        GameObject go = Build.Object("HUD", "HUD");
        HUD hud = go.AddComponent<HUD>();
        hud.portrait = Icon(go, "PORTRAIT", null);
        hud.nameTag = Icon(go, "NAMETAG", null);
        hud.healthBar = Icon(go, "HEALTHBAR", "hud_health");
        hud.rageBar = Icon(go, "RAGEBAR", "hud_rage");
        hud.rageHighlightBar = Icon(go, "RAGEBAR_HIGHLIGHT", "hud_rage_highlight");
        hud.rageHighlightBar.alpha = 0f;
        hud.bloodOverlay = Icon(go, "BLOOD", "hud_blood");
        hud.scoreText = Icon(go, "SCORE_TEXT", null);
        hud.waveBG = Icon(go, "WAVE_BG", "hud_wave_bg");
        hud.waveText = Icon(go, "WAVE_TEXT", null);
        hud.readyText = Icon(go, "READY", null);
        hud.notify = Icon(go, "NOTIFY", null);
        hud.notify.alpha = 0f;
        hud.flames = Icon(go, null, null);
        hud.flames.alpha = 0f;
        hud.flames.frames = new[] { Build.Texture("hud_flames_0"), Build.Texture("hud_flames_1"), Build.Texture("hud_flames_2"), Build.Texture("hud_flames_3") };
        hud.flames.texture = hud.flames.frames[0];
        hud.achievementBG = Icon(go, "ACHIEVEMENT_BG", "hud_achievement_bg");
        hud.achievementIcon = Icon(go, "ACHIEVEMENT_ICON", "hud_achievement_icon");
        hud.achievementTitle = Icon(go, "ACHIEVEMENT_TITLE", null);
        hud.achievementName = Icon(go, "ACHIEVEMENT_NAME", null);
        hud.scoreDigits = new HUDIcon[6];
        for (int i = 0; i < hud.scoreDigits.Length; i++)
        {
            hud.scoreDigits[i] = Icon(go, "SCORE_DIGIT" + i, null);
            hud.scoreDigits[i].frames = Prefabs.Digits();
        }

        AudioVideoButtonsHUD av = go.AddComponent<AudioVideoButtonsHUD>();
        av.btn_fullScreen = Icon(go, "FULLSCREEN_ICON", null);
        av.btn_help = Icon(go, "HELP_ICON", "icon_help");
        av.btn_audio = Icon(go, "SOUND_ICON", "icon_audio_on");
        AudioVideoIcons(av);

        Build.Elements("PORTRAIT", "NAMETAG", "HEALTHBAR", "RAGEBAR", "RAGEBAR_HIGHLIGHT", "FLAMES", "BLOOD", "SCORE_TEXT",
            "SCORE_DIGIT5", "SCORE_DIGIT4", "SCORE_DIGIT3", "SCORE_DIGIT2", "SCORE_DIGIT1", "SCORE_DIGIT0",
            "WAVE_BG", "WAVE_TEXT", "READY", "NOTIFY", "ACHIEVEMENT_BG", "ACHIEVEMENT_ICON", "ACHIEVEMENT_TITLE", "ACHIEVEMENT_NAME",
            "FULLSCREEN_ICON", "HELP_ICON", "SOUND_ICON",
            "FLOATER_TEXT", "FLOATER_TEXT_BIG", "FLOATER_DIGIT4", "FLOATER_DIGIT3", "FLOATER_DIGIT2", "FLOATER_DIGIT1", "FLOATER_DIGIT0",
            "FLOATER_DIGIT4_BIG", "FLOATER_DIGIT3_BIG", "FLOATER_DIGIT2_BIG", "FLOATER_DIGIT1_BIG", "FLOATER_DIGIT0_BIG");

        Help();
        Build.Object("PauseMenu", "Pause").AddComponent<PauseMenu>();
    }

    /// <summary>One HUD image, drawn at its layout element (or where its owner puts it).</summary>
    static HUDIcon Icon(GameObject hud, string identifier, string texture)
    {
        HUDIcon icon = Build.Object(identifier ?? "Icon", null, hud.transform).AddComponent<HUDIcon>();
        icon.identifier = identifier ?? "";
        if (texture != null) icon.texture = Build.Texture(texture);
        return icon;
    }

    /// <summary>Every sound id the level's code plays, each on the channel its clip's name gives.</summary>
    static void LevelSounds(GameObject go)
    {
        string[] ids =
        {
            // menus and help
            "btn_over", "btn_next", "btn_back",
            // the HUD, waves and pickups
            "heartbeat", "popupgeneric", "gong", "pickuphealth", "pickupshield",
            // the hero
            "powerdroponfloor", "special_babydoll_fly", "propelhitimpact", "SwordFireStart", "SwordFireStart2", "firecrackle",
            "footstep_stone1", "footstep_stone2", "footstep_wood1", "impact_flesh", "block_metal", "sword_swing",
            // the samurai
            "samurai_attack", "samurai_hurt1", "samurai_hurt2", "samurai_death",
        };
        List<string> all = new List<string>(ids);
        all.AddRange(Prefabs.weaponSounds);
        foreach (string key in Prefabs.characterKeys)
            all.AddRange(new[] { "attack_" + key, "hurt_" + key, "death_" + key, "jump_" + key });
        ManagedAudio audio = go.AddComponent<ManagedAudio>();
        List<AudioElement> list = new List<AudioElement>();
        foreach (string id in all)
            list.Add(new AudioElement { name = id, clip = Build.Clip("sfx_" + id, id == "heartbeat" ? 1f : 0.5f) });
        list.Add(new AudioElement { name = "music_feudaljapan", clip = Build.Clip("music_feudaljapan", 60f) });
        audio.elements = list.ToArray();
    }
}
