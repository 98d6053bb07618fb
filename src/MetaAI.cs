using UnityEngine;
using System.Collections.Generic;

/// <summary>
/// A meta-registry for agents - used to promote cooperative behaviour and
/// to avoid pile-ups and accomplish more challenging group attacks.
/// </summary>
public class MetaAI : MonoBehaviour
{
    // States the AIP system can be in.
    public enum AIState { melee, idle, firing }

    // The maximum number of characters fighting us. 
    public int maxInMelee = 2;

    // Minimum number of fighters (melee or shooting).
    public int minFighters = 2;

    // Max shooting AI.
    public int maxShooting = 3;

    // Keep a container of the characters we are managing.
    private Dictionary<GameObject, AIState> ais = new Dictionary<GameObject, AIState>();

    // Count the total number of sub AI.
    private int totalAI { get { return ais.Count; } }

    // Count the number of melee AIP's.
    private int inMelee
    {
        get
        {
            int count = 0;

            foreach (AIState a in ais.Values)
                if (a == AIState.melee)
                    count++;

            return count;
        }
    }

    // Count the number of AIP's idling.
    private int idling
    {
        get
        {
            int count = 0;

            foreach (AIState a in ais.Values)
                if (a == AIState.idle)
                    count++;

            return count;
        }
    }

    // Count the number of shooting AIP's.
    private int shooting
    {
        get
        {
            int count = 0;

            foreach (AIState a in ais.Values)
                if (a == AIState.firing)
                    count++;

            return count;
        }
    }

    // Called once for each subordinate AI instance.
    public void Register(GameObject go)
    {
        // Add throws on a duplicate, so each agent must register only once.
        ais.Add(go, AIState.idle);
    }

    public void Unregister(GameObject go)
    {
        ais.Remove(go);
    }
    
    // A request for an AIP to be aggressive and enter a melee engagement.
    public bool RequestMeleeAttack(GameObject go)
    {
        if (inMelee >= maxInMelee)
            return false;

        // The indexer adds an unregistered agent instead of rejecting it.
        ais[go] = AIState.melee;
        return true;
    }

    public bool RequestIdle(GameObject go)
    {
        // Refused if the fighters left after this call would fall below the minimum; the agent's
        // own state is counted too.
        if (shooting + inMelee < minFighters)
            return false;

        ais[go] = AIState.idle;
        return true;
    }

    public bool RequestIdleRanged(GameObject go)
    {
        ais[go] = AIState.idle;
        return true;
    }

    public bool RequestRangedAttack(GameObject go)
    {
        if (shooting >= maxShooting)
            return false;

        ais[go] = AIState.firing;
        return true;
    }
}
