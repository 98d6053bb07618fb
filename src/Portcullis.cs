/*
 * Drives a gate that drops under gravity with small bounces when activated and is hoisted back up
 * when deactivated. Start parks the graphic suspensionHeight above its placed position, hides it
 * and makes the collider a trigger. The closing and opening flags ignore repeated calls in the
 * same direction, and each direction stops the other's coroutine by name.
 */
using UnityEngine;
using System.Collections;

public class Portcullis : TriggeredEvent
{
	public GameObject graphic;
	public string closeSound;
	public string openSound;
	public new BoxCollider collider;
	public float suspensionHeight = 14;
	public float hoistTime = 8;

	private Renderer[] renderers;
	private int bounces = 0;

	private bool visible {
		get { return renderers[0].enabled; }
		set { foreach (Renderer r in renderers) r.enabled = value; }
	}

	Vector3 upPosition;
	Vector3 downPosition;
	Transform trans;

	public int maxBounces = 2;

	void Start ()
	{
		trans = graphic.transform;
		downPosition = trans.position;
		// The placed position is the closed one; with the default of 14, the gate starts 14 units
		// higher.
		upPosition = downPosition + new Vector3 (0, suspensionHeight, 0);
		trans.position = upPosition;
		renderers = GetComponentsInChildren<Renderer>();
		visible = false;
		collider.isTrigger = true;
	}

	bool closing;
	bool opening;

	public override void Activate()
	{
		CloseGate();
	}

	void CloseGate ()
	{
		if (closing) return;

		if (opening) {
			StopCoroutine("DoOpenGate");
			opening = false;
		}

		visible = true;
		StartCoroutine ("DoCloseGate");
	}
	
	IEnumerator DoCloseGate()
	{
		StartCoroutine(PlaySound(closeSound, 0.3f));

		closing = true;
		// The collider turns solid as soon as the drop begins.
		collider.isTrigger = false;
		bounces = 0;
		Vector3 ymove = Vector3.zero;
		float g = Physics.gravity.y;
		float ypos = trans.position.y;
		while(ypos > downPosition.y) {
			// Each frame adds g·dt² to the accumulated step ymove, and the position moves by
			// ymove, so the gate speeds up as it falls.
			float y = g * (Time.deltaTime*Time.deltaTime);
			ypos += y;
			ymove += new Vector3(0, y, 0);
			// On overshoot the gate snaps to the floor. If the step exceeds 0.03 and bounces
			// remain, the motion reverses at a tenth of its speed and the camera shakes.
			if (trans.position.y < downPosition.y) {
				trans.position = downPosition;
				if (ymove.magnitude > 0.03f && bounces < maxBounces) {
					ymove = new Vector3(ymove.x, ymove.y * -0.1f, ymove.z);
					ypos += ymove.y;
					GameObject.FindWithTag("CameraSystem").GetComponent<CameraShaker>().Shake(0.05f);
					bounces ++;
				}
				else {
					// No bounce left: ypos is set to the floor so the loop ends.
					ypos = downPosition.y;
				}
			}
			trans.position += ymove;
			yield return null;
		}
		trans.position = downPosition;
		closing = false;
		yield return null;
	}

	IEnumerator PlaySound (string clipName, float offset)
	{
		ManagedClip clip = ManagedAudio.GetClip (clipName);

		yield return new WaitForSeconds (offset);

		clip.PlayOnce();
	}
	
	public override void Deactivate()
	{
		OpenGate();
	}

	void OpenGate ()
	{
		// Repeated opens are ignored; an open interrupts a closing drop.
		if (opening) return;

		if (closing) {
			StopCoroutine("DoCloseGate");
			closing = false;
		}
		
		StartCoroutine ("DoOpenGate");
	}

	IEnumerator DoOpenGate ()
	{
		opening = true;

		// The gate waits one second before it starts rising.
		yield return new WaitForSeconds (1);

		StartCoroutine (PlaySound (openSound, 0.2f));

		Vector3 source = trans.position;

		Timer timer = new Timer (hoistTime);
		while (timer) {
			trans.position = Vector3.Lerp(source, upPosition, timer.progress);
			// While rising, the gate becomes passable once its world y passes 3, before the hoist
			// ends.
			if (trans.position.y > 3f) {
				collider.isTrigger = true;
			}
			yield return null;
		}
		collider.isTrigger = true;
		opening = false;
		visible = false;
	}
}
