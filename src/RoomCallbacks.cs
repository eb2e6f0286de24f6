/*
 * Base for components tied to a Room, each implementing enable, disable, spawn and load hooks.
 */
using UnityEngine;

public abstract class RoomCallbacks : MonoBehaviour
{
    [HideInInspector]
    public RoomController Room;

    public abstract void OnRoomEnabled();
    public abstract void OnRoomDisabled();
    public abstract void OnRoomSpawn();
    public abstract void OnRoomLoad();
}
