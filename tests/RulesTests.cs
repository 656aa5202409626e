/*
 * Exercises the card rules through small helpers that read cards from two-character strings and
 * lay them on named spots of the shared game. CardUtils.topCard and GameController.instance are
 * static state shared by every test. So each test deals a fresh layout with Play.Deal before
 * touching any spot, and clears the spots it checks. Tests that change topCard put it back to K in
 * a finally block, so later tests see the default ordering.
 */
using System.Collections.Generic;
using SoliterPack;
using Xunit;
using S = SoliterPack.CardUtils.SuitComparison;
using V = SoliterPack.CardUtils.ValueComparison;

namespace Tests
{
    public class RulesTests
    {
        /// <summary>
        /// Only the first parsed card is returned, so any further cards in the string are ignored.
        /// </summary>
        static CardDescriptor C(string card)
        {
            return CardUtils.StringToCards(card)[0];
        }

        static V Values(string baseCard, string nextCard)
        {
            return CardUtils.CompareValues(C(baseCard), C(nextCard));
        }

        static S Suits(string card0, string card1)
        {
            return CardUtils.CompareSuits(C(card0), C(card1));
        }

        /// <summary>
        /// These helpers all act on GameController.instance, so they only find spots and cards
        /// after Play.Deal has built a layout.
        /// </summary>
        static CardSpot Spot(string name)
        {
            return Table.Spot(GameController.instance, name);
        }

        static Card Find(string name)
        {
            return Table.Find(GameController.instance, name);
        }

        /// <summary>
        /// Cards are laid in argument order, so the last name ends up on top, and a leading "#"
        /// requests the card face down.
        /// </summary>
        static void Put(string spotName, bool faceUp, params string[] names)
        {
            foreach (string name in names)
            {
                Table.Lay(GameController.instance, spotName, (faceUp ? "" : "#") + name);
            }
        }

        static void Clear(string spotName)
        {
            Table.Clear(GameController.instance, spotName);
        }

        /// <summary>
        /// The index counts from the first card laid, so with D8, S7, H6 and C5 laid, index 0 is D8
        /// and index 3 is C5.
        /// </summary>
        static bool Takes(string spotName, int index)
        {
            CardSpot spot = Spot(spotName);
            return spot.CanTakeCard(spot.cards[index]);
        }

        static bool Adds(string spotName, string card)
        {
            return Spot(spotName).CheckAddingCard(Find(card));
        }

        [Fact]
        public void ValuesAndSuitsCompareByTheTopCard()
        {
            // topCard is static, so finally restores K even when an assertion fails and would
            // otherwise leak a changed ordering into other tests.
            try
            {
                // With K on top the ace is lowest, so A then 2 counts as succeeding while K then A
                // is unrelated.
                CardUtils.topCard = CardUtils.TopCard.K;
                Assert.Equal(V.SucValue, Values("H5", "S6"));
                Assert.Equal(V.PreValue, Values("H6", "S5"));
                Assert.Equal(V.SameValue, Values("H7", "S7"));
                Assert.Equal(V.DifferentValue, Values("H5", "S9"));
                Assert.Equal(V.DifferentValue, Values("HK", "SA"));
                Assert.Equal(V.SucValue, Values("HA", "S2"));

                CardUtils.topCard = CardUtils.TopCard.A;
                Assert.Equal(V.SucValue, Values("HK", "SA"));
                Assert.Equal(V.DifferentValue, Values("HA", "S2"));

                // Cycle joins both ends, so K then A succeeds and A then K precedes.
                CardUtils.topCard = CardUtils.TopCard.Cycle;
                Assert.Equal(V.SucValue, Values("HK", "SA"));
                Assert.Equal(V.PreValue, Values("HA", "SK"));
                Assert.Equal(V.SucValue, Values("HA", "S2"));
                Assert.Equal(V.SameValue, Values("HA", "SA"));
            }
            finally
            {
                CardUtils.topCard = CardUtils.TopCard.K;
            }

            // The most specific match wins: same suit, then same colour (hearts with diamonds,
            // spades with clubs), otherwise different colour.
            Assert.Equal(S.SameSuit, Suits("H2", "HK"));
            Assert.Equal(S.SameColor, Suits("H2", "DK"));
            Assert.Equal(S.SameColor, Suits("S2", "CK"));
            Assert.Equal(S.DifferentColor, Suits("S2", "HK"));
            Assert.Equal(S.DifferentColor, Suits("D2", "CK"));
        }

        [Fact]
        public void CardStringsReadAndWriteEveryCard()
        {
            // Each card is a suit letter followed by a value character, with "0" for ten, so six
            // characters give three cards.
            List<CardDescriptor> cards = CardUtils.StringToCards("SAH0DK");
            Assert.Equal(3, cards.Count);
            Assert.Equal(CardDescriptor.Suit.Spades, cards[0].suit);
            Assert.Equal(CardDescriptor.Suit.Hearts, cards[1].suit);
            Assert.Equal("0", cards[1].value);
            Assert.Equal(CardDescriptor.Suit.Diamonds, cards[2].suit);
            Assert.Equal("DK", CardUtils.CardToString(cards[2]));

            // The flag chooses the 13-value suit from 2 or the 36-card range from 6; the ace comes
            // last either way.
            Assert.Equal("H2H3H4H5H6H7H8H9H0HJHQHKHA", CardUtils.GetSuitString(CardDescriptor.Suit.Hearts, true));
            Assert.Equal("S6S7S8S9S0SJSQSKSA", CardUtils.GetSuitString(CardDescriptor.Suit.Spades, false));
            string deck = CardUtils.GetFullDeck(true);
            List<CardDescriptor> all = CardUtils.StringToCards(deck);
            Assert.Equal(52, all.Count);
            Assert.Equal(deck, CardUtils.CardsToString(all));
            Assert.Equal(36, CardUtils.StringToCards(CardUtils.GetFullDeck(false)).Count);
        }

        [Fact]
        public void KlondikeSpotsTakeOnlyWhatTheirRulesAllow()
        {
            Play.Deal("klondike_1", 7);
            Clear("column1");
            Clear("foundation1");

            // Empty spots: a king on a column, an ace first on a foundation.
            Assert.True(Adds("column1", "HK"));
            Assert.False(Adds("column1", "HQ"));
            Assert.True(Adds("foundation1", "DA"));
            Assert.False(Adds("foundation1", "D2"));

            // Columns: down in alternating colours; foundations: same suit one up.
            Put("column1", true, "D8");
            Put("foundation1", true, "HA");
            Assert.True(Adds("column1", "S7"));
            // H7 is refused because red on red D8 breaks alternation, and S9 because it is higher
            // rather than one lower.
            Assert.False(Adds("column1", "H7"));
            Assert.False(Adds("column1", "S9"));
            Assert.True(Adds("foundation1", "H2"));
            Assert.False(Adds("foundation1", "D2"));
            Assert.False(Adds("foundation1", "H3"));

            // Nothing goes on a face-down card.
            Put("column1", false, "C5");
            Assert.False(Adds("column1", "H4"));
        }

        [Fact]
        public void FreeCellAndTriPeaksSpotsKeepTheirLimits()
        {
            Play.Deal("freecell", 7);
            // A free cell accepts any card while empty but holds only one.
            Assert.True(Adds("cell1", "HK"));
            Put("cell1", true, "HK");
            Assert.False(Adds("cell1", "S2"));

            Play.Deal("tripeaks", 7);
            try
            {
                Clear("waste");
                Put("waste", true, "SK");
                // On SK the waste accepts one step either way regardless of suit, including the
                // wrap to an ace; CK has the same value and D2 is not adjacent.
                Assert.True(Adds("waste", "HA"));
                Assert.True(Adds("waste", "DQ"));
                Assert.False(Adds("waste", "CK"));
                Assert.False(Adds("waste", "D2"));
                Put("waste", true, "HA");
                // With HA on top, a king is accepted by wrapping the other way.
                Assert.True(Adds("waste", "DK"));
            }
            finally
            {
                CardUtils.topCard = CardUtils.TopCard.K;
            }
        }

        [Fact]
        public void OnlyAFaceUpRunMovesAsAPack()
        {
            Play.Deal("klondike_1", 7);
            Clear("column1");
            Put("column1", true, "D8", "S7", "H6", "C5");
            Put("waste", true, "D5", "D6");
            // The four cards alternate colour and descend, so taking from index 0 lifts the whole
            // run.
            Assert.True(Takes("column1", 0));
            Assert.True(Takes("column1", 1));
            Assert.False(Takes("column7", 0));
            // In the waste only the top card, D6 at index 1, can be taken.
            Assert.False(Takes("waste", 0));
            Assert.True(Takes("waste", 1));
            Assert.False(Spot("waste").CanTakeCard(Find("D6"), false, false));

            Put("column1", true, "S4");
            // S4 on C5 is black on black, so a pack starting at index 1 no longer forms a run, yet
            // the top card alone can still move.
            Assert.False(Takes("column1", 1));
            Assert.True(Takes("column1", 4));

            // Spider lays any card one lower, but moves only a run of one suit.
            Play.Deal("spider_2", 7);
            Clear("column1");
            Clear("column2");
            Put("column1", true, "S9");
            Put("column2", true, "S9");
            Assert.True(Adds("column1", "H8"));
            Assert.False(Adds("column1", "H7"));
            Put("column1", true, "H8");
            Put("column2", true, "S8");
            // H8 may be laid on S9, but that mixed-suit pair cannot be lifted together; the
            // same-suit S9 and S8 can.
            Assert.False(Takes("column1", 0));
            Assert.True(Takes("column2", 0));
        }

        [Fact]
        public void FoundationIsWonWithAllThirteenInOrder()
        {
            Play.Deal("klondike_1", 7);
            Clear("foundation1");
            Clear("foundation2");
            Put("foundation1", true, "HA", "H2", "H3", "H4", "H5", "H6", "H7", "H8", "H9", "H0", "HJ", "HQ");
            // All thirteen spades are present but S3 precedes S2, so the spot is not won; order
            // matters, not just count.
            Put("foundation2", true, "SA", "S3", "S2", "S4", "S5", "S6", "S7", "S8", "S9", "S0", "SJ", "SQ", "SK");
            CardSpot foundation = Spot("foundation1");
            // The hearts stop at the queen, so the spot is not yet won until the king is laid.
            Assert.False(foundation.CheckWinCondition());
            Assert.False(Spot("foundation2").CheckWinCondition());
            Put("foundation1", true, "HK");
            Assert.True(foundation.CheckWinCondition());

            // A spot with no condition is won when empty.
            CardSpot waste = Spot("waste");
            Assert.True(waste.CheckWinCondition());
            Put("waste", true, "D5");
            Assert.False(waste.CheckWinCondition());
        }
    }
}
