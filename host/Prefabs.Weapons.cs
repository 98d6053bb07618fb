// The other enemies and what they fire, and the hazards a level places: the archer with its longbow
// and arrows, the minigun samurai, the robot with its rifle, the hero's shockwave and weapon throw,
// the exploding barrel and its blast, the fireball, the breakable crate, the portcullis and the
// fire wall. Each carries the inspector values its code reads.
using System.Collections.Generic;
using UnityEngine;

public static partial class Prefabs
{
    /// <summary>Every sound id these prefabs play; a level that holds them adds these to its ManagedAudio.</summary>
    public static readonly string[] weaponSounds =
    {
        "archer_attack", "archer_hurt", "archer_death", "bow_shoot", "arrow_fly1", "arrow_fly2", "arrow_impact1", "arrow_impact2",
        "minigun_fire", "minigun_spinup", "minigun_spin", "minigun_spindown", "bullet_impact1", "bullet_impact2",
        "robot_attack", "robot_hurt", "rifle_shot", "laser_impact",
        "airstrikeplane", "airstrikeexplosion1", "airstrikeexplosion2", "airstrikeexplosion3", "barrel_ignite", "fuse_sizzle",
        "batbotfirescatter", "cannonball_impact1", "cannonball_impact2", "fireball_fly", "orc_archershoot",
        "portcullis_close", "portcullis_open", "crate_break1", "crate_break2",
        "tomahawk-slowmotion-shoosh1", "tomahawk-slowmotion-shoosh2", "sword2",
    };

    // ---- the other enemies ----

    static readonly string[] soldierLoops = { "idle", "walk", "run" };
    static readonly Dictionary<string, float> archerClips = new Dictionary<string, float>
    {
        { "idle", 2f }, { "walk", 1.2f }, { "run", 0.8f }, { "shoot", 1f }, { "attack1", 1f }, { "attack2", 1f },
        { "gethit1", 0.5f }, { "gethit2", 0.5f }, { "fallup", 0.8f }, { "falldown", 0.7f }, { "standup", 1f }, { "die", 1.5f },
    };

    /// <summary>
    /// The archer: keeps its distance and looses arrows from its longbow (one per pass of the shoot
    /// clip), strikes with the bow when the hero comes close, is tossed after repeated hits and
    /// leaves a ragdoll.
    /// </summary>
    public static GameObject Archer()
    {
        return Cached("Archer", () =>
        {
            Transform head, foot;
            GameObject go = Soldier("Archer", Scoring.EnemyType.samuraiKatana, 40, archerClips, out head, out foot);
            HitBox(go, "BowCollider", CharacterAttackState.ColliderType.weapon, new Vector3(0f, 1f, 1.2f), new Vector3(0.8f, 1f, 1.4f));
            Sounds(go, "archer_attack", "archer_hurt", "archer_death");

            Transform bow = Bone(go, "Longbow", new Vector3(0.2f, 1.4f, 0.3f));
            Longbow longbow = bow.gameObject.AddComponent<Longbow>();
            longbow.projectileOrigin = Bone(bow.gameObject, "ArrowNock", new Vector3(0f, 0f, 0.5f));
            longbow.projectilePrefab = Arrow();
            longbow.shootSoundIDs = new[] { "bow_shoot" };

            AIHostileArcher hostile = go.AddComponent<AIHostileArcher>();
            hostile.maxShotsPerAttack = 2;
            hostile.attackDamage = 8f;
            hostile.headBone = head;
            hostile.footBone = foot;
            hostile.tossMask = 1 << Obstacle;
            go.AddComponent<AIDead>().ragdoll = RagdollOf("ArcherRagdoll", "archer");
            go.AddComponent<AIObject>().state = AIState.asleep;
            go.AddComponent<AIGetSurfaceTag>();

            ClipEvents events = go.AddComponent<ClipEvents>();
            events.Add("shoot", 0.6f, "Shoot");
            foreach (string attack in new[] { "attack1", "attack2" })
                events.Add(attack, 0.1f, "PlayAttackSound").Add(attack, 0.4f, "SetLethal").Add(attack, 0.6f, "RemoveLethal");
            events.Add("die", 0f, "PlayDeathSound");
            return go;
        });
    }

    static readonly Dictionary<string, float> minigunClips = new Dictionary<string, float>
    {
        { "idle", 2f }, { "walk", 1.4f }, { "run", 1f }, { "shoot", 1f }, { "gethit1", 0.5f }, { "gethit2", 0.5f }, { "die", 1.5f },
    };

    /// <summary>
    /// The minigun samurai: walks to fifteen paces, spins up its gun and sweeps a burst up the hero,
    /// one ray a shot; it is not tossed.
    /// </summary>
    public static GameObject MinigunSamurai()
    {
        return Cached("MinigunSamurai", () =>
        {
            Transform head, foot;
            GameObject go = Soldier("MinigunSamurai", Scoring.EnemyType.samuraiMinigun, 100, minigunClips, out head, out foot);
            Sounds(go, "samurai_attack", "samurai_hurt1", "samurai_death");

            GameObject gun = Build.Object("Minigun", null, go.transform);
            gun.transform.localPosition = new Vector3(0.4f, 1.1f, 0.6f);
            Minigun minigun = gun.AddComponent<Minigun>();
            minigun.barrel = Bone(gun, "Barrel", new Vector3(0f, 0f, 0.5f));
            minigun.muzzle = Bone(gun, "Muzzle", new Vector3(0f, 0f, 1f));
            minigun.origin = minigun.muzzle;
            GameObject flash = Bone(minigun.muzzle.gameObject, "MuzzleFlash", Vector3.zero).gameObject;
            flash.AddComponent<MeshFilter>().sharedMesh = new Mesh { name = "muzzle_flash" };
            minigun.muzzleFlash = flash.AddComponent<MeshRenderer>();
            minigun.muzzleFlash.sharedMaterial = new Material(Shader.Find("Particles/Additive")) { name = "muzzle_flash" };
            minigun.muzzleFlashLight = flash.AddComponent<Light>();
            minigun.smokeEmitters = new[] { Bone(minigun.muzzle.gameObject, "Smoke", Vector3.zero).gameObject.AddComponent<ParticleEmitter>() };
            minigun.shotQuad = GunTrail();
            minigun.rateOfFire = 5f;
            minigun.fireSoundID = "minigun_fire";
            minigun.spinUpSoundID = "minigun_spinup";
            minigun.spinSoundID = "minigun_spin";
            minigun.spinDownSoundID = "minigun_spindown";
            // The rays pass the characters' movement boxes, triggers and bodies to reach the hit boxes.
            minigun.ignoreLayers = (1 << Player) | (1 << Enemy) | (1 << PlayerWallsOnly) | (1 << Trigger) | (1 << Ragdoll) | (1 << TextGeneratorLayer);
            Impacts(gun, "bullet_impact1", "bullet_impact2");

            AIHostileMinigun hostile = go.AddComponent<AIHostileMinigun>();
            hostile.minigun = minigun;
            hostile.attackDuration = 3f;
            go.AddComponent<AIDead>().ragdoll = RagdollOf("MinigunSamuraiRagdoll", "samurai_minigun");
            go.AddComponent<AIObject>().state = AIState.asleep;
            go.AddComponent<AIGetSurfaceTag>();
            go.AddComponent<ClipEvents>().Add("die", 0f, "PlayDeathSound");
            return go;
        });
    }

    static readonly Dictionary<string, float> robotClips = new Dictionary<string, float>
    {
        { "idle", 2f }, { "walk", 1.2f }, { "run", 0.8f }, { "shoot", 0.8f }, { "attack1", 1f }, { "attack2", 1f },
        { "gethit1", 0.5f }, { "gethit2", 0.5f }, { "get hit1", 0.5f }, { "fallup", 0.8f }, { "falldown", 0.7f }, { "standup", 1f },
    };

    /// <summary>
    /// The robot: aims its rifle at the hero's chest and fires a few shots an attack, strikes when
    /// close, and when it dies sparks for a second and bursts into parts (a ragdoll when it dies
    /// at once).
    /// </summary>
    public static GameObject Robot()
    {
        return Cached("Robot", () =>
        {
            Transform head, foot;
            GameObject go = Soldier("Robot", Scoring.EnemyType.samuraiKatana, 90, robotClips, out head, out foot);
            HitBox(go, "FistCollider", CharacterAttackState.ColliderType.weapon, new Vector3(0f, 1f, 1.2f), new Vector3(0.8f, 1f, 1.4f));
            Sounds(go, "robot_attack", "robot_hurt", "airstrikeexplosion1");

            GameObject gun = Build.Object("Rifle", null, go.transform);
            gun.transform.localPosition = new Vector3(0.3f, 1.3f, 0.4f);
            Rifle rifle = gun.AddComponent<Rifle>();
            rifle.projectileOrigin = Bone(gun, "Muzzle", new Vector3(0f, 0f, 0.8f));
            rifle.projectilePrefab = RifleShot();
            rifle.shootSoundIDs = new[] { "rifle_shot" };
            rifle.root = go;
            GameObject flash = Bone(rifle.projectileOrigin.gameObject, "MuzzleFlash", Vector3.zero).gameObject;
            flash.AddComponent<MeshFilter>().sharedMesh = new Mesh { name = "muzzle_flash" };
            rifle.muzzleFlash = flash.AddComponent<MeshRenderer>();
            rifle.muzzleFlash.sharedMaterial = new Material(Shader.Find("Particles/Additive")) { name = "muzzle_flash" };
            rifle.muzzleLight = flash.AddComponent<Light>();

            AIHostileRobot hostile = go.AddComponent<AIHostileRobot>();
            hostile.shootingRange = 10f;
            hostile.relocationDistanceThreshold = 6f;
            hostile.shotInterval = 0.5f;
            hostile.headBone = head;
            hostile.footBone = foot;
            hostile.tossMask = 1 << Obstacle;
            AIDeadRobot dead = go.AddComponent<AIDeadRobot>();
            dead.spawnBone = Bone(go, "Bip01 Spine", new Vector3(0f, 1.2f, 0f));
            dead.electric = Effect("RobotSparks");
            dead.explode = Effect("RobotBurst");
            dead.explodeRobotModel = RobotWreck();
            dead.ragdoll = RobotRagdoll();
            go.AddComponent<AIObject>().state = AIState.asleep;
            go.AddComponent<AIGetSurfaceTag>();

            ClipEvents events = go.AddComponent<ClipEvents>();
            events.Add("shoot", 0.5f, "Shoot");
            foreach (string attack in new[] { "attack1", "attack2" })
                events.Add(attack, 0.1f, "PlayAttackSound").Add(attack, 0.4f, "SetLethal").Add(attack, 0.6f, "RemoveLethal");
            return go;
        });
    }

    /// <summary>
    /// What every foot soldier shares: model, body box, stats, animation,
    /// navigation, eyes, the asleep and idle states, the head link the weapon throw aims at.
    /// </summary>
    static GameObject Soldier(string name, Scoring.EnemyType type, int health, Dictionary<string, float> clips, out Transform head, out Transform foot)
    {
        GameObject go = Build.Object(name, "Enemy");
        go.layer = Enemy;
        Clips(go, clips, soldierLoops);
        string model = name.ToLowerInvariant();
        go.AddComponent<MeshFilter>().sharedMesh = new Mesh { name = model };
        MeshRenderer renderer = go.AddComponent<MeshRenderer>();
        renderer.sharedMaterial = new Material(Shader.Find("Diffuse")) { name = model };
        HitBox(go, "BodyCollider", CharacterAttackState.ColliderType.body, new Vector3(0f, 1f, 0f), new Vector3(1f, 2f, 1f));
        head = Bone(go, "Bip01 Head", new Vector3(0f, 1.8f, 0f));
        foot = Bone(go, "Bip01 L Foot", new Vector3(0f, 0.1f, 0f));
        go.AddComponent<HeadLink>().head = head;

        go.AddComponent<Character>();
        CharacterStats stats = go.AddComponent<CharacterStats>();
        stats.type = type;
        stats.maxHealth = health;
        stats.characterRenderer = renderer;
        stats.flashColor = Color.white;
        go.AddComponent<CharacterAttackState>().rageModifier = 2f;
        CharacterMovementAnimation movement = go.AddComponent<CharacterMovementAnimation>();
        movement.idleAnimation = "idle";
        movement.walkAnimation = "walk";
        movement.runAnimation = "run";
        go.AddComponent<AnimationProperties>().defaultFadeInTime = 0.2f;

        AINavigation navigation = go.AddComponent<AINavigation>();
        navigation.surfaceLayers = 1 << Surface;
        navigation.baseSpeed = 5f;
        go.AddComponent<AIMovement>();
        go.AddComponent<AIEyes>().sightBlockers = 1 << Obstacle;
        go.AddComponent<AIAsleep>();
        go.AddComponent<AIIdle>();
        return go;
    }

    static CharacterSounds Sounds(GameObject go, string attack, string hurt, string death)
    {
        CharacterSounds sounds = go.AddComponent<CharacterSounds>();
        sounds.attackSounds = new List<string> { attack };
        sounds.hurtSounds = new List<string> { hurt };
        sounds.deathSounds = new List<string> { death };
        sounds.impactSounds = new List<string> { "impact_flesh" };
        sounds.blockSounds = new List<string> { "block_metal" };
        return sounds;
    }

    static GameObject RagdollOf(string name, string model)
    {
        return Cached(name, () => RagdollModel(name, model));
    }

    static GameObject RagdollModel(string name, string model)
    {
        GameObject go = Build.Object(name, "Ragdoll");
        go.layer = Ragdoll;
        go.AddComponent<MeshFilter>().sharedMesh = new Mesh { name = model + "_ragdoll" };
        go.AddComponent<MeshRenderer>().sharedMaterial = new Material(Shader.Find("Diffuse")) { name = model };
        Bone(go, "Bip01 Head", new Vector3(0f, 1.8f, 0f));
        Bone(go, "Bip01 L Foot", new Vector3(0f, 0.1f, 0f));
        return go;
    }

    /// <summary>The robot's body when it dies at once, with the parts it would burst into.</summary>
    static GameObject RobotRagdoll()
    {
        return Cached("RobotRagdoll", () =>
        {
            GameObject go = RagdollModel("RobotRagdoll", "robot");
            RobotRagdollExplode parts = go.AddComponent<RobotRagdollExplode>();
            parts.electric = Effect("RobotSparks");
            parts.explode = Effect("RobotBurst");
            parts.explodeRobotModel = RobotWreck();
            parts.spawnBone = go.transform.Find("Bip01 Head");
            return go;
        });
    }

    /// <summary>The robot's parts, thrown apart when it bursts and faded out once they lie still.</summary>
    static GameObject RobotWreck()
    {
        return Cached("RobotWreck", () =>
        {
            GameObject go = Build.Object("RobotWreck");
            Vector3[] places = { new Vector3(0f, 1.8f, 0f), new Vector3(0f, 1.2f, 0f), new Vector3(-0.4f, 1.2f, 0f), new Vector3(0.4f, 1.2f, 0f), new Vector3(0f, 0.5f, 0f) };
            for (int i = 0; i < places.Length; i++)
            {
                GameObject part = Build.Object("Part" + i, null, go.transform);
                part.transform.localPosition = places[i];
                part.layer = Ragdoll;
                part.AddComponent<MeshFilter>().sharedMesh = new Mesh { name = "robot_part" + i, bounds = new Bounds(Vector3.zero, new Vector3(0.4f, 0.4f, 0.4f)) };
                part.AddComponent<MeshRenderer>().sharedMaterial = new Material(Shader.Find("Diffuse")) { name = "robot" };
                part.AddComponent<BoxCollider>().size = new Vector3(0.4f, 0.4f, 0.4f);
                part.AddComponent<Rigidbody>();
            }
            BreakStuff parts = go.AddComponent<BreakStuff>();
            parts.fadeMaterial = new Material(Shader.Find("Transparent/Diffuse")) { name = "robot_fade" };
            parts.keepCollidersOf = new List<GameObject>();
            parts.keepRigidBodiesOf = new List<GameObject>();
            return go;
        });
    }

    // ---- what they fire ----

    /// <summary>Impact sounds and dust by the surface a shot strikes (stone first, the fallback).</summary>
    static void Impacts(GameObject go, params string[] sounds)
    {
        BulletImpactEnvironment impacts = go.AddComponent<BulletImpactEnvironment>();
        impacts.impactSets = new List<ImpactSet>
        {
            new ImpactSet { surfaceTag = "Floor_Stone", impactPrefab = Effect("ImpactDust"), soundIDs = new List<string>(sounds) },
            new ImpactSet { surfaceTag = "Player", impactPrefab = Effect("ImpactBlood"), soundIDs = new List<string> { "impact_flesh" } },
        };
    }

    /// <summary>A capsule projectile along its forward axis, with its guard against passing through thin walls.</summary>
    static GameObject Projectile(string name, float length, bool gravity)
    {
        GameObject go = Build.Object(name);
        go.AddComponent<MeshFilter>().sharedMesh = new Mesh { name = name.ToLowerInvariant() };
        go.AddComponent<MeshRenderer>().sharedMaterial = new Material(Shader.Find("Transparent/Diffuse")) { name = name.ToLowerInvariant() };
        Rigidbody body = go.AddComponent<Rigidbody>();
        body.useGravity = gravity;
        CapsuleCollider capsule = go.AddComponent<CapsuleCollider>();
        capsule.direction = 2;
        capsule.radius = 0.05f;
        capsule.height = length;
        // Only what stops a shot: the characters' movement boxes, the ground and walls.
        go.AddComponent<BulletControl>().layerMask = (1 << Player) | (1 << Surface) | (1 << Obstacle);
        GameObject trail = Build.Object("Trail", null, go.transform);
        trail.AddComponent<ParticleEmitter>();
        trail.AddComponent<ParticleRenderer>();
        return go;
    }

    /// <summary>The arrow the longbow and the arrow spawners loose: it sticks where it hits and harms a character.</summary>
    public static GameObject Arrow()
    {
        return Cached("Arrow", () =>
        {
            GameObject go = Projectile("Arrow", 0.8f, true);
            go.AddComponent<Arrow>().damagePoints = 10f;
            Impacts(Build.Object("Impacts", null, go.transform), "arrow_impact1", "arrow_impact2");
            Build.Object("FlySound", null, go.transform).AddComponent<ArrowSound>().flySoundIDs = new[] { "arrow_fly1", "arrow_fly2" };
            return go;
        });
    }

    /// <summary>The robot's shot: a straight bolt with a trail that harms what it strikes.</summary>
    static GameObject RifleShot()
    {
        return Cached("RifleShot", () =>
        {
            GameObject go = Projectile("RifleShot", 0.5f, false);
            // The bolt finds what it strikes by its BulletControl ray alone, so its capsule is a
            // trigger that nothing stands on.
            go.GetComponent<CapsuleCollider>().isTrigger = true;
            go.AddComponent<RifleShot>();
            Impacts(Build.Object("Impacts", null, go.transform), "laser_impact");
            WeaponTrailRenderer trail = Build.Object("Streak", null, go.transform).AddComponent<WeaponTrailRenderer>();
            trail.pointA = Bone(trail.gameObject, "StreakA", new Vector3(0f, 0.05f, 0f));
            trail.pointB = Bone(trail.gameObject, "StreakB", new Vector3(0f, -0.05f, 0f));
            trail.material = new Material(Shader.Find("Particles/Additive")) { name = "rifle_streak" };
            trail.length = 6;
            trail.fadeTime = 0.2f;
            return go;
        });
    }

    /// <summary>The line a minigun shot draws from the muzzle to where it struck.</summary>
    static GameObject GunTrail()
    {
        return Cached("GunTrail", () =>
        {
            GameObject go = Build.Object("GunTrail");
            go.AddComponent<LineRenderer>().sharedMaterial = new Material(Shader.Find("Particles/Additive")) { name = "gun_trail" };
            go.AddComponent<MachineGunTrail>();
            return go;
        });
    }

    /// <summary>A blast: harms the enemies near it, breaks crates, sets off barrels and shakes the camera.</summary>
    public static GameObject Explosion()
    {
        return Cached("Explosion", () =>
        {
            GameObject go = Build.Object("Explosion");
            Explosion blast = go.AddComponent<Explosion>();
            blast.moveType = Scoring.MoveType.explosion;
            // One child: the blast removes itself once no more than one is left.
            GameObject fire = Build.Object("Fire", null, go.transform);
            fire.AddComponent<ParticleEmitter>();
            fire.AddComponent<ParticleAnimator>().autodestruct = true;
            fire.AddComponent<ParticleRenderer>();
            return go;
        });
    }

    /// <summary>A lobbed fireball that harms the character it lands on and bursts.</summary>
    public static GameObject Fireball()
    {
        return Cached("Fireball", () =>
        {
            GameObject go = Build.Object("Fireball");
            go.AddComponent<MeshFilter>().sharedMesh = new Mesh { name = "fireball" };
            go.AddComponent<MeshRenderer>().sharedMaterial = new Material(Shader.Find("Particles/Additive")) { name = "fireball" };
            go.AddComponent<SphereCollider>().radius = 0.5f;
            go.AddComponent<Rigidbody>();
            Fireball ball = go.AddComponent<Fireball>();
            ball.flySoundIDs = new[] { "fireball_fly" };
            ball.explosionPrefab = Explosion();
            Build.Object("Flames", null, go.transform).AddComponent<ParticleEmitter>();
            return go;
        });
    }

    // ---- the hero's thrown weapon and shockwave ----

    /// <summary>
    /// The hero's weapons for the special moves that call for them: every hero can spawn the
    /// shockwave and throw the weapon; rocket's first special sends the shockwave out and blondie's
    /// second throws her weapon at the target (their clips' events); amber's second goes on in a
    /// follow-up clip whose event calls in the air strike.
    /// </summary>
    static void PlayerWeapons(string key, PlayerControl control, ClipEvents events)
    {
        control.shockWavePrefab = ShockWave();
        control.throwPrefab = WeaponThrow();
        if (key == "rocket") events.Add("special1", 0.4f, "SpawnShockWave");
        if (key == "blondie") events.Add("special2", 0.3f, "TossWeapons");
        if (key == "amber")
        {
            const string followUp = "special2_followup";
            Animation animation = control.GetComponent<Animation>();
            animation.AddClip(new AnimationClip { name = followUp, length = 1f, wrapMode = WrapMode.ClampForever }, followUp);
            animation[followUp].layer = 1;
            control.specialMoves[1].followUp = followUp;
            control.followUpPrefab = AirStrike();
            events.Add(followUp, 0.2f, "StartFollowUpPrefab");
        }
    }

    /// <summary>The ring a special move sends along the ground: it harms every enemy within eight paces.</summary>
    public static GameObject ShockWave()
    {
        return Cached("ShockWaveAttack", () =>
        {
            GameObject go = Build.Object("ShockWave");
            go.AddComponent<ParticleEmitter>();
            go.AddComponent<ParticleAnimator>().autodestruct = true;
            go.AddComponent<ParticleRenderer>();
            go.AddComponent<ShockwaveAttack>();
            return go;
        });
    }

    /// <summary>
    /// The thrown weapon: it flies a curve to the target's head with the camera riding behind it,
    /// and stops at the first wall it meets (on the layer that meets walls only).
    /// </summary>
    public static GameObject WeaponThrow()
    {
        return Cached("WeaponThrow", () =>
        {
            GameObject go = Build.Object("WeaponThrow");
            go.layer = PlayerWallsOnly;
            BoxCollider box = go.AddComponent<BoxCollider>();
            box.isTrigger = true;
            box.size = new Vector3(0.4f, 0.4f, 0.4f);
            go.AddComponent<Rigidbody>().isKinematic = true;
            GameObject blade = Build.Object("Blade", null, go.transform);
            blade.AddComponent<MeshFilter>().sharedMesh = new Mesh { name = "thrown_weapon" };
            MeshRenderer renderer = blade.AddComponent<MeshRenderer>();
            renderer.sharedMaterial = new Material(Shader.Find("Diffuse")) { name = "thrown_weapon" };
            WeaponTrailRenderer trail = blade.AddComponent<WeaponTrailRenderer>();
            trail.pointA = Bone(blade, "TrailA", new Vector3(0f, 0f, -0.3f));
            trail.pointB = Bone(blade, "TrailB", new Vector3(0f, 0f, 0.3f));
            trail.material = new Material(Shader.Find("Particles/Additive")) { name = "throw_trail" };
            CameraCharacterAnimated follow = go.AddComponent<CameraCharacterAnimated>();
            follow.cameraNode = Bone(go, "CameraNode", new Vector3(0f, 1.5f, -4f));
            follow.targetNode = blade.transform;
            ThrowScript script = go.AddComponent<ThrowScript>();
            script.speed = 30f;
            script.weaponRenderers = new List<Renderer> { renderer };
            script.hitPrefab = Effect("ThrowHit");
            script.switchTo = follow;
            return go;
        });
    }

    // ---- hazards placed in a level ----

    /// <summary>
    /// A thing a blow breaks: the box a blow must reach, and a solid body with a mesh and material
    /// of the given name. The body stays on the default layer: on the walls' layer the hero's wall
    /// test would cut short the swing meant to break it.
    /// </summary>
    static GameObject Breakable(string name, Vector3 at, string tag, Bounds reach, Bounds solid, string mesh)
    {
        GameObject go = Build.Object(name, at, tag);
        BoxCollider trigger = go.AddComponent<BoxCollider>();
        trigger.isTrigger = true;
        trigger.center = reach.center;
        trigger.size = reach.size;
        GameObject body = Bone(go, "Body", Vector3.zero).gameObject;
        BoxCollider box = body.AddComponent<BoxCollider>();
        box.center = solid.center;
        box.size = solid.size;
        body.AddComponent<MeshFilter>().sharedMesh = new Mesh { name = mesh };
        body.AddComponent<MeshRenderer>().sharedMaterial = new Material(Shader.Find("Diffuse")) { name = mesh };
        return go;
    }

    /// <summary>
    /// A barrel of powder: a lethal blow inside its reach, an arrow or a shot lights the fuse; after
    /// it the barrel blows up (the blast sets off barrels near it at once).
    /// </summary>
    public static ExplodingBarrel Barrel(Vector3 at)
    {
        GameObject go = Breakable("ExplodingBarrel", at, "Explodable", new Bounds(new Vector3(0f, 0.75f, 0f), new Vector3(2.2f, 1.5f, 2.2f)),
            new Bounds(new Vector3(0f, 0.6f, 0f), new Vector3(0.9f, 1.2f, 0.9f)), "barrel");
        GameObject center = Bone(go, "Center", new Vector3(0f, 0.6f, 0f)).gameObject;
        GameObject spark = Bone(go, "Spark", new Vector3(0f, 1.25f, 0f)).gameObject;
        spark.AddComponent<ParticleEmitter>();
        spark.AddComponent<ParticleRenderer>();

        ExplodingBarrel barrel = go.AddComponent<ExplodingBarrel>();
        barrel.center = center;
        barrel.spark = spark;
        barrel.explosionPrefab = Explosion();
        barrel.effectPrefab = Effect("BarrelIgnite");
        barrel.breakSounds = new[] { "barrel_ignite" };
        barrel.fuseSizzleSound = "fuse_sizzle";
        return barrel;
    }

    /// <summary>A crate the hero smashes: its pieces fly apart and it leaves a cherry.</summary>
    public static DestructableObject Crate(Vector3 at)
    {
        GameObject go = Breakable("Crate", at, "Destructable", new Bounds(new Vector3(0f, 0.6f, 0f), new Vector3(2f, 1.2f, 2f)),
            new Bounds(new Vector3(0f, 0.5f, 0f), Vector3.one), "crate");

        DestructableObject crate = go.AddComponent<DestructableObject>();
        crate.brokenPrefab = BrokenCrate();
        crate.effectPrefab = Effect("CrateDust");
        crate.breakSounds = new[] { "crate_break1", "crate_break2" };
        crate.onlyPlayerCanDestroy = true;
        go.AddComponent<SpawnPickupOnDestroy>().pickupPrefabs = new List<GameObject> { CherryPickup() };
        return crate;
    }

    static GameObject BrokenCrate()
    {
        return Cached("BrokenCrate", () =>
        {
            GameObject go = Build.Object("BrokenCrate");
            for (int i = 0; i < 4; i++)
            {
                GameObject board = Build.Object("Board" + i, null, go.transform);
                board.transform.localPosition = new Vector3(i % 2 == 0 ? -0.3f : 0.3f, 0.25f + 0.5f * (i / 2), 0f);
                board.layer = Ragdoll;
                board.AddComponent<MeshFilter>().sharedMesh = new Mesh { name = "crate_board", bounds = new Bounds(Vector3.zero, new Vector3(0.5f, 0.1f, 1f)) };
                board.AddComponent<MeshRenderer>().sharedMaterial = new Material(Shader.Find("Diffuse")) { name = "crate" };
                board.AddComponent<BoxCollider>().size = new Vector3(0.5f, 0.1f, 1f);
                board.AddComponent<Rigidbody>();
            }
            BreakStuff pieces = go.AddComponent<BreakStuff>();
            pieces.fadeMaterial = new Material(Shader.Find("Transparent/Diffuse")) { name = "crate_fade" };
            pieces.keepCollidersOf = new List<GameObject>();
            pieces.keepRigidBodiesOf = new List<GameObject>();
            return go;
        });
    }

    static GameObject CherryPickup()
    {
        return Cached("CherryPickup", () => Pickup(PickupItem.Type.cherry, Vector3.zero));
    }

    /// <summary>
    /// A portcullis in a gateway: it hangs raised and hidden, drops (and bounces) when activated,
    /// and is hoisted again when deactivated.
    /// </summary>
    public static Portcullis Portcullis(Vector3 at, float width)
    {
        GameObject go = Build.Object("Portcullis", at);
        go.layer = Obstacle;
        BoxCollider box = go.AddComponent<BoxCollider>();
        box.center = new Vector3(0f, 3f, 0f);
        box.size = new Vector3(width, 6f, 0.5f);
        go.AddComponent<Obstacle>();
        GameObject gate = Bone(go, "Gate", Vector3.zero).gameObject;
        gate.AddComponent<MeshFilter>().sharedMesh = new Mesh { name = "portcullis", bounds = new Bounds(new Vector3(0f, 3f, 0f), new Vector3(width, 6f, 0.3f)) };
        gate.AddComponent<MeshRenderer>().sharedMaterial = new Material(Shader.Find("Diffuse")) { name = "portcullis" };
        Portcullis portcullis = go.AddComponent<Portcullis>();
        portcullis.graphic = gate;
        portcullis.collider = box;
        portcullis.closeSound = "portcullis_close";
        portcullis.openSound = "portcullis_open";
        return portcullis;
    }

    /// <summary>A row of fires across a passage: burning, they bar it and light it; put out, it can be walked.</summary>
    public static FireObstacle FireWall(Vector3 at, int fires, Vector3 step)
    {
        GameObject go = Build.Object("FireWall", at);
        for (int i = 0; i < fires; i++)
        {
            GameObject fire = Bone(go, "Fire" + i, step * i).gameObject;
            fire.layer = Obstacle;
            fire.AddComponent<ParticleEmitter>().emit = false;
            fire.AddComponent<ParticleRenderer>();
            CapsuleCollider flames = fire.AddComponent<CapsuleCollider>();
            flames.isTrigger = true;
            flames.center = new Vector3(0f, 1f, 0f);
            flames.radius = step.magnitude * 0.5f + 0.1f;
            flames.height = 2f;
            fire.AddComponent<Obstacle>();
            Light light = Bone(fire, "Light", new Vector3(0f, 1.5f, 0f)).gameObject.AddComponent<Light>();
            light.intensity = 0f;
            FireFlicker flicker = fire.AddComponent<FireFlicker>();
            flicker.fireLight = light;
            flicker.intensityFactor = 0f;
            flicker.fireSound = "firecrackle";
        }
        return go.AddComponent<FireObstacle>();
    }
}
