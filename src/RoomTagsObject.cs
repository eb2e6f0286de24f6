/*
 * Asset holding a TagsID and the list of RoomTag entries.
 */
using System.Collections.Generic;
using UnityEngine;

public class RoomTagsObject : ScriptableObject
{
    public int TagsID;
    public List<RoomData.RoomTag> RoomTags = new List<RoomData.RoomTag>();
}
