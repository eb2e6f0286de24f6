// Content: the enemy wing of the layout scenes (one room per kind behind three corridors, then the armor boss's hall) and the player's enemy pieces.
using System;
using System.Collections.Generic;
using RogueMansion;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;

public static class EnemyRooms
{
    [RuntimeInitializeOnLoadMethod(RuntimeInitializeLoadType.BeforeSceneLoad)]
    static void Register()
    {
        EngineLoop.SetExecutionOrder(typeof(EventTrigger), 100);
        PlayerPrefab.Extras.Add(Player);
        MansionRooms.Extra.Add(Build);
        EnemyView.Hook();
    }

    /// <summary>The tutorial enemy, the hurtbox that thrown spikes and energy slashes strike (layer 26), the boss's bar and name.</summary>
    static void Player(PlayerBehaviour p)
    {
        p.FirstEnemy = EnemyAssets.FirstEnemy;
        p.CombusterData = EnemyAssets.Combuster;
        p.BossHealthCanvasGroup = RunKit.Group("Boss Health", p.GameplayHUD.transform);
        p.BossHealthFill = Kit.Ui("Fill", p.BossHealthCanvasGroup.transform).AddComponent<Image>();
        p.BossHealthFill.sprite = Sprites.Blank("Boss Health");
        p.BossHealthFill.type = Image.Type.Filled;
        p.BossNameCanvasGroup = RunKit.Group("Boss Name", p.GameplayHUD.transform);
        p.BossName = Kit.Text("Name", p.BossNameCanvasGroup.transform);
        var hb = Kit.Go("Projectile Hurtbox", p.transform);
        hb.layer = 26;
        var c = hb.AddComponent<CapsuleCollider>();
        c.isTrigger = true; c.radius = 0.35f; c.height = 1.7f; c.center = new Vector3(0, 0.85f, 0);
    }

    static Side Opposite(Side s) => s switch { Side.North => Side.South, Side.South => Side.North, Side.East => Side.West, _ => Side.East };

    /// <summary>Joins `room` to `from` through `side` (or the first wall free on both); returns the room's door.</summary>
    static Transform Link(Mansion m, RoomController from, Side side, RoomController room)
    {
        var sides = new List<Side> { side };
        foreach (Side s in Enum.GetValues(typeof(Side))) if (s != side) sides.Add(s);
        foreach (var s in sides)
            if (from != null && !m.HasDoor(from, s) && !m.HasDoor(room, Opposite(s)))
            {
                m.Join(from, s, room, Opposite(s));
                return Mansion.DoorOf(room, Opposite(s)).transform;
            }
        return m.Attach(room).transform;
    }

    static void Build(Mansion m)
    {
        var scene = m.Generator.GetComponentInParent<SceneController>();
        scene.EnemyHeartGO = EnemyAssets.Heart;
        scene.EnemyHeartFearGO = EnemyAssets.HeartFear;

        // Kitchen - East Corridor - Arms Corridor - Guard Room, eastward; the kind rooms open north and south of them.
        var hub1 = m.Room("East Corridor", 6f, 6f, 0);
        Link(m, m.Rooms.Find(r => r.name == "Kitchen"), Side.East, hub1);
        var hub2 = m.Room("Arms Corridor", 6f, 6f, 0);
        Link(m, hub1, Side.East, hub2);
        var hub3 = m.Room("Guard Room", 6f, 6f, 0);
        Link(m, hub2, Side.East, hub3);
        KindRoom(m, "Ghoul Den", EnemyAssets.Ghoul, EnemyAssets.GhoulRoomTag, hub1, Side.North);
        KindRoom(m, "Twins Chamber", EnemyAssets.Twins, EnemyAssets.TwinsRoomTag, hub1, Side.South);
        KindRoom(m, "Furnace Room", EnemyAssets.Combuster, EnemyAssets.CombusterRoomTag, hub2, Side.North);
        KindRoom(m, "Spike Cellar", EnemyAssets.Kardo, EnemyAssets.KardoRoomTag, hub2, Side.South);
        KindRoom(m, "Remover Nest", EnemyAssets.Remover, EnemyAssets.RemoverRoomTag, hub3, Side.North);
        BossRoom(m, hub3);
    }

    /// <summary>A point `ahead` metres in from a door and `side` metres to its right, facing back toward the door.</summary>
    static Transform In(RoomController room, Transform door, string name, float ahead, float side = 0f)
    {
        var t = Kit.Go(name, room.Root.transform).transform;
        t.position = door.position + door.forward * ahead + door.right * side;
        t.rotation = Quaternion.LookRotation(-door.forward);
        return t;
    }

    /// <summary>A zone over the whole room: the player stepping in launches the event once.</summary>
    static void Trigger(RoomController room, float width, float depth, UnityAction onEnter)
    {
        var go = Kit.Go("Enemy Trigger", room.Root.transform);
        go.transform.localPosition = new Vector3(0, 1.5f, 0);
        go.AddComponent<BoxCollider>().size = new Vector3(width - 0.6f, 3f, depth - 0.6f);
        var t = go.AddComponent<EventTrigger>();
        Kit.Set(t, "OnEnter", Kit.Event(onEnter));
        Kit.Set(t, "OnExit", new UnityEvent());
        Kit.Set(t, "OnStay", new UnityEvent());
    }

    /// <summary>
    /// A room of one kind: enemies' area, tagged so random rolls only bring that kind, one enemy at a time; stepping in
    /// brings its enemy from the spawn points at the far end.
    /// </summary>
    static void KindRoom(Mansion m, string name, EnemyData kind, int tag, RoomController from, Side side)
    {
        var room = m.Room(name, 8f, 8f, 0);
        room.Area = EnemyAssets.EnemyArea;
        room.Data.Tags.Add(tag);
        room.EnemyManagement.MaxEnemies = 1;
        var door = Link(m, from, side, room);
        for (int i = 0; i < 2; i++)
            In(room, door, "Enemy Spawn Point " + i, 6.2f, i * 3f - 1.5f).gameObject.AddComponent<EnemySpawnPoint>();
        Trigger(room, 8f, 8f, () => room.EnemyManagement.CreateEnemy(kind));
    }

    /// <summary>
    /// The armor's hall: entering it brings the boss (EnemyManagement.CreateBoss) and its name and locks the door behind;
    /// its death sends the boss and the player to the two end points (ExtraObjects) and, after the cutscene, room event 0
    /// leaves a reward and unlocks the door.
    /// </summary>
    static void BossRoom(Mansion m, RoomController from)
    {
        var room = m.Room("Armor Hall", 12f, 12f, 0);
        room.DisableEnemySpawns = true;
        var door = Link(m, from, Side.East, room);
        In(room, door, "Boss Spawn Point", 9f).gameObject.AddComponent<EnemySpawnPoint>();
        var bossEnd = In(room, door, "Boss End Point", 7.5f);
        var playerEnd = In(room, door, "Player End Point", 5f);
        playerEnd.rotation = Quaternion.LookRotation(door.forward);
        room.ExtraObjects = new List<UnityEngine.Object> { bossEnd, playerEnd };
        var reward = In(room, door, "Boss Reward", 6.2f, 1.5f).gameObject.AddComponent<RandomExtraItem>();
        (reward.HandgunAmmo, reward.ShotgunAmmo, reward.Medkit, reward.Bandage) = (ItemAssets.PistolAmmo, ItemAssets.Shells, ItemAssets.Medkit, ItemAssets.Bandage);
        room.ExtraEvents = new List<UnityEvent> { Kit.Event(reward.SpawnExtraItem) };
        room.ExtraEvents[0].AddListener(() => door.GetComponent<DoorEntity>().Unlock());
        Trigger(room, 12f, 12f, () =>
        {
            room.EnemyManagement.CreateBoss(EnemyAssets.ArmorBoss);
            room.ToggleBossName("Boss_ArmorName");
            door.GetComponent<DoorEntity>().Lock();
        });
    }
}
