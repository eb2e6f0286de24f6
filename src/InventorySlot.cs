/*
 * Drives the UI of one inventory or quick slot: the assigned item decides which base, trigger and
 * quantity graphics show and how the quantity text is worded and colored. Assigning ItemInstance
 * updates the empty flag and the quick-slot glyph, and RefreshInventorySlot then redraws
 * everything or one part chosen by a RECALC code. Update watches the item's quantity each frame
 * while the inventory canvas is open, or always for the equipped-weapon slot, and redraws only the
 * quantity when it changes. The paired image arrays hold a single-slot variant at index 0 and a
 * two-slot variant at index 1, chosen by the weapon's Takes2Slots.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.EventSystems;
using static MasterManager;
using DG.Tweening;
using TMPro;

public class InventorySlot : MonoBehaviour
{
    /// <summary>
    /// Marks the slot that shows the player's equipped weapon. Refreshes then leave its trigger
    /// images alone, append the cached ammo count, and copy the text to the equipped-weapon HUD.
    /// </summary>
    public bool EquippedWeapon;
    public Canvas InventoryCanvas;
    public bool Selected;
    bool partOfDualSlot;
    ItemInstance itemInstance;
    public ItemInstance ItemInstance {
        get {
            return itemInstance;
        }
        // The setter is the only place that sets empty from the item: null makes the slot empty.
        // The quick-slot glyph is redrawn here, but the slot graphics are not, so callers follow
        // with RefreshInventorySlot.
        set {
            itemInstance = value;
            empty = value == null;
            UpdateQuickSlot();
        }
    }
    public bool PartOfDualSlot {
        get {
            return partOfDualSlot;
        }
        // True marks this slot as the covered half of a two-slot item and forces empty. False
        // leaves empty unchanged, so a later ItemInstance assignment is what restores it.
        set {
            partOfDualSlot = value;
            if (value) 
                empty = true;
        }
    }
    public Image NewItem;
    public bool ShowNewIcon;
    public Image ExtraSlot;
    public Image[] SlotBase;
    public TextMeshProUGUI[] SlotQuantity;
    public Image[] SlotOverlay;
    public Image[] SlotCombineOverlay;
    public Image[] SlotMoveOverlay;
    
    [Space] 
    public bool ShowQuickSlot;
    public CanvasGroup QuickSlotGroup;
    public InfoGlyph QuickSlotGlyph;
    public Image QuickSlotGlyphImage;
    public Color QuickSlotInvalidColor;
    public CanvasGroup QuickSlotEmptyGroup;
    public InfoGlyph QuickSlotEmptyGlyph;
    
    private readonly string percent = "%";
    
    /// <summary>
    /// Quantity label colors for full and empty counts. The same values appear as the hex color
    /// tags prefixed into the text.
    /// </summary>
    private readonly Color32 fullColor = new Color32(212, 211, 107, 255);
    private readonly Color32 emptyColor = new Color32(230, 120, 120, 255);
    private readonly string zeroStr = "0";
    private readonly string infinityStr = "<size=+48>∞</size>";
        
    bool empty = true;
    public bool Empty {
        get {
            return empty;
        }
    }

    /// <summary>
    /// Quantity drawn by the last refresh, which Update compares against. It is reset to -1 while
    /// the slot is empty.
    /// </summary>
    private int prevQuantity = -1;
    
    [Space] public Image BlackOverlay;
    [Space] public Image Icon;
    [HideInInspector] public bool SpecialSlot;
    /// <summary>
    /// Also offsets this slot's tween id (300 plus this value), so the prohibited flash can be
    /// killed and restarted per slot.
    /// </summary>
    public int InventorySizeNeeded = 0;

    [Space] 
    public EventTrigger[] EventTrigger;
    public Image[] TriggerImg;
    [Space]
    public Image ProhibitedCombination;
    
    /// <summary>
    /// Kills any running flash with this slot's id and moves the image onto the slot. It shifts the
    /// image 136 units left unless the slot holds a two-slot weapon, then fades the dark red to
    /// transparent over 0.75 s after a 0.4 s delay. SetUpdate(true) keeps the tween running while
    /// the time scale is zero.
    /// </summary>
    public void PlayProhibitedAnimation() {
        DOTween.Kill(300 + InventorySizeNeeded);
        ProhibitedCombination.transform.position = transform.position;
        if (empty || (!empty &&  itemInstance.ItemData as WeaponObject != null && !((WeaponObject)itemInstance.ItemData).Takes2Slots || 
                           itemInstance.ItemData as WeaponObject == null)) {
            ProhibitedCombination.transform.localPosition += Vector3.right * -136f;
        }
        ProhibitedCombination.color = new Color(0.5943396f, 0.0756942f, 0.0756942f, 1f);
        ProhibitedCombination.DOColor(new Color(0.5943396f, 0.0756942f, 0.0756942f, 0f), 0.25f*3)
            .SetEase(Ease.OutSine)
            .SetUpdate(true)
            .SetId(300+InventorySizeNeeded)
            .SetDelay(0.1f*4);
    }

    /// <summary>
    /// Shows either the filled or the empty quick-slot group by setting their alpha. A filled
    /// slot's glyph is white when the item passes the test below and QuickSlotInvalidColor
    /// otherwise.
    /// </summary>
    public void UpdateQuickSlot() {
        if (!ShowQuickSlot) return;
        
        if (!empty) {
            QuickSlotGroup.alpha = 1f;
            QuickSlotEmptyGroup.alpha = 0f;
            QuickSlotGlyphImage.color = 
                (itemInstance.ItemData as WeaponObject != null || 
                 (itemInstance.ItemData as ConsumableObject != null && !((ConsumableObject)itemInstance.ItemData).Ammo && ((ConsumableObject)itemInstance.ItemData).CanBeUsed)
                 && !((ConsumableObject)itemInstance.ItemData).ContainsSpecialTag("Ignore Quickslot"))
                    ? Color.white
                    : QuickSlotInvalidColor;
        } else {
            QuickSlotGroup.alpha = 0f;
            QuickSlotEmptyGroup.alpha = 1f;
        }
    }
    
    /// <summary>
    /// Selects what RefreshInventorySlot redraws: all parts, the base (which also sets the icon),
    /// the quantity, or the icon alone. RECALC_OVERLAY makes it return without changes.
    /// </summary>
    public const int RECALC_ALL = 0, RECALC_BASE = 1, RECALC_QUANTITY = 2, RECALC_ICON = 3, RECALC_OVERLAY = 4;
    public static class UpdateFlags { public const int Quantity = RECALC_QUANTITY; }
    /// <summary>
    /// For a filled slot, SlotBase picks one of four frames: 0 normal single, 1 normal two-slot, 2
    /// special single, 3 special two-slot. Both quantity labels get the same text, and only the one
    /// that matches the slot width is enabled.
    /// </summary>
    public void RefreshInventorySlot(int _refreshType = RECALC_ALL) {
        if (_refreshType == RECALC_OVERLAY) return;
        if (!empty) {
            WeaponObject weaponObj = itemInstance.ItemData as WeaponObject;
            bool isWeapon = weaponObj != null;
            bool twoSlots = isWeapon && weaponObj.Takes2Slots;
            bool specialItem = itemInstance.ItemData.SpecialItem;
            ConsumableObject consObj = itemInstance.ItemData as ConsumableObject;
            bool isCons = !isWeapon && consObj != null;
            
            if (_refreshType == RECALC_ALL || _refreshType == RECALC_ICON || _refreshType == RECALC_BASE)
                Icon.overrideSprite = itemInstance.ItemData.ItemIcon;
            if (_refreshType == RECALC_ALL || _refreshType == RECALC_BASE) {
                SlotBase[0].enabled = !specialItem && !twoSlots;
                SlotBase[1].enabled = !specialItem && twoSlots;
                SlotBase[2].enabled = specialItem && !twoSlots;
                SlotBase[3].enabled = specialItem && twoSlots;
                if (!EquippedWeapon) {
                    TriggerImg[0].enabled = !twoSlots;
                    TriggerImg[1].enabled = twoSlots;
                }
            }

            if (_refreshType == RECALC_ALL || _refreshType == RECALC_QUANTITY) {
                SlotQuantity[0].enabled = !twoSlots && (isCons || isWeapon);
                SlotQuantity[1].enabled = twoSlots && (isCons || isWeapon);
            }
            
            if (_refreshType == RECALC_ALL || _refreshType == RECALC_QUANTITY) {
                if (isCons || isWeapon) {
                    bool quantityFull = false;
                    bool quantityEmpty = false;
                    
                    // Quantity indexes the stringNumber lookup, and a negative quantity prints
                    // zeroStr.
                    string quantityStr = itemInstance.Quantity > -1 ? stringNumber[itemInstance.Quantity] : zeroStr;
                    string equipQuantityStr = quantityStr;
                    bool half = false;
                    if (EquippedWeapon) {
                        // With 7 rounds loaded and 30 in the ammo cache for this weapon type, the
                        // equipped text reads 7/30, with a grey, smaller reserve count.
                        equipQuantityStr += "<color=#a2a2a2>/</color><size=70><color=#a2a2a2>" + stringNumber[Scene.Player.AmmoCache[weaponObj.WeaponType]] + "</color></size>";
                        quantityStr = itemInstance.Quantity > -1 ? stringNumber[itemInstance.Quantity] : zeroStr;
                    }

                    if (isWeapon && weaponObj.MeleeWeapon) {
                        // Melee weapons show durability as a percentage: Quantity 30 of Durability
                        // 40 gives 0.75, which prints as 75%. A negative quantity yields -1, which
                        // counts as full, prints infinityStr and sets half so the label is
                        // centered vertically.
                        float durabilityPercent = itemInstance.Quantity >= 0 ? (float)itemInstance.Quantity/(float)weaponObj.Durability : -1f;
                        if (durabilityPercent >= 1f || durabilityPercent < 0f)
                            quantityFull = true;
                        if (durabilityPercent >= 0f)
                            quantityStr = stringNumber[Mathf.RoundToInt(durabilityPercent*100f)] + percent;
                        else {
                            quantityStr = durabilityPercent > -1f ? zeroStr : infinityStr;
                            if (durabilityPercent == -1f)
                                half = true;
                        }

                        equipQuantityStr = quantityStr;
                    }
                    
                    // Ranged weapons are full at a whole magazine and empty at zero, and
                    // consumables are full at MaxQuantity.
                    if (isWeapon && !weaponObj.MeleeWeapon && itemInstance.Quantity == weaponObj.MagazineSize)
                        quantityFull = true;
                    else if (isWeapon && !weaponObj.MeleeWeapon && itemInstance.Quantity == 0)
                        quantityEmpty = true;
                
                    if (!isWeapon && itemInstance.Quantity == consObj.MaxQuantity)
                        quantityFull = true;
                    
                    // A melee weapon at zero durability shows as empty, overriding the full flag
                    // set above.
                    if (isWeapon && weaponObj.MeleeWeapon && itemInstance.Quantity == 0) {
                        quantityFull = false;
                        quantityEmpty = true;
                    }

                    // The color tags stay in the text. The flags are cleared below for the
                    // equipped slot, which leaves its label color white while the tags still tint
                    // the text.
                    if (quantityFull) {
                        equipQuantityStr = "<color=#D4D36B>" + equipQuantityStr;
                        quantityStr = "<color=#D4D36B>" + quantityStr;
                    }
                    if (quantityEmpty) {
                        equipQuantityStr = "<color=#e67878>" + equipQuantityStr;
                        quantityStr = "<color=#e67878>" + quantityStr;
                    }
                    
                    if (EquippedWeapon) {
                        quantityFull = false;
                        quantityEmpty = false;
                        // Only the slot holding the player's current weapon pushes its icon and
                        // text to the HUD.
                        if (Scene.Player.EquippedWeapon == itemInstance as WeaponInstance) {
                            Scene.Player.PlayerInventory.EquipedWeaponUIIcon.overrideSprite = Icon.overrideSprite;
                            Scene.Player.PlayerInventory.EquipedWeaponUIText.text = equipQuantityStr;
                        }
                    }
                
                    SlotQuantity[0].text = quantityStr;
                    SlotQuantity[1].text = quantityStr;
                    SlotQuantity[0].alignment = !half ? TextAlignmentOptions.TopRight : TextAlignmentOptions.MidlineRight;
                    SlotQuantity[1].alignment = !half ? TextAlignmentOptions.TopRight : TextAlignmentOptions.MidlineRight;
                    // A full consumable with MaxQuantity 1 or less gets a clear color, which hides
                    // its count. Other full items use fullColor.
                    if (quantityFull) {
                        if ((isCons && consObj.MaxQuantity > 1) || !isCons) {
                            SlotQuantity[0].color = fullColor;
                            SlotQuantity[1].color = fullColor;
                        }
                        else {
                            SlotQuantity[0].color = Color.clear;
                            SlotQuantity[1].color = Color.clear;
                        }
                    }
                    else if (quantityEmpty) {
                        SlotQuantity[0].color = emptyColor;
                        SlotQuantity[1].color = emptyColor;
                    } else {
                        SlotQuantity[0].color = Color.white;
                        SlotQuantity[1].color = Color.white;
                    }
                }
                // Recorded even when no quantity text is drawn, so Update does not redraw again
                // until the quantity changes.
                prevQuantity = itemInstance.Quantity;
            }
        } else {
            // An empty slot keeps only the first base and trigger frames visible, and hides even
            // those when it is the covered half of a two-slot item.
            if (_refreshType == RECALC_ALL || _refreshType == RECALC_ICON || _refreshType == RECALC_BASE)
                Icon.overrideSprite = null;
            if (_refreshType == RECALC_ALL || _refreshType == RECALC_BASE) {
                SlotBase[0].enabled = !partOfDualSlot;
                SlotBase[1].enabled = false;
                SlotBase[2].enabled = false;
                SlotBase[3].enabled = false;
                if (!EquippedWeapon) {
                    TriggerImg[0].enabled = !partOfDualSlot;
                    TriggerImg[1].enabled = false;
                }
            }

            if (_refreshType == RECALC_ALL || _refreshType == RECALC_QUANTITY) {
                SlotQuantity[0].enabled = false;
                SlotQuantity[1].enabled = false;
            }
            prevQuantity = 0;
        }
    }

    /// <summary>
    /// Only the quantity is watched here, so icon or base changes need an explicit
    /// RefreshInventorySlot. A pending ShowNewIcon turns on the NewItem marker the next frame the
    /// canvas is open. The marker is hidden once the canvas closes with no request pending.
    /// </summary>
    void Update() {
        if (InventoryCanvas.enabled || EquippedWeapon) {
            if (!empty && prevQuantity != itemInstance.Quantity) {
                RefreshInventorySlot(RECALC_QUANTITY);
            }

            if (empty) {
                prevQuantity = -1;
            }
            if (!EquippedWeapon && ShowNewIcon) {
                ShowNewIcon = false;
                NewItem.enabled = true;
            }
        }

        if (!InventoryCanvas.enabled && !ShowNewIcon && NewItem.enabled) {
            NewItem.enabled = false;
        }
    }

    /// <summary>
    /// Items are rejected and the slot emptied when they are null, ammo, unusable or tagged Ignore
    /// Quickslot, or when they are neither a consumable nor a weapon. Otherwise EquippedWeapon
    /// follows whether the item is a weapon. ItemInstance is assigned before the refresh because
    /// its setter updates the empty flag the refresh reads.
    /// </summary>
    public void UpdateQuickSlotItem(ItemInstance _item) {
        ConsumableItemInstance cItem = _item as ConsumableItemInstance;
        WeaponInstance wItem = _item as WeaponInstance;
        bool isCons = cItem != null;
        bool isWpn = wItem != null;
        if (_item == null ||
            (isCons && cItem.ConsumableData.Ammo) || 
            (isCons && !cItem.ConsumableData.CanBeUsed) || 
            (isCons && cItem.ConsumableData.ContainsSpecialTag("Ignore Quickslot")) || 
            (!isCons && !isWpn)) {
            EquippedWeapon = false;
            ItemInstance = null;
            if (isWpn) {
                EquippedWeapon = true;
            }
            else {
                EquippedWeapon = false;
            }
            
            RefreshInventorySlot(RECALC_ALL);
            return;
        }
        
        ItemInstance = _item;
        if (isWpn) {
            EquippedWeapon = true;
        }
        else {
            EquippedWeapon = false;
        }
        RefreshInventorySlot(RECALC_ALL);
    }
    
    /// <summary>
    /// Enables one overlay at most: index 1 for a two-slot weapon and index 0 otherwise, empty
    /// slots included. False hides both. The two methods below apply the same rule to their own
    /// arrays.
    /// </summary>
    public void ShowOverlay(bool _show) {
        SlotOverlay[0].enabled = false;
        SlotOverlay[1].enabled = false;
        if (_show) {
            WeaponObject weaponObj = !empty ? itemInstance.ItemData as WeaponObject : null;
            if (!empty && weaponObj != null && weaponObj.Takes2Slots) 
                SlotOverlay[1].enabled = true;
            else 
                SlotOverlay[0].enabled = true;
        }
    }
    
    public void ShowCombineOverlay(bool _show) {
        SlotCombineOverlay[0].enabled = false;
        SlotCombineOverlay[1].enabled = false;
        if (_show) {
            WeaponObject weaponObj = !empty ? itemInstance.ItemData as WeaponObject : null;
            if (!empty && weaponObj != null && weaponObj.Takes2Slots) 
                SlotCombineOverlay[1].enabled = true;
            else 
                SlotCombineOverlay[0].enabled = true;
        }
    }
    
    public void ShowMoveOverlay(bool _show) {
        SlotMoveOverlay[0].enabled = false;
        SlotMoveOverlay[1].enabled = false;
        if (_show) {
            WeaponObject weaponObj = !empty ? itemInstance.ItemData as WeaponObject : null;
            if (!empty && weaponObj != null && weaponObj.Takes2Slots) 
                SlotMoveOverlay[1].enabled = true;
            else 
                SlotMoveOverlay[0].enabled = true;
        }
    }
}
