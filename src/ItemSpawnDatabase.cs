/*
 * Holds the item and weapon pools and picks a random weapon by weight.
 * GetRandomWeaponWeightedIndex makes two passes with the same filters, melee or ranged and not
 * already listed in _spawneableWeapons. The first pass sums their tier drop rates, and the second
 * walks a cumulative share until it reaches a random value.
 */
using System.Collections.Generic;
using UnityEngine;

[CreateAssetMenu(fileName = "Item Drops", menuName = "Rogue Mansion/Item Drops", order = 100)]
public class ItemSpawnDatabase : ScriptableObject
{
    public ItemObject [] Items = new ItemObject[0];
    public WeaponObject [] Weapons = new WeaponObject[0];

    public int GetRandomWeaponWeightedIndex(bool _melee, ref List<WeaponObject> _spawneableWeapons)
    {
        if((Weapons == null) || (Weapons.Length == 0))
            return -1;

        float val;
        float scale = 0.0f;

        for(int i = 0; i < Weapons.Length; i++)
        {
            if(_melee && !Weapons[i].MeleeWeapon)
                continue;

            if(!_melee && Weapons[i].MeleeWeapon)
                continue;

            if(_spawneableWeapons.Exists(x => x == Weapons[i]))
                continue;

            val = Weapons[i].GetTierDropRate();

            // A positive-infinity rate wins at once, before the sum is finished.
            if(float.IsPositiveInfinity(val))
                return i;

            if(val < 0 || float.IsNaN(val))
                continue;

            scale += Weapons[i].GetTierDropRate();
        }

        float randomValue = UnityEngine.Random.value;
        float limit = 0;

        for(int i = 0; i < Weapons.Length; i++)
        {
            if(_melee && !Weapons[i].MeleeWeapon)
                continue;

            if(!_melee && Weapons[i].MeleeWeapon)
                continue;

            if(_spawneableWeapons.Exists(x => x == Weapons[i]))
                continue;

            val = Weapons[i].GetTierDropRate();

            if(float.IsNaN(val) || val <= 0)
                continue;

            // With rates 1 and 3 the scale is 4; for randomValue 0.5 the running share reaches
            // 0.25 and then 1.0, so the second weapon wins. The returned index points into
            // Weapons, not into the filtered set.
            limit += val / scale;

            if(limit >= randomValue)
                return i;
        }

        // Reached when no weapon passes the filters, for example when every matching weapon is
        // already in _spawneableWeapons.
        return -1;
    }
}
