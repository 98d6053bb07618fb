// The start: plays the engine web player's part and no more. It starts the game web server
// stand-in on loopback (unless an address is given), sets the page address with its parameters,
// registers the scenes, loads the boot scene and runs frames on typed commands (see README).
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using UnityEngine;

public static class Program
{
    const string Usage = "commands: frames N | click ELEMENT_ID | click X Y | key KEY | button NAME | release NAME | axis NAME VALUE | type TEXT | send OBJECT METHOD VALUE | screen | scene | log | quit";

    public static int Main(string[] args)
    {
        // Page parameters: --facebook=1 --language=us --mode=redirect ... ; --address=URL uses a running server;
        // --prefs=FILE keeps the player's saved settings in that file between runs.
        string address = null, prefs = null;
        List<string> query = new List<string>();
        foreach (string a in args)
        {
            if (!a.StartsWith("--") || !a.Contains("=")) { Console.Error.WriteLine("usage: Host [--address=URL] [--prefs=FILE] [--PARAMETER=VALUE ...]"); return 2; }
            string key = a.Substring(2, a.IndexOf('=') - 2), value = a.Substring(a.IndexOf('=') + 1);
            if (key == "address") address = value;
            else if (key == "prefs") prefs = value;
            else query.Add(Uri.EscapeDataString(key) + "=" + Uri.EscapeDataString(value));
        }
        GameServer server = null;
        if (address == null)
        {
            server = GameServer.Start();
            address = server.address;
        }
        Start(address, string.Join("&", query), prefs);
        Console.WriteLine("page " + Application.absoluteURL + "  scene " + Application.loadedLevelName);
        Console.WriteLine(Usage);

        string command;
        while ((command = Console.ReadLine()) != null)
        {
            command = command.Trim();
            if (command.Length == 0 || command.StartsWith("#")) continue;
            if (command == "quit") break;
            try { Console.WriteLine(Run(command)); }
            catch (Exception e) { Console.WriteLine("error: " + e.Message); }
        }
        if (server != null) server.Stop();
        return 0;
    }

    public static void Start(string serverAddress, string query) { Start(serverAddress, query, null); }

    /// <summary>Sets the page the game runs in (and where its saved settings are kept) and loads the boot scene.</summary>
    public static void Start(string serverAddress, string query, string prefsFile)
    {
        Engine.Reset();
        PlayerPrefs.file = prefsFile;
        PlayerPrefs.Load();
        Application.absoluteURL = serverAddress.TrimEnd('/') + "/index.html" + (query.Length > 0 ? "?" + query : "");
        Resources.folder = Path.Combine(AppContext.BaseDirectory, "Resources");
        Scenes.RegisterAll();
        Engine.LoadScene(Scenes.Boot);
    }

    /// <summary>Runs one typed command and returns what it prints.</summary>
    public static string Run(string command)
    {
        string[] p = command.Split(new[] { ' ' }, StringSplitOptions.RemoveEmptyEntries);
        switch (p[0])
        {
            case "frames":
                Engine.Step(p.Length > 1 ? int.Parse(p[1]) : 1);
                return "frame " + Time.frameCount + "  scene " + Application.loadedLevelName;
            case "click":
                if (p.Length == 3) { Engine.Click(Float(p[1]), Float(p[2])); return "click queued"; }
                Rect r = Master2D.Rectangle(p[1]);
                Engine.Click(r.center.x, r.center.y);
                return "click queued at " + r.center;
            case "key": Engine.Key(p[1]); return "key queued";
            case "button": Engine.PressButton(p[1]); return "button down queued";
            case "release": Engine.ReleaseButton(p[1]); return "button up queued";
            case "axis": Engine.SetAxis(p[1], Float(p[2])); return "axis queued";
            case "type": Engine.Type(command.Substring(5)); return "text queued";
            case "send":
                GameObject go = GameObject.Find(p[1]);
                if (go == null) return "no object " + p[1];
                go.SendMessage(p[2], p.Length > 3 ? string.Join(" ", p, 3, p.Length - 3) : null, SendMessageOptions.DontRequireReceiver);
                return "sent";
            case "screen":
                List<GUIRecord> shown = Engine.screen.FindAll(g => !string.IsNullOrEmpty(g.text) || g.texture != null);
                return string.Join(System.Environment.NewLine, shown.ConvertAll(g => g.ToString()));
            case "scene":
                Camera cam = Camera.main;
                return Application.loadedLevelName + (cam == null ? "" : "  camera at " + cam.transform.position + " facing " + cam.transform.eulerAngles);
            case "log":
                int from = Math.Max(0, Engine.log.Count - (p.Length > 1 ? int.Parse(p[1]) : 20));
                return string.Join(System.Environment.NewLine, Engine.log.GetRange(from, Engine.log.Count - from));
            default: return Usage;
        }
    }

    static float Float(string s) { return float.Parse(s, CultureInfo.InvariantCulture); }
}
