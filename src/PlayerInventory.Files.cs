/*
 * Drives the Files tab of the player inventory. A fixed pool of list slots mirrors the player's
 * collected files, and selecting one loads that file's current page into a small and a big
 * preview: texture, localized text, title, dimming and photo frame. Paging fades the text while
 * the page content is swapped. New files are inserted at the front of the player's list and set
 * requestFilesUpdate, which UpdateFilesList consumes to redraw the slots. A page can show a camera
 * capture stored by id (AddFileRuntimeTexture) or a generated object built per file
 * (AddFilePrefab, shown by ShowCurrentFilePrefab), and StopInventory plus changingPage block input
 * while a page turn runs.
 */
using System;
using MireZo;
using TMPro;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;
using DG.Tweening;
using System.Collections.Generic;

public partial class PlayerInventory : MonoBehaviour
{
    #region Files

    /// <summary>
    /// Selects slot _index and loads page 0 of the matching player file into both previews,
    /// resetting page state, arrows and prompt buttons; with no files it shows the empty state
    /// instead. _index indexes both FilesItems and Player.Files, so it must be below totalFiles
    /// when files exist. itemIndex is written only at the end, so the sound check below compares
    /// against the previous selection.
    /// </summary>
    private void SelectFile(int _index, bool _playSFX = true, bool _scrollList = true)
    {
        if (StopInventory || !showingFiles)
            return;

        // The cursor sound plays only when the selection actually changes, so re-selecting the
        // same slot is silent.
        if (_playSFX && itemIndex != _index)
        {
            CursorMoveSnd.PlayIgnoringPause(4, Vector3.zero);
        }

        // prevSelectedItemFile holds the slot whose selector animation is running; stopping it
        // first keeps a single slot animated.
        if (prevSelectedItemFile != null)
        {
            prevSelectedItemFile.StopSelectorAnimation();
        }

        if (totalFiles > 0)
        {
            ItemFile itemFile = FilesItems[_index];
            itemFile.StartSelectorAnimation();

            // CurrentPreviewFile is shared with the paging, prefab and AddFile code, and selecting
            // a file replaces it.
            CurrentPreviewFile = MasterManager.Scene.Player.Files[_index];

            //init
            currentFilePageIndex = 0;

            prevSelectedItemFile = itemFile;

            // A page either refers to a captured texture by id, looked up through
            // GetFileRuntimeTexture, or carries an authored Texture.
            FilesPreview.texture = CurrentPreviewFile.Pages[0].UseRuntimeTexture ? GetFileRuntimeTexture(CurrentPreviewFile.Pages[0].RuntimeTextureID) : CurrentPreviewFile.Pages[0].Texture;

            string documentText = MasterManager.LocalizationManager.GetString(CurrentPreviewFile.Pages[0].Key);

            FilesDocumentText.text = documentText;
            FilesDocumentTitleText.text = MasterManager.LocalizationManager.GetString(CurrentPreviewFile.NameKey, true);
            FilesDocumentTitleTextBig.text = MasterManager.LocalizationManager.GetString(CurrentPreviewFile.NameKey, true);

            FilesDocumentText.alignment = TextAlignmentOptions.Justified;
            FilesDocumentTextBig.alignment = FilesDocumentText.alignment;

            FilesDocumentTextBig.text = FilesDocumentText.text;

            FilesPreviewBig.texture = FilesPreview.texture;
            FilesEmptyText.enabled = false;

            FilesItemsCountText.text = (_index + 1).ToString() + " / " + totalFiles;

            // When text overlays the image, the image is dimmed so the text stays readable: a
            // captured texture goes to 0.5 grey and an authored one to 0.25. When the text is
            // empty, the image is shown at full white.
            float alpha = CurrentPreviewFile.Pages[currentFilePageIndex].UseRuntimeTexture ? .5f : .25f;

            FilesPreview.color = !string.IsNullOrEmpty(FilesDocumentText.text) ? new Color(alpha, alpha, alpha, 1) : new Color(1, 1, 1, 1);
            FilesPreviewBig.color = !string.IsNullOrEmpty(FilesDocumentText.text) ? new Color(alpha, alpha, alpha, 1) : new Color(1, 1, 1, 1);


            // The small and big mask, border and mask images all follow whether page 0 uses a
            // captured texture.
            FilesPreviewPhotoMask.enabled = CurrentPreviewFile.Pages[0].UseRuntimeTexture;
            FilesPreviewPhotoMaskBig.enabled = FilesPreviewPhotoMask.enabled;
            FilesPreviewPhotoBorder.enabled = FilesPreviewPhotoMask.enabled;
            FilesPreviewPhotoBorderBig.enabled = FilesPreviewPhotoMask.enabled;
            FilesPreviewPhotoMaskImg.enabled = FilesPreviewPhotoMask.enabled;
            FilesPreviewPhotoMaskImgBig.enabled = FilesPreviewPhotoMask.enabled;


            // Sets the text back to full opacity on both copies, so the newly selected file is
            // never shown at a leftover faded alpha.
            var alph = FilesDocumentText.color;
            alph.a = 1;
            FilesDocumentText.color = alph;
            FilesDocumentTextBig.color = alph;

            int maxPageIndex = CurrentPreviewFile.Pages.Length - 1;

            // The flip-pages prompt appears only for multi-page files; maxPageIndex is
            // Pages.Length - 1, so a one-page file gives 0.
            if(maxPageIndex > 0)
                MasterManager.InputManager.ShowInfoButtons(new InputManager.InfoButton("UI_Move", InputManager.PlayerAction.VerticalMovement_LeftStickY), new InputManager.InfoButton("UI_FlipPages", InputManager.PlayerAction.HorizontalMovement_LeftStickX),
                            new InputManager.InfoButton("UI_Confirm", InputManager.PlayerAction.Menu_Confirm_A), new InputManager.InfoButton("UI_Back", InputManager.PlayerAction.Menu_Back_B));
            else
                MasterManager.InputManager.ShowInfoButtons(new InputManager.InfoButton("UI_Move", InputManager.PlayerAction.VerticalMovement_LeftStickY),
                            new InputManager.InfoButton("UI_Confirm", InputManager.PlayerAction.Menu_Confirm_A), new InputManager.InfoButton("UI_Back", InputManager.PlayerAction.Menu_Back_B));

            // The right arrow shows when a page follows and the left arrow when one precedes. Here
            // the page is 0, so the left arrow is off, and a 3-page file (max 2) shows only the
            // right arrow.
            filesPageRightArrow.enabled = maxPageIndex > 0 && !(currentFilePageIndex == maxPageIndex);

            filesPageLeftArrow.enabled = maxPageIndex > 0 && currentFilePageIndex > 0;

            filesPageRightArrowBig.enabled = filesPageRightArrow.enabled;
            filesPageLeftArrowBig.enabled = filesPageLeftArrow.enabled;

            // A prefab page hides the flat preview behind the generated object, and
            // ChangeFilePrefabColor darkens that object to 0.25 grey when text is present,
            // matching the image dimming.
            if (CurrentPreviewFile.Pages[currentFilePageIndex].UsePrefab)
            {
                ShowCurrentFilePrefab(currentFilePageIndex);
                ChangeFilePrefabColor(!string.IsNullOrEmpty(FilesDocumentText.text));
            }
            else
                HideLastFilePrefab();
        }
        else
        {
            // Empty state: placeholder texture, empty label and a "0 / 0" counter, with the
            // arrows, photo frame and any prefab hidden.
            FilesPreview.texture = EmptyFilePreview;
            FilesEmptyText.enabled = true;
            FilesItemsCountText.text = "0 / 0";

            filesPageRightArrow.enabled = false;
            filesPageLeftArrow.enabled = false;

            filesPageRightArrowBig.enabled = filesPageRightArrow.enabled;
            filesPageLeftArrowBig.enabled = filesPageLeftArrow.enabled;


            FilesPreviewPhotoMask.enabled = false;
            FilesPreviewPhotoMaskBig.enabled = FilesPreviewPhotoMask.enabled;
            FilesPreviewPhotoBorder.enabled = FilesPreviewPhotoMask.enabled;
            FilesPreviewPhotoBorderBig.enabled = FilesPreviewPhotoMask.enabled;
            FilesPreviewPhotoMaskImg.enabled = FilesPreviewPhotoMask.enabled;
            FilesPreviewPhotoMaskImgBig.enabled = FilesPreviewPhotoMask.enabled;

            HideLastFilePrefab();
        }


        itemIndex = _index;

        // Hover selection from InitializeFiles and step selection from ScrollFiles pass false
        // here, so they never start a scroll search.
        if (_scrollList)
        {
            ScrollFiles(itemIndex);
        }
    }

    /// <summary>
    /// Moves one page forward or back, clamped to 0..Pages.Length-1. It does nothing while the
    /// inventory is stopped, while a turn is running, or when the list is empty and no file is
    /// expanded. If clamping leaves the page unchanged (next on the last page), no arrows update,
    /// no sound plays and nothing animates.
    /// </summary>
    public void ChangeFilePage(bool _next)
    {
        if (StopInventory || !showingFiles || changingPage || (!showingExpandedFile && totalFiles <1 ))
            return;

        int prevPage = currentFilePageIndex;
        int maxPageIndex = CurrentPreviewFile.Pages.Length - 1;

        if (_next)
        {
            currentFilePageIndex++;

            if (currentFilePageIndex > maxPageIndex)
            {
                currentFilePageIndex = maxPageIndex;
            }
        }

        if (!_next)
        {

            currentFilePageIndex--;

            if (currentFilePageIndex < 0)
            {
                currentFilePageIndex = 0;
            }
        }


        if (currentFilePageIndex != prevPage)
        {
            filesPageRightArrow.enabled = maxPageIndex > 0 && !(currentFilePageIndex == maxPageIndex);
            filesPageLeftArrow.enabled = maxPageIndex > 0 && currentFilePageIndex > 0;


            filesPageRightArrowBig.enabled = filesPageRightArrow.enabled;
            filesPageLeftArrowBig.enabled = filesPageLeftArrow.enabled;

            // Passes the reversed direction and the page being left.
            FileNextPageAnimation(!_next, prevPage);
        }
    }

    /// <summary>
    /// Runs a page turn. It sets changingPage and StopInventory so that paging, selection and
    /// scrolling ignore input until the turn ends. When both the old and the new page have a real
    /// text key (not null, empty or "empty"), the text fades out over 0.15 s, UpdateFilePage runs
    /// as the 0.15 s fade-in starts, and both flags clear on completion. Otherwise the page swaps
    /// at once.
    /// </summary>
    private void FileNextPageAnimation(bool _inverted, int _prevPageIndex)
    {
        changingPage = true;
        StopInventory = true;

        ChangePageSnd.PlayIgnoringPause(Vector3.zero);

        // The sequence is tagged with FilesDocumentText through SetId, so this kills any earlier
        // turn's fade before a new one starts.
        DOTween.Kill(FilesDocumentText);

        if (CurrentPreviewFile.Pages[currentFilePageIndex].Key != "empty" && !string.IsNullOrEmpty(CurrentPreviewFile.Pages[currentFilePageIndex].Key) &&
            CurrentPreviewFile.Pages[_prevPageIndex].Key != "empty" && !string.IsNullOrEmpty(CurrentPreviewFile.Pages[_prevPageIndex].Key))
        {
            // SetUpdate(true) on this sequence runs it on unscaled time, so the fade and the flag
            // reset still complete while Time.timeScale is 0.
            Sequence seq = DOTween.Sequence();

            seq.Append(FilesDocumentText.DOFade(0, .15f));
            seq.Append(FilesDocumentText.DOFade(1, .15f).OnStart(() =>
            {
                UpdateFilePage();

            })).SetId(FilesDocumentText).OnComplete(() =>
            {
                changingPage = false;
                StopInventory = false;
            }).SetUpdate(true).OnUpdate(() =>
            {
                // Each tween update copies the small text's fading color to the big text, so both
                // fade together.
                FilesDocumentTextBig.color = FilesDocumentText.color;
            });
        }
        else
        {
            // Without a fade, both text copies are set to full opacity before the swap.
            var alpha = FilesDocumentText.color;
            alpha.a = 1;
            FilesDocumentText.color = alpha;
            FilesDocumentTextBig.color = FilesDocumentText.color;

            UpdateFilePage();

            changingPage = false;
            StopInventory = false;
        }
    }


    /// <summary>
    /// Loads page currentFilePageIndex into both previews, applying the same texture, dimming,
    /// title and photo-frame rules that SelectFile applies to page 0.
    /// </summary>
    private void UpdateFilePage()
    {
        FilesPreview.texture = CurrentPreviewFile.Pages[currentFilePageIndex].UseRuntimeTexture ? GetFileRuntimeTexture(CurrentPreviewFile.Pages[currentFilePageIndex].RuntimeTextureID) : CurrentPreviewFile.Pages[currentFilePageIndex].Texture;

        string documentText = MasterManager.LocalizationManager.GetString(CurrentPreviewFile.Pages[currentFilePageIndex].Key);

        FilesDocumentText.text = documentText;
        FilesDocumentTitleText.text = MasterManager.LocalizationManager.GetString(CurrentPreviewFile.NameKey, true);

        FilesDocumentText.alignment = TextAlignmentOptions.Justified;
        FilesDocumentTextBig.alignment = FilesDocumentText.alignment;


        float alpha = CurrentPreviewFile.Pages[currentFilePageIndex].UseRuntimeTexture ? .5f : .25f;

        FilesPreview.color = !string.IsNullOrEmpty(FilesDocumentText.text) ? new Color(alpha, alpha, alpha, 1) : new Color(1, 1, 1, 1);
        FilesPreviewBig.color = !string.IsNullOrEmpty(FilesDocumentText.text) ? new Color(alpha, alpha, alpha, 1) : new Color(1, 1, 1, 1);

        FilesPreviewBig.texture = FilesPreview.texture;
        FilesDocumentTextBig.text = FilesDocumentText.text;
        FilesDocumentTitleTextBig.text = MasterManager.LocalizationManager.GetString(CurrentPreviewFile.NameKey, true);

        FilesPreviewPhotoMask.enabled = CurrentPreviewFile.Pages[currentFilePageIndex].UseRuntimeTexture;
        FilesPreviewPhotoMaskBig.enabled = FilesPreviewPhotoMask.enabled;
        FilesPreviewPhotoBorder.enabled = FilesPreviewPhotoMask.enabled;
        FilesPreviewPhotoBorderBig.enabled = FilesPreviewPhotoMask.enabled;
        FilesPreviewPhotoMaskImg.enabled = FilesPreviewPhotoMask.enabled;
        FilesPreviewPhotoMaskImgBig.enabled = FilesPreviewPhotoMask.enabled;


        // ShowCurrentFilePrefab and HideLastFilePrefab return early while StopInventory is set,
        // and a page turn sets it. The flag is cleared so the prefab swap still happens, then
        // restored so the turn keeps blocking input until it completes.
        bool stopInventory = StopInventory;
        StopInventory = false;

        if (CurrentPreviewFile.Pages[currentFilePageIndex].UsePrefab)
        {
            ShowCurrentFilePrefab(currentFilePageIndex);
            ChangeFilePrefabColor(!string.IsNullOrEmpty(FilesDocumentText.text));
        }
        else
            HideLastFilePrefab();

        StopInventory = stopInventory;
    }

    /// <summary>
    /// Builds 36 list slots by cloning FilesItemRef under its own parent. Each clone gets its
    /// index, starts marked Empty, selects itself on hover without scrolling, and expands the file
    /// on click. Setting requestFilesUpdate makes the next UpdateFilesList fill the slots from the
    /// player's files.
    /// </summary>
    private void InitializeFiles()
    {
        FilesItems = new ItemFile[36];
        for (int i = 0; i < FilesItems.Length; i++)
        {
            GameObject refItem = FilesItemRef;
            var parent = refItem.transform.parent;
            ItemFile newItem = Instantiate(refItem, parent).GetComponent<ItemFile>();
            newItem.Empty = true;
            newItem.Index = i;

            EventTrigger.Entry entryClick = new EventTrigger.Entry()
            {
                eventID = EventTriggerType.PointerEnter
            };

            entryClick.callback.AddListener((BaseEventData data) =>
            {
                // The lambda captures newItem and reads its Index when the event fires.
                SelectFile(newItem.Index, true, false);
            });

            newItem.EventTrigger.triggers.Add(entryClick);


            EventTrigger.Entry entryPointerClick = new EventTrigger.Entry()
            {
                eventID = EventTriggerType.PointerClick
            };

            entryPointerClick.callback.AddListener((BaseEventData data) =>
            {
                ExpandFileFromClick((PointerEventData)data);
            });

            newItem.EventTrigger.triggers.Add(entryPointerClick);



            FilesItems[i] = newItem;
            // Each slot starts with its selector animation stopped.
            FilesItems[i].doingAnim = true;
            FilesItems[i].StopSelectorAnimation();
        }

        requestFilesUpdate = true;
    }
    

    /// <summary>
    /// Captures a still image for a page that uses a captured texture. FilesCamera is aligned to
    /// the game camera (same culling mask, position and rotation, with the field of view widened by
    /// 12), rendered into its target texture, read into an RGB24 Texture2D without mipmaps,
    /// compressed, and stored under _id. An id that is already stored returns early, so the first
    /// capture for an id is kept.
    /// </summary>
    public void AddFileRuntimeTexture(IInspectable _inspectable, string _id)
    {
        if(runtimeFileTextures.ContainsKey(_id))
        {
            return;
        }

        // ReadPixels reads from RenderTexture.active, so the camera's target is made active for
        // the read and the previously active texture is restored afterwards.
        RenderTexture oldRTexture = RenderTexture.active;

        MasterManager.Scene.Player.FilesCamera.cullingMask = MasterManager.Scene.Player.GameCamera.CameraComponent.cullingMask;

        MasterManager.Scene.Player.FilesCamera.transform.position = MasterManager.Scene.Player.GameCamera.CameraComponent.transform.position;
        MasterManager.Scene.Player.FilesCamera.transform.rotation = MasterManager.Scene.Player.GameCamera.CameraComponent.transform.rotation;
        // For example, a game view at 60 is captured at 72.
        MasterManager.Scene.Player.FilesCamera.fieldOfView = MasterManager.Scene.Player.GameCamera.CameraComponent.fieldOfView + 12;

        RenderTexture.active = MasterManager.Scene.Player.FilesCamera.targetTexture;
        MasterManager.Scene.Player.FilesCamera.Render();

        Texture2D image = new Texture2D(MasterManager.Scene.Player.FilesCamera.targetTexture.width, MasterManager.Scene.Player.FilesCamera.targetTexture.height, TextureFormat.RGB24, false);
        image.ReadPixels(new Rect(0, 0, MasterManager.Scene.Player.FilesCamera.targetTexture.width, MasterManager.Scene.Player.FilesCamera.targetTexture.height), 0, 0);
        image.Apply();

        RenderTexture.active = oldRTexture;

        image.wrapMode = TextureWrapMode.Clamp;
        image.filterMode = FilterMode.Bilinear;
        // Compress(false) uses the faster, lower-quality compression mode.
        image.Compress(false);

        runtimeFileTextures.Add(_id, image);
    }

    /// <summary>
    /// Returns the capture stored under _id, or logs an error and returns null. The preview then
    /// receives a null texture.
    /// </summary>
    public Texture2D GetFileRuntimeTexture(string _id)
    {
        if (runtimeFileTextures.ContainsKey(_id))
        {
            return runtimeFileTextures[_id];
        }

        Debug.LogError("Runtime File Texture: " + _id + " is missing");

        return null;
    }

    /// <summary>
    /// Makes _file the current preview file, which the private AddFile reads.
    /// </summary>
    public void AddFile(FileObject _file)
    {
        CurrentPreviewFile = _file;

        AddFile();
    }

    /// <summary>
    /// Registers CurrentPreviewFile. It counts the file, decrements the room's remaining puzzle
    /// components, and inserts the file at index 0 of Player.Files so that slot 0 is the newest. It
    /// then flags a redraw, turns on both alert images and queues a notification. If the "files"
    /// tip is due (tips enabled and not yet shown), the notification waits until the tip completes;
    /// otherwise it shows at once.
    /// </summary>
    private void AddFile()
    {
        totalFiles++;
        MasterManager.Scene.CurrentRoom.PuzzleComponentsLeft--;

        MasterManager.Scene.Player.Files.Insert(0, CurrentPreviewFile);
        requestFilesUpdate = true;

        FileAlert1Img.enabled = true;
        FileAlert2Img.enabled = true;

        // The handler reads CurrentPreviewFile when it runs, not when it is created, so a
        // notification delayed by the tip names whichever file is current at that moment.
        UnityEngine.Events.UnityAction onTipCompleteHandler = delegate
        {
            ShowNotification(NotificationIcons[0], MasterManager.LocalizationManager.GetString("UI_FIleNotification") + " <color=" + MasterManager.LocalizationManager.HexYellowColor +">"+
                MasterManager.LocalizationManager.GetString(CurrentPreviewFile.NameKey, true) + "</color> ");
        };

        string tipID = "files";

        if (MasterManager.SaveGameManager.CurrentData.ShowTips() && !MasterManager.Tips.TipsShown.Contains(tipID))
        {
            MasterManager.Tips.ShowTip(tipID, false, onTipCompleteHandler);
        }
        else
        {
            onTipCompleteHandler?.Invoke();
        }

    }


    /// <summary>
    /// Runs only when a redraw was requested, and clears the request first. Slots below totalFiles
    /// show the matching player file's name key and are activated; the other slots are deactivated.
    /// SetActive and Empty change only when the state differs, and the hover and click trigger is
    /// enabled only on filled slots. Slot 0 with no files gets "UI_Empty"; other unused slots get
    /// "empty".
    /// </summary>
    private void UpdateFilesList()
    {
        if (!requestFilesUpdate)
            return;

        if (requestFilesUpdate)
        {
            requestFilesUpdate = false;
        }

        int finalIndex = totalFiles - 1;

        for (int i = 0; i < FilesItems.Length; i++)
        {
            FilesItems[i].StopSelectorAnimation();
            FilesItems[i].EventTrigger.enabled = i <= finalIndex;

            if (i <= finalIndex)
            {
                FilesItems[i].Text.StringKey = MasterManager.Scene.Player.Files[i].NameKey;

                if (FilesItems[i].Empty)
                {
                    FilesItems[i].gameObject.SetActive(true);
                    FilesItems[i].Empty = false;
                }
            }
            else
            {
                FilesItems[i].Text.StringKey = (i == 0 && totalFiles == 0) ? "UI_Empty" : "empty";

                if (!FilesItems[i].Empty)
                {
                    FilesItems[i].gameObject.SetActive(false);
                    FilesItems[i].Empty = true;

                }
            }
        }
    }

    /// <summary>
    /// Shifts the grid by one row offset. Moving forward needs some slot with a negative MaskValue
    /// against the mask points, and moving back needs one with a positive value; otherwise it
    /// returns without moving. With _maintainIndex false, the selection also steps by one within
    /// bounds, silently and without scrolling. Afterwards the grid snaps back to its default
    /// position if it is below it, or if fewer than 12 files exist and it has moved at all, so a
    /// 5-file list never stays scrolled.
    /// </summary>
    private void ScrollFiles(bool _next, bool _maintainIndex = true)
    {
        if (StopInventory || showingExpandedFile) return;


        if (_next)
        {
            bool visibleFound = false;

            for (int i = 0; i < FilesItems.Length; i++)
            {
                var maskValue = FilesItems[i].MaskValue(FilesMaskTopPoint, FilesMaskBottomPoint);

                if (maskValue < 0)
                {
                    visibleFound = true;
                    break;
                }
            }

            if (visibleFound)
            {
                if (!_maintainIndex && itemIndex < totalFiles - 1)
                    SelectFile(itemIndex + 1, false, false);

                FilesGrid.anchoredPosition += Vector2.up * fileItemGridOffset;
            }
            else
            {
                return;
            }
        }

        if (!_next)
        {
            bool visibleFound = false;

            for (int i = 0; i < FilesItems.Length; i++)
            {
                var maskValue = FilesItems[i].MaskValue(FilesMaskTopPoint, FilesMaskBottomPoint);

                if (maskValue > 0)
                {
                    visibleFound = true;
                    break;
                }
            }

            if (visibleFound)
            {
                if (!_maintainIndex && itemIndex > 0)
                    SelectFile(itemIndex - 1, false, false);

                FilesGrid.anchoredPosition += Vector2.down * fileItemGridOffset;
            }
            else
            {
                return;
            }
        }



        if (FilesGrid.anchoredPosition.y < filesGridDefaultPosition.y || (totalFiles < 12 && FilesGrid.anchoredPosition.y != filesGridDefaultPosition.y))
        {
            FilesGrid.anchoredPosition = filesGridDefaultPosition;
        }
    }
    /// <summary>
    /// Returns if the slot is already visible; otherwise replaces any running search coroutine so
    /// only one scroll search runs.
    /// </summary>
    private void ScrollFiles(int _fileIndex)
    {
        if (StopInventory || showingExpandedFile) return;

        if (FilesItems[_fileIndex].IsVisible(FilesMaskTopPoint, FilesMaskBottomPoint))
            return;

        if (scrollSearchFile != null)
            StopCoroutine(scrollSearchFile);

        scrollSearchFile = StartCoroutine(ScrollFileSearch(FilesItems[_fileIndex]));
    }

    /// <summary>
    /// Scrolls one row per frame, choosing the direction from the sign of the slot's MaskValue,
    /// until the slot is visible. If ScrollFiles refuses to move (StopInventory set or a file
    /// expanded), the loop keeps polling each frame until it is replaced or the slot becomes
    /// visible.
    /// </summary>
    private System.Collections.IEnumerator ScrollFileSearch(ItemFile _file)
    {
        while (!_file.IsVisible(FilesMaskTopPoint, FilesMaskBottomPoint))
        {
            var maskValue = _file.MaskValue(FilesMaskTopPoint, FilesMaskBottomPoint);

            ScrollFiles(maskValue < 0);

            yield return null;
        }
    }

    /// <summary>
    /// Only the left button scrolls, and only while the Files tab is showing.
    /// </summary>
    private void ScrollFilesFromClick(PointerEventData _data, bool _next)
    {
        if (!showingFiles) return;

        if (_data.button == PointerEventData.InputButton.Left)
        {
            ScrollFiles(_next);
        }
    }


    /// <summary>
    /// Only a left click expands the file, and only while the Files tab is showing.
    /// </summary>
    private void ExpandFileFromClick(PointerEventData _data)
    {
        if (!showingFiles) return;

        if (_data.button == PointerEventData.InputButton.Left)
        {
            ExpandFile(true, false, false);
        }
    }
    
    /// <summary>
    /// Hides the flat preview by setting both canvas group alphas to 0, deactivates the previously
    /// shown object, and takes this page's object from the array built by AddFilePrefab. It does
    /// nothing while StopInventory is set.
    /// </summary>
    private void ShowCurrentFilePrefab(int _page)
    {
        if (StopInventory)
            return;

        FilesPreviewCanvasGroup.alpha = 0;
        FilesPreviewCanvasGroupBig.alpha = 0;

        if (lastFilePrefab != null)
            lastFilePrefab.GOPreview.SetActive(false);


        lastFilePrefab = filePrefabs[CurrentPreviewFile][_page];

        var prefabObjectTransform = lastFilePrefab.GOPreview.transform;

        // One object serves both views, so it is reparented to whichever view is currently
        // interactable and its local transform is reset.
        if (FilesBigGroupAlpha.interactable)
        {
            prefabObjectTransform.parent = FilesPreviewPrefabParentBig;
            prefabObjectTransform.localPosition = Vector3.zero;
            prefabObjectTransform.localRotation = Quaternion.identity;
            prefabObjectTransform.localScale = Vector3.one;
        }
        else
        {
            prefabObjectTransform.parent = FilesPreviewPrefabParent;
            prefabObjectTransform.localPosition = Vector3.zero;
            prefabObjectTransform.localRotation = Quaternion.identity;
            prefabObjectTransform.localScale = Vector3.one;
        }

        lastFilePrefab.GOPreview.SetActive(true);
    }

    /// <summary>
    /// Sets every canvas renderer of the shown object to 0.25 grey when _black is true and to white
    /// otherwise. It reads lastFilePrefab, so it must follow ShowCurrentFilePrefab.
    /// </summary>
    private void ChangeFilePrefabColor(bool _black)
    {
        Color color = new Color(1, 1, 1, 1);
        Color blackColor = new Color(.25f, .25f, .25f, 1);

        for (int i = 0; i < lastFilePrefab.File.CanvasRenderers.Length; i++)
        {
            lastFilePrefab.File.CanvasRenderers[i].SetColor(_black ? blackColor : color);
        }
    }

    /// <summary>
    /// Deactivates the shown object and restores full alpha on the flat preview. lastFilePrefab is
    /// kept, so a later show deactivates it again without harm. It does nothing while StopInventory
    /// is set.
    /// </summary>
    private void HideLastFilePrefab()
    {
        if (StopInventory)
            return;

        if (lastFilePrefab != null)
            lastFilePrefab.GOPreview.SetActive(false);


        FilesPreviewCanvasGroup.alpha = 1;
        FilesPreviewCanvasGroupBig.alpha = 1;
    }

    /// <summary>
    /// Pre-builds preview objects for a file, but only when page 0 uses a prefab; otherwise the
    /// file is skipped, even if later pages use one. Each prefab page's object is instantiated
    /// under FilesPreviewPrefabParent, its transform is reset, it is generated, and it is stored at
    /// that page's index; pages without a prefab stay null. Pages [A, A, B] give two instances,
    /// with pages 0 and 1 sharing one.
    /// </summary>
    public void AddFilePrefab(FileObject _fileObject)
    {
        if (!_fileObject.Pages[0].UsePrefab)
            return;

        // Despite its name, this holds the page count, not the last index.
        int maxPageIndex = _fileObject.Pages.Length;
        FilePrefab[] filePrefabArray = new FilePrefab[maxPageIndex];
        GameObject lastAddedPrefab = null;
        FilePrefab lastFilePrefab = null;

        for (int j = 0; j < maxPageIndex; j++)
        {
            if (_fileObject.Pages[j].UsePrefab)
            {
                var goPrefab = _fileObject.Pages[j].Prefab.gameObject;

                // The comparison is only with the last prefab seen, so [A, B, A] makes three
                // instances while [A, text, A] shares one, because pages without a prefab don't
                // reset lastAddedPrefab.
                if (lastAddedPrefab == goPrefab)
                {
                    filePrefabArray[j] = lastFilePrefab;
                    continue;
                }


                lastAddedPrefab = goPrefab;

                ProceduralFile previewFile = Instantiate(goPrefab).GetComponent<ProceduralFile>();
                previewFile.transform.parent = FilesPreviewPrefabParent;

                previewFile.transform.localPosition = Vector3.zero;
                previewFile.transform.localRotation = Quaternion.identity;
                previewFile.transform.localScale = Vector3.one;


                previewFile.GenerateFile();

                FilePrefab filePrefab = new FilePrefab()
                {
                    GOPreview = previewFile.gameObject,
                    File = previewFile,
                };


                filePrefabArray[j] = filePrefab;
                lastFilePrefab = filePrefab;
            }
        }

        filePrefabs.Add(_fileObject, filePrefabArray);
    }
    #endregion
}
