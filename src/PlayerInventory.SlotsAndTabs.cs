/*
 * Keeps the on-screen inventory grid in step with the player's item list and runs the open and
 * close flow of the inventory, the pickup prompt and the three menu tabs. SortInventory places
 * items into slots and recounts SlotsOccupied, which the pickup prompt later compares with
 * InventorySize to decide whether the inventory is full. ShowInventory, ShowPickupMessage and
 * ChangeTab switch canvases, blur, music lowpass and Scene.InGameMenu together, and fade with
 * DOTween tweens tagged by fixed IDs so that a new fade kills the old one. When closing, cleanup
 * runs only once the fade-out completes, and queued OnInventoryClose handlers then fire once and
 * are cleared.
 */
using MireZo;
using DG.Tweening;
using static MasterManager;
using Rewired;
using System.Collections.Generic;
using TMPro;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.EventSystems;
using UnityEngine.UI;
using static InputManager;
// using static MasterManager.MasterManager;
using static Utils;

public partial class PlayerInventory : MonoBehaviour {
	/// <summary>
	/// Works in three passes: it empties slots whose item is no longer in Scene.Player.Inventory,
	/// places inventory items that have no slot yet, then refreshes and counts every slot. Items
	/// that already have a slot keep it, so the player's arrangement survives a re-sort.
	/// </summary>
	public void SortInventory() {
		if (StopInventory)
			return;

		sortedForFirstTime = true;
		CombineHighlight.color = Color.clear;

		if (!playerSet) {
			InitializeInventory();
			playerSet = true;
		}

		// Recounted from scratch in the last loop below.
		SlotsOccupied = 0;

		// Must run before placement, so that slots freed by removed items are Empty and can be
		// reused in the same call.
		for (int q = 0; q < InventorySlots.Length; q++) {
			if (!Scene.Player.Inventory.Contains(InventorySlots[q].ItemInstance))
				InventorySlots[q].ItemInstance = null;
		}

		bool showQuickSlot = false;
		for (int i = 0; i < Scene.Player.Inventory.Count; i++) {
			if (CheckForItemInstanceInSlot(Scene.Player.Inventory[i]))
				continue;

			bool weapon = Scene.Player.Inventory[i] is WeaponInstance;

			ConsumableItemInstance consumable = Scene.Player.Inventory[i] as ConsumableItemInstance;
			// Only usable, non-ammo consumables without the "Ignore Quickslot" tag count as
			// quick-slot items; together with weapons, they take the first empty slot of any kind.
			bool consumableRest = consumable != null && !consumable.ConsumableData.Ammo && consumable.ConsumableData.CanBeUsed && !consumable.ConsumableData.ContainsSpecialTag("Ignore Quickslot");

			InventorySlot slot = GetFirstAvailableSlot(weapon || consumableRest);
			slot.ItemInstance = Scene.Player.Inventory[i];

			// Overwritten for every placed item, so only the slot filled last decides whether the
			// quick-slot bar is shown at the end.
			showQuickSlot = slot.ShowQuickSlot;
		}

		for (int i = 0; i < InventorySlots.Length; i++) {
			InventorySlots[i].Selected = false;

			InventorySlots[i].RefreshInventorySlot(0);

			// Slots with InventorySizeNeeded below 1 are always shown; others appear once
			// InventorySize reaches their threshold. For example, a slot needing 10 stays as it is
			// at size 8 and is shown at size 10. Slots are only ever activated here, never hidden.
			if (InventorySlots[i].InventorySizeNeeded < 1 || (InventorySlots[i].InventorySizeNeeded > 0 && Scene.Player.InventorySize >= InventorySlots[i].InventorySizeNeeded)) {
				if (!InventorySlots[i].gameObject.activeSelf)
					InventorySlots[i].gameObject.SetActive(true);
			}

			// Sizes 9 and 10 use InventoryRootPosition[0], sizes above 10 use [1], and 8 or less
			// leaves the grid where it is. This does not depend on i, so every pass sets the same
			// value.
			if (Scene.Player.InventorySize > 8 && Scene.Player.InventorySize <= 10)
				InventoryRoot.anchoredPosition = InventoryRoot.anchoredPosition.WithY(InventoryRootPosition[0]);
			else if (Scene.Player.InventorySize > 10)
				InventoryRoot.anchoredPosition = InventoryRoot.anchoredPosition.WithY(InventoryRootPosition[1]);

			if (!InventorySlots[i].Empty)
				SlotsOccupied++;
		}

		UpdateSelector();
		SetEquippedWeaponSlot(Scene.Player.EquippedWeapon, true);

		if (showQuickSlot) {
			// Shows the quick-slot bar when the last placed item landed in a quick-slot position,
			// then starts its fade.
			ShowQuickSlot(-1, false, false);
			FadeQuickSlot(2.0f, false);
		}
	}

	/// <summary>
	/// Linear search by reference over all slots, including those beyond the current InventorySize.
	/// </summary>
	private bool CheckForItemInstanceInSlot(ItemInstance _itemInstance) {
		for (int i = 0; i < InventorySlots.Length; i++) {
			if (InventorySlots[i].ItemInstance == _itemInstance)
				return true;
		}

		return false;
	}

	/// <summary>
	/// Searches only the first InventorySize slots, so slots beyond the current capacity are never
	/// filled. Quick-slot items take the first empty slot. Other items first try empty slots that
	/// are not quick slots, then fall back to any empty slot. Returns null when no slot in range is
	/// empty.
	/// </summary>
	public InventorySlot GetFirstAvailableSlot(bool _quickslot) {
		if (_quickslot) {
			for (int i = 0; i < Scene.Player.InventorySize; i++) {
				if (InventorySlots[i].Empty)
					return InventorySlots[i];
			}
		} else {
			for (int i = 0; i < Scene.Player.InventorySize; i++) {
				if (InventorySlots[i].Empty && !InventorySlots[i].ShowQuickSlot)
					return InventorySlots[i];
			}

			for (int i = 0; i < Scene.Player.InventorySize; i++) {
				if (InventorySlots[i].Empty)
					return InventorySlots[i];
			}
		}

		return null;
	}

	/// <summary>
	/// Maps a slot object back to its array index and delegates; a slot not in InventorySlots is
	/// ignored.
	/// </summary>
	private void SelectInventorySlot(InventorySlot _slot) {
		if (StopInventory)
			return;

		for (int i = 0; i < InventorySlots.Length; i++) {
			if (InventorySlots[i] == _slot) {
				SelectInventorySlot(i);
				break;
			}
		}
	}

	public void SelectInventorySlot(int _index) {
		if (StopInventory)
			return;

		// Clamps the index into 0..InventorySize-1; for example, 12 with size 10 becomes 9. An
		// index past the visible grid therefore cannot select a slot beyond it.
		if (_index < 0)
			_index = 0;
		if (_index > Scene.Player.InventorySize - 1)
			_index = Scene.Player.InventorySize - 1;

		// Clamping happens before this guard, but nothing changes while the submenu or the examine
		// view is open.
		if (usingSubMenu || examining)
			return;

		selectedInventorySlot.Selected = false;

		// The cursor sound plays only when the index actually changes, so re-selecting the current
		// slot is silent.
		if (_index != itemIndex)
			CursorMoveSnd.PlayIgnoringPause();

		itemIndex = _index;
		InventorySlots[itemIndex].Selected = true;
		selectedInventorySlot = InventorySlots[itemIndex];

		UpdateSelector();
		UpdateInspectModel();
	}

	public void ShowConfirmationMessage(bool _show) {
		if (StopInventory)
			return;
	}

	/// <summary>
	/// _pickableObject must be non-null when _show is true, since its ItemData is read; the closing
	/// branch does not touch it.
	/// </summary>
	public void ShowPickupMessage(bool _show, PickableObject _pickableObject = null, bool _openInventoryAfterPickup = false) {
		if (StopInventory)
			return;

		for (int i = 0; i < ModelInspectLights.Length; i++)
			ModelInspectLights[i].enabled = _show;

		if (_show) {
			// Pending handlers from earlier menus are dropped, so they do not fire when this
			// prompt closes.
			OnInventoryClose = null;

			Scene.Player.ShowHiddenHUDInventory(true);

			OnPickupClose = null;
			pickupActiveDelayTimer = 0.25f;

			PickupCanvas.enabled = true;
			Scene.Player.GameplayHUD.enabled = !Scene.Player.HudHidden;

			PickupSnd.PlayIgnoringPause();

			Scene.Player.ShowStatus = false;

			MasterManager.InputManager.ShowInfoButtons(new InfoButton("UI_Confirm", PlayerAction.Menu_Confirm_A),
				new InfoButton("UI_Back", PlayerAction.Menu_Back_B));
			pickupTaken = false;
			waitForNextFrame = true;

			// fullConsumable stays true only for a consumable when every slot is taken and no
			// stack with the same item data is below MaxQuantity. For example, with all slots full
			// and a matching stack at 3 of 5, it becomes false and the item can still be taken.
			bool fullConsumable = true;
			ConsumableObject consumableData = _pickableObject.ItemData as ConsumableObject;
			bool isConsumableItem = consumableData;
			if (isConsumableItem) {
				if (SlotsOccupied == Scene.Player.InventorySize) {
					for (int i = 0; i < Scene.Player.Inventory.Count; i++) {
						ConsumableItemInstance inventoryItem = Scene.Player.Inventory[i] as ConsumableItemInstance;
						if (inventoryItem != null && inventoryItem.ItemData == consumableData && inventoryItem.Quantity < inventoryItem.ConsumableData.MaxQuantity) {
							fullConsumable = false;
							break;
						}
					}
				} else {
					fullConsumable = false;
				}
			} else {
				fullConsumable = false;
			}

			bool inventoryExpansion = _pickableObject.ItemData.ContainsSpecialTag("Inventory Expansion");

			fakePickup = _pickableObject.FakePickup;
			bool isCoin = _pickableObject.ItemData.ContainsSpecialTag("Coin");
			bool isFile = _pickableObject.ItemData.ContainsSpecialTag("File");

			// The "inventory is full" message appears only for real pickups that are not files,
			// coins or expansions. That means a non-consumable when SlotsOccupied equals
			// InventorySize, or a consumable whose matching stacks are also full. Every other case
			// gets the yes/no prompt.
			if (((!fakePickup && !isFile && !isCoin && !inventoryExpansion && !isConsumableItem
				&& SlotsOccupied == Scene.Player.InventorySize) 
				|| ((!fakePickup && !isFile && !isCoin && !inventoryExpansion)
					&& isConsumableItem && fullConsumable))) {
				PickupYesOption.enabled = false;
				PickupNoOption.enabled = false;
				PickupCursorImage.enabled = false;
				PickupText.text = MasterManager.LocalizationManager.GetString("UI_InventoryIsFull");
				pickupObjectCanBeTaken = false;
			} else {
				PickupYesOption.enabled = true;
				PickupNoOption.enabled = true;
				PickupCursorImage.enabled = true;
				PickupText.text = MasterManager.LocalizationManager.GetString("Interaction_TakeThis");
				pickupObjectCanBeTaken = true;
			}

			pickableObject = _pickableObject;

			// Tween 115 is killed before it restarts, so repeated opens do not stack cursor
			// tweens. The cursor then pulses between full and half alpha with no end, and
			// SetUpdate(true) keeps it running on unscaled time.
			DOTween.Kill((115), false);
			PickupCursorImage.color = Color.white;
			PickupCursorImage.DOColor(new Color(1.0f, 1.0f, 1.0f, 0.5f), 0.65f).SetLoops(-1, LoopType.Yoyo).SetEase(Ease.OutCubic).SetId(115).SetUpdate(true);

			// Each open starts with Yes highlighted.
			pickupYesSelected = true;
			PickupCursor.transform.position = PickupYesOption.transform.position;
			PickupYesOption.color = pickupSelectedOptionColor;
			PickupNoOption.color = pickupNotSelectedOptionColor;

			DOTween.Kill((129), false);
			PickupGroupAlpha.alpha = 0.0f;
			ShowPickup = true;
			PickupGroupAlpha.interactable = true;
			PickupGroupAlpha.blocksRaycasts = true;

			Scene.InGameMenu = true;

			if (Scene.Player.GameCamera.FirstPerson)
				Scene.Player.GameCamera.SetFirstPerson(false, false);

			// The pickup prompt uses MenuID 2; ShowInventory uses 1.
			Scene.MenuID = 2;

			ModelInspectCanvas.enabled = true;
			Scene.Player.GameCamera.ToggleBlurFX(true);

			// The fade-in starts from 0 because the group alpha was just reset, and it runs on
			// unscaled time like the cursor tween.
			DOTween.To(() => pickupGroupAlpha, (x) => pickupGroupAlpha = x, 1.0f, 0.25f).SetEase(Ease.OutCirc).SetUpdate(true).SetId(129);

			UpdateInspectModel(false, true);

			openMenuAfterPickup = _openInventoryAfterPickup;
		} else {
			Scene.Player.ShowHiddenHUDInventory(false);

			PickupCanvas.enabled = false;
			PickupGroupAlpha.interactable = false;
			PickupGroupAlpha.blocksRaycasts = false;
			MasterManager.InputManager.ResetInputs();
			MasterManager.InputManager.HideInfoButtons();
			ShowPickup = false;

			// During a cutscene, the status display and the in-game-menu flag are left as they
			// are.
			if (!Scene.Player.Cutscene) {
				Scene.Player.ShowStatus = true;
				Scene.InGameMenu = false;
			}

			ModelInspectCanvas.enabled = false;

			// While exchanging an item, the usual close event is not queued, so
			// InventoryCloseLaunchEvent does not follow this prompt.
			if (!exchangingItem)
				OnPickupClose += () => InventoryCloseLaunchEvent(false);

			DOTween.Kill((129), false);
			// OnPickupClose fires only when the 0.25 s fade-out completes. Killing tween 129
			// without completing it means that reopening before then cancels the pending handlers.
			DOTween.To(() => pickupGroupAlpha, (x) => pickupGroupAlpha = x, 0.0f, 0.25f).SetEase(Ease.OutCirc).SetUpdate(true).SetId(129).OnComplete(() => { OnPickupClose?.Invoke(); });
			Scene.Player.GameCamera.ToggleBlurFX(false);
		}

		Scene.BGMLowpass = _show;
		InventoryModelCanvasGroup.alpha = _show ? 1.0f : 0.0f;
	}

	/// <summary>
	/// During puzzle item selection, the Move button hint is left out.
	/// </summary>
	private void ShowInventoryInfoButtons() {
		if (!selectingPuzzleItem)
			MasterManager.InputManager.ShowInfoButtons(new InfoButton("UI_Move", PlayerAction.Menu_MoveItem),
				new InfoButton("UI_Confirm", PlayerAction.Menu_Confirm_A),
				new InfoButton("UI_Back", PlayerAction.Menu_Back_B));
		else
			ShowInventoryInfoButtonsNoMove();
	}

	private void ShowInventoryInfoButtonsNoMove() {
		MasterManager.InputManager.ShowInfoButtons(new InfoButton("UI_Confirm", PlayerAction.Menu_Confirm_A),
			new InfoButton("UI_Back", PlayerAction.Menu_Back_B));
	}

	/// <summary>
	/// When opening, _resetValue clears an active puzzle-selection mode. When closing,
	/// _ignoreEvents skips InventoryClose after the fade.
	/// </summary>
	public void ShowInventory(bool _show, bool _playSfx = true, bool _resetValue = true, bool _ignoreEvents = false) {
		if (StopInventory)
			return;
		if (examiningAnimation)
			return;

		for (int i = 0; i < ModelInspectLights.Length; i++)
			ModelInspectLights[i].enabled = _show;

		PerksShowed.alpha = _show && !selectingPuzzleItem ? 1.0f : 0.0f;
		PerksHidden.alpha = 0.0f;

		if (_show) {
			Scene.Player.ShowHiddenHUDInventory(true);

			StopInventory = false;

			// Restores the info panel layout and slot overlays that puzzle selection changed;
			// InventoryClose repeats the same reset.
			if (_resetValue && selectingPuzzleItem) {
				selectingPuzzleItem = false;
				exchangingItem = false;

				infoBackRectTrf.anchorMax = new Vector2(0.5f, 0.5f);
				infoBackRectTrf.anchorMin = new Vector2(0.5f, 0.5f);
				Vector2 infoPos = infoBackRectTrf.anchoredPosition;
				infoPos.x = 0.0f;
				infoPos.y = -564.0f;
				infoBackRectTrf.anchoredPosition = infoPos;

				specialInventorySupport.color = new Color(1.0f, 1.0f, 1.0f, 0.8f);
				InfoBack.overrideSprite = null;

				for (int i = 0; i < InventorySlots.Length; i++)
					InventorySlots[i].BlackOverlay.enabled = false;
			}

			// In puzzle selection, empty slots and slots whose item data is not in
			// LastRetrieveObjects get the black overlay. If that list is null, no filled slot is
			// darkened. For example, with LastRetrieveObjects holding only one item, only that
			// item's slot stays uncovered.
			if (selectingPuzzleItem) {
				for (int i = 0; i < InventorySlots.Length; i++) {
					if (InventorySlots[i].Empty) {
						InventorySlots[i].BlackOverlay.enabled = true;
					} else {
						bool black = false;

						if (Scene.Player.LastRetrieveObjects != null) {
							foreach (ItemObject o in Scene.Player.LastRetrieveObjects) {
								if (o == InventorySlots[i].ItemInstance.ItemData) {
									black = true;
									break;
								}
							}
						} else {
							black = true;
						}

						InventorySlots[i].BlackOverlay.enabled = !black;
					}
				}
			} else {
				Scene.Player.FadeInStatus(true);
			}

			Scene.Player.SetInventoryCooldown(0.0f);

			// Opening always returns to tab 0, which ChangeTab treats as the item grid.
			inventoryTab = 0;
			ShowInventoryInfoButtons();

			if (!selectingPuzzleItem)
				ShowQuickSlot(-1, true, false);

			forceUpdateModel = true;

			if (_playSfx)
				InventoryOpenSnd.PlayIgnoringPause();

			waitForNextFrame = true;

			// Skipped on the first open; both branches below then select slot 0 whatever the
			// occupancy.
			if (!firstTime)
				selectedInventorySlot.Selected = false;

			if (SlotsOccupied < 1) {
				itemIndex = 0;
				InventorySlots[0].Selected = true;
				selectedInventorySlot = InventorySlots[0];

				if (firstTime)
					firstTime = false;
			} else {
				itemIndex = 0;
				InventorySlots[0].Selected = true;
				selectedInventorySlot = InventorySlots[0];

				if (firstTime)
					firstTime = false;
			}

			SetEquippedWeaponSlot(Scene.Player.EquippedWeapon, true);
			UpdateSelector();
			DOTween.Kill(120, false);
			CanvasGroupFade.alpha = 0.0f;

			CanvasGroupFade.interactable = true;
			CanvasGroupFade.blocksRaycasts = true;

			inventoryCanvas.enabled = true;
			Show = true;

			Scene.InGameMenu = true;

			if (Scene.Player.GameCamera.FirstPerson)
				Scene.Player.GameCamera.SetFirstPerson(false, false);

			Scene.MenuID = 1;
			// When a puzzle item is being chosen outside an exchange, the model inspect canvas and
			// the blur stay off.
			bool showModel = selectingPuzzleItem && !exchangingItem;
			ModelInspectCanvas.enabled = !showModel;
			Scene.Player.GameCamera.ToggleBlurFX(!showModel);
			StaticInventoryCanvas.enabled = !selectingPuzzleItem;

			// Tween 120 was killed just above, so this fade-in replaces any close fade still
			// running.
			DOTween.To(() => canvasAlpha, (x) => canvasAlpha = x, 1.0f, 0.25f).SetEase(Ease.OutCirc).SetUpdate(true).SetId(120);
			UpdateInspectModel(itemIndex == -1, false);
		} else {
			Scene.Player.ShowHiddenHUDInventory(false);
			externalCombiningInstance = null;

			// An exchange closes the pickup prompt together with the inventory.
			if(exchangingItem) {
				ShowPickupMessage(false);
				exchangingItem = false;
			}

			ExchangeSelector.enabled = false;

			Scene.Player.ShowStatus = true;

			InventoryModelCanvasGroup.alpha = 0.0f;
			FadeQuickSlot(0.0f, false);
			CanvasGroupFade.interactable = false;
			CanvasGroupFade.blocksRaycasts = false;
			Scene.Player.SetInventoryCooldown(0.3f);

			if (_playSfx)
				BackSnd.PlayIgnoringPause();

			// Resets the submenu, combine, move and examine modes, so the next open starts from
			// plain browsing.
			ShowSubMenu(false);
			StopCombining(false);
			StopMoving();
			ToggleExamining(false);

			if (weaponEquipped)
				Scene.Player.SwitchWeaponSound.Play(7777222, Scene.Player.ThisTransform.position);

			Show = false;
			ModelInspectCanvas.enabled = false;

			DOTween.Kill(120, false);
			// InventoryClose runs only after the fade completes; reopening within 0.25 s kills
			// tween 120 and skips it.
			DOTween.To(() => canvasAlpha, (x) => canvasAlpha = x, 0.0f, 0.25f).SetEase(Ease.OutCirc).SetUpdate(true).SetId(120).OnComplete(() => InventoryClose(_ignoreEvents));
			Scene.Player.GameCamera.ToggleBlurFX(false);
			MasterManager.InputManager.HideInfoButtons();
		}

		// Puzzle selection keeps the music unfiltered.
		if (!selectingPuzzleItem)
			Scene.BGMLowpass = _show;
		else
			Scene.BGMLowpass = false;

		InventoryModelCanvasGroup.alpha = _show ? 1.0f : 0.0f;
	}

	/// <summary>
	/// Tabs change only during plain browsing. While close handlers are queued, switching is
	/// blocked unless a weapon was equipped or an item discarded.
	/// </summary>
	public void SelectTab(bool _right) {
		if (!selectingPuzzleItem && !selectingPuzzleItemCamera && !selectingPuzzleItemUsed && !usingSubMenu && !examining && !combining && !movingItem) {
			if ((OnInventoryClose == null) || weaponEquipped || discarding)
				ChangeTab(_right);
		}
	}

	private void ChangeTab(bool _right) {
		if (StopInventory)
			return;

		if (_right) {
			inventoryTab++;
		} else {
			inventoryTab--;
		}

		// Wraps over three tabs, 0 items, 1 files and 2 map; for example, right from 2 gives 0 and
		// left from 0 gives 2.
		if (inventoryTab > 2)
			inventoryTab = 0;
		if (inventoryTab < 0)
			inventoryTab = 2;

		if (inventoryTab == 0) {
			if (showingFiles)
				ShowFiles(false, false, false, true);
			if (showingMap)
				ShowMap(false, false, false);

			ShowInventory(true, false, true, true);
		}

		if (inventoryTab == 1) {
			// Passing _ignoreEvents as true keeps InventoryClose from running, so queued close
			// handlers stay queued across tab switches.
			if (Show)
				ShowInventory(false, false, true, true);
			if (showingMap)
				ShowMap(false, false, false);

			ShowFiles(true, false, true, true);
		}

		if (inventoryTab == 2) {
			if (Show)
				ShowInventory(false, false, true, true);
			if (showingFiles)
				ShowFiles(false, false, false, true);

			ShowMap(true, false, true);
		}

		PageSnd.PlayIgnoringPause(Vector3.zero);
	}

	/// <summary>
	/// Handlers fire once and are then cleared. weaponEquipped and discarding are reset, so
	/// SelectTab's exception no longer applies.
	/// </summary>
	private void InventoryCloseLaunchEvent(bool _ignore) {
		if (_ignore)
			return;

		OnInventoryClose?.Invoke();
		OnInventoryClose = null;
		weaponEquipped = false;
		discarding = false;
	}

	private void InventoryClose(bool _ignore) {
		if (_ignore)
			return;

		// Left set while a chosen puzzle item is in use.
		if (!selectingPuzzleItemUsed)
			Scene.InGameMenu = false;

		for (int i = 0; i < InventorySlots.Length; i++)
			InventorySlots[i].BlackOverlay.enabled = false;

		// _ignore is already false at this point, so queued handlers always run here.
		InventoryCloseLaunchEvent(_ignore);

		// The camera is restored only after the close handlers have run.
		if (selectingPuzzleItemCamera && !selectingPuzzleItemUsed) {
			selectingPuzzleItemCamera = false;
			InventoryPuzzleExitCamera();
		}

		if (selectingPuzzleItem) {
			selectingPuzzleItem = false;
			exchangingItem = false;
			infoBackRectTrf.anchorMax = new Vector2(0.5f, 0.5f);
			infoBackRectTrf.anchorMin = new Vector2(0.5f, 0.5f);
			Vector2 infoPos = infoBackRectTrf.anchoredPosition;
			infoPos.x = 0.0f;
			infoPos.y = -564.0f;
			infoBackRectTrf.anchoredPosition = infoPos;

			specialInventorySupport.color = new Color(1.0f, 1.0f, 1.0f, 0.8f);
			InfoBack.overrideSprite = null;

			for (int i = 0; i < InventorySlots.Length; i++)
				InventorySlots[i].BlackOverlay.enabled = false;
		}
	}

	/// <summary>
	/// When _onInventoryClose is true, the camera restore is put ahead of the handlers already
	/// queued. Those handlers then run after following, culling mask and status have been reset.
	/// </summary>
	private void InventoryPuzzleExitCamera(bool _onInventoryClose) {
		if (_onInventoryClose) {
			OnInventoryCloseEvent inventoryCloseEvents = OnInventoryClose;

			OnInventoryClose = null;
			OnInventoryClose += () => Scene.Player.GameCamera.FollowTarget = true;
			OnInventoryClose += () => Scene.Player.GameCamera.CameraComponent.cullingMask = (int)Scene.Player.GameCamera.GameplayLayerMask;
			OnInventoryClose += () => Scene.Player.ShowStatus = true;
			OnInventoryClose += inventoryCloseEvents;
			Scene.InGameMenu = false;
		} else {
			Scene.Player.GameCamera.FollowTarget = true;
			Scene.Player.GameCamera.CameraComponent.cullingMask = (int)Scene.Player.GameCamera.GameplayLayerMask;
			Scene.Player.ShowStatus = true;
			Scene.InGameMenu = false;
		}
	}

	private void InventoryPuzzleExitCamera() {
		Scene.Player.GameCamera.FollowTarget = true;
		Scene.Player.GameCamera.CameraComponent.cullingMask = (int)Scene.Player.GameCamera.GameplayLayerMask;
		Scene.Player.ShowStatus = true;
		selectingPuzzleItemUsed = false;
		selectingPuzzleItemCamera = false;
		Scene.Player.UsingCameraAnchor = false;
		Scene.InGameMenu = false;
	}

	/// <summary>
	/// Handles the left button only. It opens or closes the submenu on the clicked slot; during
	/// combining or moving, it takes the slot as the target and finishes that action.
	/// </summary>
	public void ToogleSubMenu(PointerEventData _data, int _index) {
		if (StopInventory)
			return;
		if (examining)
			return;

		if (_data.button == PointerEventData.InputButton.Left) {
			if (!combining && !movingItem) {
				if (!usingSubMenu) {
					SelectInventorySlot(_index);
					ShowSubMenu(true);
				} else {
					ShowSubMenu(false);
					SelectInventorySlot(_index);
					BackSnd.PlayIgnoringPause();
				}
			} else {
				if (combining) {
					SelectInventorySlot(_index);
					CombineItems();
				}

				if (movingItem) {
					SelectInventorySlot(_index);
					MoveItem();
				}
			}
		}
	}

	/// <summary>
	/// _combine picks submenu option 2; otherwise option 1 is used and the exchange object is
	/// picked up. On combine, the contained object is reparented to the player, and the exchange
	/// object is removed from DiscartedItems and deactivated.
	/// </summary>
	private void ConfirmExternalCombination(bool _combine) {
		StopInventory = false;
		SubMenuConfirm(_combine ? 2 : 1);
		ExchangeSelector.enabled = false;

		if (!_combine) {
			PickupItem(Scene.Player.LastExchangeObject);
		} else {
			UIIndicators.ResetButtonIndicator();
			if (Scene.Player.LastExchangeObject.ItemContained != null)
				Scene.Player.LastExchangeObject.ItemContained.transform.parent = Scene.Player.ThisTransform;

			if (Scene.DiscartedItems.Contains(Scene.Player.LastExchangeObject))
				Scene.DiscartedItems.Remove(Scene.Player.LastExchangeObject);

			Scene.Player.LastExchangeObject.gameObject.SetActive(false);
		}

		// Input is blocked during the 0.5 s unscaled tween. When it completes, input is unblocked
		// and the inventory is closed with its events.
		StopInventory = true;
		stopInventoryTime = 0.0f;
		DOTween.Kill(stopInventoryTimeTweenID, false);
		DOTween.To(() => stopInventoryTime, (x) => stopInventoryTime = x, 1.0f, 0.5f).SetEase(Ease.OutCirc).SetUpdate(true).SetId(stopInventoryTimeTweenID).OnComplete(() => {
			StopInventory = false;
			ShowInventory(false, true, true, false);
		});
	}
}
