/*
 * Dead AI state. Entering freezes the character, takes it out of flocking and steering, and starts
 * a coroutine that strips its colliders, optionally plays the death animation, then swaps in a
 * ragdoll and destroys the original. AIDeadRobot instead shows an electric effect and then spawns
 * an explosion and a robot model, or spawns a ragdoll when the death is instant.
 */
using System.Collections;

using UnityEngine;

[AddComponentMenu("AI/AIDead")]
public class AIDead : MonoBehaviour, AIStateScript 
{
	protected AIObject ai;
	
	/// Animation to play on death.
	public string deathAnimation = "die";
	
	
	public GameObject ragdoll;
	public float spawnRagdollAfterPercentOfAnimation = 0.7f;
	
	public bool dieInstant;
	Character character;

	public AIState implementsState
	{
		get
		{
			return AIState.dead;
		}
	}
	
	void Awake()
	{
		ai = GetComponent<AIObject>();
		character = GetComponent<Character>();
	}
	
	/// Animate the death of this character...
	protected IEnumerator AnimateDeathAndDestroyImpl()
	{
		// All colliders on the object and its children are destroyed first, so nothing collides
		// with the body while it dies.
		foreach(Collider c in GetComponentsInChildren<Collider>())
			Destroy(c);
		
		if(!dieInstant)
		{
			character.animation.CrossFade(deathAnimation, character.properties.GetFadeInTime(deathAnimation));
			AnimationState death = character.animation[deathAnimation];
			// The ragdoll replaces the animated body once the death clip reaches
			// spawnRagdollAfterPercentOfAnimation (70% by default). With dieInstant set, this wait
			// is skipped and only one frame passes.
			while(death.normalizedTime < spawnRagdollAfterPercentOfAnimation)
				yield return null;
		}
		yield return null;
		
		// Without a ragdoll prefab the object is not destroyed here and remains in its last pose.
		if(ragdoll != null)
		{
			yield return Ragdoll.CreateAlignedRagdoll(gameObject, ragdoll, transform.parent);
			Utils.SafeDestroy(gameObject);
		}
		
	}
	
	public virtual void Enter()
	{
		ai.eyes.isActive = false;
		
		foreach(Renderer r in ai.renderers)
			r.enabled = true;

		ai.motion.Freeze();
		ai.navigation.removeFromFlock = true;
		ai.navigation.blockRotation = true;
		ai.navigation.blockForces = true;
		
		StartCoroutine("AnimateDeathAndDestroyImpl");
	}
	
	public virtual void Exit() { }
}

public class AIDeadRobot : AIDead, AIStateScript 
{
	
	public GameObject electric;
	public GameObject explode;
	public GameObject explodeRobotModel;
	public Transform spawnBone;
	Rifle rifle;

	protected IEnumerator AnimateDeathAndDestroyImpl()
	{
		if(!dieInstant){
		GetComponentInChildren<UnityEngine.Animation>().CrossFade("get hit1",0.2f);
		GameObject go;
		// The electric effect is parented to spawnBone for one second. Then the explosion and
		// robot-model objects are spawned under the robot's parent, before the robot itself is
		// destroyed.
		go = (GameObject)Instantiate(electric,spawnBone.position,Quaternion.identity);
		go.transform.parent =  spawnBone;
		yield return new WaitForSeconds(1);
		Utils.SafeDestroy(go);
		foreach(ParticleEmitter pem in go.GetComponentsInChildren<ParticleEmitter>())
		{
			pem.emit = false;
		}
		go = (GameObject)Instantiate(explode,spawnBone.position,Quaternion.identity);
		go.transform.parent =  transform.parent;
		go = (GameObject)Instantiate(explodeRobotModel,transform.position,Quaternion.identity);
		go.transform.parent =  transform.parent;
		}
		else
		{
			yield return Ragdoll.CreateAlignedRagdoll(gameObject, ragdoll, transform.parent);
		}
		
		Utils.SafeDestroy(gameObject);
		
	}
	
	public override void Enter()
	{
		ai.eyes.isActive = false;
		
		foreach(Renderer r in ai.renderers)
			r.enabled = true;

		ai.motion.Freeze();
		ai.navigation.removeFromFlock = true;
		// Unlike the base Enter, this leaves rotation and forces unblocked, and it calls Kill on
		// the child Rifle.
		GetComponentInChildren<Rifle>().Kill();
		StartCoroutine("AnimateDeathAndDestroyImpl");
	}
	
	public override void Exit() { }
}
