/*
 * Chase state that keeps sending the enemy toward the player's current position through the
 * behaviour's pathfinding, playing the Movement animation on the base layer.
 */
using UnityEngine;

public class EnemyChaseState : EnemyState
{
    public float MovementSpeed = 3.2f;
    public float StopDistance = 0.9f;
    private Vector3 wanderPosition;
    public override StateType Type => StateType.General;
    public override string StateName => "Chase";
    public override string AnimationName => "Movement";
    public override int AnimationLayer => 0;
    public override float AnimationTransitionLength => 0.2f;
    public override bool ResetSameAnimation => false;
    public override bool Additive => false;

    public override void Enter()
    {
        // The stop distance stays at StopDistance (0.9) only while the player moves without
        // aiming; otherwise 0.25 is added, giving 1.15, and the last argument is always
        // StopDistance + 0.9, here 1.8.
        behaviour.RefreshPathfinding(behaviour.PlayerPosition,
            MovementSpeed,
            !MasterManager.Scene.Player.Aiming && MasterManager.Scene.Player.IsMoving ? StopDistance : StopDistance + 0.25f,
            StopDistance + 0.9f);
    }

    public override void Exit()
    {
        
    }

    public override void Init()
    {
        
    }

    public override void Stay()
    {
        // Stay repeats the Enter arguments each tick, so the target follows the player and the
        // stop distance changes as soon as the player starts aiming or stops moving.
        behaviour.MoveToDestination(behaviour.PlayerPosition,
        MovementSpeed,
        !MasterManager.Scene.Player.Aiming && MasterManager.Scene.Player.IsMoving ? StopDistance : StopDistance + 0.25f,
        StopDistance + 0.9f);
    }
}
