/*
 * Disables projectors under this object, then switches renderers on under showObjects and off
 * under hideObjects.
 */
using UnityEngine;

/// <summary>
/// Turns off rendering of the projectors,
/// and renders only the supplied showObjects.
/// </summary>
public class IntroSceneObjects : MonoBehaviour {
    public GameObject[] showObjects;
    public GameObject[] hideObjects;

    void ShowIntroObjects()
    {
        // GetComponentsInChildren covers this object and its descendants only.
        foreach(Projector p in GetComponentsInChildren<Projector>())
        {
            p.enabled = false;
        }

        foreach(GameObject go in showObjects)
        {
            foreach(Renderer r in go.GetComponentsInChildren<Renderer>())
            {
                r.enabled = true;
            }
        } 

        // Hiding runs after showing, so a renderer under both lists ends up hidden.
        foreach(GameObject go in hideObjects)
        {
            foreach(Renderer r in go.GetComponentsInChildren<Renderer>())
            {
                r.enabled = false;
            }
        }
    }
}
