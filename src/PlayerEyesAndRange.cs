using UnityEngine;

/// <summary>
/// The player as the enemies see it: the prey of the VisibilitySystem and the centre of the
/// RangeSystem, which wakes enemies within rangeRadius (plus their own range). It also lends out
/// FakeEyes, a second prey at the player, kept subscribed while anyone holds it.
/// </summary>
public class PlayerEyesAndRange : EyesBase, RangeEntity {
	public float rangeRadius = 30.0f;
	
	private FakeEyes fakeEyes;
	private int fakeEyesUsers = 0;
	
	void Awake() {
		// Made here, so the fake eyes have started before anyone asks for them.
		GameObject go = new GameObject("FakeEyes");
		go.transform.parent = transform;
		go.transform.localPosition = Vector3.zero;
		fakeEyes = go.AddComponent<FakeEyes>();
	}
	
	void Start() {
		if(VisibilitySystem.instance != null) {
			VisibilitySystem.instance.SubscribePrey(this);
		}
	}
	
	//RangeEntity
	public float range {
		get { return rangeRadius; }
	}
	
	public void OnEnterRange(RangeEntity other) {}
	public void OnExitRange(RangeEntity other) {}
	
	public Eyes GetFakeEyes() {
		if(fakeEyesUsers == 0) {
			fakeEyes.Activate();
		}
		fakeEyesUsers++;
		return fakeEyes;
	}
	
	/// <summary>
	/// The fake eyes leave the VisibilitySystem when the last holder releases them.
	/// </summary>
	public void ReleaseFakeEyes() {
		if(fakeEyesUsers > 0) {
			fakeEyesUsers--;
			if(fakeEyesUsers == 0) {
				fakeEyes.Deactivate();
			}
		}
	}
}
