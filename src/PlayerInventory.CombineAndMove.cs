/*
 * Lets the player move an item between inventory slots and combine two items. StartMovingItem
 * stores the picked instance in combiningInstance and shows a ghost icon, which LateUpdate keeps
 * over the selected slot. MoveItem then either swaps the two slots at once or opens a confirmation
 * dialog, and both answers go through CombineItemsOnMove. CombineItems uses up the two
 * ingredients, adds the result (ammo comes as a fixed batch per weapon type), drops it in the room
 * when it can't be stored, and carries over container contents. StopInventory is set while the
 * dialog is open, and most entry points here return early while it is set.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using TMPro;
using Rewired;
using MireZo;
using UnityEngine.EventSystems;
using DG.Tweening;

public partial class PlayerInventory : MonoBehaviour
{
    /// <summary>
    /// Merges combiningInstance into the item in selectedInventorySlot. It expects
    /// combiningInstance to have been set by StartMovingItem.
    /// </summary>
    private void CombineItems()
    {
        // CombineItemsOnMove clears StopInventory before it calls here, so a combine confirmed in
        // the dialog gets past this guard.
        if (StopInventory)
            return;
        var movingSlot = GetInventorySlot(combiningInstance);

        bool movingSlotValid = movingSlot != null;
        // && binds tighter than ||, so this rejects three cases: an empty target, the source slot
        // itself as target, or a pair with no combination.
        if (selectedInventorySlot.Empty || (movingSlotValid && selectedInventorySlot == movingSlot || !selectedInventorySlot.Empty
            && !ItemCombinations.CanBeCombined(combiningInstance.ItemData, selectedInventorySlot.ItemInstance.ItemData)))
        {
            // A rejected target gets the prohibited animation only when it differs from the source
            // slot; selecting the source itself just returns quietly.
            if (movingSlotValid && selectedInventorySlot != movingSlot)
                ShowProhibitedAnimationForSlot(selectedInventorySlot);
            return;
        }

        ShowInventoryInfoButtons();

        ConfirmSnd.PlayIgnoringPause(4);

        StopCombining(true);

        int inventorySlotsSpaceSaved = 0;

        ItemObject moving = combiningInstance.ItemData, selected = selectedInventorySlot.ItemInstance.ItemData;
        ItemObject combination = ItemCombinations.GetCombination(moving, selected);

        // isAConsumable is true only when the combination is a ConsumableObject, and only then is
        // its ammo setting read.
        bool isAConsumable = combination as ConsumableObject;
        // Batch size for an ammo result: combining into pistol ammo gives 15 rounds, into shotgun
        // ammo 5. Non-ammo results, and ammo types not listed here, keep 0, which later becomes a
        // quantity of 1.
        int ammoQuantityPerExtraBullet = 0;
        if (isAConsumable)
        {
            if ((combination as ConsumableObject).Ammo)
            {
                switch ((combination as ConsumableObject).AmmoType)
                {
                    case WeaponObject.RangedWeaponTypes.Pistol:
                        ammoQuantityPerExtraBullet = 15;
                        break;
                    case WeaponObject.RangedWeaponTypes.SMG:
                        ammoQuantityPerExtraBullet = 30;
                        break;
                    case WeaponObject.RangedWeaponTypes.Shotgun:
                        ammoQuantityPerExtraBullet = 5;
                        break;
                    case WeaponObject.RangedWeaponTypes.Magnum:
                        ammoQuantityPerExtraBullet = 3;
                        break;
                    case WeaponObject.RangedWeaponTypes.Crossbow:
                        ammoQuantityPerExtraBullet = 1;
                        break;
                    case WeaponObject.RangedWeaponTypes.SpecialWeapon:
                        ammoQuantityPerExtraBullet = 1;
                        break;
                }
            }
        }



        var movingInstanceConsumable = combiningInstance as MasterManager.ConsumableItemInstance;
        bool movingItemIsConsumable = movingInstanceConsumable != null;
        var selectedInstanceConsumable = selectedInventorySlot.ItemInstance as MasterManager.ConsumableItemInstance;
        bool combinedItemIsConsumable = selectedInstanceConsumable != null;

        bool movingItemRemoved = false, combinedItemRemoved = false;



        /// Cuatro casos, uno que ninguno se elimina del inventario, dos que uno se elimina y uno no, y tres que ambos se eliminan del inventario.
        if (movingItemIsConsumable)
        {
            // A consumable stack gives up one unit and frees its slot only when it reaches zero.
            // For example, a stack of 3 drops to 2, keeps its slot and saves no space. A
            // non-consumable always frees its slot.
            movingInstanceConsumable.Quantity--;
            if (movingInstanceConsumable.Quantity <= 0)
            {
                inventorySlotsSpaceSaved++;
                movingItemRemoved = true;
            }
        }
        else
        {
            inventorySlotsSpaceSaved++;
            movingItemRemoved = true;
        }

        if (combinedItemIsConsumable)
        {
            selectedInstanceConsumable.Quantity--;
            if (selectedInstanceConsumable.Quantity <= 0)
            {
                inventorySlotsSpaceSaved++;
                combinedItemRemoved = true;
            }
        }
        else
        {
            inventorySlotsSpaceSaved++;
            combinedItemRemoved = true;
        }


        //Comprobar si se sustituira un consumible por otro para no mantener el espacio de este y evitar errores.
        bool inexistentSpaceOwnedByConsumableReplacement = true;
        if (isAConsumable)
        {
            // The inventory counts as full when the occupied count minus the slots just freed
            // equals InventorySize. For example, size 8, 8 occupied and 0 freed gives 8, so the
            // result could only fit on an existing stack of the same consumable that is below its
            // MaxQuantity. Finding one such stack clears the flag.
            if (SlotsOccupied - inventorySlotsSpaceSaved == MasterManager.Scene.Player.InventorySize)
            {
                for (int i = 0; i < MasterManager.Scene.Player.Inventory.Count; i++)
                {
                    var item = MasterManager.Scene.Player.Inventory[i] as MasterManager.ConsumableItemInstance;
                    if (item!= null && item.ItemData == combination && item.Quantity < item.ConsumableData.MaxQuantity)
                    {
                        inexistentSpaceOwnedByConsumableReplacement = false;
                        break;
                    }
                }
            }
            else
            {
                inexistentSpaceOwnedByConsumableReplacement = false;
            }
        }
        else
        {
            inexistentSpaceOwnedByConsumableReplacement = false;
        }

        // This aborts when a non-consumable result has no free slot, or a consumable result has
        // neither a free slot nor a stack to join. The decremented quantities are restored so no
        // ingredient is lost, and Debug.Break pauses the editor.
        if ((!isAConsumable && SlotsOccupied - inventorySlotsSpaceSaved == MasterManager.Scene.Player.InventorySize) || isAConsumable && inexistentSpaceOwnedByConsumableReplacement)
        {
            Debug.Log("ESTO NO DEBERIA PASAR, NO PUEDES TENER EL INVENTARIO FULL Y COMBINAR UN OBJETO");
            Debug.Break();
            if (movingItemIsConsumable)
                movingInstanceConsumable.Quantity++;
            if (combinedItemIsConsumable)
                selectedInstanceConsumable.Quantity++;
            return;
        }

        // Items leave the list only after the space check has passed, so the early return above
        // leaves the inventory untouched.
        if (movingItemRemoved)
        {
            if (MasterManager.Scene.Player.Inventory.Contains(combiningInstance))
                MasterManager.Scene.Player.Inventory.Remove(combiningInstance);
        }
        if (combinedItemRemoved)
            MasterManager.Scene.Player.Inventory.Remove(selectedInventorySlot.ItemInstance);



        int combineResultItemQuantity = 0;
        if (ammoQuantityPerExtraBullet == 0)
        {
            combineResultItemQuantity = 1;
        }
        else
        {
            combineResultItemQuantity = ammoQuantityPerExtraBullet;
        }
        // The occupancy after removal is passed as the last argument. combineResultItemQuantity is
        // also passed by ref, and whatever value it holds after the call is the quantity the
        // dropped pickup receives below.
        if (MasterManager.Scene.Player.AddItemToInventory(combination, combineResultItemQuantity, out var resultInstance, ref combineResultItemQuantity, 0,true
              , SlotsOccupied - inventorySlotsSpaceSaved))
        {
            // Stores the new instance and flags it for highlighting, so the result shows a "new"
            // icon in its slot.
            lastCombineItemResult = resultInstance;
            HighlightCombinedItem = true;
            GetInventorySlot(resultInstance).ShowNewIcon = true;
            CombineSnd.PlayIgnoringPause();
        }
        else
        {
            //El jugador no tenia espacio para el nuevo item, así que se colocó adelante y se recogerá más tarde.
            bool found = false;
            int tries = 0;
            // Retries random directions until a downward ray hits layer 9; after 100 misses the
            // item lands at the player's feet.
            while (!found)
            {
                RaycastHit hit;
                Vector3 forward = MasterManager.Scene.Player.ThisTransform.forward;
                // Each try picks a direction within 120 degrees either side of the player's facing
                // and starts the ray 0.1 to 0.4 units out. The ray is cast 3 units down and can
                // hit layer 9 only.
                Vector3 dir = Quaternion.AngleAxis(Random.Range(-120f, 120f), Vector3.up) * forward;
                // Short-circuit evaluation means tries only counts misses. On the 100th miss hit
                // holds no collider, so the spawn point falls back to the player's position.
                if (Physics.Raycast(MasterManager.Scene.Player.ThisTransform.position + dir * Random.Range(0.1f, 0.4f), Vector3.down, out hit, 3f, 1 << 9) || ++tries >= 100)
                {
                    var item = Instantiate(combination.Prefab.gameObject, hit.collider != null ? hit.point : MasterManager.Scene.Player.ThisTransform.position,
                        Quaternion.Euler(new Vector3(0, Random.Range(-360, 360), 0))).GetComponent<PickableObject>();
                    item.ItemData = combination;
                    item.Quantity = combineResultItemQuantity;
                    // The pickup is tagged with the current room and parented under it.
                    item.Room = MasterManager.Scene.CurrentRoom;
                    item.transform.parent = MasterManager.Scene.CurrentRoom.transform;
                    found = true;
                }
            }
        }


        //Añadir el contendido de un contenedor si un container esta involucrado.
        if (resultInstance != null && resultInstance.ItemData.InspectModel.IsAContainer)
        {
            if (combiningInstance.ContainsItem)
            {
                resultInstance.ContainsItem = true;
                resultInstance.ItemContained = combiningInstance.ItemContained;
            }
            else if (selectedInventorySlot.ItemInstance.ContainsItem)
            {
                resultInstance.ContainsItem = true;
                resultInstance.ItemContained = selectedInventorySlot.ItemInstance.ItemContained;
            }
            else
            {
                Debug.Log("Combinaste un objeto contenedor y el resultado de la combinacion fue un objeto normal, eso no debe pasar, NUNCA");
                Debug.Break();
            }
        }
    }

    /// <summary>
    /// Handles both dialog answers and the direct swap from MoveItem. It clears the StopInventory
    /// lock that MoveItem set before showing the dialog.
    /// </summary>
    void CombineItemsOnMove(bool _combine)
    {
        ConfirmSnd.PlayIgnoringPause(4);
        StopInventory = false;
        StopMoving();
        if (!_combine)
        {
            // The swap exchanges the item instances held by the two slots, then redraws both slots
            // so their icons match.
            var movingSlot = GetInventorySlot(combiningInstance);
            var selectedSlotInstance = selectedInventorySlot.ItemInstance;
            selectedInventorySlot.ItemInstance = movingSlot.ItemInstance;
            movingSlot.ItemInstance = selectedSlotInstance;

            selectedInventorySlot.RefreshInventorySlot();
            movingSlot.RefreshInventorySlot();
        }
        else
        {
            CombineItems();
        }
        UpdateSelector();
        SetEquippedWeaponSlot(MasterManager.Scene.Player.EquippedWeapon, true);

        // Quick slots 0 to 3 mirror the first four inventory slots. Any quick slot from index 4
        // onward shows the equipped weapon, and InventorySlots is read only below index 4.
        for (int i = 0; i < QuickSlotsUI.Length; i++)
        {
            QuickSlotsUI[i].UpdateQuickSlotItem(i >= 4 ? MasterManager.Scene.Player.EquippedWeapon : InventorySlots[i].ItemInstance);
        }
    }

    /// <summary>
    /// Second step of a move: it runs only while movingItem is true, that is, after
    /// StartMovingItem.
    /// </summary>
    void MoveItem()
    {
        if (StopInventory || !movingItem)
            return;

        ShowInventoryInfoButtons();
        //Primero verificar que de verdad puedas combinar los objetos, sino se intercambiaran y ya.

        var movingSlot = GetInventorySlot(combiningInstance);

        //Este if verifica que el item sea combinable y sean compatibles, sino los intercambiará de lugar en vez de combinarlos.
        if (selectedInventorySlot.Empty || !ItemCombinations.CanBeCombined(selectedInventorySlot.ItemInstance.ItemData, movingSlot.ItemInstance.ItemData))
        {
            CombineItemsOnMove(false);
            return;
        }


        ConfirmSnd.PlayIgnoringPause(5);
        // Blocks all inventory input until one of the dialog callbacks calls CombineItemsOnMove,
        // which clears the lock.
        StopInventory = true;

        MasterManager.Menu.ShowConfirmationMsg(MasterManager.LocalizationManager.GetString("UI_CombineWindowTitle"),
             MasterManager.LocalizationManager.GetString("UI_CombineWindowDescription"), () => { CombineItemsOnMove(true); },
                                             () => { CombineItemsOnMove(false); });

        return;
    }

    //Establecer la confirmacion del submenu , cuando el jugador toque el boton Confirmar en el boton de accion
    public void EventSubMenuConfirm(PointerEventData _data)
    {
        if (StopInventory)
            return;
        // Only the left mouse button acts; clicks with any other button are ignored.
        if (_data.button == PointerEventData.InputButton.Left)
            SubMenuConfirm();
    }

    public void EventSubMenuRight(PointerEventData _data)
    {
        if (StopInventory)
            return;
        // The right arrow passes true, which steps the option index backwards.
        if (_data.button == PointerEventData.InputButton.Left)
            NextSubMenuOption(true);
    }

    public void EventSubMenuLeft(PointerEventData _data)
    {
        if (StopInventory)
            return;
        // The left arrow passes false, which steps the option index forwards.
        if (_data.button == PointerEventData.InputButton.Left)
            NextSubMenuOption(false);
    }

    /// <summary>
    /// Calls that come while subMenuOptionDelayTimer is still positive, or when the current slot is
    /// empty, are ignored. With _ignoreIndex set, the current option's label and flag are refreshed
    /// without moving the index.
    /// </summary>
    public void NextSubMenuOption(bool _inverted, bool _ignoreIndex= false)
    {
        if (StopInventory)
            return;
        var currentSlot = InventorySlots[itemIndex];

        //Evitar que este metodo de computo cuando no debe hacerlo.
        if (this.subMenuOptionDelayTimer > 0 || currentSlot.Empty)
            return;

        subMenuOptionDelayTimer = 0.1f;
        // The index wraps within 0 to 3: forward from 3 gives 0, backward from 0 gives 3. Only the
        // first four entries of subMenuOptions are ever reached.
        if (!_ignoreIndex)
            if (!_inverted)
            {
                subMenuOptionIndex++;
                if (subMenuOptionIndex > 3)
                    subMenuOptionIndex = 0;
            }
            else
            {
                subMenuOptionIndex--;
                if (subMenuOptionIndex < 0)
                    subMenuOptionIndex = 3;
            }

        //Tomar el proximo resultado y asignarlo.
        string text = "NONE";
        // The prohibited flag is reset, then set per option. While selectingPuzzleItem is true,
        // every option except Use is allowed. The label is set even when the option is prohibited.
        SubMenuProhibitedShow = false;
        var item = currentSlot.ItemInstance.ItemData;
        switch (subMenuOptions[subMenuOptionIndex])
        {
            case SubMenuOption.Use:
                if (!item.CanBeUsed)
                    SubMenuProhibitedShow = true;
                text = MasterManager.LocalizationManager.GetString("UI_Use", true, false);
                break;
            case SubMenuOption.Equip:
                if (!item.CanBeUsed && !selectingPuzzleItem)
                    SubMenuProhibitedShow = true;
                text = MasterManager.LocalizationManager.GetString("UI_Equip", true, false);
                break;
            case SubMenuOption.Examine:
                if (!item.CanBeExamined && !selectingPuzzleItem)
                    SubMenuProhibitedShow = true;
                text = MasterManager.LocalizationManager.GetString("UI_Examine", true, false);
                break;
            case SubMenuOption.Combine:
                if (!item.CanBeCombined && !selectingPuzzleItem)
                    SubMenuProhibitedShow = true;
                text = MasterManager.LocalizationManager.GetString("UI_Combine", true, false);
                break;
            case SubMenuOption.Discard:
                if (!item.CanBeDiscarted && !selectingPuzzleItem)
                    SubMenuProhibitedShow = true;
                text = MasterManager.LocalizationManager.GetString("UI_Discard", true, false);
                break;
        }

        SubMenuOptionName.text = text;
        // The animator receives the same index, so the option's animation follows the label.
        SubMenuAnimator.SetInteger(subMenuLerpAnimID, subMenuOptionIndex);
        CursorMoveSnd.PlayIgnoringPause(4);
    }

    /// <summary>
    /// Runs after the frame's other updates, so the map marker and the moving ghost follow any
    /// selection change made earlier in the frame.
    /// </summary>
    void LateUpdate()
    {
        if (showingMap)
        {
            MapRoomSelectionTrf.position = selectedMapRoom.transform.position;
        }
        if (movingItem)
        {
            MovingItemGhostTrf.position = selectedInventorySlot.transform.position;
        }
    }
    void StartMovingItem()
    {
        // A move can start only when no other inventory mode is active and the selected slot holds
        // an item.
        if (!combining && !selectingPuzzleItem && !examining && !movingItem && !usingSubMenu)
        {
            if (selectedInventorySlot.Empty)
                return;
            // combiningInstance is the item that MoveItem and CombineItems later look up through
            // GetInventorySlot. The ghost is drawn at 70% opacity.
            combiningInstance = selectedInventorySlot.ItemInstance;
            MovingItemGhost.sprite = selectedInventorySlot.ItemInstance.ItemData.ItemIcon;
            MovingItemGhost.enabled = true;
            MovingItemGhost.color = new Color(1, 1, 1, 0.7f);
            movingItem = true;
            CombineSelector.enabled = true;
            highlightCombinedItem = false;
            
            ConfirmSnd.PlayIgnoringPause(5);
            var movingSlot = GetInventorySlot(combiningInstance);
            if (movingSlot != null)
                movingSlot.ShowMoveOverlay(true);



            ShowInventoryInfoButtonsNoMove();
            return;
        }
        return;
    }

}
