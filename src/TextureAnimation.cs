/*
 * Plays a sprite sheet of width by height frames on this renderer, stepping one frame every 0.1 s
 * from a random start. It hides the renderer when the main camera is beyond cullDistance.
 */
using UnityEngine;
using System.Collections.Generic;
public class TextureAnimation : MonoBehaviour {

	TextureAnimator anim;
	public int type;
	public int frame;
	public int width;
	public int height;
	public List<Material> materials;
	Transform trans;
	Transform cam;
	Renderer ren;
	public float cullDistance = 100.0f;

	void Start() {
		cam = Camera.main.transform;
		trans = gameObject.transform;
		ren = GetComponent<Renderer>();
		if (materials.Count > 0)
			ren.material = Utils.PickRandom(materials);
		anim = new TextureAnimator(width, height, renderer);
		type = 0;
		frame = Random.Range(0, width * height);
		InvokeRepeating("Animate", 0.1f, 0.1f);
		InvokeRepeating("CheckCull", 0.1f, 0.1f);
	}

	void CheckCull ()
	{
		if (cam) {
			ren.enabled = Vector3.Distance(cam.position, trans.position) < cullDistance;
		}
	}

	void Animate() {
		anim.SetFrame(type + frame);
		// Wraps the frame count: with a 4 by 4 sheet it runs 0 to 15, then back to 0, offset by
		// type, which Start sets to 0.
		frame = (frame+1) % (width*height);
	}

}
