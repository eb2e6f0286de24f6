/*
 * Fills a perk detail panel from a PerkObject: name, icon, tier badge, and a description whose
 * placeholders are replaced by the values for the perk's level. UpdateItem reads the unlocked
 * level from save data and can preview the next level. With no perk, it hides the text parts and
 * shows NameEquip instead.
 */
using System;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

public class PerkDescriptionItem : MonoBehaviour
{
	public PerkObject PerkObject;

	[Space]
	public Sprite[] TierSprites;
	public Sprite[] TierSpritesUpgrade;

	public Image Icon;
	public Image Tier;
	public Image Divider;

	public TextMeshProUGUI Name;
	public TextMeshProUGUI NameEquip;
	public TextMeshProUGUI Description;
	public TextMeshProUGUI Percentage;

	/// <summary>
	/// When an upgrade is previewed, x% and y% are replaced with the current and next tier values.
	/// </summary>
	readonly string percentageTemplate = "<color=white>x% → </color>y%";

	[HideInInspector]
	public int PerkLevel;
	[HideInInspector]
	public bool Upgrade;

	[Space]
	public bool UpdateOnStart;

	void Awake ()
	{
		if (UpdateOnStart)
			UpdateItem();
	}

	public void UpdateItem ()
	{
		bool isNull = PerkObject == null;

		Name.enabled = !isNull;
		Description.enabled = !isNull;
		if (NameEquip != null)
			NameEquip.enabled = isNull;
		Tier.enabled = !isNull && (PerkObject.Level2Cost > 0 || PerkObject.Level3Cost > 0);

		Divider.enabled = !isNull;

		if (!isNull && !PerkObject.PersonalPerk)
		{
			// The level is stored in a float array field on UnlockedPerks named after the perk
			// asset with spaces removed, so "Fast Reload" reads FastReload; element 0 is truncated
			// to an int.
			int level = (int)((float[])MasterManager.SaveGameManager.CurrentData.GameData.UnlockedPerks.GetType().GetField(PerkObject.name.Replace(" ", "")).GetValue(MasterManager.SaveGameManager.CurrentData.GameData.UnlockedPerks))[0];
			PerkLevel = level;
		}
		if(!isNull && PerkObject.PersonalPerk)
        {
			// Personal perks are not looked up and count as level 1.
			PerkLevel = 1;
        }
		// Upgrade previews the next level, so a stored level 1 is shown as 2.
		if (Upgrade)
			PerkLevel++;

		// The sprite index is clamped to 1 to 3, so level 0 uses the tier 1 sprite.
		Tier.overrideSprite = !Upgrade ? TierSprites[Mathf.Clamp(PerkLevel, 1, 3)] : TierSpritesUpgrade[Mathf.Clamp(PerkLevel, 1, 3)];

		Percentage.gameObject.SetActive(Upgrade && PerkLevel > 1);

		if (!isNull)
		{
			Icon.overrideSprite = PerkObject.PerkIcon;
		}
		else
		{
			Icon.overrideSprite = null;
		}

		if (!isNull)
		{
			Name.text = MasterManager.LocalizationManager.GetString(PerkObject.NameKey, true);
			Description.text = MasterManager.LocalizationManager.GetString(PerkObject.DescriptionKey);
		}

		if (!isNull)
		{
			// Only tiered perks, those with a level 2 or 3 cost, get placeholder replacement.
			// Levels 0 and 1 use value 0, level 2 uses value 1 and level 3 uses value 2; an empty
			// value leaves the token in place.
			if (PerkObject.Level2Cost > 0 || PerkObject.Level3Cost > 0)
			{
				for (int i = 0; i < PerkObject.Variables.Length; i++)
				{
					var variable = PerkObject.Variables[i];

					if (PerkLevel == 1 || PerkLevel == 0)
					{
						if (!string.IsNullOrEmpty(variable.DescriptionValues[0]))
						{
							Description.text = Description.text.Replace(variable.DescriptionVariable, variable.DescriptionValues[0]);
						}
					}
					if (PerkLevel == 2)
					{
						if(!string.IsNullOrEmpty(variable.DescriptionValues[1]))
                        {
							Description.text = Description.text.Replace(variable.DescriptionVariable, variable.DescriptionValues[1]);

							if (Upgrade)
                            {
								// For example, previewing level 1 to 2 shows value 0 → value 1.
								Percentage.text = percentageTemplate.Replace("x%", variable.DescriptionValues[0]).Replace("y%", variable.DescriptionValues[1]);
							}
						}
					}

					if (PerkObject.Level3Cost > 0 && PerkLevel == 3)
					{
						if (!string.IsNullOrEmpty(variable.DescriptionValues[2]))
						{
							Description.text = Description.text.Replace(variable.DescriptionVariable, variable.DescriptionValues[2]);

							if (Upgrade)
							{
								Percentage.text = percentageTemplate.Replace("x%", variable.DescriptionValues[1]).Replace("y%", variable.DescriptionValues[2]);
							}
						}
					}
				}
			}
		}
	}
}
