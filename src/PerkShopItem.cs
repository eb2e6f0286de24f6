/*
 * Draws one perk entry in two modes. ShowUpgrade is for buying or upgrading and shows the price,
 * affordability colours and an upgrade arrow. ShowEquip is for choosing a perk and greys out perks
 * already in one of the three equipped slots. Both read the perk's stored level from save data by
 * reflection, as PerkDescriptionItem does. MouseOver and MouseClick forward to callbacks assigned
 * from outside.
 */
using System;
using TMPro;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;

public class PerkShopItem : MonoBehaviour
{
	public PerkObject PerkObject;

	[Space]
	public Sprite[] TierSprites;
	public Sprite[] TierSpritesUpgrade;

	public Image Icon;
	public Image Tier;
	public Image Coin;
	public Image Cursor;

	public TextMeshProUGUI Name;
	public TextMeshProUGUI TierTxt;
	public TextMeshProUGUI Price;

	readonly string upgradeSymbol = "▲";

	/// <summary>
	/// Greys for unaffordable entries (0.65) and already-equipped entries (0.45, darker), plus a
	/// red for prices the player can't pay.
	/// </summary>
	readonly Color fadeWhiteColor = new Color(0.65f, 0.65f, 0.65f, 1f);
	readonly Color cantEquipColor = new Color(0.45f, 0.45f, 0.45f, 1f);
	readonly Color redPriceColor = new Color(0.9245283f, 0.3270737f, 0.3270737f, 1f);

	[HideInInspector]
	public UnityAction OnMouseOver;
	[HideInInspector]
	public UnityAction OnMouseClick;

	[HideInInspector]
	public bool CanBeUpgraded;

	[HideInInspector]
	public int PerkLevel;
	[HideInInspector]
	public bool Upgrade;

	public void MouseOver ()
	{
		OnMouseOver?.Invoke();
	}

	public void MouseClick ()
	{
		OnMouseClick?.Invoke();
	}

	public void ShowUpgrade ()
	{
		Coin.enabled = true;
		Price.enabled = true;
		Name.enabled = true;
		Tier.enabled = PerkObject.Level2Cost > 0 || PerkObject.Level3Cost > 0;

		int level = (int)((float[])MasterManager.SaveGameManager.CurrentData.GameData.UnlockedPerks.GetType().GetField(PerkObject.name.Replace(" ", "")).GetValue(MasterManager.SaveGameManager.CurrentData.GameData.UnlockedPerks))[0];

		PerkLevel = level;
		// Upgrade raises PerkLevel only for the tier sprite and text below; it is lowered again
		// before the price is chosen.
		if (Upgrade)
			PerkLevel++;

		// The index is clamped to 1 to 4, so a level 0 perk shows the tier 1 sprite.
		Tier.overrideSprite = Upgrade ? TierSpritesUpgrade[Mathf.Clamp(PerkLevel, 1, 4)] : TierSprites[Mathf.Clamp(PerkLevel, 1, 4)];

		if (!Upgrade)
		{
			TierTxt.text = Tier.enabled ? MasterManager.LocalizationManager.GetString("UI_Tier") + " " + Mathf.Clamp(PerkLevel, 1, 4).ToString() : MasterManager.LocalizationManager.GetString("UI_Unique");
		}
		else
		{
			// For example, a stored level 1 gives "Tier 1 → Tier 2", with the second half in the
			// highlight colour.
			TierTxt.text = MasterManager.LocalizationManager.GetString("UI_Tier") + " " + (PerkLevel - 1).ToString() + "<color=white> → </color> <color=#D4D36B>" + MasterManager.LocalizationManager.GetString("UI_Tier") + " " + PerkLevel.ToString() + "</color>";
		}

		Icon.overrideSprite = PerkObject.PerkIcon;
		Name.text = MasterManager.LocalizationManager.GetString(PerkObject.NameKey, true);

		// Back to the stored level so the price branches below match it.
		if (Upgrade)
			PerkLevel--;

		// && binds tighter than ||, so each clause pairs a cost with its level. An entry is
		// upgradable when some paid level above the stored one exists; for example, level 1 with a
		// Level2Cost of 300 qualifies.
		if (PerkObject.Level1Cost > 0 && level < 1 || 
			(PerkObject.Level2Cost > 0 && level < 2) ||
			(PerkObject.Level3Cost > 0 && level < 3))
		{
			CanBeUpgraded = true;
			if(PerkLevel == 0)
			{
				Price.text = PerkObject.Level1Cost.ToString();
			}
			// Level 0 shows the purchase cost, while higher levels append the ▲ symbol, for
			// example "300▲".
			if (PerkLevel == 1)
			{
				Price.text = PerkObject.Level2Cost.ToString() + upgradeSymbol;
			}
			if (PerkLevel == 2)
			{
				Price.text = PerkObject.Level3Cost.ToString() + upgradeSymbol;
			}
		}
		else
		{
			CanBeUpgraded = false;
		}

		// An entry is affordable when it is upgradable and the coins cover the cost of the next
		// level; otherwise it fades and the price turns red.
		bool coinsFlag = (CanBeUpgraded && (
			(level == 0 && MasterManager.SaveGameManager.CurrentData.GameData.Coins >= PerkObject.Level1Cost) ||
			(level == 1 && MasterManager.SaveGameManager.CurrentData.GameData.Coins >= PerkObject.Level2Cost) ||
			(level == 2 && MasterManager.SaveGameManager.CurrentData.GameData.Coins >= PerkObject.Level3Cost)
			));

		Name.color = coinsFlag ? Color.white : fadeWhiteColor;
		TierTxt.color = coinsFlag ? new Color(0.8f, 0.8f, 0.8f, 1) : fadeWhiteColor;
		Icon.color = coinsFlag ? Color.white : fadeWhiteColor;
		Tier.color = coinsFlag ? Color.white : fadeWhiteColor;

		Price.color = coinsFlag ? Color.white : redPriceColor;
	}

	public void ShowEquip()
	{
		Coin.enabled = false;
		Price.enabled = false;
		Name.enabled = true;
		Tier.enabled = PerkObject.Level2Cost > 0 || PerkObject.Level3Cost > 0;

		int level = (int)((float[])MasterManager.SaveGameManager.CurrentData.GameData.UnlockedPerks.GetType().GetField(PerkObject.name.Replace(" ", "")).GetValue(MasterManager.SaveGameManager.CurrentData.GameData.UnlockedPerks))[0];

		PerkLevel = level;
		TierTxt.text = Tier.enabled ? MasterManager.LocalizationManager.GetString("UI_Tier") + " " + Mathf.Clamp(PerkLevel, 1, 4).ToString() : MasterManager.LocalizationManager.GetString("UI_Unique");

		// The sprite index is the stored level itself, so level 0 uses TierSprites[0].
		Tier.overrideSprite = TierSprites[level];

		Icon.overrideSprite = PerkObject.PerkIcon;
		Name.text = MasterManager.LocalizationManager.GetString(PerkObject.NameKey, true);


		// A perk counts as equipped when any of the three saved slots resolves to this PerkObject;
		// such entries are drawn in the darker grey.
		bool isEquipped = ((MasterManager.Database.GetPerkObjectFromID(MasterManager.SaveGameManager.CurrentData.GameData.EquippedPerk1) == PerkObject) ||
			(MasterManager.Database.GetPerkObjectFromID(MasterManager.SaveGameManager.CurrentData.GameData.EquippedPerk2) == PerkObject) ||
			(MasterManager.Database.GetPerkObjectFromID(MasterManager.SaveGameManager.CurrentData.GameData.EquippedPerk3) == PerkObject));

		Name.color = isEquipped ? cantEquipColor : Color.white;
		TierTxt.color = isEquipped ? cantEquipColor : fadeWhiteColor;
		Icon.color = isEquipped ? cantEquipColor : Color.white;
		Tier.color = isEquipped ? cantEquipColor : Color.white;
	}
}
