/*
 * Pairs a character prefab with its CharacterInformation, read from the prefab on first access and
 * then cached.
 */
using UnityEngine;

[System.Serializable]
public class PlayerSelect{
	public GameObject prefab;
	private CharacterInformation _info;
	public CharacterInformation info{
		get{
			if(_info == null){
				_info = prefab.GetComponent<CharacterInformation>();
			}
			return _info;
		}
	}
}
