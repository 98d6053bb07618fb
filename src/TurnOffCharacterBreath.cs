/*
 * Waits for level initialization to finish, then destroys the breath effect object held by the
 * player-tagged character's PlayerControl.
 */
using UnityEngine;
using System.Collections;

public class TurnOffCharacterBreath : MonoBehaviour 
{

	IEnumerator Start()
	{
		yield return LevelInitialization.WaitUntilReady();
        GameObject breath = GameObject.FindWithTag("Player").GetComponent<PlayerControl>().breathEffect;
		
        Utils.SafeDestroy(breath);
	}
}
