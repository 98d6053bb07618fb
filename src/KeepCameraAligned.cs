/*
 * Each frame, keeps the forward axis and rolls the object so its up side points toward the main
 * camera, measured from its start position.
 */
using UnityEngine;
using System.Collections;

public class KeepCameraAligned : MonoBehaviour
{
	private IEnumerator Start()
	{
		Transform trans = transform;
		Vector3 pos = trans.position;
		Transform cameraTrans = Camera.main.transform;
		
		while(true)
		{
			trans.LookAt(pos + trans.forward, cameraTrans.position - pos);
			yield return null;
		}
	}
}
