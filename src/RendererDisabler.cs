/*
 * Toggles this object's renderer on and off each time the configured key is pressed.
 */
using UnityEngine;

public class RendererDisabler : MonoBehaviour
{
    public KeyCode key;

    void Update ()
    {
        if (Input.GetKeyDown (key)) {
            Renderer r = GetComponent<Renderer> ();
            r.enabled = !r.enabled;
        }
    }
}
