/*
 * Central asset holding arrays of each data type listed here, plus room tags and mansion areas.
 * GetPerkObjectFromID finds a perk by its asset name. GetShuffledDataArray picks one array by its
 * type parameter and hands out a shuffled copy, leaving the stored array's order untouched.
 */
using System.Collections.Generic;

using UnityEngine;

public class ObjectDatabase : ScriptableObject
{
    public RoomData [] Rooms;
    public PuzzleData [] Puzzles;

    public ItemObject [] Items;
    public EnemyData [] Enemies;
    public MissingOneData [] MissingOnes;

    public ConsumableObject [] Consumables;
    public WeaponObject [] Weapons;
    public PerkObject [] Perks;

    public FileObject [] Files;

    public CharacterData [] Characters;

    public LocalizationPackage [] LocalizationPackages;

    public RoomTagsObject RoomTags;

    public MansionAreasObject MansionAreas;

    private string [] pathNames;

    /// <summary>
    /// Linear search that compares each perk's Unity asset name, not a field, to _id; it returns
    /// null when none matches.
    /// </summary>
    public PerkObject GetPerkObjectFromID(string _id)
    {
        PerkObject p;
        for(int i = 0; i < Perks.Length; i++)
        {
            p = Perks[i];

            if(p.name == _id)
                return p;
        }

        return null;
    }

    /// <summary>
    /// T must be one of the eleven types tested below; any other type leaves copyArray null and the
    /// Length read throws. The return value is the element count, equal to the out array's length.
    /// </summary>
    public int GetShuffledDataArray<T>(out T [] _shuffledArray) where T : Object
    {
        int l = 0;

        T [] array = null;
        Object [] copyArray = null;

        // Types are compared exactly, so T = ItemObject selects Items and never Consumables.
        if(typeof(T) == typeof(PuzzleData))
            copyArray = Puzzles;
        else if(typeof(T) == typeof(RoomData))
            copyArray = Rooms;
        else if(typeof(T) == typeof(ItemObject))
            copyArray = Items;
        else if(typeof(T) == typeof(EnemyData))
            copyArray = Enemies;
        else if(typeof(T) == typeof(MissingOneData))
            copyArray = MissingOnes;
        else if(typeof(T) == typeof(ConsumableObject))
            copyArray = Consumables;
        else if(typeof(T) == typeof(WeaponObject))
            copyArray = Weapons;
        else if(typeof(T) == typeof(FileObject))
            copyArray = Files;
        else if(typeof(T) == typeof(CharacterData))
            copyArray = Characters;
        else if(typeof(T) == typeof(LocalizationPackage))
            copyArray = LocalizationPackages;
        else if(typeof(T) == typeof(PerkObject))
            copyArray = Perks;

        l = copyArray.Length;
        array = new T[l];
        // Filling a new array means the shuffle below reorders only this copy and never the
        // database's own array.
        for(int i = 0; i < l; i++)
            array[i] = copyArray[i] as T;

        array.Shuffle();

        _shuffledArray = array;
        return l;
    }

    public void UpdateDatabase(ObjectDatabase database, bool _showLog = true)
    {

    }

    private bool CheckForDifferences<T>(T [] _array, List<T> _list) where T : Object
    {
        bool differs = false;

        if(_array.Length != _list.Count)
        {
            differs = true;
        }

        if(!differs)
        {
            for(int i = 0; i < _list.Count; i++)
            {
                if(_array[i] != _list[i])
                {
                    differs = true;
                    break;
                }
            }
        }

        return differs;
    }
}
