// Content: the six PerkObject assets of the perk shop, named after the PerksManager.PerkVars fields (spaces removed).
using UnityEngine;

public static class PerkAssets
{
    static PerkObject[] all;
    /// <summary>
    /// There are six perks, each with three level costs and one Variable holding one value per
    /// level. Second Chance costs 1500 at level 1, and its level 2 and 3 costs and values are all
    /// 0.
    /// </summary>
    public static PerkObject[] All => all ??= new[]
    {
        Perk("Enhanced Handgun Ammo", 300, 600, 1000, V(1.15f, 1.3f, 1.5f, "15%", "30%", "50%")),
        Perk("Quick Reload", 250, 500, 900, V(1.25f, 1.5f, 2f, "25%", "50%", "100%")),
        Perk("Thick Skin", 400, 800, 1200, V(0.1f, 0.2f, 0.3f, "10%", "20%", "30%")),
        Perk("Sixth Sense", 500, 1000, 1500, V(0.1f, 0.2f, 0.3f, "10%", "20%", "30%")),
        Perk("Last Stand", 350, 700, 1100, V(1.2f, 1.35f, 1.5f, "20%", "35%", "50%")),
        Perk("Second Chance", 1500, 0, 0, V(1f, 0f, 0f, "", "", "")),
    };

    /// <summary>
    /// DescriptionVariable "x%" is the same for every perk, and Values[i] pairs with
    /// DescriptionValues[i]. For example, Quick Reload's second level is 1.5, shown as "50%".
    /// </summary>
    static PerkObject.Variable V(float a, float b, float c, string da, string db, string dc) =>
        new PerkObject.Variable { DescriptionVariable = "x%", Values = new[] { a, b, c }, DescriptionValues = new[] { da, db, dc } };

    static PerkObject Perk(string name, int cost1, int cost2, int cost3, params PerkObject.Variable[] vars)
    {
        var p = Kit.Asset<PerkObject>(name);
        // The id is the name with its spaces removed. "Enhanced Handgun Ammo" gives the keys
        // "Perk_EnhancedHandgunAmmo" and "Perk_EnhancedHandgunAmmo_Desc" and the icon name
        // "PerkEnhancedHandgunAmmo".
        string id = name.Replace(" ", "");
        p.NameKey = "Perk_" + id;
        p.DescriptionKey = "Perk_" + id + "_Desc";
        p.PerkIcon = Sprites.Blank("Perk" + id);
        p.Level1Cost = cost1;
        p.Level2Cost = cost2;
        p.Level3Cost = cost3;
        p.Variables = vars;
        return p;
    }
}
