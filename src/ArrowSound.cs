/*
 * Plays one random fly-by sound per arrow, the first time a flying arrow comes toward the main
 * camera within playDistance.
 */
using UnityEngine;

public class ArrowSound : MonoBehaviour {
	public string[] flySoundIDs;
	public float playDistance = 25.0f;
	private float sqrPlayDistance;
	private float prevDistance = Mathf.Infinity;
	
	private Transform trans;
	private Transform cam;
	
	private Arrow arrow;
	private float currDistance = Mathf.Infinity;
	
	bool played = false;

	void Start () {
		cam = Camera.main.transform;
		trans = transform;
		arrow = trans.GetComponentInParents<Arrow>();
		sqrPlayDistance = playDistance * playDistance;
	}

	void Update () {
		if(!arrow.isFlying) return;
		if(played) return;

		currDistance = (cam.position - trans.position).sqrMagnitude;

		// Squared distances are compared, so 25 units becomes 625. The arrow must also be nearer
		// than it was in the last frame, so a departing arrow stays silent.
		if(currDistance < prevDistance && currDistance < sqrPlayDistance) {
			ManagedAudio.GetClip((string) flySoundIDs.PickRandom()).PlayOnce(gameObject);
			played = true;
		}

		prevDistance = currDistance;
	}
}
