/*
 * Turns a designer-placed link between two rooms into a pair of connected doors. GetDoorFromLink
 * finds each room's door from its facing and height. CreateConnection points the two doors at each
 * other and can lock door A behind one of three master keys read from MasterManager.Generator.
 * OnValidate renames the GameObject in the editor to summarize the link.
 */
using System;
using UnityEngine;


public class DemoConnection : MonoBehaviour
{
    #region Definitions
    [Serializable]
    public class Link
    {
        public RoomController Room;
        public DemoConnection.Direction DoorDirection;
    }

    /// <summary>
    /// Door sides as GetDoorFromLink derives them from a door's forward vector; the Up variants are
    /// side doors above height 2.
    /// </summary>
    public enum Direction
    {
        Front,
        Back,
        Right,
        Left,
        RightUp,
        LeftUp,
    }
    /// <summary>
    /// With None at -1, Tree, Hourglass and Phoenix take the values 0, 1 and 2, matching the
    /// MasterKeyLockedID values CreateConnection writes.
    /// </summary>
    public enum MasterKeyLock
    {
        None = -1,
        Tree,
        Hourglass,
        Phoenix,
    }
    #endregion


    [Space]
    public MasterKeyLock MasterLock = MasterKeyLock.None;

    public Link A = new Link();
    public Link B = new Link();

    /// <summary>
    /// With a single door, returns it without checking direction; otherwise returns the first door
    /// whose derived direction matches the link's, or logs an error and returns null. A null room
    /// also yields null.
    /// </summary>
    public DoorEntity GetDoorFromLink(Link _link)
    {
        if (_link.Room != null)
        {
            if (_link.Room.DoorEntities.Count > 1)
            {
                for (int i = 0; i < _link.Room.DoorEntities.Count; i++)
                {
                    var door = _link.Room.DoorEntities[i];
                    // A forward vector with no x or z component beyond 0.5 in size keeps this
                    // default of Front.
                    var dir = Direction.Front;
                    // Facing maps inversely: forward +z gives Back, -z Front, +x Left, -x Right.
                    if (door.transform.forward.z > 0.5f)
                    {
                        dir = Direction.Back;
                    }
                    else if (door.transform.forward.z < -0.5f)
                    {
                        dir = Direction.Front;
                    }
                    else if (door.transform.forward.x > 0.5f)
                    {
                        dir = Direction.Left;
                    }
                    else if (door.transform.forward.x < -0.5f)
                    {
                        dir = Direction.Right;

                    }
                    // Side doors above world height 2 become the Up variants; e.g. a door facing
                    // -x at y = 3 resolves to RightUp.
                    if (dir == Direction.Right && door.transform.position.y > 2)
                    {
                        dir = Direction.RightUp;
                    }

                    if (dir == Direction.Left && door.transform.position.y > 2)
                    {
                        dir = Direction.LeftUp;
                    }


                    if (dir == _link.DoorDirection)
                    {
                        return door;
                    }
                }

                Debug.LogError("Door with direcion: " + _link.DoorDirection + " is missing");
            }
            else
            {
                return _link.Room.DoorEntities[0];
            }
        }

        return null;
    }
    /// <summary>
    /// Editor naming: e.g. room A with a Front door, room B with a Left door and a Tree lock gives
    /// "A▲ ↔ B◄ (Tree)". Nothing happens until both rooms are set.
    /// </summary>
    private void OnValidate()
    {
        if (A.Room != null && B.Room != null)
        {
            gameObject.name = A.Room.name;

            if (A.DoorDirection == Direction.Front)
            {
                gameObject.name += "▲";
            }
            else if (A.DoorDirection == Direction.Back)
            {
                gameObject.name += "▼";
            }
            else if (A.DoorDirection == Direction.Right)
            {
                gameObject.name += "►";
            }
            else if (A.DoorDirection == Direction.Left)
            {
                gameObject.name += "◄";
            }
            else if (A.DoorDirection == Direction.RightUp)
            {
                gameObject.name += "↑►";
            }
            else if (A.DoorDirection == Direction.LeftUp)
            {
                gameObject.name += "↑◄";
            }
            gameObject.name += " ↔ " + B.Room.name;

            if (B.DoorDirection == Direction.Front)
            {
                gameObject.name += "▲";
            }
            else if (B.DoorDirection == Direction.Back)
            {
                gameObject.name += "▼";
            }
            else if (B.DoorDirection == Direction.Right)
            {
                gameObject.name += "►";
            }
            else if (B.DoorDirection == Direction.Left)
            {
                gameObject.name += "◄";
            }
            else if (B.DoorDirection == Direction.RightUp)
            {
                gameObject.name += "↑►";
            }
            else if (B.DoorDirection == Direction.LeftUp)
            {
                gameObject.name += "↑◄";
            }

            if (MasterLock != MasterKeyLock.None)
            {
                gameObject.name += " (" + MasterLock + ")";
            }
        }
    }

    /// <summary>
    /// When a master lock is set, the key items are read from MasterManager.Generator, which
    /// MansionGenerator assigns in its Awake.
    /// </summary>
    public void CreateConnection()
    {
        Debug.Log(A.Room.name + " TO " + B.Room.name);

        var doorA = GetDoorFromLink(A);
        var doorB = GetDoorFromLink(B);

        Debug.Log("----END CONNECTION-----");
        
        // The doors point at each other, and door A copies door B's visual type and its door and
        // frame materials.
        doorA.Connection = doorB;
        doorA.VisualType = doorB.VisualType;
        doorA.DoorMaterial = doorB.DoorMaterial;
        doorA.FrameMaterial = doorB.FrameMaterial;
        doorA.Locked = false;

        doorB.Connection = doorA;
        doorB.Locked = false;

        // Both doors stay unlocked unless a master lock is set; then only door A is locked and
        // requires the key, while both doors get the same MasterKeyLockedID.
        if (MasterLock == MasterKeyLock.None)
        { return; }

        if (MasterLock == MasterKeyLock.Tree)
        {
            doorA.Locked = true;
            doorA.RequiredItem = MasterManager.Generator.TreeKey;
            doorA.MasterKeyLockedID = 0;

            doorB.MasterKeyLockedID = 0;
        }
        else if (MasterLock == MasterKeyLock.Hourglass)
        {
            doorA.Locked = true;
            doorA.RequiredItem = MasterManager.Generator.HourglassKey;
            doorA.MasterKeyLockedID = 1;

            doorB.MasterKeyLockedID = 1;
        }
        else if (MasterLock == MasterKeyLock.Phoenix)
        {
            doorA.Locked = true;
            doorA.RequiredItem = MasterManager.Generator.PhoenixKey;
            doorA.MasterKeyLockedID = 2;

            doorB.MasterKeyLockedID = 2;
        }
    }
}
