/*
 * A Deck is a CardPack that creates the game's cards from a string, reports clicks on itself, and
 * deals its shuffled cards to spotsToDeal according to gameInitType. InitDeck must run before
 * InitGame, because InitGame deals from the cards that InitDeck creates. A click sends
 * SendDeckClickEvent with true when the deck is empty.
 */
using UnityEngine;
using System.Collections.Generic;
namespace SoliterPack
{
    public class Deck : CardPack
    {
        public enum GameInitType
        {
            AllCardsToSpotsFaceDown,
            SomeCardsToSpotsFaceDown,
            AllCardsToSpotsFaceUp
        }
        /// <summary>
        /// Determines how cards will be distributed in game
        /// </summary>
        /// <remarks>
        /// Empty - All cards are verenly dealt to spots, faceup cards - cards are dealt faceup, someCards - each spot has his own pinned number of cards
        /// </remarks>
       
        public GameInitType gameInitType;

        /// <summary>
        /// Cards in the two-character-per-card form; when null or empty, the full 52-card deck is
        /// used.
        /// </summary>
        public string cardsInPlay;
        

        /// <summary>
        /// Target spots. In SomeCardsToSpotsFaceDown, spotCards gives the count for each spot by
        /// the same index and needs at least as many entries.
        /// </summary>
        public List<CardSpot> spotsToDeal;

        public List<int> spotCards;

        Collider2D cashedCollider;

        void Awake()
        {
            cashedCollider = collider2D;
        }

        void OnEnable()
        {
            InputManager.InputEvent += InputHandler;
        }

        void OnDisable()
        {
            InputManager.InputEvent -= InputHandler;
        }

        private void InputHandler(InputManager.InputPhase inputPhase)
        {
            switch (inputPhase)
            {

                case InputManager.InputPhase.UP:
                    if (InputManager.instance.currentHitInfo.collider == cashedCollider)
                    {
                        // Passes true only when the deck is empty; a card without a spot always
                        // passes false.
                        EventManager.SendDeckClickEvent(cards.Count == 0);
                    }
                break;
            }
        }

        //Creates cards in the game and stacks them in deck
        public void InitDeck()
        {
            if(cardsInPlay == null || cardsInPlay == string.Empty)
            {
                cardsInPlay = CardUtils.GetFullDeck(true);
            }

            // Replaces the list created in Awake with new instances in string order.
            cards = CardUtils.CreateCards(CardUtils.StringToCards(cardsInPlay));
            
            foreach(Card card in cards)
            {
                card.transform.parent = transform;
                // Each card is reset to the deck origin, then UpdateCardsPositions stacks them by
                // depth.
                card.transform.localPosition = Vector3.zero;
            }
            UpdateCardsPositions();
        }

        //Deals cards to other card spots
        public void InitGame(int gameSeed)
        {
            // A seeded shuffle means the same gameSeed always gives the same deal.
            Shuffle(ShuffleType.Default, gameSeed);
            UpdateCardsPositions();
            int i = 0;
            switch(gameInitType)
            {
                case GameInitType.AllCardsToSpotsFaceDown:
                case GameInitType.AllCardsToSpotsFaceUp:
                    // Cards go round-robin. With 52 cards and 7 spots, the first 3 spots get 8
                    // cards and the other 4 get 7.
                    while(cards.Count > 0)
                    {
                        if(gameInitType == GameInitType.AllCardsToSpotsFaceUp)
                        {
                            // The turn is queued before the deal, so the card flips and then
                            // moves, in Consequent order.
                            PeekTopCard().Turn(true, AnimationDescriptor.AnimationTag.Consequent);
                        }
                        DealTopCard(spotsToDeal[i]);
                        i++;
                        if(i == spotsToDeal.Count)
                        {
                            i = 0;
                        }
                    }

                break;

                case GameInitType.SomeCardsToSpotsFaceDown:
                    int[] spotSpecialCards = new int[spotCards.Count];
                    // Counts are copied so spotCards keeps its inspector values for later games.
                    spotCards.CopyTo(spotSpecialCards, 0);
                    while(true)
                    {
                        int spotsDone = 0;
                        // Each pass gives one card to every spot whose count is still positive, so
                        // dealing interleaves. Counts {1,3} deal to both spots, then twice to the
                        // second spot, and a fourth pass ends the loop. Cards stay face down
                        // because nothing turns them.
                        for(int j = 0; j < spotsToDeal.Count; j++)
                        {
                            if(spotSpecialCards[j] > 0)
                            {
                                spotSpecialCards[j]--;
                                DealTopCard(spotsToDeal[j]);
                            }
                            else
                            {
                                spotsDone++;
                                continue;
                            }
                        }
                        if(spotsDone == spotsToDeal.Count)
                        {
                            break;
                        }
                    }
                break;
            }
        }
    }
}
