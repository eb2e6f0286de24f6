// Content: what fear shows the player beyond the HUD (warped walls, whispers, dark rooms, figures, the hand, vines, bodies), in words, for `screen`.
using System;
using System.Collections.Generic;
using System.Text;
using UnityEngine;

public static class FearView
{
    static readonly List<Func<string>> lines = new List<Func<string>>();
    static bool hooked;

    /// <summary>A line printed by `screen` while it returns text (null: nothing shown).</summary>
    public static void Show(Func<string> line)
    {
        lines.Add(line);
        if (hooked) return;
        hooked = true;
        HeadlessPlayer.ScreenExtras.Add(Lines);
        Show(Mansion);
        Show(Survivors);
    }

    static string Lines()
    {
        var sb = new StringBuilder();
        foreach (var l in lines.ToArray())
        {
            string s;
            try { s = l(); } catch (NullReferenceException) { s = null; }
            if (!string.IsNullOrEmpty(s)) sb.Append("view ").Append(s).Append('\n');
        }
        return sb.ToString().TrimEnd('\n');
    }

    static readonly (string state, string look)[] poses =
    {
        ("Leaning On Wall - Wounded Cover", "cowers against the wall, wounded"),
        ("Leaning On Wall - Wounded", "leans on the wall, wounded, reaching out to you"),
        ("Leaning On Wall - Death", "lies dead against the wall"),
        ("Idle Wounded", "stands, wounded"),
    };

    // The survivors in the room and how they are.
    static string Survivors()
    {
        var room = MasterManager.Scene != null ? MasterManager.Scene.CurrentRoom : null;
        if (room == null) return null;
        var sb = new StringBuilder();
        foreach (var mo in room.SpawnedMissingOnes)
        {
            if (mo == null || mo.InstanceData == null || mo.InstanceData.missingOne == null) continue;
            var anim = mo.GetComponent<Animator>();
            var look = "is here";
            foreach (var (state, l) in poses) if (anim != null && anim.GetCurrentAnimatorStateInfo(0).IsName(state)) look = l;
            if (sb.Length > 0) sb.Append("\nview ");
            sb.Append("Survivor ").Append(mo.InstanceData.missingOne.ID).Append(": ").Append(look);
        }
        return sb.ToString();
    }

    // The scene's fear effects: the warp (fear 50 and up), the whispers (fear 100), the lights out and the vines on the doors.
    static string Mansion()
    {
        var scene = MasterManager.Scene;
        if (scene == null || scene.Player == null || scene.CurrentRoom == null || scene.Player.isDead) return null;
        var parts = new List<string>();
        if (scene.FearWarped) parts.Add("the walls warp and pulse");
        if (scene.Player.Fear == PlayerBehaviour.FearLevel.Extreme) parts.Add("whispers fill your head");
        if (scene.LightsOff) parts.Add("the lights are out");
        if (scene.VinesPool != null)
            foreach (var v in scene.VinesPool)
                if (v != null && (v.SingleVines.gameObject.activeSelf || v.DoubleVines.gameObject.activeSelf))
                {
                    parts.Add("thorny vines cover the doors");
                    break;
                }
        return parts.Count == 0 ? null : "Mansion: " + string.Join(", ", parts);
    }
}
