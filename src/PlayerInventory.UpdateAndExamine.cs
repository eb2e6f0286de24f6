/*
 * Handles the inventory screen's per-frame work: it copies alpha fields onto their canvas groups,
 * turns input on or off by visibility, and sends input to whichever mode is open. Update checks
 * the modes in a fixed order: pickup prompt, file list, tab switching, map and the expanded file.
 * It then returns early unless the inventory itself is shown, and handles examine, slot-grid
 * navigation, the sub menu and backing out. Opening a container takes three steps over several
 * frames. InteractWithContainerItem starts the animation, Update counts its timers down, and
 * GetContainedItem swaps the container for its contents. All timers use unscaled time, so they
 * keep running when Time.timeScale is 0.
 */
using System.Collections.Generic;
using DG.Tweening;
using static MasterManager;
using TMPro;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;
using MireZo;

public partial class PlayerInventory : MonoBehaviour
{
	/// <summary>
	/// Indexed by itemIndex. The grid navigation below treats even indices as the left column and
	/// odd indices as the right column, so slots 2k and 2k+1 share a row.
	/// </summary>
	public InventorySlot[] InventorySlots = new InventorySlot[0];
	private List<ItemInstance> tempInventory = new List<ItemInstance>();
	private List<WeaponInstance> dualSlot = new List<WeaponInstance>();
	private bool firstTime = true;
	public Dictionary<string, InventoryModelInspect> ItemsModels = new Dictionary<string, InventoryModelInspect>();
	private int dissolveID = Shader.PropertyToID("_DissolvePercent");
	private Color selectorStartColor = new Color(1, 1, 1, 0.6f);
	private Color selectorEndColor = new Color(1, 1, 1, 0.2f);
	private Color fearGlowColor = new Color(1, 1, 1, 0.12f);
	private bool pickupYesSelected = true;
	private Dictionary<FileObject, FilePrefab[]> filePrefabs = new Dictionary<FileObject, FilePrefab[]>();
	private Dictionary<string, Texture2D> runtimeFileTextures = new Dictionary<string, Texture2D>();
	private readonly float fileItemGridOffset = 112.76193f;
	private List<MapRoom> mapCells = new List<MapRoom>();
	private List<MapItem> MapPickupItems = new List<MapItem>();
	private List<MapItem> MapPuzzleComponents = new List<MapItem>();
	private readonly string mapBasementStr = "Room_BasementLevel";
	private readonly string mapF1Str = "Room_FirstLevel";
	private readonly string mapF2Str = "Room_SecondLevel";
	private readonly string mapF3Str = "Room_ThirdLevel";
	private float mapScrollSpeed = 5f;
	/// <summary>
	/// This array lists the options in a different order from the SubMenuOption declaration.
	/// </summary>
	private SubMenuOption[] subMenuOptions = new SubMenuOption[] { SubMenuOption.Use, SubMenuOption.Discard, SubMenuOption.Combine, SubMenuOption.Examine };
	private int subMenuLerpAnimID = Animator.StringToHash("Option");
	private readonly Vector3 originalModelOriginPos = new Vector3(0, 0.02f, 0);
	private readonly Vector3 examineModelOriginPos = new Vector3(0, 0, 0);
	private readonly Vector3 examineModelOriginScale = new Vector3(1.5f, 1.5f, 1.5f);
	private int modelOriginScaleTweenID = 85101;
	private int modelOriginPositionTweenID = 85102;
	private int modelOriginRotationTweenID = 85103;
	private int examineMenuAlphaTweenID = 85104;
	/// <summary>
	/// Degrees per second for key rotation of the examined model. Mouse drags use five times this
	/// value.
	/// </summary>
	private float modelRotationAngleSpeed = 145f;
	/// <summary>
	/// Axis names passed to Input.GetAxis for mouse drags on the map and on the examined model.
	/// </summary>
	private readonly string mouseXStr = "Mouse X";
	private readonly string mouseYStr = "Mouse Y";
	private List<Notification> notifications = new List<Notification>();
	private int stopInventoryTimeTweenID = 85108;

	/// <summary>
	/// Timers and movement use Time.unscaledDeltaTime, so they advance even when game time is
	/// paused.
	/// </summary>
	private void Update()
	{
		// While this delay is above zero, the pickup prompt ignores input (see the pickup block).
		// It is clamped to exactly 0 once it runs out.
		if (pickupActiveDelayTimer > 0)
		{
			pickupActiveDelayTimer = pickupActiveDelayTimer - Time.unscaledDeltaTime;
		}
		else
		{
			pickupActiveDelayTimer = 0;
		}

		// Outside examine mode, the model's yaw is forced to modelInspectRotation every frame. Any
		// rotation left over from examining is overwritten here.
		if (!examining)
		{
			ModelOrigin.transform.eulerAngles = new Vector3(0, modelInspectRotation, 0);
		}

		// The alpha fields are what the canvas groups show. They are written every frame, so
		// changing a field is enough to fade a group.
		CanvasGroupFade.alpha = canvasAlpha;
		PickupGroupAlpha.alpha = pickupGroupAlpha;
		SubMenuCanvasGroup.alpha = subMenuAlpha;
		ExamineGroupFade.alpha = examineMenuAlpha;

		// Eases toward 1 while SubMenuProhibitedShow is set and toward 0 otherwise. Only the alpha
		// channel of the image colour is replaced.
		MathTools.ExponentialLerp(ref subMenuProhibitedAlphaLerp, SubMenuProhibitedShow ? 1 : 0, 14, true);
		SubMenuProhibited.color = new Color(SubMenuProhibited.color.r, SubMenuProhibited.color.g, SubMenuProhibited.color.b, subMenuProhibitedAlphaLerp);

		// Each group accepts input and blocks raycasts only while it is more than half visible.
		// For example, a fade from 1 to 0 cuts input as soon as alpha drops below 0.5. An alpha of
		// exactly 0.5 leaves the current state unchanged.
		if (CanvasGroupFade.interactable && canvasAlpha < 0.5f)
		{
			CanvasGroupFade.interactable = false;
			CanvasGroupFade.blocksRaycasts = false;
		}

		if (!CanvasGroupFade.interactable && canvasAlpha > 0.5f)
		{
			CanvasGroupFade.interactable = true;
			CanvasGroupFade.blocksRaycasts = true;
		}

		if (PickupGroupAlpha.interactable && pickupGroupAlpha < 0.5f)
		{
			PickupGroupAlpha.interactable = false;
			PickupGroupAlpha.blocksRaycasts = false;
		}

		if (!PickupGroupAlpha.interactable && pickupGroupAlpha > 0.5f)
		{
			PickupGroupAlpha.interactable = true;
			PickupGroupAlpha.blocksRaycasts = true;
		}

		if (SubMenuCanvasGroup.interactable && subMenuAlpha < 0.5f)
		{
			SubMenuCanvasGroup.interactable = false;
			SubMenuCanvasGroup.blocksRaycasts = false;
		}

		if (!SubMenuCanvasGroup.interactable && subMenuAlpha > 0.5f)
		{
			SubMenuCanvasGroup.interactable = true;
			SubMenuCanvasGroup.blocksRaycasts = true;
		}

		if (ExamineGroupFade.interactable && examineMenuAlpha < 0.5f)
		{
			ExamineGroupFade.interactable = false;
			ExamineGroupFade.blocksRaycasts = false;
		}

		if (!ExamineGroupFade.interactable && examineMenuAlpha > 0.5f)
		{
			ExamineGroupFade.interactable = true;
			ExamineGroupFade.blocksRaycasts = true;
		}

		// The glow is shown only while fear is Extreme and the player is alive. Both checks write
		// only when the state has to change.
		if (!FearGlow.enabled && MasterManager.Scene.Player.Fear == PlayerBehaviour.FearLevel.Extreme && MasterManager.Scene.Player.Health > 0)
		{
			FearGlow.enabled = true;
		}

		if (FearGlow.enabled)
		{
			if (MasterManager.Scene.Player.Fear != PlayerBehaviour.FearLevel.Extreme || MasterManager.Scene.Player.Health <= 0)
			{
				FearGlow.enabled = false;
			}
		}

		// Counts down to zero and is clamped to 0 in the same way as the pickup delay.
		if (subMenuOptionDelayTimer > 0)
		{
			subMenuOptionDelayTimer = subMenuOptionDelayTimer - Time.unscaledDeltaTime;
		}
		else
		{
			subMenuOptionDelayTimer = 0;
		}

		// Both canvases are switched off only when fully faded and not shown. Nothing in this
		// method switches them back on.
		if (canvasAlpha <= 0 && !Show)
		{
			if (StaticInventoryCanvas.enabled)
			{
				StaticInventoryCanvas.enabled = false;
			}

			if (inventoryCanvas.enabled)
			{
				inventoryCanvas.enabled = false;
			}
		}

		#region PickupInventory
		// pickupTaken is set after any answer, so the prompt takes a single answer. A mouse click
		// confirms only while Yes is highlighted, and Cancel always answers No.
		if (ShowPickup && pickupActiveDelayTimer <= 0 && !pickupTaken)
		{
			// Left can only move from No to Yes, and right only from Yes to No, so each press
			// changes the selection at most once.
			if (MasterManager.InputManager.CursorLeft && !pickupYesSelected)
			{
				MovePickupCursor(true);
			}

			if (MasterManager.InputManager.CursorRight && pickupYesSelected)
			{
				MovePickupCursor(false);
			}

			if (MasterManager.InputManager.ConfirmButton || (pickupYesSelected && Input.GetKeyDown(KeyCode.Mouse0)))
			{
				ConfirmPickupCursor(pickupYesSelected);
				pickupTaken = true;
			}

			if (MasterManager.InputManager.CancelButton)
			{
				ConfirmPickupCursor(false);
				pickupTaken = true;
			}
		}
		#endregion

		#region FilesInventory
		if (showingFiles && !showingExpandedFile)
		{
			// The file list wraps in both directions. With 5 files, moving down from index 4 goes
			// to 0, and moving up from 0 goes to 4. With a single file nothing moves.
			if (totalFiles > 1 && MasterManager.InputManager.CursorDown)
			{
				var _index = itemIndex;

				if (_index < totalFiles - 1)
				{
					_index++;
				}
				else
				{
					_index = 0;
				}

				SelectFile(_index);
			}

			if (totalFiles > 1 && MasterManager.InputManager.CursorUp)
			{
				var _index = itemIndex;

				if (_index > 0)
				{
					_index--;
				}
				else
				{
					_index = totalFiles - 1;
				}

				SelectFile(_index);
			}

			// Scrolling applies only when there are more than 12 files.
			if (totalFiles > 12 && MasterManager.InputManager.ScrollDown)
			{
				ScrollFiles(true);
			}

			if (totalFiles > 12 && MasterManager.InputManager.ScrollUp)
			{
				ScrollFiles(false);
			}

			if (MasterManager.InputManager.ConfirmButton)
			{
				// The return ends this frame's Update, so later checks never see this Confirm
				// press. That includes the page turn for the expanded file and the cancel checks
				// below.
				ExpandFile(true);
				return;
			}
		}

		if ((showingFiles && !showingExpandedFile) || Show || showingMap)
		{
			// Tabs switch only when no sub-mode is active, such as puzzle-item selection, sub
			// menu, examine, combine or item moving.
			if (!selectingPuzzleItem && !selectingPuzzleItemCamera && !selectingPuzzleItemUsed && !usingSubMenu && !examining && !combining && !movingItem)
			{
				if (MasterManager.InputManager.SwitchTabRightButton)
				{
					// Permitir Tab aunque no pueda desactivar el inventario (Weapons Right Arm)
					if (OnInventoryClose == null || weaponEquipped || discarding)
					{
						ChangeTab(true);
					}
				}

				if (MasterManager.InputManager.SwitchTabLeftButton)
				{
					// Permitir Tab aunque no pueda desactivar el inventario (Weapons Right Arm)
					if (OnInventoryClose == null || weaponEquipped || discarding)
					{
						ChangeTab(false);
					}
				}
			}
		}

		if (showingFiles)
		{
			// Right, or Confirm while a file is expanded, turns the page forward. Left turns it
			// back. This also applies in the list view.
			if (MasterManager.InputManager.CursorRight || (showingExpandedFile && MasterManager.InputManager.ConfirmButton))
			{
				ChangeFilePage(true);
			}

			if (MasterManager.InputManager.CursorLeft)
			{
				ChangeFilePage(false);
			}
		}

		// Cancel in the list view closes the files. Cancel in the expanded view is handled further
		// down.
		if (showingFiles && !showingExpandedFile && MasterManager.InputManager.CancelButton)
		{
			ShowFiles(false);
		}
		#endregion

		#region MapInventory
		if (showingMap)
		{
			if (MasterManager.InputManager.CancelButton)
			{
				ShowMap(false);
			}

			if (MasterManager.InputManager.UnequipPerkButton)
			{
				// Floors cycle 0, 1, 0 and so on. Each change plays the page sound and redraws the
				// floor map.
				currentFloor += 1;

				if (currentFloor > 1)
				{
					currentFloor = 0;
				}

				ChangePageSnd.PlayIgnoringPause(4);
				ShowCurrentFloorMap(true);
			}

			var _moveMap = false;

			if (!mapIgnoreInputs)
			{
				// The stick pans the map opposite to its direction. With mapScrollSpeed 5, full
				// deflection moves it 5 × 0.8 = 4 units per second.
				MapScrollTrf.position = MapScrollTrf.position + new Vector3(MasterManager.InputManager.MovementInput.x * -1, MasterManager.InputManager.MovementInput.y * -1, 0) * mapScrollSpeed * 0.8f * Time.unscaledDeltaTime;
			}

			// A held direction button only marks that the map moved, so the room under the view
			// centre is checked again below.
			if (MasterManager.InputManager.cursorRightButton)
			{
				_moveMap = true;
			}

			if (MasterManager.InputManager.cursorLeftButton)
			{
				_moveMap = true;
			}

			if (MasterManager.InputManager.cursorUpButton)
			{
				_moveMap = true;
			}

			if (MasterManager.InputManager.cursorDownButton)
			{
				_moveMap = true;
			}

			// Any cursor press clears mapIgnoreInputs, which lets the stick pan again and shows
			// the room selector.
			if (MasterManager.InputManager.CursorDown || MasterManager.InputManager.CursorUp || MasterManager.InputManager.CursorRight || MasterManager.InputManager.CursorLeft)
			{
				mapIgnoreInputs = false;
			}

			if (MasterManager.InputManager.MovementInput.magnitude > 0.01f)
			{
				_moveMap = true;
			}

			// A ray from the UI camera's forward axis (up to 200 units, layer 20 only) finds the
			// room at the view centre. SelectMapRoom runs only when the hit collider changes, not
			// every frame.
			if (_moveMap)
			{
				var _camTrf = MasterManager.Scene.Player.UICamera.transform;

				if (Physics.Raycast(_camTrf.position, _camTrf.forward, out var _raycastHitInfo, 200, (1 << 20)))
				{
					if (lastMapRoomCol != _raycastHitInfo.collider)
					{
						lastMapRoomCol = _raycastHitInfo.collider;
						SelectMapRoom(lastMapRoomCol.GetComponentInParent<MapRoom>());
					}
				}

				if (!mapIgnoreInputs)
				{
					MapRoomSelectorImg.color = Color.white;
				}
			}

			// Clicking clears the remembered collider, so the next move selects the room again
			// even if it is the same one. The selector is hidden until then.
			if (Input.GetMouseButtonDown(0))
			{
				lastMapRoomCol = null;
				MapRoomSelectorImg.color = Color.clear;
				mapIgnoreInputs = false;
			}

			// Dragging pans with the smoothed mouse delta at five times mapScrollSpeed. After
			// release the value eases to zero, so the map glides to a stop.
			if (Input.GetMouseButton(0))
			{
				mapIgnoreInputs = false;
				MathTools.ExponentialLerp(ref smoothMapMouseAxis, new Vector2(Input.GetAxis(mouseXStr), Input.GetAxis(mouseYStr)), 20, true);
			}
			else
			{
				MathTools.ExponentialLerp(ref smoothMapMouseAxis, Vector2.zero, 20, true);
			}

			if (!mapIgnoreInputs)
			{
				MapScrollTrf.position = MapScrollTrf.position + new Vector3(smoothMapMouseAxis.x, smoothMapMouseAxis.y, 0) * mapScrollSpeed * 5 * Time.unscaledDeltaTime;
			}
		}
		else
		{
			// Reset while the map is closed, so no leftover drift appears when it opens again.
			smoothMapMouseAxis = Vector2.zero;
		}
		#endregion

		// If the file was opened directly into the expanded view, Cancel closes the files
		// entirely. Otherwise it returns to the list. This check comes after the list-view cancel,
		// so a press handled here is not seen by that check in the same frame.
		if (showingFiles && showingExpandedFile && MasterManager.InputManager.CancelButton)
		{
			if (showingExpandedFileInstantaneous)
			{
				ShowFiles(false);
			}
			else
			{
				ExpandFile(false);
			}
		}

		// Everything below runs only while the inventory itself is shown.
		if (!Show)
		{
			return;
		}

		#region ExamineMode
		// Inspección de un ítem
		if (examining)
		{
			// No se permite enseñar el ítem durante la animación
			if (!examiningAnimation)
			{
				#region Rotation Controls
				if (MasterManager.InputManager.cursorRightButton)
				{
					// Multiplying on the right rotates about the transform's local axes.
					// ModelOrigin carries yaw and ModelOriginY carries pitch, so the two never mix
					// on one transform.
					ModelOrigin.rotation = ModelOrigin.rotation * Quaternion.Euler(-Vector3.up * modelRotationAngleSpeed * Time.unscaledDeltaTime);
				}

				if (MasterManager.InputManager.cursorLeftButton)
				{
					ModelOrigin.rotation = ModelOrigin.rotation * Quaternion.Euler(Vector3.up * modelRotationAngleSpeed * Time.unscaledDeltaTime);
				}

				if (MasterManager.InputManager.cursorUpButton)
				{
					ModelOriginY.rotation = ModelOriginY.rotation * Quaternion.Euler(Vector3.right * modelRotationAngleSpeed * Time.unscaledDeltaTime);
				}

				if (MasterManager.InputManager.cursorDownButton)
				{
					ModelOriginY.rotation = ModelOriginY.rotation * Quaternion.Euler(-Vector3.right * modelRotationAngleSpeed * Time.unscaledDeltaTime);
				}

				// A left-button drag is smoothed at rate 10, with X negated. It is applied at 5 ×
				// 145 = 725 degrees per second per unit of axis.
				if (Input.GetMouseButton(0))
				{
					MathTools.ExponentialLerp(ref smoothModelMouseAxis, new Vector2(-Input.GetAxis(mouseXStr), Input.GetAxis(mouseYStr)), 10, true);
				}
				else
				{
					MathTools.ExponentialLerp(ref smoothModelMouseAxis, Vector2.zero, 10, true);
				}

				ModelOrigin.rotation = ModelOrigin.rotation * Quaternion.Euler(new Vector3(0, smoothModelMouseAxis.x, 0) * modelRotationAngleSpeed * 5 * Time.unscaledDeltaTime);
				ModelOriginY.rotation = ModelOriginY.rotation * Quaternion.Euler(new Vector3(smoothModelMouseAxis.y, 0, 0) * modelRotationAngleSpeed * 5 * Time.unscaledDeltaTime);
				#endregion

				// The interaction button appears only for an unlocked container whose
				// MathTools.HeadingValue against the UI camera exceeds 0.8. It is placed over the
				// container's interaction point on the canvas.
				if (currentInspectModel.IsAContainer && !currentInspectModel.LockedContainer && !examiningAnimation && MathTools.HeadingValue(currentInspectModel.interactionTransform.position, MasterManager.Scene.Player.UICameraTransform.position, currentInspectModel.interactionTransform.forward) > 0.8f)
				{
					ExamineInteractionButton.alpha = 1;
					ExamineInteractionButtonTransform.position = ModelInspectInteractionWorldPosition(currentInspectModel.interactionTransform.position, 0);

					if (MasterManager.InputManager.ConfirmButton)
					{
						InteractWithContainerItem();
					}
				}
				else
				{
					ExamineInteractionButton.alpha = 0;
				}
			}
			else
			{
				// Si hay animación, el ítem se muestra. Seguidamente, si tiene animación el ítem se abre y lo muestra
				if (examiningAnimationTimer > 0)
				{
					// examiningAnimation stays true while the timer runs, which keeps the rotation
					// controls and the prompt disabled.
					examiningAnimation = true;
					examiningAnimationTimer = examiningAnimationTimer - Time.unscaledDeltaTime;
				}
				else
				{
					if (examiningAnimation && currentInspectModel.IsAContainer && !currentInspectModel.LockedContainer)
					{
						// The localized open message is set once, guarded by its enabled flag. It
						// then stays for the 1.25 s set in InteractWithContainerItem before the
						// contents are taken.
						if (findingContainedItemMsgTimer > 0)
						{
							if (!FindingContainedItemMsg.enabled)
							{
								FindingContainedItemMsg.text = MasterManager.LocalizationManager.GetString(currentInspectModel.OpenLocalizationKey, false, false);
								FindingContainedItemMsg.enabled = true;
								FindingContainedItemSupport.enabled = true;
							}

							findingContainedItemMsgTimer = findingContainedItemMsgTimer - Time.unscaledDeltaTime;
						}
						else
						{
							GetContainedItem();
						}
					}
				}
			}
		}
		#endregion


		// True for even indices, which are the left column.
		var _modIndex = itemIndex % 2 == 0;

		if (!showingFiles && !showingMap && !showingExpandedFile && !usingSubMenu && !examining && itemIndex >= 0 && !StopInventory)
		{
			// Cursor izquierdo
			if (_modIndex && MasterManager.InputManager.CursorRight)
			{
				// Right from the left column moves one slot, clamped to InventorySize - 1. For
				// example, with InventorySize 8, index 6 becomes 7. If the clamp leaves the index
				// unchanged, the return ends this whole frame, skipping the sub menu and cancel
				// handling below.
				var _oldIndex = itemIndex;
				itemIndex += 1;

				// el índice max está en función del número de huecos para mochila
				if (itemIndex > MasterManager.Scene.Player.InventorySize - 1)
				{
					itemIndex = MasterManager.Scene.Player.InventorySize - 1;
				}

				if (_oldIndex == itemIndex)
				{
					return;
				}

				// Derecha: Si es el hueco derecho, no se puede poner el cursor en él
				if (InventorySlots[itemIndex].PartOfDualSlot)
				{
					itemIndex = _oldIndex;
				}
				else
				{
					selectedInventorySlot.Selected = false;
					InventorySlots[itemIndex].Selected = true;
					selectedInventorySlot = InventorySlots[itemIndex];
					UpdateSelector();
					CursorMoveSnd.PlayIgnoringPause(4);
					UpdateInspectModel();
				}
			}

			// Cursor derecho
			if (!_modIndex && MasterManager.InputManager.CursorLeft)
			{
				// Left from the right column moves one slot, clamped at 0. If the target is part
				// of a dual slot, the move is undone.
				var _oldIndex = itemIndex;
				itemIndex -= 1;

				if (itemIndex < 0)
				{
					itemIndex = 0;
				}

				if (_oldIndex == itemIndex)
				{
					return;
				}

				// Izquierda: Si es el hueco izquierdo, no se puede poner el cursor en él
				if (InventorySlots[itemIndex].PartOfDualSlot)
				{
					itemIndex = _oldIndex;
				}
				else
				{
					selectedInventorySlot.Selected = false;
					InventorySlots[itemIndex].Selected = true;
					selectedInventorySlot = InventorySlots[itemIndex];
					UpdateSelector();
					CursorMoveSnd.PlayIgnoringPause(4);
					UpdateInspectModel();
				}
			}

			// Cursor arriba
			if (itemIndex > 1 && MasterManager.InputManager.CursorUp)
			{
				itemIndex -= 2;

				if (itemIndex < 0)
				{
					itemIndex = 0;
				}

				if (InventorySlots[itemIndex].PartOfDualSlot)
				{
					itemIndex -= 1;
				}

				selectedInventorySlot.Selected = false;
				InventorySlots[itemIndex].Selected = true;
				selectedInventorySlot = InventorySlots[itemIndex];
				UpdateSelector();
				CursorMoveSnd.PlayIgnoringPause(4);
				UpdateInspectModel();
			}

			// Cursor abajo
			if (MasterManager.InputManager.CursorDown)
			{
				// Down moves two slots, clamped to the last slot, then steps left off a dual-slot
				// part. For example, with InventorySize 8, index 6 becomes 8 and is clamped to 7.
				// If slot 7 is part of a dual slot, the cursor goes back to 6, equals the old
				// index, and the frame ends.
				var _oldIndex = itemIndex;
				itemIndex += 2;

				if (itemIndex > MasterManager.Scene.Player.InventorySize - 1)
				{
					itemIndex = MasterManager.Scene.Player.InventorySize - 1;
				}

				if (InventorySlots[itemIndex].PartOfDualSlot)
				{
					itemIndex -= 1;
				}

				if (_oldIndex == itemIndex)
				{
					return;
				}

				selectedInventorySlot.Selected = false;
				InventorySlots[itemIndex].Selected = true;
				selectedInventorySlot = InventorySlots[itemIndex];
				UpdateSelector();
				CursorMoveSnd.PlayIgnoringPause(4);
				UpdateInspectModel();
			}
		}

		// Input sobre el inventario
		if (usingSubMenu)
		{
			if (!StopInventory)
			{
				// Right or scroll down moves to the next option, and left or scroll up to the
				// previous one. Confirm runs the current option through SubMenuConfirm(-1), and
				// Cancel closes the menu.
				if (MasterManager.InputManager.CursorRight || MasterManager.InputManager.ScrollDown)
				{
					NextSubMenuOption(true);
				}

				if (MasterManager.InputManager.CursorLeft || MasterManager.InputManager.ScrollUp)
				{
					NextSubMenuOption(false);
				}

				if (MasterManager.InputManager.ConfirmButton)
				{
					SubMenuConfirm(-1);
				}

				if (MasterManager.InputManager.CancelButton)
				{
					ShowSubMenu(false);
					BackSnd.PlayIgnoringPause(4);
				}
			}
		}
		else
		{
			if (!StopInventory)
			{
				if (!movingItem && MasterManager.InputManager.MoveItemButton)
				{
					// The return stops this same press from also reaching the drop check below,
					// which accepts MoveItemButton while movingItem is set.
					StartMovingItem();
					return;
				}

				// Click izquierdo --> Menu de opciones
				if (MasterManager.InputManager.ConfirmButton || (movingItem && MasterManager.InputManager.MoveItemButton))
				{
					if (!examining)
					{
						if (!combining && !movingItem)
						{
							ShowSubMenu(true);
						}

						if (combining)
						{
							CombineItems();
						}

						if (movingItem)
						{
							MoveItem();
						}
					}
				}

				// Click derecho ó B --> Cerrar inventario
				if (MasterManager.InputManager.CancelButton)
				{
					// Cerrar el inventario
					if (!combining && !examining && !movingItem)
					{
						if (exchangingItem)
						{
							pickableObject.OnIgnore?.Invoke();
						}

						ShowInventory(false);
					}
					else
					{
						if (combining) // Abortar la combinación
						{
							StopCombining();
							BackSnd.PlayIgnoringPause(4);
							ShowInventoryInfoButtons();
						}
						else
						{
							if (movingItem)
							{
								StopMoving();
								BackSnd.PlayIgnoringPause(4);
								ShowInventoryInfoButtons();
							}
							else
							{
								if (examining)
								{
									if (!examiningAnimation)
									{
										BackSnd.PlayIgnoringPause(4);
									}

									ToggleExamining(false);
								}
							}
						}
					}
				}
			}
		}
	}

	#region Mouse Interaction with inspected 3d item in the inventory
	/// <summary>
	/// Pointer entry point for the examined model. It takes only the left button and only opens
	/// unlocked containers.
	/// </summary>
	public void ExamineInteracitonWithMouse(PointerEventData _data)
	{
		if (StopInventory)
		{
			return;
		}

		// Sólo botón izquierdo
		if (_data.button != PointerEventData.InputButton.Left)
		{
			return;
		}

		if (currentInspectModel.IsAContainer && !currentInspectModel.LockedContainer)
		{
			InteractWithContainerItem();
		}
	}

	/// <summary>
	/// Starts opening a container: hides the prompt, arms the animation timer from the model's own
	/// duration, restarts the open animation at time 0 on layer 0, and arms the 1.25 s message
	/// timer. Update then drives the rest, ending in GetContainedItem.
	/// </summary>
	public void InteractWithContainerItem()
	{
		if (StopInventory)
		{
			return;
		}

		ExamineInteractionButton.alpha = 0;
		examiningAnimationTimer = currentInspectModel.containerOpenAnimationTime;
		examiningAnimation = true;
		currentInspectModel.containerAnimator.Play(currentInspectModel.containerOpenAnimationName, 0, 0);
		findingContainedItemMsgTimer = 1.25f;
		currentInspectModel.containerOpenSnd.PlayIgnoringPause(ExamineInteractionButtonTransform.position);
	}

	/// <summary>
	/// Takes out the selected slot's instance from the player's inventory, then adds its contained
	/// item. On success it closes examine, keeps the new item for highlighting when the inventory
	/// reopens, and marks its slot as new. On failure it logs and pauses the editor with
	/// Debug.Break. The contained item's GameObject is read before the add and destroyed in both
	/// outcomes.
	/// </summary>
	private void GetContainedItem()
	{
		if (StopInventory)
		{
			return;
		}

		MasterManager.Scene.Player.Inventory.Remove(selectedInventorySlot.ItemInstance);
		examiningAnimation = false;
		var _containerGO = selectedInventorySlot.ItemInstance.ItemContained.gameObject;

		if (MasterManager.Scene.Player.AddItemToInventory(selectedInventorySlot.ItemInstance.ItemContained.ItemData, selectedInventorySlot.ItemInstance.ItemContained.Quantity, out var _itemInstance, ref selectedInventorySlot.ItemInstance.ItemContained.Quantity, 0, true, SlotsOccupied - 1))
		{
			examiningAnimation = false;
			ToggleExamining(false);
			ExamineInteractionButton.alpha = 0;

			lastCombineItemResult = _itemInstance; // Guardar el ítem a mostrar cuando volvamos abrar el inventario
			HighlightCombinedItem = true; // Highlight de ítem nuevo
			GetInventorySlot(_itemInstance).ShowNewIcon = true;
			UpdateInspectModel(false, false);

			// Reproducir sonido al soltar un elemento
			ConfirmSnd.PlayIgnoringPause(4);
		}
		else
		{
			examiningAnimation = false;
			Debug.Log("ESTO NO PUEDE SUCEDER ERROOOOOR BEEEEEEP");
			Debug.Break();
		}
		Object.Destroy(_containerGO);
	}

	/// <summary>
	/// Projects a world point to the screen through the canvas camera, after an optional upward
	/// offset. It then maps that screen point into ModelInspectCanvasRect and returns it in world
	/// space. The result is the point on the canvas plane that lies over the 3D point, used to
	/// place the interaction button.
	/// </summary>
	public Vector3 ModelInspectInteractionWorldPosition(Vector3 _worldPosition, float _yOffset = 0f)
	{
		var _screenPosition = ModelInspectCanvas.worldCamera.WorldToScreenPoint(_worldPosition + Vector3.up * _yOffset);
		RectTransformUtility.ScreenPointToLocalPointInRectangle(ModelInspectCanvasRect, _screenPosition, ModelInspectCanvas.worldCamera, out var _localPoint);
		return ModelInspectCanvasRect.transform.TransformPoint(_localPoint);
	}
	#endregion

	#region Classes And Enums

	/// <summary>
	/// Declaration order differs from the subMenuOptions array.
	/// </summary>
	private enum SubMenuOption
	{
		None,
		Use,
		Equip,
		Examine,
		Combine,
		Discard
	}

	public class FilePrefab
	{
		public GameObject GOPreview;
		public ProceduralFile File;
	}

	/// <summary>
	/// Serializable, so notification entries can be edited in the Inspector.
	/// </summary>
	[System.Serializable]
	public struct Notification
	{
		public Sprite Icon;
		public string Text;
	}
	#endregion
}
