/*
 * Declares the charging state's animation settings only: the "Charge" clip on layer 0, a 0.2 s
 * transition, non-additive, with ResetSameAnimation on.
 */
using UnityEngine;

public class CombusterChargingState : EnemyState
{
    public override StateType Type { get { return StateType.General; } }

    public override string StateName { get { return "Charging"; } }
    public override string AnimationName { get { return "Charge"; } }
    public override int AnimationLayer { get { return 0; } }
    public override float AnimationTransitionLength { get { return .2f; } }
    public override bool ResetSameAnimation { get { return true; } }
    public override bool Additive { get { return false; } }

    /// <summary>
    /// Enter, Exit, Init and Stay are empty, so charging behaviour comes from the OnEnter and
    /// OnExit handlers that CombusterAI attaches.
    /// </summary>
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
