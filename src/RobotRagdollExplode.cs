/*
 * Stores effect prefabs, a model and a spawn bone; Start ends immediately.
 */
using UnityEngine;
using System.Collections;

public class RobotRagdollExplode : MonoBehaviour {
	
	Transform trans;
	
	public GameObject electric;
	public GameObject explode;
	public GameObject explodeRobotModel;
	public Transform spawnBone;
	
	IEnumerator Start()
	{
		yield break;
	}
}
