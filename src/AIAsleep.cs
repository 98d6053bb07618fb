/*
 * Sleeping AI state. Entering hides the renderers, turns off the eyes, and, when navigation
 * exists, stops navigation and freezes motion. Exiting only turns navigation back on, so the state
 * entered next must restore the renderers and eyes.
 */
using UnityEngine;

[AddComponentMenu("AI/AIAsleep")]
public class AIAsleep : MonoBehaviour, AIStateScript 
{
	AIObject ai;

	public AIState implementsState
	{
		get
		{
			return AIState.asleep;
		}
	}

	void Awake()
	{
		ai = GetComponent<AIObject>();
	}
	
	public void Enter()
	{
        
		if(ai.navigation != null)
		{
			ai.navigation.isActive = false;
			ai.motion.Freeze();
		}
		
		ai.eyes.isActive = false;
		
		foreach(Renderer r in ai.renderers)
			r.enabled = false;
	}
	
	public void Exit()
	{
		if(ai.navigation != null)
		{
			ai.navigation.isActive = true;
		}
	}
}
