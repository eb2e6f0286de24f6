/*
 * Enemy asset pairing a prefab with a threat tier and placement rules; CanBePlacedInRoom checks
 * the room's area, its asset tags and its runtime tags against this enemy's lists.
 */
using System.Collections.Generic;
using UnityEngine;

[CreateAssetMenu(fileName = "New Enemy", menuName = "Rogue Mansion/Enemy Data", order = 2000)]
public class EnemyData : ScriptableObject
{
    public enum Tier
    {
        Low, Medium, High
    }

    [Space]
    public EnemyBehaviour Prefab;
    [Space]
    public Tier ThreatLevel;
    [Space]
    public List<int> ValidAreas = new List<int>();
    public List<RoomData.TagFilter> TagFilters = new List<RoomData.TagFilter>();

    /// <summary>
    /// Low costs 1 and Medium and High both cost 3; the default branch returning 2 is reached only
    /// by values cast from outside the enum.
    /// </summary>
    public int GetTierCost()
    {
        switch(ThreatLevel)
        {
            case Tier.Low:
                return 1;
            case Tier.Medium:
                return 3;
            case Tier.High:
                return 3;
            default:
                return 2;
        }
    }

    /// <summary>
    /// The &amp;&amp; chain short-circuits, so the tag checks run only after the area matches.
    /// </summary>
    public bool CanBePlacedInRoom(RoomController _room)
    {
        return CanBePlacedInArea(_room.Area) && _room.Data.CheckValidTags(TagFilters) && _room.CheckValidRuntimeTags(TagFilters);
    }

    private bool CanBePlacedInArea(int _areaID)
    {
        // An entry of -100 in ValidAreas admits every area.
        if (ValidAreas.Contains(_areaID) || ValidAreas.Contains(-100))
            return true;

        return false;
    }
}
