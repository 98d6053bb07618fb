/*
 * Renders the attached camera by hand every frame, limited to the normals layers and drawn over
 * the target's existing contents without clearing.
 */
using UnityEngine;

public class NormalCameraPreRenderPass : MonoBehaviour {
	public LayerMask writeZCullingMask;
	public LayerMask writeNormalsCullingMask;
	
	public Shader writeZShader;
	
	private Camera cam;
	// Use this for initialization
	void Start () {
		cam = GetComponent<Camera>();
	}
	
	
	void Update () {

		cam.cullingMask = writeNormalsCullingMask.value;
		cam.clearFlags = CameraClearFlags.Nothing;
		
		cam.Render();
	}
}
