/*
 * Tests Klondike through the Play driver and holds Table, the helper GamesTests also uses to
 * arrange and read a table. Table moves cards with the game's own CardPack.DealCard, so an
 * arranged table sits in the same packs that the rules then check. Cleared deals a game and sends
 * every card back to the deck; Lay and Bury place named cards, Ready lets their positions settle,
 * and Of reads one spot back from Show's text. The Klondike tests cover dealing and drawing, the
 * move rules of each spot, undo and redo, double taps, hints, the top bar clock, defeat, and the
 * statistics saved on victory.
 */
using System.Collections.Generic;
using System.Text.RegularExpressions;
using SoliterPack;
using Xunit;

namespace Tests
{
    /// <summary>Arranges a table through the game's own CardPack.DealCard.</summary>
    static class Table
    {
        // Puts the cards of the spots named (all spots if none) back in the deck, face down.
        public static void Clear(GameController game, params string[] spotNames)
        {
            // Takes the top card on every pass, so a spot empties from the top down; spots that
            // are not named are skipped.
            foreach (CardSpot spot in game.spots)
            {
                while (spot.cards.Count > 0 && (spotNames.Length == 0 || System.Array.IndexOf(spotNames, spot.name) >= 0))
                {
                    Move(game, spot.PeekTopCard(), game.deck, false);
                }
            }
        }

        // Lays the cards named (e.g. "SQ", "#SQ" face down) on the spot or the deck, in order.
        public static void Lay(GameController game, string spotName, params string[] names)
        {
            // An unknown spot name gives null from Spot and fails the test here.
            CardPack target = spotName == "deck" ? (CardPack)game.deck : Spot(game, spotName);
            Assert.NotNull(target);
            foreach (string name in names)
            {
                // A leading '#' only marks a card as face down. The card is looked up without it,
                // and a name that matches no card fails the test.
                Card card = Find(game, name.TrimStart('#'));
                Assert.NotNull(card);
                Move(game, card, target, !name.StartsWith("#"));
            }
            game.Animate();
        }

        // Lays the deck face down on the spot but its top `keep` cards.
        public static void Bury(GameController game, string spotName, int keep)
        {
            // Each pass moves cards[0], so the cards laid on the deck last are the ones that stay;
            // NoMoveLeftIsDefeatAndItsAcceptDealsAgain relies on this to keep H5, and later four
            // chosen cards, in the deck.
            while (game.deck.cards.Count > keep)
            {
                Lay(game, spotName, "#" + game.deck.cards[0].name);
            }
        }

        // A deal of the game with every card back in the deck.
        public static Play Cleared(string gameId)
        {
            // Callers don't depend on the draw number, because Clear then sends every card back to
            // the deck.
            Play play = Play.Deal(gameId, 7);
            Clear(GameController.instance);
            return play;
        }

        // Lets the arranged cards settle where the spots put them.
        public static void Ready(Play play)
        {
            // Positions are recomputed for the new layout before the animation runs, then half a
            // second of game time passes.
            GameController.instance.UpdateCardsPosition();
            GameController.instance.Animate();
            play.Do("wait 0.5");
        }

        // A spot's cards bottom to top as the screen shows them.
        public static string Of(Play play, string spot)
        {
            // Matches a line such as "  column7 (4.05, 3.80): ## S9". The space after the name
            // stops column1 from matching the column10 line, an empty spot gives "", and a missing
            // spot fails with its name as the message.
            Match m = Regex.Match(play.Show(), "\n  " + spot + " \\([^)]*\\):(.*)\n");
            Assert.True(m.Success, spot);
            return m.Groups[1].Value.Trim();
        }

        static void Move(GameController game, Card card, CardPack target, bool faceUp)
        {
            // A card with no spot counts as in the deck. It is turned first when its face differs
            // from the one asked for, then dealt from its pack to the target.
            CardPack from = card.cardSpot != null ? (CardPack)card.cardSpot : game.deck;
            if (card.faceUp != faceUp)
            {
                card.Turn(false, AnimationDescriptor.AnimationTag.Simultaneous);
            }
            from.DealCard(card, target, false, AnimationDescriptor.AnimationTag.Simultaneous);
        }

        /// <summary>
        /// Returns the first spot with the name, or null if none has it.
        /// </summary>
        public static CardSpot Spot(GameController game, string name)
        {
            foreach (CardSpot spot in game.spots)
            {
                if (spot.name == name)
                {
                    return spot;
                }
            }
            return null;
        }

        // The deck is searched first, so a name shared by several cards (Spider) takes a free one.
        public static Card Find(GameController game, string name)
        {
            List<CardPack> packs = new List<CardPack>();
            packs.Add(game.deck);
            packs.AddRange(game.spots);
            foreach (CardPack pack in packs)
            {
                foreach (Card card in pack.cards)
                {
                    if (card.name == name)
                    {
                        return card;
                    }
                }
            }
            return null;
        }
    }

    public class KlondikeTests
    {
        // Every card but the kings and the queen of spades on the foundations.
        static Play NearlyWon()
        {
            Play play = Play.Deal("klondike_1", 3);
            GameController game = GameController.instance;
            string[] suits = { "S", "H", "D", "C" };
            // Twelve ranks, ace to queen; the kings are laid separately, one each in columns 1 to
            // 4.
            string values = "A234567890JQ";
            for (int s = 0; s < 4; s++)
            {
                for (int v = 0; v < values.Length; v++)
                {
                    string name = suits[s] + values[v];
                    // Foundation s + 1 gets suit s from the ace up, so foundation1 ends at SJ with
                    // SQ held back in column5. All 52 cards are named, so no card stays where it
                    // was dealt.
                    Table.Lay(game, name == "SQ" ? "column5" : "foundation" + (s + 1), name);
                }
                Table.Lay(game, "column" + (s + 1), suits[s] + "K");
            }
            Table.Ready(play);
            return play;
        }

        [Fact]
        public void SameDrawNumberGivesSameDeal()
        {
            // The same game id and draw number 42 are dealt twice.
            string first = Play.Deal("klondike_1", 42).Show();
            string second = Play.Deal("klondike_1", 42).Show();
            Assert.Contains("draw #42", first);
            // Column 7 shows six face-down cards under one face-up card, with its position in
            // parentheses.
            Assert.Contains("column7 (4.05, 3.80): ## ## ## ## ## ## ", first);
            // Only the text from "table" on is compared.
            Assert.Equal(first.Substring(first.IndexOf("table")), second.Substring(second.IndexOf("table")));
        }

        [Fact]
        public void AutoCompleteWins()
        {
            Play play = NearlyWon();
            // A double tap sends SQ home, after which the confirmation offers autocomplete.
            string said = play.Do("tap SQ", "tap SQ");
            System.Console.WriteLine(said + play.Show());
            Assert.Contains("screen: Confirmation", play.Show());
            Assert.Contains("Autocomplete", play.Show());
            said = play.Do("press confirmationCard/accept");
            string screen = play.Show();
            System.Console.WriteLine(said + screen);
            Assert.Contains("screen: Victory", screen);
            Assert.Contains("sound: sounds/10_victory", said);
            // No undo was used, so the win counts in winsWOUndo;
            // VictorySavesStatsAndOfferShareOtherAndNewGame shows it staying 0 after an undo.
            Assert.Equal("1", play.Saved("winsWOUndo"));
            // A game chosen after the win opens at once and keeps the streak.
            play.Do("press victoryCard/otherGame", "press games/cards/freecell");
            Assert.Contains("table (freecell", play.Show());
            Assert.Equal("1", play.Saved("winsInARow"));
        }

        [Fact]
        public void DealsSevenColumnsAndDrawsOneOrThree()
        {
            foreach (int draw in new int[] { 1, 3 })
            {
                Play play = Play.Deal("klondike_" + draw, 42);
                string screen = play.Show();
                Assert.Contains("deck: 24 cards", screen);
                for (int i = 1; i <= 7; i++)
                {
                    // Column i shows i − 1 face-down cards under one face-up card, 28 cards in
                    // all, which leaves 52 − 28 = 24 in the deck.
                    Assert.Matches("^(## ){" + (i - 1) + "}[SHDC][A2-90JQK]$", Table.Of(play, "column" + i));
                }
                play.Do("tap deck");
                // One tap turns draw cards onto the waste.
                Assert.Matches("^([SHDC][A2-90JQK] ?){" + draw + "}$", Table.Of(play, "waste"));
                Assert.Contains("deck: " + (24 - draw) + " cards", play.Show());
            }
        }

        [Fact]
        public void EmptyDeckTurnsWasteBackForTheSameDraws()
        {
            Play play = Play.Deal("klondike_3", 42);
            // Eight taps of three take all 24 cards to the waste.
            for (int i = 0; i < 8; i++)
            {
                play.Do("tap deck");
            }
            string waste = Table.Of(play, "waste");
            Assert.Equal(24, waste.Split(' ').Length);
            // The ninth tap, on the empty deck, turns the waste back face down.
            Assert.Contains("sound: sounds/6_sroll_deck_end", play.Do("tap deck"));
            Assert.Equal("", Table.Of(play, "waste"));
            Assert.Contains("deck: 24 cards", play.Show());
            foreach (Card card in GameController.instance.deck.cards)
            {
                Assert.False(card.faceUp);
            }
            for (int i = 0; i < 8; i++)
            {
                play.Do("tap deck");
            }
            // The same eight taps give the same waste again, so turning the waste back keeps the
            // card order.
            Assert.Equal(waste, Table.Of(play, "waste"));
        }

        [Fact]
        public void EachSpotTakesOnlyWhatItsRulesAllow()
        {
            Play play = Table.Cleared("klondike_1");
            GameController game = GameController.instance;
            // Column6 is left empty, and CA is the top card of the waste.
            Table.Lay(game, "column1", "S8");
            Table.Lay(game, "column2", "C7");
            Table.Lay(game, "column3", "D6");
            Table.Lay(game, "column4", "H7");
            Table.Lay(game, "column5", "SK");
            Table.Lay(game, "column7", "C3");
            Table.Lay(game, "waste", "C2", "H2", "CA");
            Table.Ready(play);
            // Column: alternating colours one down, a king on an empty one.
            play.Do("tap C7", "tap S8", "tap D6", "tap S8", "tap D6", "tap column6");
            // C7 on S8 is black on black, D6 on S8 is two lower, and D6 on the empty column6 is
            // not a king, so all three are refused.
            Assert.Equal("S8", Table.Of(play, "column1"));
            Assert.Equal("D6", Table.Of(play, "column3"));
            Assert.Equal("", Table.Of(play, "column6"));
            // H7 is red and one lower than S8, and SK fills the empty column6.
            play.Do("tap H7", "tap S8", "tap SK", "tap column6");
            Assert.Equal("S8 H7", Table.Of(play, "column1"));
            Assert.Equal("SK", Table.Of(play, "column6"));
            // Foundation: an ace first, then the same suit one up.
            play.Do("tap C3", "tap foundation1", "tap CA", "tap foundation1", "tap C3", "tap CA", "tap H2", "tap CA");
            // C3 is not an ace and is refused; CA goes up; C3 is two above CA and H2 is the wrong
            // suit, so only CA moved.
            Assert.Equal("CA", Table.Of(play, "foundation1"));
            Assert.Equal("C2 H2", Table.Of(play, "waste"));
            // H2 goes red on black C3 in column7, which uncovers C2, and C2 then goes on CA.
            play.Do("tap H2", "tap C3", "tap C2", "tap CA");
            Assert.Equal("CA C2", Table.Of(play, "foundation1"));
            // Waste: takes nothing.
            play.Do("tap H2", "tap waste");
            // The waste refused H2, which stays on C3; the waste is empty because C2 went home.
            Assert.Equal("", Table.Of(play, "waste"));
            Assert.Equal("C3 H2", Table.Of(play, "column7"));
        }

        [Fact]
        public void PackMovesTogetherAndUndoesAsOneMove()
        {
            Play play = Table.Cleared("klondike_1");
            GameController game = GameController.instance;
            // D3 lies face down under the three-card alternating run HJ S0 H9.
            Table.Lay(game, "column1", "#D3", "HJ", "S0", "H9");
            Table.Lay(game, "column2", "CQ");
            Table.Lay(game, "column3", "D0");
            Table.Ready(play);
            // S0 and D0 are both tens, so the pack stays where it is.
            play.Do("tap S0", "tap D0");
            Assert.Equal("D0", Table.Of(play, "column3"));
            // The whole run from HJ goes onto CQ, and the uncovered D3 turns face up.
            play.Do("tap HJ", "tap CQ");
            Assert.Equal("CQ HJ S0 H9", Table.Of(play, "column2"));
            Assert.Equal("D3", Table.Of(play, "column1"));
            // One undo takes back the pack and turns D3 face down again.
            Assert.Contains("sound: sounds/9_cancel_turn", play.Do("press topbar/undo"));
            Assert.Equal("CQ", Table.Of(play, "column2"));
            Assert.Equal("## HJ S0 H9", Table.Of(play, "column1"));
            play.Do("press topbar/redo");
            Assert.Equal("CQ HJ S0 H9", Table.Of(play, "column2"));
            Assert.Equal("D3", Table.Of(play, "column1"));
            // A redone pack goes back and forth again; a new move drops what was undone.
            play.Do("press topbar/undo", "press topbar/redo");
            Assert.Equal("CQ HJ S0 H9", Table.Of(play, "column2"));
            // tap deck is a new move, so the redo after it finds nothing to redo.
            play.Do("press topbar/undo", "tap deck", "press topbar/redo");
            Assert.Equal("CQ", Table.Of(play, "column2"));
            // Nothing undone before all moves are cancelled can be redone after.
            play.Do("tap HJ", "tap CQ", "press topbar/undo");
            MoveLogger.CancelAllMoves();
            play.Do("press topbar/redo");
            Assert.Equal("CQ", Table.Of(play, "column2"));
            Assert.Equal("## HJ S0 H9", Table.Of(play, "column1"));
        }

        [Fact]
        public void DoubleTapSendsToFoundationFirstThenColumn()
        {
            Play play = Table.Cleared("klondike_1");
            GameController game = GameController.instance;
            Table.Lay(game, "column1", "HA");
            Table.Lay(game, "column2", "S9");
            Table.Lay(game, "column3", "H0");
            Table.Lay(game, "column4", "D9");
            Table.Ready(play);
            // HA goes to foundation1. S9 has no foundation to go to, so it goes onto the red H0;
            // D9 finds no place at all and stays.
            play.Do("tap HA", "tap HA", "tap S9", "tap S9", "tap D9", "tap D9");
            Assert.Equal("HA", Table.Of(play, "foundation1"));
            Assert.Equal("H0 S9", Table.Of(play, "column3"));
            Assert.Equal("D9", Table.Of(play, "column4"));
            // The card sent home is laid there, not held; home, a double tap leaves it.
            Assert.DoesNotContain("2_hold_card", play.Do("wait 1", "tap column1"));
            play.Do("tap HA", "tap HA");
            Assert.Equal("HA", Table.Of(play, "foundation1"));
        }

        [Fact]
        public void HintMarksAPlayableCard()
        {
            Play play = Play.Deal("klondike_1", 42);
            // Deal 42 has S9 face up on top of column3, above two face-down cards.
            Assert.Contains("sound: sounds/8_hint", play.Do("press topbar/hint"));
            Assert.Equal("## ## S9(hint)", Table.Of(play, "column3"));
            // Faded in and out once, the marker fades in again from clear.
            play.Do("wait 1.1");
            UnityEngine.SpriteRenderer marker = UnityEngine.GameObject.Find("S9").transform.FindChild("hint(Clone)").GetComponent<UnityEngine.SpriteRenderer>();
            Assert.True(marker.color.a < 0.5f);
            // A lone ace can still go home.
            play = Play.Deal("klondike_1", 1);
            // With draw number 1, HA goes home and H5 goes on S6; after three seconds the hint
            // picks CA in column1.
            play.Do("tap HA", "tap HA", "tap H5", "tap S6", "wait 3", "press topbar/hint");
            Assert.Equal("CA(hint)", Table.Of(play, "column1"));
        }

        [Fact]
        public void NewDealAfterConfirmationIsCounted()
        {
            Play play = Play.Deal("klondike_1", 42);
            // Each deal adds one to the saved game count for its game id.
            Assert.Equal("1", play.Saved("klondike_1_gamesQuantity"));
            play.Do("press topbar/newshuffle");
            Assert.Contains("screen: Confirmation", play.Show());
            Assert.Contains("New draw?", play.Show());
            play.Do("press confirmationCard/accept");
            string screen = play.Show();
            Assert.Contains("screen: Default", screen);
            // The closing ")" pins the exact draw number, so a draw such as #420 would not match.
            Assert.DoesNotContain("draw #42)", screen);
            Assert.Contains("deck: 24 cards", screen);
            Assert.Equal("2", play.Saved("klondike_1_gamesQuantity"));
        }

        static string Clock(Play play)
        {
            // Returns the first "Time: " text with its digits and colons, or "" if there is none.
            return Regex.Match(play.Show(), "Time: [0-9:]+").Value;
        }

        [Fact]
        public void TopBarShowsScoreAndTimeRunsUnlessPaused()
        {
            Play play = Play.Deal("klondike_1", 42);
            play.Do("tap S9", "tap H0");
            Assert.Contains("Score: 010", play.Show());
            string clock = Clock(play);
            play.Do("wait 3");
            Assert.NotEqual(clock, Clock(play));
            clock = Clock(play);
            // The clock stops while the menu is open; emptyPress closes the menu and time runs
            // again.
            play.Do("press topbar/menu", "wait 3");
            Assert.Equal(clock, Clock(play));
            play.Do("press emptyPress", "wait 3");
            Assert.NotEqual(clock, Clock(play));
            clock = Clock(play);
            // The clock also stays still while the stat screen is open, even after the menu over
            // it is closed, until screenBack.
            play.Do("press topbar/menu", "press drawer/buttons/stat", "press topbar/menu", "press emptyPress", "wait 3", "press screenBack");
            Assert.Equal(clock, Clock(play));
        }

        [Fact]
        public void NoMoveLeftIsDefeatAndItsAcceptDealsAgain()
        {
            Play play = Table.Cleared("klondike_1");
            GameController game = GameController.instance;
            // H5 goes to the deck, then Bury lays every other deck card face down in column1, so
            // H5 is the deck's only card.
            Table.Lay(game, "deck", "#H5");
            Table.Bury(game, "column1", 1);
            // All seven tops are red, so H5, which needs a black six, has nowhere to go, and no
            // ace is open for the foundations.
            string[] tops = { "H2", "H4", "H6", "H8", "D3", "D9", "DJ" };
            for (int i = 0; i < 7; i++)
            {
                Table.Lay(game, "column" + (i + 1), tops[i]);
            }
            Table.Ready(play);
            // Turning H5 empties the deck and leaves no move, which is a defeat.
            string said = play.Do("tap deck");
            Assert.Contains("sound: sounds/11_loss", said);
            Assert.Contains("screen: Confirmation", play.Show());
            Assert.Contains("Defeat", play.Show());
            play.Do("press confirmationCard/accept");
            Assert.Contains("screen: Default", play.Show());
            Assert.Contains("deck: 24 cards", play.Show());
            // Accepting the defeat deals again, which counts as a second game.
            Assert.Equal("2", play.Saved("klondike_1_gamesQuantity"));

            // A draw of three shows only every third card and the last: S5 never comes on top.
            play = Table.Cleared("klondike_3");
            game = GameController.instance;
            // The cards are laid in order, so S5 is the deck's top, and Bury keeps these four in
            // the deck.
            Table.Lay(game, "deck", "#H9", "#H7", "#H5", "#S5");
            Table.Bury(game, "column1", 4);
            for (int i = 0; i < 7; i++)
            {
                Table.Lay(game, "column" + (i + 1), tops[i]);
            }
            Table.Ready(play);
            // The first tap turns S5, H5 and H7, which shows H7, and leaves H9. Neither H7 nor H9
            // has a black card one higher to go on, so the loss is reported on this first tap.
            Assert.Contains("sound: sounds/11_loss", play.Do("tap deck"));
        }

        [Fact]
        public void VictorySavesStatsAndOffersShareOtherAndNewGame()
        {
            Play play = NearlyWon();
            // SQ goes home by double tap and the autocomplete offer is cancelled; the undo and
            // redo then bring SQ back to foundation1, which holds every spade but the king.
            play.Do("tap SQ", "tap SQ", "press confirmationCard/cancel", "press topbar/undo", "press topbar/redo");
            Assert.Equal("SA S2 S3 S4 S5 S6 S7 S8 S9 S0 SJ SQ", Table.Of(play, "foundation1"));
            // A double tap on each king finishes the four suits, which wins.
            string said = play.Do("tap SK", "tap SK", "tap HK", "tap HK", "tap DK", "tap DK", "tap CK", "tap CK");
            string screen = play.Show();
            Assert.Contains("sound: sounds/10_victory", said);
            Assert.Contains("screen: Victory", screen);
            // 3 is the draw number and 50 the score, which matches bestScore below.
            Assert.Matches("victoryCard/values: 3 / 50 / 5 / 00:[0-9][0-9] / 00:[0-9][0-9]", screen);
            Assert.Equal("1", play.Saved("klondike_1_winQuantity"));
            Assert.Equal("1", play.Saved("winsInARow"));
            // The undo used before the win keeps winsWOUndo at 0.
            Assert.Equal("0", play.Saved("winsWOUndo"));
            Assert.Equal("50", play.Saved("klondike_1_bestScore"));
            // bestTime is saved as text, read here with the invariant culture, and must be above
            // zero.
            Assert.True(float.Parse(play.Saved("klondike_1_bestTime"), System.Globalization.CultureInfo.InvariantCulture) > 0);
            Assert.Contains("victoryCard/otherGame/title: ANOTHER SOLITAIRE", screen);
            // After the win, undo then redo leaves CK on top of foundation4.
            play.Do("press topbar/undo", "press topbar/redo");
            Assert.EndsWith("CQ CK", Table.Of(play, "foundation4"));
            Assert.Contains("share: I scored 50 in Klondike draw # 3.", play.Do("press victoryCard/share"));
            play.Do("press victoryCard/otherGame");
            Assert.Contains("screen: Games", play.Show());
            // screenBack leaves the games screen and returns to the victory card, whose newGame
            // deals again as a second game.
            play.Do("press screenBack", "press victoryCard/newGame");
            screen = play.Show();
            Assert.Contains("screen: Default", screen);
            Assert.Contains("deck: 24 cards", screen);
            Assert.Equal("2", play.Saved("klondike_1_gamesQuantity"));
        }
    }
}
