/*
 * Keeps a camera's pixel rectangle matched to a named 2D element's rectangle, writing it only when
 * the converted rectangle changes.
 */
using UnityEngine;

//dynamically sets camera viewport to worldTransform of the 2D gui element
public class Element2DViewport : MonoBehaviour
{
	public string element2DIdentifier;
	Element2D elem;
	public Camera affectedCamera;
	Rect rect;
	
	void Start()
	{
		elem = Master2D.GetElement2D(element2DIdentifier);
		
		if(affectedCamera == null)
			affectedCamera = GetComponentInChildren<Camera>();
	}
	
	Rect From(Rect f)
	{
		// Flips y from a top-left to a bottom-left origin: screen height 1080, y 100 and height
		// 200 give y 780.
		f.y = Screen.height - f.height - f.y;
		return f;
	}
	
	void Update()
	{
		if(rect != From(elem.rect))
		{
			affectedCamera.pixelRect = From(elem.rect);
			rect = From(elem.rect);
		}	
			
	}
}
