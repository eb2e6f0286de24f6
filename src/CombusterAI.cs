/*
 * Controls a self-destructing enemy by wiring state events on EnemyBehaviour to glow, sound and
 * explosion handlers. Update spots the player, moves Wander to Chase, and after a close-range
 * delay enters Charging. Charging ramps the glow, and animator event 0 then calls KillEnemy.
 * Entering DeathState runs Explosion, which deals damage and vibration by distance and flings the
 * body parts. Every glow tween shares one DOTween id, so starting a new glow phase or resetting
 * kills the one before it.
 */
using UnityEngine;
using MireZo;
using DG.Tweening;
using System;

public class CombusterAI : MonoBehaviour
{
    /// <summary>
    /// The shader property IDs are looked up once and written through glowPropertyBlock.
    /// </summary>
    readonly int glowMatPropertyID = Shader.PropertyToID("_Intensity");
    readonly int detailMatPropertyID = Shader.PropertyToID("_DetailIntensity");

    public EnemyBehaviour Behaviour;
    [Space]
    public EnemyState IdleState;
    public EnemyState WanderState;
    public EnemyState ChaseState;
    public EnemyState FlinchState;
    public EnemyState StunState;
    public EnemyState DeathState;
    public EnemyState ChargingState;

    [System.Serializable]
    public class BodyPart
    {
        public Rigidbody rb;
        public MeshRenderer mesh;
        public Transform trf;
        public MeshCollider col;
        public Transform forceTrf;
        public ShadowMeshController shadow;
    }

    [Space]
    public ParticleSystem ExplosionEffect;       
    public MeshRenderer BloodSplat;

    public Animation ExplosionAnim;

    public BodyPart[] bodyParts;

    MaterialPropertyBlock glowPropertyBlock;

    float glowIntensity;
    /// <summary>
    /// Set to the Behaviour object in Awake and used as the DOTween id for every glow tween, so any
    /// Kill(glowTweenID) stops the fade, the loop or the charge ramp, whichever is running.
    /// </summary>
    object glowTweenID;

    /// <summary>
    /// Per-enemy audio id: enemy 7 gets 1007, which is passed to the charging and explosion sounds.
    /// </summary>
    int aoID;

    float idleToWanderDelayTime = 0.25f;
    float idleToChaseDelayTime = 0.1f;

    float idleToWanderDelayTimer;
    bool changeToWander;

    bool playerOnSight;

    /// <summary>
    /// Ranges in metres compared against Behaviour.PlayerDistance in Explosion.
    /// </summary>
    float lethalExplosionRange = 2.5f;
    float nonLethalExplosionRange = 3f;
    float stunExplosionRange = 3.6f;

    int lethalDamage = 40;
    int nonLethalDamage = 33;

    /// <summary>
    /// Counted down in FixedUpdate; Chase cannot start charging until this reaches zero, 2 seconds
    /// after start.
    /// </summary>
    float canExplodeTimer = 2f;

    [Space]
    public MultiAudioSource BreathAS;
    public AudioObject ChargingAO;
    public AudioObject ExplosionAO;
    public AudioObject FlinchAO;

    #region FEAR STYLE

    [Space]
    [Header("FEAR STYLE")]
    public Material FearMat;
    public Material ExplosionFearMat;
    public Renderer ExplosionRenderer;
    public Light ExplosionLight;
    public Color ExplosionFearLightColor;

    public Animation AnimComponent;
    public AnimationClip FearExplosionAnim;

    #endregion

    private void Awake()
    {
        glowPropertyBlock = new MaterialPropertyBlock();

        glowTweenID = Behaviour;

        aoID = 1000 + Behaviour.EnemyID;

        Behaviour.DefineStates(new EnemyState[] { IdleState, WanderState, ChaseState, ChargingState, FlinchState, StunState, DeathState });

        Behaviour.FlinchAO = FlinchAO;

        Init();
    }

    void Init()
    {
        Behaviour.OnEnemyLoad += StartGlow;
        Behaviour.OnCompleteDeathDissolve += DisableBodyParts;
        Behaviour.OnStartDissolveAnimation += UpdateBodyPartShadows;

        // A stun immediately requests a move to Idle.
        StunState.OnEnter += () => Behaviour.SetNextState(IdleState);
        DeathState.OnEnter += () => DOTween.Kill(glowTweenID);
        DeathState.OnEnter += Explosion;
        DeathState.OnEnter += StopBreathSound;
        StunState.OnEnter += StopBreathSound;
        IdleState.OnEnter += IdleStateEnter;
        IdleState.OnExit += IdleStateExit;
        IdleState.OnEnter += PlayBreathSound;
        ChargingState.OnEnter += EndGlow;
        ChargingState.OnEnter += () => { Behaviour.IgnoreTackle = true; };
        ChargingState.OnExit += StartGlow;
        ChargingState.OnEnter += () => { ChargingAO.PlayWithDifferentPitch(aoID, transform.position, Behaviour.VoicePitchMultiplier); };
        ChargingState.OnEnter += StopBreathSound;
        ChargingState.OnEnter += () => { Behaviour.Health = 1; };

        Behaviour.OnPlayerSpotted += PlayerSpotted;
        // These reset handlers clear the local sight flag, return to Idle, restore the hit and
        // tackle flags, stop the glow tween and drop this enemy from the chasing counter.
        Behaviour.OnEnemyReset += () => playerOnSight = false;
        Behaviour.OnEnemyReset += ResetChargingState;
        Behaviour.OnEnemyReset += () => Behaviour.IgnoreHits = false;
        Behaviour.OnEnemyReset += () => Behaviour.IgnoreTackle = false;
        Behaviour.OnEnemyReset += () => DOTween.Kill(glowTweenID);

        Behaviour.OnFearEnhanced += SetFearStyle;

        DeathState.OnEnter += () => Behaviour.RemoveEnemyFromChasingPlayerCounter(true);
        Behaviour.OnEnemyReset += () => Behaviour.RemoveEnemyFromChasingPlayerCounter(true);

        // Animator event 0 ends charging by killing the enemy.
        Behaviour.RegisterAnimatorEvent(0, ExplosionChargingCompleted);

        canExplodeTimer = 2f; 
    }

    void SetFearStyle()
    {
        Behaviour.Visuals[0].sharedMaterial = FearMat;
        Behaviour.Visuals[1].sharedMaterial = FearMat;

        ExplosionRenderer.sharedMaterial = ExplosionFearMat;
        ExplosionLight.color = ExplosionFearLightColor;

        // The removed clip name must match the name the normal explosion clip was added under.
        AnimComponent.RemoveClip("Combuster Explosion Anim");
        AnimComponent.AddClip(FearExplosionAnim, "Combuster Explosion Fear Anim");
        AnimComponent.clip = FearExplosionAnim;

        BreathAS.PitchOverride = BreathAS.AudioObject.pitch * Behaviour.VoicePitchMultiplier;

        for (int i = 0; i < bodyParts.Length; i++)
        {
            bodyParts[i].mesh.sharedMaterial = FearMat;
        }
    }

    void PlayBreathSound()
    {
        if (!BreathAS.IsPlaying)
            BreathAS.Play();
    }

    void StopBreathSound()
    {
        if (BreathAS.IsPlaying)
            BreathAS.Stop();
    }

    void ResetChargingState()
    {
        Behaviour.SetState(IdleState);
    }

    void Explosion()
    {
        // At distance 3, which lies between 2.5 and 3.6, the player plays "Near Explosion" without
        // damage. At 2, damage is RoundToInt(40 × DamageMultiplier), so a multiplier of 1.5 gives
        // 60, and fear enhancement forces 55 whatever the multiplier is.
        if (Behaviour.PlayerDistance < stunExplosionRange && Behaviour.PlayerDistance > lethalExplosionRange)
            MasterManager.Scene.Player.PlayScriptedAnimation("Near Explosion", 1, .2f);

        if (Behaviour.PlayerDistance <= lethalExplosionRange)
        { 
            int damage = Mathf.RoundToInt(lethalDamage * Behaviour.DamageMultiplier);
            if (Behaviour.FearEnhanced)
                damage = 55;

            MasterManager.Scene.Player.TakeDamage(damage, Vector3.zero, true, 10, true, false, false);
        }

        // Vibration is high below 5.6, medium below 9.6, and absent beyond that.
        if (Behaviour.PlayerDistance < stunExplosionRange+2f)
        {
            MasterManager.InputManager.Vibrate(MasterManager.InputManager.HIGH_LEVEL_VIBRATION.x, MasterManager.InputManager.HIGH_LEVEL_VIBRATION.y, .4f, .4f);
        }
        else if (Behaviour.PlayerDistance < stunExplosionRange + 6f)
        {
            MasterManager.InputManager.Vibrate(MasterManager.InputManager.MID_LEVEL_VIBRATION.x, MasterManager.InputManager.MID_LEVEL_VIBRATION.y, .4f, .4f);
        }

        ExplosionVisuals();
    }

    void ExplosionVisuals()
    {
        DOTween.Kill(glowTweenID);
        ExplosionAO.Play(aoID, transform.position);

        // No tween is running after the Kill above, so UpdateGlow pushes the value of 9 directly.
        glowIntensity = 9f;
        glowPropertyBlock.SetFloat(detailMatPropertyID, 1f);
        UpdateGlow();

        ExplosionEffect.Play();
        ExplosionAnim.Play();

        Behaviour.Visuals[0].enabled = false;
        Behaviour.Visuals[1].enabled = true;

        BloodSplat.enabled = true;
        // Reparenting the splat and body parts to this object's parent stops them following this
        // transform, and registering them in EntitiesToClean hands them to the room.
        BloodSplat.transform.parent = transform.parent;

        Behaviour.Room.EntitiesToClean.Add(BloodSplat.gameObject);

        foreach (BodyPart part in bodyParts)
        {
            part.rb.isKinematic = false;
            part.mesh.enabled = true;
            part.shadow.ToggleShadow(true);
            part.trf.parent = transform.parent;
            part.col.enabled = true;

            part.rb.AddForce(part.forceTrf.forward * 400f);

            Vector3 torque;
            // The int overload of Random.Range excludes its max, so each torque axis falls in -200
            // to 199.
            torque.x = UnityEngine.Random.Range(-200, 200);
            torque.y = UnityEngine.Random.Range(-200, 200);
            torque.z = UnityEngine.Random.Range(-200, 200);

            part.rb.AddTorque(torque);

            Behaviour.Room.EntitiesToClean.Add(part.trf.gameObject);
        }
    }

    void UpdateBodyPartShadows()
    {
        for (int i = 0; i < bodyParts.Length; i++)
            bodyParts[i].shadow.ShowShadow = Behaviour.DissolveValue > 0.5f;
    }

    private void Update()
    {
        if (Behaviour.IsDead || MasterManager.Scene.Player.isDead)
            return;

        // The local playerOnSight is set only in PlayerSpotted, so SpotPlayer is called while
        // Behaviour sees the player and the ignore timer has run out.
        if (!playerOnSight && Behaviour.PlayerOnSight && Behaviour.IgnorePlayerTimer <= 0)
            Behaviour.SpotPlayer();

        if (Behaviour.CheckState(WanderState) && playerOnSight)
            Behaviour.SetState(ChaseState);

        // Eases the movement speed toward 0.85 while wandering and back to 1 in every other state.
        if (Behaviour.CheckState(WanderState))
            MathTools.ExponentialLerp(ref Behaviour.MovementSpeedMultiplier, .85f, 10f);
        else
            MathTools.ExponentialLerp(ref Behaviour.MovementSpeedMultiplier, 1, 10f);

        if (Behaviour.CheckState(ChaseState))
        {
            // This needs Chase, an expired canExplodeTimer, a distance under 1.7, and a player who
            // is neither in a scripted animation nor tackling. The first qualifying frame arms a
            // 0.25 s extra timer, and Charging starts once that timer has run out.
            if (canExplodeTimer <= 0 && Behaviour.PlayerDistance < 1.7f && !MasterManager.Scene.Player.DoingScriptedAnimation && !MasterManager.Scene.Player.Tackling)
            {
                if (!setExtraExplodeTime)
                {
                    setExtraExplodeTime = true;
                    explodeExtraTimer = 0.25f;
                }
                if (setExtraExplodeTime && explodeExtraTimer <= 0)
                    Behaviour.SetState(ChargingState);
            }
        }

    }

    float explodeExtraTimer;
    bool setExtraExplodeTime;

    void PlayerSpotted()
    {
        // Repeated spots are ignored until a reset clears playerOnSight, so the counter is added
        // once.
        if (playerOnSight)
            return;

        if (Behaviour.CheckState(IdleState) || Behaviour.CheckState(WanderState))
        {
            Behaviour.SetState(ChaseState);
        }

        playerOnSight = true;

        Behaviour.AddEnemyToChasingPlayerCounter(true);
    }

    void StartGlow()
    {
        // Before spawning completes, the start is deferred to OnCompleteSpawnDissolve.
        if (Behaviour.Spawned)
        {
            DOTween.Kill(glowTweenID);

            // Fades the glow to 0 over 0.4 s, then hands over to the looping pulse.
            DOTween.To(() => { return glowIntensity; }, x => glowIntensity = x, 0f, .4f).OnUpdate(UpdateGlow).SetEase(Ease.InOutQuad).SetId(glowTweenID).OnComplete(StartGlowLoop);
        }
        else Behaviour.OnCompleteSpawnDissolve += StartGlow;
    }

    void StartGlowLoop()
    {
        DOTween.Kill(glowTweenID);
        // Pulses between 0 and 8 every 1.25 s with no end, until it is killed.
        DOTween.To(() => { return glowIntensity; }, x => glowIntensity = x, 8f, 1.25f).OnUpdate(UpdateGlow).SetEase(Ease.InOutQuad).SetId(glowTweenID).SetLoops(-1, LoopType.Yoyo);
    }

    void UpdateGlow()
    {
        // One property block is shared by every renderer in Visuals.
        glowPropertyBlock.SetFloat(glowMatPropertyID, glowIntensity);
        for (int i = 0; i < Behaviour.Visuals.Length; i++)
        {
            Behaviour.Visuals[i].SetPropertyBlock(glowPropertyBlock);
        }
    }

    void DisableBodyParts()
    {
        for (int i = 0; i < bodyParts.Length; i++)
        {
            bodyParts[i].rb.isKinematic = true;
            bodyParts[i].mesh.enabled = false;
            bodyParts[i].col.enabled = false;
            bodyParts[i].shadow.ToggleShadow(false);
        }
    }

    void EndGlow()
    {
        DOTween.Kill(glowTweenID);
        // Ramps the glow to 250 over 1 s during charging; the InCirc ease keeps most of the rise
        // near the end.
        DOTween.To(() => { return glowIntensity; }, x => glowIntensity = x, 250, 1f).OnUpdate(UpdateGlow).SetId(glowTweenID).SetEase(Ease.InCirc);
    }

    void IdleStateEnter()
    {
        changeToWander = true;
        SetIdleToWanderDelayTimer();
    }

    void IdleStateExit()
    {
        changeToWander = false;
        idleToWanderDelayTimer = 0;
    }

    void SetIdleToWanderDelayTimer()
    {
        // The delay is 0.1 s if the player has been seen, else 0.25 s.
        idleToWanderDelayTimer = playerOnSight ? idleToChaseDelayTime : idleToWanderDelayTime;
    }

    void FixedUpdate()
    {
        if (Behaviour.IsDead)
            return;

        // Time.deltaTime inside FixedUpdate returns the fixed step.
        if (canExplodeTimer > 0)
            canExplodeTimer -= Time.deltaTime;

        if (explodeExtraTimer > 0)
            explodeExtraTimer -= Time.deltaTime;

        // The idle delay counts down only while IgnorePlayerTimer is not positive. When it reaches
        // zero, Idle switches to Wander and the flag is cleared even if the state has already
        // changed; with the player seen, Update then moves Wander on to Chase.
        if (idleToWanderDelayTimer > 0)
        {
            if (Behaviour.IgnorePlayerTimer <= 0)
                idleToWanderDelayTimer -= Time.deltaTime;
        }
        else
        {
            if (changeToWander)
            {
                if (Behaviour.CheckState(IdleState))
                    Behaviour.SetState(WanderState);
                changeToWander = false;
            }
            idleToWanderDelayTimer = 0;
        }
    }

    void ExplosionChargingCompleted()
    {
        Behaviour.KillEnemy();
    }
}
