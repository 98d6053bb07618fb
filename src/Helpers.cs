/*
 * Returns one shared GameObject that survives scene loads, reusing the cached or tagged object
 * before creating a new one.
 */
using UnityEngine;

public class Helpers {

	public Helpers()
	{
	}
	
	protected static GameObject go = null;
	
	public static GameObject GetGameObject()
	{
		if( go == null )
		{
			go = GameObject.FindGameObjectWithTag("HelperGameObject");
		}
		
		if( go == null )
		{
			go = new GameObject("HelperGameObject");
			go.tag = "HelperGameObject";
			GameObject.DontDestroyOnLoad(go);
		}

		return go;
	}
}
