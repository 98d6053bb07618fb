/*
 * Loads challenges from connect.php, either a number of them or one chosen by its hash. Each JSON
 * entry becomes a Challenge built from its own fields, a nested challenger Person, a nested
 * character blueprint and a level id. Entries that fail to read are logged and skipped.
 * ParseResponse returns null when nothing usable came back.
 */
using System;
using System.Collections;
using System.Collections.Generic;

using UnityEngine;

public class GetChallengeRequest : WWWRequest<List<Challenge>> {
    protected string _hash;
    protected int _limit;

    /// <summary>
    /// Asking by hash always requests a limit of 1.
    /// </summary>
    public GetChallengeRequest(string challengeHash) : this(1, challengeHash) { }

    /// <summary>
    /// Asking by count leaves the hash empty, so CreateRequest sends no "challenge" field.
    /// </summary>
    public GetChallengeRequest(int numberOfChallenges) : this(numberOfChallenges, string.Empty) { }

    public GetChallengeRequest(int numberOfChallenges, string challengeHash) {
        _hash = challengeHash;
        _limit = numberOfChallenges;
    }

    protected override WWW CreateRequest() {
        WWWForm form = new WWWForm();
        form.AddField("action", "collect");
        form.AddField("fields", "challenges");
        form.AddField("limit", _limit.ToString());

        if(_hash != string.Empty) {
            form.AddField("challenge", _hash);
        }
        return new WWW(Support.absoluteAddress + "scripts/connect.php", form);
    }

    protected override List<Challenge> ParseResponse(string json) {
        List<Challenge> response = null;
        try {
            Hashtable jsonResult = (Hashtable) JSON.JsonDecode(json);
            ArrayList challengeList = (ArrayList) jsonResult["challenges"];

            // The list is made only after the reply decodes, so a decode failure leaves the result
            // null.
            response = new List<Challenge>();
            foreach(object c in challengeList) {
                // Every numeric field goes through int.Parse, and both nested tables must be
                // present. Any missing or non-numeric value drops just this challenge.
                try {
                    Hashtable current = (Hashtable) c;

                    int id = int.Parse(current["id"].ToString());
                    string hash = current["hash"].ToString();
                    int score = int.Parse(current["score"].ToString());
                    string date = current["date"].ToString();

                    Hashtable challenger = (Hashtable) current["challenger"];
                    string fbId = challenger["facebookId"].ToString();
                    string name = challenger["name"].ToString();
                    string firstName = challenger["firstName"].ToString();
                    string picture = challenger["picture"].ToString();
                    Person host = Person.Create(fbId, name, firstName, picture);

                    Hashtable character = (Hashtable) current["character"];
                    int charId = int.Parse(character["id"].ToString());
                    int charSpeed = int.Parse(character["speed"].ToString());
                    int charAttack = int.Parse(character["attack"].ToString());
                    int charDefence = int.Parse(character["defence"].ToString());
                    CharBlueprint charBluePrint
                        = new CharBlueprint(charId, charSpeed, charAttack, charDefence);

                    int levelId = int.Parse(current["level"].ToString());

                    response.Add(new Challenge(id, hash, score, date, host, charBluePrint, levelId));
                }
                catch(Exception exc) {
                    Debug.LogWarning("[WARNING] - error in challengedata. (" + exc.ToString() + " >> " + exc.StackTrace + ")");
                }
            }

            // An empty result is turned into null, so callers see the same value for "no
            // challenges" as for a broken reply.
            if(response.Count == 0) {
                response = null;
            }
        }
        catch(Exception exc) {
            Debug.Log(">> Unable to load Challenges: " + exc.Message);
        }

        return response;
    }
}
