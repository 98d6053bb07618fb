/*
 * Base for components that report the surface tag under an object. Subclasses set
 * _currentSurfaceTag from surfaceTags, and the list starts with the default "Floor_Stone".
 */
using UnityEngine;

public class SurfaceTagGetter : MonoBehaviour
{
    public string[] surfaceTags = new string[] {
        defaultSurfaceTag,
        "Floor_Snow",
        "Floor_Wood"
    };

    protected const string defaultSurfaceTag = "Floor_Stone";

    protected string _currentSurfaceTag = defaultSurfaceTag;
    public string currentSurfaceTag {
        get {
            return _currentSurfaceTag;
        }
    }
}
