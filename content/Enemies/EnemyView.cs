// Content: what the enemies of the current room look like to the player (pose, appearing or dissolving, hearts, thrown spikes and slashes), in words, for `screen`.
using System.Globalization;
using System.Text;
using UnityEngine;

public static class EnemyView
{
    /// <summary>
    /// Guards against adding Lines to the screen extras more than once if Hook is called again.
    /// </summary>
    static bool hooked;

    public static void Hook()
    {
        if (hooked) return;
        hooked = true;
        HeadlessPlayer.ScreenExtras.Add(Lines);
    }

    /// <summary>
    /// Drops the "(Clone)" suffix Unity adds to instantiated copies, so "Ghoul(Clone)" reads as
    /// "Ghoul".
    /// </summary>
    static string Name(Object o) => o.name.Replace("(Clone)", "").Trim();

    /// <summary>
    /// Distance is measured on the XZ plane only and formatted with the invariant culture, so 3.46
    /// becomes "3.5 m away" with a dot on any locale.
    /// </summary>
    static string Away(Transform t, PlayerBehaviour p) =>
        string.Format(CultureInfo.InvariantCulture, "{0:0.0} m away", MathTools.Distance(t.position, p.transform.position, MathTools.DistanceAxis.XZ));

    /// <summary>The name of the state an animator layer is playing (the pose the player sees).</summary>
    static string Pose(Animator a, int layer)
    {
        var c = a.runtimeAnimatorController;
        if (c == null || layer >= a.layerCount) return null;
        var info = a.GetCurrentAnimatorStateInfo(layer);
        // Matches the current state info against the controller's states on that layer; if none
        // matches, Pose returns null.
        foreach (var s in c.states)
            if (s.layer == layer && info.IsName(s.name)) return s.name;
        return null;
    }

    static string Lines()
    {
        var scene = MasterManager.Scene;
        // Returns null when there is no scene, player or current room.
        if (scene == null || scene.Player == null || scene.CurrentRoom == null) return null;
        var p = scene.Player;
        var room = scene.CurrentRoom.transform;
        var sb = new StringBuilder();
        foreach (var e in Object.FindObjectsOfType<EnemyBehaviour>())
        {
            // Only enemies under the current room count, and dead ones almost fully dissolved
            // (0.99 or more) are left out.
            if (!e.transform.IsChildOf(room) || (e.IsDead && e.DissolveValue >= 0.99f)) continue;
            sb.Append("view enemy ").Append(Name(e)).Append(", ").Append(Away(e.transform, p)).Append(": ").Append(Pose(e.Animator, 0) ?? "still");
            var upper = Pose(e.Animator, 1);
            // A second-layer pose named "None" is treated as no upper-body pose.
            if (upper != null && upper != "None") sb.Append(" + ").Append(upper);
            if (e.IsDead) sb.Append(e.DissolveValue > 0f ? ", dissolving" : ", dead");
            else if (e.DissolveValue > 0.01f) sb.Append(", appearing");
            var twins = e.GetComponent<TwinsAI>();
            // DeltaAngle wraps the yaw, so 200 degrees gives 160, which is over 90 and reads as
            // back face forward.
            if (twins != null && !e.IsDead) sb.Append(Mathf.Abs(Mathf.DeltaAngle(twins.ModelTrf.localEulerAngles.y, 0f)) > 90f ? ", back face forward" : ", front face forward");
            if (e.HasFlare) sb.Append(", burning with a flare");
            if (e.GetComponent<CombusterAI>() != null && e.Visuals[1].enabled) sb.Append(", burst open");
            if (e.GetComponent<ArmorBossAI>() != null && e.IsDead && !e.Visuals[0].enabled) sb.Append(", armor blown apart");
            sb.Append('\n');
        }
        foreach (var h in scene.CurrentRoom.SpawnedHearts)
            if (h != null && h.Heart.enabled) sb.Append("view ").Append(h.FearEnhanced ? "black heart" : "heart").Append(" beating on the floor, ").Append(Away(h.transform, p)).Append('\n');
        foreach (var k in Object.FindObjectsOfType<KardoProjectile>())
            if (k.Spike.enabled) sb.Append("view spikes flying, ").Append(Away(k.transform, p)).Append('\n');
        foreach (var s in Object.FindObjectsOfType<ArmorBossProjectile>())
            if (!s.RB.isKinematic) sb.Append("view energy slash flying, ").Append(Away(s.transform, p)).Append('\n');
        // Drops the last newline; with nothing in view the result is an empty string.
        return sb.ToString().TrimEnd('\n');
    }
}
