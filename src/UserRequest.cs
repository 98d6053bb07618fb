/*
 * Fetches the signed-in player as a Person: in the editor through a test page, otherwise through a
 * "collect user" post to connect.php.
 */
using System;
using System.Collections;

using UnityEngine;

public class UserRequest : WWWRequest<Person> {
    public UserRequest() { }

    protected override WWW CreateRequest() {
        if(Application.isEditor) {
            return new WWW(Support.absoluteAddress + "editortest.php?collect=user");
        }

        WWWForm form = new WWWForm();
        form.AddField("action", "collect");
        form.AddField("fields", "user");

        return new WWW(Support.absoluteAddress + "scripts/connect.php", form);
    }

    /// <summary>
    /// All four fields of the "user" table are required. Any missing one, or a reply that is not a
    /// table, logs the error and returns null.
    /// </summary>
    protected override Person ParseResponse(string json) {
        Person p = null;
        try {
            Hashtable jsonResult = (Hashtable) JSON.JsonDecode(json);
            Hashtable me = (Hashtable) jsonResult["user"];

            string id = me["facebookId"].ToString();
            string name = me["name"].ToString();
            string first = me["firstName"].ToString();
            string picture = me["picture"].ToString();

            p = Person.Create(id, name, first, picture);
        }
        catch(Exception exc) {
            Debug.LogError("[EXCEPTION] - Unable to create User: " + exc.Message);
        }
        return p;
    }
}
