/*
 * Drives a boss enemy by hooking callbacks onto the state machine in `EnemyBehaviour` and then
 * choosing states every frame. `Awake` lists the states, seeds the block, stab and ranged-attack
 * cooldowns with random values, and `Init` subscribes to state enter, exit and stay events, to
 * animator events and to behaviour events. Animator events set the `blocking`, `stabbing` and
 * `swordCharged` flags that `Update` reads. `Update` picks block, energy slash and melee
 * transitions and sets the hit multipliers, while `FixedUpdate` counts the cooldown timers down to
 * zero. On death the boss and player are moved to room points and a cutscene starts, and `Explode`
 * later throws the body parts as physics objects.
 */
using System;
using UnityEngine;
using UnityEngine.Events;
using MireZo;

public class ArmorBossAI : MonoBehaviour
{
    public EnemyBehaviour Behaviour;
    /// <summary>
    /// Minimum and maximum seconds of the melee cooldown; `GetRandomAttackIntervalTime` widens both
    /// ends when `Behaviour.Nerfed` is set.
    /// </summary>
    public Vector2 AttackIntervalTime = new Vector2(1f, 3f);
    /// <summary>
    /// Seconds spent in `IdleState` before wandering when the player has not been seen;
    /// `idleToChaseDelayTime` is used instead once the player is on sight.
    /// </summary>
    private float idleToWanderDelayTime = 0.5f;
    private float idleToChaseDelayTime = 0.1f;
    /// <summary>
    /// Each of these three ranges is re-rolled when its state exits, so the first roll happens in
    /// `Awake` and later rolls follow every block, stab or energy slash.
    /// </summary>
    private Vector2 blockTime = new Vector2(3f, 5f);
    private Vector2 stabTime = new Vector2(3f, 5f);
    private Vector2 rangeAttackTime = new Vector2(8f, 12f);

    [Space]
    public EnemyState IdleState;
    public EnemyState WanderState;
    public EnemyState ChaseState;
    public EnemyState FlinchState;
    public EnemyState StunState;
    public EnemyState DeathState;
    public EnemyState NormalAttackState;
    public EnemyState DoubleAttackState;

    public EnemyState StabState;
    public EnemyState BlockState;
    public EnemyState ChargingState;
    public EnemyState EnergySlashState;

    private float attackIntervalTimer;
    private float idleToWanderDelayTimer;
    private bool changeToWander;
    private float blockTimer;
    private float stabTimer;
    private float rangeAttackTimer;
    /// <summary>
    /// Local copy of whether the player was spotted; it is set by `PlayerSpotted` and cleared on
    /// enemy reset, unlike `Behaviour.PlayerOnSight`, which is read live.
    /// </summary>
    private bool playerOnSight;

    [Space]
    public AudioObject DeathAO;
    public AudioObject HurtAO;
    public AudioObject AttackAO;
    public AudioObject TauntAO;
    public AudioObject ArmorAO;
    public AudioObject ChargingAO;
    public AudioObject ExplosionAO;

    [Space]
    public Renderer Shadow;

    [Space]
    [Header("FEAR STYLE")]
    public Material FearMat;
    
    [Space]
    public ArmorBossProjectile EnergySlashProjectile;
    public Transform EnergySlashTrf;
    public ParticleSystem EnergyChargeParticle;

    [Space]
    public Renderer[] MeshesToDisable;
    public Animation HeartAnim;
    public Animation ExplosionGlowAnim;
    public ParticleSystem PreExplosionEffect;
    public Collider DeathCollider;
    public Animation FinalImpactAnim;
    public Transform ShadowTrf;
    public Cinematic Cutscene;

    public FollowPoint FollowPtn;

    public BodyPart[] bodyParts;

    [Serializable]
    public class BodyPart
    {
        public Rigidbody rb;
        public MeshRenderer mesh;
        public Transform trf;
        public MeshCollider col;
        public Transform forceTrf;
    }

    private void Awake()
    {
        // Every state that `SetState` may later enter is registered here, before `Init` attaches
        // handlers to them.
        Behaviour.DefineStates(new EnemyState[] { IdleState, WanderState, ChaseState, NormalAttackState, DoubleAttackState, FlinchState, StunState, DeathState, StabState, ChargingState, EnergySlashState, BlockState });
        // The cooldowns start random, so with the default ranges the first block comes 3 to 5
        // seconds of `FixedUpdate` time after loading.
        blockTimer = UnityEngine.Random.Range(blockTime.x, blockTime.y);
        stabTimer = UnityEngine.Random.Range(stabTime.x, stabTime.y);
        rangeAttackTimer = UnityEngine.Random.Range(rangeAttackTime.x, rangeAttackTime.y);
        Behaviour.FlinchAO = HurtAO;
        Init();
    }

    private void LoadEnemy()
    {
        // Shows the boss health bar and fills it with the current values; `UpdateHealth` then
        // refreshes it on each `OnHealthChanged`.
        MasterManager.Scene.Player.ToggleBossHealth(true);
        MasterManager.Scene.Player.UpdateBossHealth(Behaviour.Health, Behaviour.MaxHealth);
    }

    private void UpdateHealth()
    {
        MasterManager.Scene.Player.UpdateBossHealth(Behaviour.Health, Behaviour.MaxHealth);
    }

    private void FearStyle()
    {
        // Swaps the shared material on every visual renderer, so any other object that shares
        // those materials is not affected; only the renderer slot changes.
        for (var i = 0; i < Behaviour.Visuals.Length; i++)
        {
            Behaviour.Visuals[i].sharedMaterial = FearMat;
        }
    }

    private void ChargeSword()
    {
    }

    private void SpawnEnergySlash()
    {
        // The projectile starts at `EnergySlashTrf` and travels along `PlayerDirection`. Clearing
        // `swordCharged` stops `Update` from queuing another `EnergySlashState` and restores
        // `DamageMultiplier` to 1.
        EnergySlashProjectile.Activate(EnergySlashTrf.position, Behaviour.PlayerDirection);
        swordCharged = false;
        attacks = 0;

        // `Stop` followed by `Clear` removes the charge particles at once instead of letting the
        // live ones fade out.
        EnergyChargeParticle.Stop();
        EnergyChargeParticle.Clear();
    }

    private void ChargeEffectON()
    {
        EnergyChargeParticle.Play();
        // While this is true, `Update` sends the boss into `EnergySlashState` whenever the player
        // is 2 or more units away, and melee damage is raised to 1.5 times.
        swordCharged = true;
    }

    private void ChargeEffectOFF()
    {
        EnergyChargeParticle.Stop();
    }

    private void RotateToPlayer()
    {
        // `stabbing` is reset on stab entry and set by animator event 8, so the boss tracks the
        // player during the wind-up and then locks its heading for the thrust.
        if (!stabbing)
        {
            Behaviour.Rotation = Quaternion.LookRotation(Behaviour.PlayerFlatDirection);
        }
    }

    private bool blocking;
    private bool stabbing;

    private void DoAStab()
    {
        // Runs when `BlockState` exits, so a finished block turns into a stab only if the stab
        // cooldown has run out and the player is within 4 units.
        if (stabTimer <= 0f && Behaviour.PlayerDistance < 4f)
        {
            Behaviour.SetState(StabState, 0);
        }
    }

    private void Explode()
    {
        // Hides the intact model; the separate body-part meshes enabled below take its place.
        for (var i = 0; i < MeshesToDisable.Length; i++)
        {
            MeshesToDisable[i].enabled = false;
        }

        MasterManager.InputManager.Vibrate(MasterManager.InputManager.HIGH_LEVEL_VIBRATION.x, MasterManager.InputManager.HIGH_LEVEL_VIBRATION.y, 0.5f, 0.5f);
        MasterManager.Scene.Player.GameCamera.DoCriticalFX();

        // Drops the shadow 10 units below its place instead of disabling it.
        ShadowTrf.transform.position += Vector3.down * 10f;

        DeathCollider.enabled = false;

        PreExplosionEffect.Stop();
        HeartAnim.Stop();

        ExplosionAO.Play(transform.position);
        // Stops the looping charge sound that `ChargeExplosion` started under the same source ID
        // 777777.
        MultiAudioManager.StopAudioSource(777777);
        EnergyChargeParticle.Stop();
        EnergyChargeParticle.Clear();

        Behaviour.RemoveEnemyFromChasingPlayerCounter();

        
        // The voice ID 1000 + `EnemyID` is the same one the attack sounds use, and the random 0 to
        // 0.25 value varies each death.
        DeathAO.PlayWithDifferentPitch(1000 + Behaviour.EnemyID, transform.position, Behaviour.VoicePitchMultiplier, UnityEngine.Random.Range(0f, 0.25f));

        for (var i = 0; i < bodyParts.Length; i++)
        {
            var bodyPart = bodyParts[i];
            bodyPart.rb.isKinematic = false;
            bodyPart.mesh.enabled = true;
            // Re-parenting to the boss's own parent detaches each part from the boss hierarchy, so
            // the parts fly freely and can be cleaned up on their own.
            bodyPart.trf.parent = transform.parent;
            bodyPart.col.enabled = true;

            // Pushes each part outward along its own `forceTrf.forward` with a magnitude of 4000.
            bodyPart.rb.AddForce(bodyPart.forceTrf.forward * 4000f);

            var torque = new Vector3();
            // This is the int overload of `Random.Range`, whose upper bound is exclusive, so each
            // torque axis is a whole number from -200 to 199.
            torque.x = UnityEngine.Random.Range(-200, 200);
            torque.y = UnityEngine.Random.Range(-200, 200);
            torque.z = UnityEngine.Random.Range(-200, 200);
            bodyPart.rb.AddTorque(torque);

            // The room destroys these parts later, since they no longer sit under the boss object.
            Behaviour.Room.EntitiesToClean.Add(bodyPart.trf.gameObject);
        }

        ExplosionGlowAnim.Play();
    }

    private void ChargeExplosion()
    {
        // ID 777777 lets `Explode` stop this exact audio source.
        ChargingAO.Play(777777, transform.position);

        PreExplosionEffect.Play();
    }

    private void CounterAttack()
    {
        // Turns a block into a stab only while the block flag is up and the player is within 4
        // units.
        if (blocking && Behaviour.PlayerDistance < 4f)
        {
            Behaviour.SetState(StabState, 0);
        }
    }

    private void DisableBodyParts()
    {
        // Subscribed to `OnCompleteDeathDissolve`, so the thrown parts are frozen and hidden once
        // the dissolve ends, 8 seconds after death by the delay set in `Init`.
        for (var i = 0; i < bodyParts.Length; i++)
        {
            var bodyPart = bodyParts[i];
            bodyPart.rb.isKinematic = true;
            bodyPart.mesh.enabled = false;
            bodyPart.col.enabled = false;
        }
    }

    private void OnDeath()
    {
        ChargeEffectOFF();

        // Enabled for the death sequence and disabled again in `Explode`.
        DeathCollider.enabled = true;

        MasterManager.Scene.Player.SetFear(-51, true);
        MasterManager.Scene.Player.GameCamera.DoCriticalFX();

        MasterManager.Scene.StopGeneralAmbient();

        // Slot 0 of the room's `ExtraObjects` is the boss end point and slot 1 is the player's.
        // The `as` cast yields null for a non-`Transform` entry, and the `.position` read below
        // then throws.
        var endPoint = MasterManager.Scene.CurrentRoom.ExtraObjects[0] as Transform;
        var playerEndPoint = MasterManager.Scene.CurrentRoom.ExtraObjects[1] as Transform;

        transform.position = endPoint.position;
        transform.rotation = endPoint.rotation;

        MasterManager.Scene.Player.Teleport(playerEndPoint);

        FollowPtn.MoveToPoint();
        MasterManager.Scene.SetPuzzleProgress();
        MasterManager.Scene.BossKilled = true;
        MasterManager.Scene.BossFight = false;

        // A new listener is added on each call; when the cutscene ends it launches room event 0.
        Cutscene.OnEnd.AddListener(() => {
            MasterManager.Scene.CurrentRoom.LaunchRoomEvent(0);
        });

        Cutscene.StartCinematic();
    }

    public void OnCutsceneEnd()
    {
    }

    private void Init()
    {
        // The scene counts a boss fight as active from `Awake` until `OnDeath` clears it.
        MasterManager.Scene.BossFight = true;

        EnergySlashProjectile.Deactivate();

        // Animator event IDs 3 to 10 are bound here, so the animation clips must raise these exact
        // numbers for the slash, charge, block, stab and explosion timing to work.
        Behaviour.RegisterAnimatorEvent(3, () => { SpawnEnergySlash(); });
        Behaviour.RegisterAnimatorEvent(4, () => { ChargeEffectON(); });
        Behaviour.RegisterAnimatorEvent(5, () => { ChargeEffectOFF(); });

        // Blocking lasts from event 6 to event 7; `Update` also clears it if layer 1 leaves
        // `BlockState` without raising event 7.
        Behaviour.RegisterAnimatorEvent(6, () => { blocking = true; });
        Behaviour.RegisterAnimatorEvent(7, () => { blocking = false; });
        Behaviour.RegisterAnimatorEvent(8, () => { stabbing = true; });

        Behaviour.RegisterAnimatorEvent(9, () => { ChargeExplosion(); });
        Behaviour.RegisterAnimatorEvent(10, () => { Explode(); });

        Behaviour.OnCompleteDeathDissolve += DisableBodyParts;

        Behaviour.DeathDissolveDelay = 8f;
        // Tackles are ignored for this enemy.
        Behaviour.IgnoreTackle = true;

        //IdleState
        IdleState.OnEnter += IdleStateEnter;
        IdleState.OnExit += IdleStateExit;

        Behaviour.OnPlayerSpotted += PlayerSpotted;
        // Three separate reset handlers together clear sight, leave the chasing counter and hide
        // the boss health bar.
        Behaviour.OnEnemyReset += () => {
            playerOnSight = false;
        };

        Behaviour.OnEnemyLoad += LoadEnemy;
        Behaviour.OnEnemyReset += () => {
            Behaviour.RemoveEnemyFromChasingPlayerCounter();
        };

        Behaviour.OnEnemyReset += () =>
        {
            MasterManager.Scene.Player.ToggleBossHealth(false);
        };

        Behaviour.OnEnemyDeath += OnDeath;
        Behaviour.OnEnemyHit += PlayArmorSound;
        Behaviour.OnHealthChanged += UpdateHealth;
        Behaviour.OnFearEnhanced += FearStyle;

        //StunState
        StunState.OnEnter += () => { Behaviour.SetNextState(IdleState); };
        // A stun cancels any block in progress.
        StunState.OnEnter += () => { blocking = false; };

        StunState.OnEnter += ChargeEffectOFF;

        //StabState
        StabState.OnEnter += () => { Behaviour.SetNextState(IdleState); };
        StabState.OnEnter += () => { TauntAO.Play(transform.position); };
        // Faster turning during the stab, restored to 1 on exit.
        StabState.OnEnter += () => { Behaviour.RotationSpeedMultiplier = 2.5f; };

        StabState.OnExit += () => { stabTimer = UnityEngine.Random.Range(stabTime.x, stabTime.y); };
        StabState.OnExit += () => { Behaviour.RotationSpeedMultiplier = 1f; };

        // The stab, energy slash and charge all make the boss unstunnable, and each restores
        // stunnability on exit.
        StabState.OnEnter += () => { Behaviour.CanBeStunned = false; };
        StabState.OnExit += () => { Behaviour.CanBeStunned = true; };

        StabState.OnExit += () =>
        {
            // Ending an attack rolls a new melee cooldown and frees the room's attacker slot, -1
            // meaning nobody is attacking.
            attackIntervalTimer = GetRandomAttackIntervalTime();
            Behaviour.Room.CurrentAttackingEnemyID = -1;
        };

        StabState.OnStay += RotateToPlayer;
        // Resets the lock so that `RotateToPlayer`, run every frame through `OnStay`, tracks the
        // player until animator event 8 fires.
        StabState.OnEnter += () => { stabbing = false; };


        //AttackState
        NormalAttackState.OnEnter += () => { Behaviour.SetNextState(IdleState); };
        NormalAttackState.OnEnter += () => { AttackAO.PlayWithDifferentPitch(1000 + Behaviour.EnemyID, transform.position, Behaviour.VoicePitchMultiplier); };


        NormalAttackState.OnExit += () =>
        {
            attackIntervalTimer = GetRandomAttackIntervalTime();
            Behaviour.Room.CurrentAttackingEnemyID = -1;
        };

        NormalAttackState.OnExit += ChargeSword;

        //DoubleAttackState
        DoubleAttackState.OnEnter += () => { Behaviour.SetNextState(IdleState); };
        DoubleAttackState.OnEnter += () => { AttackAO.PlayWithDifferentPitch(1000 + Behaviour.EnemyID, transform.position, Behaviour.VoicePitchMultiplier); };

        DoubleAttackState.OnExit += () =>
        {
            attackIntervalTimer = GetRandomAttackIntervalTime();
            Behaviour.Room.CurrentAttackingEnemyID = -1;
        };

        DoubleAttackState.OnExit += ChargeSword;

        

        //EnergySlashState
        EnergySlashState.OnEnter += () => { Behaviour.SetNextState(IdleState); };
        EnergySlashState.OnEnter += () => { AttackAO.PlayWithDifferentPitch(1000 + Behaviour.EnemyID, transform.position, Behaviour.VoicePitchMultiplier); };

        EnergySlashState.OnExit += () =>
        {
            attackIntervalTimer = GetRandomAttackIntervalTime();
            Behaviour.Room.CurrentAttackingEnemyID = -1;
        };

        EnergySlashState.OnEnter += () => { Behaviour.RotationSpeedMultiplier = 2.5f; };

        EnergySlashState.OnExit += () =>
        {
            // Rolls the next ranged attack 8 to 12 seconds out.
            rangeAttackTimer = UnityEngine.Random.Range(rangeAttackTime.x, rangeAttackTime.y);
        };

        EnergySlashState.OnExit += () => { Behaviour.RotationSpeedMultiplier = 1f; };
        EnergySlashState.OnEnter += () => { Behaviour.CanBeStunned = false; };
        EnergySlashState.OnExit += () => { Behaviour.CanBeStunned = true; };
        EnergySlashState.OnExit += () =>
        {
            // Fades out the audio source with ID 3699 over 0.25 seconds when the slash ends.
            MultiAudioManager.FadeOutAudioSource(3699, 0.25f);
        };

        //ChargingState
        ChargingState.OnEnter += () => { Behaviour.SetNextState(IdleState); };
        ChargingState.OnEnter += () => { Behaviour.CanBeStunned = false; };
        ChargingState.OnExit += () => { Behaviour.CanBeStunned = true; };


        //BlockState
        BlockState.OnEnter += () => { Behaviour.SetNextState(IdleState); };
        // The new block cooldown is rolled on exit, so a block cannot start again until the 3 to 5
        // seconds have passed.
        BlockState.OnExit += () => { blockTimer = UnityEngine.Random.Range(blockTime.x, blockTime.y); };

        BlockState.OnEnter += () => { TauntAO.Play(transform.position); };
        BlockState.OnExit += () => { blocking = false; };
        // Handlers run in subscription order, so `blocking` is already false when `DoAStab`
        // checks.
        BlockState.OnExit += DoAStab;

        

        DeathState.OnEnter += () => { MasterManager.Scene.Player.ToggleBossHealth(false); };

        ((EnemyMeleeAttackState)NormalAttackState).OnHit += VibrateOnAttackHit;
        ((EnemyMeleeAttackState)DoubleAttackState).OnHit += VibrateOnAttackHit;
        ((EnemyMeleeAttackState)EnergySlashState).OnHit += VibrateOnAttackHitStrong;

        ((EnemyMeleeAttackState)StabState).OnHit += VibrateOnAttackHit;

        // `BlockState` runs on animator layer 1 alongside the base-layer states, as in
        // `SetState(BlockState, 1)`; this sets layer 1's empty-state blend time and layer index.
        Behaviour.EmptyStateTransitionLength[1] = 0.05f;
        Behaviour.EmptyStateAnimationLayer[1] = 1;

        // A stun or death stops layer 1, which ends any block animation.
        StunState.StopLayer[1] = true;
        DeathState.StopLayer[1] = true;
    }


    private void VibrateOnAttackHit()
    {
        MasterManager.InputManager.Vibrate(MasterManager.InputManager.MID_LEVEL_VIBRATION.x, MasterManager.InputManager.MID_LEVEL_VIBRATION.y, 0.2f, 0.2f);
    }

    private void VibrateOnAttackHitStrong()
    {
        MasterManager.InputManager.Vibrate(MasterManager.InputManager.HIGH_LEVEL_VIBRATION.x, MasterManager.InputManager.HIGH_LEVEL_VIBRATION.y, 0.2f, 0.2f);
    }

    private void PlayArmorSound()
    {
        // Sparks means the hit landed, since `Update` sets Parry whenever damage is blocked, so
        // the armor sound plays only on hits that counted.
        if (Behaviour.HitFX == EnemyBehaviour.HitEffect.Sparks)
        {
            ArmorAO.Play(transform.position);
        }
    }

    private int attacks;

    private bool swordCharged;
    private bool chargeSword;

    private void Update()
    {
        // `Update` does nothing once either side is dead; `FixedUpdate` checks only the boss.
        if (Behaviour.IsDead || MasterManager.Scene.Player.isDead)
        {
            return;
        }

        // Asks `Behaviour` to spot the player only once per sighting, and not while
        // `IgnorePlayerTimer` is still running.
        if (!playerOnSight && Behaviour.PlayerOnSight && Behaviour.IgnorePlayerTimer <= 0f)
        {
            Behaviour.SpotPlayer();
        }

        if (Behaviour.CheckState(WanderState) && playerOnSight)
        {
            Behaviour.SetState(ChaseState);
        }

        // Covers a block that ended without animator event 7, such as one cut off by a stun.
        if (!Behaviour.CheckState(BlockState, 1) && blocking)
        {
            blocking = false;
        }

        // The charged slash fires only from the chase, wander or idle states and never during a
        // block, so it does not interrupt other actions.
        if (swordCharged && Behaviour.PlayerDistance >= 2f && !Behaviour.CheckState(BlockState, 1))
        {
            if (Behaviour.CheckState(ChaseState) || Behaviour.CheckState(WanderState) || Behaviour.CheckState(IdleState))
            {
                Behaviour.SetState(EnergySlashState);
            }
        }

        if (chargeSword && !Behaviour.CheckState(BlockState, 1))
        {
            if (Behaviour.CheckState(ChaseState) || Behaviour.CheckState(WanderState) || Behaviour.CheckState(IdleState))
            {
                Behaviour.SetState(ChargingState);
                attacks = 0;
                chargeSword = false;
            }
        }

        Behaviour.DamageMultiplier = swordCharged ? 1.5f : 1f;

        // Hits count only when the heading from boss to player along `transform.forward` is above
        // -0.1 and the boss is not blocking. Otherwise hits deal 0, show parry effects and skip
        // the flinch sound, and during `ChargingState` they deal half.
        var canTakeDamage = MathTools.HeadingValue(transform.position, Behaviour.PlayerPosition, transform.forward) > -0.1f && !blocking;

        Behaviour.HitMultiplier = !canTakeDamage ? 0f : Behaviour.CheckState(ChargingState) ? 0.5f : 1f;
        Behaviour.HitFX = !canTakeDamage ? EnemyBehaviour.HitEffect.Parry : EnemyBehaviour.HitEffect.Sparks;
        Behaviour.IgnoreFlinchSound = !canTakeDamage;

        // Not nerfed gives 0.25 seconds; nerfed and aimed also gives 0.25; nerfed and not aimed
        // gives 1.25.
        var minAttackTimeBetweenAttacks = Behaviour.Nerfed ? 0.25f + (!Behaviour.Aimed ? 1f : 0f) : 0.25f;

        // While the player is in a scripted animation or the boss waits its turn, the cooldown is
        // held at least at that floor, so no melee fires the instant the wait ends.
        if (MasterManager.Scene.Player.DoingScriptedAnimation || Behaviour.WaitingForTurn)
        {
            if (attackIntervalTimer < minAttackTimeBetweenAttacks)
            {
                attackIntervalTimer = minAttackTimeBetweenAttacks;
            }
        }

        // The block runs on layer 1 and is only started from the chase, wander or idle states.
        if (blockTimer <= 0f && !Behaviour.CheckState(BlockState, 1))
        {
            if (Behaviour.CheckState(ChaseState) || Behaviour.CheckState(WanderState) || Behaviour.CheckState(IdleState))
            {
                Behaviour.SetState(BlockState, 1);
            }
        }

        if (!Behaviour.CheckState(BlockState, 1) && rangeAttackTimer <= 0f)
        {
            if (Behaviour.CheckState(ChaseState) || Behaviour.CheckState(WanderState) || Behaviour.CheckState(IdleState))
            {
                if (!MasterManager.Scene.Player.DoingScriptedAnimation && !MasterManager.Scene.Player.DoingAction)
                {
                    // When the room makes enemies take turns and this one is not up, the ranged
                    // attack waits for a later frame; otherwise the boss claims the attacker slot.
                    if (Behaviour.WaitForAttackTurn && Behaviour.WaitingForTurn)
                    {
                        // do nothing
                    }
                    else
                    {
                        Behaviour.Room.CurrentAttackingEnemyID = Behaviour.EnemyID;
                        Behaviour.SetState(EnergySlashState);
                    }
                }
            }
        }

        // Melee needs the chase state on the base layer, no block running or due (`blockTimer`
        // above 0), an expired cooldown, the player within 1.8 units and no scripted player
        // animation.
        if (!Behaviour.CheckState(BlockState, 1) && Behaviour.CheckState(ChaseState) && !Behaviour.CheckState(NormalAttackState)
            && !Behaviour.CheckState(DoubleAttackState) && !Behaviour.CheckState(StabState) && blockTimer > 0
            && attackIntervalTimer <= 0f && Behaviour.PlayerDistance < 1.8f && !MasterManager.Scene.Player.DoingScriptedAnimation)
        {
            if (Behaviour.WaitForAttackTurn && Behaviour.WaitingForTurn)
            {
                // do nothing
            }
            else
            {
                Behaviour.Room.CurrentAttackingEnemyID = Behaviour.EnemyID;

                // The 0.7 chance picks `NormalAttackState`; otherwise the boss plays
                // `DoubleAttackState`.
                if (MathTools.RandomChance(0.7f))
                {
                    Behaviour.SetState(NormalAttackState);
                }
                else
                {
                    Behaviour.SetState(DoubleAttackState);
                }
            }
        }

        // `&&` binds tighter than `||`, so the condition reads as (player seen and within 1.4
        // units) or wandering. The speed eases to 0.5 while wandering, to 0.4 up close, and back
        // to 1 otherwise.
        if (Behaviour.PlayerOnSight && Behaviour.PlayerDistance < 1.4f || Behaviour.CheckState(WanderState))
        {
            MathTools.ExponentialLerp(ref Behaviour.MovementSpeedMultiplier, Behaviour.CheckState(WanderState) ? 0.5f : 0.4f, 10f);
        }
        else
        {
            MathTools.ExponentialLerp(ref Behaviour.MovementSpeedMultiplier, 1f, 10f);
        }
    }

    private void PlayerSpotted()
    {
        // Keeps the boss from being added to the chasing counter more than once per sighting.
        if (playerOnSight)
        {
            return;
        }

        if (Behaviour.CheckState(IdleState) || Behaviour.CheckState(WanderState))
        {
            Behaviour.SetState(ChaseState);
        }

        playerOnSight = true;
        Behaviour.AddEnemyToChasingPlayerCounter();
    }

    private float GetRandomAttackIntervalTime()
    {
        // With the default (1, 3), nerfed and not aimed gives 4 to 6 seconds, and nerfed and aimed
        // gives 1.5 to 3.5 seconds.
        return UnityEngine.Random.Range(
            Behaviour.Nerfed ? AttackIntervalTime.x + (!Behaviour.Aimed ? 3f : 0.5f) : AttackIntervalTime.x,
            Behaviour.Nerfed ? AttackIntervalTime.y + (!Behaviour.Aimed ? 3f : 0.5f) : AttackIntervalTime.y);
    }

    private void SetIdleToWanderDelayTimer()
    {
        // With the player on sight, idle lasts 0.1 seconds before chasing; without the player, 0.5
        // seconds before wandering.
        idleToWanderDelayTimer = playerOnSight ? idleToChaseDelayTime : idleToWanderDelayTime;
    }

    private void IdleStateEnter()
    {
        // Arms the one-shot move out of idle that `FixedUpdate` performs when the delay runs out.
        changeToWander = true;
        SetIdleToWanderDelayTimer();
    }


    private void IdleStateExit()
    {
        // Disarms the move so that leaving idle early, for example by spotting the player, does
        // not trigger a later switch.
        changeToWander = false;
        idleToWanderDelayTimer = 0f;
    }

    private void FixedUpdate()
    {
        if (Behaviour.IsDead)
        {
            return;
        }

        // Inside `FixedUpdate`, Unity's `Time.deltaTime` returns the fixed step, so each timer
        // falls by that step and is clamped to 0 once spent.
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
            // The idle delay pauses while `IgnorePlayerTimer` is running.
            if (Behaviour.IgnorePlayerTimer <= 0f)
            {
                idleToWanderDelayTimer -= Time.deltaTime;
            }
        }
        else
        {
            // Fires once per idle entry: if the boss is still idle it goes to chase when the
            // player is seen and to wander otherwise, and the flag is cleared either way.
            if (changeToWander)
            {
                if (Behaviour.CheckState(IdleState))
                {
                    Behaviour.SetState(playerOnSight ? ChaseState : WanderState);
                }
                changeToWander = false;
            }

            idleToWanderDelayTimer = 0f;
        }

        if (blockTimer > 0)
        {
            blockTimer -= Time.deltaTime;
        }
        else
        {
            blockTimer = 0f;
        }

        if (stabTimer > 0)
        {
            stabTimer -= Time.deltaTime;
        }
        else
        {
            stabTimer = 0f;
        }

        if (rangeAttackTimer > 0)
        {
            rangeAttackTimer -= Time.deltaTime;
        }
        else
        {
            rangeAttackTimer = 0f;
        }
    }
}
