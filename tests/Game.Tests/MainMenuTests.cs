// Tests of J1: boot and the main menu, through typed commands.
using Xunit;

namespace Game.Tests
{
    // J1 boot and main menu.
    public class MainMenuTests
    {
        [Fact]
        public void J1_MainMenuShowsItsOptionsAndStatsAndTheCursorRunsThem()
        {
            var o = GameRun.Run("wait 2\nscreen\npress \"Move Vertical\" -1\nscreen\npress Confirm\nwait 1\nscreen\nquit");
            // parts[0] holds the text before the first screen, so parts[1] is the menu after boot,
            // parts[2] after one vertical step, and parts[3] the options screen after Confirm.
            var parts = o.Split("> screen");
            // The stats read zero runs and zero play time because the run boots in a new data
            // directory.
            foreach (var t in new[] { "Play", "Options", "Tips", "Exit", "Runs played: 0", "Total play time: 00:00:00" })
                Assert.Contains("text: \"" + t + "\"", parts[1]);
            Assert.Contains("cursor MainOptionsCursor on: Play", parts[1]);
            Assert.Contains("cursor MainOptionsCursor on: Options", parts[2]);
            Assert.Contains("Options/Tab0/Text: text: \"Game\"", parts[3]);
            Assert.Contains("cursor OptionTabsCursor on: Game", parts[3]);
        }
    }
}
