/*
 * Keeps the AI frozen but watching while it is idle. A bullet hit while idle hands the shooter's
 * PlayerEyesAndRange, searched in the bullet source's children, to the AI as its acquired target.
 */
using UnityEngine;

[AddComponentMenu("AI/AIIdle")]
public class AIIdle : MonoBehaviour, AIStateScript {
	
	private AIObject ai;
	public AIState implementsState { get { return AIState.idle; }  }
	
	private void Awake() {
		ai = GetComponent<AIObject>();
	}
	
	public void Enter() {
		ai.eyes.isActive = true;
		foreach(Renderer r in ai.renderers)
			r.enabled = true;
		ai.motion.Freeze();
	}
	
	public void Exit() {}
	
	private void HitByBullet(Bullet bullet) {
		if(ai.state == AIState.idle)
			ai.OnTargetAcquired(bullet.source.GetComponentInChildren<PlayerEyesAndRange>());
	}
}
