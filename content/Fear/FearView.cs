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

    // The scene's fear effects: the warp (fear 50 and up), the whispers (fear 100), the lights out and the vines on the doors.
    static string Mansion()
    {
        var scene = MasterManager.Scene;
        if (scene == null || scene.Player == null || scene.CurrentRoom == null) return null;
        var parts = new List<string>();
        if (scene.FearWarped) parts.Add("the walls warp and pulse");
        if (scene.Player.Fear == PlayerBehaviour.FearLevel.Extreme && !scene.Player.isDead) parts.Add("whispers fill your head");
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
