// Tests of J9-J14: locked doors and key items, interactables, pickups, the inventory, files and the map, through typed commands.
using System.Text.RegularExpressions;
using Xunit;

namespace Game.Tests
{
    /// <summary>
    /// Every test plays Start and its own commands through the private Run, in a fresh data
    /// directory, then reads the blocks printed after its screen or where commands.
    /// </summary>
    public class ItemTests
    {
        // Tips set to "Never" in the options (saved), then a run started, Lazarus' dialogs skipped and the rest of its intro played out: the player stands in
        // the hall facing the table of items (handgun, tree key, gunpowder x2, coins, pouch, music box, pills, duct tape,
        // shells, medkit; nearest first), the mirror to the west, the display case to the east.
        const string Start = "wait 2\npress \"Move Vertical\" -1\npress Confirm\nwait 1\npress \"Move Vertical\" -1\npress \"Move Vertical\" -1\n" +
                             "press \"Move Horizontal\" 1\npress \"Move Horizontal\" 1\npress Cancel\nwait 0.5\npress Confirm\nwait 1\n" +
                             "press \"Move Vertical\" 1\npress Confirm\nwait 3\npress Confirm\nwait 1\n" +
                             "press \"Move Vertical\" -1\npress \"Move Vertical\" -1\npress \"Move Vertical\" -1\nwait 0.5\npress Confirm\nwait 26\npress Cancel\nwait 0.2\npress Cancel\nwait 25\n";
        /// <summary>
        /// Take answers a pickup's question with Confirm, which J11 shows lands on Yes by default;
        /// Coins presses Interact only, with no answer, before J11's +25 check.
        /// </summary>
        const string Take = "press Interact\nwait 0.5\npress Confirm\nwait 1\n";
        const string Coins = "press Interact\nwait 1\n";
        /// <summary>
        /// Read is two Confirms; in J10 each Read turns the inspected text one page, and after the
        /// last page the message panel is gone.
        /// </summary>
        const string Read = "press Confirm\nwait 0.3\npress Confirm\nwait 1\n";
        /// <summary>
        /// ToMirror and ToCaseFromStart are mirror images: 0.6 s west or east from the start spot,
        /// then Interact.
        /// </summary>
        const string ToMirror = "hold \"Move Horizontal\" -1\nwait 0.6\nrelease \"Move Horizontal\"\nwait 0.5\npress Interact\nwait 1.5\n";
        const string ToCaseFromStart = "hold \"Move Horizontal\" 1\nwait 0.6\nrelease \"Move Horizontal\"\nwait 0.5\npress Interact\nwait 1\n";
        /// <summary>
        /// Down, Right and Left are single cursor moves with a 0.2 s pause; Select confirms with a
        /// 0.3 s pause.
        /// </summary>
        const string Down = "press \"Move Vertical\" -1\nwait 0.2\n", Right = "press \"Move Horizontal\" 1\nwait 0.2\n", Left = "press \"Move Horizontal\" -1\nwait 0.2\n";
        const string Select = "press Confirm\nwait 0.3\n";
        // Handgun and tree key from the table; the west door to the storage room; before its south door, the tree lock.
        const string ToVaultDoor = Take + Take + "hold \"Move Vertical\" 1\nwait 1.45\nrelease \"Move Vertical\"\nwait 0.3\nhold \"Move Horizontal\" -1\nwait 2.75\n" +
                                   "release \"Move Horizontal\"\nwait 0.5\npress Interact\nwait 2\nhold \"Move Vertical\" 1\nhold \"Move Horizontal\" -1\nwait 1.85\n" +
                                   "release \"Move Vertical\"\nrelease \"Move Horizontal\"\nwait 0.5\n";

        /// <summary>
        /// No data directory is passed, so each call boots in a new one and the Never-tips choice
        /// saved inside Start holds for that run only.
        /// </summary>
        static string Run(string commands) => GameRun.Run(Start + commands + "quit");

        /// <summary>
        /// The text before the first screen prompt is dropped, so r[k] is the block of the k-th
        /// screen, cut at the next prompt; three screens give four parts and three blocks.
        /// </summary>
        static string[] Screens(string o)
        {
            var parts = o.Split("> screen\n");
            var r = new string[parts.Length - 1];
            for (int i = 1; i < parts.Length; i++) r[i - 1] = parts[i].Split("\n> ")[0];
            return r;
        }

        /// <summary>
        /// Only the last where block is returned; the output must hold at least one where command.
        /// </summary>
        static string Where(string o) => o.Substring(o.LastIndexOf("> where\n")).Split("\n> ")[0];

        /// <summary>
        /// The where taken at the door must show the lock naming Tree Key, while the final Where
        /// sees the south door open; s[3] lists the handgun but no longer the key.
        /// </summary>
        [Fact]
        public void J9_ALockedDoorSaysSoAndItsKeyFromTheInventoryOpensItAndIsUsedUp()
        {
            // After the locked message is read, the first Select confirms an item the door refuses
            // (s[1]); after two Downs the next Select uses the tree key (s[2]).
            var o = Run(ToVaultDoor + "where\npress Interact\nwait 1.5\nscreen\n" + Read +
                        Select + "screen\n" + Down + Down + Select + "wait 1.2\nscreen\nwhere\n" + Read + "press Inventory\nwait 0.5\nscreen\n");
            var s = Screens(o);
            Assert.Contains("locked (needs Tree Key) -> Vault", o);
            Assert.Contains("text: \"It is locked.\"", s[0]);
            Assert.Contains("Prohibited: image Prohibited", s[1]);
            Assert.Contains("text: \"You used Tree key.\"", s[2]);
            Assert.Matches(@"Door South \([^)]*\): open -> Vault", Where(o));
            Assert.DoesNotContain("Tree Key Icon", s[3]);
            Assert.Contains("Handgun Icon", s[3]);
        }

        /// <summary>
        /// Two separate runs: the first walks diagonally to an inspectable object and turns its
        /// text page by page; the second opens the mirror's options.
        /// </summary>
        [Fact]
        public void J10_ThePromptShowsInspectingTurnsPagesAndADialogOptionRunsTheChosenOne()
        {
            var pages = Run("hold \"Move Horizontal\" -1\nhold \"Move Vertical\" 1\nwait 1.2\nrelease \"Move Horizontal\"\nrelease \"Move Vertical\"\nwait 0.5\nscreen\n" +
                            "press Interact\nwait 1.5\nscreen\n" + Read + "screen\n" + Read + "screen\n" + Read + "screen\n");
            var s = Screens(pages);
            Assert.Contains("Interact Prompt/Icon: image Inspect Icon", s[0]);
            Assert.Contains("A portrait of the family", s[1]);
            Assert.Contains("Someone has scratched out", s[2]);
            Assert.Contains("they never left the house", s[3]);
            // After the third Read the message panel is closed, so s[4] must lack it.
            Assert.DoesNotContain("Interaction Message/Text", s[4]);

            var mirror = Run(ToMirror + "screen\n" + Right + "screen\npress Confirm\nwait 1\nwhere\n");
            s = Screens(mirror);
            Assert.Contains("cursor OptionCursor on: Look closer", s[0]);
            Assert.Contains("Option 3/Text: text: \"Leave it\"", s[0]);
            Assert.Contains("cursor OptionCursor on: Touch the glass", s[1]);
            // Touching the glass takes health from 100 to 85 but leaves fear at 0.
            Assert.Contains("health 85, fear 0", Where(mirror));
        }

        /// <summary>
        /// Following the table order in Start's comment, the first Interact opens the handgun's
        /// question, the coins come fifth, the pouch's message follows, and the medkit's question
        /// reports a full inventory.
        /// </summary>
        [Fact]
        public void J11_APickupAsksYesTakesItCoinsAndThePouchCountAndAFullInventoryOffersTheExchange()
        {
            // Confirm on the full-inventory message opens the exchange (s[4]); one Down then
            // Confirm swaps out the handgun, which the where finds on the floor as Handgun x10 at
            // height 0.00.
            var o = Run("press Interact\nwait 0.5\nscreen\npress Confirm\nwait 1\n" + Take + Take + Take + Coins + "screen\n" + Take + "screen\n" +
                        Take + Take + Take + Take + "press Interact\nwait 0.5\nscreen\npress Confirm\nwait 1\nscreen\n" + Down + "press Confirm\nwait 1.5\nwhere\n" +
                        "press Inventory\nwait 0.5\nscreen\n");
            var s = Screens(o);
            Assert.Contains("ItemName: text: \"Handgun\"", s[0]);
            Assert.Contains("cursor PickupCursor on: Yes", s[0]);
            Assert.Contains("Coins/Quantity: text: \"+25\"", s[1]);
            Assert.Contains("text: \"The inventory has two more slots.\"", s[2]);
            Assert.Contains("ItemName: text: \"Medkit\"", s[3]);
            Assert.Contains("Question: text: \"The inventory is full.\"", s[3]);
            Assert.Contains("ExchangeCursor: image ExchangeSelector", s[4]);
            Assert.Matches(@"Handgun x10 \([-\d.]+, 0\.00,", Where(o));
            Assert.Contains("Medkit Icon", s[5]);
            Assert.Contains("Shells Icon", s[5]);
            Assert.DoesNotContain("Handgun Icon", s[5]);
            // The negative lookahead counts slot icons other than Empty; ten of them means the
            // swap kept the inventory full.
            Assert.Equal(10, Regex.Matches(s[5], @"Slots/Slot\(Clone\)/Icon: image (?!Empty)").Count);
        }

        /// <summary>
        /// The where blocks are taken by index: [1] after touching the mirror glass shows 85, [2]
        /// after the USE option shows 100.
        /// </summary>
        [Fact]
        public void J12_UsingABandageHealsEquippingChangesTheWeaponDiscardingDropsTheItem()
        {
            // Three inventory trips: Right and Select offer USE, then Confirm; Down and two
            // Selects equip the handgun; two Downs, Select and Left reach DISCARD for the tree
            // key, which the last where finds on the floor.
            var o = Run(Take + Take + ToMirror + Right + "press Confirm\nwait 1\nwhere\n" +
                        "press Inventory\nwait 0.5\n" + Right + Select + "screen\npress Confirm\nwait 2\nwhere\n" +
                        "press Inventory\nwait 0.5\n" + Down + Select + Select + "screen\npress Cancel\nwait 1\n" +
                        "press Inventory\nwait 0.5\n" + Down + Down + Select + Left + "screen\npress Confirm\nwait 0.5\npress Cancel\nwait 1\nwhere\n");
            var s = Screens(o);
            Assert.Contains("health 85", o.Split("> where\n")[1]);
            Assert.Contains("Option: text: \"USE\"", s[0]);
            Assert.Contains("health 100", o.Split("> where\n")[2]);
            Assert.Contains("EquippedSlot/Icon: image Handgun Icon", s[1]);
            Assert.Contains("Option: text: \"DISCARD\"", s[2]);
            Assert.Contains("Title: text: \"Tree key\"", s[2]);
            Assert.Matches(@"Tree Key (x1 )?\([-\d.]+, 0\.00,", Where(o));
        }

        /// <summary>
        /// Reading the object up and to the right adds a file; Switch Tab shows the files list,
        /// Confirm expands the entry, and Right turns to its next page, which then offers a left
        /// arrow.
        /// </summary>
        [Fact]
        public void J13_ACollectedFileIsListedOpensAndTurnsItsPages()
        {
            var o = Run("hold \"Move Horizontal\" 1\nhold \"Move Vertical\" 1\nwait 1.2\nrelease \"Move Horizontal\"\nrelease \"Move Vertical\"\nwait 0.5\n" +
                        "press Interact\nwait 1.5\n" + Read + "screen\npress Inventory\nwait 0.5\npress \"Switch Tab\"\nwait 0.5\nscreen\n" +
                        "press Confirm\nwait 0.5\n" + Right + "wait 0.3\nscreen\n");
            var s = Screens(o);
            Assert.Contains("New file: DIARY", s[0]);
            Assert.Contains("Entry(Clone)/Name: text: \"Diary\"", s[1]);
            Assert.Contains("Count: text: \"1 / 1\"", s[1]);
            Assert.Contains("Expanded/Text: text: \"I hid the brass key", s[2]);
            Assert.Contains("Expanded/PreviousPage: image ArrowLeft", s[2]);
        }

        /// <summary>
        /// The walk through the west door matches ToVaultDoor's first leg without the takes; the
        /// map opens on the storage room, and holding right moves the selection to the hall.
        /// </summary>
        [Fact]
        public void J14_TheMapJoinsTheVisitedRoomsShowsTheLocksAndSelectingOneShowsItsNameAndWhatIsLeftInIt()
        {
            var o = Run("hold \"Move Vertical\" 1\nwait 1.45\nrelease \"Move Vertical\"\nwait 0.3\nhold \"Move Horizontal\" -1\nwait 2.75\n" +
                        "release \"Move Horizontal\"\nwait 0.5\npress Interact\nwait 2\npress Map\nwait 0.6\nscreen\n" +
                        "hold \"Move Horizontal\" 1\nwait 0.8\nrelease \"Move Horizontal\"\nwait 0.3\nscreen\n");
            var s = Screens(o);
            // The pattern also matches MapRoomPlayer, so exactly two squares means both visited
            // rooms are drawn and no other.
            Assert.Equal(2, Regex.Matches(s[0], @"/Square: image MapRoom").Count);
            Assert.Contains("Square: image MapRoomPlayer", s[0]);
            Assert.Contains("Left/Connection: image MapConnection", s[0]);
            Assert.Contains("Right/Connection: image MapConnection", s[0]);
            Assert.Contains("Back/Lock: image MapTreeLock", s[0]);
            Assert.Contains("RoomName: text: \"Storage room\"", s[0]);
            Assert.Contains("RoomContents/Item(Clone)/Icon: image Lockpick Icon", s[0]);
            Assert.Contains("RoomName: text: \"Hall\"", s[1]);
            Assert.Contains("RoomContents/Item(Clone)/Icon: image Music Box Icon", s[1]);
            Assert.Contains("RoomContents/PuzzlePiece(Clone)/Support: image MapPuzzlePiece", s[1]);
        }

        /// <summary>
        /// Right moves the pickup cursor from Yes to No; the handgun stays at its table spot and no
        /// handgun icon appears in the inventory.
        /// </summary>
        [Fact]
        public void NoLeavesThePickupWhereItIs()
        {
            var o = Run("press Interact\nwait 0.5\n" + Right + "screen\npress Confirm\nwait 1\nwhere\npress Inventory\nwait 0.5\nscreen\n");
            var s = Screens(o);
            Assert.Contains("cursor PickupCursor on: No", s[0]);
            Assert.Contains("Handgun (-0.05, 0.80, -1.70)", Where(o));
            Assert.DoesNotContain("Handgun Icon", s[1]);
        }

        /// <summary>
        /// Four takes bring both gunpowders in; COMBINE is chosen, one pairing is refused with the
        /// Prohibited image, and the final pairing leaves Handgun Ammo with quantity 15 and no
        /// gunpowder.
        /// </summary>
        [Fact]
        public void TwoGunpowdersCombineIntoABatchOfHandgunAmmoAndAWrongPairIsRefused()
        {
            var o = Run(Take + Take + Take + Take + "press Inventory\nwait 0.5\n" + Down + Down + Right + Select + Right + Right + "screen\n" + Select +
                        Left + Select + "screen\n" + Down + Select + "wait 1\nscreen\n");
            var s = Screens(o);
            Assert.Contains("Option: text: \"COMBINE\"", s[0]);
            Assert.Contains("Prohibited: image Prohibited", s[1]);
            Assert.Contains("image Handgun Ammo Icon", s[2]);
            Assert.Contains("Quantity: text: \"15\"", s[2]);
            Assert.DoesNotContain("Gunpowder Icon", s[2]);
        }

        /// <summary>
        /// Six takes and the coins reach the music box; the chosen option shows an Open prompt,
        /// Confirm opens it, and 1.5 s later the inventory holds the brass key instead of the box.
        /// </summary>
        [Fact]
        public void ExaminingTheMusicBoxOpensItAndGivesWhatWasInside()
        {
            var o = Run(Take + Take + Take + Take + Coins + Take + Take + "press Inventory\nwait 0.5\n" + Down + Down + Down + Right + Select + Right +
                        "press Confirm\nwait 1\nscreen\npress Confirm\nwait 1\nscreen\nwait 1.5\nscreen\n");
            var s = Screens(o);
            Assert.Contains("OpenPrompt/Text: text: \"Open\"", s[0]);
            Assert.Contains("Found: text: \"There was something inside.\"", s[1]);
            Assert.Contains("image Brass Key Icon", s[2]);
            Assert.DoesNotContain("Music Box Icon", s[2]);
        }

        /// <summary>
        /// examine repeats the music box steps and backs out with two Cancels; at the case the
        /// first Select is refused, then the brass key is used and the where lists the medkit at
        /// (1.30, 0.80, -1.90).
        /// </summary>
        [Fact]
        public void TheDisplayCaseRefusesTheWrongItemAndTheBrassKeyOpensIt()
        {
            var examine = Take + Take + Take + Take + Coins + Take + Take + "press Inventory\nwait 0.5\n" + Down + Down + Down + Right + Select + Right +
                          "press Confirm\nwait 1\npress Confirm\nwait 2.5\npress Cancel\nwait 0.3\npress Cancel\nwait 1\n";
            var o = Run(examine + ToCaseFromStart + Read + Select + "screen\n" + Down + Down + Down + Right + Select + "wait 1\nscreen\n" + Read + "where\n");
            var s = Screens(o);
            Assert.Contains("Prohibited: image Prohibited", s[0]);
            Assert.Contains("text: \"You used Brass key.\"", s[1]);
            Assert.Contains("Medkit (1.30, 0.80, -1.90)", Where(o));
        }

        /// <summary>
        /// The door steps match J9, then Interact walks into the vault; the medkit's question names
        /// it, yet after Confirm neither the room's where nor the inventory lists it.
        /// </summary>
        [Fact]
        public void TheVaultsMedkitIsAFakeThatDissolvesWhenTaken()
        {
            var o = Run(ToVaultDoor + "press Interact\nwait 1.5\n" + Read + Down + Down + Select + "wait 1.2\n" + Read + "press Interact\nwait 2\n" +
                        "press Interact\nwait 0.5\nscreen\npress Confirm\nwait 2\nwhere\npress Inventory\nwait 0.5\nscreen\n");
            var s = Screens(o);
            Assert.Contains("ItemName: text: \"Medkit\"", s[0]);
            Assert.Contains(" in Vault", Where(o));
            Assert.DoesNotContain("Medkit", Where(o));
            Assert.DoesNotContain("Medkit Icon", s[1]);
        }

        [Fact]
        public void TheSafeNoteShowsThisRunsCombination()
        {
            // South door to the card room, its east door to the study, the note before the safe.
            var o = Run("hold \"Move Vertical\" -1\nwait 1.6\nrelease \"Move Vertical\"\nwait 0.5\npress Interact\nwait 2\n" +
                        "hold \"Move Vertical\" 1\nhold \"Move Horizontal\" -1\nwait 2.45\nrelease \"Move Vertical\"\nwait 0.45\nrelease \"Move Horizontal\"\nwait 0.5\n" +
                        "press Interact\nwait 2\npress Interact\nwait 1\nscreen\n");
            var s = Screens(o)[0];
            Assert.Contains("Expanded/Title: text: \"SAFE NOTE\"", s);
            // The note must show four turns: the first and third the same, the second different.
            var turns = Regex.Matches(s, @"Move\d/Direction: image Turn (Left|Right)");
            Assert.Equal(4, turns.Count);
            Assert.NotEqual(turns[0].Groups[1].Value, turns[1].Groups[1].Value);
            Assert.Equal(turns[0].Groups[1].Value, turns[2].Groups[1].Value);
            // Each step count must be 1 to 11: one digit 1-9, or 10 or 11, right before a line
            // end.
            Assert.Equal(4, Regex.Matches(s, @"Move\d/Steps: image Steps ([1-9]|1[01])\n").Count);
        }
    }
}
