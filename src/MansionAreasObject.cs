/*
 * Asset holding an AreasID and the list of MansionArea entries.
 */
using System.Collections.Generic;
using UnityEngine;

public class MansionAreasObject : ScriptableObject
{
    public int AreasID;
    public List<RoomData.MansionArea> MansionAreas = new List<RoomData.MansionArea>();
}
