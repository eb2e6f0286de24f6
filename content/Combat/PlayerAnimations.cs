// Content: the player's combat animator data: action layers (shoot, reload, draw, tackle/dodge, melee, flinch, death) with lengths and events.
using UnityEngine;

public static class PlayerAnimations
{
    // Layers as the player's code plays them: 3 shooting, 4 reloading, 5 drawing, 6 consumables, 7 tackle/dodge,
    // 8 melee, 9 flinch, 11 scripted animations, 12 additive flinch.
    public const int Shoot = 3, Reload = 4, Draw = 5, Use = 6, Evade = 7, Melee = 8, Flinch = 9, Scripted = 11, FlinchAdd = 12;

    static AnimationEvent E(float t, string f, int i = 0) => new AnimationEvent { time = t, functionName = f, intParameter = i };

    // A state of the controller: the existing one of that name and layer gets the length and events, else a new one.
    static AnimatorStateData S(RuntimeAnimatorController c, string name, float length, int layer, params AnimationEvent[] events)
    {
        var s = c.states.Find(x => x.name == name && x.layer == layer) ?? c.AddState(name, length, false, layer);
        s.length = length;
        s.events.AddRange(events);
        return s;
    }

    /// <summary>Adds the combat states and their events to the player's controller (once), and the consumable states.</summary>
    public static void AddCombatStates(RuntimeAnimatorController c)
    {
        if (c.states.Exists(x => x.name == "Shooting")) return;
        for (int l = 1; l <= FlinchAdd; l++)
            if (!c.states.Exists(x => x.name == "Empty" && x.layer == l)) c.AddState("Empty", 0.1f, false, l).isDefault = true;

        // Ranged: the shot lands at once; melee: the lunge starts, then the blow lands.
        S(c, "Shooting", 0.5f, Shoot, E(0.02f, "Attack"));
        S(c, "Melee Attack", 0.7f, Melee, E(0.05f, "MeleeStart"), E(0.25f, "Attack"));

        // Reloading holds the flag for the whole clip and puts the rounds in at 0.8 s; the shotgun repeats it while LoopReload holds.
        S(c, "Reloading", 1.2f, Reload, E(0f, "ToggleReloading", 1), E(0.8f, "Reload"), E(1.2f, "ToggleReloading", 0)).speedParameter = "Reload Speed";
        c.AddTransition("Reloading", "Reloading", Reload, true, 1f, new AnimatorConditionData { parameter = "LoopReload" });

        foreach (var d in new[] { "Drawing", "Drawing Hurt" })
            S(c, d, 0.4f, Draw, E(0f, "DoingDrawingAnimation", 1), E(0.1f, "ShowWeapon", 1), E(0.4f, "DoingDrawingAnimation", 0));

        // Dodge: invulnerable early in the roll. Tackle: the hit window, two blows (normal, not hard), then off.
        S(c, "Dodge", 0.6f, Evade, E(0f, "SetDodgeInvulnerability", 1), E(0.45f, "SetDodgeInvulnerability", 0));
        S(c, "Tackle", 0.7f, Evade, E(0f, "TackleHit", 1), E(0.15f, "Tackle", 1), E(0.3f, "Tackle", 1), E(0.45f, "TackleOff", 0));

        S(c, "Flinch", 0.5f, Flinch);
        S(c, "Flinch", 0.3f, FlinchAdd);
        S(c, "Death", 2.4f, Scripted);
        if (!c.states.Exists(x => x.name == "UseMedkit")) ItemAssets.AddUseStates(c, Use);

        // Every action returns to its layer's Empty state when it ends, so the next Play of it starts over.
        foreach (var st in c.states.ToArray())
            if (st.layer >= Shoot && st.layer != Scripted && st.name != "Empty" && !st.loop)
                c.AddTransition(st.name, "Empty", st.layer, true, 1f);
    }
}
