using Xunit;

namespace Game.Tests
{
    // J28 tips, J29 pause/exit/ending, J30 debug mode.
    public class TipsPauseDebugTests
    {
        [Fact]
        public void J28_TipsBrowserListsTipsAndFlipsPages()
        {
            var s = GameRun.LastScreen(GameRun.Run("wait 2\nclick Tips\nwait 1\npress \"Move Right\"\nwait 0.5\nscreen"));
            Assert.Contains("Tips/Count: text: \"1 / 15\"", s);
            Assert.Contains("Tips/Title: text: \"Movement\"", s);
            Assert.Contains("Tips/Pages: text: \"2/2\"", s);
            Assert.Contains("Press Reset camera to bring it back", s);
            Assert.Contains("TipItem(Clone)/Text: text: \"Armoured enemies\"", s);
        }

        [Fact]
        public void J28_TipsBrowserMovesBetweenTipsAndBack()
        {
            var s = GameRun.LastScreen(GameRun.Run("wait 2\nclick Tips\nwait 1\npress \"Move Vertical\"\nwait 0.5\nscreen"));
            Assert.Contains("Tips/Title: text: \"Armoured enemies\"", s);
            Assert.Contains("Tips/Count: text: \"15 / 15\"", s);
            var back = GameRun.LastScreen(GameRun.Run("wait 2\nclick Tips\nwait 1\npress Cancel\nwait 1\nscreen"));
            Assert.DoesNotContain("Tips/Title", back);
            Assert.Contains("MenuGroup/Tips/Text: text: \"Tips\"", back);
        }

        [Fact]
        public void J30_OverlayKeyWorksOnlyWithDebugArgument()
        {
            const string keys = "wait 2\nkeydown H\nkey Alpha8\nkeyup H\nwait 0.2\nscreen";
            Assert.Contains("GameMenu/RuleOfThirds: image", GameRun.LastScreen(GameRun.Run(keys, null, "-debug")));
            Assert.DoesNotContain("RuleOfThirds", GameRun.LastScreen(GameRun.Run(keys)));
        }
    }
}
