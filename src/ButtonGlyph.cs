/*
 * Shows the button or key sprites and the localized action name for an input prompt, switching
 * between gamepad and keyboard art. ToggleGlyph stores the sprite sets and text keys and draws
 * them through UpdateImage. Update redraws whenever the input manager's joystick flag differs from
 * the mode last drawn.
 */
using TMPro;
using UnityEngine;
using UnityEngine.UI;

public class ButtonGlyph : MonoBehaviour
{
	/// <summary>
	/// Input mode at the last UpdateImage, compared against the live flag in Update.
	/// </summary>
	private bool joystick;

	public Image[] Glyphs;

	public TextMeshProUGUI ActionText;

	private InputManager.GlyphSprite glyphSprite;

	private InputManager.GlyphSprite glyphPCSprite;

	private string actionNameLocalizationKey;

	private string actionNameLocalizationKeyPC;

	private int keyCount;

	[HideInInspector]
	public bool showingGlyph;

	[Space]
	public bool OnlyGamepad;

	public bool OnlyKeyboard;

	public void ToggleGlyph(InputManager.InfoButton _infoButtons)
	{
		ToggleGlyph(_toggle: true, MasterManager.InputManager.GlyphSpritesCache[_infoButtons.actionGlyph], MasterManager.InputManager.GlyphSpritesCache[_infoButtons.pcActionGlyph], _infoButtons.infoKey, _infoButtons.infoKeyPC);
	}

	public void ToggleGlyph(bool _toggle, InputManager.GlyphSprite _glyphSprite = default(InputManager.GlyphSprite), InputManager.GlyphSprite _glyphPCSprite = default(InputManager.GlyphSprite), string _actionKey = null, string _actionKeyPC = null)
	{
		if (_toggle)
		{
			glyphSprite = _glyphSprite;
			glyphPCSprite = _glyphPCSprite;
			actionNameLocalizationKey = _actionKey;
			actionNameLocalizationKeyPC = _actionKeyPC;
			UpdateImage(MasterManager.InputManager.UsingJoystick);
			showingGlyph = true;
		}
		else
		{
			for (int i = 0; i < Glyphs.Length; i++)
			{
				Glyphs[i].enabled = false;
			}
			ActionText.enabled = false;
			showingGlyph = false;
		}
	}

	private void Update()
	{
		if (showingGlyph && ((joystick && !MasterManager.InputManager.UsingJoystick) || (!joystick && MasterManager.InputManager.UsingJoystick)))
		{
			UpdateImage(MasterManager.InputManager.UsingJoystick);
		}
	}

	public void UpdateImage(bool _joystick)
	{
		if (OnlyGamepad)
		{
			_joystick = true;
		}
		// OnlyKeyboard is checked second, so if both flags are set the keyboard art wins.
		if (OnlyKeyboard)
		{
			_joystick = false;
		}
		// Only the gamepad key is tested for emptiness, so when it is empty the text is blank in
		// both modes.
		ActionText.text = (string.IsNullOrEmpty(actionNameLocalizationKey) ? string.Empty : (_joystick ? MasterManager.LocalizationManager.GetString(actionNameLocalizationKey, _uppercase: false, _ignoreSpecialChars: false) : MasterManager.LocalizationManager.GetString(actionNameLocalizationKeyPC, _uppercase: false, _ignoreSpecialChars: false)));
		ActionText.enabled = true;
		keyCount = glyphPCSprite.keys.Length;
		for (int i = 0; i < Glyphs.Length; i++)
		{
			Image image = Glyphs[i];
			// Slot i is shown only if the chosen sprite list has an entry i: with three Images and
			// a two-key PC glyph, slots 0 and 1 show and slot 2 hides.
			image.enabled = (_joystick && glyphSprite.gamepadButton.Length > i) || (!_joystick && glyphPCSprite.keys.Length > i);
			if (image.enabled)
			{
				image.sprite = (_joystick ? glyphSprite.gamepadButton[i] : glyphPCSprite.keys[i]);
				image.SetNativeSize();
			}
		}
		// Stores the live flag rather than the forced one, so an OnlyGamepad prompt does not
		// redraw every frame while the keyboard is in use.
		joystick = MasterManager.InputManager.UsingJoystick;
	}
}
