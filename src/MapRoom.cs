/*
 * Draws one room cell of the map: the square swaps sprites while the player is inside, and four
 * door slots each show a door image, connection line, lock icon and color. GetDoorDirection turns
 * a door's facing into the slot index 0 to 3 used by every other method. RefreshMapCell passes the
 * room's doors to UpdateDoors, which draws doors on this cell's floor as locked or open through
 * LockDoor and UnlockDoor. Sprites and colors come from the player's inventory.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

public class MapRoom : MonoBehaviour
{
    [HideInInspector]
    public RoomController Room;
    [HideInInspector]
    public int Floor;
    
    public EventTrigger EventTrg;
    public Image RoomSquare;
    public Image Interaction;
    public Image Home;

    [Serializable]
    public struct DoorConnection {
        public Image Door;
        public Image Connection;
        public Image LockedIcon;
        public Image StairIcon;
    }
    /// <summary>
    /// Indexed 0 front, 1 back, 2 right, 3 left by GetDoorDirection.
    /// </summary>
    public DoorConnection FrontDoor;
    public DoorConnection BackDoor;
    public DoorConnection RightDoor;
    public DoorConnection LeftDoor;

    private bool marked;
    
    public void RefreshMapCell(RoomController _room) {
        UpdateDoors(_room.DoorEntities);
    }

    /// <summary>
    /// Entering an active cell registers it as the player's current map room. Leaving only resets
    /// the sprite and does not clear that reference.
    /// </summary>
    public void PlayerOnRoom(bool _onRoom) {
        PlayerInventory pInv = MasterManager.Scene.Player.PlayerInventory;
        RoomSquare.sprite = _onRoom ? pInv.MapRoomPlayerIcon : pInv.MapRoomNormalIcon;
        if (_onRoom && gameObject.activeSelf) {
            MasterManager.Scene.Player.PlayerInventory.PlayerMapRoom = this;
        }
    }
    
    /// <summary>
    /// Rotates the door's reversed forward vector by the room's FakeOrientation. z at least 0.5
    /// gives 0 and z below -0.5 gives 1; x is then tested the same way for 2 and 3. A door facing
    /// -z in an unrotated room gives (0,0,1), so index 0. A vector with no component beyond ±0.5
    /// also returns 0.
    /// </summary>
    public int GetDoorDirection(DoorEntity _door) {
        int dir = 0;
        Vector3 perspectiveDirection = (_door.Room.FakeOrientation.rotation * -_door.transform.forward);
		if (perspectiveDirection.z >= 0.5f) {
			dir = 0;
		} else if (perspectiveDirection.z < -0.5f) {
			dir = 1;
		} else if (perspectiveDirection.x >= 0.5f) {
			dir = 2;
		} else if (perspectiveDirection.x < -0.5f) {
			dir = 3;
		}

		return dir;
    }
    
    /// <summary>
    /// Maps the slot index to a 2D map vector: front up, back down, right and left along x.
    /// </summary>
    public Vector3 GetDoorMapDirection(DoorEntity _door) {
        int dir = GetDoorDirection(_door);
        Vector3 rot = Vector3.up;
        if (dir == 0) 
            rot = Vector3.up;
        else if (dir == 1) 
            rot = -Vector3.up;
        else if (dir == 2) 
            rot = Vector3.right;
        else if (dir == 3) 
            rot = -Vector3.right;

        return rot;
    }
    
    /// <summary>
    /// Only enables the line. UpdateDoors later reads it to choose the default color for open
    /// doors.
    /// </summary>
    public void ConnectToRoom(DoorEntity _thisDoor) {
        int dir = GetDoorDirection(_thisDoor);
        if (dir == 0) {
            FrontDoor.Connection.enabled = true;
        } else if (dir == 1) {
            BackDoor.Connection.enabled = true;
        } else if (dir == 2) {
            RightDoor.Connection.enabled = true;
        } else if (dir == 3) {
            LeftDoor.Connection.enabled = true;
        }
    }

    void UpdateDoors(List<DoorEntity> _doors) {
        for (int i = 0; i < _doors.Count; ++i) {
            DoorEntity door = _doors[i];
            // Doors on other floors are skipped. A hidden door only has its image turned off and
            // keeps any earlier lock styling.
            if (door.Floor == Floor) {
                int dir = GetDoorDirection(_doors[i]);
                // Read before LockDoor can disable the line.
                bool connected = false;
                if (dir == 0) {
                    FrontDoor.Door.enabled = door.VisibleInMap;
                    connected = FrontDoor.Connection.enabled;
                }
                else if (dir == 1) {
                    BackDoor.Door.enabled = door.VisibleInMap;
                    connected = BackDoor.Connection.enabled;
                }
                else if (dir == 2) {
                    RightDoor.Door.enabled = door.VisibleInMap;
                    connected = RightDoor.Connection.enabled;
                }
                else if (dir == 3) {
                    LeftDoor.Door.enabled = door.VisibleInMap;
                    connected = LeftDoor.Connection.enabled;
                }

                if (door.VisibleInMap) {
                    if (door.Locked || (door.LockedByPuzzle)) {
                        bool idLockType = door.MasterKeyLockedID > -1;
                        // The lock type is the master key ID plus one, so IDs 0 to 2 select types
                        // 1 to 3. Doors without a key ID use type 0, the plain lock.
                        LockDoor(dir, idLockType ? door.MasterKeyLockedID+1 : 0);
                    }
                } 
                if (door.VisibleInMap && !door.Locked && !door.LockedByPuzzle) {
                    bool idLockType = door.MasterKeyLockedID > -1;
                    // Open doors with a key ID keep that key's color. Other open doors get the
                    // default color (-1) if connected and the lock color (0) if not.
                    UnlockDoor(dir, idLockType ? door.MasterKeyLockedID+1 : connected ? -1 : 0);
                }
            }
        }
    }

    public void ToggleInteraction(bool _toggle) {
        marked = _toggle;
        Interaction.enabled = _toggle;
    }

    /// <summary>
    /// Hides the connection, swaps in the locked sprite, tints door and line by lock type and shows
    /// the type's icon. The four cases differ only in the door slot.
    /// </summary>
    void LockDoor(int _doorIndex, int _lockType) {
        PlayerInventory pInv = MasterManager.Scene.Player.PlayerInventory;
        switch (_doorIndex) {
            case 0:
                FrontDoor.Connection.enabled = false;
                FrontDoor.Door.sprite = pInv.MapDoorLocked;
                FrontDoor.Door.color = GetDoorLockedColor(_lockType);
                FrontDoor.Connection.color = GetDoorLockedColor(_lockType);
                FrontDoor.LockedIcon.enabled = true;
                FrontDoor.LockedIcon.sprite = GetDoorLockedIcon(_lockType);
                break;
            case 1:
                BackDoor.Connection.enabled = false;
                BackDoor.Door.sprite = pInv.MapDoorLocked;
                BackDoor.Door.color = GetDoorLockedColor(_lockType);
                BackDoor.Connection.color = GetDoorLockedColor(_lockType);
                BackDoor.LockedIcon.enabled = true;
                BackDoor.LockedIcon.sprite = GetDoorLockedIcon(_lockType);
                break;
            case 2:
                RightDoor.Connection.enabled = false;
                RightDoor.Door.sprite = pInv.MapDoorLocked;
                RightDoor.Door.color = GetDoorLockedColor(_lockType);
                RightDoor.Connection.color = GetDoorLockedColor(_lockType);
                RightDoor.LockedIcon.enabled = true;
                RightDoor.LockedIcon.sprite = GetDoorLockedIcon(_lockType);
                break;
            case 3:
                LeftDoor.Connection.enabled = false;
                LeftDoor.Door.sprite = pInv.MapDoorLocked;
                LeftDoor.Door.color = GetDoorLockedColor(_lockType);
                LeftDoor.Connection.color = GetDoorLockedColor(_lockType);
                LeftDoor.LockedIcon.enabled = true;
                LeftDoor.LockedIcon.sprite = GetDoorLockedIcon(_lockType);
                break;
        }
    }

    /// <summary>
    /// Shows the open sprite and hides the lock icon. The line's enabled state is left alone, so
    /// only ConnectToRoom turns it back on.
    /// </summary>
    void UnlockDoor(int _doorIndex, int _lockType) {
        PlayerInventory pInv = MasterManager.Scene.Player.PlayerInventory;
        switch (_doorIndex) {
            case 0:
                FrontDoor.Door.sprite = pInv.MapDoorOpen;
                FrontDoor.Door.color = GetDoorLockedColor(_lockType);
                FrontDoor.Connection.color = GetDoorLockedColor(_lockType);
                FrontDoor.LockedIcon.enabled = false;
                break;
            case 1:
                BackDoor.Door.sprite = pInv.MapDoorOpen;
                BackDoor.Door.color = GetDoorLockedColor(_lockType);
                BackDoor.Connection.color = GetDoorLockedColor(_lockType);
                BackDoor.LockedIcon.enabled = false;
                break;
            case 2:
                RightDoor.Door.sprite = pInv.MapDoorOpen;
                RightDoor.Door.color = GetDoorLockedColor(_lockType);
                RightDoor.Connection.color = GetDoorLockedColor(_lockType);
                RightDoor.LockedIcon.enabled = false;
                break;
            case 3:
                LeftDoor.Door.sprite = pInv.MapDoorOpen;
                LeftDoor.Door.color = GetDoorLockedColor(_lockType);
                LeftDoor.Connection.color = GetDoorLockedColor(_lockType);
                LeftDoor.LockedIcon.enabled = false;
                break;
        }
    }

    /// <summary>
    /// Types 0 to 3 select the four lock icons, and any other value returns null.
    /// </summary>
    Sprite GetDoorLockedIcon(int _lockType) {
        PlayerInventory pInv = MasterManager.Scene.Player.PlayerInventory;
        switch (_lockType) {
            case 0: return pInv.MapLockIcon;
            case 1: return pInv.MapTreeLockIcon;
            case 2: return pInv.MapHourglassIcon;
            case 3: return pInv.MapPhoenixIcon;
            default: return null;
        } 
    }
    
    /// <summary>
    /// Adds -1 for the default door color, and values outside -1 to 3 fall back to red.
    /// </summary>
    Color GetDoorLockedColor(int _lockType) {
        PlayerInventory pInv = MasterManager.Scene.Player.PlayerInventory;
        switch (_lockType) {
            case -1: return pInv.MapDefaultDoorColor;
            case 0: return pInv.MapLockColor;
            case 1: return pInv.MapTreeDoorColor;
            case 2: return pInv.MapHourglassColor;
            case 3: return pInv.MapPhoenixColor;
            default: return Color.red;
        }
    }
}
