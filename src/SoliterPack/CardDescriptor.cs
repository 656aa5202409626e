/*
 * A plain suit-and-value pair whose value is a rank string such as "A" or "0".
 */
using System;
using UnityEngine;
/// <summary>
/// Describes a single card
/// </summary>
namespace SoliterPack
{
    public class CardDescriptor
    {
        public  enum Suit { Spades, Hearts, Diamonds, Clubs }
        public Suit suit;
        public string value;
        public CardDescriptor(CardDescriptor.Suit _suit, string _value)
        {
            suit = _suit;
            value = _value;
        }

        /// <summary>
        /// Two descriptors are equal when both suit and value string content match, even if they
        /// are separate objects.
        /// </summary>
        public bool Equals(CardDescriptor card)
        {
            if(suit.Equals(card.suit) && value.Equals(card.value))
            {
                return true;
            }
            return false;
        }
    }
}
