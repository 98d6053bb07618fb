/*
 * Base class for scene events that other components switch on or off through Activate and
 * Deactivate.
 */
using UnityEngine;

public abstract class TriggeredEvent : MonoBehaviour 
{	
	public abstract void Activate();
	
	public abstract void Deactivate();
}
