/*
 * Uploads the result of playing a challenge. The constructor folds the three character stats into
 * one comma-separated string. CreateRequest posts the values to connect.php together with a
 * signature built from them. ParseResponse returns true only when the JSON reply's "result" reads
 * "success" in any letter case.
 */
using System;
using System.Collections;

using UnityEngine;

public class CompleteRequest : WWWRequest<bool> {
    protected string _hash;
    protected int _score;
    protected int _charId;
    protected string _charStats;
    protected string _language;

    public CompleteRequest(string hash, int score, int characterId, int characterSpeed, int characterAttack, int characterDefence, string language) {
        _hash = hash;
        _score = score;
        _charId = characterId;
        // Stats are stored as "speed,attack,defence". For example, 7, 4 and 5 give "7,4,5", and
        // that same string is both sent and signed.
        _charStats = characterSpeed.ToString();
        _charStats += "," + characterAttack.ToString();
        _charStats += "," + characterDefence.ToString();
        _language = language;
    }

    protected override WWW CreateRequest() {
        // The signed text joins hash, score, character id and stats with no separators. For
        // example, "ab12", 350, 2 and "7,4,5" give "ab1235027,4,5".
        string unsigned = _hash + _score.ToString() + _charId.ToString() + _charStats;

        WWWForm form = new WWWForm();
        form.AddField("action", "compare");
        form.AddField("language", _language);
        form.AddField("challenge", _hash);
        form.AddField("score", _score);
        form.AddField("character", _charId.ToString());
        form.AddField("stats", _charStats);
        form.AddField("signature", Support.GetHash(unsigned));

        return new WWW(Support.absoluteAddress + "scripts/connect.php", form);
    }

    protected override bool ParseResponse(string json) {
        bool result = false;

        try {
            Hashtable jsonResult = (Hashtable) JSON.JsonDecode(json);
            string status = jsonResult["result"].ToString();

            // Any other status is thrown as an exception so it shares the one logging path below
            // and the method returns false. A reply that is not a table, or lacks a key, also ends
            // there.
            if(status.ToLower() == "success") {
                result = true;
            }
            else {
                string message = jsonResult["message"].ToString();
                throw new Exception("server response was unsuccessful (" + message + ")");
            }
        }
        catch(Exception exc) {
            Debug.LogError("[ERROR] - Upload failed: " + exc.Message);
        }
        return result;
    }
}
