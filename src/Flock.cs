/*
 * Pushes the members of each flock apart. A FlockCreator collects its active children, or a set
 * list, and hands them to the FlockManager found by tag, which steps every flock each physics
 * tick. Each step drops members marked for removal and compares each pair of active members once,
 * pushing a member away when it is within the other's influence range.
 */
using UnityEngine;
using System.Collections.Generic;

[System.Serializable]
public class Flock {
    private const float conflictAngle = -.8f;
    public List<FlockMember> members;
    
    public Flock() {
        members = new List<FlockMember>();
    }
    
    public void AddMember(FlockMember f) {
        members.Add(f);
    }
    
    private void Compare(FlockMember a, FlockMember b)
    {
		
        Vector3 ba = b.position - a.position;
        float dist = ba.magnitude;
        // Coincident members use forward as their direction, so there is no division by zero.
        Vector3 dir = dist == 0 ? Vector3.forward : ba / dist;
        
        bool affectA = dist < a.influenceRange;
        bool affectB = dist < b.influenceRange;
 
		if (affectA)
		{
			// Repulsion grows quadratically as members close in: with influenceRange 4 and dist 2,
			// (1 - 0.5)^2 = 0.25, and at dist 0 it is 1.
			float repel = Mathf.Pow(1f - dist / a.influenceRange, 2f);
			// A's range pushes B along the A-to-B direction, and B's range pushes A the opposite
			// way.
			b.ApplyRepulseForce(dir * repel);
		}
		
		if (affectB)
		{
			float repel = Mathf.Pow(1f - dist / b.influenceRange, 2f);
			a.ApplyRepulseForce(-dir * repel);
		}
    }
    
    public void DoUpdate() {
        for (int i = 0; i < members.Count; ++i)
        {
            if (members[i].removeFromFlock)
            {
                members.Remove(members[i]);
                // Stepping i back makes the next pass check the member that slid into this index.
                --i;
                continue;
            }
    
            if (!members[i].isActive) continue;
    
            // Starting j at i + 1 means each pair is compared only once.
            for (int j = i + 1; j < members.Count; ++j)
            {
                if (!members[j].isActive) continue;
					Compare(members[i], members[j]);
			}
		}
	}
}

public class FlockCreator : MonoBehaviour {
    public List<GameObject> flockMembers;
    public Flock flock;
    public bool flockChildren = true;
    
    void Awake()
    {
        if (flockChildren)
        {
            flockMembers = new List<GameObject> ();
            foreach (Transform t in transform) {
                if (t.gameObject.active) {
                    flockMembers.Add (t.gameObject);
                }
            }
        }
        

		FlockManager f_m = GameObject.FindWithTag("FlockManager").GetComponent<FlockManager>();
		flock = f_m.AddFlock(flockMembers);
		
    }
}
public class FlockManager : MonoBehaviour {
	List<Flock> impl = new List<Flock>();
	
	public Flock AddFlock(List<GameObject> obs) {
		Flock f = new Flock();
		impl.Add(f);
		foreach(GameObject ob in obs) {
			// A child with no FlockMember is left out, as Flock.DoUpdate would dereference a null.
			FlockMember fm = (FlockMember)ob.GetComponentInChildren(typeof(FlockMember));
			if(fm != null)
				f.AddMember(fm);
		}
		return f;
	}
	
	public void AddFlock(Flock f) {
		impl.Add(f);
	}
	
	void FixedUpdate() {
		foreach(Flock f in impl) {
			f.DoUpdate();
		}
	}
}
