using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using System.Security.Cryptography;
using System.Text;

/// <summary>
/// What the game reads from the web page that holds it: the parameters of the page's query
/// (facebook, mode, game, score, ach, signature, hash, language), the page's folder as the server
/// address, and the hash that signs requests to the server.
/// </summary>
public static class Support {
	private static Dictionary<string, string> parameters = new Dictionary<string, string>();
	private static string readFrom = null;

	/// <summary>
	/// The folder of the page, ending in "/": http://host/game/index.html?a=1 gives http://host/game/.
	/// </summary>
	public static string absoluteAddress {
		get {
			string url = Application.absoluteURL ?? string.Empty;
			int end = url.IndexOfAny(new char[] { '?', '#' });
			if (end >= 0) {
				url = url.Substring(0, end);
			}
			return url.Substring(0, url.LastIndexOf('/') + 1);
		}
	}

	public static string GetParameter(string name) {
		return GetParameter(name, string.Empty);
	}

	public static string GetParameter(string name, string defaultValue) {
		ReadParameters();
		string value;
		if (parameters.TryGetValue(name, out value)) {
			return value;
		}
		return defaultValue;
	}

	/// <summary>
	/// Completes once the page's parameters are read; they come with the page's address, so that is
	/// at once.
	/// </summary>
	public static Coroutine WaitForParameters() {
		return Coroutines.Run(Read());
	}

	private static IEnumerator Read() {
		ReadParameters();
		yield break;
	}

	/// <summary>
	/// Parses the query of the page's address, again whenever the address changes.
	/// </summary>
	private static void ReadParameters() {
		string url = Application.absoluteURL ?? string.Empty;
		if (url == readFrom) {
			return;
		}
		readFrom = url;
		parameters.Clear();
		int start = url.IndexOf('?');
		if (start < 0) {
			return;
		}
		string query = url.Substring(start + 1);
		int fragment = query.IndexOf('#');
		if (fragment >= 0) {
			query = query.Substring(0, fragment);
		}
		foreach (string pair in query.Split('&')) {
			if (pair.Length == 0) {
				continue;
			}
			int eq = pair.IndexOf('=');
			string name = eq < 0 ? pair : pair.Substring(0, eq);
			string value = eq < 0 ? string.Empty : pair.Substring(eq + 1);
			parameters[Unescape(name)] = Unescape(value);
		}
	}

	private static string Unescape(string s) {
		return System.Uri.UnescapeDataString(s.Replace('+', ' '));
	}

	/// <summary>
	/// Lowercase hex MD5 of the UTF-8 bytes, the hash the game server checks signatures with.
	/// </summary>
	public static string GetHash(string s) {
		byte[] hash;
		using (MD5 md5 = MD5.Create()) {
			hash = md5.ComputeHash(Encoding.UTF8.GetBytes(s));
		}
		StringBuilder build = new StringBuilder();
		foreach (byte b in hash) {
			build.Append(b.ToString("x2"));
		}
		return build.ToString();
	}
}
