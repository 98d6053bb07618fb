using UnityEngine;

/// <summary>
/// Simple script to load a scene on collision with an object
/// with the player tag.
/// </summary>
public class LevelPortal : MonoBehaviour
{
    public string levelName = string.Empty;

    void OnTriggerEnter(Collider other)
    {
        if (other.gameObject.tag == "Player")
        {
            // Only an object tagged Player loads the level; its own colliders count too.
            SceneLoader.FadeAndLoadScene(levelName);
        }
    }
}
