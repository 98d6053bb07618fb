using UnityEngine;
using System.Collections;
using System.Collections.Generic;

[AddComponentMenu("AI/AIObject")]
public class AIObject : RangeBase, Targeter {
	//Basic state type
	public AIState state;
	
	//Related components
	[HideInInspector]
	public AINavigation navigation;
	[HideInInspector]
	public AIMovement motion;
	[HideInInspector]
	public AICombat combat;
	
	//Eye Components
	[HideInInspector]
	public AIEyes eyes;
	[HideInInspector]
	public Renderer[] renderers;
	[HideInInspector]
	public Eyes currentTargetEyes;
	[HideInInspector]
	public Eyes realTargetEyes;
	public Navigator targetNavigator;
	
	//Animation Variables
	[HideInInspector]
	public Animation anim;
	[HideInInspector]
	public AnimationProperties props;
	
	private bool switched;
	
	private Dictionary<AIState, List<AIStateScript> > _stateScripts;
	
	private RangeSystem rangeSystem;

	private bool dead;

	protected static bool forceLeashed = false;
	
	//Prey systems use the eyes, not the actual target
	public GameObject currentTarget {
		get { return currentTargetEyes.objectRoot; }
	}
	
	public Dictionary<AIState, List<AIStateScript> > stateScripts {
		get {
			// Built lazily on first use and never rebuilt, so state scripts added after that first
			// call are not picked up.
			if(_stateScripts == null) {
				_stateScripts = new Dictionary<AIState, List<AIStateScript>>();
				foreach(AIStateScript st in GetComponents(typeof(AIStateScript))) {
					if(!_stateScripts.ContainsKey(st.implementsState)) {
						_stateScripts.Add(st.implementsState, new List<AIStateScript>(1));
					}
					_stateScripts[st.implementsState].Add(st);
				}
			}
			return _stateScripts;
		}
	}
	
	void Awake() {
		//Find all related components
		anim = GetComponentInChildren<Animation>();
		props = GetComponentInChildren<AnimationProperties>();
		
		renderers = GetComponentsInChildren<Renderer>();
		
		navigation = GetComponent<AINavigation>();
		motion = GetComponent<AIMovement>();
		combat = GetComponent<AICombat>();
		
		eyes = GetComponent<AIEyes>();
	}	
	
	void Start() {
		//Register self as an 'interested target'
		eyes.RegisterTargeter(this);
		
		//Add self to range sleepers
		rangeSystem = RangeSystem.instance;
		rangeSystem.SubscribeSleeper(this);
		
		//If not switched to another state yet, enter the current state
		if(!switched) {
			// Throws if no script implements the starting state, since the dictionary indexer has
			// no fallback.
			foreach(AIStateScript ss in stateScripts[state]) {
				ss.Enter();
			}
		}
	}
	
	void OnSafeDestroy() {
		//Remove self from range sleepers
		rangeSystem.UnsubscribeSleeper(this);
	}
	
	public void AttemptStateSwitch(AIState s) {
		// While forced leashed, every request other than leash is dropped, including dead and
		// asleep.
		if (forceLeashed && s != AIState.leash) {
			return;
		}

		//Check out whether or not the state exists
		if(state != s && stateScripts.ContainsKey(s)) {
			//Mark that we've switched states
			switched = true;
			
			//Exit current AIScripts
			foreach(AIStateScript oldSS in stateScripts[state]) {
				// The cast plus the Unity bool check skips scripts whose component has been
				// destroyed.
				MonoBehaviour mb = (MonoBehaviour)oldSS;
				if(mb) {
					oldSS.Exit();
				}
			}
			
			//Switch to new AIScripts
			state = s;
			
			//Start new state scripts
			foreach(AIStateScript ss in stateScripts[state]) {
				MonoBehaviour mb = (MonoBehaviour)ss;
				if(mb) {
					ss.Enter();
				}
			}
		}
	}

	//so regular minions don't accidentally go active
	public static void ForceAllLeashed ( bool leash ) {
		// Repeating the current setting does nothing, so coroutines are not stopped twice.
		if( leash == forceLeashed )
			return;

		AIObject[] all_ai_objects = (AIObject[])FindObjectsOfType (typeof(AIObject));

		// Set before the loop: the leash switches go through either way, and the idle switches
		// only once the flag is cleared.
		forceLeashed = leash;

		foreach( AIObject the_ai_object in all_ai_objects ) {
			// Stops BackToHostile loops so they cannot switch an object to hostile against the
			// forced state; a later unreachable target starts a new one.
			the_ai_object.StopAllCoroutines();
			the_ai_object.checkingHostile = false;

			if( leash ) {
				the_ai_object.AttemptStateSwitch( AIState.leash );
			} else {
				the_ai_object.AttemptStateSwitch( AIState.idle );
			}
		}
	}
	
	void Die() {
		dead = true;
		
		//If we're awake, switch to the dead state
		if(state!=AIState.asleep) {
			this.AttemptStateSwitch(AIState.dead);
		}
	}
	
	//RangeEntity
	public override void OnEnterRange(RangeEntity other) {
		//Wake up
		if (dead) {
			AttemptStateSwitch(AIState.dead);
		}
		else if (state == AIState.asleep) {
			AttemptStateSwitch(AIState.idle);
		}

	}
	
	public override void OnExitRange(RangeEntity other) {
		AttemptStateSwitch(AIState.asleep);
	}
	
	//Fake Eyes
	public void SwitchToFakeEyes() {
		currentTargetEyes = ((PlayerEyesAndRange)realTargetEyes).GetFakeEyes();
		// Must be refreshed whenever currentTargetEyes changes, because reachability checks read
		// targetNavigator.
		targetNavigator = (currentTarget == null ? null : (Navigator)currentTarget.GetComponent(typeof(Navigator)));
	}
	
	public void ReleaseFakeEyes() {
		((PlayerEyesAndRange)realTargetEyes).ReleaseFakeEyes();
		currentTargetEyes = realTargetEyes;
		targetNavigator = (currentTarget == null ? null : (Navigator)currentTarget.GetComponent(typeof(Navigator)));
	}
	
	//Targeter
	public void OnTargetAcquired(Eyes target) {
		//Store Targets
		realTargetEyes = target;
		currentTargetEyes = target;
		
		//Store Target Navigator
		targetNavigator = (target == null ? null : (Navigator)currentTarget.GetComponent(typeof(Navigator)));
		
		//Check if target is in network (not on hard visi barrier)
		//or hard reachability (no hard barriers, no platform jumps)
		if(targetNavigator == null || targetNavigator.isReachable) {
			//yay; go back to hostile state
			AttemptStateSwitch(AIState.hostile);
		}
		else if(!targetNavigator.isReachable && !checkingHostile) {
			//boo; do not attempt to transition to hostile
			//until the target becomes reachable.
			StartCoroutine(BackToHostile(targetNavigator));
		}
	}
	
	/// <summary>
	/// Keeps only one BackToHostile coroutine running at a time.
	/// </summary>
	private bool checkingHostile;
	public IEnumerator BackToHostile(Navigator n) {
		checkingHostile = true;
		// Polls once per frame, and only while idle or leashed; any other state ends the wait
		// without switching.
		while(this.state == AIState.idle || this.state == AIState.leash) {
			if(n.isReachable) {
				checkingHostile = false;
				AttemptStateSwitch(AIState.hostile);
				yield break;
			}
			yield return null;
		}
		checkingHostile = false;
	}
}
