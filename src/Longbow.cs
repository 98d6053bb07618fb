using UnityEngine;
using System.Collections.Generic;

/// <summary>
/// Fires an Arrow from projectileOrigin, aimed above the player so the arc can drop onto them.
/// </summary>
public class Longbow : ProjectileWeapon {
	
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

	public override void Shoot()
	{
		Utils.PickRandom<ManagedClip>( this.shootSounds ).PlayOnce( this.gameObject );

		GameObject newArrow = (GameObject)Instantiate( projectilePrefab, projectileOrigin.position, projectileOrigin.rotation );
		Arrow arrow = newArrow.GetComponent<Arrow>();
		arrow.owner = owner;

		float distance = (player.position - trans.position).magnitude;

        // How long does the arrow takes to reach the player?
        float flightTime = distance / arrow.speed;
        
        // compute the trajectory of the arrow
        float yDelta = 9.8f * (flightTime*flightTime) + Random.Range(-0.2f, 0.2f) + 1; // 1 meter above ground + a bit of offset
		
		Vector3 target = player.position + new Vector3(0, yDelta, 0);
        arrow.direction = target - arrow.transform.position;
    }
}
