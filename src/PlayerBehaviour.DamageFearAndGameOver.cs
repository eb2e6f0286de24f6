/*
 * Handles the player's dodge, tackle, stamina drain, critical start, fear, damage and game-over
 * flow as part of the player class. SetDodgeDirection picks a dodge heading and animator blend
 * value, and DoDodge then commits it: it resets timers, cancels reload or consumable use, and
 * counts dodges toward a once-per-room fear reduction. SetFear clamps fear to 0–100 and fires
 * level-change events, effects and the fear bar tween. TakeDamage is gated by CanTakeDamage,
 * flinches, scales damage by perks and enemy count, and may start the death animation. The
 * game-over path chains tweens on unscaled time: ShowGameOverScreen, ShowGameOverText,
 * GameOverPreExit, ShowGameOverStats, then AnimateGOSResults.
 */
using System;
using UnityEngine;
using KinematicCharacterController;
using MireZo;
using DG.Tweening;
using TMPro;
using Rewired;

public partial class PlayerBehaviour : MonoBehaviour, ICharacterController
{
    #region Evasion
    /// <summary>
    /// Commits a dodge using the dodgeDirection, dodgingFront and dodgingStay values already set,
    /// normally by SetDodgeDirection. With _goBack it forces a backward dodge instead. Front dodges
    /// get at least 1.0 s of invulnerability and other dodges at least 0.4 s.
    /// </summary>
    private void DoDodge(bool _goBack = false)
    {
        if (_goBack)
        {
            dodgingStay = false;
            dodgingFront = false;
            dodgeDirection = -ThisTransform.forward;

            // Both flags were cleared just above, so this resolves to -1, the non-front blend
            // value.
            float _dir = 0f;
            if (dodgingFront && !dodgingStay) { _dir = 1f; }
            else if (!dodgingFront && !dodgingStay) { _dir = -1f; }

            playerAnimator.SetFloat(animDodgeDirectionId, _dir);
        }

        // A dodge already in progress is ended first, so its velocity and invulnerability flag do
        // not carry into the new one.
        if (dodging) { dodging = false; dodgeVelocity = Vector3.zero; DodgeInvulnerability = false; }

        lastDodgeTime = Time.time;

        if (dodgingFront) { lastDirection = dodgeDirection; }

        // This only raises the timer, so a longer remaining invulnerability is never shortened.
        if (InvulnerabilityTimer < (dodgingFront ? 1.0f : 0.4f)) { InvulnerabilityTimer = dodgingFront ? 1.0f : 0.4f; }
        cooldownTackleByDodge = true;

        dodging = true;
        stopTime = 0f;

        dodgeCooldownTimer = dodgeCooldown;
        tackleDodgeCooldownTimer = 1f;

        // Dodging cancels any reload or consumable use in progress.
        if (reloading || UsingConsumable)
        {
            if (reloading) { reloading = false; }
            if (UsingConsumable) { UsingConsumable = false; }
        }

        // A front dodge with dodgingStay lasts dodgeFrontDurationTime + 0.2. A front dodge without
        // it lasts dodgeFrontDurationTime, and any non-front dodge lasts dodgeDurationTime.
        dodgeTimer = dodgingFront ? (dodgingStay ? (dodgeFrontDurationTime + 0.2f) : dodgeFrontDurationTime) : dodgeDurationTime;
        playerAnimator.CrossFadeInFixedTime("Dodge", 0.1f, 7, 0f);

        dodgeImpulseTimePosition = 0f;
        dodgeSound.Play(thisTransform);

        if (hasWeaponEquipped) { specialTargetTimer = GetEquippedWeaponAttackTime() * 1.5f; }

        #region Dodge Fear
        // Dodge fear runs at most once per room. Each dodge glows the meter slot for the current
        // count; when the count passes 2 (the third dodge), the count resets, the room is flagged,
        // the meter glows with -1 and fear drops. Hits over 2 damage in TakeDamage reset this
        // count.
        if (!MasterManager.Scene.CurrentRoom.DodgeFear)
        {
            GlowDodgeMeter(MasterManager.Scene.DodgeFearCount);
            MasterManager.Scene.DodgeFearCount++;

            if (MasterManager.Scene.DodgeFearCount > 2)
            {
                MasterManager.Scene.DodgeFearCount = 0;
                if (!MasterManager.Scene.CurrentRoom.DodgeFear)
                {
                    MasterManager.Scene.CurrentRoom.DodgeFear = true;

                    GlowDodgeMeter(-1);
                    GameCamera.DoCriticalFX();

                    DodgeMeterSnd.PlayIgnoringPause(Vector3.zero);
                    SetFear(-MasterManager.DODGE_FEAR_DECREASE_AMOUNT);
                }
            }
        }
        #endregion Dodge Fear
    }
    #endregion Evasion

    #region Tackle
    /// <summary>
    /// Starts a tackle unless canTackle is false. It cancels reload, consumable use, melee and
    /// flinch, and sets tackleHitting, which makes CanTakeDamage refuse damage unless the caller
    /// ignores tackle. The heading is _dir when _customDir is set. Otherwise it is the flat
    /// direction to the aimed target when aiming, or to the nearest enemy if one is found, or the
    /// player's forward.
    /// </summary>
    private void DoTackle(bool _customDir = false, Vector3 _dir = default(Vector3))
    {
        if (!canTackle) { return; }

        // The tackle voice is rate-limited by tackleSoundTimer, which is reset to 1.0 here.
        if (tackleSoundTimer <= 0.0f)
        {
            MasterManager.SelectedCharacterData.TackleSound.Play(1, thisTransform);
            tackleSoundTimer = 1.0f;
        }

        cooldownTackleByDodge = false;


        if (reloading)
        {
            reloading = false;
            playerAnimator.CrossFadeInFixedTime(emptyAnimID, 0.05f, 4);
        }

        if (UsingConsumable)
        {
            UsingConsumable = false;
            ShowWeaponModel = true;
            playerAnimator.CrossFadeInFixedTime(emptyAnimID, 0.05f, 6);
        }
        if (meleeTimer > 0f) { CancelMeleeAttack(true); }
        if (doingFlinch) { playerAnimator.CrossFadeInFixedTime(emptyAnimID, 0.05f, 9); StopFlinchForce(); }

        ignoreTackle = false;
        ignoreDodge = false;

        // Clears layers 3–6 and 8 so their current animations do not overlap the Tackle state
        // started on layer 7.
        playerAnimator.CrossFadeInFixedTime(emptyAnimID, 0.05f, 3);
        playerAnimator.CrossFadeInFixedTime(emptyAnimID, 0.05f, 4);
        playerAnimator.CrossFadeInFixedTime(emptyAnimID, 0.05f, 5);
        playerAnimator.CrossFadeInFixedTime(emptyAnimID, 0.05f, 6);
        playerAnimator.CrossFadeInFixedTime(emptyAnimID, 0.05f, 8);

        tackleHitting = true;
        TackleCooldownTimer = tackleCooldown;

        // A short 0.1 s shared cooldown, compared with the 1 s that DoDodge sets.
        tackleDodgeCooldownTimer = 0.1f;

        dodgeSound.Play(thisTransform);

        tackling = true;

        tackleTimer = tackleDurationTime;

        tackleImpulseTimePosition = 0f;

        tackleDirection = !_customDir ? thisTransform.forward : _dir;

        // A custom _dir may have any length, so it is normalized here; a zero vector stays zero in
        // Unity.
        tackleDirection.Normalize();

        if (!_customDir)
        {
            if (!AimingTarget)
            {
                EnemyBehaviour e = null;

                if (GetNearestEnemy(out e))
                {
                    // y is zeroed so height differences with the enemy do not tilt the tackle.
                    tackleDirection = e.transform.position - thisTransform.position;
                    tackleDirection.y = 0f;
                    tackleDirection.Normalize();
                }
            }
            else
            {
                // Aiming at target. Align tackle accordingly
                tackleDirection = (!targetIsEnemy ? CurrentTarget.TargetPoint().position : currentEnemy.transform.position) - thisTransform.position;
                tackleDirection.y = 0f;
                tackleDirection.Normalize();
            }
        }

        // Stored so that the next SetDodgeDirection measures its angles against the tackle
        // heading.
        lastDirection = tackleDirection;

        playerAnimator.CrossFadeInFixedTime("Tackle", 0.1f, 7, 0);

        stopTime = 0f;

        if (reloading || UsingConsumable)
        {
            if (reloading) { reloading = false; }
            if (UsingConsumable) { UsingConsumable = false; }
        }

        if (hasWeaponEquipped) { specialTargetTimer = GetEquippedWeaponAttackTime() * 1.5f; } // Prevents attacking after a tackle when special animation just finished
    }
    #endregion Tackle

    #region Dodging Tools
	/// <summary>
	/// Chooses dodgeDirection, dodgingFront and dodgingStay before DoDodge runs. Directions are
	/// built relative to the last dodgeable attack, or to the player's backward when none is valid:
	/// front points away from the attacker, with right and left perpendicular to it. Each candidate
	/// is tested with a 0.2-radius sphere cast 0.8 units long from 0.4 below the player, and the
	/// first unblocked one is used. If every candidate is blocked, the player dodges in place
	/// facing forward.
	/// </summary>
	public void SetDodgeDirection()
	{
        dodgeDirection = ThisTransform.forward;
        dodgingStay = false;
        dodgingFront = false;
        dodgeTackle = false;

        // Layer mask for the sphere casts; a hit on any masked layer rejects that direction.
        int _mask = 4608;

        Vector3 _targetDirection = validLastDodgeableAttack ? (thisTransform.position - lastDodgeableAttack.Trf.position) : -thisTransform.forward;
        _targetDirection.y = 0.0f;
        _targetDirection.Normalize();


        Vector3 _frontDodgeDirection = _targetDirection;
        Vector3 _rightDodgeDirection = Vector3.Cross(_targetDirection, Vector3.up.normalized);
        Vector3 _leftDodgeDirection = -_rightDodgeDirection;


        float _xAngle = Vector3.Angle(lastDirection, _rightDodgeDirection);
        float _xInvAngle = Vector3.Angle(lastDirection, _leftDodgeDirection);
        float _yAngle = Vector3.Angle(lastDirection, _frontDodgeDirection);

        // _rightHead means lastDirection is nearer right than left. _isCentered means it is nearer
        // front than either side. For example, lastDirection equal to front gives angles of 90, 90
        // and 0, so it is centered.
        bool _rightHead = _xAngle < _xInvAngle;
        bool _isCentered = (_yAngle < _xAngle) && (_yAngle < _xInvAngle);

        // DodgeDown attacks skip every directional test, which forces a stay dodge unless
        // CantDodgeDown overrides it below.
        bool _dodgeDown = (validLastDodgeableAttack && lastDodgeableAttack.DodgeDown);
        bool _dodgeSideways = (validLastDodgeableAttack && lastDodgeableAttack.DodgeSideways) || aiming && (validLastDodgeableAttack && lastDodgeableAttack.DodgeSidewaysWhileAiming);

        RaycastHit _ray;
        bool _noDir = true;
        Vector3 _dodgeDir = dodgeDirection;

        // Test order: front first when centered and no sideways dodge is required, then the side
        // nearest lastDirection, then the other side, then front again under the same conditions.
        if (!_dodgeDown)
        {
            if (_noDir && _isCentered)
            {
                if (!validLastDodgeableAttack || (validLastDodgeableAttack && !_dodgeSideways))
                {
                    _dodgeDir = _frontDodgeDirection;
                    _dodgeDir.y = 0f;
                    _dodgeDir.Normalize();
                    if (!Physics.SphereCast(thisTransform.position + (Vector3.down * 0.4f), 0.2f, _dodgeDir, out _ray, 0.8f, _mask)) { dodgeDirection = _dodgeDir; _noDir = false; }
                }
            }
        }

        if (!_dodgeDown)
        {
            if (_noDir)
            {
                _dodgeDir = _rightHead ? _rightDodgeDirection : _leftDodgeDirection;
                _dodgeDir.y = 0f;
                _dodgeDir.Normalize();

                if (!Physics.SphereCast(thisTransform.position + (Vector3.down * 0.4f), 0.2f, _dodgeDir, out _ray, 0.8f, _mask))
                {
                    dodgeDirection = _dodgeDir; _noDir = false;
                }
            }

            if (_noDir)
            {
                _dodgeDir = !_rightHead ? _rightDodgeDirection : _leftDodgeDirection;
                _dodgeDir.y = 0f;
                _dodgeDir.Normalize();

                if (!Physics.SphereCast(thisTransform.position + (Vector3.down * 0.4f), 0.2f, _dodgeDir, out _ray, 0.8f, _mask)) { dodgeDirection = _dodgeDir; _noDir = false; }
            }

            if (_noDir && _isCentered)
            {
                if (!validLastDodgeableAttack || (validLastDodgeableAttack && !_dodgeSideways))
                {
                    _dodgeDir = _frontDodgeDirection;
                    _dodgeDir.y = 0f;
                    _dodgeDir.Normalize();
                    if (!Physics.SphereCast(thisTransform.position + (Vector3.down * 0.4f), 0.2f, _dodgeDir, out _ray, 0.8f, _mask)) { dodgeDirection = _dodgeDir; _noDir = false; }
                }
            }
        }

        if (_noDir)
        {
            dodgingStay = true;
            dodgeDirection = ThisTransform.forward;
        }

        // A dodge counts as front when staying, or when HeadingValue of the chosen direction
        // against the player's forward exceeds 0.3.
        bool _front = dodgingStay || MathTools.HeadingValue(thisTransform.position, thisTransform.position + dodgeDirection * 2f, thisTransform.forward) > 0.3f;

        dodgingFront = _front;

        // CantDodgeDown attacks turn a stay dodge into a front dodge away from the attacker, even
        // though that direction's cast was blocked or skipped.
        if (validLastDodgeableAttack && lastDodgeableAttack.CantDodgeDown && dodgingStay)
        {
            dodgingStay = false;
            dodgingFront = true;
            dodgeDirection = _frontDodgeDirection;
        }

        // Animator blend value: 1 for front, -1 for non-front, 0 for staying.
        float _dir = 0f;
        if (dodgingFront && !dodgingStay) { _dir = 1f; }
        else if (!dodgingFront && !dodgingStay) { _dir = -1f; }

        playerAnimator.SetFloat(animDodgeDirectionId, _dir);
    }
    #endregion Dodging Tools

    #region Stamina Tools

    /// <summary>
    /// Subtracts _value and clamps the result to 0–6; for example, draining 2 from 1 gives 0. Every
    /// call, even with 0, restarts the recovery delay.
    /// </summary>
    public void DrainStamina(int _value)
    {
        Stamina -= _value;
        Stamina = Mathf.Clamp(Stamina, 0, 6);
        staminaStartToRecoverTimer = staminaStartToRecoverTime;
    }
	#endregion Stamina Tools

	#region Critical Tools
	/// <summary>
	/// Opens a 0.2 s critical window on _enemy, storing its CriticalPoint, starting the critical
	/// cooldown and highlighting the UI.
	/// </summary>
	private void StartCritical(EnemyBehaviour _enemy)
    {
        GameCamera.DoCriticalFX();

        criticalHitCooldownTimer = criticalHitCooldownTime;
        criticalHitTimer = 0.2f;
        Critical = true;

        CriticalPoint = _enemy.CriticalPoint;
        CriticalEnemyAffected = _enemy;

        UIIndicators.CriticalHighlight();
    }
	#endregion Critical Tools

	#region Fear
    /// <summary>
    /// Acts only on a true-to-false toggle: it kills the tween with id 998 and zeroes timedFear.
    /// Any other pair of values does nothing.
    /// </summary>
    public void TimedFear(bool _prevToggle, bool _toggle = false)
    {
        if (_prevToggle && !_toggle)
        {
            DG.Tweening.DOTween.Kill(998, false);
            timedFear = 0.0f;
        }
    }

    /// <summary>
    /// Adds _fear to fear, or sets fear to it when _additive is false, clamped to 0–100, then
    /// reacts to the change. A zero _fear returns early, so a non-additive call with 0 leaves fear
    /// unchanged. Warp, particle and audio reactions need _playFearAnim and a real change in the
    /// clamped value; at 98, adding 10 gives 100 and plays the rise effects.
    /// </summary>
    public void SetFear(int _fear, bool _additive = true, bool _playGlitchSequence = true, bool _playFearAnim = true)
    {
        if (_fear == 0) { return; }

        FearLevel _prevLevel = Fear;
        int _prev = fear;

        if (_additive)
        {
            fear = Mathf.Clamp(fear + _fear, 0, 100);
        }
        else
        {
            fear = Mathf.Clamp(_fear, 0, 100);
        }

        FearLevel _currentLevel = Fear;

        if (_prevLevel != _currentLevel)
        {
            // Subscribers get the new level only when the change crosses a level boundary.
            if (MasterManager.Scene.OnFearLevelChanged != null) { MasterManager.Scene.OnFearLevelChanged(Fear); }
        }

        if (_playFearAnim && _prev != fear)
        {
            // At 50 or more the warp effect is on. Below 50 it is off, and an active vines lock
            // wait is capped at 1 s.
            if (fear >= 50) { MasterManager.Scene.ToggleFearWarpEffect(true); }
            else
            {
                MasterManager.Scene.ToggleFearWarpEffect(false);

                if (MasterManager.Scene.VinesEnabled)
                {
                    if (MasterManager.Scene.VinesLockWaitTimer > 1.0f) { MasterManager.Scene.VinesLockWaitTimer = 1.0f; }
                }
            }
        }

        #region Particles
        if (_playFearAnim && _prev < fear)
        {
            // _playGlitchSequence bypasses the particle wait, so only calls without it are
            // throttled by fearParticleWaitTimer. Rises of 5 or less never play particles.
            if (_playGlitchSequence) { fearParticleWaitTimer = 0f; }

            if (fearParticleWaitTimer <= 0.0f && _fear > 5)
            {
                FearParticleEffect.Play();

                FearAO.Play(thisTransform);
                fearParticleWaitTimer = fearParticleWaitTime;
            }
        }


        if (_playFearAnim && _prev > fear)
        {
            FearOutParticleEffect.Play();

            FearOutAO.Play(thisTransform);
            fearDecreasedTimer = 2.0f;
        }
        #endregion Particles

        // Entering Extreme starts the whispers, a strong 0.2 s vibration and a hit sound; leaving
        // Extreme stops the whispers.
        if (_prevLevel != FearLevel.Extreme && _currentLevel == FearLevel.Extreme)
        {
            MasterManager.Scene.PlayWhisperings();
            MasterManager.InputManager.Vibrate(MasterManager.InputManager.HIGH_LEVEL_VIBRATION.x, MasterManager.InputManager.HIGH_LEVEL_VIBRATION.y, 0.2f, 0.2f, true);

            MasterManager.Scene.FullFearHitAO.PlayIgnoringPause(Vector3.zero);
        }

        if (_prevLevel == FearLevel.Extreme && _currentLevel != FearLevel.Extreme)
        {
            MasterManager.Scene.StopWhisperings();
        }

        if (_prev < fear)
        {
            Color _goalColor;
            // Any running fade is killed first so it cannot override the new values. The bar jumps
            // to the new fill (fear 40 gives 0.4), shows at full alpha, then fades over 0.35 s on
            // unscaled time.
            DG.Tweening.DOTween.Kill(FearHighlight, false);

            float _goalValue = fear / 100.0f;
            FearHighlight.fillAmount = _goalValue;
            _goalColor = FearHighlight.color;
            _goalColor.a = 1f;
            FearHighlight.color = _goalColor;
            FearHighlight.DOFade(0.0f, 0.35f).SetId(FearHighlight).SetUpdate(true);
        }

        FadeInStatus(true);

        if (_currentLevel != FearLevel.Extreme)
        {
            DOTween.Kill(999); //Fear asphyxia
        }
    }

    /// <summary>
    /// Shows the status display and clears the fearDecreasedTimer that fear drops in SetFear start.
    /// </summary>
    public void ScareEventFear()
    {
        ShowStatus = true;
        fearDecreasedTimer = 0.0f;
    }

    /// <summary>
    /// Deals 10 damage with a flinch through TakeDamage, so it obeys CanTakeDamage and
    /// invulnerability like any other hit.
    /// </summary>
    private void HurtPlayerByFear()
    {
        TakeDamage(10, Vector3.forward, true);
    }
    #endregion Fear

    #region Damage Tools
    /// <summary>
    /// Refuses damage while invulnerability time remains, while tackleHitting, during a scripted
    /// animation, in a cutscene, or when dead. The flags can ignore the first three conditions but
    /// not the last two.
    /// </summary>
    public bool CanTakeDamage(bool _ignoreTackle = false, bool _ignoreInvulnerability = false, bool _ignoreDoingScriptedAnimation = false)
    {
        if
        (
            (!_ignoreInvulnerability && InvulnerabilityTimer > 0f) ||
            (!_ignoreTackle && tackleHitting) ||
            (!_ignoreDoingScriptedAnimation && DoingScriptedAnimation) ||
            cutscene ||
            isDead
        ) { return false; }

        if (cutscene) { return false; }

        return true;
    }

    /// <summary>
    /// Returns false only when CanTakeDamage refuses. Otherwise it applies the hit and returns
    /// true, even when Invulnerable reduces the damage to 0. Damage is scaled by one minus the
    /// ThickSkin perk value, and by 0.75 when the room has exactly three enemy instances, then
    /// rounded. For example, 10 damage with a 0.2 perk and three enemies gives 10 × 0.8 × 0.75 = 6.
    /// </summary>
    public bool TakeDamage(int _damage, Vector3 _direction, bool _doFlinch = true, int _fear = 0, bool _ignoreTackle = false, bool _ignoreInvulnerability = false, bool _ignoreDoingScriptedAnimation = false)
    {
        if (!CanTakeDamage(_ignoreTackle, _ignoreInvulnerability, _ignoreDoingScriptedAnimation)) { return false; }

        if (Invulnerable) { _damage = 0; }

        _fear = _damage > 2 ? 5 : 0;
        if (_damage > 2) { MasterManager.Scene.DodgeFearCount = 0; }

        if (!isDead && _doFlinch)
        {
            GameCamera.SetFirstPerson(false, false);
            if (!playingScriptedAnimation && stopAimingTime > 0f) { stopAimingTime = 0.25f; }
            SetStopTime(0.25f, true, false, true);
        }

        if (!isDead)
        {
            if (_doFlinch)
            {
                if (hasWeaponEquipped && currentWeaponModel.HasMuzzleFlash) { currentWeaponModel.MuzzleFlash.Stop(); }

                // During reload, consumable use, a scripted animation, a dodge or an aim stop, the
                // flinch plays on layer 12 and those actions are not cancelled. Otherwise the
                // tackle is cancelled and layers 8, 3 and 11 are cleared before the flinch plays
                // on layer 9.
                if (UsingConsumable || reloading || playingScriptedAnimation || dodging || stopAimingTime > 0f) { playerAnimator.Play("Flinch", 12, 0.0f); }
                else
                {
                    CancelTackle(true);

                    playerAnimator.CrossFadeInFixedTime(emptyAnimID, 0.05f, 8, 0f, 0f);
                    playerAnimator.CrossFadeInFixedTime(emptyAnimID, 0.05f, 3);
                    playerAnimator.CrossFadeInFixedTime("Exit", 0.01f, 11, 0.0f);

                    playerAnimator.CrossFadeInFixedTime("Flinch", 0.05f, 9, 0.0f, 0.0f);
                }
            }

            // Knockback strength is the input vector's length × 2.5, so a zero direction pushes
            // along -forward with zero strength.
            StartFlinchForce(SmallHit, _direction != Vector3.zero ? _direction.normalized : -Vector3.forward, _direction.magnitude * 2.5f);
        }

        if (!isDead)
        {
            if (_damage > 0)
            {
                FadeInStatus(true);
                float _regen = MasterManager.Perks.GetEquippedPerkValue(MasterManager.SaveGameManager.CurrentData.GameData.EquippedPerksValues.ThickSkin, 0, true);
                float _realReduction = 1f - _regen;

                float _realDmg = _damage;
                _realDmg *= _realReduction;

                if (MasterManager.Scene.CurrentRoom.EnemyManagement.EnemyInstances.Count == 3)
                {
                    float _comboTank = 0.75f;
                    _realDmg *= _comboTank;
                }

                int _remainingHealth = Health;
                _remainingHealth -= Mathf.RoundToInt(_realDmg);

                // Second chance needs the SecondChance perk and a random coin flip, which is
                // rolled on every damaging hit.
                bool _willSecondChance = MasterManager.Perks.GetEquippedPerkValue(MasterManager.SaveGameManager.CurrentData.GameData.EquippedPerksValues.SecondChance, 0, true) > 0.0f && MathTools.RandomBool;

                // Health drops normally unless this hit would kill, second chance is unused and
                // the roll succeeded; in that case health is set to 0 directly and
                // ConsumableEffect(70) runs.
                if (_remainingHealth > 0 || secondChancedUsed || (_remainingHealth <= 0 && !_willSecondChance))
                {
                    Health -= Mathf.RoundToInt(_realDmg);
                }
                else
                {
                    health = 0;
                    ConsumableEffect(70);
                }

                healthbar.HitAnimation();
            }
        }

        // isDead is checked again after the health change, so a killing hit stops the game timer
        // and starts the death animation here.
        if (isDead)
        {
            MasterManager.GameTimer.StopTimer();
            DeathAnimation(true);
        }
        else if (_doFlinch)
        {
            MasterManager.SelectedCharacterData.GruntSound.Play(1, thisTransform);
        }

        // Every accepted hit leaves at least a 0.25 s dodge penalty and 0.3 s of invulnerability.
        if (dodgePenaltyTime < 0.25f) { dodgePenaltyTime = 0.25f; }
        if (InvulnerabilityTimer < 0.3f) { InvulnerabilityTimer = 0.3f; }

        return true;
    }
    #endregion Damage Tools

    #region Gameover Tools
    private void LaunchGameOverScreen()
    {
        ShowGameOverScreen();
    }

    /// <summary>
    /// Freezes scene time, leaves first person and fades the ambient sources over 1 s. A cinematic
    /// fade then calls ShowGameOverText. Stats and save changes happen only when _calculateStats is
    /// true, so LaunchGameOverScreen skips them.
    /// </summary>
    public void ShowGameOverScreen(bool _calculateStats = false)
    {
        MasterManager.Scene.TimeScale = 0f;

        if (MasterManager.Scene.Player.GameCamera.FirstPerson) { MasterManager.Scene.Player.GameCamera.SetFirstPerson(false, false); }
        if (MasterManager.Scene.GeneralAmbient.IsPlaying) { MasterManager.Scene.GeneralAmbient.FadeOut(1f); }

        for (int _i = 0; _i < MasterManager.Scene.CurrentRoom.ExtraAmbientSources.Count; _i++)
        {
            if (MasterManager.Scene.CurrentRoom.ExtraAmbientSources[_i].IsPlaying) { MasterManager.Scene.CurrentRoom.ExtraAmbientSources[_i].FadeOut(1f); }
        }

        CinematicFade(true, 1f, 0f, true, ShowGameOverText);

        GameOverSnd.PlayIgnoringPause(979797, Vector3.zero);

        gameOverTimer = 0f;

        if (_calculateStats) { CalculateFinalRunStats(); }
    }

    /// <summary>
    /// Enters the in-game menu state and fades out, calling PlayerInventory.OnExitMenu when the
    /// fade ends.
    /// </summary>
    public void FadeOutToMenu()
    {
        MasterManager.Scene.InGameMenu = true;
        if (MasterManager.Scene.Player.GameCamera.FirstPerson) { MasterManager.Scene.Player.GameCamera.SetFirstPerson(false, false); }
        MasterManager.Scene.MenuID = 1000;

        CinematicFade(true, 1f, 0f, true, PlayerInventory.OnExitMenu);
    }

    /// <summary>
    /// Enters cutscene mode and fades the localized text in over 5 s. It also tweens gameOverTimer
    /// to 1 over 5 s, and the end of that tween, not the text fade, triggers GameOverPreExit.
    /// SetUpdate(true) keeps both tweens running while TimeScale is 0.
    /// </summary>
    private void ShowGameOverText()
    {
        StartCutscene(true, false);

        GameOverText.text = MasterManager.LocalizationManager.GetString("UI_YouAreDead");

        DOTween.Kill(GameOverTextGroup);
        GameOverTextGroup.alpha = 0f;
        GameOverTextGroup.DOFade(1.0f, 5.0f).SetUpdate(true);
        DOTween.To(() => gameOverTimer, x => gameOverTimer = x, 1f, 5f).SetEase(Ease.OutCirc).SetUpdate(true).OnComplete(GameOverPreExit);
    }

    /// <summary>
    /// Fades the text out over 1 s, then opens the stats screen.
    /// </summary>
    private void GameOverPreExit()
    {
        DOTween.Kill(GameOverTextGroup);
        GameOverTextGroup.DOFade(0f, 1.0f).SetUpdate(true).OnComplete(ShowGameOverStats);
    }

    /// <summary>
    /// Resets both stats buttons to their default look, then fades in the panel, the time after 1
    /// s, the progress after 2.2 s, and the coins through a sequence whose end starts
    /// AnimateGOSResults. The groups start hidden only if CalculateFinalRunStats set their alpha to
    /// 0.
    /// </summary>
    public void ShowGameOverStats()
    {
        MasterManager.Scene.InGameMenu = true;
        MasterManager.Scene.MenuID = 99;

        GOSExitCursor.color = GOSCursorDefaultColor;
        GOSExitText.font = GOSRegularFont;

        GOSQuickRestartCursor.color = GOSCursorDefaultColor;
        GOSQuickRestartText.font = GOSRegularFont;

        GameOverStatsGO.SetActive(true);
        GOSParentGroup.DOFade(1.0f, 1.0f).SetUpdate(true);

        GOSTimeTxt.text = MasterManager.GameTimer.GetTimeString();

        GOSTimeGroup.DOFade(1.0f, 1.0f).SetDelay(1.0f).SetUpdate(true);
        GOSProgressGroup.DOFade(1.0f, 1.0f).SetDelay(2.2f).SetUpdate(true);

        Sequence _s = DOTween.Sequence();
        _s.AppendInterval(2.2f);
        _s.Append(GOSCoinsEarnedGroup.DOFade(1.0f, 1.0f));
        _s.SetUpdate(true);
        _s.OnComplete(AnimateGOSResults);
    }

    public void CalculateFinalRunStats()
    {
        GOSTimeGroup.alpha = 0f;
        GOSProgressGroup.alpha = 0f;
        GOSCoinsEarnedGroup.alpha = 0f;

        // Progress is PuzzlesProgress out of 21, as a rounded percentage clamped to 1–100. For
        // example, 7 gives 33.3, which rounds to 33, and 0 gives 1.
        GOSProgressPercentage = MasterManager.Scene.PuzzlesProgress / 21.0f;
        GOSProgressPercentage *= 100;
        GOSProgressPercentage = Mathf.Clamp(Mathf.RoundToInt(GOSProgressPercentage), 1, 100);

        float _earnedCoins = GOSProgressPercentage * MasterManager.COINS_PER_PERCENTAGE;

        // Only one multiplier applies, checked in the order phoenix, hourglass, tree.
        if (MasterManager.Scene.PhoenixKeyObtained) { _earnedCoins *= MasterManager.COINS_MULTIPLIER_PHOENIX_KEY; }
        else if (MasterManager.Scene.HourglassKeyObtained) { _earnedCoins *= MasterManager.COINS_MULTIPLIER_HOURGLASS_KEY; }
        else if (MasterManager.Scene.TreeKeyObtained) { _earnedCoins *= MasterManager.COINS_MULTIPLIER_TREE_KEY; }

        GOSCollectedCoins = Mathf.RoundToInt(_earnedCoins);

        // The text shows the balance before the coins are added; the saved balance then grows and
        // is capped at 99999.
        GOSCurrentCoinsText.text = MasterManager.SaveGameManager.CurrentData.GameData.Coins.ToString();
        MasterManager.SaveGameManager.CurrentData.GameData.Coins += GOSCollectedCoins;
        MasterManager.SaveGameManager.CurrentData.GameData.Coins = Mathf.Clamp(MasterManager.SaveGameManager.CurrentData.GameData.Coins, 0, 99999);

        // Every call adds one try, and only 100 percent runs count as completed.
        MasterManager.SaveGameManager.CurrentData.GameStats.Tries++;
        float _time = MasterManager.GameTimer.GetTime();
        // Best time counts only completed runs; on those, an unset best time of 0 or less is always replaced.
        if (GOSProgressPercentage >= 100.0f && (_time < MasterManager.SaveGameManager.CurrentData.GameStats.BestTime || MasterManager.SaveGameManager.CurrentData.GameStats.BestTime <= 0f)) { MasterManager.SaveGameManager.CurrentData.GameStats.BestTime = _time; }
        if (GOSProgressPercentage >= 100.0f) { MasterManager.SaveGameManager.CurrentData.GameStats.RunsCompleted++; }

        // Writes the updated coins and stats to the save.
        MasterManager.SaveGameManager.SaveUserConfig();
    }

    /// <summary>
    /// Runs two 4 s linear tweens on unscaled time, both with this object as id. The progress
    /// display value goes from 0 to 100 through UpdateGOSProgress and ends in
    /// CheckGOS100Percentage. The coin display value goes from 0 to 2600 through UpdateGOSCoins,
    /// and its sequence ends in GameOverStatsButtonDelay.
    /// </summary>
    public void AnimateGOSResults()
    {
        GOSProgressPercentageAnim = 0;
        DOTween.To(() => GOSProgressPercentageAnim, x => GOSProgressPercentageAnim = x, 100, 4.0f).SetId(this).SetEase(Ease.Linear).SetUpdate(true).OnUpdate(UpdateGOSProgress).OnComplete(CheckGOS100Percentage);

        GOSCollectedCoinsAnim = 0;
        int _coinGoal = Mathf.RoundToInt(2600.0f);
        GOSCurrentCoinsGroup.DOFade(1.0f, 0.25f).SetUpdate(true);
        Sequence _s = DOTween.Sequence();
        _s.Append(DOTween.To(() => GOSCollectedCoinsAnim, x => GOSCollectedCoinsAnim = x, _coinGoal, 4.0f).SetId(this).SetEase(Ease.Linear).OnUpdate(UpdateGOSCoins));
        _s.SetUpdate(true);
        _s.OnComplete(GameOverStatsButtonDelay);
    }

    /// <summary>
    /// Only a completed run (100 percent) gets the flash, sound and vibration.
    /// </summary>
    private void CheckGOS100Percentage()
    {
        if (GOSProgressPercentage >= 100.0f)
        {
            MasterManager.Menu.FlashScreen();
            GOS1ooSnd.PlayIgnoringPause(Vector3.zero);
            MasterManager.InputManager.Vibrate(MasterManager.InputManager.MID_LEVEL_VIBRATION.x, MasterManager.InputManager.MID_LEVEL_VIBRATION.y, 0.2f, 0.2f, true);
        }
    }
    #endregion Gameover Tools
} // PlayerBehaviour.cs
