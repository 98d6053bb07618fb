using UnityEngine;

/// <summary>
/// Snaps this game object to the position of a 
/// supplied bone.  It doesn't get much simpler than this.
/// </summary>
public class FollowBone : MonoBehaviour
{
    public Transform bone;

    private Transform trans;					// Our transform

    void Start()
    {
        trans = transform;
    }

    /// <summary>
    /// LateUpdate runs after animation has posed the bone this frame, so there is no lag.
    /// </summary>
    void LateUpdate()
    {
        trans.position = bone.position;
        trans.rotation = bone.rotation;
    }
}
