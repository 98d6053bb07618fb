/*
 * A WaveCondition wraps one ConditionLogic subclass chosen by its type, and forwards per-frame
 * updates and wave and level events to it only while enabled. The manager broadcasts each wave
 * start, wave completion and the level start to every condition of every wave, and each logic
 * reacts only to the events it needs. The owning wave polls conditionMet once per frame to decide
 * its transition. Logic types cover always-true, a timer relative to another wave, trigger
 * volumes, a set of completed waves and the owning wave's killed share.
 */
using UnityEngine;
using System.Collections.Generic;

[System.Serializable]
public class WaveCondition
{
	public WaveConditionType _type;
	public Wave wave;
	
	/// <summary>
	/// The type setter builds only the field matching the type; conditionLogic picks it out.
	/// </summary>
	public AlwaysConditionLogic			always;
	public TimerConditionLogic			timer;
	public TriggersConditionLogic		triggers;
	public WavesCompletedConditionLogic wavesCompleted;
    public PercentKilledConditionLogic  percentKilled;

    public bool enabled = true;
	
	/// <summary>
	/// Setting type builds the logic; if none results, the constructor asks for Always instead.
	/// </summary>
	public WaveCondition(WaveConditionType conditionType, Wave wave)
	{
		type = conditionType;
		
		if(conditionLogic == null)
		{
			type = WaveConditionType.Always;
		}
		
		this.wave = wave;
	}
	
	public WaveConditionType type
	{
		get
		{
			return _type;
		}
		
		set
		{
			// Setting the type it already has keeps the existing logic and its settings; a change
			// builds a fresh logic object, losing the old settings.
			if(_type != value)
			{
				always = null;
				timer = null;
				triggers = null;
				wavesCompleted = null;
				
				switch(value)
				{
					case WaveConditionType.Always:
						always = new AlwaysConditionLogic(this);
						break;
					case WaveConditionType.Timer:
						timer = new TimerConditionLogic(this);
						break;
					case WaveConditionType.Triggers:
						triggers = new TriggersConditionLogic(this);
						break;
					case WaveConditionType.WavesCompleted:
						wavesCompleted = new WavesCompletedConditionLogic(this);
						break;
                    case WaveConditionType.PercentKilled:
                        percentKilled = new PercentKilledConditionLogic(this);
                        break;
				}
				
				_type = value;
			}
		}
	}
	
	public ConditionLogic conditionLogic
	{
		get
		{
			switch(type)
			{
				case WaveConditionType.Always:
					return always;
				case WaveConditionType.Timer:
					return timer;
				case WaveConditionType.Triggers:
					return triggers;
				case WaveConditionType.WavesCompleted:
					return wavesCompleted;
                case WaveConditionType.PercentKilled:
                    return percentKilled;
			}
			
			// Reached for a type value not listed above.
			return null;
		}
	}
	
	public bool conditionMet
	{
		get
		{
            // A disabled condition never counts as met.
            return enabled ? conditionLogic.conditionMet : false;
		}
	}
	
	public void Update()
	{
        if (enabled)
		    conditionLogic.Update();
	}
	
	public void OnWaveStart(Wave w)
	{
        if (enabled)
		    conditionLogic.OnWaveStart(w);
	}
	
	public void OnWaveComplete(Wave w)
	{
        if (enabled)
		    conditionLogic.OnWaveComplete(w);
	}
	
	public void OnLevelStart()
	{
        if (enabled)
		    conditionLogic.OnLevelStart();
	}
}

[System.Serializable]
public abstract class ConditionLogic
{
	/// <summary>
	/// Back-reference used to find the wave that owns this condition.
	/// </summary>
	public WaveCondition waveCondition;
	
	public ConditionLogic(WaveCondition condition)
	{
		waveCondition = condition;
	}
	
	public virtual bool conditionMet
	{
		get
		{
			return false;
		}
	}
	
	/// <summary>
	/// The wave owning this condition, or null when no condition was given.
	/// </summary>
	protected Wave wave
	{
		get
		{
			return waveCondition != null ? waveCondition.wave : null;
		}
	}
	
	public virtual void Update()
	{
	}
	
	public virtual void OnWaveStart(Wave w)
	{
	}
	
	public virtual void OnWaveComplete(Wave w)
	{
	}
	
	public virtual void OnLevelStart()
	{
	}
}

[System.Serializable]
public class AlwaysConditionLogic : ConditionLogic
{
	public AlwaysConditionLogic(WaveCondition condition) : base(condition)
	{
	}
	
	/// <summary>
	/// Met on every check, so a wave using it starts, restarts or completes on the next frame its
	/// state checks it.
	/// </summary>
	public override bool conditionMet
	{
		get
		{
			return true;
		}
	}
}

[System.Serializable]
public class TimerConditionLogic : ConditionLogic
{
	public enum ConditionType
	{
		starts,
		completes
	}
	
	/// <summary>
	/// Seconds that must pass after the timer starts.
	/// </summary>
	public float time;
	/// <summary>
	/// Wave whose start or completion starts the timer; null means it starts at level start.
	/// </summary>
	public Wave relativeTo;
	public ConditionType startCondition;
	
	protected float currentTime;
	protected bool started;
	
	public TimerConditionLogic(WaveCondition condition) : base(condition)
	{
	}
	
	public override bool conditionMet
	{
		get
		{
			// Uses time accumulated since the timer started; a time of 0 or less is met even
			// before starting.
			return currentTime >= time;
		}
	}
	
	public override void OnWaveStart(Wave w)
	{
		// The owning wave starting rewinds and stops the timer, so it waits for its start event
		// again; if relativeTo is this same wave, the next check restarts it at once.
		if(w == wave)
		{
			currentTime = 0f;
			started = false;
		}
		if(!started && startCondition == ConditionType.starts && w == relativeTo)
		{
			started = true;
			currentTime = 0f;
		}
	}
	
	public override void OnWaveComplete(Wave w)
	{
		if(!started && startCondition == ConditionType.completes && w == relativeTo)
		{
			started = true;
			currentTime = 0f;
		}
	}
	
	public override void OnLevelStart()
	{
		if(!started && relativeTo == null)
		{
			started = true;
			currentTime = 0f;
		}
	}
	
	public override void Update()
	{
		if(started)
		{
			// Advances only while started; the owning wave calls Update once per frame.
			currentTime += Time.deltaTime;
		}
	}
}

[System.Serializable]
public class PercentKilledConditionLogic : ConditionLogic
{
    /// <summary>
    /// Required killed share from 0 to 1; the default 1 needs every spawned combatant dead.
    /// </summary>
    public float    progress = 1.0f;

    public PercentKilledConditionLogic(WaveCondition condition)
        : base(condition)
    {
    }

    public override bool conditionMet
    {
        get
        {
            // Reads the owning wave's progress, which is 0 before its first run and 1 while it
            // waits to restart.
            return wave.progress >= progress;
        }
    }
}

[System.Serializable]
public class TriggersConditionLogic : ConditionLogic
{
	public List<WaveTrigger> _triggers;
	
	public TriggersConditionLogic(WaveCondition condition) : base(condition)
	{
	}
	
	public List<WaveTrigger> triggers
	{
		get
		{
			if(_triggers == null)
			{
				_triggers = new List<WaveTrigger>();
			}
			
			return _triggers;
		}
	}
	
	public override void OnLevelStart()
	{
		// Each trigger is switched on and cleared once at level start.
		foreach(WaveTrigger trigger in triggers)
		{
			trigger.On();
		}
	}
	
	public override void OnWaveStart(Wave w)
	{
		// Clears flags only when the owning wave starts, so triggers fired before that do not
		// carry over.
		if(w == wave)
		{
			foreach(WaveTrigger trigger in triggers)
			{
				trigger.triggered = false;
			}
		}
	}
	
	// Don't think we do anything in this case
	public override void OnWaveComplete(Wave w)
	{
	}
	
	// We're done when at least one of them triggered
	public override bool conditionMet
	{
		get
		{
			foreach(WaveTrigger t in triggers)
			{
				if(t.triggered)
					return true;
			}
			
			return false;
		}
	}
}

[System.Serializable]
public class WavesCompletedConditionLogic : ConditionLogic
{
	/// <summary>
	/// Completion flags, allocated once on the first reset with the length waves had then.
	/// </summary>
	protected bool[] wavesComplete; // indices match up with 'waves', just to make things simpler
	public List<Wave> _waves;
	
	public WavesCompletedConditionLogic(WaveCondition condition) : base(condition)
	{
		// Starts with one empty slot for a wave to be filled in.
		waves.Add(null);
	}
	
	public List<Wave> waves
	{
		get
		{
			if(_waves == null)
			{
				_waves = new List<Wave>();
			}
			
			return _waves;
		}
	}
	
	public override bool conditionMet
	{
		get
		{
			// Starts at the number of listed waves and subtracts each non-null one flagged
			// complete; with waves A and B, completing A leaves 1 and completing B reaches 0, so
			// the condition is met.
			int numToCompleteWaves = waves.Count;
			
			for(int i = waves.Count - 1; i >= 0; --i)
			{
				if(waves[i] != null && wavesComplete[i])
				{
					--numToCompleteWaves;
				}
			}
			
			return numToCompleteWaves == 0;
		}
	}
	
	public override void OnWaveComplete(Wave w)
	{
		// IndexOf finds the first matching slot, so a wave listed twice marks only its first slot.
		int index = waves.IndexOf(w);
		
		if(index >= 0)
		{
			wavesComplete[index] = true;
		}
	}
	
	public override void OnWaveStart(Wave w)
	{
		// The owning wave starting clears every flag, so the listed waves must complete again
		// before this counts as met.
		if(w == wave)
		{
			Reset();
		}
	}
	
	public override void OnLevelStart()
	{
		Reset();
	}
	
	protected void Reset()
	{
		if(wavesComplete == null)
		{
			wavesComplete = new bool[waves.Count];
		}
		
		for(int i = wavesComplete.Length - 1; i >= 0; --i)
		{
			wavesComplete[i] = false;
		}
	}
}
