/*
 * Runs the player's combat frame by frame and handles the actions that frame triggers. CombatLogic
 * reads input and decides, in order, aiming, target validity, facing, attack start, reloading,
 * quick-slot use, and the tackle, melee and dodge velocities; it advances its impulse clocks by
 * Time.deltaTime, so it expects one call per frame. UseConsumableFromInventory stores
 * lastConsumableObjectData, lastConsumableInstance and lockpickedInteractable, and
 * ConsumableEffect reads them later through ConsumableEffectEvent, so a use must come before its
 * effect. CheckForNearestDodgeableAttack records the attack that Dodge later marks inactive, and
 * MeleeStart arms the timer that CombatLogic turns into melee movement.
 */
using DG.Tweening;
using TMPro;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.Rendering.PostProcessing;
using MireZo;
using static MireZo.MLPASRunTimeExtensionMethods;
using static MasterManager;

public partial class PlayerBehaviour : MonoBehaviour, KinematicCharacterController.ICharacterController
{
    private void CombatLogic()
    {
        // While dead nothing below runs, so tackle, melee and dodge velocities keep whatever
        // values they last had.
        if (isDead)
        {
            return;
        }

        bool firstPerson = GameCamera.FirstPerson;

        // In hold mode aimButton mirrors the button every frame; in toggle mode each press flips
        // it, so two presses return it to false.
        if (MasterManager.InputManager.HoldToAim)
        {
            aimButton = MasterManager.InputManager.AimButton;
        }
        else if (MasterManager.InputManager.AimButtonDown)
        {
            aimButton = !aimButton;
        }
        // Clearing the flag here means a toggled aim does not survive into or out of a cutscene.
        if (cutscene) { aimButton = false; }
        // Aiming needs both delay timers at zero or below, the button state, no running scare
        // event and no cutscene.
        Aiming = aimingWaitTime <= 0 && aimButton && AimingAfterMenuDelayTimer <= 0 && !ScareEvent.ScareEventStarted && !cutscene;

        // && binds tighter than ||, so this reads: aiming, or enemies seeing the player outside a
        // cutscene, or fear at 100 or more, or the hurt pose.
        if (Aiming || !cutscene && MasterManager.Scene.EnemiesSeeingThePlayer > 0 || NumericFear >= 100f || HurtPose)
        {
            FadeInStatus(false);
        }

        if (targetFound)
        {
            // The obstruction line runs from AimingPoint to the enemy's transform for enemy
            // targets, otherwise to the target's TargetPoint.
            aimingObstructed = targetFound && Physics.Linecast(AimingPoint.position, targetIsEnemy ? currentEnemy.transform.position : CurrentTarget.TargetPoint().position, 512);
            aimingDistance = targetFound ? MathTools.Distance(AimingPoint.position, CurrentTarget.IsAnEnemy() ? CurrentTarget.EnemyBehaviour().transform.position : CurrentTarget.TargetPoint().position) : 0;
        }
        else
        {
            // Without a target both values reset, so no earlier obstruction can block a later
            // target.
            aimingObstructed = false;
            aimingDistance = 0;
        }

        // A target counts as valid only when aiming is not suspended, targets exist, one is found
        // and active, and the line to it is clear.
        validTarget = stopAimingTime <= 0 && !noTargets && targetFound && CurrentTarget.ActiveTarget() && !aimingObstructed;

        AimingTarget = aiming && validTarget;
        // True while an attack delay is still running but no target is being aimed at.
        holdAimingAfterShoot = !AimingTarget && attackDelayTime > 0;

        // Later steps overwrite this in order and the last one wins: HoldAimingAfterLastEnemy,
        // then a valid target, then holdAimingAfterShoot. With a valid target but aiming off,
        // holdAimingAfterShoot can be true, so the direction ends up forward again.
        aimDirection = thisTransform.forward; //Default direction, run forward 

        // The special-target indicator stays up only while aiming at an enemy with a ranged weapon
        // after specialTargetTimer has run out; it is written only when currently shown.
        if (!AimingTarget || (!(specialTargetTimer <= 0) || !hasWeaponEquipped || EquippedWeapon.WeaponData.MeleeWeapon || !targetIsEnemy))
        {
            if (UIIndicators.ShowSpecialTarget)
            {
                UIIndicators.ShowSpecialTarget = false;
            }
        }

        if (HoldAimingAfterLastEnemy)
        {
            aimDirection = holdAimingDirection;
        }

        if (validTarget)
        {
            // The vector is flattened, then normalized: an offset of (3, 2, 4) becomes (3, 0, 4)
            // and then (0.6, 0, 0.8).
            aimDirection = CurrentTarget.TargetPoint().position - thisTransform.position;
            aimDirection.y = 0;
            aimDirection.Normalize();
        }

        #region Aiming Target Changing

        if (holdAimingAfterShoot)
        {
            aimDirection = thisTransform.forward;
        }

        // Cycling targets needs third person and more than one nearby targetable; the list is
        // refreshed before ChangeTargetable picks from it.
        if (Aiming && MasterManager.InputManager.ChangeTargetButton && !firstPerson && stopTime <= 0 && !tackling && Aiming && targetFound && !noTargets && nearestTargetablesCount > 1)
        {
            GetNearestTargetables(true);
            ChangeTargetable();
        }
        #endregion

        // Runs every living frame, whether or not a target change happened above.
        UpdateTargetables();

        Vector3 playerDirection = thisTransform.forward;
        playerDirection.y = 0;
        // Attacks can start only when aimingTarget is set, the target is active and the facing
        // check with 15 passes; without a target this is false and no attack begins.
        var enemyAvoidDirection = aimingTarget && CurrentTarget.ActiveTarget() && MathTools.CheckDirectionAngle(thisTransform.position, CurrentTarget.TargetPoint().position, thisTransform.forward, 15);
        // Every listed timer must be zero or below and no tackle, dodge, flinch, reload or
        // consumable use may be in progress.
        if (!firstPerson && !cutscene && MasterManager.InputManager.AttackButton && tackleDodgeCooldownTimer <= 0 && hasWeaponEquipped && equipWeaponAttackTimer <= 0 && !Critical && !tackling && !dodging && tackleFreezeTimer <= 0 &&
            !doingFlinch && flinchTime <= 0 && stopTime <= 0 && freezeRotationTime <= 0 && attackDelayTime <= 0 && !UsingConsumable && !reloading && enemyAvoidDirection)   //1 Get if the player attacking
        {
            if (hasWeaponEquipped && !EquippedWeapon.WeaponData.MeleeWeapon || (hasWeaponEquipped && EquippedWeapon.WeaponData.MeleeWeapon && Stamina >= (EquippedWeapon.WeaponData.StaminaCost * 0)))
            {
                // A ranged weapon with an empty magazine plays the empty sound and waits 0.6 s;
                // the return ends CombatLogic for this frame, so reload input, quick slots, tackle
                // and dodge are not processed until the next call.
                if(EquippedWeapon.Quantity == 0 && !EquippedWeapon.WeaponData.MeleeWeapon)
                {
                    if (MasterManager.InputManager.AutoReload)
                    {
                        StartReloading();
                    }
                    EquippedWeapon.WeaponData.EmptySfx.Play(transform);
                    attackDelayTime = 0.6f;
                    return;
                }


                // Records whether the special indicator was up at the moment this attack started.
                LastSpecialHit = UIIndicators.ShowSpecialTarget;
                // With an attack time of 0.4 s, attacks are blocked for 0.4 s and
                // specialTargetTimer is set to 0.6 s.
                attackDelayTime = GetEquippedWeaponAttackTime();
                specialTargetTimer = GetEquippedWeaponAttackTime() * 1.5f;

                // Only raises the penalty, so a larger penalty already set elsewhere is kept.
                if (dodgePenaltyTime < 0.15f)
                    dodgePenaltyTime = 0.15f;

                if (equippedWeapon.WeaponData.MeleeWeapon)
                {
                    // Melee cross-fades on layer 8, while ranged fire plays directly on layer 3.
                    playerAnimator.CrossFadeInFixedTime("Melee Attack", 0.1f, 8);

                }
                else
                {
                    playerAnimator.Play("Shooting", 3);
                }

            }
        }

        if (MasterManager.InputManager.ReloadButton)
        {
            // StartReloading applies its own gates, so pressing reload at a bad moment does
            // nothing.
            StartReloading();
        }


        #region Quickslot management
        // True while a quick-slot button is held, a consumable slot is armed and the quick-slot
        // bar is more than half visible; the next flag is true only on the press frame.
        bool dPadDisabled = PlayerInventory.LastQuickSlotIndex > -1 && PlayerInventory.QuickSlotsAlpha.alpha > 0.5f && (MasterManager.InputManager.QuickSlot1Button || MasterManager.InputManager.QuickSlot2Button || MasterManager.InputManager.QuickSlot3Button || MasterManager.InputManager.QuickSlot4Button);
        bool dPadEnabled = MasterManager.InputManager.QuickSlot1ButtonDown || MasterManager.InputManager.QuickSlot2ButtonDown || MasterManager.InputManager.QuickSlot3ButtonDown || MasterManager.InputManager.QuickSlot4ButtonDown;

        if ((dPadDisabled || dPadEnabled) && !cutscene && equipWeaponDelayTimer <= 0 && !Critical && !tackling && !dodging && !doingFlinch && tackleFreezeTimer <= 0 && stopTime <= 0 && stopAimingTime <= 0 && freezeRotationTime <= 0 && (!hasWeaponEquipped || (hasWeaponEquipped && attackDelayTime <= 0))) //Fixed, quickslots only can be activated when the weapon is ready to shoot again
        {
            if (!UsingConsumable && !reloading)
            {
                if (dPadEnabled)
                {
                    // Slot 1 maps to index 0 by default. If several buttons go down in one frame,
                    // slot 2 wins over 3 and 3 over 4, and slot 1 is used only when none of those
                    // is pressed.
                    int index = 0;

                    if (MasterManager.InputManager.QuickSlot2ButtonDown)
                    {
                        index = 1;  //Quickslot ud index    
                    }
                    else if (MasterManager.InputManager.QuickSlot3ButtonDown)
                    {
                        index = 2;  //Quickslot rd index
                    }
                    else if (MasterManager.InputManager.QuickSlot4ButtonDown)
                    {
                        index = 3;  //Quickslot dd index
                    }


                    // The null check uses InventorySlots while the steps below read QuickSlotsUI
                    // at the same index.
                    if (PlayerInventory.InventorySlots[index] != null)
                    {
                        bool btnCondition = !PlayerInventory.QuickSlotsUI[index].Empty;

                        // An empty UI slot is shown as -1, and the armed index is cleared so only
                        // a consumable below re-arms it.
                        PlayerInventory.ShowQuickSlot(btnCondition ? index : -1, false);
                        PlayerInventory.FadeQuickSlot(2, false);
                        PlayerInventory.LastQuickSlotIndex = -1;

                        if (MasterManager.InputManager.QuickSlot2ButtonDown)
                        {
                            // The prompt shows no text and only records which quick-slot action
                            // was used.
                            PlayerInventory.QuickSlotButton.InfoButton = new InputManager.InfoButton(string.Empty, InputManager.PlayerAction.QuickSlot2_DPadUp);

                        }
                        else if (MasterManager.InputManager.QuickSlot3ButtonDown)
                        {
                            PlayerInventory.QuickSlotButton.InfoButton = new InputManager.InfoButton(string.Empty, InputManager.PlayerAction.QuickSlot3_DPadRight);

                        }
                        else if (MasterManager.InputManager.QuickSlot4ButtonDown)
                        {
                            PlayerInventory.QuickSlotButton.InfoButton = new InputManager.InfoButton(string.Empty, InputManager.PlayerAction.QuickSlot4_DPadDown);

                        }
                        else
                        {
                            PlayerInventory.QuickSlotButton.InfoButton = new InputManager.InfoButton(string.Empty, InputManager.PlayerAction.QuickSlot1_DPadLeft);
                        }

                        //Check if is a weapon instance
                        if (PlayerInventory.QuickSlotsUI[index].ItemInstance is WeaponInstance && (PlayerInventory.QuickSlotsUI[index].ItemInstance as WeaponInstance) != MasterManager.Scene.Player.EquippedWeapon)
                        {
                            // Selecting the weapon already equipped fails the check above and
                            // leaves the equipment unchanged.
                            MasterManager.Scene.Player.EquippedWeapon = PlayerInventory.QuickSlotsUI[index].ItemInstance as WeaponInstance;

                            for (int i = 0; i < PlayerInventory.QuickSlotsUI.Length; i++)
                            {
                                // The first four UI slots are refreshed with mode 2; any later
                                // slots are pointed at the new weapon and refreshed with mode 0.
                                if (i < 4) PlayerInventory.QuickSlotsUI[i].RefreshInventorySlot(2);
                                else { PlayerInventory.QuickSlotsUI[i].ItemInstance = MasterManager.Scene.Player.EquippedWeapon; PlayerInventory.QuickSlotsUI[i].RefreshInventorySlot(0); }
                            }

                            PlayerInventory.SetEquippedWeaponSlot(MasterManager.Scene.Player.EquippedWeapon);

                            PlayDrawingAnim();


                            SwitchWeaponSound.Play(7777222, thisTransform.position);

                            // The 0.1 s delay blocks another quick-slot action right away. With an
                            // attack time of 0.8 s, attacks wait 0.4 s and specialTargetTimer
                            // becomes 1.2 s.
                            equipWeaponDelayTimer = 0.1f;

                            equipWeaponAttackTimer = GetEquippedWeaponAttackTime() * 0.5f;
                            specialTargetTimer = GetEquippedWeaponAttackTime() * 1.5f;
                        }
                        else if (PlayerInventory.QuickSlotsUI[index].ItemInstance is ConsumableItemInstance)
                        {
                            // A consumable is only armed here; it is used in the held-button
                            // branch below.
                            PlayerInventory.LastQuickSlotIndex = index;
                            PlayerInventory.LastQuickSlot = PlayerInventory.QuickSlotsUI[index];
                        }
                    }
                    else
                    {
                        PlayerInventory.LastQuickSlotIndex = -1;
                    }
                }

                if (dPadDisabled)
                {
                    if (PlayerInventory.LastQuickSlotIndex > -1 && PlayerInventory.QuickSlotsAlpha.alpha > 0.5f)
                    {
                        // The armed slot is used only once its per-slot timer reaches
                        // quickSlotConsumableUseTime, and the index is then cleared so one hold
                        // uses one item.
                        if (quickSlotConsumableUseTimer[PlayerInventory.LastQuickSlotIndex] >= quickSlotConsumableUseTime)
                        {
                            if (PlayerInventory.LastQuickSlot.ItemInstance is ConsumableItemInstance)
                            {
                                UseConsumableFromInventory(PlayerInventory.LastQuickSlot);
                                PlayerInventory.LastQuickSlotIndex = -1;
                            }
                        }
                    }
                }
            }
        }

        if (PlayerInventory.QuickSlotsAlpha.alpha <= 0.5f)
        {
            // Once the bar fades to half alpha or below, any armed consumable is dropped.
            PlayerInventory.LastQuickSlotIndex = -1;
        }
        #endregion


        #region Controll Input
        var weaponAttackTime = hasWeaponEquipped ? GetEquippedWeaponAttackTime() : 0;

        // Tackling and dodging are allowed without a weapon, or once the attack delay has fallen
        // to half the attack time: with 0.6 s, at 0.3 s or less.
        bool tackleDodge = !hasWeaponEquipped || (hasWeaponEquipped && attackDelayTime <= weaponAttackTime * 0.5f);

        // Tackle accepts dodgeCooldownTimer up to 1, while dodge below accepts up to 1.8.
        canTackle = tackleDodgeCooldownTimer <= 0 && stopAimingTime <= 0 && !cutscene && dodgeTimer <= 0 && tackleTimer <= 0 && TackleCooldownTimer <= 0 && dodgeCooldownTimer <= 1 && tackleDodge && !isDead && !reloading && !UsingConsumable && !doingFlinch;

        // A front dodge still running blocks a new dodge; other dodges do not.
        bool dodgeFrontCondition = (dodgingFront && dodgeTimer <= 0) || !dodgingFront;
        bool tackleDodgeTimerEnded = tackleTimer <= 0;

        canDodge = stopTime <= 0 && stopAimingTime <= 0 && !cutscene && tackleDodgeTimerEnded && dodgeFrontCondition && dodgePenaltyTime <= 0 && dodgeCooldownTimer <= 1.8f && tackleDodge && !isDead && !reloading && !UsingConsumable && !doingFlinch;

        //Apply tackle velocity if time is bigger than 0        
        if (tackleTimer > 0)
        {
            tackleImpulseTimePosition += Time.deltaTime;
            // Mathf.Lerp clamps the curve value to 0..1, so with a tackleDistance of 8 and a curve
            // value of 0.5 the speed is 4. tackleFreezeTimer is refreshed on every frame of the
            // tackle.
            tackleImpulse = Mathf.Lerp(0, tackleDistance, tackleImpulseCurve.Evaluate(tackleImpulseTimePosition));
            tackleVelocity = tackleDirection * tackleImpulse;
            tackleFreezeTimer = tackleFreezeTime;
        }
        else if (tackling)
        {
            // Runs once when the timer ends, clearing the tackle state and its velocity.
            tackling = false;
            tackleVelocity = Vector3.zero;
            tackleHitting = false;
        }

        if (meleeTimer > 0)
        {
            meleeImpulseTimePosition += Time.deltaTime;

            // Two-handed weapons use the heavy curve; both scale the same meleeDistance.
            if (!EquippedWeapon.WeaponData.TwoHands)
            {
                meleeImpulse = Mathf.Lerp(0, meleeDistance, meleeImpulseCurve.Evaluate(meleeImpulseTimePosition));
            }
            else
            {
                meleeImpulse = Mathf.Lerp(0, meleeDistance, meleeHeavyImpulseCurve.Evaluate(meleeImpulseTimePosition));
            }


            meleeVelocity = meleeDirection * meleeImpulse;
            tackleFreezeTimer = tackleFreezeTime;
        }
        else
        {
            // Unlike the tackle, melee velocity is zeroed on every frame without an active melee
            // timer.
            meleeVelocity = Vector3.zero;
        }


        if (!firstPerson && MasterManager.InputManager.DodgeButton)
        {
            // CheckForNearestDodgeableAttack runs only when canDodge holds. If no attack is near
            // it sets a 1.2 s dodge penalty, and a tackle is tried in the same frame.
            if (canDodge && CheckForNearestDodgeableAttack())
            {
                // The dodge sound plays at most once per dodgeSoundTimer period of 1.
                if (dodgeSoundTimer <= 0)
                {
                    MasterManager.SelectedCharacterData.DodgeSound.Play(1, thisTransform);
                    dodgeSoundTimer = 1;
                }

                Dodge();
            }
            else if (canTackle)
            {
                DoTackle();
            }
        }


        //Apply dodge velocity if time is bigger than 0


        if (dodgeTimer > 0)
        {
            dodgeImpulseTimePosition += Time.deltaTime;

            if (dodgingFront)
            {
                dodgeImpulse = Mathf.Lerp(0, dodgeFrontDistance, dodgeFrontImpulseCurve.Evaluate(dodgeImpulseTimePosition));
            }
            else
            {
                dodgeImpulse = Mathf.Lerp(0, dodgeDistance, dodgeImpulseCurve.Evaluate(dodgeImpulseTimePosition));
            }

            dodgeVelocity = dodgeDirection * dodgeImpulse;

            // A staying dodge keeps the timers and freeze running but moves nothing.
            if (dodgingStay)
            {
                dodgeVelocity = Vector3.zero;
            }

            tackleFreezeTimer = tackleFreezeTime;
        }
        else
        {
            if (dodging)
            {
                // Runs once when the dodge ends: invulnerability drops and tackle and dodge are
                // blocked for 0.25 s.
                dodging = false;
                dodgeVelocity = Vector3.zero;
                DodgeInvulnerability = false;
                tackleDodgeCooldownTimer = 0.25f;
            }
        }
        #endregion
    }



    #region combat control
    private void StartReloading()
    {
        // Reloading needs third person, no cutscene, an attack delay of 0.1 s or less and an
        // equipped ranged weapon, with no other action running.
        if (!GameCamera.FirstPerson && !cutscene && attackDelayTime <= 0.1f && stopAimingTime <= 0 && !doingFlinch && tackleFreezeTimer <= 0 && !Critical && !dodging && !tackling && hasWeaponEquipped && !UsingConsumable && !reloading && !EquippedWeapon.WeaponData.MeleeWeapon)
        {
            // A full magazine ends the call before the inventory is searched.
            if (EquippedWeapon.Quantity >= EquippedWeapon.WeaponData.MagazineSize)
                return;

            var canReload = false;

            for (int i = 0; i < Inventory.Count; i++)
            {
                var _item = Inventory[i];

                // Ammo must match the weapon's type and have a quantity above zero; the first
                // match is enough.
                if (_item.ItemData as ConsumableObject != null && (_item.ItemData as ConsumableObject).Ammo && (_item.ItemData as ConsumableObject).AmmoType == EquippedWeapon.WeaponData.WeaponType && (Inventory[i] as ConsumableItemInstance).Quantity > 0)
                {
                    canReload = true;
                    break;
                }
            }

            if (canReload)
            {
                if (EquippedWeapon.WeaponData.WeaponType == WeaponObject.RangedWeaponTypes.Shotgun)
                {
                    // Shotguns also set the LoopReload parameter before the reload animation
                    // cross-fades on layer 4.
                    playerAnimator.SetBool("LoopReload", true);
                }

                playerAnimator.CrossFadeInFixedTime("Reloading", 0.2f, 4);
            }
        }
    }

    /// <summary>
    /// Repeats the quick-slot equip sequence with the default weapon, refreshing every UI slot with
    /// mode 2; without a default weapon it does nothing.
    /// </summary>
    private void EquipDefaultWeapon()
    {
        if (DefaultEquippedWeaponInstance != null)
        {
            MasterManager.Scene.Player.EquippedWeapon = DefaultEquippedWeaponInstance;

            for (int i = 0; i < PlayerInventory.QuickSlotsUI.Length; i++)
            {
                PlayerInventory.QuickSlotsUI[i].RefreshInventorySlot(2);
            }

            PlayerInventory.SetEquippedWeaponSlot(MasterManager.Scene.Player.EquippedWeapon);

            PlayDrawingAnim();


            SwitchWeaponSound.Play(7777222, thisTransform.position);

            equipWeaponDelayTimer = 0.1f;

            equipWeaponAttackTimer = GetEquippedWeaponAttackTime() * 0.5f;
            specialTargetTimer = GetEquippedWeaponAttackTime() * 1.5f;
        }
    }

    /// <summary>
    /// Both draw variants play on layer 5; the hurt variant is chosen while HurtPose is set.
    /// </summary>
    public void PlayDrawingAnim()
    {
        if (!HurtPose)
        {
            playerAnimator.Play("Drawing", 5);
        }
        else
        {
            playerAnimator.Play("Drawing Hurt", 5);
        }
    }
    #endregion

    #region Shooting functions
    /// <summary>
    /// Arms the melee lunge that CombatLogic drives: the timer length depends on TwoHands, the
    /// curve clock restarts at 0, and the direction is fixed to the current facing.
    /// </summary>
    private void MeleeStart(MireZo.MLPASACustomPlayMethodParameters _params)
    {
        meleeTimer = EquippedWeapon.WeaponData.TwoHands ? meleeHeavyDurationTime : meleeDurationTime;
        meleeImpulseTimePosition = 0f;
        meleeDirection = thisTransform.forward;
        meleeDirection.Normalize();

        EquippedWeapon.WeaponData.AttackSfx.Play(2, thisTransform);
    }

    /// <summary>
    /// Returns true on the first entry that matches the ID and is active; an inactive entry with
    /// that ID does not count.
    /// </summary>
    public bool CheckForActiveDodgeableAttack(int _id)
    {
        for (int i = 0; i < dodgeableAttacks.Length; i++)
        {
            PlayerBehaviour.DodgeableAttack item = dodgeableAttacks[i];

            if (item.ID == _id && item.Active)
            {
                return true;
            }
        }

        return false;
    }

    /// <summary>
    /// Scans every entry instead of stopping at the first match, resetting each active entry with
    /// that ID.
    /// </summary>
    public void RemoveDodgeableAttack(int _id)
    {
        for (int i = 0; i < dodgeableAttacks.Length; i++)
        {
            PlayerBehaviour.DodgeableAttack item = dodgeableAttacks[i];

            if (item.ID == _id && item.Active)
            {
                item.Time = 0f;
                item.Active = false;
            }
        }
    }

    /// <summary>
    /// Scans from the last entry back to the first, so if entries 0 and 2 are both active and in
    /// range, entry 2 is stored for Dodge. Without a hit it clears the stored flag, raises the
    /// penalty to at least 1.2 s and returns false.
    /// </summary>
    private bool CheckForNearestDodgeableAttack()
    {
        bool _correctVector = false;
        int i = dodgeableAttacks.Length;
        while (i-- > 0)
        {
            DodgeableAttack _item = dodgeableAttacks[i];

            if (_item.Active)
            {
                bool _angleForwardConditionSucceeded = _item.Forward != Vector3.zero
                    ? MathTools.HeadingValue(_item.Trf.position, thisTransform.position, _item.Forward) > 0.2f
                    : true;

                if (MathTools.Distance(ThisTransform.position, _item.Trf.position) < dodgeableAttackDistance)
                {
                    lastDodgeableAttack = _item;
                    validLastDodgeableAttack = true;
                    return true;
                }
            }
        }

        validLastDodgeableAttack = false;

        if (dodgePenaltyTime < 1.2f)
            dodgePenaltyTime = 1.2f;

        return _correctVector;
    }

    /// <summary>
    /// Returns the first occupied slot whose item data matches, or null when none does.
    /// </summary>
    public InventorySlot GetFirstInventorySlotForItemObject(ItemObject _item)
    {
        for (int i = 0; i < PlayerInventory.InventorySlots.Length; i++)
        {
            var _invSlot = PlayerInventory.InventorySlots[i];

            if (!_invSlot.Empty && _invSlot.ItemInstance.ItemData == _item)
            {
                return _invSlot;
            }
        }

        return null;
    }

    /// <summary>
    /// Squared distances pick the nearest heart, but only hearts within 2 units qualify: with
    /// hearts at 1.5 and 3 units, the first is returned. An empty list returns false with a null
    /// heart.
    /// </summary>
    public bool GetNearestHeart(out HeartItem _heartItem)
    {
        float _distance = float.PositiveInfinity;
        HeartItem _nearestHeart = null;
        bool _found = false;

        for (int i = 0; i < MasterManager.Scene.CurrentRoom.SpawnedHearts.Count; i++)
        {
            var _item = MasterManager.Scene.CurrentRoom.SpawnedHearts[i];
            var _itemPosition = _item.transform.position;

            var _newDistance = (thisTransform.position - _itemPosition).sqrMagnitude;

            if (_newDistance < _distance)
            {
                if (MathTools.Distance(thisTransform.position, _itemPosition) < 2f)
                {
                    _distance = _newDistance;
                    _found = true;
                    _nearestHeart = _item;
                }
            }
        }

        _heartItem = _nearestHeart;
        return _found;
    }

    #endregion

    #region Item Usage

    public void UseConsumableFromInventory(InventorySlot _slot, bool _fromItem = false)
    {
        var _consumable = (_slot.ItemInstance as ConsumableItemInstance).ConsumableData;
        bool _snapGunItem = _consumable.ContainsSpecialTag("Snap Gun");
        // A forced entry under 3 still allows the snap gun, and so does an in-range interactable
        // with no entry.
        bool _snapGunItemCondition = (interactableObjectInPickupRange && forcedSnapGunInteractables.ContainsKey(interactableObject) && forcedSnapGunInteractables[interactableObject] < 3) || (interactableObjectInPickupRange && !forcedSnapGunInteractables.ContainsKey(interactableObject));
        bool _snapGunCondition = (interactableObjectInPickupRange && interactableObject.NeedLockpick) && _snapGunItemCondition;
        bool _matchCondition = _consumable.ContainsSpecialTag("Match");

        // A refused use plays the prohibited animation and error sound and returns before any
        // state changes.
        if (!_consumable.Ammo && _consumable.CanBeUsed && !PlayerInventory.ConsumableCanBeUsed(_slot.ItemInstance as ConsumableItemInstance))
        {
            _slot.PlayProhibitedAnimation();
            PlayerInventory.ErrorSnd.PlayIgnoringPause();
            return;
        }

        if (_consumable.ConsumableType == ConsumableObject.ConsumableTypes.Lockpick)
        {
            PlayerInventory.KillQuickSlot();
        }

        // Stored even when nothing is in range, for the lockpicking minigame and the snap-gun
        // effect to read.
        lockpickedInteractable = interactableObject;

        if (_snapGunItem)
        {
            // The snap gun returns without setting UsingConsumable; it either starts the cinematic
            // at the lock point or plays the locked sound with a dialog.
            if (_snapGunCondition)
            {
                SnapGunCinematic.transform.position = lockpickedInteractable.LockPoint.position;
                SnapGunCinematic.transform.rotation = lockpickedInteractable.LockPoint.rotation;
                SnapGunCinematic.StartCinematic();
            }
            else
            {
                LockpickLockedSnd.PlayIgnoringPause(thisTransform.position);
                MasterManager.Scene.Player.ShowDialog(MasterManager.LocalizationManager.GetString(SnapGunAlreadyUsedKey));
            }
            return;
        }
        else
        {
            UsingConsumable = true;
        }
        // Using a match holds movement and aiming for at least 1.2 s, zeroes acceleration and
        // turns the player to LastHeart in the horizontal plane.
        if (_matchCondition)
        {
            if (stopTime < 1.2f)
                stopTime = 1.2f;

            acceleration = 0;

            if (stopAimingTime < 1.2f)
                stopAimingTime = 1.2f;

            var _playerRotation = thisTransform.position;
            _playerRotation.y = 0;
            var _heartRotation = LastHeart.transform.position;
            _heartRotation.y = 0;

            var _direction = _heartRotation - _playerRotation;
            _direction.Normalize();

            RotatePlayer(_direction, false);
        }


        // The weapon model stays visible only for duct tape and lockpicks.
        if (_consumable.ConsumableType != ConsumableObject.ConsumableTypes.DuctTape && _consumable.ConsumableType != ConsumableObject.ConsumableTypes.Lockpick)
            ShowWeaponModel = false;

        // ConsumableEffect reads these two fields, so they must be set before its event fires.
        lastConsumableObjectData = _consumable;
        lastConsumableInstance = _slot.ItemInstance;

        // A lockpick opens the lockpicking minigame on the interactable; solving it unlocks, and
        // BreakLockpick removes the pick after too many wrong pins.
        if (_consumable.ConsumableType == ConsumableObject.ConsumableTypes.Lockpick && !_snapGunItem)
        {
            // The minigame takes over from here, so the consumable flag is cleared right away.
            UsingConsumable = false;
            lockpicking.interaction = lockpickedInteractable;
            ToggleLockpicking();
        }

        if (!string.IsNullOrEmpty(_consumable.AnimationName))
        {
            // Cross-fades on layer 6, the same layer Dodge cross-fades to its empty state when a
            // use is cancelled.
            playerAnimator.CrossFadeInFixedTime(_consumable.AnimationName, 0.2f, 6);

            SwitchWeaponSound.Play(7777222, thisTransform.position);

            equipWeaponDelayTimer = 0.1f;
        }

        if (_consumable.UseSound)
        {
            MultiAudioManager.PlayDelayedAudioObject(_consumable.UseSound, _consumable.SoundDelay, ThisTransform);
        }
    }

    void ToggleLockpicking()
    {
        lockpicking.ToggleLockpicking(true);
    }


    /// <summary>
    /// Applies the effect chosen by index. Index 1 heals by Value clamped to 0..100, so 80 + 40
    /// gives 100; index 2 lowers fear; index 3 refills to Durability, so 3 with a Durability of 10
    /// becomes 10.
    /// </summary>
    public void ConsumableEffect(int _index)
    {
        if (_index == 1)
        {
            PlayerInventory.HealthSnd.PlayIgnoringPause();

            Health += lastConsumableObjectData.Value;
            Health = Mathf.Clamp(Health, 0, 100);

            GameCamera.DoHealingFX();
            FadeInStatus();
        }

        if (_index == 2)
        {
            PlayerInventory.HealthSnd.PlayIgnoringPause();

            fearDecreasedTimer = 0;     //For extra relax when the player uses pills
            SetFear(-lastConsumableObjectData.Value, true, true, true);

            GameCamera.DoHealingFX();
            FadeInStatus();
        }

        if (_index == 3)
        {
            PlayerInventory.CombineSnd.PlayIgnoringPause();

            EquippedWeapon.Quantity += EquippedWeapon.WeaponData.Durability;
            EquippedWeapon.Quantity = Mathf.Clamp(EquippedWeapon.Quantity, 0, EquippedWeapon.WeaponData.Durability);

            GameCamera.DoHealingFX();
        }

        if (_index == 4)
        {
            // The snap gun succeeds on a random bool.
            bool _success = MathTools.RandomBool;

            MasterManager.InputManager.Vibrate(MasterManager.InputManager.MID_LEVEL_VIBRATION.x, MasterManager.InputManager.MID_LEVEL_VIBRATION.y, .2f, .2f);

            if (!_success)
            {
                SnapGunFailureSnd.PlayIgnoringPause(transform.position);
                SnapGunFailureImg.enabled = true;
                SnapGunFailureImg.color = Color.white;
                // The image turns white, waits 1 s, then fades out over 0.75 s; SetUpdate(true)
                // makes the tween ignore Time.timeScale.
                SnapGunFailureImg.DOColor(new Color(1, 1, 1, 0), 0.75f).SetEase(Ease.OutSine).SetUpdate(true).SetDelay(1f);

                PlayerInventory.ErrorSnd.PlayIgnoringPause();


                // A failure records the interactable with a count of 1 only the first time it
                // fails.
                if (!forcedSnapGunInteractables.ContainsKey(lockpickedInteractable))
                {
                    forcedSnapGunInteractables.Add(lockpickedInteractable, 1);
                }
            }
            else
            {
                SnapGunSuccessSnd.PlayIgnoringPause(transform.position);
                SnapGunSuccessImg.enabled = true;
                SnapGunSuccessImg.color = Color.white;
                SnapGunSuccessImg.DOColor(new Color(1, 1, 1, 0), 0.75f).SetEase(Ease.OutSine).SetUpdate(true).SetDelay(1f);

                lockpickedInteractable.NeedLockpick = false;
            }
        }

        if (_index == 5)
        {
            LastHeart.Stomp();
        }

        if (_index != 4 && _index != 70)
        {
            // Every index except 4 and 70 removes the stored instance, including indices with no
            // effect above.
            PlayerInventory.RemoveItemFromInventory(lastConsumableInstance);
        }

        if (_index == 70)
        {
            PlayerInventory.HealthSnd.PlayIgnoringPause();

            // Index 70 fully heals, grants at least 2 s of invulnerability and sets
            // secondChancedUsed.
            Health += 100;
            Health = Mathf.Clamp(Health, 0, 100);

            GameCamera.DoHealingFX();
            FadeInStatus(true);

            if (InvulnerabilityTimer < 2f)
            {
                InvulnerabilityTimer = 2f;
            }

            secondChancedUsed = true;
        }
    }

    public void ConsumableEffectEvent(MLPASACustomPlayMethodParameters _mlpas)
    {
        // Forwards the event's integer parameter as the effect index.
        ConsumableEffect(_mlpas.CustomParameters.IntParameter);
    }
    #endregion

    #region input via bocs
    /// <summary>
    /// Cancels any tackle, reload (layer 4), consumable use (layer 6, weapon shown again), melee
    /// and flinch (layer 9) before setting the direction and dodging.
    /// </summary>
    public void Dodge()
    {
        if (tackling)
        {
            CancelTackle(true);
        }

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

        if (meleeTimer > 0)
        {
            CancelMeleeAttack(true);
        }

        if (doingFlinch)
        {
            playerAnimator.CrossFadeInFixedTime(emptyAnimID, 0.05f, 9);
            StopFlinchForce();
        }

        ignoreDodge = false;

        SetDodgeDirection();

        if (!dodgeTackle)
        {
            DoDodge(false);
        }
        else
        {
            DoDodge(false);
        }

        if (validLastDodgeableAttack)
        {
            // Marks the attack stored by CheckForNearestDodgeableAttack as inactive.
            lastDodgeableAttack.Active = false;
        }
    }
    #endregion
}
