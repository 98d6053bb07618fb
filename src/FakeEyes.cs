/*
 * Eyes that join the scene's VisibilitySystem as prey only while activated and leave it on
 * deactivation, reporting zero range and ignoring range events.
 */
using UnityEngine;

public class FakeEyes : EyesBase, RangeEntity {
	private VisibilitySystem visi;
	//Use this for initialization
	void Start () {
		visi = (VisibilitySystem)FindObjectOfType(typeof(VisibilitySystem));
	}
	
	//RangeEntity
	public float range {
		get { return 0.0f; }
	}
	
	public void Activate() {
		isActive = true;
		if(visi != null) {
			visi.SubscribePrey(this);
		}
	}
	
	public void Deactivate() {
		isActive = false;
		if(visi != null) {
			visi.UnsubscribePrey(this);
		}
	}
	
	public void OnEnterRange (RangeEntity other) {}
	public void OnExitRange (RangeEntity other) {}
}
