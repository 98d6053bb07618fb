/*
 * Receives animation events from the model and either forwards them to the parent object or
 * switches the AI's movement between standing and running.
 */
using UnityEngine;

[AddComponentMenu("Animation/Character Animation Events")]
public class CharacterAnimationEvents : MonoBehaviour {
	
	public AIObject ai;
	
	// reference to the parent to which to forward events
	public GameObject forwardTo;

	void Start()
	{
		if(forwardTo == null)
		{
			forwardTo = transform.parent.gameObject;
		}
	}
	
	void Forward(string func)
	{
		forwardTo.SendMessage(func);
	}
	
	void DisableMovement()
	{
        ai.motion.moveType = AIMoveType.stand;
	}
	
	void EnableMovement()
	{
        ai.motion.moveType = AIMoveType.run;
	}
}
