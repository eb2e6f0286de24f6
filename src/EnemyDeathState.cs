/*
 * Death state that plays the Death animation on the base layer with a short 0.05 blend and turns
 * the enemy to face the player once, on entry.
 */
using UnityEngine;

public class EnemyDeathState : EnemyState
{
    public override StateType Type => StateType.Death;
    public override string StateName => "Death";
    public override string AnimationName => "Death";
    public override int AnimationLayer => 0;
    public override float AnimationTransitionLength => 0.05f;
    public override bool ResetSameAnimation => false;
    public override bool Additive => false;

    public override void Enter()
    {
        // Rotation is set only here; Stay does nothing, so the enemy keeps this facing for the
        // rest of the state.
        behaviour.Rotation =  Quaternion.LookRotation(behaviour.PlayerFlatDirection);
    }

    public override void Exit()
    {
        
    }

    public override void Init()
    {
        
    }

    public override void Stay()
    {
    }
}
