/*
 * Spawns prefabs at a group's points, snaps them to the terrain, gives each a name from a fixed
 * pool and adds it to the flock. Start must run before Spawn, since it allocates the name tables
 * that NameObject writes. A coroutine then frees the names of destroyed objects once a second.
 */
using UnityEngine;
using System.Collections.Generic;

[AddComponentMenu("Waves and Spawning/Spawn Manager")]
public class SpawnManager : MonoBehaviour
{
	public Terrain terrain;
	public FlockCreator flockCreator;
	
	[HideInInspector]
	public List<SpawnGroup> groups;
	
	/// <summary>
	/// takenNames and namedObjects run parallel to namePool, one slot per name.
	/// </summary>
	protected bool[] takenNames;
	protected GameObject[] namedObjects;
	protected int namePos = 0;
	protected string[] namePool = new string[] {
		"Alden", "Bram", "Corvin", "Dorian", "Emrys", "Fenwick", "Dick",
		"Sally", "Rod", "Jane", "Freddie", "Bill", "John", "Paul", "Ringo",
		"George", "Elton", "Prince", "Linus", "Dave", "Rimmer", "Kryten",
		"Holly", "Cat", "Cassandra", "Ace", "Columbo", "Quincy", "Weird Al",
		"Gwendolyn", "Pineapple", "Halvard"
	};
	
	protected void NameObject(ref GameObject go)
	{
		int count = namePool.Length;
		
		// Scans forward from namePos, wrapping to 0, past names still in use; count bounds the
		// scan to less than one full lap.
		while(--count > 0 && takenNames[namePos])
		{
			++namePos;
			if(namePos >= namePool.Length)
			{
				namePos = 0;
			}
		}
		
		// The scan ran out: the object gets a random name from Combatant 100 to Combatant 999 and
		// no slot is recorded.
		if(count == 0)
		{
			go.name = "Combatant " + Random.Range(100, 1000);
		}
		else
		{
			go.name = namePool[namePos];
			takenNames[namePos] = true;
			namedObjects[namePos] = go;
		}
		
		// Moving past the chosen slot makes successive calls hand out names in rotation rather
		// than reusing the first free one.
		++namePos;
		if(namePos >= namePool.Length)
		{
			namePos = 0;
		}
	}
	
	private System.Collections.IEnumerator TrackNameUse()
	{
		while(true)
		{
			yield return new WaitForSeconds(1f);
			
			for(int i = namePool.Length - 1; i >= 0; --i)
			{
				// Unity compares destroyed objects equal to null, so this releases the name of any
				// object destroyed since it was named.
				if(takenNames[i] && namedObjects[i] == null)
				{
					takenNames[i] = false;
				}
			}
		}
	}
	
	private void Start()
	{
		takenNames = new bool[namePool.Length];
		namedObjects = new GameObject[namePool.Length];
		
		for(int i = namePool.Length - 1; i >= 0; --i)
		{
			takenNames[i] = false;
			namedObjects[i] = null;
		}
		
		StartCoroutine(TrackNameUse());
	}
	
	public GameObject Spawn(GameObject prefab, SpawnGroup group)
	{
		SpawnGroup.SpawnPoint pos;
		
		// A group without points spawns at the manager's own position and rotation.
		if(group.points.Count == 0)
		{
			pos = new SpawnGroup.SpawnPoint(transform);
		}
		else
		{
			pos = group.GetFreePosition();
		}
		
		// Snaps the spawn height to the terrain surface. SampleHeight takes the world position and
		// gives the height above the terrain's own position.
		if(terrain != null && terrain.gameObject.active)
		{
			pos.position.y = terrain.SampleHeight(pos.position) + terrain.transform.position.y;
		}
		
		GameObject clone = (GameObject)Instantiate(prefab, pos.position, pos.rotation);
		
		NameObject(ref clone);
		
		// The clone's AINavigation component goes to the flock; a clone without one passes null.
		flockCreator.flock.AddMember(clone.GetComponent<AINavigation>());
		
		return clone;
	}
}
