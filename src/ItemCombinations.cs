/*
 * Lookup table of item pairs that yield a result item. HasCombination gathers every result
 * reachable from one item, while CanBeCombined and GetCombination test one specific pair. Both
 * pair checks treat a pair as unordered, so swapping ItemA and ItemB gives the same answer.
 */
using System.Collections.Generic;
using UnityEngine;

public class ItemCombinations : ScriptableObject
{
    [System.Serializable]
    public struct Combination
    {
        public string InspectorName;
        public ItemObject ItemA;
        public ItemObject ItemB;
        public ItemObject ResultingItem;
    }

    public Combination [] Combinations;

    /// <summary>
    /// Collects results from every entry that names _item on either side, duplicates included; when
    /// none match, the out array is empty rather than null and the method returns false.
    /// </summary>
    public bool HasCombination(ItemObject _item, out ItemObject [] _combinations)
    {
        bool combines = false;
        List<ItemObject> items = new List<ItemObject>();

        for(int i = 0; i < Combinations.Length; i++)
        {
            if(Combinations[i].ItemA == _item || Combinations[i].ItemB == _item)
            {
                items.Add(Combinations[i].ResultingItem);

                combines = true;
            }
        }

        _combinations = new ItemObject[0];

        if(combines)
        {
            _combinations = items.ToArray();
        }

        return combines;
    }

    public bool CanBeCombined(ItemObject _itemA, ItemObject _itemB)
    {
        for(int i = 0; i < Combinations.Length; i++)
        {
            if((Combinations[i].ItemA == _itemA && Combinations[i].ItemB == _itemB) || (Combinations[i].ItemA == _itemB && Combinations[i].ItemB == _itemA))
                return true;
        }

        return false;
    }

    /// <summary>
    /// Returns the result of the first matching entry, so any later entry with the same pair is
    /// never reached; null means no entry matches.
    /// </summary>
    public ItemObject GetCombination(ItemObject _itemA, ItemObject _itemB)
    {
        for(int i = 0; i < Combinations.Length; i++)
        {
            if((Combinations[i].ItemA == _itemA && Combinations[i].ItemB == _itemB) || (Combinations[i].ItemA == _itemB && Combinations[i].ItemB == _itemA))
                return Combinations[i].ResultingItem;
        }

        return null;
    }
}
