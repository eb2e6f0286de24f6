/*
 * Handles the player's weapon, item and room-transition duties. It shows popups for a broken
 * weapon, a broken lockpick and picked-up coins; the coin and broken-weapon popups cancel each
 * other's tweens so only one is visible. Animation events toggle the tackle, reload, consumable
 * and weapon-visibility flags. Starting items and picked-up items are turned into inventory
 * instances, and consumables are stacked. Moving through a door takes three steps: GoToRoom fades
 * to black, GoToRoomTransition moves the player and may spawn a missing one, and GotoRoomEnd fades
 * back in. OnRoomChange then resets targeting and sets the flashlight for the new room.
 */
using System;
using System.Collections.Generic;
using DG.Tweening;
using MireZo;
using KinematicCharacterController;
using UnityEngine;
using UnityEngine.Audio;
using UnityEngine.Rendering;
using UnityEngine.Rendering.PostProcessing;
using UnityEngine.UI;
using Random = UnityEngine.Random;
using TMPro;

public partial class PlayerBehaviour : MonoBehaviour, ICharacterController
{
    /// <summary>
    /// Refreshes the quick slots, plays break feedback and swaps the coin popup for the
    /// broken-weapon icon, which holds for 2 s and then fades out over 0.35 s.
    /// </summary>
    void BreakCurrentWeapon()
    {
        // The popup icon is taken from this instance, read before the quick-slot loop runs.
        MasterManager.ItemInstance currentWpn = EquippedWeapon;

        for (int i = 0; i < PlayerInventory.QuickSlotsUI.Length; i++)
        {
            if (i < 4) PlayerInventory.QuickSlotsUI[i].RefreshInventorySlot(2);
            else
            {
                PlayerInventory.QuickSlotsUI[i].ItemInstance = MasterManager.Scene.Player.EquippedWeapon;
                PlayerInventory.QuickSlotsUI[i].RefreshInventorySlot(0); //quickslots 5-10 are the equipped weapon
            }
        }

        WeaponBreakSound.Play(thisTransform.position);

        MasterManager.InputManager.Vibrate(MasterManager.InputManager.MID_LEVEL_VIBRATION.x, MasterManager.InputManager.MID_LEVEL_VIBRATION.y, 0.35f, 0.35f, true);

        // Kills any running coin tweens and zeroes the coin popup so it cannot overlap the
        // broken-weapon icon.
        CoinsCG.DOKill();
        CoinsAlpha = 0;
        CoinsCG.alpha = CoinsAlpha;
        brokenWeaponAlpha = 1f;
        BrokenWeaponImg.sprite = currentWpn.ItemData.ItemIcon;
        BrokenWeaponCG.alpha = brokenWeaponAlpha;
        // SetUpdate(false) runs the fade on scaled time, so a zero time scale freezes it. The id
        // lets AddCoins cancel it through BrokenWeaponCG.DOKill().
        DOTween.To(() => brokenWeaponAlpha, x => brokenWeaponAlpha = x, 0f, 0.35f).SetDelay(2f).SetEase(Ease.OutCirc).SetUpdate(false).OnUpdate(() => { BrokenWeaponCG.alpha = brokenWeaponAlpha; }).SetId(BrokenWeaponCG);
    }

    /// <summary>
    /// Adds the coins to the scene total and shows a "+N" popup, for example "+25" for 25. The
    /// popup replaces any broken-weapon icon.
    /// </summary>
    public void AddCoins(int _quantity = 10)
    {
        MasterManager.Scene.Coins += _quantity;

        CoinsSound.Play(thisTransform.position);

        BrokenWeaponCG.DOKill();
        CoinsCG.DOKill();
        brokenWeaponAlpha = 0;
        BrokenWeaponCG.alpha = brokenWeaponAlpha;
        // Starts at 0.99 so the first tween only moves alpha from 0.99 to 1. That tween works as a
        // 0.2 s wait before CoinsTip, with the popup already visible.
        CoinsAlpha = 0.99f;
        CoinsQuantityText.text = "+" + _quantity;
        CoinsCG.alpha = CoinsAlpha;
        DOTween.To(() => CoinsAlpha, x => CoinsAlpha = x, 1f, 0.2f).SetEase(Ease.OutCirc).SetUpdate(false).OnUpdate(() => { CoinsCG.alpha = CoinsAlpha; }).SetId(CoinsCG).OnComplete(CoinsTip);
        // Its 2 s delay begins after the 0.2 s tween has finished, so the two tweens never write
        // CoinsAlpha at the same time.
        DOTween.To(() => CoinsAlpha, x => CoinsAlpha = x, 0f, 0.35f).SetDelay(2f).SetEase(Ease.OutCirc).SetUpdate(false).OnUpdate(() => { CoinsCG.alpha = CoinsAlpha; }).SetId(CoinsCG);
    }

    void CoinsTip()
    {
        MasterManager.Tips.ShowTip("Coins");
    }

    /// <summary>
    /// Shows the broken lockpick using the last consumable's icon, then removes that consumable and
    /// plays an error sound and vibration.
    /// </summary>
    public void BreakLockpick()
    {
        for (int i = 0; i < PlayerInventory.QuickSlotsUI.Length; i++)
        {
            if (i < 4) PlayerInventory.QuickSlotsUI[i].RefreshInventorySlot(2);
            else
            {
                PlayerInventory.QuickSlotsUI[i].ItemInstance = MasterManager.Scene.Player.EquippedWeapon;
                PlayerInventory.QuickSlotsUI[i].RefreshInventorySlot(0); //quickslots 5-10 are the equipped weapon
            }
        }

        brokenWeaponAlpha = 1f;
        // The icon must be read before RemoveItemFromInventory below takes lastConsumableInstance
        // out of the inventory.
        BrokenWeaponImg.sprite = lastConsumableInstance.ItemData.ItemIcon;
        BrokenWeaponCG.alpha = brokenWeaponAlpha;
        DOTween.To(() => brokenWeaponAlpha, x => brokenWeaponAlpha = x, 0f, 0.35f).SetDelay(2f).SetEase(Ease.OutCirc).SetUpdate(false).OnUpdate(() => { BrokenWeaponCG.alpha = brokenWeaponAlpha; });
        MasterManager.Scene.Player.PlayerInventory.RemoveItemFromInventory(lastConsumableInstance, false);

        // The error sound plays 0.2 s late at the world origin.
        MultiAudioManager.PlayDelayedAudioObject(PlayerInventory.ErrorSnd, 0.2f, Vector3.zero);
        MasterManager.InputManager.Vibrate(MasterManager.InputManager.MID_LEVEL_VIBRATION.x, MasterManager.InputManager.MID_LEVEL_VIBRATION.y, 0.2f, 0.2f, true);
    }

    /// <summary>
    /// Hides the broken-item icon at once by zeroing both the stored alpha and the canvas group.
    /// </summary>
    public void HideBrokenWeaponInfo()
    {
        brokenWeaponAlpha = 0;
        BrokenWeaponCG.alpha = brokenWeaponAlpha;
    }

    /// <summary>
    /// Returns every targetable in the current room except _enemy, nearest first as measured from
    /// _enemy's target point. If _enemy is not in the list, nothing is removed.
    /// </summary>
    List<ITargetable> GetNearestTargetsFromPoint(ITargetable _enemy)
    {
        List<ITargetable> resultObjects = new List<ITargetable>(MasterManager.Scene.CurrentRoom.TargetableObjects);

        resultObjects.Remove(_enemy);

        resultObjects.Sort(delegate (ITargetable x, ITargetable y)
        {
            // Compares squared distances, which keeps the same order without a square root;
            // distances 3 and 4 compare as 9 and 16. List.Sort is unstable, so equal distances may
            // come back in any order.
            return (_enemy.TargetPoint().position - x.TargetPoint().position).sqrMagnitude.CompareTo((_enemy.TargetPoint().position - y.TargetPoint().position).sqrMagnitude);
        });

        return resultObjects;
    }

    void TackleHit(MLPASACustomPlayMethodParameters _params)
    {
        // Animation event: sets tackleHitting straight from the event's bool.
        tackleHitting = _params.CustomParameters.BoolParameter;
    }

    /// <summary>
    /// Animation event that applies the tackle to enemies in front of the player. A false event
    /// bool makes it a hard tackle.
    /// </summary>
    public void Tackle(MLPASACustomPlayMethodParameters _params)
    {
        if (!tackling)
            return;

        hardTackle = !_params.CustomParameters.BoolParameter;
        bool hitEnemy = false;

        for (int i = 0; i < MasterManager.Scene.CurrentRoom.SpawnedEnemies.Count; i++)
        {
            EnemyBehaviour spawnedEnemy = MasterManager.Scene.CurrentRoom.SpawnedEnemies[i];

            // Each enemy is hit at most once per call, because the break below leaves its hitbox
            // loop after the first hitbox that connects.
            for (int h = 0; h < spawnedEnemy.Hitboxes.Length; h++)
            {
                Transform hitbox = spawnedEnemy.Hitboxes[h].transform;

                Vector3 pos = thisTransform.position;
                // Position, hitbox and forward are flattened to the XZ plane so distance and
                // heading ignore height. Height is checked on its own, within 2 units either side.
                pos.y = 0;
                Vector3 hitboxNoY = hitbox.position;
                hitboxNoY.y = 0;
                Vector3 forwardNoY = thisTransform.forward;
                forwardNoY.y = 0;

                float yPos = thisTransform.position.y;
                float hitY = hitbox.position.y;

                // A hitbox counts when the enemy is alive, takes hits and is not already tackled.
                // Its height must be strictly within ±2 of the player: at player y 0, a hitbox at
                // 1.9 passes and one at 2.0 fails. It must also be under 1.25 units away
                // horizontally, with a HeadingValue above 0.3.
                if (!spawnedEnemy.IsDead && !spawnedEnemy.IgnoreHits && !spawnedEnemy.Tackled &&
                    hitY < yPos + 2 && hitY > yPos - 2 &&
                    MathTools.Distance(hitboxNoY, pos) < 1.25f &&
                    MathTools.HeadingValue(pos, hitboxNoY, forwardNoY) > 0.3f)
                {
                    Vector3 hitPoint = hitbox.position;

                    // The hit is dropped if the line from AimingPoint to the hitbox meets anything
                    // on layer mask 512.
                    if (!Physics.Linecast(AimingPoint.position, hitPoint, out RaycastHit hit, 512))
                    {
                        spawnedEnemy.OnHit(tackleInstance, false);
                        // Only the first enemy hit in this call triggers the tackle vibration.
                        if (!hitEnemy)
                        {
                            MasterManager.InputManager.Vibrate(tackleData.VibrationData.leftMotorLevel, tackleData.VibrationData.rightMotorLevel, tackleData.VibrationData.leftMotorDuration, tackleData.VibrationData.rightMotorDuration, tackleData.VibrationData.stopOtherMotors);
                        }
                        hitEnemy = true;
                        break;
                    }
                }
            }
        }
    }

    /// <summary>
    /// The layer 7 crossfade to empty runs on every call. The tackle state is reset only while a
    /// tackle is active.
    /// </summary>
    public void CancelTackle(bool _cancelAnim = true)
    {
        playerAnimator.CrossFadeInFixedTime(emptyAnimID, 0.1f, 7, 0);

        if (tackling)
        {
            tackleHitting = false;
            tackling = false;
            tackleVelocity = Vector3.zero;
            tackleTimer = 0f;
        }
    }

    /// <summary>
    /// Always clears dodge invulnerability. While a dodge is active, it also stops the dodge and
    /// sets a 0.25 s tackle/dodge cooldown.
    /// </summary>
    public void CancelDodge(bool _cancelAnim = true)
    {
        playerAnimator.CrossFadeInFixedTime(emptyAnimID, 0.1f, 7, 0);
        DodgeInvulnerability = false;

        if (dodging)
        {
            dodging = false;
            dodgeVelocity = Vector3.zero;
            tackleDodgeCooldownTimer = 0.25f;
        }
    }

    /// <summary>
    /// Stops melee movement only while the melee timer is running. The animator is not changed.
    /// </summary>
    public void CancelMeleeAttack(bool _cancelAnim = true)
    {
        if (meleeTimer > 0)
        {
            meleeVelocity = Vector3.zero;
            meleeTimer = 0;
        }
    }

    /// <summary>
    /// Animation event: a false bool ends the hit window, and a true bool leaves tackleHitting as
    /// it is.
    /// </summary>
    public void TackleOff(MLPASACustomPlayMethodParameters _params)
    {
        if (!_params.CustomParameters.BoolParameter)
            tackleHitting = false;
    }

    public void ToggleReloading(MLPASACustomPlayMethodParameters _param)
    {
        reloading = _param.CustomParameters.BoolParameter;
    }

    /// <summary>
    /// Animation event: the weapon model is hidden while a consumable is in use and shown again
    /// when it ends.
    /// </summary>
    public void ToggleConsumable(MLPASACustomPlayMethodParameters _param)
    {
        UsingConsumable = _param.CustomParameters.BoolParameter;
        ShowWeaponModel = !UsingConsumable;
    }

    /// <summary>
    /// When the draw starts with a visible, equipped model and no pending model update, the model's
    /// alternate position is turned on only for the hurt pose. Aiming or holding aim turns it off.
    /// </summary>
    public void DoingDrawingAnimation(MLPASACustomPlayMethodParameters _param)
    {
        doingDrawingAnimation = _param.CustomParameters.BoolParameter;

        if (doingDrawingAnimation && hasWeaponEquipped && showWeaponModel && !updateWeaponModel) CurrentWeaponModel.SetAlternatePosition(HurtPose && !aimingTarget && !holdAimingAfterShoot && !HoldAimingAfterLastEnemy);
    }

    public void DestroyUnusedTweens(MLPASACustomPlayMethodParameters _param)
    {
        // ++i followed by i-- keeps i at 0, so each pass resets and removes the first entry until
        // the list is empty. Three entries take three passes, each at index 0.
        for (int i = 0; i < AnimationsToReset.Count; ++i, i--) //progress done by extracting size - 1 from the loop
        {
            AnimationsToReset[i].ResetAnimation();
            AnimationsToReset.RemoveAt(i);
        }
    }

    void ShowWeapon(MLPASACustomPlayMethodParameters _param)
    {
        ShowWeaponModel = _param.CustomParameters.BoolParameter;
    }

    /// <summary>
    /// Plays _name on the scripted layer and then applies the stop time, passing the
    /// invulnerability flag through.
    /// </summary>
    public void PlayScriptedAnimation(string _name, float _animationTime = 0f, float _transitionTime = 0.2f, bool _invulnerable = true)
    {
        SetScriptedAnimation(_name, _transitionTime);
        SetStopTime(_animationTime, true, true, _invulnerable);
    }

    /// <summary>
    /// Cancels reloading and consumable use and crossfades layers 3 to 8 to empty over 0.05 s. It
    /// stops any muzzle flash, then crossfades _name on layer 11.
    /// </summary>
    void SetScriptedAnimation(string _name, float _transitionTime = 0.2f)
    {
        if (reloading)
        {
            reloading = false;
        }

        if (UsingConsumable)
        {
            UsingConsumable = false;
            ShowWeaponModel = true;
        }

        playerAnimator.CrossFadeInFixedTime(emptyAnimID, 0.05f, 3, 0); //reloading

        playerAnimator.CrossFadeInFixedTime(emptyAnimID, 0.05f, 4, 0); //using consumable

        playerAnimator.CrossFadeInFixedTime(emptyAnimID, 0.05f, 5, 0); //melee

        playerAnimator.CrossFadeInFixedTime(emptyAnimID, 0.05f, 6, 0); //think

        playerAnimator.CrossFadeInFixedTime(emptyAnimID, 0.05f, 7, 0); //tackling

        playerAnimator.CrossFadeInFixedTime(emptyAnimID, 0.05f, 8, 0); //dodging

        if (hasWeaponEquipped && currentWeaponModel)
        {
            if (currentWeaponModel.HasMuzzleFlash) currentWeaponModel.MuzzleFlash.Stop();
        }

        playerAnimator.CrossFadeInFixedTime(_name, _transitionTime, 11, 0);
    }

    /// <summary>
    /// Builds the starting inventory from the selected character's items and then refreshes every
    /// inventory slot and quick slot.
    /// </summary>
    void SetDefaultItems()
    {
        foreach (ItemObject itemObject in MasterManager.SelectedCharacterData.StartingItems)
        {
            if (itemObject as WeaponObject != null)
            {
                MasterManager.WeaponInstance weaponData = new MasterManager.WeaponInstance();

                weaponData.ItemData = itemObject;
                weaponData.WeaponData = itemObject as WeaponObject;

                // Under quick start the default weapon is equipped right away; otherwise it is
                // only stored as DefaultEquippedWeaponInstance. In both cases it is added to the
                // inventory below.
                if (weaponData.WeaponData == MasterManager.SelectedCharacterData.DefaultEquippedWeapon)
                {
                    if (!MasterManager.SaveGameManager.CurrentData.UsingQuickStart())
                        DefaultEquippedWeaponInstance = weaponData;
                    else
                        EquippedWeapon = weaponData;
                }

                // Ranged weapons start with a full magazine and melee weapons with full
                // durability.
                if (!weaponData.WeaponData.MeleeWeapon)
                {
                    weaponData.Quantity = weaponData.WeaponData.MagazineSize;
                }
                else
                {
                    weaponData.Quantity = weaponData.WeaponData.Durability;
                }

                Inventory.Add(weaponData);
            }
            else if (itemObject as ConsumableObject != null)
            {
                MasterManager.ConsumableItemInstance consumableData = new MasterManager.ConsumableItemInstance();
                consumableData.ItemData = itemObject;
                consumableData.ConsumableData = itemObject as ConsumableObject;
                consumableData.Quantity = consumableData.ConsumableData.MaxQuantity;
                // Ammo starts at half its maximum with integer division, so a MaxQuantity of 15
                // gives 7. That amount is also added to the ammo cache for its AmmoType.
                if (consumableData.ConsumableData.Ammo)
                {
                    consumableData.Quantity = consumableData.ConsumableData.MaxQuantity / 2;
                }

                if (consumableData.ConsumableData.Ammo)
                {
                    AmmoCache[consumableData.ConsumableData.AmmoType] += consumableData.Quantity;
                }

                Inventory.Add(consumableData);
            }
            else
            {
                MasterManager.ItemInstance itemData = new MasterManager.ItemInstance();
                itemData.ItemData = itemObject;
                Inventory.Add(itemData);
            }
        }

        // The sort and the refresh come before the quick-slot loop, because quick slots 0 to 3
        // read their items from InventorySlots and every later slot shows EquippedWeapon.
        PlayerInventory.SortInventory();

        for (int i = 0; i < PlayerInventory.InventorySlots.Length; i++)
        {
            PlayerInventory.InventorySlots[i].RefreshInventorySlot(0);
        }

        for (int i = 0; i < PlayerInventory.QuickSlotsUI.Length; i++)
        {
            PlayerInventory.QuickSlotsUI[i].UpdateQuickSlotItem(i < 4 ? PlayerInventory.InventorySlots[i].ItemInstance : EquippedWeapon);
        }
    }

    /// <summary>
    /// Adds an item and reports the instance last created or topped up. It returns false only when
    /// a consumable needs a new stack and the inventory is full. Weapons and plain items are always
    /// added without a capacity check.
    /// </summary>
    public bool AddItemToInventory(ItemObject _itemData, int _quantity, out MasterManager.ItemInstance _itemInstanceResult, ref int _remainingQuantity, int _extraInt, bool _overrideSlotsOccupied = false, int _slotsOccupied = 0)
    {
        MasterManager.ItemInstance itemInst = null;

        if (_itemData as WeaponObject != null)
        {
            MasterManager.WeaponInstance weaponData = new MasterManager.WeaponInstance();

            weaponData.ItemData = _itemData;
            weaponData.WeaponData = _itemData as WeaponObject;

            weaponData.ExtraInt = _extraInt;

            // A negative _quantity means full: a full magazine, or full durability for melee.
            // Otherwise the amount is clamped, so 10 into a 6-round magazine gives 6.
            if (_quantity < 0)
            {
                if (!weaponData.WeaponData.MeleeWeapon)
                    weaponData.Quantity = weaponData.WeaponData.MagazineSize;
                else
                    weaponData.Quantity = weaponData.WeaponData.Durability;
            }
            else
            {
                if (!weaponData.WeaponData.MeleeWeapon)
                    weaponData.Quantity = Mathf.Clamp(_quantity, 0, weaponData.WeaponData.MagazineSize);
                else
                    weaponData.Quantity = Mathf.Clamp(_quantity, 0, weaponData.WeaponData.Durability);
            }

            Inventory.Add(weaponData);

            itemInst = weaponData;
        }
        else
        {
            if (_itemData as ConsumableObject != null)
            {
                bool stopGivingItems = false;

                // A _remainingQuantity of 0 or less on entry gives a full MaxQuantity and ignores
                // _quantity. Otherwise _quantity, clamped to MaxQuantity, becomes the amount to
                // place.
                if (_remainingQuantity <= 0)
                {
                    _remainingQuantity = (_itemData as ConsumableObject).MaxQuantity;
                }
                else
                    _remainingQuantity = Mathf.Clamp(_quantity, 0, (_itemData as ConsumableObject).MaxQuantity);

                // Each pass tops up one partial stack, and the loop ends when nothing remains or
                // no partial stack is left. With MaxQuantity 10 and stacks of 4 and 7, adding 8
                // fills the 7-stack to 10 (5 left) and then the 4-stack to 9.
                while (_remainingQuantity > 0)
                {
                    int qtty = 0;
                    bool instanceFound = false;
                    MasterManager.ConsumableItemInstance foundItemInst = null;
                    for (int i = 0; i < Inventory.Count; i++)
                    {
                        // Picks the partial stack of this item with the most units. Because qtty
                        // starts at 0, stacks holding 0 are never chosen, and among equal stacks
                        // the first one found is kept.
                        if (Inventory[i].ItemData == _itemData && Inventory[i].Quantity < (_itemData as ConsumableObject).MaxQuantity && Inventory[i].Quantity > qtty)
                        {
                            foundItemInst = Inventory[i] as MasterManager.ConsumableItemInstance;
                            qtty = foundItemInst.Quantity;
                            instanceFound = true;
                        }
                    }

                    if (instanceFound)
                    {
                        if (foundItemInst.Quantity >= foundItemInst.ConsumableData.MaxQuantity) stopGivingItems = true;
                        else
                        {
                            // Adds as much as the stack can hold; 5 remaining into a stack of 9
                            // out of 10 adds 1.
                            int qttyToAdd = Mathf.Clamp(_remainingQuantity, 0, foundItemInst.ConsumableData.MaxQuantity - foundItemInst.Quantity);
                            _remainingQuantity -= qttyToAdd;
                            foundItemInst.Quantity += qttyToAdd;

                            if (foundItemInst.ConsumableData.Ammo)
                            {
                                AmmoCache[foundItemInst.ConsumableData.AmmoType] += qttyToAdd;
                            }

                            itemInst = foundItemInst;
                        }
                    }
                    else
                    {
                        stopGivingItems = true;
                    }

                    // Leftover units need a new stack. The capacity check can use the caller's
                    // _slotsOccupied in place of the inventory's own count.
                    if (stopGivingItems)
                    {
                        if (_remainingQuantity > 0)
                        {
                            if ((_overrideSlotsOccupied ? _slotsOccupied : PlayerInventory.SlotsOccupied) >= InventorySize)
                            {
                                PlayerInventory.SortInventory();

                                for (int i = 0; i < PlayerInventory.QuickSlotsUI.Length; i++)
                                {
                                    PlayerInventory.QuickSlotsUI[i].UpdateQuickSlotItem(i < 4 ? PlayerInventory.InventorySlots[i].ItemInstance : EquippedWeapon);
                                }
                                // On a full inventory, top-ups made in earlier passes stay applied
                                // and _remainingQuantity keeps the leftover amount.
                                _itemInstanceResult = null;
                                return false;
                            }

                            MasterManager.ConsumableItemInstance consumableData = new MasterManager.ConsumableItemInstance();

                            consumableData.ItemData = _itemData;
                            consumableData.ConsumableData = _itemData as ConsumableObject;
                            consumableData.Quantity = Mathf.Clamp(_remainingQuantity, 0, consumableData.ConsumableData.MaxQuantity);

                            if (consumableData.ConsumableData.Ammo)
                            {
                                AmmoCache[consumableData.ConsumableData.AmmoType] += consumableData.Quantity;
                            }

                            Inventory.Add(consumableData);

                            itemInst = consumableData;
                            // ExtraInt is set only on new stacks and plain items, not on stacks
                            // that were topped up.
                            itemInst.ExtraInt = _extraInt;
                        }
                        break;
                    }
                }
            }
            else
            {
                MasterManager.ItemInstance itemData = new MasterManager.ItemInstance();
                itemData.ItemData = _itemData;
                Inventory.Add(itemData);

                itemInst = itemData;
                itemInst.ExtraInt = _extraInt;
            }
        }

        // If nothing was placed (for example _quantity 0 with a positive _remainingQuantity), the
        // call still returns true, with a null result.
        PlayerInventory.SortInventory();

        for (int i = 0; i < PlayerInventory.QuickSlotsUI.Length; i++)
        {
            PlayerInventory.QuickSlotsUI[i].UpdateQuickSlotItem(i < 4 ? PlayerInventory.InventorySlots[i].ItemInstance : EquippedWeapon);
        }
        _itemInstanceResult = itemInst;
        return true;
    }

    /// <summary>
    /// Locks input in the menu state and starts a 0.5 s fade to black on unscaled time. The fade
    /// then calls GoToRoomTransition with the connected door.
    /// </summary>
    public void GoToRoom(DoorEntity doorEntity)
    {
        MasterManager.Scene.enterDoor = true;
        MasterManager.Scene.InGameMenu = true;
        MasterManager.Scene.MenuID = 5;
        MasterManager.InputManager.HideCursor = true;

        // A screen that is more than half dark is first set to clear, so the fade always starts
        // from transparent.
        if (BlackScreen.color.a > 0.5f)
            BlackScreen.color = Color.clear;

        BlackScreen.DOKill();
        BlackScreen.DOColor(Color.black, 0.5f).SetUpdate(true).OnComplete(() => GoToRoomTransition(doorEntity.Connection));

        // These assignments run right away, before the fade completes. The linked door and its
        // room take this door's floor.
        MasterManager.Scene.PreviousDoor = doorEntity;
        MasterManager.Scene.CurrentDoor = doorEntity.Connection;

        doorEntity.Connection.Floor = doorEntity.Floor;
        MasterManager.Scene.CurrentDoor.Room.Floor = doorEntity.Floor;
    }

    /// <summary>
    /// Runs behind the black screen. It places the player at the connected door's spawn point and
    /// resets the camera. A 0.35 s unscaled tween of doorOpeningDelay then serves as a timer that
    /// calls GotoRoomEnd.
    /// </summary>
    void GoToRoomTransition(DoorEntity doorEntity)
    {
        PauseJiggleBones(true);
        CharacterMotor.SetRotation(doorEntity.PlayerSpawnPoint.rotation);
        CharacterMotor.SetPosition(doorEntity.PlayerSpawnPoint.position);
        finalRotation = doorEntity.PlayerSpawnPoint.rotation;
        lastDirection = doorEntity.PlayerSpawnPoint.forward;

        MasterManager.Scene.enterDoor = false;

        GameCamera.ResetCamera();
        GameCamera.CameraFollow(false);

        doorEntity.HideDoor();

        doorOpeningDelay = 0;
        DOTween.To(() => doorOpeningDelay, x => doorOpeningDelay = x, 1f, 0.35f).SetEase(Ease.OutCirc).SetUpdate(true).OnComplete(() => GotoRoomEnd(doorEntity));

        SearchInteractables();

        // Missing-one spawn rolls run only while fewer than two exist. A spawn resets
        // RoomsWithoutMissingOnes to 0, and both rolls need more than 4, so at most one spawn
        // happens per transition.
        if (MasterManager.Scene.TotalMissingOnes < 2)
        {
            // With one missing one present, this roll passes if the hourglass key is held or on a
            // 5% chance.
            if (MasterManager.Scene.TotalMissingOnes == 1 && MasterManager.Scene.RoomsWithoutMissingOnes > 4)
            {
                if (MasterManager.Scene.HourglassKeyObtained || MathTools.RandomChance(0.05f))
                {
                    // The phoenix key, or the hourglass key after more than 7 rooms, turns a
                    // cleaned room back to uncleaned so the spawn check below can pass. With the
                    // hourglass key at 6 rooms, a cleaned room stays cleaned and nothing spawns.
                    if (MasterManager.Scene.PhoenixKeyObtained || (MasterManager.Scene.HourglassKeyObtained && MasterManager.Scene.RoomsWithoutMissingOnes > 7))
                    {
                        if (doorEntity.Room.MissingOneManagement.MissingOneSpawnPoints.Count > 0 && doorEntity.Room.MissingOneManagement.MissingOneInstances.Count >= 0 && doorEntity.Room.RoomCleaned)
                        {
                            doorEntity.Room.UncleanRoom();
                        }
                    }

                    if (doorEntity.Room.MissingOneManagement.MissingOneSpawnPoints.Count > 0 && doorEntity.Room.MissingOneManagement.MissingOneInstances.Count >= 0 && !doorEntity.Room.RoomCleaned)
                    {
                        MasterManager.Scene.RoomsWithoutMissingOnes = 0;
                        doorEntity.Room.MissingOneManagement.CreateMissingOne();
                    }
                }
            }

            // With none present, this roll passes if the tree key is held or on a 10% chance, and
            // needs an uncleaned room with spawn points.
            if (MasterManager.Scene.TotalMissingOnes == 0 && MasterManager.Scene.RoomsWithoutMissingOnes > 4)
            {
                if (MasterManager.Scene.TreeKeyObtained || MathTools.RandomChance(0.1f))
                {
                    if (doorEntity.Room.MissingOneManagement.MissingOneSpawnPoints.Count > 0 && doorEntity.Room.MissingOneManagement.MissingOneInstances.Count >= 0 && !doorEntity.Room.RoomCleaned)
                    {
                        MasterManager.Scene.RoomsWithoutMissingOnes = 0;
                        doorEntity.Room.MissingOneManagement.CreateMissingOne();
                    }
                }
            }
        }

        // The room becomes current only after the spawn rolls have acted on it.
        MasterManager.Scene.SetCurrentRoom(doorEntity.Room);
    }

    /// <summary>
    /// Moves and turns the player at once. Unlike the door transition, it also resets
    /// lerpedDirection.
    /// </summary>
    public void Teleport(Transform _point)
    {
        CharacterMotor.SetRotation(_point.rotation);
        CharacterMotor.SetPosition(_point.position);
        finalRotation = _point.rotation;
        lastDirection = _point.forward;
        lerpedDirection = lastDirection;
    }

    /// <summary>
    /// Resumes jiggle bones, plays the door close sound even while paused and starts a 0.5 s
    /// unscaled fade from black after 0.1 s. Menu state is released before the animations are
    /// reset.
    /// </summary>
    void GotoRoomEnd(DoorEntity doorEntity)
    {
        PauseJiggleBones(false);

        doorEntity.CloseSnd.PlayIgnoringPause(thisTransform);

        // A screen less than half dark is forced fully black first, so the fade-in always starts
        // from black.
        if (BlackScreen.color.a < 0.5f)
            BlackScreen.color = Color.black;

        BlackScreen.DOKill();
        BlackScreen.DOColor(Color.clear, 0.5f).SetDelay(0.1f).SetUpdate(true).OnComplete(MapTip);

        MasterManager.Scene.InGameMenu = false;

        StopAllAnimations();

        // An interrupted scripted animation is ended by playing "Exit" on the scripted layer
        // before the final 0.25 s stop time.
        if (playingScriptedAnimation)
        {
            SetStopTime(0f);
            PlayScriptedAnimation("Exit", 0.01f, 0.01f);
            playingScriptedAnimation = false;
        }

        SetStopTime(0.25f);
    }

    /// <summary>
    /// Shows the status tip, and the map tip as well once five or more rooms have been explored.
    /// </summary>
    void MapTip()
    {
        MasterManager.Scene.LaunchStatusTip();
        if (MasterManager.Scene.ExploredRooms.Count > 4)
        {
            MasterManager.Tips.ShowTip("Map");
        }
    }

    /// <summary>
    /// Zeroes every movement velocity and returns layer 0 to the idle or hurt idle pose and layers
    /// 1 to 8 to empty. Layers 9 and above, including the scripted layer 11, are left as they are.
    /// </summary>
    public void StopAllAnimations()
    {
        finalVelocity = Vector3.zero;
        playerVelocity = Vector3.zero;
        acceleration = 0f;

        CharacterMotor.BaseVelocity = Vector3.zero;

        playerAnimator.Play((HurtPose) ? "Idle Hurt" : "Idle", 0);
        playerAnimator.Play(emptyAnimID, 1);
        playerAnimator.Play(emptyAnimID, 2);
        playerAnimator.Play(emptyAnimID, 3);
        playerAnimator.Play(emptyAnimID, 4);
        playerAnimator.Play(emptyAnimID, 5);
        playerAnimator.Play(emptyAnimID, 6);
        playerAnimator.Play(emptyAnimID, 7);
        playerAnimator.Play(emptyAnimID, 8);
    }

    /// <summary>
    /// Targets held here are flagged Listed; OnRoomChange clears the flag before emptying the list.
    /// </summary>
    List<ITargetable> nearestTargetables = new List<ITargetable>();

    /// <summary>
    /// Drops every target from the old room and moves the enemy-death subscription to the new room.
    /// prevRoom may be null, but newRoom must not be.
    /// </summary>
    public void OnRoomChange(RoomController prevRoom, RoomController newRoom)
    {
        for (int i = 0; i < nearestTargetables.Count; ++i)
        {
            nearestTargetables[i].Listed = false;
        }

        nearestTargetables.Clear();
        targetableIndex = 0;
        noTargets = true;
        targetFound = false;
        CurrentTarget = null;
        currentEnemy = null;
        nearestTargetablesCount = 0;
        targetFound = false;

        if (prevRoom != null) prevRoom.OnEnemyDeath -= OnEnemyDeath;
        newRoom.OnEnemyDeath += OnEnemyDeath;

        // The two conditions are opposites, so exactly one branch applies: the flashlight is
        // forced on for a dark room or lights-off scene and switched off otherwise.
        if (MasterManager.Scene.LightsOff || (newRoom.DarkRoom))
        {
            if (!flashlight) ToggleFlashlight(true);
        }

        if (!MasterManager.Scene.LightsOff && (!newRoom.DarkRoom))
        {
            DisableFlashlight();
        }
    }

    /// <summary>
    /// Sets the motor rotation, the stored final rotation and both direction vectors together, so
    /// the turn is not smoothed back toward the old heading.
    /// </summary>
    public void RotatePlayer(Vector3 _euler, Vector3 _dir)
    {
        CharacterMotor.SetRotation(Quaternion.Euler(_euler));
        finalRotation = Quaternion.Euler(_euler);
        lastDirection = _dir;
        lerpedDirection = _dir;
    }
}
