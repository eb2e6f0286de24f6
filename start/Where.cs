// The start: the `where` command: the player's position and room, the room's doors, interactables, items and enemies.
using System.Globalization;
using System.Text;
using UnityEngine;

public static class Where
{
    public static void Register()
    {
        // The command's argument is ignored, and each call builds a new report from the current
        // scene.
        UnityEngine.HeadlessPlayer.Commands["where"] = _ => Describe();
    }

    /// <summary>
    /// Invariant culture keeps '.' as the decimal separator whatever the machine's locale, so (1.5,
    /// -2, 0) prints as "(1.50, -2.00, 0.00)".
    /// </summary>
    static string V(Vector3 v) => string.Format(CultureInfo.InvariantCulture, "({0:0.00}, {1:0.00}, {2:0.00})", v.x, v.y, v.z);

    /// <summary>
    /// Names the dominant horizontal axis and ignores y, and ties go to z. For example, (0.6, 0,
    /// -0.8) gives "south", (0.9, 0, 0.1) gives "east" and a zero vector gives "north".
    /// </summary>
    static string Facing(Vector3 f)
    {
        if (Mathf.Abs(f.z) >= Mathf.Abs(f.x)) return f.z >= 0 ? "north" : "south";
        return f.x >= 0 ? "east" : "west";
    }

    static string Describe()
    {
        var scene = MasterManager.Scene;
        // Without a scene or a player, this one line is the whole report.
        if (scene == null || scene.Player == null) return "not in a run";
        var p = scene.Player;
        var room = scene.CurrentRoom;
        var sb = new StringBuilder();
        var pos = p.transform.position;
        sb.Append("player ").Append(V(pos)).Append(" facing ").Append(Facing(p.transform.forward))
          .Append(" in ").Append(room != null ? room.name : "(no room)").Append('\n');
        if (p.GameCamera != null)
        {
            var c = p.GameCamera.transform;
            // Zeroing y makes the distance horizontal only: a camera 3 m behind and 4 m above the
            // player reports 3.0 m, not 5.0.
            var flat = pos - c.position;
            flat.y = 0f;
            sb.Append("camera ").Append(V(c.position)).Append(" looking ").Append(Facing(c.forward))
              .Append(string.Format(CultureInfo.InvariantCulture, ", {0:0.0} m from the player", flat.magnitude)).Append('\n');
        }
        // Stamina is always printed against a fixed maximum of 6.
        sb.Append("health ").Append(p.Health).Append(", fear ").Append(p.NumericFear).Append(", stamina ").Append(p.Stamina).Append("/6");
        if (MasterManager.GameTimer != null) sb.Append(", run time ").Append(MasterManager.GameTimer.GetTimeString());
        sb.Append('\n');
        // With no current room, the report ends after the stats line, and TrimEnd drops that
        // line's newline.
        if (room == null) return sb.ToString().TrimEnd('\n');
        sb.Append("lights ").Append(room.MainLight != null && room.MainLight.enabled ? "on" : "off")
          .Append(", ambient ").Append(scene.GeneralAmbient != null && scene.GeneralAmbient.AudioObject != null ? scene.GeneralAmbient.AudioObject.name : "none").Append('\n');
        sb.Append("doors:\n");
        foreach (var d in room.DoorEntities)
        {
            sb.Append("  ").Append(d.name).Append(' ').Append(V(d.transform.position)).Append(": ");
            // A door with no Connection gets no lock state and no target room.
            if (d.Connection == null) sb.Append("walled");
            else
            {
                // The first matching state wins, in the order lockpick, locked, puzzle, inactive.
                // A door that is both locked and inactive prints only "locked".
                sb.Append(d.NeedLockpick ? "needs a lockpick" : d.Locked ? "locked" : d.LockedByPuzzle ? "locked by a puzzle" : !d.Active ? "blocked" : "open");
                // This is checked apart from the label above, so a door that needs a lockpick, is
                // Locked and has a RequiredItem prints "needs a lockpick (needs X)".
                if (d.Locked && d.RequiredItem != null) sb.Append(" (needs ").Append(d.RequiredItem.name).Append(')');
                sb.Append(" -> ").Append(d.Connection.Room != null ? d.Connection.Room.name : "?");
            }
            sb.Append('\n');
        }
        sb.Append("interactables:\n");
        // Doors and pickable objects are left out here because the doors and items sections cover
        // them. Only interactables whose Active is true are listed.
        foreach (var mb in room.Root.GetComponentsInChildren<MonoBehaviour>())
            if (mb is IInteractable i && !(mb is DoorEntity) && !(mb is PickableObject) && i.Active)
                sb.Append("  ").Append(mb.name).Append(" [").Append(mb.GetType().Name).Append("] ").Append(V(mb.transform.position)).Append('\n');
        sb.Append("items:\n");
        // Items are searched scene-wide and kept only if their Room, or failing that the nearest
        // RoomController above them, is this room. Inactive items, contained items and items
        // without ItemData are skipped.
        foreach (var it in Object.FindObjectsOfType<PickableObject>())
            if (it.Active && (it.Room != null ? it.Room : it.GetComponentInParent<RoomController>()) == room && !it.Contained && it.ItemData != null)
            {
                sb.Append("  ").Append(it.ItemData.name);
                // The quantity suffix appears only for a positive count, so a count of zero prints
                // just the name.
                if (it.Quantity > 0) sb.Append(" x").Append(it.Quantity);
                sb.Append(' ').Append(V(it.transform.position)).Append(it.InsideProp ? " (inside a prop)" : "").Append('\n');
            }
        sb.Append("enemies:\n");
        // Null entries in SpawnedEnemies are skipped rather than printed.
        foreach (var e in room.SpawnedEnemies)
            if (e != null) sb.Append("  ").Append(e.name).Append(' ').Append(V(e.transform.position)).Append(" health ").Append(e.Health).Append('\n');
        return sb.ToString().TrimEnd('\n');
    }
}
