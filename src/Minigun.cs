/*
 * Drives a spinning-barrel hitscan gun whose barrel spin speed is shared by every routine and
 * applied in Update. SpinUp and SpinDown ramp that speed over the length of their sound clips.
 * StartFire loops raycast shots that draw tracers, play impacts and harm or break what they hit,
 * and CeaseFire stops the loop, silences sound and smoke and spins down. Start waits for level
 * initialization before loading the clips these calls rely on.
 */
using UnityEngine;
using System.Collections;

public class Minigun : MonoBehaviour {
	
	public Light muzzleFlashLight;
	public Renderer muzzleFlash;
	public ParticleEmitter[] smokeEmitters;
	public Transform	barrel;
	public Transform	muzzle;
	public Transform	origin;
	public GameObject 	shotQuad;

	public string fireSoundID;
	public string spinUpSoundID;
	public string spinSoundID;
	public string spinDownSoundID;
	
	public LayerMask ignoreLayers;


	public float rateOfFire = 10;
	public float maxRange = 50;

	#region private
	ManagedClip fireClip;
	ManagedClip spinUpClip;
	ManagedClip spinClip;
	ManagedClip spinDownClip;

	AudioSource fireSrc;
	AudioSource spinUpSrc;
	AudioSource spinSrc;
	AudioSource spinDownSrc;
	
	float shotInterval = 0.1f;
	float barrelRotSpeed = 0;

	float barrelMaxSpeed = 600;

	BulletImpactEnvironment bulletImpacts;
	Transform player;
	float offsetDuration;
	#endregion

	
	/// <summary>
	/// A non-zero target replaces the player-tracking aim in DoFire; Vector3.zero means no target
	/// is set.
	/// </summary>
	public Vector3 target = Vector3.zero;
	Vector3 offset = Vector3.zero;

	#region Properties
	public Vector3 forward {
		get {
			return muzzle.forward;
		}
		set {
			muzzle.forward = value;
		}
	}

	#endregion

	
	IEnumerator Start()
	{
		yield return LevelInitialization.WaitUntilReady();
		
		player = GameObject.FindWithTag("Player").transform;

		fireClip = ManagedAudio.GetClip( fireSoundID );
		spinUpClip = ManagedAudio.GetClip( spinUpSoundID );
		spinClip = ManagedAudio.GetClip( spinSoundID );
		spinDownClip = ManagedAudio.GetClip( spinDownSoundID );

		// With rateOfFire 10, shots are 0.1 s apart and the top barrel speed is 3000 degrees per
		// second, which is 300 degrees of rotation per shot.
		shotInterval = 1 / rateOfFire;
		barrelMaxSpeed = 5 * rateOfFire * 60.0f;
		bulletImpacts = GetComponent<BulletImpactEnvironment>();

		yield return null;

		EmitSmoke(false);
		Flare(false);
		FireSound(false);
	}

	public Coroutine SpinUp()
	{
		return this.StartCoroutine("SpinUpImpl");
	}
	
	public Coroutine SpinDown()
	{
		return this.StartCoroutine("SpinDownImpl");
	}
	
	/// <summary>
	/// The duration sets how long OffsetTarget takes to walk the aim upward; the coroutine is
	/// started by name so CeaseFire and Kill can stop it by name.
	/// </summary>
	public void StartFire( float duration )
	{
		this.offsetDuration = duration;
		this.StartCoroutine("Fire");
	}

	public Coroutine CeaseFire()
	{
		this.StopCoroutine("Fire");
		Flare( false );
		FireSound( false );
		EmitSmoke( false );
		return this.StartCoroutine("SpinDownImpl");
	}


	/// <summary>
	/// Stops firing without a spin-down and destroys the flash renderer, so later Flare calls skip
	/// it through their null checks.
	/// </summary>
	public void Kill()
	{
		this.StopCoroutine("Fire");
		muzzleFlashLight.enabled = false;
		muzzleFlash.enabled = false;
		Destroy(muzzleFlash);
		FireSound( false );
		EmitSmoke( false );
	}

	IEnumerator SpinUpImpl()
	{
		spinUpClip.PlayOnce(this.gameObject);
		// The ramp starts from the current speed, so a spin-up begun during a spin-down continues
		// from wherever the barrel is.
		Timer timer = new Timer(spinUpClip.clip.length);
		float src = barrelRotSpeed;
		float dest = barrelMaxSpeed;
		while(timer)
		{
			barrelRotSpeed = Mathf.Lerp(src, dest, timer.progress);
			yield return null;
		}
	}


	IEnumerator SpinDownImpl()
	{
		spinDownClip.PlayOnce( this.gameObject );
		Timer timer = new Timer( spinDownClip.clip.length);

		float src = barrelRotSpeed;
		float dest = 0;
		while( timer )
		{
			barrelRotSpeed = Mathf.Lerp(src, dest, timer.progress );
			yield return null;
		}
	}

	
	/// <summary>
	/// Each loop pass fires once, shows the flare for half the interval and hides it for the other
	/// half, which gives one shot per shotInterval.
	/// </summary>
	IEnumerator Fire()
	{
		yield return null;
		FireSound(true);
		EmitSmoke(true);
		
		StartCoroutine("OffsetTarget");
		
		while(true)
		{			
			barrelRotSpeed = barrelMaxSpeed;
			DoFire();
			Flare(true);
			
			yield return new WaitForSeconds(shotInterval * 0.5f); 
			
			Flare(false);
			yield return new WaitForSeconds(shotInterval * 0.5f);
		}
	}

	IEnumerator OffsetTarget()
	{
		Timer timer = new Timer(this.offsetDuration);
		// The offset climbs from 1 m below the player's position to 0.95 m above it, so shots
		// start low and walk upward, and it holds at the top once the timer ends.
		Vector3 src = new Vector3(0, -1, 0);
		Vector3 dest = new Vector3(0, 0.95f, 0);
		offset = src;
		
		while(timer)
		{
			offset = Vector3.Lerp(src, dest, timer.progress);
			yield return null;
		}
		
		offset = dest;
	}
	
	IEnumerator StopFire()
	{
		StopCoroutine("Fire");
		Timer timer = new Timer( spinDownClip.clip.length );
		float src = barrelRotSpeed;
		while( timer )
		{
			barrelRotSpeed = Mathf.Lerp(src, barrelMaxSpeed, timer.progress );
			yield return null;
		}
	}
	
	void DoFire()
	{
		// fire in muzzle direction. Test for collision.
		Vector3 from = muzzle.position;
		RaycastHit hit;
		
		// Compute forward direction adjusting for Y gradient.
		Vector3 offsetDir = ((player.position + offset) - muzzle.position);
		float dy = offsetDir.normalized.y;
		Vector3 currentFwd = Utils.FlattenY(muzzle.forward);
		Vector3 forward = new Vector3(currentFwd.x, dy, currentFwd.z);
		
		if(target!=Vector3.zero)
		{
			forward = (target - muzzle.position).normalized;
		}
		
		// Inverting the mask makes the ray hit everything except ignoreLayers; a character hit
		// takes 10 bullet damage, otherwise a destructible parent is broken.
		if( Physics.Raycast(from, forward, out hit, maxRange, ~ignoreLayers.value) ) 
		{
			MachineGunTrail.Create( shotQuad, from, hit.point );
			bulletImpacts.Impact(hit.collider.tag, hit.point);

			// find the attack state collider
			CharacterAttackStateCollider col = hit.collider.gameObject.GetComponent<CharacterAttackStateCollider>();
			if( col != null )
			{
				CharacterAttackState.AttackType attack = new CharacterAttackState.AttackType(10, Scoring.MoveType.bullet);
				attack.source = gameObject;
				col.DoHarm( attack );
			}
			else {
				DestructableObject obj = Utils.GetComponentInParents<DestructableObject>(hit.collider.transform);
				if(obj!=null)
				{
					obj.Break(gameObject);
				}
			}
		}
		else
		{
			// On a miss the trail is drawn along the ray to its full range.
			MachineGunTrail.Create(shotQuad, from, from + forward.normalized * maxRange);
		}
	}
	
	void FireSound( bool on )
	{
		// Both looping sources are released together, keyed on fireSrc, so false stops both and
		// true restarts them instead of stacking new ones.
		if (fireSrc != null)
		{
			fireClip.CleanUp( fireSrc );
			fireSrc = null;
			
			spinClip.CleanUp( spinSrc );
			spinSrc = null;
		}
		if (on)
		{
			fireSrc = fireClip.PlayLooping( gameObject );
			spinSrc = spinClip.PlayLooping( gameObject );
		}
	}
	
	void EmitSmoke( bool on )
	{
		foreach (ParticleEmitter smoker in smokeEmitters) {
			smoker.emit = on;
		}
	}

	void Flare( bool on )
	{
		if( muzzleFlashLight )
		{
			muzzleFlashLight.enabled = on;
		}
		if( muzzleFlash )
		{
			muzzleFlash.enabled = on;
			Transform flaretrans = muzzleFlash.transform;
			Vector3 rot = flaretrans.localRotation.eulerAngles;
			rot.x = Random.Range(0f, 180f);
			flaretrans.localRotation = Quaternion.Euler(rot);
		}
	}

	void Update()
	{
		barrel.Rotate( 0, barrelRotSpeed * Time.deltaTime, 0 );
	}
}
