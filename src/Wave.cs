/*
 * A wave is a small state machine driven each frame by its manager. It waits for any start
 * condition, runs by spawning combatants and toggling object groups, then waits for any complete
 * condition and moves to waiting for a restart condition, from which it can run again. Starting is
 * deferred through a coroutine on the manager, which first broadcasts the start to every condition
 * so their timers and flags reset. Progress is the killed share of the combatants it spawned.
 */
using UnityEngine;
using System.Collections.Generic;

[System.Serializable]
public class Wave : ScriptableObject
{
	public enum State
	{
		WaitingToStart,
		WaitingToRestart,
		Running
	};
	
	// Spawn settings
	public List<WaveManager.WaveSpawnData> spawnData;
	/// <summary>
	/// Starts at WaitingToStart, the first enum value, even for a disabled wave that skips Init.
	/// </summary>
	private State _state;
	
	public bool resetOnCompletion;
	
	public List<WaveCondition> _startConditions;
	public List<WaveCondition> _restartConditions;
	public List<WaveCondition> _completeConditions;
	
	public List<ObjectGroup> _enableOnStart;
	public List<ObjectGroup> _enableOnCompletion;
	
	public List<ObjectGroup> _disableOnStart;
	public List<ObjectGroup> _disableOnCompletion;
	
	/// <summary>
	/// Live combatants of the current run; dead ones are pruned in UpdateState, while
	/// totalCombatants keeps the spawn count.
	/// </summary>
	protected List<AIObject> combatants;
	protected int totalCombatants;
	/// <summary>
	/// Set while RunImpl waits, so repeated transitions in those frames do not start a second
	/// coroutine.
	/// </summary>
	private bool starting;
	
	public SpawnGroup spawnGroup;

    public bool starred;
    public bool foldout;
    public bool enabled = true;
    public string label = string.Empty;

	public float progress
	{
		get
		{
			switch(state)
			{
				case State.WaitingToStart:
					return 0f;
				case State.WaitingToRestart:
					return 1f;
				default:
					if (totalCombatants == 0) return 1f;			// Protect against /0:-O
					// Example: 10 spawned and 4 alive gives 1 - 0.4 = 0.6.
					return 1f - Mathf.Clamp01((float)combatants.Count / totalCombatants);
			}
		}
	}
	
	public State state
	{
		get
		{
			return _state;
		}
		
		set
		{
			_state = value;
		}
	}
	
	public List<WaveCondition> startConditions
	{
		get
		{
			if(_startConditions == null)
			{
				_startConditions = new List<WaveCondition>();
			}
			
			return _startConditions;
		}
	}
	
	public List<WaveCondition> restartConditions
	{
		get
		{
			if(_restartConditions == null)
			{
				_restartConditions = new List<WaveCondition>();
			}
			
			return _restartConditions;
		}
	}
	
	public List<WaveCondition> completeConditions
	{
		get
		{
			if(_completeConditions == null)
			{
				_completeConditions = new List<WaveCondition>();
			}
			
			return _completeConditions;
		}
	}
	
	public List<ObjectGroup> enableOnStart
	{
		get
		{
			if(_enableOnStart == null)
			{
				_enableOnStart = new List<ObjectGroup>();
			}
			
			return _enableOnStart;
		}
	}
	
	public List<ObjectGroup> enableOnCompletion
	{
		get
		{
			if(_enableOnCompletion == null)
			{
				_enableOnCompletion = new List<ObjectGroup>();
			}
			
			return _enableOnCompletion;
		}
	}
	
	public List<ObjectGroup> disableOnStart
	{
		get
		{
			if(_disableOnStart == null)
			{
				_disableOnStart = new List<ObjectGroup>();
			}
			
			return _disableOnStart;
		}
	}
	
	public List<ObjectGroup> disableOnCompletion
	{
		get
		{
			if(_disableOnCompletion == null)
			{
				_disableOnCompletion = new List<ObjectGroup>();
			}
			
			return _disableOnCompletion;
		}
	}
	
	/// <summary>
	/// An empty list gives false, so a wave with no start conditions never leaves WaitingToStart.
	/// </summary>
	protected bool AnyConditionMet(List<WaveCondition> conditions)
	{
		foreach(WaveCondition cond in conditions)
		{
			if(cond.conditionMet)
				return true;
		}
		
		return false;
	}
	
	/// <summary>
	/// Returns null instead of throwing for an index outside spawnData.
	/// </summary>
	public WaveManager.WaveSpawnData this[int i]
	{
		get
		{
			if(i >= 0 && i < spawnData.Count)
				return spawnData[i];
			
			return null;
		}
	}
	
	/// <summary>
	/// Clears the counts of the previous run; creates the list on first use.
	/// </summary>
	public void Reset()
	{
		totalCombatants = 0;
		
		if(combatants == null)
			combatants = new List<AIObject>();
		
		combatants.Clear();
	}
	
	protected void BeginWaitingToStart(WaveManager wm)
	{
		state = State.WaitingToStart;
	}
	
	/// <summary>
	/// Applies the completion object groups, then has the manager tell every condition and
	/// subscriber, so conditions waiting on this wave get flagged.
	/// </summary>
	protected void BeginWaitingToRestart(WaveManager wm)
	{
		foreach(ObjectGroup og in enableOnCompletion)
		{
			if(og != null)
				og.Enable();
		}
		
		foreach(ObjectGroup og in disableOnCompletion)
		{
			if(og != null)
				og.Disable();
		}
		
		state = State.WaitingToRestart;
		wm.SendWaveCompletedMessages(this);
	}
	
	/// <summary>
	/// Running starts a frame later inside the coroutine, so state stays unchanged until then; a
	/// wave whose coroutine is still waiting is not started again.
	/// </summary>
	protected void BeginRunning(WaveManager wm)
	{
		if(starting)
			return;
		starting = true;
		// A ScriptableObject cannot run coroutines, so the manager's MonoBehaviour runs it.
		wm.StartCoroutine(RunImpl(wm));
	}
	
	private System.Collections.IEnumerator RunImpl(WaveManager wm)
	{
		// Broadcast before the one-frame wait, so conditions reset and start their timers while
		// the state is still the old one.
		wm.SendWaveStartedMessages(this);
		
		yield return null;
		
		// Holds the start while the manager is suspended; the wave keeps its old state meanwhile.
		while(wm.suspend)
			yield return null;
		
		Reset();
		starting = false;
		state = State.Running;
		
		// Spawn things!
        SpawnGroup spawnFrom = spawnGroup != null ? spawnGroup : wm.defaultSpawnGroup;
		
		// Uses the wave's own group, else the manager's default; with neither, nothing spawns,
		// totalCombatants stays 0 and progress reads 1.
		if(spawnFrom != null)
		{
			foreach(WaveManager.WaveSpawnData data in spawnData)
			{
				// A prefab index out of range or pointing to an empty entry gives null, and that
				// entry is skipped.
				GameObject prefab = wm.GetPrefab(data.prefabIndex);
				
				if(prefab != null)
				{
					for(int i = 0; i < data.number; ++i)
					{
						GameObject go = wm.spawnManager.Spawn(prefab, spawnFrom);
						if(go != null)
						{
							AIObject ai = go.GetComponent<AIObject>();
							if(ai != null)
							{
								combatants.Add(ai);
								++totalCombatants;
							}
							else
							{
								// Spawned objects without an AIObject are destroyed and not
								// counted.
								Destroy(go);
							}
						}
					}
				}
			}
		}
		
		foreach(ObjectGroup og in enableOnStart)
		{
			if(og != null)
				og.Enable();
		}
		
		foreach(ObjectGroup og in disableOnStart)
		{
			if(og != null)
				og.Disable();
		}
		
		// Plays one randomly chosen name from the manager's startSounds.
		Utils.PlayManagedClip((string)Utils.PickRandom(wm.startSounds));
	}
	
	/// <summary>
	/// Called by the manager every LateUpdate while not suspended; a disabled wave is not updated
	/// at all, so its conditions' timers do not advance.
	/// </summary>
	public void UpdateState(WaveManager wm)
	{
        if (!enabled)
            return;

		if(combatants != null)
		{
			// Counts down so RemoveAt does not shift entries not yet visited.
			for(int i = combatants.Count - 1; i >= 0; --i)
			{
				if(combatants[i].state == AIState.dead)
				{
					combatants.RemoveAt(i);
				}
			}
		}

		// All three condition lists are updated in every state, so timers advance even for
		// conditions not checked in the current state.
		foreach(WaveCondition cond in startConditions)
		{
			cond.Update();
		}

		foreach(WaveCondition cond in restartConditions)
		{
			cond.Update();
		}

		foreach(WaveCondition cond in completeConditions)
		{
			cond.Update();
		}

		
		// Only one transition per frame; BeginRunning defers, and a wave whose coroutine is still
		// waiting is not started again.
		switch(state)
		{
			case State.WaitingToStart:
				if(AnyConditionMet(startConditions))
				{
					BeginRunning(wm);
				}
				break;
			case State.WaitingToRestart:
				if(AnyConditionMet(restartConditions))
				{
					BeginRunning(wm);
				}
				break;
			case State.Running:
				if(AnyConditionMet(completeConditions))
				{
					BeginWaitingToRestart(wm);
				}
				break;
		}
	}
	
	/// <summary>
	/// Only enabled waves are set to WaitingToStart here.
	/// </summary>
	public void Init(WaveManager wm)
	{
        if (enabled)
        {
            BeginWaitingToStart(wm);
        }
	}
}
