/*
 * Starts coroutines on one shared MonoBehaviour so static code and plain classes can run them. An
 * existing runner in the scene is reused; otherwise one is created on a new GameObject that is
 * kept across scene loads.
 */
using UnityEngine;
using System.Collections;

/*
 * Singleton class to run off-object coroutines
 */

public class Coroutines : MonoBehaviour
{
    private static Coroutines _instance = null;

    private static Coroutines instance 
    { 
        get 
        {
            if (_instance == null)
            {
                _instance = (Coroutines)FindObjectOfType(typeof(Coroutines));
                if (_instance == null)
                {
                    var go = new GameObject("Coroutine Runner");
                    DontDestroyOnLoad(go);
                    _instance = go.AddComponent(typeof(Coroutines)) as Coroutines;
                }
            }
            return _instance;

        } 
    }

    public static Coroutine Run(IEnumerator function)
    {
        return (instance.StartCoroutine(function));
    }
}
