/*
 * Checks tips, pausing, the ending and debug keys by running the game with scripted input and
 * reading the output split at each screen or where prompt, plus the JSON save file. Scripts are
 * built from shared pieces, with StartRun covering everything from the main menu to control of the
 * player. Several tests run the game more than once on one data directory and, between runs,
 * change settings in the save with SetShowTips, so the next run starts from those settings. The
 * debug tests run the same script with and without "-debug" and compare the outputs.
 */
using System.IO;
using System.Text.Json.Nodes;
using System.Text.RegularExpressions;
using Xunit;

namespace Game.Tests
{
    // J28 tips, J29 pause, exit and ending, J30 debug mode.
    public class TipsPauseDebugTests
    {
        // Main menu Play, the character, Ready; the intro skipped (Cancel twice), then Lazarus' dialogs, then the hall intro.
        const string ToReady = "wait 2\npress Confirm\nwait 3\npress Confirm\nwait 1\n" +
                               "press \"Move Vertical\" -1\npress \"Move Vertical\" -1\npress \"Move Vertical\" -1\nwait 0.5\npress Confirm\nwait 6\n";
        /// <summary>
        /// Each Cancel pair skips one scene; the waits let the next scene start first.
        /// </summary>
        const string SkipIntros = "press Cancel\nwait 0.2\npress Cancel\nwait 5\npress Cancel\nwait 0.2\npress Cancel\nwait 2\npress Cancel\nwait 0.2\npress Cancel\nwait 2\n";
        const string CloseTips = "press Confirm\nwait 1.5\npress Confirm\nwait 1.5\npress Confirm\nwait 1.5\npress Confirm\nwait 1.5\npress Confirm\nwait 1.5\n";
        const string StartRun = ToReady + SkipIntros + CloseTips;
        /// <summary>
        /// Interact then Confirm picks up the item in reach; a first pickup raises the inventory
        /// tip.
        /// </summary>
        const string PickUp = "press Interact\nwait 1\npress Confirm\nwait 2\n";
        // From the hall: north into the library (its tip closed), then to its east door, into the chapel.
        const string ToChapel = "hold \"Move Vertical\" 1\nhold Run\nwait 3\nrelease Run\nrelease \"Move Vertical\"\nwait 0.3\npress Interact\nwait 1.5\n" +
                                "press Confirm\nwait 1.5\npress Confirm\nwait 1.5\npress Confirm\nwait 1.5\nhold \"Move Vertical\" 1\nwait 2.2\nrelease \"Move Vertical\"\n" +
                                "hold \"Move Horizontal\" 1\nwait 1.9\nrelease \"Move Horizontal\"\nwait 0.3\npress Interact\nwait 1.5\n";

        /// <summary>
        /// Parses the whole file, both the RMSP_Config and RMSP_Game sections.
        /// </summary>
        static JsonNode Save(string dir) => JsonNode.Parse(File.ReadAllText(Path.Combine(dir, "SaveFile.es3")));

        /// <summary>
        /// Rewrites the ShowTips setting in the save; forgetSeen also clears TipsShown to an empty
        /// array.
        /// </summary>
        static void SetShowTips(string dir, int value, bool forgetSeen)
        {
            var save = Save(dir);
            save["RMSP_Config"]["value"]["GameSettings"]["ShowTips"] = value;
            if (forgetSeen) save["RMSP_Game"]["value"]["TipsShown"] = new JsonArray();
            File.WriteAllText(Path.Combine(dir, "SaveFile.es3"), save.ToJsonString());
        }

        /// <summary>
        /// Returns the n-th run time printed by a where; fewer than n+1 matches throws.
        /// </summary>
        static string RunTime(string o, int n) => Regex.Matches(o, @"run time (\S+)")[n].Groups[1].Value;

        [Fact]
        public void J28_FirstPickupShowsItsTipPagesFlipAndItIsNotShownAgainAfterARestart()
        {
            var dir = GameRun.NewDataDir();
            // After the pickup, Move Horizontal flips the tip to its second page and Confirm
            // closes it.
            var o = GameRun.Run(StartRun + PickUp + "screen\npress \"Move Horizontal\"\nwait 1\nscreen\npress Confirm\nwait 1\nscreen\nquit", dir);
            var s = o.Split("> screen");
            Assert.Contains("UITips/AlphaGroup/Page/Title: text: \"Inventory\"", s[1]);
            Assert.Contains("UITips/AlphaGroup/Pages: text: \"1/2\"", s[1]);
            Assert.Contains("UITips/AlphaGroup/Pages: text: \"2/2\"", s[2]);
            Assert.DoesNotContain("UITips", s[3]);
            // Closing the tip records "inventory" in TipsShown, which stops it showing in the next
            // run.
            Assert.Contains("inventory", Save(dir)["RMSP_Game"]["value"]["TipsShown"].ToJsonString());
            var again = GameRun.LastScreen(GameRun.Run(StartRun + PickUp + "screen\nquit", dir));
            Assert.DoesNotContain("UITips", again);
        }

        [Fact]
        public void J28_TipsBrowserListsTheTipsFlipsPagesAndWraps()
        {
            // The Tips browser is clicked from the main menu, so no run is started.
            var o = GameRun.Run("wait 2\nclick Tips\nwait 1\nscreen\npress \"Move Right\"\nwait 0.5\nscreen\npress \"Move Vertical\"\nwait 0.5\nscreen\nquit");
            var s = o.Split("> screen");
            Assert.Contains("Tips/Count: text: \"1 / 15\"", s[1]);
            Assert.Contains("TipItem(Clone)/Text: text: \"Armoured enemies\"", s[1]);
            Assert.Contains("Tips/Title: text: \"Movement\"", s[2]);
            Assert.Contains("Tips/Pages: text: \"2/2\"", s[2]);
            // Moving vertically from the first of 15 tips wraps round to the 15th.
            Assert.Contains("Tips/Count: text: \"15 / 15\"", s[3]);
            Assert.Contains("Tips/Title: text: \"Armoured enemies\"", s[3]);
        }

        [Fact]
        public void J28_ShowTipsOncePerSessionShowsASeenTipAgainAndNeverShowsNone()
        {
            var dir = GameRun.NewDataDir();
            // A first run shows the tip and closes its two pages, so it is marked as seen.
            GameRun.Run(StartRun + PickUp + "press Confirm\nwait 1.5\npress Confirm\nwait 1.5\nquit", dir);
            // With ShowTips 1 and the seen list kept, the tip still shows again.
            SetShowTips(dir, 1, false);
            Assert.Contains("Page/Title: text: \"Inventory\"", GameRun.LastScreen(GameRun.Run(StartRun + PickUp + "screen\nquit", dir)));
            // With ShowTips 2 and the seen list emptied, no tip should appear at all.
            SetShowTips(dir, 2, true);
            // CloseTips is left out because no tips are expected; the assert checks the whole
            // output.
            var o = GameRun.Run(ToReady + SkipIntros + "screen\n" + PickUp + "screen\nquit", dir);
            Assert.DoesNotContain("UITips", o);
            // The seen list stays empty, so tips that were not shown are not recorded.
            Assert.Equal("[]", Save(dir)["RMSP_Game"]["value"]["TipsShown"].ToJsonString());
        }

        [Fact]
        public void J29_PauseStopsTheTimerAndExitSavesAndReturnsToTheMainMenu()
        {
            var dir = GameRun.NewDataDir();
            // The second where comes 3 s into the pause; three upward moves reach the exit entry,
            // the first Confirm opens the confirmation and the second accepts it.
            var o = GameRun.Run(StartRun + "where\npress \"Pause Menu\"\nwait 3\nwhere\nscreen\n" +
                                "press \"Move Vertical\" -1\npress \"Move Vertical\" -1\npress \"Move Vertical\" -1\nwait 0.3\npress Confirm\nwait 1\nscreen\n" +
                                "press Confirm\nwait 4\nscreen\nquit", dir);
            // Equal times prove the timer stopped while paused.
            Assert.Equal(RunTime(o, 0), RunTime(o, 1));
            var s = o.Split("> screen");
            Assert.Contains("MenuGroup/Resume/Text: text: \"Resume\"", s[1]);
            Assert.Contains("ConfirmationMsg/Title: text: \"Exit to menu\"", s[2]);
            Assert.Contains("MenuGroup/Play/Text: text: \"Play\"", s[3]);
            Assert.DoesNotContain("Player HUD", s[3]);
            // Leaving through the menu saves the run's time, more than 1 s of it.
            Assert.True((double)Save(dir)["RMSP_Stats"]["value"]["TotalRunsTime"] > 1);
        }

        [Fact]
        public void J29_TheEndingRollsTheCreditsSkippedWithTwoPressesAndShowsTheStats()
        {
            var dir = GameRun.NewDataDir();
            // At the chapel, Interact ends the run; 12 s into the credits the first Cancel shows
            // Skip, the second skips, and 6 s later the stats appear.
            var o = GameRun.Run(StartRun + ToChapel + "screen\npress Interact\nwait 12\nscreen\npress Cancel\nwait 0.5\nscreen\npress Cancel\nwait 0.5\nscreen\nwait 6\nscreen\nquit", dir);
            var s = o.Split("> screen");
            Assert.Contains("Interact Prompt/Icon: image Catherine Icon", s[1]);
            Assert.Contains("Credits/CreditsText: text: \"A game made with care.", s[2]);
            Assert.Contains("ActionText: text: \"Skip\"", s[3]);
            Assert.Contains("CreditsText", s[3]);
            Assert.DoesNotContain("CreditsText", s[4]);
            Assert.Contains("Game Over Stats/Title: text: \"Run results\"", s[5]);
            Assert.Contains("GOS Exit/Text: text: \"Exit to menu\"", s[5]);
            var stats = Save(dir)["RMSP_Stats"]["value"];
            Assert.Equal(1, (int)stats["RunsCompleted"]);
            Assert.True((double)stats["BestTime"] > 0);
            // One completed run on a new directory leaves 2600 coins in the save.
            Assert.Equal(2600, (int)Save(dir)["RMSP_Game"]["value"]["Coins"]);
        }

        [Fact]
        public void J29_ASecondCreditsRollCannotBeSkippedInItsFirstSecond()
        {
            // Quick restart from the stats; with -debug, holding 3 in the generator picks the same layout again.
            const string Ending = "press Interact\nwait 10.2\npress Cancel\nwait 0.2\npress Cancel\nwait 0.3\nscreen\n";
            // After the stats, the two Cancels and an 18 s wait lead to a new run; Alpha3 is held
            // while it is generated, so ToChapel's route is valid again.
            var o = GameRun.Run(StartRun + ToChapel + Ending + "wait 2\npress Cancel\nwait 0.5\npress Cancel\nwait 18\n" +
                                "keydown Alpha3\npress Confirm\nwait 10\nkeyup Alpha3\n" + ToChapel + Ending + "quit", null, "-debug");
            var s = o.Split("> screen");
            // Both screens are taken half a second after the double Cancel and still show the
            // credits.
            Assert.Contains("CreditsText", s[1]);
            Assert.Contains("CreditsText", s[2]);
        }

        [Fact]
        public void J30_FlyCameraAndConsoleKeysWorkOnlyWithDebug()
        {
            // Keypad5 moves the camera, G held with Keypad7 opens the console, and a second
            // Keypad5 restores the camera.
            const string keys = StartRun + "key Keypad5\nwait 0.5\nwhere\nkeydown G\nkey Keypad7\nkeyup G\nwait 0.2\nscreen\nkey Keypad5\nwait 0.5\nwhere\nquit";
            var on = GameRun.Run(keys, null, "-debug");
            Assert.Matches(@"camera \([^)]*\) looking north, 0\.\d m from the player", on);
            Assert.Contains("Debug Console/Console Canvas/Console Panel/Title: text: \"Debug console\"", on);
            // Index 2 is the output after the second where, with the camera back at 2.3 m.
            Assert.Contains("looking north, 2.3 m from the player", on.Split("> where")[2]);
            var off = GameRun.Run(keys);
            // Without -debug the camera never comes within a metre of the player.
            Assert.DoesNotMatch(@"0\.\d m from the player", off);
            Assert.DoesNotContain("Debug console", off);
        }

        [Fact]
        public void J30_HeldNumberPicksTheLayoutOnlyWithDebug()
        {
            // The number key is held from Ready until the intros are skipped, while the layout is
            // generated.
            static string Keys(int n) => ToReady + $"keydown Alpha{n}\n" + SkipIntros + $"keyup Alpha{n}\n" + CloseTips + "where\nquit";
            Assert.Contains("Door North (0.00, 0.00, 5.00): open -> Bedroom", GameRun.Run(Keys(4), null, "-debug"));
            Assert.Contains("Door East (5.00, 0.00, 0.00): open -> Dining Room", GameRun.Run(Keys(5), null, "-debug"));
            // Without -debug, holding 4 changes nothing and the north door leads to the Library.
            Assert.Contains("Door North (0.00, 0.00, 5.00): open -> Library", GameRun.Run(Keys(4)));
        }
    }
}
