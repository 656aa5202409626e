/*
 * An abstract pile keeps an ordered list of cards whose last element is the top. It moves cards
 * between piles, logging each move with MoveLogger, and lays the cards out by depth. DealCard
 * removes a card from this pile, adds it to the target (which sets cardSpot), reparents it, and
 * queues a Move to the target's GetTopCardPosition. Subclasses change the layout by overriding
 * GetTopCardPosition and the two update methods. Shuffle is seeded, so the same seed always gives
 * the same order.
 */
using UnityEngine;
using System.Collections.Generic;
/// <summary>
/// It's a class that describes a general card pack
/// </summary>
namespace SoliterPack
{
    public abstract class CardPack: MonoBehaviour
    {
        public enum ShuffleType { Default, Reverse}
        public List<Card> cards;

        public bool hideWhenCardsRunOut = false;

        public void Shuffle(ShuffleType shuffleType, int seed)
        {
            if(cards.Count <= 1)
            {
                return;
            }

            switch(shuffleType)
            {
                case ShuffleType.Default:
                    System.Random rand = new System.Random(seed);
                    // Fisher–Yates shuffle: from the last index down, each slot swaps with a
                    // random index in 0..i. Next excludes its upper bound, so i + 1 lets a card
                    // stay in place. With 3 cards, i = 2 picks from 0..2 and i = 1 picks from
                    // 0..1.
                    for (int i = cards.Count - 1; i > 0; i--)
                    {
                        int randomIndex = rand.Next(0, i + 1);
                        Card tempCard = cards[randomIndex];
                        cards[randomIndex] = cards[i];
                        cards[i] = tempCard;
                    }
                break;

                case ShuffleType.Reverse:
                    cards.Reverse();
                break;
            }
            

            // Layout depends on list order, so positions are refreshed after reordering. Piles
            // with one card or none return earlier and keep their positions.
            UpdateCardsPositions();
        }

        void Awake()
        {
            // Replaces any list set in the inspector, so cards are added only at runtime.
            cards = new List<Card>();
        }

        /// <summary>
        /// Adds a card on top of pack
        /// </summary>
        public void AddCardOnTop(Card card)
        {
            // This is null for packs that are not CardSpots, such as Deck, and Card treats a null
            // spot as a deck card.
            card.cardSpot = this as CardSpot;
            cards.Add(card);
        }

        public Card PeekTopCard()
        {
            if(cards.Count > 0)
            {
                // The last list element is the top of the pile; an empty pile gives null.
                return cards[cards.Count - 1];    
            }
            else
            {
                return null;
            }
        }

        public Card TakeTopCard()
        {
            if(cards.Count > 0)
            {
                Card card = cards[cards.Count - 1];
                cards.RemoveAt(cards.Count - 1);
                return card;
                
            }
            else
            {
                return null;
            }
        }

        public void DealTopCard(CardPack targetSpot, bool animate, AnimationDescriptor.AnimationTag tag)
        {
            Card card = TakeTopCard();
            DealCard(card, targetSpot, animate, tag);
        }

        public void DealTopCard(CardPack targetSpot)
        {
            DealTopCard(targetSpot, true, AnimationDescriptor.AnimationTag.Consequent);            
        }

        public void DealCard(Card card, CardPack targetSpot)
        {
            DealCard(card, targetSpot, true, AnimationDescriptor.AnimationTag.Consequent);
        }

        public void DealCard(Card card, CardPack targetPack, bool animate, AnimationDescriptor.AnimationTag tag)
        {
            // Activating the target first lets a hidden empty pile reappear when it receives a
            // card.
            if(!targetPack.gameObject.activeSelf)
            {
                targetPack.gameObject.SetActive(true);
            }
            cards.Remove(card);
            targetPack.AddCardOnTop(card);

            // Logged after the list change, with both source and target, so the move can be
            // identified later.
            MoveLogger.LogMove(new MoveDescriptor(card, this, targetPack));
            card.transform.parent = targetPack.transform;
            if(!card.gameObject.activeSelf)
            {
                card.gameObject.SetActive(true);
            }
            
            // The target position is taken after AddCardOnTop, so it already counts the new card.
            card.Move(targetPack.GetTopCardPosition(), animate, tag);

            // A source pile with hideWhenCardsRunOut deactivates itself when its last card leaves.
            if(hideWhenCardsRunOut && cards.Count == 0)
            {
                gameObject.SetActive(false);
            }
        }

        public List<Card> GetPackOfCards(Card startCard)
        {
            List<Card> result = new List<Card>();
            // Returns the start card and every card above it, in bottom-to-top order.
            for(int i = cards.IndexOf(startCard); i < cards.Count; i++)
            {
                result.Add(cards[i]);
            }
            return result;
        }

        public void MovePackOfCards()
        {

        }

        public virtual Vector3 GetTopCardPosition()
        {
            return transform.position;
        }


        protected virtual void UpdateCardsPositions()
        {
            // Card i sits at local z of -0.05 × (i + 1), so later cards, and the top card most of
            // all, have the lowest z.
            Vector3 offset = new Vector3(0, 0, -0.05f);
            for(int i = 0; i < cards.Count; i++)
            {
                cards[i].transform.localPosition = offset;

                offset+= new Vector3(0, 0, -0.05f);
            }
        }

        public virtual void UpdateCardsPositionAnimated(bool topCard)
        {
            Vector3 offset = new Vector3(0, 0, -0.05f);

            for(int i = 0; i < cards.Count;i++)
            {
                // Moves use world positions with no lift and are tagged Simultaneous, so all cards
                // of the pile animate together.
                cards[i].Move(transform.position + offset, true, AnimationDescriptor.AnimationTag.Simultaneous, false);
                offset += new Vector3(0, 0, -0.05f);
            }
        }

        void OnDestroy()
        {
            cards.Clear();
        }
    }
}
