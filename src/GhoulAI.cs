/*
 * Drives one melee enemy on top of a shared EnemyBehaviour state machine. Awake hands it the nine
 * states, and Init wires lambdas to state enter/exit and behaviour events, so attacks, stuns and
 * taunts all queue a return to idle. Update decides each frame whether to register the player,
 * start a normal or double attack, or taunt, and eases the movement speed. FixedUpdate counts down
 * the attack-interval, idle-delay and taunt timers that Update and the callbacks read. The
 * forceDoubleAttack and playerOnSight flags are shared by these paths and cleared by OnEnemyReset.
 */
using UnityEngine;
using UnityEngine.Events;
using MireZo;

public class GhoulAI : MonoBehaviour
{
    private const int PREPARE_NO_INTERVAL = 3;
    private const int RUN_STATE_LAYER = 0;
    /// <summary>
    /// Attacks and flinches share animator layer 1, so the flinch-layer settings in Init also
    /// govern the layer that moving attacks play on.
    /// </summary>
    private const int ATTACK_STATE_LAYER = 1;
    private const int FLINCH_STATE_LAYER = 1;

    public EnemyBehaviour Behaviour;
    [Space]
    public EnemyState IdleState;
    public EnemyState WanderState;
    public EnemyState ChaseState;
    public EnemyState FlinchState;
    public EnemyState StunState;
    public EnemyState DeathState;
    public EnemyState NormalAttackState;
    public EnemyState DoubleAttackState;
    public EnemyState TauntState;
    /// <summary>
    /// Seconds between attacks as (min, max); GetRandomAttackIntervalTime widens both ends when
    /// nerfed.
    /// </summary>
    public Vector2 AttackIntervalTime = new Vector2(1f, 3f);
    private float attackIntervalTimer;
    private float idleToWanderDelayTimer;
    private float idleToWanderDelayTime = 0.5f;
    private float idleToChaseDelayTime = 0.1f;
    private bool changeToWander;
    /// <summary>
    /// Seconds (min, max) until the next taunt, rolled at spawn and again whenever a taunt ends.
    /// </summary>
    private Vector2 tauntTime = new Vector2(3f, 8f);
    private float tauntTimer;
    private bool forceDoubleAttack;
    /// <summary>
    /// Whether this ghoul has already registered the player, as opposed to Behaviour.PlayerOnSight,
    /// which Update reads as the current sight check.
    /// </summary>
    private bool playerOnSight;
    public AudioObject DeathAO, HurtAO, TauntAO;
    [Space]
    [Header("FEAR STYLE")]
    public Material FearMat;

    private void Awake()
    {
        Behaviour.DefineStates(IdleState, WanderState, ChaseState, NormalAttackState, DoubleAttackState, FlinchState, StunState, DeathState, TauntState);
        // Seeds the countdown so the first taunt comes between 3 and 8 seconds after spawn.
        tauntTimer = Random.Range(tauntTime.x, tauntTime.y);
        Behaviour.FlinchAO = HurtAO;
        Init();
    }

    private void Init()
    {
        // Setting the flag opens the second clause of the attack check in Update, which ignores
        // the attack interval and taunt timer; the flag is rerolled once an attack actually
        // starts.
        Behaviour.RegisterAnimatorEvent(PREPARE_NO_INTERVAL, () => { forceDoubleAttack = true; });

        IdleState.OnEnter += IdleStateEnter;
        IdleState.OnExit += IdleStateExit;

        Behaviour.OnPlayerSpotted += PlayerSpotted;

        // A hit pushes the taunt countdown to at least 3 s, e.g. 0.5 s left becomes 3 s; StopTaunt
        // then cancels a taunt already playing.
        Behaviour.OnEnemyHit += () => { if (tauntTimer < 3f) { tauntTimer = 3f; } };
        Behaviour.OnEnemyHit += StopTaunt;

        Behaviour.OnEnemyReset += () => forceDoubleAttack = false;
        Behaviour.OnEnemyReset += () => playerOnSight = false;
        // Reset undoes the counter added in PlayerSpotted, and clearing playerOnSight lets
        // PlayerSpotted run again later.
        Behaviour.OnEnemyReset += () => Behaviour.RemoveEnemyFromChasingPlayerCounter();

        Behaviour.OnFearEnhanced += () => Behaviour.Visuals[0].sharedMaterial = FearMat;

        // Each of these states queues IdleState as its follow-up, so afterwards the ghoul passes
        // through IdleStateEnter and its delay timer again.
        StunState.OnEnter += () => Behaviour.SetNextState(IdleState);
        StunState.OnEnter += () => forceDoubleAttack = false;
        TauntState.OnEnter += () => Behaviour.SetNextState(IdleState);
        TauntState.OnEnter += () => TauntAO.PlayWithDifferentPitch(1000 + Behaviour.EnemyID, transform.position, Behaviour.VoicePitchMultiplier);
        TauntState.OnExit += () => tauntTimer = Random.Range(tauntTime.x, tauntTime.y);
        NormalAttackState.OnEnter += () => Behaviour.SetNextState(IdleState);
        NormalAttackState.OnEnter += () => forceDoubleAttack = false;
        DoubleAttackState.OnEnter += () => Behaviour.SetNextState(IdleState);
        DoubleAttackState.OnEnter += () => forceDoubleAttack = false;
        // Leaving an attack starts a fresh cooldown and frees the room's attack slot, which Update
        // claims with this enemy's ID.
        NormalAttackState.OnExit += () => { attackIntervalTimer = GetRandomAttackIntervalTime(); Behaviour.Room.CurrentAttackingEnemyID = -1; };
        DoubleAttackState.OnExit += () => { attackIntervalTimer = GetRandomAttackIntervalTime(); Behaviour.Room.CurrentAttackingEnemyID = -1; };
        (NormalAttackState as EnemyMeleeAttackState).OnHit += VibrateOnAttackHit;
        (DoubleAttackState as EnemyMeleeAttackState).OnHit += VibrateOnAttackHit;


        // Gives layer 1 a 0.2 s fade into its empty state; stun and death stop that layer so an
        // attack or flinch overlay does not keep playing.
        Behaviour.EmptyStateTransitionLength[FLINCH_STATE_LAYER] = 0.2f;
        Behaviour.EmptyStateAnimationLayer[FLINCH_STATE_LAYER] = FLINCH_STATE_LAYER;
        StunState.StopLayer[FLINCH_STATE_LAYER] = true;
        DeathState.StopLayer[FLINCH_STATE_LAYER] = true;
        DeathState.OnEnter += () => Behaviour.RemoveEnemyFromChasingPlayerCounter();
        DeathState.OnEnter += () => DeathAO.PlayWithDifferentPitch(1000 + Behaviour.EnemyID, transform.position, Behaviour.VoicePitchMultiplier, Random.Range(0f, 0.25f));
    }

    private void VibrateOnAttackHit()
    {
        MasterManager.InputManager.Vibrate(MasterManager.InputManager.MID_LEVEL_VIBRATION.x, MasterManager.InputManager.MID_LEVEL_VIBRATION.y, 0.2f, 0.2f, true);
    }

    private void StopTaunt()
    {
        if (Behaviour.IsDead || !Behaviour.CheckState(TauntState, RUN_STATE_LAYER)) { return; }
        if (Behaviour.IsDead || !Behaviour.CheckState(TauntState, RUN_STATE_LAYER)) { return; }
        // A hit during a taunt within 2 units becomes an immediate double-attack counter on the
        // run layer; from farther away the taunt just ends in idle.
        if (Behaviour.PlayerDistance < 2f) { Behaviour.SetState(DoubleAttackState, RUN_STATE_LAYER, 0); forceDoubleAttack = false; }
        else { Behaviour.SetState(IdleState); }
    }

    private void Update()
    {
        if (Behaviour.IsDead || MasterManager.Scene.Player.isDead) { return; }

        // Runs only while the player is not yet registered, since PlayerSpotted sets
        // playerOnSight, and is held off while IgnorePlayerTimer is positive.
        if (!playerOnSight && Behaviour.PlayerOnSight && Behaviour.IgnorePlayerTimer <= 0) { Behaviour.SpotPlayer(); }

        if (Behaviour.CheckState(WanderState, RUN_STATE_LAYER) && playerOnSight)
        {
            Behaviour.SetState(ChaseState);
        }

        // 1.25 s when nerfed and not aimed, otherwise 0.25 s; while the player is in a scripted
        // animation or this enemy waits its turn, the cooldown is held at least this high.
        float attackTime = Behaviour.Nerfed ? 0.25f + (!Behaviour.Aimed ? 1f : 0) : 0.25f;
        if(MasterManager.Scene.Player.DoingScriptedAnimation || Behaviour.WaitingForTurn)
        {
            if (attackIntervalTimer < attackTime) { attackIntervalTimer = attackTime; }
        }

        // Two ways in: chasing with no attack playing, taunt not yet due and cooldown elapsed; or
        // forceDoubleAttack set while chasing with no attack playing, whatever the timers.
        if ((Behaviour.CheckState(ChaseState, RUN_STATE_LAYER) &&
            !Behaviour.CheckState(DoubleAttackState, ATTACK_STATE_LAYER) &&
            !Behaviour.CheckState(NormalAttackState, ATTACK_STATE_LAYER) &&
            tauntTimer > 0f && attackIntervalTimer <= 0) ||
            (forceDoubleAttack && Behaviour.CheckState(ChaseState, RUN_STATE_LAYER) &&
            !Behaviour.CheckState(DoubleAttackState, ATTACK_STATE_LAYER) &&
            !Behaviour.CheckState(NormalAttackState, ATTACK_STATE_LAYER)))
        {
            // Also needs the player within 1.72 units, not in a scripted animation, and this enemy
            // either not using turn order or not currently waiting.
            if (Behaviour.PlayerDistance < 1.72f && !MasterManager.Scene.Player.DoingScriptedAnimation && (!Behaviour.WaitForAttackTurn || !Behaviour.WaitingForTurn))
            {
                Behaviour.Room.CurrentAttackingEnemyID = Behaviour.EnemyID;
                // Rolls a 35% chance of a double attack, never taken when Behaviour.firstEnemy is
                // set.
                forceDoubleAttack = MathTools.RandomChance(0.35f);
                if (Behaviour.firstEnemy) { forceDoubleAttack = false; }
                if (!forceDoubleAttack)
                { 
                    // If the ghoul or player is moving and the player is not aiming, the attack
                    // plays on layer 1 over the running state; otherwise it replaces the run-layer
                    // state.
                    if ((Behaviour.MovingToDestination && !MasterManager.Scene.Player.Aiming) || (MasterManager.Scene.Player.IsMoving && !MasterManager.Scene.Player.Aiming)) { Behaviour.SetState(NormalAttackState, ATTACK_STATE_LAYER); }
                    else { Behaviour.SetState(NormalAttackState, RUN_STATE_LAYER, 0); }
                }
                else
                {
                    if ((Behaviour.MovingToDestination && !MasterManager.Scene.Player.Aiming) || (MasterManager.Scene.Player.IsMoving && !MasterManager.Scene.Player.Aiming)) { Behaviour.SetState(DoubleAttackState, ATTACK_STATE_LAYER); }
                    else { Behaviour.SetState(DoubleAttackState, RUN_STATE_LAYER, 0); }
                    forceDoubleAttack = false;
                }
            }
        }
        else if (tauntTimer <= 0f) 
        { 
            // A due taunt starts only from chase, wander or idle, so it never interrupts an
            // attack, flinch or stun.
            if (Behaviour.CheckState(ChaseState, RUN_STATE_LAYER) || Behaviour.CheckState(WanderState, RUN_STATE_LAYER) || Behaviour.CheckState(IdleState, RUN_STATE_LAYER))
            {
                Behaviour.SetState(TauntState);
            }
        }

        // Slows to 0.4 with the player in sight within 1.4 units, or to 0.5 while wandering, which
        // wins when both hold; otherwise eases back to full speed.
        if ((Behaviour.PlayerOnSight && Behaviour.PlayerDistance < 1.4f) || Behaviour.CheckState(WanderState, RUN_STATE_LAYER))
        {
            MathTools.ExponentialLerp(ref Behaviour.MovementSpeedMultiplier, Behaviour.CheckState(WanderState, RUN_STATE_LAYER) ? 0.5f : 0.4f, 10f);
        }
        else
        {
            MathTools.ExponentialLerp(ref Behaviour.MovementSpeedMultiplier, 1f, 10f);
        }
    }

    private void PlayerSpotted()
    {
        // Keeps the chasing counter from being incremented twice for one sighting.
        if(playerOnSight) { return; }
        if (Behaviour.CheckState(IdleState, RUN_STATE_LAYER) || Behaviour.CheckState(WanderState, RUN_STATE_LAYER))
        {
            Behaviour.SetState(ChaseState);
        }
        playerOnSight = true;
        Behaviour.AddEnemyToChasingPlayerCounter();
    }

    private float GetRandomAttackIntervalTime()
    {
        // With AttackIntervalTime (1, 3): nerfed and not aimed gives 4–6 s, nerfed and aimed
        // 1.5–3.5 s; firstEnemy adds 2 s after the roll.
        return Random.Range(Behaviour.Nerfed ? AttackIntervalTime.x + (!Behaviour.Aimed ? 3f : 0.5f) : AttackIntervalTime.x, 
                            Behaviour.Nerfed ? AttackIntervalTime.y + (!Behaviour.Aimed ? 3f : 0.5f) : AttackIntervalTime.y) + (Behaviour.firstEnemy ? 2f : 0);
    }

    private void SetIdleToWanderDelayTimer()
    {
        // Waits 0.5 s before idle turns into wander, but only 0.1 s before it turns into chase
        // once the player is known.
        idleToWanderDelayTimer = !playerOnSight ? idleToWanderDelayTime : idleToChaseDelayTime;
    }

    private void IdleStateEnter()
    {
        changeToWander = true;
        SetIdleToWanderDelayTimer();
    }

    private void IdleStateExit()
    {
        changeToWander = false;
        idleToWanderDelayTimer = 0.0f;
    }

    private void FixedUpdate()
    {
        if (Behaviour.IsDead) { return; }

        // Expired timers are clamped to zero so the checks in Update see exactly zero rather than
        // a negative value.
        if (attackIntervalTimer > 0f) { attackIntervalTimer -= Time.deltaTime; }
        else { attackIntervalTimer = 0f; }
        // The idle delay only runs down while IgnorePlayerTimer is not positive; once it expires,
        // a ghoul still idle switches a single time to chase or wander.
        if (idleToWanderDelayTimer > 0f) { if (Behaviour.IgnorePlayerTimer <= 0) { idleToWanderDelayTimer -= Time.deltaTime; } }
        else 
        {
            if (changeToWander)
            {
                if (Behaviour.CheckState(IdleState, RUN_STATE_LAYER)) { Behaviour.SetState(playerOnSight ? ChaseState : WanderState); }
                changeToWander = false;
            }
            idleToWanderDelayTimer = 0f;
        }

        // Reaching zero makes the taunt due in Update, and the value stays at zero until
        // TauntState exits and rerolls it.
        if (tauntTimer > 0f) { tauntTimer -= Time.deltaTime; }
        else { tauntTimer = 0; }
    }
}
