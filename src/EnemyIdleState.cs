/*
 * Idle state whose type, name, animation, layer, blend time and additive flag all come from public
 * fields, so one component can be set in the inspector to act as any state that only plays an
 * animation; its hooks do nothing.
 */
using UnityEngine;

public class EnemyIdleState : EnemyState
{
    public StateType type = StateType.Idle;
    public string stateName = "Idle";
    public string animationName = "Idle";
    public int animationLayer = 0;
    public float TransitionLength = 0.2f;
    public bool additive = false;

    public override StateType Type => type;
    public override string StateName => stateName;
    public override string AnimationName => animationName;
    public override int AnimationLayer => animationLayer;
    public override float AnimationTransitionLength => TransitionLength;
    public override bool ResetSameAnimation => false;
    public override bool Additive => additive;

    public override void Enter()
    {
        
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
