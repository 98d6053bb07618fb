/*
 * Debug helper: each K press turns off one enabled light and logs its hierarchy path. It also sets
 * lightmapIndex to 255 on every renderer in the scene.
 */
using UnityEngine;
using System.Reflection;
using System.Text;
using System.Collections.Generic;

public class RenderDebugger : MonoBehaviour
{
    void Update ()
    {
        if (Input.GetKeyDown (KeyCode.K)) {
            Disable<Light> ();
            Renderer[] renderers = (Renderer[])FindObjectsOfType (typeof(Renderer));
            foreach (Renderer r in renderers)
                r.lightmapIndex = 255;
        }
    }

    void Disable<T> () where T : Component
    {
        List<Object> objs = new List<Object> (FindObjectsOfType (typeof(T)));
        // Lights are tried from the end of the found list, and the loop stops after the first
        // enabled one, so repeated presses turn them off one at a time.
        objs.Reverse ();
        foreach (T obj in objs) {
            // The enabled flag is read and written through reflection, so any component type with
            // such a property works.
            PropertyInfo pi = typeof(T).GetProperty ("enabled");
            
            if (pi != null) {
                bool value = (bool)pi.GetValue (obj, null);
                if (value) {
                    pi.SetValue (obj, false, null);
                    StringBuilder b = new StringBuilder ();
                    BuildPathName (obj.transform, b);
                    Debug.Log (b.ToString ());
                    break;
                }
            }
        }
    }

    /// <summary>
    /// Recurses to the root first, so names come out root to leaf, each followed by a slash, e.g.
    /// "Level/Lamp/".
    /// </summary>
    void BuildPathName (Transform go, StringBuilder b)
    {
        if (go.parent != null)
            BuildPathName (go.parent, b);
        b.Append (go.gameObject.name);
        b.Append ("/");
    }

}
