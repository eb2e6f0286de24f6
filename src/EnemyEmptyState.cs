/// <summary>
/// Placeholder state of type None whose hooks all do nothing; it names a None animation with zero
/// transition length, base layer, not additive, and ResetSameAnimation set to true.
/// </summary>
public class EnemyEmptyState : EnemyState
{
    public override StateType Type => StateType.None;
    public override string StateName => "None";
    public override string AnimationName => "None";
    public override int AnimationLayer => 0;
    public override float AnimationTransitionLength => 0;
    public override bool ResetSameAnimation => true;
    public override bool Additive => false;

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
