/*
 * Static store for player settings kept in EncryptedPrefs: chosen character name, last level,
 * per-character speed, attack and defence stats, and level points. Stats go through three
 * dictionaries keyed by character ID. Each entry is a StatType, loaded from prefs the first time
 * that character is asked for and written back on every set. Challenger name and portrait live
 * only in static fields and are not persisted.
 */
using UnityEngine;
using System.Collections.Generic;

public class PlayerCharSettings : MonoBehaviour
{
    /// <summary>
    /// Cached stat for one character; the prefs key is the prefix plus the character ID, e.g.
    /// "_speed_" and "a" give "_speed_a", and the value reads 0 when the key is missing.
    /// </summary>
    internal class StatType
    {
        public string entry = string.Empty;
        public int val = -1;
        public StatType (string pre, string character)
        {
            entry = pre + character;
            val = EncryptedPrefs.GetInt (entry, 0);
        }
        /// <summary>
        /// Updates the cache and the stored value together, storing the number as a string.
        /// </summary>
        public void Set (int i)
        {
            val = i;
            EncryptedPrefs.Set (entry, val.ToString ());
        }
    }

    public const int maxValue = 10;

    static string _challenger = string.Empty;

    static Texture2D _characterPortrait;

    /// <summary>
    /// GetStatFor and SetStatFor use these same dictionaries, so the named and the generic
    /// accessors share one cache per stat.
    /// </summary>
    static Dictionary<string,StatType> speeds = new Dictionary<string,StatType> ();
    static Dictionary<string,StatType> attacks = new Dictionary<string,StatType> ();
    static Dictionary<string,StatType> defence = new Dictionary<string,StatType> ();

    public static string characterName {
        get {
            return EncryptedPrefs.Get ("_cname", "babydoll");
        }
        set {
            EncryptedPrefs.Set ("_cname", value);
        }
    }

    public static string challengerName {
        get {
            return _challenger;
        }
        set {
            _challenger = value;
        }
    }

    public static Texture2D characterPortrait {
        get {
            return _characterPortrait;
        }
        set {
            _characterPortrait = value;
        }
    }

    public static string lastLevelID {
        get {
            return EncryptedPrefs.Get ("_level", "_FeudalJapan Exterior");
        }
        set {
            EncryptedPrefs.Set ("_level", value);
        }
    }

    /// <summary>
    /// Lazily creates the entry, so only the first read for a character hits prefs; a value written
    /// to prefs by other code under the same key is then not seen.
    /// </summary>
    static int GetDict (Dictionary<string, StatType> dict, string pre, string name)
    {
        if (!dict.ContainsKey (name)) {
            dict.Add (name, new StatType (pre, name));
        }
        return dict [name].val;
    }

    /// <summary>
    /// Creating the entry first loads the old value once; Set then overwrites it in both cache and
    /// prefs.
    /// </summary>
    static void SetDict (Dictionary<string, StatType> dict, string pre, string name, int val)
    {
        if (!dict.ContainsKey (name)) {
            dict.Add (name, new StatType (pre, name));
        }
        dict [name].Set (val);
    }

    public static int GetSpeedFor (string characterID)
    {
        return GetDict (speeds, "_speed_", characterID);
    }

    public static void SetSpeedFor (string characterID, int speed)
    {
        SetDict (speeds, "_speed_", characterID, speed);
    }

    public static int GetDefenceFor (string characterID)
    {
        return GetDict (defence, "_defence_", characterID);
    }

    public static void SetDefenceFor (string characterID, int def)
    {
        SetDict (defence, "_defence_", characterID, def);
    }

    public static int GetAttackFor (string characterID)
    {
        return GetDict (attacks, "_attack_", characterID);
    }

    public static void SetAttackFor (string characterID, int attack)
    {
        SetDict (attacks, "_attack_", characterID, attack);
    }

    public static int GetStatFor (string statName, string characterID)
    {
        Dictionary<string, StatType> ds;
        switch (statName) {
        case "speed": ds = speeds; break;
        case "attack": ds = attacks; break;
        case "defence": ds = defence; break;
        default: ds = null; break;
        }
        // The prefix is built from the stat name, so "speed" yields "_speed_", the same key
        // GetSpeedFor uses.
        return GetDict (ds, string.Concat ("_", statName, "_"), characterID);
    }

    public static void SetStatFor (string statName, string characterID, int statValue)
    {
        Dictionary<string, StatType> ds;
        switch (statName) {
        case "speed": ds = speeds; break;
        case "attack": ds = attacks; break;
        case "defence": ds = defence; break;
        default: ds = null; break;
        }
        SetDict (ds, string.Concat ("_", statName, "_"), characterID, statValue);
    }


    #region Level Points
    /// <summary>
    /// Level points are not cached: every read and add goes straight to EncryptedPrefs.
    /// </summary>
    public static int GetLevelPointsFor (string characterID)
    {
        return EncryptedPrefs.GetInt ("_lp_" + characterID, 0);
    }

    /// <summary>
    /// Same key scheme as GetLevelPointsFor, with the current characterName as the ID.
    /// </summary>
    public static int GetLevelPoints ()
    {
        return EncryptedPrefs.GetInt ("_lp_" + characterName, 0);
    }

    public static void AddLevelPointsFor (string characterID, int points)
    {
        // Read-modify-write: with 30 stored, adding 5 stores "35"; a negative points value
        // subtracts.
        points += GetLevelPointsFor (characterID);
        EncryptedPrefs.Set ("_lp_" + characterID, points.ToString ());
    }

    public static void AddLevelPoints (int points)
    {
        points += GetLevelPoints ();
        EncryptedPrefs.Set ("_lp_" + characterName, points.ToString ());
    }

    /// <summary>
    /// Kept under its own key; the Add methods above do not change it.
    /// </summary>
    public static int totalLevelPoints {
        get {
            return EncryptedPrefs.GetInt ("_lpoints", 0);
        }
        set {
            EncryptedPrefs.Set ("_lpoints", value.ToString ());
        }
    }
    #endregion
}
