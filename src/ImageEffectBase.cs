/*
 * Base for camera effects. Start disables the component when image effects or the shader are
 * unsupported. The material is built lazily from the shader, and OnDisable destroys it.
 */
using UnityEngine;

[AddComponentMenu("")]
[RequireComponent (typeof (Camera))]
public class ImageEffectBase : MonoBehaviour {
	public Shader shader;
	private Material m_Material;
	
	protected void Start () {
		if (!SystemInfo.supportsImageEffects) {
			enabled = false;
			return;
		}
		
		if (!shader || !shader.isSupported) 
			enabled = false;
	}
	
	protected Material material { 
		get {
			if( m_Material == null ) {
				m_Material = new Material( shader );
				// Hidden and never saved with the scene, so OnDisable's destroy is what frees it.
				m_Material.hideFlags = HideFlags.HideAndDontSave;
			}
			return m_Material;
		}
	}
	
	protected void OnDisable() {
		if( m_Material )
			DestroyImmediate( m_Material );
	}
}
