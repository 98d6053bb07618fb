/*
 * Fetches one level's highscores with a GET request and turns the JSON list into HighscoreEntry
 * objects. Each distinct player seen is also collected in `users`, which keeps growing across
 * parses of the same request.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Text;

using UnityEngine;

public class HighscoreRequest : WWWRequest<List<HighscoreEntry>> {
    protected int id;
    protected int limit;
    protected List<Person> _users;

    /// <summary>
    /// The single-argument form asks for 10 entries.
    /// </summary>
    public HighscoreRequest(int levelId) : this(levelId, 10) { }

    public HighscoreRequest(int levelId, int count) {
        id = levelId;
        limit = count;
        _users = new List<Person>();
    }

    public List<Person> users {
        get {
            return _users;
        }
    }

    protected override WWW CreateRequest() {
        StringBuilder url = new StringBuilder();
        // Builds the query string. For example, level 3 with count 10 gives
        // "…scripts/highscores.php?level=3&limit=10".
        url.Append(Support.absoluteAddress).Append("scripts/highscores.php");
        url.Append("?level=").Append(id.ToString());
        url.Append("&limit=").Append(limit.ToString());

        return new WWW(url.ToString());
    }

    protected override List<HighscoreEntry> ParseResponse(string message) {
        List<HighscoreEntry> response = new List<HighscoreEntry>();
        try {
            Hashtable jsonResult = (Hashtable) JSON.JsonDecode(message);
            ArrayList highscoreList = (ArrayList) jsonResult["highscores"];

            // Stops after `limit` valid entries even if the server sends more; entries skipped
            // because of errors do not count toward that limit.
            for(int i = 0; i < highscoreList.Count && response.Count < limit; i++) {
                try {
                    Hashtable current = (Hashtable) highscoreList[i];

                    string id = current["facebookId"].ToString();
                    string name = current["name"].ToString();
                    string first = current["firstName"].ToString();
                    string picture = current["picture"].ToString();
                    Person user = Person.Create(id, name, first, picture);

                    int score = int.Parse(current["score"].ToString());

                    response.Add(new HighscoreEntry(user, score));

                    // Contains depends on Person's equality, so the same player appearing twice is
                    // added to `users` once.
                    if(!_users.Contains(user)) {
                        _users.Add(user);
                    }
                }
                catch(Exception exc) {
                    Debug.LogWarning("Invalid entry in Highscores (entry " + i + ") -> " + exc.ToString());
                }
            }
        }
        catch(Exception exc) {
            Debug.LogError("Invalid Highscore format -> " + exc.ToString());
            // A reply that cannot be read as a highscores table gives null; a table whose entries
            // are all bad gives an empty list.
            response = null;
        }

        return response;
    }
}
