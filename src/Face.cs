using UnityEngine;

public class Face {	
	private Vector3 a;
	private Vector3 b;
	private Vector3 dir;
	public Vector3 normal;
	
	public Face(Vector3 ptA, Vector3 ptB) {
		a = ptA;
		b = ptB;
		// ptA equal to ptB gives a zero dir, so the normal and the waypoints collapse onto the
		// points.
		dir = (ptB - ptA).normalized;
		
		//normal is cross(dir, up) which will be perpendicular to the direction
		//and in the horizontal plane
		normal = Vector3.Cross(dir, Vector3.up).normalized;
	}
	
	/// <summary>
	/// Pushes each endpoint outward along the edge by dist, so waypointA lies beyond a and
	/// waypointB beyond b.
	/// </summary>
	public void GetWaypoints (out Vector3 waypointA, out Vector3 waypointB, float dist) {
		waypointB = b + (dir * dist);
		waypointA = a - (dir * dist);
	}		
}
