// Content: the mansion's fear rooms (a scare event, the missing ones, the dead) and the player's fear pieces, added to the layout scene.
using System;
using System.Collections.Generic;
using UnityEngine;

public static class FearRooms
{
    [RuntimeInitializeOnLoadMethod(RuntimeInitializeLoadType.BeforeSceneLoad)]
    static void Register()
    {
        PlayerPrefab.Extras.Add(FearPrefabs.Player);
        MansionRooms.Extra.Add(Build);
    }

    static Side Opposite(Side s) => s switch { Side.North => Side.South, Side.South => Side.North, Side.East => Side.West, _ => Side.East };

    /// <summary>Joins a new room to `from` through its `side` wall (or the first wall free on both); returns the new room's door side.</summary>
    static Side Join(Mansion m, RoomController from, RoomController room, Side side)
    {
        var sides = new List<Side> { side };
        foreach (Side s in Enum.GetValues(typeof(Side))) if (s != side) sides.Add(s);
        foreach (var s in sides)
            if (from != null && !m.HasDoor(from, s) && !m.HasDoor(room, Opposite(s)))
            {
                m.Join(from, s, room, Opposite(s));
                return Opposite(s);
            }
        var door = m.Attach(room);
        foreach (Side s in Enum.GetValues(typeof(Side))) if (Mansion.DoorOf(room, s) == door) return s;
        return Side.South;
    }

    /// <summary>A room-local point `ahead` metres in from the door, `side` metres to the right of the way in.</summary>
    static Vector3 In(RoomController room, Side door, float ahead, float side = 0f)
    {
        var d = Mansion.DoorOf(room, door).transform;
        return room.Root.transform.InverseTransformPoint(d.position + d.forward * ahead + d.right * side);
    }

    /// <summary>The yaw that turns an object's front (+z) toward the door; +180 turns it away, along the way in.</summary>
    static float Facing(RoomController room, Side door) => Mansion.DoorOf(room, door).transform.eulerAngles.y + 180f;

    static T Point<T>(string name, RoomController room, Vector3 pos, float yaw) where T : Component => PuzzlePrefabs.At(name, room.Root.transform, pos, yaw).AddComponent<T>();

    static RoomController Find(Mansion m, string name) => m.Rooms.Find(r => r.name == name) ?? m.Hall;

    static void Build(Mansion m)
    {
        FearPrefabs.FearEvents(m.Generator.transform.parent);

        // The servants' wing, west of the bedroom: its hall opens on the nursery (north), the infirmary (west) and the
        // servants' quarters (south); the attic is up from the nursery.
        var hub = m.Room("Servants Hall", 8f, 8f, 0);
        Join(m, Find(m, "Bedroom"), hub, Side.West);

        // The nursery: something waits in the far corner; stepping before it may wake it (a scare event). A ghost shows in
        // the other corner while fear warps the mansion; the toy chest may be cursed; matches on the shelf.
        var nursery = m.Room("Nursery", 8f, 8f, 0);
        var nd = Join(m, hub, nursery, Side.North);
        FearPrefabs.Scare("Nursery Figure", nursery.Root.transform, In(nursery, nd, 7.2f, 2.5f), Facing(nursery, nd), false, new Vector3(3f, 0f, 1.6f));
        FearPrefabs.Ghost("Ghost", nursery.Root.transform, In(nursery, nd, 7f, -3f), Facing(nursery, nd));
        FearPrefabs.CursedContainer("Toy Chest", nursery.Root.transform, In(nursery, nd, 1.2f, 3f), Facing(nursery, nd) + 90f, "Fear_ToyChest", ItemAssets.Pills);
        ItemAssets.Place(FearAssets.Matches, nursery.Root.transform, In(nursery, nd, 1.5f, -3f) + Vector3.up * 0.8f, 1);

        // The attic: a survivor hanged from the beams, another in the wardrobe (a fright), a jarred heart and the furnace.
        var attic = m.Room("Attic", 6f, 6f, 0);
        var ad = Join(m, nursery, attic, Side.West);
        FearPrefabs.Hanging(attic.Root.transform, In(attic, ad, 3f, 1.5f), 1f, FearAssets.LostOnes[0], FearAssets.LostOnes[1]);
        var wardrobe = PuzzlePrefabs.Interactable("Wardrobe", attic.Root.transform, In(attic, ad, 4.6f, -1.5f), Facing(attic, ad), true, "Fear_Wardrobe");
        var dead = FearPrefabs.Dead(wardrobe.transform, new Vector3(0f, 0f, 0.3f), 0f, FearAssets.LostOnes[2]);
        wardrobe.ExecuteEventsOneTime = true;
        wardrobe.OnInteract.AddListener(dead.EnableModel);
        wardrobe.OnInteract.AddListener(() => attic.AddPlayerFear(15));
        ItemAssets.Place(FearAssets.HeartJar, attic.Root.transform, In(attic, ad, 1.5f, -2f) + Vector3.up * 0.8f, 1);
        FearPrefabs.Fireplace(attic.Root.transform, In(attic, ad, 2f, 2.4f), Facing(attic, ad) + 90f);

        // The infirmary: a wounded survivor cornered by the dead (enemies' area, ghouls only) until the room is cleared.
        var infirmary = m.Room("Infirmary", 8f, 8f, 0);
        var id = Join(m, hub, infirmary, Side.West);
        Survivors(infirmary, FearAssets.LeaningRoomTag);
        infirmary.Area = EnemyAssets.EnemyArea;
        infirmary.Data.Tags.Add(EnemyAssets.GhoulRoomTag);
        Point<MissingOneSpawnPoint>("Survivor Point", infirmary, In(infirmary, id, 7.2f), Facing(infirmary, id));
        for (int i = 0; i < 3; i++)
            Point<EnemySpawnPoint>("Enemy Spawn Point " + i, infirmary, In(infirmary, id, 4.5f + (i % 2) * 1.5f, i * 2.5f - 2.5f), Facing(infirmary, id));

        // The servants' quarters: a survivor who made it this far, and hands the player something.
        var quarters = m.Room("Servants Quarters", 8f, 6f, 0);
        var qd = Join(m, hub, quarters, Side.South);
        Survivors(quarters, FearAssets.RewardRoomTag);
        Point<MissingOneSpawnPoint>("Survivor Point", quarters, In(quarters, qd, 3.5f), Facing(quarters, qd));
    }

    /// <summary>A room where a survivor of the given kind is found (the room's own missing one, placed when the run starts).</summary>
    static void Survivors(RoomController room, int tag)
    {
        room.Data.Tags.Add(tag);
        room.MissingOneManagement.DEBUGSpawnMissingOne = true;
    }
}
