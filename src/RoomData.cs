/*
 * Room asset holding prefabs, a corridor shape, the areas and tags it accepts, and rooms attached
 * at doors. It also defines the tag, area and filter types shared with spawnables and enemies.
 * CheckValidTags is the filter test those types call through a room. The value -100 acts as a
 * wildcard: in ValidAreas it admits every area, and in Tags it marks a corridor.
 */
using System.Collections.Generic;
using UnityEngine;

[CreateAssetMenu(fileName = "New Room Data", menuName = "Rogue Mansion/Room Data", order = 500)]
public class RoomData : PuzzleComponentObject
{
    [System.Flags]
    public enum Areas
    {
        None = 0,
        PrivateArea = 1 << 1,
        LivingArea = 1 << 2,
        Interiors = 1 << 3,
        Attic = 1 << 4,
        Outside = 1 << 5,
        Underground = 1 << 6
    }

    [System.Serializable]
    public struct RoomTag
    {
        public int ID;
        public string Tag;
        public bool Locked;

        public RoomTag(int _ID, string _tag)
        {
            ID = _ID;
            Tag = _tag;
            Locked = false;
        }
    }

    [System.Serializable]
    public struct MansionArea
    {
        public int ID;
        public string Area;
        public bool Locked;
        public bool Disabled;

        public MansionArea(int _ID, string _tag)
        {
            ID = _ID;
            Area = _tag;
            Locked = false;
            Disabled = false;
        }
    }

    /// <summary>
    /// An inclusion filter passes when the room has any tag in TagAlternatives; exclusion filters
    /// are scored together in CheckValidTags.
    /// </summary>
    [System.Serializable]
    public class TagFilter
    {
        public bool ExclusionFilter;

        public List<int> TagAlternatives = new List<int>();

        public TagFilter(bool _exclusion)
        {
            TagAlternatives = new List<int>();
            TagAlternatives.Add(-1);

            ExclusionFilter = _exclusion;
        }
    }

    [System.Serializable]
    public class AttachedRoom
    {
        public RoomData AttachedRoomData;
        public Doors Door;

        public bool CountAsNewRoom;
    }

    public enum Doors
    {
        Front, Back, Right, Left
    }

    public enum CorridorType
    {
        Straight, L, T, U
    }

    public RoomController RoomPrefab;
    public GameObject CellPrefab;
    [Space]
    [StackableDecorator.StackableField]
    [StackableDecorator.EnableIf("#IsCorridor")]
    public CorridorType CorridorShape;
    [Space]    
    public List<int> ValidAreas;
    public List<int> Tags;
    [Space]
    public AttachedRoom [] AttachedRooms;
    public bool IgnoredByGenerator;

    public bool IsCorridor()
    {
        return Tags.Exists(x => x == -100);
    }

    /// <summary>
    /// contains counts the inclusion filters with no matching tag and must end at 0, so every
    /// inclusion filter needs at least one of its tags on the room.
    /// </summary>
    public bool CheckValidTags(List<TagFilter> _filters)
    {
        int contains = 0;
        int alternatives = 1;
        bool tagZeroCount = true;

        for(int i = 0; i < _filters.Count; i++)
        {
            if(!_filters[i].ExclusionFilter)
            {
                contains++;

                for(int j = 0; j < _filters[i].TagAlternatives.Count; j++)
                {
                    if(Tags.Exists(x => x == _filters[i].TagAlternatives[j]))
                    {
                        contains--;
                        break;
                    }
                }
            }
            else
            {
                // alternatives ends as the number of exclusion filters (1 if there are none) minus
                // those matched, so the room is rejected only when every exclusion filter matches.
                // With two exclusion filters and one matched it is 1 and passes; with both matched
                // it is 0 and fails.
                if(!tagZeroCount)
                    alternatives++;
                else
                    tagZeroCount = false;

                for(int j = 0; j < _filters[i].TagAlternatives.Count; j++)
                {
                    if(Tags.Exists(x => x == _filters[i].TagAlternatives[j]))
                    {
                        alternatives--;
                        break;
                    }
                }
            }
        }

        return (contains == 0 && alternatives != 0);
    }

    public bool CanBePlacedInArea(int _areaID)
    {
        if(ValidAreas.Contains(_areaID) || ValidAreas.Contains(-100))
            return true;

        return false;
    }
}
