/// <summary>
/// Flinch state with empty hooks whose behaviour lies only in its animation setup: an instant
/// transition, ResetSameAnimation true, and a layer and additive flag read from public fields that
/// default to layer 1 and additive.
/// </summary>
public class EnemyFlinchState : EnemyState
{
    public bool additive = true;
    public int animationLayer = 1;

    public override StateType Type => StateType.Flinch;
    public override string StateName => "Flinch";
    public override string AnimationName => "Flinch";
    public override int AnimationLayer => animationLayer;
    public override float AnimationTransitionLength => 0;
    public override bool ResetSameAnimation => true;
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
