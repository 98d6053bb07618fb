/*
 * Drives an AIObject's navigation in one movement mode at a time: a plain waypoint, a melee
 * approach, ranged positioning through a private waypoint kept a desired distance from the target,
 * timed holds, and a stumble. Each mode method stops running coroutines, clears interrupt and
 * remaining, and points navigation at the target or the private waypoint. It then sets the move
 * type, which reapplies navigation speeds, and starts one polling loop whose Coroutine callers can
 * yield on. Loops end on their own condition, on the interrupt set by StopAllMotion, or on the
 * stuck flag. Awake creates the waypoint that Start configures, so it must run first.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

[AddComponentMenu("AI/AIMovement")]
public class AIMovement : MonoBehaviour
{
    /// <summary>
    /// Backing field, changed only through moveType so navigation speeds stay in step with it.
    /// </summary>
    private AIMoveType _moveType;

    /// <summary>
    /// Time left on the hold timer when a timed hold loop ended; 0 for untimed holds and after any
    /// mode reset.
    /// </summary>
    [HideInInspector]
    public float remaining;

    private AIObject ai;

    /// <summary>
    /// Private navigator created in Awake; ranged and stumble modes steer navigation to it instead
    /// of to the target.
    /// </summary>
    private Navigator waypoint;
    /// <summary>
    /// Distance to keep from the target: 0 for plain waypoints, the reach for melee, and the
    /// standoff radius for ranged placement.
    /// </summary>
    [HideInInspector]
    public float desiredDistance;
    /// <summary>
    /// Hold time for the timed loops; 0 means no time limit.
    /// </summary>
    private float duration;

    private Navigator target;

    /// <summary>
    /// Set by StopAllMotion to end the polling loop; every mode method clears it.
    /// </summary>
    private bool interrupt;
    /// <summary>
    /// Raised when a ranged waypoint can't be placed well or reached, or when a scanning target
    /// comes too close; ranged loops end on it.
    /// </summary>
    private bool stuck;

    public float tolerance = 2f;
    /// <summary>
    /// Width of the band around desiredDistance in which ranged holds keep waiting; desired 10 and
    /// factor 0.4 give 4 to 14.
    /// </summary>
    public float rerangeFactor = 0.4f;
    /// <summary>
    /// Largest yaw in degrees, to either side, applied at random to the direction used to place the
    /// ranged waypoint.
    /// </summary>
    public float randomDirectionOffset = 25f;
	
	public float walkSpeedFraction = 0.25f;
	public float walkRotationFraction = 0.55f;

    public AIMoveType moveType
    {
        get
        {
            return _moveType;
        }
        set
        {
            // Speeds are reapplied only when the type actually changes.
            if (_moveType != value)
            {
                _moveType = value;
                UpdateSpeed();
            }
        }
    }

    /// <summary>
    /// Horizontal vector from this object to the target, with height dropped; zero without a
    /// target.
    /// </summary>
    public Vector3 dirToTarget
    {
        get
        {
            if (target != null)
            {
                Vector3 vec = target.position - transform.position;
                vec.y = 0f;

                return vec;
            } 
            else
            {
                return Vector3.zero;
            }
        }
    }

    /// <summary>
    /// Full 3D distance, unlike dirToTarget, which ignores height; 0 without a target.
    /// </summary>
    public float distanceToTarget
    {
        get
        {
            if (target == null) return 0f;
            return Vector3.Distance(target.position, transform.position);
        }
    }

    /// <summary>
    /// Reads target directly, so a target must be set.
    /// </summary>
    public float sqrDistanceToTarget
    {
        get
        {
            return (target.position - transform.position).sqrMagnitude;
        }
    }

    /// <summary>
    /// Horizontal vector from the private waypoint to the target; needs both.
    /// </summary>
    private Vector3 waypointToTarget
    {
        get
        {
            Vector3 vec = target.position - waypoint.position;
            vec.y = 0f;
            
            return vec;
        }
    }

    public bool isStuck
    {
        get
        {
            return stuck;
        }
    }

    /// <summary>
    /// Caches the AIObject and creates the private waypoint before any mode method can use them.
    /// </summary>
    void Awake()
    {
        ai = GetComponent<AIObject>();
        waypoint = SimpleWaypoint.Create(transform, "DistancePoint");
    }

    /// <summary>
    /// Gives the waypoint the AI's navigation travel layers and applies the speeds of the initial
    /// move type.
    /// </summary>
    void Start()
    {
        waypoint.travelLayers = ai.navigation.travelLayers;
        UpdateSpeed();
    }

    /// <summary>
    /// Steers straight at tgt; the loop switches to stand once within 0.4 horizontal units or when
    /// navigation reports the destination blocked.
    /// </summary>
    public Coroutine SetWaypoint(Navigator tgt, AIMoveType speed)
    {
        StopAllCoroutines();
        interrupt = false;

        target = tgt;
        ai.navigation.targetNavigator = target;
        desiredDistance = 0;
        moveType = speed;
        remaining = 0f;

        // Started by name; the next mode call's StopAllCoroutines replaces it.
        return StartCoroutine("UpdateWaypoint");
    }
    
    /// <summary>
    /// Steers straight at the target until within dist, the target becomes unreachable, or an
    /// interrupt arrives.
    /// </summary>
    public Coroutine SetMeleeTarget(Navigator tgt, float dist, AIMoveType speed)
    {
        StopAllCoroutines();
        interrupt = false;
        
        target = tgt;
        ai.navigation.targetNavigator = target;
        desiredDistance = dist;
        moveType = speed;
        remaining = 0f;
        
        return StartCoroutine("UpdateMelee");
    }

    /// <summary>
    /// Holds while the target stays within desiredDistance, which is not set here, so the value
    /// from the preceding melee approach applies; dur 0 means no time limit.
    /// </summary>
    public Coroutine WhileInMelee(Navigator tgt, float dur)
    {
        StopAllCoroutines();
        interrupt = false;

        target = tgt;

        ai.navigation.isActive = false;
        ai.navigation.targetNavigator = target;
        moveType = AIMoveType.stand;
        duration = dur;
        remaining = 0f;

        return StartCoroutine("WhileMelee");
    }

    /// <summary>
    /// Always places a new waypoint.
    /// </summary>
    public Coroutine SetRangedTarget(Navigator tgt, float dist, AIMoveType speed)
    {
        return SetRangedTarget(tgt, dist, speed, true);
    }

    /// <summary>
    /// Navigation aims at the private waypoint, not the target. Stuck is cleared before placement
    /// can raise it, so UpdateRanged ends at once if placement failed. With setNewWaypoint false,
    /// the current waypoint position is reused.
    /// </summary>
    public Coroutine SetRangedTarget(Navigator tgt, float dist, AIMoveType speed, bool setNewWaypoint)
    {
        StopAllCoroutines();
        interrupt = false;

        target = tgt;
        ai.navigation.targetNavigator = waypoint;
        desiredDistance = dist;
        moveType = speed;
        remaining = 0f;
        stuck = false;
        if (setNewWaypoint) SetWaypointPosition();

        return StartCoroutine("UpdateRanged");
    }

    /// <summary>
    /// Ranged positioning that also ends, flagged as stuck, when the target comes within defendDist
    /// or navigation reports the destination blocked.
    /// </summary>
    public Coroutine SetRangedTargetWhileScanning(Navigator tgt, float dist, float defendDist, AIMoveType speed)
    {
        return SetRangedTargetWhileScanning(tgt, dist, defendDist, speed, true);
    }

    public Coroutine SetRangedTargetWhileScanning(Navigator tgt, float dist, float defendDist, AIMoveType speed, bool setNewWaypoint)
    {
        StopAllCoroutines();
        interrupt = false;

        target = tgt;
        ai.navigation.targetNavigator = waypoint;
        desiredDistance = dist;
        moveType = speed;
        remaining = 0f;
        stuck = false;
        if (setNewWaypoint) SetWaypointPosition();

        // The extra argument becomes UpdateRangedScanning's defendDist.
        return StartCoroutine("UpdateRangedScanning", defendDist);
    }

    /// <summary>
    /// With slowdown, reached means within navigation's slowDistance of its target; otherwise
    /// within 0.1 units. Both are measured horizontally.
    /// </summary>
    public bool DestinationReached(bool includingSlowdown)
    {
        if (includingSlowdown)
        {
            return ai.navigation.destinationReached;
        }
        return ai.navigation.destinationReachedAbsolute;
    }

    /// <summary>
    /// Holds while the distance stays inside the rerange band (or while stuck), ending early when a
    /// nonzero dur runs out.
    /// </summary>
    public Coroutine WhileAtRange(Navigator tgt, float dur)
    {
        StopAllCoroutines();
        interrupt = false;

        target = tgt;

        ai.navigation.isActive = false;
        ai.navigation.targetNavigator = target;
        moveType = AIMoveType.stand;
        duration = dur;
        remaining = 0f;

        return StartCoroutine("WhileRanged");
    }

    /// <summary>
    /// Like WhileAtRange, but it also ends once the target comes within breakDist.
    /// </summary>
    public Coroutine WhileAtRangeScanning(Navigator tgt, float breakDist, float dur)
    {
        StopAllCoroutines();
        interrupt = false;
        
        target = tgt;
        
        ai.navigation.isActive = false;
        ai.navigation.targetNavigator = target;
        moveType = AIMoveType.stand;
        duration = dur;
        remaining = 0f;
        
        return StartCoroutine("WhileRangedScanning", breakDist);
    }

    /// <summary>
    /// Places the waypoint dist away and moves toward it at speed, with only the dur timer and an
    /// interrupt ending the loop.
    /// </summary>
    public Coroutine Stumble(Navigator tgt, float dist, float dur, AIMoveType speed)
    {
        StopAllCoroutines();
        interrupt = false;

        target = tgt;
        ai.navigation.targetNavigator = waypoint;
        desiredDistance = dist;
        moveType = speed;
        duration = dur;
        remaining = 0f;
        SetWaypointPosition();

        return StartCoroutine("WhileStumble");
    }

    /// <summary>
    /// Stops loops without setting interrupt, and clears the target so the distance properties
    /// return zero.
    /// </summary>
    public void Freeze()
    {
        StopAllCoroutines();
        
        target = null;
        ai.navigation.isActive = false;
        ai.navigation.targetNavigator = null;
        moveType = AIMoveType.stand;
        remaining = 0f;
    }

    private IEnumerator UpdateWaypoint()
    {
        while (!interrupt)
        {
            float dist = dirToTarget.magnitude;
            // 0.4 is the arrival radius for plain waypoints.
            if (dist < 0.4f || ai.navigation.destinationBlocked)
            {
                moveType = AIMoveType.stand;
                yield break;
            }
            yield return new WaitForSeconds(0.1f);
        }
    }

    /// <summary>
    /// Places the waypoint desiredDistance from the target on the side toward this AI, because the
    /// target-ward direction is negated, and optionally yaws it by a random angle. The mesh clamps
    /// the offset. If clamping leaves less than 60% of desiredDistance, stuck is set, yet the
    /// waypoint is still moved. For example, desired 10 clamped to 5 gives 5 &lt; 6, so stuck.
    /// </summary>
    private void SetWaypointPosition()
    {
        Vector3 dirN = Utils.SafeNormalize(dirToTarget);
        
        // A target off the mesh leaves the waypoint and stuck unchanged.
        if (target.currentMesh == null) return;

        if (randomDirectionOffset > 0)
        {
            dirN = Quaternion.Euler(0f, Random.Range(-randomDirectionOffset, randomDirectionOffset), 0f) * dirN;
            dirN = target.currentMesh.ClampMoveVector(target, -dirN * desiredDistance, ai.navigation.travelLayers);
        }
        else
        {
            dirN = target.currentMesh.ClampMoveVector(target, -dirN * desiredDistance, ai.navigation.travelLayers);
        }
        
        if (dirN.magnitude < desiredDistance * 0.6f)
        {
            stuck = true;
        }
        
        if (!SimpleWaypoint.Relocate(waypoint, target.position + dirN))
        {
            stuck = true;
        }
    }

    /// <summary>
    /// Moves the waypoint to an explicit point. It returns false with no change when the target,
    /// its mesh, or a polygon containing the point is missing; only a failed relocation sets stuck.
    /// </summary>
    public bool SetWaypointPosition(Vector3 position)
    {
        if (target == null || target.currentMesh == null) return false;

        NavigationPolygon poly = target.currentMesh.FindQuadForPoint(position);
        if (poly == null) return false;

        if (!SimpleWaypoint.Relocate(waypoint, position))
        {
            stuck = true;
            return false;
        }

        return true;
    }

    /// <summary>
    /// Same placement with a caller-chosen yaw range. Here the short-circuit || skips relocation
    /// when the clamped offset is too short, so the waypoint stays where it was.
    /// </summary>
    public void SetRandomWaypointPosition(float angleRange)
    {
        Vector3 dirN = Utils.SafeNormalize(dirToTarget);

        if (target.currentMesh == null) return;

        if (angleRange > 0)
        {
            dirN = Quaternion.Euler(0f, Random.Range(-angleRange, angleRange), 0f) * dirN;
            dirN = target.currentMesh.ClampMoveVector(target, -dirN * desiredDistance, ai.navigation.travelLayers);
        }
        else
        {
            dirN = target.currentMesh.ClampMoveVector(target, -dirN * desiredDistance, ai.navigation.travelLayers);
        }

        if (dirN.magnitude < desiredDistance * 0.6f || !SimpleWaypoint.Relocate(waypoint, target.position + dirN))
        {
            stuck = true;
        }
    }

    /// <summary>
    /// Stores the new distance before placing, so it is kept even when the target is off the mesh.
    /// </summary>
    public void SetWaypointDistance(float distance, float angleRange)
    {
        desiredDistance = distance;
        Vector3 dirN = Utils.SafeNormalize(dirToTarget);

        if (target.currentMesh == null) return;

        if (angleRange > 0)
        {
            dirN = Quaternion.Euler(0f, Random.Range(-angleRange, angleRange), 0f) * dirN;
            dirN = target.currentMesh.ClampMoveVector(target, -dirN * desiredDistance, ai.navigation.travelLayers);
        }
        else
        {
            dirN = target.currentMesh.ClampMoveVector(target, -dirN * desiredDistance, ai.navigation.travelLayers);
        }

        if (dirN.magnitude < desiredDistance * 0.6f || !SimpleWaypoint.Relocate(waypoint, target.position + dirN))
        {
            stuck = true;
        }
    }

    /// <summary>
    /// Returns whether the horizontal distance is below desiredDistance. With repulse, it also adds
    /// a force along the unit direction toward the target, scaled by Range.
    /// </summary>
    private bool CheckRange(bool repulse)
    {
        Vector3 dir = dirToTarget;
        float dist = dir.magnitude;
		
        if (dist > 0)
		{
			// At zero distance dir stays zero, which avoids a division by zero and yields no
			// force.
			dir = dir / dist;
		}
        
        if (repulse)
        {
            Range(dir, dist);
        }

        return dist < desiredDistance;
	}

    private bool CheckWaypointRange()
    {
        return ai.navigation.destinationReached;
    }

    /// <summary>
    /// True inside the band from desiredDistance × rerangeFactor to desiredDistance × (1 +
    /// rerangeFactor). Leaving past the outer edge clears stuck, so a stuck hold ends once the
    /// target draws away.
    /// </summary>
    private bool CheckRangedWait()
    {
        float dist = dirToTarget.magnitude;

        bool checkingNecessary = dist > desiredDistance * rerangeFactor;
        bool closeEnough = dist < desiredDistance * (1f + rerangeFactor);

        if (!closeEnough)
        {
            stuck = false;
        }

        return checkingNecessary && closeEnough;
    }

    /// <summary>
    /// Force scale is (1 − clamp01(dist / desiredDistance))²: 0 at or beyond desiredDistance and 1
    /// at contact; desired 4 and dist 2 give 0.25.
    /// </summary>
    private void Range(Vector3 dirN, float dist)
    {
        float amt = Mathf.Pow(1f - Mathf.Clamp01(dist / desiredDistance), 2f);

        ai.navigation.ApplyRepulseForce(dirN * amt);
    }

    #region loops
    private IEnumerator UpdateMelee()
    {
        // Ends on reaching range, an unreachable target, or an interrupt, checked every 0.1 s.
        while (!CheckRange(true) && target.isReachable && !interrupt)
        {
            yield return new WaitForSeconds(0.1f);
        }
    }

    private IEnumerator WhileMelee()
    {
        // The timer serves as a loop condition; duration 0 removes it, leaving range and interrupt
        // to end the hold.
        Timer timer = new Timer(duration);

        while (CheckRange(true) && (duration == 0f || timer) && !interrupt)
        {
            yield return new WaitForSeconds(0.1f);
        }

        // Leftover time is recorded only for timed holds.
        if (duration == 0)
        {
            remaining = 0;
        }
        else
        {
            remaining = timer.remaining;
        }
    }

    /// <summary>
    /// Ends on arrival within slowDistance of the waypoint, a placement failure, or an interrupt.
    /// After each wait it also ends if navigation counts itself stuck.
    /// </summary>
    private IEnumerator UpdateRanged()
    {
        while (!CheckWaypointRange() && !stuck && !interrupt)
        {
            yield return new WaitForSeconds(0.1f);
            if (ai.navigation.stuck)
            {
                stuck = true;
                break;
            }
        }
    }

    /// <summary>
    /// Checked after each wait: a target within defendDist, or a stuck or blocked navigation, flags
    /// stuck and ends the approach.
    /// </summary>
    private IEnumerator UpdateRangedScanning(float defendDist)
    {
        while (!CheckWaypointRange() && !stuck && !interrupt)
        {
            yield return new WaitForSeconds(0.1f);

            if (distanceToTarget < defendDist)
            {
                stuck = true;
                break;
            }

            if (ai.navigation.stuck || ai.navigation.destinationBlocked)
            {
                stuck = true;
                break;
            }
        }
    }

    private IEnumerator WhileRanged()
    {
        Timer timer = new Timer(duration);

        // While stuck the wait also holds inside the lower band; the timer and an interrupt still
        // end it.
        while ((CheckRangedWait() || stuck) && (duration == 0f || timer) && !interrupt)
        {
            yield return new WaitForSeconds(0.1f);
        }

        // remaining is nonzero only when a timed hold ended before its timer.
        if (duration == 0)
        {
            remaining = 0;
        }
        else
        {
            remaining = timer.remaining;
        }
    }

    private IEnumerator WhileRangedScanning(float breakDist)
    {
        Timer timer = new Timer(duration);

        // Squared 3D distance compared with breakDist² avoids a square root.
        while ((CheckRangedWait() || stuck) && (duration == 0f || timer) && !interrupt 
            && Vector3.SqrMagnitude(transform.position - target.position) > breakDist*breakDist)
        {
            yield return new WaitForSeconds(0.1f);
        }

        if (duration == 0)
        {
            remaining = 0;
        }
        else
        {
            remaining = timer.remaining;
        }
    }

    private IEnumerator WhileStumble()
    {
        Timer timer = new Timer(duration);

        while (timer && !interrupt)
        {
            // Polls every frame rather than every 0.1 s.
            yield return null;
        }
    }
    #endregion

    /// <summary>
    /// Sets interrupt instead of stopping coroutines, so the running loop ends at its next
    /// condition check and a yielding caller resumes.
    /// </summary>
    public void StopAllMotion()
    {
        interrupt = true;
        target = null;
        ai.navigation.targetNavigator = null;
        moveType = AIMoveType.stand;
        remaining = 0f;
    }

    /// <summary>
    /// Walk uses the walk fractions and run uses full speed and turning. Stand, like any other
    /// type, sets zero speed with full turning.
    /// </summary>
    private void UpdateSpeed()
    {
        if (moveType == AIMoveType.walk)
        {
            ai.navigation.SetSpeeds(walkSpeedFraction, walkRotationFraction);
        } 
        else if (moveType == AIMoveType.run)
        {
            ai.navigation.SetSpeeds(1f, 1f);
        }
        else
        {
            ai.navigation.SetSpeeds(0f, 1f);
        }
    }

    /// <summary>
    /// Draws the private waypoint as a cyan sphere when selected.
    /// </summary>
    private void OnDrawGizmosSelected()
    {
        Gizmos.color = Color.cyan;

        if (waypoint != null)
        {
            Gizmos.DrawSphere(waypoint.position, 0.4f);
        }
    }
}
