// Content: build indices 5-9 "Mansion", "Mansion B/C/D/E" - the layout scenes: SceneController, the player and the mansion's rooms.
using MireZo;
using UnityEngine;

public static class MansionScene
{
    /// <summary>Script execution order of the layout scene: the scene controller registers and sets up the player first.</summary>
    public static void ExecutionOrder()
    {
        EngineLoop.SetExecutionOrder(typeof(SceneController), -400);
        EngineLoop.SetExecutionOrder(typeof(MansionGenerator), -390);
    }

    /// <summary>The layout scenes (build indices 5 to 9), one mansion joined five ways.</summary>
    public static readonly string[] Layouts = { "Mansion", "Mansion B", "Mansion C", "Mansion D", "Mansion E" };

    public static void Build() => Build(0);

    public static void Build(int layout)
    {
        ExecutionOrder();
        var go = Kit.Go("Scene Controller");
        var scene = go.AddComponent<SceneController>();
        go.AddComponent<GlobalCulling>();
        go.AddComponent<GameTimer>();
        var generator = Kit.Go("Mansion Generator", go.transform).AddComponent<MansionGenerator>();

        var mansion = new Mansion(generator);
        MansionRooms.Build(mansion, layout);
        scene.InitRoom = mansion.Hall;
        scene.Rooms = mansion.Rooms;
        scene.GeneralAmbient = Kit.Add<MultiAudioSource>("General Ambient", go.transform);
        scene.DoorLockedIcon = Sprites.Blank("Door Locked Icon");
        scene.LockpickLockIcon = Sprites.Blank("Lockpick Lock Icon");
        scene.SnapGunIcon = Sprites.Blank("Snap Gun Icon");
        scene.UseDoorIcon = Sprites.Blank("Use Door Icon");
        scene.PickupIcon = Sprites.Blank("Pickup Icon");
        scene.GeneratorScene = new SceneReference { ScenePath = "Generator" };
        scene.CharacterSelectScene = new SceneReference { ScenePath = "CharacterSelect" };
        scene.UIElements = new GameObject[0];
        scene.VinesPrefab = EngineLoop.BuildPrefab(() =>
        {
            var v = Kit.Go("Vines").AddComponent<VinesFearEvent>();
            v.SingleVines = Kit.Go("Single Vines", v.transform).transform;
            v.DoubleVines = Kit.Go("Double Vines", v.transform).transform;
            RunKit.Fill(v);
            return v.gameObject;
        });

        Kit.Normalize(scene);
        var start = mansion.Hall.Root.transform.Find("Player Start");
        var player = PlayerPrefab.Build(start.position, start.rotation);
        // Skipping the Lazarus intro ends its dialog and goes on to the hall intro.
        scene.OnIntroSkip.AddListener(player.LazarusIntroGO.GetComponent<LazarusIntro>().EndDialogue);
        scene.OnIntroSkip.AddListener(player.HallIntro);
        RunKit.Fill(scene, 2, "InitRoom", "Player", "CurrentRoom", "CurrentDoor", "PreviousRoom", "PreviousDoor", "CurrentMainEnemy",
            "LastDoorOpened", "alphaRandomLayouts", "EnemyHeartGO", "EnemyHeartFearGO", "InfiniteWeaponPickup", "LastFearEvent");
        Kit.NormalizeAll(go);
        foreach (var r in mansion.Rooms) Kit.NormalizeAll(r.gameObject);
    }
}
