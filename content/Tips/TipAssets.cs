// Content: the Tips Manager asset's tips (ids, pages, button prompts, preview art) as the editor saved them.
using System.Collections.Generic;
using A = InputManager.PlayerAction;

/// <summary>
/// Builds the tips list from compact helpers: B makes one button prompt, P groups a page's buttons,
/// and Tip turns the page groups into a titled tip.
/// </summary>
public static class TipAssets
{
    static TipsManager.Tip.TipPage.TipButton B(string key, A action) => new TipsManager.Tip.TipPage.TipButton { infoKey = key, actionGlyph = action };

    // A tip's id is its title key without "TipTitle_"; each page's content key is TipContent_<Id>_<n>.
    static TipsManager.Tip Tip(string id, params TipsManager.Tip.TipPage.TipButton[][] pages)
    {
        // The pages array is sized by how many P groups are passed, so Tip("Status", P(), P())
        // yields two pages.
        var tip = new TipsManager.Tip { TitleKey = "TipTitle_" + id, Pages = new TipsManager.Tip.TipPage[pages.Length] };
        // Page numbers in keys start at 1: Movement's second page gets ContentKey
        // "TipContent_Movement_2" and preview sprite "TipMovement2".
        for (int i = 0; i < pages.Length; i++)
            tip.Pages[i] = new TipsManager.Tip.TipPage { ContentKey = "TipContent_" + id + "_" + (i + 1), Buttons = pages[i], PreviewImg = Sprites.Blank("Tip" + id + (i + 1)) };
        return tip;
    }

    /// <summary>
    /// Lets a page's buttons travel as one params argument; P() is a page with no buttons.
    /// </summary>
    static TipsManager.Tip.TipPage.TipButton[] P(params TipsManager.Tip.TipPage.TipButton[] b) => b;

    /// <summary>
    /// Each read builds a fresh list of fifteen tips, so one caller's changes never reach
    /// another's.
    /// </summary>
    public static List<TipsManager.Tip> All => new List<TipsManager.Tip>
    {
        Tip("Movement", P(B("UI_Move", A.Movement_LeftStick), B("UI_Run", A.Run_RB)), P(B("UI_ResetCamera", A.ResetCamera_LS))),
        Tip("Status", P(), P()),
        Tip("Combat", P(B("UI_Aim", A.Aim_LT), B("UI_Attack", A.Attack_RT)), P(B("UI_ChangeTarget", A.ChangeTarget_RB)), P(B("UI_Dodge", A.Dodge_B), B("UI_Reload", A.Reload_X))),
        Tip("Inventory", P(B("UI_Inventory", A.Inventory_Y)), P(B("UI_QuickSlot1", A.QuickSlot1_DPadLeft), B("UI_QuickSlot2", A.QuickSlot2_DPadUp))),
        Tip("Melee", P(B("UI_Attack", A.Attack_RT)), P(B("UI_Inventory", A.Inventory_Y))),
        Tip("Files", P(B("UI_Inventory", A.Inventory_Y))),
        Tip("Map", P(B("UI_Map", A.Map_LB))),
        Tip("Hearts", P(B("UI_Interact", A.Interact_A))),
        Tip("DodgeStreak", P(B("UI_Dodge", A.Dodge_B))),
        Tip("Coins", P()),
        Tip("Lockpicking", P(B("UI_Interact", A.Interact_A))),
        Tip("FearInteraction", P()),
        Tip("MissingOne", P(), P()),
        Tip("FakeItem", P()),
        Tip("InvulnerableEnemies", P(B("UI_Dodge", A.Dodge_B))),
    };
}
