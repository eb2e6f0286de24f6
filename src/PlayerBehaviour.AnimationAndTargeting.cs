/*
 * Runs per-frame player logic for menu input, animation and aim targeting. InventoryLogic and
 * PauseLogic turn button presses into inventory, map, collectables or pause menu changes, but only
 * when no combat, movement or cutscene state blocks them. PlayerAnimation feeds the Animator, the
 * FinalIK effectors and the look-at target from the current state. For targeting,
 * GetNearestTargetables keeps nearestTargetables sorted nearest first, and each target's Listed
 * flag mirrors its membership. DetermineNearestTargetableObject and ChangeTargetable then pick
 * from that list, sharing targetFound, noTargets, targetableIndex and CurrentTarget.
 */
using MireZo;
// using MireZo.Admin;
// using MireZo.Check;
using DG.Tweening;
using KinematicCharacterController;
using Rewired;
using RootMotion.FinalIK;
using System;
using System.Collections.Generic;
using TMPro;
using UnityEngine;
using UnityEngine.Rendering.PostProcessing;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

public partial class PlayerBehaviour : MonoBehaviour, ICharacterController
{
    /// <summary>
    /// Returns true only when an interactable in pickup range needs no lockpick, has an IRetrieve
    /// component, and has no null entry in RequiredObjects; an empty RequiredObjects list counts as
    /// true. On a null entry it returns false, but _retrieve still holds the component.
    /// </summary>
    public bool CurrentInteractableIsRetrieve(out IRetrieve _retrieve)
    {
        if(InteractableObjectInPickupRange && !interactableObject.NeedLockpick)
        if (interactableObject.InteractableComponent.TryGetComponent<IRetrieve>(out IRetrieve _type))
        {
                _retrieve = _type;
                foreach (ItemObject item in _type.RequiredObjects)
                {
                    if (item == null)
                    {
                        return false;
                    }
                }
                return true;
        }
    
        _retrieve = null;
        return false;
    }

    void AptitudeLogic()
    {
        switch (MasterManager.SelectedCharacterData.CharacterID)
        {
            case 0:
                break;
            case 1:
                break;
            case 2:
                break;
            case 3:
                break;
            case 4:
                break;
        }
    }

    /// <summary>
    /// Hides both the message text and its background, so neither is left showing alone.
    /// </summary>
    public void DisableInteractionInfo()
    {
        InteractionMessage.enabled = false;
        InteractionMessageBG.enabled = false;
    }
    /// <summary>
    /// Pushes the stored alpha field onto the canvas group; changing the field has no visible
    /// effect until this runs.
    /// </summary>
    void UpdateInteractionInfoAlpha()
    {
        InteractionMessageCanvasGroup.alpha = interactionInfoCanvasGroupAlpha;
    }

    /// <summary>
    /// InventoryLogic ignores inventory and map buttons while this timer is positive, so a value of
    /// 0.3 blocks reopening for that long.
    /// </summary>
    public void SetInventoryCooldown(float _time = 0.3f)
    {
        inventoryCooldownTimer = _time;
    }

    void InventoryLogic()
    {
        // Either pending timer blocks every inventory and map toggle this frame.
        if (interactionInputWaitTimer > 0 || inventoryCooldownTimer > 0) { return; }

        if (MasterManager.Scene.InGameMenu && MasterManager.Scene.MenuID == (int)InGameMenuID.Message) { return; } //IF MESSAGE IS SHOWN, RETURN    

        // With a menu open, only the inventory, collectables and map viewer menus let input
        // through, so the same button can close them. With no menu open, input is allowed unless a
        // cutscene plays.
        bool notCutscene = MasterManager.Scene.InGameMenu ?
                                                            (MasterManager.Scene.MenuID == (int)InGameMenuID.Inventory)
                                                            || (MasterManager.Scene.MenuID == (int)InGameMenuID.CollectablesManager)
                                                            || (MasterManager.Scene.MenuID == (int)InGameMenuID.MapViewer)
                                                            : !cutscene;

        // Any active combat, movement, recovery or scripted state blocks the menus, so they never
        // open in the middle of an action.
        if (
            (MasterManager.InputManager.InventoryButton || MasterManager.InputManager.MapButton) &&
            notCutscene &&
            !holdAimingAfterShoot &&
            !holdAimingAfterLastEnemy &&
            !aiming &&
            !isDead &&
            !Critical &&
            !tackling &&
            !dodging &&
            tackleFreezeTimer <= 0f &&
            stopTime <= 0 &&
            stopAimingTime <= 0 &&
            freezeRotationTime <= 0 &&
            attackDelayTime <= 0 &&
            !UsingConsumable &&
            !reloading &&
            !doingFlinch &&
            !PlayerInventory.StopInventory
            )
        {
            holdAimingAfterLastEnemy = false;
            holdAimingAfterShoot = false;

            // The inventory button takes priority; the map button is read only when the inventory
            // button is not pressed.
            if (MasterManager.InputManager.InventoryButton)
            {
                // Toggles the inventory unless the collectables or map viewer menu is open. In
                // those two menus the inventory button closes them instead, as handled below.
                if (!MasterManager.Scene.InGameMenu || (MasterManager.Scene.MenuID != (int)InGameMenuID.CollectablesManager && MasterManager.Scene.MenuID != (int)InGameMenuID.MapViewer))
                {
                     // While an item exchange is pending, the pickup's OnIgnore callback fires
                     // before the toggle closes the inventory.
                     if (PlayerInventory.Show && PlayerInventory.exchangingItem) { PlayerInventory.pickableObject.OnIgnore?.Invoke(); }
                     PlayerInventory.ShowInventory(!PlayerInventory.Show, true, true, false);
                }

                if (MasterManager.Scene.InGameMenu && MasterManager.Scene.MenuID == (int)InGameMenuID.CollectablesManager)
                {
                    PlayerInventory.ShowFiles(false, true, true, true);
                }

                if (MasterManager.Scene.InGameMenu && MasterManager.Scene.MenuID == (int)InGameMenuID.MapViewer)
                {
                    PlayerInventory.ShowMap(false, true, true);
                }

            } else if (MasterManager.InputManager.MapButton)
            {
                // The map opens only outside menus and cutscenes and closes only from the map
                // viewer; from the inventory the map button does nothing.
                if (!MasterManager.Scene.InGameMenu && !cutscene)
                {
                    PlayerInventory.ShowMap(true, true, true);
                } else if(MasterManager.Scene.InGameMenu && MasterManager.Scene.MenuID == (int)InGameMenuID.MapViewer)
                {
                    PlayerInventory.ShowMap(false, true, true);
                }
            }

        }
    }


    /// <summary>
    /// Opens the pause menu only when no in-game menu or cutscene is active. Unlike InventoryLogic,
    /// it does not wait on inventoryCooldownTimer, stopAimingTime or holdAimingAfterShoot.
    /// </summary>
    void PauseLogic()
    {
        if(interactionInputWaitTimer > 0) { return; }

        bool notCutscene = !MasterManager.Scene.InGameMenu && !cutscene;

        if(MasterManager.InputManager.PauseButton && notCutscene
            && !holdAimingAfterLastEnemy
            && !aiming
            && !isDead
            && !Critical
            && !tackling
            && !dodging
            && tackleFreezeTimer <= 0f
            && stopTime <= 0
            && freezeRotationTime <= 0
            && attackDelayTime <= 0
            && !UsingConsumable
            && !reloading
            && !doingFlinch
            && !PlayerInventory.StopInventory)
        {
            holdAimingAfterLastEnemy = false;
            FadeOutStatus(false);
            MasterManager.Menu.ToggleMenu(true);
            MasterManager.Menu.PlayUISound(MasterManager.Menu.ConfirmSnd, true);

        }
    }

    /// <summary>
    /// Runs each frame while time is not paused. It keeps the cursor locked, derives HurtPose from
    /// health at or below 30, and blends IK weights and Animator parameters from the current
    /// movement and combat state.
    /// </summary>
    void PlayerAnimation()
    {
        if (Time.timeScale == 0) { return; } //IF GAME IS PAUSED DONT UPDATE ANIMATION; 

        if(Cursor.lockState != CursorLockMode.Locked) { Cursor.lockState = CursorLockMode.Locked; }

        HurtPose = health <= 30;

        if (hasWeaponEquipped && showWeaponModel && !updateWeaponModel)
        {
            // The weapon model uses its alternate position only in the hurt pose and only when not
            // aiming or holding aim.
            CurrentWeaponModel.AlternatePosition = HurtPose && !aimingTarget && !holdAimingAfterShoot && !HoldAimingAfterLastEnemy;
        }

        // The hurt weights go toward 1 only when hurt and not busy. While aiming the target is 0
        // and the rate is 10, so the hurt pose drops quickly; otherwise the left hand eases at 5
        // and the body at 2.
        MathTools.ExponentialLerp(ref hurtWeight, (HurtPose && !DoingScriptedAnimation && !dodging && !UsingConsumable && !reloading && !aimingTarget && !holdAimingAfterShoot && !HoldAimingAfterLastEnemy && !tackling) ? 1f : 0f, aimingTarget ? 10f : 5f);
        MathTools.ExponentialLerp(ref hurtBodyWeight, (HurtPose && !DoingScriptedAnimation && !dodging && !UsingConsumable && !reloading && !aimingTarget && !holdAimingAfterShoot && !HoldAimingAfterLastEnemy && !tackling) ? 1f : 0f, aimingTarget ? 10f : 2f);

        // The left hand gets both position and rotation weight, while the body effector gets
        // position weight only.
        fullBodyIK.solver.SetEffectorWeights(FullBodyBipedEffector.LeftHand, hurtWeight, hurtWeight);
        fullBodyIK.solver.SetEffectorWeights(FullBodyBipedEffector.Body, hurtBodyWeight, 0f);

        bool _lookAt = false;

        // When more than one look-at source applies, the last one written wins: a scare event
        // overrides first person, and the interactable needs both of them off.
        if (!aimingTarget)
        {
            if (!firstPerson && !ScareEvent.ScareEventStarted && InteractableObjectInPickupRange && interactableObject.LookAt)
            {
                lookAtTarget.position = MathTools.ExponentialLerp(lookAtTarget.position, interactableObject.LookAtPoint().position, 5f);
                _lookAt = true;
            }

            if (firstPerson)
            {
                lookAtTarget.position = MathTools.ExponentialLerp(lookAtTarget.position, GameCamera.FPSCameraPOS.position + GameCamera.ThisTransform.forward * 2f, 5f);
                _lookAt = true;
            }

            if (ScareEvent.ScareEventStarted)
            {
                lookAtTarget.position = MathTools.ExponentialLerp(lookAtTarget.position, ScareEvent.CurrentScareEvent.LookPoint.position, 5f);
                _lookAt = true;

            }
        }

        lookAt = _lookAt;

        // The look-at weight rises at rate 5 and fades more slowly at rate 2.
        MathTools.ExponentialLerp(ref lookAtWeight, lookAt ? 1f : 0f, lookAt ? 5f : 2f);

        lookAtIK.solver.SetLookAtWeight(lookAtWeight);

        bool lastStateWallInFront = wallInFront;

        // A wall counts as in front when the check is not ignored, the character is nearly still
        // (base speed under 0.05), and the heading of lastDirection against forward is positive.
        wallInFront = !ignoreWallInFront && CharacterMotor.BaseVelocity.magnitude < 0.05f && MathTools.HeadingValue(thisTransform.position, thisTransform.position + lastDirection, thisTransform.forward) > 0;

        // Only the frame where the wall is first detected sets stopRunningTime, not every frame it
        // persists.
        if(!lastStateWallInFront && wallInFront)
        {
            stopRunningTime = 0.4f;
        }

        // Speed as a fraction of full movement speed, clamped to 0..1.
        float velocity = Mathf.Clamp01(CharacterMotor.BaseVelocity.magnitude / multipliedMovementSpeed);

        float staminaReload = 1f;

        // Stamina 5 down to 1 lowers the multiplier in steps of 0.02, from 0.98 to 0.9; any other
        // value keeps 1. For example, stamina 3 while hurt blends toward 0.8 × 0.94 = 0.752.
        if (stamina == 5) { staminaReload = 0.98f; }
        if (stamina == 4) { staminaReload = 0.96f; }
        if (stamina == 3) { staminaReload = 0.94f; }
        if (stamina == 2) { staminaReload = 0.92f; }
        if (stamina == 1) { staminaReload = 0.9f; }

        reloadWalkSpeedLerp = MathTools.ExponentialLerp(reloadWalkSpeedLerp, (HurtPose ? 0.8f : 1f) * staminaReload, 10f);


        // Unarmed, all three weapon animation indices fall back to 0.
        float normalIndex = hasWeaponEquipped ? EquippedWeapon.WeaponData.NormalAnimationIndex : 0;
        float aimingIndex = hasWeaponEquipped ? EquippedWeapon.WeaponData.AimingAnimationIndex : 0;
        float hurtIndex = hasWeaponEquipped ? EquippedWeapon.WeaponData.HurtAnimationIndex : 0;

        MathTools.ExponentialLerp(ref movementBlending, playerVelocity.magnitude / multipliedMovementSpeed, 10f);

        // Moving past a blend of 0.2 raises specialTargetTimer to at least 0.2; a larger value is
        // left alone.
        if (movementBlending > 0.2f && specialTargetTimer < 0.2f)
        {
            specialTargetTimer = 0.2f;
        }

        playerAnimator.SetFloat(animNormalWeaponIndexId, normalIndex);
        playerAnimator.SetFloat(animAimingWeaponIndexId, aimingIndex);
        playerAnimator.SetFloat(animHurtWeaponIndexId, hurtIndex);
        playerAnimator.SetFloat(animMovementBlendingId, movementBlending);
        playerAnimator.SetBool(animWalkingId, walking);
        playerAnimator.SetBool(animHurtId, HurtPose);

        // Movement animation is suppressed during a tackle or while the melee timer is still
        // running.
        playerAnimator.SetBool(animMovingId, moving && !tackling && meleeTimer <= 0);
        playerAnimator.SetBool(animWallInFrontId, moving && velocity < 0.05f && wallInFront);

        // A scripted animation clears both hold-aim flags before the aiming bool is set, so only
        // aimingTarget can keep the aim pose then.
        if (playingScriptedAnimation)
        {
            holdAimingAfterLastEnemy = false;
            holdAimingAfterShoot = false;
        }
        playerAnimator.SetBool(animAimingId, aimingTarget || holdAimingAfterLastEnemy || holdAimingAfterShoot);

        playerAnimator.SetFloat(animMovementX, movementAxisVisual.x);
        playerAnimator.SetFloat(animMovementY, movementAxisVisual.y);

        playerAnimator.SetFloat(animReloadWalkSpeedID, reloadWalkSpeedLerp);

        // The equipped QuickReload perk value drives the Animator's reload speed directly.
        float quickReload = MasterManager.Perks.GetEquippedPerkValue(MasterManager.SaveGameManager.CurrentData.GameData.EquippedPerksValues.QuickReload, 0, false);
        playerAnimator.SetFloat(animReloadSpeedID, quickReload);

        //CHECK LOCAL SIGNED ANGLE
        float signedAngle = SignedAngle(new Vector3(lastDirection.x, 0, lastDirection.z), transform.forward);

        // Maps the signed angle (-180..180) onto 0..360. For example, -30 becomes 30 and +30
        // becomes 330. The sine and cosine below then give (0,1) when lastDirection matches
        // forward, and +90 gives 270, which is (-1,0).
        if (signedAngle < 0)
        {
            signedAngle = signedAngle * -1f;
        }
        else
        {
            signedAngle = (360 - signedAngle);
        }

        float angle = Mathf.Deg2Rad * signedAngle;

        // When there is no directional input, the visual axis slerps back to zero at rate 14.
        MathTools.ExponentialSlerp(ref movementAxisVisual, (movementDirection.x != 0 && moving || movementDirection.y != 0 && moving) ? new Vector2(Mathf.Sin(angle), Mathf.Cos(angle)) : Vector2.zero, 14f);

    }
    /// <summary>
    /// Takes the unsigned angle and signs it by the Y of the cross product. Unity's Mathf.Sign
    /// returns 1 for 0, so parallel or opposite vectors give 0 or +180.
    /// </summary>
    float SignedAngle(Vector3 _a, Vector3 _b)
    {
        return Vector3.Angle(_a, _b) * Mathf.Sign(Vector3.Cross(_a, _b).y);
    }

    /// <summary>
    /// _foot 1 uses the right foot, and 2 or -1 the left foot, each at body height; any other value
    /// uses the body position.
    /// </summary>
    public void FootstepSFX(int _foot = 0)
    {
        Vector3 position = thisTransform.position;

        if(_foot == 1)
        {
            position = CharacterModel.RightFootLastPosition;
            position.y = thisTransform.position.y;
        }

        if (_foot == 2 || _foot == -1)
        {
            position = CharacterModel.LeftFootLastPosition;
            position.y = thisTransform.position.y;
        }

        // The first ray starts 0.25 below the foot and reaches 1.2. If it misses, a second ray is
        // cast from the body. If both miss, the previous currentSurfaceStepSound is played again.
        if (Physics.Raycast(position + Vector3.down * 0.25f, Vector3.down, out floorHit, 1.2f, 4194816))
        {
            GetSurfaceStepSound(floorHit.collider);
        }
        else if (Physics.Raycast(thisTransform.position, Vector3.down, out floorHit, 1.2f, 4194816))
        {
            GetSurfaceStepSound(floorHit.collider);
        }

        // Tackles and dodges play steps at full volume; otherwise the volume follows the movement
        // blend.
        MultiAudioManager.PlayAudioObject(currentSurfaceStepSound, (int)MasterManager.AudioChannels.Step, CharacterModel.Trf).MasterVolume = tackling || dodging ? 1f : movementBlending;

    }


    /// <summary>
    /// With _scriptedAnimation set, it cancels any tackle, dodge or melee attack, and
    /// playingScriptedAnimation takes the value of _invulnerableAnimation.
    /// </summary>
    public void SetStopTime(float _time = 0f, bool _stopImmediately = true, bool _scriptedAnimation = false, bool _invulnerableAnimation = true)
    {
        if (_scriptedAnimation)
        {
            if (tackling)
            {
                CancelTackle(true);
            }

            if (Dodging)
            {
                CancelDodge(true);
            }

            if (meleeTimer > 0)
            {
                CancelMeleeAttack(true);
            }

            playingScriptedAnimation = _invulnerableAnimation;

        }

        // stopTime only grows, except that 0 always clears it. With stopTime at 0.5, a call with
        // 0.11 leaves 0.5, while a call with 0 resets it to 0.
        if (stopTime < _time || _time == 0) { stopTime = _time; }

        if (_stopImmediately) { acceleration = 0f; }

        // stopAimingTime follows the same rule, but only for scripted calls.
        if (_scriptedAnimation)
        {
            if (stopAimingTime < _time || _time == 0) { stopAimingTime = _time; }
        }
    }


    /// <summary>
    /// Starting to aim forces a list refresh and picks the nearest target at once. Releasing the
    /// aim sets a 0.4 wait instead.
    /// </summary>
    void OnAiming(bool _aiming)
    {
        if (_aiming)
        {
            GetNearestTargetables(true);
            CurrentTarget = DetermineNearestTargetableObject();
        }
        else
        {
            aimingWaitTime = 0.4f;
        }
    }

    void UpdateTargetables()
    {
        // Targeting is skipped in first person.
        if (GameCamera.FirstPerson) { return; }

        // The list is refreshed on every seventh call, and the counter resets each time it does.
        if (targetablesFrameCounter < 6) { targetablesFrameCounter++; return; } else { targetablesFrameCounter = 0; }

        GetNearestTargetables();
        // A new target is picked only when aiming with no target held, so an existing lock is
        // kept.
        if (!noTargets && aiming && !targetFound)
        {
            CurrentTarget = DetermineNearestTargetableObject();
        }
    }
    /// <summary>
    /// Drops the dead enemy from the list. Setting the counter to 10 makes the next
    /// UpdateTargetables refresh immediately.
    /// </summary>
    void OnEnemyDeath(EnemyBehaviour _enemy)
    {
        bool wasCurrentEnemy = currentEnemy == _enemy;

        if (nearestTargetables.Contains(_enemy))
        {
            nearestTargetables.Remove(_enemy);
        }

        targetablesFrameCounter = 10;
        UpdateTargetables();

        // If the dead enemy was the aimed one and the last target, aim holds at its last position
        // and at the current facing.
        if (aiming && wasCurrentEnemy && noTargets)
        {
            lastTargetPosition = _enemy.TargetPoint.position;
            HoldAimingAfterLastEnemy = true;
            holdAimingDirection = thisTransform.forward;
        }
    }

    /// <summary>
    /// Cycles to the next active, available target other than the current one. It searches from
    /// targetableIndex to the end, then wraps to the start. If none is found but one was held, the
    /// old target and index are restored.
    /// </summary>
    private void ChangeTargetable()
    {
        ITargetable currentTarget = CurrentTarget;

        bool debTargetFound = targetFound;
        int debTargetableIndex = targetableIndex;

        ITargetable newTarget = null;

        targetFound = false;

        if (targetableIndex < nearestTargetables.Count)
            for (int i = targetableIndex; i < nearestTargetables.Count; i++)
            {
                ITargetable target = nearestTargetables[i];
                target.TargetPoint();

                if (target != CurrentTarget && target.ActiveTarget() && CheckTargetableAvailability(target))
                {
                    targetFound = true;
                    targetableIndex = i;

                    newTarget = target;
                    break;
                }
            }

        if (!targetFound)
            for (int i = 0; i < nearestTargetables.Count; i++)
            {
                ITargetable target = nearestTargetables[i];
                target.TargetPoint();

                if (target != CurrentTarget && target.ActiveTarget() && CheckTargetableAvailability(target))
                {
                    targetFound = true;
                    targetableIndex = i;

                    newTarget = target;
                    break;
                }
            }

        if (targetFound)
        {
            CurrentTarget = newTarget;
        }

        if (!targetFound)
        {
            if(debTargetFound)
            {
                CurrentTarget = currentTarget;
                targetableIndex = debTargetableIndex;
                targetFound = true;
            }
        }

        // Only a real switch applies the 0.11 stop and refreshes the cached enemy.
        if (targetFound && newTarget != null)
        {
            SetStopTime(0.11f);
            GetEnemyComponentFromTarget(CurrentTarget);
        }
    }

    private void GetNearestTargetables(bool _force = false)
    {

        // The lock is dropped when the target goes inactive, on a forced call, when the list is
        // empty, or when the target is obstructed or too far, unless holding after a shot. The
        // range is 20 only with the flashlight off and the lights on; otherwise it is 10.
        if(targetFound && !CurrentTarget.ActiveTarget() || _force || noTargets || targetFound && (aimingDistance > (!flashlight && !MasterManager.Scene.LightsOff ? 20f : 10f) && !holdAimingAfterShoot) || targetFound && aimingObstructed && !holdAimingAfterShoot)
        {
            noTargets = true;

            // Losing a target to inactivity snaps the directions to forward and, while aiming,
            // applies a 0.3 stop and rotation freeze.
            if (targetFound && !CurrentTarget.ActiveTarget())
            {
                lerpedDirection = thisTransform.forward;
                lastDirection = thisTransform.forward;

                if (aiming)
                {
                    SetStopTime(0.3f);
                    freezeRotationTime = 0.3f;
                }
            }

            targetFound = false;
        }


        // Adds or removes each room target by availability, with Listed preventing duplicate adds,
        // and re-sorts by squared distance so the list ends nearest first.
        for (int i = 0; i < MasterManager.Scene.CurrentRoom.TargetableObjects.Count; i++)
        {
            ITargetable target = MasterManager.Scene.CurrentRoom.TargetableObjects[i];
            target.TargetPoint();

            if (target.ActiveTarget() && CheckTargetableAvailability(target))
            {
                if (!target.Listed)
                {
                    nearestTargetables.Add(target);
                    target.Listed = true;
                }
            } else
            {
                if (target.Listed)
                {
                    nearestTargetables.Remove(target);
                    target.Listed = false;
                }
            }

            nearestTargetables.Sort((x, y) => (thisTransform.position - x.TargetPoint().position).sqrMagnitude.CompareTo((thisTransform.position - y.TargetPoint().position).sqrMagnitude));
            
        }

        nearestTargetablesCount = nearestTargetables.Count;
        noTargets = nearestTargetablesCount < 1;

        // An empty list resets the cycle index so ChangeTargetable starts from the beginning.
        if (noTargets)
        {
            targetableIndex = 0;
        }
    }

    /// <summary>
    /// Picks the closest spawned enemy that is within distance 3, has a heading above 0.2, and is
    /// neither invulnerable nor ignoring tackles. It returns false with null when none qualifies.
    /// </summary>
    bool GetNearestEnemy(out EnemyBehaviour _enemyBehaviour)
    {
        float closetDistanceSqr = Mathf.Infinity;
        EnemyBehaviour closest = null;

        bool found = false;

        for (int i = 0; i < MasterManager.Scene.CurrentRoom.SpawnedEnemies.Count; i++)
        {
            EnemyBehaviour enemy = MasterManager.Scene.CurrentRoom.SpawnedEnemies[i];

            Vector3 directionToTarget = enemy.transform.position;
            float dSqrToTarget = (thisTransform.position - directionToTarget).sqrMagnitude;
            if (dSqrToTarget < closetDistanceSqr)
            {
                if (MathTools.HeadingValue(thisTransform.position, directionToTarget, thisTransform.forward) > 0.2f && MathTools.Distance(thisTransform.position, directionToTarget) < 3 && !enemy.Invulnerable && !enemy.IgnoreTackle)
                {
                    closetDistanceSqr = dSqrToTarget;
                    found = true;
                    closest = enemy;
                }
            }
        }

        _enemyBehaviour = closest;
        return found;
    }

    /// <summary>
    /// Scans for the closest active, available target and records its index. If none qualifies but
    /// a target was held, it keeps CurrentTarget and sets targetFound back to true.
    /// </summary>
    private ITargetable DetermineNearestTargetableObject()
    {
        ITargetable _currentTargetable = CurrentTarget;
        targetableIndex = 0;

        bool prevTargetFound = targetFound;
        targetFound = false;

        float closetsDistanceSqr = Mathf.Infinity;

        for (int i = 0; i < nearestTargetables.Count; i++)
        {
            ITargetable target = nearestTargetables[i];

            Vector3 directionToTarget = target.TargetPoint().position - thisTransform.position;
            float dSqrToTarget = directionToTarget.sqrMagnitude;

            if (target.ActiveTarget() && CheckTargetableAvailability(target) && dSqrToTarget < closetsDistanceSqr)
            {
                    closetsDistanceSqr = dSqrToTarget;
                    _currentTargetable = target;
                    targetFound = true;
                    targetableIndex = i;
            }
        }

        GetEnemyComponentFromTarget(_currentTargetable);


        if (!targetFound && prevTargetFound)
        {
            targetFound = true;
            return CurrentTarget;
        }

        return _currentTargetable;
    }

    /// <summary>
    /// Does nothing when no target is found, so the cached enemy stays as it was.
    /// </summary>
    void GetEnemyComponentFromTarget(ITargetable _target)
    {
        if (!targetFound || noTargets) { return; }

        if (_target.IsAnEnemy())
        {
            targetIsEnemy = true;
            currentEnemy = _target.EnemyBehaviour();
        }
        else
        {
            targetIsEnemy = false;
            currentEnemy = null;
        }
    }


    /// <summary>
    /// Clamps AttackSpeed to 60..100 and maps it to (1 - s/100) × 2. For example, 60 gives 0.8, 75
    /// gives 0.5 and 100 gives 0.
    /// </summary>
    float GetEquippedWeaponAttackTime()
    {
        return (1 - (Mathf.Clamp(EquippedWeapon.WeaponData.AttackSpeed, 60, 100) * 0.01f)) * 2f;
    }
}
/// <summary>
/// The values are cast to int and compared with MasterManager.Scene.MenuID.
/// </summary>
public enum InGameMenuID { Inventory = 1, Message = 4, CollectablesManager = 8, MapViewer = 9 }
