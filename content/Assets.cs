// Content: the game's data assets (databases, character, tips, localization packages) in their plainest working form.
using System.IO;
using System.Xml.Serialization;
using UnityEngine;

public static class Sprites
{
    /// <summary>Missing art: a named, blank sprite.</summary>
    public static Sprite Blank(string name) => (Sprite)Kit.Blank(typeof(Sprite), name, null);
}

public static class Assets
{
    /// <summary>
    /// Each of these four caches stays null until its property below is first read, and from then
    /// on it holds the asset that was built.
    /// </summary>
    static ObjectDatabase database;
    static ItemSpawnDatabase itemSpawnDatabase;
    static CharacterData demoCharacter;
    static TipsManager tips;

    /// <summary>
    /// The ??= operator runs the builder only while the cache is null. Every later read returns the
    /// same instance, so changes made to it persist for the rest of the run.
    /// </summary>
    public static ObjectDatabase Database => database ??= MakeDatabase();
    /// <summary>
    /// The asset loaded under this name is handed to ItemAssets.Spawns, and whatever that call
    /// returns is what gets cached.
    /// </summary>
    public static ItemSpawnDatabase ItemSpawnDatabase => itemSpawnDatabase ??= ItemAssets.Spawns(Kit.Asset<ItemSpawnDatabase>("Item Spawn Database"));
    public static CharacterData DemoCharacterData => demoCharacter ??= MakeCharacter();
    public static TipsManager Tips => tips ??= MakeTips();

    /// <summary>
    /// Every list on the database is filled first. FearAssets then adds its part, and Kit.Normalize
    /// runs last, after all of those assignments.
    /// </summary>
    static ObjectDatabase MakeDatabase()
    {
        var db = Kit.Asset<ObjectDatabase>("Object Database");
        db.Perks = PerkAssets.All;
        db.Enemies = EnemyAssets.All;
        (db.Items, db.Consumables, db.Weapons, db.Files) = (ItemAssets.Items, ItemAssets.Consumables, ItemAssets.Weapons, ItemAssets.Files);
        FearAssets.AddTo(db);
        Kit.Normalize(db);
        return db;
    }

    static CharacterData MakeCharacter()
    {
        // The character's FullName is set before RunItems.SetupCharacter receives it, and
        // Kit.Normalize runs after both steps.
        var c = Kit.Asset<CharacterData>("Demo Character Data");
        c.FullName = "$CatherineRogue";
        RunItems.SetupCharacter(c);
        Kit.Normalize(c);
        return c;
    }

    static TipsManager MakeTips()
    {
        var t = Kit.Asset<TipsManager>("Tips Manager");
        t.Tips = TipAssets.All;
        Kit.Normalize(t);
        return t;
    }

    /// <summary>
    /// A localization package read from the project's XML exports: every content/Localization/{file}.*.xml
    /// (one file per area of the game) for that language.
    /// </summary>
    public static LocalizationPackage Localization(LocalizationManager.Language language, string file)
    {
        // Unlike the cached properties above, each call builds a fresh package. Calling twice for
        // one language gives two separate objects.
        var pack = Kit.Asset<LocalizationPackage>("Localization " + language);
        pack.Language = language;
        var asm = typeof(Assets).Assembly;
        foreach (var res in asm.GetManifestResourceNames())
        {
            // Only embedded resources whose names begin with "Localization.{file}." are read. The
            // trailing dot matters: for file "UI", "Localization.UI.en.xml" matches but
            // "Localization.UIMenu.en.xml" does not.
            if (!res.StartsWith("Localization." + file + ".")) continue;
            using var s = asm.GetManifestResourceStream(res);
            // Each matching resource must deserialize as LocalizationData, and a new serializer is
            // made for each resource.
            var data = (LocalizationData)new XmlSerializer(typeof(LocalizationData)).Deserialize(s);
            // Entries are added in resource order and then in item order within each file. A null
            // value is stored as an empty string.
            foreach (var item in data.items)
                pack.LocalizationStrings.Add(new LocalizationPackage.LocalizationString { Key = item.key, Value = item.value ?? string.Empty });
        }
        return pack;
    }
}
