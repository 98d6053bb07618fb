/*
 * Registers the player as a navigator and adds it to the flock found by tag. As a flock member it
 * exerts influence over the influence range, but reports zero desired velocity, ignores applied
 * forces and never asks to be removed.
 */
using UnityEngine;

public class Player : NavigatorBase, FlockMember{

	public NavigationMesh navigationMesh;
	
	public bool registerNavigator = true;
	
	public float influence = 2.0f;
	
	void Start(){
		
		if(registerNavigator){
			navigationMesh = NavigationMesh.RegisterNavigator(this);
		}
		
		GameObject flockObject = GameObject.FindWithTag("FlockCreator");
		if(flockObject != null){
			flockObject.GetComponent<FlockCreator>().flock.AddMember(this);
		}
		
	}
	
	public Vector3 desiredVelocity { get { return Vector3.zero; } }
	public float influenceRange { get { return influence; } }
	public bool removeFromFlock { get { return false; } set { } }
	
	public void ApplyQueueForce(Vector3 force){
		
	}
	public void ApplyRepulseForce(Vector3 force){
		
	}
}
