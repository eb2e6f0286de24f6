// Content: the enemies' data assets (EnemyData with tiers and placement), the dropped hearts and the blood effect prefab.
using System.Collections.Generic;
using UnityEngine;

public static class EnemyAssets
{
    /// <summary>Rooms of this area roll random enemies; other areas only get the enemies their events create.</summary>
    public const int EnemyArea = 1;

    // Room tags (RoomData.Tags) that keep a room to one kind: every other kind excludes them.
    public const int GhoulRoomTag = 201, TwinsRoomTag = 202, CombusterRoomTag = 203, KardoRoomTag = 204, RemoverRoomTag = 205;
    static readonly int[] kindTags = { GhoulRoomTag, TwinsRoomTag, CombusterRoomTag, KardoRoomTag, RemoverRoomTag };

    static EnemyData ghoul, twins, combuster, kardo, remover, armorBoss;
    static GameObject heart, heartFear, blood;

    public static EnemyData Ghoul => ghoul ??= Data("Ghoul", EnemyPrefabs.Ghoul(), EnemyData.Tier.Low, GhoulRoomTag);
    public static EnemyData Twins => twins ??= Data("Twins", EnemyPrefabs.Twins(), EnemyData.Tier.Medium, TwinsRoomTag);
    public static EnemyData Combuster => combuster ??= Data("Combuster", EnemyPrefabs.Combuster(), EnemyData.Tier.Low, CombusterRoomTag);
    public static EnemyData Kardo => kardo ??= Data("Kardo", EnemyPrefabs.Kardo(), EnemyData.Tier.High, KardoRoomTag);
    public static EnemyData Remover => remover ??= Data("Remover", EnemyPrefabs.Remover(), EnemyData.Tier.Medium, RemoverRoomTag);
    public static EnemyData ArmorBoss => armorBoss ??= Data("Armor Boss", EnemyPrefabs.ArmorBoss(), EnemyData.Tier.High, -1);

    /// <summary>The enemies of the ObjectDatabase (the boss is skipped by the random rolls).</summary>
    public static EnemyData[] All => new[] { Ghoul, Twins, Combuster, Kardo, Remover, ArmorBoss };

    /// <summary>The tutorial enemy (PlayerBehaviour.FirstEnemy).</summary>
    public static EnemyData FirstEnemy => Ghoul;

    public static GameObject Heart => heart ??= MakeHeart("Enemy Heart", false);
    public static GameObject HeartFear => heartFear ??= MakeHeart("Enemy Heart Fear", true);
    public static GameObject Blood => blood ??= MakeBlood();

    static EnemyData Data(string name, GameObject prefab, EnemyData.Tier tier, int ownTag)
    {
        var d = Kit.Asset<EnemyData>(name);
        d.Prefab = prefab.GetComponent<EnemyBehaviour>();
        d.ThreatLevel = tier;
        d.ValidAreas = new List<int> { EnemyArea };
        var exclude = new RoomData.TagFilter(true);
        exclude.TagAlternatives.Clear();
        foreach (var t in kindTags) if (t != ownTag) exclude.TagAlternatives.Add(t);
        d.TagFilters = new List<RoomData.TagFilter> { exclude };
        return d;
    }

    // A heart dropped by a dead enemy: it beats, can be stomped (its interaction), and dissolves after a while.
    static GameObject MakeHeart(string name, bool fear) => EngineLoop.BuildPrefab(() =>
    {
        var root = Kit.Go(name);
        var h = root.AddComponent<HeartItem>();
        h.FearEnhanced = fear;
        h.HeartTrf = Kit.Go("Heart", root.transform).transform;
        h.Heart = h.HeartTrf.gameObject.AddComponent<MeshRenderer>();
        h.Anim = root.AddComponent<Animation>();
        h.Anim.playAutomatically = true;
        h.Anim.clip = new AnimationClip { name = "Heart Beat", length = 0.8f, wrapMode = WrapMode.Loop };
        h.BloodPart = Kit.Go("Blood Particles", root.transform).AddComponent<ParticleSystem>();
        h.FearPart = Kit.Go("Fear Particles", root.transform).AddComponent<ParticleSystem>();
        h.BloodDecal = Kit.Go("Blood Decal", root.transform, false);
        h.BloodDecal.AddComponent<MeshRenderer>();
        h.Shadow = Kit.Go("Shadow", root.transform).AddComponent<MeshRenderer>();
        h.Shadow.enabled = false;
        var ia = Kit.Go("Interaction", root.transform);
        ia.layer = 10;
        var col = ia.AddComponent<SphereCollider>();
        col.isTrigger = true; col.radius = 0.4f; col.center = new Vector3(0, 0.2f, 0);
        var io = ia.AddComponent<InteractableObject>();
        io.InspectObject = false;
        io.ShowDialog = false;
        io.LookAt = false;
        io.IndicatorYOffset = 0.3f;
        io.OnInteract = Kit.Event(h.OnInteract);
        io.OnInteract.AddListener(() => io.Active = false);
        io.InteractionIcon = Sprites.Blank("Stomp Icon");
        h.Interaction = io;
        Kit.Blanks(h);
        Kit.NormalizeAll(root);
        return root;
    });

    // The pooled hit effect: variations 0-2 are blood, 3 the sparks of armour.
    static GameObject MakeBlood() => EngineLoop.BuildPrefab(() =>
    {
        var root = Kit.Go("Blood Particle");
        var bp = root.AddComponent<BloodParticle>();
        var vars = new List<ParticleSystem>();
        foreach (var n in new[] { "Blood A", "Blood B", "Blood C", "Sparks" })
            vars.Add(Kit.Go(n, root.transform).AddComponent<ParticleSystem>());
        Kit.Set(bp, "childTrf", vars[0].transform);
        Kit.Set(bp, "parVariations", vars.ToArray());
        return root;
    });
}
