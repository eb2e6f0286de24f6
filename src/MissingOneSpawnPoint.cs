/*
 * Adds each spawn point to its room's MissingOneManagement during room load; the other callbacks
 * do nothing.
 */
using UnityEngine;

public class MissingOneSpawnPoint : RoomCallbacks
{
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
        Room.MissingOneManagement.MissingOneSpawnPoints.Add(this);
    }
}
