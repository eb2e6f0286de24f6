/*
 * Implements the kinematic character motor's callbacks, so the motor asks this class each update
 * for the player's rotation and velocity. Those answers are chosen from dodging, tackling, melee,
 * aiming and walking state held in other fields of the class. UpdateRotation eases a stored
 * finalRotation toward one target direction picked by priority. UpdateVelocity adds gravity to the
 * active velocity and then adds any flinch push. That push is written every frame by the Force
 * coroutine, and OnMovementHit pushes enemies the player runs into and sets ignoreWallInFront.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using KinematicCharacterController;
using System;
using DG.Tweening;
using UnityEngine.Events;
using MireZo;
using TMPro;
using UnityEngine.UI;
using UnityEngine.EventSystems;
using Rewired;

public partial class PlayerBehaviour : MonoBehaviour, KinematicCharacterController.ICharacterController
{
    #region Structures
    [Serializable]
    public struct FlinchMovement
    {
        public AnimationCurve animationCurve;
        public float animationDuration;
        public string animationName;
    }

    [Serializable]
    public struct SurfaceStepSound
    {
        public string tag;
        public AudioObject audioObject;
    }

    /// <summary>
    /// Time counts down through FixedStep. The Active setter keeps the player's
    /// dodgeableAttackIndex as a count of active attacks, so the count stays correct only if Active
    /// is switched between true and false, never set to the same value twice.
    /// </summary>
    [Serializable]
    private class DodgeableAttack
    {
        public Transform Trf;
        public float Time;
        public bool DodgeSideways;
        public bool DodgeSidewaysWhileAiming;
        public bool DodgeDown;
        public bool CantDodgeDown;
        bool active;
        public float StartTime;
        public int ID;
        public Vector3 Forward;
        public bool Active
        {
            get
            {
                return active;
            }
            set
            {
                active = value;
                // True adds one to the player's count and false removes one, which needs
                // MasterManager.Scene.Player to exist.
                if (value)
                {
                    MasterManager.Scene.Player.dodgeableAttackIndex++;
                }
                else
                {
                    MasterManager.Scene.Player.dodgeableAttackIndex--;
                }
            }
        }

        /// <summary>
        /// Setting Active to true here means each constructed attack is counted at once. The
        /// _dodgeOnly... parameters fill the DodgeSideways, DodgeDown and DodgeSidewaysWhileAiming
        /// fields.
        /// </summary>
        public DodgeableAttack(Transform _trf, Vector3 _forward, float _time, float _startTime, int _id = -1, bool _dodgeOnlySideways = false, bool _dodgeOnlyDown = false, bool _cantDodgeDown = false, bool _dodgeOnlySidewaysWhileAiming = false)
        {
            Trf = _trf;
            Time = _time;
            DodgeSideways = _dodgeOnlySideways;
            Active = true;
            StartTime = _startTime;
            ID = _id;
            Forward = _forward;
            DodgeDown = _dodgeOnlyDown;
            CantDodgeDown = _cantDodgeDown;
            DodgeSidewaysWhileAiming = _dodgeOnlySidewaysWhileAiming;
        }

        public void FixedStep(float _deltaTime)
        {
            // Time can go below zero; expiry is left to the caller.
            Time -= _deltaTime;
        }
    }

    [Serializable]
    public struct OptionItem
    {
        public string optionKey;
        public UnityEvent optionEvent;

        public OptionItem(string _optionKey, UnityEvent _optionEvent)
        {
            optionEvent = _optionEvent;
            optionKey = _optionKey;
        }

        /// <summary>
        /// Wraps the single action in a new UnityEvent so every constructor yields a non-null
        /// optionEvent.
        /// </summary>
        public OptionItem(string _optionKey, UnityAction _optionEvent)
        {
            optionEvent = new UnityEvent();
            optionEvent.AddListener(_optionEvent);
            optionKey = _optionKey;
        }

        public OptionItem(string _optionKey)
        {
            optionEvent = new UnityEvent();
            optionKey = _optionKey;
        }
    }

    [Serializable]
    struct Option
    {
        public Image optionSelector;
        public TextMeshProUGUI optionText;
    }

    [Serializable]
    public class DodgeMeter
    {
        public Image Streak1;
        public Image Streak2;
        public Image Streak3;
        [Space]
        public Image Streak1Glow;
        public Image Streak2Glow;
    }
    #endregion

    #region Variables
    public enum FearLevel
    {
        Low,
        Medium,
        High,
        VeryHigh,
        Extreme
    }

    public List<MasterManager.ItemInstance> Inventory = new List<MasterManager.ItemInstance>();
    public List<FileObject> Files = new List<FileObject>();
    public Dictionary<string, Texture2D> FilesRuntimeImages = new Dictionary<string, Texture2D>();
    [SerializeField]
    private int health = 100;

    public Dictionary<WeaponObject.RangedWeaponTypes, int> AmmoCache = new Dictionary<WeaponObject.RangedWeaponTypes, int>();

    private bool showStatus = true;

    float runAcceleration = 1f;
    public float MovementSpeed = 3f;

    [SerializeField]
    float rotationSpeed = 8f, aimingRotationSpeed = 14f, accelerationSpeed = 4, decelerationSpeed = 9;
    /// <summary>
    /// One timer per quick slot, four slots.
    /// </summary>
    float[] quickSlotConsumableUseTimer = new float[4];
    float quickSlotConsumableUseTime = .35f;
    int lastSurfaceID = int.MaxValue;
    float movementInputReleaseCheckTime = .15f;

    #region Attacks
    private float reloadWalkSpeedLerp = 1f;
    [SerializeField]
    float criticalHitInvulnerabilityTime = 0.5f;
    float criticalHitCooldownTime = 2;
    [SerializeField]
    float criticalHitCinematicTime = .35f;
    float staminaStartToRecoverTime = 1f;
    [SerializeField]
    float staminaRecoverTimeMultiplier = 1f;
    #endregion

    #region Special actions
    readonly float tackleCooldown = 2f;
    [SerializeField]
    float tackleFreezeTime = 0.2f;
    readonly float tackleChargeTime = 0.25f;
    [SerializeField]
    float dodgeCooldown = 1.2f;
    DodgeableAttack[] dodgeableAttacks = new DodgeableAttack[20];
    #endregion

    #region Options
    UnityEvent[] optionsEvents = new UnityEvent[5];
    [SerializeField]
    Option[] Options = new Option[5];
    #endregion

    Collider[] interactableColliders = new Collider[20];

    [HideInInspector]
    public List<WeaponModel.WeaponAnimation> AnimationsToReset = new List<WeaponModel.WeaponAnimation>();

    public Dictionary<IInteractable, int> forcedSnapGunInteractables = new Dictionary<IInteractable, int>();

    int GOSProgressSndLastFrame = 10, emptyAnimID = Animator.StringToHash("Empty");
    readonly float fearParticleWaitTime = .5f;
    readonly string trueKey = "true";
    int lastGOSCoins = -1;
    #endregion

    #region Player behaviour
    public void RotatePlayer(Vector3 _dir, bool _instant = true)
    {
        // The vector is normalized before y is zeroed, so a tilted direction comes out shorter
        // than unit length.
        _dir.Normalize();
        _dir.y = 0;
        // The instant path also sets finalRotation and lerpedDirection, so UpdateRotation's slerp
        // starts at the new facing instead of easing back from the old one. The non-instant path
        // only sets lastDirection, which UpdateRotation eases toward.
        if (_instant)
        {
            Quaternion _rot = Quaternion.LookRotation(_dir);
            CharacterMotor.SetRotation(_rot);
            finalRotation = _rot;
            lastDirection = _dir;
            lerpedDirection = _dir;
        }
        else lastDirection = _dir;
    }

    /// <summary>
    /// Three checks in turn: the point is inside the camera view, no layer-9 collider lies on the
    /// line from AimingPoint, and the target is within range. Enemies are measured to their
    /// transform position and other targets to TargetPoint. The range is 10 with the flashlight on
    /// or lights off, else 20; a target 15 away passes only in the second case.
    /// </summary>
    bool CheckTargetableAvailability(ITargetable _target)
    {
        if (MathTools.InfiniteCameraCanSeePoint(GameCamera.CameraComponent, _target.TargetPoint().position))
        {
            if (!Physics.Linecast(AimingPoint.position, _target.IsAnEnemy() ? _target.EnemyBehaviour().transform.position : _target.TargetPoint().position, 1 << 9))
            {
                if (MathTools.Distance(AimingPoint.position, _target.IsAnEnemy() ? _target.EnemyBehaviour().transform.position : _target.TargetPoint().position) <= (flashlight || MasterManager.Scene.LightsOff ? 10 : 20))
                {
                    return true;
                }
            }
        }
        return false;
    }
    #endregion

    #region Functions
    private void OnApplicationQuit()
    {
        // Lets OnDestroy skip its cleanup while the application is shutting down.
        applicationQuitting = true;
    }

    private void OnDestroy()
    {
        if (!applicationQuitting)
        {
            // This kills every running tween, not only the player's.
            DOTween.KillAll();
            MasterManager.Scene.CurrentRoom.OnEnemyDeath -= OnEnemyDeath;

            if (FakeDynamicShadowRootGO != null)
            {
                FakeDynamicShadowRootGO.SetActive(false);
            }

            MasterManager.InputManager.HideCursor = false;
        }
    }
    #endregion

    #region Character Controller
    void ICharacterController.UpdateRotation(ref Quaternion currentRotation, float deltaTime)
    {
        // While aiming is held, lastDirection follows the current facing, so when the hold ends
        // the movement branch starts easing from where the player already points.
        if (HoldAimingAfterLastEnemy || holdAimingAfterShoot)
        {
            lastDirection = thisTransform.forward;
        }
        if (!firstPerson)
        {

            if (freezeRotationTime <= 0 && !tackling && meleeTimer <= 0 && !dodging && !doingFlinch)
            {
                // Face the movement direction when not aiming, or when aiming without a valid
                // target; otherwise face aimDirection. Neither branch applies during a hold.
                if ((!aiming && !HoldAimingAfterLastEnemy && !holdAimingAfterShoot) || (aiming && !validTarget && !HoldAimingAfterLastEnemy && !holdAimingAfterShoot))
                {
                    // A zero or NaN direction falls back to the current rotation, so LookRotation
                    // is never given an unusable vector.
                    prevRotation = !MathTools.Vector3NanCheck(lastDirection) && lastDirection != Vector3.zero ? Quaternion.LookRotation(lastDirection) : thisTransform.rotation;
                    MathTools.ExponentialSlerp(ref finalRotation, prevRotation, rotationSpeed);
                }
                else
                {
                    prevRotation = aimDirection != Vector3.zero && !MathTools.Vector3NanCheck(aimDirection) ? Quaternion.LookRotation(aimDirection) : thisTransform.rotation;
                    MathTools.ExponentialSlerp(ref finalRotation, prevRotation, aimingRotationSpeed);
                }
            }

            // The tackle, melee and dodge blocks run after the free-rotation block. Melee is
            // skipped while tackling, so tackle wins over melee and both win over dodge.
            if (tackling)
            {
                prevRotation = tackleDirection != Vector3.zero && !MathTools.Vector3NanCheck(tackleDirection) ? Quaternion.LookRotation(tackleDirection) : thisTransform.rotation;
                MathTools.ExponentialSlerp(ref finalRotation, prevRotation, aimingRotationSpeed);
            }
            if (meleeTimer > 0 && !tackling)
            {
                prevRotation = meleeDirection != Vector3.zero && !MathTools.Vector3NanCheck(meleeDirection) ? Quaternion.LookRotation(meleeDirection) : thisTransform.rotation;
                MathTools.ExponentialSlerp(ref finalRotation, prevRotation, aimingRotationSpeed);
            }

            if (meleeTimer <= 0 && !tackling && dodging)
            {
                if (!dodgingFront)
                {
                    // A back dodge faces opposite to dodgeDirection; a front dodge faces along it.
                    prevRotation = dodgeDirection != Vector3.zero && !MathTools.Vector3NanCheck(dodgeDirection) ? Quaternion.LookRotation(-dodgeDirection) : thisTransform.rotation;
                }
                if (dodgingFront)
                {
                    prevRotation = dodgeDirection != Vector3.zero && !MathTools.Vector3NanCheck(dodgeDirection) ? Quaternion.LookRotation(dodgeDirection) : thisTransform.rotation;
                }
                MathTools.ExponentialSlerp(ref finalRotation, prevRotation, aimingRotationSpeed);
            }
        }

        // finalRotation carries over between frames, so when no branch runs (first person,
        // freezeRotationTime > 0, or flinching) the last rotation is held.
        currentRotation = finalRotation;
    }

    void ICharacterController.UpdateVelocity(ref Vector3 currentVelocity, float deltaTime)
    {
        if (!dodging)
        {
            // Priority is dodge, then tackle, then melee while meleeTimer > 0, then
            // playerVelocity.
            finalVelocity = MasterManager.EntitiesGravity(CharacterMotor.GroundingStatus.IsStableOnGround) + (!tackling ? meleeTimer > 0 ? meleeVelocity : playerVelocity : tackleVelocity) * deltaTime;
        }
        else
        {
            finalVelocity = MasterManager.EntitiesGravity(CharacterMotor.GroundingStatus.IsStableOnGround) + dodgeVelocity * deltaTime;
        }
        // The chosen velocity is multiplied by deltaTime and then by 60, so at 60 Hz it passes
        // through unchanged: playerVelocity 3 at deltaTime 1/60 gives 3. The gravity term is
        // scaled by 60 without deltaTime.
        currentVelocity = finalVelocity * 60f;

        // Added after the ×60 scaling, so flinchMovement acts directly as a velocity.
        if (flinchMovement.sqrMagnitude > 0)
        {
            currentVelocity += flinchMovement;
        }
    }

    void ICharacterController.BeforeCharacterUpdate(float deltaTime)
    {
    }

    void ICharacterController.PostGroundingUpdate(float deltaTime)
    {
    }

    void ICharacterController.AfterCharacterUpdate(float deltaTime)
    {
    }

    bool ICharacterController.IsColliderValidForCollisions(Collider coll)
    {
        // Every collider is accepted for collisions.
        return true;
    }

    void ICharacterController.OnGroundHit(Collider hitCollider, Vector3 hitNormal, Vector3 hitPoint, ref HitStabilityReport hitStabilityReport)
    {
    }

    void ICharacterController.OnMovementHit(Collider hitCollider, Vector3 hitNormal, Vector3 hitPoint, ref HitStabilityReport hitStabilityReport)
    {
        if (hitCollider.TryGetComponent(out EnemyBehaviour _enemyBehaviour))
        {
            // An unspawned enemy is treated like any other obstacle: no push and no wall bypass.
            if (!_enemyBehaviour.Spawned)
            {
                ignoreWallInFront = false;
                return;
            }
            // Counts as a tackle hit only when tackling and the enemy can be stunned and ignores
            // neither tackles nor hits.
            var hitToEnemy = tackling && _enemyBehaviour.CanBeStunned && !_enemyBehaviour.IgnoreTackle && !_enemyBehaviour.IgnoreHits;
            // The push strength is 3× when dodging or on a tackle hit, otherwise 0.5× walking and
            // 1× running. With PushAmount 2, a walking bump pushes 1.
            _enemyBehaviour.Push(-hitNormal, (!dodging && !hitToEnemy ? walking ? .5f : 1 : 3) * _enemyBehaviour.PushAmount);
            // The enemy is alerted only once its IgnorePlayerTimer has run out.
            if (_enemyBehaviour.IgnorePlayerTimer <= 0)
            {
                _enemyBehaviour.SpotPlayer();
            }
            ignoreWallInFront = true;
        }
        else
        {
            ignoreWallInFront = false;
        }
    }

    void ICharacterController.ProcessHitStabilityReport(Collider hitCollider, Vector3 hitNormal, Vector3 hitPoint, Vector3 atCharacterPosition, Quaternion atCharacterRotation, ref HitStabilityReport hitStabilityReport)
    {
    }

    void ICharacterController.OnDiscreteCollisionDetected(Collider hitCollider)
    {
    }
    #endregion

    #region Actions
    public void StartFlinchForce(FlinchMovement _flinchMovement, Vector3 _direction, float _multiplier = 1)
    {
        // The previous coroutine is stopped first so that two of them never write flinchMovement
        // at once.
        if (flinchCoroutine != null)
        {
            StopCoroutine(flinchCoroutine);
        }
        flinchCoroutine = StartCoroutine(Force(_flinchMovement.animationCurve, _direction, _flinchMovement.animationDuration, _multiplier));
    }

    public void StopFlinchForce()
    {
        // The state is reset only if a flinch was ever started.
        if (flinchCoroutine != null)
        {
            StopCoroutine(flinchCoroutine);
            flinchMovement = Vector3.zero;
            doingFlinch = false;
            flinchTime = 0f;
        }
    }

    IEnumerator Force(AnimationCurve _forceCurve, Vector3 _forceDirection, float _forceDuration, float _multiplier)
    {
        float _animationTimePosition = 0, _curveValue = 0;
        flinchMovement = Vector3.zero;
        doingFlinch = true;
        flinchTime = 0.5f;

        // A zero or negative duration skips the loop, so the flinch ends in the same frame. The
        // last step can overshoot the duration, so the curve may be sampled slightly past 1.
        while (_animationTimePosition < _forceDuration)
        {
            _animationTimePosition += Time.deltaTime;
            // Lerp clamps the curve output to 0..1 before the multiplier is applied. With duration
            // 0.4 and 0.2 elapsed, the curve is read at 0.5; a reading of 0.8 with multiplier 2
            // gives 1.6 × direction.
            _curveValue = Mathf.Lerp(0, 1, _forceCurve.Evaluate(_animationTimePosition / _forceDuration)) * _multiplier;
            flinchMovement = _forceDirection * _curveValue;
            yield return null;
        }
        // Clearing both fields ends the flinch, which releases the rotation lock and the extra
        // velocity.
        doingFlinch = false;
        flinchMovement = Vector3.zero;
        yield break;
    }
    #endregion
}
