/*
 * Reads a browser cookie by asking the hosting page to run getCookie, through JSRequest's
 * script-and-callback round trip; the value comes back unchanged.
 */
using System;

using UnityEngine;

public class CookieRequest : JSRequest<string> {
    protected string _cookie = string.Empty;
    public CookieRequest(string cookie) {
        _cookie = cookie;
    }

    protected override string CreateRequest() {
        // Backslashes are doubled before quotes are escaped, so the added escapes are not doubled
        // again. A name like it's becomes it\'s and cannot close the quoted literal early. A null
        // name is read as empty.
        string safeCookie = (_cookie ?? string.Empty).Replace("\\", "\\\\").Replace("'", "\\'");
        return "unityPlayer.sendMessage('" + gameObject.name + "', 'OnJSResponse', getCookie('" + safeCookie + "'));";
    }

    protected override string ParseResponse(string cookieValue) {
        return cookieValue;
    }
}
