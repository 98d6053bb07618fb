/*
 * A named list of scene objects that a wave can switch on or off together; Enable and Disable skip
 * destroyed or empty entries.
 */
using UnityEngine;
using System.Collections.Generic;

[AddComponentMenu("Waves and Spawning/Object Group")]
public class ObjectGroup : MonoBehaviour
{
	[HideInInspector]
	public List<GameObject> _objects;
	
	public string label
	{
		get
		{
			return gameObject != null ? gameObject.name : "?";
		}
	}
	
	/// <summary>
	/// Created on first access so callers never see a null list.
	/// </summary>
	public List<GameObject> objects
	{
		get
		{
			if(_objects == null)
			{
				_objects = new List<GameObject>();
			}
			
			return _objects;
		}
	}
	
	public void Enable()
	{
		foreach(GameObject go in objects)
		{
			if(go != null)
				go.active = true;
		}
	}
	
	public void Disable()
	{
		foreach(GameObject go in objects)
		{
			if(go != null)
				go.active = false;
		}
	}
}
