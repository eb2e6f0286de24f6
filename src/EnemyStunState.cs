/*
 * Stun state that knocks the enemy away from the player on entry with a curve-shaped impulse over
 * a duration argument of 1.5, scaling the force by whether the enemy was tackled and whether the
 * player's tackle was hard.
 */
using UnityEngine;

public class EnemyStunState : EnemyState
{
    public float StunImpulseForce = 2.5f;
    public AnimationCurve StunImpulseCurve;
    public bool MaintainRotation;
    public bool RotateEnemy;

    public override StateType Type => StateType.Stun;
    public override string StateName => "Stun";
    public override string AnimationName => "Stun";
    public override int AnimationLayer => 0;
    public override float AnimationTransitionLength => 0.03f;
    public override bool ResetSameAnimation => true;
    public override bool Additive => false;

    public override void Enter()
    {
        // With the default 2.5 the force becomes 8.75 after a hard tackle, 5 after a normal tackle
        // and 3.75 when not tackled.
        float _finalForce = StunImpulseForce;
        if (behaviour.Tackled)
        {
            if (MasterManager.Scene.Player.hardTackle)
            {
                _finalForce *= 3.5f;
            }
            else
            {
                _finalForce *= 2f;
            }
        }
        else
        {
            _finalForce *= 1.5f;
        }
         
        // The push is always away from the player; facing is away from the player when tackled
        // with RotateEnemy, else the current forward if MaintainRotation, else toward the player.
        behaviour.AddImpulseForce(StunImpulseCurve, -behaviour.PlayerFlatDirection, 1.5f
        ,_finalForce,
        RotateEnemy && behaviour.Tackled ? -behaviour.PlayerFlatDirection : (MaintainRotation ? behaviour.transform.forward : behaviour.PlayerFlatDirection));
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
