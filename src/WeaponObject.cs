/*
 * ScriptableObject asset that adds weapon data to ItemObject: tier, melee or ranged settings,
 * damage, animation and model indices, sounds and vibration data. Inspector attributes show only
 * the melee fields or only the ranged fields, depending on MeleeWeapon, and one field depends on
 * the shotgun check. CriticalDamage is derived from base damage unless a custom value is set, and
 * GetTierDropRate maps the tier to a drop rate.
 */
using StackableDecorator;
using UnityEngine;

[CreateAssetMenu(fileName = "New Weapon", menuName = "Rogue Mansion/Items/Weapon", order = 102)]
public class WeaponObject : ItemObject
{
	#region ENUMS
	/// <summary>
	/// The enum values equal the drop rates that GetTierDropRate returns for each tier.
	/// </summary>
	public enum Tiers
	{
		NA = 0,
		S = 10,
		A = 25,
		B = 50,
		C = 100
	}

	public enum MeleeWeaponSpecialUses
	{
		None,
		Cut,
		Break,
		Pry
	}

	public enum RangedWeaponTypes
	{
		Pistol = 0,
		SMG = 1,
		Shotgun = 2,
		Magnum = 3,
		Crossbow = 4,
		SpecialWeapon = 5,
		Flare = 6
	}
	#endregion

	#region VARIABLES

	[Space(10)]
	public Tiers Tier;

	[Space(10)]
	public bool MeleeWeapon;

	[StackableField]
	[ShowIf("$MeleeWeapon", inverted = true)]
	public RangedWeaponTypes WeaponType;

	[StackableField]
	[ShowIf("$MeleeWeapon")]
	public MeleeWeaponSpecialUses MeleeWeaponSpecialUse;

	[HideInInspector]
	public bool Takes2Slots = false;

	public bool DisposableWeapon;

	/// <summary>
	/// A static field is shared by all weapons and Unity does not save it with each asset.
	/// </summary>
	public static int CriticalMultiplier = 5;

	public int AimingAnimationIndex;

	public int NormalAnimationIndex;

	public int HurtAnimationIndex;

	public int ModelIndex;

	public int Damage;

	[HideInInspector]
	public bool UseCustomCriticalDamage = false;

	[HideInInspector]
	[StackableField]
	[ShowIf("$UseCustomCriticalDamage")]
	public int CustomCriticalDamage;

	[Range(1f, 100f)]
	public int AttackSpeed;

	[HideInInspector]
	[Range(0f, 100f)]
	public int CriticalRate;

	[StackableField]
	[ShowIf("$MeleeWeapon", inverted = true)]
	public int MagazineSize;

	[StackableField]
	[ShowIf("$MeleeWeapon")]
	public int StaminaCost;

	[StackableField]
	[ShowIf("$MeleeWeapon")]
	public bool TwoHands;

	[TooltipAttribute("Hits count before reducing its efficacy completely")]
	[StackableField]
	[ShowIf("$MeleeWeapon")]
	[Range(0f, 100f)]
	public int Durability = 15;

	[Range(1f, 10f)]
	public float StunFactorMultiplier = 1f;

	/// <summary>
	/// Visibility depends on the IsShotgun method, which checks WeaponType.
	/// </summary>
	[StackableField]
	[ShowIf("#IsShotgun")]
	public int MaxAffectedEnemies = 3;

	public MireZo.AudioObject DrawSfx;

	public MireZo.AudioObject AttackSfx;

	[StackableField]
	[ShowIf("$MeleeWeapon")]
	public MireZo.AudioObject HitSfx;

	[StackableField]
	[ShowIf("$MeleeWeapon", inverted = true)]
	public MireZo.AudioObject[] ReloadSfxs;

	public MireZo.AudioObject EmptySfx;

	#endregion

	#region HELPERS
	public int CriticalDamage
	{
		get
		{
			// For example, Damage 12 with no custom value gives 12 × 5 = 60.
			return UseCustomCriticalDamage == false ? Damage * CriticalMultiplier : CustomCriticalDamage;
		}
	}

	public bool IsShotgun()
	{
		return WeaponType == RangedWeaponTypes.Shotgun;
	}

	public float GetTierDropRate()
	{
		switch (Tier)
		{
			case Tiers.C:
				return 100f;
			case Tiers.B:
				return 50f;
			case Tiers.A:
				return 25f;
			case Tiers.S:
				return 10f;
			default:
				// NA and any unlisted value fall back to 10, the same as tier S.
				return 10f;
		}
	}
	#endregion

	#region Inventory
	[Space]
	public InputManager.VibrationData VibrationData;
	#endregion
}
