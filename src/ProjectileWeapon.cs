/*
 * Base for weapons that fire spawned projectiles: Start caches the owning character's object, the
 * player's transform and the shoot clips, and subclasses override Shoot and Kill, which do nothing
 * here.
 */
using UnityEngine;
using System.Collections.Generic;

public class ProjectileWeapon : MonoBehaviour {
	
	protected Transform	player;
	protected Transform	trans;
	
	public Transform	projectileOrigin;
	public GameObject	projectilePrefab;
	
	protected GameObject owner;

    public string[] shootSoundIDs;
    protected List<ManagedClip> shootSounds;
	
	void Start()
	{
		trans = transform;
		owner = Utils.GetComponentInParents<Character>(trans).gameObject;
		player = GameObject.FindWithTag("Player").transform;

        this.shootSounds = new List<ManagedClip>();
        foreach( string soundID in this.shootSoundIDs )
        {
            this.shootSounds.Add( ManagedAudio.GetClip( soundID ) );
        }
	}
		
	public virtual void Kill()
	{
	}
	
	
	public virtual void Shoot()
    {
	}
}
