// Content: the missing ones' data assets and survivor prefabs (with their animator data), and the fear items (matches, the jarred heart).
using System.Collections.Generic;
using MireZo;
using RootMotion.FinalIK;
using UnityEngine;

public static class FearAssets
{
    // Room tags that keep a survivor room to one kind (RoomData.Tags): the wounded one leaning on a wall, the one who hands an item.
    public const int LeaningRoomTag = 301, RewardRoomTag = 302;

    static MissingOneData marta, martaRescued, tomas;
    static ConsumableObject matches;
    static ConsumableObject heartJar;

    public static MissingOneData Marta => marta ??= Data("Marta", Leaning("Marta"), RewardRoomTag, MartaRescued, EnemyAssets.EnemyArea);
    public static MissingOneData MartaRescued => martaRescued ??= Data("Marta Rescued", Reward("Marta Rescued"), -1, null);
    public static MissingOneData Tomas => tomas ??= Data("Tomas", Reward("Tomas"), LeaningRoomTag, null, -100);

    /// <summary>The ObjectDatabase's missing ones (one line in Assets); the rescued form is never placed on its own.</summary>
    public static MissingOneData[] MissingOnes => new[] { Marta, MartaRescued, Tomas };

    /// <summary>IDs of survivors only ever found hanged or dead (HangingMissingOne/DeathMissingOne models).</summary>
    public static readonly string[] LostOnes = { "Elena", "Ines", "Pablo" };

    /// <summary>Burns a heart lying near the player (its fear goes with it).</summary>
    public static ConsumableObject Matches => matches ??= MakeMatches();

    /// <summary>A heart kept in a jar: burnt at a fireplace (BurnHeartsInteraction) it calms the fear.</summary>
    public static ConsumableObject HeartJar => heartJar ??= MakeHeartJar();

    /// <summary>Adds the missing ones and the fear items to the ObjectDatabase (one line in Assets).</summary>
    public static void AddTo(ObjectDatabase db)
    {
        db.MissingOnes = MissingOnes;
        db.Items = new List<ItemObject>(db.Items ?? new ItemObject[0]) { Matches, HeartJar }.ToArray();
        db.Consumables = new List<ConsumableObject>(db.Consumables ?? new ConsumableObject[0]) { Matches, HeartJar }.ToArray();
    }

    static ConsumableObject MakeMatches()
    {
        var m = RunItems.Item<ConsumableObject>("Matches", ItemObject.Categories.Other);
        (m.ConsumableType, m.MaxQuantity, m.AnimationName, m.SpecialTags) = (ConsumableObject.ConsumableTypes.Match, 1, "UseMatch", new[] { "Match" });
        return m;
    }

    static ConsumableObject MakeHeartJar()
    {
        var h = RunItems.Item<ConsumableObject>("Heart Jar", ItemObject.Categories.NonSpawneable);
        (h.MaxQuantity, h.CanBeUsed) = (5, false);
        return h;
    }

    // A survivor placed in the given area (-100: any; none: never placed on its own), but never in a room tagged for the other kind.
    static MissingOneData Data(string id, MissingOneBehaviour prefab, int otherKindTag, MissingOneData rescued, params int[] areas)
    {
        var d = Kit.Asset<MissingOneData>(id);
        d.ID = id;
        d.Prefab = prefab;
        d.RescuedData = rescued;
        d.ValidAreas = new List<int>(areas);
        var exclude = new RoomData.TagFilter(true);
        exclude.TagAlternatives.Clear();
        exclude.TagAlternatives.Add(otherKindTag);
        d.TagFilters = new List<RoomData.TagFilter> { exclude };
        return d;
    }

    static AnimationEvent E(float t, string f, int i = 0) => new AnimationEvent { time = t, functionName = f, intParameter = i };

    static Animator Anim(GameObject go, string name, params string[] loops)
    {
        var a = go.AddComponent<Animator>();
        var c = new RuntimeAnimatorController { name = name + " Animator" };
        foreach (var l in loops) c.AddState(l, 2f, true, 0);
        c.states[0].isDefault = true;
        a.runtimeAnimatorController = c;
        return a;
    }

    /// <summary>The body every survivor shares: the model, the look-at rig and its forward, at the spawn point's feet.</summary>
    static MissingOneBehaviour Body(GameObject root)
    {
        var b = root.AddComponent<MissingOneBehaviour>();
        b.ForwardTransform = Kit.Go("Forward", root.transform).transform;
        b.ForwardTransform.localPosition = new Vector3(0f, 1.2f, 0f);
        var model = Kit.Go("Model", root.transform);
        model.AddComponent<SkinnedMeshRenderer>();
        b.LookAtIK = model.AddComponent<LookAtIK>();
        return b;
    }

    static Transform Shot(Transform survivor, string name)
    {
        var t = Kit.Go(name, survivor).transform;
        t.localPosition = new Vector3(0.6f, 1.5f, 1.8f);
        t.rotation = Quaternion.LookRotation(survivor.TransformPoint(new Vector3(0f, 0.9f, 0f)) - t.position);
        return t;
    }

    /// <summary>
    /// The wounded survivor: cornered against the wall until the room is cleared (its cry opens the intro shot), then
    /// helped up with the stand-up interaction, which swaps it for its rescued form. It can be talked to meanwhile.
    /// </summary>
    static MissingOneBehaviour Leaning(string id) => EngineLoop.BuildPrefab(() =>
    {
        var root = Kit.Go("Survivor " + id);
        var b = Body(root);
        var l = root.AddComponent<LeaningMissingOne>();
        l.Behaviour = b;
        l.Anim = Anim(root, id, "Leaning On Wall - Wounded Cover", "Leaning On Wall - Wounded", "Leaning On Wall - Death", "Idle Wounded");
        l.Blood = Kit.Go("Blood", root.transform, false);
        l.Blood.AddComponent<MeshRenderer>();
        l.Scream = PlayerPrefab.Sound(id + " Scream");
        l.IntroDialogKey = "MissingOne_" + id + "Intro";
        l.Intro = PuzzlePrefabs.Cine("Intro Cinematic", root.transform, 3f, Shot(root.transform, "Intro Shot"));
        l.Intro.CinematicBars = true;

        var talk = PuzzlePrefabs.Interactable("Talk", root.transform, new Vector3(0f, 0f, 0.4f), 0f, true, "MissingOne_" + id + "Talk1", "MissingOne_" + id + "Talk2");
        talk.IndicatorYOffset = 1.2f;
        talk.OnInteract.AddListener(l.SetLastDialog);
        l.FinalInteraction = talk;
        var up = PuzzlePrefabs.Interactable("Help Up", root.transform, new Vector3(0f, 0f, 0.7f), 0f, false);
        up.IndicatorYOffset = 0.6f;
        up.MinInteractableDistance = 1.5f;
        up.Active = false;
        up.OnInteract.AddListener(l.OnLeaningInteraction);
        l.StandUpInteraction = up;
        Kit.NormalizeAll(root);
        return b;
    });

    /// <summary>
    /// The survivor who hands an item: after a second it speaks to the player (thanks, then the offer), and when the
    /// talk ends it gives ammo for this run's guns or something to heal; later talks only say the last line.
    /// </summary>
    static MissingOneBehaviour Reward(string id) => EngineLoop.BuildPrefab(() =>
    {
        var root = Kit.Go("Survivor " + id);
        var b = Body(root);
        var r = root.AddComponent<RewardMissingOne>();
        r.Behaviour = b;
        r.Anim = Anim(root, id, "Idle Wounded");
        r.SFXController = root.AddComponent<MLPASAnimatorSFXController>();
        r.SFXController.TargetAnimator = r.Anim;
        var talk = PuzzlePrefabs.Interactable("Talk", root.transform, new Vector3(0f, 0f, 0.4f), 0f, true);
        talk.ShowDialog = true;
        talk.IndicatorYOffset = 1.2f;
        r.Interaction = talk;
        (r.HandgunAmmo, r.ShotgunAmmo, r.Medkit, r.Pills, r.Bandage) = (RunItems.HandgunAmmo, ItemAssets.Shells, ItemAssets.Medkit, ItemAssets.Pills, RunItems.Bandage);
        r.Cinematic = PuzzlePrefabs.Cine("Thanks Cinematic", root.transform, 2f, Shot(root.transform, "Thanks Shot"));
        (r.DialogRescuedKey, r.DialogBeforeGivingItemKey, r.DialogAfterGivingItemKey) = ("MissingOne_Rescued", "MissingOne_BeforeItem", "MissingOne_AfterItem");
        Kit.NormalizeAll(root);
        return b;
    });
}
