/*
 * Breaks an object when a lethal attack overlaps its trigger. Colliders carrying
 * CharacterAttackStateCollider are tracked while they are inside, and a per-frame coroutine checks
 * their attack state. Break swaps the object for brokenPrefab, spawns an optional effect and
 * sound, then destroys the object. The broken flag, set at the start of BreakImpl, turns every
 * later trigger or Break call into a no-op.
 */
using UnityEngine;
using System.Collections;

public class DestructableObject : MonoBehaviour
{
	public GameObject center;
	public GameObject brokenPrefab;
	public GameObject effectPrefab;
	public string[] breakSounds;
	public float breakDelay = 0;
	public bool onlyPlayerCanDestroy;

	/// <summary>
	/// Attack colliders currently inside the trigger; the polling coroutine runs only while this
	/// list is non-empty.
	/// </summary>
	private System.Collections.Generic.LinkedList <CharacterAttackStateCollider> insiders = new System.Collections.Generic.LinkedList<CharacterAttackStateCollider>();
	private bool broken;
	
	void OnTriggerEnter (Collider c)
	{
		if (broken) {
			return;
		}
		
		CharacterAttackStateCollider casc = c.GetComponent<CharacterAttackStateCollider>();
		if (casc) {
			insiders.AddLast(casc);
			// Starting only on the first entry keeps a single polling coroutine, however many
			// attack colliders overlap.
			if (insiders.Count == 1) {
				StartCoroutine("TestInsiders");
			}
		}
	}

	void OnTriggerExit (Collider c)
	{
		CharacterAttackStateCollider casc = c.GetComponent<CharacterAttackStateCollider>();
		if (casc) {
			insiders.Remove(casc);
			if (insiders.Count == 0) {
				StopCoroutine("TestInsiders");
			}
		}
	}

	private IEnumerator TestInsiders ()
	{
		while (!broken) {
			foreach (var casc in insiders) {
				// The truth test on casc skips entries whose object has been destroyed. The broken
				// check stops a second Break in the same pass.
				if (casc && casc.attackState.state == CharacterAttackState.AttackState.lethal && !broken) {
					Break(casc.gameObject);
				}
			}
			yield return null;
		}
	}
	
	public void Break(GameObject go)
	{
		if (broken) {
			return;
		}
		if (onlyPlayerCanDestroy) {
			Character c = Utils.GetComponentInParents<Character>(go.transform);
			// With onlyPlayerCanDestroy set, the breaker needs a Character in its parent chain
			// tagged Player; otherwise the call returns and the object stays whole.
			if (c == null || c.gameObject.tag != "Player") {
				return;
			}
		}
		StartCoroutine("BreakImpl");

	}

	private IEnumerator BreakImpl()
	{
		// Set before the delay, so hits landing during breakDelay cannot start a second BreakImpl.
		broken = true;
		yield return new WaitForSeconds(breakDelay);
		GameObject replica = (GameObject) Instantiate(brokenPrefab, transform.position, transform.rotation);
		replica.transform.parent = this.transform.parent;
		replica.transform.localScale = this.transform.localScale;
		if (effectPrefab != null) {
			GameObject go; 
			if (center != null)
				go = (GameObject)Instantiate(effectPrefab, center.transform.position, center.transform.rotation);
			else
				go = (GameObject)Instantiate(effectPrefab, transform.position, transform.rotation);
			
			go.transform.parent = this.gameObject.transform.parent;
		}
		// Staggers the break sound by a random 0 to 0.1 seconds.
		yield return new WaitForSeconds(Random.value * 0.1f);
		if (breakSounds != null && breakSounds.Length > 0) {
			ManagedAudio.GetClip((string) Utils.PickRandom(breakSounds)).PlayOnce(transform.position);
		}
		Utils.SafeDestroy(this.gameObject);
	}
}
