/*
 * Describes the playable levels and looks them up by id or by scene name, throwing when none
 * matches. It can also filter the levels by their available flag.
 */
using System;
using UnityEngine;
using System.Collections.Generic;

[System.Serializable]
public class LevelInfo
{
	public int id;
	public string name;
	public string scene;
	public string element2D;
	public Texture2D thumb;
	public Texture2D background;
	public bool available = true;
}

public class LevelInfoDict : MonoBehaviour 
{
	public List<LevelInfo> playableLevels;
	
	public LevelInfo GetLevel(int levelId)
	{
		LevelInfo info = playableLevels.Find( delegate(LevelInfo info2) {
			return info2.id == levelId;
		});
		
		if(info == null)
			throw new Exception("No Level with id " + levelId);
		return info;
	}
	
	public LevelInfo GetLevel(string sceneName)
	{
		LevelInfo info = playableLevels.Find( delegate(LevelInfo info2) {
			return info2.scene == sceneName;
		});
		
		if(info == null)
			throw new Exception("No Level with scene " + sceneName);
		return info;
	}
	
	/// <summary>
	/// Builds a new list in the original order, so callers can change it without affecting
	/// playableLevels. Levels count as available unless the inspector flag is cleared.
	/// </summary>
	public List<LevelInfo> GetAvailableLevels()
	{
		List<LevelInfo> list = new List<LevelInfo>();
		
		foreach(LevelInfo info in playableLevels)
		{
			if(info.available)
				list.Add(info);
		}

		return list;
	}
}
