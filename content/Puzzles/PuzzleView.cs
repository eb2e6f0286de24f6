// Content: what the puzzle props look like (their art, in words) when the game camera is up close, for `screen`.
using System;
using System.Collections.Generic;
using System.Text;
using UnityEngine;
using UnityEngine.UI;

public static class PuzzleView
{
    class Look { public Transform At; public Func<string> Text; public float Range; public Func<bool> Shown; public string Photo; }
    static readonly List<Look> looks = new List<Look>();
    static bool hooked;

    public static readonly string[] Symbols = { "Wind", "Leaf", "Water", "Fire" };

    /// <summary>A prop's look, printed while the game camera is within range of it and facing it (or while shown() holds).</summary>
    public static void Add(Transform at, Func<string> text, float range = 1.6f, Func<bool> shown = null, string photo = null)
    {
        looks.RemoveAll(l => l.At == null);
        looks.Add(new Look { At = at, Text = text, Range = range, Shown = shown, Photo = photo });
        if (hooked) return;
        hooked = true;
        HeadlessPlayer.ScreenExtras.Add(Lines);
    }

    static string Lines()
    {
        var sb = new StringBuilder();
        var scene = MasterManager.Scene;
        var cam = scene != null && scene.Player != null && scene.Player.GameCamera != null ? scene.Player.GameCamera.transform : null;
        var photo = ShownPhoto();
        foreach (var l in looks.ToArray())
        {
            if (l.At == null || !l.At.gameObject.activeInHierarchy) continue;
            bool seen = l.Shown != null ? l.Shown() : cam != null && Close(cam, l.At, l.Range);
            if (seen) sb.Append("view ").Append(l.At.name).Append(": ").Append(l.Text()).Append('\n');
            if (photo != null && photo == l.Photo) sb.Append("photo ").Append(l.At.name).Append(": ").Append(l.Text()).Append('\n');
        }
        return sb.ToString().TrimEnd('\n');
    }

    static bool Close(Transform cam, Transform at, float range)
    {
        var d = at.position - cam.position;
        return d.magnitude <= range && Vector3.Dot(cam.forward, d.normalized) > 0.5f;
    }

    /// <summary>The runtime-texture id of the file page the files view shows now (a photo the player took), if any.</summary>
    static string ShownPhoto()
    {
        var inv = MasterManager.Scene != null && MasterManager.Scene.Player != null ? MasterManager.Scene.Player.PlayerInventory : null;
        if (inv == null || inv.CurrentPreviewFile == null) return null;
        var page = (int)Kit.Get(inv, "currentFilePageIndex");
        var pages = inv.CurrentPreviewFile.Pages;
        if (page < 0 || page >= pages.Length || !pages[page].UseRuntimeTexture) return null;
        var id = pages[page].RuntimeTextureID;
        var taken = (System.Collections.IDictionary)Kit.Get(inv, "runtimeFileTextures");
        return (bool)Kit.Get(inv, "showingFiles") && taken.Contains(id) ? id : null;
    }

    /// <summary>The number on a clock face a hand points at (hands turn about the face's normal, 30 degrees an hour).</summary>
    public static float Dial(Transform hand, float unitsPerTurn)
    {
        var v = Quaternion.Inverse(Quaternion.Euler(90f, 0f, 0f)) * (hand.localRotation * Vector3.up);
        float deg = -Mathf.Atan2(-v.x, v.y) * Mathf.Rad2Deg;
        return Mathf.Repeat(deg / 360f * unitsPerTurn, unitsPerTurn);
    }

    public static int ClockNumber(Transform hand)
    {
        int n = Mathf.RoundToInt(Dial(hand, 12f)) % 12;
        return n == 0 ? 12 : n;
    }

    /// <summary>The symbol a stand wheel shows to the front: eight faces, 45 degrees apart about its axis.</summary>
    public static string WheelSymbol(Transform wheel)
    {
        var v = wheel.localRotation * Vector3.up;
        float deg = -Mathf.Atan2(v.z, v.y) * Mathf.Rad2Deg;
        int p = ((Mathf.RoundToInt(deg / 45f) - 1) % 8 + 8) % 8;
        return Symbols[p % 4];
    }
}
