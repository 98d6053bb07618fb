using UnityEngine;
using System.Collections.Generic;

/// <summary>
/// For activating and deactivating sets of GameObjects on Awake().  Especially useful
/// in scene setup for activating scene elements that need to have their Awake() called
/// on a certain cue.
/// </summary>
public class ActivateOnAwake : MonoBehaviour {

	public List<GameObject> objectsToActivate;
	public List<GameObject> objectsToDeactivate;
		
	void Awake()
	{
		// The lists must be assigned; a null list throws, while an empty list does nothing.
		if( objectsToActivate.Count > 0 )
		{
			foreach( GameObject currObject in objectsToActivate )
				currObject.SetActiveRecursively( true );
		}
		
		if( objectsToDeactivate.Count > 0 )
		{
			foreach( GameObject currObject in objectsToDeactivate )
				currObject.SetActiveRecursively( false );
		}
	}
}
