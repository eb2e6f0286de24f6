// Content: the mansion's lock, puzzle and trap rooms, and the player's lockpicking and snap gun pieces.
using UnityEngine;

public static class PuzzleRooms
{
    [RuntimeInitializeOnLoadMethod(RuntimeInitializeLoadType.BeforeSceneLoad)]
    static void Register()
    {
        PlayerPrefab.Extras.Add(Player);
        MansionRooms.Extra.Add(Build);
    }

    /// <summary>The player's lockpicking minigame, snap gun cinematic and their feedback images.</summary>
    static void Player(PlayerBehaviour p)
    {
        if (p.lockpicking != null) Object.DestroyImmediate(p.lockpicking.gameObject);
        if (p.SnapGunCinematic != null) Object.DestroyImmediate(p.SnapGunCinematic.gameObject);
        p.lockpicking = PuzzlePrefabs.Lockpicking(null);
        p.SnapGunCinematic = PuzzlePrefabs.SnapGun(p.transform);
        p.SnapGunAlreadyUsedKey = "Interaction_SnapGunAlreadyUsed";
        var hud = p.GameplayHUD.transform;
        p.FailureCrossImg = Img("Wrong Pin", hud);
        p.SnapGunSuccessImg = Img("Lock Opened", hud);
        p.SnapGunFailureImg = Img("Snap Gun Failed", hud);
    }

    static UnityEngine.UI.Image Img(string sprite, Transform hud)
    {
        var i = RunKit.Img(sprite, hud);
        i.sprite = Sprites.Blank(sprite);
        return i;
    }

    /// <summary>A room-local point on the line in from a door: `ahead` metres in from the door, `side` metres to its right.</summary>
    static Vector3 In(RoomController room, Side door, float ahead, float side = 0f)
    {
        var d = Mansion.DoorOf(room, door).transform;
        return room.Root.transform.InverseTransformPoint(d.position + d.forward * ahead + d.right * side);
    }

    /// <summary>The yaw that turns an object's front (+z) toward the given door.</summary>
    static float Facing(RoomController room, Side door) => Mansion.DoorOf(room, door).transform.eulerAngles.y + 180f;

    static void Build(Mansion m)
    {
        // Locks: the storage room off the hall, with lockpicks, the snap gun, a locked cabinet and a lockpick door.
        var storage = m.Room("Storage Room", 6f, 6f, 0);
        m.Join(m.Hall, Side.West, storage, Side.East);
        var closet = m.Room("Closet", 4f, 4f, 0);
        m.Join(storage, Side.West, closet, Side.East);
        var lockDoor = Mansion.DoorOf(storage, Side.West);
        lockDoor.Locked = lockDoor.NeedLockpick = true;
        ItemAssets.Place(ItemAssets.Lockpick, storage.Root.transform, In(storage, Side.East, 1.8f, -0.3f) + Vector3.up * 0.8f);
        ItemAssets.Place(ItemAssets.Lockpick, storage.Root.transform, In(storage, Side.East, 1.8f, 0.3f) + Vector3.up * 0.8f);
        ItemAssets.Place(ItemAssets.SnapGun, storage.Root.transform, In(storage, Side.East, 1.9f) + Vector3.up * 0.8f);
        var cabinet = PuzzlePrefabs.Interactable("Cabinet", storage.Root.transform, In(storage, Side.East, 3.2f), Facing(storage, Side.East), true, "Puzzle_CabinetOpen");
        cabinet.NeedLockpick = true;
        Kit.Set(cabinet, "LockPoint", PuzzlePrefabs.At("Lock Point", cabinet.transform, new Vector3(0f, 0.8f, 0.3f)).transform);
        cabinet.ExecuteEventsOneTime = true;
        var medkit = ItemAssets.Place(ItemAssets.Medkit, cabinet.transform, new Vector3(0f, 0.8f, 0.2f));
        medkit.gameObject.SetActive(false);
        cabinet.OnStopInspection.AddListener(() => medkit.gameObject.SetActive(true));
        PuzzleView.Add(cabinet.transform, () => cabinet.NeedLockpick ? "a cabinet with a lock" : "a cabinet, unlocked", 2f);

        // The card stand: the cards (photographed: the clue) and the wheel stand, whose compartment holds the sheet music.
        var cards = m.Room("Card Room", 8f, 8f, 0);
        m.Join(m.Hall, Side.South, cards, Side.North);
        var sheet = ItemAssets.Place(PuzzleItems.SheetMusic, null, Vector3.zero).gameObject;
        var stand = PuzzlePrefabs.CardsStand(cards.Root.transform, In(cards, Side.North, 2f), In(cards, Side.North, 3.6f), PuzzleItems.CardsPhoto, sheet);
        stand.transform.localEulerAngles = new Vector3(0f, Facing(cards, Side.North), 0f);
        stand.GetComponent<PuzzleStand>().OnSolve.AddListener(MasterManager.Scene.SetPuzzleProgress);
    }
}
