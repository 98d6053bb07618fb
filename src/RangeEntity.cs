/*
 * Entity with a position and a range, notified when other entities enter or leave that range.
 */
using UnityEngine;

public interface RangeEntity {
	Vector3 position { get; }
	float range { get; }
	
	void OnEnterRange(RangeEntity other);
	void OnExitRange(RangeEntity other);
}
