/*
 * Moves a navigator across a polygon navigation mesh in each physics step. It paths with a shared
 * A* to the target's polygon and steers along a straight line that looks several path polygons
 * ahead. It adds accumulated external forces and detours around obstacles. The move is then
 * clamped to the mesh and to speed, and the navigator is rotated and settled onto the ground.
 * Setting targetNavigator reactivates movement, SetSpeeds scales base speeds, and forces are
 * cleared after every step. It registers with its NavigationMesh in Start, unregisters in
 * OnSafeDestroy, and counts stalled steps to report being stuck.
 */
using UnityEngine;
using System.Collections.Generic;

[AddComponentMenu("AI/AINavigation")]
public class AINavigation : NavigatorBase, FlockMember
{
    /// <summary>
    /// One A* instance shared by every navigator.
    /// </summary>
    public static AStar aStar = new AStar();
    public LayerMask surfaceLayers;
    public NavigationMesh navigationMesh;
    
    public bool useCustomRotation = false;
    /// <summary>
    /// A counter instead of a flag, so several callers can block independently. Each true adds one
    /// and each false removes one, never going below zero, and rotation stays blocked until every
    /// blocker releases it.
    /// </summary>
    private int _blockRotation = 0;
    public bool blockRotation
    {
        get
        {
            return _blockRotation != 0;
        }
        set
        {
            _blockRotation = Mathf.Max(0, _blockRotation + (value ? 1 : -1));
        }
    }

    /// <summary>
    /// Counts blockers the same way as rotation; while any remain, external forces are ignored.
    /// </summary>
    private int _blockForces = 0;
    public bool blockForces
    {
        get
        {
            return _blockForces != 0;
        }
        set
        {
            _blockForces = Mathf.Max(0, _blockForces + (value ? 1 : -1));
        }
    }

    /// <summary>
    /// Polygon the current path leads to; a new search runs only when the target enters a different
    /// non-null polygon.
    /// </summary>
    private NavigationPolygon targetPolygon;
    private List<AStarNode> path;
    private Line currentLine;
    /// <summary>
    /// Last path index found, reused when the current polygon isn't on the path.
    /// </summary>
    private int nodeStore = 0;

    protected string _currentSurfaceTag;
    public string currentSurfaceTag
    {
        get
        {
            return _currentSurfaceTag;
        }
    }

    public PersonalLog log;

    /// <summary>
    /// Sum of queue and repulse forces for this step, cleared at the end of FixedUpdate.
    /// </summary>
    private Vector3 externalForce;

    /// <summary>
    /// Units per second at full fraction; per-step movement is speed × deltaTime.
    /// </summary>
    public float baseSpeed = 6.0f;
    public float baseTurnSpeed = 3.0f;
    /// <summary>
    /// Per-step displacements shorter than this are dropped.
    /// </summary>
    public float moveThreshold = 0.01f;

    private float currentSpeed;
    private float currentTurnSpeed;
    private float distanceToTarget;

    /// <summary>
    /// Within this horizontal distance of the steering line's end, speed scales down linearly; it
    /// is also the radius of destinationReached.
    /// </summary>
    public float slowDistance = 1f;
    public float groundRaycastDistance = 5f;

    public float minStuckDistance = 0.3f;
    public float minStuckSpeed = 0.02f;
    public int lookAheadAmount = 3;

    /// <summary>
    /// Consecutive steps that moved less than minStuckSpeed while the steering line was longer than
    /// minStuckDistance; stuck after six in a row.
    /// </summary>
    private int stuckCounter = 0;
    public bool stuck
    {
        get
        {
            return stuckCounter > 5;
        }
    }

    public bool ground = true;
	public bool lerpRotation = true;

    /// <summary>
    /// Detour point chosen last step, which keeps avoidance on the same side of an obstacle; zero
    /// means no detour.
    /// </summary>
    private Vector3 prevWaypoint = Vector3.zero;

    /// <summary>
    /// Path-following displacement for this step, before forces and clamping.
    /// </summary>
    private Vector3 velocityVector;
    public Vector3 desiredVelocity
    {
        get
        {
            return velocityVector;
        }
    }

    private Vector3 _actualVelocity;
    public Vector3 actualVelocity
    {
        get
        {
            return _actualVelocity;
        }
    }

    public float influenceRadius = 2.5f;
    public float influenceRange
    {
        get
        {
            return influenceRadius;
        }
    }

    private Navigator target;
    /// <summary>
    /// Assigning a non-null target turns movement back on; null leaves isActive as it was.
    /// </summary>
    public Navigator targetNavigator
    {
        get
        {
            return target;
        }
        set
        {
            if (value != null)
            {
                isActive = true;
            }
            target = value;
        }
    }

    private Quaternion _customRotation;

    private bool _removeFromFlock = false;
    public bool removeFromFlock
    {
        get
        {
            return _removeFromFlock;
        }
        set
        {
            _removeFromFlock = true;
        }
    }

    /// <summary>
    /// True without a target; otherwise true within slowDistance horizontally.
    /// </summary>
    public bool destinationReached
    {
        get
        {
            if (target == null) return true;

            Vector3 vec = cachedTransform.position - targetNavigator.position;
            vec.y = 0f;
            
            return vec.sqrMagnitude <= slowDistance * slowDistance;
        }
    }
    
    public bool destinationReachedAbsolute
    {
        get
        {
            if (target == null) return true;

            Vector3 vec = cachedTransform.position - targetNavigator.position;
            vec.y = 0f;
            
            return vec.sqrMagnitude <= 0.1f * 0.1f;
        }
    }

    /// <summary>
    /// Set when a target exists but no path to it was found; cleared when a path yields a nonzero
    /// line.
    /// </summary>
    private bool _blocked;
    public bool destinationBlocked
    {
        get
        {
            return _blocked;
        }
    }

    /// <summary>
    /// Registers with the mesh used for clamping, and warns if no current polygon is known
    /// afterward.
    /// </summary>
    void Start()
    {
        navigationMesh = NavigationMesh.RegisterNavigator(this);
        
        if (currentPolygon == null) {
            Debug.LogWarning("Enemy outside mesh!", gameObject);
        }
        
        log = new PersonalLog("navigation: " + gameObject.name);
    }

    public void SetCustomRotation(Vector3 lookVector)
    {
        _customRotation = Quaternion.LookRotation(lookVector);
    }

    public void SetCustomRotation(Quaternion quat)
    {
        _customRotation = quat;
    }

    /// <summary>
    /// Both are fractions of the base values; for example, base 6 at 0.25 gives 1.5 units per
    /// second.
    /// </summary>
    public void SetSpeeds(float speedPercentage, float turnPercentage)
    {
        currentSpeed = baseSpeed * speedPercentage;
        currentTurnSpeed = baseTurnSpeed * turnPercentage;
    }

    private Vector3 GetVelocity(out Vector3 direction)
    {
        if (target != null)
        {
            if (target.currentPolygon != targetPolygon && target.currentPolygon != null)
            {
                targetPolygon = target.currentPolygon;
                path = aStar.GetPath(currentPolygon, targetPolygon, this);
            }

            if (path != null)
            {
                int currentNode = path.IndexOf(currentPolygon);
                if (currentNode < 0) currentNode = nodeStore;
                nodeStore = currentNode;
                
                int lookAhead = Mathf.Min(currentNode + lookAheadAmount, path.Count - 1);

                currentLine = FindLine(currentNode, lookAhead);

                direction = currentLine.destination - currentLine.origin;
                direction.y = 0;
                distanceToTarget = direction.magnitude;
				
				// A zero-length line gives no movement and no heading, avoiding a division by
				// zero; _blocked keeps its previous value.
				if (distanceToTarget == 0)
				{
					direction = Vector3.zero;
					return Vector3.zero;
				}
				
				direction = direction / distanceToTarget;
				
                float distanceFactor = Mathf.Clamp01(distanceToTarget / slowDistance);
                
                _blocked = false;
                
                return direction * this.currentSpeed * Time.deltaTime * distanceFactor;
            }
            _blocked = true;
        }
        else
        {
            //no current target, vector shouldn't matter
        }

        // Without a usable path, the heading follows the external force, so rotation faces the
        // push; no force gives a zero heading.
        direction = externalForce.normalized;
        return Vector3.zero;
    }

    /// <summary>
    /// Casts up to 10 units along the move on the Obstacle layer. A hit closer than the steering
    /// line's length triggers a detour. Otherwise the detour memory is cleared and the move is only
    /// clamped to the mesh.
    /// </summary>
    private Vector3 PerformObstacleAvoidance(Vector3 moveVector, Vector3 direction)
    {
        RaycastHit hit;
        if (Physics.Raycast(cachedTransform.position, moveVector, out hit, 10f, Utils.GetLayer("Obstacle")))
        {
            if (currentLine != null && hit.distance < currentLine.length)
            {
                Obstacle obstacle = hit.transform.GetComponent<Obstacle>();

                Vector3 dirWaypoint;
                Vector3 belWaypoint;

                try
                {
                    Face face = obstacle.GetFace(hit.normal);
                    face.GetWaypoints(out dirWaypoint, out belWaypoint, influenceRange);
                }
                catch (System.Exception exc)
                {
                    Debug.Log("obstacle error: " + hit.transform.gameObject.name + "\n" + exc, hit.transform.gameObject);

                    dirWaypoint = prevWaypoint;
                    belWaypoint = prevWaypoint;
                }

                Vector3 fwdWaypoint;
                Vector3 bckWaypoint;
                
                // The point used last step wins if it matches either candidate; otherwise the one
                // nearer the line's destination is taken.
                if (dirWaypoint == prevWaypoint)
                {
                    fwdWaypoint = dirWaypoint;
                    bckWaypoint = belWaypoint;
                }
                else if (belWaypoint == prevWaypoint)
                {
                    fwdWaypoint = belWaypoint;
                    bckWaypoint = dirWaypoint;
                }
                else if (Vector3.Distance(dirWaypoint, currentLine.destination) < Vector3.Distance(belWaypoint, currentLine.destination))
                {
                    fwdWaypoint = dirWaypoint;
                    bckWaypoint = belWaypoint;
                }
                else
                {
                    fwdWaypoint = belWaypoint;
                    bckWaypoint = dirWaypoint;
                }

                // If the undetoured move would be cut by the mesh, the other candidate is used
                // instead.
                if (navigationMesh.ClampMoveVector(this, moveVector) != moveVector)
                {
                    fwdWaypoint = bckWaypoint;
                }
                moveVector = fwdWaypoint - cachedTransform.position;
                prevWaypoint = fwdWaypoint;
                
                // The detour moves at full current speed toward the chosen point, ignoring the
                // slowdown factor.
                return (moveVector).normalized * currentSpeed * Time.deltaTime;
            }
        }

        prevWaypoint = Vector3.zero;
        
        return navigationMesh.ClampMoveVector(this, moveVector);
    }

    private void OnSafeDestroy()
    {
        navigationMesh.UnregisterNavigator(this);
    }

    /// <summary>
    /// The steps run in order: path velocity, forces (skipped while blocked), avoidance with mesh
    /// clamping, then a ClampVector against currentSpeed × deltaTime, and the threshold cut.
    /// Rotation, grounding, clearing forces and the stuck count follow the move.
    /// </summary>
    void FixedUpdate()
    {
        if (!isActive) return;
        
        Vector3 dirVector;

        velocityVector = GetVelocity(out dirVector);

        _actualVelocity = (blockForces ? Vector3.zero : externalForce) + velocityVector;

        _actualVelocity = PerformObstacleAvoidance(_actualVelocity, dirVector);

        _actualVelocity = Utils.ClampVector(_actualVelocity, currentSpeed * Time.deltaTime);

        if (_actualVelocity.magnitude < moveThreshold)
        {
            _actualVelocity = Vector3.zero;
        }

        cachedTransform.position += _actualVelocity;

        // A focus overrides the heading for rotation only; the position has already moved.
        if (focus != null)
        {
            dirVector = focus.position - cachedTransform.position;
            dirVector.y = 0;
            dirVector = dirVector.normalized;
        }
        // Custom rotation beats heading, and any rotation block beats both.
        if (useCustomRotation && !blockRotation)
        {
            cachedTransform.rotation = _customRotation;
        }
        else if (dirVector != Vector3.zero && !blockRotation)
		{
			if (lerpRotation)
			{
                // Blends forward toward the heading by deltaTime × turn speed each step, an easing
                // rather than a fixed turn rate.
                cachedTransform.forward = Vector3.Lerp(cachedTransform.forward, dirVector, Time.deltaTime * currentTurnSpeed);
			}
			else
			{
				cachedTransform.forward = dirVector;
			}
		}

        if (ground) Ground();
        // Forces last one step, so callers must reapply them every step.
        externalForce = Vector3.zero;

        // distanceToTarget keeps its last computed value when no path was followed this step.
        if (distanceToTarget > minStuckDistance && _actualVelocity.magnitude < minStuckSpeed)
        {
            stuckCounter++;
        }
        else
        {
            stuckCounter = 0;
        }
    }

    /// <summary>
    /// Casts down from groundRaycastDistance above the navigator against surfaceLayers, over up to
    /// 100 units. It moves toward the hit height by a ClampVector against 3 × deltaTime and records
    /// the hit surface's tag.
    /// </summary>
    void Ground()
    {
        RaycastHit hit;
        if (Physics.Raycast(cachedTransform.position + Vector3.up * groundRaycastDistance, -Vector3.up, out hit, 100f, surfaceLayers))
        {
            Vector3 newPos = cachedTransform.position;
            newPos.y = hit.point.y;

            Vector3 moveVec = newPos - cachedTransform.position;
            moveVec = Utils.ClampVector(moveVec, 3f * Time.deltaTime);

            cachedTransform.position += moveVec;

            _currentSurfaceTag = hit.transform.gameObject.tag;
        }
    }

    /// <summary>
    /// Steers into the next path polygon, at the target itself when that polygon is last, else at
    /// the polygon's playerPosition. If cur.GetEdgeIntersect finds an edge for that line, the line
    /// is used as is. Otherwise it aims at a point on the edge shared with last, at the returned
    /// fraction clamped to 0.1–0.9; for example, 0.95 becomes 0.9, 90% of the way from edge.from to
    /// edge.to.
    /// </summary>
    private Line FindLastStep(NavigationPolygon cur, NavigationPolygon last, bool lookingAtLastNode)
    {
        Line toLast;
        if (lookingAtLastNode)
        {
            toLast = new Line(cachedTransform.position, target.position);
        }
        else
        {
            toLast = new Line(cachedTransform.position, last.playerPosition);
        }
        
        PolygonEdge edge = cur.GetEdgeIntersect(toLast, this);
        if (edge != null)
        {
            return toLast;
        }
        
        PolygonEdge edExit = NavigationPolygon.GetNeighbourEdge(cur, last);
        float exitDist = edExit.GetEdgeIntersect(toLast);
        exitDist = Mathf.Clamp(exitDist, 0.1f, 0.9f);
        Vector3 exitPoint = edExit.from.position + (edExit.to.position - edExit.from.position) * exitDist;
        
        return new Line(cachedTransform.position, exitPoint);
    }

    /// <summary>
    /// Aims a line at the lookahead polygon, or at the target when that is the final node, and
    /// walks polygon to polygon across the edges it crosses. If no crossing edge is found, it
    /// retries one node closer, recursing down to a single step, which FindLastStep handles.
    /// </summary>
    private Line FindLine(int currentNode, int lookAhead)
    {
        NavigationPolygon cur = (NavigationPolygon)path[currentNode];
        NavigationPolygon last = (NavigationPolygon)path[lookAhead];

        bool lookingAtLastNode = lookAhead == path.Count - 1;
        // True when the lookahead was capped at the current index, meaning the navigator is
        // already in the last path polygon.
        bool behind = lookAhead <= currentNode;

        if (lookAhead == currentNode + 1)
        {
            return FindLastStep(cur, last, lookingAtLastNode);
        }

        if (behind)
        {
            return new Line(cachedTransform.position, lookingAtLastNode ? target.position : cur.playerPosition);
        }

        Line toNext = new Line(cachedTransform.position, lookingAtLastNode ? target.position : last.playerPosition);

        while (cur != last)
        {
            PolygonEdge edge = cur.GetEdgeIntersect(toNext, this);
            if (edge == null)
            {
                return FindLine(currentNode, lookAhead - 1);
            }
            
            cur = edge.polygon;
        }

        return toNext;
    }

    /// <summary>
    /// Transform the navigator faces while set, whatever its movement direction.
    /// </summary>
    private Transform focus;
    public void FocusOn(GameObject go)
    {
        focus = go.transform;
    }

    public void FocusOn()
    {
        if (target != null)
        {
            focus = target.connectedTransform;
        }
    }

    public void FocusOff()
    {
        focus = null;
    }

    /// <summary>
    /// Drops height and adds to this step's external force, as ApplyRepulseForce also does.
    /// </summary>
    public void ApplyQueueForce(Vector3 force)
    {
        force.y = 0f;
        externalForce += force;
    }

    public void ApplyRepulseForce(Vector3 force)
    {
        force.y = 0f;
        externalForce += force;
    }

    /// <summary>
    /// Draws the target's cube, the path between polygon points in yellow and the steering line in
    /// red, or a sphere when no path exists during play.
    /// </summary>
    private void OnDrawGizmosSelected()
    {
        if (targetNavigator != null)
        {
            Gizmos.color = Color.green;
            Gizmos.DrawCube(targetNavigator.position, Vector3.one * 0.4f);
        }

        Gizmos.color = Color.yellow;
        if (path == null)
        {
            if (Application.isPlaying) Gizmos.DrawSphere(cachedTransform.position, 0.5f);
        }
        else
        {
            for (int i = 0; i < path.Count -1; i++)
            {
                int j = i + 1;
                Gizmos.DrawLine(((NavigationPolygon)path[i]).playerPosition, ((NavigationPolygon)path[j]).playerPosition);
            }

            if (currentLine == null) return;

            Gizmos.color = Color.red;
            Gizmos.DrawLine(currentLine.origin, currentLine.destination);
        }
    }
}
