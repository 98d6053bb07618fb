/*
 * Checks how the default level's enemies fight at range and how they die. SecondWaveLeaves starts
 * the level with waves on, places the hero and kills the first wave so that the second one runs.
 * It then kills every enemy except the one carrying the requested component, so the archer and
 * robot tests face only that enemy. The minigun and tossed-robot tests spawn their enemy directly,
 * with waves off. Each test adds a HitLog to the hero to record the blows he takes, then checks
 * each blow's move type and the health he has left.
 */
using System.Linq;
using UnityEngine;
using Xunit;

/// <summary>Enemies at range: the archer, the minigun samurai and the robot, as the level fields them.</summary>
public class EnemyTests : InLevelTest
{
    /// <summary>
    /// Runs the level to its second wave (an archer, a minigun samurai and a robot) with the hero
    /// waiting in the middle of the yard, and leaves only its enemy of this kind standing.
    /// </summary>
    AIObject SecondWaveLeaves<T>() where T : Component
    {
        // Waves stay enabled here, unlike in the other StartLevel calls, because the second wave
        // is what brings the archer, the minigun samurai and the robot.
        StartLevel(0, true);
        WaveManager waves = GameObject.FindWithTag("WaveManager").GetComponent<WaveManager>();
        Place(new Vector3(0f, 0f, 14f), Vector3.back);
        // The first wave is taken to be two enemies; waiting for both lets the kill loop below
        // reach all of them, not only whichever spawned first.
        Until(() => All<AIObject>().Length == 2);
        Frames(2);
        foreach (AIObject samurai in All<AIObject>()) samurai.GetComponent<CharacterStats>().Kill(Scoring.MoveType.melee);
        // Killing the first wave lets the manager start wave index 1, and seeing one archer is the
        // sign that its enemies have spawned.
        Until(() => waves[1].state == Wave.State.Running && All<AIHostileArcher>().Length == 1);
        Assert.Single(All<AIHostileMinigun>());
        Assert.Single(All<AIHostileRobot>());
        Frames(2);
        // The kept enemy is found through T and then its AIObject, so T must sit on the same
        // object as the enemy's AIObject.
        AIObject kept = All<T>()[0].GetComponent<AIObject>();
        // Every other enemy is killed, so any hit logged afterwards can only come from the kept
        // one.
        foreach (AIObject other in All<AIObject>().Where(a => a != kept)) other.GetComponent<CharacterStats>().Kill(Scoring.MoveType.melee);
        return kept;
    }

    [Fact]
    public void TheSecondWaveBringsAnArcherWhoseArrowsHarmTheHeroFromAfarAndWhoDiesIntoARagdoll()
    {
        AIObject archer = SecondWaveLeaves<AIHostileArcher>();

        // The archer comes to its shooting range.
        HitLog hits = player.AddComponent<HitLog>();
        // HitLog is added only after the other enemies died, so it records only the archer's
        // shots.
        Until(() => hits.hits.Count > 0);
        Assert.All(hits.hits, h => Assert.Equal(Scoring.MoveType.arrow, h.type));
        Assert.True(stats.health < 100);
        // The archer must shoot from between 5 and 9 units away, checked once its first arrow has
        // landed.
        Assert.InRange((archer.transform.position - player.transform.position).magnitude, 5f, 9f);

        // The name is read before the kill because the archer object is gone by the time of the
        // ragdoll lookup, and the ragdoll is matched by that same name.
        string name = archer.name;
        archer.GetComponent<CharacterStats>().Kill(Scoring.MoveType.melee);
        Assert.Equal(AIState.dead, archer.state);
        Until(() => !archer);
        GameObject ragdoll = GameObject.FindGameObjectsWithTag("Ragdoll").Single(r => r.name == name);
        Assert.Equal("archer_ragdoll", ragdoll.GetComponent<MeshFilter>().sharedMesh.name);
    }

    [Fact]
    public void TheMinigunSamuraiSpinsUpAndSweepsABurstUpTheHeroThatHarmsHim()
    {
        StartLevel(0);
        Place(new Vector3(0f, 0f, 0f), Vector3.back);
        GameObject gunner = Spawn(Prefabs.MinigunSamurai(), new Vector3(0f, 0f, 16f), Vector3.back);
        Minigun minigun = gunner.GetComponentInChildren<Minigun>();
        HitLog hits = player.AddComponent<HitLog>();
        // The barrel's rotation is captured before the first shot, so the spin-up shows as a
        // changed local rotation once a trail appears.
        Quaternion barrel = minigun.barrel.localRotation;
        Until(() => All<MachineGunTrail>().Length > 0);
        Assert.NotEqual(barrel, minigun.barrel.localRotation);
        Until(() => hits.hits.Count > 0);
        Assert.All(hits.hits, h => Assert.Equal(Scoring.MoveType.bullet, h.type));
        // Each bullet is expected to take 10 from a starting 100; for example, 3 hits must leave
        // 70.
        Assert.Equal(100 - 10 * hits.hits.Count, stats.health);
    }

    [Fact]
    public void TheSecondWavesRobotShootsTheHeroWithItsRifleAndBurstsIntoPartsWhenItDies()
    {
        GameObject robot = SecondWaveLeaves<AIHostileRobot>().gameObject;
        HitLog hits = player.AddComponent<HitLog>();
        Until(() => All<RifleShot>().Length > 0);
        Until(() => hits.hits.Count > 0);
        Assert.Equal(Scoring.MoveType.laser, hits.hits[0].type);
        // The first laser hit is expected to leave 85 of 100.
        Assert.Equal(85, stats.health);

        robot.GetComponent<CharacterStats>().Kill(Scoring.MoveType.melee);
        Assert.Equal(AIState.dead, robot.GetComponent<AIObject>().state);
        // The position and spine are taken while the robot still exists, because its parts must
        // appear at that same spot after the object is destroyed.
        Vector3 at = robot.transform.position;
        Transform spine = robot.transform.Find("Bip01 Spine");
        Frames(2);
        Assert.Equal(1, spine.childCount);
        Until(() => !robot);
        BreakStuff parts = All<BreakStuff>().Single();
        Assert.Equal(at, parts.transform.position);
        Frames(2);
        // The parts' rigidbodies must already be moving two frames after the parts appear.
        Assert.All(parts.GetComponentsInChildren<Rigidbody>(), r => Assert.True(r.velocity.sqrMagnitude > 0f));
    }

    [Fact]
    public void ARobotTossedAsTheHeroGoesFarSleepsAndStrikesAgainWhenHeComesBack()
    {
        StartLevel(0);
        Place(new Vector3(0f, 0f, 0f), Vector3.forward);
        GameObject robot = Spawn(Prefabs.Robot(), new Vector3(0f, 0f, 4f), Vector3.back);
        AIObject ai = robot.GetComponent<AIObject>();
        Animation anim = robot.GetComponent<Animation>();
        Until(() => ai.state == AIState.hostile);
        // A melee blow of 1, credited to the hero through its source.
        CharacterAttackState.AttackType blow = new CharacterAttackState.AttackType(1f, Scoring.MoveType.melee);
        blow.source = player;
        // Four blows on the body collider, two frames apart, must leave the robot playing its
        // fallup animation.
        for (int i = 0; i < 4; i++)
        {
            robot.GetComponentsInChildren<CharacterAttackStateCollider>().First(c => c.type == CharacterAttackState.ColliderType.body).DoHarm(blow);
            Frames(2);
        }
        Assert.True(anim.IsPlaying("fallup"));

        // The hero goes far while it flies: it sleeps, and when he comes back it strikes again.
        Place(new Vector3(0f, 0f, -200f), Vector3.forward);
        // While the robot flies, moving the hero 200 units away must put it to sleep; bringing him
        // back must make it hostile again and start one of its two attacks.
        Until(() => ai.state == AIState.asleep);
        Place(new Vector3(0f, 0f, 0f), Vector3.forward);
        Until(() => ai.state == AIState.hostile);
        Until(() => anim.IsPlaying("attack1") || anim.IsPlaying("attack2"));
    }
}
