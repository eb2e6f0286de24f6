// Content: the UITips panel of the Init scene (page group, title, content, pages, preview, prompts, cursor), wired as the editor did.
using UnityEngine;
using UnityEngine.UI;

public static class TipsUI
{
    /// <summary>
    /// Length of tips.Buttons. Build makes this many prompts, named Button0 and Button1, plus the
    /// single separate tips.Button prompt.
    /// </summary>
    const int MaxButtons = 2;

    public static void Build(UITips tips)
    {
        // Pages and the cursor image hang directly off this root, outside PageAlphaGroup's
        // subtree, so fading the page does not fade them.
        var root = tips.AlphaGroup.transform;
        tips.PageAlphaGroup = Kit.Ui("Page", root).AddComponent<CanvasGroup>();
        // The page starts fully transparent, so its alpha must be raised elsewhere before the
        // title, content, preview and prompts show.
        tips.PageAlphaGroup.alpha = 0;
        var page = tips.PageAlphaGroup.transform;
        tips.Title = Kit.LText("Title", page, "");
        tips.Content = Kit.LText("Content", page, "");
        tips.PreviewImg = Kit.Ui("PreviewImg", page).AddComponent<Image>();
        tips.Pages = Kit.Text("Pages", root);
        tips.ButtonsBackImg = Kit.Ui("ButtonsBackImg", page).AddComponent<Image>();
        // The buttons' backing image and their CanvasGroup both start hidden: the image is
        // disabled and the group's alpha is 0.
        tips.ButtonsBackImg.enabled = false;
        tips.ButtonsAlphaGroup = Kit.Ui("Buttons", page).AddComponent<CanvasGroup>();
        tips.ButtonsAlphaGroup.alpha = 0;
        tips.Buttons = new UITips.BtnGlyph[MaxButtons];
        for (int i = 0; i < MaxButtons; i++) tips.Buttons[i] = Glyph("Button" + i, tips.ButtonsAlphaGroup.transform);
        // A separate prompt under the same group that is kept outside the Buttons array.
        tips.Button = Glyph("Button", tips.ButtonsAlphaGroup.transform);
        tips.CursorImg = Kit.Ui("TipCursor", root).AddComponent<Image>();
        tips.CursorImg.enabled = false;
        // Only the TextComponent of the cursor's label is kept. Like the cursor image, it starts
        // disabled.
        tips.CursorTxt = Kit.LText("Text", tips.CursorImg.transform, "UI_Confirm").TextComponent;
        tips.CursorTxt.enabled = false;
    }

    // A prompt: the action's key glyph (ButtonGlyph, driven by InfoGlyph) and its localized name.
    static UITips.BtnGlyph Glyph(string name, Transform parent)
    {
        var go = Kit.Ui(name, parent, false);
        var glyph = go.AddComponent<ButtonGlyph>();
        glyph.Glyphs = new[] { Kit.Ui("Glyph", go.transform).AddComponent<Image>() };
        glyph.ActionText = Kit.Text("ActionText", go.transform);
        // The InfoGlyph goes on the same object as the ButtonGlyph. BtnGlyph keeps the object in
        // GO, so the whole prompt can be toggled through it.
        var b = new UITips.BtnGlyph { GO = go, Glyphs = go.AddComponent<InfoGlyph>() };
        b.ButtonName = Kit.LText("Name", go.transform, "");
        return b;
    }
}
