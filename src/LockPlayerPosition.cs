/*
 * Stops the player from passing this object along local z. After level setup, LateUpdate raises
 * the player's local z to this object's, but only while both share a parent. For example, player z
 * 2 against z 5 becomes 5.
 */
using UnityEngine;
using System.Collections;

public class LockPlayerPosition : MonoBehaviour
{
	private Transform trans;
	private Transform playerTrans;
	private bool ready;
	
	IEnumerator Start()
	{
		trans = transform;
		yield return LevelInitialization.WaitUntilReady();
		playerTrans = GameObject.FindWithTag("Player").transform;
		ready = true;
	}
	
	void LateUpdate()
	{
		if (!ready) return;
		if (playerTrans.parent != trans.parent) return;
		
		if (playerTrans.localPosition.z < trans.localPosition.z) {
			playerTrans.localPosition = new Vector3 (playerTrans.localPosition.x, playerTrans.localPosition.y, trans.localPosition.z);
		}
	}
}
