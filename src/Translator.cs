/*
 * Holds one subject's translations for one language, loaded from JSON with language, subject and
 * dictionary fields and an optional font field. LoadDictionary can run again on an existing
 * instance and replace its entries, which lets a placeholder object receive its real text later.
 * Translate falls back to the key itself, and the replace methods substitute numbered <<n>>
 * markers in the translated text.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using System.Text;
using System;
/*
	This class loads a dictionary from a JSON text file and provides
	functions for extracting Key=>Value entries from the dictionary.
	Each instance of this class represents a single subject (a set of
	categorized sentences, e.g. 'Greeting', 'Planet_Details',
	'System_Boot', 'Game_Messages', etc), in one. Also has all the
	error checking.
*/

public class Translator {
    protected Dictionary<string, string> dictionary;

    string _language = null;
    string _subject = null;
	string _fontName = null;
    Font _font = null;

    Translator () {

    }

    public Translator (TextAsset textFile) : this (textFile.text, textFile.name) {

    }

    Translator (string text) : this (text, "<unnamed>") {

    }

    public Translator (string text, string name) {
        LoadDictionary (text, name);
    }

    public string language {
        get { return _language; }
    }

    public string subject {
        get { return _subject; }
    }

	public string fontName {
		get { return _fontName; }
	}

    /// <summary>
    /// Returns null for text that fails to decode, is not an object, or lacks a required field or
    /// an object-valued dictionary; decode errors are logged with their position.
    /// </summary>
    protected static Hashtable Parse (string text) {
        object o = JSON.JsonDecode (text);
        if (o == null || !JSON.LastDecodeSuccessful ()) {
            Debug.LogError (JSON.GetLastErrorIndex () + ": " + JSON.GetLastErrorSnippet ());
        } else if (o is Hashtable) {
            Hashtable h = (Hashtable)o;
            if (h.Contains ("language") && h.Contains ("subject") && h.Contains ("dictionary") && (h["dictionary"] is Hashtable)) {
                return h;
            }
        }
        return null;
    }

    Dictionary<string,string> MakeDictionary (Hashtable ht) {
        Dictionary<string,string> dic = new Dictionary<string, string> ();
        foreach (DictionaryEntry de in ht) {
            // Each value must be a string; a number, list or object value makes the cast throw.
            dic.Add ((string)de.Key, (string)de.Value);
        }
        return dic;
    }

    public void LoadDictionary (string text, string name) {
        Hashtable ht = Parse (text);
        if (ht != null) {
            dictionary = MakeDictionary ((Hashtable)ht ["dictionary"]);
            _language = (string)ht ["language"];
            _subject = (string)ht ["subject"];
            // A missing font field leaves fontName null, because the Hashtable indexer returns
            // null for absent keys.
            _fontName = (string)ht["font"];
        } else {
            Debug.Log ("TextAsset '" + name + "' is invalid!\n\"" + text + "\"\n");
            // Invalid text is logged and then throws, and the previous dictionary and fields stay
            // in place.
            throw new System.Exception ("TextAsset '" + name + "' is invalid!\n\"" + text + "\"\n");
        }
    }

    public string Translate (string word) {
        if (word == null)
            return string.Empty;
        // An unknown word, or any word before a dictionary is loaded, comes back unchanged, as
        // with the mirror dictionary.
        if (dictionary == null || !dictionary.ContainsKey(word))
            return word;
        return dictionary [word];
    }

    public string TranslateReplace (string word, params string[] replacements) {
        StringBuilder builder = new StringBuilder (Translate (word));
        // Markers are numbered from 1: the text Level <<1>> of <<2>> with replacements 3 and 10
        // gives Level 3 of 10, and every occurrence of a marker is replaced.
        for (int i = 0; i < replacements.Length; i++) {
            StringBuilder str = new StringBuilder("<<");
            str.Append((i+1).ToString());
            str.Append(">>");
            builder.Replace (str.ToString(), replacements[i]);
        }
        return builder.ToString ();
    }

    public string MultiTranslateReplace (string word, params string[] replacements) {
        StringBuilder builder = new StringBuilder (Translate (word));
        for (int i = 0; i < replacements.Length; i++) {
            StringBuilder str = new StringBuilder("<<");
            str.Append((i+1).ToString());
            str.Append(">>");
            // Each replacement is first looked up as a key in this dictionary and then inserted.
            builder.Replace (str.ToString(), Translate (replacements[i]));
        }
        return builder.ToString ();
    }

    public void DebugContent () {
        Debug.Log (language + " - " + subject);
        foreach (KeyValuePair<string,string> kvp in dictionary) {
            Debug.Log (kvp.Key + " : " + kvp.Value);
        }
    }

    public Font font {
        get {
            return _font;
        }
        set {
            _font = value;
        }
    }


}
