/*
 * Reparents this object under parentTo in Awake, before any Start runs.
 */
using UnityEngine;

public class EnemySpawnSet : MonoBehaviour
{
	public Transform parentTo;
	
	void Awake ()
	{
		this.transform.parent = parentTo;
	}
}
