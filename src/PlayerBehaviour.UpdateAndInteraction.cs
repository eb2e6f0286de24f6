/*
 * Runs the player's per-frame work. Update syncs the camera mode and the dodge meter, handles
 * cutscene skipping and a set of key-combo debug commands gated by MasterManager.PhotoArgument,
 * refreshes the HUD bars, and runs the pause, inventory and aptitude steps. When the player is
 * alive, time is running and no in-game menu is open, it turns stick input into a smoothed,
 * camera-relative velocity and then calls the combat, camera, interaction and animation steps;
 * otherwise it handles the death state and the exit menu. GetNearestInteractable picks the
 * interaction target and drives the indicator icons, and InteractionLogic acts on the action
 * button. StartObjectInspection opens an inspection view and chains multi-key dialogs through
 * ShowNextDialog using the onNextDialogClose callback, while Update closes messages on confirm or
 * cancel.
 */
using System;
// using Almenara.Cinematics;
using DG.Tweening;
using DG.Tweening.Plugins.Options;
using KinematicCharacterController;
using Rewired;
// using Subtegral.DialogueSystem;
// using Subtegral.DialogueSystem.DataContainers;
// using Subtegral.DialogueSystem.Runtime;
using TMPro;
// using UI.SpeechBubble;
using UnityEngine;
using UnityEngine.Animations;
using UnityEngine.Events;
using UnityEngine.Scripting;
using UnityEngine.UI;
using MireZo;
using Rewired.UI.ControlMapper;
using UnityEngine.Playables;
using UnityEngine.SceneManagement;
// using Sprite = Almenara.Cinematics.Sprite;
// using Transform = Almenara.Cinematics.Transform;
using Random = UnityEngine.Random;
using RootMotion.FinalIK;
using Vector3 = UnityEngine.Vector3;

public partial class PlayerBehaviour : MonoBehaviour, ICharacterController {
    /// <summary>
    /// Runs once per frame. The HUD refresh and the pause, inventory and aptitude steps run in
    /// every frame, even when paused. Movement and the combat, camera, interaction and animation
    /// chain run only while alive, with timeScale above zero and no in-game menu open.
    /// </summary>
    private void Update() {
        // Cached once per frame so the movement zeroing and GetNearestInteractable read the same
        // camera mode.
        firstPerson = GameCamera.FirstPerson;
        //Skip Cutscene
        if (DodgeMeterUsed.enabled) {
            // The used-dodge image is hidden when the current room has no DodgeFear or when the
            // glow has any alpha. The check below turns it back on only when DodgeFear is set and
            // the glow alpha is zero or below. Together the two checks keep the image shown in
            // exactly that case.
            if (!MasterManager.Scene.CurrentRoom.DodgeFear || DodgeMeterGlow.alpha > 0.0f) {
                DodgeMeterUsed.enabled = false;
            }
        }

        if (!DodgeMeterUsed.enabled && MasterManager.Scene.CurrentRoom.DodgeFear &&
            DodgeMeterGlow.alpha <= 0.0f) {
            DodgeMeterUsed.enabled = true;
        }

        // Skipping takes two presses. During either intro, the first press of any skip key shows
        // the skip prompt and arms skipCutscene. A second press while it is still armed performs
        // the skip. Escape, right mouse, space and the mapped cancel and pause buttons all count.
        if ((doingIntro || doingLazarusIntro) && ((MasterManager.InputManager.CancelButton ||
                                                   Input.GetKeyDown(KeyCode.Escape) || Input.GetKeyDown(KeyCode.Mouse1) ||
                                                   Input.GetKeyDown(KeyCode.Space) || MasterManager.InputManager.PauseButton))) {
            if (!skipCutscene) {
                MasterManager.InputManager.ShowInfoButtons(new InputManager.InfoButton("UI_Skip",
                    InputManager.PlayerAction.Menu_Back_B));

                skipCutscene = true;
                skipCutsceneTime = 0f;

                DOTween.Kill("Skip");
                // skipCutsceneTime tweens from 0 to 1 over 2 seconds. SetUpdate(true) runs it on
                // unscaled time, so pausing or changing the time scale does not stretch the
                // window. When the tween completes, the prompt is hidden and skipCutscene is
                // cleared, so the next press starts the sequence again.
                DOTween.To(() => skipCutsceneTime, (x) => skipCutsceneTime = x, 1, 2)
                    .SetId("Skip")
                    .SetEase(Ease.OutCirc)
                    .SetUpdate(true)
                    .SetId(-77844522)
                    .OnComplete(
                        () => { 
                            skipCutscene = false;
                            MasterManager.InputManager.HideInfoButtons();
                        });
            } else {
                MasterManager.InputManager.HideInfoButtons();
                // Both intro flags can be true at once, and each is handled on its own.
                // skipCutscene is cleared here only for the Lazarus intro. In the doingIntro
                // branch it stays set until the tween completes, unless SkipIntro clears it.
                if (doingIntro) {
                    SkipIntro();
                }

                if (doingLazarusIntro) {
                    MasterManager.Scene.OnIntroSkip?.Invoke();
                    skipCutscene = false;
                }
            }
        }

        #region DEBUG

        // Most of these commands need a held modifier (G, T, H or V) plus a number key pressed
        // this frame, so a single key press does nothing.
        if (MasterManager.PhotoArgument) {
            if (Input.GetKey(KeyCode.G) && Input.GetKeyDown(KeyCode.F2)) {
                DebugNecklace.SetActive(true);
            }

            if (Input.GetKeyDown(KeyCode.Keypad5)) {
                // Keypad5 toggles the camera: it enters the fly camera when not flying, and
                // otherwise leaves through SetFirstPerson(false, true).
                if (!GameCamera.FlyCam) {
                    GameCamera.ToggleFlyCamera(true);
                }
                else {
                    GameCamera.SetFirstPerson(false, true);
                }
            }

            // Keypad9 and Keypad6 change the time scale multiplier by 0.1 per press, with no clamp
            // here. For example, three presses of Keypad9 from 1 give about 1.3. Keypad3 resets it
            // to 1, and Keypad2 sets it to 0.
            if (Input.GetKeyDown(KeyCode.Keypad9)) {
                MasterManager.Scene.TimeScaleMultiplier += 0.1f;
            }

            if (Input.GetKeyDown(KeyCode.Keypad6)) {
                MasterManager.Scene.TimeScaleMultiplier -= 0.1f;
            }

            if (Input.GetKeyDown(KeyCode.Keypad3)) {
                MasterManager.Scene.TimeScaleMultiplier = 1f;
            }

            if (Input.GetKeyDown(KeyCode.Keypad2)) {
                MasterManager.Scene.TimeScaleMultiplier = 0f;
            }

            if (Input.GetKey(KeyCode.G) && Input.GetKeyDown(KeyCode.Alpha1)) {
                // Clears RoomCleaned and zeroes the room's enemy cost and spawn counters before
                // CreateEnemies(1), so the debug spawn starts from empty counters.
                if (MasterManager.Scene.CurrentRoom.RoomCleaned) {
                    MasterManager.Scene.CurrentRoom.RoomCleaned = false;
                }

                MasterManager.Scene.CurrentRoom.EnemyManagement.TotalEnemyCost = 0;
                MasterManager.Scene.CurrentRoom.enemiesSpawned = 0;
                MasterManager.Scene.CurrentRoom.EnemyManagement.CreateEnemies(1);
            }
            
            if (Input.GetKey(KeyCode.G) && Input.GetKeyDown(KeyCode.Alpha2)) {
                MasterManager.Scene.CurrentRoom.MissingOneManagement.CreateMissingOne();
            }

            if (!isDead && Input.GetKey(KeyCode.G) && Input.GetKeyDown(KeyCode.Alpha4)) {
                MasterManager.Scene.LaunchFearEvent();
            }

            if (!isDead && Input.GetKey(KeyCode.G) && Input.GetKeyDown(KeyCode.Alpha5)) {
                MasterManager.Scene.TerminateCurrentFearEvent();
            }

            if (!isDead && Input.GetKey(KeyCode.G) && Input.GetKeyDown(KeyCode.Alpha6)) {
                // G+6 and G+7 zero fearDecreasedTimer and then change fear by -10 or +10. G+8 does
                // the same with 100 and a false second argument.
                fearDecreasedTimer = 0f;
                SetFear(-10, true, true, true);
            }

            if (!isDead && Input.GetKey(KeyCode.G) && Input.GetKeyDown(KeyCode.Alpha7)) {
                fearDecreasedTimer = 0f;
                SetFear(10, true, true, true);
            }

            if (!isDead && Input.GetKey(KeyCode.G) && Input.GetKeyDown(KeyCode.Alpha8)) {
                fearDecreasedTimer = 0f;
                SetFear(100, false, true, true);
            }

            if (!isDead && Input.GetKey(KeyCode.G) && Input.GetKeyDown(KeyCode.Alpha9)) {
                // Deals 10 damage along the world-space -Vector3.forward, not a direction relative
                // to the player. G+0 sets Health straight to 100 without going through a damage or
                // heal path.
                TakeDamage(10, -Vector3.forward, true, 0, false, false, false);
            }

            if (!isDead && Input.GetKey(KeyCode.G) && Input.GetKeyDown(KeyCode.Alpha0)) {
                Health = 100;
            }

            if (!isDead && Input.GetKey(KeyCode.V) && Input.GetKeyDown(KeyCode.Alpha1)) {
                MasterManager.Scene.CurrentRoom.LockDoorsFearEvent(true);
            }

            // While T is held, the number keys 1 to 9 and then 0 show the ten tutorial tips in the
            // order listed.
            if (Input.GetKey(KeyCode.T)) {
                if (Input.GetKeyDown(KeyCode.Alpha1)) {
                    MasterManager.Tips.ShowTip("Movement");
                }

                if (Input.GetKeyDown(KeyCode.Alpha2)) {
                    MasterManager.Tips.ShowTip("Status");
                }

                if (Input.GetKeyDown(KeyCode.Alpha3)) {
                    MasterManager.Tips.ShowTip("Combat");
                }

                if (Input.GetKeyDown(KeyCode.Alpha4)) {
                    MasterManager.Tips.ShowTip("Hearts");
                }

                if (Input.GetKeyDown(KeyCode.Alpha5)) {
                    MasterManager.Tips.ShowTip("Inventory");
                }

                if (Input.GetKeyDown(KeyCode.Alpha6)) {
                    MasterManager.Tips.ShowTip("Files");
                }

                if (Input.GetKeyDown(KeyCode.Alpha7)) {
                    MasterManager.Tips.ShowTip("Map");
                }

                if (Input.GetKeyDown(KeyCode.Alpha8)) {
                    MasterManager.Tips.ShowTip("Melee");
                }

                if (Input.GetKeyDown(KeyCode.Alpha9)) {
                    MasterManager.Tips.ShowTip("Lockpicking");
                }

                if (Input.GetKeyDown(KeyCode.Alpha0)) {
                    MasterManager.Tips.ShowTip("FearInteraction");
                }
            }

            if (Input.GetKey(KeyCode.H) && Input.GetKeyDown(KeyCode.Alpha0)) {
                HideHUD();
            }

            if (Input.GetKey(KeyCode.H) && Input.GetKeyDown(KeyCode.Alpha9)) {
                // H+9 flips BGMDisabled and stops the general ambient only when muting. Unmuting
                // does not restart the ambient here.
                MasterManager.Scene.BGMDisabled = !MasterManager.Scene.BGMDisabled;
                if (MasterManager.Scene.BGMDisabled) {
                    MasterManager.Scene.GeneralAmbient.Stop();
                }
            }
            
            if (Input.GetKey(KeyCode.H) && Input.GetKeyDown(KeyCode.Alpha7)) {
                Invulnerable = !Invulnerable;
            }
        }

        #endregion

        //Timers
        if (interactionInputWaitTimer > 0f) interactionInputWaitTimer -= Time.unscaledDeltaTime;


        // The animator freezes when timeScale is zero and otherwise runs at speed 1.
        playerAnimator.speed = Time.timeScale > 0f ? 1f : 0f;

        // Health and fear are kept on a 0–100 scale, while the bars take 0–1. For example, health
        // 75 gives a bar value of 0.75.
        healthbar.Value = (float)(health / 100f);
        fearBar.Value = (float)(fear / 100f);

        // Fades the status panel toward fully visible while statusShowTimer is positive and toward
        // invisible at zero or below. The fade rate is 10. FadeInStatus and FadeOutStatus set this
        // timer.
        StatusCanvasGroup.alpha = MathTools.ExponentialLerp(StatusCanvasGroup.alpha, statusShowTimer > 0f ? 1f : 0f, 10f, false);

        // These calls sit before the movement gate, so pause, inventory and aptitude input is
        // still processed while dead, paused or in a menu.
        PauseLogic();
        InventoryLogic();
        AptitudeLogic();
        
        // timedFearToggled latches the state so TimedFear is called only on a change.
        // TimedFear(false) is called once when any enemy sees the player or the room is organic.
        // TimedFear(true, false) is called once when neither is true any more.
        if (!timedFearToggled) {
            if (MasterManager.Scene.EnemiesSeeingThePlayer > 0 || MasterManager.Scene.OrganicRoom) {
                TimedFear(false);
                timedFearToggled = true;
            }
        }
        else {
            if (MasterManager.Scene.EnemiesSeeingThePlayer < 1 && !MasterManager.Scene.OrganicRoom) {
                TimedFear(true, false);
                timedFearToggled = false;
            }
        }
        
        // The equipped-weapon panel fades in while aiming, critical or reloading, but not while an
        // in-game menu is open.
        PlayerInventory.EquippedWeaponAlpha.alpha = MathTools.ExponentialLerp(
            PlayerInventory.EquippedWeaponAlpha.alpha,
            (aiming || Critical || reloading) && !MasterManager.Scene.InGameMenu  ? 1f : 0f, 10f, true);

        #region Dialogue

        // Handles closing an inspection or a message. It applies while inspecting outside a
        // cutscene, or while a message is shown, and not during a puzzle or an option choice.
        // Confirm and cancel act alike, except that confirm plays the confirm sound when closing a
        // long dialog.
        if ((inspectingObject && !cutscene) || showingMessage) {
            if (!UsingPuzzle && !showOptions) {
                if (MasterManager.InputManager.ConfirmButton) {
                    if (showingMessage) {
                        // A press on a message that is still typing reveals the whole text. Only a
                        // press after the text is fully revealed closes it, so one tap cannot
                        // dismiss an unread message.
                        if (InteractionMessageTypewriterEffect.TextRevealed) {
                            if (!showingLongDialog) {
                                PlayerInventory.BackSnd.PlayIgnoringPause(4, Vector3.zero);                        
                            }
                            else {
                                PlayerInventory.ConfirmSnd.PlayIgnoringPause(4, Vector3.zero);    
                            }
                            StopObjectInspection();
                        }
                        else {
                            InteractionMessageTypewriterEffect.RevealText();
                        }
                    }
                    else {
                        PlayerInventory.BackSnd.PlayIgnoringPause(4, Vector3.zero);
                        StopObjectInspection();
                    }
                }

                if (MasterManager.InputManager.CancelButton) {
                    if (showingMessage) {
                        if (InteractionMessageTypewriterEffect.TextRevealed) {
                            PlayerInventory.BackSnd.PlayIgnoringPause(4, Vector3.zero);
                            StopObjectInspection();
                        }
                        else {
                            InteractionMessageTypewriterEffect.RevealText();
                        }
                    }
                    else {
                        PlayerInventory.BackSnd.PlayIgnoringPause(4, Vector3.zero);
                        StopObjectInspection();
                    }
                }
            }
        }

        // With options showing and the text revealed, left and right move the selection, confirm
        // submits optionSelected, and cancel submits -1.
        if (showOptions && InteractionMessageTypewriterEffect.TextRevealed) {
            if (MasterManager.InputManager.CursorLeft) {
                ChangeCurrentDialogOption(false);
            }

            if (MasterManager.InputManager.CursorRight) {
                ChangeCurrentDialogOption(true);
            }

            if (MasterManager.InputManager.ConfirmButton) {
                ConfirmDialogOption(optionSelected);
            }

            if (MasterManager.InputManager.CancelButton) {
                ConfirmDialogOption(-1);
            }
        }

        // This block runs after the option-choice block, and only while the text is still typing.
        // A press here only reveals the text, and the choice is taken on a later frame, so one
        // press never both reveals and selects.
        if (showOptions && !InteractionMessageTypewriterEffect.TextRevealed) {
            if (MasterManager.InputManager.ConfirmButton) {
                InteractionMessageTypewriterEffect.RevealText();
            }

            if (MasterManager.InputManager.CancelButton) {
                InteractionMessageTypewriterEffect.RevealText();
            }
        }

        #endregion

        // Movement gate. Dead, paused (timeScale 0) or in-menu frames skip to the else branch.
        if (!isDead && Time.timeScale > 0f && !MasterManager.Scene.InGameMenu) {
            //Movement
            movementDirection = MasterManager.InputManager.MovementInput;

            // Camera forward and right are flattened onto the ground plane and normalized, so
            // stick input maps to ground directions whatever the camera pitch. For example, stick
            // (0, 1) moves along the camera's forward projected on the ground. If the camera looks
            // straight down, Normalize leaves forward as zero.
            var forward = MasterManager.Scene.Player.GameCamera.ThisTransform.forward;
            forward.y = 0f;
            forward.Normalize();
            var right = MasterManager.Scene.Player.GameCamera.ThisTransform.right;
            right.y = 0f;
            right.Normalize();

            // rawAngledDirection is computed before the zeroing below, so it still follows the
            // stick during stops, cutscenes, first person and flinches.
            rawAngledDirection = forward * movementDirection.y + right * movementDirection.x;

            // Any stop, tackle freeze, first person, cutscene or flinch zeroes both the raw and
            // the smoothed input, so motion from input ends at once instead of easing out.
            if (stopTime > 0f || tackleFreezeTimer > 0f || firstPerson || cutscene || doingFlinch) {
                movementDirectionSmooth = Vector2.zero;
                movementDirection = Vector2.zero;
            }

            float movementDirectionSmoothChangeSpeed = 11.5f;

            MathTools.ExponentialLerp(ref movementDirectionSmooth, movementDirection, movementDirectionSmoothChangeSpeed);

            var smoothForwardDirection = forward * movementDirectionSmooth.y + right * movementDirectionSmooth.x;

            bool wasMoving = moving;
            // Input below a magnitude of 0.25 counts as not moving, and an active stopTime also
            // blocks moving.
            moving = movementDirection.magnitude >= 0.25f && stopTime <= 0f;

            // When moving has just ended, stopRunningTime is raised to at least 0.1.
            if (wasMoving && !moving && stopRunningTime < 0.1f) { //Make the run button to feel really responsive
                stopRunningTime = 0.1f;
            }

            //Sharp direction changes
            if (moving) {
                // A turn of more than 120 degrees between the stored heading and the smoothed
                // direction, while not aiming at a target, forces a 0.05-second stop. For example,
                // reversing from forward to back is 180 degrees and triggers it.
                if (stopTime <= 0f && Vector3.Angle(lastDirection, smoothForwardDirection) > 120f && !aimingTarget && stopTime < 0.05f) {
                    SetStopTime(0.05f);
                }

                // lastDirection updates only while moving. After input is released,
                // lerpedDirection keeps the last heading and the player decelerates along it.
                lastDirection = smoothForwardDirection.normalized;
            }

            //Moving
            float lastDirectionChangeSpeed = 18f;
            MathTools.ExponentialLerp(ref lerpedDirection, lastDirection, lastDirectionChangeSpeed);

            // With hold-to-run, runButton mirrors the run button each frame. Otherwise runButton
            // acts as a toggle, and it is left unchanged during cutscenes.
            if (!cutscene && MasterManager.InputManager.HoldToRun)
            {
                runButton = MasterManager.InputManager.RunButton;
            } else {
                float movementInput = MasterManager.InputManager.MovementInput.magnitude;

                if (!cutscene) {
                    if (!runButton) {
                        // With AlwaysRun off, a run press sets runButton. With AlwaysRun on, it is
                        // set by a press while the stick is above 0.1, or by holding run while the
                        // stick is idle. A later press with AlwaysRun on clears runButton and
                        // resets the release-check state.
                        if (!MasterManager.InputManager.AlwaysRun && MasterManager.InputManager.RunButtonDown ||
                            (MasterManager.InputManager.AlwaysRun && MasterManager.InputManager.RunButtonDown && movementInput > 0.1f) ||
                            (MasterManager.InputManager.AlwaysRun && MasterManager.InputManager.RunButton && movementInput < 0.1f)) {
                            runButton = true;
                        }
                    }
                    else {
                        if (MasterManager.InputManager.RunButtonDown && MasterManager.InputManager.AlwaysRun) {
                            movementInputReleaseCheckTimer = 0f;
                            disableRunButtonAfterMovementCheck = false;
                            runButton = false;
                        }
                    }

                    // Stick input above 0.1, a tackle or a dodge refreshes
                    // movementInputReleaseCheckTimer to its full time and arms
                    // disableRunButtonAfterMovementCheck.
                    if (movementInput > 0.1f || tackling || dodging) {
                        movementInputReleaseCheckTimer = movementInputReleaseCheckTime;
                        disableRunButtonAfterMovementCheck = true;
                    }
                }
            }

            // With AlwaysRun on, runButton true means walk, because the toggle inverts the
            // default. Without AlwaysRun, runButton false means walk. First person or aiming
            // forces walking in both cases.
            walking = GameCamera.FirstPerson || aiming || (MasterManager.InputManager.AlwaysRun ? runButton : !runButton);

            float runAccelerationTime = 10f;
            float runAccelerationValue = 1f;

            // Stamina values 5 down to 1 scale speed from 0.98 down to 0.90, in steps of 0.02. Any
            // other value, such as 0 or above 5, keeps 1.
            if (stamina == 5) {
                runAccelerationValue = .98f;
            }
            else if (stamina == 4) {
                runAccelerationValue = .96f;
            }
            else if (stamina == 3) {
                runAccelerationValue = .94f;
            }
            else if (stamina == 2) {
                runAccelerationValue = .92f;
            }
            else if (stamina == 1) {
                runAccelerationValue = .9f;
            }

            // HurtPose applies 0.8 and then the LastStand perk value. For example, MovementSpeed 4
            // with HurtPose and stamina 3 gives 4 × 0.8 × 0.94 = 3.008, before the perk
            // multiplier.
            multipliedMovementSpeed = !HurtPose ? MovementSpeed : MovementSpeed * 0.8f;
            multipliedMovementSpeed *= runAccelerationValue;
            
            if (HurtPose) {
                multipliedMovementSpeed *= MasterManager.Perks.GetEquippedPerkValue(MasterManager.SaveGameManager.CurrentData.GameData.EquippedPerksValues.LastStand);
            }
                        
            // runAcceleration eases toward 2 only while running freely: not walking, not aiming or
            // holding aim, moving, and with startRunningTimer expired. Otherwise it eases toward
            // 1. It multiplies the target speed below, so a full run roughly doubles the speed.
            MathTools.ExponentialLerp(ref runAcceleration,
                !walking && !aiming && !holdAimingAfterShoot && !HoldAimingAfterLastEnemy && moving && startRunningTimer <= 0f ? 2f : 1f,
                !walking && !holdAimingAfterShoot && !aiming && moving ? lastDirectionChangeSpeed : lastDirectionChangeSpeed);

            // Running uses WALK_SPEED_MULTIPLIER times runAcceleration. Walking uses
            // WALK_SPEED_MULTIPLIER, or AIMING_WALKING_SPEED_MULTIPLIER when aiming at a target or
            // holding aim after a shot or after the last enemy.
            MathTools.ExponentialLerp(ref smoothMovementSpeed, 
                !walking && !holdAimingAfterShoot && !aiming && !HoldAimingAfterLastEnemy ? multipliedMovementSpeed * WALK_SPEED_MULTIPLIER * runAcceleration :  multipliedMovementSpeed * (!aimingTarget && !holdAimingAfterShoot && !HoldAimingAfterLastEnemy ? WALK_SPEED_MULTIPLIER : AIMING_WALKING_SPEED_MULTIPLIER) * runAcceleration,
                runAccelerationTime);

            // acceleration is a 0–1 envelope. It rises at accelerationSpeed while moving without a
            // stop and falls at decelerationSpeed otherwise.
            MathTools.ExponentialLerp(ref acceleration, moving && stopTime <= 0f ? 1f : 0f, moving && stopTime <= 0f ? accelerationSpeed : decelerationSpeed);

            // Final velocity is direction × speed × envelope. For example, a unit direction, speed
            // 3 and acceleration 0.5 give a magnitude of 1.5.
            playerVelocity = lerpedDirection * smoothMovementSpeed * acceleration;
            
            CombatLogic();
            CameraRotation();
            InteractionLogic();
            PlayerAnimation();
            
            // updateWeaponModel is a one-shot flag cleared before use. -1 is passed when no weapon
            // is equipped.
            if (updateWeaponModel) {
                updateWeaponModel = false;
                UpdateWeaponModel(hasWeaponEquipped ? EquippedWeapon.WeaponData.ModelIndex : -1);
            }
        }
        else {
            // While dead, fear is held at 0, the camera target sits 0.7 units above the hip, and
            // the dodge and cooldown indicators are turned off.
            if (isDead) {
                fear = 0;
                CameraTarget.position = CharacterModel.Hip.position + Vector3.up * 0.7f;    
                CharacterModel.PlayerAnimationsEvents.AlignBody(0);

                if (UIIndicators.ShowDodgeButton) {
                    UIIndicators.ShowDodgeButton = false;
                }
                
                if (UIIndicators.ShowCooldown) {
                    UIIndicators.ShowCooldown = false;
                }
            }
            
            if (GOSExitCanvasGroup.interactable) {
                if (MasterManager.InputManager.cursorUpButtonDown || MasterManager.InputManager.cursorDownButtonDown) {

                    // The exit selection is a bool, so either up or down switches between the two
                    // options.
                    SelectGOSOption(!GOSExitOptionSelected, true);
                }

                if (MasterManager.InputManager.ConfirmButton) {
                    ChooseGOSOption(GOSExitOptionSelected);
                }
            }
            
            // Aiming state is cleared on every frame that fails the movement gate, including
            // paused and in-menu frames, so aiming has to be re-entered afterwards.
            aiming = false;
            HoldAimingAfterLastEnemy = false;
            aimingTarget = false;
            UIIndicators.ShowEnemyHealth = false;
            
            if (toggleStamina) {
                // Cleared through the ToggleStamina property rather than the toggleStamina field.
                ToggleStamina = false;
            }
        }
        
        // Debug reload: all tweens are killed first, then the active scene is loaded again by its
        // build index.
        if (MasterManager.PhotoArgument && Input.GetKeyDown(KeyCode.Backspace)) {
            
            DOTween.KillAll();
            
            MasterManager.LoadingScreen.LoadScene(SceneManager.GetActiveScene().buildIndex);
        }
    }

    /// <summary>
    /// Each call flips HudHidden. Canvas elements are disabled, and renderer elements have their
    /// GameObjects deactivated.
    /// </summary>
    private void HideHUD() {
        HudHidden = !HudHidden;

        for(int i = 0; i < HudCanvasElements.Length; i++) {
            HudCanvasElements[i].enabled = !HudHidden;
        }

        for(int i = 0; i < HudRenderersElements.Length; i++) {
            HudRenderersElements[i].gameObject.SetActive(!HudHidden);
        }
    }
    
    /// <summary>
    /// Acts only while the HUD is hidden, letting a caller turn the canvas elements on or off
    /// temporarily. Renderer elements are not touched, and nothing happens when the HUD is visible.
    /// </summary>
    public void ShowHiddenHUDInventory(bool _toggle) {
        if (HudHidden) {
            for(int i = 0; i < HudCanvasElements.Length; i++) {
                HudCanvasElements[i].enabled = _toggle;
            }
        }
    }
    
    public void FadeInStatus(bool _inmediatly = false) {
        // The status timer is set to 2.5 seconds. Any positive value keeps the
        // status panel fading in.
        statusShowTimer = 2.5f;

        // Passing true skips the fade by setting alpha to 1 directly. Update then holds it there
        // while the timer stays positive.
        if (_inmediatly) {
            StatusCanvasGroup.alpha = 1f;
        }
    }
    
    public void FadeOutStatus(bool _inmediatly = false) {
        // Zeroing the timer makes Update fade the panel toward 0. Passing true snaps the alpha to
        // 0 at once.
        statusShowTimer = 0f;

        if (_inmediatly) {
            StatusCanvasGroup.alpha = 0f;
        }
    }

    private void CameraRotation() {
        // Exits early when critical, paused, in first person or in a cutscene. The only input
        // handled here is the camera reset.
        if (Critical || Time.timeScale == 0f || GameCamera.FirstPerson || cutscene) return;
        
        if (MasterManager.InputManager.ResetCameraButton) {
            GameCamera.ResetCamera();
        }
    }
    
    private void InteractionLogic() {
        // interactionInputWaitTimer is counted down in Update with unscaled time, so this input
        // delay also runs out while paused.
        if (interactionInputWaitTimer > 0f || cutscene) return;

        //Object Interaction Input
        if (MasterManager.InputManager.ActionButton && !MasterManager.Scene.InGameMenu) {

            // Needs a target in pickup range and an active interactableObject. It also needs no
            // aiming or held aim, consumable use, reload, critical state, tackle, dodge or flinch,
            // and the tackle-freeze, stop, rotation-freeze and attack-delay timers must all be
            // zero or below.
            if (InteractableObjectInPickupRange && !holdAimingAfterShoot && !HoldAimingAfterLastEnemy && !aiming && !UsingConsumable && !reloading && !Critical && !tackling && !dodging &&
                     tackleFreezeTimer <= 0f && stopTime <= 0f && freezeRotationTime <= 0f && attackDelayTime <= 0f && !doingFlinch && interactableObject.Active) {

                //Interact (normal state)
                if (!interactableObject.NeedLockpick && !interactableObject.Damaged) {
                    // Unlocked, undamaged objects interact directly. A damaged lock only shows the
                    // localized message. All remaining objects need a lockpick.
                    interactableObject.OnInteract();
                }
                //Locked logic
                else if (interactableObject.Damaged) {
                    MasterManager.Scene.Player.ShowDialog(MasterManager.LocalizationManager.GetString("Interaction_LockDamaged"), TextAlignmentOptions.TopLeft);
                }
                else {
                    // Any character other than Mason opens the inventory to choose a lockpick or
                    // snap gun. Mason does the same only for objects in
                    // forcedSnapGunInteractables. Otherwise Mason plays the snap-gun cinematic at
                    // the lock point. Mason is 0, so this compares CharacterID with 0.
                    if (MasterManager.SelectedCharacterData.CharacterID != (int)Character.Mason || MasterManager.SelectedCharacterData.CharacterID == (int)Character.Mason && forcedSnapGunInteractables.ContainsKey(interactableObject)) {
                        LockpickLockedSnd.PlayIgnoringPause(transform.position);

                        PlayerInventory.ShowInventoryForLockpick(new[] { LockpickData, SnapGunData });

                        MasterManager.InputManager.Vibrate(MasterManager.InputManager.MID_LEVEL_VIBRATION.x,
                            MasterManager.InputManager.MID_LEVEL_VIBRATION.y, 0.2f, 0.2f, true);
                    }
                    else {
                        // The target is stored before the cinematic starts, so
                        // lockpickedInteractable names the lock being opened.
                        lockpickedInteractable = interactableObject;

                        SnapGunCinematic.transform.position = lockpickedInteractable.LockPoint.position;
                        SnapGunCinematic.transform.rotation = lockpickedInteractable.LockPoint.rotation;

                        SnapGunCinematic.StartCinematic();
                    }
                }
            }
        }
    }

    /// <summary>
    /// Radius of the sphere that gathers candidates. This is separate from the per-object
    /// interaction distance checked inside the loop.
    /// </summary>
    private const float ICON_INTERACTION_DISTANCE = 2f;
    
    /// <summary>
    /// Each call first clears every indicator icon, the button indicator and InteractableButtonID.
    /// Only objects found in this call show indicators. While the player is busy, it returns false
    /// and leaves _result as the current interactableObject.
    /// </summary>
    private bool GetNearestInteractable(out IInteractable _result) {
        for (int i = 0; i < UIIndicators.InteractableIndicatorIcons.Length; i++) {
            UIIndicators.InteractableIndicatorIcons[i].FollowPosition = false;
        }

        UIIndicators.InteractableIndicatorButtonFollowPosition = false;

        UIIndicators.InteractableButtonID = -1;

        if ((firstPerson || holdAimingAfterShoot || HoldAimingAfterLastEnemy || aiming || UsingConsumable || reloading || Critical || tackling || dodging ||
             tackleFreezeTimer > 0f || freezeRotationTime > 0f || attackDelayTime > 0f || doingFlinch || DoingScriptedAnimation)) {
            _result = interactableObject;

            return false;
        }
        
        bool returnValue = false;

        // Fills the preallocated interactableColliders on layer mask 1024, including triggers, and
        // col is capped at the buffer length. Icons are indexed by the collider index, so
        // InteractableIndicatorIcons must be at least as long as interactableColliders.
        int col = Physics.OverlapSphereNonAlloc(thisTransform.position, ICON_INTERACTION_DISTANCE, interactableColliders, 1024,
            QueryTriggerInteraction.Collide);

        IInteractable nearestInteractableObject = null;
        var nearestInteractableDistance = Mathf.Infinity;
        
        for (int i = 0; i < col; i++) {
            var currentInteractableCollider = interactableColliders[i];
            var currentInteractablePosition = currentInteractableCollider.bounds.center;

            if (currentInteractableCollider.TryGetComponent<IInteractable>(out var value) &&
                value.Go().activeSelf && value.Active) {

                // An object with a parent controller counts only while that controller is active.
                if (!value.UsingParentController || (value.UsingParentController && value.ParentController().Active)) {
                    var distanceToInteractable = MathTools.Distance(thisTransform.position, currentInteractablePosition, MathTools.DistanceAxis.XZ);

                    // Every active object found in the sphere gets an icon, even one that is not
                    // in range or not the nearest.
                    UIIndicators.InteractableIndicatorIcons[i].FollowPosition = true;
                    UIIndicators.InteractableIndicatorIcons[i].FollowPositionTrf = value.Trf();
                    UIIndicators.InteractableIndicatorIcons[i].IndicatorYOffset = value.IndicatorYOffset;

                    bool hide = value.InteractionVisibility == MasterManager.InteractionVisibility.Hidden;

                    UIIndicators.InteractableIndicatorIcons[i].Hidden = hide;

                    // OnRangeExecuted guards OnRange so it fires once while the flag stays set.
                    if (!value.OnRangeExecuted) {
                        value.OnRange?.Invoke();
                        value.OnRangeExecuted = true;
                    }

                    //Interactable distance and position have to fulfill
                    var isDistanceEnough = distanceToInteractable <=
                                           (value.MinInteractableDistance < 0.8f
                                               ? 1f
                                               : value.MinInteractableDistance);

                    // MinInteractableDistance below 0.8 is replaced by 1, so 0.5 becomes 1 and 1.5
                    // stays 1.5. The distance is measured on XZ only. An object counts as in range
                    // when within 0.2. It also counts when within that distance and the heading
                    // value, taken from a point 0.2 behind the player, exceeds 0.25.
                    var isInteractableInRange = distanceToInteractable <= 0.2f ||
                                                (isDistanceEnough &&
                                                 MathTools.HeadingValue(
                                                     thisTransform.position - thisTransform.forward * 0.2f, currentInteractablePosition,
                                                     thisTransform.forward) > 0.25f);

                    if (distanceToInteractable < nearestInteractableDistance && isInteractableInRange) {
                        // The line from the object to AimingPoint must be clear on mask 512,
                        // unless the object uses a parent controller. The strict less-than keeps
                        // the first of two equally near objects.
                        if (!Physics.Linecast(currentInteractablePosition, AimingPoint.position, 512) ||
                            value.UsingParentController) {
                            nearestInteractableObject = value;
                            
                            nearestInteractableDistance = distanceToInteractable;
                            
                            returnValue = true;
                            
                            UIIndicators.InteractableIndicatorButtonFollowPosition = true;
                            UIIndicators.InteractableIndicatorButtonFollowPositionTrf = value.Trf();
                            UIIndicators.InteractableIndicatorButtonYOffset = value.IndicatorYOffset;

                            UIIndicators.InteractableIndicatorButtonHidden =
                                value.InteractionVisibility == MasterManager.InteractionVisibility.Hidden;

                            if (!UIIndicators.InteractableIndicatorButtonHidden) {
                                UIIndicators.InteractableIndicatorNormal.overrideSprite = value.InteractionIcon();
                                UIIndicators.InteractableIndicatorButtonNormal = true;
                            }
                            else {
                                UIIndicators.InteractableIndicatorButtonNormal = false;
                            }
                            
                            // Overwritten each time a nearer object wins, so it ends as the
                            // collider index of the chosen object. It stays -1 if none was chosen.
                            UIIndicators.InteractableButtonID = i;
                        }
                    }
                }
            }
        }

        // _result is null whenever nothing qualified, even if candidates were found.
        _result = returnValue ? nearestInteractableObject : null;
        return returnValue;
    }

    public void AddFile(UnityAction _afterAction, string _FileID) {
    }
    
    public void StartObjectInspection(IInspectable _interactableObject) {
        // CameraAnchor is tested through Unity's object-to-bool conversion, so a missing or
        // destroyed anchor gives false.
        bool hasCameraAnchor = _interactableObject.CameraAnchor;
                        
        PlayerInventory.KillQuickSlot();

        MasterManager.InputManager.ResetInputs();
        
        // Setting InGameMenu makes Update skip movement and the interaction chain while
        // inspecting. MenuID is set to 4.
        MasterManager.Scene.InGameMenu = true;
        MasterManager.Scene.MenuID = 4;

        inspectingObject = true;
        
        if(hasCameraAnchor) {
            UsingCameraAnchor = true;
            if (_interactableObject.InspectableForward != null) {
                MasterManager.Scene.Player.GameCamera.RotateCamera(-_interactableObject.InspectableForward.forward);
                MasterManager.Scene.Player.RotatePlayer(-_interactableObject.InspectableForward.forward, true);
            } else {
                MasterManager.Scene.Player.GameCamera.ResetCamera();
            }

            MasterManager.Scene.Player.GameCamera.CameraFollow(false);
            GameCamera.FollowTarget = false;

            ShowStatus = false;

            // The camera starts AnimationDistance behind the anchor along its forward, or at the
            // anchor during a cutscene. It then moves to the anchor in 0.5 seconds of unscaled
            // time. For example, a distance of 0.3 starts 0.3 units back.
            Vector3 show = _interactableObject.CameraAnchor.position + _interactableObject.CameraAnchor.forward * (cutscene ? 0f : - _interactableObject.AnimationDistance);
            Vector3 hide = _interactableObject.CameraAnchor.position;

            GameCamera.transform.position = show;
            GameCamera.transform.rotation = _interactableObject.CameraAnchor.rotation;

            GameCamera.CameraComponent.fieldOfView = _interactableObject.CameraFOV;
            
            GameCamera.CameraComponent.cullingMask = (int)GameCamera.PuzzleLayerMask;

            // Kills earlier tweens on the camera transform so a previous move cannot fight this
            // one.
            DOTween.Kill(GameCamera.transform, false);
            GameCamera.transform.DOMove(hide, 0.5f)
                .SetEase(Ease.OutCirc)
                .SetUpdate(true);
        }
        
        dialogCompleted = false;

        // Shows the first key if it is non-empty and ShowDialog is set. Extra keys chain through
        // onNextDialogClose, starting at index 1. With three keys, key 0 shows first. Closing it
        // shows key 1 and queues key 2. Closing that shows key 2 and sets dialogCompleted.
        if (_interactableObject.DialogKey.Length > 0 && !String.IsNullOrEmpty(_interactableObject.DialogKey[0]) && _interactableObject.ShowDialog) {
            hasCameraAnchorCache = hasCameraAnchor;
            ShowDialog(MasterManager.LocalizationManager.GetString(_interactableObject.DialogKey[0]), TextAlignmentOptions.TopLeft);
            
            if (_interactableObject.DialogKey.Length > 1) {
                dialogCompleted = false;
                showingLongDialog = true;
                hasNextDialogEvent = true;
                onNextDialogClose = null;
                onNextDialogClose += () => {
                    ShowNextDialog(_interactableObject.DialogKey, 1);
                };
            }
        }
        else {
            // An anchored inspection without dialog shows only a back prompt.
            if (hasCameraAnchor) {
                MasterManager.InputManager.ShowInfoButtons(new InputManager.InfoButton("UI_BACK",
                    InputManager.PlayerAction.Menu_Back_B));
            }
        }
        
        // Recorded after setup, including when no dialog was shown.
        lastInteractableObject = _interactableObject;
    }

    /// <summary>
    /// Hides the prompts, then shows the key at _newIndex. _newIndex must be within _dialogKeys.
    /// </summary>
    private void ShowNextDialog(string[] _dialogKeys, int _newIndex) {
        MasterManager.InputManager.HideInfoButtons();
        
        ShowDialog(MasterManager.LocalizationManager.GetString(_dialogKeys[_newIndex]), TextAlignmentOptions.TopLeft);
        
        if (_dialogKeys.Length > _newIndex + 1) {
            // Copied to a local so the queued callback uses a fixed index for the next step.
            int newDialogIndex = _newIndex + 1;
            hasNextDialogEvent = true;
            onNextDialogClose = null;
            onNextDialogClose += () => {
                ShowNextDialog(_dialogKeys, newDialogIndex);
            };
        }
        else {
            // At the last key, the chain ends: no further callback is queued, and the dialog is
            // marked complete.
            hasNextDialogEvent = false;
            dialogCompleted = true;
            showingLongDialog = false;
        }
    }
}
/// <summary>
/// Values are compared with SelectedCharacterData.CharacterID after casting to int.
/// </summary>
public enum Character { Mason = 0 }
