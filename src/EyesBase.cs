using UnityEngine;

/// <summary>
/// Eyes on an object of the scene: they look along its forward from its position, sightAngle
/// degrees wide in all (half to either side), as far as sightRange, and cannot see through
/// colliders on the sightBlockers layers.
/// </summary>
public abstract class EyesBase : MonoBehaviour, Eyes {
	public float sightRange = 20.0f;
	public float sightAngle = 120.0f;
	public LayerMask sightBlockers;
	
	private bool _isActive = true;
	
	public Vector3 position {
		get { return transform.position; }
	}
	
	public Vector3 forward {
		get { return transform.forward; }
	}
	
	public float viewRange {
		get { return sightRange; }
	}
	
	public float viewAngle {
		get { return sightAngle; }
	}
	
	public LayerMask layerMask {
		get { return sightBlockers; }
	}
	
	public bool isActive {
		get { return _isActive; }
		set { _isActive = value; }
	}
	
	/// <summary>
	/// The character these eyes belong to: the nearest object upwards that has a Navigator, or
	/// the top of the hierarchy.
	/// </summary>
	public GameObject objectRoot {
		get {
			for(Transform t = transform; t != null; t = t.parent) {
				if(t.GetComponent(typeof(Navigator)) != null) {
					return t.gameObject;
				}
			}
			return transform.root.gameObject;
		}
	}
	
	public virtual void OnEnterView(Eyes other) {}
	public virtual void OnExitView(Eyes other) {}
}
