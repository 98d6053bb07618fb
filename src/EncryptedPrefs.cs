/*
 * Keeps a string dictionary in PlayerPrefs as a single '|'-separated record under "_ep". A hash of
 * that record, together with the hashed constant, is stored under "_sp". Every accessor calls Load
 * first; Load reads the record once per session and drops it when the hash does not match. Set
 * writes the whole dictionary back at once. The typed getters parse the stored strings, and the
 * overloads with a default add it to memory without saving.
 */
using UnityEngine;
using System.Collections.Generic;
using System.Text;

public class EncryptedPrefs {
	const string key = "_ep";
	const string hash = "_sp";
	const string pass = "PREFS_HASH_SALT_PLACEHOLDER";
	const char mainSep = '|';
	/// <summary>
	/// In-memory copy, filled once by Load and used for all reads and writes afterward.
	/// </summary>
	private static Dictionary<string, string> content = new Dictionary<string, string>();
	private static bool loaded = false;
	
	public static void Set(string key, string value) {
		Load();
		if (!content.ContainsKey(key)) {
			content.Add(key, value);
		}
		else {
			content[key] = value;
		}
		Save();
	}
	
	public static string Get(string key) {
		Load();
		// A missing key throws KeyNotFoundException; use the overloads with a default when the key
		// may be absent.
		return content[key];
	}
	
	public static float GetFloat(string key) {
		Load();
		return float.Parse(content[key]);
	}
	
	public static bool GetBool(string key) {
		Load();
		return bool.Parse(content[key]);
	}
	
	public static int GetInt(string key) {
		Load();
		return int.Parse(content[key]);
	}
	
	public static string Get(string key, string def) {
		Load();
		if (!content.ContainsKey(key)) {
			// The default is kept in memory only and reaches PlayerPrefs on the next Set.
			content[key] = def;
		}
		return content[key];
	}
	
	public static float GetFloat(string key, float def) {
		Load();
		if (!content.ContainsKey(key)) {
			content[key] = def.ToString();
		}
		return float.Parse(content[key]);
	}
	
	public static bool GetBool(string key, bool def) {
		Load();
		if (!content.ContainsKey(key)) {
			content[key] = def.ToString();
		}
		return bool.Parse(content[key]);
	}
	
	public static int GetInt(string key, int def) {
		Load();
		if (!content.ContainsKey(key)) {
			content[key] = def.ToString();
		}
		return int.Parse(content[key]);
	}
	
	private static void DebugContent(string pre) {
		StringBuilder build = new StringBuilder(pre);
		foreach (KeyValuePair <string, string> kvp in content) {
			build.Append(kvp.Key);
			build.Append(":");
			build.Append(kvp.Value);
			build.Append("\n");
		}
		Debug.Log(build.ToString());
	}
	
	private static void Load() {
		if (!loaded) {
			content.Clear();
			// If either entry is missing or the hashes differ, content stays empty for the
			// session, and the next Set overwrites the stored record.
			if (PlayerPrefs.HasKey(key) && PlayerPrefs.HasKey(hash)) {
				string s = PlayerPrefs.GetString(key);
				string h1 = PlayerPrefs.GetString(hash);
				string h2 = Support.GetHash(s + Support.GetHash(pass));
				if (h1 == h2) {
					string[] ss = s.Split(mainSep);
					// Keys and values alternate. "a|1|b|2|" splits into five parts and the
					// trailing empty part is skipped, giving a=1 and b=2. Keys and values must
					// therefore not contain '|'.
					for (int i = 0; i < ss.Length - 1; i += 2) {
						content.Add(ss[i], ss[i+1]);
					}
				}
			}
			loaded = true;
		}
	}
	
	private static void Save() {
		StringBuilder build = new StringBuilder();
		foreach (KeyValuePair <string, string> kvp in content) {
			build.Append(kvp.Key);
			build.Append(mainSep);
			build.Append(kvp.Value);
			build.Append(mainSep);
		}
		PlayerPrefs.SetString(key, build.ToString());
		// Appending the hashed constant after the record reproduces the same s + GetHash(pass)
		// input that Load hashes for comparison.
		build.Append(Support.GetHash(pass));
		PlayerPrefs.SetString(hash, Support.GetHash(build.ToString()));
	}
}
