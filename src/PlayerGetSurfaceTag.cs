/*
 * Reports the surface the player stands on. It matches the tag of each collider the controller
 * touches against surfaceTags and falls back to the default, or reports "notgrounded" while
 * airborne.
 */
using UnityEngine;

public class PlayerGetSurfaceTag : SurfaceTagGetter
{
    private Character player;


    private void Awake()
    {
        player = Utils.GetComponentInParents<Character>(transform);
    }


    private void Update()
    {
        // Update covers airborne frames on which no controller hit arrives.
        if (!player.grounded) {
            _currentSurfaceTag = "notgrounded";
        }
    }


    private void OnControllerColliderHit(ControllerColliderHit hit)
    {
        if (!player.grounded) {
            _currentSurfaceTag = "notgrounded";
            return;
        }

        string collideTag = hit.gameObject.tag;

        foreach (string tag in surfaceTags) {
            if (tag == collideTag) {
                _currentSurfaceTag = tag;
                return;
            }
        }

        // A tag not found in surfaceTags counts as the default surface.
        _currentSurfaceTag = defaultSurfaceTag;
    }
}
