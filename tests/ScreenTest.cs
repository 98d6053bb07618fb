using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using Xunit;

/// <summary>
/// Runs the game as the host does: a fresh game web server stand-in on one loopback port (the game
/// keeps picture addresses across scenes), the page's parameters, the scenes registered and the
/// boot scene loaded. Input is queued and frames are stepped as typed commands would.
/// </summary>
public abstract class ScreenTest : GameTest
{
    static readonly int port = FreePort();

    static int FreePort()
    {
        System.Net.Sockets.TcpListener probe = new System.Net.Sockets.TcpListener(System.Net.IPAddress.Loopback, 0);
        probe.Start();
        int p = ((System.Net.IPEndPoint)probe.LocalEndpoint).Port;
        probe.Stop();
        return p;
    }
    protected readonly GameServer server;
    readonly string prefs = System.IO.Path.GetTempFileName();

    protected ScreenTest() { server = new GameServer(null, null, "127.0.0.1", port); }

    public override void Dispose()
    {
        base.Dispose();
        server.Stop();
        System.IO.File.Delete(prefs);
    }

    /// <summary>Boots the game in a page with these parameters, e.g. "facebook=1&amp;language=us".</summary>
    protected void Boot(string query) { Program.Start(server.address, query, prefs); }

    /// <summary>Loads the page again: the game starts afresh, the player's saved settings stay.</summary>
    protected void Reload(string query)
    {
        ResetStatics();
        Boot(query);
    }

    /// <summary>Boots and runs frames until the scene is loaded and its screen settled.</summary>
    protected void BootInto(string query, string scene)
    {
        Boot(query);
        Until(() => Application.loadedLevelName == scene);
        Frames(90);
    }

    protected static void Frames(int n) { Engine.Step(n); }

    /// <summary>Steps frames until the condition holds (at most a minute of game time).</summary>
    protected static void Until(System.Func<bool> condition)
    {
        for (int i = 0; i < 3600 && !condition(); i++) Engine.Step();
        Assert.True(condition(), "still in " + Application.loadedLevelName + " at frame " + Time.frameCount);
    }

    /// <summary>Every collider on the Obstacle layer carries the Obstacle that enemies' avoidance reads.</summary>
    protected static void ObstaclesMarked()
    {
        foreach (Collider c in Object.FindObjectsOfType(typeof(Collider)))
            if (c.gameObject.layer == Prefabs.Obstacle) Assert.True(c.GetComponent<Obstacle>() != null, c.name + " has no Obstacle");
    }

    /// <summary>Clicks the centre of a layout element and lets the click land.</summary>
    protected static void Click(string element)
    {
        Rect r = Master2D.Rectangle(element);
        Engine.Click(r.center.x, r.center.y);
        Engine.Step(Engine.ClickFrames + 2);
    }

    /// <summary>Presses a button for one frame and lets it go.</summary>
    protected static void Tap(string button)
    {
        Engine.PressButton(button);
        Frames(1);
        Engine.ReleaseButton(button);
        Frames(1);
    }

    protected static WaveManager Waves { get { return GameObject.FindWithTag("WaveManager").GetComponent<WaveManager>(); } }

    /// <summary>The enemies in the scene that are not dead.</summary>
    protected static AIObject[] Enemies { get { return ((AIObject[])Object.FindObjectsOfType(typeof(AIObject))).Where(a => a.state != AIState.dead).ToArray(); } }

    /// <summary>The texts and texture names the last frame drew.</summary>
    protected static List<string> Shown()
    {
        return Engine.screen.ConvertAll(g => string.IsNullOrEmpty(g.text) ? "<" + g.texture + ">" : g.text);
    }
}
