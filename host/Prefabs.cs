// Prefabs the scenes share, built once per run as assets (not in any scene until instantiated):
// the five playable characters, the two dictionaries that list characters and levels, and what
// the levels spawn: the naginata samurai, its ragdoll, the score floater and the effects.
using System.Collections.Generic;
using UnityEngine;

public static partial class Prefabs
{
    /// <summary>The characters in CharBlueprint's id order.</summary>
    public static readonly string[] characterKeys = { "babydoll", "sweetpea", "rocket", "amber", "blondie" };

    static List<GameObject> characters;
    static readonly Dictionary<string, GameObject> assets = new Dictionary<string, GameObject>();

    public static void Reset() { characters = null; assets.Clear(); }

    // ---- layers and the physics settings of the project ----

    /// <summary>The game's own layers, by the names its code asks for.</summary>
    public const int Player = 8, Enemy = 9, PlayerWallsOnly = 10, Obstacle = 11, CameraOccluder = 12, Trigger = 13,
        Surface = 14, CameraCollider = 15, TextGeneratorLayer = 16, Ragdoll = 17;

    /// <summary>
    /// Names the layers and sets the layer collision matrix, as the project's settings do: the
    /// wall test and the dash (PlayerWallsOnly) meet walls only. Safe to call again.
    /// </summary>
    public static void Layers()
    {
        string[] names = { "Player", "Enemy", "PlayerWallsOnly", "Obstacle", "CameraOccluder", "Trigger", "surface", "cameraCollider", "TextGenerator", "Ragdoll" };
        for (int i = 0; i < names.Length; i++) LayerMask.names[Player + i] = names[i];
        foreach (int other in new[] { 0, Player, Enemy, PlayerWallsOnly, Trigger, TextGeneratorLayer, Ragdoll })
            Physics.IgnoreLayerCollision(PlayerWallsOnly, other, true);
    }

    static GameObject Cached(string key, System.Func<GameObject> build)
    {
        GameObject go;
        if (!assets.TryGetValue(key, out go) || go == null)
        {
            Layers();
            go = Engine.Asset(build);
            assets[key] = go;
        }
        return go;
    }

    // ---- the characters ----

    /// <summary>The five playable characters, each a full player with its CharacterInformation.</summary>
    public static List<GameObject> Characters()
    {
        if (characters != null && characters.TrueForAll(c => c != null)) return characters;
        Layers();
        characters = new List<GameObject>();
        for (int id = 0; id < characterKeys.Length; id++) characters.Add(Character(id));
        return characters;
    }

    // Clip names and lengths; looped clips are the movement ones, the others hold their last frame
    // (the code waits for normalizedTime to reach 1). Actions play on layer 1 over the movement.
    static readonly string[] playerLoops = { "idle", "walk", "run", "block", "jump", "fall", "menu_idle" };
    static readonly Dictionary<string, float> playerClips = new Dictionary<string, float>
    {
        { "idle", 2f }, { "walk", 1f }, { "run", 0.8f }, { "block", 1f }, { "jump", 1f }, { "fall", 1f }, { "menu_idle", 2f },
        { "attack1", 0.6f }, { "attack1toIdle", 0.3f }, { "attack2", 0.6f }, { "attack2toIdle", 0.3f },
        { "jump_prepare", 0.3f }, { "jumpslash", 0.6f }, { "groundpunch", 0.6f },
        { "gethit1", 0.5f }, { "gethit2", 0.5f }, { "defend gethit", 0.4f }, { "special1", 1.5f }, { "special2", 2f },
    };

    static GameObject Character(int id)
    {
        string key = characterKeys[id];
        return Engine.Asset(() =>
        {
            GameObject go = Build.Object(key, "Player");
            go.layer = Player;
            CharacterInformation info = go.AddComponent<CharacterInformation>();
            info.id = id;
            info.nameKey = key;
            info.portrait = Build.Texture("portrait_" + key, 128, 128);
            info.selectionMenuPortrait = Build.Texture("selection_" + key, 128, 256);
            info.selectionMenuElement2D = "SELECTION_" + key.ToUpperInvariant();
            info.mainMenuAnimation = "menu_idle";
            info.mainMenuAngle = 180f;
            Animation animation = Clips(go, playerClips, playerLoops);
            animation.clip = animation.GetClip("idle");
            go.AddComponent<MeshFilter>().sharedMesh = new Mesh { name = key };
            MeshRenderer renderer = go.AddComponent<MeshRenderer>();
            renderer.sharedMaterial = new Material(Shader.Find("Diffuse")) { name = key };

            CharacterController controller = go.AddComponent<CharacterController>();
            controller.center = new Vector3(0f, 1f, 0f);
            controller.radius = 0.5f;
            controller.height = 2f;

            // Bones the code places cameras and effects at (the stand-in has no skeleton).
            Transform target = Bone(go, "Bip01 Spine", new Vector3(0f, 1.2f, 0f));
            Transform weapon = Bone(go, "Sword", new Vector3(0.3f, 1.1f, 0.6f));
            Transform tip = Bone(weapon.gameObject, "SwordTip", new Vector3(0f, 0f, 1f));

            HitBox(go, "BodyCollider", CharacterAttackState.ColliderType.body, new Vector3(0f, 1f, 0f), new Vector3(1f, 2f, 1f));
            HitBox(go, "WeaponCollider", CharacterAttackState.ColliderType.weapon, new Vector3(0f, 1f, 1.75f), new Vector3(1.2f, 1.2f, 2.5f));
            // The wall test: a trigger ahead of the hero, on only while an attack swings; a
            // kinematic body makes it report the walls it meets.
            GameObject wallTest = Build.Object("WallTest", null, go.transform);
            wallTest.layer = PlayerWallsOnly;
            wallTest.transform.localPosition = new Vector3(0f, 1f, 0.9f);
            BoxCollider wall = wallTest.AddComponent<BoxCollider>();
            wall.isTrigger = true;
            wall.size = new Vector3(0.4f, 1f, 0.4f);
            wallTest.AddComponent<Rigidbody>().isKinematic = true;
            wallTest.AddComponent<WallTestTrigger>();
            wallTest.active = false;

            go.AddComponent<Character>();
            CharacterStats stats = go.AddComponent<CharacterStats>();
            stats.type = Scoring.EnemyType.player;
            stats.characterRenderer = renderer;
            stats.flashColor = new Color(1f, 0.2f, 0.2f, 1f);
            go.AddComponent<CharacterAttackState>();
            CharacterMovementAnimation movement = go.AddComponent<CharacterMovementAnimation>();
            movement.idleAnimation = "idle";
            movement.walkAnimation = "walk";
            movement.runAnimation = "run";
            movement.jumpUp = "jump";
            movement.fallDown = "fall";
            movement.walkThreshold = 4f;
            AnimationProperties properties = go.AddComponent<AnimationProperties>();
            properties.defaultFadeInTime = 0.15f;

            PlayerControl control = go.AddComponent<PlayerControl>();
            control.moveSpeed = 8f;
            control.jumpSpeed = 8f;
            control.gravityFraction = 2f;
            control.targetBone = target;
            control.cameraBone = Bone(go, "CameraBone", new Vector3(1.5f, 2f, -3f));
            control.weaponTip = tip;
            control.shockWaveSpawn = Bone(go, "ShockWaveSpawn", new Vector3(0f, 0f, 1f));
            control.burstFollow = weapon;
            control.testCollider = wallTest;
            control.weapons = new List<GameObject> { weapon.gameObject };
            control.dustMask = 1 << Surface;
            control.jumpAttackPrefab = Effect("GroundPunchDust");
            control.shieldPrefab = Shield();
            control.specialMoves = new List<PlayerControl.SpecialMove>
            {
                new PlayerControl.SpecialMove { name = "special1", idealDistance = 3f, fadeToEffect = true, fadeAfterEffect = true, damage = 90f, triggerFrom = 0.5f },
                new PlayerControl.SpecialMove { name = "special2", idealDistance = 3f, fadeToEffect = true, fadeAfterEffect = true, damage = 150f, triggerFrom = 1f },
            };

            Player navigator = go.AddComponent<Player>();
            navigator.influence = 2f;
            go.AddComponent<PlayerEyesAndRange>().rangeRadius = 30f;
            go.AddComponent<PlayerGetSurfaceTag>();
            FootSteps steps = go.AddComponent<FootSteps>();
            steps.soundSets = new List<SoundSet>
            {
                new SoundSet { surfaceTag = "Floor_Stone", soundIDs = new List<string> { "footstep_stone1", "footstep_stone2" } },
                new SoundSet { surfaceTag = "Floor_Wood", soundIDs = new List<string> { "footstep_wood1" } },
            };
            CharacterSounds sounds = go.AddComponent<CharacterSounds>();
            sounds.attackSounds = new List<string> { "attack_" + key };
            sounds.hurtSounds = new List<string> { "hurt_" + key };
            sounds.deathSounds = new List<string> { "death_" + key };
            sounds.impactSounds = new List<string> { "impact_flesh" };
            sounds.blockSounds = new List<string> { "block_metal" };
            sounds.weaponSounds = new List<string> { "sword_swing" };
            sounds.jumpSounds = new List<string> { "jump_" + key };
            go.AddComponent<Inventory>();
            PlayerHitFlash flash = go.AddComponent<PlayerHitFlash>();
            flash.pointA = target;
            flash.pointB = Bone(go, "HitPoint", new Vector3(0f, 1.4f, 0.2f));
            // The sword's trail, a ribbon from hilt to tip that the swings' events start and stop.
            go.AddComponent<WeaponTrailRenderControl>();
            WeaponTrailRenderer trail = weapon.gameObject.AddComponent<WeaponTrailRenderer>();
            trail.pointA = weapon;
            trail.pointB = tip;
            trail.material = new Material(Shader.Find("Particles/Additive")) { name = "sword_trail" };
            WeaponSlashEffect slash = weapon.gameObject.AddComponent<WeaponSlashEffect>();
            slash.pointA = weapon;
            slash.pointB = tip;
            slash.pointC = tip;
            slash.impactPrefab = Effect("HitSpark");
            slash.blockPrefab = Effect("BlockSpark");

            ClipEvents events = go.AddComponent<ClipEvents>();
            events.Add("run", 0.3f, "PlayFootstep").Add("run", 0.8f, "PlayFootstep");
            events.Add("walk", 0.3f, "PlayFootstep").Add("walk", 0.8f, "PlayFootstep");
            foreach (string attack in new[] { "attack1", "attack2" })
                events.Add(attack, 0.05f, "PlayAttackSound").Add(attack, 0.2f, "StartTrailRender").Add(attack, 0.5f, "StopTrailRender");
            events.Add("special1", 0.5f, "ShakeCamera").Add("special2", 0.5f, "ShakeCamera");
            PlayerWeapons(key, control, events);
            return go;
        });
    }

    /// <summary>A blank child transform at a local position (a bone of the model).</summary>
    static Transform Bone(GameObject parent, string name, Vector3 local)
    {
        Transform t = Build.Object(name, null, parent.transform).transform;
        t.localPosition = local;
        return t;
    }

    /// <summary>
    /// A body or weapon trigger of CharacterAttackState. The hit boxes sit on the default layer so
    /// that the attack's Player/Enemy ignore leaves them alone; a kinematic body makes them report.
    /// </summary>
    static void HitBox(GameObject parent, string name, CharacterAttackState.ColliderType type, Vector3 center, Vector3 size)
    {
        GameObject go = Build.Object(name, null, parent.transform);
        BoxCollider box = go.AddComponent<BoxCollider>();
        box.isTrigger = true;
        box.center = center;
        box.size = size;
        Rigidbody body = go.AddComponent<Rigidbody>();
        body.isKinematic = true;
        body.useGravity = false;
        go.AddComponent<CharacterAttackStateCollider>().type = type;
    }

    static Animation Clips(GameObject go, Dictionary<string, float> clips, string[] loops)
    {
        Animation animation = go.AddComponent<Animation>();
        foreach (KeyValuePair<string, float> c in clips)
        {
            bool loop = System.Array.IndexOf(loops, c.Key) >= 0;
            animation.AddClip(new AnimationClip { name = c.Key, length = c.Value, wrapMode = loop ? WrapMode.Loop : WrapMode.ClampForever }, c.Key);
            animation[c.Key].layer = loop ? 0 : 1;
        }
        return animation;
    }

    // ---- the enemies ----

    static readonly Dictionary<string, float> samuraiClips = new Dictionary<string, float>
    {
        { "idle", 2f }, { "walk", 1.2f }, { "run", 0.8f }, { "attack1", 1.2f }, { "attack2", 1.2f },
        { "hit1", 0.5f }, { "hit2", 0.5f }, { "block1", 0.5f },
        { "fallup", 0.8f }, { "falldown", 0.7f }, { "standup", 1f }, { "die", 1.5f },
    };

    /// <summary>
    /// The naginata samurai: asleep until the player comes in range, then idle, hostile on sight
    /// (melee turns from MetaAI), tossed after repeated hits, and a ragdoll when dead.
    /// </summary>
    public static GameObject NaginataSamurai()
    {
        return Cached("NaginataSamurai", () =>
        {
            Transform head, foot;
            GameObject go = Soldier("NaginataSamurai", Scoring.EnemyType.samuraiNaginata, 120, samuraiClips, out head, out foot);
            HitBox(go, "NaginataCollider", CharacterAttackState.ColliderType.weapon, new Vector3(0f, 1f, 1.75f), new Vector3(0.8f, 1f, 2.5f));
            Sounds(go, "samurai_attack", "samurai_hurt1", "samurai_death").hurtSounds.Add("samurai_hurt2");
            go.GetComponent<AINavigation>().baseSpeed = 6f;
            AICombatNaginataSamurai combat = go.AddComponent<AICombatNaginataSamurai>();
            combat.meleeRange = 3f;
            combat.attackDamage = 10f;
            combat.hasToss = true;
            combat.headBone = head;
            combat.footBone = foot;
            combat.tossMask = 1 << Obstacle;
            go.AddComponent<AIDead>().ragdoll = RagdollOf("NaginataSamuraiRagdoll", "naginatasamurai");
            go.AddComponent<AIObject>().state = AIState.asleep;
            go.AddComponent<AIGetSurfaceTag>();

            ClipEvents events = go.AddComponent<ClipEvents>();
            foreach (string attack in new[] { "attack1", "attack2" })
                events.Add(attack, 0.1f, "PlayAttackSound").Add(attack, 0.42f, "SetLethal").Add(attack, 0.6f, "RemoveLethal");
            events.Add("die", 0f, "PlayDeathSound");
            return go;
        });
    }

    // ---- what the levels instantiate ----

    /// <summary>A particle effect that removes itself when its particles are gone.</summary>
    public static GameObject Effect(string name)
    {
        return Cached(name, () =>
        {
            GameObject go = Build.Object(name);
            go.AddComponent<ParticleEmitter>();
            go.AddComponent<ParticleAnimator>().autodestruct = true;
            go.AddComponent<ParticleRenderer>();
            return go;
        });
    }

    /// <summary>The bubble shown round the hero while the shield pickup holds.</summary>
    static GameObject Shield()
    {
        return Cached("Shield", () =>
        {
            GameObject go = Build.Object("Shield");
            GameObject sphere = Build.Object("ShieldSphere", null, go.transform);
            sphere.AddComponent<MeshFilter>().sharedMesh = new Mesh { name = "shield" };
            sphere.AddComponent<MeshRenderer>().sharedMaterial = new Material(Shader.Find("Particles/Additive")) { name = "shield" };
            return go;
        });
    }

    /// <summary>The ten digit images, 0..9, of the score and the floaters.</summary>
    public static Texture2D[] Digits()
    {
        Texture2D[] digits = new Texture2D[10];
        for (int i = 0; i < 10; i++) digits[i] = Build.Texture("digit_" + i, 32, 48);
        return digits;
    }

    /// <summary>The rising score of a hit or kill: the text icon and five digits.</summary>
    public static GameObject Floater()
    {
        return Cached("Floater", () =>
        {
            GameObject go = Build.Object("Floater");
            Floater floater = go.AddComponent<Floater>();
            floater.text = go.AddComponent<HUDIcon>();
            floater.text.depth = -5;
            floater.digits = new List<HUDIcon>();
            for (int i = 0; i < 5; i++)
            {
                HUDIcon digit = Build.Object("Digit" + i, null, go.transform).AddComponent<HUDIcon>();
                digit.frames = Digits();
                digit.depth = -5;
                floater.digits.Add(digit);
            }
            return go;
        });
    }

    /// <summary>A pickup as placed in a level: it pops up, settles on the ground and is collected.</summary>
    public static GameObject Pickup(PickupItem.Type type, Vector3 at)
    {
        GameObject go = Build.Object(type == PickupItem.Type.cherry ? "PickupCherry" : "PickupShield", at);
        go.AddComponent<BoxCollider>().size = new Vector3(0.6f, 0.6f, 0.6f);
        go.AddComponent<Rigidbody>();
        PickupItem item = go.AddComponent<PickupItem>();
        item.type = type;
        item.power = 300f;
        item.fadeShader = Shader.Find("Transparent/Diffuse");
        GameObject model = Build.Object("Model", null, go.transform);
        model.AddComponent<MeshFilter>().sharedMesh = new Mesh { name = "pickup_" + type };
        model.AddComponent<MeshRenderer>().sharedMaterial = new Material(Shader.Find("Diffuse")) { name = "pickup_" + type };
        return go;
    }

    // ---- the dictionaries ----

    /// <summary>The scene objects (tagged, as the game finds them) listing the characters and the levels.</summary>
    public static void Dictionaries()
    {
        GameObject chars = Build.Object("CharPrefabDict", "CharPrefabDict");
        chars.AddComponent<CharPrefabDict>().characterPrefabs = new List<GameObject>(Characters());
        GameObject levels = Build.Object("LevelInfoDict", "LevelInfoDict");
        levels.AddComponent<LevelInfoDict>().playableLevels = Levels();
    }

    /// <summary>The playable levels, as LevelInfoDict lists them.</summary>
    public static List<LevelInfo> Levels()
    {
        return new List<LevelInfo>
        {
            new LevelInfo { id = 0, name = "_FeudalJapan Exterior", scene = Scenes.FeudalJapan, element2D = "LEVEL_SELECTION_FEUDALJAPAN",
                thumb = Build.Texture("thumb_feudaljapan"), background = Build.Texture("background_feudaljapan", 800, 600) },
            new LevelInfo { id = 1, name = "_Train Exterior", scene = Scenes.Train, element2D = "LEVEL_SELECTION_TRAIN",
                thumb = Build.Texture("thumb_train"), background = Build.Texture("background_train", 800, 600) },
        };
    }
}

/// <summary>
/// Plays the engine's part for animation events, which the stand-in does not fire: when a playing
/// clip (weight above 0) passes an event's time, the event's function is sent to this object, as
/// the clip's events would be. Looped clips fire on every pass.
/// </summary>
public class ClipEvents : MonoBehaviour
{
    [System.Serializable]
    public class ClipEvent
    {
        public string clip, function;
        /// <summary>Part of the clip's length, 0..1.</summary>
        public float time;
    }

    public List<ClipEvent> events = new List<ClipEvent>();
    private readonly Dictionary<string, float> lastTimes = new Dictionary<string, float>();

    public ClipEvents Add(string clip, float time, string function)
    {
        events.Add(new ClipEvent { clip = clip, time = time, function = function });
        return this;
    }

    void LateUpdate()
    {
        Animation anim = GetComponent<Animation>();
        Dictionary<string, float> now = new Dictionary<string, float>();
        foreach (ClipEvent e in events)
        {
            AnimationState s = anim[e.clip];
            if (s == null || !s.enabled || s.weight <= 0f || s.length <= 0f) continue;
            float last;
            // A clip that starts or starts over counts from just before its beginning.
            if (!lastTimes.TryGetValue(e.clip, out last) || s.time < last) last = -1e-4f;
            now[e.clip] = s.time;
            float at = e.time * s.length;
            bool passed = s.wrapMode == WrapMode.Loop
                ? Mathf.Floor((s.time - at) / s.length) > Mathf.Floor((last - at) / s.length)
                : last < at && s.time >= at;
            if (passed) SendMessage(e.function, SendMessageOptions.DontRequireReceiver);
        }
        lastTimes.Clear();
        foreach (KeyValuePair<string, float> kv in now) lastTimes[kv.Key] = kv.Value;
    }
}
