/*
 * Wraps a mesh with its transform, either its renderer or its collider, and an ordering index;
 * ToInstance turns it into a CombineInstance baked to world space.
 */
using UnityEngine;

/**
 * Helper class for combining meshes.
 */
public class CombineItem {
	public Mesh mesh;
	public Transform transform;
	public Renderer renderer;
	public Collider collider;
	public int sorter;
	
	public CombineItem(MeshFilter mf, int s) {
		mesh = mf.sharedMesh;
		transform = mf.transform;
		renderer = mf.renderer;
		collider = null;
		sorter = s;
	}
	
	/// <summary>
	/// The collider form has no renderer, so grouping by renderer, as AddToList does, skips it.
	/// </summary>
	public CombineItem(MeshCollider mf, int s) {
		mesh = mf.sharedMesh;
		transform = mf.transform;
		renderer = null;
		collider = mf;
		sorter = s;
	}
	
	public CombineInstance ToInstance() {
		return new CombineInstance() { mesh = mesh, transform = transform.localToWorldMatrix };
	}
}
