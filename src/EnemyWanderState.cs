/*
 * Makes the enemy walk between random NavMesh points near it, pausing between them. A coroutine
 * started in Enter picks and validates points while Stay moves toward the current point or halts
 * the agent; both share the getPoint, calculatingPath and firstTime flags. getPoint is raised when
 * the pathfinding reports the point reached or when the agent has stopped outside a calculation,
 * and the coroutine lowers it once a new point is accepted. Exit stops the coroutine and clears
 * the arrival callback.
 */
using System.Collections;
using UnityEngine;

public class EnemyWanderState : EnemyState
{
    public float MovementSpeed = 3.2f;
    private Vector3 wanderPosition;
    private Vector3 prevWanderPosition;

    private bool forceStop;
    private bool getPoint;
    private bool firstTime = true;
    /// <summary>
    /// True while the coroutine handles a request and until a loop pass after it, so Stay does not
    /// raise getPoint again while the agent idles during the pause.
    /// </summary>
    private bool calculatingPath;

    private Coroutine GetWanderPointCoroutine;

    public override StateType Type => StateType.General;
    public override string StateName => "Wander";
    public override string AnimationName => "Movement";
    public override int AnimationLayer => 0;
    public override float AnimationTransitionLength => 0.2f;
    public override bool ResetSameAnimation => false;
    public override bool Additive => false;

    public override void Enter()
    {
        forceStop = false;
        getPoint = true;
        calculatingPath = false;
        firstTime = true;

        GetNewWanderPosition();

        // Seeding prevWanderPosition with the first point makes the coroutine, which skips its
        // pause on this first pass, replace it with a point at least 3 units away.
        prevWanderPosition = wanderPosition;

        behaviour.RefreshPathfinding(wanderPosition, MovementSpeed, 0.5f, 1.4f);
        GetWanderPointCoroutine = StartCoroutine(GetNavMeshPoint());

        behaviour.Pathfinding.OnPointReached = () =>
        {
            getPoint = true;
        };
    }

    public override void Exit()
    { 
        if (GetWanderPointCoroutine != null)
        {
            StopCoroutine(GetWanderPointCoroutine);
        }

        behaviour.Pathfinding.OnPointReached = null;
    }

    public override void Init()
    {

    }

    public override void Stay()
    {
        // While getPoint is up the agent is halted, so the enemy stands still through the 2 to 5
        // second pause before the next point.
        if (!forceStop  && !getPoint)
        {
            behaviour.MoveToDestination(wanderPosition,
                MovementSpeed,
                0.5f,
                1.4f);
        }

        if (forceStop || getPoint)
        {
            if (behaviour.MovingToDestination)
            {
                behaviour.StopMovingToDestination();
            }
        }

        if (!behaviour.MovingToDestination && !calculatingPath)
        {
            getPoint = true;
        }
    }

    private void GetNewWanderPosition()
    {
        // The arguments 3 and 6 are passed as they stand; the coroutine treats a NaN result as a
        // failed pick.
        wanderPosition = behaviour.GetRandomNavMeshPoint(3, 6);
    }

    private IEnumerator GetNavMeshPoint()
    {
        var path = new UnityEngine.AI.NavMeshPath();

        while (true)
        {
            if (getPoint)
            {
                calculatingPath = true;

                if (!firstTime)
                {
                    yield return new WaitForSeconds(Random.Range(2f, 5f));
                }

                GetNewWanderPosition();
                bool _nan = false;

                 _nan = MathTools.Vector3NanCheck(wanderPosition);

                if (!_nan)
                {
                    behaviour.Pathfinding.NavMeshAgent.CalculatePath(wanderPosition, path);
                }

                // Retries once per frame until the point is at least 3 units from the previous
                // one, not NaN, and its path is not partial; after a NaN pick the previous path
                // status is kept.
                while ((MathTools.Distance(prevWanderPosition, wanderPosition) < 3) || _nan || path.status == UnityEngine.AI.NavMeshPathStatus.PathPartial)
                {
                    GetNewWanderPosition();

                    _nan = MathTools.Vector3NanCheck(wanderPosition);

                    if (!_nan)
                    {
                        behaviour.Pathfinding.NavMeshAgent.CalculatePath(wanderPosition, path);
                    }

                    yield return null;
                }

                prevWanderPosition = wanderPosition;

                getPoint = false;
                firstTime = false;
            }

            yield return new WaitForSeconds(0.1f);
            yield return null;

            // Cleared only after the 0.1 second wait and one more frame, giving Stay time to see
            // the agent moving before it may raise getPoint again.
            if (calculatingPath)
            {
                calculatingPath = false;
            }
        }
    }
}
