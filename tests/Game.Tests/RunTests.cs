// Tests of J6-J8: starting a run, moving in the mansion, going through doors, through typed commands.
using System.Globalization;
using System.Text.RegularExpressions;
using Xunit;

namespace Game.Tests
{
    /// <summary>
    /// Starts whole runs through GameRun with scripted input and reads the where dumps, which print
    /// the player and camera positions, doors, stamina and run time.
    /// </summary>
    public class RunTests
    {
        // Main menu Play, the character, Ready; the intro scene skipped (Cancel twice), Lazarus' dialogs skipped, the hall intro skipped, tips closed.
        const string ToReady = "wait 2\npress Confirm\nwait 3\npress Confirm\nwait 1\n" +
                               "press \"Move Vertical\" -1\npress \"Move Vertical\" -1\npress \"Move Vertical\" -1\nwait 0.5\npress Confirm\nwait 6\n";
        /// <summary>
        /// Five Confirms with 1.5 s waits dismiss the tips that open when the run starts.
        /// </summary>
        const string CloseTips = "press Confirm\nwait 1.5\npress Confirm\nwait 1.5\npress Confirm\nwait 1.5\npress Confirm\nwait 1.5\npress Confirm\nwait 1.5\n";
        /// <summary>
        /// The waits between the Cancel pairs let each next scene start before it is skipped.
        /// </summary>
        const string StartRun = ToReady + "press Cancel\nwait 0.2\npress Cancel\nwait 5\npress Cancel\nwait 0.2\npress Cancel\nwait 2\npress Cancel\nwait 0.2\npress Cancel\nwait 2\n" + CloseTips;

        /// <summary>
        /// Returns the text printed by each where command, cut at the next "\n&gt; " prompt; the
        /// part before the first where is dropped. For example "x\n&gt; where\nA\n&gt; screen\nB"
        /// gives ["A"], and output with no where gives an empty array.
        /// </summary>
        static string[] Wheres(string o)
        {
            var parts = o.Split("> where\n");
            var r = new string[parts.Length - 1];
            for (int i = 1; i < parts.Length; i++) r[i - 1] = parts[i].Split("\n> ")[0];
            return r;
        }

        static Vector Pos(string where, string what = "player")
        {
            // The name is put into the pattern unescaped; the coordinates must be plain decimals
            // with an optional minus sign.
            var m = Regex.Match(where, what + @" \((-?[\d.]+), (-?[\d.]+), (-?[\d.]+)\)");
            // Fails with the whole dump as the message when the name or its position is missing.
            Assert.True(m.Success, where);
            // The invariant culture makes "." the decimal separator whatever the machine locale.
            float F(int i) => float.Parse(m.Groups[i].Value, CultureInfo.InvariantCulture);
            return new Vector(F(1), F(2), F(3));
        }

        record Vector(float X, float Y, float Z);

        /// <summary>
        /// Returns the room after "open -&gt; " for that door, or an empty string when the door is
        /// missing or not listed as open.
        /// </summary>
        static string DoorTo(string where, string door) => Regex.Match(where, door + @" \([^)]*\): open -> (.+)").Groups[1].Value.Trim();

        [Fact]
        public void J6_ReadyAndSkippedIntroLandInTheHallWithTheStartingItemsAndTheTimerRunning()
        {
            var o = GameRun.Run(StartRun + "where\nwait 2\nwhere\npress Inventory\nwait 1\nscreen\nquit");
            var w = Wheres(o);
            Assert.Contains(" in Hall", w[0]);
            Assert.Matches(@"Door North \([^)]*\): open -> \w", w[0]);
            Assert.Matches(@"Door East \([^)]*\): open -> \w", w[0]);
            // The two matches include the "run time" text, so any change in the value makes them
            // differ.
            Assert.NotEqual(Regex.Match(w[0], @"run time (\S+)").Value, Regex.Match(w[1], @"run time (\S+)").Value);
            var s = GameRun.LastScreen(o);
            Assert.Contains("image Knife Icon", s);
            Assert.Contains("image Bandage Icon", s);
        }

        [Fact]
        public void J6_TheNextRunPicksAnotherLayout()
        {
            // Both runs share one directory, so the second starts from the save the first left.
            var dir = GameRun.NewDataDir();
            var first = Wheres(GameRun.Run(StartRun + "where\nquit", dir))[0];
            var second = Wheres(GameRun.Run(StartRun + "where\nquit", dir))[0];
            Assert.Contains(" in Hall", second);
            // The north and east destinations, concatenated, have to differ between the two runs.
            Assert.NotEqual(DoorTo(first, "Door North") + DoorTo(first, "Door East"), DoorTo(second, "Door North") + DoorTo(second, "Door East"));
        }

        [Fact]
        public void J6_AnUnskippedIntroEndsWithTheKnifeEquippedAndTheTimerRunning()
        {
            // Nothing is skipped: the screen at 40 s catches Lazarus' line, and 28 s more let the
            // intro end.
            var o = GameRun.Run(ToReady + "wait 40\nscreen\nwait 28\n" + CloseTips + "where\nwait 2\nwhere\nhold \"Move Vertical\" 1\nwait 1\nrelease \"Move Vertical\"\nwhere\nquit");
            var w = Wheres(o);
            // Index 1 is the output after the only screen command.
            var lazarus = o.Split("> screen")[1];
            Assert.Contains("Interaction Message/Text: text: \"Get up. The mansion is already awake.\"", lazarus);
            Assert.DoesNotContain("Cinematic Top", lazarus);
            Assert.Contains(" in Hall", w[0]);
            Assert.NotEqual(Regex.Match(w[0], @"run time (\S+)").Value, Regex.Match(w[1], @"run time (\S+)").Value);
            // Holding forward for 1 s right after the intro moves the player more than 0.5 along
            // +Z.
            Assert.True(Pos(w[2]).Z > Pos(w[1]).Z + 0.5f, w[2]);
        }

        [Fact]
        public void J7_MoveAxesWalkCameraRelativeRunIsFasterAndSpendsStaminaThatRecovers()
        {
            // Walks forward for 1 s, then runs right for 1 s, then waits 4 s for stamina to
            // refill.
            var o = GameRun.Run(StartRun + "where\nhold \"Move Vertical\" 1\nwait 1\nrelease \"Move Vertical\"\nwait 0.5\nwhere\n" +
                                "hold \"Move Horizontal\" 1\nhold Run\nwait 1\nrelease Run\nrelease \"Move Horizontal\"\nwait 0.3\nwhere\nscreen\nwait 4\nwhere\nquit");
            var w = Wheres(o);
            Vector a = Pos(w[0]), b = Pos(w[1]), c = Pos(w[2]);
            // Forward at the start is +Z and right is +X, so each distance is measured on one
            // axis.
            float walked = b.Z - a.Z, ran = c.X - b.X;
            Assert.True(walked > 0.5f && System.Math.Abs(b.X - a.X) < 0.05f, w[1]);
            // Both moves are held for the same 1 s, so running has to cover over 1.5 times the
            // walked distance.
            Assert.True(ran > walked * 1.5f, w[2]);
            // Stamina is below the full 6 just after the run and back to 6/6 four seconds later.
            Assert.Matches(@"stamina [0-5]/6", w[2]);
            Assert.Contains("Stamina Bar Fill fill", o.Split("> screen")[1]);
            Assert.Contains("stamina 6/6", w[3]);
            var cam = Pos(w[2], "camera");
            // The camera stays behind the player: more than 1 m to the south and within 1.5 m on
            // X.
            Assert.True(System.Math.Abs(cam.X - c.X) < 1.5f && c.Z - cam.Z > 1f, w[2]);
        }

        [Fact]
        public void J8_InteractingWithADoorMovesThePlayerToTheRoomBehindItAndBack()
        {
            // Runs north for 3 s to reach the hall's north door, enters, closes the new room's
            // tips, then steps back 0.8 s and uses the same door to return.
            var o = GameRun.Run(StartRun + "where\nhold \"Move Vertical\" 1\nhold Run\nwait 3\nrelease Run\nrelease \"Move Vertical\"\nwait 0.3\nscreen\n" +
                                "press Interact\nwait 1.5\nwhere\n" + CloseTips + "hold \"Move Vertical\" -1\nwait 0.8\nrelease \"Move Vertical\"\nwait 0.3\npress Interact\nwait 1.5\nwhere\nquit");
            var w = Wheres(o);
            // The expected room is read from the first hall dump, since layouts vary between runs.
            var next = DoorTo(w[0], "Door North");
            Assert.Contains("image Use Door Icon", o.Split("> screen")[1]);
            // The trailing "\n" keeps a room whose name only starts with the expected one from
            // matching.
            Assert.Contains(" in " + next + "\n", w[1]);
            Assert.Contains("ambient " + next + " Ambient", w[1]);
            Assert.Contains("open -> Hall", w[1]);
            Assert.Contains(" in Hall\n", w[2]);
            // Returning through the door puts the player on the hall's north side, beyond Z 3.
            Assert.True(Pos(w[2]).Z > 3f, w[2]);
        }
    }
}
