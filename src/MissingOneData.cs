/*
 * Asset for a MissingOne with an ID, a prefab, placement rules and a link to another
 * MissingOneData in RescuedData; CanBePlacedInRoom runs the same area, asset-tag and runtime-tag
 * checks as EnemyData.
 */
using System.Collections.Generic;
using UnityEngine;

[CreateAssetMenu(fileName = "New Missing One", menuName = "Rogue Mansion/Missing One Data", order = 2000)]
public class MissingOneData : ScriptableObject
{
    public string ID;
    [Space]
    public MissingOneBehaviour Prefab;
    [Space]
    public List<int> ValidAreas = new List<int>();
    public List<RoomData.TagFilter> TagFilters = new List<RoomData.TagFilter>();

    public MissingOneData RescuedData;

    public bool CanBePlacedInRoom(RoomController _room)
    {
        return CanBePlacedInArea(_room.Area) && _room.Data.CheckValidTags(TagFilters) && _room.CheckValidRuntimeTags(TagFilters);
    }

    private bool CanBePlacedInArea(int _areaID)
    {
        // An entry of -100 in ValidAreas admits any area.
        if(ValidAreas.Contains(_areaID) || ValidAreas.Contains(-100))
            return true;

        return false;
    }
}
