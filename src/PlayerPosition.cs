/*
 * Spawns the player prefab during level initialization, using a fallback prefab when none was
 * chosen, and places it at spawnAt or else at this object.
 */
using UnityEngine;
using System.Collections;

public class PlayerPosition : Initializer
{
    public GameObject fallbackPrefab;

    public Transform spawnAt;

    public override IEnumerator Initialize ()
    {

        if (LevelLoading.playerPrefab == null) {
            // Writing the fallback into the static means later readers of
            // LevelLoading.playerPrefab see it too.
            LevelLoading.playerPrefab = fallbackPrefab;
        }
        if (spawnAt) {
            GameObject go = (GameObject)GameObject.Instantiate (LevelLoading.playerPrefab, spawnAt.position, Quaternion.identity);
            go.transform.rotation = spawnAt.rotation;
        }
        else
            GameObject.Instantiate (LevelLoading.playerPrefab, transform.position, transform.rotation);
        yield return null;
    }
}
