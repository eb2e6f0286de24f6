/*
 * Base for placeable assets such as items, files and prop puzzles, holding a prefab, a vertical
 * prefab, and area and tag rules. CanBePlacedInRoom checks the area first, then the room asset's
 * tags, then its runtime tags.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Serialization;

public class SpawnableObject : PuzzleComponentObject
{
    [Space]
    [FormerlySerializedAs("PrefabInstance")] public ObjectInstance Prefab;
    [FormerlySerializedAs("VerticalPrefabInstance")] public ObjectInstance PrefabVertical;

    [Space]
    public List<int> ValidAreas = new List<int>();
    public List<RoomData.TagFilter> TagFilters = new List<RoomData.TagFilter>();

    public bool CanBePlacedInRoom(RoomController _room)
    {
        return CanBePlacedInArea(_room.Area) && _room.Data.CheckValidTags(TagFilters) && _room.CheckValidRuntimeTags(TagFilters);
    }

    private bool CanBePlacedInArea(int _areaID)
    {
        if(ValidAreas.Contains(_areaID) || ValidAreas.Contains(-100))
            return true;

        return false;
    }
}
