/*
 * Ends the session through connect.php. The request counts as successful only when the reply body,
 * trimmed and lowercased, is exactly "no session".
 */
using System;

using UnityEngine;

public class LogoutRequest : WWWRequest<bool> {
    public LogoutRequest() { }

    protected override WWW CreateRequest() {
        WWWForm form = new WWWForm();
        form.AddField("action", "logout");

        return new WWW(Support.absoluteAddress + "scripts/connect.php", form);
    }

    protected override bool ParseResponse(string message) {
        bool response = false;

        if(message.ToLower().Trim() == "no session") {
            response = true;
        }

        return response;
    }
}
