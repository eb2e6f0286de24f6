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
        // The pin cross and the open/failed flashes belong to the lock's screen, which shows during the (HUD-less) cutscenes.
        var screen = p.lockpicking.PuzzleTexture.canvas.transform;
        p.FailureCrossImg = Img("Wrong Pin", screen);
        p.SnapGunSuccessImg = Img("Lock Opened", screen);
        p.SnapGunFailureImg = Img("Snap Gun Failed", screen);
    }

    static UnityEngine.UI.Image Img(string sprite, Transform screen)
    {
        var i = RunKit.Img(sprite, screen);
        i.sprite = Sprites.Blank(sprite);
        return i;
    }

    /// <summary>A puzzle solved in the room counts toward the run's puzzle progress.</summary>
    static void Progress(RoomController room)
    {
        room.OnPuzzleSolve ??= new UnityEngine.Events.UnityEvent();
        room.OnPuzzleSolve.AddListener(() => MasterManager.Scene.SetPuzzleProgress());
    }

    /// <summary>
    /// A puzzle piece the generator places (DemoItem) on a spawn point of its own where it stands (none of the run's
    /// random items go there); the point's tracker counts it in its room's puzzle pieces left, which the map shows
    /// until the piece is read.
    /// </summary>
    public static void Tracked(Mansion m, Component piece)
    {
        var sp = Kit.Add<ItemSpawnPoint>(piece.name + " Spawn Point", piece.transform.parent);
        sp.transform.localPosition = piece.transform.localPosition;
        sp.transform.localRotation = piece.transform.localRotation;
        sp.CanSpawnItems = false;
        sp.OnPuzzleSpawned = Kit.Event(Kit.Add<PuzzleComponentTracker>("Tracker", sp.transform).AddTracker);
        var item = Kit.Add<DemoItem>(piece.name + " > " + piece.GetComponentInParent<RoomController>().name, m.Generator.transform);
        item.Item = piece.gameObject;
        item.Point = sp.gameObject;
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
        // Locks: the storage room off the hall, with two lockpicks, the snap gun, a locked cabinet and a lockpick door.
        var storage = m.Room("Storage Room", 6f, 6f, 0);
        m.Join(m.Hall, Side.West, storage, Side.East);
        var closet = m.Room("Closet", 4f, 4f, 0);
        m.Join(storage, Side.West, closet, Side.East);
        var lockDoor = Mansion.DoorOf(storage, Side.West);
        lockDoor.Locked = lockDoor.NeedLockpick = true;
        ItemAssets.Place(ItemAssets.Lockpick, storage.Root.transform, In(storage, Side.East, 1.8f, -0.3f) + Vector3.up * 0.8f, 2);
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
        var sheet = ItemAssets.Place(PuzzleItems.SheetMusic, cards.Root.transform, Vector3.zero).gameObject;
        var stand = PuzzlePrefabs.CardsStand(cards.Root.transform, In(cards, Side.North, 2f), In(cards, Side.North, 3.6f), Facing(cards, Side.North), PuzzleItems.CardsPhoto, sheet);
        Tracked(m, cards.Root.transform.Find("Cards"));
        Progress(cards);

        // The piano (played with the sheet music): the performance moves the armor from the door to the trap room.
        var music = m.Room("Music Room", 8f, 8f, 0);
        m.Join(cards, Side.South, music, Side.North);
        var trap = m.Room("Trap Room", 6f, 10f, 0);
        m.Join(storage, Side.North, trap, Side.South);
        m.Join(music, Side.East, trap, Side.West);
        var secretDoor = Mansion.DoorOf(music, Side.East);
        // Hidden behind the armor: a puzzle-locked door is no interactable until Unlock (the generator's join unlocks plain locks).
        Kit.Set(secretDoor, "lockedByPuzzle", true);
        var armor = PuzzlePrefabs.ArmorPath(music.Root.transform, In(music, Side.East, 0.5f), Facing(music, Side.East), new Vector3(1.2f, 0f, 0f));
        var pianoPuzzle = music.Root.gameObject.AddComponent<PropPuzzle>();
        var piano = PuzzlePrefabs.Piano(music.Root.transform, In(music, Side.North, 2f), Facing(music, Side.North), PuzzleItems.SheetMusic,
            armor.UnlockPath, () => secretDoor.Unlock(true), pianoPuzzle.LaunchOnPuzzleSolveEvent);
        var look = piano.UnlockDoorCameraPosition;
        look.position = armor.transform.position + armor.transform.forward * 3f + Vector3.up * 1.6f;
        look.rotation = Quaternion.LookRotation(armor.transform.position + Vector3.up - look.position);
        Progress(music);

        // Traps: spikes on a timer across the way in from the storage room, a pendulum beyond them.
        var spikes = PuzzlePrefabs.Spikes(trap.Root.transform, In(trap, Side.South, 3f));
        PuzzlePrefabs.Pendulum(trap.Root.transform, In(trap, Side.South, 6.5f), 0f);
        PuzzlePrefabs.TrapSequence(trap.Root.transform, 1f, new TrapEntity[] { spikes }, new TrapEntity[] { spikes });
        trap.TrapRoom = true;

        // The safe, in the study off the card room, and its clue: the safe note.
        var study = m.Room("Study", 8f, 8f, 0);
        m.Join(cards, Side.East, study, Side.West);
        var pills = ItemAssets.Place(ItemAssets.Pills, study.Root.transform, Vector3.zero).gameObject;
        PuzzlePrefabs.Safe(study.Root.transform, In(study, Side.West, 3.4f), Facing(study, Side.West), ItemAssets.SafeNote, pills);
        var note = PuzzlePrefabs.Interactable("Safe Note", study.Root.transform, In(study, Side.West, 1.9f), Facing(study, Side.West), false);
        note.AddToFiles = true;
        note.FileData = ItemAssets.SafeNote;
        Tracked(m, note);
        Progress(study);

        // The gallery: twelve numbered paintings round the room like a clock face, the clock that tells which two by the door.
        var gallery = m.Room("Gallery", 10f, 10f, 0);
        m.Join(cards, Side.West, gallery, Side.North);
        var vault = PuzzlePrefabs.At("Vault", gallery.Root.transform, new Vector3(0f, 0f, -4.5f));
        var coins = ItemAssets.Place(ItemAssets.Coins, vault.transform, new Vector3(0f, 0.8f, 0f), 50).gameObject;
        coins.SetActive(false);
        var g = PuzzlePrefabs.Gallery(gallery.Root.transform, Vector3.zero, PuzzleItems.ClockPhoto, () => coins.SetActive(true));
        var clock = g.transform.Find("Gallery Clock");
        clock.localPosition = In(gallery, Side.North, 2f);
        clock.localEulerAngles = new Vector3(0f, Facing(gallery, Side.North), 0f);
        Tracked(m, clock);
        PuzzlePrefabs.Statue(gallery.Root.transform, new Vector3(4f, 0f, 4f), 225f);
        Progress(gallery);

        PuzzlePrefabs.HallClock(m.Hall.Root.transform, new Vector3(4.5f, 0f, 4.5f), 225f, new Vector3Int(9, 30, 0));
    }
}
