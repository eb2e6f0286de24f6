// Tests of J15-J18: aiming and attacking, reloading and quick slots, dodging and tackling, damage, death and game over.
using System;
using System.Globalization;
using System.IO;
using System.Text;
using System.Text.Json.Nodes;
using System.Text.RegularExpressions;
using Xunit;

namespace Game.Tests
{
    /// <summary>
    /// Scripts whole game runs as command text for GameRun.Run, cuts the echoed output into the
    /// pieces after each where or screen, and checks health, ammo, HUD text and the save file. Each
    /// run's data directory is new and holds a copy of one shared base save, optionally edited.
    /// Routes are timed walks whose durations come from distances, and the route to the armory is
    /// chosen once from the hall's doors. Until polls screens in one run to find the frame a moment
    /// arrives, and returns a prefix that later runs replay to reach that moment.
    /// </summary>
    public class CombatTests
    {
        // Play, the character, Ready, the intro played, Lazarus' dialogs skipped (Cancel twice); the run starts in the hall (tips are off in the options).
        const string Start = "wait 2\npress Confirm\nwait 3\npress Confirm\nwait 1\npress \"Move Back\"\nwait 0.3\npress \"Move Back\"\nwait 0.3\n" +
                             "press \"Move Back\"\nwait 0.3\npress Confirm\nwait 5\npress Confirm\nwait 20\npress Cancel\nwait 0.2\npress Cancel\nwait 19\n";
        /// <summary>
        /// Interacts with what is ahead, a door on these routes, and waits 3 s.
        /// </summary>
        const string Go = "press Interact\nwait 3\n";
        /// <summary>
        /// Interact, then Confirm; Armed takes each armory item this way.
        /// </summary>
        const string Take = "press Interact\nwait 0.5\npress Confirm\nwait 1\n";
        /// <summary>
        /// The hold time is the distance at 1.45 m/s, printed with a dot in any culture: 2 m gives
        /// "wait 1.38", 2.8 m gives "wait 1.93".
        /// </summary>
        static string Walk(string axis, int dir, float metres) => $"hold \"Move {axis}\" {dir}\nwait {(metres / 1.45f).ToString("0.00", CultureInfo.InvariantCulture)}\nrelease \"Move {axis}\"\nwait 0.3\n";
        static string F(float m) => Walk("Vertical", 1, m);
        static string R(float m) => Walk("Horizontal", 1, m);
        static string L(float m) => Walk("Horizontal", -1, m);

        // A save as an earlier session left it, with tips switched off; `edit` changes its game data.
        static readonly Lazy<string> BaseSave = new Lazy<string>(() =>
        {
            var dir = GameRun.NewDataDir();
            // A short menu session and quit, which leaves a SaveFile.es3 to edit.
            GameRun.Run("wait 2\npress Confirm\nwait 3\npress Cancel\nwait 3\nquit", dir);
            var save = JsonNode.Parse(File.ReadAllText(Path.Combine(dir, "SaveFile.es3")));
            save["RMSP_Config"]["value"]["GameSettings"]["ShowTips"] = 2;
            save["RMSP_Game"]["value"]["LastLayout"] = new JsonArray(4, 3, 1);
            return save.ToJsonString();
        });

        /// <summary>
        /// Parses the base save anew on each call, so an edit touches only this copy; edit gets the
        /// RMSP_Game value node, and the result is a new directory holding the edited save.
        /// </summary>
        static string Data(Action<JsonNode> edit = null)
        {
            var save = JsonNode.Parse(BaseSave.Value);
            edit?.Invoke(save["RMSP_Game"]["value"]);
            var dir = GameRun.NewDataDir();
            File.WriteAllText(Path.Combine(dir, "SaveFile.es3"), save.ToJsonString());
            return dir;
        }

        /// <summary>
        /// Without a directory, each run gets a fresh one with the unedited base save.
        /// </summary>
        static string Run(string commands, string dir = null) => GameRun.Run(commands + "quit", dir ?? Data());

        // The armory is off the kitchen; the way to the kitchen depends on the layout the run picked (the hall's doors).
        static readonly Lazy<string> ToArmory = new Lazy<string>(() =>
        {
            var hall = Run(Start + "where\n");
            // Reads the room after the arrow on a door's line, such as Kitchen from "Door East
            // (...): open -> Kitchen"; no such line gives an empty string, which matches no case
            // below and falls to the last route.
            string Door(string side) => Regex.Match(hall, "Door " + side + @" \([^)]*\): \w+ -> ([\w ]+)").Groups[1].Value.Trim();
            if (Door("East") == "Kitchen") return Start + F(2) + R(4) + Go + F(2.8f) + R(2) + Go;
            if (Door("North") == "Library") return Start + F(6) + Go + F(2.8f) + R(3) + Go + F(2.8f) + R(2) + Go;
            if (Door("East") == "Library") return Start + F(2) + R(4) + Go + F(5.8f) + Go + F(2.8f) + R(2) + Go;
            return Start + F(2) + R(4) + Go + F(2.8f) + L(2) + Go + F(3.8f) + Go;
        });

        // In the armory: the pistol (2 rounds), its ammo and the worn pipe, one step apart; then in, where the ghoul comes.
        const string Step = "hold \"Move Vertical\" 1\nwait 0.5\nrelease \"Move Vertical\"\nwait 0.3\n";
        static string Armed => ToArmory.Value + Take + Step + Take + Step + Take;
        const string WalkIn = "hold \"Move Vertical\" 1\nwait 2\nrelease \"Move Vertical\"\n";
        /// <summary>
        /// One shot takes 1 s: 0.3 s held and 0.7 s after release.
        /// </summary>
        const string Shot = "hold Attack\nwait 0.3\nrelease Attack\nwait 0.7\n";

        /// <summary>
        /// Output of each echoed command in order, each cut at the next echoed prompt: for the
        /// lines "&gt; where", "A", "&gt; screen", "B" and the command where it gives ["A"]. Text
        /// before the first echo is dropped.
        /// </summary>
        static string[] Parts(string o, string command)
        {
            var parts = o.Split("> " + command + "\n");
            var r = new string[parts.Length - 1];
            for (int i = 1; i < parts.Length; i++) r[i - 1] = parts[i].Split("\n> ")[0];
            return r;
        }

        /// <summary>
        /// With who, the health figure on the first line that names who; without, the first line
        /// that starts with health. No match leaves an empty group and int.Parse throws.
        /// </summary>
        static int Health(string where, string who = null) =>
            int.Parse(Regex.Match(where, who == null ? @"(?m)^health (-?\d+)" : who + @".*health (-?\d+)").Groups[1].Value);

        /// <summary>
        /// No Ghoul view gives 99 m and an empty state, so the distance checks passed to Until stay
        /// false.
        /// </summary>
        static (float dist, string state) Ghoul(string screen)
        {
            var m = Regex.Match(screen, @"view enemy Ghoul, ([\d.]+) m away: (.*)");
            return m.Success ? (float.Parse(m.Groups[1].Value, CultureInfo.InvariantCulture), m.Groups[2].Value) : (99f, "");
        }

        // The commands, then the frames up to the first screen (polled every `step` frames) that shows what is awaited.
        static string Until(string commands, Func<string, bool> seen, int polls = 120, int step = 3, Action<JsonNode> edit = null)
        {
            var sb = new StringBuilder(commands);
            for (int i = 0; i < polls; i++) sb.Append("frames ").Append(step).Append("\nscreen\n");
            var screens = Parts(Run(sb.ToString(), Data(edit)), "screen");
            for (int i = 0; i < screens.Length; i++)
                if (seen(screens[i])) return commands + "frames " + step * (i + 1) + "\n";
            throw new Xunit.Sdk.XunitException("not seen after " + polls * step + " frames:\n" + (screens.Length > 0 ? screens[^1] : ""));
        }

        [Fact]
        public void J15_AimedShotsSpendAmmoAndHurtTheEnemyAndTheEmptyGunClicks()
        {
            var o = Run(Armed + "press \"Quick Slot 3\"\nwait 1\n" + WalkIn + "hold Aim\nwait 0.5\n" +
                        Shot + "where\nscreen\n" + Shot + "where\nscreen\n" + Shot + "where\nscreen\n");
            var w = Parts(o, "where");
            var s = Parts(o, "screen");
            // 2 rounds loaded and 10 carried: one shot shows 1/10, the next 0/10.
            Assert.Contains("EquippedWeapon/Ammo: text: \"1/10\"", s[0]);
            Assert.InRange(Health(w[0], "Ghoul"), 1, 99);
            Assert.Contains("EquippedWeapon/Ammo: text: \"0/10\"", s[1]);
            Assert.True(Health(w[1], "Ghoul") < Health(w[0], "Ghoul"), w[1]);
            // Empty: the trigger only clicks.
            Assert.Contains("EquippedWeapon/Ammo: text: \"0/10\"", s[2]);
            Assert.Equal(Health(w[1], "Ghoul"), Health(w[2], "Ghoul"));
        }

        [Fact]
        public void J16_QuickSlotEquipsTheGunAndReloadFillsTheMagazineFromTheInventory()
        {
            const string Look = "hold Aim\nwait 0.3\nscreen\nrelease Aim\nwait 0.5\n";
            var o = Run(Armed + Look + "press \"Quick Slot 3\"\nwait 1\n" + Look + "press Reload\nwait 2\n" + Look + "press \"Quick Slot 1\"\nwait 1\n" + Look);
            var s = Parts(o, "screen");
            Assert.Contains("QuickSlot3/Icon: image Handgun Icon", s[0]);
            Assert.Contains("EquippedWeapon/Icon: image Knife Icon", s[0]);
            Assert.Contains("EquippedWeapon/Icon: image Handgun Icon", s[1]);
            Assert.Contains("EquippedWeapon/Ammo: text: \"2/10\"", s[1]);
            // Reload moves 8 carried rounds into the magazine: 2/10 becomes 10/2.
            Assert.Contains("EquippedWeapon/Ammo: text: \"10/2\"", s[2]);
            Assert.Contains("EquippedWeapon/Icon: image Knife Icon", s[3]);
        }

        [Fact]
        public void J17_DodgeInPressWithNoAttackTacklesAndStunsAndADodgedAttackDoesNoDamage()
        {
            // The ghoul is within 2 m and not attacking, so the Dodge has no attack to evade.
            var near = Until(Armed + WalkIn, s => Ghoul(s).dist <= 2.0f && !Ghoul(s).state.Contains("Attack"));
            var tackled = Parts(Run(near + "press Dodge\nwait 0.3\nscreen\n"), "screen")[0];
            Assert.Contains("Stun", Ghoul(tackled).state);

            // From the tackle on, waits for an attack from under 2 m; the second Dodge comes 6
            // frames into it.
            var attack = Until(near + "press Dodge\n", s => Ghoul(s).state.Contains("Attack") && Ghoul(s).dist < 2f);
            var o = Run(attack + "frames 6\npress Dodge\nwait 1.5\nwhere\nscreen\n");
            Assert.Equal(100, Health(Parts(o, "where")[0]));
            Assert.Contains("Dodge Meter/Streak 1: image Dodge Ball", Parts(o, "screen")[0]);
        }

        [Fact]
        public void J18_HitsLowerHealthAndAtZeroTheGameOverScreenShowsTheRunAndSavesItsCoinsThenExitGoesToTheMenu()
        {
            Action<JsonNode> coins = g => g["Coins"] = 100;
            // Polls every 60 frames, up to 7200, with coins set to 100.
            var dead = Until(Armed + WalkIn, s => s.Contains("You are dead"), 120, 60, coins);
            // The same coin edit as the polling run, so this replay reaches the same death.
            var dir = Data(coins);
            var o = Run(dead + "wait 15\nscreen\npress \"Move Back\"\nwait 0.5\nscreen\nclick \"GOS Exit\"\nwait 5\nscreen\n", dir);
            var s = Parts(o, "screen");
            // 20 earned on top of the 100 saved gives 120, which the save file must hold too.
            Assert.Contains("Game Over Stats/Coins Earned/Value: text: \"20\"", s[0]);
            Assert.Contains("Game Over Stats/Coins/Value: text: \"120\"", s[0]);
            Assert.Matches(@"Game Over Stats/Time/Value: text: ""00:0\d:\d\d""", s[0]);
            Assert.Contains("cursor GOS Exit Cursor on: Exit to menu", s[1]);
            Assert.Contains("MenuGroup/Play/Text: text: \"Play\"", s[2]);
            var game = JsonNode.Parse(File.ReadAllText(Path.Combine(dir, "SaveFile.es3")));
            Assert.Equal(120, (int)game["RMSP_Game"]["value"]["Coins"]);
            Assert.Equal(1, (int)game["RMSP_Stats"]["value"]["Tries"]);
            Assert.Equal(0, (double)game["RMSP_Stats"]["value"]["BestTime"]);
        }

        [Fact]
        public void QuickRestartFromTheGameOverScreenStartsANewRunInTheHall()
        {
            var dead = Until(Armed + WalkIn, s => s.Contains("You are dead"), 120, 60);
            var dir = Data();
            var w = Parts(Run(dead + "wait 15\nclick \"GOS Quick Restart\"\nwait 15\nwhere\n", dir), "where")[0];
            Assert.Contains("in Hall", w);
            Assert.Equal(100, Health(w));
            Assert.True((bool)JsonNode.Parse(File.ReadAllText(Path.Combine(dir, "SaveFile.es3")))["RMSP_Config"]["value"]["GameSettings"]["QuickStart"]);
        }

        // The hall's mirror cuts the hand that touches it (15 damage).
        const string TouchMirror = "press Interact\nwait 1.5\npress \"Move Right\"\nwait 0.3\npress Confirm\nwait 1\nwhere\n";

        [Fact]
        public void WithoutThickSkinAHitDoesFullDamageWithItLessAndAHeldQuickSlotUsesTheBandage()
        {
            // Steps left to the mirror and touches it; then a tap and a held press on quick slot 2
            // use the bandage.
            var plain = Parts(Run(Start + L(0.9f) + TouchMirror + "press \"Quick Slot 2\"\nwait 0.1\nhold \"Quick Slot 2\"\nwait 0.6\nrelease \"Quick Slot 2\"\nwait 1.5\nwhere\n"), "where");
            // 100 less 15 is 85; the bandage restores 100.
            Assert.Equal(85, Health(plain[0]));
            Assert.Equal(100, Health(plain[1]));

            // With Thick Skin equipped, the same touch costs 12 and leaves 88.
            var skin = Data(g => { g["UnlockedPerks"]["ThickSkin"] = new JsonArray(2); g["EquippedPerk1"] = "Thick Skin"; });
            Assert.Equal(88, Health(Parts(Run(Start + L(0.9f) + TouchMirror, skin), "where")[0]));
        }

        [Fact]
        public void AMeleeWeaponBreaksOnItsLastHitAndThenOnlyHitsForTen()
        {
            // Quick slot 4 holds the weapon this test breaks; polls until the ghoul is within 2 m.
            var hit = Until(Armed + "press \"Quick Slot 4\"\nwait 1\n" + WalkIn + "hold Aim\n", s => Ghoul(s).dist <= 2.0f);
            var o = Run(hit + "hold Attack\nwait 0.3\nrelease Attack\nwait 0.2\nwhere\nscreen\nwait 1\n" + Shot + "where\n");
            var w = Parts(o, "where");
            var s = Parts(o, "screen")[0];
            // The first hit leaves the ghoul at 70 and the weapon at 0%; a broken hit then takes
            // exactly 10, down to 60.
            Assert.Equal(70, Health(w[0], "Ghoul"));
            Assert.Contains("EquippedWeapon/Ammo: text: \"0%\"", s);
            Assert.Contains("Broken Weapon/Label: text: \"Your weapon broke\"", s);
            Assert.Equal(60, Health(w[1], "Ghoul"));
        }

        [Fact]
        public void TheShotgunsSpreadHitsBothGhoulsItsPickupWakes()
        {
            // The item 2.5 m to the right wakes two ghouls; one aimed shot must leave both hurt
            // but alive.
            var o = Run(ToArmory.Value + R(2.5f) + F(0.3f) + Take + "press \"Quick Slot 3\"\nwait 0.5\nhold Aim\nwait 1\n" + Shot + "where\n");
            var hp = Regex.Matches(Parts(o, "where")[0], @"Ghoul.*health (\d+)");
            Assert.Equal(2, hp.Count);
            Assert.All(hp, m => Assert.InRange(int.Parse(m.Groups[1].Value), 1, 99));
        }

        [Fact]
        public void AFlareSticksToTheGhoulAndBurnsIt()
        {
            // Takes the item 2.5 m to the left, steps back, and walks in 0.2 s longer than WalkIn.
            var o = Run(ToArmory.Value + L(2.5f) + F(0.3f) + Take + "press \"Quick Slot 3\"\nwait 1\n" + R(2.5f) + WalkIn.Replace("wait 2", "wait 2.2") +
                        "hold Aim\nwait 0.5\n" + Shot + "where\nscreen\nwait 1\nwhere\n");
            var w = Parts(o, "where");
            Assert.Contains("burning with a flare", Parts(o, "screen")[0]);
            // The burn must cost more than 30 health in the second after the shot.
            Assert.True(Health(w[1], "Ghoul") < Health(w[0], "Ghoul") - 30, w[1]);
        }
    }
}
