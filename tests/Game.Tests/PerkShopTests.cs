/*
 * Checks the perk shop by driving the game with scripted input through GameRun, then reading both
 * the last screen dump and the save file. Each test gets its own data directory, built from a base
 * save that is captured once and then edited: coins are set and a perk level is optionally written
 * into the JSON before the run. Checking disk as well as screen means a purchase has to be
 * persisted, not just displayed. Some tests run the game twice on the same directory to confirm
 * the change survives a restart.
 */
using System;
using System.IO;
using System.Text.Json.Nodes;
using Xunit;

namespace Game.Tests
{
    // J5 perk shop and character screen.
    public class PerkShopTests
    {
        /// <summary>
        /// Waits, then two Confirms reach the perk slots; the unequip test starts from here, and
        /// OpenShop extends it.
        /// </summary>
        const string OpenSlots = "wait 2\npress Confirm\nwait 3\npress Confirm\nwait 1\n";
        /// <summary>
        /// One more Confirm past OpenSlots opens the shop, whose cursor starts on the Equip tab.
        /// </summary>
        const string OpenShop = OpenSlots + "press Confirm\nwait 1\n";
        /// <summary>
        /// Two Cancels with waits back out of the shop and the slots screen.
        /// </summary>
        const string BackToMenu = "press Cancel\nwait 1\npress Cancel\nwait 3\n";

        // The save an earlier session left (the game writes it when leaving the character screen),
        // then the progress of earlier runs put into its game data.
        static readonly Lazy<string> BaseSave = new Lazy<string>(() =>
        {
            var dir = GameRun.NewDataDir();
            // Confirm then Cancel enters and leaves the character screen; quit ends the process so
            // the file is complete when read.
            GameRun.Run("wait 2\npress Confirm\nwait 3\npress Cancel\nwait 3\nquit", dir);
            // Lazy runs this at most once; DataWith parses a fresh JsonNode from the shared text
            // on each call, so one test's edits never reach another's.
            return File.ReadAllText(Path.Combine(dir, "SaveFile.es3"));
        });

        /// <summary>
        /// Returns a new data directory whose save has the given Coins and, when perk is set, that
        /// perk's level, so each test starts from known state.
        /// </summary>
        static string DataWith(int coins, string perk = null, int level = 0, bool equipped = false)
        {
            var save = JsonNode.Parse(BaseSave.Value);
            var game = save["RMSP_Game"]["value"];
            game["Coins"] = coins;
            // The key drops spaces ("Enhanced Handgun Ammo" becomes "EnhancedHandgunAmmo") and the
            // value is a one-element array holding the level, read back as [0].
            if (perk != null) game["UnlockedPerks"][perk.Replace(" ", "")] = new JsonArray(level);
            // The equipped slot keeps the spaced name, as the equip test reads "Quick Reload".
            if (equipped) game["EquippedPerk1"] = perk;
            var dir = GameRun.NewDataDir();
            File.WriteAllText(Path.Combine(dir, "SaveFile.es3"), save.ToJsonString());
            return dir;
        }

        /// <summary>
        /// Re-reads the file on every call, so it reflects whatever the last run wrote.
        /// </summary>
        static JsonNode SavedGame(string dir) => JsonNode.Parse(File.ReadAllText(Path.Combine(dir, "SaveFile.es3")))["RMSP_Game"]["value"];

        [Fact]
        public void J5_BuyingAPerkDeductsCoinsAndItStaysUnlockedAfterARestart()
        {
            var dir = DataWith(1000);
            // Previous Tab reaches the buy list, the first Confirm picks the perk and the second
            // buys it.
            var s = GameRun.LastScreen(GameRun.Run(OpenShop + "press \"Previous Tab\"\nwait 0.5\npress Confirm\nwait 0.5\nscreen\npress Confirm\nwait 1\nscreen\nquit", dir));
            // 1000 coins minus the perk's price ends at 700, so the purchase cost 300.
            Assert.Contains("Coins/Amount: text: \"700\"", s);
            Assert.Contains("cursor Cursor on: QUICK RELOAD", s);
            Assert.Equal(700, (int)SavedGame(dir)["Coins"]);
            // The level goes from 0 in the base save to 1.
            Assert.Equal(1, (int)SavedGame(dir)["UnlockedPerks"]["EnhancedHandgunAmmo"][0]);

            // A second run on the same directory reopens the shop, now on the Equip tab listing
            // the owned perk.
            var after = GameRun.LastScreen(GameRun.Run(OpenShop + "screen\nquit", dir));
            Assert.Contains("Coins/Amount: text: \"700\"", after);
            Assert.Contains("cursor TabCursor on: Equip", after);
            Assert.Contains("cursor Cursor on: ENHANCED HANDGUN AMMO", after);
        }

        [Fact]
        public void TooFewCoinsRefusesTheBuy()
        {
            // 200 coins is below the 300 the purchase costs in the first test, so the buy must be
            // refused.
            var dir = DataWith(200);
            var s = GameRun.LastScreen(GameRun.Run(OpenShop + "press \"Previous Tab\"\nwait 0.5\npress Confirm\nwait 0.5\npress Confirm\nwait 1\nscreen\npress Cancel\nwait 1\n" + BackToMenu + "quit", dir));
            Assert.Contains("cursor Cursor on: ENHANCED HANDGUN AMMO", s);
            // No purchase prompt is left open after the refused Confirm.
            Assert.DoesNotContain("Buy perk", s);
            Assert.Contains("Coins/Amount: text: \"200\"", s);
            Assert.Equal(200, (int)SavedGame(dir)["Coins"]);
            Assert.Equal(0, (int)SavedGame(dir)["UnlockedPerks"]["EnhancedHandgunAmmo"][0]);
        }

        [Fact]
        public void UpgradingPaysTheNextLevelAndTheEquipTabShowsTheNewTier()
        {
            // Level 2 and 1500 coins; Next Tab reaches the upgrade list.
            var dir = DataWith(1500, "Enhanced Handgun Ammo", 2);
            var s = GameRun.LastScreen(GameRun.Run(OpenShop + "press \"Next Tab\"\nwait 0.5\npress Confirm\nwait 0.5\npress Confirm\nwait 1\npress \"Previous Tab\"\nwait 0.5\nscreen\nquit", dir));
            // 1500 minus 1000 for the third level leaves 500.
            Assert.Contains("Coins/Amount: text: \"500\"", s);
            // Tier 3 on the Equip tab matches level 3 in the save.
            Assert.Contains("PerkItem(Clone)/TierTxt: text: \"Tier 3\"", s);
            Assert.Equal(3, (int)SavedGame(dir)["UnlockedPerks"]["EnhancedHandgunAmmo"][0]);
        }

        [Fact]
        public void EquipFillsASlotAndUnequipClearsIt()
        {
            // No coins are given, since equipping an owned perk costs nothing.
            var dir = DataWith(0, "Quick Reload", 1);
            var s = GameRun.Run(OpenShop + "press Confirm\nwait 1\nscreen\n" + BackToMenu + "quit", dir);
            Assert.Contains("Slot1/Text: text: \"QUICK RELOAD\"", GameRun.LastScreen(s));
            Assert.Equal("Quick Reload", (string)SavedGame(dir)["EquippedPerk1"]);

            // A new run on the same directory goes to the slots and uses the Unequip Perk action.
            var u = GameRun.LastScreen(GameRun.Run(OpenSlots + "press \"Unequip Perk\"\nwait 0.5\nscreen\n" + BackToMenu + "quit", dir));
            Assert.Contains("Slot1/Text: text: \"Free perk slot\"", u);
            // An unequipped slot is saved as an empty string, not removed.
            Assert.Equal("", (string)SavedGame(dir)["EquippedPerk1"]);
        }
    }
}
