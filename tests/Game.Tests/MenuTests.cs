// Tests of J2-J4: options and language, key rebinding, save/load/wipe of the profile, through typed commands.
using System.IO;
using System.Text.Json.Nodes;
using Xunit;

namespace Game.Tests
{
    // J2 options and language, J3 key rebinding, J4 save, load and wipe of the profile.
    public class MenuTests
    {
        /// <summary>
        /// The Options entry sits one step below Play, as J1 shows.
        /// </summary>
        const string OpenOptions = "wait 2\npress \"Move Vertical\" -1\npress Confirm\nwait 1\n";
        /// <summary>
        /// One vertical step and one step right change the language, which J2 reads from Selector9.
        /// </summary>
        const string ToSpanish = "press \"Move Vertical\" -1\npress \"Move Horizontal\" 1\nwait 0.5\n";
        const string VolumeDown2 = "press \"Move Horizontal\" -1\npress \"Move Horizontal\" -1\n";
        /// <summary>
        /// Cancel opens the closing question; CloseYes confirms its first choice, CloseNo moves
        /// right to the other choice first.
        /// </summary>
        const string CloseYes = "press Cancel\nwait 0.5\npress Confirm\nwait 1\n";
        const string CloseNo = "press Cancel\nwait 0.5\npress \"Move Horizontal\" 1\npress Confirm\nwait 1\n";

        static string SaveFile(string dir) => Path.Combine(dir, "SaveFile.es3");
        /// <summary>
        /// This reads the RMSP_Config entry's value; the save file must exist, so it is called only
        /// after a run that wrote it.
        /// </summary>
        static JsonNode Config(string dir) => JsonNode.Parse(File.ReadAllText(SaveFile(dir)))["RMSP_Config"]["value"];

        [Fact]
        public void J2_SpanishShowsAtOnceIsSavedOnYesAndStaysAfterARestart()
        {
            var dir = GameRun.NewDataDir();
            // The first run saves Spanish into dir; the second run, in the same dir, must boot
            // already in Spanish.
            var s = GameRun.LastScreen(GameRun.Run(OpenOptions + ToSpanish + "screen\n" + CloseYes + "quit", dir));
            Assert.Contains("Selector9/Text: text: \"Idioma\"", s);
            Assert.Contains("Selector9/Value: text: \"Español\"", s);
            Assert.Contains("MenuGroup/Play/Text: text: \"Jugar\"", s);
            Assert.Equal("SpanishSpain", (string)Config(dir)["GameSettings"]["Language"]);

            var after = GameRun.LastScreen(GameRun.Run(OpenOptions + "screen\nquit", dir));
            Assert.Contains("text: \"Jugar\"", after);
            Assert.Contains("Slider0/Text: text: \"Volumen\"", after);
            Assert.Contains("text: \"Partidas realizadas: 0\"", after);
        }

        [Fact]
        public void NoKeepsTheOldValuesAndClosingStillSaves()
        {
            var dir = GameRun.NewDataDir();
            var s = GameRun.LastScreen(GameRun.Run(OpenOptions + VolumeDown2 + ToSpanish + CloseNo + "screen\nquit", dir));
            Assert.Contains("MenuGroup/Play/Text: text: \"Play\"", s);
            // Volume stays at 1 despite two steps down, the language stays English and sensitivity
            // stays 1 to four decimals, while the file must still exist to be read.
            Assert.Equal(1f, (float)Config(dir)["AudioSettings"]["Volume"]);
            Assert.Equal("English", (string)Config(dir)["GameSettings"]["Language"]);
            Assert.Equal(1f, (float)Config(dir)["InputSettings"]["CameraSensitivity"], 4);
        }

        [Fact]
        public void ResetSettingsRestoresTheTabsDefaults()
        {
            // Unequip Perk opens the reset question, already titled in Spanish; the volume slider
            // reads 18 after two steps down and 20 after the reset.
            var o = GameRun.Run(OpenOptions + VolumeDown2 + ToSpanish + "press \"Unequip Perk\"\nwait 0.5\nscreen\npress Confirm\nwait 0.5\nscreen\nquit");
            var parts = o.Split("> screen");
            Assert.Contains("ConfirmationMsg/Title: text: \"Restablecer ajustes\"", parts[1]);
            Assert.Contains("Slider0/Slider: slider 18", parts[1]);
            Assert.Contains("Selector9/Value: text: \"English\"", parts[2]);
            Assert.Contains("Slider0/Slider: slider 20", parts[2]);
        }

        [Fact]
        public void J3_ReboundKeyDrivesTheActionSwapsTheOldKeyAndSurvivesARestart()
        {
            var dir = GameRun.NewDataDir();
            // Switch Tab -1 reaches the key bindings; Confirm starts a countdown read at 3 and, a
            // second later, at 2; S then takes the forward action and its old W moves to Back.
            var o = GameRun.Run(OpenOptions + "press \"Switch Tab\" -1\nwait 0.5\npress Confirm\nwait 0.1\nscreen\nwait 1\nscreen\nkey S\nwait 0.5\nscreen\n" + CloseYes + "quit", dir);
            var parts = o.Split("> screen");
            Assert.Contains("KeybindingMsg/Description: text: \"Press a key for the action (3)\"", parts[1]);
            Assert.Contains("KeybindingMsg/Description: text: \"Press a key for the action (2)\"", parts[2]);
            Assert.Contains("Key_UI_Forward/Key/Glyph: image Key_S", parts[3]);
            Assert.Contains("Key_UI_Back_Key/Key/Glyph: image Key_W", parts[3]);

            // A new run in the same dir: S moves the main menu cursor from Play to Exit and W
            // moves it back, proving the swap was saved.
            var after = GameRun.Run("wait 2\nkey S\nscreen\nkey W\nscreen\nquit", dir).Split("> screen");
            Assert.Contains("cursor MainOptionsCursor on: Exit", after[1]);
            Assert.Contains("cursor MainOptionsCursor on: Play", after[2]);
        }

        [Fact]
        public void J4_HoldRAndZeroThenYesDeletesTheSaveAndQuits()
        {
            var dir = GameRun.NewDataDir();
            GameRun.Run(OpenOptions + ToSpanish + CloseYes + "quit", dir);
            Assert.True(File.Exists(SaveFile(dir)));

            // Holding R while tapping 0 opens Delete Data; Confirm deletes the file and ends the
            // game, so the second screen command is never echoed, although the script has no quit.
            var o = GameRun.Run("wait 2\nkeydown R\nkey Alpha0\nkeyup R\nwait 0.5\nscreen\npress Confirm\nwait 2\nscreen\n", dir);
            Assert.Contains("ConfirmationMsg/Title: text: \"Delete Data\"", o);
            Assert.DoesNotContain("> wait 2\n> screen", o);
            Assert.False(File.Exists(SaveFile(dir)));

            var after = GameRun.Run("wait 2\nscreen\nquit", dir);
            // The next boot finds no config, prints that message and still reaches the English
            // main menu.
            Assert.Contains("Config data doesn't exists", after);
            Assert.Contains("text: \"Play\"", GameRun.LastScreen(after));
        }

        [Fact]
        public void TheProfileLoadsOnlyWhenAllThreeKeysAreThere()
        {
            var dir = GameRun.NewDataDir();
            GameRun.Run(OpenOptions + ToSpanish + CloseYes + "quit", dir);
            var save = JsonNode.Parse(File.ReadAllText(SaveFile(dir)));
            // Tries set to 3 shows in the Spanish stats line, so the edited file was loaded; with
            // RMSP_Stats removed, both stats and language fall back to defaults.
            save["RMSP_Stats"]["value"]["Tries"] = 3;
            File.WriteAllText(SaveFile(dir), save.ToJsonString());
            Assert.Contains("text: \"Partidas realizadas: 3\"", GameRun.LastScreen(GameRun.Run("wait 2\nscreen\nquit", dir)));

            save.AsObject().Remove("RMSP_Stats");
            File.WriteAllText(SaveFile(dir), save.ToJsonString());
            var s = GameRun.LastScreen(GameRun.Run("wait 2\nscreen\nquit", dir));
            Assert.Contains("text: \"Runs played: 0\"", s);
            Assert.Contains("text: \"Play\"", s);
        }
    }
}
