/*
 * Melee attack state driven by animator events: Enter binds events 0, 1 and 2 to the hit check,
 * the swing sound and the lunge impulse, and turns the enemy toward the player. A hit needs the
 * enemy active and still in this state, the player within Distance and above the Heading value
 * relative to the enemy's forward, and nothing on the Linecast layer mask between them. OnHit
 * fires when the player accepts the hit, and a ForceDirection set from outside replaces the player
 * direction for the lunge.
 */
using MireZo;
using UnityEngine;
using UnityEngine.Events;

public class EnemyMeleeAttackState : EnemyState
{
    public string AttackAnimationName;
    public int AnimLayer;
    public float TransitionLength = 0.2f;
    [Space]
    public AudioObject AttackSnd;
    public AudioObject AttackHitSnd;
    public int Damage;
    public float PlayerHitDistance;
    public bool IgnoreTackle;
    [Space]
    public float Distance = 1.5f;
    public float ImpulseDuration = 1;
    public float ImpulseForce = 5;
    public bool UseLessForceNearPlayer = true;
    [Space]
    [Header("Impulse")]
    public AnimationCurve ImpulseCurve;
    [Space]
    public float Heading = 0.5f;
    public bool RotateToPlayerDirection = false;
    /// <summary>
    /// Set to true before each lunge and cleared by the impulse's completion callback.
    /// </summary>
    private bool rotateToForceDirection = true;

    [HideInInspector]
    private Vector3 forceDirection = Vector3.zero;
    private bool useCustomDirection = false;

    public UnityAction OnHit;

    public override StateType Type => StateType.General;
    public override string StateName => "Melee Attack";
    public override string AnimationName => AttackAnimationName;
    public override int AnimationLayer => AnimLayer;
    public override float AnimationTransitionLength => TransitionLength;
    public override bool ResetSameAnimation => false;
    public override bool Additive => false;


    /// <summary>
    /// Setting this also sets useCustomDirection, which nothing in this class clears, so every
    /// later lunge keeps using the assigned vector.
    /// </summary>
    public Vector3 ForceDirection
    {
        get
        {
            return forceDirection;
        }

        set
        {
            forceDirection = value;
            useCustomDirection = true;
        }
    }

    public override void Init()
    {

    }

    public override void Enter()
    {
        behaviour.RegisterAnimatorEvent(0, MeleeAttack);
        behaviour.RegisterAnimatorEvent(1, PlayMeleeSnd);
        behaviour.RegisterAnimatorEvent(2, AddForce);

        behaviour.Rotation = Quaternion.LookRotation(behaviour.PlayerFlatDirection);
    }

    public override void Stay()
    {
        if (RotateToPlayerDirection)
        {
            behaviour.Rotation = Quaternion.LookRotation(behaviour.PlayerFlatDirection);
        }
    }

    public override void Exit()
    {

    }

    public void MeleeAttack()
    {
        // All three conditions must hold; CheckStateAll is the same guard AddForce uses before
        // applying the lunge.
        if (behaviour.active && behaviour.CheckStateAll(this) &&
            MathTools.Distance(MasterManager.Scene.Player.HitPointTransform.position, transform.position) < Distance &&
            MathTools.HeadingValue(transform.position, MasterManager.Scene.Player.HitPointTransform.position, transform.forward) > Heading)
        {
            Vector3 _finalPos = MasterManager.Scene.Player.HitPointTransform.position;
           
            if (!Physics.Linecast(transform.position, _finalPos, 512))
            {
                // Damage is scaled and rounded, e.g. Damage 10 with multiplier 1.25 gives 12.5,
                // which Mathf.RoundToInt rounds to the even value 12.
                int _damage = Mathf.RoundToInt(Damage * behaviour.DamageMultiplier);

                if (_damage > 0)
                {
                    // Inside this branch _damage > 0 always holds, so the flag is true and the
                    // numeric argument is 5 when FearEnhanced, otherwise 3; blood and the hit
                    // sound follow only if TakeDamage returns true.
                    if (MasterManager.Scene.Player.TakeDamage(_damage, behaviour.PlayerDirection * PlayerHitDistance, _damage > 0, _damage > 0 ? (behaviour.FearEnhanced ? 5 : 3) :0, IgnoreTackle, false))
                    {
                        if (Damage > 0)
                        {
                            MasterManager.Scene.Player.CreateBloodHit(MasterManager.Scene.Player.HitPointTransform, -behaviour.PlayerDirection);
                            AttackHitSnd.Play(transform);
                        }

                        OnHit?.Invoke();
                    }
                }
                else
                {
                    // A scaled damage of zero or less still counts as a hit, firing OnHit without
                    // damage, when the player can take damage under IgnoreTackle.
                    if (MasterManager.Scene.Player.CanTakeDamage(IgnoreTackle))
                    {
                        OnHit?.Invoke();
                    }
                }
            }
        }
    }

    public void PlayMeleeSnd()
    {
        AttackSnd.Play(transform);
    }

    public void AddForce()
    {
        // Skips the lunge unless CheckStateAll confirms this state, so an event arriving in
        // another state has no effect.
        if (!behaviour.CheckStateAll(this))
        {
            return;
        }

         // Within 1.25 units of the player the force is halved, e.g. the default 5 becomes 2.5.
         bool useLess = UseLessForceNearPlayer && behaviour.PlayerDistance < 1.25f;
         rotateToForceDirection = true;
        // The same direction is passed as both push and facing direction, and the completion
        // callback clears rotateToForceDirection.
        behaviour.AddImpulseForce(RotateToPlayerDirection, () => rotateToForceDirection = false, ImpulseCurve,
         useCustomDirection ? ForceDirection : behaviour.PlayerFlatDirection,
         ImpulseDuration,
        useLess ? ImpulseForce * 0.5f : ImpulseForce,
        useCustomDirection ? ForceDirection : behaviour.PlayerFlatDirection);
    }
}
