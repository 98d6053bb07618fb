/*
 * Base for requests answered by the hosting web page's JavaScript instead of over HTTP. DoHandle
 * creates a uniquely named GameObject carrying a JSReceiver, then runs the script from
 * CreateRequest in the page. It yields every frame until the page calls OnJSResponse on that
 * object by name, then parses the reply and destroys the object.
 */
using System;
using System.Collections;
using System.Collections.Generic;

using UnityEngine;

public abstract class JSRequest<T> : Request<T> {
    protected GameObject gameObject = null;
    private JSReceiver receiver;
    private bool waiting = false;

    protected abstract string CreateRequest();

    protected abstract T ParseResponse(string message);

    private string response = string.Empty;

    protected JSRequest() {}

    protected override IEnumerator DoHandle() {
        waiting = true;

        // Names are made unique from a hashed new Guid, so requests running at the same time get
        // separate receivers.
        string name = "JSReceiver_" + Support.GetHash((Guid.NewGuid().ToString()));
        gameObject = new GameObject(name);
        // The receiver survives scene loads, so a reply arriving after a scene change still has an
        // object to land on.
        GameObject.DontDestroyOnLoad(gameObject);
        receiver = gameObject.AddComponent<JSReceiver>();
        receiver.SetCallback(OnResponse);

        string script = CreateRequest();

        Application.ExternalEval(script);
        // Nothing else ends this loop; only OnResponse clears `waiting`.
        while(waiting) {
            yield return null;
        }

        _result = ParseResponse(response);

        UnityEngine.Object.Destroy(gameObject);
    }

    public void OnResponse(string message) {
        response = message;
        waiting = false;
    }

    private class JSReceiver : MonoBehaviour {
        public delegate void Callback(string result);

        protected Callback callback = null;

        public void SetCallback(Callback function) {
            callback = function;
        }

        /// <summary>
        /// The script addresses this method by the name "OnJSResponse", so renaming it would break
        /// every script that calls it.
        /// </summary>
        public void OnJSResponse(string message) {
            if(callback != null) {
                callback(message);
            }
            else {
                UnityEngine.Debug.LogError("[ERROR] - No callback set for helper.");
            }
        }
    }
}
