/*
 * Sends a challenge for a saved game to one friend through connect.php, signed over the game id
 * and friend id. The result is true only when the JSON "result" reads "success".
 */
using System;
using System.Collections;

using UnityEngine;

public class SetChallengeRequest : WWWRequest<bool> {
    protected int _gameId;
    protected string _friendId;
    protected string _language;

    public SetChallengeRequest(int gameId, string friendId, string language) {
        _gameId = gameId;
        _friendId = friendId;
        _language = language;
    }

    protected override WWW CreateRequest() {
        // For example, game 42 and friend "abc" sign the text "42abc".
        string unsigned = _gameId.ToString() + _friendId;

        WWWForm form = new WWWForm();
        form.AddField("action", "challenge");
        form.AddField("language", _language);

        form.AddField("game", _gameId.ToString());
        form.AddField("challenged", _friendId);
        form.AddField("signature", Support.GetHash(unsigned));

        return new WWW(Support.absoluteAddress + "scripts/connect.php", form);
    }

    protected override bool ParseResponse(string json) {
        bool response = false;
        try {
            Hashtable jsonResult = (Hashtable) JSON.JsonDecode(json);
            string result = jsonResult["result"].ToString();

            if(result.ToLower() == "success") {
                response = true;
            }
            else {
                // Thrown so that every non-success reply goes through the one logging path and
                // returns false.
                throw new Exception("Invalid response structure.");
            }
        }
        catch(Exception exc) {
            Debug.LogError("[ERROR] - Unable to set Challenge. (" + exc.Message + ")");
        }
        return response;
    }
}
