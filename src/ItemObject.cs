/*
 * Base item asset carrying category, drop rate, spawn limits, display data and usage flags.
 * GetSpawnRate turns the drop-rate enum into a spawn weight, and ContainsSpecialTag matches
 * free-form tags.
 */
using UnityEngine;

[CreateAssetMenu(fileName = "New Item", menuName = "Rogue Mansion/Items/Item", order = 100)]
public class ItemObject : SpawnableObject
{
    public enum Categories
    {
        NonSpawneable, Status, RangeWeapon, MeleeWeapon, Ammo, Other, KeyItems
    }

    public enum Size
    {
        Small, Big
    }

    /// <summary>
    /// These values are the weights GetSpawnRate returns, with NA giving 0.
    /// </summary>
    public enum DropRates
    {
        NA = 0,
        VeryLow = 15,
        Low = 25,
        High = 50,
        VeryHigh = 100
    }

    [Space]
    public Categories Category;
    public DropRates DropRate;
    public Vector2Int SpawnLimit;
    [Space]
    public string ItemNameKey;
    public Sprite ItemIcon;
    public Size ItemSize;
    public InventoryModelInspect InspectModel;
    public string ItemDescriptionKey;
    public bool CanBeCombined;
    [Space]
    public bool SpecialItem;
    [Space]
    public bool ImportantItem;
    [Space]
    public string [] SpecialTags;

    /// <summary>
    /// Both sides are lowercased, so "Key" matches "KEY"; a null or empty tag array returns false.
    /// </summary>
    public bool ContainsSpecialTag(string _tag)
    {
        if(SpecialTags == null || SpecialTags.Length == 0)
            return false;

        _tag = _tag.ToLower();

        for(int i = 0; i < SpecialTags.Length; i++)
        {
            if(SpecialTags[i].ToLower() == _tag)
                return true;
        }

        return false;
    }

    /// <summary>
    /// NonSpawneable returns -1. Inside a lock, VeryLow rises from 15 to 35 and Low from 25 to 50;
    /// High, VeryHigh and NA keep their values, so High stays 50.
    /// </summary>
    public float GetSpawnRate(bool _insideLock = false)
    {
        if(Category == Categories.NonSpawneable)
            return -1;

        if(!_insideLock)
            return (float)DropRate;

        if(DropRate == DropRates.VeryLow)
            return 35;

        if(DropRate == DropRates.Low)
            return 50;

        return (float)DropRate;
    }

    public string ExtraSpawnMethod = string.Empty;
    [Space]
    public bool CanBeUsed = true;
    public bool CanBeExamined = true;
    public bool CanBeDiscarted = true;
}
