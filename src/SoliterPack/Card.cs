/*
 * Each card listens to InputManager while enabled and turns a release over its own collider into a
 * double-click, deck-click or card-picked event through EventManager. Flips and moves are built as
 * coroutines and handed to EventManager.SendAnimationEvent with a tag; only ReturnToPack starts
 * its coroutine directly. The child objects "face" and "back" are toggled so that after a flip
 * only the visible side stays active. animationPlaying is true while a move runs, and it blocks
 * clicks on this card or on its pile until the move ends. PickUp stores the position and disables
 * the collider, LayDown re-enables it, and ReturnToPack animates back to the stored position.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
namespace SoliterPack
{
    /// <summary>
    /// Class that describes card
    /// </summary>
    public class Card : MonoBehaviour
    {
        /// <summary>
        /// Maximum seconds between two accepted releases on the same card for the second one to
        /// count as a double click.
        /// </summary>
        public const float doubleClickTime = 0.3f;

        public delegate void AnimationEventHandler(IEnumerator animation);
        
        /// <summary>
        /// Must be set before InitFace, which builds both the sprite name and the object name from
        /// it.
        /// </summary>
        public CardDescriptor descriptor;
        /// <summary>
        /// Determines whether card is faced up or face down
        /// </summary>
        private bool _faceUp = false;
        public bool faceUp { get { return _faceUp; } }

        /// <summary>
        /// Determines the spot, where card is actually located at the moment
        /// </summary>
        public CardSpot cardSpot;

        /// <summary>
        /// Found in Awake by the child name "face"; its GameObject is switched on and off to show
        /// or hide the front.
        /// </summary>
        private SpriteRenderer cardFace;

        /// <summary>
        /// Found in Awake by the child name "back"; kept active only while the card is face down or
        /// turning.
        /// </summary>
        private GameObject cardBack;

        /// <summary>
        /// Position saved by PickUp and used as the target of ReturnToPack.
        /// </summary>
        private Vector3 basePosition;
        /// <summary>
        /// Set only by MoveCoroutine, so a running turn animation does not block clicks.
        /// </summary>
        private bool animationPlaying = false;

        Collider2D cashedCollider;

        /// <summary>
        /// Time.time of the last accepted single click; double clicks do not update it.
        /// </summary>
        private float clickTime;

        /// <summary>
        /// Cards start face down: the face is hidden and the back is left active. The prefab must
        /// have children named "face" and "back".
        /// </summary>
        void Awake()
        {
            cashedCollider = collider2D;
            cardFace = transform.FindChild("face").GetComponent<SpriteRenderer>();
            cardBack = transform.FindChild("back").gameObject;

            cardFace.gameObject.SetActive(false);
        }

        void OnEnable()
        {
            // Subscribing here and unsubscribing in OnDisable means inactive cards get no input.
            InputManager.InputEvent += InputHandler;
        }

        void OnDisable()
        {
            InputManager.InputEvent -= InputHandler;
        }

        private void InputHandler(InputManager.InputPhase inputPhase)
        {
            // Only the release phase is handled; all other phases are ignored.
            switch (inputPhase)
            {

                case InputManager.InputPhase.UP:
                    // Only the card whose collider was hit at release reacts, so one release
                    // reaches one card.
                    if (InputManager.instance.currentHitInfo.collider == cashedCollider)
                    {
                        // For example, a click at 10.0 s stores clickTime 10.0, and a release at
                        // 10.2 s gives 0.2 < 0.3, which is a double click. Double clicks skip the
                        // animation guard below.
                        if (Time.time - clickTime < doubleClickTime)
                        {
                            EventManager.SendCardDoubleClickEvent(this);
                        }
                        else
                        {
                            // A card in a pile waits for the pile's top card to finish moving, not
                            // just for itself, so clicks are ignored while a dealt card is still
                            // flying onto the pile.
                            if (cardSpot)  //if card is not deck card
                            {
                                Card topCard = cardSpot.PeekTopCard();
                                if(topCard.animationPlaying)
                                {
                                    return;
                                }
                            }
                            else if(animationPlaying)
                            {
                                return;
                            }

                            // Stored before the event is sent, so the next quick release on this
                            // card becomes a double click.
                            clickTime = Time.time;
                            // A card without a spot is reported as a deck click with false, not as
                            // a pick.
                            if (cardSpot == null)
                            {
                                EventManager.SendDeckClickEvent(false);  //deck
                            }
                            else
                            {
                                // Picks are sent only while none of the spot's conditionSpots
                                // holds a card.
                                if (cardSpot.avaliable)
                                    EventManager.SendCardPickedEvent(this);
                            }
                        }
                    }
            break;
            }
        }

        public void InitFace()
        {
            // The name from CardToString, such as "HQ", selects the face sprite for the current
            // skin, with a default fallback inside LoadCardFace.
            cardFace.sprite = CardUtils.LoadCardFace(CardUtils.CardToString(descriptor));

            cardBack.GetComponent<SpriteRenderer>().sprite = CardUtils.LoadCardBack();

            name = CardUtils.CardToString(descriptor);
        }

        /// <summary>
        /// Flips card
        /// </summary>
        public void Turn(bool animate, AnimationDescriptor.AnimationTag tag)
        {
            // The move is logged with the side before the flip, and the flag changes at once.
            // Because of this, faceUp already shows the new side while the animation is still
            // queued.
            MoveLogger.LogMove(new MoveDescriptor(this, _faceUp));
            _faceUp = !_faceUp;
            EventManager.SendAnimationEvent(TurnCoroutine(_faceUp, animate), tag);
        }

        /// <summary>
        /// Moves card to specified position
        /// </summary>
        public void Move(Vector3 position, bool animate, AnimationDescriptor.AnimationTag tag, bool above)
        {
            // Only queues the animation, so the transform changes when EventManager runs the
            // coroutine, not during this call.
            EventManager.SendAnimationEvent(MoveCoroutine(position, animate, above), tag);
        }

        public void Move(Vector3 position, bool animate, AnimationDescriptor.AnimationTag tag)
        {
            // The short overload always lifts the card above the others during flight.
            Move(position, animate, tag, true);
        }

        public void PickUp()
        {
            // A disabled Collider2D is not hit by physics queries, so the picked card stops
            // matching currentHitInfo until LayDown.
            cashedCollider.enabled = false;
            basePosition = transform.position;
        }

        public void LayDown()
        {
            cashedCollider.enabled = true;
        }

        public void ReturnToPack()
        {
            LayDown();
            // Runs at once with StartCoroutine instead of through the animation queue, lifted and
            // animated.
            StartCoroutine(MoveCoroutine(basePosition, true, true));
        }

        /// <summary>
        /// above lowers z by 3 at both ends so the flying card has a lower z than the cards it
        /// passes. The final snap uses the unlifted target.
        /// </summary>
        private IEnumerator MoveCoroutine(Vector3 position, bool animate, bool above)
        {
 
            animationPlaying = true;
            Vector3 startPosition = transform.position;

            Vector3 actualStartPosition = new Vector3(startPosition.x, startPosition.y, startPosition.z - (above? 3 : 0));
            Vector3 actualFinishPosition = new Vector3(position.x, position.y, position.z - (above? 3 : 0));

            if(animate)
            {
                // Random.Range with int bounds excludes the maximum, so it returns 1 or 2 and each
                // sound plays about half the time.
                AudioManager.PlaySound(Random.Range(1,3) == 1 ? "5_sroll_deck (1)" : "6_sroll_deck (2)");
                float startTime = Time.time;
                float processTime = 0.2f;
                float delta = 0.0f;
    
               
                // Runs for about 0.2 s of Time.time. ratio goes from 0 toward 1, and it never
                // reaches 1 inside the loop.
                while(delta < processTime)
                {
                    float ratio = delta / processTime;
    
                    transform.position = Vector3.Slerp(actualStartPosition, actualFinishPosition, ratio);
    
                    
                    // z is held at the lifted start depth for the whole flight, so only x and y
                    // are interpolated on screen.
                    transform.position = new Vector3(transform.position.x, transform.position.y, actualStartPosition.z);
    
                    yield return null;
    
                    delta = Time.time - startTime;
                }
    
            }
            // Snaps to the exact target, including its own z, whether or not the move was
            // animated.
            transform.position = position;

            // Cleared only after the snap, so clicks stay blocked for the whole move.
            animationPlaying = false;
        }



        private IEnumerator TurnCoroutine(bool turnUp, bool animate)
        {
            // Both sides are shown while rotating, because either may face the camera mid-turn.
            cardBack.SetActive(true);
            cardFace.gameObject.SetActive(true);

            // Read from faceUp when the coroutine starts. Face up ends at Y 180 and face down at Y
            // 0, so turning a face-down card up rotates from 0 to 180.
            Quaternion startRotation = Quaternion.Euler(faceUp ? new Vector3(0, 0, 0) : new Vector3(0, 180, 0));
            Quaternion finishRotation = Quaternion.Euler(faceUp ? new Vector3(0, 180, 0) : new Vector3(0, 0, 0));

            if(animate)
            {
                AudioManager.PlaySound("13_open_card");
                float startTime = Time.time;
                float processTime = 0.3f;
                float delta = 0.0f;
                  
                while(delta < processTime)
                {
                    float ratio = delta / processTime;
    
                    // Lerp over 0.3 s; the snap after the loop makes sure the exact final angle is
                    // set.
                    transform.localRotation = Quaternion.Lerp(startRotation, finishRotation, ratio);
                    yield return null;
    
                    delta = Time.time - startTime;
                }
            }
            transform.localRotation = finishRotation;
            // After the turn, the side now facing away is deactivated: the back for a face-up
            // card, the face otherwise.
            if(turnUp)
            {
                cardBack.SetActive(false);
            }
            else
            {
                cardFace.gameObject.SetActive(false);
            }
        }

        void OnDestroy()
        {
            // Unsubscribes again in case the object is destroyed.
            InputManager.InputEvent -= InputHandler;
        }
    }
}
