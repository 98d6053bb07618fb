/*
 * Fetches the player's friends list. In the editor it does a plain GET on a test page and ignores
 * limit and filter. Elsewhere it posts a "collect friends" form to connect.php, adding the limit
 * and filter only once SetLimit or SetFilter has set them. ParseResponse turns each JSON friend
 * into a Person and drops entries that fail to read.
 */
using System;
using System.Collections;
using System.Collections.Generic;

using UnityEngine;

public class FriendsRequest : WWWRequest<List<Person>> {
    protected string limit = string.Empty;  // description: <first>,<retrieve>
    protected string filter = string.Empty; // description: <input1>,<input2>

    public FriendsRequest() { }

    protected override WWW CreateRequest() {
        if(Application.isEditor) {
            return new WWW(Support.absoluteAddress + "editortest.php?collect=friends");
        }

        WWWForm form = new WWWForm();
        form.AddField("action", "collect");
        form.AddField("fields", "friends");

        if(limit != string.Empty) {
            form.AddField("limit", limit);
        }

        if(filter != string.Empty) {
            form.AddField("filter", filter);
        }
        return new WWW(Support.absoluteAddress + "scripts/connect.php", form);
    }

    protected override List<Person> ParseResponse(string json) {
        List<Person> response = null;
        try {
            // The list exists before decoding, so a reply that cannot be decoded, or has no
            // "friends" array, yields an empty list rather than null.
            response = new List<Person>();
            Hashtable jsonResult = (Hashtable) JSON.JsonDecode(json);
            ArrayList friendList = (ArrayList) jsonResult["friends"];
            foreach(object f in friendList) {
                // Each friend needs all four keys; a missing one skips only that friend, and the
                // rest are still returned.
                try {
                    Hashtable current = (Hashtable) f;
                    string id = current["facebookId"].ToString();
                    string name = current["name"].ToString();
                    string first = current["firstName"].ToString();
                    string picture = current["picture"].ToString();

                    response.Add(Person.Create(id, name, first, picture));
                }
                catch(Exception exc) {
                    Debug.LogWarning("[WARNING] - friend skipped. (" + exc.ToString() + ")");
                }
            }
        }
        catch(Exception exc) {
            Debug.LogError("[EXCEPTION] - Unable to create friendslist. (" + exc.ToString() + ")");
        }
        return response;
    }

    public void SetLimit(int amount) {
        SetLimit(amount, 0);
    }

    /// <summary>
    /// Negative values are clamped to 0 and the limit is stored as "first,amount". For example,
    /// SetLimit(5) gives "0,5" and SetLimit(-3, 10) gives "10,0".
    /// </summary>
    public void SetLimit(int amount, int first) {
        if(first < 0) {
            first = 0;
        }

        if(amount < 0) {
            amount = 0;
        }

        limit = first.ToString() + "," + amount.ToString();
    }

    public void SetFilter(string nameFilter) {
        filter = nameFilter;
    }
}
