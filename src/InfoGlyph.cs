/*
 * Shows an InfoButton's glyph on the sibling ButtonGlyph and redraws it on the input manager's
 * OnRedrawGlyphs event. The registered flag keeps that subscription single across Awake, OnEnable
 * and updates; HideGlyph and OnDestroy remove it.
 */
using UnityEngine;
using UnityEngine.UI;

public class InfoGlyph : MonoBehaviour
{
    private ButtonGlyph glyph;

    [SerializeField]
    private InputManager.InfoButton infoButton;

    private bool cache;

    private bool show;

    private bool registered;

    private bool quit;

    public InputManager.InfoButton InfoButton
    {
        get { return infoButton; }
        set
        {
            infoButton = value;
            UpdateGlyph();
        }
    }

    private void UpdateGlyph()
    {
        if (!cache)
        {
            glyph = GetComponent<ButtonGlyph>();
            cache = true;
        }
        glyph.ToggleGlyph(InfoButton);
        show = true;
        if (!registered)
        {
            MasterManager.InputManager.OnRedrawGlyphs += UpdateGlyph;
            registered = true;
        }
    }

    public void HideGlyph()
    {
        if (!cache)
        {
            glyph = GetComponent<ButtonGlyph>();
            cache = true;
        }
        glyph.ToggleGlyph(false);
        show = false;
        if (registered)
        {
            // Unsubscribing keeps a later redraw from re-showing the hidden glyph.
            MasterManager.InputManager.OnRedrawGlyphs -= UpdateGlyph;
            registered = false;
        }
    }
    private void Awake()
    {
        // Without an exclusive PC action, the PC glyph reuses the gamepad one.
        if (!infoButton.showExclusivePcAction)
        {
            infoButton.pcActionGlyph = infoButton.actionGlyph;
        }
        UpdateGlyph();
    }

    private void OnApplicationQuit()
    {
        quit = true;
    }

    private void OnDestroy()
    {
        // quit, set in OnApplicationQuit, skips the unsubscribe during shutdown.
        if (!quit && registered)
        {
            MasterManager.InputManager.OnRedrawGlyphs -= UpdateGlyph;
            registered = false;
        }
    }

    private void OnEnable()
    {
        if (!registered)
        {
            MasterManager.InputManager.OnRedrawGlyphs += UpdateGlyph;
            registered = true;
        }
    }
}
