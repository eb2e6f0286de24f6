/*
 * Shows tutorial tips as paged, fading popups and records which tips have been seen. ShowTip
 * filters and stores a tip, then either leaves it queued behind an open menu or arms a launch that
 * Update carries out on a later frame. LaunchTip takes over the game's menu state, fades the
 * panels in and shows the first page. Input is ignored until a 1.25 s tween completes; after that,
 * Update flips pages, and HideTips restores the earlier menu state and fires the close callback.
 * Every tween runs independent of time scale, and each fade is keyed by its CanvasGroup so that
 * the next fade on that group can kill it.
 */
using System;
using TMPro;
using DG.Tweening;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Events;
using MireZo;
using System.Collections.Generic;

public class UITips : MonoBehaviour
{
    public TipsManager Manager;
    /// <summary>
    /// Tweens write this float rather than the CanvasGroup directly; UpdateAlphaGroup copies it
    /// into AlphaGroup.alpha.
    /// </summary>
    private float alphaGroup = 0f;
    public CanvasGroup AlphaGroup;
    /// <summary>
    /// Page fade value, copied into PageAlphaGroup.alpha by UpdatePageGroup.
    /// </summary>
    private float pageGroup = 0f;
    /// <summary>
    /// Animated only as a timer: its 1.25 s tween ends by calling ShowInfoButtons, which re-enables
    /// input.
    /// </summary>
    private float ignoreInputsTime = 0f;
    public CanvasGroup PageAlphaGroup;
    public Image PreviewImg;
    public LocalizedText Title;
    public LocalizedText Content;
    public TextMeshProUGUI Pages;
    public Image ButtonsBackImg;
    public Image CursorImg;
    public TextMeshProUGUI CursorTxt;
    /// <summary>
    /// Swings between 1 and 0.5 forever through the tween started in Start, and UpdateCursorsAlpha
    /// applies it to the cursor image.
    /// </summary>
    private float cursorAlpha = 1f;
    [Serializable]
    public struct BtnGlyph
    {
        public GameObject GO;
        public LocalizedText ButtonName;
        public InfoGlyph Glyphs;
    }
    public BtnGlyph[] Buttons;
    [Space]
    public BtnGlyph Button;
    public CanvasGroup ButtonsAlphaGroup;
    public bool Show = false;
    private TipsManager.Tip tipToShow;
    /// <summary>
    /// Holds -1 before the first page is shown; ChangeTipPage then keeps it within 0 to
    /// Pages.Length - 1.
    /// </summary>
    private int tipPageIndex;
    [Space]
    public AudioObject TipShowAO;
    public bool QueuedTip = false;
    /// <summary>
    /// Two-step launch: launchTipNextFrame waits for the in-game menu to close, then launchTip
    /// makes the next Update call LaunchTip.
    /// </summary>
    private bool launchTipNextFrame = false;
    private bool launchTip = false;
    private float delay;

    private bool launchWithDelay;
    private bool ignoreInputs = true;
    /// <summary>
    /// Lowercased ids shown this session, checked before the saved list.
    /// </summary>
    public List<string> TipsShown = new List<string>();
    /// <summary>
    /// Menu state captured in LaunchTip and restored by HideTips; -1 when no menu is held.
    /// </summary>
    private int prevMenuID = -1;
    private bool wasInMenu = false;
    /// <summary>
    /// Callback passed to ShowTip, invoked by HideTips, or immediately when the tip is filtered
    /// out.
    /// </summary>
    private UnityAction OnClose;

    private void Start()
    {
        MasterManager.Tips = this;

        cursorAlpha = 1f;

        // Starts the endless cursor pulse from 1 to 0.5 over 0.65 s with yoyo looping, so one full
        // cycle takes 1.3 s.
        DOTween
            .To(
                () => { return cursorAlpha; },
                (float x) =>
                {
                    cursorAlpha = x;
                },
                0.5f,
                0.65f
            )
            .SetLoops(-1, LoopType.Yoyo)
            .SetEase(Ease.OutCubic)
            .SetId(CursorImg)
            .SetUpdate(isIndependentUpdate: true)
            .OnUpdate(UpdateCursorsAlpha);
    }

    private void UpdateCursorsAlpha()
    {
        Color newColor = new Color(1f, 1f, 1f, cursorAlpha);
        CursorImg.color = newColor;
    }

    private void Update()
    {
        if (Show && !ignoreInputs)
        {
            // Any confirm, cancel or left click advances a page, or closes the tip on the last
            // page.
            if (MasterManager.InputManager.ConfirmButton || MasterManager.InputManager.CancelButton || Input.GetKeyDown(KeyCode.Mouse0))
            {
                if (tipPageIndex < tipToShow.Pages.Length - 1)
                {
                    ChangeTipPageAnimated(_next: true);
                }
                else
                {
                    HideTips();
                }
            }

            // Directional inputs flip pages only when the tip has more than one page.
            if (MasterManager.InputManager.cursorRightButtonDown && tipToShow.Pages.Length > 1)
            {
                ChangeTipPageAnimated(_next: true);
            }

            if (MasterManager.InputManager.cursorLeftButtonDown && tipToShow.Pages.Length > 1)
            {
                ChangeTipPageAnimated(_next: false);
            }
        }

        // While the tip is open, this reasserts the menu flag and its MenuID if anything else
        // clears it.
        if (Show && !MasterManager.Scene.InGameMenu)
        {
            MasterManager.Scene.InGameMenu = true;
            MasterManager.Scene.MenuID = 10;
        }

        // launchTip is tested before launchTipNextFrame sets it, so LaunchTip runs on the Update
        // after the one that finds the menu closed.
        if(launchTip)
        {
            LaunchTip();
        }

        if(launchTipNextFrame && !MasterManager.Scene.InGameMenu)
        {
            launchTip = true;
        }
    }

    private void HideImg()
    {
        // Deactivates every button slot so ChangeTipPage can re-enable only the slots the new page
        // uses.
        for (int i = 0; i < Buttons.Length; i++)
        {
            if (Buttons[i].GO.activeSelf)
            {
                Buttons[i].GO.SetActive(value: false);
            }
        }

        if (Button.GO.activeSelf)
        {
            Button.GO.SetActive(value: false);
        }
    }

    public void HideTips()
    {
        MasterManager.Scene.Player.PlayerInventory.BackSnd.PlayIgnoringPause(4, Vector3.zero);

        Show = false;
        // Either releases the menu flag or restores the menu that was open when the tip launched.
        if (!wasInMenu)
        {
            MasterManager.Scene.InGameMenu = false;
        }
        else
        {
            MasterManager.Scene.InGameMenu = true;
            MasterManager.Scene.MenuID = prevMenuID;
            prevMenuID = -1;
            wasInMenu = false;
        }

        // Kills running fades first so that a fade-in still in progress cannot fight the 0.25 s
        // fade-out.
        DOTween.Kill(AlphaGroup);
        DOTween.Kill(PageAlphaGroup);

        DOTween
            .To(
                () => { return alphaGroup; },
                (float x) =>
                {
                    alphaGroup = x;
                },
                0f,
                0.25f
            )
            .SetEase(Ease.OutCirc)
            .OnUpdate(UpdateAlphaGroup)
            .SetId(AlphaGroup)
            .SetUpdate(isIndependentUpdate: true);

        MasterManager.InputManager.HideInfoButtons();

        // Runs after the menu state is restored, so the callback sees the game's prior menu state.
        OnClose?.Invoke();
    }

    public void LaunchQueuedTip()
    {
        // Only arms the launch; the tip appears once Update finds no in-game menu open. The cursor
        // stays hidden until ShowInfoButtons runs.
        launchTip = false;
        launchTipNextFrame = true;
        QueuedTip = false;
        CursorImg.enabled = false;
        CursorTxt.enabled = false;
    }

    private void LaunchTip()
    {
        // Both panels start fully transparent so their fade-ins begin from zero.
        pageGroup = 0f;
        alphaGroup = 0f;
        UpdateAlphaGroup();
        UpdatePageGroup();

        launchTipNextFrame = false;
        launchTip = false;

        TipShowAO.PlayIgnoringPause(11445566, Vector3.zero);

        Show = true;
        ignoreInputs = true;
        // Remembers an already open menu so HideTips can hand control back to it.
        if (MasterManager.Scene.InGameMenu)
        {
            prevMenuID = MasterManager.Scene.MenuID;
            wasInMenu = true;
        }
        MasterManager.Scene.InGameMenu = true;
        MasterManager.Scene.MenuID = 10;

        // Timer tween that blocks input for 1.25 s; its completion enables input and shows the
        // button prompts.
        ignoreInputsTime = 0f;
        DOTween
            .To(() => { return ignoreInputsTime; },
                (float x) =>
                {
                    ignoreInputsTime = x;
                },
                1f,
                1.25f)
            .SetEase(Ease.OutCirc)
            .OnComplete(
                delegate
                {
                    ShowInfoButtons();
                }
            )
            .SetUpdate(isIndependentUpdate: true);

        DOTween.Kill(AlphaGroup);
        DOTween
            .To(
                () => { return alphaGroup; },
                (float x) =>
                {
                    alphaGroup = x;
                },
                1f,
                0.25f
            )
            .SetEase(Ease.OutCirc)
            .SetId(AlphaGroup)
            .OnUpdate(UpdateAlphaGroup)
            .SetUpdate(isIndependentUpdate: true);

        DOTween.Kill(PageAlphaGroup);
        DOTween
            .To(
                () => { return pageGroup; },
                (float x) =>
                {
                    pageGroup = x;
                },
                1f,
                0.25f
            )
            .SetEase(Ease.OutCirc)
            .OnUpdate(UpdatePageGroup)
            .SetId(PageAlphaGroup)
            .SetUpdate(isIndependentUpdate: true);

        // Starting at -1 lets ChangeTipPage(true) step to page 0 through its normal path.
        tipPageIndex = -1;
        ChangeTipPage(_next: true);
    }

    private void ShowInfoButtons()
    {
        ignoreInputs = false;
        CursorImg.enabled = true;
        CursorTxt.enabled = true;

        // A single-page tip shows only the confirm prompt; a multi-page tip adds the page-flip
        // prompt before it.
        if (tipToShow.Pages.Length == 1)
        {
            InputManager.InfoButton infoButton = new InputManager.InfoButton("UI_Confirm", InputManager.PlayerAction.Menu_Confirm_A);
            MasterManager.InputManager.ShowInfoButtons(new InputManager.InfoButton[1] { infoButton });
        }
        else
        {
            InputManager.InfoButton infoButton2 = new InputManager.InfoButton("UI_FlipPages", InputManager.PlayerAction.HorizontalMovement_LeftStickX);
            InputManager.InfoButton infoButton = new InputManager.InfoButton("UI_Confirm", InputManager.PlayerAction.Menu_Confirm_A);
            MasterManager.InputManager.ShowInfoButtons(new InputManager.InfoButton[2] { infoButton2, infoButton });
        }
    }

    public void ShowTip(string _id, bool _ignoreChecks = false, UnityAction _onClose = null)
    {
        // Lowercasing makes ids case-insensitive for the seen lists and for Manager.GetTipByID.
        _id = _id.ToLower();
        // Unless checks are skipped, a tip is dropped if it was already shown this session, if
        // ShowTips() returns false, or if GameSettings.ShowTips is 0 and the save already holds
        // the id. The close callback still runs at once.
        if (!_ignoreChecks && (TipsShown.Contains(_id) || !MasterManager.SaveGameManager.CurrentData.ShowTips() || (MasterManager.SaveGameManager.CurrentData.GameConfig.GameSettings.ShowTips == 0 && MasterManager.SaveGameManager.CurrentData.GameData.TipsShown.Contains(_id))))
        {
            _onClose?.Invoke();
            return;
        }

        OnClose = _onClose;

        tipToShow = Manager.GetTipByID(_id);
        // Behind an open menu the tip is only marked as queued; LaunchQueuedTip must be called
        // later for it to appear.
        if (MasterManager.Scene.InGameMenu)
        {
            QueuedTip = true;
        }
        else
        {
            LaunchQueuedTip();
        }

        // Records the id both in memory and in save data, then saves; nothing is recorded when
        // _ignoreChecks is true.
        if (!_ignoreChecks && !TipsShown.Contains(_id))
        {
            TipsShown.Add(_id);
            if (!MasterManager.SaveGameManager.CurrentData.GameData.TipsShown.Contains(_id))
            {
                MasterManager.SaveGameManager.CurrentData.GameData.TipsShown.Add(_id);
            }

            MasterManager.SaveGameManager.SaveUserConfig();
        }

        // Raises the player's invulnerability timer to at least 1 and leaves a larger value alone.
        if (MasterManager.Scene.Player.InvulnerabilityTimer < 1f)
        {
            MasterManager.Scene.Player.InvulnerabilityTimer = 1f;
        }
    }

    private void UpdateAlphaGroup()
    {
        AlphaGroup.alpha = alphaGroup;
    }

    private void UpdatePageGroup()
    {
        PageAlphaGroup.alpha = pageGroup;
    }

    private void ChangeTipPageAnimated(bool _next)
    {
        // Returns when no page exists in the requested direction. For example, with 3 pages this
        // happens at index 2 with _next true, or at index 0 with _next false.
        if ((!_next || tipPageIndex >= tipToShow.Pages.Length - 1) && (_next || tipPageIndex <= 0))
        {
            return;
        }

        MasterManager.Scene.Player.PlayerInventory.ChangePageSnd.PlayIgnoringPause(4, Vector3.zero);

        // Input stays off through the 0.12 s fade-out and the 0.12 s fade-in, until the tween in
        // ChangeTipPageAnimatedEnd completes.
        ignoreInputs = true;
        DOTween.Kill(PageAlphaGroup);
        DOTween
            .To(
                () => { return pageGroup; },
                (float x) =>
                {
                    pageGroup = x;
                },
                0f,
                0.12f)
            .SetEase(Ease.OutCirc)
            .OnUpdate(UpdatePageGroup)
            .SetId(PageAlphaGroup)
            .SetUpdate(isIndependentUpdate: true)
            .OnComplete(
                delegate
                {
                    ChangeTipPageAnimatedEnd(_next);
                }
            );
    }

    private void ChangeTipPageAnimatedEnd(bool _next)
    {
        // Swaps the content while the page is invisible, then fades it back in.
        ChangeTipPage(_next);

        DOTween.Kill(PageAlphaGroup);
        DOTween
            .To(
                () => { return pageGroup; },
                (float x) =>
                {
                    pageGroup = x;
                },
                1f,
                0.12f
            )
            .SetEase(Ease.OutCirc)
            .OnUpdate(UpdatePageGroup)
            .SetId(PageAlphaGroup)
            .SetUpdate(isIndependentUpdate: true)
            .OnComplete(
                delegate
                {
                    ignoreInputs = false;
                }
            );
    }

    private void ChangeTipPage(bool _next)
    {
        // Moves the index one step within bounds; at a bound it returns before touching any UI.
        if (_next)
        {
            if (tipPageIndex < tipToShow.Pages.Length - 1)
            {
                tipPageIndex++;
            }
            else
            {
                return;
            }
        }
        else if (tipPageIndex > 0)
        {
            tipPageIndex--;
        }
        else
        {
            return;
        }

        // Shows the one-based position; for example, index 1 of 3 pages gives 2/3.
        Pages.text = (tipPageIndex + 1).ToString() + "/" + tipToShow.Pages.Length;
        HideImg();
        TipsManager.Tip.TipPage tipPage = tipToShow.Pages[tipPageIndex];
        Title.StringKey = tipToShow.TitleKey;
        Content.StringKey = tipPage.ContentKey;
        PreviewImg.overrideSprite = tipPage.PreviewImg;
        if (tipPage.Buttons.Length != 0)
        {
            StartButtonsFade();
        }
        else
        {
            StopButtonsFade();
        }

        ButtonsBackImg.enabled = tipPage.Buttons.Length != 0;
        // Each button goes to its own slot, so when a page has two or more buttons, Buttons must
        // hold at least that many slots.
        for (int i = 0; i < tipPage.Buttons.Length; i++)
        {
            ShowTipButton(tipPage.Buttons[i], i, tipPage.Buttons.Length);
        }
    }

    private void StartButtonsFade()
    {
        // Resets to visible, then loops: hold 1.4 s, fade out 0.25 s, hold 1.4 s, fade in 0.25 s,
        // for a 3.3 s cycle.
        DOTween.Kill(ButtonsAlphaGroup);
        ButtonsAlphaGroup.alpha = 1f;
        Sequence sequence = DOTween.Sequence();
        sequence.AppendInterval(1.4f);
        sequence.Append(ButtonsAlphaGroup.DOFade(0f, 0.25f));
        sequence.AppendInterval(1.4f);
        sequence.Append(ButtonsAlphaGroup.DOFade(1f, 0.25f));
        sequence
            .SetUpdate(isIndependentUpdate: true)
            .SetLoops(-1, LoopType.Restart)
            .SetId(ButtonsAlphaGroup);
    }

    private void StopButtonsFade()
    {
        DOTween.Kill(ButtonsAlphaGroup);
        ButtonsAlphaGroup.alpha = 0f;
    }

    private void ShowTipButton(TipsManager.Tip.TipPage.TipButton _btn, int _index, int _length)
    {
        // A lone button uses the separate Button slot, while two or more use Buttons by index.
        // Each glyph is built with an empty name and only the action.
        if (_length > 1)
        {
            Buttons[_index].GO.SetActive(value: true);
            Buttons[_index].Glyphs.InfoButton = new InputManager.InfoButton(string.Empty, _btn.actionGlyph);
            Buttons[_index].ButtonName.StringKey = _btn.infoKey;
        }
        else
        {
            Button.GO.SetActive(value: true);
            Button.Glyphs.InfoButton = new InputManager.InfoButton(string.Empty, _btn.actionGlyph);
            Button.ButtonName.StringKey = _btn.infoKey;
        }
    }
}
