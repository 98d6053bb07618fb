/*
 * Plays a random impact sound and spawns an optional effect prefab at a hit point, choosing
 * settings by the struck collider's surface tag and caching the last matched set.
 */
using UnityEngine;
using System.Collections.Generic;

public class BulletImpactEnvironment : MonoBehaviour {
	
	public List<ImpactSet> impactSets = new List<ImpactSet>(2);

	ImpactSet currentImpactSet;
	string currentSurfaceTag;
	
	void Start () {
		currentSurfaceTag = "Floor_Stone";
		GetImpactSet(currentSurfaceTag);
	}
	
	public void Impact(string tag, Vector3 position)
	{
		if(tag!=currentSurfaceTag)
		{
			GetImpactSet(tag);
		}
		currentSurfaceTag = tag;
		
		string eventName = Utils.PickRandom(currentImpactSet.soundIDs);
		// A failed clip lookup or playback is swallowed so the effect prefab still spawns.
		try 
		{
			ManagedAudio.GetClip( eventName ).PlayOnce( position );
		}
		catch
		{
			DoNothing();
		}
		
		if(currentImpactSet.impactPrefab != null)
		{
			Instantiate(currentImpactSet.impactPrefab, position, Quaternion.identity);
		}
	}
	
	void DoNothing()
	{
	}
	
	/// <summary>
	/// An unmatched tag falls back to the first entry in the list.
	/// </summary>
	void GetImpactSet( string tag )
	{
		foreach( ImpactSet set in impactSets )
		{
			if(set.surfaceTag==tag)
			{
				currentImpactSet = set;
				return;
			}
		}
		
		currentImpactSet = impactSets[0];
		return;
	}
}
