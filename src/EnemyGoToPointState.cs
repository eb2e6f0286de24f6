/*
 * Moves the enemy to a target Transform, or to the fixed Position when no Transform is assigned,
 * and raises OnDestinationReached when the pathfinding reports arrival. Enter picks the target and
 * subscribes to OnPointReached, Stay keeps steering each tick and halts the agent once arrival is
 * flagged, and Exit clears the callback. While the state is active a cyan gizmo line is drawn to
 * the target.
 */
using UnityEngine;
using UnityEngine.Events;

public class EnemyGoToPointState : EnemyState
{
    public float MovementSpeed = 3.2f;
    public float StopDistance = 0.5f;
    public Transform Point;
    public Vector3 Position;
    public UnityAction OnDestinationReached;

    private bool usePosition = false;
    private bool stop = false;
    private bool showingGizmos = false;

    public override StateType Type => StateType.General;
    public override string StateName => "Go To Point";
    public override string AnimationName => "Movement";
    public override int AnimationLayer => 0;
    public override float AnimationTransitionLength => 0.2f;
    public override bool ResetSameAnimation => false;
    public override bool Additive => false;

    public override void Enter()
    {
        // The choice is made once per entry, so assigning Point while the state runs changes
        // nothing until the next Enter.
        if (Point == null)
        {
            usePosition = true;
        }
        else
        {
            usePosition = false;
        }

        stop = false;
      
        behaviour.RefreshPathfinding(usePosition ? Position : Point.position, MovementSpeed, 0.5f, 1.4f);

        // Subscribed with += here, but Exit assigns null, which drops every handler on
        // OnPointReached, not only this one.
        behaviour.Pathfinding.OnPointReached += LaunchDestinationEvent;

        showingGizmos = true;
    }

    private void LaunchDestinationEvent()
    {
        // Raising stop makes the next Stay halt the agent if it is still moving.
        stop = true;
        OnDestinationReached?.Invoke();
    }

    public override void Exit()
    {
        behaviour.Pathfinding.OnPointReached = null;
        showingGizmos = false;
    }

    public override void Init()
    {
        
    }

    public override void Stay()
    {
        // Stay uses StopDistance where Enter passed 0.5; with the default 0.5 the last argument is
        // 0.6.
        behaviour.MoveToDestination(usePosition ? Position : Point.position, MovementSpeed, StopDistance, StopDistance + 0.1f);
        if (stop && behaviour.MovingToDestination)
        {
            behaviour.StopMovingToDestination();
        }
    }

    private void OnDrawGizmos()
    {
        if (showingGizmos)
        {
            Gizmos.color = Color.cyan;
            Gizmos.DrawLine(transform.position, usePosition ? Position : Point.position);
        }
    }
}
