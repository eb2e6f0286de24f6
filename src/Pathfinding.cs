/*
 * Wraps a NavMeshAgent that plans paths but never moves or rotates the object itself. Each frame
 * Update decides whether to start or stop moving and exposes a direction and rotation for the
 * caller to apply. It also feeds the real transform position back into the agent. FixedUpdate
 * re-requests the path every 0.1 s and times the restart cooldown. MoveToDestination,
 * DestinationPosition, stopDistance and FollowDistance are the inputs, and OnPointReached fires on
 * arrival.
 */
using UnityEngine;
using UnityEngine.AI;
using UnityEngine.Events;

[RequireComponent(typeof(NavMeshAgent))]
public class Pathfinding : MonoBehaviour
{
    private Transform thisTransform;
    public Vector3 DestinationPosition;
    public Vector3 AlternateLookPoint;
    public bool UseAlternateLookPoint;
    public float stopDistance;
    private float followDistance;
    [HideInInspector]
    public float destinationDistance;
    private NavMeshAgent navMeshAgent;
    public NavMeshAgent NavMeshAgent
    {
        get
        {
            return navMeshAgent;
        }
    }
    private bool moveToDestination;
    private bool movingToDestination;
    private Quaternion agentRotation;
    public Quaternion AgentRotation
    {
        get
        {
            return agentRotation;
        }
    }
    private Vector3 agentDirection;
    public Vector3 AgentDirection
    {
        get
        {
            return agentDirection;
        }
    }
    private UnityAction onPointReached;
    private bool hasEvent;
    private bool forceStop;
    private float repathTime = 0.1f;
    private float repathTimer;
    /// <summary>
    /// After a stop, movement can't resume until this cooldown (0.25 s) has run out.
    /// </summary>
    private float startMovingTime = 0.25f;
    private float startMovingTimer;

    public float DestinationDistance
    {
        get
        {
            return destinationDistance;
        }
    }

    public bool MovingToDestination
    {
        get
        {
            return movingToDestination;
        }  
    }

    public bool MoveToDestination
    {
        get
        {
            return moveToDestination;
        }

        set
        {
            if(moveToDestination != value)
            {
                // Only a false-to-true change pushes the destination at once; otherwise the
                // periodic repath in FixedUpdate picks it up.
                if (value)
                {
                    SetDestination(true);
                }
            }

            moveToDestination = value;
        }
    }

    public UnityAction OnPointReached
    {
        get
        {
            return onPointReached;
        }
        set
        {
            onPointReached = value;
            // hasEvent is cached so Update can skip the arrival check when no handler is set.
            hasEvent = onPointReached != null;
        }
    }

    public float FollowDistance
    {
        get
        {
            return followDistance;
        }
        set
        {
            followDistance = value;
        }
    }

    public void WarpAgent(Vector3 _pos)
    {
        // The agent is disabled during the warp, then the object is reset to its parent's origin
        // so the parent carries the new position.
        navMeshAgent.enabled = false;
        navMeshAgent.Warp(_pos);
        navMeshAgent.nextPosition = _pos;
        transform.localPosition = Vector3.zero;
        navMeshAgent.enabled = true;
    }

    private void Awake()
    {
        navMeshAgent = GetComponent<NavMeshAgent>();
        navMeshAgent.stoppingDistance = 0.1f;
        navMeshAgent.speed = 5f;
        navMeshAgent.angularSpeed = 1000f;
        navMeshAgent.autoBraking = false;
        navMeshAgent.autoTraverseOffMeshLink = false;
        navMeshAgent.baseOffset = 1f;
        navMeshAgent.radius = 0.5f;
        // With updatePosition and updateRotation off, the owner must move the object using
        // AgentDirection and AgentRotation.
        navMeshAgent.updatePosition = false;
        navMeshAgent.updateRotation = false;

        thisTransform = transform;
    }

    private void Update()
    {
        destinationDistance = MathTools.Distance(this.DestinationPosition, thisTransform.position);
        navMeshAgent.stoppingDistance = stopDistance;

        if (this.MoveToDestination)
        {
            // Movement restarts only beyond FollowDistance, which gives hysteresis with
            // stopDistance. With stopDistance 1 and FollowDistance 3, the agent stops inside 1 and
            // resumes only past 3, and not before the 0.25 s cooldown ends.
            if (this.destinationDistance > followDistance && startMovingTimer <= 0)
            {
                if (navMeshAgent.isStopped == true)
                {
                    navMeshAgent.isStopped = false;
                }

                movingToDestination = true;
            }
        }

        if ((movingToDestination && destinationDistance < stopDistance) || forceStop)
        {
            if (navMeshAgent.isStopped == false)
            {
                navMeshAgent.isStopped = true;
                // The cooldown starts only when the agent turns from moving to stopped, not on
                // every stopped frame.
                startMovingTimer = startMovingTime;
            }

            // Fires once per arrival, because movingToDestination is cleared right after.
            if (hasEvent && movingToDestination && destinationDistance < stopDistance)
            {
                onPointReached?.Invoke();
            }

            movingToDestination = false;
        }

        agentDirection = !navMeshAgent.isStopped && this.MovingToDestination ? navMeshAgent.desiredVelocity.normalized : Vector3.zero;
        Vector3 rotationDirection;

        if (movingToDestination)
        {
            rotationDirection = navMeshAgent.desiredVelocity;
            rotationDirection.y = 0;
            rotationDirection.Normalize();
            // The direction is flattened so rotation stays upright; a zero or NaN direction keeps
            // the current rotation.
            agentRotation = !MathTools.Vector3NanCheck(rotationDirection) && rotationDirection != Vector3.zero ? Quaternion.LookRotation(rotationDirection) : thisTransform.rotation;
        }
        else
        {
            rotationDirection = (!UseAlternateLookPoint ? DestinationPosition : AlternateLookPoint) - thisTransform.position;
            rotationDirection.y = 0;
            rotationDirection.Normalize();
            agentRotation = !MathTools.Vector3NanCheck(rotationDirection) && rotationDirection != Vector3.zero ? Quaternion.LookRotation(rotationDirection) : thisTransform.rotation;
        }

        // The agent's simulated position is synced to the real transform; if it then differs from
        // the transform by more than the agent radius, the agent is warped.
        navMeshAgent.nextPosition = thisTransform.position;
        Vector3 distance = navMeshAgent.nextPosition - thisTransform.position;
        if (distance.magnitude > navMeshAgent.radius)
        {
            Vector3 newPosition = transform.position + navMeshAgent.radius * distance;
            navMeshAgent.nextPosition = newPosition;
            navMeshAgent.Warp(newPosition);
        }
    }

    public void StopPathfinding()
    {
        if (this.enabled == false || navMeshAgent.enabled == false || navMeshAgent.isOnNavMesh == false)
        {
            return;
        }

        navMeshAgent.ResetPath();
    }

    public void SetDestination(bool _direct = false)
    {
        if (this.enabled == false || navMeshAgent.enabled == false || navMeshAgent.isOnNavMesh == false)
        {
            return;
        }

        if (_direct == false)
        {
            // The default path calls SetDestination, and direct mode assigns destination. Both do
            // nothing while the component or agent is disabled or off the navmesh.
            navMeshAgent.SetDestination(this.DestinationPosition);
        }
        else
        {
            navMeshAgent.destination = this.DestinationPosition;
        }
    }

    private void FixedUpdate()
    {
        if (repathTimer > 0)
        {
            repathTimer -= Time.deltaTime;
        }
        else
        {
            SetDestination();
            // The path is refreshed every repathTime seconds, so DestinationPosition changes are
            // followed without explicit calls.
            repathTimer = repathTime;
        }

        if(startMovingTimer > 0)
        {
            startMovingTimer -= Time.deltaTime;
        }
        else
        {
            startMovingTimer = 0f;
        }
    }
}
