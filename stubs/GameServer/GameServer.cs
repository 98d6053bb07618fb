// Stands in for the game's web server: a plain HTTP server on a loopback address that serves the
// files of web/ and answers the game's scripts (connect.php, save.php, highscores.php, login.php)
// from state kept in memory. people.json seeds it: the signed-in user and friends, the games they
// saved and the challenges still open; what the game adds lives only as long as the server.
using System;
using System.Collections.Generic;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Security.Cryptography;
using System.Text;
using System.Text.Json;
using System.Threading;

public class GameServer
{
	class Member { public string id, name, firstName, picture; }
	class Game { public int id, score, character, level; public string owner, stats; }
	class Challenge { public int id; public string hash, date, challenged; public Game game; public bool done; }

	readonly HttpListener listener = new HttpListener();
	readonly string webRoot;
	readonly List<Member> people = new List<Member>();
	readonly List<Game> games = new List<Game>();
	readonly List<Challenge> challenges = new List<Challenge>();
	readonly string defaultUser;
	Member user;

	/// <summary>The server's base address, e.g. http://127.0.0.1:5000/ (the game's page lives at index.html).</summary>
	public readonly string address;

	/// <summary>Serves web/ beside this assembly on a free loopback port, with people.json beside it.</summary>
	public GameServer() : this(null, null, "127.0.0.1", 0) { }

	public GameServer(string webRoot, string peopleFile, string host, int port)
	{
		this.webRoot = Path.GetFullPath(webRoot ?? Path.Combine(AppContext.BaseDirectory, "web"));
		using (JsonDocument doc = JsonDocument.Parse(File.ReadAllText(peopleFile ?? Path.Combine(AppContext.BaseDirectory, "people.json"))))
		{
			foreach (JsonElement p in doc.RootElement.GetProperty("people").EnumerateArray())
			{
				Member m = new Member();
				m.id = p.GetProperty("facebookId").GetString();
				m.name = p.GetProperty("name").GetString();
				m.firstName = p.GetProperty("firstName").GetString();
				m.picture = p.GetProperty("picture").GetString();
				people.Add(m);
			}
			defaultUser = doc.RootElement.GetProperty("user").GetString();
			foreach (JsonElement s in doc.RootElement.GetProperty("games").EnumerateArray())
				Keep(s.GetProperty("owner").GetString(), s.GetProperty("score").GetInt32(), s.GetProperty("character").GetInt32(),
					s.GetProperty("stats").GetString(), s.GetProperty("level").GetInt32());
			foreach (JsonElement s in doc.RootElement.GetProperty("challenges").EnumerateArray())
				Open(FindGame(s.GetProperty("game").GetInt32().ToString()), Find(s.GetProperty("challenged").GetString()), s.GetProperty("date").GetString());
		}
		user = Find(defaultUser);
		if (port == 0)
		{
			// HttpListener cannot pick a port itself: borrow a free one from the system.
			TcpListener probe = new TcpListener(IPAddress.Loopback, 0);
			probe.Start();
			port = ((IPEndPoint)probe.LocalEndpoint).Port;
			probe.Stop();
		}
		address = "http://" + host + ":" + port + "/";
		listener.Prefixes.Add(address);
		listener.Start();
		Thread t = new Thread(Serve);
		t.IsBackground = true;
		t.Start();
	}

	/// <summary>Starts a server on a free loopback port, serving web/ beside this assembly.</summary>
	public static GameServer Start()
	{
		return new GameServer();
	}

	public void Stop()
	{
		listener.Close();
	}

	/// <summary>The same signature as the game's Support.GetHash: lowercase hex MD5 of the UTF-8 text.</summary>
	public static string Hash(string text)
	{
		return Convert.ToHexString(MD5.HashData(Encoding.UTF8.GetBytes(text))).ToLowerInvariant();
	}

	void Serve()
	{
		while (listener.IsListening)
		{
			HttpListenerContext c;
			try { c = listener.GetContext(); }
			catch (Exception) { return; }
			try { Handle(c); }
			catch (Exception e)
			{
				try { Reply(c, 500, "text/plain", e.Message); }
				catch (Exception) { }
			}
		}
	}

	void Handle(HttpListenerContext c)
	{
		string path = Uri.UnescapeDataString(c.Request.Url.AbsolutePath).TrimStart('/');
		Dictionary<string, string> q = Fields(c.Request.Url.Query.TrimStart('?'));
		if (c.Request.HttpMethod == "POST")
		{
			using (StreamReader r = new StreamReader(c.Request.InputStream)) foreach (KeyValuePair<string, string> f in Fields(r.ReadToEnd())) q[f.Key] = f.Value;
		}
		if (path == "scripts/connect.php") Reply(c, 200, "text/plain", Connect(q));
		else if (path == "scripts/save.php") Reply(c, 200, "text/plain", Save(q));
		else if (path == "scripts/highscores.php") Reply(c, 200, "text/plain", Highscores(q));
		else if (path == "scripts/login.php")
		{
			// Signs in (the named person, or the people file's user) and sends the page back to the
			// game with the same parameters; a game saved before sign-in becomes the user's.
			user = Find(Get(q, "user")) ?? Find(defaultUser);
			Game g = FindGame(Get(q, "game"));
			if (g != null && g.owner == null) g.owner = user.id;
			c.Response.Redirect(address + "index.html" + c.Request.Url.Query);
			Reply(c, 302, "text/plain", "");
		}
		else
		{
			string file = Path.GetFullPath(Path.Combine(webRoot, path));
			if (file.StartsWith(webRoot + Path.DirectorySeparatorChar) && File.Exists(file)) Reply(c, 200, Type(file), File.ReadAllBytes(file));
			else Reply(c, 404, "text/plain", "not found");
		}
	}

	string Connect(Dictionary<string, string> q)
	{
		string action = Get(q, "action");
		if (action == "logout") user = null;
		if (user == null) return "no session";

		if (action == "collect")
		{
			Dictionary<string, object> reply = new Dictionary<string, object>();
			foreach (string field in Get(q, "fields").Split(','))
			{
				if (field == "user") reply["user"] = Json(user);
				else if (field == "friends") reply["friends"] = Friends(Get(q, "filter"), Get(q, "limit"));
				else if (field == "challenges") reply["challenges"] = OpenChallenges(Get(q, "challenge"), Get(q, "limit"));
			}
			return JsonSerializer.Serialize(reply);
		}
		if (action == "challenge")
		{
			if (Get(q, "signature") != Hash(Get(q, "game") + Get(q, "challenged"))) return Error("bad signature");
			Game g = FindGame(Get(q, "game"));
			Member friend = Find(Get(q, "challenged"));
			if (g == null || g.owner != user.id) return Error("no such game");
			if (friend == null || friend == user) return Error("no such friend");
			Open(g, friend, DateTime.UtcNow.ToString("yyyy-MM-dd"));
			return Success();
		}
		if (action == "compare")
		{
			string hash = Get(q, "challenge");
			if (Get(q, "signature") != Hash(hash + Get(q, "score") + Get(q, "character") + Get(q, "stats"))) return Error("bad signature");
			Challenge ch = challenges.Find(x => x.hash == hash && x.challenged == user.id && !x.done);
			if (ch == null) return Error("no open challenge");
			ch.done = true;
			return Success();
		}
		return Error("unknown action");
	}

	/// <summary>Stores a game under the next id.</summary>
	Game Keep(string owner, int score, int character, string stats, int level)
	{
		Game g = new Game();
		g.id = games.Count + 1;
		g.owner = owner;
		g.score = score;
		g.character = character;
		g.stats = stats;
		g.level = level;
		games.Add(g);
		return g;
	}

	/// <summary>The friend is challenged to beat the game.</summary>
	void Open(Game g, Member friend, string date)
	{
		Challenge ch = new Challenge();
		ch.id = challenges.Count + 1;
		ch.hash = Hash("challenge" + ch.id + g.id + friend.id);
		ch.date = date;
		ch.challenged = friend.id;
		ch.game = g;
		challenges.Add(ch);
	}

	string Save(Dictionary<string, string> q)
	{
		string uid = Get(q, "uid");
		if (Get(q, "signature") != Hash(Get(q, "score") + Get(q, "character") + Get(q, "stats") + Get(q, "level") + uid)) return Error("bad signature");
		if (uid != "" && (user == null || user.id != uid)) return Error("no session");
		Game g = Keep(uid == "" ? null : uid, int.Parse(Get(q, "score")), int.Parse(Get(q, "character")), Get(q, "stats"), int.Parse(Get(q, "level")));
		Dictionary<string, object> reply = new Dictionary<string, object>();
		reply["game"] = g.id;
		return JsonSerializer.Serialize(reply);
	}

	/// <summary>Each person's best game of the level, highest first.</summary>
	string Highscores(Dictionary<string, string> q)
	{
		int level = int.Parse(Get(q, "level"));
		List<Game> best = new List<Game>();
		foreach (Game g in games)
		{
			if (g.level != level || g.owner == null) continue;
			Game had = best.Find(x => x.owner == g.owner);
			if (had == null) best.Add(g);
			else if (g.score > had.score) best[best.IndexOf(had)] = g;
		}
		best.Sort((a, b) => b.score.CompareTo(a.score));
		List<object> list = new List<object>();
		foreach (Game g in best.GetRange(0, Math.Min(best.Count, Limit(Get(q, "limit"), 10)[1])))
		{
			Dictionary<string, object> e = Json(Find(g.owner));
			e["score"] = g.score;
			list.Add(e);
		}
		Dictionary<string, object> reply = new Dictionary<string, object>();
		reply["highscores"] = list;
		return JsonSerializer.Serialize(reply);
	}

	/// <summary>Everyone but the user whose name holds every comma-separated word of the filter, by name.</summary>
	List<object> Friends(string filter, string limit)
	{
		List<Member> found = new List<Member>();
		foreach (Member m in people)
		{
			bool match = m != user;
			foreach (string word in filter.Split(',', StringSplitOptions.RemoveEmptyEntries | StringSplitOptions.TrimEntries))
				match &= m.name.Contains(word, StringComparison.OrdinalIgnoreCase);
			if (match) found.Add(m);
		}
		found.Sort((a, b) => string.CompareOrdinal(a.name, b.name));
		int[] l = Limit(limit, found.Count);
		List<object> list = new List<object>();
		for (int i = l[0]; i < found.Count && i < l[0] + l[1]; i++) list.Add(Json(found[i]));
		return list;
	}

	/// <summary>The user's open challenges (or the one with the given hash), newest first.</summary>
	List<object> OpenChallenges(string hash, string limit)
	{
		List<object> list = new List<object>();
		int[] l = Limit(limit, challenges.Count);
		for (int i = challenges.Count - 1; i >= 0 && list.Count < l[1]; i--)
		{
			Challenge ch = challenges[i];
			if (ch.done || ch.challenged != user.id || (hash != "" && ch.hash != hash)) continue;
			string[] stats = ch.game.stats.Split(',');
			Dictionary<string, object> character = new Dictionary<string, object>();
			character["id"] = ch.game.character;
			character["speed"] = int.Parse(stats[0]);
			character["attack"] = int.Parse(stats[1]);
			character["defence"] = int.Parse(stats[2]);
			Dictionary<string, object> e = new Dictionary<string, object>();
			e["id"] = ch.id;
			e["hash"] = ch.hash;
			e["score"] = ch.game.score;
			e["date"] = ch.date;
			e["challenger"] = Json(Find(ch.game.owner));
			e["character"] = character;
			e["level"] = ch.game.level;
			list.Add(e);
		}
		return list;
	}

	/// <summary>"first,amount" or "amount" (everything when absent) as {first, amount}.</summary>
	static int[] Limit(string limit, int all)
	{
		string[] p = limit.Split(',');
		if (limit == "") return new int[] { 0, all };
		if (p.Length == 1) return new int[] { 0, int.Parse(p[0]) };
		return new int[] { int.Parse(p[0]), int.Parse(p[1]) };
	}

	Dictionary<string, object> Json(Member m)
	{
		Dictionary<string, object> e = new Dictionary<string, object>();
		e["facebookId"] = m.id;
		e["name"] = m.name;
		e["firstName"] = m.firstName;
		e["picture"] = address + m.picture;
		return e;
	}

	Member Find(string id)
	{
		return people.Find(m => m.id == id);
	}

	Game FindGame(string id)
	{
		return games.Find(g => g.id.ToString() == id);
	}

	static string Success()
	{
		return "{\"result\":\"success\"}";
	}

	static string Error(string message)
	{
		Dictionary<string, object> reply = new Dictionary<string, object>();
		reply["result"] = "error";
		reply["message"] = message;
		return JsonSerializer.Serialize(reply);
	}

	static string Get(Dictionary<string, string> q, string name)
	{
		string v;
		return q.TryGetValue(name, out v) ? v : "";
	}

	static Dictionary<string, string> Fields(string encoded)
	{
		Dictionary<string, string> d = new Dictionary<string, string>();
		foreach (string pair in encoded.Split('&', StringSplitOptions.RemoveEmptyEntries))
		{
			int eq = pair.IndexOf('=');
			string k = eq < 0 ? pair : pair.Substring(0, eq), v = eq < 0 ? "" : pair.Substring(eq + 1);
			d[WebUtility.UrlDecode(k)] = WebUtility.UrlDecode(v);
		}
		return d;
	}

	static string Type(string file)
	{
		switch (Path.GetExtension(file))
		{
			case ".png": return "image/png";
			case ".ogg": return "audio/ogg";
			case ".html": return "text/html";
			default: return "text/plain";
		}
	}

	static void Reply(HttpListenerContext c, int status, string type, string text)
	{
		Reply(c, status, type, Encoding.UTF8.GetBytes(text));
	}

	static void Reply(HttpListenerContext c, int status, string type, byte[] body)
	{
		c.Response.StatusCode = status;
		c.Response.ContentType = type;
		c.Response.ContentLength64 = body.Length;
		c.Response.OutputStream.Write(body, 0, body.Length);
		c.Response.Close();
	}
}
