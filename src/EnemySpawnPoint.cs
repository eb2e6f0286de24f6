/*
 * Adds itself to its room's enemy spawn point list when the room spawns; the other room callbacks
 * do nothing.
 */
using UnityEngine;

public class EnemySpawnPoint : RoomCallbacks
{
    public override void OnRoomDisabled()
    {
        
    }

    public override void OnRoomEnabled()
    {
        
    }

    public override void OnRoomSpawn()
    {
        Room.EnemyManagement.EnemySpawnPoints.Add(this);
    }

    public override void OnRoomLoad()
    {
        
    }
}
