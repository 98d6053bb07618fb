/*
 * Launches one arrow from this transform's position and facing each time Loose is called, after a
 * short random delay, and plays a random shoot sound.
 */
using UnityEngine;
using System.Collections;

public class ArrowSpawner : MonoBehaviour {
	public GameObject arrowPrefab;
	public float arrowSpeed = 40f;
	public string[] shootSounds = {"orc_archershoot"};

	public float maxStartTime;

	public float minRepeatRate;
	public float maxRepeatRate;
	private float repeatRate;

	private Transform trans;

	void Start () {
		trans = transform;
	}

	public void Loose() {
		StartCoroutine("LooseImpl");
	}

	private IEnumerator LooseImpl() {
		// Waits Random.value, a value from 0 to 1, before firing.
		Timer timer = new Timer(Random.value, true);
		while(timer)
			yield return null;

		SpawnArrow();
	}
	
	void SpawnArrow () {
		ManagedAudio.GetClip((string) shootSounds.PickRandom()).PlayOnce(trans.position);
		GameObject arrowObj = (GameObject) Instantiate(arrowPrefab, trans.position, trans.rotation);
		Arrow arrow = arrowObj.GetComponent<Arrow>();
		// Direction and speed are set right after Instantiate and before the arrow's Start runs,
		// which is where Start reads them.
		arrow.direction = trans.forward;
		arrow.speed = arrowSpeed;
	}

	private void OnDrawGizmos() {
		Gizmos.color = Color.green;
		Gizmos.DrawSphere(transform.position, 0.5f);
		Gizmos.DrawLine(transform.position, transform.position + transform.forward * 1.5f);
	}
}
