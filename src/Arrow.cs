/*
 * Flies a physics arrow along direction and keeps it pointing along its velocity. On its first
 * collision it sticks in what it hit, harms characters, or breaks and ignites objects, and then it
 * fades out and destroys itself. An arrow that never hits anything starts fading 2 seconds after
 * launch.
 */
using UnityEngine;
using System.Collections;

public class Arrow : MonoBehaviour {
	// Arrow rotation and collision impulse control
	public float speed = 20.0f;
	public Vector3 direction;
	private Vector3 velocity;
	
	// Components
	private Transform trans;
	[HideInInspector] public Vector3 aimTarget;
	
	// Self-disturbance control
	public GameObject owner;
	
	// Hit function
	public float damagePoints = 15.0f;
	public float penetration = 0.15f;
	
	// Flying properties related to Physics and Particle Effects
	private Rigidbody rb;
	private CapsuleCollider cc;
	private BulletControl bcontrol;
	private BulletImpactEnvironment impacts;
	private ParticleEmitter[] emis;
	private Vector3 previousForward;
	private bool flying = true;
	public bool isFlying { get { return flying; } }
	private bool stuck;
	private bool dying;
	public GameObject stuckInGameObject;
	
	public float chanceAtSound = 0.7f;

	public bool isLethal = true;
	
	private IEnumerator Start () {
		trans = transform;
		
		// Make the rigidbody behave in accordance with the arrow
		rb = rigidbody;
		cc = GetComponent<CapsuleCollider>();
		bcontrol = GetComponent<BulletControl>();
		impacts = GetComponentInChildren<BulletImpactEnvironment>();
		emis = GetComponentsInChildren<ParticleEmitter>();
		rb.velocity = direction.normalized * speed;
		// For the first 0.05 seconds the collider is a trigger and raises no collisions, so the
		// arrow does not collide with anything it overlaps at spawn.
		cc.isTrigger = true;
		yield return new WaitForSeconds(0.05f);
		cc.isTrigger = false;
		StartCoroutine("DestroyAfterSeconds");

		// A non-lethal arrow loses its collider and BulletControl, so it only flies and fades.
		if(!isLethal) {
			Destroy(cc);
			Destroy(bcontrol);
		}
	}
	
	private IEnumerator DestroyAfterSeconds () {
		yield return new WaitForSeconds(2);
		StartCoroutine("FadeOutAndDie");
	}
	
	void FixedUpdate () {
		// The heading is stored before it is updated, so GetStuck can restore the heading from
		// before the impact turned the body.
		previousForward = trans.forward;
		if(rb == null) return;
		if(!stuck) {
			if(rb.velocity.sqrMagnitude > 0)
				trans.forward = rb.velocity.normalized;
		}
	}
	
	void Update () {
		if(!stuck) return;
		// A stuck arrow is removed as soon as the object it is stuck in is destroyed.
		if(!stuckInGameObject) {
			Utils.SafeDestroy(gameObject);
			return;
		}
	}
	
	void OnCollisionEnter (Collision coll) {
		if(!isLethal)
			return;
		if(stuck) return;
		if(coll.collider.gameObject == owner)
			return;
		GetStuck(coll);

		// When a character is hit, the arrow is destroyed at once. Its emitters are detached
		// first, so their particles stay behind.
		CharacterAttackStateCollider col = coll.collider.gameObject.GetComponentInChildren<CharacterAttackStateCollider>();
		if(col != null) {
			CharacterAttackState.AttackType type = new CharacterAttackState.AttackType(damagePoints, Scoring.MoveType.arrow);
			type.source = gameObject;
			col.DoHarm(type);
			foreach(ParticleEmitter emi in emis) {
				emi.emit = false;
				emi.transform.parent = null;
			}
			Utils.SafeDestroy(gameObject);
		}
		else {
			DestructableObject destructable = coll.collider.transform.GetComponentInParents<DestructableObject>();
			if(destructable != null) {
				destructable.Break(gameObject);
			}

			ExplodingBarrel barrel = coll.collider.transform.GetComponentInParents<ExplodingBarrel>();
			if(barrel != null) {
				barrel.Ignite(gameObject);
			}
		}
		stuck = true;
		StartCoroutine("FadeOutAndDie");
	}

	private IEnumerator FadeOutAndDie() {
		// Both the 2 second lifetime and a collision start this coroutine, so dying lets only one
		// run. After 2 seconds, the colour fades to clear over 5 seconds along the timer's
		// progress.
		if(dying)
			yield break;
		dying = true;
		
		yield return new WaitForSeconds(2f);
		foreach(ParticleEmitter pem in emis) {
			pem.emit = false;
			pem.transform.parent = null;
		}
		Renderer rennie = GetComponentInChildren<Renderer>();
		Material mattie = rennie.material;
		Color col = Utils.GetColor(mattie);
		Color source = col;
		Color dest = Color.clear;
		
		Timer timer = new Timer(5f);
		while(timer) {
			col = Color.Lerp(source, dest, timer.progress);
			Utils.SetColor(mattie, col);
			yield return null;
		}
		Utils.SafeDestroy(gameObject);
	}
	
	private void GetStuck(Collision col) {
		flying = false;
		stuckInGameObject = col.collider.gameObject;
		trans.forward = previousForward;
		// The impact sound plays with probability chanceAtSound, 70% by default.
		if(Random.value < chanceAtSound)
			impacts.Impact(col.collider.tag, trans.position);
		Destroy(rb);
		Destroy(cc);
		Destroy(bcontrol);
	}
}
