/*
 * Runs two parts of the player inventory. The first is the files viewer, which fades between a
 * small list view and an enlarged page view. The second is the map, which creates one map cell for
 * each entered room and places it next to the cell of the room it was reached from. ShowFiles
 * opens or closes the whole files canvas, and ExpandFile switches between the small and big groups
 * inside it; both work on shared alpha fields animated by DOTween tweens with numeric ids, and
 * each fade kills the tween with its id before starting. AddHallMap assigns HallUpperMap and
 * HallBottomMap, which AddCurrentRoomMap and RefreshMapCells then read, so it has to run first.
 */
using UnityEngine;
using DG.Tweening;
using MireZo;
using TMPro;
using UnityEngine.UI;
using Rewired;
using UnityEngine.Events;
using UnityEngine.EventSystems;



public partial class PlayerInventory : MonoBehaviour
{

	#region IRIS WIN FILES

	/// <summary>
	/// Switches the files view between the small list and the enlarged page. _toggle true expands
	/// it and false collapses it. _instantaneous opens the files canvas and shows page 0 at once,
	/// with no fade.
	/// </summary>
	public void ExpandFile(bool _toggle, bool _instantaneous = false, bool _addFile = false)
	{
		// The instantaneous path skips the totalFiles check, so a file can be shown even while the
		// list is empty.
		if (StopInventory || (!_instantaneous && totalFiles < 1))
		{
			return;
		}

		if (_toggle)
		{
			if (_instantaneous)
			{
				// _selectFile is false here, so the list is not rebuilt; CurrentPreviewFile must
				// already be set by the caller.
				ShowFiles(true, false, false, true);
				if (_addFile)
				{
					// The file is only added when ShowFiles(false) closes the canvas, not now.
					addFileOnExit = true;
				}
				currentFilePageIndex = 0;
				FilesPreviewBig.texture = CurrentPreviewFile.Pages[currentFilePageIndex].Texture;
				FilesDocumentTextBig.text = MasterManager.LocalizationManager.GetString(CurrentPreviewFile.Pages[currentFilePageIndex].Key);
				FilesDocumentTextBig.alignment = TextAlignmentOptions.Justified;
				FilesDocumentTitleTextBig.text = MasterManager.LocalizationManager.GetString(CurrentPreviewFile.NameKey, true);
				FilesDocumentTitleText.text = FilesDocumentTitleTextBig.text;
				// This is the last page index, not the page count. For example, 3 pages give 2, so
				// the flip prompt is shown; a single page gives 0 and only Back is shown.
				int totalPages = CurrentPreviewFile.Pages.Length - 1;
				if (totalPages > 0)
				{
					MasterManager.InputManager.ShowInfoButtons(new InputManager.InfoButton[] { new InputManager.InfoButton("UI_FlipPages", InputManager.PlayerAction.HorizontalMovement_LeftStickX), new InputManager.InfoButton("UI_Back", InputManager.PlayerAction.Menu_Back_B) });
				}
				else
				{
					MasterManager.InputManager.ShowInfoButtons(new InputManager.InfoButton[] { new InputManager.InfoButton("UI_Back", InputManager.PlayerAction.Menu_Back_B) });
				}
				// At index 0 of a 3-page file the right arrows are on and the left arrows are off;
				// when the file has one page, both are off.
				filesPageRightArrow.enabled = totalPages > 0 && currentFilePageIndex != totalPages;
				filesPageLeftArrow.enabled = totalPages > 0 && currentFilePageIndex > 0;
				filesPageRightArrowBig.enabled = filesPageRightArrow.enabled;
				filesPageLeftArrowBig.enabled = filesPageLeftArrow.enabled;

				// Dims the preview under the page text: 0.5 for runtime-texture pages and 0.25 for
				// others. When the page has no text, the preview stays full white.
				float brightness = CurrentPreviewFile.Pages[currentFilePageIndex].UseRuntimeTexture ? 0.5f : 0.25f;
				FilesPreview.color = !string.IsNullOrEmpty(FilesDocumentTextBig.text) ? new Color(brightness, brightness, brightness, 1f) : new Color(1f, 1f, 1f, 1f);
				FilesPreviewBig.color = !string.IsNullOrEmpty(FilesDocumentTextBig.text) ? new Color(brightness, brightness, brightness, 1f) : new Color(1f, 1f, 1f, 1f);
				// The photo mask, border and mask image show only on runtime-texture pages, in
				// both the small and big layouts.
				FilesPreviewPhotoMask.enabled = CurrentPreviewFile.Pages[currentFilePageIndex].UseRuntimeTexture;
				FilesPreviewPhotoMaskBig.enabled = FilesPreviewPhotoMask.enabled;
				FilesPreviewPhotoBorder.enabled = FilesPreviewPhotoMask.enabled;
				FilesPreviewPhotoBorderBig.enabled = FilesPreviewPhotoMask.enabled;
				FilesPreviewPhotoMaskImg.enabled = FilesPreviewPhotoMask.enabled;
				FilesPreviewPhotoMaskImgBig.enabled = FilesPreviewPhotoMask.enabled;
			}
			ConfirmSnd.PlayIgnoringPause();

			// Kills any running small and big fades so that an earlier tween cannot keep writing
			// these alphas after this call.
			DOTween.Kill(128);
			DOTween.Kill(127);
			// The animated expand starts from the small group fully visible and crossfades over
			// 0.25 seconds. Input switches to the big group at once, before the fade ends.
			if (!_instantaneous)
			{
				filesSmallGroupAlpha = 1f;
				filesBigGroupAlpha = 0f;
				FilesBigGroupAlpha.alpha = filesBigGroupAlpha;
				FilesSmallGroupAlpha.alpha = filesSmallGroupAlpha;
				FilesTabsGroupAlpha.alpha = 1f - filesBigGroupAlpha;
				FilesBigGroupAlpha.interactable = true;
				FilesBigGroupAlpha.blocksRaycasts = true;
				FilesSmallGroupAlpha.interactable = false;
				FilesSmallGroupAlpha.blocksRaycasts = false;
				int totalPages = CurrentPreviewFile.Pages.Length - 1;

				if (totalPages > 0)
				{
					MasterManager.InputManager.ShowInfoButtons(new InputManager.InfoButton[] { new InputManager.InfoButton("UI_FlipPages", InputManager.PlayerAction.HorizontalMovement_LeftStickX), new InputManager.InfoButton("UI_Back", InputManager.PlayerAction.Menu_Back_B) });
				}
				else
				{
					MasterManager.InputManager.ShowInfoButtons(new InputManager.InfoButton[] { new InputManager.InfoButton("UI_Back", InputManager.PlayerAction.Menu_Back_B) });
				}

				// SetUpdate(true) makes the tween ignore the time scale, so it still runs while
				// the game is paused. The tab strip alpha tracks 1 minus the big group alpha.
				DOTween.To(() => filesSmallGroupAlpha, x => filesSmallGroupAlpha = x, 0f, 0.25f).SetEase(Ease.OutCirc).SetUpdate(true).SetId(128).OnUpdate(() =>
				{
					FilesSmallGroupAlpha.alpha = filesSmallGroupAlpha;
				});
				DOTween.To(() => filesBigGroupAlpha, x => filesBigGroupAlpha = x, 1f, 0.25f).SetEase(Ease.OutCirc).SetUpdate(true).SetId(127).OnUpdate(() =>
				{
					FilesBigGroupAlpha.alpha = filesBigGroupAlpha;
					FilesTabsGroupAlpha.alpha = 1f - filesBigGroupAlpha;
				});

			}
			else
			{
				// The instantaneous path writes the end state directly: big group visible and
				// interactive, small group hidden.
				filesSmallGroupAlpha = 0f;
				filesBigGroupAlpha = 1f;
				FilesBigGroupAlpha.interactable = true;
				FilesBigGroupAlpha.blocksRaycasts = true;
				FilesSmallGroupAlpha.interactable = false;
				FilesSmallGroupAlpha.blocksRaycasts = false;
				FilesBigGroupAlpha.alpha = filesBigGroupAlpha;
				FilesSmallGroupAlpha.alpha = filesSmallGroupAlpha;
				FilesTabsGroupAlpha.alpha = 1f - filesBigGroupAlpha;
			}

		}
		else
		{
			// Collapsing shows Move as well as the page prompts, because the list can be navigated
			// again.
			BackSnd.PlayIgnoringPause();

			int totalPages = CurrentPreviewFile.Pages.Length - 1;

			if (totalPages > 0)
			{
				MasterManager.InputManager.ShowInfoButtons(new InputManager.InfoButton[] { new InputManager.InfoButton("UI_Move", InputManager.PlayerAction.VerticalMovement_LeftStickY), new InputManager.InfoButton("UI_FlipPages", InputManager.PlayerAction.HorizontalMovement_LeftStickX), new InputManager.InfoButton("UI_Back", InputManager.PlayerAction.Menu_Back_B) });
			}
			else
			{
				MasterManager.InputManager.ShowInfoButtons(new InputManager.InfoButton[] { new InputManager.InfoButton("UI_Move", InputManager.PlayerAction.VerticalMovement_LeftStickY), new InputManager.InfoButton("UI_Back", InputManager.PlayerAction.Menu_Back_B) });
			}


			// Snaps to the fully expanded state before fading back, so the collapse always
			// animates from big to small.
			DOTween.Kill(128);
			DOTween.Kill(127);
			filesSmallGroupAlpha = 0f;
			filesBigGroupAlpha = 1f;
			FilesBigGroupAlpha.alpha = filesBigGroupAlpha;
			FilesSmallGroupAlpha.alpha = filesSmallGroupAlpha;
			FilesTabsGroupAlpha.alpha = 1f - filesBigGroupAlpha;
			DOTween.To(() => filesSmallGroupAlpha, x => filesSmallGroupAlpha = x, 1f, 0.25f).SetEase(Ease.OutCirc).SetUpdate(true).SetId(128).OnUpdate(() =>
			{
				FilesSmallGroupAlpha.alpha = filesSmallGroupAlpha;
			});
			DOTween.To(() => filesBigGroupAlpha, x => filesBigGroupAlpha = x, 0f, 0.25f).SetEase(Ease.OutCirc).SetUpdate(true).SetId(127).OnUpdate(() =>
			{
				FilesBigGroupAlpha.alpha = filesBigGroupAlpha;
				FilesTabsGroupAlpha.alpha = 1f - filesBigGroupAlpha;
			});
			// Interaction returns to the small group at once, while the fade is still running.
			FilesBigGroupAlpha.interactable = false;
			FilesBigGroupAlpha.blocksRaycasts = false;
			FilesSmallGroupAlpha.interactable = true;
			FilesSmallGroupAlpha.blocksRaycasts = true;
		}


		// Uses currentFilePageIndex as it stands; only the instantaneous path resets it to 0. The
		// prefab colour follows the same "page has text" test as the preview dimming.
		if (CurrentPreviewFile.Pages[currentFilePageIndex].UsePrefab)
		{
			ShowCurrentFilePrefab(currentFilePageIndex);
			ChangeFilePrefabColor(!string.IsNullOrEmpty(FilesDocumentTextBig.text));
		}
		else
		{
			HideLastFilePrefab();
		}

		// The instantaneous flag is only written when expanding, so after a collapse it keeps its
		// value until ShowFiles(false) clears it.
		showingExpandedFile = _toggle;
		if (_toggle)
		{
			showingExpandedFileInstantaneous = _instantaneous;
		}
	}

	/// <summary>
	/// Opens or closes the files canvas and sets or clears the menu state: in-game menu flag,
	/// camera blur, status HUD, input prompts and music low-pass.
	/// </summary>
	public void ShowFiles(bool _show, bool _playSfx = true, bool _selectFile = true, bool _launchEvents = true)
	{

		if (StopInventory)
		{
			return;
		}


		if (_show)
		{
			MasterManager.Scene.Player.ShowHiddenHUDInventory(true);
			FileAlert1Img.enabled = false;
			FileAlert2Img.enabled = false;
			StopInventory = false;
			FilesCanvas.enabled = true;
			// Resets the list scroll position each time the canvas opens.
			FilesGrid.anchoredPosition = filesGridDefaultPosition;
			MasterManager.Scene.Player.SetInventoryCooldown(0f);
			FilesGroupAlpha.interactable = true;
			FilesGroupAlpha.blocksRaycasts = true;
			canvasAlpha = 0f;
			DOTween.Kill(120);
			inventoryTab = 1;
			if (_playSfx)
			{
				InventoryOpenSnd.PlayIgnoringPause();
			}

			MasterManager.InputManager.ShowInfoButtons(new InputManager.InfoButton[] { new InputManager.InfoButton("UI_Move", InputManager.PlayerAction.VerticalMovement_LeftStickY), new InputManager.InfoButton("UI_Confirm", InputManager.PlayerAction.Menu_Confirm_A), new InputManager.InfoButton("UI_Back", InputManager.PlayerAction.Menu_Back_B) });

			showingFiles = true;
			// When _selectFile is false, the list is neither rebuilt nor selected, but itemIndex
			// is still reset to 0.
			if (_selectFile)
			{
				UpdateFilesList();
			}
			itemIndex = 0;
			if (_selectFile)
			{
				SelectFile(itemIndex, false, true);
			}


			// The whole files group fades in from a displayed alpha of 0 over 0.25 seconds, and
			// each open starts in the collapsed view.
			DOTween.Kill(129);
			FilesGroupAlpha.alpha = 0f;
			showingExpandedFile = false;
			FilesBigGroupAlpha.interactable = false;
			FilesBigGroupAlpha.blocksRaycasts = false;
			FilesSmallGroupAlpha.interactable = true;
			FilesSmallGroupAlpha.blocksRaycasts = true;

			MasterManager.Scene.InGameMenu = true;
			// The player leaves first person while the menu is open.
			if (MasterManager.Scene.Player.GameCamera.FirstPerson)
			{
				MasterManager.Scene.Player.GameCamera.SetFirstPerson(false);
			}
			MasterManager.Scene.MenuID = 8;
			MasterManager.Scene.Player.GameCamera.ToggleBlurFX(true);
			filesBigGroupAlpha = 0f;
			filesSmallGroupAlpha = 1f;
			FilesBigGroupAlpha.alpha = filesBigGroupAlpha;
			FilesSmallGroupAlpha.alpha = filesSmallGroupAlpha;
			FilesTabsGroupAlpha.alpha = 1f - filesBigGroupAlpha;
			DOTween.To(() => filesGroupAlpha, x => filesGroupAlpha = x, 1f, 0.25f).SetEase(Ease.OutCirc).SetUpdate(true).SetId(129).OnUpdate(() =>
			{
				FilesGroupAlpha.alpha = filesGroupAlpha;
			});
			MasterManager.Scene.Player.ShowStatus = false;
			FadeQuickSlot(0f, false);

		}
		else
		{
			MasterManager.Scene.Player.ShowHiddenHUDInventory(false);
			// When events are requested and a weapon is equipped, closing hands over to
			// ShowInventory below. In that case input, the menu flag, blur and status are left for
			// that call to manage.
			bool _launchedWeaponEvents = _launchEvents && weaponEquipped;
			// Adds the file that an instantaneous ExpandFile with _addFile deferred until exit.
			if (addFileOnExit)
			{
				addFileOnExit = false;
				AddFile();
			}
			FilesBigGroupAlpha.interactable = false;
			FilesBigGroupAlpha.blocksRaycasts = false;
			FilesSmallGroupAlpha.interactable = false;
			FilesSmallGroupAlpha.blocksRaycasts = false;
			FilesCanvas.enabled = false;
			if (_playSfx)
			{
				BackSnd.PlayIgnoringPause();
			}
			
			showingExpandedFileInstantaneous = false;
			FilesGroupAlpha.interactable = false;
			FilesGroupAlpha.blocksRaycasts = false;
			if (!_launchedWeaponEvents)
			{
				MasterManager.InputManager.ResetInputs();
				MasterManager.InputManager.HideInfoButtons();
			}
			showingFiles = false;
			showingExpandedFile = false;
			if (!_launchedWeaponEvents)
			{
				MasterManager.Scene.InGameMenu = false;
			}
			ModelInspectCanvas.enabled = false;
			DOTween.Kill(129);
			// The close event fires only when the 0.25 second fade-out completes, with the inverse
			// of _launchEvents.
			DOTween.To(() => filesGroupAlpha, x => filesGroupAlpha = x, 0f, 0.25f).SetEase(Ease.OutCirc).SetUpdate(true).SetId(129).OnUpdate(() =>
			{
				FilesGroupAlpha.alpha = filesGroupAlpha;
			}).OnComplete(() =>
			{
				InventoryCloseLaunchEvent(!_launchEvents);
			});
			if (!_launchedWeaponEvents)
			{
				MasterManager.Scene.Player.GameCamera.ToggleBlurFX(false);
			}

			if (!_launchedWeaponEvents && !MasterManager.Scene.Player.ShowStatus)
			{
				MasterManager.Scene.Player.ShowStatus = true;
			}

			if (_launchEvents && weaponEquipped)
			{
				ShowInventory(false, false, true, false);
			}

		}

		// The music low-pass follows the open or closed state.
		MasterManager.Scene.BGMLowpass = _show;

	}
	#endregion

	#region MÉMOIRE

    /// <summary>
    /// Creates two map cells for the starting hall, both linked to InitRoom and placed at the map
    /// scroll origin. The floor 0 cell is active; the floor 1 cell is created inactive.
    /// </summary>
    public void AddHallMap(RoomController _hallRoom)
	{
		
		MapRoom newMap = Instantiate(MapRoomTemplate, MapRoomTemplate.transform.parent).GetComponent<MapRoom>();
		newMap.gameObject.SetActive(true);
		_hallRoom.MapCell = newMap;
		// Marks the hall as explored at once.
		_hallRoom.Explored = true;

		newMap.Floor = 0;
		newMap.Room = MasterManager.Scene.InitRoom;
		mapCells.Add(newMap);

		MapRoom newMap2 = Instantiate(MapRoomTemplate, MapRoomTemplate.transform.parent).GetComponent<MapRoom>();
		newMap2.gameObject.SetActive(false);
		newMap2.Floor = 1;
		mapCells.Add(newMap2);

		HallUpperMap = newMap2;
		HallBottomMap = newMap;



		// Each cell is selected when the pointer enters it. Each lambda captures its own cell.
		EventTrigger.Entry onClickMapCell = new EventTrigger.Entry();
		onClickMapCell.eventID = EventTriggerType.PointerEnter;
		onClickMapCell.callback.AddListener((data) => { SelectMapRoom((PointerEventData)data, newMap); });
		newMap.EventTrg.triggers.Add(onClickMapCell);

		EventTrigger.Entry onClickMapCell2 = new EventTrigger.Entry();
		onClickMapCell2.eventID = EventTriggerType.PointerEnter;
		onClickMapCell2.callback.AddListener((data) => { SelectMapRoom((PointerEventData)data, newMap2); });
		newMap2.EventTrg.triggers.Add(onClickMapCell2);

		newMap2.Room = MasterManager.Scene.InitRoom;


		newMap.transform.position = MapScrollTrf.position;
		newMap2.transform.position = MapScrollTrf.position;

		// Both hall cells show the home icon.
		newMap.Home.enabled = true;
		newMap2.Home.enabled = true;

		RefreshMapCells();


	}

	/// <summary>
	/// Compares two directions axis by axis. Each component falls into one of three bands: above
	/// 0.2, below -0.2, or strictly between them. The result is true only when all three axes share
	/// a band. For example, (0.9,0,0.1) and (1,0,-0.1) match; a component of exactly 0.2 or -0.2
	/// falls in no band, so the test returns false.
	/// </summary>
	bool SameForward(Vector3 _a, Vector3 _b)
	{
		bool zConditions = (_a.z > 0.2f && _b.z > 0.2f) || (_a.z < -0.2f && _b.z < -0.2f) || ((_a.z > -0.2f && _a.z < 0.2f) && (_b.z > -0.2f && _b.z < 0.2f));
		bool xConditions = (_a.x > 0.2f && _b.x > 0.2f) || (_a.x < -0.2f && _b.x < -0.2f) || ((_a.x > -0.2f && _a.x < 0.2f) && (_b.x > -0.2f && _b.x < 0.2f));
		bool yConditions = (_a.y > 0.2f && _b.y > 0.2f) || (_a.y < -0.2f && _b.y < -0.2f) || ((_a.y > -0.2f && _a.y < 0.2f) && (_b.y > -0.2f && _b.y < 0.2f));
		return zConditions && xConditions && yConditions;
	}

	public void UnmarkRoom()
	{
	}

	public void MarkNextDoorForMarkedRoom()
	{
	}

	/// <summary>
	/// Adds a map cell for the room just entered. It needs PreviousRoom, PreviousDoor and
	/// CurrentDoor set, and the previous room must already have a MapCell.
	/// </summary>
	public void AddCurrentRoomMap()
	{
		MapRoom newMap = Instantiate(MapRoomTemplate, MapRoomTemplate.transform.parent).GetComponent<MapRoom>();

		newMap.gameObject.SetActive(true);

		MasterManager.Scene.CurrentRoom.MapCell = newMap;
		newMap.Floor = MasterManager.Scene.CurrentRoom.Floor;

		newMap.Room = MasterManager.Scene.CurrentRoom;

		EventTrigger.Entry onClickMapCell = new EventTrigger.Entry();
		onClickMapCell.eventID = EventTriggerType.PointerEnter;
		onClickMapCell.callback.AddListener((data) => { SelectMapRoom((PointerEventData)data, newMap); });
		newMap.EventTrg.triggers.Add(onClickMapCell);

		// The direction of travel: the previous door's negated forward, rotated by the previous
		// room's fake orientation.
		Vector3 prevFwd = MasterManager.Scene.PreviousRoom.FakeOrientation.rotation * -MasterManager.Scene.PreviousDoor.transform.forward;

		// Tries four yaw orientations in the order forward, back, right, left, and keeps the first
		// one where the rotated current door faces the same way as prevFwd. If none matches, left
		// remains.
		MasterManager.Scene.CurrentRoom.FakeOrientation.rotation = Quaternion.LookRotation(Vector3.forward);

		if (!SameForward(MasterManager.Scene.CurrentRoom.FakeOrientation.rotation * MasterManager.Scene.CurrentDoor.transform.forward, prevFwd))
		{
			MasterManager.Scene.CurrentRoom.FakeOrientation.rotation = Quaternion.LookRotation(-Vector3.forward);
		}
		if (!SameForward(MasterManager.Scene.CurrentRoom.FakeOrientation.rotation * MasterManager.Scene.CurrentDoor.transform.forward, prevFwd))
		{
			MasterManager.Scene.CurrentRoom.FakeOrientation.rotation = Quaternion.LookRotation(Vector3.right);
		}

		if (!SameForward(MasterManager.Scene.CurrentRoom.FakeOrientation.rotation * MasterManager.Scene.CurrentDoor.transform.forward, prevFwd))
		{
			MasterManager.Scene.CurrentRoom.FakeOrientation.rotation = Quaternion.LookRotation(-Vector3.right);
		}

		// Places the new cell on the previous room's cell, then offsets it by 285 local units in
		// the previous door's map direction.
		newMap.transform.position = MasterManager.Scene.PreviousDoor.Room.MapCell.transform.position;
		newMap.transform.localPosition += newMap.GetDoorMapDirection(MasterManager.Scene.PreviousDoor) * 285f;
		newMap.ConnectToRoom(MasterManager.Scene.CurrentDoor);
		// The cell becomes interactive only when the room has puzzles.
		if (newMap.Room.Puzzles > 0)
		{
			newMap.ToggleInteraction(true);
		}

		mapCells.Add(newMap);

		// The hall has one cell per floor, so the reverse connection goes to the cell on the
		// previous door's floor. Other rooms have a single cell.
		if (MasterManager.Scene.PreviousDoor.Room != MasterManager.Scene.InitRoom)
		{
			MasterManager.Scene.PreviousDoor.Room.MapCell.ConnectToRoom(MasterManager.Scene.CurrentDoor.Connection);
			
		}
		else
		{
			if (MasterManager.Scene.PreviousDoor.Floor == 0)
			{
				HallBottomMap.ConnectToRoom(MasterManager.Scene.CurrentDoor.Connection);
			}
			
			if (MasterManager.Scene.PreviousDoor.Floor == 1)
			{
				HallUpperMap.ConnectToRoom(MasterManager.Scene.CurrentDoor.Connection);
			}
		}
		

		RefreshMapCells();
	}

	/// <summary>
	/// Refreshes the cell of each explored room, which needs each such room to have a MapCell. It
	/// then refreshes both hall cells from InitRoom.
	/// </summary>
	public void RefreshMapCells()
	{
		for (int i = 0; i < MasterManager.Scene.ExploredRooms.Count; i++)
		{
			RoomController room = MasterManager.Scene.ExploredRooms[i];
			room.MapCell.RefreshMapCell(room);
		}

		HallUpperMap.RefreshMapCell(MasterManager.Scene.InitRoom);
		// Turns on the stair icons that join the two hall floors: the bottom cell's front door and
		// the upper cell's back door.
		HallBottomMap.FrontDoor.StairIcon.enabled = true;
		HallBottomMap.RefreshMapCell(MasterManager.Scene.InitRoom);
		HallUpperMap.BackDoor.StairIcon.enabled = true;
	}
	#endregion


}
