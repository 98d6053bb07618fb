/*
 * A projectile moved by its rigidbody and turned along its velocity on each physics step; Init
 * must be called right after spawning to set the direction, the speed and the colliders to ignore.
 * On a hit reported through OnBulletControlHit the shot embeds and plays an impact, then it either
 * harms an attack collider and is destroyed, or breaks or ignites what it struck and fades out. A
 * shot that hits nothing fades after two seconds.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class RifleShot : MonoBehaviour {
	
	protected Vector3 _direction;
	
	public float speed = 20;
	private Vector3 velocity;
	private Transform trans;
	[HideInInspector]
	public Vector3 aimTarget;
	public GameObject owner;
	public GameObject origin;
	public float damagePoints = 15;

	Rigidbody rb;
	CapsuleCollider cc;
	BulletControl bcontrol;
	
	public bool isLethal = true;
	
	BulletImpactEnvironment impacts;
	ParticleEmitter[] emis;
	
	private bool flying = true;
	
	/// <summary>
	/// Set at the start of each physics step and restored in GetStuck, so an embedded shot faces
	/// the way it was flying before its final step.
	/// </summary>
	Vector3 previousForward;
	
	bool stuck;
	public GameObject stuckInGameObject;
	
	public bool isFlying { get { return flying; } }
	
	Collider[] colliders = new Collider[0];
	
	WeaponTrailRenderer trail;

	
	public void Init (Vector3 dir, Collider[] cols)
	{
		trans = transform;
		rb = rigidbody;
		cc = GetComponent<CapsuleCollider>();
		bcontrol = GetComponent<BulletControl>();
		impacts = GetComponentInChildren<BulletImpactEnvironment>();
		emis = GetComponentsInChildren<ParticleEmitter>();
		Renderer[] renderers = GetComponentsInChildren<Renderer>();
		
		// shot is invisible until it has been initialized to make sure its orientation is reasonable.
		foreach(Renderer renderer in renderers)
		{
			renderer.enabled = false;
		}
		
		_direction = dir.normalized;
		rb.velocity = _direction  * speed;
		
		this.colliders = cols;
		foreach(Collider col in cols)
		{
			// The shooter's colliders ignore this shot for physics, and OnBulletControlHit filters
			// hits on them a second time.
			Physics.IgnoreCollision( collider, col);
		}
		
		StartCoroutine("DestroyAfterSeconds");
		
		// A non-lethal shot loses its capsule and hit control straight away, so it only flies and
		// then fades.
		if(!isLethal)
		{
			Destroy(cc);
			Destroy(bcontrol);
		}
		
		foreach(Renderer renderer in renderers)
		{
			renderer.enabled = true;
		}
	}

	IEnumerator DestroyAfterSeconds()
	{
		yield return new WaitForSeconds(2);
		StartCoroutine("FadeOutAndDie");
	}
	
	void FixedUpdate()
	{
		previousForward = trans.forward;
		
		if(rb==null)
		{
			return;
		}
		
		if(!stuck)
		{
			if(rb.velocity.sqrMagnitude > 0.001f)
			{
				trans.forward = rb.velocity.normalized;
			}
		}
	}
	
	void Update()
	{
		if(!stuck)
		{
			return;
		}
		
		// Once the shot is embedded, it is destroyed as soon as the object it stuck in is gone.
		if(stuckInGameObject==null)
		{
			Utils.SafeDestroy(gameObject);
		}
	}
	
	void OnBulletControlHit( RaycastHit hit )
	{
		if(!isLethal)
			return;

		if(stuck)
			return;
		
		// Hits are ignored on the colliders passed to Init, on anything under the owner character
		// and on the owner object itself.
		if(System.Array.IndexOf(colliders, hit.collider) >= 0)
		{
			return;
		}

		Character maybeChar = Utils.GetComponentInParents<Character>(hit.collider.transform);
		if(maybeChar!=null && maybeChar.gameObject == owner)
		{
			// don't collide with source
			return;
		}

		if(hit.collider.gameObject == owner)
		{
			return;
		}
		
		GetStuck( hit.collider );
		
		// An attack collider found under the hit object takes 15 laser damage, and its particles
		// are detached so they are not destroyed with the shot.
		CharacterAttackStateCollider col = hit.collider.gameObject.GetComponentInChildren<CharacterAttackStateCollider>();
		if(col != null)
		{
			CharacterAttackState.AttackType attack = new CharacterAttackState.AttackType(damagePoints, Scoring.MoveType.laser);
			attack.source = gameObject;
			col.DoHarm( attack );
			
			foreach(ParticleEmitter emitter in emis)
			{
				emitter.emit = false;
				emitter.transform.parent = null;
			}
			Utils.SafeDestroy( gameObject );
		}
		else
		{
			DestructableObject obj = Utils.GetComponentInParents<DestructableObject>(hit.transform);
			if(obj!=null)
			{
				obj.Break(gameObject);
			}
			
			ExplodingBarrel barrel = Utils.GetComponentInParents<ExplodingBarrel>(hit.transform);
			if(barrel!=null)
			{
				barrel.Ignite(gameObject);
			}
		}
		
		stuck = true;
		StartCoroutine("FadeOutAndDie");
	}
	
	private IEnumerator FadeOutAndDie()
	{
		foreach(ParticleEmitter emitter in emis)
		{
			emitter.emit = false;
			emitter.transform.parent = null;
		}

		Renderer rennie = GetComponentInChildren<Renderer>();
		Material mattie = rennie.material;
		Color col = Utils.GetColor( mattie );
		
		Color source = col;
		Color dest = Color.clear;
		
		// Every colour channel, alpha included, is blended to zero over 0.15 s, and then the shot
		// is destroyed.
		Timer timer = new Timer(0.15f);
		while(timer)
		{
			col = Color.Lerp(source, dest, timer.progress);
			Utils.SetColor(mattie, col);
			yield return null;
		}
		
		Utils.SafeDestroy( gameObject );
	}
	
	private void GetStuck( Collider col )
	{
		flying = false;
		
		stuckInGameObject = col.gameObject;
		trans.forward = previousForward;
		
		impacts.Impact(col.tag, trans.position );
		
		Destroy( rb );
		Destroy( cc );
		Destroy( bcontrol );
	}
}
