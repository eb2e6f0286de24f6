// Content: the first item assets of a run: the demo character's starting items and the run's spawnable items and weapons.
using UnityEngine;

/// <summary>
/// Builds the run's six item assets once, on first use: every public getter calls Make, which on
/// its first call creates all of them through Weapon and Item and caches them in the static fields,
/// so later calls return the same objects. StartingItems, SpawnWeapons and SpawnItems build a new
/// array from those getters on each read. SetupCharacter and SetupSpawns copy the arrays into the
/// character and spawn data. Item gives each asset its localization keys, icon, inspection-model
/// prefab and pickup prefab.
/// </summary>
public static class RunItems
{
    /// <summary>
    /// Stays true once Make has run, so the assets are built at most once while these statics live.
    /// </summary>
    static bool made;
    static WeaponObject knife, pipe, bat, handgun;
    static ConsumableObject bandage, handgunAmmo;

    public static WeaponObject Knife { get { Make(); return knife; } }
    public static WeaponObject Pipe { get { Make(); return pipe; } }
    public static WeaponObject Bat { get { Make(); return bat; } }
    public static WeaponObject Handgun { get { Make(); return handgun; } }
    public static ConsumableObject Bandage { get { Make(); return bandage; } }
    public static ConsumableObject HandgunAmmo { get { Make(); return handgunAmmo; } }

    /// <summary>What the demo character carries when a run starts.</summary>
    public static ItemObject[] StartingItems => new ItemObject[] { Knife, Bandage };

    /// <summary>Weapons the run's SceneController rolls from (needs two melee and one ranged at least).</summary>
    public static WeaponObject[] SpawnWeapons => new[] { Pipe, Bat, Handgun };

    /// <summary>Items the run places in the rooms' item spawn points.</summary>
    public static ItemObject[] SpawnItems => new ItemObject[] { Bandage, HandgunAmmo };

    /// <summary>The character's run data (one line in Assets.MakeCharacter).</summary>
    public static void SetupCharacter(CharacterData c)
    {
        // Reads StartingItems, whose getters run Make first, so the knife here is the same asset
        // as DefaultEquippedWeapon below.
        c.StartingItems = StartingItems;
        c.DefaultEquippedWeapon = Knife;
        c.InventorySize = 8;
        c.Model = PlayerPrefab.Model;
        c.IntroScene = new SceneReference { ScenePath = "Intro" };
    }

    /// <summary>The run's spawn data (one line in Assets).</summary>
    public static ItemSpawnDatabase SetupSpawns(ItemSpawnDatabase db)
    {
        db.Items = SpawnItems;
        db.Weapons = SpawnWeapons;
        return db;
    }

    static void Make()
    {
        if (made) return;
        made = true;
        // The last argument is the model index; Weapon also uses it for all three animation
        // indices, so knife, pipe, bat and handgun take 0 to 3.
        knife = Weapon("Knife", true, WeaponObject.Tiers.C, 0);
        knife.Durability = 15; knife.Damage = 20; knife.AttackSpeed = 1; knife.StaminaCost = 1;
        pipe = Weapon("Pipe", true, WeaponObject.Tiers.C, 1);
        pipe.Durability = 12; pipe.Damage = 30; pipe.AttackSpeed = 1; pipe.StaminaCost = 1;
        bat = Weapon("Bat", true, WeaponObject.Tiers.B, 2);
        bat.Durability = 10; bat.Damage = 35; bat.AttackSpeed = 1; bat.StaminaCost = 1; bat.TwoHands = true;
        handgun = Weapon("Handgun", false, WeaponObject.Tiers.B, 3);
        // Only the handgun gets a magazine and a ranged type; its ammo below is matched to it
        // through the same Pistol type.
        handgun.WeaponType = WeaponObject.RangedWeaponTypes.Pistol; handgun.MagazineSize = 10; handgun.Damage = 25; handgun.AttackSpeed = 1;
        handgun.Category = ItemObject.Categories.RangeWeapon;

        bandage = Item<ConsumableObject>("Bandage", ItemObject.Categories.Status);
        // Item gave every asset a spawn limit of (0, 1); this raises it to (1, 2) for bandages,
        // and likewise for ammo below.
        bandage.MaxQuantity = 1; bandage.Value = 25; bandage.SpawnLimit = new Vector2Int(1, 2); bandage.DropRate = ItemObject.DropRates.High;
        handgunAmmo = Item<ConsumableObject>("Handgun Ammo", ItemObject.Categories.Ammo);
        handgunAmmo.Ammo = true; handgunAmmo.AmmoType = WeaponObject.RangedWeaponTypes.Pistol; handgunAmmo.MaxQuantity = 30;
        handgunAmmo.CanBeUsed = false; handgunAmmo.ExtraSpawnMethod = "handgun"; handgunAmmo.SpawnLimit = new Vector2Int(1, 2);
        handgunAmmo.DropRate = ItemObject.DropRates.High;
    }

    static WeaponObject Weapon(string name, bool melee, WeaponObject.Tiers tier, int model)
    {
        // With melee false the category is RangeWeapon, otherwise MeleeWeapon.
        var w = Item<WeaponObject>(name, melee ? ItemObject.Categories.MeleeWeapon : ItemObject.Categories.RangeWeapon);
        w.MeleeWeapon = melee;
        w.Tier = tier;
        w.ModelIndex = model;
        // The chained assignment sets the normal, aiming and hurt animations to the model index;
        // for the bat, model 2 gives 2, 2 and 2.
        w.NormalAnimationIndex = w.AimingAnimationIndex = w.HurtAnimationIndex = model;
        w.ItemSize = ItemObject.Size.Small;
        return w;
    }

    /// <summary>An item asset with its localized keys, its inspection model and its pickup prefab.</summary>
    public static T Item<T>(string name, ItemObject.Categories category) where T : ItemObject
    {
        // Spaces are removed only for the keys; "Handgun Ammo" gives "Item_HandgunAmmo" and
        // "Item_HandgunAmmoDescription", while the icon keeps the spaced name.
        var key = name.Replace(" ", "");
        var i = Kit.Asset<T>(name);
        i.Category = category;
        i.ItemNameKey = "Item_" + key;
        i.ItemDescriptionKey = "Item_" + key + "Description";
        i.ItemIcon = Sprites.Blank(name + " Icon");
        i.SpawnLimit = new Vector2Int(0, 1);
        Kit.Normalize(i);
        i.InspectModel = EngineLoop.BuildPrefab(() =>
        {
            var m = Kit.Go(name + " Inspect Model").AddComponent<InventoryModelInspect>();
            m.Model = Kit.Go("Model", m.transform);
            m.Renderers = new Renderer[] { m.Model.AddComponent<MeshRenderer>() };
            Kit.Normalize(m);
            return m;
        });
        // The pickup keeps this asset as its ItemData, so picking it up yields this item.
        i.Prefab = Pickup(i);
        return i;
    }

    /// <summary>A pickup of the item: an interactable (layer 10) sphere with a visual.</summary>
    public static PickableObject Pickup(ItemObject item) => EngineLoop.BuildPrefab(() =>
    {
        var p = Kit.Go(item.name + " Pickup").AddComponent<PickableObject>();
        // Puts the pickup on layer 10, the layer ItemRooms also gives its interactables.
        p.gameObject.layer = 10;
        p.ItemData = item;
        p.Coll = p.gameObject.AddComponent<SphereCollider>();
        p.Coll.radius = 0.3f;
        // Makes the 0.3 m sphere a trigger, so it is detected without blocking movement.
        p.Coll.isTrigger = true;
        p.Visual = Kit.Go("Visual", p.transform);
        p.Visual.AddComponent<MeshRenderer>();
        Kit.Normalize(p);
        return p;
    });
}
