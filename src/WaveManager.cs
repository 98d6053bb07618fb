/*
 * Holds the wave list and prefab table and drives every wave from LateUpdate unless suspended.
 * Start initialises each wave, then sends the level-start event to all their conditions. Waves
 * report starts and completions back through the Send methods, which pass the event to every
 * condition of every wave and then to subscribed objects by SendMessage, with the wave's position
 * among enabled waves.
 */
using UnityEngine;
using System.Collections.Generic;

[AddComponentMenu("Waves and Spawning/Wave Manager")]
public class WaveManager : MonoBehaviour
{
	/// <summary>
	/// Wave number and total among enabled waves, as sent to subscribers.
	/// </summary>
	public struct WaveInformation
	{
		public int number;
		public int total;
		
		public WaveInformation(int n, int t)
		{
			number = n;
			total = t;
		}
	}

	[System.Serializable]
	public class WaveSpawnData
	{
		/// <summary>
		/// -1 means no prefab chosen; GetPrefab returns null for it and the wave spawns nothing
		/// from this entry.
		/// </summary>
		public int prefabIndex = -1;
		public int number = 1;
	};
	
	public SpawnManager			spawnManager;
	
	[HideInInspector]
	public List<AIObject>		prefabs;
	
	[HideInInspector]
	public List<Wave>			waves;
	
	[HideInInspector]
	public SpawnGroup			defaultSpawnGroup;
	
	public string[]				startSounds;
	
	/// <summary>
	/// While true, waves are not updated and starting waves wait in their coroutine.
	/// </summary>
	public bool					suspend;
	
	private List<GameObject>	subscribers = new List<GameObject>();


	public GameObject RandomPrefab
	{
		get
		{
			if(prefabs.Count == 0) return null;
			// Random.Range with ints excludes the upper bound, so the index runs from 0 to
			// Count-1.
			return prefabs[Random.Range(0, prefabs.Count)].gameObject;
		}
	}

	public AIObject GetPrefabAIObject(int index)
	{
		if(index < 0 || index >= prefabs.Count)
			return null;
		
		return prefabs[index];
	}
	
	public GameObject GetPrefab(int index)
	{
		// Null for an out-of-range index or a destroyed or empty entry.
		if(index < 0 || index >= prefabs.Count || prefabs[index] == null)
			return null;
		
		return prefabs[index].gameObject;
	}
	
	public void SendWaveCompletedMessages(Wave completedWave)
	{
		foreach(Wave w in waves)
		{
			foreach(WaveCondition cond in w.startConditions)
			{
				cond.OnWaveComplete(completedWave);
			}
			
			foreach(WaveCondition cond in w.restartConditions)
			{
				cond.OnWaveComplete(completedWave);
			}
			
			foreach(WaveCondition cond in w.completeConditions)
			{
				cond.OnWaveComplete(completedWave);
			}
		}
		
		// Subscribers hear of the completion after every condition has been told.
		OnWaveEnd(completedWave);
	}
	
	public void SendWaveStartedMessages(Wave startedWave)
	{
		foreach(Wave w in waves)
		{
			foreach(WaveCondition cond in w.startConditions)
			{
				cond.OnWaveStart(startedWave);
			}
			
			foreach(WaveCondition cond in w.restartConditions)
			{
				cond.OnWaveStart(startedWave);
			}
			
			foreach(WaveCondition cond in w.completeConditions)
			{
				cond.OnWaveStart(startedWave);
			}
		}
		
		OnWaveStart(startedWave);
	}
	
	public void SendLevelStartedMessages()
	{
		foreach(Wave w in waves)
		{
			foreach(WaveCondition cond in w.startConditions)
			{
				cond.OnLevelStart();
			}
			
			foreach(WaveCondition cond in w.restartConditions)
			{
				cond.OnLevelStart();
			}
			
			foreach(WaveCondition cond in w.completeConditions)
			{
				cond.OnLevelStart();
			}
		}
	}
	
	public void SubscribeToWaveUpdates(GameObject go)
	{
		// Subscribing twice has no extra effect.
		if(!subscribers.Contains(go))
		{
			subscribers.Add(go);
		}
	}

	private WaveInformation GetWaveInfo(Wave w)
	{
		int totalWaves = 0;
		int waveNumber = -1;
		foreach(Wave wave in waves)
		{
            // Numbering is 1-based among enabled waves: with A enabled, B disabled and C enabled,
            // C gets 2 of 2 and B gets 1 of 2; a wave not in the list gets -1.
            if(wave.enabled)
                ++totalWaves;
			if(w == wave)
			{
				waveNumber = totalWaves;
			}
		}
		
		return new WaveInformation(waveNumber, totalWaves);
	}

	private void OnWaveStart(Wave w)
	{
		foreach(GameObject go in subscribers)
		{
			// RequireReceiver makes Unity log an error for a subscriber with no OnWaveStarted
			// method.
			go.SendMessage("OnWaveStarted", GetWaveInfo(w), SendMessageOptions.RequireReceiver);
		}
	}
	
	private void OnWaveEnd(Wave w)
	{
		foreach(GameObject go in subscribers)
		{
			go.SendMessage("OnWaveCompleted", GetWaveInfo(w), SendMessageOptions.RequireReceiver);
		}
	}

	public Wave this[int i]
	{
		get
		{
			if(i >= 0 && i < waves.Count)
				return waves[i];
			
			return null;
		}
	}

	private void LateUpdate()
	{
		if(suspend)
			return;
		
		foreach(Wave wave in waves)
		{
			wave.UpdateState(this);
		}
	}
	
	private void Start()
	{
		foreach(Wave wave in waves)
		{
			// Waves are set to their waiting state before the level-start event starts timers and
			// switches on triggers.
			wave.Init(this);
		}
		
		SendLevelStartedMessages();
	}
}
