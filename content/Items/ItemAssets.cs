// Content: the item, weapon, consumable and file assets, their pickup and inspect-model prefabs, the combinations and the spawn lists.
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using Cat = ItemObject.Categories;

/// <summary>
/// Static registry of the run's item assets: Make fills the public fields once the engine runs it,
/// and the `all` list backs the Items, Consumables and Weapons views.
/// </summary>
public static class ItemAssets
{
    public static WeaponObject Pistol, Shotgun, Knife, FlareGun;
    public static ConsumableObject PistolAmmo, Bandage, Shells, Medkit, Pills, DuctTape, Lockpick, SnapGun, Flares;
    public static ItemObject Gunpowder, Coins, Expansion, MusicBox, BrassKey, TreeKey;
    public static FileObject Diary, SafeNote;
    public static ItemCombinations Combinations;
    public static SafeboxFile SafeNotePage;
    /// <summary>
    /// Every item made through Item, plus the six run items added by hand in Make, in creation
    /// order; the file assets are never added here.
    /// </summary>
    static readonly List<ItemObject> all = new List<ItemObject>();

    /// <summary>
    /// Make is handed to EngineLoop.BuildPrefab instead of running here, so every public field
    /// stays null until that call runs it.
    /// </summary>
    static ItemAssets() => EngineLoop.BuildPrefab(Make);

    // The run's first items (knife, pipe, bat, handgun and its ammo, bandage) come from RunItems; the rest are made here alike.
    static bool Make()
    {
        (Pistol, Knife, PistolAmmo, Bandage) = (RunItems.Handgun, RunItems.Knife, RunItems.HandgunAmmo, RunItems.Bandage);
        // The animation name must match a state that AddUseStates builds; "UseBandage" is one of
        // its four.
        Bandage.ConsumableType = ConsumableObject.ConsumableTypes.Health;
        Bandage.AnimationName = "UseBandage";
        // These six come ready-made from RunItems and skip Item, so they are listed here by hand
        // to appear in Items, Consumables and Weapons.
        all.AddRange(new ItemObject[] { RunItems.Knife, RunItems.Pipe, RunItems.Bat, RunItems.Handgun, RunItems.HandgunAmmo, RunItems.Bandage });
        Shotgun = Item<WeaponObject>("Shotgun", Cat.RangeWeapon);
        (Shotgun.WeaponType, Shotgun.Tier, Shotgun.MagazineSize, Shotgun.Damage, Shotgun.AttackSpeed) = (WeaponObject.RangedWeaponTypes.Shotgun, WeaponObject.Tiers.A, 4, 40, 1);
        // The chained assignment gives all four indices the value 4.
        Shotgun.ModelIndex = Shotgun.NormalAnimationIndex = Shotgun.AimingAnimationIndex = Shotgun.HurtAnimationIndex = 4;
        Shells = Item<ConsumableObject>("Shells", Cat.Ammo);
        (Shells.Ammo, Shells.AmmoType, Shells.MaxQuantity, Shells.CanBeUsed, Shells.ExtraSpawnMethod) = (true, WeaponObject.RangedWeaponTypes.Shotgun, 12, false, "shotgun");
        // Use also sets MaxQuantity to 1, so any later change to a limit has to come after this
        // call.
        Medkit = Use("Medkit", ConsumableObject.ConsumableTypes.Health, 60, "UseMedkit", Cat.Status);
        Pills = Use("Pills", ConsumableObject.ConsumableTypes.Fear, 40, "UsePills", Cat.Status);
        Pills.ExtraSpawnMethod = "pills";
        DuctTape = Use("Duct Tape", ConsumableObject.ConsumableTypes.DuctTape, 100, "UseDuctTape", Cat.Other);
        Lockpick = Use("Lockpick", ConsumableObject.ConsumableTypes.Lockpick, 0, "", Cat.Other);
        (Lockpick.ExtraSpawnMethod, Lockpick.MaxQuantity) = ("lockpick", 3);
        SnapGun = Use("Snap Gun", ConsumableObject.ConsumableTypes.Other, 0, "", Cat.NonSpawneable);
        // Besides the tags, the category keeps the Snap Gun out of spawns, and discarding it is
        // turned off on the next line.
        SnapGun.SpecialTags = new[] { "Snap Gun", "Ignore Quickslot" };
        SnapGun.CanBeDiscarted = false;

        Gunpowder = Item<ItemObject>("Gunpowder", Cat.Other);
        (Gunpowder.CanBeCombined, Gunpowder.CanBeUsed) = (true, false);
        Coins = Item<ItemObject>("Coins", Cat.NonSpawneable);
        Coins.SpecialTags = new[] { "Coin" };
        Expansion = Item<ItemObject>("Pouch", Cat.NonSpawneable);
        Expansion.SpecialTags = new[] { "Inventory Expansion" };
        MusicBox = Item<ItemObject>("Music Box", Cat.NonSpawneable);
        // Container builds the inspect model that opens; the brass key is placed inside the music
        // box elsewhere.
        MusicBox.InspectModel = Container("Music Box");
        MusicBox.CanBeUsed = false;
        BrassKey = Key("Brass Key");
        TreeKey = Key("Tree Key");

        Combinations = Kit.Asset<ItemCombinations>("Item Combinations");
        // The single recipe pairs Gunpowder with itself, and its result is RunItems.HandgunAmmo,
        // assigned to PistolAmmo at the start of Make.
        Combinations.Combinations = new[]
        {
            new ItemCombinations.Combination { InspectorName = "Gunpowder x2 = Handgun ammo", ItemA = Gunpowder, ItemB = Gunpowder, ResultingItem = PistolAmmo },
        };

        Diary = File("Diary", Page("File_Diary_P1"), Page("File_Diary_P2"), Page("File_Diary_P3"));
        // The interactive page is built first, so the note's first page can show it through
        // UsePrefab instead of its texture.
        SafeNotePage = SafePage();
        var safe = Page("File_SafeNote_P1");
        safe.UsePrefab = true;
        safe.Prefab = SafeNotePage;
        SafeNote = File("SafeNote", safe, Page("File_SafeNote_P2"));

        // The flare gun: one flare a load; a flare that strikes sticks to the enemy and burns it (AttachedFlare).
        FlareGun = Item<WeaponObject>("Flare Gun", Cat.RangeWeapon);
        (FlareGun.WeaponType, FlareGun.Tier, FlareGun.MagazineSize, FlareGun.Damage, FlareGun.AttackSpeed) = (WeaponObject.RangedWeaponTypes.Flare, WeaponObject.Tiers.B, 1, 15, 1);
        // The flare gun takes 5 for all four indices, just as the shotgun takes 4 for each of its
        // own.
        FlareGun.ModelIndex = FlareGun.NormalAnimationIndex = FlareGun.AimingAnimationIndex = FlareGun.HurtAnimationIndex = 5;
        Flares = Item<ConsumableObject>("Flares", Cat.Ammo);
        (Flares.Ammo, Flares.AmmoType, Flares.MaxQuantity, Flares.CanBeUsed) = (true, WeaponObject.RangedWeaponTypes.Flare, 6, false);
        return true;
    }

    /// <summary>
    /// Items, Consumables and Weapons each build a new array on every read, so callers may change
    /// the arrays they get.
    /// </summary>
    public static ItemObject[] Items => all.ToArray();
    /// <summary>
    /// Filtering uses each item's runtime type, so the run items added by hand are sorted in the
    /// same way.
    /// </summary>
    public static ConsumableObject[] Consumables => all.FindAll(i => i is ConsumableObject).ConvertAll(i => (ConsumableObject)i).ToArray();
    public static WeaponObject[] Weapons => all.FindAll(i => i is WeaponObject).ConvertAll(i => (WeaponObject)i).ToArray();
    /// <summary>
    /// Files are listed directly because File creates them through Kit.Asset and not through Item.
    /// </summary>
    public static FileObject[] Files => new[] { Diary, SafeNote };

    /// <summary>The run's spawn lists: RunItems' and these (each of these at most once a run).</summary>
    public static ItemSpawnDatabase Spawns(ItemSpawnDatabase db)
    {
        // RunItems fills db first; the lines below copy whatever arrays it left and append to
        // them.
        RunItems.SetupSpawns(db);
        // Each call appends again, so calling twice on the same db lists these six items twice.
        db.Items = new List<ItemObject>(db.Items) { Medkit, Pills, DuctTape, Lockpick, Gunpowder, Shells }.ToArray();
        db.Weapons = new List<WeaponObject>(db.Weapons) { Shotgun }.ToArray();
        return db;
    }

    /// <summary>The player's consumable animations (layer 6): the effect event, then the end of use.</summary>
    public static void AddUseStates(RuntimeAnimatorController c, int layer = 6)
    {
        // The int is the effect sent to ConsumableEffectEvent: 1 for bandage and medkit, 2 for
        // pills, 3 for duct tape. Both events fire within the 1.2 s state, at 0.7 s and 1.1 s.
        foreach (var (state, effect) in new[] { ("UseBandage", 1), ("UseMedkit", 1), ("UsePills", 2), ("UseDuctTape", 3) })
            c.AddState(state, 1.2f, false, layer,
                new AnimationEvent { time = 0.7f, functionName = "ConsumableEffectEvent", intParameter = effect },
                new AnimationEvent { time = 1.1f, functionName = "ToggleConsumable", intParameter = 0 });
    }

    /// <summary>A pickup of the item placed in a scene (or under a parent); contents for a container.</summary>
    public static PickableObject Place(ItemObject item, Transform parent, Vector3 localPos, int quantity = -1, PickableObject contains = null)
    {
        // With a null parent the pickup lands at the scene root, and Room below stays null.
        var p = Object.Instantiate((PickableObject)item.Prefab, parent);
        p.name = item.name + " Pickup";
        p.transform.localPosition = localPos;
        // The default of -1 is stored unchanged; callers give a count only for stacks such as
        // coins or shells.
        p.Quantity = quantity;
        // The room is found by searching up from the parent, so a pickup placed under a room's
        // child object still gets that room.
        p.Room = parent != null ? parent.GetComponentInParent<RoomController>() : null;
        if (contains != null)
        {
            // The false argument keeps the contents' local position, so they sit at the same
            // offset inside the container.
            contains.transform.SetParent(p.transform, false);
            p.ItemContained = contains;
        }
        return p;
    }

    static T Item<T>(string name, Cat cat) where T : ItemObject
    {
        // Every item built by Make goes through this method, which is what puts it in `all`.
        var i = RunItems.Item<T>(name, cat);
        all.Add(i);
        return i;
    }

    static ConsumableObject Use(string name, ConsumableObject.ConsumableTypes type, int value, string anim, Cat cat)
    {
        var c = Item<ConsumableObject>(name, cat);
        (c.ConsumableType, c.Value, c.MaxQuantity, c.AnimationName) = (type, value, 1, anim);
        return c;
    }

    static ItemObject Key(string name)
    {
        var k = Item<ItemObject>(name, Cat.KeyItems);
        // Keys are made both important and special.
        k.ImportantItem = k.SpecialItem = true;
        return k;
    }

    /// <summary>An inspect model that opens: its lid faces the inspecting camera (-z) when the model stands unrotated before it.</summary>
    static InventoryModelInspect Container(string name)
    {
        var m = Kit.Add<InventoryModelInspect>(name + " Inspect Model");
        m.Model = Kit.Go("Model", m.transform);
        m.Renderers = new Renderer[] { m.Model.AddComponent<MeshRenderer>() };
        m.IsAContainer = true;
        m.containerAnimator = m.Model.AddComponent<Animator>();
        var c = (RuntimeAnimatorController)Kit.Blank(typeof(RuntimeAnimatorController), name + " Animator", null);
        // Closed is the default and loops; Open lasts 0.6 s, which matches
        // containerOpenAnimationTime below.
        c.AddState("Closed", 1f, true).isDefault = true;
        c.AddState("Open", 0.6f);
        m.containerAnimator.runtimeAnimatorController = c;
        (m.containerOpenAnimationName, m.containerOpenAnimationTime, m.OpenLocalizationKey) = ("Open", 0.6f, "Item_" + name.Replace(" ", "") + "Open");
        m.interactionTransform = Kit.Go("Lid", m.Model.transform).transform;
        // The lid sits 0.1 up and 0.1 toward -z, and the 180° turn points its forward along -z.
        m.interactionTransform.localPosition = new Vector3(0, 0.1f, -0.1f);
        m.interactionTransform.localRotation = Quaternion.Euler(0, 180, 0);
        // The sound asset's name comes from the item name plus " Open", for example "Music Box
        // Open".
        m.containerOpenSnd = Kit.Asset<MireZo.AudioObject>(name + " Open");
        Kit.Normalize(m);
        return m;
    }

    /// <summary>
    /// Each page gets a new 4×4 texture named after its key and an empty RuntimeTextureID.
    /// </summary>
    static FileObject.FilePage Page(string key) => new FileObject.FilePage { Key = key, Texture = new Texture2D(4, 4) { name = key }, RuntimeTextureID = "" };

    static FileObject File(string id, params FileObject.FilePage[] pages)
    {
        var f = Kit.Asset<FileObject>(id);
        f.NameKey = "File_" + id;
        f.Pages = pages;
        f.ValidAreas.Add(-100);
        return f;
    }

    /// <summary>The safe's clue page: four moves, each a turn direction and a number of steps, drawn from this run's code.</summary>
    static SafeboxFile SafePage()
    {
        var root = Kit.Ui("SafeNote Page", null);
        var f = root.AddComponent<SafeboxFile>();
        var renderers = new List<CanvasRenderer>();
        SafeboxFile.MovementImage Move(int n)
        {
            var m = Kit.Ui("Move" + n, root.transform);
            // Rows step down 60 units: moves 1–4 sit at y = 40, -20, -80 and -140.
            m.transform.localPosition = new Vector3(0, 100 - 60 * n, 0);
            var mi = new SafeboxFile.MovementImage { Direction = Kit.Ui("Direction", m.transform).AddComponent<Image>(), Steps = Kit.Ui("Steps", m.transform).AddComponent<Image>() };
            // Each move adds two renderers, so CanvasRenderers ends up with eight.
            renderers.Add(mi.Direction.canvasRenderer);
            renderers.Add(mi.Steps.canvasRenderer);
            return mi;
        }
        f.FirstMovementImgs = Move(1);
        f.SecondMovementImgs = Move(2);
        f.ThirdMovementImgs = Move(3);
        f.FourthMovementImgs = Move(4);
        f.NumberSprites = new Sprite[11];
        // Sprite i is named "Steps i+1", so index 0 is "Steps 1" and index 10 is "Steps 11".
        for (int i = 0; i < 11; i++) f.NumberSprites[i] = Sprites.Blank("Steps " + (i + 1));
        // Index 0 is the left turn and index 1 the right turn.
        f.DirectionSprites = new[] { Sprites.Blank("Turn Left"), Sprites.Blank("Turn Right") };
        f.CanvasRenderers = renderers.ToArray();
        return f;
    }
}
