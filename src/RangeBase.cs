using UnityEngine;

/// <summary>
/// An object of the scene that the RangeSystem tells when the player comes within reach:
/// rangeRadius here plus the player's own range.
/// </summary>
public abstract class RangeBase : MonoBehaviour, RangeEntity {
	public float rangeRadius = 0.0f;
	
	public Vector3 position {
		get { return transform.position; }
	}
	
	public float range {
		get { return rangeRadius; }
	}
	
	public virtual void OnEnterRange(RangeEntity other) {}
	public virtual void OnExitRange(RangeEntity other) {}
}
