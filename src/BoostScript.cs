/*
 * Holds a fade time value and a private Die method that destroys this object.
 */
using UnityEngine;

public class BoostScript : MonoBehaviour
{
	public float fadeTime = 0.2f;
	
	private void Die()
	{
		Destroy(gameObject);
	}
}
