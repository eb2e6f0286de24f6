/*
 * Spawn point that registers itself with its room on load and reports whether its integer tags
 * satisfy a room's tag filters. The other room callbacks do nothing.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Events;

public class PuzzleSpawnPoint : RoomCallbacks
{
    [Space]
    public List<int> Tags = new List<int>();

    /// <summary>
    /// Matches counts inclusion filters with none of their alternatives in Tags, so 0 means every
    /// inclusion filter is met. ExclusionMatches ends as the number of exclusion filters minus
    /// those matched, or 1 when there are none. With two exclusion filters, one matched leaves 1
    /// and passes, while both matched leaves 0 and fails.
    /// </summary>
    public bool CheckValidTags(List<RoomData.TagFilter> _filters)
    {
        int Matches = 0;
        int ExclusionMatches = 1;
        bool FoundOne = true;
        for (int f = 0; f < _filters.Count; f++)
        {
            if (_filters[f].ExclusionFilter == false)
            {
                Matches++;
                for (int t = 0; t < _filters[f].TagAlternatives.Count; t++)
                {
                    if (Tags.Exists(x => x == _filters[f].TagAlternatives[t]) == true)
                    {
                        Matches--;
                        break;
                    }
                }
            }
            else
            {
                if (FoundOne == false)
                {
                    ExclusionMatches++;
                }
                else
                {
                    FoundOne = false;
                }

                for (int t = 0; t < _filters[f].TagAlternatives.Count; t++)
                {
                    if (Tags.Exists(x => x == _filters[f].TagAlternatives[t]) == true)
                    {
                        ExclusionMatches--;
                        break;
                    }
                }
            }
        }

        return Matches == 0 && ExclusionMatches > 0;
    }

    public override void OnRoomDisabled()
    {
    }

    public override void OnRoomEnabled()
    {
    }

    public override void OnRoomSpawn()
    {
    }

    public override void OnRoomLoad()
    {
        Room.PuzzleSpawnPoints.Add(this);
    }
}
