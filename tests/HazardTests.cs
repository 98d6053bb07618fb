/*
 * Tests the default level's fixed hazards (barrels, fire wall, arrow trap, portcullis, catapult
 * and crates) and the heroes' special moves. InLevelTest holds the shared setup. StartLevel boots
 * to the main menu, sets the level and hero statics that the level load reads, waits for the hero
 * and for the end of the intro, and keeps the hero and his stats in fields. Place, Spawn and All
 * then move the hero, add enemies and find live objects. HitLog, added to a character, stores
 * every blow passed to its Hit method, so a test can check each blow's type and damage.
 */
using System.Linq;
using UnityEngine;
using Xunit;

/// <summary>
/// The default level as the host builds it, entered with a chosen hero, for the tests of what
/// stands in it and what fights in it.
/// </summary>
public abstract class InLevelTest : ScreenTest
{
    /// <summary>
    /// StartLevel sets these fields, so Place and any test that reads the hero need StartLevel to
    /// have run first.
    /// </summary>
    protected GameObject player;
    protected CharacterStats stats;

    /// <summary>Boots, loads the level with this hero, skips the intro; the waves are stopped unless asked for.</summary>
    protected void StartLevel(int character, bool waves = false)
    {
        BootInto("facebook=1&language=us", "_Menu_Main");
        // LevelLoading's statics are set before the load so that the scene picks up level 0 and
        // the chosen hero.
        LevelLoading.levelInfo = Prefabs.Levels()[0];
        LevelLoading.playerPrefab = Prefabs.Characters()[character];
        Application.LoadLevel(Scenes.FeudalJapan);
        Until(() => Application.loadedLevelName == Scenes.FeudalJapan);
        Until(() => GameObject.FindWithTag("Player") != null);
        player = GameObject.FindWithTag("Player");
        stats = player.GetComponent<CharacterStats>();
        PlayerControl control = player.GetComponent<PlayerControl>();
        // The wave manager is disabled unless waves are asked for, which keeps waves from spawning
        // enemies into tests that place their own.
        GameObject.FindWithTag("WaveManager").GetComponent<WaveManager>().enabled = waves;
        // The intro holds movement off. Waiting for that before pressing space makes the key press
        // land inside the intro, and the last wait returns only once the hero can move.
        Until(() => !control.allowMovement);
        Engine.Key("space");
        Until(() => control.allowMovement);
    }

    /// <summary>Puts the hero somewhere, facing a direction.</summary>
    protected void Place(Vector3 at, Vector3 facing)
    {
        player.transform.position = at;
        // Position and facing are written straight to the transform, without going through the
        // hero's movement.
        player.transform.forward = facing;
    }

    protected static GameObject Spawn(GameObject prefab, Vector3 at, Vector3 facing)
    {
        // LookRotation turns the spawned object so that its forward points along facing.
        return (GameObject)Object.Instantiate(prefab, at, Quaternion.LookRotation(facing));
    }

    /// <summary>
    /// Returns every loaded object of type T; tests use it both to find hazards and to wait for
    /// spawned objects to appear or vanish.
    /// </summary>
    protected static T[] All<T>() where T : Object { return (T[])Object.FindObjectsOfType(typeof(T)); }
}

/// <summary>What stands in the level, and the hero's own shockwave, thrown weapon and air strike.</summary>
public class HazardTests : InLevelTest
{
    [Fact]
    public void ALethalBlowLightsABarrelWhoseBlastKillsASamuraiNearAndSetsOffTheOtherBarrel()
    {
        StartLevel(0);
        // Sorting by x gives a fixed order: index 1 is the barrel the hero's blow lights, and
        // index 0 is the one its blast must set off.
        ExplodingBarrel[] barrels = All<ExplodingBarrel>().OrderBy(b => b.transform.position.x).ToArray();
        Assert.Equal(2, barrels.Length);
        CharacterStats samurai = Spawn(Prefabs.NaginataSamurai(), new Vector3(-15f, 0f, 17f), Vector3.back).GetComponent<CharacterStats>();
        ParticleEmitter spark = barrels[1].spark.GetComponent<ParticleEmitter>();
        Frames(2);
        Assert.False(spark.emit);

        Place(new Vector3(-12f, 0f, 12f), Vector3.forward);
        Frames(2);
        // The hero's attack from this spot is the blow that lights the barrel's spark.
        Tap("Attack");
        Until(() => spark.emit);
        float lit = Time.time;
        Until(() => !barrels[1]);
        // The fuse must run between 3 and 3.3 seconds, measured from the spark to the barrel's
        // destruction.
        Assert.InRange(Time.time - lit, 3f, 3.3f);
        // Thirty frames give the blast time to reach the samurai and the other barrel.
        Frames(30);
        Assert.False(barrels[0]);
        Assert.True(samurai.health <= 0);
        // The hero must still have full health afterwards, so the blast is expected to miss him at
        // this distance.
        Assert.Equal(100, stats.health);
    }

    [Fact]
    public void TheFireWallBarsTheAlleyFromTheStartAndGoesOutWhenTheFirstWaveIsBeaten()
    {
        StartLevel(0, true);
        FireObstacle fire = All<FireObstacle>().Single();
        // After 70 frames the wall's emitters must be on and its flicker at full strength.
        Frames(70);
        Assert.All(fire.GetComponentsInChildren<ParticleEmitter>(), e => Assert.True(e.emit));
        Assert.All(fire.GetComponentsInChildren<FireFlicker>(), f => Assert.Equal(1f, f.intensityFactor));
        Place(new Vector3(12f, 0f, 4f), Vector3.right);
        // Walking right from x 12 into the fire, the hero must stop between x 13 and 14.2.
        Engine.SetAxis("Horizontal", 1f);
        Frames(60);
        Assert.InRange(player.transform.position.x, 13f, 14.2f);
        // Nor can he go round it: the alley's wall stops him short of the trap.
        Place(new Vector3(12f, 0f, -4f), Vector3.right);
        Frames(60);
        Engine.SetAxis("Vertical", 1f);
        Frames(60);
        // He must end against the alley's wall, between x 19 and 19.5 and at about z -2.5.
        Assert.InRange(player.transform.position.x, 19f, 19.5f);
        Assert.InRange(player.transform.position.z, -2.6f, -2.4f);
        // The axes are cleared so that the hero stands still while the first wave is fought.
        Engine.SetAxis("Vertical", 0f);
        Engine.SetAxis("Horizontal", 0f);
        Place(new Vector3(12f, 0f, 4f), Vector3.right);

        WaveManager waves = GameObject.FindWithTag("WaveManager").GetComponent<WaveManager>();
        Until(() => All<AIObject>().Length == 2);
        Frames(2);
        foreach (AIObject samurai in All<AIObject>()) samurai.GetComponent<CharacterStats>().Kill(Scoring.MoveType.melee);
        // Wave 0 reaching WaitingToRestart is the state this test takes as the wave being beaten.
        Until(() => waves[0].state == Wave.State.WaitingToRestart);
        Frames(70);
        Assert.All(fire.GetComponentsInChildren<ParticleEmitter>(), e => Assert.False(e.emit));
        Assert.All(fire.GetComponentsInChildren<FireFlicker>(), f => Assert.Equal(0f, f.intensityFactor));
        Engine.SetAxis("Horizontal", 1f);
        // With the fire out, the same push must now carry him past x 16.
        Until(() => player.transform.position.x > 16f);
        Engine.SetAxis("Horizontal", 0f);
    }

    [Fact]
    public void TheArrowTrapLoosesAVolleyWhenTheHeroWalksIntoTheAlleyAndItsArrowsHarmHim()
    {
        StartLevel(0);
        Place(new Vector3(17.5f, 0f, 4f), Vector3.right);
        // Standing at x 17.5 in the alley sets the trap off; the test waits for arrows to appear,
        // then for a hit.
        Until(() => All<Arrow>().Length > 0);
        Until(() => stats.health < 100);
        // Each arrow is expected to take 10, so the health lost is a multiple of 10 even when
        // several arrows land.
        Assert.Equal(0, (100 - stats.health) % 10);
        // Arrows that miss stick where they land and fade away.
        Until(() => All<Arrow>().Length == 0);
    }

    [Fact]
    public void ThePortcullisSlamsDownWhenTheHeroReachesTheBackGateAndIsHoistedWhenDeactivated()
    {
        StartLevel(0);
        Portcullis gate = All<Portcullis>().Single();
        Transform bars = gate.graphic.transform;
        Frames(2);
        // At rest the bars hang at height 14, hidden, and the collider is a trigger so the gateway
        // can be passed.
        Assert.Equal(14f, bars.position.y);
        Assert.False(gate.graphic.GetComponent<Renderer>().enabled);
        Assert.True(gate.collider.isTrigger);

        // The hero reaching z 33 is what drops the gate.
        Place(new Vector3(0f, 0f, 33f), Vector3.forward);
        Until(() => gate.graphic.GetComponent<Renderer>().enabled);
        Assert.False(gate.collider.isTrigger);
        float bottom = 14f;
        bool bounced = false;
        // Over 240 frames the lowest height is tracked, and any frame more than 1e-4 above that
        // minimum counts as a bounce; the bars must end at exactly 0.
        for (int i = 0; i < 240; i++)
        {
            Frames(1);
            bounced |= bars.position.y > bottom + 1e-4f;
            bottom = Mathf.Min(bottom, bars.position.y);
        }
        Assert.True(bounced);
        Assert.Equal(0f, bars.position.y);
        // Down, it bars the gateway, and the walls beside it keep the hero on the yard's mesh.
        Engine.SetAxis("Vertical", 1f);
        Frames(30);
        // Pushing forward, he must stop between z 34.4 and 34.5, against the lowered bars.
        Assert.InRange(player.transform.position.z, 34.4f, 34.5f);
        Engine.SetAxis("Horizontal", 1f);
        Frames(240);
        Engine.SetAxis("Vertical", 0f);
        Engine.SetAxis("Horizontal", 0f);
        Assert.True(player.GetComponent<Player>().isReachable);
        // After 240 frames of pushing forward and right, he must end within 0.01 of the corner at
        // x 19.5, z 34.5 and still be reachable.
        Assert.True((player.transform.position - new Vector3(19.5f, 0f, 34.5f)).magnitude < 0.01f);

        // The last wave's end deactivates it: after a second it is hoisted, passable above 3 units.
        gate.Deactivate();
        // 90 frames after Deactivate the bars must be partly raised, between 0.1 and 3, and the
        // collider must still block.
        Frames(90);
        Assert.InRange(bars.position.y, 0.1f, 3f);
        Assert.False(gate.collider.isTrigger);
        // Once fully hoisted, the renderer is off, the bars are back at 14 to three decimals, and
        // the collider is a trigger again.
        Until(() => !gate.graphic.GetComponent<Renderer>().enabled);
        Assert.Equal(14f, bars.position.y, 3);
        Assert.True(gate.collider.isTrigger);

        // Deactivated while it still drops, it is hoisted again all the same.
        gate.Activate();
        // 30 frames after Activate the bars are still falling when Deactivate comes.
        Frames(30);
        gate.Deactivate();
        Until(() => !gate.graphic.GetComponent<Renderer>().enabled);
        Assert.Equal(14f, bars.position.y, 3);
        Assert.True(gate.collider.isTrigger);
    }

    [Fact]
    public void AnAttackIntoTheLeftWallIsCutShortByTheWallTestAndOneInTheOpenRunsItsLength()
    {
        StartLevel(0);
        ObstaclesMarked();
        Animation anim = player.GetComponent<Animation>();
        PlayerControl control = player.GetComponent<PlayerControl>();
        // The open-air swing runs first, before the hero is walked to the wall.
        foreach (bool wall in new[] { false, true })
        {
            if (wall)
            {
                // Walking left for 60 frames from x -15 puts the hero against the left wall; the
                // final assertion checks that he ends between x -19.6 and -19.
                Place(new Vector3(-15f, 0f, 0f), Vector3.left);
                Engine.SetAxis("Horizontal", -1f);
                Frames(60);
                Engine.SetAxis("Horizontal", 0f);
                Frames(2);
            }
            Tap("Attack");
            float swung = 0f;
            bool staggered = false;
            // While the attack locks movement, the loop records the furthest normalized time that
            // attack1 reaches and whether gethit1 ever plays.
            while (!control.allowMovement)
            {
                swung = Mathf.Max(swung, anim["attack1"].normalizedTime);
                staggered |= anim.IsPlaying("gethit1");
                Frames(1);
            }
            // Against the wall the swing must stagger and stop short of 0.9 of its length; in the
            // open it must not stagger and must reach 0.9.
            Assert.Equal(wall, staggered);
            Assert.Equal(wall, swung < 0.9f);
        }
        Assert.InRange(player.transform.position.x, -19.6f, -19f);
    }

    [Fact]
    public void TheCatapultLobsAFireballOntoTheHeroInTheCornerThatHarmsHimAndBursts()
    {
        StartLevel(0);
        // The catapult's list empty, as a placed one's is, the ball keeps its own events.
        All<LaunchFireball>().Single().triggerEvents = new TriggeredEvent[0];
        Portcullis gate = All<Portcullis>().Single();
        // With the portcullis as the fireball's only event, the ball's burst shows up as the
        // gate's renderer turning on.
        Prefabs.Fireball().GetComponent<Fireball>().triggerEvents = new TriggeredEvent[] { gate };
        Place(new Vector3(-17.5f, 0f, 29.5f), Vector3.forward);
        Until(() => All<Fireball>().Length == 1);
        Until(() => stats.health < 100);
        // The fireball must take 30 of 100 and be gone by the time its hit lands.
        Assert.Equal(70, stats.health);
        Assert.Empty(All<Fireball>());
        Assert.True(gate.graphic.GetComponent<Renderer>().enabled);
    }

    [Fact]
    public void AMinigunSamuraiKilledMidBurstStopsFiringAsHeDies()
    {
        StartLevel(0);
        Place(Vector3.zero, Vector3.back);
        GameObject gunner = Spawn(Prefabs.MinigunSamurai(), new Vector3(0f, 0f, 16f), Vector3.back);
        Light flash = gunner.GetComponentInChildren<Minigun>().muzzleFlashLight;
        HitLog hits = player.AddComponent<HitLog>();
        Until(() => hits.hits.Count > 0);
        // The kill comes only after a first hit, so it lands mid-burst.
        gunner.GetComponent<CharacterStats>().Kill(Scoring.MoveType.melee);
        int count = hits.hits.Count;
        // Frames(1) sits in the loop's increment, so the first check runs right after the kill,
        // before any frame passes; over 50 frames the flash must stay off and no further hit may
        // be logged.
        for (int i = 0; i < 50; i++, Frames(1)) Assert.False(flash.enabled);
        Assert.Equal(count, hits.hits.Count);
    }

    [Fact]
    public void RocketsShockwaveStrikesTheEnemiesWithinEightPacesOfItAsACrash()
    {
        StartLevel(2);
        Place(Vector3.zero, Vector3.forward);
        Spawn(Prefabs.NaginataSamurai(), new Vector3(0f, 0f, 6f), Vector3.back);
        // The side samurai stands off to the right and must be struck; the far one, 15 ahead, must
        // not be.
        HitLog side = Spawn(Prefabs.NaginataSamurai(), new Vector3(7f, 0f, 4f), Vector3.left).AddComponent<HitLog>();
        HitLog far = Spawn(Prefabs.NaginataSamurai(), new Vector3(0f, 0f, 15f), Vector3.back).AddComponent<HitLog>();
        stats.rage = 50;
        Frames(2);
        Tap("Special");
        Until(() => All<ShockwaveAttack>().Length > 0);
        Frames(2);
        // The expected damage is the base 20 scaled by the hero's attack factor; a factor of 1.5,
        // for example, gives 30, and the logged crash must match it exactly.
        float damage = 20f * player.GetComponent<CharacterInformation>().attackFactor;
        Assert.Contains(side.hits, h => h.type == Scoring.MoveType.crash && h.damage == damage);
        Assert.Empty(far.hits);
    }

    [Fact]
    public void BlondiesThrownWeaponFliesToTheTargetsHeadAndStrikesItForFiveHundred()
    {
        StartLevel(4);
        Place(Vector3.zero, Vector3.forward);
        CharacterStats samurai = Spawn(Prefabs.NaginataSamurai(), new Vector3(0f, 0f, 12f), Vector3.back).GetComponent<CharacterStats>();
        // Health is raised to 2000 so that the 500 strike does not kill the samurai and the loss
        // can be measured.
        samurai.maxHealth = 2000;
        CameraControl cameras = GameObject.FindWithTag("CameraSystem").GetComponent<CameraControl>();
        stats.rage = 100;
        Frames(2);
        Tap("Special");
        Until(() => All<ThrowScript>().Length == 1);
        ThrowScript thrown = All<ThrowScript>()[0];
        Until(() => thrown.flying);
        int before = samurai.health;
        // While the weapon flies, the camera must run the weapon's switchTo script; after the
        // weapon is gone, it must return to a CameraSingleAngle.
        Assert.Same(thrown.switchTo, cameras.currentScript);
        Until(() => samurai.health < before);
        Assert.Equal(before - 500, samurai.health);
        // The weapon must be within 1 unit of the samurai's head link when the strike lands.
        Assert.True((thrown.transform.position - samurai.GetComponent<HeadLink>().head.position).magnitude < 1f);
        Until(() => !thrown);
        Until(() => cameras.currentScript is CameraSingleAngle);
    }

    [Fact]
    public void AmbersSecondSpecialCallsInAnAirStrikeWhoseBombsFallRoundHerAndHarmEnemies()
    {
        StartLevel(3);
        PlayerControl control = player.GetComponent<PlayerControl>();
        Place(Vector3.zero, Vector3.forward);
        // Behind her, the samurai is no target of the move's own blow.
        HitLog samurai = Spawn(Prefabs.NaginataSamurai(), new Vector3(5f, 0f, -3f), Vector3.back).AddComponent<HitLog>();
        stats.rage = 100;
        Frames(2);
        Tap("Special");
        float called = Time.time;
        Until(() => All<BomberSequence>().Length == 1);
        BomberSequence strike = All<BomberSequence>()[0];
        GameObject planes = GameObject.Find("Bombers(Clone)");
        // The planes appear 40 units from the hero, to one decimal, and must be closer after 60
        // frames.
        Assert.Equal(40f, (planes.transform.position - player.transform.position).magnitude, 1);
        Frames(60);
        Assert.True((planes.transform.position - player.transform.position).magnitude < 40f);

        Until(() => All<Bomb>().Length > 0);
        // The first bomb must come at least 2 seconds after the special is tapped.
        Assert.True(Time.time - called >= 2f);
        Vector3 drop = All<Bomb>()[0].transform.position - strike.transform.position;
        // Bombs start 15 above the strike's position and between 3 and 10 off it horizontally.
        Assert.Equal(15f, drop.y, 1);
        Assert.InRange(new Vector2(drop.x, drop.z).magnitude, 3f, 10f);
        Until(() => samurai.hits.Count > 0);
        // A bomb's hit on the samurai must be exactly 300.
        Assert.Equal(300f, samurai.hits[0].damage);

        // She waits for the strike to end before she moves again.
        Assert.False(control.allowMovement);
        Until(() => strike == null);
        Assert.True(planes == null);
        Assert.Empty(All<Bomb>());
        Until(() => control.allowMovement);

        // Indoors the bombs fall without the planes.
        All<Environment>()[0].environmentType = Environment.EnvironmentType.inside;
        // Rage is filled again before the second tap.
        stats.rage = 100;
        Tap("Special");
        Until(() => All<Bomb>().Length > 0);
        Assert.Null(GameObject.Find("Bombers(Clone)"));
    }

    [Fact]
    public void ABlowBreaksACrateIntoScatteringBoardsAndLeavesACherry()
    {
        StartLevel(0);
        // The leftmost crate is the one the hero reaches by walking left from his start.
        DestructableObject crate = All<DestructableObject>().OrderBy(c => c.transform.position.x).First();
        int pickups = All<PickupItem>().Length;
        // From the gate the hero walks left up to the crate and strikes it.
        Engine.SetAxis("Horizontal", -1f);
        Frames(60);
        Engine.SetAxis("Horizontal", 0f);
        Tap("Attack");
        Until(() => !crate);
        BreakStuff broken = All<BreakStuff>().Single();
        Frames(2);
        // Every board must already be moving two frames after the break.
        Assert.All(broken.GetComponentsInChildren<Rigidbody>(), r => Assert.True(r.velocity.sqrMagnitude > 0f));
        // Breaking the crate must add exactly one pickup.
        Assert.Equal(pickups + 1, All<PickupItem>().Length);
        Until(() => !broken);
    }
}

/// <summary>Notes the blows its character takes.</summary>
public class HitLog : MonoBehaviour
{
    /// <summary>
    /// Blows are stored in the order they arrive; tests read the count and each blow's type and
    /// damage.
    /// </summary>
    public readonly System.Collections.Generic.List<CharacterAttackState.AttackType> hits = new System.Collections.Generic.List<CharacterAttackState.AttackType>();
    /// <summary>
    /// Each blow passed in is stored as it is, with nothing filtered.
    /// </summary>
    void Hit(CharacterAttackState.AttackType blow) { hits.Add(blow); }
}
