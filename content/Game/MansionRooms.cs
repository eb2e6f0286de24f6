// Content: the mansion's rooms and doors, joined by the layout's MansionGenerator through DemoConnections.
using System;
using System.Collections.Generic;
using System.Linq;
using MireZo;
using UnityEngine;

/// <summary>Which wall of a room a door is in (DemoConnection's direction of that door).</summary>
public enum Side { North, South, East, West }

/// <summary>
/// The layout scene's mansion while it is built: rooms are root objects spaced apart, each with its Root (floor, walls,
/// lights, item spawn points, doors); doors in the same wall side of two rooms are joined by a DemoConnection child of
/// the generator. A room has at most one door per side (that is how DemoConnection finds a room's door).
/// </summary>
public class Mansion
{
    public readonly MansionGenerator Generator;
    public readonly List<RoomController> Rooms = new List<RoomController>();
    public RoomController Hall;

    public Mansion(MansionGenerator generator) { Generator = generator; }

    /// <summary>A room of the given size (x by z, metres), lit, with its ambient sound and item spawn points.</summary>
    public RoomController Room(string name, float width = 8f, float depth = 8f, int itemSpots = 3)
    {
        var origin = new Vector3(Rooms.Count * 60f, 0f, 0f);
        var go = Kit.Go(name);
        go.transform.position = origin;
        var room = go.AddComponent<RoomController>();
        room.NameKey = "Room_" + name.Replace(" ", "");
        room.Data = Kit.Asset<RoomData>(name);
        room.Data.Tags = new List<int>();
        room.Data.ValidAreas = new List<int>();
        Kit.Normalize(room.Data);
        room.Root = Kit.Go("Root", go.transform);
        room.EnemyManagement = go.AddComponent<EnemyManagement>();
        room.MissingOneManagement = go.AddComponent<MissingOneManagement>();
        room.AmbientAO = PlayerPrefab.Sound(name + " Ambient");
        room.MainLight = Kit.Add<Light>("Main Light", room.Root.transform);
        room.MainLight.transform.localPosition = new Vector3(0, 3f, 0);
        room.SecondaryLight = Kit.Add<Light>("Secondary Light", room.Root.transform);
        var light = room.MainLight.gameObject.AddComponent<LightEntity>();
        light.Light = room.MainLight;
        light.ExtraGOs = new GameObject[0];

        Solid("Floor", room.Root.transform, new Vector3(0, -0.05f, 0), new Vector3(width, 0.1f, depth));
        Solid("Wall North", room.Root.transform, new Vector3(0, 1.5f, depth / 2 + 0.1f), new Vector3(width + 0.4f, 3f, 0.2f));
        Solid("Wall South", room.Root.transform, new Vector3(0, 1.5f, -depth / 2 - 0.1f), new Vector3(width + 0.4f, 3f, 0.2f));
        Solid("Wall East", room.Root.transform, new Vector3(width / 2 + 0.1f, 1.5f, 0), new Vector3(0.2f, 3f, depth + 0.4f));
        Solid("Wall West", room.Root.transform, new Vector3(-width / 2 - 0.1f, 1.5f, 0), new Vector3(0.2f, 3f, depth + 0.4f));
        room.Data.name = name;
        size[room] = new Vector2(width, depth);
        // The middle spot may also take one of the run's weapons.
        for (int i = 0; i < itemSpots; i++)
            ItemSpot(room, new Vector3((i - (itemSpots - 1) / 2f) * width / (itemSpots + 1), 0.8f, -depth / 4)).CanSpawnWeapons = i == itemSpots / 2;
        Rooms.Add(room);
        return room;
    }

    readonly Dictionary<RoomController, Vector2> size = new Dictionary<RoomController, Vector2>();
    readonly Dictionary<RoomController, List<Side>> sides = new Dictionary<RoomController, List<Side>>();

    static GameObject Solid(string name, Transform parent, Vector3 pos, Vector3 scale)
    {
        var go = Kit.Go(name, parent);
        go.layer = 9;
        go.transform.localPosition = pos;
        go.AddComponent<BoxCollider>().size = scale;
        return go;
    }

    /// <summary>A point (room-local) where the run may place an item.</summary>
    public ItemSpawnPoint ItemSpot(RoomController room, Vector3 local, bool big = false)
    {
        var go = Kit.Go("Item Spawn Point " + room.Root.GetComponentsInChildren<ItemSpawnPoint>(true).Length, room.Root.transform);
        go.transform.localPosition = local;
        var sp = go.AddComponent<ItemSpawnPoint>();
        sp.SpawnBigItems = big;
        Kit.Normalize(sp);
        return sp;
    }

    public bool HasDoor(RoomController room, Side side) => sides.TryGetValue(room, out var l) && l.Contains(side);

    /// <summary>A door in the middle of the given wall, facing into the room, with its player spawn point in front of it.</summary>
    public DoorEntity Door(RoomController room, Side side)
    {
        if (HasDoor(room, side)) throw new InvalidOperationException(room.name + " already has a door on its " + side + " side");
        if (!sides.TryGetValue(room, out var list)) sides[room] = list = new List<Side>();
        list.Add(side);
        var s = size[room];
        Vector3 pos; Vector3 inward;
        switch (side)
        {
            case Side.North: pos = new Vector3(0, 0, s.y / 2); inward = Vector3.back; break;
            case Side.South: pos = new Vector3(0, 0, -s.y / 2); inward = Vector3.forward; break;
            case Side.East: pos = new Vector3(s.x / 2, 0, 0); inward = Vector3.left; break;
            default: pos = new Vector3(-s.x / 2, 0, 0); inward = Vector3.right; break;
        }
        var go = Kit.Go("Door " + side, room.Root.transform);
        go.layer = 10;
        go.transform.localPosition = pos;
        go.transform.rotation = Quaternion.LookRotation(inward);
        var box = go.AddComponent<BoxCollider>();
        box.isTrigger = true;
        box.size = new Vector3(1.2f, 2f, 0.6f);
        box.center = new Vector3(0, 1f, 0.35f);
        var door = go.AddComponent<DoorEntity>();
        Kit.Set(door, "lockedByPuzzle", false);
        door.Room = room;
        door.LockedMessageKey = "Interaction_LockedDoor";
        door.SingleDoorHandleTrf = Point("Handle", go.transform, 0.4f, 1f, 0.1f);
        door.DoubleDoorHandleTrf = Point("Double Handle", go.transform, 0f, 1f, 0.1f);
        door.DestinationPoint = Point("Destination", go.transform, 0, 0, 1f);
        door.PlayerSpawnPoint = Point("Player Spawn Point", go.transform, 0, 0, 1.2f);
        Kit.Set(door, "LockPoint", Point("Lock Point", go.transform, 0.4f, 1f, 0.1f));
        door.OpenSnd = PlayerPrefab.Sound("Door Open");
        door.CloseSnd = PlayerPrefab.Sound("Door Close");
        door.LockedSnd = PlayerPrefab.Sound("Door Locked");
        door.UnlockedSnd = PlayerPrefab.Sound("Door Unlocked");
        door.DoorMaterial = new DoorEntity.MaterialCull { front = Mat("Door"), back = Mat("Door Cull") };
        door.HandleMaterial = new DoorEntity.MaterialCull { front = Mat("Handle"), back = Mat("Handle Cull") };
        door.FrameMaterial = Mat("Frame");
        door.EmptyMaterial = Mat("Empty");
        door.EmblemMaterials = new[]
        {
            new DoorEntity.MaterialCull { front = Mat("Tree Emblem"), back = Mat("Tree Emblem Cull") },
            new DoorEntity.MaterialCull { front = Mat("Hourglass Emblem"), back = Mat("Hourglass Emblem Cull") },
            new DoorEntity.MaterialCull { front = Mat("Phoenix Emblem"), back = Mat("Phoenix Emblem Cull") },
        };
        door.DoorVisuals = new DoorEntity.DoorVisual[3];
        for (int i = 0; i < 3; i++) door.DoorVisuals[i] = Visual(((DoorEntity.DoorVisualType)i).ToString(), go.transform);
        Kit.Normalize(door);
        return door;
    }

    static DoorEntity.DoorVisual Visual(string name, Transform parent)
    {
        var root = Kit.Go(name, parent);
        var v = new DoorEntity.DoorVisual();
        v.frameGO = Kit.Go("Frame", root.transform, false);
        v.frameMesh = v.frameGO.AddComponent<MeshRenderer>();
        var door = Kit.Go("Door", root.transform, false);
        var handle = Kit.Go("Handle", root.transform, false);
        var emblem = Kit.Go("Emblem", root.transform, false);
        v.Planks = Kit.Go("Planks", root.transform, false);
        v.doorGO = new[] { door };
        v.handleGO = new[] { handle };
        v.EmblemGO = new[] { emblem };
        v.doorMesh = new[] { Mesh(door) };
        v.handleMesh = new[] { Mesh(handle) };
        v.EmblemMesh = new[] { Mesh(emblem) };
        v.plankMesh = new[] { Mesh(v.Planks) };
        return v;
    }

    static MeshRenderer Mesh(GameObject go)
    {
        var r = go.AddComponent<MeshRenderer>();
        r.sharedMaterials = new Material[2];
        return r;
    }

    static Material Mat(string name) => new Material(Shader.Find("Standard")) { name = name };

    static Transform Point(string name, Transform parent, float x, float y, float z)
    {
        var t = Kit.Go(name, parent).transform;
        t.localPosition = new Vector3(x, y, z);
        return t;
    }

    static DemoConnection.Direction Direction(Side s) => s switch
    {
        Side.North => DemoConnection.Direction.Front,
        Side.South => DemoConnection.Direction.Back,
        Side.East => DemoConnection.Direction.Right,
        _ => DemoConnection.Direction.Left,
    };

    /// <summary>
    /// Doors in wall `sa` of `a` and `sb` of `b`, joined by the generator (door a takes the master-key lock, if any).
    /// When another room already took wall `sa` of `a`, the first free wall of `a` (or, if none, of the first room with
    /// one) is used instead, and logged.
    /// </summary>
    public DemoConnection Join(RoomController a, Side sa, RoomController b, Side sb, DemoConnection.MasterKeyLock masterLock = DemoConnection.MasterKeyLock.None)
    {
        if (HasDoor(a, sa) && !HasDoor(b, sb))
        {
            var was = a.name + " " + sa;
            foreach (var r in Rooms.FindAll(r => r == a).Concat(Rooms.FindAll(r => r != a && r != b)))
            {
                var free = Array.Find((Side[])Enum.GetValues(typeof(Side)), s => !HasDoor(r, s));
                if (HasDoor(r, free)) continue;
                (a, sa) = (r, free);
                break;
            }
            Debug.LogWarning("Mansion: " + was + " is taken; " + b.name + " joins " + a.name + " " + sa);
        }
        Door(a, sa);
        Door(b, sb);
        var c = Kit.Go(a.name + " " + sa + " - " + b.name + " " + sb, Generator.transform).AddComponent<DemoConnection>();
        c.A = new DemoConnection.Link { Room = a, DoorDirection = Direction(sa) };
        c.B = new DemoConnection.Link { Room = b, DoorDirection = Direction(sb) };
        c.MasterLock = masterLock;
        return c;
    }

    /// <summary>Joins b to a through the first wall of a (North, South, East, West) whose opposite wall of b is free too.</summary>
    public DemoConnection Join(RoomController a, RoomController b)
    {
        foreach (Side s in Enum.GetValues(typeof(Side)))
            if (!HasDoor(a, s) && !HasDoor(b, Opposite(s))) return Join(a, s, b, Opposite(s));
        throw new InvalidOperationException("no free wall between " + a.name + " and " + b.name);
    }

    public static Side Opposite(Side s) => s switch { Side.North => Side.South, Side.South => Side.North, Side.East => Side.West, _ => Side.East };

    /// <summary>
    /// Joins a new room to the mansion: to the first room (in the order they were made, the hall first) that still has a
    /// free wall, through the opposite wall of the new room. Returns the door of the new room.
    /// </summary>
    public DoorEntity Attach(RoomController room)
    {
        foreach (var other in Rooms)
        {
            if (other == room) continue;
            foreach (Side s in Enum.GetValues(typeof(Side)))
                if (!HasDoor(other, s) && !HasDoor(room, Opposite(s)))
                {
                    Join(other, s, room, Opposite(s));
                    return DoorOf(room, Opposite(s));
                }
        }
        throw new InvalidOperationException("no free wall to attach " + room.name);
    }

    public static DoorEntity DoorOf(RoomController room, Side side) => room.Root.transform.Find("Door " + side)?.GetComponent<DoorEntity>();
}

/// <summary>
/// The mansion of the layout scenes: the hall (the run's first room, whose West and South walls are left to the extra
/// rooms), the library, the dining room, the kitchen and the bedroom, joined one of five ways (one per layout scene).
/// In every layout these walls stay free for the extra rooms: Hall West and South, Library North, Dining Room East and
/// South. To add a room, add a builder to Extra (before the layout scene loads): it gets the mansion, makes its room
/// with mansion.Room(name, ...) and joins it with mansion.Attach(room) (first free wall) or mansion.Join(a, side, b,
/// side) on a wall listed above, then adds its own objects under room.Root.
/// </summary>
public static class MansionRooms
{
    public static readonly List<Action<Mansion>> Extra = new List<Action<Mansion>>();

    public static void Build(Mansion m, int layout = 0)
    {
        var hall = m.Room("Hall", 10f, 10f);
        m.Hall = hall;
        var start = Kit.Go("Player Start", hall.Root.transform);
        start.transform.localPosition = new Vector3(0, 0, -2f);
        var library = m.Room("Library");
        var dining = m.Room("Dining Room", 8f, 6f);
        var kitchen = m.Room("Kitchen", 8f, 6f);
        var bedroom = m.Room("Bedroom", 6f, 6f);
        switch (layout % 5)
        {
            case 0:
                m.Join(hall, Side.North, library, Side.South);
                m.Join(hall, Side.East, dining, Side.West);
                m.Join(library, Side.East, kitchen, Side.West);
                m.Join(library, Side.West, bedroom, Side.East);
                break;
            case 1:
                m.Join(hall, Side.North, dining, Side.North);
                m.Join(hall, Side.East, library, Side.West);
                m.Join(library, Side.East, kitchen, Side.West);
                m.Join(dining, Side.West, bedroom, Side.East);
                break;
            case 2:
                m.Join(hall, Side.North, library, Side.South);
                m.Join(hall, Side.East, kitchen, Side.West);
                m.Join(kitchen, Side.North, dining, Side.West);
                m.Join(library, Side.West, bedroom, Side.East);
                break;
            case 3:
                m.Join(hall, Side.North, bedroom, Side.South);
                m.Join(bedroom, Side.North, library, Side.South);
                m.Join(hall, Side.East, dining, Side.West);
                m.Join(dining, Side.North, kitchen, Side.South);
                break;
            default:
                m.Join(hall, Side.North, library, Side.South);
                m.Join(hall, Side.East, dining, Side.West);
                m.Join(dining, Side.North, kitchen, Side.West);
                m.Join(library, Side.West, bedroom, Side.East);
                break;
        }
        // A builder that fails (e.g. a wall already taken) is reported and skipped; the rest of the mansion still loads.
        foreach (var extra in Extra)
        {
            try { extra(m); }
            catch (Exception e) { Debug.LogError("Mansion: room builder " + extra.Method.DeclaringType?.Name + "." + extra.Method.Name + " failed: " + e.Message); }
        }
    }
}
