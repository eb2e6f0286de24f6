// Content: the armory, a practice room off the kitchen: a worn pipe, a half-empty pistol and its ammo by the door, a shotgun and a flare gun aside, and a ghoul past the middle.
using RogueMansion;
using UnityEngine;
using UnityEngine.Events;

public static class CombatRooms
{
    [RuntimeInitializeOnLoadMethod(RuntimeInitializeLoadType.BeforeSceneLoad)]
    static void Register() => MansionRooms.Extra.Add(Build);

    static Side Opposite(Side s) => s switch { Side.North => Side.South, Side.South => Side.North, Side.East => Side.West, _ => Side.East };

    /// <summary>
    /// The armory joins the kitchen through its first free wall of South, North, West (East leads on to the enemy wing).
    /// Along the way in lie the pistol (two rounds), a box of ammo and the pipe (one hit left); stepping past the
    /// middle of the room brings a ghoul from the far end (the room rolls no random enemies).
    /// </summary>
    static void Build(Mansion m)
    {
        var kitchen = m.Rooms.Find(r => r.name == "Kitchen");
        if (kitchen == null) return;
        var room = m.Room("Armory", 8f, 8f, 0);
        room.DisableEnemySpawns = true;
        var side = System.Array.Find(new[] { Side.South, Side.North, Side.West }, s => !m.HasDoor(kitchen, s));
        if (m.HasDoor(kitchen, side)) return;
        m.Join(kitchen, side, room, Opposite(side));
        var door = Mansion.DoorOf(room, Opposite(side)).transform;
        var root = room.Root.transform;
        Vector3 In(float ahead, float right = 0f) => root.InverseTransformPoint(door.position + door.forward * ahead + door.right * right) + Vector3.up * 0.8f;

        ItemAssets.Place(ItemAssets.Pistol, root, In(1.9f), 2);
        ItemAssets.Place(ItemAssets.PistolAmmo, root, In(2.6f), 10);
        ItemAssets.Place(RunItems.Pipe, root, In(3.3f), 1);
        // Off the way in, to the right the shotgun (its pickup wakes two ghouls) and shells, to the left the flare gun and flares.
        var shotgun = ItemAssets.Place(ItemAssets.Shotgun, root, In(1.9f, 2.5f), 4);
        ItemAssets.Place(ItemAssets.Shells, root, In(2.6f, 2.5f), 6);
        ItemAssets.Place(ItemAssets.FlareGun, root, In(1.9f, -2.5f), 1);
        ItemAssets.Place(ItemAssets.Flares, root, In(2.6f, -2.5f), 2);

        for (int i = 0; i < 2; i++)
        {
            var sp = Kit.Go("Enemy Spawn Point " + i, root).transform;
            sp.position = door.position + door.forward * 7.2f + door.right * (i * 3f - 1.5f);
            sp.rotation = Quaternion.LookRotation(-door.forward);
            sp.gameObject.AddComponent<EnemySpawnPoint>();
        }

        var zone = Kit.Go("Enemy Trigger", root);
        zone.transform.position = door.position + door.forward * 6f + Vector3.up * 1.5f;
        zone.transform.rotation = door.rotation;
        zone.AddComponent<BoxCollider>().size = new Vector3(7.4f, 3f, 3.4f);
        var t = zone.AddComponent<EventTrigger>();
        Kit.Set(t, "OnEnter", Kit.Event(() => room.EnemyManagement.CreateBoss(EnemyAssets.Ghoul)));
        Kit.Set(t, "OnExit", new UnityEvent());
        Kit.Set(t, "OnStay", new UnityEvent());
        shotgun.OnPickup.AddListener(() => { room.EnemyManagement.CreateBoss(EnemyAssets.Ghoul); room.EnemyManagement.CreateBoss(EnemyAssets.Ghoul); });
    }
}
