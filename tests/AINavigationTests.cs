using UnityEngine;
using Xunit;

/// <summary>
/// Enemies on a navigation mesh, as a level joins them: NavigationMesh, VisibilitySystem,
/// RangeSystem, MetaAI, a player tagged "Player" and an enemy made of the game's AI scripts.
/// </summary>
public class AINavigationTests : GameTest
{
    // A U of 10 by 10 squares seen from above: A (x 0..10, z 10..20) on top of B (z 0..10), then
    // C and D to the right of B, and E on top of D; F (x 40..50, z 10..20) stands apart.
    static NavigationMesh BuildMesh()
    {
        GameObject go = new GameObject("NavigationMesh");
        NavigationMesh mesh = go.AddComponent<NavigationMesh>();
        Transform[,] c = new Transform[6, 3];
        for (int x = 0; x < 6; x++)
            for (int z = 0; z < 3; z++)
            {
                c[x, z] = new GameObject("corner").transform;
                c[x, z].parent = go.transform;
                c[x, z].position = new Vector3(x * 10f, 0f, z * 10f);
            }
        int[,] cells = { { 0, 1 }, { 0, 0 }, { 1, 0 }, { 2, 0 }, { 2, 1 }, { 4, 1 } };
        mesh.polygons = new NavigationPolygon[6];
        for (int i = 0; i < 6; i++)
        {
            int x = cells[i, 0], z = cells[i, 1];
            mesh.polygons[i] = new NavigationPolygon { corners = new[] { c[x, z], c[x + 1, z], c[x + 1, z + 1], c[x, z + 1] } };
        }
        return mesh;
    }

    static void BuildSystems()
    {
        GameObject go = new GameObject("Systems");
        go.AddComponent<VisibilitySystem>();
        go.AddComponent<RangeSystem>();
        GameObject meta = new GameObject("MetaAI");
        meta.tag = "MetaAI";
        meta.AddComponent<MetaAI>();
    }

    static Player BuildPlayer(Vector3 at, float range)
    {
        GameObject go = new GameObject("Player");
        go.tag = "Player";
        go.transform.position = at;
        go.AddComponent<PlayerEyesAndRange>().rangeRadius = range;
        return go.AddComponent<Player>();
    }

    static AIObject BuildEnemy(Vector3 at, AIState state)
    {
        GameObject go = new GameObject("Enemy");
        go.transform.position = at;
        go.transform.forward = Vector3.left;
        go.AddComponent<AINavigation>();
        go.AddComponent<AIMovement>();
        go.AddComponent<AIEyes>();
        go.AddComponent<AIAsleep>();
        go.AddComponent<AIIdle>();
        AIObject ai = go.AddComponent<AIObject>();
        ai.state = state;
        return ai;
    }

    AIObject enemy;
    Player player;
    NavigationMesh mesh;

    void BuildLevel(Vector3 playerAt, float playerRange, Vector3 enemyAt, AIState state)
    {
        Load("level", () =>
        {
            mesh = BuildMesh();
            BuildSystems();
            player = BuildPlayer(playerAt, playerRange);
            enemy = BuildEnemy(enemyAt, state);
        });
    }

    /// <summary>
    /// Runs the enemy to the player as AIMovement does, checking each frame; true when it got
    /// there within the frames.
    /// </summary>
    bool RunToPlayer(int frames, System.Action<Vector3> check)
    {
        Engine.Step(2);
        enemy.motion.SetWaypoint(player, AIMoveType.run);
        for (int i = 0; i < frames && enemy.motion.moveType == AIMoveType.run; i++)
        {
            Engine.Step(1);
            check(enemy.transform.position);
        }
        return (enemy.transform.position - player.position).magnitude < 0.4f;
    }

    [Fact]
    public void EnemyFollowsThePathRoundTheUToThePlayerWithoutLeavingTheMesh()
    {
        BuildLevel(new Vector3(25f, 0f, 15f), 100f, new Vector3(5f, 0f, 15f), AIState.idle);
        bool throughC = false;

        Assert.True(RunToPlayer(900, p =>
        {
            Assert.False(p.x > 10.05f && p.x < 19.95f && p.z > 10.05f, "left the mesh at " + p);
            throughC |= enemy.navigation.currentPolygon == mesh.polygons[2];
        }));
        Assert.True(throughC);
        Assert.Same(mesh.polygons[4], enemy.navigation.currentPolygon);
    }

    [Fact]
    public void EnemyWaitsWhenThePlayerStandsOnAPolygonItCannotReach()
    {
        BuildLevel(new Vector3(45f, 0f, 15f), 100f, new Vector3(5f, 0f, 15f), AIState.idle);

        Assert.False(RunToPlayer(60, p => { }));
        Assert.Null(AINavigation.aStar.GetPath(enemy.navigation.currentPolygon, player.currentPolygon, enemy.navigation));
        Assert.True(enemy.navigation.destinationBlocked);
        Assert.Equal(AIMoveType.stand, enemy.motion.moveType);
        Assert.Equal(new Vector3(5f, 0f, 15f), enemy.transform.position);
    }

    [Fact]
    public void ARangedSpotIsPulledBackOntoTheMeshAndOneCutTooShortLeavesTheEnemyStuck()
    {
        BuildLevel(new Vector3(25f, 0f, 5f), 100f, new Vector3(28f, 0f, 5f), AIState.idle);
        Engine.Step(2);

        // 6 back towards the enemy lies past the mesh's end at x 30: the spot is pulled back
        // to about 5, enough.
        enemy.motion.SetRangedTarget(player, 6f, AIMoveType.run);
        Assert.False(enemy.motion.isStuck);

        // Cut from 10 to about 5, under the 60 percent AIMovement needs.
        enemy.motion.SetRangedTarget(player, 10f, AIMoveType.run);
        Assert.True(enemy.motion.isStuck);

        // Stuck, it waits where it stands; stopping its motion ends the wait with the time left.
        enemy.motion.WhileAtRange(player, 5f);
        Engine.Step(30);
        enemy.motion.StopAllMotion();
        Engine.Step(10);
        Assert.InRange(enemy.motion.remaining, 4f, 4.6f);
        enemy.motion.SetRangedTarget(player, 10f, AIMoveType.run);
        enemy.motion.WhileAtRangeScanning(player, 1f, 5f);
        Engine.Step(30);
        enemy.motion.StopAllMotion();
        Engine.Step(10);
        Assert.InRange(enemy.motion.remaining, 4f, 4.6f);
    }

    [Fact]
    public void EnemyGoesRoundAnObstacleInItsWay()
    {
        LayerMask.names[8] = "Obstacle";
        BuildLevel(new Vector3(28f, 0f, 5f), 100f, new Vector3(2f, 0f, 5f), AIState.idle);
        GameObject rock = new GameObject("Rock");
        rock.layer = 8;
        // Standing on the ground, 2 wide across the way and 4 along it.
        rock.transform.position = new Vector3(15f, 1f, 5f);
        rock.transform.localScale = new Vector3(2f, 2f, 4f);
        rock.AddComponent<BoxCollider>();
        rock.AddComponent<Obstacle>();

        Assert.True(RunToPlayer(900, p =>
            Assert.False(Mathf.Abs(p.x - 15f) < 1f && Mathf.Abs(p.z - 5f) < 2f, "walked into the rock at " + p)));

        // A thing on the obstacle layer that is no Obstacle is logged, and navigation goes on.
        Object.DestroyImmediate(rock.GetComponent<Obstacle>());
        enemy.transform.position = new Vector3(2f, 0f, 5f);
        RunToPlayer(60, p => { });
        Assert.Contains(Engine.log, l => l.StartsWith("obstacle error: Rock"));
        Assert.DoesNotContain(Engine.log, l => l.StartsWith("Exception"));
    }

    [Fact]
    public void EnemySleepsOutOfRangeWakesInRangeTurnsHostileOnSightAndSleepsWhenThePlayerLeaves()
    {
        BuildLevel(new Vector3(5f, 0f, 5f), 10f, new Vector3(25f, 0f, 5f), AIState.asleep);
        enemy.gameObject.AddComponent<AICombatNaginataSamurai>();
        Engine.Step(5);
        Assert.Equal(AIState.asleep, enemy.state);

        // In range but behind the enemy, which looks towards -x.
        player.position = new Vector3(29f, 0f, 5f);
        Engine.Step(3);
        Assert.Equal(AIState.idle, enemy.state);

        player.position = new Vector3(18f, 0f, 5f);
        Engine.Step(3);
        Assert.Equal(AIState.hostile, enemy.state);

        player.position = new Vector3(5f, 0f, 5f);
        Engine.Step(3);
        Assert.Equal(AIState.asleep, enemy.state);
    }

    [Fact]
    public void AForcedLeashLetsGoIntoIdleAndAnEnemyThenWaitsAgainForAnUnreachableHero()
    {
        // The hero stands off the mesh, where no enemy can reach him.
        BuildLevel(new Vector3(35f, 0f, 5f), 100f, new Vector3(5f, 0f, 15f), AIState.idle);
        enemy.gameObject.AddComponent<AICombatNaginataSamurai>();
        Engine.Step(3);
        Assert.Equal(AIState.idle, enemy.state);

        // Let go, it sights him again, waits, and turns on him once he steps onto the mesh.
        AIObject.ForceAllLeashed(true);
        AIObject.ForceAllLeashed(false);
        enemy.OnTargetAcquired(player.GetComponent<PlayerEyesAndRange>());
        player.position = new Vector3(25f, 0f, 15f);
        Engine.Step(3);
        Assert.Equal(AIState.hostile, enemy.state);

        AIObject.ForceAllLeashed(true);
        AIObject.ForceAllLeashed(false);
        Assert.Equal(AIState.idle, enemy.state);
    }
}
