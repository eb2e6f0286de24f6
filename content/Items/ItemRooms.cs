// Content: where the items stand in the mansion (the hall's table and interactables, the vault behind the tree-key lock) and the HUD's dialog options.
using System;
using System.Reflection;
using TMPro;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;
using A = ItemAssets;

public static class ItemRooms
{
    // After the other parts' rooms (registered before the first scene), so the storage room is there to hold the vault door.
    [RuntimeInitializeOnLoadMethod(RuntimeInitializeLoadType.AfterSceneLoad)]
    static void Register()
    {
        MansionRooms.Extra.Add(Build);
        PlayerPrefab.Extras.Add(DialogOptions);
    }

    static InteractableObject Interactable(string name, Transform parent, Vector3 pos, Vector3 facing, params string[] dialog)
    {
        var go = Kit.Go(name, parent);
        go.layer = 10;
        go.transform.localPosition = pos;
        go.transform.localRotation = Quaternion.LookRotation(facing);
        var box = go.AddComponent<BoxCollider>();
        box.isTrigger = true;
        box.size = new Vector3(0.6f, 1f, 0.6f);
        box.center = new Vector3(0, 0.5f, 0);
        var io = go.AddComponent<InteractableObject>();
        io.DialogKey = dialog;
        io.InteractionIcon = Sprites.Blank("Inspect Icon");
        Kit.Normalize(io);
        return io;
    }

    static void Build(Mansion m)
    {
        m.Generator.TreeKey = A.TreeKey;
        var hall = m.Hall.Root.transform;
        var start = hall.Find("Player Start").localPosition;

        // The table before the player's start: nearest first, each within reach from where the run begins.
        var brassKey = A.Place(A.BrassKey, null, Vector3.zero);
        var table = new (ItemObject item, int quantity, PickableObject inside)[]
        {
            (A.Pistol, -1, null), (A.TreeKey, -1, null), (A.Gunpowder, -1, null), (A.Gunpowder, -1, null), (A.Coins, 25, null), (A.Expansion, -1, null),
            (A.MusicBox, -1, brassKey), (A.Pills, -1, null), (A.DuctTape, -1, null), (A.Shells, 6, null), (A.Medkit, -1, null),
        };
        for (int i = 0; i < table.Length; i++)
            A.Place(table[i].item, hall, start + new Vector3(i % 2 == 0 ? -0.05f : 0.05f, 0.8f, 0.3f + 0.064f * i), table[i].quantity, table[i].inside);

        // A glass case locked with the brass key; the medkit inside comes out when it opens.
        var medkit = A.Place(A.Medkit, hall, start + new Vector3(1.3f, 0.8f, 0.1f));
        medkit.gameObject.SetActive(false);
        var showcase = Interactable("Display Case", hall, start + new Vector3(1.6f, 0, 0), Vector3.left, "Interaction_DisplayCase");
        showcase.RequireItem = true;
        showcase.RequiredItems = new ItemObject[] { A.BrassKey };
        showcase.RetrieveEvents = new[] { new MasterManager.RetrieveEvent(() => medkit.gameObject.SetActive(true)) };

        // A mirror that asks what to do: a scare, a cut, or nothing.
        var mirror = Interactable("Mirror", hall, start + new Vector3(-1.6f, 0, 0), Vector3.right, "Interaction_Mirror");
        mirror.ShowOptions = true;
        mirror.OptionItems = new[]
        {
            new PlayerBehaviour.OptionItem("Option_LookCloser", Kit.Event(() => MasterManager.Scene.Player.SetFear(25))),
            new PlayerBehaviour.OptionItem("Option_TouchGlass", Kit.Event(() => MasterManager.Scene.Player.TakeDamage(15, Vector3.back, false))),
            new PlayerBehaviour.OptionItem("Option_Leave", new UnityEvent()),
        };

        // A painting read page by page, and the diary, which goes to the files.
        Interactable("Painting", hall, start + new Vector3(-1.6f, 0, 1.6f), new Vector3(1, 0, -1), "Interaction_Painting_1", "Interaction_Painting_2", "Interaction_Painting_3");
        var diary = Interactable("Diary", hall, start + new Vector3(1.6f, 0, 1.6f), new Vector3(-1, 0, -1), "Interaction_Diary");
        diary.AddToFiles = true;
        diary.FileData = A.Diary;
        diary.OnStopInspection.AddListener(() => diary.gameObject.SetActive(false));
        PuzzleRooms.Tracked(m, diary);

        // The vault behind the tree-key lock (off the storage room's south wall when it is free): a shotgun, and a medkit that is not there.
        var vault = m.Room("Vault", 6f, 6f, 0);
        var from = m.Rooms.Find(r => r.name == "Storage Room" && !m.HasDoor(r, Side.South)) ?? m.Rooms.Find(r => r != m.Hall && r != vault && !m.HasDoor(r, Side.South));
        m.Join(from, Side.South, vault, Side.North, DemoConnection.MasterKeyLock.Tree);
        var v = vault.Root.transform;
        A.Place(A.Medkit, v, new Vector3(0f, 0.8f, 1.2f)).FakePickup = true;
        A.Place(A.Shotgun, v, new Vector3(-1f, 0.8f, -1f));
        A.Place(A.Shells, v, new Vector3(-0.6f, 0.8f, -1f), 6);

        // The map names each room: its localized name, or the room's own name where none is written.
        foreach (var r in m.Rooms)
        {
            if (r.NameKey != "Room_UnknownRoom") continue;
            var key = "Room_" + r.name.Replace(" ", "");
            r.NameKey = MasterManager.LocalizationManager.GetString(key).StartsWith("ERROR") ? "%" + r.name : key;
        }
    }

    /// <summary>The HUD's dialog options: up to four, each its text and its cursor (shown on the chosen one).</summary>
    static void DialogOptions(PlayerBehaviour p)
    {
        var next = Kit.Ui("Continue", p.InteractionMessageCanvasGroup.transform).AddComponent<Image>();
        next.sprite = Sprites.Blank("Continue");
        next.enabled = false;
        Kit.Set(p, "messageConfirmIcon", next);
        p.QuestionMsgGroupFade = Kit.Ui("Dialog Options", p.GameplayHUD.transform).AddComponent<CanvasGroup>();
        p.QuestionMsgGroupFade.alpha = 0;
        var type = typeof(PlayerBehaviour).GetNestedType("Option", BindingFlags.NonPublic);
        var options = Array.CreateInstance(type, 4);
        for (int i = 0; i < 4; i++)
        {
            var at = Kit.Ui("Option " + (i + 1), p.QuestionMsgGroupFade.transform).transform;
            at.localPosition = new Vector3(-300 + 200 * i, -300, 0);
            var cursor = Kit.Ui("OptionCursor", at).AddComponent<Image>();
            cursor.sprite = Sprites.Blank("OptionCursor");
            cursor.enabled = false;
            var text = Kit.Text("Text", at);
            text.enabled = false;
            var o = Activator.CreateInstance(type);
            type.GetField("optionSelector").SetValue(o, cursor);
            type.GetField("optionText").SetValue(o, text);
            options.SetValue(o, i);
        }
        Kit.Set(p, "Options", options);
    }
}
