/*
 * Keeps perk progress and equipped-perk data inside the current save through the `MasterManager`
 * registry, which `Start` fills with this instance. Perk assets are matched to save fields by
 * reflection: the asset name with its spaces removed must equal a field name, such as "Quick
 * Reload" matching `QuickReload`. The stored level sits at index 0 of that field's array.
 * Unlocking raises that level, the state query compares it with the asset's level costs, and
 * equipping copies per-level variable values into `EquippedPerksValues`. `GetEquippedPerkValue`
 * then reads those values.
 */
using UnityEngine;

public class PerksManager : MonoBehaviour
{
    [System.Serializable]
    public class PerkVars
    {
        /// <summary>
        /// Each array holds one value per perk variable and starts with every entry at zero.
        /// </summary>
        public float[] EnhancedHandgunAmmo = new float[3];
        public float[] QuickReload = new float[3];
        public float[] ThickSkin = new float[3];
        public float[] SixthSense = new float[3];
        public float[] LastStand = new float[3];
        public float[] SecondChance = new float[3];
    }

    public void Start()
    {
        MasterManager.Perks = this;
    }
    /// <summary>
    /// Reads one variable of an equipped perk; a zero or negative entry, as after
    /// `ResetEquippedPerks`, gives 1 unless `_useZero` asks for the raw value.
    /// </summary>
    public float GetEquippedPerkValue(float[] _perkID, int _variableIndex = 0, bool _useZero = false)
    {
        float value = _perkID[_variableIndex];

        if (!_useZero && value <= 0)
        {
            return 1;
        }
        else
        {
            return value;
        }
    }
    /// <summary>
    /// A fresh `PerkVars` sets every equipped value back to zero, and empty strings clear all three
    /// slots.
    /// </summary>
    public void ResetEquippedPerks()
    {
        MasterManager.SaveGameManager.CurrentData.GameData.EquippedPerksValues = new PerkVars();
        MasterManager.SaveGameManager.CurrentData.GameData.EquippedPerk1 = string.Empty;
        MasterManager.SaveGameManager.CurrentData.GameData.EquippedPerk2 = string.Empty;
        MasterManager.SaveGameManager.CurrentData.GameData.EquippedPerk3 = string.Empty;
    }
    public void EquipPerk(PerkObject _perk, int _slot)
    {
        switch (_slot)
        {
            case 0:
                MasterManager.SaveGameManager.CurrentData.GameData.EquippedPerk1 = _perk ? _perk.name : string.Empty;
                break;
            case 1:
                MasterManager.SaveGameManager.CurrentData.GameData.EquippedPerk1 = _perk ? _perk.name : string.Empty;
                break;
            case 2:
                MasterManager.SaveGameManager.CurrentData.GameData.EquippedPerk2 = _perk ? _perk.name : string.Empty;
                break;
            case 3:
                MasterManager.SaveGameManager.CurrentData.GameData.EquippedPerk3 = _perk ? _perk.name : string.Empty;
                break;
        }
    }
    /// <summary>
    /// Replaces the perk's field in `UnlockedPerks` with a one-element array holding the level, so
    /// any other entries in that array are lost.
    /// </summary>
    private void SetPerkValue(PerkObject _perk, int _level)
    {
        MasterManager.SaveGameManager.CurrentData.GameData.UnlockedPerks.GetType().GetField(_perk.name.Replace(" ", "")).SetValue(MasterManager.SaveGameManager.CurrentData.GameData.UnlockedPerks, new float[] {_level});
    }
    public int GetPerkValue(PerkObject _perk)
    {
        return (int)((float[])MasterManager.SaveGameManager.CurrentData.GameData.UnlockedPerks.GetType().GetField(_perk.name.Replace(" ", "")).GetValue(MasterManager.SaveGameManager.CurrentData.GameData.UnlockedPerks))[0];
    }
    /// <summary>
    /// Personal perks are never levelled here.
    /// </summary>
    public void UnlockPerk(PerkObject _perk)
    {
        if (_perk.PersonalPerk)
        {
            return;
        }

        bool canLevelUp = false;
        int perkLevel = (int)((float[])MasterManager.SaveGameManager.CurrentData.GameData.UnlockedPerks.GetType().GetField(_perk.name.Replace(" ", "")).GetValue(MasterManager.SaveGameManager.CurrentData.GameData.UnlockedPerks))[0];

        // The first matching branch wins: with costs 5, 10 and 0 at level 1, the first test fails
        // (1 < 1 is false), the second passes and the level becomes 2. At level 2 nothing passes,
        // because Level3Cost is 0.
        if (_perk.Level1Cost > 0 && perkLevel < 1)
        {
            canLevelUp = true;
        }
        else if (_perk.Level2Cost > 0 && perkLevel < 2)
        {
            canLevelUp = true;
        }
        else if (_perk.Level3Cost > 0 && perkLevel < 3)
        {
            canLevelUp = true;
        }

        if (canLevelUp)
        {
            perkLevel++;
            SetPerkValue(_perk, perkLevel);
        }
    }
    public int GetPerkState(PerkObject _perk) /// 0 Locked; 1 Unlocked; 2 Max
    {
        bool unlocked = false;
        bool maxed = false;
        int perkLevel = (int)((float[])MasterManager.SaveGameManager.CurrentData.GameData.UnlockedPerks.GetType().GetField(_perk.name.Replace(" ", "")).GetValue(MasterManager.SaveGameManager.CurrentData.GameData.UnlockedPerks))[0];

        if (perkLevel > 0)
        {
            unlocked = true;
        }

        // A level counts as existing when its cost is above zero; the maximum is the highest level
        // in an unbroken run from level 1. Example: costs 5, 10 and 0 at level 2 give state 2. Any
        // other cost pattern never sets `maxed`, so the state stays 1.
        if (unlocked)
        {
            bool hasLevel1 = _perk.Level1Cost > 0;
            bool hasLevel2 = _perk.Level2Cost > 0;
            bool hasLevel3 = _perk.Level3Cost > 0;

            if (hasLevel1 && !hasLevel2 && !hasLevel3)
            {
                if (perkLevel >= 1)
                {
                    maxed = true;
                }
            }
            else if (hasLevel1 && hasLevel2 && !hasLevel3)
            {
                if (perkLevel >= 2)
                {
                    maxed = true;
                }
            }
            else if (hasLevel1 && hasLevel2 && hasLevel3) //All true
            {
                if (perkLevel >= 3)
                {
                    maxed = true;
                }
            }
        }

        int state = 0;

        if (unlocked)
        {
            state = 1;
        }

        // Maxed overrides unlocked, giving 0, 1 or 2.
        if (maxed)
        {
            state = 2;
        }

        return state;
    }
    /// <summary>
    /// The perk must be at level 1 or higher, because level N reads `Values[N-1]`. Each variable is
    /// copied in order, so index i here matches `_perk.Variables[i]`.
    /// </summary>
    public void SetEquipPerkValue(PerkObject _perk)
    {
        int perkLevel = (int)((float[])MasterManager.SaveGameManager.CurrentData.GameData.UnlockedPerks.GetType().GetField(_perk.name.Replace(" ", "")).GetValue(MasterManager.SaveGameManager.CurrentData.GameData.UnlockedPerks))[0];
        var field = MasterManager.SaveGameManager.CurrentData.GameData.EquippedPerksValues.GetType().GetField(_perk.name.Replace(" ", ""));
        var arr = new float[_perk.Variables.Length];

        for (int i = 0; i < arr.Length; i++)
        {
            arr[i] = _perk.Variables[i].Values[perkLevel - 1];
        }

        field.SetValue(MasterManager.SaveGameManager.CurrentData.GameData.EquippedPerksValues, arr);
    }
}
