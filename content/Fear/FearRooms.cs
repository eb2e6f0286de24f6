// Content: the mansion's fear rooms (a scare event, the missing ones, the dead) and the player's fear pieces, added to the layout scene.
using System;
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

    /// <summary>Joins a new room to `from` through the first wall free on both; returns the new room's door side.</summary>
    static Side Join(Mansion m, RoomController from, RoomController room)
    {
        foreach (Side s in Enum.GetValues(typeof(Side)))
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
        var library = Find(m, "Library");

        // The nursery: something waits at the far wall; crossing the middle of the room may wake it (a scare event).
        // A ghost shows in the corner while fear warps the mansion; the toy chest may be cursed; matches on the shelf.
        var nursery = m.Room("Nursery", 8f, 8f, 0);
        var nd = Join(m, library, nursery);
        FearPrefabs.Scare("Nursery Figure", nursery.Root.transform, In(nursery, nd, 7.2f), Facing(nursery, nd), false, new Vector3(6f, 0f, 1.6f));
        FearPrefabs.Ghost("Ghost", nursery.Root.transform, In(nursery, nd, 7f, 3.2f), Facing(nursery, nd));
        FearPrefabs.CursedContainer("Toy Chest", nursery.Root.transform, In(nursery, nd, 2.5f, -3.2f), Facing(nursery, nd) - 90f, "Fear_ToyChest", ItemAssets.Pills);
        ItemAssets.Place(FearAssets.Matches, nursery.Root.transform, In(nursery, nd, 1.5f, 3f) + Vector3.up * 0.8f, 3);

        // The attic above it: a survivor hanged from the beams, another in the wardrobe, a jarred heart and the furnace.
        var attic = m.Room("Attic", 6f, 6f, 0);
        var ad = Join(m, nursery, attic);
        FearPrefabs.Hanging(attic.Root.transform, In(attic, ad, 3f, 1.5f), 1f, FearAssets.LostOnes[0], FearAssets.LostOnes[1]);
        var wardrobe = PuzzlePrefabs.Interactable("Wardrobe", attic.Root.transform, In(attic, ad, 4.6f, -1.5f), Facing(attic, ad), true, "Fear_Wardrobe");
        var dead = FearPrefabs.Dead(wardrobe.transform, new Vector3(0f, 0f, 0.3f), 0f, FearAssets.LostOnes[2]);
        wardrobe.ExecuteEventsOneTime = true;
        wardrobe.OnInteract.AddListener(dead.EnableModel);
        ItemAssets.Place(FearAssets.HeartJar, attic.Root.transform, In(attic, ad, 1.5f, -2f) + Vector3.up * 0.8f, 1);
        FearPrefabs.Fireplace(attic.Root.transform, In(attic, ad, 2f, 2.4f), Facing(attic, ad) - 90f);

        // The infirmary: a wounded survivor cornered by the dead (enemies' area, ghouls only) until the room is cleared.
        var infirmary = m.Room("Infirmary", 8f, 8f, 0);
        var id = Join(m, library, infirmary);
        Survivors(infirmary, FearAssets.LeaningRoomTag);
        infirmary.Area = EnemyAssets.EnemyArea;
        infirmary.Data.Tags.Add(EnemyAssets.GhoulRoomTag);
        Point<MissingOneSpawnPoint>("Survivor Point", infirmary, In(infirmary, id, 7.2f, 1.5f), Facing(infirmary, id));
        Point<MissingOneSpawnPoint>("Survivor Point 2", infirmary, In(infirmary, id, 6.8f, -1.5f), Facing(infirmary, id));
        for (int i = 0; i < 3; i++)
            Point<EnemySpawnPoint>("Enemy Spawn Point " + i, infirmary, In(infirmary, id, 4.5f + (i % 2) * 1.5f, i * 2.5f - 2.5f), Facing(infirmary, id));

        // The servants' quarters: a survivor who made it this far, and hands the player something.
        var quarters = m.Room("Servants Quarters", 8f, 6f, 0);
        var qd = Join(m, Find(m, "Dining Room"), quarters);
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
