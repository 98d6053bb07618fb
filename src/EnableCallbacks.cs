/*
 * Lets plain objects receive enable and disable calls by registering with an Enabler component,
 * which forwards its own Unity OnEnable and OnDisable calls to each registered object in order.
 */
using UnityEngine;
using System.Collections.Generic;

public interface EnableCallbacks {
	void OnEnable();
	
	void OnDisable();
}

public class Enabler: MonoBehaviour {
	
	private List<EnableCallbacks> calls = new List<EnableCallbacks>();
	
	public void Add( EnableCallbacks mc ) {
		calls.Add( mc );
	}
	
	void OnEnable() {
		foreach( EnableCallbacks c in calls ) {
			c.OnEnable();
		}
	}
	
	void OnDisable() {
		foreach( EnableCallbacks c in calls ) {
			c.OnDisable();
		}
	}
}
