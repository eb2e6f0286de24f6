// using MLPAS_RunTime;
using System;
using System.Collections.Generic;
using TMPro;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;
using DG.Tweening;
using MireZo;

public partial class PlayerInventory
{
    public void ShowSubMenu(bool _show)
    {
        if (StopInventory) return;
        // The selected index must point at a filled slot, and nothing opens while an item is being
        // examined; a negative index is caught first, so the InventorySlots lookup never sees it.
        if (itemIndex < 0 || (itemIndex > -1 && InventorySlots[itemIndex].Empty ) || examining) return;
        var selectedSlot = InventorySlots[itemIndex];

        bool canBeCombined = false;
        // Combinability is only worked out when an external item is being exchanged; otherwise it
        // stays false and is not read.
        if (exchangingItem) canBeCombined = ItemCombinations.CanBeCombined(selectedSlot.ItemInstance.ItemData, externalCombiningInstance.ItemData);

        // While the inventory is picking an item for a puzzle, no menu is shown: the choice goes
        // straight to Use, or to the combine confirmation when an external item is waiting.
        if (_show && selectingPuzzleItem)
        {
            if (exchangingItem) exchangingItemSlotIgnore = true;
            subMenuOptions[0] = SubMenuOption.Use;
            if (exchangingItem)
            {
                // An external item that cannot combine with the selected one is refused at once,
                // with no confirmation window.
                if(!canBeCombined)
                {
                    ConfirmExternalCombination(false);
                    return;
                }
                // Setting StopInventory makes the other inventory actions return early while the
                // confirmation window is open; both of its callbacks go through
                // ConfirmExternalCombination.
                StopInventory = true;
                MasterManager.Menu.ShowConfirmationMsg(MasterManager.LocalizationManager.GetString("UI_CombineWindowTitle"), MasterManager.LocalizationManager.GetString("UI_CombineWindowDescription"), () => ConfirmExternalCombination(true), () => ConfirmExternalCombination(false));
                ConfirmSnd.PlayIgnoringPause(4, Vector3.zero);
                return;
            }
            else
            {
                SubMenuConfirm(0);
                return;
            }
        }

        // Everything from here down runs only when the normal menu opens or closes, so the puzzle
        // path above never touches the overlay, raycaster or tweens.
        usingSubMenu = _show;
        selectedSlot.ShowOverlay(_show);
        SubMenuRaycaster.enabled = _show;

        SubMenuCenterBtnImg.raycastTarget = _show;  
        SubMenuLeftBtnImg.raycastTarget = _show;
        SubMenuRightBtnImg.raycastTarget = _show;

        if (_show)
        {           
            ConfirmSnd.PlayIgnoringPause(4, Vector3.zero);
            SubMenuTrf.position = InventorySlots[itemIndex].transform.position;
            var w = selectedSlot.ItemInstance.ItemData as WeaponObject;
            // The Unity object conversion makes hasUse true for any item that is not a
            // WeaponObject, so only weapons get Equip as the first option.
            bool hasUse = !w;
            SubMenuEquip.enabled = !hasUse;
            SubMenuUse.enabled = hasUse;
            subMenuOptions[0] = hasUse ? SubMenuOption.Use : SubMenuOption.Equip;
            // The menu is placed on the slot's position and then moved 136 units left, unless the
            // item is a weapon that takes two slots, which keeps the original offset.
            if (hasUse || !w.Takes2Slots) SubMenuTrf.localPosition -= Vector3.right * 136;
            SubMenuAnimator.Play("Option1", 0, 0);
            // The index is reset to the first option before NextSubMenuOption is called, so each
            // opening starts from the same option.
            subMenuOptionIndex = 0;
            NextSubMenuOption(false, true);

            // Each tween is killed by its id before it is started again, so repeated openings
            // never stack competing tweens on the same value; SetUpdate(true) runs them on
            // unscaled time, so they still play when the game is paused.
            DOTween.Kill(135);
            DOTween.To(() => subMenuAlpha, x => subMenuAlpha = x, 1, 0.25f).SetEase(Ease.OutCirc).SetUpdate(true).SetId(135);
            DOTween.Kill(143);
            SubMenuTextBack.color = new Color(1,1,1, 0.85f);
            // The label background and both arrows pulse endlessly: a loop count of -1 with Yoyo
            // fades them down to a lower alpha and back over 0.65 seconds each way.
            SubMenuTextBack.DOColor(new Color(1, 1, 1, 0.4f), 0.65f).SetEase(Ease.OutCubic).SetLoops(-1,LoopType.Yoyo).SetId(143).SetUpdate(true);
            DOTween.Kill(144);
            SubMenuRightArrow.color = new Color(1, 1, 1, 1);
            SubMenuRightArrow.DOColor(new Color(1, 1, 1, 0.2f), 0.65f).SetEase(Ease.OutCubic).SetLoops(-1, LoopType.Yoyo).SetId(144).SetUpdate(true);
            DOTween.Kill(145);
            SubMenuLeftArrow.color = new Color(1, 1, 1, 1);
            SubMenuLeftArrow.DOColor(new Color(1, 1, 1, 0.2f), 0.65f).SetEase(Ease.OutCubic).SetLoops(-1, LoopType.Yoyo).SetId(145).SetUpdate(true);
            
            // The equipped badge is hidden while the menu sits over the equipped weapon's slot,
            // and closing the menu makes it white again.
            if(InventorySlots[itemIndex].ItemInstance == MasterManager.Scene.Player.EquippedWeapon)
            {
                EquippedBadgeImg.color = Color.clear;
            }
        }
        else
        {
            DOTween.Kill(135);
            DOTween.To(() => subMenuAlpha, x => subMenuAlpha = x, 0, 0.25f).SetEase(Ease.OutCirc).SetUpdate(true).SetId(135);
            SubMenuProhibitedShow = false;
            EquippedBadgeImg.color = Color.white;
        }
    }
    /// <summary>
    /// With _ignoreQuantity true, the whole instance is removed. Otherwise one unit is taken: an
    /// instance with quantity 3 drops to 2 and stays, while an instance with quantity 1 is removed
    /// and not decremented, because the second check needs more than 1.
    /// </summary>
    public void RemoveItemFromInventory(MasterManager.ItemInstance _item, bool _ignoreQuantity = true)
    {
        if (_ignoreQuantity || _item.Quantity == 1)
        {
            MasterManager.Scene.Player.Inventory.Remove(_item);
        }
        
        if(!_ignoreQuantity)
        {
            if (_item.Quantity > 1) _item.Quantity--;
        }
        // The list is sorted before the quick slots are refreshed, so the first four slots reflect
        // the new order. Quick slots 0 to 3 mirror inventory slots 0 to 3, and any later quick
        // slot shows the equipped weapon.
        SortInventory();
        for (int i = 0; i < QuickSlotsUI.Length; i++)
            QuickSlotsUI[i].UpdateQuickSlotItem(i < 4 ? InventorySlots[i].ItemInstance : MasterManager.Scene.Player.EquippedWeapon);
    }
    public bool HasItemObjectInInventory(ItemObject _item)
    {
        // The match is on the ItemData asset reference, so any instance of that item counts,
        // whatever its quantity.
        if (MasterManager.Scene.Player.Inventory.Exists(x => x.ItemData == _item))
        {
            return true;
        }
        return false;
    }
    private void RemoveSelectedItemFromInventory(bool _updateWpn)
    {
        if (StopInventory) return;
        // Every "new" marker is cleared as the removal happens. The same index is then reselected
        // after sorting, so the selection lands on whichever item moved into that position, and
        // the inspect model is updated for the case where no slot is selected (index -1).
        MasterManager.Scene.Player.Inventory.Remove(selectedInventorySlot.ItemInstance);
        for (int i = 0; i < InventorySlots.Length; i++)
        {
            InventorySlots[i].ShowNewIcon = false;
            InventorySlots[i].NewItem.enabled = false;
        }
        SortInventory();    
        SelectInventorySlot(itemIndex);
        for (int i = 0; i < QuickSlotsUI.Length; i++) QuickSlotsUI[i].UpdateQuickSlotItem(i < 4 ? InventorySlots[i].ItemInstance : MasterManager.Scene.Player.EquippedWeapon);      
        UpdateSelector();     
        UpdateInspectModel(itemIndex == -1 , false);
    }

    void StopExit()
    {
        // This clears the lock set while a confirmation window is open.
        StopInventory = false;
    }
    /// <summary>
    /// Each consumable type has its own condition. Health needs health below 100. Fear needs fear
    /// above 0. Other is always allowed. Any type not listed, such as ammo, returns false.
    /// </summary>
    public bool ConsumableCanBeUsed(MasterManager.ConsumableItemInstance _consumableInstance)
    {
        var consumable = _consumableInstance.ConsumableData;
        if (consumable.ConsumableType == ConsumableObject.ConsumableTypes.Health && MasterManager.Scene.Player.Health < 100)
        { return true; }
        else if (consumable.ConsumableType == ConsumableObject.ConsumableTypes.Fear && MasterManager.Scene.Player.NumericFear > 0)
        { return true; }
        else if (consumable.ConsumableType == ConsumableObject.ConsumableTypes.Other)
        { return true; }
        else if (consumable.ConsumableType == ConsumableObject.ConsumableTypes.DuctTape && MasterManager.Scene.Player.hasWeaponEquipped 
            && MasterManager.Scene.Player.EquippedWeapon.WeaponData.MeleeWeapon && MasterManager.Scene.Player.EquippedWeapon.WeaponData.Durability > -1
            && MasterManager.Scene.Player.EquippedWeapon.Quantity < MasterManager.Scene.Player.EquippedWeapon.WeaponData.Durability)
        { return true; }
        else if(consumable.ConsumableType == ConsumableObject.ConsumableTypes.Match && MasterManager.Scene.Player.GetNearestHeart(out HeartItem FoundHeart))
        {
            // Finding a heart is a side effect of this check: the nearest one is stored in
            // LastHeart for the later use.
            MasterManager.Scene.Player.LastHeart = FoundHeart;
            return true;
        }
        else if(consumable.ConsumableType == ConsumableObject.ConsumableTypes.Lockpick && MasterManager.Scene.Player.InteractableObjectInPickupRange
            && MasterManager.Scene.Player.InteractableObject.NeedLockpick && !MasterManager.Scene.Player.InteractableObject.Damaged)
        {
            return true;
        }
        return false;
    }
    public void SubMenuConfirm(int _subMenuOption = -1)
    {
        if (StopInventory) return;
        if (SubMenuProhibitedShow) return;
        // A passed option is clamped to 0 to 3 and becomes the current index; the default of -1
        // keeps whatever option is highlighted.
        if (_subMenuOption > -1) subMenuOptionIndex = Mathf.Clamp(_subMenuOption, 0, 3);
        var option = subMenuOptions[subMenuOptionIndex];
        switch (option)
        {
            case SubMenuOption.Use:
                {
                    CombineHighlight.color = Color.clear;
                    Debug.Log("USE");
                    // The menu is closed before any outcome, so a refused use also leaves it
                    // hidden.
                    ShowSubMenu(false);                    
                    IRetrieve retrieve = null;
                    ConsumableObject consumableData = selectedInventorySlot.ItemInstance.ItemData as ConsumableObject;
                    bool consumable = consumableData;
                    // Consumables skip the retrieve lookup entirely; every other item asks whether
                    // the current interactable is an IRetrieve and gets it back through retrieve.
                    bool isRetrieve = consumable ? false : MasterManager.Scene.Player.CurrentInteractableIsRetrieve(out retrieve);
                    if (!isRetrieve)
                    {

                        // During puzzle selection, only the lockpick and snap gun may be used on
                        // an interactable that is not a retrieve point; anything else is refused.
                        if (!isRetrieve && selectingPuzzleItem && selectedInventorySlot.ItemInstance.ItemData != MasterManager.Scene.Player.LockpickData && selectedInventorySlot.ItemInstance.ItemData != MasterManager.Scene.Player.SnapGunData)
                        {
                            ShowProhibitedAnimationForSlot(selectedInventorySlot);
                            return;
                        }
                    }
                    if (isRetrieve)
                    {
                        // With MasterManager.PhotoArgument set and the 0 key held, any item
                        // matches the first requirement, and the item is not removed from the
                        // inventory.
                        bool btnPressed = MasterManager.PhotoArgument && Input.GetKey(KeyCode.Alpha0);
                        // The first required object equal to the selected item decides which
                        // index, and so which retrieve event, is wired up.
                        for (int i = 0; i < retrieve.RequiredObjects.Length; i++)
                        {
                            if (selectedInventorySlot.ItemInstance.ItemData == retrieve.RequiredObjects[i] || btnPressed)
                            {
                                // When the retrieve point defines its own camera, the game camera
                                // stops following the player, renders only the puzzle layers and
                                // takes that point's parameters; the status display is hidden
                                // meanwhile.
                                if (!selectingPuzzleItemCamera && retrieve.InventoryCamera.useCamera)
                                {
                                    selectingPuzzleItemCamera = true;
                                    MasterManager.Scene.Player.GameCamera.FollowTarget = false;
                                    MasterManager.Scene.Player.GameCamera.CameraComponent.cullingMask = MasterManager.Scene.Player.GameCamera.PuzzleLayerMask;
                                    MasterManager.Scene.Player.ShowStatus = false;
                                    MasterManager.Scene.Player.UsingCameraAnchor = true;
                                    MasterManager.Scene.Player.GameCamera.SetCameraParameters(retrieve.InventoryCamera);
                                }
                                // These handlers run when the inventory closes, in the order they
                                // were added: the retrieve event, removal of the item, sorting,
                                // the "you used" dialog, then clearing that requirement so it
                                // cannot be satisfied again.
                                OnInventoryClose += retrieve.OnRetrieveEvents[i].InvokeRetrieveEvent;
                                if (!btnPressed) OnInventoryClose += () => { MasterManager.Scene.Player.Inventory.Remove(selectedInventorySlot.ItemInstance); };
                                OnInventoryClose += () => { SortInventory(); };
                                if (selectingPuzzleItemCamera) selectingPuzzleItemUsed = true;
                                OnInventoryClose += () => MasterManager.Scene.Player.ShowDialog(MasterManager.LocalizationManager.GetString("Interaction_YouUsed") + " <color=#D4D36B>" + MasterManager.LocalizationManager.GetString(retrieve.RequiredObjects[i].ItemNameKey) + "</color>.", TextAlignmentOptions.TopLeft);
                                OnInventoryClose += () => { retrieve.RequiredObjects[i] = null; };
                                // Both subscriptions go on the dialog close, so the puzzle camera
                                // is restored and the post-retrieve event fires only after the
                                // player dismisses the dialog.
                                if (selectingPuzzleItemCamera) MasterManager.Scene.Player.OnDialogClose += InventoryPuzzleExitCamera;
                                int f = i;
                                MasterManager.Scene.Player.OnDialogClose += retrieve.OnRetrieveEvents[f].InvokePostRetrieveEvent;
                                // Closing the inventory here is what triggers the handlers queued
                                // above.
                                ShowInventory(false, false, true, false);
                                ConfirmSnd.PlayIgnoringPause(4, Vector3.zero);
                                return;
                            }
                        }
                        // The item matched none of the requirements, so it is refused.
                        ShowProhibitedAnimationForSlot(selectedInventorySlot);
                        return;
                    }
                    else if (consumable && !consumableData.Ammo && consumableData.CanBeUsed)
                    {
                        if (ConsumableCanBeUsed(selectedInventorySlot.ItemInstance as MasterManager.ConsumableItemInstance))
                        {
                            ConfirmSnd.PlayIgnoringPause(4, Vector3.zero);
                            ShowInventory(false, false, true, false);
                            // The use is deferred until the inventory has closed; the lambda reads
                            // selectedInventorySlot at that moment, not when the handler was
                            // added.
                            OnInventoryClose += () => MasterManager.Scene.Player.UseConsumableFromInventory(selectedInventorySlot, false);
                            return;
                        }
                    }

                    ShowProhibitedAnimationForSlot(selectedInventorySlot);
                    return;
                }
            case SubMenuOption.Equip:
                {
                    CombineHighlight.color = Color.clear;
                    if (selectedInventorySlot.ItemInstance.ItemData as WeaponObject)
                    {
                        weaponEquipped = true;
                        // Equipping the weapon that is already equipped sets EquippedWeapon to
                        // null, so Equip works as a toggle.
                        MasterManager.Scene.Player.EquippedWeapon = (selectedInventorySlot.ItemInstance as MasterManager.WeaponInstance) == MasterManager.Scene.Player.EquippedWeapon ? null : selectedInventorySlot.ItemInstance as MasterManager.WeaponInstance;

                        // Quick slots 0 to 3 are refreshed in place with argument 2, and each
                        // later slot is given the equipped weapon, which may be null, before
                        // refreshing.
                        for (int i = 0; i < QuickSlotsUI.Length; i++) if (i < 4) QuickSlotsUI[i].RefreshInventorySlot(2); else { QuickSlotsUI[i].ItemInstance = MasterManager.Scene.Player.EquippedWeapon;  QuickSlotsUI[i].RefreshInventorySlot(); }

                        SetEquippedWeaponSlot(MasterManager.Scene.Player.EquippedWeapon);
                        // The drawing animation is queued for when the inventory closes.
                        OnInventoryClose += MasterManager.Scene.Player.PlayDrawingAnim;

                        EquippedBadgeTrf.position = selectedInventorySlot.transform.position;
                        WeaponEquipSnd.PlayIgnoringPause(Vector3.zero);
                    }
                    else
                    {
                        // A non-weapon reaching Equip only plays the confirm sound; nothing is
                        // equipped.
                        ConfirmSnd.PlayIgnoringPause(4, Vector3.zero);
                    }
                    ShowSubMenu(false);         
                    break;
                }
            case SubMenuOption.Examine:
                {
                    ShowSubMenu(false);
                    ToggleExamining(true);
                    CombineHighlight.color = Color.clear;
                    highlightCombinedItem = false;
                    ConfirmSnd.PlayIgnoringPause(4, Vector3.zero);
                    break;
                }
            case SubMenuOption.Combine:
                {
                    StartCombination();
                    break;
                }
            case SubMenuOption.Discard:
                {
                    CombineHighlight.color = Color.clear;
                    ShowSubMenu(false);
                    ConfirmSnd.PlayIgnoringPause(4, Vector3.zero);
                    bool wpnDesequip = false;
                    WeaponObject weapon = selectedInventorySlot.ItemInstance.ItemData as WeaponObject;
                    bool isWeapon = weapon;
                    ConsumableObject ammo = selectedInventorySlot.ItemInstance.ItemData as ConsumableObject;
                    bool isAmmo = ammo;
                    ItemDiscardSnd.PlayIgnoringPause(Vector3.zero);
                    // Weapons and ammo drop as one pickup that carries the full quantity. Other
                    // items drop one pickup per unit, with the count clamped to 1 to 100: quantity
                    // 5 gives five pickups of quantity 1, and quantity 0 still gives one.
                    for (int f = 0; f < (isWeapon || (isAmmo && ammo.Ammo) ? 1 : Mathf.Clamp(selectedInventorySlot.ItemInstance.Quantity, 1, 100)); f++)
                    {
                        bool spawned = false;
                        int tries = 0;
                        // Keeps retrying with a new random offset until the downward ray hits
                        // layer 9 within 3 units below the player; after 100 misses the pickup
                        // lands at the player's feet.
                        while (!spawned)
                        {
                            Vector3 dir = MasterManager.Scene.Player.ThisTransform.forward;
                            // Each attempt picks a direction within 120 degrees either side of the
                            // player's facing and a start point 0.1 to 0.4 units out.
                            Vector3 random_dir = Quaternion.AngleAxis(UnityEngine.Random.Range(-120f, 120f), Vector3.up) * dir;
                            RaycastHit hit;
                            // The ray only hits layer 9 (mask 1 << 9). Because of the
                            // short-circuit, tries only counts misses.
                            if (Physics.Raycast(MasterManager.Scene.Player.ThisTransform.position + random_dir * UnityEngine.Random.Range(0.1f, 0.4f), Vector3.down, out hit, 3, 1 << 9) || ++tries >= 100)
                            {
                                // When the spawn is forced after 100 misses, hit keeps its default
                                // value with a null collider, so the pickup is placed at the
                                // player's position. The Y rotation is random.
                                var pk = UnityEngine.Object.Instantiate(selectedInventorySlot.ItemInstance.ItemData.Prefab.gameObject, hit.collider != null ? hit.point : MasterManager.Scene.Player.ThisTransform.position, Quaternion.Euler(new Vector3(0, (UnityEngine.Random.Range(-360, 360)), 0))).GetComponent<PickableObject>();
                                pk.ItemData = selectedInventorySlot.ItemInstance.ItemData;
                                if (isWeapon || (isAmmo && ammo.Ammo))
                                {
                                    pk.Quantity = selectedInventorySlot.ItemInstance.Quantity;  
                                }
                                else
                                {
                                    pk.Quantity = 1;
                                }
                                pk.ExtraInt = selectedInventorySlot.ItemInstance.ExtraInt;
                                pk.Room = MasterManager.Scene.CurrentRoom;
                                // The pickup is registered with the current room and parented
                                // under it.
                                pk.AddToRoom();
                                pk.transform.parent = MasterManager.Scene.CurrentRoom.transform;
                                // The pickup is hidden 50 units below its spot while the inventory
                                // is open; the matching handler added below raises it back when
                                // the inventory closes. Each pickup in the loop queues its own
                                // handler.
                                pk.transform.position += Vector3.down * 50;
                                if (selectedInventorySlot.ItemInstance.ContainsItem)
                                {
                                    // A contained item goes with the pickup and is reparented
                                    // under it.
                                    pk.ItemContained = selectedInventorySlot.ItemInstance.ItemContained;
                                    pk.ItemContained.transform.parent = pk.transform;
                                }
                                if (selectedInventorySlot.ItemInstance == MasterManager.Scene.Player.EquippedWeapon)
                                {
                                    MasterManager.Scene.Player.EquippedWeapon = null;
                                    SetEquippedWeaponSlot(MasterManager.Scene.Player.EquippedWeapon);
                                    wpnDesequip = true;
                                }
                                if (isAmmo && ammo.Ammo)
                                {
                                    // Dropping ammo takes its whole quantity out of the player's
                                    // ammo cache for that ammo type.
                                    MasterManager.Scene.Player.AmmoCache[ammo.AmmoType] -= selectedInventorySlot.ItemInstance.Quantity;
                                    wpnDesequip = true;
                                }
                                // A melee weapon with durability -1, and any weapon that is not
                                // melee, counts as a default weapon and is never added to
                                // DiscartedItems; neither are key items or anything dropped in a
                                // safe room.
                                bool defaultKnife = isWeapon && pk.ItemData.Category == ItemObject.Categories.MeleeWeapon && weapon.MeleeWeapon && weapon.Durability == -1;
                                bool defaultPistol = isWeapon && pk.ItemData.Category == ItemObject.Categories.RangeWeapon && !weapon.MeleeWeapon;
                                if (!MasterManager.Scene.CurrentRoom.SafeRoom && pk.ItemData.Category != ItemObject.Categories.KeyItems && !defaultKnife && !defaultPistol)
                                {
                                    MasterManager.Scene.DiscartedItems.Add(pk);
                                }
                                OnInventoryClose += () => pk.transform.position += Vector3.up * 50;
                                discarding = true;
                                spawned = true;
                            }
                        }
                    }
                    // The instance is removed once, after all its pickups have been spawned.
                    RemoveSelectedItemFromInventory(wpnDesequip);
                    break;
                }
            case SubMenuOption.None:
                break;
        }
    }
    /// <summary>
    /// This drops the given instance as one pickup with its full quantity, using the same ground
    /// search as Discard. Unlike Discard, it does not call AddToRoom, does not hide the pickup
    /// until the inventory closes, and does not add it to DiscartedItems.
    /// </summary>
    public void DiscardItem(MasterManager.ItemInstance _itemInstance)
    {
        bool spawned = false;
        bool wpnDesequip = false;
        int tries = 0;
        // After 100 misses of the ground the pickup lands at the player's feet.
        while (!spawned)
        {
            Vector3 dir = MasterManager.Scene.Player.ThisTransform.forward;
            Vector3 random_dir = Quaternion.AngleAxis(UnityEngine.Random.Range(-120f, 120f), Vector3.up) * dir;
            RaycastHit hit;
            if (Physics.Raycast(MasterManager.Scene.Player.ThisTransform.position + random_dir * UnityEngine.Random.Range(0.1f, 0.4f), Vector3.down, out hit, 3, 1 << 9) || ++tries >= 100)
            {
                var pk = UnityEngine.Object.Instantiate(_itemInstance.ItemData.Prefab.gameObject, hit.collider != null ? hit.point : MasterManager.Scene.Player.ThisTransform.position, Quaternion.Euler(new Vector3(0, UnityEngine.Random.Range(-360, 360), 0))).GetComponent<PickableObject>();
                pk.ItemData = _itemInstance.ItemData;
                pk.Quantity = _itemInstance.Quantity;
                pk.Room = MasterManager.Scene.CurrentRoom;
                pk.transform.parent = MasterManager.Scene.CurrentRoom.transform;
                if (_itemInstance.ContainsItem)
                {
                    pk.ItemContained = _itemInstance.ItemContained;
                    pk.ItemContained.transform.parent = pk.transform;
                }
                if(_itemInstance == MasterManager.Scene.Player.EquippedWeapon)
                {
                    MasterManager.Scene.Player.EquippedWeapon = null;
                    SetEquippedWeaponSlot(MasterManager.Scene.Player.EquippedWeapon);
                    wpnDesequip = true;
                }
                if (_itemInstance is MasterManager.ConsumableItemInstance && (_itemInstance as MasterManager.ConsumableItemInstance).ConsumableData.Ammo)
                {
                    MasterManager.Scene.Player.AmmoCache[(_itemInstance as MasterManager.ConsumableItemInstance).ConsumableData.AmmoType] -= _itemInstance.Quantity;
                    wpnDesequip = true;
                }
                spawned = true; 
            }
        }
        // Removal goes through RemoveSelectedItemFromInventory, which acts on
        // selectedInventorySlot.
        RemoveSelectedItemFromInventory(wpnDesequip);
    }
    private void StartCombination()
    {      
        ShowSubMenu(false);
        // An item waiting to be exchanged in from outside takes priority over the selected slot as
        // the first item of the pair.
        combiningInstance = externalCombiningInstance != null ? externalCombiningInstance : selectedInventorySlot.ItemInstance;
        combining = true;
        CombineSelector.enabled = true;
        highlightCombinedItem = false;
        ConfirmSnd.PlayIgnoringPause(4, Vector3.zero);
        var combinedSlot = GetInventorySlot(combiningInstance);
        if (combinedSlot != null) combinedSlot.ShowCombineOverlay(true);
        ShowInventoryInfoButtonsNoMove();
        for (int i = 0; i < InventorySlots.Length; i++)
        {
            // Slots that cannot combine with the chosen item are darkened, and empty slots always
            // are; the chosen item's own slot is left alone.
            if (InventorySlots[i].ItemInstance != combiningInstance)
            {
                if (InventorySlots[i].Empty)
                {
                    InventorySlots[i].BlackOverlay.enabled = true;
                }
                else
                {
                    InventorySlots[i].BlackOverlay.enabled = !ItemCombinations.CanBeCombined(InventorySlots[i].ItemInstance.ItemData, combiningInstance.ItemData);
                }
            }
        }
        // During an exchange, the pair is combined right away and the player never picks a second
        // slot.
        if(exchangingItem)
        {
            CombineItems();
        }
    }
    private void ShowProhibitedAnimationForSlot(InventorySlot _slot)
    {
        // Clearing StopInventory lets inventory input resume after any refusal, including one
        // reached from the puzzle path where the lock was set.
        StopInventory = false;
        _slot.PlayProhibitedAnimation();
        ErrorSnd.PlayIgnoringPause(4, Vector3.zero);
    }
    private void ToggleExamining(bool _toggle)
    {
        if (StopInventory) return;
        // A call during the examine animation is ignored, as is any call while the inventory is
        // locked.
        if (examiningAnimation) return;
        if (_toggle)
        {
            MasterManager.InputManager.ShowInfoButtons(
                new InputManager.InfoButton("UI_Rotate", InputManager.PlayerAction.Movement_LeftStick, InputManager.PlayerAction.Menu_MouseMovement),
                new InputManager.InfoButton("UI_Back", InputManager.PlayerAction.Menu_Back_B));

        }
        else if (examining != _toggle)
        {
            if(!_toggle)
            ShowInventoryInfoButtons();
        }
        // Both states hide the interaction prompt and the contained-item messages; the examine
        // panel then fades to 1 or 0 over 0.25 seconds on unscaled time.
        ExamineInteractionButton.alpha = 0;
        FindingContainedItemMsg.enabled = false;
        FindingContainedItemSupport.enabled = false;
        examining = _toggle;
        DOTween.Kill(examineMenuAlphaTweenID);
        DOTween.To(() => examineMenuAlpha, x => examineMenuAlpha = x, _toggle ? 1 : 0, 0.25f).SetEase(Ease.OutCirc).SetUpdate(true).SetId(examineMenuAlphaTweenID);
        SetModelInspectRotation(examining);
    }
    private void StopCombining(bool _disableBlackOverlay = true)
    {
        if (StopInventory) return;
        combining = false;
        CombineSelector.enabled = false;
        for (int i = 0; i < InventorySlots.Length; i++)
        {
            InventorySlots[i].ShowCombineOverlay(false);
        }
        // Passing false keeps the darkened slots visible after combining ends, while the combine
        // overlays are still cleared.
        if(_disableBlackOverlay)
        for (int i = 0; i < InventorySlots.Length; i++)
        {
            InventorySlots[i].BlackOverlay.enabled = false;
        }
    }
    /// <summary>
    /// This ends a move: the ghost icon and every slot's move overlay are hidden, and, like the
    /// other actions, it does nothing while the inventory is locked.
    /// </summary>
    private void StopMoving()
    {
        if (StopInventory) return;
        movingItem = false;
        CombineSelector.enabled = false;
        MovingItemGhost.enabled = false;
        for (int i = 0; i < InventorySlots.Length; i++)
        {
            InventorySlots[i].ShowMoveOverlay(false);
        }
    }
}
