/*
 * Drives the game's menu screens: the main or pause option list, the tabbed settings panel, the
 * tips browser, the yes/no and key-capture prompts, the credits and end-card text, and full-screen
 * black and white fades. Update reads input each frame and routes it by priority. An open prompt
 * takes all input first, then the tips list, then whichever layer menuLayerIndex names (0 main
 * options, 1 settings, 2 tips). Settings edits go into newConfig, which is snapshotted into
 * previousConfig when the panel opens and into defaultConfig at startup; only SetConfig pushes a
 * config into the saved data and applies it through the Set*Settings methods. Key rebinding writes
 * straight into the keyboard and mouse controller maps of the Rewired input library and then reads
 * those maps back into the config, so the maps decide what the config shows.
 */
using DG.Tweening;
using System;
using MireZo;
using TMPro;
using UnityEngine;
using UnityEngine.Audio;
using UnityEngine.Events;
using UnityEngine.EventSystems;
using UnityEngine.UI;
using Rewired;
using System.Collections;
using System.Collections.Generic;

/// <summary>
/// Manager that handles the all menu panels and its animations.
/// </summary>
public class GameMenu : MonoBehaviour
{
    /// <summary>
    /// Receives the master volume in decibels from SetVolume(UserData.Config), through the
    /// parameter named in exposedVolumeParameter.
    /// </summary>
    public AudioMixer AudioMixer;
    public CanvasGroup MenuGroup;
    /// <summary>
    /// Backing value for the MenuGroup fade in ToggleMenu. The tween animates this float and copies
    /// it to MenuGroup.alpha on each update, so it is reset together with the group alpha in Awake,
    /// ResetMenu and InitMenu; otherwise the next fade would start from a stale value.
    /// </summary>
    float menuGroupAlpha;
    public GraphicRaycaster Raycaster;
    /// <summary>
    /// Records whether Raycaster was off before ShowConfirmationMsg or ShowKeybindingMsg forced it
    /// on. CloseConfirmationMsg and CloseKeybindingMsg restore Raycaster.enabled from it, so a
    /// prompt shown while the menu is hidden still takes mouse input and leaves the raycaster as it
    /// found it.
    /// </summary>
    bool raycasterWasDisabled = false;
    public AudioMixerSnapshot NormalAudioSnapshot;

    float globalVolume;

    /// <summary>
    /// Rich-text color tag that ShowConfirmationMsg wraps around the prompt description and closes
    /// with "&lt;/color&gt;".
    /// </summary>
    readonly string fadeWhiteColor = "<color=#B2B2B2>";
    public readonly string exposedVolumeParameter = "Master Volume";
    [Space]
    readonly string exposedPitchParameter = "SfxPitch";
    readonly string exposedVolumeSFXParameter = "SfxVolume";
    readonly string exposedVolumeBGMParameter = "BgmVolume";

    /// <summary>
    /// True while the menu accepts navigation. ToggleMenu sets it, and ExitToMainMenu and
    /// ExitToDesktop clear it. Update stops before all menu navigation when it is false, but the
    /// prompts, credits skipping and the hold-key toggles are handled before that check.
    /// </summary>
    public bool UsingMenu = true;

    [Space]
    public TMP_FontAsset RegularFont;
    public TMP_FontAsset BoldFont;
    [Space]
    public Image InGameMenuBlackBG;
    /// <summary>
    /// Backing value for the confirmation prompt fade. It works the same way as menuGroupAlpha and
    /// is reset with the group in ResetMenu and InitMenu.
    /// </summary>
    float confirmationMsgGroupAlpha;
    public CanvasGroup ConfirmationMsgGroup;
    public TextMeshProUGUI ConfirmationMsgTitle;
    public TextMeshProUGUI ConfirmationMsgDescription;
    public EventTrigger ConfirmationMsgYesBtn;
    public EventTrigger ConfirmationMsgNoBtn;
    public TextMeshProUGUI ConfirmationMsgYesTxt;
    public TextMeshProUGUI ConfirmationMsgNoTxt;
    public TextMeshProUGUI TotalRunsTimeTxt, TriesTxt;
    public Transform ConfirmationMsgCursorTrf;
    public Transform ConfirmationMsgYesTrf;
    public Transform ConfirmationMsgNoTrf;
    public Image ConfirmationMsgCursorImg;

    [Space]
    public TextMeshProUGUI VersionWatermark;

    /// <summary>
    /// Backing value for the key-capture prompt fade. Update also reads it and accepts a captured
    /// key only once it reaches 0.4, so keys arriving at the very start of the fade-in are ignored.
    /// </summary>
    float keybindingMsgGroupAlpha = 0f;
    public CanvasGroup KeybindingMsgGroup;
    public TextMeshProUGUI KeybindingMsgDescription;

    [Header("Main Options")]
    [Space]
    public Transform MainOptionsCursorTrf;
    public Image MainOptionsCursorImg;
    /// <summary>
    /// Options shown when no gameplay scene exists (MasterManager.Scene is null). InGameOptions are
    /// shown when a scene exists. mainOptionsIndex indexes whichever of the two sets is active.
    /// </summary>
    public MenuOption[] MenuOptions;
    public MenuOption[] InGameOptions;
    /// <summary>
    /// Index of the highlighted main option. SelectMainOption plays the move sound only when it
    /// changes.
    /// </summary>
    int mainOptionsIndex = 0;
    /// <summary>
    /// When true, Update returns at once on the next frame and clears it, and SelectMainOption and
    /// ConfirmMainOption ignore calls until then. ShowTips(false) and CloseOptionMenu set it so the
    /// same press that closed those panels is not read again by the main option list.
    /// </summary>
    bool ignoreFrameMainOptions = false;
    
    [Header("Options Tab")]
    [Space]
    public Transform OptionTabsCursorTrf;
    public Image OptionTabsCursorImg;
    public Transform ParameterCursorTrf;
    public Image ParameterCursorImg;
    public Image ParameterCursorGridImg;
    public Transform ParameterCursorGridTrf;
    /// <summary>
    /// One settings tab: its header option, the parameters listed in it, and the canvas group shown
    /// while the tab is selected. Parameter order matters, because SelectParameter and Update
    /// navigate by array index, and a tab whose Tab is marked Grid is stepped two entries per row.
    /// </summary>
    [System.Serializable]
    public struct OptionTab
    {
        public MenuOption Tab;
        public MenuOptionParameter[] Parameters;
        public CanvasGroup TabCanvas;
    }
    public OptionTab[] OptionTabs;
    public CanvasGroup OptionsCanvas;
    float optionsCanvasAlpha = 0f;
    int optionTabIndex = 0;
    int optionParameterIndex = 0;
    /// <summary>
    /// Raised when a setting edit needs a save prompt. Update asks whether to save on Cancel when
    /// it is true, and the confirm and decline handlers clear it. OnConfirmResetConfig and key
    /// capture set it directly.
    /// </summary>
    public bool ValueChanged = false;
    /// <summary>
    /// Layer that receives input: 0 for the main option list, 1 for the settings panel, 2 for the
    /// tips browser. Most handlers check it before acting, and ShowTips, OpenOptionMenu and
    /// CloseOptionMenu are the places that change it.
    /// </summary>
    int menuLayerIndex = 0;
    [Space]
    public MenuSelectorParameter[] SelectorParameters;
    /// <summary>
    /// Index 0 carries volume and index 1 camera sensitivity, matching the slider ids in
    /// OnSliderValueChanged and the SetFakeValue calls in SetConfig. Only slider 0 also drives
    /// SetVolume.
    /// </summary>
    public MenuSliderParameter[] SliderParameters;

    [Space]
    public Image GamepadImg;
    public Sprite XboxSpr;
    public Sprite Ps4Spr;

    [Space]
    public AudioObject MoveSelectorSnd;
    public AudioObject ConfirmSnd;
    public AudioObject BackSnd;
    public AudioObject PageSnd;

    [Space]
    public Image BlackScreen;
    public Image WhiteScreen;

    [Header("Credits")]
    public GameObject CreditsGO;
    public TextMeshProUGUI CreditsText;
    public Transform CreditsTextTrf;
    public Transform CreditsStartPosition;
    public Transform CreditsEndPosition;
    /// <summary>
    /// Seconds the credits text takes to travel from CreditsStartPosition to CreditsEndPosition.
    /// The move uses a linear ease, so the speed is constant.
    /// </summary>
    public float CreditsTime = 20f;
    /// <summary>
    /// Invoked once by CreditsEnd and then cleared, so a handler added for one credits run does not
    /// fire on the next.
    /// </summary>
    public UnityAction OnCreditsEnd;
    public MultiAudioSource CreditsMusic;
    /// <summary>
    /// True from ShowCredits until CreditsEnd. Update handles skipping only while this and
    /// canSkipCredits are both true.
    /// </summary>
    bool showingCredits = false;
    /// <summary>
    /// The text move started by ShowCredits. Update completes it early on a confirmed skip, which
    /// runs CreditsEnd through its OnComplete.
    /// </summary>
    Tween creditsTween = null;
    /// <summary>
    /// Backing value of the one-second unlock tween. Its completion sets canSkipCredits, so skip
    /// input is ignored during the first second of the credits.
    /// </summary>
    float canSkipCreditsTime = 0f;
    bool canSkipCredits = false;
    /// <summary>
    /// True during the two-second window after the first skip press, while the skip prompt is
    /// shown. A second press inside the window ends the credits; when the window expires, the
    /// prompt hides and a new press starts over.
    /// </summary>
    bool skipCredits = false;
    float skipCreditsTime = 0f;

    [Space]
    public TextMeshProUGUI ToBeContinuedText;
    public TextMeshProUGUI ThanksForPlayingText;
    public UnityAction OnThanksForPlayingEnd;

    #region TIPS TAB

    [Header("Tips Tab")]
    [Space]
    public Canvas FilesCanvas;
    public CanvasGroup FilesGroupAlpha;
    /// <summary>
    /// Backing value for the tips panel fade in ShowTips. It is copied to FilesGroupAlpha.alpha on
    /// each update.
    /// </summary>
    float filesGroupAlpha = 0f;
    public GameObject FilesItemRef;
    public RectTransform FilesGrid;
    /// <summary>
    /// Scroll origin of the tips grid. It is never reassigned in this class, so ShowTips and the
    /// clamp at the end of ScrollFiles return the grid to anchored position (0,0).
    /// </summary>
    Vector2 filesGridDefaultPosition = Vector2.zero;
    /// <summary>
    /// Distance the tips grid moves for each scroll step in ScrollFiles.
    /// </summary>
    readonly float fileItemGridOffset = 112.76193f;
    public RectTransform FilesMaskTopPoint;
    public RectTransform FilesMaskBottomPoint;
    /// <summary>
    /// Replaced by InitializeFiles with 36 fresh entries, whatever the inspector held.
    /// </summary>
    public ItemFile[] FilesItems;
    public Image TipRightArrow, TipLeftArrow;
    public TextMeshProUGUI FilesItemsCountText;
    /// <summary>
    /// Selected tip. The value -1 makes the next SelectFile count as a change, so it reloads that
    /// tip from its first page.
    /// </summary>
    int itemIndex = 0;
    /// <summary>
    /// The entry whose selector animation is running. SelectFile stops it before starting the
    /// animation on the newly selected entry.
    /// </summary>
    ItemFile prevSelectedItemFile = null;
    /// <summary>
    /// UpdateFilesList does nothing unless this flag is set, and it clears the flag when it runs.
    /// InitializeFiles and ShowTips(true) set it.
    /// </summary>
    bool requestFilesUpdate = false;
    /// <summary>
    /// Gate for SelectFile and both ScrollFiles overloads, which return at once while the tips
    /// browser is closed.
    /// </summary>
    bool showingFiles = false;
    [Space]
    public Image PreviewImg;
    public LocalizedText Title;
    public LocalizedText Content;
    public TextMeshProUGUI Pages;
    public Image ButtonsBackImg;
    /// <summary>
    /// Current page of the selected tip. SelectFile sets it to -1 so that the following
    /// ChangeTipPage(true) lands on page 0.
    /// </summary>
    int tipPageIndex = 0;

    /// <summary>
    /// A button-hint slot on a tip page: the object to toggle, its localized label and its glyph
    /// display.
    /// </summary>
    [System.Serializable]
    public struct BtnGlyph
    {
        public GameObject GO;
        public LocalizedText ButtonName;
        public InfoGlyph Glyphs;
    }

    /// <summary>
    /// Slots used when a page has several hints; hint i goes to Buttons[i]. The single Button slot
    /// is used when a page has exactly one hint.
    /// </summary>
    public BtnGlyph[] Buttons;
    [Space]
    public BtnGlyph Button;
    public CanvasGroup ButtonsAlphaGroup;

    /// <summary>
    /// Loops the hint group forever: 1.4 s visible, 0.25 s fade out, 1.4 s hidden, 0.25 s fade in,
    /// for a 3.3 s cycle. It runs on unscaled time, and its id is the group itself so the DOKill
    /// calls here and in StopButtonsFade remove it.
    /// </summary>
    void StartButtonsFade()
    {
        // Killing first keeps page turns from stacking several loops on the same group. Resetting
        // alpha to 1 restarts each new page's cycle fully visible.
        ButtonsAlphaGroup.DOKill();
        ButtonsAlphaGroup.alpha = 1f;
        var tween = DOTween.Sequence();
        tween.AppendInterval(1.4f);
        tween.Append(ButtonsAlphaGroup.DOFade(0f, 0.25f));
        tween.AppendInterval(1.4f);
        tween.Append(ButtonsAlphaGroup.DOFade(1f, 0.25f));
        tween.SetUpdate(true);
        tween.SetLoops(-1, LoopType.Restart);
        tween.SetId(ButtonsAlphaGroup);
    }

    void StopButtonsFade()
    {
        // Stops the blinking loop and leaves the hints fully hidden for pages without buttons.
        ButtonsAlphaGroup.DOKill();
        ButtonsAlphaGroup.alpha = 0f;
    }

    void HideImg()
    {
        // Deactivates every hint slot before ChangeTipPage shows the ones the new page needs. This
        // keeps hints from a page with more buttons from staying on screen.
        for (int i = 0; i < Buttons.Length; i++)
        {
            if (Buttons[i].GO.activeSelf)
            {
                Buttons[i].GO.SetActive(false);
            }
        }
        if (Button.GO.activeSelf)
        {
            Button.GO.SetActive(false);
        }
    }

    void ShowTipButton(TipsManager.Tip.TipPage.TipButton _btn, int _index, int _length)
    {
        // With one hint the single Button slot is used; with two or more, hint _index goes to
        // Buttons[_index]. Example: a page with 2 hints fills Buttons[0] and Buttons[1] and leaves
        // Button hidden. Buttons needs at least as many slots as the longest page has hints.
        if (_length > 1)
        {
            Buttons[_index].GO.SetActive(true);
            // The glyph is built with an empty key and only the tip's action. The visible label
            // comes from the StringKey set on the next line.
            Buttons[_index].Glyphs.InfoButton = new InputManager.InfoButton(string.Empty, _btn.actionGlyph);
            Buttons[_index].ButtonName.StringKey = _btn.infoKey;
        }
        else
        {
            Button.GO.SetActive(true);
            Button.Glyphs.InfoButton = new InputManager.InfoButton(string.Empty, _btn.actionGlyph);
            Button.ButtonName.StringKey = _btn.infoKey;
        }
    }

    void InitializeFiles()
    {
        // Clones FilesItemRef 36 times under the reference's own parent, so the list can show at
        // most 36 tips. Each clone gets its index, a hover entry that selects it without sound or
        // scrolling, and a click entry that advances the page with wrap-around. The method ends by
        // requesting a refresh for the next UpdateFilesList.
        FilesItems = new ItemFile[36];
        for (int i = 0; i < FilesItems.Length; i++)
        {

            GameObject refGO = FilesItemRef;
            Transform prefab = refGO.transform.parent;

            // The clones copy the reference's active state. UpdateFilesList later activates only
            // the entries that receive a tip.
            ItemFile _newItem = GameObject.Instantiate(refGO, prefab).GetComponent<ItemFile>();

            // Empty starts true so that UpdateFilesList activates an entry the first time a tip
            // fills it.
            _newItem.Empty = true;
            _newItem.Index = i;

            var pointer1 = new EventTrigger.Entry();
            pointer1.eventID = EventTriggerType.PointerEnter;
            // _newItem is declared inside the loop, so each lambda captures its own entry and
            // selects its own index.
            pointer1.callback.AddListener((data) => { SelectFile(_newItem.Index, true, false); });
            _newItem.EventTrigger.triggers.Add(pointer1);

            var pointer2 = new EventTrigger.Entry();
            pointer2.eventID = EventTriggerType.PointerClick;
            // A click always turns pages of the currently selected tip. The hover entry above is
            // what makes the clicked entry the selected one before the click arrives.
            pointer2.callback.AddListener((data) => { ChangeTipPage(true, true); });
            _newItem.EventTrigger.triggers.Add(pointer2);

            FilesItems[i] = _newItem;
            FilesItems[i].doingAnim = true;
            FilesItems[i].StopSelectorAnimation();
        }
        requestFilesUpdate = true;
    }

    public void ShowTips(bool _toggle)
    {
        // Opens (true) or closes (false) the tips browser, moving input to layer 2 or back to
        // layer 0. Both directions reset the grid scroll and crossfade the files group over 0.25 s
        // on unscaled time.
        if (_toggle)
        {
            menuLayerIndex = 2;
        }
        else
        {
            menuLayerIndex = 0;
        }

        showingFiles = _toggle;
        FilesCanvas.enabled = _toggle;
        // Resetting the scroll on both open and close makes the list start at the top each time it
        // is reopened.
        FilesGrid.anchoredPosition = filesGridDefaultPosition;
        FilesGroupAlpha.interactable = _toggle;
        FilesGroupAlpha.blocksRaycasts = _toggle;

        // Id 129 tags this fade only. Killing it stops a half-finished open or close before the
        // new fade starts from the current filesGroupAlpha.
        DOTween.Kill(129);
        // Alpha jumps to the opposite end here, but the first OnUpdate replaces it with
        // filesGroupAlpha, so the visible fade actually starts from that backing value.
        FilesGroupAlpha.alpha = _toggle ? 0f : 1f;
        DOTween.To(() => filesGroupAlpha, x => filesGroupAlpha = x, _toggle ? 1f : 0f, 0.25f).SetEase(Ease.OutCirc).SetUpdate(true).SetId(129)
            .OnUpdate(() => { FilesGroupAlpha.alpha = filesGroupAlpha; });

        if (_toggle)
        {
            requestFilesUpdate = true;
            // Refreshes the entries from the current tip list before anything is selected.
            UpdateFilesList();
            // Set to -1 so SelectFile(0) counts as a change and loads page 0 of the first tip.
            // With an empty tip list, ChangeTipPage returns at its range check and the content
            // panel is left as it was.
            itemIndex = -1;
            SelectFile(0, false, true);
            MasterManager.InputManager.ShowInfoButtons(
                    new InputManager.InfoButton("UI_Move", InputManager.PlayerAction.VerticalMovement_LeftStickY),
                    new InputManager.InfoButton("UI_FlipPages", InputManager.PlayerAction.HorizontalMovement_LeftStickX),
                    new InputManager.InfoButton("UI_Back", InputManager.PlayerAction.Menu_Back_B)
                    );
        }
        else
        {
            MasterManager.InputManager.ShowInfoButtons(
                    new InputManager.InfoButton("UI_Confirm", InputManager.PlayerAction.Menu_Confirm_A),
                    new InputManager.InfoButton("UI_Back", InputManager.PlayerAction.Menu_Back_B)
                    );
            // Closing plays the back sound and restores the two-button hint bar used by the option
            // list.
            MasterManager.Menu.PlayUISound(MasterManager.Menu.BackSnd);
            // Update returns right after ShowTips(false), and this flag makes the next frame
            // return as well. Until then, pointer events on main options are also ignored.
            ignoreFrameMainOptions = true;
        }
    }

    void SelectFile(int _index, bool _playSFX = true, bool _scrollList = true)
    {
        // Highlights entry _index, writes the "n / total" counter, and, when the index changed,
        // resets to the tip's first page. Example: selecting index 2 with 10 tips shows "3 / 10"
        // and loads page 1 of that tip.
        if (!showingFiles)
            return;

        // Sound plays only when the selection really moves, so hovering over the current entry
        // again is silent.
        if (_playSFX && itemIndex != _index)
        {
            MoveSelectorSnd.PlayIgnoringPause(4, Vector3.zero);
        }

        if (prevSelectedItemFile != null)
        {
            prevSelectedItemFile.StopSelectorAnimation();
        }

        FilesItemsCountText.text = (_index + 1).ToString() + " / " + MasterManager.Tips.Manager.Tips.Count;

        var item = FilesItems[_index];
        item.StartSelectorAnimation();
        prevSelectedItemFile = item;

        // Repeated selection of the same entry keeps the current page instead of jumping back to
        // page 1.
        if (itemIndex != _index)
        {
            tipPageIndex = -1;
            itemIndex = _index;
            ChangeTipPage(true);
        }
    }

    public void ChangeTipPage(bool _next)
    {
        // One-argument form that turns one page without wrapping at the ends.
        ChangeTipPage(_next, false);
    }

    public void ChangeTipPage(bool _next, bool _resetPage = false)
    {
        // Moves the selected tip one page forward or back, then redraws the title, content,
        // preview, hints, page counter and arrows. Without _resetPage it stops at either end and
        // returns before redrawing or playing sound; with it the index wraps. Example with 3
        // pages: forward from page index 2 with reset goes to 0, back from 0 with reset goes to 2,
        // and both return unchanged without reset. The range check covers itemIndex -1 and an
        // empty list.
        if (itemIndex < 0 || itemIndex >= MasterManager.Tips.Manager.Tips.Count)
            return;

        var tipsRef = MasterManager.Tips.Manager.Tips[itemIndex];
        if (_next)
        {
            if (tipPageIndex < tipsRef.Pages.Length - 1)
            {
                tipPageIndex++;
            }
            else
            {
                if (_resetPage)
                {
                    tipPageIndex = 0;
                }
                else
                {
                    return;
                }
            }
        }
        else
        {
            if (tipPageIndex > 0)
            {
                tipPageIndex--;
            }
            else
            {
                if (_resetPage)
                {
                    tipPageIndex = tipsRef.Pages.Length - 1;
                }
                else
                {
                    return;
                }
            }
        }

        // Shows the page as 1-based, for example "2/3" for tipPageIndex 1.
        Pages.text = (tipPageIndex + 1).ToString() + "/" + tipsRef.Pages.Length.ToString();

        // Clears the previous page's hint slots before the loop below fills the new ones.
        HideImg();
        TipsManager.Tip.TipPage tipPageRef = tipsRef.Pages[tipPageIndex];

        Title.StringKey = tipsRef.TitleKey;
        Content.StringKey = tipPageRef.ContentKey;
        PreviewImg.overrideSprite = tipPageRef.PreviewImg;
        
        // Hints blink only on pages that have buttons, and the dark backing image shows under the
        // same condition.
        if(tipPageRef.Buttons.Length != 0)
        {
            StartButtonsFade();
        }
        else
        {
            StopButtonsFade();
        }

        ButtonsBackImg.enabled = tipPageRef.Buttons.Length != 0;

        for (int i = 0; i < tipPageRef.Buttons.Length; i++)
        {
            ShowTipButton(tipPageRef.Buttons[i], i, tipPageRef.Buttons.Length);
        }

        // The right arrow shows when a later page exists and the left arrow when an earlier one
        // does. Example: on page 1 of 3 only the right arrow is on, on page 2 both are on, and on
        // page 3 only the left arrow is on.
        TipRightArrow.enabled = tipsRef.Pages.Length != 0 && tipPageIndex < tipsRef.Pages.Length - 1;
        TipLeftArrow.enabled = tipsRef.Pages.Length != 0 && tipPageIndex > 0;

        // The page sound plays only when a page was actually drawn, because the end-of-range cases
        // returned earlier.
        PageSnd.PlayIgnoringPause(4, Vector3.zero);

    }

    /// <summary>
    /// Runs only when an update was requested. Entries past the tip count are hidden, and the
    /// first one reads "UI_Empty" when there are no tips at all.
    /// </summary>
    void UpdateFilesList()
    {
        if (!requestFilesUpdate)
            return;

        if (requestFilesUpdate)
            requestFilesUpdate = false;


        // With no tips, maxIndex is -1, so every entry takes the else branch and entry 0 alone
        // gets the "UI_Empty" key. Example: with 5 tips, entries 0–4 are filled and clickable, and
        // entries 5–35 are hidden with their event triggers off.
        int maxIndex = MasterManager.Tips.Manager.Tips.Count - 1;

        for (int i = 0; i < FilesItems.Length; i++)
        {
            FilesItems[i].StopSelectorAnimation();
            // Disabling the EventTrigger stops hover and click on entries that have no tip behind
            // them.
            FilesItems[i].EventTrigger.enabled = (i <= maxIndex);
            if (i <= maxIndex)
            {
                FilesItems[i].Text.StringKey = MasterManager.Tips.Manager.Tips[i].TitleKey;
                // Empty tracks the active state this loop last set, so SetActive is called only
                // when an entry changes between filled and empty.
                if (FilesItems[i].Empty)
                {
                    FilesItems[i].gameObject.SetActive(true);
                    FilesItems[i].Empty = false;
                }
            }
            else
            {
                FilesItems[i].Text.StringKey = (i == 0 && MasterManager.Tips.Manager.Tips.Count == 0) ? "UI_Empty" : "empty";
                // Entries still marked Empty from InitializeFiles skip this SetActive(false), so
                // they keep the active state they were cloned with.
                if (!FilesItems[i].Empty)
                {
                    FilesItems[i].gameObject.SetActive(false);
                    FilesItems[i].Empty = true;
                }
            }
        }
    }

    void ScrollFiles(bool _next, bool _maintainIndex = true)
    {
        // Shifts the tips grid up (_next) or down by one fileItemGridOffset, but only if some
        // entry's MaskValue has the needed sign; otherwise it returns without moving. With
        // _maintainIndex false, the selection also moves one entry the same way, without sound and
        // within the list bounds. Afterwards the grid is snapped back to its default position if
        // it went below it, or if fewer than 12 tips are listed.
        if (!showingFiles)
            return;

        if (_next)
        {
            bool needToScroll = false;

            for (int i = 0; i < FilesItems.Length; i++)
            {
                // Any entry with a negative mask value allows a forward step. The scan stops at
                // the first such entry.
                if(FilesItems[i].MaskValue(FilesMaskTopPoint, FilesMaskBottomPoint) < 0)
                {
                    needToScroll = true;
                    break;
                }
            }

            if (needToScroll)
            {
                // Wheel scrolling from Update passes false, so the highlighted tip follows the
                // scroll. Example: at index 4 of 20 tips, one forward step selects index 5.
                if (!_maintainIndex)
                {
                    if (itemIndex < MasterManager.Tips.Manager.Tips.Count - 1)
                        SelectFile(itemIndex + 1, false, false);
                }
                FilesGrid.anchoredPosition += Vector2.up * fileItemGridOffset;
            }
            else
            {
                return;
            }
        }
            
        // This is a separate check rather than an else. When _next is true, the first block has
        // either returned or already scrolled, and this one is skipped.
        if (!_next)
        {
            bool needToScroll = false;

            for (int i = 0; i < FilesItems.Length; i++)
            {
                if (FilesItems[i].MaskValue(FilesMaskTopPoint, FilesMaskBottomPoint) > 0)
                {
                    needToScroll = true;
                    break;
                }
            }

            if (needToScroll)
            {
                if (!_maintainIndex)
                {
                    if (itemIndex > 0)
                        SelectFile(itemIndex - 1, false, false);
                }
                FilesGrid.anchoredPosition += Vector2.down * fileItemGridOffset;
            }
            else
            {
                return;
            }
        }

        // The expression reads as "below default" or "(fewer than 12 tips and off default)".
        // Example with default y 0: two forward steps leave y at 225.52, and a back step that
        // would reach -112.76 is reset to 0. With fewer than 12 tips, any offset is undone, so
        // short lists never stay scrolled.
        if (FilesGrid.anchoredPosition.y < filesGridDefaultPosition.y || (MasterManager.Tips.Manager.Tips.Count < 12) && (FilesGrid.anchoredPosition.y != filesGridDefaultPosition.y))
        {
            FilesGrid.anchoredPosition = filesGridDefaultPosition;
        }
    }

    /// <summary>
    /// Running search started by ScrollFiles(int). It is stopped before a new search starts so that
    /// two searches never scroll the grid in turn.
    /// </summary>
    Coroutine scrollSearchFile;
    void ScrollFiles(int _fileIndex)
    {
        // Brings entry _fileIndex into view one scroll step per frame through ScrollFileSearch. It
        // returns at once if the entry is already visible or the browser is closed.
        if (!showingFiles)
            return;

        if (FilesItems[_fileIndex].IsVisible(FilesMaskTopPoint, FilesMaskBottomPoint))
            return;

        if (scrollSearchFile != null)
            StopCoroutine(scrollSearchFile);

        scrollSearchFile = StartCoroutine(ScrollFileSearch(FilesItems[_fileIndex]));
    }

    IEnumerator ScrollFileSearch(ItemFile _file)
    {
        
        // Each frame, a negative mask value for the target scrolls forward and any other value
        // scrolls back. The coroutine ends on the first frame the entry reports itself visible.
        while (!_file.IsVisible(FilesMaskTopPoint, FilesMaskBottomPoint))
        {
            int searchValue = _file.MaskValue(FilesMaskTopPoint, FilesMaskBottomPoint);
            ScrollFiles(searchValue < 0 ? true : false);
            yield return null;
        }
    }

    void ScrollFilesFromClick(PointerEventData _data, bool _next)
    {
        // Only the left mouse button scrolls the list; right and middle clicks do nothing here.
        if (!showingFiles)
            return;

        if(_data.button == PointerEventData.InputButton.Left)
            ScrollFiles(_next);
    }
    #endregion

    /// <summary>
    /// Function called as an event to show the "To be continued" on cutscenes
    /// </summary>
    public void ToBeContinued()
    {
        // Timeline: 2.25 s wait, 2.25 s fade in, 2 s hold and 1 s fade out, so ShowCredits runs
        // 7.5 s after the call. SetUpdate(true) keeps it running on unscaled time even when the
        // time scale is zero.
        Sequence seq = DOTween.Sequence();
        seq.AppendInterval(2.25f);
        seq.Append(ToBeContinuedText.DOFade(1f, 2.25f));
        seq.AppendInterval(2f);
        seq.Append(ToBeContinuedText.DOFade(0f, 1f));
        seq.SetUpdate(true);
        seq.OnComplete(ShowCredits);
    }

    public void ThanksForPlaying(UnityAction _onThanksForPlayingEnd)
    {
        // The callback is stored in a field and read only when the sequence completes. If this is
        // called again before then, both sequences invoke the newer callback.
        OnThanksForPlayingEnd = _onThanksForPlayingEnd;

        // Fade in 2.25 s, hold 2 s, fade out 1 s: the callback runs 5.25 s after the call, on
        // unscaled time.
        Sequence seq = DOTween.Sequence();
        seq.Append(ThanksForPlayingText.DOFade(1f, 2.25f));
        seq.AppendInterval(2f);
        seq.Append(ThanksForPlayingText.DOFade(0f, 1f));
        seq.SetUpdate(true);
        seq.OnComplete(() => { OnThanksForPlayingEnd?.Invoke(); });

        // The credits music fades over 3 s, starting together with the text, so it has finished
        // fading well before the callback.
        if (MasterManager.Menu.CreditsMusic.IsPlaying)
        {
            MasterManager.Menu.CreditsMusic.FadeOut(3f, false);
        }
    }

    /// <summary>
    /// Executes the credits movement animation
    /// </summary>
    public void ShowCredits()
    {
        // Starts the credits: it unlocks skipping after one second, loads the localized credits
        // text, moves it from the start to the end position over CreditsTime, and plays music only
        // when a gameplay scene exists. From the main menu it instead hides the menu for the
        // duration and brings it back through OnCreditsEnd.
        showingCredits = true;

        canSkipCreditsTime = 0f;
        // Skipping unlocks only when this one-second tween completes, so no skip input is accepted
        // in the first second.
        DOTween.To(() => canSkipCreditsTime, x => canSkipCreditsTime = x, 1f, 1f).SetEase(Ease.OutCirc).SetUpdate(true).OnComplete(() => { canSkipCredits = true; });

        CreditsGO.SetActive(true);
        // The text is fetched on every run, so a language change since the last run shows up in
        // the credits.
        CreditsText.text = MasterManager.LocalizationManager.GetString("Credits_Info", false, true);
        CreditsTextTrf.position = CreditsStartPosition.position;
        // Runs in late update on unscaled time. Finishing normally, or being completed by a skip,
        // calls CreditsEnd through OnComplete.
        creditsTween = CreditsTextTrf.DOMove(CreditsEndPosition.position, CreditsTime).SetEase(Ease.Linear).SetUpdate(UpdateType.Late, true).OnComplete(CreditsEnd).SetId(-111);

        if (MasterManager.Scene != null)
            CreditsMusic.PlayFadeIn(0.5f);

        if(MasterManager.Scene == null)
        {
            // Added with += before ToggleMenu(false), and cleared by CreditsEnd after it runs, so
            // the menu reopens exactly once when these credits end.
            OnCreditsEnd += () =>
            {
                ToggleMenu(true);
            };

            // Hides the menu while the credits run from the main menu, then turns the cursor back
            // on just below.
            ToggleMenu(false);

            MasterManager.InputManager.CanMoveCursor = true;
            MasterManager.InputManager.ShowCursor = true;
        }

        // ToggleMenu(false) above disables the category-1 controller maps, so this loop has to
        // come after it to leave them enabled for the credits.
        foreach (ControllerMap controllerMap in MasterManager.InputManager.Input.controllers.maps.GetAllMapsInCategory(1))
        {
            controllerMap.enabled = true;
        }
    }

    /// <summary>
    /// Called when the credits ends, brings back the main menu
    /// </summary>
    void CreditsEnd()
    {
        // Clears both credits flags so Update stops checking skip input. It hides the credits
        // object, then fires and clears OnCreditsEnd.
        showingCredits = false;
        canSkipCredits = false;

        CreditsGO.SetActive(false);
        OnCreditsEnd?.Invoke();
        OnCreditsEnd = null;

    }

    /// <summary>
    /// Executes the flash of light on cutscenes
    /// </summary>
    public void FlashScreen()
    {
        // Sets the white overlay to fully opaque and fades it out over 0.5 s on unscaled time.
        // DOKill first makes a repeated flash restart from full white instead of fighting the
        // running fade.
        WhiteScreen.DOKill();
        WhiteScreen.color = Color.white;
        WhiteScreen.DOFade(0f, 0.5f).SetUpdate(true);
    }

    /// <summary>
    /// Updates the volume settings with on screen fade
    /// </summary>
    /// <param name="_ignore"></param>
    void UpdateVolumeWithFade(bool _ignore = false)
    {
        // Ties the listener volume to the black overlay: volume is 1 minus alpha, clamped to 0–1.
        // Example: alpha 0.25 gives volume 0.75, and a fully black screen is silent. With _ignore
        // true it does nothing.
        if (_ignore)
            return;

        AudioListener.volume = Mathf.Clamp01(1f - BlackScreen.color.a);
    }

    /// <summary>
    /// Fade In on the black screen (Fade out)
    /// </summary>
    /// <param name="_fadeTime">Fade time</param>
    /// <param name="_delay">Fade delay</param>
    /// <param name="_onComplete">Fade on complete event call</param>
    /// <param name="_fadeOutAudio">Affect or not the audio volume</param>
    public void FadeIn(float _fadeTime = 1f, float _delay = 0.01f, UnityAction _onComplete = null, bool _fadeOutAudio = true, Ease _ease = Ease.InOutQuad)
    {
        // Covers the screen with black. It restarts from clear, waits _delay, then fades to opaque
        // over _fadeTime with the chosen ease on unscaled time.
        BlackScreen.DOKill();
        BlackScreen.color = Color.clear;

        if (_fadeOutAudio)
        {
            // With audio linked, volume is set from the clear overlay, which is full volume,
            // before the fade starts.
            UpdateVolumeWithFade();
        }

        if (_fadeTime > 0f)
        {
            // Each update lowers the volume along with the overlay. With _fadeOutAudio false, the
            // calls pass _ignore true and the volume is left alone. On completion, the callback
            // runs before the final volume update.
            BlackScreen.DOFade(1f, _fadeTime).SetDelay(_delay).SetUpdate(true).SetEase(_ease)
                .OnComplete(() =>
                {
                    _onComplete?.Invoke();
                    UpdateVolumeWithFade(!_fadeOutAudio);
                })
                .OnUpdate(() =>
                {
                    UpdateVolumeWithFade(!_fadeOutAudio);
                });
        }
        else
        {
            // A zero or negative time makes the screen black at once and runs the callback
            // immediately. The volume update is skipped, so the listener keeps the volume set just
            // above (1 when audio is linked).
            BlackScreen.color = Color.black;
            _onComplete?.Invoke();
            UpdateVolumeWithFade(true);
        }
    }

    /// <summary>
    /// Fade Out on the black screen (Fade in)
    /// </summary>
    /// <param name="_fadeTime">Fade time</param>
    /// <param name="_delay">Fade delay</param>
    /// <param name="_onComplete">Fade on complete event call</param>
    public void FadeOut(float _fadeTime = 1f, float _delay = 0.2f, UnityAction _onComplete = null, Ease _ease = Ease.InOutQuad)
    {
        // Reveals the screen: it restarts from black, waits _delay, then fades to clear over
        // _fadeTime. Audio is always linked, so volume starts at 0, stays silent during the delay
        // and rises with each update. There is no zero-time branch as in FadeIn.
        BlackScreen.DOKill();

        BlackScreen.color = Color.black;
        UpdateVolumeWithFade();
        BlackScreen.DOFade(0f, _fadeTime).SetDelay(_delay).SetUpdate(true).SetEase(_ease)
            .OnComplete(() =>
            {
                _onComplete?.Invoke();
            })
            .OnUpdate(() =>
            {
                UpdateVolumeWithFade();
            });
    }

    /// <summary>
    /// Kills the current fade and sets the screen to clear
    /// </summary>
    public void KillBlackScreen()
    {
        // Stops any running fade, restores full listener volume and clears the overlay, leaving
        // both the picture and the audio untouched by fades.
        BlackScreen.DOKill();
        AudioListener.volume = 1f;
        BlackScreen.color = Color.clear;
    }

    /// <summary>
    /// Makes a formated string for the run time under HH:MM:SS
    /// </summary>
    /// <param name="time">Time</param>
    /// <returns>Formated string</returns>
    public string FormatTime(float time)
    {
        // Drops the fraction and splits seconds into hours, minutes and seconds. Example: 3725.9 s
        // gives 3725, so 1 h, (3725 % 3600) / 60 = 2 min and 125 % 60 = 5 s, which formats as
        // "01:02:05". Totals of 100 hours or more print three hour digits, for example
        // "100:00:00".
        int intTime = (int)time;
        int hours = intTime / 3600;
        int minutes = (intTime % 3600) / 60;
        int seconds = (intTime % 3600) % 60;

        return string.Format("{0:00}:{1:00}:{2:00}", hours, minutes, seconds);
    }

    /// <summary>
    /// Refreshes the stats based on the current loaded stats
    /// </summary>
    public void RefreshDebugDataText()
    {
        // Labels are English when the current language is English and Spanish for any other
        // language. The values are wrapped in rich-text color tags. SetLanguage calls this method
        // again so the labels follow a language change.
        TotalRunsTimeTxt.text = ((MasterManager.LocalizationManager.CurrentLanguage == LocalizationManager.Language.English) ? "Total play time" : "Tiempo total de juego") + ": <color=#D4D36B>" + FormatTime(MasterManager.SaveGameManager.CurrentData.GameStats.TotalRunsTime) + "</color>";
        TriesTxt.text = ((MasterManager.LocalizationManager.CurrentLanguage == LocalizationManager.Language.English) ? "Runs played" : "Partidas realizadas") + ": <color=#D4D36B>" + MasterManager.SaveGameManager.CurrentData.GameStats.Tries.ToString() + "</color>";
    }

    /// <summary>
    /// Shows or hides the menu
    /// </summary>
    /// <param name="_toggle">Toggle bool</param>
    public void ToggleMenu(bool _toggle)
    {
        // Shows (true) or hides (false) the menu. The mode is main menu when MasterManager.Scene
        // is null and in-game pause otherwise. The method switches hint bars, cursor, category-1
        // controller maps, raycasts and the scene's pause state, and fades MenuGroup over 0.4 s.
        Raycaster.enabled = _toggle;

        bool isInGame = MasterManager.Scene != null;
        
        // The black backdrop is shown only in game. The play-time and run-count stats are shown
        // only on the main menu while it is open.
        InGameMenuBlackBG.enabled = isInGame;
        TotalRunsTimeTxt.enabled = !isInGame && _toggle;
        TriesTxt.enabled = !isInGame && _toggle;

        VersionWatermark.enabled = !isInGame;

        if (_toggle)
        {
            // Resetting before showing makes the menu always open on the first option with the
            // settings panel and prompts closed.
            ResetMenu();
            if (isInGame)
            {
                MasterManager.InputManager.ShowInfoButtons(
                    new InputManager.InfoButton("UI_Confirm", InputManager.PlayerAction.Menu_Confirm_A),
                    new InputManager.InfoButton("UI_Back", InputManager.PlayerAction.Menu_Back_B)
                    );
            }
            else
            {
                MasterManager.InputManager.ShowInfoButtons(
                    new InputManager.InfoButton("UI_Confirm", InputManager.PlayerAction.Menu_Confirm_A)
                    );
                // On the main menu, opening also reveals the screen from black, fading the audio
                // in with it.
                MasterManager.Menu.FadeOut();
                RefreshDebugDataText();
            }
        }
        else
        {
            MasterManager.InputManager.HideInfoButtons();
        }

        UsingMenu = _toggle;

        MasterManager.InputManager.CanMoveCursor = _toggle;
        MasterManager.InputManager.ShowCursor = _toggle;

        // Category-1 controller maps are enabled exactly while the menu is shown.
        foreach (ControllerMap controllerMap in MasterManager.InputManager.Input.controllers.maps.GetAllMapsInCategory(1))
        {
            controllerMap.enabled = _toggle;
        }

        MenuGroup.blocksRaycasts = _toggle;
        MenuGroup.interactable = _toggle;

        DOTween.Kill(MenuGroup);
        // Alpha jumps to the opposite end, but the first OnUpdate replaces it with menuGroupAlpha,
        // so the visible fade starts from that backing value.
        MenuGroup.alpha = _toggle ? 0f : 1f;
        DOTween.To(() => menuGroupAlpha, x => menuGroupAlpha = x, _toggle ? 1f : 0f, 0.4f).SetEase(Ease.OutCirc).SetUpdate(true).SetId(MenuGroup)
            .OnUpdate(() => { MenuGroup.alpha = menuGroupAlpha; });

        if (!isInGame)
        {
            if (_toggle)
            {
                // Overrides the cursor height that ResetMenu's SelectMainOption(0) set, using a
                // fixed local y.
                Vector3 pos = MainOptionsCursorTrf.localPosition;
                pos.y = 198.9932f;
                MainOptionsCursorTrf.localPosition = pos;
                // Opening the main menu restores a time scale of 1, the fixed step shown, a zero
                // global warp value for shaders, and the normal audio snapshot over 0.5 s.
                Time.timeScale = 1f;
                Time.fixedDeltaTime = 0.01666667f;
                Shader.SetGlobalFloat("_GlobalWarpPercent", 0f);
                NormalAudioSnapshot.TransitionTo(0.5f);
            }
        }
        else
        {
            if (_toggle)
            {
                // In game, opening marks the scene as in the menu, leaves first-person view, blurs
                // the camera and low-passes the background music.
                MasterManager.Scene.InGameMenu = true;
                MasterManager.Scene.MenuID = 50;

                if (MasterManager.Scene.Player.GameCamera.FirstPerson)
                {
                    MasterManager.Scene.Player.GameCamera.SetFirstPerson(false, false);
                }

                MasterManager.Scene.Player.GameCamera.ToggleBlurFX(true);
                MasterManager.Scene.BGMLowpass = true;
                Vector3 pos = MainOptionsCursorTrf.localPosition;
                pos.y = 198.9932f;
                MainOptionsCursorTrf.localPosition = pos;
            }
            else
            {
                // Closing in game reverses the blur, low-pass and menu flag. First-person view is
                // not restored here.
                MasterManager.Scene.InGameMenu = false;
                MasterManager.Scene.Player.GameCamera.ToggleBlurFX(false);
                MasterManager.InputManager.HideInfoButtons();
                MasterManager.Scene.BGMLowpass = false;
                MasterManager.Menu.PlayUISound(MasterManager.Menu.BackSnd);
            }
        }
    }

    /// <summary>
    /// Plays an UI sound effect
    /// </summary>
    /// <param name="_ao">AudioObject</param>
    /// <param name="_canBeInterrupted">Can be interrupted by different priority sounds</param>
    public void PlayUISound(AudioObject _ao, bool _canBeInterrupted = true)
    {
        // Interruptible sounds pass 4 to PlayIgnoringPause and the others pass 5. Menu navigation
        // moves use the non-interruptible form.
        _ao.PlayIgnoringPause(_canBeInterrupted ? 4 : 5, Vector3.zero);
    }

    /// <summary>
    /// Applies all the user settings
    /// </summary>
    /// <param name="_config"></param>
    public void SetAllSettings(UserData.Config _config)
    {
        // Order: graphics, input, keybindings, audio, game. SetKeybindings rewrites the keyboard
        // and mouse controller maps, and SetGameSettings sets the language last.
        SetGraphicsSettings(_config);
        SetInputSettings(_config);
        SetKeybindings(_config);
        SetAudioSettings(_config);
        SetGameSettings(_config);
    }

    public void SetGraphicsSettings(UserData.Config _config)
    {
        int lastQualityIndex = QualitySettings.GetQualityLevel();
        // Quality level 1 for high quality, 0 otherwise.
        QualitySettings.SetQualityLevel(_config.GraphicsSettings.HighQuality ? 1 : 0);

        // The saved resolution index is clamped to the list. Example: index 12 with 8 resolutions
        // uses index 7, and a negative index uses 0.
        Resolution settingsResolution = Screen.resolutions[Mathf.Clamp(_config.GraphicsSettings.CurrentResolution, 0, Screen.resolutions.Length - 1)];

        bool applySettings = false;

        // SetResolution runs only when width, height, refresh rate or fullscreen differ, so
        // applying unchanged settings causes no display mode change. Windowed false means
        // fullscreen.
        if (Screen.currentResolution.height != settingsResolution.height || Screen.currentResolution.width != settingsResolution.width || Screen.currentResolution.refreshRate != settingsResolution.refreshRate || Screen.fullScreen != !_config.GraphicsSettings.Windowed)   
        {
            applySettings = true;
        }

        if (applySettings)
        {
            Screen.SetResolution(settingsResolution.width, settingsResolution.height, !_config.GraphicsSettings.Windowed, settingsResolution.refreshRate);
        }

        // VSync on waits one vertical blank per frame; off uses 0.
        QualitySettings.vSyncCount = _config.GraphicsSettings.VSync ? 1 : 0;

        // The player camera exists only in a gameplay scene, so the camera quality refresh is
        // skipped on the main menu.
        if (MasterManager.Scene != null)
        {
            MasterManager.Scene.Player.GameCamera.UpdateQualitySettings(); 
        }
    }

    /// <summary>
    /// Applies the user input settings
    /// </summary>
    /// <param name="_config"></param>
    public void SetInputSettings(UserData.Config _config)
    {
        // Copies each input option from the config to the input manager, then updates the glyph
        // set and the gamepad picture with SetGamepadGlyphs.
        MasterManager.InputManager.AlwaysRun = _config.InputSettings.AlwaysRun;
        MasterManager.InputManager.HoldToAim = _config.InputSettings.HoldToAim;
        MasterManager.InputManager.HoldToRun = _config.InputSettings.HoldToRun;
        MasterManager.InputManager.AutoReload = _config.InputSettings.AutoReload;
        MasterManager.InputManager.ControllerVibration = _config.InputSettings.ControllerVibration;
        MasterManager.InputManager.CameraSensitivity = _config.InputSettings.CameraSensitivity;
        SetGamepadGlyphs(_config);
    }

    /// <summary>
    /// Applies the user keybindings
    /// </summary>
    /// <param name="_config"></param>
    void SetKeybindings(UserData.Config _config)
    {
        //Moving
        RemapAction(0, _config.InputKeybindings.Right, 1, false);
        // Pushes each saved key into the controller maps. Action 0 is the horizontal axis (Right
        // positive, Left negative) and action 1 the vertical axis (Forward positive, Back
        // negative); the rest are button actions with axis 0. Each call deletes the action's old
        // element before creating the new one, and the glyph cache is refreshed once at the end
        // instead of per call.
        RemapAction(0, _config.InputKeybindings.Left, -1, false);
        RemapAction(1, _config.InputKeybindings.Forward, 1, false);
        RemapAction(1, _config.InputKeybindings.Back, -1, false);

        //Actions
        RemapAction(3, _config.InputKeybindings.Run, 0, false);
        RemapAction(2, _config.InputKeybindings.Interact, 0, false);
        RemapAction(11, _config.InputKeybindings.Reload, 0, false);
        RemapAction(35, _config.InputKeybindings.Dodge, 0, false);

        //Menus
        RemapAction(14, _config.InputKeybindings.Map, 0, false);
        RemapAction(34, _config.InputKeybindings.ResetCamera, 0, false);
        RemapAction(13, _config.InputKeybindings.Inventory, 0, false);
        RemapAction(15, _config.InputKeybindings.Pause, 0, false);

        //Quick Slots
        RemapAction(36, _config.InputKeybindings.QuickSlot1, 0, false);
        RemapAction(37, _config.InputKeybindings.QuickSlot2, 0, false);
        RemapAction(38, _config.InputKeybindings.QuickSlot3, 0, false);
        RemapAction(39, _config.InputKeybindings.QuickSlot4, 0, false);

        //Combat
        RemapAction(8, _config.InputKeybindings.Aim, 0, false);
        RemapAction(9, _config.InputKeybindings.Attack, 0, false);
        RemapAction(10, _config.InputKeybindings.ChangeTarget, 0, false);

        // One refresh after all remaps keeps displayed glyphs in step with the new bindings.
        MasterManager.InputManager.UpdateGlyphsCache();
    }

    /// <summary>
    /// Applies the user audio settings
    /// </summary>
    /// <param name="_config"></param>
    public void SetAudioSettings(UserData.Config _config)
    {
        // Audio settings consist only of the master volume.
        SetVolume(_config);
    }

    /// <summary>
    /// Applies the user game settings
    /// </summary>
    /// <param name="_config"></param>
    public void SetGameSettings(UserData.Config _config)
    {
        // Game settings applied here consist only of the language.
        SetLanguage(_config);
    }

    #region MISC_SETTERS

    /// <summary>
    /// Sets the language
    /// </summary>
    /// <param name="_config"></param>
    public void SetLanguage(UserData.Config _config)
    {
        // After switching language, the stats labels are rebuilt and glyph redraw listeners are
        // notified, so language-dependent text updates immediately.
        MasterManager.LocalizationManager.CurrentLanguage = _config.GameSettings.Language;
        RefreshDebugDataText();
        MasterManager.InputManager.OnRedrawGlyphs?.Invoke();
    }

    /// <summary>
    /// Sets the gamepad UI glyphs
    /// </summary>
    /// <param name="_config"></param>
    public void SetGamepadGlyphs(UserData.Config _config)
    {
        // The stored int is cast to the glyph enum. A value of 0 shows the Xbox controller picture
        // and any other value shows the PS4 one.
        MasterManager.InputManager.GamepadGlyphs = (InputManager.GlyphType)_config.InputSettings.ControllerGlyphs;
        GamepadImg.sprite = _config.InputSettings.ControllerGlyphs == 0 ? XboxSpr : Ps4Spr;
    }

    /// <summary>
    /// Sets the volume
    /// </summary>
    /// <param name="_config"></param>
    public void SetVolume(UserData.Config _config)
    {
        // Converts the linear setting to decibels as 20·log10(v), with v clamped to 0.0001–2.
        // Examples: 1 gives 0 dB, 0.5 about -6.02 dB, 2 about +6.02 dB, and 0 becomes 0.0001,
        // which gives -80 dB.
        AudioMixer.SetFloat(exposedVolumeParameter, Mathf.Log10(Mathf.Clamp(_config.AudioSettings.Volume, 0.0001f, 2f)) * 20f);
    }

    /// <summary>
    /// Converts a linear volume value to decibels
    /// </summary>
    /// <param name="_linearValue"></param>
    float SetVolume(float _linearValue)
    {
        // Same conversion capped at 1, so the result never exceeds 0 dB. Example: 0.25 gives about
        // -12.04 dB.
        return Mathf.Log10(Mathf.Clamp(_linearValue, 0.0001f, 1f)) * 20f;
    }
    #endregion

    #region UI_PARAMETERS_SETTERS

    /// <summary>
    /// LANGUAGE - Sets the language with a string message return from the selector event
    /// </summary>
    /// <param name="_str"></param>
    public void SetLanguage(string _str)
    {
        // The string is not parsed here. OnSelectorValueChanged, subscribed earlier in InitMenu to
        // the same event, has already written the new value into newConfig, and subscribers run in
        // the order they were added.
        SetLanguage(newConfig);
    }

    /// <summary>
    /// GRAPHICS - Sets the gamepad UI glyphs with a string message return from the selector event
    /// </summary>
    /// <param name="_str"></param>
    public void SetGamepadGlyphs(string _str)
    {
        // As with SetLanguage(string), the new glyph choice is read from newConfig, which the
        // earlier subscriber has already updated.
        SetGamepadGlyphs(newConfig);
    }

    /// <summary>
    /// Sets the volume with a string message return from the selector event
    /// </summary>
    /// <param name="_str"></param>
    public void SetVolume(string _str)
    {
        // As with the other string setters, the new volume is read from newConfig, which
        // OnSliderValueChanged has already updated.
        SetVolume(newConfig);
    }

    #endregion

    #region UI_PARAMETERS_ON_VALUE_CHANGED

    /// <summary>
    /// Event called when a selector parameter changes its value
    /// </summary>
    /// <param name="_data">Data string</param>
    public void OnSelectorValueChanged(string _data)
    {
        // Event data is "value id". Example: "1 3" gives value 1 for selector 3, so HighQuality
        // becomes (1 == 0), which is false. For each boolean setting, selector value 0 means on,
        // matching the true → 0 mapping in SetConfig. Only newConfig changes here; applying
        // happens through the extra subscribers or SetConfig.
        string[] dataArr = _data.Split(' ');
        // Data without two space-separated integers throws here, before any setting changes.
        int value = int.Parse(dataArr[0]);
        int selectorId = int.Parse(dataArr[1]);

        switch (selectorId)
        {
            case 0:
                {
                    // The resolution value is an index into Screen.resolutions, clamped later by
                    // SetGraphicsSettings.
                    newConfig.GraphicsSettings.CurrentResolution = value;
                    break;
                }
            case 1:
                {
                    newConfig.GraphicsSettings.Windowed = value == 0;
                    break;
                }
            case 2:
                {
                    newConfig.GraphicsSettings.VSync = value == 0;
                    break;
                }
            case 3:
                {
                    newConfig.GraphicsSettings.HighQuality = value == 0;
                    break;
                }
            case 4:
                {
                    newConfig.InputSettings.AlwaysRun = value == 0;
                    break;
                }
            case 5:
                {
                    newConfig.InputSettings.HoldToRun = value == 0;
                    break;
                }
            case 6:
                {
                    newConfig.InputSettings.HoldToAim = value == 0;
                    break;
                }
            case 7:
                {
                    newConfig.InputSettings.ControllerVibration = value == 0;
                    break;
                }
            case 8:
                {
                    newConfig.InputSettings.ControllerGlyphs = value;
                    break;
                }
            case 9:
                {
                    // The language is stored as the selector position cast to the language enum,
                    // so selector order must match the enum order.
                    newConfig.GameSettings.Language = (LocalizationManager.Language)value;
                    break;
                }
            case 10:
                {
                    // ShowTips keeps the raw selector value instead of a boolean.
                    newConfig.GameSettings.ShowTips = value;
                    break;
                }
            case 11:
                {
                    newConfig.GameSettings.QuickStart = value == 0;
                    break;
                }
            case 12:
                {
                    newConfig.GameSettings.ShowDodgeButton = value == 0;
                    break;
                }
            case 13:
                {
                    newConfig.InputSettings.AutoReload = value == 0;
                    break;
                }
            case 14:
                {
                    newConfig.GameSettings.ShowTackleCooldown = value == 0;
                    break;
                }
        }
    }

    /// <summary>
    /// Event called when a slider parameter changes its value
    /// </summary>
    /// <param name="_data">Data string</param>
    public void OnSliderValueChanged(string _data)
    {
        // Event data is "value sliderId", for example "0.75 0", which sets Volume to 0.75. Unknown
        // ids change nothing.
        string[] dataArr = _data.Split(' ');
        float value = float.Parse(dataArr[0]);
        int sliderId = int.Parse(dataArr[1]);

        switch (sliderId)
        {
            case 0:
                {
                    newConfig.AudioSettings.Volume = value;
                    break;
                }
            case 1:
                {
                    newConfig.InputSettings.CameraSensitivity = value;
                    break;
                }
        }
    }

    #endregion

    /// <summary>
    /// Loads the main or gameplay menu options
    /// </summary>
    public void LoadMainOptions()
    {
        // Hides both option sets, then shows and rewires the set for the current mode.
        bool isInGame = MasterManager.Scene != null;

        for (int i = 0; i < MenuOptions.Length; i++)
        {
            MenuOptions[i].Trf.gameObject.SetActive(false);
        }

        for (int i = 0; i < InGameOptions.Length; i++)
        {
            InGameOptions[i].Trf.gameObject.SetActive(false);
        }

        if (!isInGame)
        {
            for (int i = 0; i < MenuOptions.Length; i++)
            {
                // In this branch !isInGame is true, so every main menu option is shown.
                MenuOptions[i].Trf.gameObject.SetActive(!isInGame);
                MenuOptions[i].UpdateOptionName();
                MenuOption _mainOption = MenuOptions[i];
                // A copy of i per iteration gives each lambda its own option index.
                int id = i;

                // Clearing the triggers before adding keeps listeners from stacking. This method
                // runs from Awake and again on every ResetMenu.
                _mainOption.EvtTrigger.triggers.Clear();

                AddPointer(ref _mainOption.EvtTrigger, EventTriggerType.PointerEnter, () => SelectMainOption(id));
                AddPointer(ref _mainOption.EvtTrigger, EventTriggerType.PointerClick, () => ConfirmMainOption(id));
            } 
        }
        else
        {
            for (int i = 0; i < InGameOptions.Length; i++)
            {
                // In this branch isInGame is true, so every pause option is shown.
                InGameOptions[i].Trf.gameObject.SetActive(isInGame);
                InGameOptions[i].UpdateOptionName();
                MenuOption _mainOption = InGameOptions[i];
                int id = i;

                _mainOption.EvtTrigger.triggers.Clear();

                AddPointer(ref _mainOption.EvtTrigger, EventTriggerType.PointerEnter, () => SelectMainOption(id));
                AddPointer(ref _mainOption.EvtTrigger, EventTriggerType.PointerClick, () => ConfirmMainOption(id));
            }
        }
    }

    void PlayTabSelectorSnd(int _index)
    {
        // Hovering a tab header plays the move sound only when it is not the current tab. Clicking
        // is what switches the tab.
        if (optionTabIndex != _index)
        {
            MasterManager.Menu.PlayUISound(MasterManager.Menu.MoveSelectorSnd, false);
        }
    }

    public void Awake()
    {
        // Registers this object as MasterManager.Menu, then adds pointer entries to every tab and
        // parameter once. It hides the options panel and the menu, and finishes with InitMenu.
        MasterManager.Menu = this;
        LoadMainOptions();

        for (int t = 0; t < OptionTabs.Length; t++)
        {
            OptionTabs[t].Tab.UpdateOptionName();

            for (int i = 0; i < OptionTabs[t].Parameters.Length; i++)
            {
                OptionTabs[t].Parameters[i].UpdateOptionName();
                // The index is copied so each hover lambda selects its own parameter position
                // within the visible tab.
                int _pIndex = i;
                AddPointer(ref OptionTabs[t].Parameters[_pIndex].EvtTrigger, EventTriggerType.PointerEnter, () => SelectParameter(_pIndex));

                // The as cast gives null for other types, and a null UnityEngine.Object converts
                // to false. So only selector parameters get a click entry that advances their
                // value, and only keybinding parameters get a click entry that starts RemapKey.
                if(OptionTabs[t].Parameters[i] as MenuSelectorParameter)
                {
                    MenuOptionParameter _param = OptionTabs[t].Parameters[_pIndex];
                    AddPointer(ref _param.EvtTrigger, EventTriggerType.PointerClick, () => OnSelectorArrowClick(true, _param));
                }

                if (OptionTabs[t].Parameters[i] as MenuKeybindingParameter)
                {
                    MenuOptionParameter _param = OptionTabs[t].Parameters[_pIndex];
                    AddPointer(ref _param.EvtTrigger, EventTriggerType.PointerClick, () => (_param as MenuKeybindingParameter).RemapKey());
                }
            }

            // OptionTab is a struct, so this is a copy. Adding entries through it still works
            // because EvtTrigger refers to the EventTrigger component itself.
            OptionTab optionTab = OptionTabs[t];

            int id = t;
            AddPointer(ref optionTab.Tab.EvtTrigger, EventTriggerType.PointerClick, () => SelectOptionTab(id));
            AddPointer(ref optionTab.Tab.EvtTrigger, EventTriggerType.PointerEnter, () => PlayTabSelectorSnd(id));
        }

        // The panel starts hidden and non-interactive, with the backing alpha at 0 so the first
        // fade-in starts from nothing.
        OptionsCanvas.alpha = 0f;
        OptionsCanvas.interactable = false;
        OptionsCanvas.blocksRaycasts = false;
        optionsCanvasAlpha = 0f;
        MenuGroup.alpha = 0f;
        MenuGroup.interactable = false;
        MenuGroup.blocksRaycasts = false;
        menuGroupAlpha = 0f;


        InitMenu();
    }

    /// <summary>
    /// Resets all the menu UI layers
    /// </summary>
    void ResetMenu()
    {
        // Restarts the cursor pulses on unscaled time. The main cursor swings between alpha 1 and
        // 0.5, and the parameter cursor between 0.075 and 0.1, each over 0.65 s per half-cycle,
        // back and forth forever. Each tween's id is its image, so restarting kills the old pulse.
        cursorMsgAlpha = 1f;
        parameterCursorMsgAlpha = 0.075f;

        DOTween.Kill(MainOptionsCursorImg);
        DOTween.To(() => cursorMsgAlpha, x => cursorMsgAlpha = x, 0.5f, 0.65f).SetEase(Ease.OutCubic).SetLoops(-1, LoopType.Yoyo).SetUpdate(true)
            .OnUpdate(() => { UpdateCursorsAlpha(); })
        .SetId(MainOptionsCursorImg);

        DOTween.Kill(ParameterCursorImg);
        DOTween.To(() => parameterCursorMsgAlpha, x => parameterCursorMsgAlpha = x, 0.1f, 0.65f).SetEase(Ease.OutCubic).SetLoops(-1, LoopType.Yoyo).SetUpdate(true)
            .OnUpdate(() => { UpdateParameterCursorAlpha(); })
        .SetId(ParameterCursorImg);
        // The direct calls set the starting alpha right away instead of waiting for the first
        // tween update.
        UpdateParameterCursorAlpha();
        
        UpdateCursorsAlpha();

        // Hides both prompts and the settings panel, and zeroes their backing alphas so later
        // fades start from 0.
        ConfirmationMsgGroup.blocksRaycasts = false;
        ConfirmationMsgGroup.interactable = false;
        ConfirmationMsgGroup.alpha = 0f;
        confirmationMsgGroupAlpha = 0f;

        KeybindingMsgGroup.blocksRaycasts = false;
        KeybindingMsgGroup.interactable = false;
        KeybindingMsgGroup.alpha = 0f;
        keybindingMsgGroupAlpha = 0f;

        OptionsCanvas.alpha = 0f;
        OptionsCanvas.interactable = false;
        OptionsCanvas.blocksRaycasts = false;
        optionsCanvasAlpha = 0f;
        MenuGroup.alpha = 0f;
        MenuGroup.interactable = false;
        MenuGroup.blocksRaycasts = false;
        menuGroupAlpha = 0f;

        // Rebuilds the option set for the current mode and puts the highlight back on option 0.
        LoadMainOptions();

        mainOptionsIndex = 0;
        SelectMainOption(0);

        // Credits music left playing is stopped when the menu resets.
        if (CreditsMusic.IsPlaying)
        {
            CreditsMusic.Stop(false);
        }
    }

    private void Start()
    {
        // Applies the saved volume, then clears ValueChanged, so nothing raised during InitMenu's
        // setup leads to a save prompt.
        SetAudioSettings(MasterManager.SaveGameManager.CurrentData.GameConfig);
        ValueChanged = false;
    }

    /// <summary>
    /// Animated alphas for the pulsing cursors, written by the tweens in ResetMenu.
    /// </summary>
    float cursorMsgAlpha = 0f;
    float parameterCursorMsgAlpha = 0f;

    /// <summary>
    /// Sets the cursor alpha
    /// </summary>
    void UpdateCursorsAlpha()
    {
        // The main cursor follows the pulse only on layer 0, so it keeps its last alpha while
        // settings or tips are open. The confirmation cursor always pulses.
        Color colorAlpha = new Color(1f, 1f, 1f, cursorMsgAlpha);

        if (menuLayerIndex == 0)
        {
            MainOptionsCursorImg.color = colorAlpha;
        }

        ConfirmationMsgCursorImg.color = colorAlpha;
    }

    /// <summary>
    /// Sets the cursor alpha
    /// </summary>
    void UpdateParameterCursorAlpha()
    {
        // Both parameter cursors share one alpha, because SelectParameter shows only one of them
        // at a time.
        Color colorAlpha = new Color(1f, 1f, 1f, parameterCursorMsgAlpha);

        ParameterCursorImg.color = colorAlpha;
        ParameterCursorGridImg.color = colorAlpha;
    }

    /// <summary>
    /// Changes the scene and goes to the main menu
    /// </summary>
    public void ExitToMainMenu()
    {
        // Input is blocked and the user config is saved. The screen then fades to black over 1 s,
        // after which LoadingScreen loads scene index 1.
        MasterManager.Menu.PlayUISound(MasterManager.Menu.ConfirmSnd);

        UsingMenu = false;
        Raycaster.enabled = false;

        MasterManager.SaveGameManager.SaveUserConfig();

        FadeIn(1f, 0.01f, () =>
        {
            MasterManager.LoadingScreen.LoadScene(1, true);
        });

        MasterManager.InputManager.HideInfoButtons();
    }

    /// <summary>
    /// Closes the game
    /// </summary>
    public void ExitToDesktop()
    {
        // Fades to black over 1 s and then quits. Unlike ExitToMainMenu, it does not save the
        // config.
        MasterManager.Menu.PlayUISound(MasterManager.Menu.ConfirmSnd);

        UsingMenu = false;
        Raycaster.enabled = false;

        FadeIn(1f, 0.01f, () =>
        {
            Application.Quit();
        });

        MasterManager.InputManager.HideInfoButtons();
    }

    public void ExitMenu()
    {
        // The wording depends on the mode: exit to menu in game, exit to desktop on the main menu.
        // Declining only plays the back sound.
        if (MasterManager.Scene != null)
        {
            ShowConfirmationMsg(MasterManager.LocalizationManager.GetString("UI_ExitToMenu"), MasterManager.LocalizationManager.GetString("UI_ExitToMenuDescription"), ExitToMainMenu, OnDeclineResetConfig);
        }
        else
        {
            ShowConfirmationMsg(MasterManager.LocalizationManager.GetString("UI_ExitToDesktop"), MasterManager.LocalizationManager.GetString("UI_ExitToDesktopDescription"), ExitToDesktop, OnDeclineResetConfig);
        }
    }

    public void OpenOptionMenu()
    {
        // The Defaults, Confirm and Back hints are shown here, and SelectOptionTab(0) below sets
        // them again for tab 0.
        MasterManager.InputManager.ShowInfoButtons(
                    new InputManager.InfoButton("UI_Defaults", InputManager.PlayerAction.Menu_UnequipPerk),
                    new InputManager.InfoButton("UI_Confirm", InputManager.PlayerAction.Menu_Confirm_A),
                    new InputManager.InfoButton("UI_Back", InputManager.PlayerAction.Menu_Back_B));

        // previousConfig copies the saved config and newConfig copies that copy. Edits only touch
        // newConfig, so declining can restore previousConfig as it was when the panel opened.
        previousConfig = new UserData.Config(MasterManager.SaveGameManager.CurrentData.GameConfig);
        newConfig = new UserData.Config(previousConfig);

        // Hides the tab that was open last time before SelectOptionTab(0) picks the first tab.
        OptionTabs[optionTabIndex].TabCanvas.alpha = 0f;
        OptionTabs[optionTabIndex].TabCanvas.interactable = false;
        OptionTabs[optionTabIndex].TabCanvas.blocksRaycasts = false;
        OptionTabsCursorImg.enabled = true;
        ParameterCursorImg.enabled = false;
        ParameterCursorGridImg.enabled = false;

        for (int i = 0; i < OptionTabs.Length; i++)
        {
            OptionTabs[i].Tab.HighlightOption(false);

            for (int p = 0; p < OptionTabs[i].Parameters.Length; p++)
            {
                OptionTabs[i].Parameters[p].HighlightOption(false);
            }
        }

        // The layer is set before SelectOptionTab so handlers that check layer 1 accept input from
        // the first frame.
        menuLayerIndex = 1;
        SelectOptionTab(0);

        DOTween.Kill(OptionsCanvas);
        OptionsCanvas.alpha = 0f;
        OptionsCanvas.interactable = true;
        OptionsCanvas.blocksRaycasts = true;
        DOTween.To(() => optionsCanvasAlpha, x => optionsCanvasAlpha = x, 1f, 0.25f).SetEase(Ease.OutCirc).SetUpdate(true).SetId(OptionsCanvas)
            .OnUpdate(() => { OptionsCanvas.alpha = optionsCanvasAlpha; });
    }

    void CloseOptionMenu()
    {
        // Hides the current tab, returns to layer 0, hides all option cursors and fades the panel
        // out over 0.25 s. Then it restores the main hint bar for the mode and saves the user
        // config on every close.
        OptionTabs[optionTabIndex].TabCanvas.alpha = 0f;
        OptionTabs[optionTabIndex].TabCanvas.interactable = false;
        OptionTabs[optionTabIndex].TabCanvas.blocksRaycasts = false;
        menuLayerIndex = 0;

        OptionTabsCursorImg.enabled = false;
        ParameterCursorImg.enabled = false;
        ParameterCursorGridImg.enabled = false;

        // Skips the next frame so the Cancel that closed the panel is not read by the main
        // options.
        ignoreFrameMainOptions = true;

        DOTween.Kill(OptionsCanvas);
        OptionsCanvas.alpha = 1f;
        OptionsCanvas.interactable = false;
        OptionsCanvas.blocksRaycasts = false;
        DOTween.To(() => optionsCanvasAlpha, x => optionsCanvasAlpha = x, 0f, 0.25f).SetEase(Ease.OutCirc).SetUpdate(true).SetId(OptionsCanvas)
            .OnUpdate(() => { OptionsCanvas.alpha = optionsCanvasAlpha; });

        if (MasterManager.Scene != null)
        {
            MasterManager.InputManager.ShowInfoButtons(
                    new InputManager.InfoButton("UI_Confirm", InputManager.PlayerAction.Menu_Confirm_A),
                    new InputManager.InfoButton("UI_Back", InputManager.PlayerAction.Menu_Back_B)
                    );
        }
        else
        {
            MasterManager.InputManager.ShowInfoButtons(
                    new InputManager.InfoButton("UI_Confirm", InputManager.PlayerAction.Menu_Confirm_A)
                    );
        }

        // After a decline, SetConfig(previousConfig) has already made the restored values the
        // saved data, so this writes the restored values.
        MasterManager.SaveGameManager.SaveUserConfig();
    }

    /// <summary>
    /// Selects the active tab
    /// </summary>
    /// <param name="_index">Tab index</param>
    public void SelectOptionTab(int _index)
    {
        // Resets to the first parameter, clears every highlight, swaps the visible tab canvas and
        // places the tab cursor, then selects parameter 0. The page sound plays only on a real tab
        // change.
        optionParameterIndex = 0;

        for (int i = 0; i < OptionTabs.Length; i++)
        {
            OptionTabs[i].Tab.HighlightOption(false);

            for (int p = 0; p < OptionTabs[i].Parameters.Length; p++)
            {
                OptionTabs[i].Parameters[p].HighlightOption(false);
            }
        }

        // The old tab must be hidden before optionTabIndex changes, because afterwards the old
        // index is lost.
        OptionTabs[optionTabIndex].TabCanvas.alpha = 0f;
        OptionTabs[optionTabIndex].TabCanvas.interactable = false;
        OptionTabs[optionTabIndex].TabCanvas.blocksRaycasts = false;

        if (optionTabIndex != _index)
        {
            MasterManager.Menu.PlayUISound(MasterManager.Menu.PageSnd);
        }

        optionTabIndex = _index;
        OptionTabs[optionTabIndex].Tab.SelectOption();

        OptionTabs[optionTabIndex].TabCanvas.alpha = 1f;
        OptionTabs[optionTabIndex].TabCanvas.interactable = true;
        OptionTabs[optionTabIndex].TabCanvas.blocksRaycasts = true;
        // The first four tabs offer Defaults; later tabs show only Back. This matches the
        // optionTabIndex < 4 check for the Defaults button in Update.
        if(_index < 4)
        MasterManager.InputManager.ShowInfoButtons(
                new InputManager.InfoButton("UI_Defaults", InputManager.PlayerAction.Menu_UnequipPerk),
                new InputManager.InfoButton("UI_Confirm", InputManager.PlayerAction.Menu_Confirm_A),
                new InputManager.InfoButton("UI_Back", InputManager.PlayerAction.Menu_Back_B));
        else
        MasterManager.InputManager.ShowInfoButtons(
                new InputManager.InfoButton("UI_Back", InputManager.PlayerAction.Menu_Back_B));

        OptionTabsCursorTrf.position = OptionTabs[optionTabIndex].Tab.Trf.position;
        SelectParameter(0);
    }

    /// <summary>
    /// Selects the active main option
    /// </summary>
    /// <param name="_index">Main option index</param>
    public void SelectMainOption(int _index)
    {
        // Ignored outside layer 0 and on the frame after leaving tips or settings. Otherwise it
        // clears highlights in both option sets, lights the chosen one and moves the cursor to it.
        if (menuLayerIndex != 0 || ignoreFrameMainOptions)
            return;


        if (mainOptionsIndex != _index)
        {
            MasterManager.Menu.PlayUISound(MasterManager.Menu.MoveSelectorSnd, false);
        }

        mainOptionsIndex = _index;

        bool isInGame = MasterManager.Scene != null;

        if (!isInGame)
        {
            for (int i = 0; i < InGameOptions.Length; i++)
            {
                InGameOptions[i].HighlightOption(false);
            }

            for (int i = 0; i < MenuOptions.Length; i++)
            {
                MenuOptions[i].HighlightOption(false);
            }

            MenuOptions[mainOptionsIndex].HighlightOption(true);
        }
        else
        {
            for (int i = 0; i < MenuOptions.Length; i++)
            {
                MenuOptions[i].HighlightOption(false);
            }

            for (int i = 0; i < InGameOptions.Length; i++)
            {
                InGameOptions[i].HighlightOption(false);
            }

            InGameOptions[mainOptionsIndex].HighlightOption(true);
        }

        // The cursor jumps to the option's world position, which replaces the fixed height that
        // ToggleMenu sets.
        MainOptionsCursorTrf.position = isInGame ? InGameOptions[mainOptionsIndex].Trf.position : MenuOptions[mainOptionsIndex].Trf.position;
    }

    /// <summary>
    /// Selects the active parameter
    /// </summary>
    /// <param name="_index">Tab index</param>
    public void SelectParameter(int _index)
    {
        // Both cursors are hidden first, so a tab without parameters shows neither cursor.
        ParameterCursorImg.enabled = false;
        ParameterCursorGridImg.enabled = false;

        if (OptionTabs[optionTabIndex].Parameters.Length < 1)
            return;

        if (optionParameterIndex != _index)
        {
            MasterManager.Menu.PlayUISound(MasterManager.Menu.MoveSelectorSnd, false);
        }

        optionParameterIndex = _index;

        for (int i = 0; i < OptionTabs[optionTabIndex].Parameters.Length; i++)
        {
            OptionTabs[optionTabIndex].Parameters[i].HighlightOption(false);
        }

        OptionTabs[optionTabIndex].Parameters[optionParameterIndex].HighlightOption(true);

        // Grid tabs use the separate grid cursor; list tabs use the regular one.
        bool isInGridTab = OptionTabs[optionTabIndex].Tab.Grid;

        ParameterCursorImg.enabled = !isInGridTab;
        ParameterCursorGridImg.enabled = isInGridTab;

        if (!isInGridTab)
        {
            ParameterCursorTrf.position = OptionTabs[optionTabIndex].Parameters[optionParameterIndex].Trf.position;
        }
        else
        {
            ParameterCursorGridTrf.position = OptionTabs[optionTabIndex].Parameters[optionParameterIndex].Trf.position;
        }

        // On tab 0, the QuickStartInfo text is visible only while parameter index 5 is selected.
        if(optionTabIndex == 0)
        {
            if (_index == 5)
            {
                QuickStartInfo.enabled = true;
            }
            else
            {
                QuickStartInfo.enabled = false;
            }
        }
    }

    /// <summary>
    /// Inits the menu
    /// </summary>
    public void InitMenu()
    {
        // Hides the prompts and the menu, fills the resolution selector from the display, builds
        // defaultConfig and loads the saved config. It then hooks the selector and slider events,
        // applies the config and resets the menu. The tips list is built last.
        ConfirmationMsgGroup.blocksRaycasts = false;
        ConfirmationMsgGroup.interactable = false;
        ConfirmationMsgGroup.alpha = 0f;
        confirmationMsgGroupAlpha = 0f;

        KeybindingMsgGroup.blocksRaycasts = false;
        KeybindingMsgGroup.interactable = false;
        KeybindingMsgGroup.alpha = 0f;
        keybindingMsgGroupAlpha = 0f;

        MenuGroup.blocksRaycasts = false;
        MenuGroup.interactable = false;
        MenuGroup.alpha = 0f;
        menuGroupAlpha = 0f;

        // One label per display mode, in the form "1920x1080 60hz".
        SelectorParameters[0].ValueKeys = new string[Screen.resolutions.Length];
        for (int i = 0; i < SelectorParameters[0].ValueKeys.Length; i++)
        {
            Resolution resolution = Screen.resolutions[i];
            string resString = resolution.width.ToString() + "x" + resolution.height.ToString() + " " + resolution.refreshRate.ToString() + "hz";
            SelectorParameters[0].ValueKeys[i] = resString;
        }

        // Matches width and height only, and the loop does not break, so the last matching index
        // wins. Example: if the current size is listed at two refresh rates, the later entry is
        // chosen.
        for (int i = 0; i < Screen.resolutions.Length; i++)
        {
            if(Screen.resolutions[i].width == Screen.currentResolution.width)
            {
                if (Screen.resolutions[i].height == Screen.currentResolution.height)
                {
                    SelectorParameters[0].Selection = i;
                    MasterManager.SaveGameManager.CurrentData.GameConfig.GraphicsSettings.CurrentResolution = i;
                }
            }
        }

        // defaultConfig is taken before the saved config loads. It therefore holds the detected
        // resolution, the bindings currently in the controller maps, and whatever else GameConfig
        // held before loading.
        GetCurrentKeyboardKeys(MasterManager.SaveGameManager.CurrentData.GameConfig);
        defaultConfig = new UserData.Config(MasterManager.SaveGameManager.CurrentData.GameConfig);

        // When no saved config loads, detection and key reading are repeated into the fresh
        // GameConfig.
        if (!MasterManager.SaveGameManager.LoadUserConfig())
        {
            for (int i = 0; i < Screen.resolutions.Length; i++)
            {
                if (Screen.resolutions[i].width == Screen.currentResolution.width)
                {
                    if (Screen.resolutions[i].height == Screen.currentResolution.height)
                    {
                        SelectorParameters[0].Selection = i;
                        MasterManager.SaveGameManager.CurrentData.GameConfig.GraphicsSettings.CurrentResolution = i;
                    }
                }
            }

            GetCurrentKeyboardKeys(MasterManager.SaveGameManager.CurrentData.GameConfig);
        }

        MasterManager.InputManager.UpdateGlyphsCache();

        newConfig = new UserData.Config(MasterManager.SaveGameManager.CurrentData.GameConfig);

        for (int i = 0; i < SelectorParameters.Length; i++)
        {
            // OnSelectorValueChanged is subscribed before the extra setters for selectors 8 and 9,
            // so newConfig already holds the new value when SetGamepadGlyphs or SetLanguage reads
            // it.
            SelectorParameters[i].OnValueChanged += OnSelectorValueChanged;
            MenuOptionParameter _param = SelectorParameters[i];
            // _param is a per-iteration copy, so each arrow button acts on its own selector.
            SelectorParameters[i].RightButton.onClick.AddListener(() => OnSelectorArrowClick(true, _param));
            SelectorParameters[i].LeftButton.onClick.AddListener(() => OnSelectorArrowClick(false, _param));

            if (i == 8)
            {
                SelectorParameters[i].OnValueChanged += SetGamepadGlyphs;
            }
            if (i == 9)
            {
                SelectorParameters[i].OnValueChanged += SetLanguage;
            }
        }

        for (int i = 0; i < SliderParameters.Length; i++)
        {
            SliderParameters[i].OnValueChanged += OnSliderValueChanged;

            if (i == 0)
            {
                // Only the volume slider applies live while it moves; camera sensitivity waits for
                // SetConfig.
                SliderParameters[i].OnValueChanged += SetVolume;
            }
        }

        // SetConfig stores this same object as CurrentData's GameConfig, so newConfig and the
        // saved config are one instance until OpenOptionMenu replaces newConfig with a copy.
        SetConfig(newConfig);
        ResetMenu();

        SelectMainOption(0);

        InitializeFiles();
    }

    void SetConfig(UserData.Config _config, bool _applyChanges = true)
    {
        // With _applyChanges true, every selector and slider is set from the config, the config
        // becomes CurrentData's GameConfig and all settings are applied. Otherwise only the
        // current tab is touched: 0 game and audio, 1 graphics, 2 input, 3 keybindings, and
        // CurrentData is left alone.
        if (_applyChanges)
        {
            SelectorParameters[0].Selection = _config.GraphicsSettings.CurrentResolution;
            // For each boolean setting, true maps to selector position 0 and false to 1, mirroring
            // OnSelectorValueChanged.
            SelectorParameters[1].Selection = _config.GraphicsSettings.Windowed ? 0 : 1;
            SelectorParameters[2].Selection = _config.GraphicsSettings.VSync ? 0 : 1;
            SelectorParameters[3].Selection = _config.GraphicsSettings.HighQuality ? 0 : 1;
            SelectorParameters[4].Selection = _config.InputSettings.AlwaysRun ? 0 : 1;
            SelectorParameters[5].Selection = _config.InputSettings.HoldToRun ? 0 : 1;
            SelectorParameters[6].Selection = _config.InputSettings.HoldToAim ? 0 : 1;
            SelectorParameters[7].Selection = _config.InputSettings.ControllerVibration ? 0 : 1;
            SelectorParameters[8].Selection = _config.InputSettings.ControllerGlyphs;
            SelectorParameters[9].Selection = (int)_config.GameSettings.Language;
            SelectorParameters[10].Selection = _config.GameSettings.ShowTips;
            SelectorParameters[11].Selection = _config.GameSettings.QuickStart ? 0 : 1;
            SelectorParameters[12].Selection = _config.GameSettings.ShowDodgeButton ? 0 : 1;
            SelectorParameters[13].Selection = _config.InputSettings.AutoReload ? 0 : 1;
            SelectorParameters[14].Selection = _config.GameSettings.ShowTackleCooldown ? 0 : 1;

            SliderParameters[0].SetFakeValue(_config.AudioSettings.Volume);
            SliderParameters[1].SetFakeValue(_config.InputSettings.CameraSensitivity);

            // The config is stored by reference, not copied. Later edits to the object passed in
            // also change the saved data.
            MasterManager.SaveGameManager.CurrentData.GameConfig = _config;
            SetAllSettings(MasterManager.SaveGameManager.CurrentData.GameConfig);
            // Keys are read back into newConfig after SetAllSettings has rewritten the maps, so
            // newConfig reflects the bindings that were actually created.
            GetCurrentKeyboardKeys(newConfig);
        }
        else
        {
            if (optionTabIndex == 0)
            {
                SliderParameters[0].SetFakeValue(_config.AudioSettings.Volume);
                SelectorParameters[9].Selection = (int)_config.GameSettings.Language;
                SelectorParameters[10].Selection = _config.GameSettings.ShowTips;
                SelectorParameters[11].Selection = _config.GameSettings.QuickStart ? 0 : 1;
                SelectorParameters[12].Selection = _config.GameSettings.ShowDodgeButton ? 0 : 1;
                SelectorParameters[14].Selection = _config.GameSettings.ShowTackleCooldown ? 0 : 1;

                SetGameSettings(_config);
                SetAudioSettings(_config);
            }
            if (optionTabIndex == 1)
            {
                SelectorParameters[0].Selection = _config.GraphicsSettings.CurrentResolution;
                SelectorParameters[1].Selection = _config.GraphicsSettings.Windowed ? 0 : 1;
                SelectorParameters[2].Selection = _config.GraphicsSettings.VSync ? 0 : 1;
                SelectorParameters[3].Selection = _config.GraphicsSettings.HighQuality ? 0 : 1;

                SetGraphicsSettings(_config);
            }
            if (optionTabIndex == 2)
            {
                SelectorParameters[4].Selection = _config.InputSettings.AlwaysRun ? 0 : 1;
                SelectorParameters[5].Selection = _config.InputSettings.HoldToRun ? 0 : 1;
                SelectorParameters[6].Selection = _config.InputSettings.HoldToAim ? 0 : 1;
                SelectorParameters[7].Selection = _config.InputSettings.ControllerVibration ? 0 : 1;
                SelectorParameters[8].Selection = _config.InputSettings.ControllerGlyphs;
                SliderParameters[1].SetFakeValue(_config.InputSettings.CameraSensitivity);
                SelectorParameters[13].Selection = _config.InputSettings.AutoReload ? 0 : 1;

                SetInputSettings(_config);
            }
            if (optionTabIndex == 3)
            {
                // Pushes the config's keys into the maps and reads them back into newConfig, so
                // reset keybindings show up in the edited config.
                SetKeybindings(_config);
                GetCurrentKeyboardKeys(newConfig);
            }
        }
    }

    /// <summary>
    /// Event called when a selector parameter gets clicked
    /// </summary>
    /// <param name="_right">True: right click; False: left</param>
    /// <param name="_param">Selector param</param>
    public void OnSelectorArrowClick(bool _right, MenuOptionParameter _param)
    {
        // Arrow and click changes are accepted only while the settings panel is open. Objects
        // other than selectors are ignored.
        if (menuLayerIndex != 1)
            return;

        if(_param as MenuSelectorParameter)
        {
            (_param as MenuSelectorParameter).ChangeSelection(_right);
        }
    }

    void ConfirmMainOption(int _id)
    {
        // Ignored outside layer 0 and on the skipped frame. Otherwise it plays the confirm sound,
        // clears highlights in the active set and activates option _id.
        if (menuLayerIndex != 0 || ignoreFrameMainOptions)
            return;

        bool isInGame = MasterManager.Scene != null;

        MasterManager.Menu.PlayUISound(MasterManager.Menu.ConfirmSnd);

        if (!isInGame)
        {
            for (int i = 0; i < MenuOptions.Length; i++)
            {
                MenuOptions[i].HighlightOption(false);
            }

            MenuOptions[_id].SelectOption();
        }
        else
        {
            for (int i = 0; i < InGameOptions.Length; i++)
            {
                InGameOptions[i].HighlightOption(false);
            }

            InGameOptions[_id].SelectOption();
        }
    }

    void Update()
    {
        // Consumes the skipped frame and reads no input at all during it.
        if (ignoreFrameMainOptions)
        {
            ignoreFrameMainOptions = false;
            return;
        }

        // Holding H and pressing 8 toggles RuleOfThirdsImg. This is checked before the prompts and
        // the UsingMenu check.
        if(Input.GetKey(KeyCode.H) && Input.GetKeyDown(KeyCode.Alpha8))
        {
            RuleOfThirdsImg.enabled = !RuleOfThirdsImg.enabled;
        }

        if (showingCredits && canSkipCredits)
        {
            // Any of cancel, Escape, right mouse, Space or pause counts as a skip press.
            if (MasterManager.InputManager.CancelButton || Input.GetKeyDown(KeyCode.Escape) || Input.GetKeyDown(KeyCode.Mouse1) || Input.GetKeyDown(KeyCode.Space) || MasterManager.InputManager.PauseButton)
            {
                if (creditsTween != null)
                {
                    if (!skipCredits)
                    {
                        MasterManager.InputManager.ShowInfoButtons(
                            new InputManager.InfoButton("UI_Skip", InputManager.PlayerAction.Menu_Back_B)
                        );

                        skipCredits = true;
                        skipCreditsTime = 0f;
                        // Id "Skip" tags the prompt window. Killing it first keeps an older window
                        // from hiding the prompt early.
                        DOTween.Kill("Skip");
                        DOTween.To(() => skipCreditsTime, x => skipCreditsTime = x, 1f, 2f).SetEase(Ease.OutCirc).SetUpdate(true).SetId("Skip").OnComplete(() => 
                        {
                            skipCredits = false;
                            MasterManager.InputManager.HideInfoButtons();
                        });
                    }
                    else
                    {
                        // Kill(true) completes the move before killing it, which fires its
                        // OnComplete and so runs CreditsEnd.
                        creditsTween.Kill(true);
                        skipCredits = false;
                        MasterManager.InputManager.HideInfoButtons();
                    }
                }
            }
        }

        // While the yes/no prompt is open, it takes all input and the method returns after
        // handling it. Confirm picks the highlighted answer, Cancel always answers no, and left or
        // right flips the highlight.
        if (showingConfirmationMsg)
        {
            if (MasterManager.InputManager.ConfirmButton)
            {
                ConfirmConfirmationMsg(confirmationMsgYes);
            }
            if (MasterManager.InputManager.CancelButton)
            {
                ConfirmConfirmationMsg(false);
            }
            bool confirmRight = MasterManager.InputManager.CursorRight;
            bool confirmLeft = MasterManager.InputManager.CursorLeft;

            if (confirmRight || confirmLeft)
            {
                SelectConfirmationMsg(!confirmationMsgYes);
            }

            return;
        }
        else if (showingKeybindingMsg)
        {
            // While the key-capture prompt is open, the first key GetKeyPressed reports is bound,
            // unless the prompt is still early in its fade-in.
            KeyCode key = GetKeyPressed();

            if(key != KeyCode.None)
            {
                if(keybindingMsgGroupAlpha >= 0.4f)
                {
                    ValueChanged = true;
                    // Binds the captured key to the pending action and axis, and moves the key it
                    // replaces to whichever action was using the captured key.
                    RemapAction(actionToAssign, key, axisToAssign, newConfig);
                    MasterManager.Menu.PlayUISound(MasterManager.Menu.ConfirmSnd);
                    CloseKeybindingMsg();
                }
            }
            
            // Nothing else reads input while the key-capture prompt is open, even when no key was
            // pressed.
            return;
        }

        if (!UsingMenu)
            return;

        // Up and down wrap around the tip list and need more than one tip. Right and left turn
        // pages without wrapping, and Confirm turns forward with wrapping; these need one tip.
        if (showingFiles && menuLayerIndex == 2)
        {
            if (MasterManager.InputManager.CursorDown)
            {
                // Needs at least two tips. Example with 4 tips: down from index 3 wraps to 0, and
                // up from 0 wraps to 3.
                if (MasterManager.Tips.Manager.Tips.Count > 1)
                {
                    int nextCountItem = itemIndex;
                    if (nextCountItem < MasterManager.Tips.Manager.Tips.Count - 1)
                    {
                        nextCountItem++;
                    }
                    else
                    {
                        nextCountItem = 0;
                    }
                    SelectFile(nextCountItem);
                }
            }
            if (MasterManager.InputManager.CursorUp)
            {
                if (MasterManager.Tips.Manager.Tips.Count > 1)
                {
                    int nextCountItem = itemIndex;
                    if (nextCountItem > 0)
                    {
                        nextCountItem--;
                    }
                    else
                    {
                        nextCountItem = MasterManager.Tips.Manager.Tips.Count - 1;
                    }
                    SelectFile(nextCountItem);
                }
            }
            // These calls pass no reset, so paging stops at the first and last page.
            if (MasterManager.InputManager.CursorRight)
            {
                if (MasterManager.Tips.Manager.Tips.Count > 0)
                    ChangeTipPage(true);
            }
            if (MasterManager.InputManager.ConfirmButton)
            {
                // Confirm advances the page and wraps from the last page to the first.
                if (MasterManager.Tips.Manager.Tips.Count > 0)
                    ChangeTipPage(true, true);
            }
            if (MasterManager.InputManager.CursorLeft)
            {
                if (MasterManager.Tips.Manager.Tips.Count > 0)
                    ChangeTipPage(false);
            }

            // Wheel scrolling is enabled only with more than 12 tips. The same threshold appears
            // in ScrollFiles, which snaps shorter lists back.
            if (MasterManager.InputManager.ScrollDown && MasterManager.Tips.Manager.Tips.Count > 12)
            {
                ScrollFiles(true, false);
            }

            if (MasterManager.InputManager.ScrollUp && MasterManager.Tips.Manager.Tips.Count > 12)
            {
                ScrollFiles(false, false);
            }

            // Closes the browser and returns, so the Cancel press is not also handled by the layer
            // checks below.
            if (MasterManager.InputManager.CancelButton)
            {
                ShowTips(false);
                return;
            }

        }

        if (!showingFiles)
        {
            // Holding R and pressing 0 opens a prompt that resets all user data through
            // OnConfirmDeleteConfig. It is not available while tips are open.
            if(Input.GetKey(KeyCode.R) && Input.GetKeyDown(KeyCode.Alpha0))
            {
                ShowConfirmationMsg("Delete Data", "Remove all user data?", OnConfirmDeleteConfig, OnDeclineResetConfig);
            }
        }

        if (menuLayerIndex == 1)
        {
            // The Defaults button offers a reset of the current tab, only on the first four tabs.
            if (MasterManager.InputManager.UnequipPerkButton)
            {
                if (optionTabIndex < 4)
                {
                    PlayUISound(MasterManager.Menu.ConfirmSnd);
                    ShowConfirmationMsg(MasterManager.LocalizationManager.GetString("UI_ResetSettings"), MasterManager.LocalizationManager.GetString("UI_ResetSettingsDescription"), OnConfirmResetConfig, OnDeclineResetConfig);
                }
            }
        }

        bool isInGame = MasterManager.Scene != null;

        if (isInGame)
        {
            // In game, Cancel or Pause on the main option list closes the menu.
            if (MasterManager.InputManager.CancelButton || MasterManager.InputManager.PauseButton)
            {
                if (menuLayerIndex == 0)
                {
                    ToggleMenu(false);
                }
            }

        }
        if (MasterManager.InputManager.ConfirmButton)
        {
            // Confirm on the main list activates the highlighted option and ends the frame.
            if (menuLayerIndex == 0)
            {
                ConfirmMainOption(mainOptionsIndex);
                return;
            }
        }

        // Tab switching wraps at both ends. Example with 5 tabs: right from tab 4 goes to 0, and
        // left from 0 goes to 4. Pressing both in one frame cancels out.
        bool switchTabR = MasterManager.InputManager.SwitchTabRightButton;
        bool switchTabL = MasterManager.InputManager.SwitchTabLeftButton;

        if (switchTabR || switchTabL)
        {
            if (menuLayerIndex == 1)
            {
                int nextTabIndex = optionTabIndex;
                if (switchTabR)
                {
                    nextTabIndex++;
                }
                if (switchTabL)
                {
                    nextTabIndex--;
                }
                if (nextTabIndex < 0)
                {
                    nextTabIndex = OptionTabs.Length - 1;
                }
                if (nextTabIndex > OptionTabs.Length - 1)
                {
                    nextTabIndex = 0;
                }

                SelectOptionTab(nextTabIndex);
            }

            // Returns even outside layer 1, so a tab-switch press never reaches the cursor
            // handling below.
            return;
        }

        bool cursorRight = MasterManager.InputManager.CursorRight;
        bool cursorLeft = MasterManager.InputManager.CursorLeft;
        bool confirmButton = MasterManager.InputManager.ConfirmButton;

        if (cursorRight || cursorLeft || confirmButton)
        {
            // On a settings parameter, Confirm on a keybinding entry starts remapping. Right or
            // Confirm moves a selector forward and left moves it back. Left and right move a
            // slider, which ignores Confirm.
            if (menuLayerIndex == 1 && OptionTabs[optionTabIndex].Parameters.Length != 0)
            {
                MenuOptionParameter _param = OptionTabs[optionTabIndex].Parameters[optionParameterIndex];
                MenuSelectorParameter _params = _param as MenuSelectorParameter;
                MenuSliderParameter _params2 = _param as MenuSliderParameter;
                MenuKeybindingParameter _params3 = _param as MenuKeybindingParameter;

                if (confirmButton && _params3 != null)
                {
                    _params3.RemapKey();
                }

                if (_params != null)
                {
                    _params.ChangeSelection(cursorRight || confirmButton);
                }
                if (!confirmButton && _params2 != null)
                {
                    _params2.ChangeSliderValue(cursorRight);
                }

            }
        }

        bool cursorUp = MasterManager.InputManager.CursorUp;
        bool cursorDown = MasterManager.InputManager.CursorDown;

        if (cursorUp || cursorDown || cursorLeft || cursorRight)
        {
            // In a grid tab, up and down move two entries, and left and right move one. In other
            // tabs, left and right only change values in the block above and do not move the
            // selection.
            bool isInGridTab = OptionTabs[optionTabIndex].Tab.Grid;

            if (menuLayerIndex == 0)
            {
                // The main list wraps at both ends within the active option set.
                int nextIndex = mainOptionsIndex;
                if (cursorDown)
                {
                    nextIndex++;
                }
                if (cursorUp)
                {
                    nextIndex--;
                }
                if (nextIndex < 0)
                {
                    nextIndex = (isInGame ? InGameOptions.Length : MenuOptions.Length) - 1;
                }
                if (nextIndex > (isInGame ? InGameOptions.Length : MenuOptions.Length) - 1)
                {
                    nextIndex = 0;
                }

                SelectMainOption(nextIndex);
            }

            if (menuLayerIndex == 1)
            {
                // Example for a grid tab with 6 parameters: down from 1 goes to 3, right from 5
                // goes to 6 and wraps to 0, and up from 0 goes to -2 and wraps to 5, the last
                // entry.
                int nextIndex = optionParameterIndex;
                if (cursorDown)
                {
                    nextIndex++;
                    if (isInGridTab) nextIndex++;
                }
                if (cursorUp)
                {
                    nextIndex--;
                    if (isInGridTab) nextIndex--;
                }

                if (isInGridTab)
                {
                    if (cursorRight)
                    {
                        nextIndex++;
                    }
                    if (cursorLeft)
                    {
                        nextIndex--;
                    }
                }

                if (nextIndex < 0)
                {
                    nextIndex = OptionTabs[optionTabIndex].Parameters.Length - 1;
                }
                if (nextIndex > OptionTabs[optionTabIndex].Parameters.Length - 1)
                {
                    nextIndex = 0;
                }

                SelectParameter(nextIndex);
            }

            // Returns so that a navigation press is not also read as Cancel.
            return;
        }

        // Cancel in settings closes the panel straight away when nothing changed; otherwise it
        // asks whether to save.
        if (MasterManager.InputManager.CancelButton)
        {
            if (menuLayerIndex == 1)
            {
                PlayUISound(MasterManager.Menu.BackSnd);

                if (!ValueChanged)
                {
                    CloseOptionMenu();
                }
                else
                {
                    ShowConfirmationMsg(MasterManager.LocalizationManager.GetString("UI_SaveConfig"), MasterManager.LocalizationManager.GetString("UI_SaveConfigDescription"), OnConfirmNewConfig, OnDeclineNewConfig);
                }
            }
        }
    }

    void OnConfirmNewConfig()
    {
        // Applies and stores newConfig in full, clears the change flag and closes the panel.
        // CloseOptionMenu then saves it.
        SetConfig(newConfig);
        ValueChanged = false;
        CloseOptionMenu();
        MasterManager.Menu.PlayUISound(MasterManager.Menu.ConfirmSnd);
    }

    void OnDeclineNewConfig()
    {
        // Restores previousConfig in full. This also undoes live changes made while editing, such
        // as language, glyphs and volume, before the panel closes and saves.
        SetConfig(previousConfig);
        ValueChanged = false;
        CloseOptionMenu();
        MasterManager.Menu.PlayUISound(MasterManager.Menu.BackSnd);
    }

    void OnConfirmDeleteConfig()
    {
        // Resets the saved user data through the save manager after the hidden delete prompt.
        MasterManager.Menu.PlayUISound(MasterManager.Menu.ConfirmSnd);
        MasterManager.SaveGameManager.ResetUserConfig();
    }

    void OnConfirmResetConfig()
    {
        // Loads defaults into the current tab only, without touching CurrentData, and raises
        // ValueChanged so leaving the panel asks whether to keep them.
        SetConfig(defaultConfig, false);
        ValueChanged = true;
        MasterManager.Menu.PlayUISound(MasterManager.Menu.ConfirmSnd);
    }

    void OnDeclineResetConfig()
    {
        MasterManager.Menu.PlayUISound(MasterManager.Menu.BackSnd);
    }

    public void ShowConfirmationMsg(string _title, string _description, UnityAction _onYes, UnityAction _onNo)
    {
        // Clears pending inputs so the press that opened the prompt is not read as an answer. The
        // raycaster is then forced on so the prompt takes mouse input even when the menu is
        // hidden.
        MasterManager.InputManager.ResetInputs();

        raycasterWasDisabled = !Raycaster.enabled;
        Raycaster.enabled = true;

        showingConfirmationMsg = true;

        ConfirmationMsgGroup.blocksRaycasts = true;
        ConfirmationMsgGroup.interactable = true;


        ConfirmationMsgTitle.text = _title;
        // Title and description are shown as given; only the description gets the color tag.
        ConfirmationMsgDescription.text = fadeWhiteColor + _description + "</color>";

        DOTween.Kill(ConfirmationMsgGroup);
        ConfirmationMsgGroup.alpha = 0f;
        DOTween.To(() => confirmationMsgGroupAlpha, x => confirmationMsgGroupAlpha = x, 1f, 0.25f).SetEase(Ease.OutCirc).SetUpdate(true).SetId(ConfirmationMsgGroup)
            .OnUpdate(() => { ConfirmationMsgGroup.alpha = confirmationMsgGroupAlpha; });

        // Replacing both callbacks means Yes and No always act on the latest request.
        confirmationMsgOnYes = null;
        confirmationMsgOnNo = null;

        // Each answer runs the caller's action and then closes the prompt; No also plays the back
        // sound.
        confirmationMsgOnYes = () => {
            _onYes?.Invoke();
            CloseConfirmationMsg();
        };

        confirmationMsgOnNo = () => {
            _onNo?.Invoke();
            CloseConfirmationMsg();
            MasterManager.Menu.PlayUISound(MasterManager.Menu.BackSnd);
        };

        // Clearing triggers keeps pointer entries from earlier prompts from firing as well.
        ConfirmationMsgYesBtn.triggers.Clear();
        ConfirmationMsgNoBtn.triggers.Clear();

        AddPointer(ref ConfirmationMsgYesBtn, EventTriggerType.PointerClick, confirmationMsgOnYes);
        AddPointer(ref ConfirmationMsgNoBtn, EventTriggerType.PointerClick, confirmationMsgOnNo);
        AddPointer(ref ConfirmationMsgYesBtn, EventTriggerType.PointerEnter, () => { SelectConfirmationMsg(true); });
        AddPointer(ref ConfirmationMsgNoBtn, EventTriggerType.PointerEnter, () => { SelectConfirmationMsg(false); });

        // Yes starts highlighted. With the flag already true, SelectConfirmationMsg plays no move
        // sound.
        confirmationMsgYes = true;
        SelectConfirmationMsg(true);
    }

    public void ShowKeybindingMsg()
    {
        // Opens the key-capture prompt with a countdown in place of the "x%" placeholder: 3 during
        // the 0.25 s fade-in and 0.75 s wait, then 2, then 1. If no key is captured, the prompt
        // closes itself 3 s after opening.
        MasterManager.InputManager.ResetInputs();

        raycasterWasDisabled = !Raycaster.enabled;
        Raycaster.enabled = true;

        showingKeybindingMsg = true;

        KeybindingMsgGroup.blocksRaycasts = true;
        KeybindingMsgGroup.interactable = true;

        KeybindingMsgDescription.text = MasterManager.LocalizationManager.GetString("UI_KeybindingDescription").Replace("x%", "3");

        // Killing by the group id stops an older sequence, so a stale countdown cannot close the
        // new prompt.
        DOTween.Kill(KeybindingMsgGroup);
        KeybindingMsgGroup.alpha = 0f;

        Sequence closeSeq = DOTween.Sequence();
        closeSeq.SetId(KeybindingMsgGroup);
        closeSeq.SetUpdate(true);

        closeSeq.Append(DOTween.To(() => keybindingMsgGroupAlpha, x => keybindingMsgGroupAlpha = x, 1f, 0.25f).SetEase(Ease.OutCirc).SetUpdate(true)
            .OnUpdate(() => { KeybindingMsgGroup.alpha = keybindingMsgGroupAlpha; }));
        closeSeq.AppendInterval(0.75f);
        closeSeq.AppendCallback(() => { KeybindingMsgDescription.text = MasterManager.LocalizationManager.GetString("UI_KeybindingDescription").Replace("x%", "2"); });
        closeSeq.AppendInterval(1f);
        closeSeq.AppendCallback(() => { KeybindingMsgDescription.text = MasterManager.LocalizationManager.GetString("UI_KeybindingDescription").Replace("x%", "1"); });
        closeSeq.AppendInterval(1f);

        // If a key is captured first, CloseKeybindingMsg kills this sequence by the same id, so it
        // does not close the prompt a second time.
        closeSeq.OnComplete(CloseKeybindingMsg);
    }

    void ConfirmConfirmationMsg(bool _yes)
    {
        // Runs the stored answer callback and plays the matching confirm or back sound.
        if (_yes)
        {
            confirmationMsgOnYes?.Invoke();
            MasterManager.Menu.PlayUISound(MasterManager.Menu.ConfirmSnd);
        }
        else
        {
            confirmationMsgOnNo?.Invoke();
            MasterManager.Menu.PlayUISound(MasterManager.Menu.BackSnd);
        }
    }

    void CloseConfirmationMsg()
    {
        // Restores the raycaster state saved when the prompt opened, and fades the prompt out over
        // 0.25 s.
        Raycaster.enabled = !raycasterWasDisabled;
        showingConfirmationMsg = false;

        ConfirmationMsgGroup.blocksRaycasts = false;
        ConfirmationMsgGroup.interactable = false;

        DOTween.Kill(ConfirmationMsgGroup);
        ConfirmationMsgGroup.alpha = 1f;
        DOTween.To(() => confirmationMsgGroupAlpha, x => confirmationMsgGroupAlpha = x, 0f, 0.25f).SetEase(Ease.OutCirc).SetUpdate(true).SetId(ConfirmationMsgGroup)
            .OnUpdate(() => { ConfirmationMsgGroup.alpha = confirmationMsgGroupAlpha; });
    }

    void CloseKeybindingMsg()
    {
        // Same as CloseConfirmationMsg for the key-capture prompt. The kill also ends the
        // countdown sequence.
        Raycaster.enabled = !raycasterWasDisabled;
        showingKeybindingMsg = false;

        KeybindingMsgGroup.blocksRaycasts = false;
        KeybindingMsgGroup.interactable = false;

        DOTween.Kill(KeybindingMsgGroup);
        KeybindingMsgGroup.alpha = 1f;
        DOTween.To(() => keybindingMsgGroupAlpha, x => keybindingMsgGroupAlpha = x, 0f, 0.25f).SetEase(Ease.OutCirc).SetUpdate(true).SetId(KeybindingMsgGroup)
            .OnUpdate(() => { KeybindingMsgGroup.alpha = keybindingMsgGroupAlpha; });
    }

    void AddPointer(ref EventTrigger _eventTrigger, EventTriggerType _eventType, UnityAction _action)
    {
        // Adapts a parameterless action to the event-data callback that EventTrigger expects, and
        // appends it as a new entry.
        var pointer = new EventTrigger.Entry();
        pointer.eventID = _eventType;
        pointer.callback.AddListener((data) => { _action?.Invoke(); });
        _eventTrigger.triggers.Add(pointer);
    }

    public void SelectConfirmationMsg(bool _yes)
    {
        // The move sound plays only when the highlight actually changes side.
        if (confirmationMsgYes != _yes)
        {
            PlayUISound(MasterManager.Menu.MoveSelectorSnd, false);
        }

        // The highlighted answer gets the bold font and black text under the cursor; the other
        // gets the regular font in white.
        if (_yes)
        {
            confirmationMsgYes = true;
            
            ConfirmationMsgCursorTrf.position = ConfirmationMsgYesTrf.position;
            ConfirmationMsgYesTxt.font = BoldFont;
            ConfirmationMsgYesTxt.color = Color.black;
            ConfirmationMsgNoTxt.font = RegularFont;
            ConfirmationMsgNoTxt.color = Color.white;
        }
        else
        {
            confirmationMsgYes = false;
            
            ConfirmationMsgCursorTrf.position = ConfirmationMsgNoTrf.position;
            ConfirmationMsgNoTxt.font = BoldFont;
            ConfirmationMsgNoTxt.color = Color.black;
            ConfirmationMsgYesTxt.font = RegularFont;
            ConfirmationMsgYesTxt.color = Color.white;
        }
    }

    KeyCode GetKeyPressed()
    {
        // Checks a fixed list in order and returns the first key pressed this frame. Example:
        // pressing Q and W together returns Q. Keys not listed, such as Escape, Enter or
        // Backspace, return None, so they cannot be bound and the prompt keeps waiting.
        if (Input.GetKeyDown(KeyCode.Q)) return KeyCode.Q;
        if (Input.GetKeyDown(KeyCode.W)) return KeyCode.W;
        if (Input.GetKeyDown(KeyCode.E)) return KeyCode.E;
        if (Input.GetKeyDown(KeyCode.R)) return KeyCode.R;
        if (Input.GetKeyDown(KeyCode.T)) return KeyCode.T;
        if (Input.GetKeyDown(KeyCode.Y)) return KeyCode.Y;
        if (Input.GetKeyDown(KeyCode.U)) return KeyCode.U;
        if (Input.GetKeyDown(KeyCode.I)) return KeyCode.I;
        if (Input.GetKeyDown(KeyCode.O)) return KeyCode.O;
        if (Input.GetKeyDown(KeyCode.P)) return KeyCode.P;
        if (Input.GetKeyDown(KeyCode.A)) return KeyCode.A;
        if (Input.GetKeyDown(KeyCode.S)) return KeyCode.S;
        if (Input.GetKeyDown(KeyCode.D)) return KeyCode.D;
        if (Input.GetKeyDown(KeyCode.F)) return KeyCode.F;
        if (Input.GetKeyDown(KeyCode.G)) return KeyCode.G;
        if (Input.GetKeyDown(KeyCode.H)) return KeyCode.H;
        if (Input.GetKeyDown(KeyCode.J)) return KeyCode.J;
        if (Input.GetKeyDown(KeyCode.K)) return KeyCode.K;
        if (Input.GetKeyDown(KeyCode.L)) return KeyCode.L;
        if (Input.GetKeyDown(KeyCode.Z)) return KeyCode.Z;
        if (Input.GetKeyDown(KeyCode.X)) return KeyCode.X;
        if (Input.GetKeyDown(KeyCode.C)) return KeyCode.C;
        if (Input.GetKeyDown(KeyCode.V)) return KeyCode.V;
        if (Input.GetKeyDown(KeyCode.B)) return KeyCode.B;
        if (Input.GetKeyDown(KeyCode.N)) return KeyCode.N;
        if (Input.GetKeyDown(KeyCode.M)) return KeyCode.M;
        if (Input.GetKeyDown(KeyCode.Alpha0)) return KeyCode.Alpha0;
        if (Input.GetKeyDown(KeyCode.Alpha1)) return KeyCode.Alpha1;
        if (Input.GetKeyDown(KeyCode.Alpha2)) return KeyCode.Alpha2;
        if (Input.GetKeyDown(KeyCode.Alpha3)) return KeyCode.Alpha3;
        if (Input.GetKeyDown(KeyCode.Alpha4)) return KeyCode.Alpha4;
        if (Input.GetKeyDown(KeyCode.Alpha5)) return KeyCode.Alpha5;
        if (Input.GetKeyDown(KeyCode.Alpha6)) return KeyCode.Alpha6;
        if (Input.GetKeyDown(KeyCode.Alpha7)) return KeyCode.Alpha7;
        if (Input.GetKeyDown(KeyCode.Alpha8)) return KeyCode.Alpha8;
        if (Input.GetKeyDown(KeyCode.Alpha9)) return KeyCode.Alpha9;
        if (Input.GetKeyDown(KeyCode.Keypad0)) return KeyCode.Keypad0;
        if (Input.GetKeyDown(KeyCode.Keypad1)) return KeyCode.Keypad1;
        if (Input.GetKeyDown(KeyCode.Keypad2)) return KeyCode.Keypad2;
        if (Input.GetKeyDown(KeyCode.Keypad3)) return KeyCode.Keypad3;
        if (Input.GetKeyDown(KeyCode.Keypad4)) return KeyCode.Keypad4;
        if (Input.GetKeyDown(KeyCode.Keypad5)) return KeyCode.Keypad5;
        if (Input.GetKeyDown(KeyCode.Keypad6)) return KeyCode.Keypad6;
        if (Input.GetKeyDown(KeyCode.Keypad7)) return KeyCode.Keypad7;
        if (Input.GetKeyDown(KeyCode.Keypad8)) return KeyCode.Keypad8;
        if (Input.GetKeyDown(KeyCode.Keypad9)) return KeyCode.Keypad9;
        if (Input.GetKeyDown(KeyCode.KeypadPlus)) return KeyCode.KeypadPlus;
        if (Input.GetKeyDown(KeyCode.KeypadMinus)) return KeyCode.KeypadMinus;
        if (Input.GetKeyDown(KeyCode.KeypadDivide)) return KeyCode.KeypadDivide;
        if (Input.GetKeyDown(KeyCode.KeypadMultiply)) return KeyCode.KeypadMultiply;
        if (Input.GetKeyDown(KeyCode.KeypadEquals)) return KeyCode.KeypadEquals;
        if (Input.GetKeyDown(KeyCode.KeypadPeriod)) return KeyCode.KeypadPeriod;
        if (Input.GetKeyDown(KeyCode.Mouse0)) return KeyCode.Mouse0;
        if (Input.GetKeyDown(KeyCode.Mouse1)) return KeyCode.Mouse1;
        if (Input.GetKeyDown(KeyCode.Mouse2)) return KeyCode.Mouse2;
        if (Input.GetKeyDown(KeyCode.Mouse3)) return KeyCode.Mouse3;
        if (Input.GetKeyDown(KeyCode.Mouse4)) return KeyCode.Mouse4;
        if (Input.GetKeyDown(KeyCode.Mouse5)) return KeyCode.Mouse5;
        if (Input.GetKeyDown(KeyCode.Mouse6)) return KeyCode.Mouse6;
        if (Input.GetKeyDown(KeyCode.LeftShift)) return KeyCode.LeftShift;
        if (Input.GetKeyDown(KeyCode.RightShift)) return KeyCode.RightShift;
        if (Input.GetKeyDown(KeyCode.LeftControl)) return KeyCode.LeftControl;
        if (Input.GetKeyDown(KeyCode.RightControl)) return KeyCode.RightControl;
        if (Input.GetKeyDown(KeyCode.LeftAlt)) return KeyCode.LeftAlt;
        if (Input.GetKeyDown(KeyCode.AltGr)) return KeyCode.AltGr;
        if (Input.GetKeyDown(KeyCode.UpArrow)) return KeyCode.UpArrow;
        if (Input.GetKeyDown(KeyCode.LeftArrow)) return KeyCode.LeftArrow;
        if (Input.GetKeyDown(KeyCode.RightArrow)) return KeyCode.RightArrow;
        if (Input.GetKeyDown(KeyCode.DownArrow)) return KeyCode.DownArrow;
        if (Input.GetKeyDown(KeyCode.Space)) return KeyCode.Space;
        if (Input.GetKeyDown(KeyCode.Tab)) return KeyCode.Tab;
        // Wheel movement beyond 0.05 in either direction is reported as Joystick8Button19, the
        // code this class uses for the mouse wheel in its other key methods.
        if (Mathf.Abs(Input.GetAxis("Mouse ScrollWheel")) > 0.05f) return KeyCode.Joystick8Button19;

        return KeyCode.None;
    }

    /// <summary>
    /// Reads the keyboard and mouse bindings into the config
    /// </summary>
    /// <param name="_config"></param>
    void GetCurrentKeyboardKeys(UserData.Config _config)
    {
        // Reads every keyboard and mouse map in category 0 into the config's keybindings. When
        // both maps hold an element for an action, the map visited later overwrites the earlier
        // result. Actions with no element in any map keep their previous config value.
        foreach (ControllerMap controllerMap in MasterManager.InputManager.Input.controllers.maps.GetAllMapsInCategory(0))
        {
            bool isKeyboard = controllerMap.controllerType == ControllerType.Keyboard;
            bool isMouse = controllerMap.controllerType == ControllerType.Mouse;
            List<ActionElementMap> horizontalMaps = new List<ActionElementMap>();
            List<ActionElementMap> verticalMaps = new List<ActionElementMap>();

            if (!isKeyboard && !isMouse)
                continue;

            // The movement axes are actions 0 and 1. They are collected as lists so positive and
            // negative directions can be picked out below.
            controllerMap.GetElementMapsWithAction(0, horizontalMaps);
            controllerMap.GetElementMapsWithAction(1, verticalMaps);

            // Button actions take the first element found. Each id here matches the one
            // SetKeybindings writes for the same field.
            if (controllerMap.ContainsAction(3))
            {
                _config.InputKeybindings.Run = GetKeyCodeFromActionElement(controllerMap.GetFirstElementMapWithAction(3));
            }
            if (controllerMap.ContainsAction(2))
            {
                _config.InputKeybindings.Interact = GetKeyCodeFromActionElement(controllerMap.GetFirstElementMapWithAction(2));
            }
            if (controllerMap.ContainsAction(11))
            {
                _config.InputKeybindings.Reload = GetKeyCodeFromActionElement(controllerMap.GetFirstElementMapWithAction(11));
            }
            if (controllerMap.ContainsAction(35))
            {
                _config.InputKeybindings.Dodge = GetKeyCodeFromActionElement(controllerMap.GetFirstElementMapWithAction(35));
            }
            if (controllerMap.ContainsAction(14))
            {
                _config.InputKeybindings.Map = GetKeyCodeFromActionElement(controllerMap.GetFirstElementMapWithAction(14));
            }
            if (controllerMap.ContainsAction(34))
            {
                _config.InputKeybindings.ResetCamera = GetKeyCodeFromActionElement(controllerMap.GetFirstElementMapWithAction(34));
            }
            if (controllerMap.ContainsAction(13))
            {
                _config.InputKeybindings.Inventory = GetKeyCodeFromActionElement(controllerMap.GetFirstElementMapWithAction(13));
            }
            if (controllerMap.ContainsAction(15))
            {
                _config.InputKeybindings.Pause = GetKeyCodeFromActionElement(controllerMap.GetFirstElementMapWithAction(15));
            }
            if (controllerMap.ContainsAction(36))
            {
                _config.InputKeybindings.QuickSlot1 = GetKeyCodeFromActionElement(controllerMap.GetFirstElementMapWithAction(36));
            }
            if (controllerMap.ContainsAction(37))
            {
                _config.InputKeybindings.QuickSlot2 = GetKeyCodeFromActionElement(controllerMap.GetFirstElementMapWithAction(37));
            }
            if (controllerMap.ContainsAction(38))
            {
                _config.InputKeybindings.QuickSlot3 = GetKeyCodeFromActionElement(controllerMap.GetFirstElementMapWithAction(38));
            }
            if (controllerMap.ContainsAction(39))
            {
                _config.InputKeybindings.QuickSlot4 = GetKeyCodeFromActionElement(controllerMap.GetFirstElementMapWithAction(39));
            }
            if (controllerMap.ContainsAction(8))
            {
                _config.InputKeybindings.Aim = GetKeyCodeFromActionElement(controllerMap.GetFirstElementMapWithAction(8));
            }
            if (controllerMap.ContainsAction(9))
            {
                _config.InputKeybindings.Attack = GetKeyCodeFromActionElement(controllerMap.GetFirstElementMapWithAction(9));
            }
            if (controllerMap.ContainsAction(10))
            {
                _config.InputKeybindings.ChangeTarget = GetKeyCodeFromActionElement(controllerMap.GetFirstElementMapWithAction(10));
            }

            // The vertical positive element is Forward and the negative one is Back. Horizontal
            // positive is Right and negative is Left.
            if (verticalMaps.Exists(x => x.axisContribution == Pole.Positive))
            {
                _config.InputKeybindings.Forward = GetKeyCodeFromActionElement(verticalMaps.Find(x => x.axisContribution == Pole.Positive));
            }
            if (verticalMaps.Exists(x => x.axisContribution == Pole.Negative))
            {
                _config.InputKeybindings.Back = GetKeyCodeFromActionElement(verticalMaps.Find(x => x.axisContribution == Pole.Negative));
            }
            if (horizontalMaps.Exists(x => x.axisContribution == Pole.Positive))
            {
                _config.InputKeybindings.Right = GetKeyCodeFromActionElement(horizontalMaps.Find(x => x.axisContribution == Pole.Positive));
            }
            if (horizontalMaps.Exists(x => x.axisContribution == Pole.Negative))
            {
                _config.InputKeybindings.Left = GetKeyCodeFromActionElement(horizontalMaps.Find(x => x.axisContribution == Pole.Negative));
            }
        }
    }

    /// <summary>
    /// Remaps an action and gives the previous key to the action that was using the new one
    /// </summary>
    /// <param name="_actionID">Action id</param>
    /// <param name="_key">New key</param>
    /// <param name="_axis">Axis contribution (0: none)</param>
    /// <param name="_config">Config to refresh</param>
    void RemapAction(int _actionID, KeyCode _key, int _axis, UserData.Config _config)
    {
        // Binds _key to _actionID and gives lastKey to the action that held _key before, then
        // refreshes the glyph cache and rereads the maps into _config. Example: with Interact on
        // E, binding Run to E moves Run onto E and Interact onto lastKey.
        bool keyInUse = true;
        int usedActionID = -1;
        int usedAxis = 0;

        // The first matching field wins. For movement keys, usedAxis records the direction so the
        // swap lands on the correct pole.
        if (_key == _config.InputKeybindings.Forward) { usedActionID = 1; usedAxis = 1; }
        else if (_key == _config.InputKeybindings.Back) { usedActionID = 1; usedAxis = -1; }
        else if (_key == _config.InputKeybindings.Right) { usedActionID = 0; usedAxis = 1; }
        else if (_key == _config.InputKeybindings.Left) { usedActionID = 0; usedAxis = -1; }
        else if (_key == _config.InputKeybindings.Interact) { usedActionID = 2; }
        else if (_key == _config.InputKeybindings.Dodge) { usedActionID = 35; }
        else if (_key == _config.InputKeybindings.ChangeTarget) { usedActionID = 10; }
        else if (_key == _config.InputKeybindings.Aim) { usedActionID = 8; }
        else if (_key == _config.InputKeybindings.Attack) { usedActionID = 9; }
        else if (_key == _config.InputKeybindings.Inventory) { usedActionID = 13; }
        else if (_key == _config.InputKeybindings.Map) { usedActionID = 14; }
        else if (_key == _config.InputKeybindings.Pause) { usedActionID = 15; }
        else if (_key == _config.InputKeybindings.Reload) { usedActionID = 11; }
        else if (_key == _config.InputKeybindings.ResetCamera) { usedActionID = 34; }
        else if (_key == _config.InputKeybindings.Run) { usedActionID = 3; }
        else if (_key == _config.InputKeybindings.QuickSlot1) { usedActionID = 36; }
        else if (_key == _config.InputKeybindings.QuickSlot2) { usedActionID = 37; }
        else if (_key == _config.InputKeybindings.QuickSlot3) { usedActionID = 38; }
        else if (_key == _config.InputKeybindings.QuickSlot4) { usedActionID = 39; }
        else { keyInUse = false; }

        // The new binding is made before the swap, so the displaced action's old element is
        // already replaced when it receives lastKey.
        RemapAction(_actionID, _key, _axis, false);

        if (keyInUse)
        {
            RemapAction(usedActionID, lastKey, usedAxis, false);
        }

        MasterManager.InputManager.UpdateGlyphsCache();
        // Rereading the maps makes _config reflect the bindings that now exist, including the
        // swapped one.
        GetCurrentKeyboardKeys(_config);
    }

    /// <summary>
    /// Replaces the keyboard or mouse element of an action
    /// </summary>
    /// <param name="_actionID">Action id</param>
    /// <param name="_key">New key</param>
    /// <param name="_axis">Axis contribution (0: none)</param>
    /// <param name="_updateCache">Refresh the glyphs cache</param>
    void RemapAction(int _actionID, KeyCode _key, int _axis = 0, bool _updateCache = false)
    {
        // Axis 0 and positive axes use the positive pole; negative axes use the negative one.
        Pole pole = _axis >= 0 ? Pole.Positive : Pole.Negative;

        foreach (ControllerMap controllerMap in MasterManager.InputManager.Input.controllers.maps.GetAllMapsInCategory(0))
        {
            if (controllerMap.controllerType != ControllerType.Keyboard && controllerMap.controllerType != ControllerType.Mouse)
                continue;

            // For button actions, every keyboard or mouse element of the action is deleted. For
            // axis actions, only the first element on the requested pole goes, so the opposite
            // direction keeps its key.
            if (_axis == 0)
            {
                controllerMap.DeleteElementMapsWithAction(_actionID);
            }
            else if (controllerMap.ContainsAction(_actionID))
            {
                ActionElementMap elementMap = controllerMap.GetFirstElementMapMatch(x => x.actionId == _actionID && x.axisContribution == pole);
                if (elementMap != null)
                {
                    controllerMap.DeleteElementMap(elementMap.id);
                }
            }
        }

        // The key decides whether the new element goes on the keyboard map or the mouse map. It is
        // never placed on both.
        bool isMouseKey = KeyCodeIsFromMouse(_key);

        foreach (ControllerMap controllerMap in MasterManager.InputManager.Input.controllers.maps.GetAllMapsInCategory(0))
        {
            if (controllerMap.controllerType == ControllerType.Keyboard && !isMouseKey)
            {
                controllerMap.CreateElementMap(_actionID, pole, _key, ModifierKeyFlags.None);
            }

            if (controllerMap.controllerType == ControllerType.Mouse && isMouseKey)
            {
                // The wheel code becomes a full-range axis element on the mouse's wheel id; mouse
                // buttons become button elements.
                ControllerElementType elementType = _key == KeyCode.Joystick8Button19 ? ControllerElementType.Axis : ControllerElementType.Button;
                controllerMap.CreateElementMap(_actionID, pole, GetMouseIdentifierIDFromKeyCode(_key), elementType, AxisRange.Full, false);
            }
        }

        if (_updateCache)
        {
            // Callers that remap several actions pass false and refresh the cache once themselves.
            MasterManager.InputManager.UpdateGlyphsCache();
        }
    }

    /// <summary>
    /// Mouse buttons and the mouse wheel (stored as Joystick8Button19) count as mouse keys
    /// </summary>
    /// <param name="_keyCode"></param>
    bool KeyCodeIsFromMouse(KeyCode _keyCode)
    {
        // Example: Mouse3 and the wheel code count as mouse keys; Space and Alpha1 do not.
        return (_keyCode >= KeyCode.Mouse0 && _keyCode <= KeyCode.Mouse6) || _keyCode == KeyCode.Joystick8Button19;
    }

    int GetMouseIdentifierIDFromKeyCode(KeyCode _keyCode)
    {
        // Mouse0–Mouse6 map to element ids 3–9, and any other code, including the wheel, maps to
        // 2. This is the inverse of GetKeyCodeFromMouseIdentifierID, so a binding survives a write
        // and read back. Example: Mouse1 gives 4, and 4 gives back Mouse1.
        switch (_keyCode)
        {
            case KeyCode.Mouse0: return 3;
            case KeyCode.Mouse1: return 4;
            case KeyCode.Mouse2: return 5;
            case KeyCode.Mouse3: return 6;
            case KeyCode.Mouse4: return 7;
            case KeyCode.Mouse5: return 8;
            case KeyCode.Mouse6: return 9;
            default: return 2;
        }
    }

    public KeyCode GetKeyCodeFromActionElement(ActionElementMap _map)
    {
        // Keyboard elements report their key directly, and mouse elements are translated from
        // their element id. Any other controller type, which the readers here skip, returns the
        // wheel code.
        ControllerType controllerType = _map.controllerMap.controllerType;

        if (controllerType == ControllerType.Keyboard)
            return _map.keyCode;

        if (controllerType == ControllerType.Mouse)
            return GetKeyCodeFromMouseIdentifierID(_map.elementIdentifierId);

        return KeyCode.Joystick8Button19;
    }

    KeyCode GetKeyCodeFromMouseIdentifierID(int _id)
    {
        // Ids 3–9 give Mouse0–Mouse6; any other id, including the wheel's 2, gives
        // Joystick8Button19.
        switch (_id)
        {
            case 3: return KeyCode.Mouse0;
            case 4: return KeyCode.Mouse1;
            case 5: return KeyCode.Mouse2;
            case 6: return KeyCode.Mouse3;
            case 7: return KeyCode.Mouse4;
            case 8: return KeyCode.Mouse5;
            case 9: return KeyCode.Mouse6;
            default: return KeyCode.Joystick8Button19;
        }
    }

    /// <summary>
    /// Prompt state read by Update. showingConfirmationMsg and showingKeybindingMsg each take over
    /// input while true, and confirmationMsgYes is the highlighted answer.
    /// </summary>
    bool showingConfirmationMsg = false;
    bool showingKeybindingMsg = false;
    bool confirmationMsgYes = false;
    /// <summary>
    /// Wrapped answer actions built by ShowConfirmationMsg. They are used both by pointer clicks
    /// and by ConfirmConfirmationMsg.
    /// </summary>
    UnityAction confirmationMsgOnYes;
    UnityAction confirmationMsgOnNo;

    [HideInInspector]
    public int actionToAssign = 0;
    [HideInInspector]
    public int axisToAssign = 0;
    [HideInInspector]
    public KeyCode lastKey;
    /// <summary>
    /// previousConfig is the snapshot taken when the settings panel opens, newConfig holds the
    /// edits, and defaultConfig holds the startup values used by Defaults.
    /// </summary>
    UserData.Config previousConfig, newConfig, defaultConfig;

    [Space]
    public Image RuleOfThirdsImg;
    /// <summary>
    /// Shown by SelectParameter only while parameter 5 of tab 0 is selected.
    /// </summary>
    public TextMeshProUGUI QuickStartInfo;
}
