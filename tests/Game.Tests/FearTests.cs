// Tests of J22-J24: fear, scare events and the Hand of Death, the missing ones, through typed commands.
using System;
using System.IO;
using System.Linq;
using System.Text.Json.Nodes;
using System.Text.RegularExpressions;
using Xunit;

namespace Game.Tests
{
    public class FearTests
    {
        static string Hold(string action, float seconds, float value = 1f) =>
            $"hold \"{action}\" {value.ToString(System.Globalization.CultureInfo.InvariantCulture)}\nwait {seconds.ToString(System.Globalization.CultureInfo.InvariantCulture)}\nrelease \"{action}\"\n";

        static string Repeat(int n, string s) => string.Concat(Enumerable.Repeat(s, n));

        const string CloseTips = "press Confirm\nwait 1.5\npress Confirm\nwait 1.5\npress Confirm\nwait 1.5\npress Confirm\nwait 1.5\npress Confirm\nwait 1.5\n";

        // Main menu Play, the character, Ready; the intros skipped, the hall's tips closed.
        const string StartRun = "wait 2\npress Confirm\nwait 3\npress Confirm\nwait 1\n" +
            "press \"Move Vertical\" -1\npress \"Move Vertical\" -1\npress \"Move Vertical\" -1\nwait 0.5\npress Confirm\nwait 6\n" +
            "press Cancel\nwait 0.2\npress Cancel\nwait 5\npress Cancel\nwait 0.2\npress Cancel\nwait 2\npress Cancel\nwait 0.2\npress Cancel\nwait 2\n" + CloseTips;

        // Hall north to the library, west to the bedroom, west again to the servants' hall.
        static readonly string ToServantsHall =
            "hold \"Move Vertical\" 1\nhold Run\nwait 3\nrelease Run\nrelease \"Move Vertical\"\nwait 0.3\npress Interact\nwait 1.5\n" + CloseTips +
            Hold("Move Vertical", 2.2f) + Hold("Move Horizontal", 2f, -1) + "wait 0.3\npress Interact\nwait 1.5\n" +
            Hold("Move Vertical", 3.4f) + "wait 0.3\npress Interact\nwait 1.5\n";

        // From the servants' hall (in by its east door, facing west) through its north and west doors.
        static readonly string ToNursery = ToServantsHall + Hold("Move Horizontal", 2.6f) + Hold("Move Vertical", 1.8f) + "wait 0.3\npress Interact\nwait 1.5\n";
        static readonly string ToInfirmary = ToServantsHall + Hold("Move Vertical", 4.6f) + "wait 0.3\npress Interact\nwait 1.5\n";

        // In the nursery: open the toy chest by the door, take what it held.
        static readonly string OpenToyChest = Hold("Move Horizontal", 1.6f) + "wait 0.3\n" +
            "press Interact\nwait 1\npress Interact\nwait 1\npress Interact\nwait 1.5\npress Confirm\nwait 1.5\npress Interact\nwait 1\npress Confirm\nwait 1\n" + CloseTips;

        // From the chest (the camera turned east by the chest) up to the figure in the far corner, then in and out of
        // the zone before it until it wakes (each step in may wake it).
        static readonly string WakeTheFigure = Hold("Move Horizontal", 2.7f, -1) + "wait 0.3\nwhere\n" +
            Repeat(6, Hold("Move Horizontal", 0.8f) + "wait 0.3\n" + Hold("Move Horizontal", 0.8f, -1) + "wait 0.5\nscreen\nwait 1.5\nscreen\nwait 2\n");

        // The hall mirror, looked into closely four times (each time a fright).
        static readonly string StareIntoTheMirror = Hold("Move Horizontal", 0.8f, -1) + "wait 0.3\n" +
            Repeat(4, "press Interact\nwait 1\npress Interact\nwait 1\npress Confirm\nwait 1\n");

        // At the start: the handgun lying first in front of the player, taken and drawn (quick slot 3).
        const string TakeTheHandgun = "press Interact\nwait 1\npress Confirm\nwait 1\n" + CloseTips + "press \"Quick Slot 3\"\nwait 1.5\n";

        // Shooting: aim (the nearest enemy), fire, close any tip.
        static readonly string Shoot = Repeat(6, "hold Aim\nwait 0.5\n" + Repeat(3, "press Attack\nwait 0.6\npress Confirm\nwait 0.3\n") + "release Aim\n");

        static string[] Wheres(string o) => o.Split("> where\n").Skip(1).Select(p => p.Split("\n> ")[0]).ToArray();

        static int Fear(string where) => int.Parse(Regex.Match(where, @"fear (\d+)").Groups[1].Value);

        [Fact]
        public void J22_FearRisesWithScaresTheLightsGoOutOnTheTimerAndPillsCalmIt()
        {
            var o = GameRun.Run(StartRun + ToNursery + "where\n" + OpenToyChest + "where\n" + WakeTheFigure + "where\n" +
                                Repeat(6, "wait 30\nwhere\n") + "screen\n" + Hold("Quick Slot 3", 1.5f) + "wait 2\nwhere\nquit");
            var w = Wheres(o);
            Assert.Contains(" in Nursery", w[0]);
            Assert.Equal(0, Fear(w[0]));
            int chest = Fear(w[1]);
            Assert.True(chest == 0 || chest == 25, w[1]);
            Assert.Contains("view Nursery Figure: it lunges at you, screaming", o);
            int scared = Fear(w[3]);
            Assert.Equal(chest + 25, scared);
            var dark = w.Skip(4).Take(6).FirstOrDefault(x => x.Contains("lights off"));
            Assert.NotNull(dark);
            Assert.Contains("the lights are out", o.Split("> screen").Last());
            Assert.Equal(scared - 40, Fear(w.Last()));
        }

        [Fact]
        public void J22_EnemiesThatSeeThePlayerRaiseFearOnce()
        {
            var w = Wheres(GameRun.Run(StartRun + ToInfirmary + "wait 3\n" + CloseTips + "where\nwait 2\nwhere\nquit"));
            Assert.Contains("Ghoul(Clone)", w[0]);
            Assert.Equal(26, Fear(w[0]));
            Assert.Equal(26, Fear(w[1]));
        }

        [Fact]
        public void J23_FearHeldAt100BringsTheHandWhoseScareKills()
        {
            var o = GameRun.Run(StartRun + StareIntoTheMirror + "where\nwait 5\nscreen\nwait 5.5\nscreen\nwait 3\nwhere\nwait 2\nscreen\nquit");
            var w = Wheres(o);
            var s = o.Split("> screen").Skip(1).ToArray();
            Assert.Equal(100, Fear(w[0]));
            Assert.Contains("whispers fill your head", s[0]);
            Assert.DoesNotContain("Hand of Death", s[0]);
            Assert.Contains("view Hand of Death: a black hand closes on your shoulder", s[1]);
            Assert.Contains("fear 0,", w[1]);
            Assert.Contains("Game Over Text: text: \"You are dead\"", s[2]);
        }

        [Fact]
        public void J23_AScareBelow100PlaysAndEndsAndPlayGoesOn()
        {
            var o = GameRun.Run(StartRun + ToNursery + OpenToyChest + WakeTheFigure + "where\n" + Hold("Move Vertical", 1f, -1) + "wait 0.3\nwhere\nquit");
            var w = Wheres(o);
            Assert.Contains("view Nursery Figure: a shape stirs in the dark before you", o);
            Assert.True(Fear(w[1]) >= 25 && Fear(w[1]) < 100, w[1]);
            Assert.Contains(" in Nursery", w[2]);
            Assert.DoesNotContain("You are dead", o);
            float Z(string x) => float.Parse(Regex.Match(x, @"player \([^,]+, [^,]+, (-?[\d.]+)\)").Groups[1].Value, System.Globalization.CultureInfo.InvariantCulture);
            Assert.True(Z(w[2]) < Z(w[1]) - 0.5f, w[2]);
        }

        [Fact]
        public void J24_ClearingTheRoomRescuesTheLeaningSurvivorWhoHandsAnItemOnceHelpedUp()
        {
            var o = GameRun.Run(StartRun + TakeTheHandgun + ToInfirmary + "screen\nwait 3\n" + CloseTips + Shoot + "wait 0.3\nwhere\nscreen\n" +
                                "press \"Reset Camera\"\nwait 1\n" + Hold("Move Vertical", 3.6f) + "wait 0.3\npress Interact\nwait 2\n" +
                                Repeat(4, "press Interact\nwait 1\nscreen\n") + "press Confirm\nwait 1\n" + CloseTips + "press Inventory\nwait 1\nscreen\nquit");
            var s = o.Split("> screen").Skip(1).ToArray();
            Assert.Contains("view Survivor Marta: cowers against the wall, wounded", s[0]);
            Assert.DoesNotContain("Ghoul(Clone)", Wheres(o).Last());
            Assert.Contains("view Survivor Marta: leans on the wall, wounded, reaching out to you", s[1]);
            Assert.Contains("view Survivor Marta Rescued: stands, wounded", s[2]);
            Assert.Matches("Interaction Message/Text: text: \"(You came back for me|Thank you|You're real)", string.Join("", s));
            Assert.Contains("Pickup/Question: text: \"Take this?\"", o);
            // The item handed over is new in the inventory (marked so).
            Assert.Matches(@"Slot\(Clone\)/Icon: image (Pills|Medkit|Handgun Ammo|Shells|Bandage) Icon\n([^\n]*\n)?[^\n]*Slot\(Clone\)/New: image New", s.Last());
        }

        // A profile that has played before with tips turned off (no tip pauses the run).
        static readonly Lazy<string> NoTips = new Lazy<string>(() =>
        {
            var dir = GameRun.NewDataDir();
            GameRun.Run("wait 2\npress Confirm\nwait 3\npress Cancel\nwait 3\nquit", dir);
            var save = JsonNode.Parse(File.ReadAllText(Path.Combine(dir, "SaveFile.es3")));
            save["RMSP_Config"]["value"]["GameSettings"]["ShowTips"] = 2;
            return save.ToJsonString();
        });

        static string RunWithoutTips(string commands)
        {
            var dir = GameRun.NewDataDir();
            File.WriteAllText(Path.Combine(dir, "SaveFile.es3"), NoTips.Value);
            return GameRun.Run(commands + "quit", dir);
        }

        [Fact]
        public void TheDeadInTheAtticFrightenAndAJarredHeartBurntInTheFurnaceCalms()
        {
            // Up from the nursery to the attic; the jar to the left of the door, the wardrobe at the back, the furnace on the right.
            var toAttic = ToNursery + Hold("Move Horizontal", 2.6f, -1) + Hold("Move Vertical", 1.8f) + "wait 0.3\npress Interact\nwait 1.5\n";
            var o = RunWithoutTips(StartRun + toAttic + "where\nscreen\n" + Hold("Move Horizontal", 1.2f, -1) + "wait 0.3\npress Interact\nwait 1\npress Confirm\nwait 1\n" +
                                   Hold("Move Vertical", 1.9f) + "wait 0.3\nscreen\npress Interact\nwait 1\npress Interact\nwait 1\nscreen\npress Interact\nwait 1.5\nwhere\n" +
                                   Hold("Move Vertical", 1.3f, -1) + Hold("Move Horizontal", 2f) + "wait 0.3\npress Interact\nwait 1.5\nwhere\n");
            var w = Wheres(o);
            var s = o.Split("> screen").Skip(1).ToArray();
            Assert.Contains(" in Attic", w[0]);
            Assert.Matches("view Hanged Survivor: (Elena|Ines) hangs from the ceiling, swaying", s[0]);
            Assert.DoesNotContain("Dead Survivor", s[1]);
            Assert.Contains("The wardrobe door creaks open...", s[2]);
            Assert.Contains("view Dead Survivor: Pablo lies dead in a pool of blood", s[2]);
            Assert.Equal(15, Fear(w[1]));
            Assert.Equal(0, Fear(w[2]));
        }
    }
}
