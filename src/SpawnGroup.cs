/*
 * A set of spawn point transforms with an editor color. GetFreePosition hands out points at random
 * without repeats until every point has been used once.
 */
using UnityEngine;
using System.Collections.Generic;

[AddComponentMenu("Waves and Spawning/Spawn Group")]
public class SpawnGroup : MonoBehaviour
{
	/// <summary>
	/// Copies position and rotation when created, so moving the transform later does not change a
	/// point already handed out.
	/// </summary>
	public struct SpawnPoint
	{
		public Vector3 position;
		public Quaternion rotation;
		
		public SpawnPoint(Transform t)
		{
			position = t.position;
			rotation = t.rotation;
		}
	};
	
	[HideInInspector]
	public List<Transform> _points;
	[HideInInspector]
	public bool foldout;
	[HideInInspector]
	public Color color;
	
    private List<Transform> _freePoints;
	
	public List<Transform> points
	{
		get
		{
			if(_points == null)
			{
				_points = new List<Transform>();
			}
			
			return _points;
		}
	}
	
	public SpawnPoint GetFreePosition()
	{
		// Refills from every point once the free list is empty; with three points, calls one to
		// three return each once in random order and call four starts a new round.
		if(_freePoints == null || _freePoints.Count == 0)
		{
			_freePoints = new List<Transform>();
			foreach(Transform t in _points)
			{
				_freePoints.Add(t);
			}
		}
		
		return new SpawnPoint(Utils.PickRandomAndRemove<Transform>(_freePoints));
	}
	
	public string label
	{
		get
		{
			return gameObject != null ? gameObject.name : "?";
		}
	}
	
	public void Init()
	{
		Init(new Color(207f/256f, 132f/256f, 15f/256f));
	}
	
	public void Init(Color color)
	{
		this.color = color;
	}
}
