using System;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Text;
using System.Text.RegularExpressions;
using Xunit;

namespace Game.Tests
{
    // J25 locks (lockpick minigame, snap gun), J26 puzzles, J27 traps. The player reads the screen between moves (a Play session).
    public class PuzzleTests
    {
        /// <summary>The game kept running between commands, as a player at the keyboard: type some, read what is printed.</summary>
        sealed class Play : IDisposable
        {
            readonly Process p;
            public Play()
            {
                var psi = new ProcessStartInfo("dotnet") { RedirectStandardInput = true, RedirectStandardOutput = true, RedirectStandardError = true, UseShellExecute = false };
                foreach (var a in new[] { Path.Combine(AppContext.BaseDirectory, "Game.dll"), "--data", GameRun.NewDataDir(), "--seed", "1" }) psi.ArgumentList.Add(a);
                p = Process.Start(psi);
                p.BeginErrorReadLine();
                Do(ToMansion);
            }

            /// <summary>Types the commands and returns what they printed.</summary>
            public string Do(string commands)
            {
                p.StandardInput.Write(commands.Trim() + "\nframes 0\n");
                p.StandardInput.Flush();
                var sb = new StringBuilder();
                for (string line; (line = p.StandardOutput.ReadLine()) != null && line != "> frames 0";) sb.AppendLine(line);
                return sb.ToString();
            }

            public void Dispose()
            {
                try { p.StandardInput.Write("quit\n"); p.StandardInput.Close(); if (!p.WaitForExit(20000)) p.Kill(true); } catch { }
                p.Dispose();
            }
        }

        // Tips off and the run started: options (Tips: Never, saved), Play, the character, Ready, the intro and Lazarus' dialogs skipped, the getting up played out.
        const string ToMansion = "wait 2\npress \"Move Vertical\" -1\npress Confirm\nwait 1\npress \"Move Vertical\" -1\nwait 0.2\npress \"Move Vertical\" -1\nwait 0.2\n" +
            "press \"Move Horizontal\" -1\nwait 0.2\npress Cancel\nwait 0.5\npress Confirm\nwait 1\npress \"Move Vertical\" 1\npress Confirm\nwait 3\npress Confirm\nwait 1\n" +
            "press \"Move Vertical\" 1\nwait 0.5\npress Confirm\nwait 6\npress Cancel\nwait 0.3\npress Cancel\nwait 5\npress Cancel\nwait 0.2\npress Cancel\nwait 18";
        static string Walk(string axis, float value, float seconds) => $"hold \"{axis}\" {value}\nwait {seconds}\nrelease \"{axis}\"\nwait 0.3\n";
        static readonly System.Globalization.CultureInfo Inv = System.Globalization.CultureInfo.InvariantCulture;

        static float[] Xz(string where, string what)
        {
            var m = Regex.Match(where, what + @" \((-?[\d.]+), -?[\d.]+, (-?[\d.]+)\)");
            return new[] { float.Parse(m.Groups[1].Value, Inv), float.Parse(m.Groups[2].Value, Inv) };
        }

        /// <summary>
        /// Walks to the point (dx east, dz north) of one of the room's doors, reading `where` and steering by the camera
        /// as a player does (the move axes are camera-relative).
        /// </summary>
        static string GoTo(Play g, string door, float dx, float dz, float lookX = 0, float lookZ = 0)
        {
            string w = g.Do("where");
            var d = Xz(w, door);
            for (int i = 0; i < 5; i++)
            {
                var pl = Xz(w, "player"); var cam = Xz(w, "camera");
                float ex = d[0] + dx - pl[0], ez = d[1] + dz - pl[1], dist = (float)Math.Sqrt(ex * ex + ez * ez);
                bool turn = dist < 0.15f;
                if (turn && lookX == 0 && lookZ == 0) break;
                // Arrived: a tap toward the look direction turns the player to it.
                if (turn) (ex, ez, dist) = (lookX, lookZ, (float)Math.Sqrt(lookX * lookX + lookZ * lookZ));
                float fx = pl[0] - cam[0], fz = pl[1] - cam[1], fl = (float)Math.Sqrt(fx * fx + fz * fz);
                fx /= fl; fz /= fl;
                float v = (ex * fx + ez * fz) / dist, h = (ex * fz - ez * fx) / dist, t = turn ? 0.05f : Math.Max(0.25f, (dist + 0.2f) / 1.46f);
                w = g.Do($"hold \"Move Vertical\" {v.ToString(Inv)}\nhold \"Move Horizontal\" {h.ToString(Inv)}\nwait {t.ToString(Inv)}\n" +
                         "release \"Move Vertical\"\nrelease \"Move Horizontal\"\nwait 0.4\nwhere");
                if (turn) break;
            }
            return w;
        }

        const string Take = "press Interact\nwait 1\npress Confirm\nwait 1\n";
        // Hall -> storage room (west), its lockpicks and snap gun taken, then up to the locked cabinet.
        static void ToCabinet(Play g)
        {
            Through(g, "Door West", 1f, 0f);
            g.Do(Take + Take);
            GoTo(g, "Door East", -2.4f, 0f, -1f, 0f);
        }

        /// <summary>Opens the inventory (two slots a row), finds the item by the name it shows, and uses it.</summary>
        static string Use(Play g, string item, bool open = true)
        {
            var s = g.Do((open ? "press Inventory\nwait 1.5\n" : "") + "press \"Move Vertical\" 1\nwait 0.5\npress \"Move Vertical\" 1\nwait 0.5\npress \"Move Horizontal\" -1\nwait 0.5\nscreen");
            for (int slot = 0; slot < 8 && !s.Contains("Info/Title: text: \"" + item + "\""); slot++)
                s = g.Do((slot % 2 == 0 ? "press \"Move Horizontal\" 1\n" : "press \"Move Vertical\" -1\nwait 0.5\npress \"Move Horizontal\" -1\n") + "wait 0.5\nscreen");
            return g.Do("press Confirm\nwait 0.5\npress Confirm\nwait 2\nscreen");
        }

        const string Close = "press Confirm\nwait 0.5\npress Confirm\nwait 1.5\n";
        static void ToCardRoom(Play g) => Through(g, "Door South", 0f, 1f);
        static string Through(Play g, string door, float dx, float dz) => GoTo(g, door, dx, dz, -dx, -dz) + g.Do("press Interact\nwait 3\nwhere");
        static int Health(string where) => int.Parse(Regex.Matches(where, @"health (\d+)").Last().Groups[1].Value);
        static string Items(string where) => where.Substring(where.LastIndexOf("items:"));

        static readonly string[] Symbols = { "Wind", "Leaf", "Water", "Fire" };

        // The newest file in the inventory's files tab.
        const string ReadFile = "press Inventory\nwait 1.5\npress \"Next Tab\"\nwait 1\nscreen\npress Inventory\nwait 1\n";

        /// <summary>
        /// In the card room: turns the cards over (their photo goes to the files), reads the photo, then sets the stand's
        /// wheels to the given symbols (null: the answer the photo shows).
        /// </summary>
        static string Stand(Play g, Func<string[], string[]> answer = null)
        {
            var s = g.Do("press Interact\nwait 2\n" + Close + ReadFile);
            var cards = Regex.Matches(s, @"photo Cards: .*").Select(m => Regex.Matches(m.Value, @"Card (\d): (\w+)")).Single()
                .OrderBy(m => m.Groups[1].Value).Select(m => m.Groups[2].Value).ToArray();
            Assert.Equal(4, cards.Length);
            g.Do(Walk("Move Vertical", 1, 1.3f));
            s = g.Do("press Interact\nwait 1\nscreen");
            var now = Regex.Matches(s, @"wheel \d (\w+)").Select(m => m.Groups[1].Value).ToArray();
            var want = (answer ?? (c => c))(cards);
            var keys = new StringBuilder();
            for (int w = 0; w < 4; w++)
            {
                for (int n = (Array.IndexOf(Symbols, want[w]) - Array.IndexOf(Symbols, now[w]) + 4) % 4; n > 0; n--) keys.Append("press \"Move Vertical\" 1\nwait 0.3\n");
                keys.Append("press Confirm\nwait 0.5\n");
            }
            return g.Do(keys + "wait 1\nscreen\nwait 4\nwhere");
        }

        static string Lock(string screen) => Regex.Match(screen, @"view Lock: (.*)").Groups[1].Value;
        static int[] PinsSet(string screen) => Regex.Match(screen, @"pins set: (.*)").Groups[1].Value.Split(' ').Where(s => s != "none" && s != "").Select(int.Parse).ToArray();

        enum Pin { Set, Wrong, Closed }

        /// <summary>Moves the pick under the pin (it rises by itself) and tries to set it.</summary>
        static Pin TryPin(Play g, ref int at, int pin)
        {
            var moves = new StringBuilder();
            for (; at < pin; at++) moves.Append("press \"Move Horizontal\" -1\nwait 0.5\n");
            for (; at > pin; at--) moves.Append("press \"Move Horizontal\" 1\nwait 0.5\n");
            int before = PinsSet(g.Do(moves + "wait 0.3\nscreen")).Length;
            var s = g.Do("press Confirm\nwait 0.1\nscreen");
            g.Do("wait 1");
            return Lock(s) == "" ? Pin.Closed : PinsSet(s).Length > before ? Pin.Set : Pin.Wrong;
        }

        /// <summary>
        /// Sets the pins as a player would: those already learnt, then each next one found by trying the free pins in turn.
        /// True when all five are set (the lock opens); false when the pick broke. `order` keeps what was learnt.
        /// </summary>
        static bool SolveLock(Play g, System.Collections.Generic.List<int> order)
        {
            int at = 1, known = order.Count;
            for (int i = 0; i < known; i++) if (TryPin(g, ref at, order[i]) != Pin.Set) return false;
            while (order.Count < 5)
            {
                var r = Pin.Wrong;
                foreach (var pin in Enumerable.Range(1, 5).Except(order).ToArray())
                    if ((r = TryPin(g, ref at, pin)) != Pin.Wrong) { if (r == Pin.Set) order.Add(pin); break; }
                if (r != Pin.Set) return false;
            }
            return true;
        }

        [Fact]
        public void J25_LockpickOpensTheMinigameAndSolvingItsPinsUnlocksTheCabinet()
        {
            using var g = new Play();
            ToCabinet(g);
            var s = Use(g, "Lockpick");
            Assert.Contains("view Lock: a lock with five pins; the pick is under pin 1", s);
            Assert.Contains("text: \"Set pin\"", s);
            var order = new System.Collections.Generic.List<int>();
            // A pick breaks after five wrong pins; the second one starts from what the first taught.
            if (!SolveLock(g, order)) { Use(g, "Lockpick"); Assert.True(SolveLock(g, order)); }
            s = g.Do("wait 1\nscreen");
            Assert.DoesNotContain("view Lock", s);
            s = g.Do("press Interact\nwait 1\nscreen\npress Confirm\nwait 0.5\npress Confirm\nwait 1\nwhere");
            Assert.Contains("The cabinet opens", s);
            Assert.Contains("Medkit", s.Substring(s.LastIndexOf("items:")));
        }
    
        [Fact]
        public void J25_FiveWrongPinsBreakThePick()
        {
            using var g = new Play();
            ToCabinet(g);
            Use(g, "Lockpick");
            int at = 1, pin = 1, wrong = 0;
            for (var r = Pin.Set; r != Pin.Closed && wrong < 6;)
                if ((r = TryPin(g, ref at, pin)) == Pin.Set) pin++; else wrong++;
            Assert.Equal(5, wrong);
            // The pick broke: one of the two is left.
            Assert.Matches("image Lockpick Icon\\s+[^\\n]*/Quantity: text: \"1\"", g.Do("press Inventory\nwait 1.5\nscreen"));
        }

        [Fact]
        public void J25_TheSnapGunOpensTheLockOrFailsAndThenTheLockTakesAPick()
        {
            using var g = new Play();
            ToCabinet(g);
            // The character's snap gun goes to work on the lock at once (its animation's CheckUnlock decides).
            var s = g.Do("press Interact\nwait 2\nscreen\nwait 0.5\nscreen\nwait 0.5\nscreen\nwait 0.5\nscreen\nwait 0.5\nscreen");
            bool opened = s.Contains("image Lock Opened");
            Assert.True(opened ^ s.Contains("image Snap Gun Failed"));
            s = g.Do("wait 1\npress Interact\nwait 1.5\nscreen");
            if (opened) Assert.Contains("The cabinet opens", s);
            else Assert.Contains("view Lock: a lock with five pins", Use(g, "Lockpick", false));
        }

        [Fact]
        public void J26_TheCardsShowTheStandsAnswerWhichOpensItsCompartmentAndCountsTheRoomsPuzzle()
        {
            using var g = new Play();
            ToCardRoom(g);
            Assert.Contains("image MapPuzzle", g.Do("press Map\nwait 1.5\nscreen\npress Map\nwait 1"));
            var w = Stand(g);
            Assert.Contains("Sheet Music", Items(w));
            Assert.Contains("image Sheet Music Icon", g.Do(Take + "press Inventory\nwait 1.5\nscreen\npress Inventory\nwait 1"));
            Assert.DoesNotContain("image MapPuzzle", g.Do("press Map\nwait 1.5\nscreen"));
        }

        [Fact]
        public void J26_AWrongAnswerResetsTheWheelsAndOpensNothing()
        {
            using var g = new Play();
            ToCardRoom(g);
            var w = Stand(g, cards => cards.Select((c, i) => i == 0 ? Symbols[(Array.IndexOf(Symbols, c) + 1) % 4] : c).ToArray());
            Assert.DoesNotContain("Sheet Music", Items(w));
            Assert.DoesNotContain("pushed in", g.Do("screen"));
        }

        [Fact]
        public void J6_ARolledWeaponLiesInARoomExploredAfterFiveOthers()
        {
            using var g = new Play();
            // Card room, study, gallery, storage room and dining room explored (layout 4), then the kitchen.
            string w = "";
            foreach (var side in "SEWWNNWEEN")
                w = Through(g, "Door " + side switch { 'S' => "South", 'E' => "East", 'W' => "West", _ => "North" }, side == 'E' ? -1f : side == 'W' ? 1f : 0f, side == 'N' ? -1f : side == 'S' ? 1f : 0f);
            Assert.Matches(@"in Kitchen\n(.*\n)*items:\n(.*\n)*  (Pipe|Bat|Handgun) \(", w.Split("> where").Last());
        }

        [Fact]
        public void J26_TheSafeOpensWithTheCodeOfItsNote()
        {
            using var g = new Play();
            ToCardRoom(g);
            Through(g, "Door East", -1f, 0f);
            var s = g.Do("press Interact\nwait 1.5\nscreen");
            var moves = Regex.Matches(s, @"Move(\d)/(Direction|Steps): image (Turn (\w+)|Steps (\d+))").GroupBy(m => m.Groups[1].Value).OrderBy(x => x.Key)
                .Select(x => (left: x.Any(m => m.Groups[4].Value == "Left"), steps: int.Parse(x.First(m => m.Groups[5].Success).Groups[5].Value))).ToArray();
            Assert.Equal(4, moves.Length);
            g.Do("press Cancel\nwait 1\npress Cancel\nwait 1");
            GoTo(g, "Door West", 2.6f, 0f, 1f, 0f);
            var keys = new StringBuilder("press Interact\nwait 1\n");
            foreach (var (left, steps) in moves)
                for (int i = 0; i < steps; i++) keys.Append(left ? "press \"Move Horizontal\" -1\nwait 0.25\n" : "press \"Move Horizontal\" 1\nwait 0.25\n");
            var w = g.Do(keys + "press Confirm\nwait 4\nscreen\nwhere");
            Assert.Contains("Pills", Items(w));
            // Taken, then the safe looked into again: it stays open and gives nothing more.
            var again = g.Do("press Interact\nwait 1\npress Confirm\nwait 1\n" + "press Interact\nwait 1\npress Cancel\nwait 4\nwhere");
            Assert.DoesNotContain("Pills", Items(again));
        }

        [Fact]
        public void J26_TheGalleryClockNamesTheTwoPaintingsThatOpenTheVault()
        {
            using var g = new Play();
            ToCardRoom(g);
            Through(g, "Door West", 1f, 0f);
            var s = g.Do("press Interact\nwait 2\n" + Close + ReadFile);
            var hands = Regex.Match(s, @"photo Gallery Clock: .*hour hand points at (\d+), the minute hand at (\d+)");
            Assert.True(hands.Success);
            foreach (var n in new[] { int.Parse(hands.Groups[1].Value), int.Parse(hands.Groups[2].Value) })
            {
                double a = n * Math.PI / 6;
                GoTo(g, "Door North", 0.55f * (float)Math.Sin(a), -5f + 0.55f * (float)Math.Cos(a), (float)Math.Sin(a), (float)Math.Cos(a));
                g.Do("press Interact\nwait 1");
            }
            var w = g.Do("wait 4\nwhere");
            Assert.Contains("Coins", Items(w));
        }

        [Fact]
        public void J27_TheSpikesHurtThePlayerOnThemAndNotBesideThem()
        {
            using var g = new Play();
            ToCabinet(g);
            Through(g, "Door North", 0f, -0.8f);
            var w = g.Do("wait 3\nwhere");
            Assert.Contains("in Trap Room", w);
            Assert.Equal(100, Health(w));
            GoTo(g, "Door South", 0f, 3f);
            w = g.Do("wait 2.5\nwhere");
            Assert.True(Health(w) < 100, w);
        }
    
        [Fact]
        public void J26_ThePianoPlayedWithTheSheetMusicMovesTheArmorAndOpensItsDoor()
        {
            using var g = new Play();
            ToCardRoom(g);
            Stand(g);
            g.Do(Take);
            var w = Through(g, "Door South", 0f, 1f);
            Assert.Contains("locked by a puzzle -> Trap Room", w);
            Assert.Contains("The music stand is empty.", g.Do("press Interact\nwait 1.5\nscreen\n" + Close));
            Use(g, "Sheet music", false);
            var s = g.Do(Close + "press Interact\nwait 1.5\nscreen");
            Assert.Contains("Do you want to play the piano?", s);
            w = g.Do("press Confirm\nwait 35\nwhere");
            Assert.Contains("open -> Trap Room", w);
            GoTo(g, "Door East", -1f, -0.6f, 0f, -1f);
            Assert.Contains("view Armor: a suit of armor, moved aside from a passage", g.Do("screen"));
        }
    }
}
