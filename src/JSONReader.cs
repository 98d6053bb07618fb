/*
 * Searches decoded JSON data made of ArrayList and Hashtable nodes, depth-first, for the first
 * entry whose key text equals the given key, and returns that entry's value or null when nothing
 * matches.
 */
using UnityEngine;
using System.Collections;

public class JSONReader : MonoBehaviour {
    public static object SearchValueForKey (object o, string key) {
        if (o is ArrayList) {
            return SearchValueForKey (o as ArrayList, key);
        } else if (o is Hashtable) {
            return SearchValueForKey (o as Hashtable, key);
        } else if (o is DictionaryEntry) {
            DictionaryEntry e = (DictionaryEntry) o;
            // Keys are compared through ToString, so a non-string key can still match; a match
            // stops the search before it descends into that entry's value.
            if (e.Key.ToString () == key)
                return e.Value;
            return SearchValueForKey (e.Value, key);
        }
        return null;
    }

    public static object SearchValueForKey (ArrayList al, string key) {
        foreach (object o in al) {
            object value = SearchValueForKey (o, key);
            if (value != null) return value;
        }
        return null;
    }

    public static object SearchValueForKey (Hashtable ht, string key) {
        foreach (DictionaryEntry entry in ht) {
            object value = SearchValueForKey (entry, key);
            if (value != null) return value;
        }
        return null;
    }

}
