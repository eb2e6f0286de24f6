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
                p.ErrorDataReceived += (_, e) => { if (e.Data != null) lock (Log) Log.AppendLine(e.Data); };
                p.BeginErrorReadLine();
                Do(ToMansion);
            }

            public readonly StringBuilder Log = new StringBuilder();

            /// <summary>Types the commands and returns what they printed.</summary>
            public string Do(string commands)
            {
                p.StandardInput.Write(commands.Trim() + "\nframes 0\n");
                p.StandardInput.Flush();
                var sb = new StringBuilder();
                for (string line; (line = p.StandardOutput.ReadLine()) != null && line != "> frames 0";) sb.AppendLine(line);
                lock (Log) Log.Append(sb);
                return sb.ToString();
            }

            public string Screen() => Do("screen");

            public void Dispose()
            {
                File.WriteAllText("/tmp/pz/log.txt", Log.ToString());
                try { p.StandardInput.Write("quit\n"); p.StandardInput.Close(); if (!p.WaitForExit(20000)) p.Kill(true); } catch { }
                p.Dispose();
            }
        }

        // Tips off and the run started: options (Tips: Never, saved), Play, the character, Ready, the intro and the getting up skipped.
        const string ToMansion = "wait 2\npress \"Move Vertical\" -1\npress Confirm\nwait 1\npress \"Move Vertical\" -1\nwait 0.2\npress \"Move Vertical\" -1\nwait 0.2\n" +
            "press \"Move Horizontal\" -1\nwait 0.2\npress Cancel\nwait 0.5\npress Confirm\nwait 1\npress \"Move Vertical\" 1\npress Confirm\nwait 3\npress Confirm\nwait 1\n" +
            "press \"Move Vertical\" 1\nwait 0.5\npress Confirm\nwait 6\npress Cancel\nwait 0.3\npress Cancel\nwait 18";
        static string Walk(string axis, float value, float seconds) => $"hold \"{axis}\" {value}\nwait {seconds}\nrelease \"{axis}\"\nwait 0.3\n";
        const string Take = "press Interact\nwait 1\npress Confirm\nwait 1\n";
        // Hall -> storage room (west), its lockpicks and snap gun taken, then up to the locked cabinet.
        static readonly string ToCabinet = Walk("Move Vertical", 1, 1.5f) + Walk("Move Horizontal", -1, 2.7f) + "press Interact\nwait 3\n" + Take + Take + Take + Walk("Move Vertical", 1, 0.9f);
        // Inventory: the first lockpick (second row), Use.
        const string UseLockpick = "press Inventory\nwait 1.5\npress \"Move Vertical\" -1\nwait 0.5\npress Confirm\nwait 0.5\npress Confirm\nwait 2\n";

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
            g.Do(ToCabinet);
            var s = g.Do(UseLockpick + "screen");
            Assert.Contains("view Lock: a lock with five pins; the pick is under pin 1", s);
            Assert.Contains("text: \"Set pin\"", s);
            var order = new System.Collections.Generic.List<int>();
            // A pick breaks after five wrong pins; the second one starts from what the first taught.
            if (!SolveLock(g, order)) { g.Do(UseLockpick); Assert.True(SolveLock(g, order)); }
            s = g.Do("wait 1\nscreen");
            Assert.DoesNotContain("view Lock", s);
            s = g.Do("press Interact\nwait 1\nscreen\npress Confirm\nwait 0.5\npress Confirm\nwait 1\nwhere");
            Assert.Contains("The cabinet opens", s);
            Assert.Contains("Medkit", s.Substring(s.LastIndexOf("items:")));
        }
    }
}
