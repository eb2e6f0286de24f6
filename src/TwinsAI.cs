/*
 * Drives an enemy AI that can flip its model 180 degrees and attack from either facing. Awake
 * hands its states to EnemyBehaviour, and Init wires state handlers, animator events and behaviour
 * callbacks. Update chooses chase, attack or taunt transitions and adjusts speed. FixedUpdate runs
 * the attack-interval, idle-delay and taunt timers. The rotated flag switches the movement sign,
 * stop and attack distances, hit points and which attack state is used.
 */
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.Rendering;
using UnityEngine.Rendering.PostProcessing;
using DG.Tweening;
using MireZo;

public class TwinsAI : MonoBehaviour
{
    public EnemyBehaviour Behaviour;

    /// <summary>
    /// Range in seconds for the random pause between attacks. Nerfed enemies add 3 to both ends
    /// when not aimed and 0.5 when aimed, so (1,3) becomes 4–6.
    /// </summary>
    public Vector2 AttackIntervalTime = new Vector2(1f, 3f);

    public AudioObject DeathAO;

    public AudioObject HurtAO;

    public AudioObject AttackAO;

    public AudioObject RotateAO;

    public Transform ModelTrf;

    [Space]
    public EnemyState IdleState;
    public EnemyState WanderState;
    public EnemyState ChaseState;
    public EnemyState FlinchState;
    public EnemyState StunState;
    public EnemyState DeathState;
    public EnemyState NormalAttackState;
    public EnemyState ReverseAttackState;
    public EnemyState TauntState;

    [Space]
    [Header("FEAR STYLE")]
    public Material FearMat;

    public Renderer Symbol;

    private float attackIntervalTimer;

    private float idleToWanderDelayTimer;

    /// <summary>
    /// Idle lasts 0.5 s before wandering, but only 0.1 s before returning to chase once the player
    /// has been spotted.
    /// </summary>
    private float idleToWanderDelayTime = 0.5f;

    private float idleToChaseDelayTime = 0.1f;

    private bool changeToWander;

    private EnemyChaseState chaseState;

    private bool rotated;

    private bool pointsRotated;

    private Vector2 tauntTime = new Vector2(3f, 8f);

    private float tauntTimer;

    private void RotateAnim()
    {
        // Adds 180 degrees around local Y over 0.4 s. The tween is tagged with this id so reset
        // and death can kill it.
        ModelTrf.DOLocalRotate(new Vector3(0f, 180f, 0f), 0.4f, RotateMode.LocalAxisAdd).SetEase(Ease.InOutSine).SetId(this);
        Rotate();
    }

    private void Rotate()
    {
        rotated = !rotated;
        Behaviour.AnimatorMovementMultiplier = (rotated ? -1f : 1f);
    }

    [Space]
    public Transform RotatedHitPoint;

    public Transform NormalHitPoint;

    private void RotatePoints()
    {
        // Swaps the aiming and blood points only when the facing changes, tracked by
        // pointsRotated, so the assignments are not repeated every frame.
        if (rotated)
        {
            if (!pointsRotated)
            {
                Behaviour.AimingPoint = RotatedHitPoint;
                Behaviour.BloodPoint = RotatedHitPoint;
                pointsRotated = true;
            }
        }
        else if (pointsRotated)
        {
            Behaviour.AimingPoint = NormalHitPoint;
            Behaviour.BloodPoint = NormalHitPoint;
            pointsRotated = false;
        }
    }
    private void Awake()
    {
        Behaviour.DefineStates(IdleState, WanderState, ChaseState, NormalAttackState, ReverseAttackState, FlinchState, StunState, DeathState, TauntState);
        chaseState = ChaseState as EnemyChaseState;
        tauntTimer = Random.Range(tauntTime.x, tauntTime.y);
        Behaviour.FlinchAO = HurtAO;

        Init();
    }

    private void FearStyle()
    {
        for (int i = 0; i < Behaviour.Visuals.Length; i++)
        {
            // Only the first visual gets the fear material; every later index is skipped.
            if (i < 1)
            {
                Behaviour.Visuals[i].sharedMaterial = FearMat;
            }
        }

        Symbol.enabled = true;
    }

    private void RotateToPlayer()
    {
        ((EnemyMeleeAttackState)ReverseAttackState).RotateToPlayerDirection = true;
    }

    private void StopRotateToPlayer()
    {
        ((EnemyMeleeAttackState)ReverseAttackState).RotateToPlayerDirection = false;
    }

    private void Init()
    {

        Behaviour.RegisterAnimatorEvent(3, RotateAnim);
        Behaviour.RegisterAnimatorEvent(5, RotateToPlayer);
        Behaviour.RegisterAnimatorEvent(6, StopRotateToPlayer);

        // Each instance starts rotated on a coin flip.
        if (MathTools.RandomBool)
        {
            RotateAnim();
        }


        IdleState.OnEnter += IdleStateEnter;
        IdleState.OnExit += IdleStateExit;



        Behaviour.OnPlayerSpotted += PlayerSpotted;

        // A hit raises a nearly expired taunt timer back to 3 seconds (for example, 0.5 becomes
        // 3), and StopTaunt then cancels any taunt in progress.
        Behaviour.OnEnemyHit += delegate
        {
            if (tauntTimer < 3f)
            {
                tauntTimer = 3f;
            }
        };
        Behaviour.OnEnemyHit += StopTaunt;

        // A reset clears the spotted flag, this enemy's chasing-counter entry and any running
        // rotation tween, so the enemy must spot the player again.
        Behaviour.OnEnemyReset += delegate
        {
            playerOnSight = false;
        };
        Behaviour.OnEnemyReset += delegate
        {
            Behaviour.RemoveEnemyFromChasingPlayerCounter();
        };
        Behaviour.OnEnemyReset += delegate
        {
            DOTween.Kill(this);
        };

        Behaviour.OnFearEnhanced += FearStyle;

        StunState.OnEnter += delegate
        {
            Behaviour.SetNextState(IdleState);
        };

        TauntState.OnEnter += delegate
        {
            Behaviour.SetNextState(IdleState);
        };
        TauntState.OnEnter += delegate
        {
            RotateAO.Play(transform.position);
        };
        TauntState.OnExit += delegate
        {
            tauntTimer = Random.Range(tauntTime.x, tauntTime.y);
        };

        NormalAttackState.OnEnter += delegate
        {
            Behaviour.SetNextState(IdleState);
        };
        NormalAttackState.OnEnter += delegate
        {
            AttackAO.PlayWithDifferentPitch(1000 + Behaviour.EnemyID, transform.position, Behaviour.VoicePitchMultiplier);
        };
        // Leaving an attack rolls a fresh interval and sets the room's CurrentAttackingEnemyID to
        // -1, undoing the claim made in Update when the attack began.
        NormalAttackState.OnExit += delegate
        {
            attackIntervalTimer = GetRandomAttackIntervalTime();
            Behaviour.Room.CurrentAttackingEnemyID = -1;
        };

        ReverseAttackState.OnEnter += delegate
        {
            Behaviour.SetNextState(IdleState);
        };
        ReverseAttackState.OnExit += delegate
        {
            attackIntervalTimer = GetRandomAttackIntervalTime();
            Behaviour.Room.CurrentAttackingEnemyID = -1;
        };
        // The reverse attack tracks the player's direction from entry until exit, while animator
        // events 5 and 6 can also toggle this mid-animation.
        ReverseAttackState.OnEnter += RotateToPlayer;
        ReverseAttackState.OnEnter += delegate
        {
            AttackAO.PlayWithDifferentPitch(1000 + Behaviour.EnemyID, transform.position, Behaviour.VoicePitchMultiplier);
        };
        ReverseAttackState.OnExit += StopRotateToPlayer;


        EnemyMeleeAttackState meleeState = (EnemyMeleeAttackState)NormalAttackState;

        meleeState.OnHit += VibrateOnAttackHit;

        EnemyMeleeAttackState meleeState2 = (EnemyMeleeAttackState)ReverseAttackState;

        meleeState2.OnHit += VibrateOnAttackHit;




        DeathState.OnEnter += delegate
        {
            Behaviour.RemoveEnemyFromChasingPlayerCounter();
        };
        DeathState.OnEnter += delegate
        {
            DOTween.Kill(this);
        };
        DeathState.OnEnter += delegate
        {
            DeathAO.PlayWithDifferentPitch(1000 + Behaviour.EnemyID, transform.position, Behaviour.VoicePitchMultiplier, Random.Range(0f, 0.25f));
        };
    }

    private void VibrateOnAttackHit()
    {
        MasterManager.InputManager.Vibrate(MasterManager.InputManager.MID_LEVEL_VIBRATION.x, MasterManager.InputManager.MID_LEVEL_VIBRATION.y, 0.2f, 0.2f);
    }

    private void StopTaunt()
    {
        if (!Behaviour.IsDead && Behaviour.CheckState(TauntState, 0))
        {
            if (!Behaviour.IsDead && Behaviour.CheckState(TauntState))
            {
                Behaviour.SetState(IdleState, 0, -1);
            }
        }
    }

    private void Update()
    {
        if (Behaviour.IsDead && Behaviour.FearEnhanced)
        {
            if (Symbol.enabled && Behaviour.DissolveValue >= 0.5f)
            {
                Symbol.enabled = false;
            }
        }


        if (Behaviour.IsDead || MasterManager.Scene.Player.isDead)
        {
            return;
        }

        RotatePoints();

        // The sighting is passed to SpotPlayer only while this script has not marked the player as
        // spotted and IgnorePlayerTimer has run out.
        if (!playerOnSight && Behaviour.PlayerOnSight && Behaviour.IgnorePlayerTimer <= 0f)
        {
                Behaviour.SpotPlayer();
        }

        if (Behaviour.CheckState(WanderState, 0) && playerOnSight)
        {
            Behaviour.SetState(ChaseState, 0, -1);
        }

        // The rotated facing stops farther away (1.38 versus 0.9), in line with its longer attack
        // reach checked below (2.52 versus 1.72).
        chaseState.StopDistance = rotated ? 1.38f : 0.9f; 




        // Minimum attack delay kept while the player is in a scripted animation or the enemy is
        // waiting for its turn: 0.25 s, or 1.25 s for a nerfed enemy that is not aimed.
        float delay = Behaviour.Nerfed ? 0.25f + (!Behaviour.Aimed ? 1f : 0f) : 0.25f;
        if (MasterManager.Scene.Player.DoingScriptedAnimation || Behaviour.WaitingForTurn)
        {
            if (attackIntervalTimer < delay)
            {
                attackIntervalTimer = delay;
            }
        }

        // Attacks only from the chase state, with the interval expired and no taunt due. The
        // facing picks the reverse or normal attack, and the room records this enemy as the
        // attacker.
        if (Behaviour.CheckState(ChaseState, 0) && !Behaviour.CheckState(NormalAttackState) && !Behaviour.CheckState(ReverseAttackState) && tauntTimer > 0f && attackIntervalTimer <= 0f)
        {
            if (Behaviour.PlayerDistance < (rotated ? 2.52f : 1.72f) && !MasterManager.Scene.Player.DoingScriptedAnimation && (!Behaviour.WaitForAttackTurn || !Behaviour.WaitingForTurn))
            {
                Behaviour.Room.CurrentAttackingEnemyID = Behaviour.EnemyID;

                if (rotated)
                {
                    Behaviour.SetState(ReverseAttackState, 0, -1);
                }
                else
                {
                    Behaviour.SetState(NormalAttackState, 0, -1);
                }
            }
        }
        else if (tauntTimer <= 0f)
        {
            // Because the attack branch requires tauntTimer > 0, an expired taunt timer always
            // reaches here and switches chase, wander or idle into the taunt.
            if (Behaviour.CheckState(ChaseState) || Behaviour.CheckState(WanderState) || Behaviour.CheckState(IdleState))
            {
                Behaviour.SetState(TauntState, 0, -1);
            }
        }

        // Eases speed down to 0.4 when the visible player is within 1.4 units, or to 0.5 while
        // wandering; otherwise it eases back to 1 at rate 10.
        if (Behaviour.PlayerOnSight && Behaviour.PlayerDistance < 1.4f || Behaviour.CheckState(WanderState))
        {
            MathTools.ExponentialLerp(ref Behaviour.MovementSpeedMultiplier, Behaviour.CheckState(WanderState) ? 0.5f : 0.4f, 10f);
        }
        else
        {
            MathTools.ExponentialLerp(ref Behaviour.MovementSpeedMultiplier, 1f, 10f);
        }
    }

    private bool playerOnSight;

    private void PlayerSpotted()
    {
        // Only the first sighting after a reset acts. It switches idle or wander to chase and adds
        // this enemy to the chasing counter once; reset and death remove it again.
        if (playerOnSight)
        {
            return;
        }
        if (Behaviour.CheckState(IdleState) || Behaviour.CheckState(WanderState))
        {
            Behaviour.SetState(ChaseState, 0, -1);
        }
        playerOnSight = true;
        Behaviour.AddEnemyToChasingPlayerCounter();
    }
    private float GetRandomAttackIntervalTime()
    {
        return Random.Range(Behaviour.Nerfed ? AttackIntervalTime.x + (!Behaviour.Aimed ? 3f : 0.5f) : AttackIntervalTime.x, Behaviour.Nerfed ? AttackIntervalTime.y + (!Behaviour.Aimed ? 3f : 0.5f) : AttackIntervalTime.y);
    }

    private void SetIdleToWanderDelayTimer()
    {
        idleToWanderDelayTimer = !playerOnSight ? idleToWanderDelayTime : idleToChaseDelayTime;
    }


    private void IdleStateEnter()
    {
        // Entering idle arms the delayed switch that FixedUpdate performs, and exiting idle
        // cancels it.
        changeToWander = true;
        SetIdleToWanderDelayTimer();
    }

    private void IdleStateExit()
    {
        changeToWander = false;
        idleToWanderDelayTimer = 0f;
    }
    private void FixedUpdate()
    {
        if (Behaviour.IsDead)
        {
            return;
        }
        if (attackIntervalTimer > 0f)
        {
            attackIntervalTimer -= Time.deltaTime;
        }
        else
        {
            attackIntervalTimer = 0f;
        }
        if (idleToWanderDelayTimer > 0f)
        {
            if (Behaviour.IgnorePlayerTimer <= 0f)
            {
                idleToWanderDelayTimer -= Time.deltaTime;
            }
        }
        else
        {
            if (changeToWander)
            {
                if (Behaviour.CheckState(IdleState))
                {
                    // Goes to chase if the player was spotted, otherwise to wander, and only if
                    // the enemy is still idle; the flag is cleared either way.
                    Behaviour.SetState(playerOnSight ? ChaseState : WanderState, 0, -1);
                }
                changeToWander = false;
            }
            idleToWanderDelayTimer = 0f;
        }
        // The taunt timer settles at zero rather than going negative, so the taunt stays due until
        // TauntState's exit rolls a new 3–8 s value.
        if (tauntTimer > 0f)
        {
            tauntTimer -= Time.deltaTime;
        }
        else
        {
            tauntTimer = 0f;
        }
    }
}
