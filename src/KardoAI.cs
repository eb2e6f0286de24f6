/*
 * Drives an armored enemy that attacks the player from the front with thrown spikes or a melee
 * swing, and decides each frame whether a hit lands on armor or flesh. Awake wires states,
 * animator events and state callbacks into the shared EnemyBehaviour. Update then picks the hit
 * zone and chooses between attacking, chasing and idling. FixedUpdate counts down the attack
 * cooldown and the idle-to-wander delay. The fields attackIntervalTimer, playerOnSight and
 * forceVulnerability link the callbacks, the per-frame logic and the animator events.
 */
using UnityEngine;
using MireZo;

public class KardoAI : MonoBehaviour
{
    public EnemyBehaviour Behaviour;

    [Space]
    public EnemyState IdleState;
    public EnemyState WanderState;
    public EnemyState ChaseState;
    public EnemyState FlinchState;
    public EnemyState StunState;
    public EnemyState DeathState;
    public EnemyState RangeAttackState;
    public EnemyState MeleeAttackState;


    /// <summary>
    /// Cooldown in seconds before the next attack may start; refilled from AttackIntervalTime on
    /// every attack exit and counted down in FixedUpdate.
    /// </summary>
    private float attackIntervalTimer;
    public Vector2 AttackIntervalTime = new Vector2(0.05f, 0.2f);

    private float idleToWanderDelayTimer;
    private float idleToWanderDelayTime = 0.2f;
    private float idleToChaseDelayTime = 0.1f;
    private bool changeToWander;

    private bool playerOnSight;
    /// <summary>
    /// Set by animator event 9 and cleared by event 4, by Idle enter and by enter or exit of Stun
    /// and Melee; while true, front hits count as back hits and flinching is disabled.
    /// </summary>
    private bool forceVulnerability;


    public AudioObject DeathAO;
    public AudioObject HurtAO;
    public AudioObject ArmorAO;

    public AudioObject SpikesAO;

    public AudioObject AttackAO;
    public AudioObject AttackHitAO;

    [Space]
    public KardoProjectile Projectile;
    public Transform Aiming;
    public Transform FrontTarget;
    public Transform BackTarget;
    [HideInInspector]
    public bool ignoreProjectileCollision;


    [Space]
    [Header("FEAR STYLE")]
    public Material FearMat;
    public Renderer Symbol;


    private RaycastHit hit;
    private bool spikesThrowed;
    private bool changeSpot;
    private int attacks;
    private float changeSpotTimer;


    private void Awake()
    {
        // The projectile must not collide with its own thrower's capsule, and it starts hidden and
        // parked at its origin.
        Behaviour.DefineStates(IdleState, WanderState, ChaseState, RangeAttackState, MeleeAttackState, FlinchState, StunState, DeathState);
        Behaviour.FlinchAO = HurtAO;
        Behaviour.DeathDissolveDelay = 1.25f;

        Physics.IgnoreCollision(Projectile.Col, Behaviour.CharacterMotor.Capsule);
        Projectile.Deactivate();

        Init();
    }

    private void RotateToPlayerWhileAiming()
    {
        if (spikesThrowed == false)
        {
            Behaviour.Rotation = Quaternion.LookRotation(Behaviour.PlayerFlatDirection);
        }
    }

    private void RotateToPlayer()
    {
        if (playerOnSight)
        {
            Behaviour.Rotation = Quaternion.LookRotation(Behaviour.PlayerFlatDirection);
        }
    }

    private void StopIgnoringTackle()
    {
        Behaviour.IgnoreTackle = false;
    }

    private void Init()
    {
        // register animator methods

        Behaviour.RegisterAnimatorEvent(5, ThrowSpikesSound);
        Behaviour.RegisterAnimatorEvent(6, ThrowSpikes);
        Behaviour.RegisterAnimatorEvent(7, MeleeHitSound);

        Behaviour.RegisterAnimatorEvent(8, StopIgnoringTackle);

        Behaviour.RegisterAnimatorEvent(9, () =>
        {
            forceVulnerability = true;
        });

        Behaviour.RegisterAnimatorEvent(4, () =>
        {
            forceVulnerability = false;
        });

        // callbacks

        RangeAttackState.OnEnter += RotateToPlayer;
        RangeAttackState.OnEnter += () =>
        {
            attacks++;
        };

        RangeAttackState.OnStay += RotateToPlayer;

        IdleState.OnEnter += IdleStateEnter;
        IdleState.OnExit += IdleStateExit;
        IdleState.OnStay += RotateToPlayer;

        Behaviour.OnPlayerSpotted += PlayerSpotted;
        Behaviour.OnEnemyReset += () =>
        {
            playerOnSight = false;
        };
        Behaviour.OnEnemyReset += () =>
        {
            Behaviour.RemoveEnemyFromChasingPlayerCounter(true);
        };
        Behaviour.OnEnemyReset += () =>
        {
            Projectile.Deactivate();
        };

        Behaviour.OnFearEnhanced += FearStyle;

        StunState.OnEnter += () =>
        {
            Behaviour.SetNextState(MeleeAttackState);
        };

        StunState.OnExit += () =>
        {
            forceVulnerability = false;
        };

        StunState.OnEnter += () =>
        {
            forceVulnerability = false;
        };
        StunState.OnExit += () =>
        {
            Behaviour.IgnoreTackle = false;
        };

        Behaviour.OnEnemyHit += PlayArmorSound;

        RangeAttackState.OnEnter += () =>
        {
            Behaviour.SetNextState(IdleState);
        };

        MeleeAttackState.OnEnter += () =>
        {
            Behaviour.SetNextState(IdleState);
        };

        MeleeAttackState.OnExit += () =>
        {
            forceVulnerability = false;
        };
        MeleeAttackState.OnEnter += () =>
        {
            forceVulnerability = false;
        };
        MeleeAttackState.OnExit += () =>
        {
            Behaviour.IgnoreTackle = false;
        };

        RangeAttackState.OnEnter += () =>
        {
            spikesThrowed = false;
        };

        MeleeAttackState.OnExit += () => 
        {
            attackIntervalTimer = GetRandomAttackIntervalTime();
            Behaviour.Room.CurrentAttackingEnemyID = -1;
        };
        RangeAttackState.OnExit += () => 
        {
            attackIntervalTimer = GetRandomAttackIntervalTime();
            Behaviour.Room.CurrentAttackingEnemyID = -1;
        };

        (MeleeAttackState as EnemyMeleeAttackState).OnHit += VibrateOnAttackHit;

        DeathState.OnEnter += () =>
        {
            Behaviour.RemoveEnemyFromChasingPlayerCounter(true);
        };

        DeathState.OnEnter += () =>
        {
            DeathAO.PlayWithDifferentPitch(1000 + Behaviour.EnemyID, transform.position, Behaviour.VoicePitchMultiplier, Random.Range(0f, 0.25f));
        };

        Behaviour.TargetYPos = -0.13f;
    }

    private void FearStyle()
    {
        for (int matInd = 0; matInd < Behaviour.Visuals.Length; matInd++)
        {
            if (matInd < 3)
            {
                Behaviour.Visuals[matInd].sharedMaterial = FearMat;
            }
        }

        Symbol.enabled = true;
    }

    private void VibrateOnAttackHit()
    {
        MasterManager.InputManager.Vibrate(MasterManager.InputManager.HIGH_LEVEL_VIBRATION.x, MasterManager.InputManager.HIGH_LEVEL_VIBRATION.y, 0.2f);
    }

    private void PlayArmorSound()
    {
        if (Behaviour.HitFX == EnemyBehaviour.HitEffect.Sparks)
        {
            ArmorAO.Play(transform.position);
        }
    }

    private void Update()
    {
        if (Behaviour.IsDead || MasterManager.Scene.Player.isDead)
        {
            return;
        }

        Aiming.forward = Behaviour.PlayerDirection;

        Behaviour.Pathfinding.AlternateLookPoint = transform.position + transform.forward;

        // The player counts as in front when the heading value toward them exceeds 0.25. The stun
        // multiplier is taken before forceVulnerability overrides this, so a front hit gives 0.5
        // and every other case, including stun, gives 2.5.
        bool frontTarget = MathTools.HeadingValue(transform.position, Behaviour.PlayerPosition, transform.forward) > 0.25f;

        Behaviour.StunFactorMultiplier = frontTarget && Behaviour.CheckState(StunState) == false ? 0.5f : 2.5f;

        if (forceVulnerability)
        {
            frontTarget = false;
        }

        Behaviour.HitEffectUseLocalRotation = frontTarget == false;
        Behaviour.IgnoreFlinchSound = frontTarget;

        if (frontTarget)
        {
            Behaviour.AimingPoint = FrontTarget;
            Behaviour.CriticalAimingPoint = FrontTarget;
        }
        else
        {
            Behaviour.AimingPoint = BackTarget;
            Behaviour.CriticalAimingPoint = BackTarget;
        }

        Behaviour.DoFlinchState = forceVulnerability == false;
        // A front hit gets sparks, zero damage multiplier and no flinch sound, and a back hit gets
        // blood and full damage.
        Behaviour.HitMultiplier = frontTarget ? 0.0f : 1f;

        Behaviour.HitFX = frontTarget ? EnemyBehaviour.HitEffect.Sparks : EnemyBehaviour.HitEffect.Blood;

        if (Behaviour.CheckState(StunState))
        {
            Behaviour.RotationSpeedMultiplier = 2.5f;
        }
        else
        {
            Behaviour.RotationSpeedMultiplier = 2f;
        }

        if (playerOnSight == false && Behaviour.PlayerOnSight && Behaviour.IgnorePlayerTimer <= 0)
        {
            Behaviour.SpotPlayer();
        }

        // The minimum hold is 0.25 s, raised to 1.5 s when Nerfed and not Aimed. While the player
        // is in a scripted animation or this enemy waits for its turn, the cooldown can't fall
        // below it.
        float minAttackIntervalTime = Behaviour.Nerfed ? 0.25f + (!Behaviour.Aimed ? 1.25f : 0.0f) : 0.25f;

        if (MasterManager.Scene.Player.DoingScriptedAnimation || Behaviour.WaitingForTurn)
        {
            if (attackIntervalTimer < minAttackIntervalTime)
            {
                attackIntervalTimer = minAttackIntervalTime;
            }
        } 

        // A stunned enemy makes no AI decisions; its follow-up melee was queued on Stun enter.
        if (Behaviour.CheckState(StunState))
        {
            return;
        }

        if (changeSpot == false)
        {
            // AI

            bool loS = playerOnSight && !Physics.SphereCast(Aiming.transform.position + Vector3.up * 0.25f, 0.4f, Aiming.forward, out hit, 10f, 512) ||
                  (playerOnSight && (Physics.SphereCast(Aiming.transform.position + Vector3.up * 0.25f, 0.4f, Aiming.forward, out hit, 10f, 768) && hit.collider.gameObject.layer == 8));

            if (Behaviour.CheckState(WanderState) || Behaviour.CheckState(IdleState) || Behaviour.CheckState(ChaseState))
            {
                if (playerOnSight && loS && !Behaviour.CheckState(StunState) && Behaviour.CheckState(MeleeAttackState) == false && Behaviour.CheckState(RangeAttackState) == false && Behaviour.PlayerDistance < 6.0f)
                {
                    // Range attacks need the cooldown at zero, while melee may start with up to
                    // 0.4 s left. At distance 4 a range attack starts once the timer reaches 0; at
                    // distance 2 a melee starts once it drops to 0.4.
                    if (attackIntervalTimer <= (Behaviour.PlayerDistance > 2.5f ? 0.0f : 0.4f) && MasterManager.Scene.Player.DoingScriptedAnimation == false)
                    {
                        // The attack goes ahead unless this enemy both must wait for a turn and is
                        // currently waiting.
                        if (Behaviour.WaitForAttackTurn == false || Behaviour.WaitingForTurn == false)
                        {
                            Behaviour.Room.CurrentAttackingEnemyID = Behaviour.EnemyID;

                            if (Behaviour.PlayerDistance > 2.5f)
                            {
                                Behaviour.SetState(RangeAttackState);
                            }
                            else
                            {
                                Behaviour.SetState(MeleeAttackState);
                            }
                        }
                    }
                }
            }

            // The enemy chases when the player is spotted but the line is blocked or the player is
            // beyond 6 units; once neither holds, Chase drops back to Idle.
            bool chaseCheck = (playerOnSight && !loS) || (playerOnSight && Behaviour.PlayerDistance > 6.0f);

            if (Behaviour.CheckState(WanderState) || Behaviour.CheckState(IdleState))
            {
                if (chaseCheck)
                {
                    Behaviour.SetState(ChaseState);
                }
            }

            if (Behaviour.CheckState(ChaseState) && Behaviour.CheckState(IdleState) == false && chaseCheck == false)
            {
                Behaviour.SetState(IdleState);
            }
        }

        // Speed multiplier is eased back toward 1 at rate 10 each frame, so slowdowns applied
        // elsewhere wear off.
        MathTools.ExponentialLerp(ref Behaviour.MovementSpeedMultiplier, 1f, 10);
    }

    private void PlayerSpotted()
    {
        // Runs once per sighting; an enemy reset clears playerOnSight and removes it from the
        // chasing counter, so the next sighting is counted again.
        if (playerOnSight)
        {
            return;
        }

        // A wandering enemy opens with a range attack right away instead of waiting for Update's
        // distance checks.
        if (Behaviour.CheckState(WanderState))
        {
            Behaviour.SetState(RangeAttackState);
        }

        playerOnSight = true;

        Behaviour.AddEnemyToChasingPlayerCounter(true);
    }

    private float GetRandomAttackIntervalTime()
    {
        // Default range is 0.05 to 0.2 s. Nerfed adds 2.1 s when not Aimed, giving 2.15 to 2.3, or
        // 1.35 s when Aimed, giving 1.4 to 1.55.
        return Random.Range(Behaviour.Nerfed ? AttackIntervalTime.x + (!Behaviour.Aimed ? 2.1f : 1.35f) : AttackIntervalTime.x, Behaviour.Nerfed ? AttackIntervalTime.y + (!Behaviour.Aimed ? 2.1f : 1.35f) : AttackIntervalTime.y);
    }

    private void SetIdleToWanderDelayTimer()
    {
        // The delay is 0.2 s with no player seen, otherwise 0.1 s.
        idleToWanderDelayTimer = playerOnSight == false ? idleToWanderDelayTime : idleToChaseDelayTime;
    }

    private void IdleStateEnter()
    {
        forceVulnerability = false;

        changeToWander = true;

        SetIdleToWanderDelayTimer();
    }

    private void IdleStateExit()
    {
        changeToWander = false;
        idleToWanderDelayTimer = 0.0f;
    }

    private void ThrowSpikes()
    {
        if (Behaviour.CheckState(RangeAttackState))
        {
            // The throw fires only if the animation event arrives while still in RangeAttack, so
            // an interrupted attack throws nothing.
            spikesThrowed = true;
            Projectile.Activate();
        }
    }

    private void ThrowSpikesSound()
    {
        AttackAO.PlayWithDifferentPitch(1000 + Behaviour.EnemyID, transform.position, Behaviour.VoicePitchMultiplier);
        SpikesAO.Play(transform.position);
    }

    private void MeleeHitSound()
    {
        AttackHitAO.Play(transform.position);
    }

    private void FixedUpdate()
    {
        if (Behaviour.IsDead)
        {
            return;
        }

        // In FixedUpdate Time.deltaTime gives the fixed step, so these timers count down in
        // seconds; they are clamped at 0 so they never go negative.
        if (attackIntervalTimer > 0)
        {
            attackIntervalTimer -= Time.deltaTime;
        }
        else
        {
            attackIntervalTimer = 0f;
        }

        if (idleToWanderDelayTimer > 0)
        {
            // The idle delay is paused while the behaviour is ignoring the player.
            if (Behaviour.IgnorePlayerTimer <= 0)
            {
                idleToWanderDelayTimer -= Time.deltaTime;
            }
        }
        else
        {
            if (changeToWander)
            {
                // When the delay runs out, an enemy still idle and without a sighting starts
                // wandering; changeToWander is cleared either way, so this happens at most once
                // per Idle entry.
                if (playerOnSight == false)
                {
                    if (Behaviour.CheckState(IdleState))
                    {
                        Behaviour.SetState(playerOnSight ? ChaseState : WanderState);
                    }
                }

                changeToWander = false;
            }

            idleToWanderDelayTimer = 0.0f;
        }

        if (changeSpotTimer > 0f)
        {
            changeSpotTimer -= Time.deltaTime;
        }
        else
        {
            if (changeSpot)
            {
                changeSpot = false;
            }

            changeSpotTimer = 0f;
        }
    }
}
