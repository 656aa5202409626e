/*
 * Tests Spider, FreeCell, Pyramid and TriPeaks through the Play driver. Play.Deal starts a game id
 * with a given draw number. Do runs text commands such as "tap", "press" and "wait" and returns
 * what they said (sounds, refusals), and Show returns the screen as text. Most tests clear the
 * deal with Table.Cleared, lay chosen cards with Table.Lay, let them settle with Table.Ready, and
 * read each spot back with Table.Of. Game state is read from GameController.instance after the
 * Deal that set it up.
 */
using System.Collections.Generic;
using System.Text.RegularExpressions;
using SoliterPack;
using Xunit;

namespace Tests
{
    public class GamesTests
    {
        /// <summary>
        /// One face-up card as Table.Of shows it: a suit letter, then a rank from A, 2 to 9, 0, J,
        /// Q or K, where 0 sits between 9 and J as Run shows; face-down cards show as ##.
        /// </summary>
        const string Up = "[SHDC][A2-90JQK]";
        /// <summary>
        /// Spades from king down to two, twelve cards; with " SA" appended it becomes a full
        /// thirteen-card suit run.
        /// </summary>
        const string Run = "SK SQ SJ S0 S9 S8 S7 S6 S5 S4 S3 S2";

        [Fact]
        public void SpiderDealsTenColumnsAndARowPerDeckClick()
        {
            // games[g] is played with the suit letters in suits[g]; both arrays are read with the
            // same index.
            string[] games = { "spider_1", "spider_2", "spider_4" };
            string[] suits = { "S", "SH", "SHDC" };
            for (int g = 0; g < 3; g++)
            {
                Play play = Play.Deal(games[g], 42);
                GameController game = GameController.instance;
                Dictionary<string, int> count = new Dictionary<string, int>();
                // Right after the deal the columns and the deck hold every card between them, so
                // the counts cover the whole pack.
                List<CardPack> packs = new List<CardPack>(game.spots);
                packs.Add(game.deck);
                foreach (CardPack pack in packs)
                {
                    foreach (Card card in pack.cards)
                    {
                        count[card.name] = count.ContainsKey(card.name) ? count[card.name] + 1 : 1;
                    }
                }
                // One name per suit and rank gives 13, 26 or 52 names.
                Assert.Equal(13 * suits[g].Length, count.Count);
                foreach (KeyValuePair<string, int> name in count)
                {
                    Assert.Contains(name.Key.Substring(0, 1), suits[g]);
                    // The copies per name are 8, 4 or 2, so each deal has 104 cards; for two suits
                    // that is 26 names × 4.
                    Assert.Equal(8 / suits[g].Length, name.Value);
                }
                // 104 cards less the 54 dealt: columns 1 to 4 hold six cards each and columns 5 to
                // 10 five each, 24 + 30.
                Assert.Contains("deck: 50 cards", play.Show());
                for (int i = 1; i <= 10; i++)
                {
                    // Columns 1 to 4 show five face-down cards and columns 5 to 10 four, each
                    // under one face-up card.
                    Assert.Matches("^(## ){" + (i <= 4 ? 5 : 4) + "}" + Up + "$", Table.Of(play, "column" + i));
                }
                // One tap deals a face-up card onto each of the ten columns, taking the deck from
                // 50 to 40.
                play.Do("tap deck");
                Assert.Contains("deck: 40 cards", play.Show());
                for (int i = 1; i <= 10; i++)
                {
                    Assert.Matches("^(## ){" + (i <= 4 ? 5 : 4) + "}" + Up + " " + Up + "$", Table.Of(play, "column" + i));
                }
            }
            // Refused while a column is empty.
            Play last = Play.Deal("spider_1", 42);
            // Clearing column10 puts its cards back in the deck, so the deck count is read after
            // the clear and must be unchanged after the refused tap.
            Table.Clear(GameController.instance, "column10");
            string deck = Regex.Match(last.Show(), "deck: [0-9]+ cards").Value;
            last.Do("tap deck");
            string screen = last.Show();
            Assert.Contains("screen: Confirmation", screen);
            Assert.Contains("Please fill empty table columns", screen);
            Assert.Contains(deck, screen);
            Assert.Equal("", Table.Of(last, "column10"));
            // The refusal dialog hides its accept button, and a press on a hidden button is
            // reported as refused.
            Assert.Contains("refused: confirmationCard/accept is hidden", last.Do("press confirmationCard/accept"));
            last.Do("press confirmationCard/cancel");
            Assert.Contains("screen: Default", last.Show());
            // The same dialog, opened by topbar/newshuffle, has its own accept title; the show
            // step puts the screen into what Do returns.
            Assert.Contains("confirmationCard/accept/title: NEW DRAW", last.Do("press topbar/newshuffle", "show"));
        }

        [Fact]
        public void SpiderTakesAnyCardOneLowerButMovesOnlySameSuitRuns()
        {
            Play play = Table.Cleared("spider_4");
            GameController game = GameController.instance;
            Table.Lay(game, "column1", "S9");
            Table.Lay(game, "column2", "H8");
            Table.Lay(game, "column3", "S8", "H7");
            Table.Lay(game, "column4", "D8", "D7");
            Table.Lay(game, "column5", "C9");
            Table.Ready(play);
            // H7 on S9 is two lower and is refused; H8 on S9 is one lower and is taken, even
            // though the suits differ.
            play.Do("tap H7", "tap S9", "tap H8", "tap S9");
            Assert.Equal("S8 H7", Table.Of(play, "column3"));
            Assert.Equal("S9 H8", Table.Of(play, "column1"));
            // S8 carries H7 of another suit, so tapping it moves nothing and column3 stays as it
            // was.
            play.Do("tap S8");
            Assert.Equal("S8 H7", Table.Of(play, "column3"));
            // D8 D7 is a same-suit run, so both cards go onto C9 together and column4 is left
            // empty.
            play.Do("tap D8", "tap C9");
            Assert.Equal("C9 D8 D7", Table.Of(play, "column5"));
            Assert.Equal("", Table.Of(play, "column4"));
        }

        [Fact]
        public void SpiderSendsOffAFullSuitRunInTheSameMoveAndWins()
        {
            Play play = Table.Cleared("spider_1");
            GameController game = GameController.instance;
            // Thirteen cards, king down to ace. Each of the six foundations gets one set, which
            // uses six of the eight copies of every spade; Table.Find searches the deck first, so
            // it takes free copies.
            string[] run = (Run + " SA").Split(' ');
            for (int i = 1; i <= 6; i++)
            {
                Table.Lay(game, "foundation" + i, run);
            }
            // The last two copies form a king-to-two run in column1 and column3 and a lone ace in
            // column2 and column4, so all 104 cards are on the table.
            Table.Lay(game, "column1", Run.Split(' '));
            Table.Lay(game, "column2", "SA");
            Table.Lay(game, "column3", Run.Split(' '));
            Table.Lay(game, "column4", "SA");
            Table.Ready(play);
            // Every name belongs to eight cards here, so cards are tapped by spot and 0-based
            // index: column2/0 is the lone SA, and column1/11 is the twelfth and top card, S2.
            play.Do("tap column2/0", "tap column1/11");
            // Completing the run sends all thirteen cards to the next foundation in the same move
            // and empties column1; the screen stays Default because a run is still on the table.
            Assert.Equal(Run + " SA", Table.Of(play, "foundation7"));
            Assert.Equal("", Table.Of(play, "column1"));
            Assert.Contains("screen: Default", play.Show());
            // Undo takes back the drop and the send-off as one step.
            play.Do("press topbar/undo");
            Assert.Equal("", Table.Of(play, "foundation7"));
            Assert.Equal(Run, Table.Of(play, "column1"));
            Assert.Equal("SA", Table.Of(play, "column2"));
            play.Do("press topbar/redo");
            Assert.Equal(Run + " SA", Table.Of(play, "foundation7"));
            // The second run fills the eighth foundation, which ends the game with the victory
            // sound.
            string said = play.Do("tap column4/0", "tap column3/11");
            Assert.Equal(Run + " SA", Table.Of(play, "foundation8"));
            Assert.Contains("sound: sounds/10_victory", said);
            Assert.Contains("screen: Victory", play.Show());
        }

        [Fact]
        public void FreeCellDealsFaceUpAndLimitsPacksByFreeSpots()
        {
            // All 52 cards are dealt face up: seven in each of columns 1 to 4 and six in each of
            // columns 5 to 8 (28 + 24), which leaves the deck empty.
            Play play = Play.Deal("freecell", 42);
            for (int i = 1; i <= 8; i++)
            {
                Assert.Matches("^(" + Up + " ){" + (i <= 4 ? 6 : 5) + "}" + Up + "$", Table.Of(play, "column" + i));
            }
            Assert.Contains("deck: 0 cards", play.Show());
            GameController game = GameController.instance;
            Table.Clear(game);
            // This lays a four-card alternating run from H0 down to S7, a lone CJ to take it, and
            // singles in columns 3 to 8. Two of the four cells are filled, so cells 3 and 4 are
            // free.
            Table.Lay(game, "column1", "H0", "S9", "H8", "S7");
            Table.Lay(game, "column2", "CJ");
            string[] singles = { "D2", "D3", "D4", "D5", "D6", "C2" };
            for (int i = 0; i < 6; i++)
            {
                Table.Lay(game, "column" + (i + 3), singles[i]);
            }
            Table.Lay(game, "cell1", "HK");
            Table.Lay(game, "cell2", "SK");
            Table.Ready(play);
            // Two free cells, no empty column: three cards at most.
            play.Do("tap H0", "tap CJ");
            Assert.Equal("CJ", Table.Of(play, "column2"));
            // A free cell takes one card.
            play.Do("tap C2", "tap cell1", "tap C2", "tap cell3");
            // C2 is refused by the filled cell1 and goes to cell3, which empties column8.
            Assert.Equal("HK", Table.Of(play, "cell1"));
            Assert.Equal("C2", Table.Of(play, "cell3"));
            // H8 carries S7, two cards, and a cell takes only one.
            play.Do("tap H8", "tap cell4");
            Assert.Equal("", Table.Of(play, "cell4"));
            // One free cell; the empty column is the target, so it does not count: two cards.
            play.Do("tap S9", "tap column8");
            Assert.Equal("", Table.Of(play, "column8"));
            // One free cell and one empty column: four cards.
            play.Do("tap H0", "tap CJ");
            // Column8 was emptied when C2 went to cell3; that empty column is what allows the
            // four-card move.
            Assert.Equal("CJ H0 S9 H8 S7", Table.Of(play, "column2"));
        }

        [Fact]
        public void PyramidDealsRowsAndDrawsThreeAndTurnsTheWasteBack()
        {
            Play play = Play.Deal("pyramid_3", 42);
            string screen = play.Show();
            // Seven rows of 1 to 7 face-up cards take 28 cards, which leaves 24 in the deck.
            for (int r = 1; r <= 7; r++)
            {
                for (int i = 1; i <= r; i++)
                {
                    Assert.Matches("^" + Up + "$", Table.Of(play, "row" + r + "_" + i));
                }
            }
            Assert.Contains("deck: 24 cards", screen);
            // pyramid_3 turns three cards per tap onto the waste.
            play.Do("tap deck");
            Assert.Matches("^" + Up + " " + Up + " " + Up + "$", Table.Of(play, "waste"));
            // Seven more taps make eight in all, and 8 × 3 = 24 empties the deck.
            for (int i = 0; i < 7; i++)
            {
                play.Do("tap deck");
            }
            Assert.Contains("deck: 0 cards", play.Show());
            // A tap on the empty deck turns the whole waste back into it.
            Assert.Contains("sound: sounds/6_sroll_deck_end", play.Do("tap deck"));
            Assert.Contains("deck: 24 cards", play.Show());
            Assert.Equal("", Table.Of(play, "waste"));
        }

        [Fact]
        public void PyramidDiscardsOpenPairsOfThirteenAndKingsAndWins()
        {
            Play play = Table.Cleared("pyramid_1");
            GameController game = GameController.instance;
            // D8 in row6_1 lies under row7_1 and row7_2, so it opens only once both CK and H6 are
            // gone.
            Table.Lay(game, "row6_1", "D8");
            Table.Lay(game, "row7_1", "CK");
            Table.Lay(game, "row7_2", "H6");
            Table.Lay(game, "row7_3", "S7");
            Table.Lay(game, "row7_4", "HQ");
            // The cards are laid in order, so C5 ends on top: the first tap on the deck turns C5
            // and the second turns SA.
            Table.Lay(game, "deck", "#SA", "#C5");
            Table.Ready(play);
            // 12 + 13: not a pair; a king goes alone.
            play.Do("tap HQ", "tap CK");
            Assert.Equal("HQ", Table.Of(play, "row7_4"));
            Assert.Equal("CK", Table.Of(play, "row7_1"));
            // (A second tap on CK within 0.3 s would count as a double tap.)
            play.Do("wait 0.5", "tap CK");
            Assert.Equal("CK", Table.Of(play, "discard"));
            // Still covered by one card: not taken.
            play.Do("tap D8");
            Assert.Equal("D8", Table.Of(play, "row6_1"));
            // 6 + 7 = 13, so the pair goes to the discard and D8 is now open.
            play.Do("tap H6", "tap S7");
            Assert.Equal("CK H6 S7", Table.Of(play, "discard"));
            play.Do("press topbar/undo");
            Assert.Equal("H6", Table.Of(play, "row7_2"));
            Assert.Equal("S7", Table.Of(play, "row7_3"));
            play.Do("press topbar/redo");
            Assert.Equal("CK H6 S7", Table.Of(play, "discard"));
            // The waste's top pairs with the pyramid's open cards.
            play.Do("tap deck", "tap D8", "tap C5", "tap deck", "tap SA");
            // D8 + C5 = 13. SA is only picked up at this point, so the discard does not show it
            // yet.
            Assert.Equal("CK H6 S7 D8 C5", Table.Of(play, "discard"));
            // SA + HQ = 13 clears the last pyramid card, which wins.
            string said = play.Do("tap HQ");
            Assert.Contains("sound: sounds/10_victory", said);
            Assert.Contains("screen: Victory", play.Show());
        }

        [Fact]
        public void TriPeaksDealsPeaksAndTurnsADeckCardOntoTheWaste()
        {
            Play play = Play.Deal("tripeaks", 42);
            // The rows hold 3, 6, 9 and 10 cards, 28 in all, and only the bottom row is face up.
            // One card starts the waste, so the deck holds 52 − 28 − 1 = 23.
            int[] row = { 3, 6, 9, 10 };
            for (int r = 1; r <= 4; r++)
            {
                for (int i = 1; i <= row[r - 1]; i++)
                {
                    Assert.Matches(r < 4 ? "^##$" : "^" + Up + "$", Table.Of(play, "row" + r + "_" + i));
                }
            }
            Assert.Matches("^" + Up + "$", Table.Of(play, "waste"));
            Assert.Contains("deck: 23 cards", play.Show());
            play.Do("tap deck");
            Assert.Matches("^" + Up + " " + Up + "$", Table.Of(play, "waste"));
            Assert.Contains("deck: 22 cards", play.Show());
        }

        [Fact]
        public void TriPeaksPlaysOneUpOrDownAndKingToAceAndWins()
        {
            Play play = Table.Cleared("tripeaks");
            GameController game = GameController.instance;
            Table.Lay(game, "waste", "H5");
            // Face-down C8 in row3_1 lies under row4_1 and row4_2, so it turns up only after both
            // S6 and D7 are played.
            Table.Lay(game, "row3_1", "#C8");
            Table.Lay(game, "row4_1", "S6");
            Table.Lay(game, "row4_2", "D7");
            Table.Lay(game, "row4_3", "H7");
            Table.Lay(game, "row4_4", "SA");
            Table.Lay(game, "deck", "#DK");
            Table.Ready(play);
            // D7 is two above H5 and is refused; S6 is one above and goes on the waste.
            play.Do("tap D7", "tap waste", "tap S6", "tap waste");
            Assert.Equal("H5 S6", Table.Of(play, "waste"));
            Assert.Equal("##", Table.Of(play, "row3_1"));
            play.Do("tap D7", "tap waste");
            Assert.Equal("H5 S6 D7", Table.Of(play, "waste"));
            Assert.Equal("C8", Table.Of(play, "row3_1"));
            play.Do("press topbar/undo");
            Assert.Equal("##", Table.Of(play, "row3_1"));
            Assert.Equal("D7", Table.Of(play, "row4_2"));
            // C8 on D7 plays one up and H7 on C8 plays one down; the deck tap then turns DK onto
            // the waste.
            play.Do("press topbar/redo", "tap C8", "tap waste", "tap H7", "tap waste", "tap deck");
            Assert.Equal("H5 S6 D7 C8 H7 DK", Table.Of(play, "waste"));
            // An ace plays on a king; this clears the last peak card and wins.
            string said = play.Do("tap SA", "tap waste");
            Assert.Contains("sound: sounds/10_victory", said);
            Assert.Contains("screen: Victory", play.Show());
        }

        [Fact]
        public void TriPeaksIsLostWhenTheDeckIsOutAndNoCardPlays()
        {
            Play play = Table.Cleared("tripeaks");
            GameController game = GameController.instance;
            Table.Lay(game, "row4_1", "S9");
            // C2 is laid last, and Bury moves cards[0] each time, so C2 stays as the deck's only
            // card. H5 is buried face down first and then laid again, so it lies face up on top of
            // the waste.
            Table.Lay(game, "deck", "#C2");
            Table.Bury(game, "waste", 1);
            Table.Lay(game, "waste", "H5");
            Table.Ready(play);
            // C2 plays on neither H5 nor S9, and the deck is then empty, so the game is lost.
            string said = play.Do("tap deck");
            Assert.Contains("sound: sounds/11_loss", said);
            Assert.Contains("Defeat", play.Show());
            // After the dialog is dismissed, the empty deck does not turn the waste back as
            // Pyramid and Klondike do, so the waste keeps C2 on top.
            play.Do("press confirmationCard/cancel", "tap deck");
            Assert.Contains("deck: 0 cards", play.Show());
            Assert.EndsWith("H5 C2", Table.Of(play, "waste"));
        }
    }
}
