using UnityEngine;

/// <summary>
/// Surface tag getter for AI characters, based on the navigation's current ground surface.
/// </summary>
public class AIGetSurfaceTag : SurfaceTagGetter {
	
	AINavigation			navi;
	
	void Start () {
		navi = GetComponent<AINavigation>();
	}
	
	/// <summary>
	/// Falls back to the default tag when the navigation has no ground or reports a tag not in
	/// surfaceTags.
	/// </summary>
	void Update () {
		
		if(!navi.ground)
		{
			_currentSurfaceTag = defaultSurfaceTag;
			return;
		}
		string surf = navi.currentSurfaceTag;
		foreach(string sTag in surfaceTags)
		{
			if(sTag == surf)
			{
				_currentSurfaceTag = sTag;
				return;
			}
		}
			
		_currentSurfaceTag = defaultSurfaceTag;
		return;
	}
}
