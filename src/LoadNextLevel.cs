using UnityEngine;

/// <summary>
/// Simple script to transition to the next level.
/// </summary>
public class LoadNextLevel : MonoBehaviour {

    void Start()
    {
        // Goes to the next scene in build order by index.
        Utils.LoadScene(Application.loadedLevel + 1);
    }
	
}
