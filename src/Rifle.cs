/*
 * Fires a RifleShot at a point 1.2 m above the player's position, with a random sound, a brief
 * muzzle light and flash, and a trail; Start repeats the base setup as a coroutine and hides the
 * flash after 0.2 s.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class Rifle : ProjectileWeapon {
	
	public Light			muzzleLight;
	public Renderer			muzzleFlash;
	public GameObject		root;
	
	private bool flaring = false;
	
	IEnumerator Start()
	{
		trans = transform;
		owner = Utils.GetComponentInParents<Character>(trans).gameObject;

		if( muzzleLight )
			muzzleLight.enabled = false;
		
		player = GameObject.FindWithTag("Player").transform;

        this.shootSounds = new List<ManagedClip>();
        foreach( string id in this.shootSoundIDs )
        {
            this.shootSounds.Add( ManagedAudio.GetClip( id ) );
        }
		
		yield return new WaitForSeconds(0.2f);
		
		if( muzzleFlash )
		{
			muzzleFlash.enabled = false;
		}
	}
	
	
	public override void Kill()
	{
		muzzleLight.enabled = false;
		Destroy( muzzleFlash );
	}
	
	public override void Shoot()
    {
        if (this.shootSounds.Count > 0)
        {
            ManagedClip clip = Utils.PickRandom<ManagedClip>( this.shootSounds );
            clip.PlayOnce(this.gameObject);
        }
		MuzzleLight();

		GameObject newShot = (GameObject)Instantiate( projectilePrefab, projectileOrigin.position, projectileOrigin.rotation );
		RifleShot shot = newShot.GetComponent<RifleShot>();
		shot.owner=owner;

		shot.speed = 20;
		
		WeaponTrailRenderer trail = newShot.GetComponentInChildren<WeaponTrailRenderer>();
		trail.reference = owner.transform.parent;
		trail.StartAttack();
		
		Vector3 target = player.position + new Vector3(0, 1.2f, 0);
		// The shot is given every collider under root to ignore, so it cannot hit the rifle's own
		// carrier; Init also starts the shot's lifetime countdown.
		shot.Init (target-shot.transform.position, root.GetComponentsInChildren<Collider>());
    }	

	void MuzzleLight()
	{
		if(muzzleLight==null)
		{
			return;
		}
		
		// A flash still in progress is stopped and its light reset before a new one starts, so
		// rapid shots each get a full 0.1 s flash and an older coroutine never switches off a
		// newer one early.
		if(flaring)
		{
			StopCoroutine("MuzzleLightImpl");
			muzzleLight.enabled = false;
		}

		StartCoroutine("MuzzleLightImpl");
	}

	IEnumerator MuzzleLightImpl()
	{
		flaring = true;
		muzzleLight.enabled = true;
		if(muzzleFlash != null)
		{
			muzzleFlash.enabled = true;
		}
		yield return new WaitForSeconds(0.1f);
		
		if(muzzleFlash != null)
		{
			muzzleFlash.enabled = false;
		}
	
		muzzleLight.enabled = false;
		flaring = false;
	}
}
