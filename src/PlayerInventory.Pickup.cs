/*
 * Drives the pickup prompt and the special inventory modes opened from it, and prepares the
 * inventory UI when the object wakes. Awake starts looping colour tweens on unscaled time, tagging
 * several with fixed ids such as 115, which MovePickupCursor kills and restarts. It also fills the
 * equipped perk widgets from save data and pre-creates the map markers. ConfirmPickupCursor reads
 * flags such as pickupObjectCanBeTaken, exchangingItem and fakePickup to choose how an item is
 * taken: through an exchange, without a slot, into a slot, or as a fake pickup. The
 * ShowInventoryFor methods set selectingPuzzleItem and exchangingItem before opening the
 * inventory, and UpdateInspectModel reads those flags to choose the info text and the 3D model.
 */
using DG.Tweening;
using System.Collections.Generic;
using MireZo;
using TMPro;
using UnityEngine;
using UnityEngine.UI;
using System;

public partial class PlayerInventory : MonoBehaviour
{
	/// <summary>
	/// Runs once when the component wakes. Every looping tween uses SetUpdate(true), so the
	/// selectors, cursor and fear glow keep pulsing on unscaled time while the game is paused; -1
	/// loops with Yoyo fade back and forth forever.
	/// </summary>
	private void Awake()
	{
		this.PerksHidden.alpha = 0;
		this.PerksShowed.alpha = 0;
		this.dissolveMaterialPropertyBlock = new MaterialPropertyBlock();
		this.infoBackRectTrf = this.InfoBack.GetComponent<RectTransform>();
		this.InitializeInventory();
		this.InitializeFiles();
		this.pickupNotSelectedOptionColor = this.PickupNoOption.color;
		this.pickupSelectedOptionColor = this.PickupYesOption.color;
		this.playerSet = true;
		this.SetModelInspectRotation(false);
		this.Selector.color = this.selectorStartColor;
		this.Selector.DOColor(this.selectorEndColor, 0.65f).SetLoops(-1, LoopType.Yoyo).SetEase(Ease.OutCubic).SetUpdate(true).SetId(119);
		this.MapRoomSelectionImg.color = new Color(1f, 1f, 1f, 0.2f);
		this.MapRoomSelectionImg.DOColor(new Color(1f, 1f, 1f, 1f), 0.65f).SetLoops(-1, LoopType.Yoyo).SetEase(Ease.OutCubic).SetUpdate(true);
		this.CombineSelector.color = this.selectorStartColor;
		this.CombineSelector.DOColor(this.selectorEndColor, 0.65f).SetLoops(-1, LoopType.Yoyo).SetEase(Ease.OutCubic).SetUpdate(true).SetId(148);
		// Id 115 lets MovePickupCursor kill this pulse and restart it from full white each time
		// the cursor moves.
		this.PickupCursorImage.DOColor(new Color(1f, 1f, 1f, 0.3f), 0.65f).SetLoops(-1, LoopType.Yoyo).SetEase(Ease.OutCubic).SetUpdate(true).SetId(115);
		this.FearGlow.DOColor(this.fearGlowColor, 0.5f).SetLoops(-1, LoopType.Yoyo).SetEase(Ease.InCubic).SetUpdate(true).SetId(118);
		// SlotsOccupied is reset only when no first sort has happened yet, so a value set by
		// earlier sorting survives.
		if (!this.sortedForFirstTime)
		{
			this.SlotsOccupied = 0;
		}
		this.EquippedPerk1.gameObject.SetActive(false);
		this.EquippedPerk2.gameObject.SetActive(false);
		this.EquippedPerk3.gameObject.SetActive(false);
		this.EquippedPerk1Hidden.SetActive(false);
		this.EquippedPerk2Hidden.SetActive(false);
		this.EquippedPerk3Hidden.SetActive(false);
		// The list compacts the saved perks, skipping ids the database resolves to null. For
		// example, if perk 1 resolves to null and perk 2 is set, perk 2 appears in the first
		// widget and the third widget stays hidden.
		List<PerkObject> list = new List<PerkObject>();
		if (MasterManager.Database.GetPerkObjectFromID(MasterManager.SaveGameManager.CurrentData.GameData.EquippedPerk1) != null)
		{
			list.Add(MasterManager.Database.GetPerkObjectFromID(MasterManager.SaveGameManager.CurrentData.GameData.EquippedPerk1));
		}
		if (MasterManager.Database.GetPerkObjectFromID(MasterManager.SaveGameManager.CurrentData.GameData.EquippedPerk2) != null)
		{
			list.Add(MasterManager.Database.GetPerkObjectFromID(MasterManager.SaveGameManager.CurrentData.GameData.EquippedPerk2));
		}
		if (MasterManager.Database.GetPerkObjectFromID(MasterManager.SaveGameManager.CurrentData.GameData.EquippedPerk3) != null)
		{
			list.Add(MasterManager.Database.GetPerkObjectFromID(MasterManager.SaveGameManager.CurrentData.GameData.EquippedPerk3));
		}
		// The list holds at most three perks, so the index selects the widget. UpdateItem must run
		// before the small copies read its Icon, Tier and Name.
		for (int i = 0; i < list.Count; i++)
		{
			if (i == 0)
			{
				this.EquippedPerk1.gameObject.SetActive(true);
				this.EquippedPerk1Hidden.gameObject.SetActive(true);
				this.EquippedPerk1.PerkObject = list[i];
				this.EquippedPerk1.UpdateItem();
				this.EquippedPerk1SIcon.overrideSprite = this.EquippedPerk1.Icon.overrideSprite;
				this.EquippedPerk1STier.overrideSprite = this.EquippedPerk1.Tier.overrideSprite;
				this.EquippedPerk1SText.text = this.EquippedPerk1.Name.text;
			}
			else if (i == 1)
			{
				this.EquippedPerk2.gameObject.SetActive(true);
				this.EquippedPerk2Hidden.gameObject.SetActive(true);
				this.EquippedPerk2.PerkObject = list[i];
				this.EquippedPerk2.UpdateItem();
				this.EquippedPerk2SIcon.overrideSprite = this.EquippedPerk2.Icon.overrideSprite;
				this.EquippedPerk2STier.overrideSprite = this.EquippedPerk2.Tier.overrideSprite;
				this.EquippedPerk2SText.text = this.EquippedPerk2.Name.text;
			}
			else if (i == 2)
			{
				this.EquippedPerk3.gameObject.SetActive(true);
				this.EquippedPerk3Hidden.gameObject.SetActive(true);
				this.EquippedPerk3.PerkObject = list[i];
				this.EquippedPerk3.UpdateItem();
				this.EquippedPerk3SIcon.overrideSprite = this.EquippedPerk3.Icon.overrideSprite;
				this.EquippedPerk3STier.overrideSprite = this.EquippedPerk3.Tier.overrideSprite;
				this.EquippedPerk3SText.text = this.EquippedPerk3.Name.text;
			}
		}
		// Ten puzzle markers and ten pickup markers are created up front under MapItemsRoot. Each
		// pickup marker is moved to the last sibling position, so in Unity UI it draws above the
		// puzzle markers.
		for (int j = 0; j < 10; j++)
		{
			MapItem component = UnityEngine.Object.Instantiate<GameObject>(this.MapPuzzleTemplate.gameObject, this.MapItemsRoot).GetComponent<MapItem>();
			this.MapPuzzleComponents.Add(component);
		}
		for (int j = 0; j < 10; j++)
		{
			GameObject gameObject = UnityEngine.Object.Instantiate<GameObject>(this.MapPickupTemplate.gameObject, this.MapItemsRoot);
			MapItem component = gameObject.GetComponent<MapItem>();
			this.MapPickupItems.Add(component);
			gameObject.transform.SetAsLastSibling();
		}
	}

	public void MoveConfirmationCursor(bool _yes)
	{
	}

	/// <summary>
	/// Choosing yes plays the confirm sound, exits to the main menu and hides the message. Choosing
	/// no plays the back sound, hides the message and gives cursor movement back to the input
	/// manager.
	/// </summary>
	public void ConfirmConfirmationCursor(bool _yes)
	{
		if (this.StopInventory)
		{
			return;
		}
		if (_yes)
		{
			this.ConfirmSnd.PlayIgnoringPause(4, Vector3.zero);
			this.OnExitMenu();
			this.ShowConfirmationMessage(false);
			return;
		}
		this.BackSnd.PlayIgnoringPause(4, Vector3.zero);
		this.ShowConfirmationMessage(false);
		MasterManager.InputManager.CanMoveCursor = true;
	}

	public void OnExitMenu()
	{
		MasterManager.Menu.ExitToMainMenu();
	}

	/// <summary>
	/// The move is ignored while the inventory is stopped, while the short activation delay is
	/// still running, when the yes option is disabled, or when the cursor already sits on the
	/// requested option. This also keeps the move sound from replaying.
	/// </summary>
	public void MovePickupCursor(bool _yes)
	{
		if (this.StopInventory || _yes == this.pickupYesSelected || this.pickupActiveDelayTimer > 0f || !this.PickupYesOption.enabled)
		{
			return;
		}
		this.CursorMoveSnd.PlayIgnoringPause(4, Vector3.zero);
		if (_yes)
		{
			DOTween.Kill(115);
			this.PickupCursorImage.color = Color.white;
			this.PickupCursorImage.DOColor(new Color(1f, 1f, 1f, 0.5f), 0.65f).SetLoops(-1, LoopType.Yoyo).SetEase(Ease.OutCubic).SetUpdate(true).SetId(115);
			this.pickupYesSelected = true;
			this.PickupCursor.transform.position = this.PickupYesOption.transform.position;
			this.PickupYesOption.color = this.pickupSelectedOptionColor;
			this.PickupNoOption.color = this.pickupNotSelectedOptionColor;
			return;
		}
		DOTween.Kill(115);
		this.PickupCursorImage.color = Color.white;
		this.PickupCursorImage.DOColor(new Color(1f, 1f, 1f, 0.5f), 0.65f).SetLoops(-1, LoopType.Yoyo).SetEase(Ease.OutCubic).SetUpdate(true).SetId(115);
		this.pickupYesSelected = false;
		this.PickupCursor.transform.position = this.PickupNoOption.transform.position;
		this.PickupNoOption.color = this.pickupSelectedOptionColor;
		this.PickupYesOption.color = this.pickupNotSelectedOptionColor;
	}

	/// <summary>
	/// Settles the pickup prompt. Coins, files and inventory expansions are taken without a slot,
	/// ordinary items go through AddItemToInventory, and fake pickups dissolve. Each path then
	/// queues tips, closes the prompt, plays sounds and fires the pickup's callbacks.
	/// </summary>
	public void ConfirmPickupCursor(bool _yes)
	{
		if (this.StopInventory || this.pickupActiveDelayTimer > 0f)
		{
			return;
		}
		// Accepting an item that cannot be taken opens the exchange inventory instead. The
		// exchangingItem check stops the exchange from reopening when yes is confirmed during an
		// exchange.
		if (_yes && !this.pickupObjectCanBeTaken && !this.exchangingItem)
		{
			this.ShowInventoryForItemExchange(this.pickableObject);
			return;
		}
		bool inventoryExpanded = false;
		bool isCoin = this.pickableObject.ItemData.ContainsSpecialTag("Coin");
		bool isFile = this.pickableObject.ItemData.ContainsSpecialTag("File");
		bool isFakePickup = this.fakePickup;
		// Coins and files are always takeable, whatever pickupObjectCanBeTaken held before.
		if (isCoin || isFile)
		{
			this.pickupObjectCanBeTaken = true;
		}
		if (_yes && this.pickupObjectCanBeTaken)
		{
			bool takenWithoutSlot = false;
			// An expansion clears the ExtraSlot marker on the current last slot, adds two slots
			// and clamps the total to 1..12. It re-marks the new last slot only when the size is
			// odd. For example, size 7 clears index 6, becomes 9 and marks index 8. Size 11
			// becomes 13, is clamped to 12 and gets no marker.
			if (!isFakePickup && this.pickableObject.ItemData.ContainsSpecialTag("Inventory Expansion"))
			{
				takenWithoutSlot = true;
				this.InventorySlots[MasterManager.Scene.Player.InventorySize - 1].ExtraSlot.enabled = false;
				MasterManager.Scene.Player.InventorySize += 2;
				MasterManager.Scene.Player.InventorySize = Mathf.Clamp(MasterManager.Scene.Player.InventorySize, 1, 12);
				if (MasterManager.Scene.Player.InventorySize % 2 != 0)
				{
					this.InventorySlots[MasterManager.Scene.Player.InventorySize - 1].ExtraSlot.enabled = true;
				}
				inventoryExpanded = true;
			}
			if (isCoin)
			{
				takenWithoutSlot = true;
			}
			if (isFile)
			{
				takenWithoutSlot = true;
			}
			MasterManager.ItemInstance itemInst;
			// Quantity is passed by ref so the call can write a changed amount back into the
			// pickup. The world object is hidden and the slot flagged as new only when the call
			// returns true.
			if (!takenWithoutSlot && !isFakePickup && MasterManager.Scene.Player.AddItemToInventory(this.pickableObject.ItemData, this.pickableObject.Quantity, out itemInst, ref this.pickableObject.Quantity, this.pickableObject.ExtraInt, false, 0))
			{
				UIIndicators.ResetButtonIndicator();
				// A contained item is moved under the player before its holder is deactivated, so
				// it does not go inactive with its old parent. The new instance then keeps a
				// reference to it.
				if (this.pickableObject.ItemContained != null)
				{
					this.pickableObject.ItemContained.transform.parent = MasterManager.Scene.Player.ThisTransform;
					itemInst.ContainsItem = true;
					itemInst.ItemContained = this.pickableObject.ItemContained;
				}
				if (MasterManager.Scene.DiscartedItems.Contains(this.pickableObject))
				{
					MasterManager.Scene.DiscartedItems.Remove(this.pickableObject);
				}
				this.pickableObject.gameObject.SetActive(false);
				this.GetInventorySlot(itemInst).ShowNewIcon = true;
			}
			if (takenWithoutSlot)
			{
				UIIndicators.ResetButtonIndicator();
				this.pickableObject.gameObject.SetActive(false);
			}
			if (!isFile)
			{
				this.ConfirmSnd.PlayIgnoringPause(4, Vector3.zero);
			}
			// A fake pickup dissolves the inspect model and queues the FakeItem tip for when the
			// prompt closes. It returns before the prompt is closed and before OnPickup runs.
			if (isFakePickup)
			{
				this.DissolveInspectModel();
				this.OnPickupClose += delegate ()
				{
					MasterManager.Tips.ShowTip("FakeItem", false, null);
				};
				return;
			}
		}
		// Declining outside an exchange fires the pickup's OnIgnore callback. Files skip the back
		// sound, just as they skip the confirm sound.
		if (!_yes && !this.exchangingItem)
		{
			this.pickableObject.OnIgnore?.Invoke();
			if (!isFile)
			{
				this.BackSnd.PlayIgnoringPause(4, Vector3.zero);
			}
		}
		// Only ordinary, takeable, real items queue tips. The Melee tip is added only for a melee
		// weapon with durability left, once the "inventory" tip has been shown. The Inventory tip
		// is queued in every such case.
		if (_yes && !this.exchangingItem && !isCoin && !inventoryExpanded && !isFile && this.pickupObjectCanBeTaken && !isFakePickup)
		{
			WeaponObject weaponObject = this.pickableObject.ItemData as WeaponObject;
			if (weaponObject && weaponObject.MeleeWeapon && weaponObject.Durability > 0 && MasterManager.Tips.TipsShown.Contains("inventory"))
			{
				this.OnPickupClose += delegate ()
				{
					MasterManager.Tips.ShowTip("Melee", false, null);
				};
			}
			this.OnPickupClose += delegate ()
			{
				MasterManager.Tips.ShowTip("Inventory", false, null);
			};
		}
		// During an exchange the prompt is left open, so the exchange inventory keeps its context.
		if (!this.exchangingItem)
		{
			this.ShowPickupMessage(false, null, false);
		}
		if (this.openMenuAfterPickup)
		{
			this.openMenuAfterPickup = false;
			this.ShowInventory(true, true, true, false);
		}
		if (inventoryExpanded)
		{
			PoucheSnd.PlayIgnoringPause(Vector3.zero);
			this.ShowNotification(this.NotificationIcons[2], MasterManager.LocalizationManager.GetString("UI_InventoryExpanded", false, false));
		}
		// Coins are credited only after the prompt closes, using the pickup's Quantity.
		if (isCoin && _yes)
		{
			MasterManager.Scene.Player.AddCoins(this.pickableObject.Quantity);
		}
		// The pickup sound plays only for ordinary takeable items. OnPickup fires for every
		// accepted pickup outside an exchange, including coins, files and expansions.
		if (_yes && !this.exchangingItem)
		{
			if (!isCoin)
			{
				if (!inventoryExpanded)
				{
					if (!isFile)
					{
						if (this.pickupObjectCanBeTaken)
						{
							ItemPickupSnd.PlayIgnoringPause(Vector3.zero);
						}
					}
				}
			}
			this.pickableObject.OnPickup?.Invoke();
		}
	}

	/// <summary>
	/// Takes an item directly, without the prompt. It follows the same steps as the normal slot
	/// path in ConfirmPickupCursor. OnPickup is invoked whatever AddItemToInventory returns, and
	/// the instance that call outputs is returned.
	/// </summary>
	public MasterManager.ItemInstance PickupItem(PickableObject _item)
	{
		MasterManager.ItemInstance itemInstance = null;
		if (MasterManager.Scene.Player.AddItemToInventory(_item.ItemData, _item.Quantity, out itemInstance, ref _item.Quantity, _item.ExtraInt, false, 0))
		{
			UIIndicators.ResetButtonIndicator();
			if (_item.ItemContained != null)
			{
				_item.ItemContained.transform.parent = MasterManager.Scene.Player.ThisTransform;
				itemInstance.ContainsItem = true;
				itemInstance.ItemContained = _item.ItemContained;
			}
			if (MasterManager.Scene.DiscartedItems.Contains(_item))
			{
				MasterManager.Scene.DiscartedItems.Remove(_item);
			}
			_item.gameObject.SetActive(false);
			this.GetInventorySlot(itemInstance).ShowNewIcon = true;
		}
		_item.OnPickup?.Invoke();
		return itemInstance;
	}

	/// <summary>
	/// Calls ShowInventory with false first, then stores the retrieve target and its required
	/// objects and enters puzzle selection. It then positions the info panel and, if the retrieve
	/// asks for it, moves the camera to a fixed puzzle view with the puzzle culling mask. The
	/// inventory opens last.
	/// </summary>
	public void ShowInventoryForPuzzle(IRetrieve _retrieve)
	{
		this.ShowInventory(false, false, false, false);
		MasterManager.Scene.Player.LastRetrieveObject = _retrieve;
		MasterManager.Scene.Player.LastRetrieveObjects = _retrieve.RequiredObjects;
		this.selectingPuzzleItem = true;
		this.exchangingItem = false;
		// The panel's y position depends on the inventory size. A size of 8 or less gives -337.3,
		// 9 or 10 gives -559, and 11 or 12 gives -656. For example, size 10 gives -559.
		Vector2 anchoredPosition = this.infoBackRectTrf.anchoredPosition;
		anchoredPosition.x = 1155f;
		anchoredPosition.y = ((MasterManager.Scene.Player.InventorySize > 8) ? -559f : -337.3f);
		if (MasterManager.Scene.Player.InventorySize > 10)
		{
			anchoredPosition.y = -656f;
		}
		this.infoBackRectTrf.anchoredPosition = anchoredPosition;
		this.specialInventorySupport.color = new Color(1f, 1f, 1f, 1f);
		this.InfoBack.overrideSprite = this.InfoBackSpriteSpecial;
		MasterManager.Scene.Player.ShowStatus = false;
		if (_retrieve.InventoryCamera.useCamera)
		{
			this.selectingPuzzleItemCamera = true;
			MasterManager.Scene.Player.GameCamera.FollowTarget = false;
			MasterManager.Scene.Player.GameCamera.CameraComponent.cullingMask = (int)MasterManager.Scene.Player.GameCamera.PuzzleLayerMask;
			MasterManager.Scene.Player.UsingCameraAnchor = true;
			MasterManager.Scene.Player.GameCamera.SetCameraParameters(_retrieve.InventoryCamera);
		}
		this.ShowInventory(true, true, false, false);
	}

	/// <summary>
	/// Like the puzzle variant, but it sets only the required objects. It does not call
	/// ShowInventory with false first and leaves the camera unchanged.
	/// </summary>
	public void ShowInventoryForLockpick(ItemObject[] _requiredObjects)
	{
		MasterManager.Scene.Player.LastRetrieveObjects = _requiredObjects;
		this.selectingPuzzleItem = true;
		this.exchangingItem = false;
		Vector2 anchoredPosition = this.infoBackRectTrf.anchoredPosition;
		anchoredPosition.x = 1155f;
		anchoredPosition.y = ((MasterManager.Scene.Player.InventorySize > 8) ? -559f : -337.3f);
		if (MasterManager.Scene.Player.InventorySize > 10)
		{
			anchoredPosition.y = -656f;
		}
		this.infoBackRectTrf.anchoredPosition = anchoredPosition;
		this.specialInventorySupport.color = new Color(1f, 1f, 1f, 1f);
		this.InfoBack.overrideSprite = this.InfoBackSpriteSpecial;
		MasterManager.Scene.Player.ShowStatus = false;
		this.ShowInventory(true, true, false, false);
	}

	/// <summary>
	/// Wraps the ground item in a standalone ItemInstance (quantity, data, contained item,
	/// ExtraInt) held in externalCombiningInstance. Inventory code can then treat the item like a
	/// slot entry. LastRetrieveObjects is cleared so no puzzle requirement applies.
	/// </summary>
	public void ShowInventoryForItemExchange(PickableObject _pickupItem)
	{
		MasterManager.Scene.Player.LastRetrieveObjects = null;
		MasterManager.Scene.Player.LastExchangeObject = _pickupItem;
		MasterManager.ItemInstance externalCombiningInstance = new MasterManager.ItemInstance
		{
			Quantity = _pickupItem.Quantity,
			ItemData = _pickupItem.ItemData,
			ContainsItem = (_pickupItem.ItemContained != null)
		};
		if (externalCombiningInstance.ContainsItem)
		{
			externalCombiningInstance.ItemContained = _pickupItem.ItemContained;
		}
		externalCombiningInstance.ExtraInt = _pickupItem.ExtraInt;
		this.externalCombiningInstance = externalCombiningInstance;
		this.selectingPuzzleItem = true;
		this.exchangingItem = true;
		this.ExchangeSelector.enabled = true;
		this.exchangingItemSlotIgnore = false;
		Vector2 anchoredPosition = this.infoBackRectTrf.anchoredPosition;
		anchoredPosition.x = 1155f;
		anchoredPosition.y = ((MasterManager.Scene.Player.InventorySize > 8) ? -559f : -337.3f);
		if (MasterManager.Scene.Player.InventorySize > 10)
		{
			anchoredPosition.y = -656f;
		}
		this.infoBackRectTrf.anchoredPosition = anchoredPosition;
		this.specialInventorySupport.color = new Color(1f, 1f, 1f, 1f);
		this.InfoBack.overrideSprite = this.InfoBackSpriteSpecial;
		MasterManager.Scene.Player.ShowStatus = false;
		this.ShowInventory(true, true, false, false);
	}

	/// <summary>
	/// During an exchange the pickup model is always used. The method does nothing while the
	/// inventory is stopped or an item is being moved. An empty slot hides the info panel and
	/// clears prevInventoryInspectModel, so the next item shown resets the model's rotation.
	/// </summary>
	public void UpdateInspectModel(bool _specialItem = false, bool _usePickupModel = false)
	{
		if (this.exchangingItem)
		{
			_usePickupModel = true;
		}
		if (this.StopInventory || this.movingItem)
		{
			return;
		}
		if (this.currentInspectModel != null)
		{
			this.currentInspectModel.Showing = false;
		}
		if (!_specialItem && !_usePickupModel && this.InventorySlots[this.itemIndex].Empty)
		{
			this.InfoBack.enabled = false;
			this.InfoTitle.enabled = false;
			this.InfoDescription.enabled = false;
			this.prevInventoryInspectModel = null;
			return;
		}
		this.InfoBack.enabled = true;
		// This holds when the pickup model is not used or an exchange is running. Text is
		// right-aligned in puzzle or exchange selection and left-aligned otherwise.
		if (!_usePickupModel || (_usePickupModel && this.exchangingItem))
		{
			this.InfoTitle.enabled = true;
			this.InfoDescription.enabled = true;
			if (this.selectingPuzzleItem)
			{
				this.InfoTitle.alignment = TextAlignmentOptions.TopRight;
			}
			else
			{
				this.InfoTitle.alignment = TextAlignmentOptions.TopLeft;
			}
			if (this.selectingPuzzleItem)
			{
				this.InfoDescription.alignment = TextAlignmentOptions.TopRight;
			}
			else
			{
				this.InfoDescription.alignment = TextAlignmentOptions.TopLeft;
			}
			// An index of -1 gives the "EMPTY" title and an empty description. During an exchange
			// with exchangingItemSlotIgnore set, the pickup's keys are used instead of the slot's.
			this.InfoTitleLocalizedText.StringKey = ((this.itemIndex == -1) ? "EMPTY" : (this.exchangingItem && this.exchangingItemSlotIgnore) ? this.pickableObject.ItemData.ItemNameKey : this.InventorySlots[this.itemIndex].ItemInstance.ItemData.ItemNameKey);
			this.InfoDescriptionLocalizedText.StringKey = ((this.itemIndex == -1) ? string.Empty : ((this.exchangingItem && this.exchangingItemSlotIgnore) ? this.pickableObject.ItemData.ItemDescriptionKey : this.InventorySlots[this.itemIndex].ItemInstance.ItemData.ItemDescriptionKey));
			this.ExamineItemName.text = this.InfoTitle.text;
			this.ExamineItemDescription.text = this.InfoDescription.text;
		}
		MasterManager.ItemInstance item;
		if (_usePickupModel)
		{
			this.PickupItemName.text = MasterManager.LocalizationManager.GetString(this.pickableObject.ItemData.ItemNameKey, false, false);
			ConsumableObject consumableObject = this.pickableObject.ItemData as ConsumableObject;
			if (consumableObject && consumableObject.MaxQuantity > 1)
			{
				// A quantity of -1 shows MaxQuantity. Any other quantity is clamped to
				// 0..MaxQuantity and used to index stringNumber, which replaces the "$" in the
				// suffix. For example, quantity 15 with a maximum of 10 shows the entry for 10.
				this.PickupItemName.text += " <b><color=#D4D36B><size=-14>x</size><space=0.15em>$</color></b>".Replace("$", MasterManager.stringNumber[(this.pickableObject.Quantity == -1) ? consumableObject.MaxQuantity : Mathf.Clamp(this.pickableObject.Quantity, 0, consumableObject.MaxQuantity)]);
			}
		}
		if (_usePickupModel || this.itemIndex >= 0)
		{
			// Inspect models are looked up by the item's name key, from the pickup or from the
			// selected slot.
			this.currentInspectModel = this.ItemsModels[_usePickupModel ? this.pickableObject.ItemData.ItemNameKey : this.InventorySlots[this.itemIndex].ItemInstance.ItemData.ItemNameKey];
			this.currentInspectModel.Showing = true;
		}
		else if (this.currentInspectModel)
		{
			this.currentInspectModel.Showing = false;
		}
		item = ((!_usePickupModel && this.itemIndex >= 0) ? this.InventorySlots[this.itemIndex].ItemInstance : null);
		// The rotation resets in pickup mode, when the selected slot's instance differs from the
		// last one shown, or when forceUpdateModel is set. The flag is cleared once it has been
		// used.
		if ((_usePickupModel || this.prevInventoryInspectModel != item || this.forceUpdateModel) && this.currentInspectModel && this.currentInspectModel.Showing)
		{
			this.forceUpdateModel = false;
			this.SetModelInspectRotation(false);
		}
		// Recorded as null in pickup mode, so returning to an inventory slot afterwards always
		// resets the rotation.
		this.prevInventoryInspectModel = ((!_usePickupModel && this.itemIndex >= 0) ? this.InventorySlots[this.itemIndex].ItemInstance : null);
	}
}
