/*
 * Static helpers compare two descriptors by suit colour and by rank adjacency. They convert
 * between descriptors and a two-character text form (suit letter, then one rank character, with
 * '0' used for ten), and build whole decks in that form. They also instantiate the card prefab and
 * load sprites from Resources by the current skin. The rank order used by CompareValues comes from
 * the shared static topCard, so changing it affects every later CardSpot check.
 */
using UnityEngine;
using System.Collections.Generic;
using System;
namespace SoliterPack
{
    public static class CardUtils
    {
        public enum TopCard { K, A, Cycle}
        /// <summary>
        /// K keeps ace low and king high, A puts ace above king, and Cycle keeps ace low but also
        /// treats A and K as neighbours.
        /// </summary>
        public static TopCard topCard = TopCard.K;
        /// <summary>
        /// What comparison of suits of two cards mean?
        /// </summary>
        public enum SuitComparison { SameSuit, SameColor, DifferentColor }

        /// <summary>
        /// Spades and Clubs form one colour group and Hearts and Diamonds the other. Same suit is
        /// tested first, so SameColor always means a different suit of the same colour.
        /// </summary>
        public static SuitComparison CompareSuits(CardDescriptor card0, CardDescriptor card1)
        {
            if(card0.suit.Equals(card1.suit))
            {
                return SuitComparison.SameSuit;
            }

            switch(card0.suit)
            {
                case CardDescriptor.Suit.Spades:
                case CardDescriptor.Suit.Clubs:
                    switch(card1.suit)
                    {
                        case CardDescriptor.Suit.Spades:
                        case CardDescriptor.Suit.Clubs:
                            return SuitComparison.SameColor;
                        break;

                        case CardDescriptor.Suit.Hearts:
                        case CardDescriptor.Suit.Diamonds:
                            return SuitComparison.DifferentColor;
                        break;
                    }

                break;

                case CardDescriptor.Suit.Hearts:
                case CardDescriptor.Suit.Diamonds:
                    switch(card1.suit)
                    {
                        case CardDescriptor.Suit.Spades:
                        case CardDescriptor.Suit.Clubs:
                            return SuitComparison.DifferentColor;
                        break;

                        case CardDescriptor.Suit.Hearts:
                        case CardDescriptor.Suit.Diamonds:
                            return SuitComparison.SameColor;
                        break;
                    }
                break;

            }

            // Reached only when a suit is outside the cases above.
            return SuitComparison.DifferentColor;
        }

        /// <summary>
        /// What comparison of values of two cards mean?
        /// </summary>
        public enum ValueComparison { SucValue, PreValue, DifferentValue, SameValue, DifByOne }
        /// <summary>
        /// SucValue means next is one rank above base, and PreValue means one rank below. With K
        /// order, base "9" at index 8 and next "0" at index 9 give SucValue.
        /// </summary>
        public static ValueComparison CompareValues(CardDescriptor baseCard, CardDescriptor nextCard)
        {
            string values = "A234567890JQK";
            switch(topCard)
            {
                case TopCard.A:
                    values = "234567890JQKA";
                break;
            }

            if(topCard == TopCard.Cycle)
            {
                string[] cyc = new string[2] { "A", "K"};
                // With Cycle, A as base and K as next gives PreValue, and K as base and A as next
                // gives SucValue, before the normal order is used.
                if(baseCard.value!=nextCard.value && Array.IndexOf(cyc, baseCard.value) != -1 && Array.IndexOf(cyc, nextCard.value) != -1)
                {
                    return (baseCard.value == "A") ? ValueComparison.PreValue : ValueComparison.SucValue;
                }
            }

            int baseCardIndex = values.IndexOf(baseCard.value);
            int nextCardIndex = values.LastIndexOf(nextCard.value);
            // A difference above 1 is DifferentValue. This includes A against K in K order
            // (indexes 0 and 12).
            int dif = Math.Abs(baseCardIndex - nextCardIndex);
            if(dif == 0)
            {
                return ValueComparison.SameValue;
            }
            else if(dif == 1)
            {
                return (baseCardIndex > nextCardIndex) ? ValueComparison.PreValue : ValueComparison.SucValue;
            }
            else
            {
                return ValueComparison.DifferentValue;
            }
        }

        public static string CardsToString(List<CardDescriptor> cards)
        {
            string result = string.Empty;
            foreach(CardDescriptor card in cards)
            {
                // Codes are joined with no separator, which is the form StringToCards reads.
                result += CardToString(card);
            }
            return result;
        }

        public static string CardToString(CardDescriptor card)
        {
            string result = string.Empty;
            switch(card.suit)
            {
                case CardDescriptor.Suit.Clubs:
                    result += "C";
                break;

                case CardDescriptor.Suit.Diamonds:
                    result += "D";
                break;

                case CardDescriptor.Suit.Hearts:
                    result += "H";
                break;

                case CardDescriptor.Suit.Spades:
                    result += "S";
                break;
            }

            // The value is appended unchanged, so a ten stays "0" and the result is always the
            // suit letter plus the value.
            result += card.value;

            return result;
        }

        public static List<CardDescriptor> StringToCards(string cards)
        {
            List<CardDescriptor> result = new List<CardDescriptor>();
            CardDescriptor.Suit suit = CardDescriptor.Suit.Clubs;
            for(int i = 0; i < cards.Length; i++)
            {
                // The string is read in pairs of suit letter then value character, so "H0SK" gives
                // hearts "0" and spades "K". An unknown letter keeps the previous suit, starting
                // with Clubs.
                switch(cards[i])
                {
                    case 'C':
                        suit = CardDescriptor.Suit.Clubs;
                    break;

                    case 'D':
                        suit = CardDescriptor.Suit.Diamonds;
                    break;

                    case 'H':
                        suit = CardDescriptor.Suit.Hearts;
                    break;

                    case 'S':
                        suit = CardDescriptor.Suit.Spades;
                    break;
                }
                // Steps onto the value character; the loop's own increment then moves to the next
                // pair.
                i++;
                result.Add(new CardDescriptor(suit, cards[i].ToString()));
            }

            return result;
        }

        public static List<Card> CreateCards(List<CardDescriptor> cards)
        {
            List<Card> result = new List<Card>();
            // The prefab is loaded once. Each instance gets its descriptor before InitFace, and
            // the results keep the input order without a parent.
            GameObject cardPrefab = Resources.Load<GameObject>("prefabs/card");

            foreach(CardDescriptor card in cards)
            {
               
                GameObject newCard = GameObject.Instantiate(cardPrefab) as GameObject;
                Card currentCard = newCard.GetComponent<Card>();
                currentCard.descriptor = card;
                currentCard.InitFace();
                result.Add(currentCard);
            }

            return result;
        }

        //returns suit string
        public static string GetSuitString(CardDescriptor.Suit suit, bool extended)
        {
            // Extended gives the 13 ranks 2 to A; otherwise it gives the 9 ranks 6 to A. Hearts
            // not extended gives "H6H7H8H9H0HJHQHKHA".
            string values = "234567890JQKA";
            if(!extended)
            {
                values = "67890JQKA";
            }
            string suitString = string.Empty;
            string cardSuit = string.Empty;
            switch(suit)
            {
                case CardDescriptor.Suit.Clubs:
                    cardSuit = "C";
                break;

                case CardDescriptor.Suit.Diamonds:
                    cardSuit = "D";
                break;

                case CardDescriptor.Suit.Hearts:
                    cardSuit = "H";
                break;

                case CardDescriptor.Suit.Spades:
                    cardSuit = "S";
                break;
            }

            for(int i = 0; i < values.Length; i++)
            {
                suitString = suitString + cardSuit + values[i];
            }

            return suitString;
        }

        public static string GetFullDeck(bool extended)
        {
            // Gives 52 cards when extended and 36 otherwise, in the order clubs, diamonds, hearts,
            // spades.
            return GetSuitString(CardDescriptor.Suit.Clubs, extended) 
                + GetSuitString(CardDescriptor.Suit.Diamonds, extended)
                + GetSuitString(CardDescriptor.Suit.Hearts, extended)
                + GetSuitString(CardDescriptor.Suit.Spades, extended);
        }

        public static Sprite LoadCardFace(string card)
        {
            // The sprite is looked up in the skin folder first and falls back to the default
            // folder when it is missing.
            Sprite faceTexture = Resources.Load<Sprite>("textures/cards/" + GlobalStat.cardSkin + "/" + card);
            if(faceTexture == null)
            {
                faceTexture = Resources.Load<Sprite>("textures/cards/default/" + card);
            }
            return faceTexture; 
        }

        public static Sprite LoadCardBack()
        {
            // Back sprites are named after the skin and have no fallback.
            return Resources.Load<Sprite>("textures/cards/backs/" + GlobalStat.cardSkin);
        }

        public static int GetPyramidCardsValue(Card card)
        {
            // Ace counts 1, faces count 11 to 13 and "0" counts 10; the other digits are parsed as
            // numbers.
            switch(card.descriptor.value)
            {
                case "A":
                    return 1;
                break;

                case "K":
                    return 13;
                break;

                case "Q":
                    return 12;
                break;

                case "J":
                    return 11;
                break;

                case "0":
                    return 10;
                break;

                default:
                return Int32.Parse(card.descriptor.value);
                break;    
            }
        }
    }
}
