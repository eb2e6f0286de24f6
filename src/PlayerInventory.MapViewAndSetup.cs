/*
 * Runs the pause-time map screen and the one-time setup of the inventory slot grid. ShowMap opens
 * or closes the map. On open it picks currentFloor, points the compass, calls SelectCurrentMapRoom
 * and then ShowCurrentFloorMap(false). ShowCurrentFloorMap shows only the cells on that floor,
 * scrolls one under the selector and passes it to SelectMapRoom, which moves the highlight and
 * refreshes the puzzle and pickup icon pools. InitializeInventory clones 14 slots from a template
 * and wires their pointer events, and SetModelInspectRotation resets or moves the pivot of the
 * inspected model with tweens.
 */
using System;
using UnityEngine;
using UnityEngine.UI;
using Rewired;
using DG.Tweening;
using MireZo;
using UnityEngine.EventSystems;

public partial class PlayerInventory : MonoBehaviour
{
    /// <summary>
    /// The fallback room for centering and selection is taken in this order: upper hall, bottom
    /// hall, then the first explored room on currentFloor.
    /// </summary>
    public void ShowCurrentFloorMap(bool _resetPosition = true)
    {
        MapRoom _firstRoom = null;

        if (HallUpperMap.Floor == currentFloor && _firstRoom == null)
            _firstRoom = HallUpperMap;

        if (HallBottomMap.Floor == currentFloor && _firstRoom == null)
            _firstRoom = HallBottomMap;

        // Each explored room's cell is visible only on its own floor, and only the cell of
        // CurrentRoom gets the player marker.
        for (int i = 0; i < MasterManager.Scene.ExploredRooms.Count; i++)
        {
            RoomController _room = MasterManager.Scene.ExploredRooms[i];

            MapRoom _mapRoom = _room.MapCell;

            _mapRoom.gameObject.SetActive(_mapRoom.Floor == currentFloor);
            _mapRoom.PlayerOnRoom(_room == MasterManager.Scene.CurrentRoom);

            if (_mapRoom.Floor == currentFloor && _firstRoom == null)
                _firstRoom = _mapRoom;
        }

        HallUpperMap.gameObject.SetActive(HallUpperMap.Floor == currentFloor);
        // Both hall cells stand for the init room, so the player's height picks the one with the
        // marker. It is the same 2.78 threshold ShowMap uses to choose floor 1 over floor 0.
        HallUpperMap.PlayerOnRoom(MasterManager.Scene.InitRoom == MasterManager.Scene.CurrentRoom && MasterManager.Scene.Player.ThisTransform.position.y > 2.78f);

        HallBottomMap.gameObject.SetActive(HallBottomMap.Floor == currentFloor);
        HallBottomMap.PlayerOnRoom(MasterManager.Scene.InitRoom == MasterManager.Scene.CurrentRoom && MasterManager.Scene.Player.ThisTransform.position.y <= 2.78f);

        if (_resetPosition)
        {
            // Centering first sets the scroll to the selector, then moves it back by the room's
            // offset from the selector. If the room is then 50 units right of the selector, the
            // scroll shifts 50 units left and the room sits under it.
            MapScrollTrf.position = MapRoomSelectorTrf.position;
            MapScrollTrf.position -= (_firstRoom.transform.position - MapRoomSelectorTrf.position);

            lastMapScrollPosition = MapScrollTrf.position;
        }

        // When the player's cell is on this floor, it is always centered and selected, which
        // overrides any reset above. Otherwise the fallback room is selected and is centered only
        // if _resetPosition was true.
        if (PlayerMapRoom.Floor == currentFloor)
        {
            MapScrollTrf.position = MapRoomSelectorTrf.position;
            MapScrollTrf.position -= (PlayerMapRoom.transform.position - MapRoomSelectorTrf.position);

            lastMapScrollPosition = MapScrollTrf.position;

            SelectMapRoom(PlayerMapRoom);
        }

        else
            SelectMapRoom(_firstRoom);

        // Only floors -1 to 2 have area keys; any other floor keeps the unknown-room key.
        string _areaKey = "Room_UnknownRoom";

        switch (currentFloor)
        {
            case -1: _areaKey = mapBasementStr; break;
            case 0: _areaKey = mapF1Str; break;
            case 1: _areaKey = mapF2Str; break;
            case 2: _areaKey = mapF3Str; break;
        }

        AreaName.StringKey = _areaKey;
    }

    /// <summary>
    /// Mouse entry point: it only reacts to a left click that is not part of a drag and that lands
    /// on a different room. It clears lastMapRoomCol and hides the selector graphic before
    /// selecting.
    /// </summary>
    public void SelectMapRoom(PointerEventData _data, MapRoom _room)
    {
        if (StopInventory)
            return;

        if (_data.button == PointerEventData.InputButton.Left && !_data.dragging && selectedMapRoom != _room)
        {
            lastMapRoomCol = null;

            MapRoomSelectorImg.color = Color.clear;

            SelectMapRoom(_room);
        }
    }

    /// <summary>
    /// The sound, highlight and room name only change when the room differs, but the icon pools are
    /// rebuilt on every call.
    /// </summary>
    public void SelectMapRoom(MapRoom _room)
    {
        if (selectedMapRoom != _room)
        {
            CursorMoveSnd.PlayIgnoringPause(4);

            selectedMapRoom = _room;

            MapRoomSelectionTrf.position = selectedMapRoom.transform.position;

            RoomName.StringKey = _room.Room.NameKey;
        }

        // Every pooled icon is hidden first. The Active flag mirrors the object's state, so
        // SetActive is only called on a change.
        for (int i = 0; i < MapPuzzleComponents.Count; i++)
        {
            MapItem _component = MapPuzzleComponents[i];

            if (_component.Active != false)
            {
                _component.Active = false;

                _component.gameObject.SetActive(false);
            }
        }

        for (int i = 0; i < MapPickupItems.Count; i++)
        {
            MapItem _item = MapPickupItems[i];

            if (_item.Active)
            {
                _item.Active = false;

                _item.gameObject.SetActive(false);
            }
        }

        // The count is clamped to the pool size: 5 components left with a pool of 3 shows 3 icons,
        // and a negative count shows none.
        int _enabledComponents = Mathf.Clamp(_room.Room.PuzzleComponentsLeft, 0, MapPuzzleComponents.Count);

        for (int i = 0; i < _enabledComponents; i++)
        {
            MapItem _mapIcon = MapPuzzleComponents[i];

            if (_mapIcon.Active == false)
            {
                _mapIcon.Active = true;

                _mapIcon.gameObject.SetActive(true);
            }
        }

        // Pickup icons also get the sprite of the matching entry in ObjectsLeft. It is assigned on
        // every call because a pooled icon may have shown a different item before.
        int _enabledItems = Mathf.Clamp(_room.Room.ObjectsLeft.Count, 0, MapPickupItems.Count);

        for (int i = 0; i < _enabledItems; i++)
        {
            MapItem _mapIcon = MapPickupItems[i];

            if (_mapIcon.Active == false)
            {
                _mapIcon.Active = true;

                _mapIcon.gameObject.SetActive(true);
            }

            _mapIcon.Icon.overrideSprite = _room.Room.ObjectsLeft[i].ItemData.ItemIcon;
        }
    }

    /// <summary>
    /// Finds the cell holding the player on currentFloor. When the player is in the init room, a
    /// hall cell on this floor replaces it, and the bottom hall wins if both halls share the floor.
    /// The chosen cell is then selected and centered.
    /// </summary>
    void SelectCurrentMapRoom()
    {
        MapRoom _firstRoom = null;

        for (int i = 0; i < MasterManager.Scene.ExploredRooms.Count; i++)
        {
            RoomController _room = MasterManager.Scene.ExploredRooms[i];

            MapRoom _mapRoom = _room.MapCell;

            if (_mapRoom.Floor == currentFloor && _room == MasterManager.Scene.CurrentRoom)
            {
                _firstRoom = _mapRoom;

                break;
            }
        }

        if (HallUpperMap.Floor == currentFloor && MasterManager.Scene.InitRoom == MasterManager.Scene.CurrentRoom)
            _firstRoom = HallUpperMap;

        if (HallBottomMap.Floor == currentFloor && MasterManager.Scene.InitRoom == MasterManager.Scene.CurrentRoom)
            _firstRoom = HallBottomMap;

        SelectMapRoom(_firstRoom);

        // Same centering step as in ShowCurrentFloorMap, done after selection so the highlight and
        // the scroll both target _firstRoom.
        MapScrollTrf.position = MapRoomSelectorTrf.position;
        MapScrollTrf.position -= (_firstRoom.transform.position - MapRoomSelectorTrf.position);

        lastMapScrollPosition = MapScrollTrf.position;
    }

    /// <summary>
    /// The StopInventory check returns before both the open and the close branch.
    /// </summary>
    public void ShowMap(bool _show, bool _playSfx = true, bool _launchEvents = true)
    {
        if (StopInventory)
            return;

        if (_show)
        {
            MasterManager.Scene.Player.ShowHiddenHUDInventory(true);

            StopInventory = false;

            MapRoomSelectorImg.color = Color.clear;
            MapCanvas.enabled = true;

            MasterManager.Scene.Player.SetInventoryCooldown(0f);

            MapGroupAlpha.interactable = true;
            MapGroupAlpha.blocksRaycasts = true;

            // Stops any tween with id 120 and zeroes canvasAlpha before the map takes over the
            // screen.
            canvasAlpha = 0f;

            DOTween.Kill(120);

            inventoryTab = 2;

            if (_playSfx)
                InventoryOpenSnd.PlayIgnoringPause(4);

            MasterManager.InputManager.ShowInfoButtons(
                new InputManager.InfoButton("UI_Move", InputManager.PlayerAction.Movement_LeftStick, InputManager.PlayerAction.Menu_MouseMovement),
                new InputManager.InfoButton("UI_ChangeFloor", InputManager.PlayerAction.Menu_UnequipPerk),
                new InputManager.InfoButton("UI_Back", InputManager.PlayerAction.Menu_Back_B));


            showingMap = true;

            // Killing id 130 first stops an earlier open or close fade from still writing
            // mapAlpha. SetUpdate(true) runs the fade on unscaled time, so it still plays while
            // the game is paused.
            DOTween.Kill(130);

            MapGroupAlpha.alpha = 0f;

            DOTween.To(() => mapAlpha, x => mapAlpha = x, 1f, 0.25f).SetEase(Ease.OutCirc).
            SetUpdate(true).SetId(130).OnUpdate(() =>
            {
                MapGroupAlpha.alpha = mapAlpha;
            });

            lastMapRoomCol = null;

            MasterManager.Scene.InGameMenu = true;

            if (MasterManager.Scene.Player.GameCamera.FirstPerson)
                MasterManager.Scene.Player.GameCamera.SetFirstPerson(false, false);

            MasterManager.Scene.MenuID = 9;

            MasterManager.Scene.Player.GameCamera.ToggleBlurFX(true);

            mapIgnoreInputs = true;

            MasterManager.Scene.Player.ShowStatus = false;

            FadeQuickSlot(0, false);

            // In the init room the floor comes from the player's height (above 2.78 is floor 1,
            // otherwise 0). Anywhere else it comes from the floor of CurrentDoor.
            if (MasterManager.Scene.CurrentRoom == MasterManager.Scene.InitRoom)
                currentFloor = (MasterManager.Scene.Player.ThisTransform.position.y > 2.78f) ? 1 : 0;

            else
                currentFloor = MasterManager.Scene.CurrentDoor.Floor;

            Vector3 _compassUp = Vector3.zero;

            // The player's forward is rotated by the room's FakeOrientation, then its X and Z are
            // mapped onto the arrow's UI X and Y. A forward of (0,0,1) gives an up of (0,1,0), so
            // the arrow points straight up.
            Vector3 _forward = MasterManager.Scene.CurrentRoom.FakeOrientation.rotation * MasterManager.Scene.Player.ThisTransform.forward;

            _compassUp.x = _forward.x;
            _compassUp.y = _forward.z;

            CompassArrowTrf.transform.up = _compassUp;

            // The room is selected and centered first; ShowCurrentFloorMap(false) then toggles the
            // cells and sets the area name without a fallback re-center.
            SelectCurrentMapRoom();

            ShowCurrentFloorMap(false);
        }

        else
        {
            MasterManager.Scene.Player.ShowHiddenHUDInventory(false);

            // When events are launched with a weapon equipped, closing the map hands over to the
            // inventory (see the end of this branch). In that case the inputs, info buttons, menu
            // flag, blur and status display are all left as they are.
            bool _keepInputs = _launchEvents && weaponEquipped;

            MapCanvas.enabled = false;

            if (_playSfx)
                BackSnd.PlayIgnoringPause(4);

            MapGroupAlpha.interactable = false;
            MapGroupAlpha.blocksRaycasts = false;

            if (!_keepInputs)
            {
                MasterManager.InputManager.ResetInputs();

                MasterManager.InputManager.HideInfoButtons();
            }

            showingMap = false;


            if (!_keepInputs)
                MasterManager.Scene.InGameMenu = false;

            ModelInspectCanvas.enabled = false;

            DOTween.Kill(130);

            // The close fade calls InventoryCloseLaunchEvent with !_launchEvents only once it
            // completes after 0.25 s. Killing id 130 first, for example by reopening the map,
            // stops that call.
            DOTween.To(() => mapAlpha, x => mapAlpha = x, 0f, 0.25f).SetEase(Ease.OutCirc).SetId(130).SetUpdate(true)
                .OnUpdate(() =>
            {
                MapGroupAlpha.alpha = mapAlpha;

            }).OnComplete(() =>
            {
                InventoryCloseLaunchEvent(!_launchEvents);
            });

            if (!_keepInputs)
                MasterManager.Scene.Player.GameCamera.ToggleBlurFX(false);

            if (!_keepInputs && !MasterManager.Scene.Player.ShowStatus)
                MasterManager.Scene.Player.ShowStatus = true;

            if (_launchEvents && weaponEquipped)
                ShowInventory(false, false, true, false);
        }

        // The music lowpass follows the map: it is on while the map is shown and off once it
        // closes.
        MasterManager.Scene.BGMLowpass = _show;
    }


    /// <summary>
    /// playerSet is only read here, so the guard depends on code elsewhere setting it.
    /// </summary>
    void InitializeInventory()
    {
        if (playerSet)
            return;

        // Each slot is cloned from InventorySlotRef under the same parent. Slots 0 to 3 become
        // quick slots bound to the left, up, right and down D-pad actions, and the same glyphs are
        // copied into QuickSlotsUI[0..3], which must hold at least four entries.
        InventorySlots = new InventorySlot[14];
        for (int i = 0; i < InventorySlots.Length; i++)
        {
            Transform _parent = InventorySlotRef.transform.parent;

            GameObject _newObject = Instantiate(InventorySlotRef, _parent);

            InventorySlot _newSlot = _newObject.GetComponent<InventorySlot>();

            if (i < 4)
            {
                _newSlot.ShowQuickSlot = true;

                if (i == 0)
                   _newSlot.QuickSlotGlyph.InfoButton = new InputManager.InfoButton(string.Empty, InputManager.PlayerAction.QuickSlot1_DPadLeft);

                if (i == 1)
                    _newSlot.QuickSlotGlyph.InfoButton = new InputManager.InfoButton(string.Empty, InputManager.PlayerAction.QuickSlot2_DPadUp);

                if (i == 2)
                    _newSlot.QuickSlotGlyph.InfoButton = new InputManager.InfoButton(string.Empty, InputManager.PlayerAction.QuickSlot3_DPadRight);

                if (i == 3)
                    _newSlot.QuickSlotGlyph.InfoButton = new InputManager.InfoButton(string.Empty, InputManager.PlayerAction.QuickSlot4_DPadDown);

                _newSlot.QuickSlotEmptyGlyph.InfoButton = _newSlot.QuickSlotGlyph.InfoButton;

                _newSlot.UpdateQuickSlot();

                QuickSlotsUI[i].ShowQuickSlot = true;
                QuickSlotsUI[i].QuickSlotGlyph.InfoButton = _newSlot.QuickSlotGlyph.InfoButton;
                QuickSlotsUI[i].QuickSlotEmptyGlyph.InfoButton = _newSlot.QuickSlotGlyph.InfoButton;

                QuickSlotsUI[i].UpdateQuickSlot();
            }

            // The callbacks below compute the slot index as InventorySizeNeeded - 1 when the event
            // fires. With the value i + 1 set here, slot 0 reports index 0.
            _newSlot.InventorySizeNeeded = i + 1;

            // Slot pointer enter
            var SlotOnSelect = new EventTrigger.Entry();
            SlotOnSelect.eventID = EventTriggerType.PointerEnter;
            SlotOnSelect.callback.AddListener((data) => { SelectInventorySlot(_newSlot.InventorySizeNeeded - 1); });
            // Every entry is added to both EventTrigger[0] and EventTrigger[1], so each slot must
            // have at least two triggers.
            _newSlot.EventTrigger[0].triggers.Add(SlotOnSelect);
            _newSlot.EventTrigger[1].triggers.Add(SlotOnSelect);

            // Slot mouse release
            var SlotOnClick = new EventTrigger.Entry();
            SlotOnClick.eventID = EventTriggerType.PointerUp;
            // Clicks act on pointer release and pass the raw PointerEventData, so ToogleSubMenu
            // can check the button itself.
            SlotOnClick.callback.AddListener((data) => { ToogleSubMenu((PointerEventData)data, _newSlot.InventorySizeNeeded - 1); });

            // Slot drag start
            var SlotOnPointerDown = new EventTrigger.Entry();
            SlotOnPointerDown.eventID = EventTriggerType.BeginDrag;
            // The start and end of a drag bracket an item move: StartMovingItem on BeginDrag, then
            // MoveItem on EndDrag.
            SlotOnPointerDown.callback.AddListener((data) => { StartMovingItem(); });

            // Slot drag end
            var SlotOnPointerUp = new EventTrigger.Entry();
            SlotOnPointerUp.eventID = EventTriggerType.EndDrag;
            SlotOnPointerUp.callback.AddListener((data) => { MoveItem(); });

            _newSlot.EventTrigger[0].triggers.Add(SlotOnClick);
            _newSlot.EventTrigger[1].triggers.Add(SlotOnClick);

            _newSlot.EventTrigger[0].triggers.Add(SlotOnPointerDown);
            _newSlot.EventTrigger[1].triggers.Add(SlotOnPointerDown);

            _newSlot.EventTrigger[0].triggers.Add(SlotOnPointerUp);
            _newSlot.EventTrigger[1].triggers.Add(SlotOnPointerUp);

            InventorySlots[i] = _newSlot;
        }

        // The submenu's left, right and confirm buttons react on PointerDown, unlike the slots,
        // which react on PointerUp.
        var ButtonRight = new EventTrigger.Entry();
        ButtonRight.eventID = EventTriggerType.PointerDown;
        ButtonRight.callback.AddListener((data) => { EventSubMenuRight((PointerEventData)data); });
        SubMenuRightBtn.triggers.Add(ButtonRight);

        var ButtonLeft = new EventTrigger.Entry();
        ButtonLeft.eventID = EventTriggerType.PointerDown;
        ButtonLeft.callback.AddListener((data) => { EventSubMenuLeft((PointerEventData)data); });
        SubMenuLeftBtn.triggers.Add(ButtonLeft);

        var ButtonCenter = new EventTrigger.Entry();
        ButtonCenter.eventID = EventTriggerType.PointerDown;
        ButtonCenter.callback.AddListener((data) => { EventSubMenuConfirm((PointerEventData)data); });
        SubMenuCenterBtn.triggers.Add(ButtonCenter);

        var ExamineModelTrigger = new EventTrigger.Entry();
        ExamineModelTrigger.eventID = EventTriggerType.PointerDown;
        ExamineModelTrigger.callback.AddListener((data) => { ExamineInteracitonWithMouse((PointerEventData)data); });
    }

    /// <summary>
    /// Returns without touching the model while the inventory is stopped or an item exchange is in
    /// progress. Otherwise the old spin tween is always killed and the pivot's local rotation
    /// zeroed.
    /// </summary>
    void SetModelInspectRotation(bool _examine = false)
    {
        if (StopInventory || exchangingItem)
            return;

        DOTween.Kill(modelOriginRotationTweenID);

        ModelOriginY.localEulerAngles = Vector3.zero;

        // Browsing mode: the model pops from scale 0 to 1 over 0.3 s and its pivot returns to its
        // original position. modelInspectRotation then loops from -30 to 330 every 4.5 s, one full
        // turn. The tween only changes that field.
        if (!_examine)
        {
            DOTween.Kill(modelOriginScaleTweenID);

            DOTween.Kill(modelOriginPositionTweenID);

            ModelOrigin.localScale = Vector3.zero;

            ModelOrigin.DOScale(Vector3.one, 0.3f).SetEase(Ease.OutCubic).SetUpdate(true).SetId(modelOriginScaleTweenID);

            ModelOriginY.localPosition = originalModelOriginPos;

            modelInspectRotation = -30;
            ModelOrigin.transform.eulerAngles = new Vector3(0, modelInspectRotation, 0);

            if (currentInspectModel)
                currentInspectModel.transform.localEulerAngles = currentInspectModel.InitRotation;

            DOTween.To(() => modelInspectRotation, x => modelInspectRotation = x, 330, 4.5f).SetLoops(-1, LoopType.Restart).SetEase(Ease.Linear).SetId(modelOriginRotationTweenID).SetUpdate(true);
        }

        else
        {
            // Examine mode: over 0.65 s the pivot moves and scales to the examine values. The
            // rotation field stays at 0 because the spin tween killed above is not restarted.
            DOTween.Kill(modelOriginPositionTweenID);
            DOTween.Kill(modelOriginScaleTweenID);

            ModelOriginY.DOLocalMove(examineModelOriginPos, 0.65f).SetEase(Ease.OutCubic).SetId(modelOriginPositionTweenID).SetUpdate(true);
            ModelOrigin.DOScale(examineModelOriginScale, 0.65f).SetEase(Ease.OutCubic).SetId(modelOriginScaleTweenID).SetUpdate(true);

            modelInspectRotation = 0;
            ModelOrigin.transform.eulerAngles = new Vector3(0, 0, 0);

            if (currentInspectModel)
                currentInspectModel.transform.localEulerAngles = currentInspectModel.InitRotation;

            ModelOrigin.DOScale(examineModelOriginScale, 0.65f).SetEase(Ease.OutCubic).SetId(modelOriginScaleTweenID).SetUpdate(true);
        }
    }
}
