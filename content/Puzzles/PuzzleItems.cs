// Content: the puzzles' own item and file assets (the items helper's ItemAssets has the rest: lockpick, snap gun, keys, the safe note).
using UnityEngine;

public static class PuzzleItems
{
    static ItemObject sheetMusic;
    static FileObject cardsPhoto, clockPhoto;

    /// <summary>The piano's sheet music (a key item, used on the piano).</summary>
    public static ItemObject SheetMusic => sheetMusic ??= MakeSheet();

    /// <summary>The photo the player takes of the dealt cards: the stand's clue file.</summary>
    public static FileObject CardsPhoto => cardsPhoto ??= Photo("CardsPhoto", "[RT]Cards");

    /// <summary>The photo of the gallery clock: the gallery's clue file.</summary>
    public static FileObject ClockPhoto => clockPhoto ??= Photo("ClockPhoto", "[RT]GalleryClock");

    static ItemObject MakeSheet()
    {
        var s = RunItems.Item<ItemObject>("Sheet Music", ItemObject.Categories.KeyItems);
        s.ImportantItem = s.SpecialItem = true;
        s.CanBeUsed = true;
        return s;
    }

    static FileObject Photo(string id, string texture)
    {
        var f = Kit.Asset<FileObject>(id);
        f.NameKey = "File_" + id;
        f.Pages = new[] { new FileObject.FilePage { Key = "File_" + id + "_P1", UseRuntimeTexture = true, RuntimeTextureID = texture } };
        Kit.Normalize(f);
        f.ValidAreas.Add(-100);
        return f;
    }
}
