using System.Collections.Generic;
using SoliterPack;
using Xunit;

namespace Tests
{
    public class KlondikeTests
    {
        // Lays the cards named (e.g. "SQ") on the spot face up, through the game's own deal.
        static void Lay(GameController game, string spotName, params string[] names)
        {
            CardSpot target = null;
            foreach (CardSpot spot in game.spots)
            {
                if (spot.name == spotName)
                {
                    target = spot;
                }
            }
            foreach (string name in names)
            {
                Card card = Find(game, name);
                CardPack from = card.cardSpot != null ? (CardPack)card.cardSpot : game.deck;
                if (!card.faceUp)
                {
                    card.Turn(false, AnimationDescriptor.AnimationTag.Simultaneous);
                }
                from.DealCard(card, target, false, AnimationDescriptor.AnimationTag.Simultaneous);
            }
            game.Animate();
        }

        static Card Find(GameController game, string name)
        {
            List<CardPack> packs = new List<CardPack>(game.spots);
            packs.Add(game.deck);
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

        // Every card but the kings and the queen of spades on the foundations.
        static Play NearlyWon()
        {
            Play play = Play.Deal("klondike_1", 3);
            GameController game = GameController.instance;
            string[] suits = { "S", "H", "D", "C" };
            string values = "A234567890JQ";
            for (int s = 0; s < 4; s++)
            {
                for (int v = 0; v < values.Length; v++)
                {
                    string name = suits[s] + values[v];
                    Lay(game, name == "SQ" ? "column5" : "foundation" + (s + 1), name);
                }
                Lay(game, "column" + (s + 1), suits[s] + "K");
            }
            game.UpdateCardsPosition();
            game.Animate();
            play.Do("wait 1");
            return play;
        }

        [Fact]
        public void SameDrawNumberGivesSameDeal()
        {
            string first = Play.Deal("klondike_1", 42).Show();
            string second = Play.Deal("klondike_1", 42).Show();
            Assert.Contains("draw #42", first);
            Assert.Contains("column7 (4.05, 3.80): ## ## ## ## ## ## ", first);
            Assert.Equal(first.Substring(first.IndexOf("table")), second.Substring(second.IndexOf("table")));
        }

        [Fact]
        public void AutoCompleteWins()
        {
            Play play = NearlyWon();
            string said = play.Do("tap SQ", "tap SQ");
            System.Console.WriteLine(said + play.Show());
            Assert.Contains("screen: Confirmation", play.Show());
            Assert.Contains("Autocomplete", play.Show());
            said = play.Do("press confirmationCard/accept");
            string screen = play.Show();
            System.Console.WriteLine(said + screen);
            Assert.Contains("screen: Victory", screen);
            Assert.Contains("sound: sounds/10_victory", said);
        }
    }
}
