using System.Collections;
using System.Collections.Generic;

using UnityEngine;

public abstract class WWWRequest<T> : Request<T> {
    protected abstract WWW CreateRequest();

    protected abstract T ParseResponse(string message);

    protected WWWRequest() {}

    protected override IEnumerator DoHandle() {
        WWW www = CreateRequest();
        yield return www;
        Debug.Log("WWW ("+www.url+"):\n" + www.text);
        // A failed request is not parsed, so the result keeps its value from before the request.
        if(www.error == null) {
            _result = ParseResponse(www.text);
        }
    }
}
