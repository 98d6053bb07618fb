/*
 * Plays the default level with typed axes, buttons and keys, checking the spawn and intro, moves,
 * enemy wake-up, waves, scoring, blocking, pickups and tosses, then builds waves, MetaAI and score
 * events directly to pin down their rules. StartLevel sets LevelLoading's statics, loads the scene
 * and fills the player, control and stats fields that the level tests and helpers read, so it runs
 * first in each of them. Its before callback runs after the scene loads but before the player is
 * looked up, which is where the wave rules test swaps in its own waves. SkipIntro hands control to
 * the hero, Fight steers him with the axes until a condition holds, and BodyOf and Blow deal
 * damage straight through a character's body collider.
 */
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using Xunit;

/// <summary>
/// The default level as the host builds it, entered as LevelLoading enters it (the chosen
/// character and level set, then the scene loaded), played with typed input.
/// </summary>
public class LevelTests : ScreenTest
{
    /// <summary>
    /// Set by StartLevel; the MetaAI test never calls it and leaves these null.
    /// </summary>
    GameObject player;
    PlayerControl control;
    CharacterStats stats;

    /// <summary>Boots to the main menu, chooses the character and loads the level; before runs on the built scene.</summary>
    void StartLevel(int character, System.Action before = null)
    {
        BootInto("facebook=1&language=us", "_Menu_Main");
        LevelLoading.levelInfo = Prefabs.Levels()[0];
        LevelLoading.playerPrefab = Prefabs.Characters()[character];
        Application.LoadLevel(Scenes.FeudalJapan);
        Until(() => Application.loadedLevelName == Scenes.FeudalJapan);
        // Runs while the level is loaded but before the test waits on the player, so the wave
        // rules test can replace the level's waves here.
        if (before != null) before();
        Until(() => GameObject.FindWithTag("Player") != null);
        player = GameObject.FindWithTag("Player");
        control = player.GetComponent<PlayerControl>();
        stats = player.GetComponent<CharacterStats>();
    }

    void SkipIntro()
    {
        // Waiting for movement to be taken away first makes sure the intro has begun, so the space
        // press skips it rather than landing before it.
        Until(() => !control.allowMovement);
        Engine.Key("space");
        Until(() => control.allowMovement);
    }

    /// <summary>Steers the hero at the nearest enemy with the axes and attacks it in reach, until the condition holds.</summary>
    void Fight(System.Func<bool> until)
    {
        // At most 6000 steps; the assert after the loop fails the test if the condition never
        // became true.
        for (int i = 0; i < 6000 && !until(); i++)
        {
            // Nearest enemy by squared distance; with none left, d stays zero, so the hero stands
            // still and only frames pass.
            AIObject near = Enemies.OrderBy(a => (a.transform.position - player.transform.position).sqrMagnitude).FirstOrDefault();
            Vector3 d = near == null ? Vector3.zero : near.transform.position - player.transform.position;
            // Height is dropped so a jump or a difference in ground level does not count against
            // reach.
            d.y = 0f;
            // In reach the axes are a hundredth of the offset and Attack is tapped; out of reach
            // they are the unit direction and one frame passes. For example, offset (3,0,4) is 5
            // away and gives axes 0.6, 0.8; offset (1,0,1) is 1.41 away and gives 0.01, 0.01 with
            // an attack.
            bool reach = d.magnitude < 2.2f;
            Engine.SetAxis("Horizontal", reach ? d.x * 0.01f : d.normalized.x);
            Engine.SetAxis("Vertical", reach ? d.z * 0.01f : d.normalized.z);
            if (reach) Tap("Attack"); else Frames(1);
        }
        // The axes are zeroed however the loop ended, so the hero does not keep walking into the
        // next step of the test.
        Engine.SetAxis("Horizontal", 0f);
        Engine.SetAxis("Vertical", 0f);
        Assert.True(until(), "fight still on at frame " + Time.frameCount);
    }

    static CharacterAttackStateCollider BodyOf(GameObject go)
    {
        // Harm is dealt through the body-type collider; First throws if the character has none.
        return go.GetComponentsInChildren<CharacterAttackStateCollider>().First(c => c.type == CharacterAttackState.ColliderType.body);
    }

    static CharacterAttackState.AttackType Blow(float damage, GameObject from)
    {
        // A melee attack of the given damage whose source is the attacker, in the form DoHarm
        // takes.
        CharacterAttackState.AttackType blow = new CharacterAttackState.AttackType(damage, Scoring.MoveType.melee);
        blow.source = from;
        return blow;
    }

    // ---- the jobs ----

    [Fact]
    public void TheChosenHeroSpawnsAtTheGateTheIntroPlaysUntilAKeyAndControlIsGiven()
    {
        // Character index 2 is the one whose spawned object's name starts with rocket.
        StartLevel(2);
        float start = Time.time;
        Assert.StartsWith("rocket", player.name);
        Assert.Equal(new Vector3(0f, 0f, -8f), player.transform.position);
        CameraControl cameras = GameObject.FindWithTag("CameraSystem").GetComponent<CameraControl>();
        // Thirty frames in, the intro camera is panning and movement is still held.
        Frames(30);
        Assert.IsType<CameraPanToTarget>(cameras.currentScript);
        Assert.False(control.allowMovement);

        SkipIntro();
        Assert.IsType<CameraSingleAngle>(cameras.currentScript);
        // Under 2.5 s of game time since the scene loaded shows the space press cut the intro
        // short.
        Assert.True(Time.time - start < 2.5f, "the intro was not cut short");
        Frames(10);
        // Images show up in Shown as their names in angle brackets.
        Assert.Contains("<portrait_rocket>", Shown());
        Assert.Contains("<hud_health>", Shown());
    }

    [Fact]
    public void AxesMoveTheHeroJumpJumpsAttackChainsTheComboBlockBlocksAndSpecialSpendsRage()
    {
        StartLevel(0);
        // With waves off no enemies spawn, so nothing interrupts the moves checked below.
        Waves.enabled = false;
        SkipIntro();
        Animation anim = player.GetComponent<Animation>();
        CharacterAttackState attack = player.GetComponent<CharacterAttackState>();

        // The camera looks along +z from behind the gate: up is +z, right is +x.
        Vector3 from = player.transform.position;
        Engine.SetAxis("Vertical", 1f);
        Frames(30);
        Engine.SetAxis("Vertical", 0f);
        Engine.SetAxis("Horizontal", 1f);
        Frames(30);
        Engine.SetAxis("Horizontal", 0f);
        Vector3 moved = player.transform.position - from;
        // Thirty frames at full axis along each direction in turn move the hero 3 to 4.5 units
        // along each.
        Assert.InRange(moved.z, 3f, 4.5f);
        Assert.InRange(moved.x, 3f, 4.5f);

        Tap("Jump");
        // Rising above 1 unit shows the jump; grounded turning true again shows the landing.
        Until(() => player.transform.position.y > 1f);
        Until(() => player.GetComponent<Character>().grounded);

        Until(() => control.allowAttack);
        Tap("Attack");
        // A second Attack tapped while the first is lethal chains into attack2; once the chain
        // ends, movement returns and the state is idle.
        Until(() => attack.state == CharacterAttackState.AttackState.lethal);
        Tap("Attack");
        Until(() => anim.IsPlaying("attack2"));
        Until(() => control.allowMovement);
        Assert.Equal(CharacterAttackState.AttackState.idle, attack.state);

        // While Block is held the state is blocking and movement is off; releasing it gives
        // movement back.
        Engine.PressButton("Block");
        Frames(3);
        Assert.Equal(CharacterAttackState.AttackState.blocking, attack.state);
        Assert.False(control.allowMovement);
        Engine.ReleaseButton("Block");
        Frames(3);
        Assert.True(control.allowMovement);

        CameraControl cameras = GameObject.FindWithTag("CameraSystem").GetComponent<CameraControl>();
        // With no rage Special does nothing; at 100 it plays special2, spends all the rage and
        // switches to the animated character camera until control returns.
        Tap("Special");
        Assert.False(anim.IsPlaying("special1"));
        stats.rage = 100;
        Tap("Special");
        Assert.Equal(0, stats.rage);
        Assert.True(anim.IsPlaying("special2"));
        Until(() => cameras.currentScript is CameraCharacterAnimated);
        Until(() => control.allowMovement);
        Assert.IsType<CameraSingleAngle>(cameras.currentScript);
    }

    [Fact]
    public void ASamuraiSleepsOutOfRangeWakesSeesRunsToTheHeroAndStrikes()
    {
        StartLevel(0);
        SkipIntro();
        // The level opens with two samurai; the farther one starts asleep with its renderer off.
        Until(() => Enemies.Length == 2);
        Frames(5);
        AIObject far = Enemies.OrderBy(a => (a.transform.position - player.transform.position).sqrMagnitude).Last();
        Assert.Equal(AIState.asleep, far.state);
        Assert.False(far.GetComponent<Renderer>().enabled);

        // In range it wakes; it turns on the hero only once he is within its sight.
        Engine.SetAxis("Vertical", 1f);
        Until(() => far.state != AIState.asleep);
        Assert.Equal(AIState.idle, far.state);
        Assert.True(far.GetComponent<Renderer>().enabled);
        // It wakes while still more than 20 units away, before it turns hostile, so waking reaches
        // farther than its sight.
        Assert.True((far.transform.position - player.transform.position).magnitude > 20f);
        Until(() => far.state == AIState.hostile);
        Engine.SetAxis("Vertical", 0f);

        // The hero stands still from here, so the samurai must come to him: it moves more than 2
        // units from where it turned hostile, and an enemy is within 3.5 units when the first blow
        // lands.
        Vector3 seen = far.transform.position;
        Until(() => stats.health < stats.maxHealth);
        Assert.Contains(Enemies, a => (a.transform.position - player.transform.position).magnitude < 3.5f);
        Assert.True((far.transform.position - seen).magnitude > 2f, "the woken samurai did not come");
    }

    [Fact]
    public void TheFirstWaveStartsOnItsTimerTheSecondWhenItIsBeatenAndBeatingTheLastWinsAndSaves()
    {
        StartLevel(0);
        SkipIntro();
        WaveManager waves = Waves;
        Assert.Equal(Wave.State.WaitingToStart, waves[0].state);
        Until(() => waves[0].state == Wave.State.Running);
        // The first wave runs only after at least 4 s since the level loaded, while the second
        // still waits for it to be beaten.
        Assert.True(Time.timeSinceLevelLoad >= 4f);
        Assert.Equal(Wave.State.WaitingToStart, waves[1].state);

        // A beaten wave moves to WaitingToRestart; the second wave then brings three enemies.
        Fight(() => waves[0].state == Wave.State.WaitingToRestart);
        Until(() => waves[1].state == Wave.State.Running);
        Until(() => Enemies.Length == 3);
        Fight(() => waves[1].state == Wave.State.WaitingToRestart);
        // Finishing the level completes its achievement, which the HUD shows.
        Achievements achievements = GameObject.FindWithTag("Achievements").GetComponent<Achievements>();
        HUD hud = GameObject.FindWithTag("HUD").GetComponent<HUD>();
        // The achievement panel fading in past 0.5 alpha is how the HUD's display of it is
        // detected.
        Until(() => hud.achievementBG.alpha > 0.5f);
        Assert.True(achievements.achievements.First(a => a.counterType == Achievements.Counter.finished).completed);
        Until(() => Application.loadedLevelName == "_Menu_EndMatch");
        Assert.True(GameSession.saved);
        // The level's tune faded in as it began and out with the victory.
        Assert.Contains(Engine.log, l => l.StartsWith("Audio: music_feudaljapan stops on Music, volume 0.0"));
    }

    [Fact]
    public void HitsHarmAndScoreTheHudShowsThemAndDeathEndsTheMatch()
    {
        StartLevel(0);
        SkipIntro();
        HUD hud = GameObject.FindWithTag("HUD").GetComponent<HUD>();
        Until(() => hud.waveText.alpha > 0.5f);
        // Fight stops as soon as any enemy has lost health, and that first hit has already scored.
        Fight(() => Enemies.Any(a => a.GetComponent<CharacterStats>().health < a.GetComponent<CharacterStats>().maxHealth));
        Assert.True(Scoring.total > 0);
        Assert.NotNull(Object.FindObjectOfType(typeof(Floater)));
        Frames(1);
        // One frame later the HUD shows the total's last digit as an image; a total of 130 would
        // show <digit_0>.
        Assert.Contains("<digit_" + Scoring.total % 10 + ">", Shown());

        // The hero stands still and takes the samurai's blows: health falls, rage rises, and
        // death ends the match.
        Engine.SetAxis("Vertical", 0f);
        // Standing still, the hero is hit until the health bar's right cutoff drops below 0.8.
        Until(() => hud.healthBar.cutoffSettings.right < 0.8f);
        // Blows taken build rage; half a bar readies the special move with a notice.
        Until(() => stats.ragePercentage >= 0.5f);
        Until(() => hud.notify.alpha > 0.5f);
        Until(() => Application.loadedLevelName == "_Menu_EndMatch");
        Assert.True(GameSession.saved);
        Until(() => Shown().Contains("Game over"));
    }

    // ---- the rules they rest on ----

    [Fact]
    public void WavesStartAndCompleteOnConditionsOfEachType()
    {
        Wave[] w = new Wave[4];
        WaveTrigger gate = null;
        StartLevel(0, () =>
        {
            WaveManager manager = Waves;
            HUD hud = GameObject.FindWithTag("HUD").GetComponent<HUD>();
            // Zero popup durations keep the HUD's popups from holding the waves for long.
            hud.preWavePopupDuration = hud.wavePopupDuration = 0f;
            gate = Object.FindObjectOfType(typeof(WaveTrigger)) as WaveTrigger;
            // Each wave gets an empty spawn list; only w[0] spawns anything, two of prefab 0.
            for (int i = 0; i < 4; i++)
            {
                w[i] = ScriptableObject.CreateInstance<Wave>();
                w[i].spawnData = new List<WaveManager.WaveSpawnData>();
            }
            w[0].spawnData.Add(new WaveManager.WaveSpawnData { prefabIndex = 0, number = 2 });
            // As the inspector stores an Always condition: its logic object is serialized with it.
            WaveCondition always = new WaveCondition(WaveConditionType.Always, w[0]);
            always.always = new AlwaysConditionLogic(always);
            w[0].startConditions.Add(always);
            // w[0] completes once half its spawns are killed.
            WaveCondition half = new WaveCondition(WaveConditionType.PercentKilled, w[0]);
            half.percentKilled.progress = 0.5f;
            w[0].completeConditions.Add(half);

            // w[1] starts 2 s after w[0] completes.
            WaveCondition timer = new WaveCondition(WaveConditionType.Timer, w[1]);
            timer.timer.time = 2f;
            timer.timer.relativeTo = w[0];
            timer.timer.startCondition = TimerConditionLogic.ConditionType.completes;
            w[1].startConditions.Add(timer);
            // With no spawns, this condition holds the moment w[1] runs.
            w[1].completeConditions.Add(new WaveCondition(WaveConditionType.PercentKilled, w[1]));

            // w[2] starts when the hero reaches the level's wave trigger.
            WaveCondition trigger = new WaveCondition(WaveConditionType.Triggers, w[2]);
            trigger.triggers.triggers.Add(gate);
            w[2].startConditions.Add(trigger);

            WaveCondition both = new WaveCondition(WaveConditionType.WavesCompleted, w[3]);
            // Index 0 is assigned, so the condition's list already holds one entry when it is
            // built; w[1] is added after it, and w[3] starts once both are complete.
            both.wavesCompleted.waves[0] = w[0];
            both.wavesCompleted.waves.Add(w[1]);
            w[3].startConditions.Add(both);
            manager.waves = new List<Wave>(w);
        });
        // With the level's waves replaced, w[0] runs at once on its Always condition.
        Until(() => w[0].state == Wave.State.Running && Enemies.Length == 2);
        Frames(5);
        Assert.All(w.Skip(1), x => Assert.Equal(Wave.State.WaitingToStart, x.state));

        // One of two killed is half: the first wave completes and the timer after it starts.
        Enemies.First(a => a.state != AIState.asleep).GetComponent<CharacterStats>().Kill(Scoring.MoveType.melee);
        Until(() => w[0].state == Wave.State.WaitingToRestart);
        float completed = Time.time;
        Until(() => w[1].state != Wave.State.WaitingToStart);
        // The 2 s timer, with up to one more second of slack for frames and popups.
        Assert.InRange(Time.time - completed, 2f, 3f);
        // An empty wave is all killed at once; then both waves the last waits for are complete.
        Assert.Equal(Wave.State.WaitingToStart, w[3].state);
        Until(() => w[3].state == Wave.State.Running);

        Assert.Equal(Wave.State.WaitingToStart, w[2].state);
        // Putting the hero on the trigger starts w[2], and the trigger's object is then
        // deactivated.
        player.transform.position = gate.transform.position;
        Until(() => w[2].state == Wave.State.Running);
        Assert.False(gate.gameObject.active);

        // A start condition that stays met through the wave popup, which holds the waves, starts
        // its wave once.
        Wave again = ScriptableObject.CreateInstance<Wave>();
        // Sharing w[0]'s spawn list means a single start adds exactly two enemies.
        again.spawnData = w[0].spawnData;
        WaveCondition met = new WaveCondition(WaveConditionType.Always, again);
        met.always = new AlwaysConditionLogic(met);
        again.startConditions.Add(met);
        Waves.waves.Add(again);
        int before = Enemies.Length;
        Until(() => again.state == Wave.State.Running);
        Frames(60);
        // Sixty frames later only two more enemies exist, so the still-met condition started the
        // wave once, not again.
        Assert.Equal(before + 2, Enemies.Length);

        // Spawns stand on the terrain, here a flat one laid 2 units up and off the origin.
        Terrain ground = new GameObject("Terrain").AddComponent<Terrain>();
        ground.transform.position = new Vector3(-50f, 2f, -50f);
        Waves.spawnManager.terrain = ground;
        // Spawn places the new samurai at the terrain's height, which here is the terrain's own y
        // of 2.
        Assert.Equal(2f, Waves.spawnManager.Spawn(Prefabs.NaginataSamurai(), Waves.defaultSpawnGroup).transform.position.y);
    }

    [Fact]
    public void MetaAIGrantsMeleeTurnsUpToItsLimitAndIdleTurnsOnlyAboveTheFightersMinimum()
    {
        MetaAI meta = new GameObject("MetaAI").AddComponent<MetaAI>();
        GameObject[] ai = new GameObject[4];
        // All four register; none is fighting yet.
        for (int i = 0; i < ai.Length; i++) meta.Register(ai[i] = new GameObject("ai" + i));

        // Idle is refused with no fighters; melee is granted to two and refused to the third, so
        // the melee limit is 2.
        Assert.False(meta.RequestIdle(ai[0]));
        Assert.True(meta.RequestMeleeAttack(ai[0]));
        Assert.True(meta.RequestMeleeAttack(ai[1]));
        Assert.False(meta.RequestMeleeAttack(ai[2]));
        Assert.True(meta.RequestRangedAttack(ai[2]));
        // With three fighters ai0 may idle, which frees a melee turn for ai3.
        Assert.True(meta.RequestIdle(ai[0]));
        Assert.True(meta.RequestMeleeAttack(ai[3]));

        meta.Unregister(ai[1]);
        meta.Unregister(ai[2]);
        // After two are removed only ai3 fights, so its idle is refused; ai0 takes the free melee
        // turn.
        Assert.False(meta.RequestIdle(ai[3]));
        Assert.True(meta.RequestMeleeAttack(ai[0]));
    }

    [Fact]
    public void EachMoveTypeScoresItsBonusTimesTheCleanSheetAndKillsScoreByQuickness()
    {
        StartLevel(0);
        Waves.enabled = false;
        SkipIntro();
        Scoring scoring = GameObject.FindWithTag("Scoring").GetComponent<Scoring>();
        int last = Scoring.total;
        // Returns how much one event adds to the static total, carrying last forward so each call
        // measures only its own event.
        System.Func<Scoring.Classification, Scoring.EnemyType, Scoring.MoveType, float, int> score = (c, e, m, spawned) =>
        {
            scoring.ScoreEvent(new Scoring.Type(c, e, m, spawned));
            int got = Scoring.total - last;
            last = Scoring.total;
            return got;
        };
        const Scoring.Classification hit = Scoring.Classification.hit;
        const Scoring.EnemyType naginata = Scoring.EnemyType.samuraiNaginata;

        // A melee hit scores 10 at the clean sheet it found, then raises it by 2.
        Assert.Equal(10, score(hit, naginata, Scoring.MoveType.melee, 0f));
        // 30 is the melee 10 at the sheet of 3 the first hit left; the later types score their own
        // bonus at whatever sheet the earlier calls left, and an arrow scores nothing.
        Assert.Equal(30, score(hit, naginata, Scoring.MoveType.melee, 0f));
        Assert.Equal(25, score(hit, naginata, Scoring.MoveType.explosion, 0f));
        Assert.Equal(20, score(hit, naginata, Scoring.MoveType.crash, 0f));
        Assert.Equal(25, score(hit, naginata, Scoring.MoveType.special, 0f));
        Assert.Equal(25, score(hit, naginata, Scoring.MoveType.specialMelee, 0f));
        Assert.Equal(0, score(hit, naginata, Scoring.MoveType.arrow, 0f));
        // Being hit sets the clean sheet back to 1; a block lowers it (not below 1) and scores nothing.
        Assert.Equal(0, score(Scoring.Classification.impact, Scoring.EnemyType.player, Scoring.MoveType.melee, 0f));
        Assert.Equal(0, score(Scoring.Classification.block, Scoring.EnemyType.player, Scoring.MoveType.melee, 0f));
        // Back at a sheet of 1 after the impact, a melee hit scores 10 again.
        Assert.Equal(10, score(hit, naginata, Scoring.MoveType.melee, 0f));
        // Kills: the enemy's worth, times 1 at 20 s after its spawn up to 10 at 5 s.
        Assert.Equal(125, score(Scoring.Classification.kill, naginata, Scoring.MoveType.melee, Time.time - 30f));
        Assert.Equal(500, score(Scoring.Classification.kill, Scoring.EnemyType.samuraiKatana, Scoring.MoveType.toss, Time.time - 5f));
        Assert.Equal(750, score(Scoring.Classification.kill, Scoring.EnemyType.samuraiMinigun, Scoring.MoveType.special, Time.time));
        // A victory within 80 s of the start at full health takes the whole time and health
        // bonuses, 2000 and 4000, and finishing completes a 1000-point achievement.
        Assert.Equal(7000, score(Scoring.Classification.victory, Scoring.EnemyType.player, Scoring.MoveType.melee, 0f));
    }

    [Fact]
    public void BlockingTakesAQuarterOfABlowTheShieldNoneAndTheCherryHeals()
    {
        StartLevel(0);
        Waves.enabled = false;
        SkipIntro();
        GameObject samurai = (GameObject)Object.Instantiate(Prefabs.NaginataSamurai(), new Vector3(0f, 0f, 30f), Quaternion.identity);
        CharacterAttackStateCollider body = BodyOf(player);

        // An unblocked 20 takes health from 100 to 80 and rage from 0 to 16.
        body.DoHarm(Blow(20f, samurai));
        Assert.Equal(80, stats.health);
        Assert.Equal(16, stats.rage);
        // Waits out the hit reaction before blocking.
        Until(() => control.allowMovement);

        Engine.PressButton("Block");
        Frames(2);
        // Blocked, the same 20 costs a quarter, 5 health (80 to 75), and raises rage from 16 to
        // 22.
        body.DoHarm(Blow(20f, samurai));
        Assert.Equal(75, stats.health);
        Assert.Equal(22, stats.rage);
        Engine.ReleaseButton("Block");
        Frames(2);

        PickupItem shield = ((PickupItem[])Object.FindObjectsOfType(typeof(PickupItem))).First(p => p.type == PickupItem.Type.shield);
        // Standing on the shield pickup grants immunity, so a blow leaves health at 75.
        player.transform.position = shield.transform.position;
        Until(() => control.immune);
        body.DoHarm(Blow(20f, samurai));
        Assert.Equal(75, stats.health);

        PickupItem cherry = ((PickupItem[])Object.FindObjectsOfType(typeof(PickupItem))).First(p => p.type == PickupItem.Type.cherry);
        // Standing on the cherry brings health back to 100.
        player.transform.position = cherry.transform.position;
        Until(() => stats.health == 100);
        // A second shield while one is up does not outlast it.
        control.Immunity();
        Until(() => !control.immune);
    }

    [Fact]
    public void TheFourthHitTossesASamuraiOneTossedOffTheYardDiesAndOneInsideStandsUp()
    {
        StartLevel(0);
        Waves.enabled = false;
        SkipIntro();
        // The hero stands at z 28 with one samurai 3 units ahead, turned to face him, and the
        // other well away at (-10, 0, 15).
        player.transform.position = new Vector3(0f, 0f, 28f);
        GameObject edge = (GameObject)Object.Instantiate(Prefabs.NaginataSamurai(), new Vector3(0f, 0f, 31f), Quaternion.LookRotation(Vector3.back));
        GameObject inside = (GameObject)Object.Instantiate(Prefabs.NaginataSamurai(), new Vector3(-10f, 0f, 15f), Quaternion.identity);
        AIObject edgeAI = edge.GetComponent<AIObject>(), insideAI = inside.GetComponent<AIObject>();
        Until(() => edgeAI.state == AIState.hostile && insideAI.state == AIState.hostile);
        int before = Scoring.total;

        // Four 1-damage blows to each, two frames apart so each hit is handled; the fourth tosses
        // both.
        for (int i = 0; i < 4; i++)
        {
            BodyOf(edge).DoHarm(Blow(1f, player));
            BodyOf(inside).DoHarm(Blow(1f, player));
            Frames(2);
        }
        // The tossed edge samurai dies, its object is destroyed, a ragdoll is left, and the kill
        // scores more than 100.
        Until(() => edgeAI.state == AIState.dead);
        Until(() => !edge);
        Assert.NotNull(GameObject.FindWithTag("Ragdoll"));
        Assert.True(Scoring.total - before > 100, "the toss kill scored " + (Scoring.total - before));

        // The inside samurai plays its stand-up and is hostile again 90 frames later, with 116
        // health.
        Until(() => inside.GetComponent<Animation>().IsPlaying("standup"));
        Frames(90);
        Assert.Equal(AIState.hostile, insideAI.state);
        Assert.Equal(116, inside.GetComponent<CharacterStats>().health);
    }
}
