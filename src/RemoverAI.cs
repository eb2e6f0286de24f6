/*
 * Drives a floating melee enemy on top of a shared EnemyBehaviour: Awake registers its states, and
 * Init hooks callbacks to animator events and to state enter/exit events, after which Update,
 * FixedUpdate and LateUpdate run timers and state switches. Idle hands off to Wander or Chase
 * after a short delay in FixedUpdate, and Chase switches to Dash once the attack timer is zero and
 * the player is within 2.1 units. A hit during the dash calls Grab, and Update then pins the enemy
 * to a point on the player until animator event 5 (ExitGrab) tweens it back and FinalGrabEvent
 * returns it to Idle. The visual child bobs under up to three looping tweens with ids VisualTrf,
 * floatingTweenID and floatingTweenID - 500, and each method that starts new motion kills these
 * ids first.
 */
using UnityEngine;
using DG.Tweening;
using MireZo;

public class RemoverAI : MonoBehaviour {
	public Transform thisTransform;
	public EnemyBehaviour Behaviour;

	/// <summary>
	/// Min (x) and max (y) seconds drawn by GetRandomAttackIntervalTime after each dash; nerfed
	/// enemies add 1 or 3 to both bounds.
	/// </summary>
	public Vector2 AttackIntervalTime = new Vector2(1, 3);
	/// <summary>
	/// Counts down in FixedUpdate and is clamped at zero; a dash can start only once it reaches
	/// zero.
	/// </summary>
	float attackIntervalTimer;
	/// <summary>
	/// Set when Idle is entered and counted down in FixedUpdate; when it runs out with
	/// changeToWander still set, Idle moves on to Chase or Wander.
	/// </summary>
	float idleToWanderDelayTimer;
	float idleToWanderDelayTime = 0.5f;
	float idleToChaseDelayTime = 0.1f;
	bool changeToWander;
	/// <summary>
	/// True while ExitGrab's tween carries lastPosition back to orgPos; Update writes that position
	/// to the motor each frame.
	/// </summary>
	bool moveToOriginalPos;
	/// <summary>
	/// Counts down in FixedUpdate, is raised to at least 2 when the enemy is hit, and is redrawn
	/// from tauntTime when Taunt is left.
	/// </summary>
	float tauntTimer;
	Vector2 tauntTime = new Vector2(200, 250);
	[Space]
	public EnemyState IdleState;
    public EnemyState WanderState;
    public EnemyState ChaseState;
    public EnemyState FlinchState;
    public EnemyState StunState;
    public EnemyState DeathState;
    public EnemyState TauntState;
    public EnemyState DashState;
    public EnemyState GrabState;
    bool playerOnSight;
    public Transform VisualTrf;
    /// <summary>
    /// DOTween id of the X bob; this id minus 500 tags the Z bob, and Awake offsets both by EnemyID
    /// so Kill calls don't reach other enemies' tweens (EnemyID 7 gives -2993 and -3493).
    /// </summary>
    int floatingTweenID;
    bool startRight;
    bool startFront;
    bool startUp;
    /// <summary>
    /// Set false by StopFloatingAnimation, which Grab calls; while it is false and the enemy isn't
    /// stunned, Update pins the enemy to the player.
    /// </summary>
    bool doingFloatingAnim;

    /// <summary>
    /// Smoothed pose that Update writes to the motor during a grab; after the grab, ExitGrab tweens
    /// lastPosition back to orgPos.
    /// </summary>
    Vector3 lastPosition;
    Quaternion lastRotation;
    /// <summary>
    /// Pose the enemy returns to after a grab, chosen in Grab and restored to the spawn pose by
    /// ResetGrab.
    /// </summary>
    Vector3 orgPos;
    Quaternion orgRot;
    bool grabbingPlayer;
    /// <summary>
    /// True between animator events 3 and 6; together with grabbingPlayer it drives IgnoreTackle at
    /// the end of Update.
    /// </summary>
    bool grabCheck;
    RaycastHit[] hits = new RaycastHit[20];
    /// <summary>
    /// One audio source id shared by the loop and whoosh sounds, so flinch, stun and death stop
    /// both with one call.
    /// </summary>
    int audioWhooshID;
    [Space]
    public AudioObject DeathAO;
    public AudioObject HurtAO;
    public AudioObject WooshAO;
    public AudioObject LoopAO;
    public AudioObject BiteAO;
    public AudioObject GrabAO;
    float voicePitch;
    [Space]
    [Header("FEAR STYLE")]
    public Material FearMat;
    /// <summary>
    /// Set in Grab: true selects the 0.85 s return tween in ExitGrab, false the 0.45 s one.
    /// </summary>
    bool fastRestore;

    #region unity callbacks
    private void Awake() {
        Behaviour.DefineStates(IdleState, WanderState, ChaseState, FlinchState, StunState, DeathState, TauntState, DashState, GrabState);
        Behaviour.MovementLerpSpeed = 2;
        // The first draw runs from 200 to tauntTime.y; later draws in TauntState.OnExit use
        // tauntTime.x as the lower bound.
        tauntTimer = Random.Range(200, tauntTime.y);
        floatingTweenID = -3000 + Behaviour.EnemyID;
        thisTransform = transform;
        audioWhooshID = 2000 +  Behaviour.EnemyID;
        Behaviour.FlinchAO = HurtAO;
        // Starts true so Update does not pin the enemy to the player before any grab has happened.
        doingFloatingAnim = true;
        Init();
    }
    void Init () {
        // Animator event numbers map to callbacks; events 3 and 6 bracket the stretch of the
        // attack animation during which grabCheck is true.
        Behaviour.RegisterAnimatorEvent(3, () => { grabCheck = true; }); 
        Behaviour.RegisterAnimatorEvent(6, () => { grabCheck = false; });
        Behaviour.RegisterAnimatorEvent(4, DoDamage); 
        Behaviour.RegisterAnimatorEvent(5, ExitGrab); 
        Behaviour.RegisterAnimatorEvent(7, WhooshSound); 
        Behaviour.RegisterAnimatorEvent(8, BiteSound);

        IdleState.OnEnter += IdleStateEnter;
        // Each entry into Idle fades the loop sound in on audioWhooshID; flinch, stun and death
        // stop that same id.
        IdleState.OnEnter += () => MultiAudioManager.FadeInAudioObject(LoopAO, audioWhooshID, thisTransform, 1);
        IdleState.OnExit += IdleStateExit;
        Behaviour.OnPlayerSpotted += PlayerSpotted;
        Behaviour.OnEnemyHit += () => { if (tauntTimer < 2) tauntTimer = 2; };
        Behaviour.OnEnemyFlinch += () => MultiAudioManager.StopAudioSource(audioWhooshID, false);
        Behaviour.OnEnemyStun += () => MultiAudioManager.StopAudioSource(audioWhooshID, false);
        Behaviour.OnEnemyDeath += () => MultiAudioManager.StopAudioSource(audioWhooshID, false);
        Behaviour.OnEnemyLoad += OnRemoverLoad;
        Behaviour.OnFearEnhanced += () => Behaviour.Visuals[0].sharedMaterial = FearMat;
        // Reset handlers run in this order: clear the local sight flag, leave the chasing counter,
        // restore the grab fields, then kill every tween.
        Behaviour.OnEnemyReset += () => playerOnSight = false;
        Behaviour.OnEnemyReset += () => Behaviour.RemoveEnemyFromChasingPlayerCounter(false);
        Behaviour.OnEnemyReset += ResetGrab;
        Behaviour.OnEnemyReset += Unload;
        StunState.OnEnter += () => Behaviour.SetNextState(IdleState, 0, -1, -1, -1);
        StunState.OnEnter += StartFloatingAnimation;
        // Entering Stun halts forces and starts the bob anew; Update's pinning and return code is
        // skipped while Stun is active.
        StunState.OnEnter += Behaviour.StopAllForces;
        StunState.OnEnter += () => Behaviour.EnableControllerCollision(false);

        TauntState.OnEnter += () => Behaviour.SetNextState(IdleState, 0, -1, -1, -1);
        TauntState.OnExit += () => tauntTimer = Random.Range(tauntTime.x, tauntTime.y);

        // Death kills all four tween ids so that neither the bob nor a return tween fights
        // Update's slide of the visual toward local (0, -1, 0).
        DeathState.OnEnter += () => { DG.Tweening.DOTween.Kill(VisualTrf, false); DG.Tweening.DOTween.Kill(floatingTweenID, false); DG.Tweening.DOTween.Kill(floatingTweenID - 500, false); DG.Tweening.DOTween.Kill(thisTransform, false); };
        DeathState.OnEnter += OnDeath;    
        DeathState.OnEnter += () => Behaviour.RemoveEnemyFromChasingPlayerCounter(false);   
        DeathState.OnEnter += () => DeathAO.PlayWithDifferentPitch(1000 + Behaviour.EnemyID, thisTransform.position, Behaviour.VoicePitchMultiplier, Random.Range(0, 0.25f));   
        // Leaving Dash draws a fresh attack interval and frees the room's attacking slot claimed
        // just before the dash started.
        DashState.OnExit += () => {attackIntervalTimer = GetRandomAttackIntervalTime(); Behaviour.Room.CurrentAttackingEnemyID = -1;};
        DashState.OnEnter += () => Behaviour.SetNextState(IdleState, 0, -1, -1, -1);
        DashState.OnEnter += () => grabCheck = false;
        DashState.OnExit += () => grabCheck = false;
        (DashState as EnemyMeleeAttackState).OnHit += Grab;
        Behaviour.OnEnemyHit += OnHit;

        // Random start sides give each enemy its own bob phase; startUp is always true.
        startRight = MathTools.RandomBool;
        startFront = MathTools.RandomBool;
        startUp = true;
    }
    void WhooshSound() {
        WooshAO.Play(audioWhooshID, thisTransform);
    }
    void BiteSound () {
        BiteAO.Play(thisTransform);
    }
    void OnHit () {
    }
    void ExitGrab () {
        grabbingPlayer = false;
        doingFloatingAnim = true;
        moveToOriginalPos = true;
        Behaviour.IgnoreHits = false;
        // The tween moves lastPosition rather than the transform, and Update applies it while
        // moveToOriginalPos holds; its id is thisTransform so Unload and death can kill it.
        DG.Tweening.DOTween.To(() => lastPosition, x => lastPosition = x, orgPos, fastRestore ? 0.85f : 0.45f).SetId(thisTransform).SetEase(Ease.InOutSine).OnComplete(() => FinalGrabEvent(orgPos, thisTransform.rotation));
        // Enforces a pause after a grab: at least 1.5 s, or 2.25 s when nerfed.
        if (!Behaviour.Nerfed) {
            if (attackIntervalTimer < 1.5f) attackIntervalTimer = 1.5f;
        } else {
            if (attackIntervalTimer < 2.25f) attackIntervalTimer = 2.25f;
        }
    }

    void FinalGrabEvent (Vector3 _pos, Quaternion _rot) {
        Behaviour.SetRotation(_rot);
        Behaviour.CharacterMotor.SetPosition(_pos);
        Behaviour.SetState(IdleState, 0, -1, -1, -1);
        moveToOriginalPos = false;
        doingFloatingAnim = true;
        DG.Tweening.DOTween.Kill(VisualTrf, false);
        DG.Tweening.DOTween.Kill(floatingTweenID, false);
        DG.Tweening.DOTween.Kill(floatingTweenID - 500, false);
        // Eases the visual to near its rest offset over 0.25 s, then starts the looping bob from
        // the exact start offsets.
        DG.Tweening.ShortcutExtensions.DOLocalMove(VisualTrf, new Vector3(startRight ? 0.022f : -0.022f, startUp ? -1 : -0.821f, startFront ? 0.022f : -0.022f), 0.25f).SetEase(Ease.OutQuad).SetId(VisualTrf).OnComplete(StartFloatingAnimation);
    }
    void StartFloatingAnimation () {
        moveToOriginalPos = false;
        DG.Tweening.DOTween.Kill(VisualTrf, false);
        DG.Tweening.DOTween.Kill(floatingTweenID, false);
        DG.Tweening.DOTween.Kill(floatingTweenID - 500, false);
        DG.Tweening.DOTween.Kill(thisTransform, false);
        // Each axis starts at the opposite end from its yoyo target; with startRight true, X
        // swings between 0.03 and -0.03 every 0.8 s, while Y moves between -1 and -0.78.
        VisualTrf.localPosition = new Vector3(startRight ? 0.03f : -0.03f, startUp ? -1 : -0.78f, startFront ? 0.03f : -0.03f);
        DG.Tweening.ShortcutExtensions.DOLocalMoveY(VisualTrf, !startUp ? -1 : -0.78f, 1f).SetId(VisualTrf).SetLoops(-1, DG.Tweening.LoopType.Yoyo).SetEase(Ease.InOutQuad);
        DG.Tweening.ShortcutExtensions.DOLocalMoveX(VisualTrf, !startRight ? 0.03f : -0.03f, 0.8f).SetId(floatingTweenID).SetLoops(-1, DG.Tweening.LoopType.Yoyo).SetEase(Ease.InOutQuad);
        DG.Tweening.ShortcutExtensions.DOLocalMoveZ(VisualTrf, !startFront ? 0.03f : -0.03f, 1.2f).SetId(floatingTweenID - 500).SetLoops(-1, DG.Tweening.LoopType.Yoyo).SetEase(Ease.InOutQuad);
        doingFloatingAnim = true;
    }

    /// <summary>
    /// Leaves the thisTransform tween alive, unlike StartFloatingAnimation and Unload.
    /// </summary>
    void StopFloatingAnimation () {
        DG.Tweening.DOTween.Kill(VisualTrf, false);
        DG.Tweening.DOTween.Kill(floatingTweenID, false);
        DG.Tweening.DOTween.Kill(floatingTweenID - 500, false);
        doingFloatingAnim = false;
    }

    void Unload () {
        DG.Tweening.DOTween.Kill(VisualTrf, false);
        DG.Tweening.DOTween.Kill(floatingTweenID, false);
        DG.Tweening.DOTween.Kill(floatingTweenID - 500, false);
        DG.Tweening.DOTween.Kill(thisTransform, false);
    }

    void ResetGrab () {
        grabbingPlayer = false;
        // Puts the grab pose back to the behaviour's spawn pose so a reset enemy doesn't tween to
        // an old grab spot.
        lastPosition = Behaviour.originalPosition;
        lastRotation = Behaviour.originalRotation;
        orgPos = lastPosition;
        orgRot = lastRotation;
        grabCheck = false;
        moveToOriginalPos = false;
        doingFloatingAnim = true;
        Behaviour.EnableControllerCollision(false);
    }
    void OnRemoverLoad () {
        DG.Tweening.DOTween.Kill(VisualTrf, false);
        DG.Tweening.DOTween.Kill(floatingTweenID, false);
        DG.Tweening.DOTween.Kill(floatingTweenID - 500, false);
        DG.Tweening.DOTween.Kill(thisTransform, false);
        DG.Tweening.ShortcutExtensions.DOLocalMove(VisualTrf, new Vector3(startRight ? 0.022f : -0.022f, startUp ? -1 : -0.821f, startFront ? 0.022f : -0.022f), 0.25f).SetEase(Ease.OutQuad).SetId(VisualTrf).OnComplete(StartFloatingAnimation);
    }
    void OnDeath () {
        if (grabbingPlayer) {
            ExitGrab();
            DG.Tweening.DOTween.Kill(thisTransform, false);
            // Frees the player from the grab animation by switching to the "Empty" scripted
            // animation.
            MasterManager.Scene.Player.PlayScriptedAnimation("Empty", 0, 0.2f);
        }
    }
    void Update () {
        if (Behaviour.IsDead) {
            // While dead, the visual eases to local (0, -1, 0) each frame and the rest of Update
            // is skipped.
            VisualTrf.localPosition = MathTools.ExponentialLerp(VisualTrf.localPosition, Vector3.down, 2);
        }
        if (Behaviour.IsDead) return;
        if (!Behaviour.CheckState(StunState, 0)) {
            if (!doingFloatingAnim) {
                VisualTrf.localPosition = Vector3.down;
                // Follows a fixed offset in the player's local space, with position eased faster
                // (rate 10) than rotation (rate 4).
                lastPosition = MathTools.ExponentialLerp(lastPosition, MasterManager.Scene.Player.ThisTransform.TransformPoint(new Vector3(0.081f, 0.4376051f, 0.064f)), 10);
                lastRotation = MathTools.ExponentialLerp(lastRotation, MasterManager.Scene.Player.ThisTransform.rotation, 4);
                Behaviour.SetRotation(lastRotation);
                Behaviour.CharacterMotor.SetPosition(lastPosition);
            }
            if (moveToOriginalPos) {
                // During the return, position comes from ExitGrab's tween while rotation eases
                // toward orgRot.
                lastRotation = MathTools.ExponentialLerp(lastRotation, orgRot, 5);
                Behaviour.CharacterMotor.SetPosition(lastPosition);
                Behaviour.SetRotation(lastRotation);
            }
        }
        if (MasterManager.Scene.Player.isDead) return;
        // The local flag keeps SpotPlayer from firing again once PlayerSpotted has run.
        if (!playerOnSight && Behaviour.PlayerOnSight && Behaviour.IgnorePlayerTimer <= 0) Behaviour.SpotPlayer();
        if (Behaviour.CheckState(WanderState, 0) && playerOnSight) Behaviour.SetState(ChaseState, 0, -1, -1, -1);
        // With nerfed and not aimed, the floor is 1.25 s; otherwise it is 0.25 s.
        float attackMinTimer = Behaviour.Nerfed ? (0.25f + (!Behaviour.Aimed ? 1 : 0)) : 0.25f;
        if (!grabbingPlayer) {
            if (MasterManager.Scene.Player.DoingScriptedAnimation || Behaviour.WaitingForTurn) {
                // Holds the timer at the floor while the player is busy or the enemy waits for its
                // turn, so no dash fires the instant either ends.
                if (attackIntervalTimer < attackMinTimer) attackIntervalTimer = attackMinTimer;
            }
        }
        if (Behaviour.CheckState(ChaseState, 0) && attackIntervalTimer <= 0) {
            if (Behaviour.PlayerDistance < 2.1f && !MasterManager.Scene.Player.DoingScriptedAnimation && (!Behaviour.WaitForAttackTurn || !Behaviour.WaitingForTurn)) {
                Behaviour.Room.CurrentAttackingEnemyID = Behaviour.EnemyID;
                Behaviour.SetState(DashState, 0, -1, -1, -1);
            }
        }
        // && binds before ||, so speed drops to 0.5 while wandering or 0.4 when the player is seen
        // within 1.4 units, and eases back to 1 otherwise.
        if (Behaviour.PlayerOnSight && Behaviour.PlayerDistance < 1.4f || Behaviour.CheckState(WanderState, 0))
            MathTools.ExponentialLerp(ref Behaviour.MovementSpeedMultiplier, Behaviour.CheckState(WanderState, 0) ? 0.5f : 0.4f, 10);
        else 
            MathTools.ExponentialLerp(ref Behaviour.MovementSpeedMultiplier, 1, 10);
        Behaviour.IgnoreTackle = grabCheck || grabbingPlayer;
    }
    #endregion
    void PlayerSpotted () {
        if (playerOnSight) return;
        if (Behaviour.CheckState(IdleState, 0) || Behaviour.CheckState(WanderState, 0)) Behaviour.SetState(ChaseState, 0, -1, -1, -1);
        playerOnSight = true;
        Behaviour.AddEnemyToChasingPlayerCounter(false);
    }
    void Grab () {
        // The grab lands only if the player is alive, free and still has this enemy's dodgeable
        // attack (EnemyID + 1000) active.
        if (grabbingPlayer || MasterManager.Scene.Player.isDead || MasterManager.Scene.Player.DoingScriptedAnimation || !MasterManager.Scene.Player.CheckForActiveDodgeableAttack(Behaviour.EnemyID + 1000)) return;
        GrabAO.Play(thisTransform);
        Behaviour.IgnoreHits = true;
        MasterManager.InputManager.Vibrate(MasterManager.InputManager.LOW_LEVEL_VIBRATION.x, MasterManager.InputManager.LOW_LEVEL_VIBRATION.y, 0.2f, 0.2f);
        Behaviour.DisableControllerCollision(false);
        grabbingPlayer = true;
        // The return point sits half a unit behind; if the sphere cast behind or the sphere check
        // above hits layer mask 512, the enemy returns to where it stands with the shorter tween
        // instead.
        orgPos = thisTransform.position - thisTransform.forward * 0.5f;
        fastRestore = true;
        if (Physics.SphereCast(thisTransform.position + Vector3.down * 0.3f, 0.3f, -thisTransform.forward, out _, 1f, 512) || Physics.CheckSphere(thisTransform.position + Vector3.up * 0.5f, 0.7f, 512)) {
            orgPos = thisTransform.position;
            fastRestore = false;
        }
        orgRot = Quaternion.LookRotation(Behaviour.PlayerFlatDirection);
        Behaviour.SetVelocity(Vector3.zero);
        lastPosition = thisTransform.position;
        lastRotation = thisTransform.rotation;
        MasterManager.Scene.Player.PlayScriptedAnimation("Grab by Remover", 1.8f, 0.2f);
        StopFloatingAnimation();
        Behaviour.SetState(GrabState, 0, -1, -1, -1);
    }

    void DoDamage() {
        // Base damage 15 is scaled and rounded, e.g. a multiplier of 1.5 gives 22.5, which
        // Mathf.RoundToInt rounds to even, giving 22.
        int _damage = Mathf.RoundToInt(15 * Behaviour.DamageMultiplier);
        // Blood and vibration follow only when TakeDamage returns true.
        if (MasterManager.Scene.Player.TakeDamage(_damage, Vector3.zero, true, Behaviour.FearEnhanced ? DamageIntensity.Hard : DamageIntensity.Intense, false, false, true)) {
            MasterManager.Scene.Player.CreateBloodHit(MasterManager.Scene.Player.CharacterModel.RemoverBitePoint, MasterManager.Scene.Player.CharacterModel.RemoverBitePoint.forward);
            BiteVibration();
        }
    }
    void BiteVibration () {
        MasterManager.InputManager.Vibrate(MasterManager.InputManager.MID_LEVEL_VIBRATION.x, MasterManager.InputManager.MID_LEVEL_VIBRATION.y, 0.2f, 0.2f);
    }

    float GetRandomAttackIntervalTime () {
        // With the default (1, 3), a nerfed, non-aimed enemy draws from 4 to 6 s and a nerfed,
        // aimed one from 2 to 4 s.
        return Random.Range(Behaviour.Nerfed ? (AttackIntervalTime.x + (!Behaviour.Aimed ? 3 : 1)) : AttackIntervalTime.x, Behaviour.Nerfed ? (AttackIntervalTime.y + (!Behaviour.Aimed ? 3 : 1)) : AttackIntervalTime.y);
    }
    void SetIdleToWanderDelayTimer () {
         // Waits 0.5 s before wandering when the player is unseen, or 0.1 s before chasing when
         // seen.
         idleToWanderDelayTimer = !playerOnSight ? idleToWanderDelayTime : idleToChaseDelayTime;
    }
    void IdleStateEnter () {
        changeToWander = true;
        SetIdleToWanderDelayTimer();
    }

    void IdleStateExit () {
        changeToWander = false;
        idleToWanderDelayTimer = 0;
    }

    void FixedUpdate () {
        if (Behaviour.IsDead) return;
        if (attackIntervalTimer > 0) attackIntervalTimer -= Time.deltaTime;
        else attackIntervalTimer = 0;

        if (idleToWanderDelayTimer > 0) {
            // The delay freezes while IgnorePlayerTimer is positive.
            if (Behaviour.IgnorePlayerTimer <= 0)
                idleToWanderDelayTimer -= Time.deltaTime;
        } else {
            if (changeToWander) {
                // Switches only if still Idle; the flag clears either way, so this fires at most
                // once per Idle entry.
                if (Behaviour.CheckState(IdleState, 0)) Behaviour.SetState(playerOnSight ? ChaseState : WanderState, 0, -1, -1, -1);
                changeToWander = false;
            }
            idleToWanderDelayTimer = 0;
        }

        if (tauntTimer > 0) tauntTimer -= Time.deltaTime;
        else tauntTimer = 0;
    }

    void LateUpdate () {
        // Runs every frame while the player is not in a scripted animation, as during a grab.
        if (!MasterManager.Scene.Player.DoingScriptedAnimation) Behaviour.EnableControllerCollision(false);
    }
}
/// <summary>
/// Intensity levels passed to TakeDamage; DoDamage uses Hard when fear is enhanced and Intense
/// otherwise.
/// </summary>
public static class DamageIntensity { public const int Intense = 5, Hard = 10; }
