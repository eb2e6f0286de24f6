/*
 * Runs the player's per-step bookkeeping in FixedUpdate and its aim and indicator presentation in
 * LateUpdate. FixedUpdate advances the quick-slot hold progress, tracks dodgeable attacks to drive
 * the dodge prompt and a chance-based auto dodge, and counts down many timers that other code
 * sets. Some timers act when they run out: they end a scripted animation, show a delayed dialog,
 * release the run button, fire a charged tackle or regain stamina. It also drains stamina while
 * running and throttles the interactable search. LateUpdate moves the aim IK target and offset,
 * keeps UI indicators placed and shown or hidden, and recolours and places the lock-on target
 * indicator.
 */
using UnityEngine;
using KinematicCharacterController;
using RootMotion.FinalIK;
using Rewired;
using DG.Tweening;
using TMPro;

public partial class PlayerBehaviour : MonoBehaviour, ICharacterController
{
    #region Behaviours

    /// <summary>
    /// Inside FixedUpdate, Unity's Time.deltaTime returns the fixed timestep, so each subtraction
    /// below takes one physics step's time off its timer.
    /// </summary>
    private void FixedUpdate()
    {
        //Handle Consumable Use Timer
        bool c1 = MasterManager.InputManager.QuickSlot1Button;
        bool c2 = MasterManager.InputManager.QuickSlot2Button;
        bool c3 = MasterManager.InputManager.QuickSlot3Button;
        bool c4 = MasterManager.InputManager.QuickSlot4Button;
        // finalWait is true while any quick-slot button is held.
        bool finalWait = c1 || c2 || c3 || c4;
        // LastQuickSlotIndex of -1 means no slot is chosen. If a button other than the chosen
        // slot's is held, this branch is still taken, but nothing matches in the loop, so the
        // timers neither advance nor reset.
        if(PlayerInventory.LastQuickSlotIndex > -1 && finalWait)
        {
            for (int i = 0; i < 4; i++)
            {
                // && binds tighter than ||, so each clause pairs one index with the last slot and
                // that slot's button. At most one slot advances per step.
                if (i == 0 && PlayerInventory.LastQuickSlotIndex == 0 && c1 || i == 1 && PlayerInventory.LastQuickSlotIndex == 1 && c2 || i == 2 && PlayerInventory.LastQuickSlotIndex == 2 && c3 || i == 3 && PlayerInventory.LastQuickSlotIndex == 3 && c4)
                {
                    quickSlotConsumableUseTimer[i] += Time.deltaTime;
                    quickSlotUsingConsumable = true;
                    // The fill is elapsed hold time over the use time. For example, 0.5 s held
                    // with a 2 s use time gives a 0.25 fill.
                    float f = quickSlotConsumableUseTimer[i] / quickSlotConsumableUseTime;
                    // The fill amount is only written when it differs, so an unchanged bar is not
                    // touched every step.
                    if (PlayerInventory.QuickSlotsUIUsing[i].fillAmount != f)
                    {
                        PlayerInventory.QuickSlotsUIUsing[i].fillAmount = f;
                    }
                }     
            }
        }
        else
        {
            // The flag makes the reset run once, on the first step with no qualifying hold, rather
            // than on every idle step.
            if (quickSlotUsingConsumable)
            {
                quickSlotUsingConsumable = false;
                for (int i = 0; i < 4; i++)
                {
                    quickSlotConsumableUseTimer[i] = 0;
                    if (PlayerInventory.QuickSlotsUIUsing[i].fillAmount != 0)
                    {
                        PlayerInventory.QuickSlotsUIUsing[i].fillAmount = 0;
                    }
                }
            }
        }

        if (dodgeableAttacks.Length > 0)
        {
            for (int i = 0; i < dodgeableAttacks.Length; i++)
            {
                var dodgeableAttack = dodgeableAttacks[i];
                // Inactive entries stay in the array and are skipped, so entries are reused rather
                // than removed.
                if (!dodgeableAttack.Active)
                    continue;

                // The attack is advanced by the fixed timestep before its Time and StartTime are
                // checked.
                dodgeableAttack.FixedStep(Time.fixedDeltaTime);
                // Ends the attack when its time is up or when the player dodged after it started.
                // One dodge therefore clears every attack that began before it.
                if (dodgeableAttack.Time <= 0F || lastDodgeTime > dodgeableAttack.StartTime)
                {
                    dodgeableAttack.Active = false;
                    continue;
                }

                // The Trf test skips entries whose transform is unset or destroyed. Only attacks
                // within dodgeableAttackDistance of the player count.
                if (dodgeableAttack.Trf && MathTools.Distance(ThisTransform.position, dodgeableAttack.Trf.position) < dodgeableAttackDistance)
                {
                    // The prompt needs both the manager flag and the saved setting. It is placed
                    // 0.12 below the player's position.
                    if (MasterManager.ShowDodgeButton && MasterManager.SaveGameManager.CurrentData.GameConfig.GameSettings.ShowDodgeButton)
                    {
                        UIIndicators.DodgeButtonPosition = thisTransform.position - Vector3.up * .12F;
                        if (!UIIndicators.ShowDodgeButton)
                        {
                            // Visibility is decided only while the button is hidden. LateUpdate
                            // hides it again with the inverse of this test.
                            bool cc = dodgePenaltyTime <= 0F && dodgeableAttackIndex > 0 && canDodge && !MasterManager.Scene.InGameMenu;
                            UIIndicators.ShowDodgeButton = cc;
                        }
                    }
                    if (autoDodgeIntervalTimer <= 0F && canDodge)
                    {
                        // Auto dodge needs the interval gate open, canDodge, a nearest dodgeable
                        // attack, and a random roll. The chance of that roll is the equipped
                        // SixthSense perk value.
                        if (CheckForNearestDodgeableAttack())
                        {
                            if (MathTools.RandomChance(MasterManager.Perks.GetEquippedPerkValue(MasterManager.SaveGameManager.CurrentData.GameData.EquippedPerksValues.SixthSense, 0, true)))
                            {
                                Dodge();
                            }
                        }
                    }
                    // This runs for every in-range attack on every step, and the countdown below
                    // removes only one step's time. For example, with a 0.02 step the timer goes
                    // .05 to .03 and is set back to .05 next step. The gate therefore reopens only
                    // after no attack has been in range for about .05 s.
                    autoDodgeIntervalTimer = .05F;  //Wait some time until it returns true again, so it won't dodge all the attacks at once.
                }
            }
			
        }

        //Decrease Fear Level Decreased timer.
        if (fearDecreasedTimer > 0)
        {
            // Unlike most timers here, this one is not clamped back to zero.
            fearDecreasedTimer -= Time.deltaTime;
        }

        //Decrease status show timer.
        if (statusShowTimer > 0)
        {
            statusShowTimer -= Time.deltaTime;
        }
        else statusShowTimer = 0;

        //Decrease Scare event cooldown timer.
        if (ScareEventCoolDownTimer > 0)
        {
            ScareEventCoolDownTimer -= Time.deltaTime;
        }
        else ScareEventCoolDownTimer = 0;

        //Decrease Automatic Attack Interval Timer.
        if (autoDodgeIntervalTimer > 0)
        {
            autoDodgeIntervalTimer -= Time.deltaTime;
        }
        else autoDodgeIntervalTimer = 0;

        //Decrease Fear Particle wait Timer.
        if (fearParticleWaitTimer > 0)
        {
            fearParticleWaitTimer -= Time.deltaTime;
        }
        else fearParticleWaitTimer = 0;

        //Decrease aiming wait Timer.
        if (aimingWaitTime > 0)
        {
            aimingWaitTime -= Time.deltaTime;
        }
        else aimingWaitTime = 0;


        /*Decrease Stop Time
        Stop time is used to
        stop player when he is 
        doing an action like kicking,
        throwing something */
        if (stopTime > 0)
        {
            stopTime -= Time.deltaTime;
        }
        else
        {
            // The scripted-animation flag is cleared once stopTime has run out.
            if (playingScriptedAnimation)
            {
                playingScriptedAnimation = false;
            }
            stopTime = 0;
        }

        //Decrease Flinch Time
        if (flinchTime > 0)
        {
            flinchTime -= Time.deltaTime;
        }
        else flinchTime = 0;

        //Decrease Stop Aiming Time
        if (stopAimingTime > 0)
        {
            stopAimingTime -= Time.deltaTime;
        }
        else
        {
            if (delayedMessage)
            {
                // A message queued while aiming was being stopped is shown once that stop time
                // ends, then the flag is cleared so it shows only once.
                ShowDialog(delayedMessageStr, TextAlignmentOptions.TopLeft);
                delayedMessage = false;
            }
            stopAimingTime = 0;
        }

        //Decrease Hold Aiming Timer
        if (holdAimingTimer > 0)
        {
            holdAimingTimer -= Time.deltaTime;
        }
        else
        {
            // LateUpdate keeps aiming while holdAimingTimer is above zero. When it expires, the
            // after-last-enemy hold is dropped here.
            if (holdAimingAfterLastEnemy)
            {
                holdAimingAfterLastEnemy = false;
            }
            holdAimingTimer = 0;
        }

        //Decrease Attack Delay Time
        if (attackDelayTime > 0)
        {
            attackDelayTime -= Time.deltaTime;
        }
        else attackDelayTime = 0;


        //*Check player released running key.
        if (movementInputReleaseCheckTimer > 0)
        {
            movementInputReleaseCheckTimer -= Time.deltaTime;
        }
        else
        {
            // When the release-check window ends with the flag set, the run button is forced off
            // once.
            if (disableRunButtonAfterMovementCheck)
            {
                runButton = false;
                disableRunButtonAfterMovementCheck = false;
            }
            movementInputReleaseCheckTimer = 0;
        }

        //Decrease Dodge Penalty Time
        if (dodgePenaltyTime > 0)
        {
            dodgePenaltyTime -= Time.deltaTime;
        }
        else dodgePenaltyTime = 0;


        //Decrease dodge sound timer.
        if (dodgeSoundTimer > 0)
        {
            dodgeSoundTimer -= Time.deltaTime;
        }
        else dodgeSoundTimer = 0;

        //Decrease tackle sound timer.
        if (tackleSoundTimer > 0)
        {
            tackleSoundTimer -= Time.deltaTime;
        }
        else tackleSoundTimer = 0;

        //Decrease special target timer.
        if (specialTargetTimer > 0)
        {
            // While this timer runs, the special target indicator is hidden on every step.
            if (UIIndicators.ShowSpecialTarget)
            {
                UIIndicators.ShowSpecialTarget = false;
            }
            specialTargetTimer -= Time.deltaTime;
        }
        else specialTargetTimer = 0;


        //Decrease Freeze Rotation Time
        if (freezeRotationTime > 0)
        {
            freezeRotationTime -= Time.deltaTime;
        }
        else freezeRotationTime = 0;


        //Decrease Equip Weapon Delay Timer.
        if (equipWeaponDelayTimer > 0)
        {
            equipWeaponDelayTimer -= Time.deltaTime;
        }
        else equipWeaponDelayTimer = 0;

        //Decrease Equip Weapon Attack Timer.
        if (equipWeaponAttackTimer > 0)
        {
            equipWeaponAttackTimer -= Time.deltaTime;
        }
        else equipWeaponAttackTimer = 0;

        //Decrease Stop Running Timer.
        if (stopRunningTime > 0)
        {
            stopRunningTime -= Time.deltaTime;
        }
        else stopRunningTime = 0;


        //Decrease Tackle Timer.
        if (tackleTimer > 0)
        {
            tackleTimer -= Time.deltaTime;
        }
        else tackleTimer = 0;


        //Decrease Tackle Cooldown Timer.
        if (TackleCooldownTimer > 0)
        {
            // This timer is not clamped to zero. LateUpdate shows the cooldown indicator while it
            // is above zero.
            TackleCooldownTimer -= Time.deltaTime;
        }

        //Decrease Tackle dodge cooldown timer.
        if (tackleDodgeCooldownTimer > 0)
        {
            tackleDodgeCooldownTimer -= Time.deltaTime;
        }
        else tackleDodgeCooldownTimer = 0;

        //Tackle Charge Timer
        if (tackleCharging)
        {
            // The charge counts up by one step each time. On the step after it reaches
            // tackleChargeTime, it resets and the tackle fires. For example, with a 0.5 s charge
            // and 0.02 steps, DoTackle runs on about step 26.
            if (TackleChargeTimer < tackleChargeTime)
            {
                TackleChargeTimer += Time.deltaTime;
            }
            else
            {
                TackleChargeTimer = 0;
                tackleCharging = false;
                DoTackle();
            }
        }


        //Decrease Tackle Freeze Timer.
        if (tackleFreezeTimer > 0)
        {
            tackleFreezeTimer -= Time.deltaTime;
        }
        else tackleFreezeTimer = 0;


        //Decrease Melee Timer.
        if (meleeTimer > 0)
        {
            meleeTimer -= Time.deltaTime;
        }
        else meleeTimer = 0;


        //Decrease Dodge Timer.
        if (dodgeTimer > 0)
        {
            dodgeTimer -= Time.deltaTime;
        }
        else dodgeTimer = 0;


        //Decrease Dodge Cooldown Timer.
        if (dodgeCooldownTimer > 0)
        {
            dodgeCooldownTimer -= Time.deltaTime;
        }
        else dodgeCooldownTimer = 0;

        //Decrease Start Running Timer.
        if (startRunningTimer > 0)
        {
            startRunningTimer -= Time.deltaTime;
        }
        else startRunningTimer = 0;

        //Decrease inventory cooldown timer.
        if (inventoryCooldownTimer > 0)
        {
            inventoryCooldownTimer -= Time.deltaTime;
        }
        else inventoryCooldownTimer = 0;

        //Stamina start to recover timer.
        if (staminaStartToRecoverTimer > 0)
        {
            staminaStartToRecoverTimer -= Time.deltaTime;
        }else
        {
            // Once the recover timer is out, one stamina point is regained, capped at 6. The timer
            // then restarts, so stamina 3 with a 1 s recover time reaches 6 after about 3 s. Each
            // point also shows the stamina UI for 1.25 s.
            staminaStartToRecoverTimer = 0;
            if(Stamina < 6)
            {
                Stamina = Mathf.Clamp(Stamina + 1, 0, 6);
                staminaStartToRecoverTimer = staminaStartToRecoverTime;
                showStaminaTimer = 1.25F;
            }
        }

        //Show stamina timer
        if (showStaminaTimer >= 0)
        {
            // The test is >= 0, so a timer at exactly zero still goes slightly negative. Once
            // expired, the else branch therefore runs on alternate steps.
            showStaminaTimer -= Time.deltaTime;
        }
        else
        {
            showStaminaTimer = 0;
            // The stamina display is switched off only when it is toggled on and stamina is full.
            if(toggleStamina && stamina >= 6)
            {
                ToggleStamina = false;
            }
        }

        //Run stamina drain timer.
        if(!walking && moving && !wallInFront)
        {
            // While running freely the drain timer counts up and, each time it wraps to 0 at
            // runningStaminaDrainTime, takes runningStaminaCost from stamina.
            if (runningStaminaDrainTimer < runningStaminaDrainTime)
            {
                runningStaminaDrainTimer += Time.deltaTime;
            }
            else { runningStaminaDrainTimer = 0; DrainStamina(runningStaminaCost); }
        }else
        {
            if(runningStaminaDrainTimer > 0)
            {
                // When not running freely, partial drain progress fades at half speed instead of
                // being lost at once. For example, a timer at 0.4 falls to 0.3 after 0.2 s of
                // walking.
                runningStaminaDrainTimer -= Time.deltaTime * 0.5F;          //Divide result by 2.
            }else runningStaminaDrainTimer = 0;
        }

        if (criticalHitCooldownTimer > 0)
        {
            criticalHitCooldownTimer -= Time.deltaTime;
        }
        else criticalHitCooldownTimer = 0;

        if (InvulnerabilityTimer > 0)
        {
            InvulnerabilityTimer -= Time.deltaTime;
        }
        else InvulnerabilityTimer = 0;

        if (criticalHitTimer > 0)
        {
            // Critical simply mirrors whether criticalHitTimer is still running.
            Critical = true;
            criticalHitTimer -= Time.deltaTime;
        }
        else
        {
            Critical = false;
            criticalHitTimer = 0;
        }

        if (AimingAfterMenuDelayTimer > 0)
        {
            AimingAfterMenuDelayTimer -= Time.deltaTime;
        }
        else AimingAfterMenuDelayTimer = 0;

        if (interactionLogicTimer > 0) interactionLogicTimer -= Time.deltaTime;
        else
        {
            // The interactable search runs at most about every 0.1 s rather than on every step.
            SearchInteractables();
            interactionLogicTimer = .1F;
        }
    }

    public void SearchInteractables()
    {
        // GetNearestInteractable writes interactableObject through its out parameter. The in-range
        // flag mirrors its result.
        if (GetNearestInteractable(out interactableObject)) InteractableObjectInPickupRange = true;
        else
        {
            InteractableObjectInPickupRange = false;
        }
    }



    /// <summary>
    /// LateUpdate runs after animation each frame, so the aim IK target and weight set here act on
    /// the already animated pose.
    /// </summary>
    void LateUpdate()
    {

        if (!isDead && !cutscene)
        {

            Vector3 position;
            // The aim height comes from the current target, or from the last target position when
            // none is being aimed at.
            if (aimingTarget)
            {
                position = CurrentTarget.TargetPoint().position;
            }
            else position = lastTargetPosition;


            // Only the height is kept from the target. X and Z come from the default aim point, so
            // the aim target moves vertically in front of the player.
            position.x = defaultAimTargetPoint.position.x;
            position.z = defaultAimTargetPoint.position.z;

            bool c = false;
            bool aimingPositiveY = false;
            bool aimingNegativeY = false;
            if (aimingTarget || holdAimingTimer > 0)
            {
                // There is a dead band between 0.5 and 0.8 above the player's position. For
                // example, a target 0.6 above gives neither flag, so the aim returns to the
                // default point.
                aimingPositiveY = position.y > thisTransform.position.y + .8F;
                aimingNegativeY = position.y < thisTransform.position.y + .5F;

                if (!reloading && !UsingConsumable && !dodging && !tackling && !isDead && (aimingPositiveY || aimingNegativeY))
                {
                    // The aim target follows the enemy height at rate 10 and eases back to the
                    // default point at rate 5.
                    aimAtTarget.position = MathTools.ExponentialLerp(aimAtTarget.position, position, 10F);
                    c = true;
                }
            }

            lookAtEnemy = c;
            if (!c)
            {
                aimAtTarget.position = MathTools.ExponentialLerp(aimAtTarget.position, defaultAimTargetPoint.position, 5F);
            }

            // The offset strength is 0.8 on every branch.
            float offsetStrength = hasWeaponEquipped ? equippedWeapon.WeaponData.MeleeWeapon ? .8F : .8F : .8F;
            // The offset eases toward +0.8 when aiming up, -0.8 when aiming down and 0 inside the
            // band.
            aimOffset = MathTools.ExponentialLerp(aimOffset, new Vector3(0F, (aimingPositiveY || aimingNegativeY) ? aimingPositiveY ? offsetStrength : -offsetStrength : 0F, 0F), 10F);


            // The IK weight heads to 1 only while looking at an enemy whose HeadingValue from the
            // player's forward is above 0.5, and to 0 otherwise.
            MathTools.ExponentialLerp(ref aimAtWeight, lookAtEnemy ? MathTools.HeadingValue(thisTransform.position, position, thisTransform.forward) > .5F ? 1F : 0F : 0F, lookAtEnemy ? 10F : 5F);
            aimIK.solver.SetIKPositionWeight(aimAtWeight);
            aimIK.solver.transform.LookAt(aimAtTarget.position);
            // The solver transform faces the smoothed target, and the IK position adds the
            // vertical offset on top.
            aimIK.solver.IKPosition = aimAtTarget.position + aimOffset;


            //Stamina UI Stuff
            if (!MasterManager.Scene.InGameMenu && stamina < 6 && toggleStamina == false)
            {
                // Outside the menu, any stamina below 6 turns the stamina display on. The show
                // timer in FixedUpdate turns it off once stamina is full again.
                ToggleStamina = true;
            }
            if (UIIndicators.ShowStamina)
            {
                UIIndicators.StaminaPosition = thisTransform.position;
            }




            //Dodge button UI stuff.
            if(UIIndicators.ShowDodgeButton)
            {
                // Shown indicators are repositioned every frame so they follow the player, 0.12
                // below its position.
                UIIndicators.DodgeButtonPosition = thisTransform.position - Vector3.up * .12F;
            }

            if (UIIndicators.ShowCooldown)
            {
                UIIndicators.CooldownPosition = thisTransform.position - Vector3.up * .12F;
            }
            if (!MasterManager.Scene.InGameMenu && !UIIndicators.ShowCooldown && TackleCooldownTimer > 0 && MasterManager.SaveGameManager.CurrentData.GameConfig.GameSettings.ShowTackleCooldown)
            {
                // The cooldown indicator is shown while the tackle cooldown runs and the setting
                // allows it. The next test hides it in the menu or when the setting is off.
                UIIndicators.ShowCooldown = true;
            }
            if ((MasterManager.Scene.InGameMenu && UIIndicators.ShowCooldown) || ((!MasterManager.SaveGameManager.CurrentData.GameConfig.GameSettings.ShowTackleCooldown) && UIIndicators.ShowCooldown))
            {
                UIIndicators.ShowCooldown = false;
            }

            if(UIIndicators.ShowDodgeButton && MasterManager.ShowDodgeButton && MasterManager.SaveGameManager.CurrentData.GameConfig.GameSettings.ShowDodgeButton)
            {
                // This is the inverse of the condition FixedUpdate uses to show the button, so the
                // button is withdrawn as soon as any requirement fails.
                if (dodgePenaltyTime > 0 || dodgeableAttackIndex <= 0  || !canDodge || MasterManager.Scene.InGameMenu) UIIndicators.ShowDodgeButton = false;
            }

            //Target indicator stuff.
            if (aiming && targetFound)
            {
                // When the enemy ignores tackles or hits, the invulnerable material is set.
                // targetInvulnerable stops it being reassigned every frame.
                if(!targetInvulnerable)
                {
                    if (CurrentTarget.IsAnEnemy())
                    {
                        if (CurrentTarget.EnemyBehaviour().IgnoreTackle || CurrentTarget.EnemyBehaviour().IgnoreHits)
                        {
                            TargerIndicatorRenderer.sharedMaterial = InvulnerableTargetIndicator;
                            targetInvulnerable = true;
                        }
                    }
                }
                // && binds tighter than ||. The normal material returns when a flagged target is
                // not an enemy, or when the enemy ignores neither tackles nor hits.
                if(targetInvulnerable && !CurrentTarget.IsAnEnemy() || CurrentTarget.IsAnEnemy() && !(CurrentTarget.EnemyBehaviour().IgnoreTackle || CurrentTarget.EnemyBehaviour().IgnoreHits))
                {
                    TargerIndicatorRenderer.sharedMaterial = NormalTargetIndicator;
                    targetInvulnerable = false;
                }
                if (CurrentTarget.IsAnEnemy())
                {
                    // For enemies, the indicator sits at their indicator point raised by their
                    // indicator height. Other targets use their target point.
                    TargetIndicator.transform.position = CurrentTarget.EnemyBehaviour().TargetIndicatorPoint.position + (Vector3.up * CurrentTarget.EnemyBehaviour().TargetIndicatorHeight);
                }
                else TargetIndicator.transform.position = CurrentTarget.TargetPoint().position;
                // The indicator is shown only once the stop-aiming time has run out.
                showTargetIndicator = stopAimingTime <= 0F;
            }else
            {
                UIIndicators.ShowLockOnTarget = false;
                showTargetIndicator = false;
            }
        }else
        {
            // While dead or in a cutscene, the indicators are hidden and the aim IK weight is set
            // to zero.
            UIIndicators.ShowLockOnTarget = false;
            showTargetIndicator = false;
            UIIndicators.ShowSpecialTarget = false;
            aimIK.solver.SetIKPositionWeight(0);
        }

        //Hide target indicator.
        if (!showTargetIndicator)
        {
            // A hidden indicator is moved 200 units below the origin rather than disabled.
            TargetIndicator.transform.position = Vector3.down * 200;
        }
    }

    #endregion
}
