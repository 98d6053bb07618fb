/*
 * Saves a played game to save.php together with a signature. It returns the game id that the
 * server sends in "game", or -1 when the upload or the parsing fails.
 */
using System;
using System.Collections;

using UnityEngine;

public class SaveRequest : WWWRequest<int> {
    protected string _score;
    protected string _charId;
    protected string _charStats;
    protected string _levelId;
    protected string _fbId;

    /// <summary>
    /// This form sends an empty uid.
    /// </summary>
    public SaveRequest(int score, int characterId, int characterSpeed, int characterAttack, int characterDefence, int levelId) : this(score, characterId, characterSpeed, characterAttack, characterDefence, levelId, string.Empty) { }

    public SaveRequest(int score, int characterId, int characterSpeed, int characterAttack, int characterDefence, int levelId, string facebookId) {
        _score = score.ToString();
        _charId = characterId.ToString();
        _charStats = characterSpeed.ToString();
        _charStats += "," + characterAttack.ToString();
        _charStats += "," + characterDefence.ToString();
        _levelId = levelId.ToString();
        _fbId = facebookId;
        // WWWRequest skips parsing when the request reports an error, so this -1 remains the
        // result in that case.
        _result = -1; // no game, should the request fail
    }

    protected override WWW CreateRequest() {
        // The values are joined with no separators. For example, score 120, character 2, stats
        // "5,3,4", level 1 and an empty id give "12025,3,41".
        string unsigned = _score + _charId + _charStats + _levelId + _fbId;

        WWWForm form = new WWWForm();
        form.AddField("action", "save");
        form.AddField("score", _score);
        form.AddField("character", _charId);
        form.AddField("stats", _charStats);
        form.AddField("level", _levelId);
        form.AddField("uid", _fbId);
        form.AddField("signature", Support.GetHash(unsigned));

        return new WWW(Support.absoluteAddress + "scripts/save.php", form);
    }

    protected override int ParseResponse(string json) {
        int response = -1;
        try {
            Hashtable jsonResult = (Hashtable) JSON.JsonDecode(json);
            response = int.Parse(jsonResult["game"].ToString());
        }
        catch(Exception exc) {
            Debug.LogError("[ERROR] - Upload failed: " + exc.Message);
        }
        return response;
    }
}
