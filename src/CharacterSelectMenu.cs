/*
 * Runs a character select screen in three stages: a rotating character preview, a list of three
 * perk slots plus a ready entry, and a tabbed perk shop for equipping, upgrading or buying perks.
 * Update reads at most one input per frame and routes it by CharacterSelected, Equip.active and
 * Shop.active. Each stage change fades CanvasGroups and blocks input until the fade ends. A single
 * pulsing cursor, held in currentCursor, moves between the character button, the slots and the
 * shop entries. Shop choices spend coins from the save data, change perks through
 * MasterManager.Perks and save, and the ready entry applies the equipped perks and loads the next
 * scene.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using MireZo;
using DG.Tweening;
using Rewired;
using TMPro;
using UnityEngine;
using UnityEngine.Audio;
using UnityEngine.UI;

public class CharacterSelectMenu : MonoBehaviour
{
    /// <summary>
    /// Settings and runtime state for the slot list, where index 0 to 2 are the three custom perk
    /// slots and 3 is the ready entry.
    /// </summary>
    [Serializable]
    public class PerksEquip
    {
        public PerkDescriptionItem PersonalPerk;
        public PerkDescriptionItem CustomPerk1;
        public PerkDescriptionItem CustomPerk2;
        public PerkDescriptionItem CustomPerk3;
        [Space]
        public Image Perk1Cursor;
        public Image Perk2Cursor;
        public Image Perk3Cursor;
        public Color PerkSelectedColor;
        public Color PerkDefaultColor;
        public Color ReadySelectedColor;
        public Color ReadyDefaultColor;
        public TMP_FontAsset RegularFont;
        public TMP_FontAsset BoldFont;
        public TextMeshProUGUI ReadyTxt;
        public Image ReadyCursor;
        /// <summary>
        /// Currently highlighted entry, 0 to 3, which Update wraps at both ends.
        /// </summary>
        [NonSerialized]
        public int index;
        /// <summary>
        /// Slot chosen when the shop was opened. CloseShop returns to it, and an equip from the
        /// shop writes to slot lastSelectedIndex + 1.
        /// </summary>
        [NonSerialized]
        public int lastSelectedIndex;
        /// <summary>
        /// True while the slot list takes button input. It is false while the shop is open and
        /// while the list is fading in.
        /// </summary>
        [NonSerialized]
        public bool active;
    }

    /// <summary>
    /// Settings and runtime state for the shop grid, whose tabs are 0 for equip, 1 for upgrade and
    /// 2 for buy.
    /// </summary>
    [Serializable]
    public class PerksShop
    {
        /// <summary>
        /// One entry per database perk, built once by PopulatePerkShopItems and then shown or
        /// hidden for each tab.
        /// </summary>
        public PerkShopItem[] PerksItems;

        public PerkShopItem PerkItemTemplate;

        public Image TabCursor;

        public Transform[] TabTrfs;

        public TextMeshProUGUI[] TabsTxt;

        public Color ItemSelectedColor;

        public Color ItemDefaultColor;

        public PerkDescriptionItem PerksPreview;

        public GameObject PerksPreviewGO;

        public TextMeshProUGUI NoAvailablePerksEquip;

        public TextMeshProUGUI NoAvailablePerksUpgrade;

        public TextMeshProUGUI NoAvailablePerksBuy;

        /// <summary>
        /// Position in currentAvailableItems, not in PerksItems.
        /// </summary>
        [NonSerialized]
        public int index;

        [NonSerialized]
        public int lastSelectedIndex;

        [NonSerialized]
        public bool active;

        /// <summary>
        /// Current tab, which ChangeShopTab keeps within 0 to 2.
        /// </summary>
        [NonSerialized]
        public int tab;

        /// <summary>
        /// Entries visible on the current tab, in the order used for navigation and for the mouse
        /// callbacks' indices. ShowPerkShopItems rebuilds it.
        /// </summary>
        [NonSerialized]
        public List<PerkShopItem> currentAvailableItems = new List<PerkShopItem>();

        /// <summary>
        /// Entry whose cursor was last highlighted, so that the next selection can reset its color.
        /// </summary>
        [NonSerialized]
        public PerkShopItem lastSelectedItem;
    }

    /// <summary>
    /// Yaw in degrees given to the character model on load.
    /// </summary>
    private readonly float characterDefaultRot = -47.07f;

    private readonly string mouseXStr = "Mouse X";

    private readonly string mouseYStr = "Mouse Y";

    [Space]
    public PerksEquip Equip = new PerksEquip();

    public PerksShop Shop = new PerksShop();

    /// <summary>
    /// Pulse factor, tweened between 1 and 0.5, that is multiplied into the current cursor's alpha.
    /// </summary>
    private float cursorAlpha = 1f;

    /// <summary>
    /// Smoothed horizontal drag value that drives the model's mouse spin.
    /// </summary>
    private Vector2 smoothModelMouseAxis;

    public SceneReference MenuScene;

    /// <summary>
    /// False on the character stage, and true once the slot list or the shop is open.
    /// </summary>
    public bool CharacterSelected;

    private bool ignoreInputs;

    [Space]
    public CanvasGroup PerkSlotsMenu;

    public CanvasGroup PerkSelectMenu;

    public CanvasGroup PerksUpgradeMenu;

    [Space]
    public Image CharacterCursor;

    [Space]
    public Transform CharacterTrf;

    [Space]
    public TextMeshProUGUI CoinsTxt;

    [Space]
    public MultiAudioSource ImpactAudioSource;

    public MultiAudioSource MusicSource;

    public AudioObject BuySnd;

    public AudioObject InvalidSnd;

    public AudioObject EquipSnd;

    public AudioObject UnequipSnd;

    [Space]
    public GraphicRaycaster Raycaster;

    /// <summary>
    /// Base color of currentCursor before the pulse factor is applied.
    /// </summary>
    private Color cursorColor;

    /// <summary>
    /// The only Image the pulse tween recolors; it is null when nothing is highlighted.
    /// </summary>
    private Image currentCursor;

    /// <summary>
    /// First step of a delayed input release: Update turns it into einf at the end of that frame.
    /// </summary>
    private bool enableInputsNextFrame;

    /// <summary>
    /// Second step: the next Update clears IgnoreInputs, so input is read again no sooner than two
    /// Updates after enableInputsNextFrame was set.
    /// </summary>
    private bool einf;

    /// <summary>
    /// Seconds left during which SelectShopItem plays no move sound; FixedUpdate counts it down.
    /// </summary>
    private float ignoreUISoundsTime;

    [Space]
    public SceneReference GameScene;

    public AudioMixerSnapshot NormalAudioSnapshot;

    /// <summary>
    /// Tween target that only times the pause before the scene load.
    /// </summary>
    private float startTime;

    /// <summary>
    /// The setter also switches the GraphicRaycaster off while input is ignored, so mouse hovers
    /// and clicks on the UI stop along with button input.
    /// </summary>
    public bool IgnoreInputs
    {
        get
        {
            return ignoreInputs;
        }
        set
        {
            ignoreInputs = value;
            Raycaster.enabled = !value;
        }
    }

    /// <summary>
    /// Starts with all three perk panels hidden and inert, the model at its default yaw, and input
    /// blocked until Start. It also restores a time scale of 1, a 60 Hz fixed step, a zero global
    /// warp value and the normal audio snapshot over half a second.
    /// </summary>
    private void Awake()
    {
        PerksUpgradeMenu.alpha = 0f;
        PerksUpgradeMenu.interactable = false;
        PerksUpgradeMenu.blocksRaycasts = false;
        PerkSlotsMenu.alpha = 0f;
        PerkSlotsMenu.interactable = false;
        PerkSlotsMenu.blocksRaycasts = false;
        PerkSelectMenu.alpha = 0f;
        PerkSelectMenu.interactable = false;
        PerkSelectMenu.blocksRaycasts = false;
        Vector3 localEulerAngles = CharacterTrf.localEulerAngles;
        localEulerAngles.y = characterDefaultRot;
        CharacterTrf.localEulerAngles = localEulerAngles;
        IgnoreInputs = true;
        MasterManager.Menu.FadeOut(1f, 0.2f, null, Ease.InOutQuad);
        Time.timeScale = 1f;
        Time.fixedDeltaTime = 1f / 60f;
        Shader.SetGlobalFloat("_GlobalWarpPercent", 0f);
        NormalAudioSnapshot.TransitionTo(0.5f);
    }

    /// <summary>
    /// Inside FixedUpdate, Time.deltaTime returns the fixed step, so at 1/60 s a 0.1 s block lasts
    /// about six steps.
    /// </summary>
    private void FixedUpdate()
    {
        if (ignoreUISoundsTime > 0f)
        {
            ignoreUISoundsTime -= Time.deltaTime;
        }
    }

    private void Start()
    {
        // This must run first because every later shop call reads Shop.PerksItems.
        PopulatePerkShopItems();
        MasterManager.InputManager.CanMoveCursor = true;
        MasterManager.InputManager.ShowCursor = true;
        // Enables every Rewired controller map in category 1.
        foreach (ControllerMap allMapsInCategory in MasterManager.InputManager.Input.controllers.maps.GetAllMapsInCategory(1))
        {
            allMapsInCategory.enabled = true;
        }
        // The character button gets the pulsing cursor first, and input is released only on the
        // last line.
        SelectReadyCharacterButton(true);
        ResetCursorAnim();
        CoinsTxt.text = MasterManager.SaveGameManager.CurrentData.GameData.Coins.ToString();
        ShowInfoButtons();
        IgnoreInputs = false;
    }

    /// <summary>
    /// Example: a cursorColor alpha of 0.8 and a cursorAlpha of 0.5 give a drawn alpha of 0.4.
    /// </summary>
    private void UpdateCursorsAlpha()
    {
        if (currentCursor != null)
        {
            Color color = cursorColor;
            color.a = cursorColor.a * cursorAlpha;
            currentCursor.color = color;
        }
    }

    private void ResetCursorAnim()
    {
        // Killing the tweens tagged with Equip first keeps a single pulse running and restarts it
        // at full alpha on every new selection.
        DOTween.Kill(Equip, false);
        cursorAlpha = 1f;
        // Loops forever from 1 down to 0.5 and back, 0.65 s each way, and recolors the cursor on
        // each tween update.
        DOTween.To(() => cursorAlpha, delegate(float x)
        {
            cursorAlpha = x;
        }, 0.5f, 0.65f).SetLoops(-1, LoopType.Yoyo).SetEase(Ease.OutCubic)
            .SetId(Equip)
            .OnUpdate(UpdateCursorsAlpha);
        // Applies full alpha at once instead of waiting for the first tween update.
        UpdateCursorsAlpha();
    }

    /// <summary>
    /// Moves from the character stage to the slot list with slot 0 selected. Input stays blocked
    /// until the 0.26 s slot fade completes, and only then does Equip.active let Update read slot
    /// input.
    /// </summary>
    public void OpenEquipPerkMenu()
    {
        MasterManager.Menu.PlayUISound(MasterManager.Menu.ConfirmSnd, true);
        SelectReadyCharacterButton(false);
        CharacterSelected = true;
        IgnoreInputs = true;
        PerkSlotsMenu.DOFade(1f, 0.26f).OnComplete(delegate
        {
            IgnoreInputs = false;
            PerkSlotsMenu.interactable = true;
            PerkSlotsMenu.blocksRaycasts = true;
            Equip.active = true;
        });
        PerkSelectMenu.DOFade(1f, 0.25f).OnComplete(delegate
        {
            PerkSelectMenu.interactable = true;
            PerkSelectMenu.blocksRaycasts = true;
        });
        // Setting index before SelectEquipItem means the index does not change there, so no move
        // sound plays over the confirm sound.
        Equip.index = 0;
        SelectEquipItem(Equip.index);
        UpdateEquipPerkPreviews();
        ShowInfoButtons();
    }

    /// <summary>
    /// Deselecting clears the character cursor only if it still holds the pulse, so a cursor that
    /// is already selected elsewhere is left alone.
    /// </summary>
    public void SelectReadyCharacterButton(bool _select)
    {
        if (_select)
        {
            currentCursor = CharacterCursor;
            cursorColor = Color.white;
            ResetCursorAnim();
        }
        else if (currentCursor == CharacterCursor)
        {
            currentCursor = null;
            CharacterCursor.color = Color.clear;
        }
    }

    /// <summary>
    /// The rotate buttons turn the model at 200 degrees per second of unscaled time. A held left
    /// mouse button sets the target of the smoothed value to the negated horizontal mouse axis;
    /// otherwise the target is zero. The smoothed value is then scaled by 1600 degrees per second.
    /// Example: a smoothed value of 0.1 at 60 frames per second turns the model about 2.7 degrees
    /// per frame.
    /// </summary>
    private void RotatingPlayer()
    {
        float rotationSpeed = 200f;
        if (MasterManager.InputManager.CameraRotateRightButton)
        {
            CharacterTrf.rotation *= Quaternion.Euler(-Vector3.up * rotationSpeed * Time.unscaledDeltaTime);
        }
        if (MasterManager.InputManager.CameraRotateLeftButton)
        {
            CharacterTrf.rotation *= Quaternion.Euler(Vector3.up * rotationSpeed * Time.unscaledDeltaTime);
        }
        if (Input.GetMouseButton(0))
        {
            MathTools.ExponentialLerp(ref smoothModelMouseAxis, new Vector2(0f - Input.GetAxis(mouseXStr), 0f), 10f, true);
        }
        else
        {
            MathTools.ExponentialLerp(ref smoothModelMouseAxis, Vector2.zero, 10f, true);
        }
        CharacterTrf.rotation *= Quaternion.Euler(new Vector3(0f, smoothModelMouseAxis.x, 0f) * rotationSpeed * 8f * Time.unscaledDeltaTime);
    }

    /// <summary>
    /// Plays the sound only when the pointer moves onto a tab other than the current one.
    /// </summary>
    public void PlayTabSelectorSnd(int _index)
    {
        if (Shop.tab != _index)
        {
            MasterManager.Menu.PlayUISound(MasterManager.Menu.MoveSelectorSnd);
        }
    }

    /// <summary>
    /// Handles at most one action per frame, since each branch returns after acting. The einf and
    /// enableInputsNextFrame steps at the end run only on frames where no branch returned.
    /// </summary>
    private void Update()
    {
        if (!CharacterSelected)
        {
            if (!IgnoreInputs && MasterManager.InputManager.ConfirmButton)
            {
                OpenEquipPerkMenu();
                return;
            }
            if (!IgnoreInputs && MasterManager.InputManager.CancelButton)
            {
                // Leaving for the menu scene: input stays blocked from here on, the user config is
                // saved, and the scene loads once the 0.5 s screen fade ends.
                IgnoreInputs = true;
                MusicSource.FadeOut(0.5f);
                MasterManager.SaveGameManager.SaveUserConfig();
                MasterManager.Menu.FadeIn(0.5f, 0.01f, delegate
                {
                    MasterManager.LoadingScreen.LoadScene(MenuScene, true);
                }, true, Ease.InOutQuad);
                MasterManager.InputManager.HideInfoButtons();
                return;
            }
            if (!IgnoreInputs)
            {
                RotatingPlayer();
            }
        }
        else if (!IgnoreInputs)
        {
            if (Equip.active)
            {
                // Slots wrap around: down from the ready entry (3) goes to slot 0, and up from
                // slot 0 goes to the ready entry.
                if (MasterManager.InputManager.CursorDown)
                {
                    int nextIndex = Equip.index;
                    nextIndex++;
                    if (nextIndex > 3)
                    {
                        nextIndex = 0;
                    }
                    SelectEquipItem(nextIndex);
                    return;
                }
                if (MasterManager.InputManager.CursorUp)
                {
                    int previousIndex = Equip.index;
                    previousIndex--;
                    if (previousIndex < 0)
                    {
                        previousIndex = 3;
                    }
                    SelectEquipItem(previousIndex);
                    return;
                }
                if (MasterManager.InputManager.ConfirmButton)
                {
                    ChooseEquipItem(Equip.index);
                    return;
                }
                // Unequip works only on slots 0 to 2, and only when the saved ID resolves to a
                // perk. EquipPerk numbers slots 1 to 3, hence index + 1.
                if (Equip.index < 3 && MasterManager.InputManager.UnequipPerkButton)
                {
                    bool perk1Equipped = MasterManager.Database.GetPerkObjectFromID(MasterManager.SaveGameManager.CurrentData.GameData.EquippedPerk1) != null;
                    bool perk2Equipped = MasterManager.Database.GetPerkObjectFromID(MasterManager.SaveGameManager.CurrentData.GameData.EquippedPerk2) != null;
                    bool perk3Equipped = MasterManager.Database.GetPerkObjectFromID(MasterManager.SaveGameManager.CurrentData.GameData.EquippedPerk3) != null;
                    if ((Equip.index == 0 && perk1Equipped) || (Equip.index == 1 && perk2Equipped) || (Equip.index == 2 && perk3Equipped))
                    {
                        MasterManager.Perks.EquipPerk(null, Equip.index + 1);
                        UpdateEquipPerkPreviews();
                        MasterManager.Menu.PlayUISound(UnequipSnd, true);
                        return;
                    }
                }
                // Undoes OpenEquipPerkMenu by fading both panels out and giving the cursor back to
                // the character button.
                if (MasterManager.InputManager.CancelButton)
                {
                    CharacterSelected = false;
                    IgnoreInputs = true;
                    Equip.active = false;
                    PerkSlotsMenu.DOFade(0f, 0.26f).OnComplete(delegate
                    {
                        IgnoreInputs = false;
                        PerkSlotsMenu.interactable = false;
                        PerkSlotsMenu.blocksRaycasts = false;
                    });
                    PerkSelectMenu.DOFade(0f, 0.25f).OnComplete(delegate
                    {
                        PerkSelectMenu.interactable = false;
                        PerkSelectMenu.blocksRaycasts = false;
                    });
                    SelectReadyCharacterButton(true);
                    ShowInfoButtons();
                    MasterManager.Menu.PlayUISound(MasterManager.Menu.BackSnd, true);
                    return;
                }
            }
            if (Shop.active)
            {
                if (MasterManager.InputManager.SwitchTabRightButton)
                {
                    ChangeShopTab();
                    return;
                }
                if (MasterManager.InputManager.SwitchTabLeftButton)
                {
                    ChangeShopTab(-2);
                    return;
                }
                // The grid is read as two entries per row: left and right step by 1, up and down
                // by 2, and all four clamp at the ends instead of wrapping. Example: with 5
                // entries, down from index 3 gives 5, which is clamped to 4.
                if (MasterManager.InputManager.CursorRight)
                {
                    int nextIndex = Shop.index;
                    nextIndex++;
                    if (nextIndex >= Shop.currentAvailableItems.Count)
                    {
                        nextIndex = Shop.currentAvailableItems.Count - 1;
                    }
                    SelectShopItem(nextIndex);
                    return;
                }
                if (MasterManager.InputManager.CursorLeft)
                {
                    int previousIndex = Shop.index;
                    previousIndex--;
                    if (previousIndex < 0)
                    {
                        previousIndex = 0;
                    }
                    SelectShopItem(previousIndex);
                    return;
                }
                if (MasterManager.InputManager.CursorDown)
                {
                    int nextRowIndex = Shop.index;
                    nextRowIndex += 2;
                    if (nextRowIndex >= Shop.currentAvailableItems.Count)
                    {
                        nextRowIndex = Shop.currentAvailableItems.Count - 1;
                    }
                    SelectShopItem(nextRowIndex);
                    return;
                }
                if (MasterManager.InputManager.CursorUp)
                {
                    int previousRowIndex = Shop.index;
                    previousRowIndex -= 2;
                    if (previousRowIndex < 0)
                    {
                        previousRowIndex = 0;
                    }
                    SelectShopItem(previousRowIndex);
                    return;
                }
                if (MasterManager.InputManager.CancelButton)
                {
                    CloseShop();
                    MasterManager.Menu.PlayUISound(MasterManager.Menu.BackSnd, true);
                    return;
                }
                if (MasterManager.InputManager.ConfirmButton)
                {
                    ConfirmShopItem(Shop.index);
                    return;
                }
            }
        }
        // Second step of the delayed input release. The upgrade panel is made interactive again
        // only if its alpha is still above 0.1.
        if (einf)
        {
            IgnoreInputs = false;
            if (PerksUpgradeMenu.alpha > 0.1f)
            {
                PerksUpgradeMenu.interactable = true;
                PerksUpgradeMenu.blocksRaycasts = true;
            }
            einf = false;
        }
        if (enableInputsNextFrame)
        {
            einf = true;
            enableInputsNextFrame = false;
        }
    }

    /// <summary>
    /// Resets every slot cursor and the ready cursor to their default colors, then gives the pulse
    /// to the one at _index. The ready label turns bold and black only while the ready entry is
    /// selected. A move sound plays only when the index changes.
    /// </summary>
    public void SelectEquipItem(int _index)
    {
        if (Equip.index != _index)
        {
            MasterManager.Menu.PlayUISound(MasterManager.Menu.MoveSelectorSnd);
        }
        Equip.index = _index;
        Equip.Perk1Cursor.color = Equip.PerkDefaultColor;
        Equip.Perk2Cursor.color = Equip.PerkDefaultColor;
        Equip.Perk3Cursor.color = Equip.PerkDefaultColor;
        Equip.ReadyCursor.color = Equip.ReadyDefaultColor;
        if (_index == 0)
        {
            currentCursor = Equip.Perk1Cursor;
            cursorColor = Equip.PerkSelectedColor;
        }
        if (_index == 1)
        {
            currentCursor = Equip.Perk2Cursor;
            cursorColor = Equip.PerkSelectedColor;
        }
        if (_index == 2)
        {
            currentCursor = Equip.Perk3Cursor;
            cursorColor = Equip.PerkSelectedColor;
        }
        if (_index == 3)
        {
            Equip.ReadyTxt.font = Equip.BoldFont;
            Equip.ReadyTxt.color = Color.black;
            currentCursor = Equip.ReadyCursor;
            cursorColor = Equip.ReadySelectedColor;
        }
        else
        {
            Equip.ReadyTxt.font = Equip.RegularFont;
            Equip.ReadyTxt.color = Color.white;
        }
        ResetCursorAnim();
    }

    /// <summary>
    /// Refreshes the personal perk and the three slot previews from the saved IDs. A slot whose ID
    /// resolves to no perk gets whatever GetPerkObjectFromID returns, which the null checks
    /// elsewhere treat as empty.
    /// </summary>
    private void UpdateEquipPerkPreviews()
    {
        Equip.PersonalPerk.UpdateItem();
        Equip.CustomPerk1.PerkObject = MasterManager.Database.GetPerkObjectFromID(MasterManager.SaveGameManager.CurrentData.GameData.EquippedPerk1);
        Equip.CustomPerk1.UpdateItem();
        Equip.CustomPerk2.PerkObject = MasterManager.Database.GetPerkObjectFromID(MasterManager.SaveGameManager.CurrentData.GameData.EquippedPerk2);
        Equip.CustomPerk2.UpdateItem();
        Equip.CustomPerk3.PerkObject = MasterManager.Database.GetPerkObjectFromID(MasterManager.SaveGameManager.CurrentData.GameData.EquippedPerk3);
        Equip.CustomPerk3.UpdateItem();
    }

    /// <summary>
    /// Returns from the shop to the slot list, reselects the slot that opened it and refreshes the
    /// previews so that a new equip shows. Input stays blocked until the 0.26 s fade-out of the
    /// shop panel completes.
    /// </summary>
    private void CloseShop()
    {
        Equip.active = true;
        // Setting index first keeps SelectEquipItem from playing a move sound.
        Equip.index = Equip.lastSelectedIndex;
        SelectEquipItem(Equip.lastSelectedIndex);
        IgnoreInputs = true;
        PerkSelectMenu.DOFade(1f, 0.25f).OnComplete(delegate
        {
            PerkSelectMenu.interactable = true;
            PerkSelectMenu.blocksRaycasts = true;
        });
        PerksUpgradeMenu.DOFade(0f, 0.26f).OnComplete(delegate
        {
            IgnoreInputs = false;
            PerksUpgradeMenu.interactable = false;
            PerksUpgradeMenu.blocksRaycasts = false;
        });
        UpdateEquipPerkPreviews();
        Shop.active = false;
        ShowInfoButtons();
    }

    /// <summary>
    /// Slots 0 to 2 open the shop on the equip tab for that slot. Index 3 is the ready entry and
    /// starts the game.
    /// </summary>
    public void ChooseEquipItem(int _index)
    {
        MasterManager.Menu.PlayUISound(MasterManager.Menu.ConfirmSnd, true);
        Equip.index = _index;
        if (_index != 3)
        {
            Equip.lastSelectedIndex = _index;
            Equip.active = false;
            IgnoreInputs = true;
            PerkSelectMenu.DOFade(0f, 0.25f).OnComplete(delegate
            {
                PerkSelectMenu.interactable = false;
                PerkSelectMenu.blocksRaycasts = false;
            });
            PerksUpgradeMenu.DOFade(1f, 0.26f).OnComplete(delegate
            {
                IgnoreInputs = false;
                PerksUpgradeMenu.interactable = true;
                PerksUpgradeMenu.blocksRaycasts = true;
            });
            Shop.active = true;
            ChangeShopTab(0);
            ShowPerkShopItems();
            ShowInfoButtons();
        }
        else
        {
            IgnoreInputs = true;
            // The stored perk values are replaced by a fresh PerkVars and then filled only from
            // the slots that resolve to a perk.
            MasterManager.SaveGameManager.CurrentData.GameData.EquippedPerksValues = new PerksManager.PerkVars();
            if (MasterManager.Database.GetPerkObjectFromID(MasterManager.SaveGameManager.CurrentData.GameData.EquippedPerk1) != null)
            {
                MasterManager.Perks.SetEquipPerkValue(MasterManager.Database.GetPerkObjectFromID(MasterManager.SaveGameManager.CurrentData.GameData.EquippedPerk1));
            }
            if (MasterManager.Database.GetPerkObjectFromID(MasterManager.SaveGameManager.CurrentData.GameData.EquippedPerk2) != null)
            {
                MasterManager.Perks.SetEquipPerkValue(MasterManager.Database.GetPerkObjectFromID(MasterManager.SaveGameManager.CurrentData.GameData.EquippedPerk2));
            }
            if (MasterManager.Database.GetPerkObjectFromID(MasterManager.SaveGameManager.CurrentData.GameData.EquippedPerk3) != null)
            {
                MasterManager.Perks.SetEquipPerkValue(MasterManager.Database.GetPerkObjectFromID(MasterManager.SaveGameManager.CurrentData.GameData.EquippedPerk3));
            }
            MasterManager.SelectedCharacterData.CharacterID = 0;
            ImpactAudioSource.Play();
            MusicSource.FadeOut(0.25f);
            MasterManager.Menu.FlashScreen();
            // StartGame runs after a 2.5 s screen fade, and input stays blocked from here on.
            MasterManager.Menu.FadeIn(2.5f, 0.1f, StartGame, false, Ease.InOutQuad);
            MasterManager.InputManager.HideInfoButtons();
            MasterManager.InputManager.Vibrate(MasterManager.InputManager.HIGH_LEVEL_VIBRATION.x, MasterManager.InputManager.HIGH_LEVEL_VIBRATION.y, 0.3f, 0.3f, true);
        }
    }

    /// <summary>
    /// Waits 2 s, timed by a tween that ignores Time.timeScale. It then loads the game scene when
    /// quick start is in use, and the selected character's intro scene otherwise.
    /// </summary>
    private void StartGame()
    {
        startTime = 0f;
        DOTween.To(() => startTime, delegate(float x)
        {
            startTime = x;
        }, 1f, 2f).SetEase(Ease.OutCirc).SetUpdate(true)
            .OnComplete(delegate
            {
                MasterManager.LoadingScreen.LoadScene(MasterManager.SaveGameManager.CurrentData.UsingQuickStart() ? GameScene : MasterManager.SelectedCharacterData.IntroScene, !MasterManager.SaveGameManager.CurrentData.UsingQuickStart());
            });
    }

    /// <summary>
    /// Builds one hidden shop entry per database perk, cloned next to the template. With minimumCost at 0,
    /// every perk whose summed costs are non-negative is moved to the front as the loop advances.
    /// For example, A, B, C becomes C, B, A.
    /// </summary>
    private void PopulatePerkShopItems()
    {
        List<PerkObject> list = MasterManager.Database.Perks.ToList();
        int minimumCost = 0;
        for (int i = 0; i < list.Count; i++)
        {
            if (list[i].Level1Cost + list[i].Level2Cost + list[i].Level3Cost >= minimumCost)
            {
                PerkObject item = list[i];
                list.RemoveAt(i);
                list.Insert(0, item);
            }
        }
        // Shop.PerksItems[j] holds list[j], so the entries follow the reordered list.
        Shop.PerksItems = new PerkShopItem[list.Count];
        for (int j = 0; j < Shop.PerksItems.Length; j++)
        {
            PerkShopItem component = UnityEngine.Object.Instantiate(Shop.PerkItemTemplate, Shop.PerkItemTemplate.transform.parent).GetComponent<PerkShopItem>();
            component.PerkObject = list[j];
            component.gameObject.SetActive(false);
            Shop.PerksItems[j] = component;
        }
    }

    /// <summary>
    /// _tab is -1 for next, -2 for previous, or 0 to 2 to jump, and next and previous wrap across
    /// the three tabs. The method moves the tab cursor, bolds the active label, resets the
    /// selection to the first entry and rebuilds the grid. The page sound compares the old tab with
    /// _tab, so -1 and -2 always play it, while a direct jump plays it only when the tab changes.
    /// </summary>
    public void ChangeShopTab(int _tab = -1)
    {
        int tab = Shop.tab;
        if (_tab == -2)
        {
            Shop.tab--;
            if (Shop.tab < 0)
            {
                Shop.tab = 2;
            }
        }
        if (_tab == -1)
        {
            Shop.tab++;
            if (Shop.tab > 2)
            {
                Shop.tab = 0;
            }
        }
        if (_tab == 0)
        {
            Shop.tab = 0;
        }
        if (_tab == 1)
        {
            Shop.tab = 1;
        }
        if (_tab == 2)
        {
            Shop.tab = 2;
        }
        // The cursor's parent is moved, so the cursor keeps its offset from it.
        Shop.TabCursor.transform.parent.position = Shop.TabTrfs[Shop.tab].position;
        for (int i = 0; i < Shop.TabsTxt.Length; i++)
        {
            Shop.TabsTxt[i].font = Equip.RegularFont;
            Shop.TabsTxt[i].color = Color.white;
        }
        Shop.TabsTxt[Shop.tab].font = Equip.BoldFont;
        Shop.TabsTxt[Shop.tab].color = Color.black;
        Shop.index = 0;
        ShowPerkShopItems();
        if (tab != _tab)
        {
            MasterManager.Menu.PlayUISound(MasterManager.Menu.PageSnd, true);
        }
    }

    /// <summary>
    /// Hides everything, then shows the entries whose perk state fits the current tab: states 1 and
    /// 2 on the equip tab, 1 on the upgrade tab, and 0 on the buy tab. An empty tab shows its own
    /// no-perks text instead of the preview. _index is then selected in the rebuilt list.
    /// </summary>
    private void ShowPerkShopItems(int _index = 0)
    {
        Shop.PerksPreviewGO.SetActive(false);
        Shop.NoAvailablePerksEquip.enabled = false;
        Shop.NoAvailablePerksUpgrade.enabled = false;
        Shop.NoAvailablePerksBuy.enabled = false;
        for (int i = 0; i < Shop.PerksItems.Length; i++)
        {
            Shop.PerksItems[i].gameObject.SetActive(false);
            // Upgrade is turned back on only for entries on the upgrade tab, below.
            Shop.PerksItems[i].Upgrade = false;
        }
        Shop.currentAvailableItems.Clear();
        for (int j = 0; j < Shop.PerksItems.Length; j++)
        {
            int perkState = MasterManager.Perks.GetPerkState(Shop.PerksItems[j].PerkObject);
            if (Shop.tab == 0 && (perkState == 1 || perkState == 2))
            {
                Shop.PerksItems[j].ShowEquip();
                Shop.PerksItems[j].gameObject.SetActive(true);
                Shop.currentAvailableItems.Add(Shop.PerksItems[j]);
            }
            if (Shop.tab == 1 && perkState == 1)
            {
                Shop.PerksItems[j].Upgrade = true;
                Shop.PerksItems[j].ShowUpgrade();
                Shop.PerksItems[j].gameObject.SetActive(true);
                Shop.currentAvailableItems.Add(Shop.PerksItems[j]);
            }
            if (Shop.tab == 2 && perkState == 0)
            {
                Shop.PerksItems[j].ShowUpgrade();
                Shop.PerksItems[j].gameObject.SetActive(true);
                Shop.currentAvailableItems.Add(Shop.PerksItems[j]);
            }
            // Once any entry is shown, each later entry visited is moved to the front of the
            // hierarchy. When the list holds two or more, the entry is also moved to the front of
            // the list, even if it was not shown on this tab. Example: P0 shown, P1 shown and P2
            // hidden give [P1, P0] after j = 1 and [P2, P1, P0] after j = 2.
            if (Shop.currentAvailableItems.Count > 0)
            {
                Shop.PerksItems[j].transform.SetAsFirstSibling();
                if (Shop.currentAvailableItems.Count > 1)
                {
                    Shop.currentAvailableItems.Remove(Shop.PerksItems[j]);
                    Shop.currentAvailableItems.Insert(0, Shop.PerksItems[j]);
                }
            }
        }
        // Drops the hidden entries that the reordering above put into the list, so in that example
        // the list ends as [P1, P0]: the shown entries in reverse PerksItems order.
        for (int k = 0; k < Shop.currentAvailableItems.Count; k++)
        {
            if (!Shop.currentAvailableItems[k].gameObject.activeSelf)
            {
                Shop.currentAvailableItems.RemoveAt(k);
                k--;
            }
        }
        if (Shop.currentAvailableItems.Count > 0)
        {
            Shop.PerksPreviewGO.SetActive(true);
        }
        else
        {
            Shop.NoAvailablePerksEquip.enabled = Shop.tab == 0;
            Shop.NoAvailablePerksUpgrade.enabled = Shop.tab == 1;
            Shop.NoAvailablePerksBuy.enabled = Shop.tab == 2;
        }
        for (int l = 0; l < Shop.currentAvailableItems.Count; l++)
        {
            // The loop variable is copied so that each callback keeps its own list position
            // instead of the value l has after the loop.
            int _id = l;
            Shop.currentAvailableItems[l].OnMouseOver = delegate
            {
                SelectShopItem(_id);
            };
            Shop.currentAvailableItems[l].OnMouseClick = delegate
            {
                ConfirmShopItem(_id);
            };
        }
        SelectShopItem(_index);
    }

    /// <summary>
    /// Clamps _index to the last entry, moves the highlight from the previous entry to the new one,
    /// hands it the pulse and shows its perk in the preview, with upgrade details on tab 1. With no
    /// entries, it clears the highlight and the cursor and resets the index to 0.
    /// </summary>
    private void SelectShopItem(int _index)
    {
        if (Shop.currentAvailableItems.Count > 0)
        {
            if (_index >= Shop.currentAvailableItems.Count)
            {
                _index = Shop.currentAvailableItems.Count - 1;
            }
            if ((bool)Shop.lastSelectedItem)
            {
                Shop.lastSelectedItem.Cursor.color = Shop.ItemDefaultColor;
            }
            Shop.lastSelectedItem = Shop.currentAvailableItems[_index];
            currentCursor = Shop.lastSelectedItem.Cursor;
            currentCursor.color = Shop.ItemSelectedColor;
            ResetCursorAnim();
            Shop.PerksPreview.PerkObject = Shop.lastSelectedItem.PerkObject;
            Shop.PerksPreview.Upgrade = Shop.tab == 1;
            Shop.PerksPreview.UpdateItem();
            // Stays silent when the index is unchanged, and during the short block set after a
            // purchase or equip.
            if (Shop.index != _index && ignoreUISoundsTime <= 0f)
            {
                MasterManager.Menu.PlayUISound(MasterManager.Menu.MoveSelectorSnd);
            }
            Shop.index = _index;
        }
        else
        {
            if ((bool)Shop.lastSelectedItem)
            {
                Shop.lastSelectedItem.Cursor.color = Shop.ItemDefaultColor;
            }
            Shop.lastSelectedItem = null;
            currentCursor = null;
            Shop.index = 0;
        }
    }

    /// <summary>
    /// Entry point for confirm input and clicks. On the upgrade and buy tabs, the cost of the next
    /// level is checked against the coins first. On the equip tab, an equipped perk is unequipped
    /// and the shop closes. Otherwise input is blocked and the private overload runs, after a
    /// localized yes/no dialog for buy and upgrade, or at once for equip.
    /// </summary>
    public void ConfirmShopItem(int _index)
    {
        if (Shop.currentAvailableItems.Count > 0)
        {
            PerkObject perkObject = Shop.currentAvailableItems[_index].PerkObject;
            int perkValue = MasterManager.Perks.GetPerkValue(perkObject);
            int coins = MasterManager.SaveGameManager.CurrentData.GameData.Coins;
            if (Shop.tab != 0)
            {
                // The cost checked is for the level after the current value. Example: a value of
                // 1, 40 coins and a Level2Cost of 50 fail with the invalid sound.
                if ((perkValue == 0 && coins < perkObject.Level1Cost) || (perkValue == 1 && coins < perkObject.Level2Cost) || (perkValue == 2 && coins < perkObject.Level3Cost))
                {
                    MasterManager.Menu.PlayUISound(InvalidSnd);
                    return;
                }
            }
            else
            {
                // notEquipped is true when the chosen perk sits in none of the three slots. If it is
                // already equipped, confirming it unequips the slot that holds it instead. When
                // the same name appears in several slots, the highest-numbered slot wins.
                bool notEquipped = MasterManager.Database.GetPerkObjectFromID(MasterManager.SaveGameManager.CurrentData.GameData.EquippedPerk1) != perkObject && MasterManager.Database.GetPerkObjectFromID(MasterManager.SaveGameManager.CurrentData.GameData.EquippedPerk2) != perkObject && MasterManager.Database.GetPerkObjectFromID(MasterManager.SaveGameManager.CurrentData.GameData.EquippedPerk3) != perkObject;
                int index = 0;
                if (MasterManager.SaveGameManager.CurrentData.GameData.EquippedPerk1 == perkObject.name)
                {
                    index = 0;
                }
                if (MasterManager.SaveGameManager.CurrentData.GameData.EquippedPerk2 == perkObject.name)
                {
                    index = 1;
                }
                if (MasterManager.SaveGameManager.CurrentData.GameData.EquippedPerk3 == perkObject.name)
                {
                    index = 2;
                }
                if (!notEquipped)
                {
                    MasterManager.Menu.PlayUISound(UnequipSnd);
                    IgnoreInputs = true;
                    PerksUpgradeMenu.interactable = false;
                    PerksUpgradeMenu.blocksRaycasts = false;
                    MasterManager.Perks.EquipPerk(null, index + 1);
                    CloseShop();
                    // CloseShop releases input when its fade ends, and this flag also releases it
                    // two Updates later.
                    enableInputsNextFrame = true;
                    return;
                }
            }
            MasterManager.Menu.PlayUISound(MasterManager.Menu.ConfirmSnd, true);
            IgnoreInputs = true;
            PerksUpgradeMenu.interactable = false;
            PerksUpgradeMenu.blocksRaycasts = false;
            if (Shop.tab == 2)
            {
                // The localized question has its x% placeholder replaced with the localized perk
                // name. Both answers go to the private overload, so input is released either way.
                MasterManager.Menu.ShowConfirmationMsg(MasterManager.LocalizationManager.GetString("UI_BuyPerkTitle"), MasterManager.LocalizationManager.GetString("UI_BuyPerkQuestion").Replace("x%", MasterManager.LocalizationManager.GetString(Shop.currentAvailableItems[_index].PerkObject.NameKey)), delegate
                {
                    ConfirmShopItem(true, _index);
                }, delegate
                {
                    ConfirmShopItem(false, _index);
                });
            }
            else if (Shop.tab == 1)
            {
                MasterManager.Menu.ShowConfirmationMsg(MasterManager.LocalizationManager.GetString("UI_UpgradePerkTitle"), MasterManager.LocalizationManager.GetString("UI_UpgradePerkQuestion").Replace("x%", MasterManager.LocalizationManager.GetString(Shop.currentAvailableItems[_index].PerkObject.NameKey)), delegate
                {
                    ConfirmShopItem(true, _index);
                }, delegate
                {
                    ConfirmShopItem(false, _index);
                });
            }
            else
            {
                ConfirmShopItem(true, _index);
            }
        }
    }

    /// <summary>
    /// Applies a confirmed choice. On the upgrade and buy tabs, it deducts the next level's cost
    /// and unlocks the perk; on the equip tab, it equips the perk into the slot that opened the
    /// shop. Every call, yes or no, sets a 0.1 s block on move sounds and starts the delayed input
    /// release.
    /// </summary>
    private void ConfirmShopItem(bool _yes, int _index)
    {
        if (_yes)
        {
            if (Shop.tab != 0)
            {
                PerkObject perkObject = Shop.currentAvailableItems[_index].PerkObject;
                // Example: a perk at value 0 costs Level1Cost here, and one at value 2 costs
                // Level3Cost.
                int nextLevel = MasterManager.Perks.GetPerkValue(perkObject) + 1;
                if (nextLevel == 1)
                {
                    MasterManager.SaveGameManager.CurrentData.GameData.Coins -= perkObject.Level1Cost;
                }
                if (nextLevel == 2)
                {
                    MasterManager.SaveGameManager.CurrentData.GameData.Coins -= perkObject.Level2Cost;
                }
                if (nextLevel == 3)
                {
                    MasterManager.SaveGameManager.CurrentData.GameData.Coins -= perkObject.Level3Cost;
                }
            }
            CoinsTxt.text = MasterManager.SaveGameManager.CurrentData.GameData.Coins.ToString();
            if (Shop.tab == 2 || Shop.tab == 1)
            {
                MasterManager.Perks.UnlockPerk(Shop.currentAvailableItems[_index].PerkObject);
            }
            else
            {
                MasterManager.Perks.EquipPerk(Shop.currentAvailableItems[_index].PerkObject, Equip.lastSelectedIndex + 1);
            }
            // _select stays true when the entry still belongs on the current tab after the change.
            // Otherwise, as when a bought perk leaves state 0, the grid falls back to its first
            // entry.
            bool _select = true;
            int perkState = MasterManager.Perks.GetPerkState(Shop.currentAvailableItems[_index].PerkObject);
            if ((Shop.tab == 2 && perkState != 0) || (Shop.tab == 0 && perkState == 0) || (Shop.tab == 1 && perkState == 2))
            {
                _select = false;
            }
            if (Shop.tab != 0)
            {
                // Setting index before the rebuild means SelectShopItem sees no change, so no move
                // sound plays over the buy sound.
                Shop.index = (_select ? _index : 0);
                ShowPerkShopItems(_select ? _index : 0);
                BuySnd.PlayIgnoringPause(Vector3.zero);
                MasterManager.SaveGameManager.SaveUserConfig();
            }
            else
            {
                // Equipping saves and then returns straight to the slot list instead of rebuilding
                // the grid.
                MasterManager.SaveGameManager.SaveUserConfig();
                CloseShop();
                EquipSnd.PlayIgnoringPause(Vector3.zero);
            }
        }
        ignoreUISoundsTime = 0.1f;
        enableInputsNextFrame = true;
    }

    /// <summary>
    /// Sets the hint bar for the current stage: rotate, confirm and back on the character stage;
    /// unequip, confirm and back on the slot list; confirm and back in the shop.
    /// </summary>
    private void ShowInfoButtons()
    {
        if (!CharacterSelected)
        {
            MasterManager.InputManager.ShowInfoButtons(new InputManager.InfoButton("UI_Rotate", InputManager.PlayerAction.Camera_RightStick, InputManager.PlayerAction.Menu_MouseMovement), new InputManager.InfoButton("UI_Confirm", InputManager.PlayerAction.Menu_Confirm_A), new InputManager.InfoButton("UI_Back", InputManager.PlayerAction.Menu_Back_B));
        }
        else if (!Shop.active)
        {
            MasterManager.InputManager.ShowInfoButtons(new InputManager.InfoButton("UI_Unequip", InputManager.PlayerAction.Menu_UnequipPerk), new InputManager.InfoButton("UI_Confirm", InputManager.PlayerAction.Menu_Confirm_A), new InputManager.InfoButton("UI_Back", InputManager.PlayerAction.Menu_Back_B));
        }
        else
        {
            MasterManager.InputManager.ShowInfoButtons(new InputManager.InfoButton("UI_Confirm", InputManager.PlayerAction.Menu_Confirm_A), new InputManager.InfoButton("UI_Back", InputManager.PlayerAction.Menu_Back_B));
        }
    }
}
