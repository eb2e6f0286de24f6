// Tests of J19-J21: enemies spawning, chasing, hitting and dying, each kind's own attack, the armor boss fight.
using System;
using System.IO;
using System.Linq;
using System.Text.Json.Nodes;
using System.Text.RegularExpressions;
using Xunit;

namespace Game.Tests
{
    /// <summary>
    /// Plays scripted runs from one shared save whose settings give a known layout, walking from
    /// the hall through the kitchen into the enemy wing and reaching a room by chaining door
    /// routes. Output is searched with regexes, either over the whole text or over slices cut at an
    /// echoed command, so each test reads the first or the last matching line. Watch and Attacks
    /// repeat screen and where dumps at fixed intervals, and Healths collects each health line in
    /// the order it was dumped.
    /// </summary>
    public class EnemyTests
    {
        // A profile that has played before: tips off, and the last three layouts 4, 3 and 1, so with seed 1 the run lays out layout 2
        // (the hall's east door leads to the kitchen, whose east door opens the enemy wing).
        static readonly Lazy<string> Save = new Lazy<string>(() =>
        {
            var dir = GameRun.NewDataDir();
            GameRun.Run("wait 2\npress Confirm\nwait 3\npress Cancel\nwait 3\nquit", dir);
            var save = JsonNode.Parse(File.ReadAllText(Path.Combine(dir, "SaveFile.es3")));
            save["RMSP_Config"]["value"]["GameSettings"]["ShowTips"] = 2;
            save["RMSP_Game"]["value"]["LastLayout"] = new JsonArray(4, 3, 1);
            return save.ToJsonString();
        });

        const string Start = "wait 2\npress Confirm\nwait 3\npress Confirm\nwait 1\n" +
                             "press \"Move Vertical\" -1\npress \"Move Vertical\" -1\npress \"Move Vertical\" -1\nwait 0.5\npress Confirm\nwait 6\n" +
                             "press Cancel\nwait 0.2\npress Cancel\nwait 5\npress Cancel\nwait 0.2\npress Cancel\nwait 2\npress Cancel\nwait 0.2\npress Cancel\nwait 2\n";

        /// <summary>
        /// Holds an axis at value for the given seconds, with the time printed with a dot in any
        /// culture: Go("Move Vertical", -1, 0.5f) backs off for 0.5 s.
        /// </summary>
        static string Go(string axis, float value, float seconds) =>
            $"hold \"{axis}\" {value}\nwait {seconds.ToString(System.Globalization.CultureInfo.InvariantCulture)}\nrelease \"{axis}\"\n";

        // Running through a door: the camera looks the way the player came in, so "Move Vertical" is straight on.
        static string Door(string walk) => "hold Run\n" + walk + "release Run\nwait 0.3\npress Interact\nwait 2\n";

        // Round the hall's table: back a step, along to the east wall, up to its door.
        static readonly string Hall = Go("Move Vertical", -1, 0.5f) + Go("Move Horizontal", 1, 3f) + Go("Move Vertical", 1, 1.7f) +
                                      Go("Move Horizontal", 1, 0.15f) + "wait 0.3\npress Interact\nwait 2\n";
        /// <summary>
        /// After Hall passes the hall's east door, a 2.1 s run crosses the kitchen to its east
        /// door.
        /// </summary>
        static readonly string ToEastCorridor = Start + Hall + Door(Go("Move Vertical", 1, 2.1f));
        /// <summary>
        /// Ahead, Left and Right take the next room's door straight on, or after 0.6 s forward and
        /// 0.8 s to one side; J20 chains them to reach each enemy's room.
        /// </summary>
        static readonly string Ahead = Door(Go("Move Vertical", 1, 1.6f));
        static readonly string Left = Door(Go("Move Vertical", 1, 0.6f) + Go("Move Horizontal", -1, 0.8f));
        static readonly string Right = Door(Go("Move Vertical", 1, 0.6f) + Go("Move Horizontal", 1, 0.8f));

        /// <summary>
        /// Each run gets a new directory with a copy of the shared save, so no save from an earlier
        /// run carries over.
        /// </summary>
        static string Run(string commands)
        {
            var dir = GameRun.NewDataDir();
            File.WriteAllText(Path.Combine(dir, "SaveFile.es3"), Save.Value);
            return GameRun.Run(commands + "quit", dir);
        }

        /// <summary>
        /// Gives (int)(seconds / step) rounds of wait, screen and where: Watch(4) gives 8, and so
        /// does Watch(8, 1f).
        /// </summary>
        static string Watch(float seconds, float step = 0.5f) =>
            string.Concat(Enumerable.Repeat($"wait {step.ToString(System.Globalization.CultureInfo.InvariantCulture)}\nscreen\nwhere\n", (int)(seconds / step)));

        /// <summary>
        /// Aims, attacks count times a second apart with a screen and a where after each, then
        /// lowers the weapon.
        /// </summary>
        static string Attacks(int count) => "hold Aim\nwait 0.3\n" + string.Concat(Enumerable.Repeat("press Attack\nwait 1\nscreen\nwhere\n", count)) + "release Aim\n";

        /// <summary>
        /// Every line that starts with health, in output order, so Last() is the latest dump's.
        /// </summary>
        static int[] Healths(string o) => Regex.Matches(o, @"^health (-?\d+),", RegexOptions.Multiline).Select(m => int.Parse(m.Groups[1].Value)).ToArray();

        [Fact]
        public void J19_EnteringTheGhoulDenBringsAGhoulThatChasesAndHitsThenFlinchesAndDiesFromHitsLeavingAHeart()
        {
            var o = Run(ToEastCorridor + Left + "where\n" + Watch(4) + Attacks(12) + "wait 4\nscreen\n");
            // parts[0] is everything before the attacks; parts[1] is the attacks and all that
            // follows.
            var parts = o.Split("> hold Aim");
            Assert.Contains(" in Ghoul Den", parts[0]);
            Assert.Contains("  Ghoul(Clone) (", parts[0]);
            Assert.Matches(@"view enemy Ghoul, [\d.]+ m away: Movement", parts[0]);
            Assert.Matches(@"view enemy Ghoul, [\d.]+ m away: .*Attack", parts[0]);
            // The player must already be hurt before attacking back.
            Assert.True(Healths(parts[0]).Last() < 100, parts[0]);
            Assert.Matches(@"view enemy Ghoul, [\d.]+ m away: .*(Flinch|Stun)", parts[1]);
            Assert.Matches(@"view enemy Ghoul, [\d.]+ m away: Death", parts[1]);
            Assert.True(GameRun.LastScreen(o).Contains("view heart beating on the floor"), parts[1]);
        }

        [Fact]
        public void J19_AGhoulMetWalkingInStandsOffAtItsCapsuleAndBothSidesHitsLand()
        {
            var o = Run(ToEastCorridor + Left + "hold \"Move Vertical\" 1\nwait 1.5\n" + Attacks(8));
            // The capsules (0.4 m and 0.3 m) keep the ghoul 0.7 m off the player, not inside it.
            Assert.All(Regex.Matches(o, @"view enemy Ghoul, ([\d.]+) m away"), m => Assert.True(float.Parse(m.Groups[1].Value, System.Globalization.CultureInfo.InvariantCulture) >= 0.6f, m.Value));
            // The last health shown for the ghoul is below 100, so the player's hits landed too.
            Assert.True(int.Parse(Regex.Matches(o, @"Ghoul\(Clone\) .* health (\d+)").Last().Groups[1].Value) < 100, o);
            Assert.True(Healths(o).Last() < 100, o);
        }

        [Fact]
        public void J22_AHeartIsStompedOnce()
        {
            var o = Run(ToEastCorridor + Left + Watch(4) + Attacks(12) + "wait 1\n" + Go("Move Vertical", -1, 0.4f) + Go("Move Vertical", 1, 0.15f) +
                        "wait 0.5\nscreen\nwhere\npress Interact\nwait 2.5\nwhere\nscreen\npress Interact\nwait 2.5\nwhere\n");
            // Only fear values after the last release Aim, so the dumps from the fight are left
            // out; fears[0], [1] and [2] are compared as the values before the first stomp, after
            // it, and after the second.
            var fears = Regex.Matches(o.Substring(o.LastIndexOf("> release Aim", StringComparison.Ordinal)), @"fear (\d+),").Select(m => int.Parse(m.Groups[1].Value)).ToArray();
            // The second-to-last screen piece starts at the screen taken at the heart, before the
            // first Interact.
            Assert.Contains("Interact Prompt/Icon: image Stomp Icon", o.Split("> screen")[^2]);
            // The first stomp takes 8 fear without going below 0, so 30 becomes 22; the second
            // stomp changes nothing.
            Assert.Equal(Math.Max(0, fears[0] - 8), fears[1]);
            Assert.Equal(fears[1], fears[2]);
            Assert.DoesNotContain("Stomp Icon", GameRun.LastScreen(o));
        }

        [Fact]
        public void J20_AFlinchEndsWithItsClip()
        {
            var o = Run(ToEastCorridor + Right + Watch(3) + "hold Aim\nwait 0.3\npress Attack\n" + string.Concat(Enumerable.Repeat("wait 0.25\nscreen\n", 8)));
            // Twins view lines after the attack only, one per 0.25 s screen.
            var views = Regex.Matches(o.Substring(o.LastIndexOf("> press Attack", StringComparison.Ordinal)), @"view enemy Twins, .*").Select(m => m.Value).ToArray();
            Assert.Contains(views, v => v.Contains("+ Flinch"));
            // The flinch must show, and must be gone by the last screen, 2 s after the attack.
            Assert.DoesNotContain("+ Flinch", views.Last());
        }

        [Theory]
        [InlineData("Twins", "back face forward", "front face forward")]
        [InlineData("Combuster", ": Charge", "burst open")]
        [InlineData("Kardo", ": Throw Spikes", "view spikes flying")]
        [InlineData("Remover", ": Dash", ": Grab")]
        public void J20_EachKindDoesItsOwnAttack(string kind, string first, string then)
        {
            // Twins is behind the right door, Combuster and Kardo are one room ahead, and any
            // other kind (Remover) is two rooms ahead and then left.
            var route = kind switch { "Twins" => Right, "Combuster" => Ahead + Left, "Kardo" => Ahead + Right, _ => Ahead + Ahead + Left };
            var o = Run(ToEastCorridor + route + Watch(12, 0.2f));
            Assert.Contains("  " + kind + "(Clone) (", o);
            // The twins turns around (either face may come first); the others' second sight follows the first.
            int a = o.IndexOf(first, StringComparison.Ordinal), b = o.IndexOf(then, kind == "Twins" || a < 0 ? 0 : a, StringComparison.Ordinal);
            Assert.True(a >= 0 && b >= 0, kind + ": " + first + " then " + then + "\n" + o.Substring(Math.Max(0, o.Length - 3000)));
            Assert.True(Healths(o).Last() < 100, o);
            if (kind == "Combuster") Assert.Contains(60, Healths(o));
            // The grab holds the player where it caught them, inside the nest (x 776-784, z -4-4), and bites each time.
            if (kind == "Remover") Assert.Contains(70, Healths(o));
            // Every player line in the nest must be within 4 of x 780 and of z 0.
            if (kind == "Remover") Assert.All(Regex.Matches(o, @"player \(([\d.]+), [\d.-]+, (-?[\d.]+)\) .* in Remover Nest"), m => Assert.True(
                Math.Abs(double.Parse(m.Groups[1].Value, System.Globalization.CultureInfo.InvariantCulture) - 780) < 4 &&
                Math.Abs(double.Parse(m.Groups[2].Value, System.Globalization.CultureInfo.InvariantCulture)) < 4, m.Value));
        }

        [Fact]
        public void J21_TheArmorBossBlocksStabsAndSlashesItsBarFallsAndItsDeathTeleportsPlaysItsCutsceneAndLeavesAReward()
        {
            // Twenty-two attacks, then eight one-second dumps to cover the death and its cutscene.
            var o = Run(ToEastCorridor + Ahead + Ahead + Ahead + "where\n" + Attacks(22) + Watch(8, 1f));
            Assert.Contains("Boss Name/Name: text: \"The Hollow Armor\"", o);
            Assert.Matches(@"view enemy Armor Boss, [\d.]+ m away: .*Block", o);
            Assert.Matches(@"view enemy Armor Boss, [\d.]+ m away: Stab", o);
            // At some point the fill is below 0.6 of full.
            Assert.Matches(@"Boss Health/Fill: image Boss Health fill 0\.[0-5]", o);
            // Text from the first Death state on; the checks below read only that part.
            var death = o.IndexOf(": Death", StringComparison.Ordinal);
            Assert.True(death > 0, o.Substring(Math.Max(0, o.Length - 3000)));
            var after = o.Substring(death);
            // Boss and player are sent to the hall's end points, 2.5 m apart; the boss's fear is lifted.
            Assert.Contains("view enemy Armor Boss, 2.5 m away: Death", after);
            Assert.True(Healths(after).First() > 0);
            // Some fear under 50 after the death.
            Assert.Matches(@"fear ([0-9]|[1-4][0-9]),", after);
            // After the cutscene, the hall's room event 0 leaves the boss's reward.
            var items = Regex.Matches(after, @"items:\n((  .*\n)*)enemies:").Select(m => m.Groups[1].Value).ToArray();
            // Each where lists its items up to the enemies; the first list after the death is
            // empty, and the last is not.
            Assert.Equal("", items.First());
            Assert.NotEqual("", items.Last());
            // In the last where, the hall's door to the Guard Room is open.
            Assert.Contains(": open -> Guard Room", o.Substring(o.LastIndexOf("> where", StringComparison.Ordinal)));
        }

        [Fact]
        public void J21_TheArmorHallsDoorStaysLockedWhileTheBossLives()
        {
            // From the boss hall's entry, backs off 0.4 s and interacts with the door behind.
            var o = Run(ToEastCorridor + Ahead + Ahead + Ahead + Go("Move Vertical", -1, 0.4f) + "wait 0.3\npress Interact\nwait 2\nscreen\nwhere\n");
            var last = o.Substring(o.LastIndexOf("> screen", StringComparison.Ordinal));
            Assert.Contains("Interaction Message/Text: text: \"It is locked.\"", last);
            Assert.Contains(" in Armor Hall", last);
            Assert.Contains(": locked -> Guard Room", last);
            Assert.Matches(@"Armor Boss\(Clone\) \(.*\) health 120", last);
        }
    }
}
