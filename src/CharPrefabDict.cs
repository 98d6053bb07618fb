/*
 * Looks up character prefabs from a list filled in the inspector, matching either the numeric id
 * or the name key in each prefab's CharacterInformation component. Prefabs without that component
 * are skipped, and a lookup that finds nothing throws instead of returning null.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public class CharPrefabDict : MonoBehaviour 
{

	public List<GameObject> characterPrefabs;


	public GameObject GetPrefab(int characterId)
	{
		GameObject prefab = characterPrefabs.Find(delegate(GameObject charPrefab) {
			CharacterInformation charInfo = charPrefab.GetComponent<CharacterInformation>();
			if(charInfo == null)
				return false;
			return  charInfo.id == characterId;
		});

		// List.Find returns null when no prefab matches, so callers never receive a null prefab
		// and must expect the exception instead.
		if(prefab == null)
			throw new Exception("No character prefab with id " + characterId);
		return prefab;
	}

	public GameObject GetPrefab(string characterKey)
	{
		GameObject prefab = characterPrefabs.Find(delegate(GameObject charPrefab) {
			CharacterInformation charInfo = charPrefab.GetComponent<CharacterInformation>();
			if(charInfo == null)
				return false;
			return  charInfo.nameKey == characterKey;
		});

		if(prefab == null)
			throw new Exception("No character prefab with key " + characterKey);
		return prefab;
	}
}
