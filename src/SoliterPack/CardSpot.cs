using UnityEngine;
using System.Collections.Generic;
namespace SoliterPack
{
    /// <summary>
    /// A CardSpot is a pile with rules set in the inspector. CheckAddingCard decides whether a card
    /// may be laid on it, CanTakeCard decides whether a card and the run above it may be taken, and
    /// CheckWinCondition compares its contents with a target layout. Awake parses the string
    /// settings with CardUtils.StringToCards and copies the lay rules into the take rules unless
    /// specialPackCondition is set, so it must run before any check. Each check compares a lower
    /// card with the card above it using CardUtils.CompareSuits and CompareValues. The layout fans
    /// only the top cardsToShow cards by cardOffset and stacks the rest in depth.
    /// </summary>
    public class CardSpot : CardPack
    {
        public enum WinConditionType { Default, ValueOnly, SuitOnly}

        /// <summary>
        /// Determines if this spot needed for win
        /// </summary>
        public bool needForWin;
        /// <summary>
        /// Determines if you can take cards from this spot
        /// </summary>
        public bool canTakeCards;
        /// <summary>
        /// Determines, if you can lay cards on this spot
        /// </summary>
        public bool canLayCards;

        /// <summary>
        /// Determines, if card ,laying on this spot must be faceUp
        /// </summary>
        public bool topCardFaceUp;

        /// <summary>
        /// When true, only the top card may be taken; when false, a run that follows the pack rules
        /// may be taken.
        /// </summary>
        public bool takeOnlyOne;

        public bool layOnlyOne;


        /// <summary>
        /// Zero or less means no limit; otherwise CheckAddingCard refuses once the count reaches
        /// this value.
        /// </summary>
        public int maxCards;

        /// <summary>
        /// Selects whether CheckWinCondition compares whole cards, suits only, or values only.
        /// </summary>
        public WinConditionType winConditionType;

        /// <summary>
        /// Parsed in Awake only when needForWin is set; it uses two characters per card, from the
        /// bottom card up.
        /// </summary>
        public string winConditionString;
        private List<CardDescriptor> winCondition = new List<CardDescriptor>();


        public enum CardCondition { SuitAndValue, SuitOnly, ValueOnly, AnyCard }
        /// <summary>
        /// Sets which parts of the top-card comparison apply when laying a card onto a non-empty
        /// spot.
        /// </summary>
        public CardCondition cardCondition;

        /// <summary>
        /// Rule used only for an empty spot, comparing the incoming card with firstCard.
        /// </summary>
        public CardCondition firstCardCondition;
        /// <summary>
        /// Left empty, it lets any card start the spot; otherwise only its first parsed card is
        /// used.
        /// </summary>
        public string firstCardString = string.Empty;
        private CardDescriptor firstCard;


        /// <summary>
        /// Required suit relation and value relation from the current top card to the incoming
        /// card.
        /// </summary>
        public CardUtils.SuitComparison cardColorCondition;
        public CardUtils.ValueComparison cardValueCondition;

        /// <summary>
        /// When false, Awake overwrites the three pack fields below with the lay rules.
        /// </summary>
        public bool specialPackCondition;
        public CardCondition cardPackCondition;
        public CardUtils.SuitComparison cardPackColorCondition;
        public CardUtils.ValueComparison cardPackValueCondition;

        /// <summary>
        /// Spots that must all be empty for this spot to count as available for picking.
        /// </summary>
        public List<CardSpot> conditionSpots = new List<CardSpot>();

        public bool avaliable
        {
            get
            {
                // With no condition spots the spot is always available. Otherwise any condition
                // spot holding a card makes it unavailable.
                if(conditionSpots.Count > 0)
                {
                    foreach(CardSpot spot in conditionSpots)
                    {
                        if(spot.PeekTopCard()!=null)
                        {
                            return false;
                        }
                    }
                }
                    
                return true;
                
            }
        }


        /// <summary>
        /// Inspector cardOffset saved in Awake; SetOptimalOffset never goes past it.
        /// </summary>
        private Vector2 _preferredOffset;
        public Vector2 preferredOffset { get { return _preferredOffset; } }
        public Vector2 cardOffset;

        /// <summary>
        /// Zero fans every card. A positive value fans only that many top cards and stacks the rest
        /// in depth alone.
        /// </summary>
        public int cardsToShow;

        void Awake()
        {
            if(needForWin)
            {
                winCondition = CardUtils.StringToCards(winConditionString);
            }
                      
            if(firstCardString != string.Empty)
            {
                firstCard = CardUtils.StringToCards(firstCardString)[0];
            }

            _preferredOffset = cardOffset;

            if(!specialPackCondition)
            {
                cardPackCondition = cardCondition;
                cardPackColorCondition = cardColorCondition;
                cardPackValueCondition = cardValueCondition;
            }
        }

        void Start()
        {
            if(hideWhenCardsRunOut)
            {
                // Hides the spot's own outline sprite, because this spot also hides itself when
                // empty.
                GetComponent<SpriteRenderer>().enabled = false;
            }
        }

        /// <summary>
        /// Open top card, if there is one
        /// </summary>
        public void OpenTopCard()
        {
            Card card = PeekTopCard();
            // Only a face-down top card is turned, so calling this again does not flip it back.
            if(card && !card.faceUp)
            {
                card.Turn(true, AnimationDescriptor.AnimationTag.Simultaneous);
            }
        }
        
        public bool CheckAddingCard(Card card)
        {
            // Capacity is checked before any suit or value rule.
            if(maxCards > 0 && cards.Count >= maxCards)
            {
                return false;
            }

            Card topCard = PeekTopCard();

            if(topCard == null)
            {
                // An empty spot with no firstCard accepts any card.
                if(firstCard == null)
                {
                    return true;
                }
                switch(firstCardCondition)
                {
                    case CardCondition.SuitAndValue:
                        return card.descriptor.Equals(firstCard);
                    break;

                    case CardCondition.ValueOnly:
                        return card.descriptor.value.Equals(firstCard.value);
                    break;

                    case CardCondition.SuitOnly:
                        return card.descriptor.suit.Equals(firstCard.suit);
                    break;

                    // AnyCard and any other value accept every starting card.
                    default:
                        return true;
                    break;
                }
            }
            else
            {   
                // Nothing may be laid on a face-down card, whatever the rules say.
                if(!topCard.faceUp)
                {
                    return false;
                }
                
                // The top card is the base and the new card is next. Under the default order, H5
                // as top and S4 incoming gives PreValue and DifferentColor, so a DifferentColor
                // plus PreValue rule accepts S4 on H5.
                CardUtils.SuitComparison suitComperison = CardUtils.CompareSuits(topCard.descriptor, card.descriptor);
                CardUtils.ValueComparison valueComperison = CardUtils.CompareValues(topCard.descriptor, card.descriptor);
                switch(cardCondition)
                {
                    
                    case CardCondition.SuitAndValue:
                        if(suitComperison != cardColorCondition)
                        {
                            return false;
                        }
                        
                        return CheckCardValueCondition(cardValueCondition, valueComperison); 
                    break;

                    // SuitOnly checks only the suit and then falls through to the final true.
                    case CardCondition.SuitOnly:
                        if(suitComperison != cardColorCondition)
                        {
                            return false;
                        }
                    break;

                    case CardCondition.ValueOnly:
                        return CheckCardValueCondition(cardValueCondition, valueComperison); 
                    break;
                }
            }
            // AnyCard has no case here, so it accepts any card on a face-up top.
            return true;
        }

        private bool CheckCardValueCondition(CardUtils.ValueComparison valueCondition, CardUtils.ValueComparison comparison)
        {
            // An exact match passes. DifByOne also accepts either neighbour: SucValue and PreValue
            // pass, SameValue fails.
            if(valueCondition.Equals(comparison))
            {
                
                return true;
            }
            if(valueCondition == CardUtils.ValueComparison.DifByOne)
            {
                switch(comparison)
                {
                    case CardUtils.ValueComparison.SucValue:
                    case CardUtils.ValueComparison.PreValue:
                        return true;
                    break;
                }
            }
            return false;
        }

        /// <summary>
        /// Determines if card can be taken from current spot
        /// </summary>
        /// <param name="card">Card</param>
        public bool CanTakeCard(Card card, bool _canTakeCards, bool _takeOnlyOne)
        {
            // A card from another pack logs an error and pauses the editor with Debug.Break, but
            // the check still continues.
            if(!cards.Contains(card))
            {
                Debug.LogError("NO SUCH CARD IN PACK");
                Debug.Break();
            }
            // The flags come from the caller, so spot settings can be overridden. A face-down card
            // is never taken.
            if(!_canTakeCards || !card.faceUp)
            {
                return false;
            }
            // The top card alone may always be taken once the flags allow taking.
            if(PeekTopCard().Equals(card))
            {
               return true;
            }
            else if(_takeOnlyOne)
            {
                // With takeOnlyOne, only the top card qualifies.
                return false;
            }
            else
            {
                //Need to go deeper
                for(int i = cards.IndexOf(card) + 1; i < cards.Count; i++)
                {
                    // Each pair from the chosen card up to the top is checked as (lower, upper)
                    // against the pack rules. Choosing index 2 of 5 cards checks pairs (2,3) and
                    // (3,4).
                    CardUtils.SuitComparison suitComperison = CardUtils.CompareSuits(cards[i-1].descriptor, cards[i].descriptor);
                    CardUtils.ValueComparison valueComperison = CardUtils.CompareValues(cards[i-1].descriptor, cards[i].descriptor);
                    switch(cardPackCondition)
                    {
                        case CardCondition.SuitAndValue:
                            if(suitComperison != cardPackColorCondition)
                            {
                                return false;
                            }
                            if(!CheckCardValueCondition(cardPackValueCondition, valueComperison))
                            {
                                return false;
                            }
                        break;
        
                        case CardCondition.SuitOnly:
                            if(suitComperison != cardPackColorCondition)
                            {
                                return false;
                            }
                        break;

                        case CardCondition.ValueOnly:
                            if(!CheckCardValueCondition(cardPackValueCondition, valueComperison))
                            {
                                return false;
                            }
                        break;

                    }
                }
                // All pairs passed, so the whole run may be moved.
                return true;
            }
        }

        /// <summary>
        /// Simplified CanTakeCard for normal spots
        /// </summary>
        public bool CanTakeCard(Card card)
        {
            // Uses this spot's own inspector flags.
            return CanTakeCard(card, canTakeCards, takeOnlyOne);
        }

        public bool CheckWinCondition()
        {
            // Counts must match first. A spot with no win cards parsed and no cards therefore
            // passes.
            if(winCondition.Count != cards.Count)
            {
                return false;
            }
            // Position i of the layout is compared with card i counted from the bottom, using only
            // the part chosen by winConditionType.
            for(int i = 0; i < winCondition.Count; i++)
            {
                switch(winConditionType)
                {
                    case WinConditionType.Default:
                        if(!winCondition[i].Equals(cards[i].descriptor))
                        {
                            return false;
                        }
                    break;

                    case WinConditionType.SuitOnly:
                        if(!winCondition[i].suit.Equals(cards[i].descriptor.suit))
                        {
                            return false;
                        }
                    break;

                    case WinConditionType.ValueOnly:
                        if(!winCondition[i].value.Equals(cards[i].descriptor.value))
                        {
                            return false;
                        }
                    break;
                }
            }
            return true;
        }

        public override void UpdateCardsPositionAnimated(bool topCard)
        {
            // The layout matches GetTopCardPosition but is animated in world space. Passing false
            // for topCard leaves the last card unmoved, and only in the fully fanned branch.
            Vector3 offset = transform.position + new Vector3(0, 0, -0.05f);
            if(cardsToShow == 0 || cards.Count <= cardsToShow)
            {
                for(int i = 0; i < (topCard ? cards.Count : cards.Count - 1); i++)
                {
                    Card card = cards[i];
                    card.Move(offset, true, AnimationDescriptor.AnimationTag.Simultaneous, false);
                    offset += new Vector3(cardOffset.x, cardOffset.y, -0.05f);
                }
            }
            else
            {
                // Hidden cards advance only in depth. The fan then starts from where they stop.
                for(int i = 0; i < cards.Count - cardsToShow; i++)
                {
                    Card card = cards[i];
                    card.Move(offset, true, AnimationDescriptor.AnimationTag.Simultaneous,false);
                    offset += new Vector3(0, 0, -0.05f);
                }
                

                for(int i = cards.Count - cardsToShow; i < cards.Count; i++)
                {
                    Card card = cards[i];
                    card.Move(offset, true, AnimationDescriptor.AnimationTag.Simultaneous,false);
                    offset += new Vector3(cardOffset.x, cardOffset.y, -0.05f);
                }
            }
        }

        public override Vector3 GetTopCardPosition()
        {
            if(cardsToShow == 0 || cards.Count <= cardsToShow)
            {
                // For example, 3 cards with offset (0,-0.3) give position + 2 × (0,-0.3,-0.05) +
                // (0,0,-0.05) = position + (0,-0.6,-0.15), which is exactly where the third card
                // is laid out.
                return transform.position + (cards.Count - 1) * new Vector3(cardOffset.x, cardOffset.y, -0.05f) + new Vector3(0, 0, -0.05f);
            }
            else
            {
                // For example, cardsToShow 2, 5 cards and offset (0,-0.3) give position +
                // (0,-0.3,-0.05) + 4 × (0,0,-0.05) = position + (0,-0.3,-0.25), where the fifth
                // card lands.
                return transform.position + (cardsToShow-1) * new Vector3(cardOffset.x, cardOffset.y, -0.05f) + (cards.Count + 1 - cardsToShow) * new Vector3(0, 0, -0.05f);
            }
        }

        /// <summary>
        /// Same layout as the animated version, but set at once in local coordinates.
        /// </summary>
        protected override void UpdateCardsPositions()
        {
            Vector3 offset = new Vector3(0, 0, -0.05f);
            if(cardsToShow == 0 || cards.Count <= cardsToShow)
            {
                foreach(Card card in cards)
                {
                    card.transform.localPosition = offset;
    
                    offset+= new Vector3(cardOffset.x, cardOffset.y, -0.05f);
                }
            }
            else
            {
                for(int i = 0; i < cards.Count - cardsToShow; i++)
                {
                    Card card = cards[i];
                    card.transform.localPosition = offset;
                    offset += new Vector3(0, 0, -0.05f);
                }
                

                for(int i = cards.Count - cardsToShow; i < cards.Count; i++)
                {
                    Card card = cards[i];
                    card.transform.localPosition = offset;
                    offset+= new Vector3(cardOffset.x, cardOffset.y, -0.05f);
                }
            }
        }

        public void SetOptimalOffset(Vector2 offset)
        {
            float optimalYOffset = 0;
            float optimalXOffset = 0;

            // Each axis keeps the sign of the preferred offset and is never larger than it in
            // size. An offset of the wrong sign, or zero, becomes ±0.05. With preferred y -0.3: an
            // offset of -0.5 gives -0.3, -0.1 stays -0.1, and 0.2 gives -0.05.
            if(preferredOffset.y < 0)
            {
                optimalYOffset = Mathf.Max(offset.y < 0 ? offset.y : -0.05f, preferredOffset.y);
            }
            else
            {
              // The mirror case for a preferred value of zero or above, using Min so the result
              // never exceeds the preference.
              optimalYOffset = Mathf.Min(offset.y > 0 ? offset.y : 0.05f, preferredOffset.y );
            }

            if(preferredOffset.x < 0)
            {
                optimalXOffset = Mathf.Max(offset.x < 0 ? offset.x : -0.05f, preferredOffset.x);
            }
            else
            {
              optimalXOffset = Mathf.Min(offset.x > 0 ? offset.x : 0.05f, preferredOffset.x );
            }

            // Only cardOffset changes; positions are updated only on the next layout call.
            cardOffset = new Vector2(optimalXOffset, optimalYOffset);
        }

        void OnDestroy()
        {
            winCondition.Clear();
        }
    }
}
