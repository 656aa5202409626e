/*
 * Plays one deal: Start builds it from GlobalStat's game id and seed, then lays the table out for
 * the orientation. Input arrives as events from EventManager, InputManager and the UIController; a
 * pick fills heldCards and heldFrom, and the next tap lays, pairs or returns them. Every change of
 * the table is wrapped in MoveLogger.StartLog and FinishLog. AfterMove then counts it, respaces
 * the columns, plays the queued card animations and raises the end-move event. EndMoveHandler
 * answers that event with the victory, defeat and auto-complete checks. Score, seed, victory and
 * the game counters live in GlobalStat and are shared with the rest of the game.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

namespace SoliterPack
{
	/// <summary>
	/// Runs one deal of the level's game: the deal, the moves, the animations, the top bar, and
	/// victory, defeat and auto-complete. The rules of the spots are their own fields; only what
	/// those can't say is here.
	/// </summary>
	public class GameController : MonoBehaviour
	{
		/// <summary>
		/// StartDeal picks the value for the current game id, and the IsPyramid, IsSpider,
		/// IsKlondike and DrawCount helpers group these values.
		/// </summary>
		public enum SolitaireType
		{
			Klondike_OneCard,
			Klondike_ThreeCards,
			Spider_OneSuit,
			Spider_TwoSuits,
			Spider_FourSuits,
			Pyramid_OneCard,
			Pyramid_ThreeCards,
			FreeCell,
			TriPeaks
		}

		/// <summary>
		/// Set in Awake and cleared in OnDestroy only while it still points at this object, so
		/// destroying an older controller leaves a newer one registered.
		/// </summary>
		public static GameController instance;

		public Deck deck;
		/// <summary>
		/// Where a deck click deals to; null where the deck deals to the columns.
		/// </summary>
		public CardSpot waste;
		/// <summary>
		/// Where Pyramid's removed cards go.
		/// </summary>
		public CardSpot discard;
		/// <summary>
		/// Every spot of the table.
		/// </summary>
		public List<CardSpot> spots;

		public SolitaireType solitaireType;
		/// <summary>
		/// Seconds of play. Update adds frame time only while the game is neither paused nor won,
		/// and StartDeal resets it.
		/// </summary>
		public float time;
		/// <summary>
		/// Counted by AfterMove and AutoComplete, so deck clicks and turning the waste back count
		/// as moves too.
		/// </summary>
		public int moves;

		private UIController uiController;
		/// <summary>
		/// Filled by CardAnimationEvent and drained front first by AnimationCoroutine.
		/// </summary>
		private List<AnimationDescriptor> animations = new List<AnimationDescriptor>();
		private bool animationRunning = false;
		/// <summary>
		/// The number of TrackAnimation coroutines still running; the Consequent and Solo tags wait
		/// for it to reach zero.
		/// </summary>
		private int runningAnimations = 0;

		/// <summary>
		/// Empty when nothing is held; every handler checks this before anything else.
		/// </summary>
		private List<Card> heldCards = new List<Card>();
		private CardSpot heldFrom;
		/// <summary>
		/// Time of the pick, which LayHeldCards measures a double tap against.
		/// </summary>
		private float pickTime;

		private bool paused = false;
		/// <summary>
		/// Never reset by StartDeal, so once the offer is refused it is not made again while this
		/// controller lives.
		/// </summary>
		private bool autoCompleteDeclined = false;

		void Awake()
		{
			instance = this;
			uiController = GameObject.FindObjectOfType<UIController>();
		}

		void OnEnable()
		{
			// Each subscription here is removed in OnDisable; the UI ones are made only if Awake
			// found a UIController.
			EventManager.CardAnimationEvent += CardAnimationHandler;
			EventManager.CardPickedEvent += CardPickedHandler;
			EventManager.DeckClickEvent += DeckClickHandler;
			EventManager.CardDoubleClickEvent += CardDoubleClickHandler;
			EventManager.EndMoveEvent += EndMoveHandler;
			EventManager.PauseEvent += PauseHandler;
			InputManager.InputEvent += InputHandler;
			if(uiController)
			{
				uiController.ButtonPressedEvent += UIButtonHandler;
				uiController.CardButtonPressedEvent += CardButtonPressedHandler;
			}
		}

		void OnDisable()
		{
			EventManager.CardAnimationEvent -= CardAnimationHandler;
			EventManager.CardPickedEvent -= CardPickedHandler;
			EventManager.DeckClickEvent -= DeckClickHandler;
			EventManager.CardDoubleClickEvent -= CardDoubleClickHandler;
			EventManager.EndMoveEvent -= EndMoveHandler;
			EventManager.PauseEvent -= PauseHandler;
			InputManager.InputEvent -= InputHandler;
			if(uiController)
			{
				uiController.ButtonPressedEvent -= UIButtonHandler;
				uiController.CardButtonPressedEvent -= CardButtonPressedHandler;
			}
		}

		void OnDestroy()
		{
			if(instance == this)
			{
				instance = null;
			}
		}

		// Laying the table out for the orientation also spaces and animates the deal.
		void Start()
		{
			StartDeal();
			SetOrientation(GlobalStat.cashedOrientation);
		}

		void Update()
		{
			if(!paused && !GlobalStat.victory)
			{
				time += Time.deltaTime;
			}
			UpdateTopBar();
		}

		private void StartDeal()
		{
			solitaireType = GlobalStat.GetSoliterType(GlobalStat.currentGameId);
			CardUtils.topCard = (solitaireType == SolitaireType.TriPeaks) ? CardUtils.TopCard.Cycle : CardUtils.TopCard.K;

			// Spider builds its own set before InitDeck: eight spade suit strings, four pairs of
			// spades and hearts, or two full decks. The other games keep the deck's own
			// cardsInPlay.
			switch(solitaireType)
			{
				case SolitaireType.Spider_OneSuit:
					deck.cardsInPlay = string.Empty;
					for(int i = 0; i < 8; i++)
					{
						deck.cardsInPlay += CardUtils.GetSuitString(CardDescriptor.Suit.Spades, true);
					}
					break;
				case SolitaireType.Spider_TwoSuits:
					deck.cardsInPlay = string.Empty;
					for(int i = 0; i < 4; i++)
					{
						deck.cardsInPlay += CardUtils.GetSuitString(CardDescriptor.Suit.Spades, true) + CardUtils.GetSuitString(CardDescriptor.Suit.Hearts, true);
					}
					break;
				case SolitaireType.Spider_FourSuits:
					deck.cardsInPlay = CardUtils.GetFullDeck(true) + CardUtils.GetFullDeck(true);
					break;
			}
			if(waste)
			{
				// The waste fans as many cards as one click draws: three in the three-card games,
				// one in all others.
				waste.cardsToShow = DrawCount();
			}
			deck.InitDeck();

			// A seed set beforehand is used for one deal and then cleared, so the next deal
			// without one draws a new seed from 1 to 999999.
			if(GlobalStat.seedSet)
			{
				GlobalStat.seedSet = false;
			}
			else
			{
				GlobalStat.gameSeed = Random.Range(1, 1000000);
			}
			if(uiController)
			{
				uiController.SetGameSeed(GlobalStat.gameSeed);
			}
			deck.InitGame(GlobalStat.gameSeed);

			// Covered cards stay down unless their spot shows them from the start.
			foreach(CardSpot spot in deck.spotsToDeal)
			{
				if(spot.avaliable || spot.topCardFaceUp)
				{
					spot.OpenTopCard();
				}
			}

			// The log, score and counters restart with the deal. The game counters go up and are
			// saved at once, so a deal counts as played even if it is never finished.
			MoveLogger.Clear();
			GlobalStat.victory = false;
			GlobalStat.score = 0;
			GlobalStat.undoUsed = false;
			moves = 0;
			time = 0;

			GlobalStat.gamesQuantity++;
			GlobalStat.totalGames++;
			GlobalStat.Save();

			// The first deal is loaded under the games list, a new one may be under the victory card.
			if(uiController && uiController.currentState != UIController.State.Default)
			{
				uiController.OpenDefault();
			}
			AudioManager.PlaySound("1_new_deal");
		}

		private int DrawCount()
		{
			switch(solitaireType)
			{
				case SolitaireType.Klondike_ThreeCards:
				case SolitaireType.Pyramid_ThreeCards:
					return 3;
			}
			return 1;
		}

		private bool IsPyramid()
		{
			return solitaireType == SolitaireType.Pyramid_OneCard || solitaireType == SolitaireType.Pyramid_ThreeCards;
		}

		private bool IsSpider()
		{
			return solitaireType == SolitaireType.Spider_OneSuit || solitaireType == SolitaireType.Spider_TwoSuits || solitaireType == SolitaireType.Spider_FourSuits;
		}

		private bool IsKlondike()
		{
			return solitaireType == SolitaireType.Klondike_OneCard || solitaireType == SolitaireType.Klondike_ThreeCards;
		}

		//animations
		private void CardAnimationHandler(IEnumerator animation, AnimationDescriptor.AnimationTag tag)
		{
			// Animations are only queued here; nothing plays until Animate is called, as AfterMove
			// and SetOrientation do.
			animations.Add(new AnimationDescriptor(animation, tag));
		}

		public void Animate()
		{
			// A call while the coroutine runs needs nothing more, because the coroutine loops
			// until the queue is empty and so picks up newly queued items.
			if(!animationRunning)
			{
				animationRunning = true;
				StartCoroutine(AnimationCoroutine());
			}
		}

		public bool animating
		{
			get { return animationRunning; }
		}

		private IEnumerator AnimationCoroutine()
		{
			while(animations.Count > 0)
			{
				AnimationDescriptor descriptor = animations[0];
				animations.RemoveAt(0);
				// Consequent waits for all running animations and then starts; Simultaneous starts
				// at once beside them; Solo waits, starts and holds the queue until it ends. For a
				// pack of three cards, MoveCards queues one Consequent and two Simultaneous
				// animations, so the pack waits for earlier moves and then its cards fly together.
				switch(descriptor.tag)
				{
					case AnimationDescriptor.AnimationTag.Consequent:
						while(runningAnimations > 0)
						{
							yield return null;
						}
						StartCoroutine(TrackAnimation(descriptor.animation));
						break;
					case AnimationDescriptor.AnimationTag.Simultaneous:
						StartCoroutine(TrackAnimation(descriptor.animation));
						break;
					case AnimationDescriptor.AnimationTag.Solo:
						while(runningAnimations > 0)
						{
							yield return null;
						}
						StartCoroutine(TrackAnimation(descriptor.animation));
						while(runningAnimations > 0)
						{
							yield return null;
						}
						break;
				}
			}
			// animating stays true until the last started animation ends, not just until the queue
			// is empty.
			while(runningAnimations > 0)
			{
				yield return null;
			}
			animationRunning = false;
		}

		private IEnumerator TrackAnimation(IEnumerator animation)
		{
			runningAnimations++;
			// Yielding the enumerator runs it as a nested coroutine, so the count drops only when
			// that animation has finished.
			yield return animation;
			runningAnimations--;
		}

		//layout
		public void UpdateCardsPosition()
		{
			deck.UpdateCardsPositionAnimated(true);
			foreach(CardSpot spot in spots)
			{
				spot.UpdateCardsPositionAnimated(true);
			}
		}

		/// <summary>
		/// Narrows the fanned columns so their cards reach no lower than the bottom of the screen.
		/// </summary>
		public void CheckCardSpacing()
		{
			Camera camera = Camera.main;
			if(camera == null)
			{
				return;
			}
			// Lowest visible world y of the orthographic camera.
			float bottom = camera.transform.position.y - camera.orthographicSize;
			foreach(CardSpot spot in spots)
			{
				// Only columns that fan downward and hold two or more cards are spaced.
				if(spot.preferredOffset.y >= 0 || spot.cards.Count < 2)
				{
					continue;
				}
				BoxCollider2D box = spot.cards[0].collider2D as BoxCollider2D;
				float cardHeight = box ? box.size.y : 0f;
				// A cardsToShow of 0 means every card fans.
				int fanned = (spot.cardsToShow == 0) ? spot.cards.Count : Mathf.Min(spot.cardsToShow, spot.cards.Count);
				// The distance from the first card's centre to the centre of a card resting on the
				// screen bottom. With the spot at y 3, cards 1.4 high and bottom -5: 3 - 0.7 + 5 -
				// 0.7 = 6.6. Ten fanned cards then ask for a y offset of -6.6 / 9 ≈ -0.73.
				float room = spot.transform.position.y - cardHeight / 2f - bottom - cardHeight / 2f;
				Vector2 before = spot.cardOffset;
				// Max keeps a count of one fanned card from dividing by zero. SetOptimalOffset
				// gets the preferred x and the fitted y, and decides the offset itself.
				spot.SetOptimalOffset(new Vector2(spot.preferredOffset.x, -room / Mathf.Max(fanned - 1, 1)));
				// Cards are moved again only when the offset actually changed.
				if(before != spot.cardOffset)
				{
					spot.UpdateCardsPositionAnimated(true);
				}
			}
		}

		public void SetOrientation(DeviceOrientation orientation)
		{
			// Positions and the camera size follow the orientation first, so the layout and
			// spacing below are measured on the new screen.
			foreach(OrientationPositionAdjuster adjuster in GameObject.FindObjectsOfType<OrientationPositionAdjuster>())
			{
				adjuster.AdjustPosition(orientation);
			}
			CameraAnchor anchor = GameObject.FindObjectOfType<CameraAnchor>();
			if(anchor && Camera.main)
			{
				Camera.main.orthographicSize = anchor.cameraSize;
			}
			UpdateCardsPosition();
			CheckCardSpacing();
			Animate();
		}

		private void UpdateTopBar()
		{
			if(uiController)
			{
				// The score is padded to three digits, so 40 shows as 040.
				uiController.SetScoreText(string.Format(LocalizationManager.GetString("scoreString"), GlobalStat.score.ToString("000"), Utils.GetTimeString(time)));
			}
		}

		//input
		private void PauseHandler(bool pause)
		{
			paused = pause;
		}

		private bool Blocked()
		{
			// While paused or after a win, picks, taps, double clicks and deck clicks are all
			// ignored.
			return paused || GlobalStat.victory;
		}

		// A tap on a spot itself, or beside every card, lays the held cards there or returns them.
		private void InputHandler(InputManager.InputPhase inputPhase)
		{
			// Only a release matters, and only while cards are held.
			if(inputPhase != InputManager.InputPhase.UP || heldCards.Count == 0 || Blocked())
			{
				return;
			}
			Collider2D hit = InputManager.instance.currentHitInfo.collider;
			if(hit == null)
			{
				// A release over empty table puts the held cards back.
				ReturnHeldCards();
				return;
			}
			CardSpot spot = hit.GetComponent<CardSpot>();
			if(spot)
			{
				LayHeldCards(spot);
			}
		}

		private void CardPickedHandler(Card card)
		{
			if(Blocked())
			{
				return;
			}
			// With cards held, this pick is a second tap. In Pyramid a card of another spot is
			// tried as a pair; otherwise the picked card's spot becomes the target, which is how a
			// double tap on the held card is caught.
			if(heldCards.Count > 0)
			{
				if(IsPyramid() && card.cardSpot != heldFrom)
				{
					PairHeldCard(card);
				}
				else
				{
					LayHeldCards(card.cardSpot);
				}
				return;
			}
			CardSpot spot = card.cardSpot;
			// The spot decides whether the card can be lifted at all.
			if(!spot.CanTakeCard(card))
			{
				return;
			}
			// A Pyramid card worth 13 alone goes to the discard at once, without being held.
			if(IsPyramid() && CardUtils.GetPyramidCardsValue(card) == 13)
			{
				List<Card> king = new List<Card>();
				king.Add(card);
				Discard(king);
				return;
			}
			heldFrom = spot;
			// The pack the spot gives for this card is held and moved as a whole.
			heldCards = spot.GetPackOfCards(card);
			foreach(Card c in heldCards)
			{
				c.PickUp();
			}
			pickTime = Time.time;
			AudioManager.PlaySound("2_hold_card");
		}

		private void ReturnHeldCards()
		{
			foreach(Card c in heldCards)
			{
				c.ReturnToPack();
			}
			heldCards = new List<Card>();
			heldFrom = null;
		}

		private void LayHeldCards(CardSpot target)
		{
			List<Card> cards = heldCards;
			CardSpot from = heldFrom;
			// The second tap of a double tap lands on the held card's own place; a later one puts
			// the cards back.
			bool doubleTap = target == from && Time.time - pickTime < Card.doubleClickTime;
			// Without a double tap, a release on the card's own spot, or on a spot that refuses
			// the pack, returns the cards unmoved.
			if(!doubleTap && (target == from || !CanLay(cards, target)))
			{
				ReturnHeldCards();
				return;
			}
			foreach(Card c in cards)
			{
				c.LayDown();
			}
			// The hold is cleared before anything else runs. On a double tap the move then goes
			// the way of CardDoubleClickHandler with the pack's first card.
			heldCards = new List<Card>();
			heldFrom = null;
			if(doubleTap)
			{
				CardDoubleClickHandler(cards[0]);
				return;
			}
			MakeMove(cards, from, target);
		}

		private bool CanLay(List<Card> cards, CardSpot target)
		{
			// The target must take cards at all, take this many, and accept the pack's first card;
			// the rest of the pack is not checked here.
			if(!target.canLayCards || (cards.Count > 1 && target.layOnlyOne) || !target.CheckAddingCard(cards[0]))
			{
				return false;
			}
			if(solitaireType == SolitaireType.FreeCell)
			{
				// A pack moves only as far as the free cells and the empty columns let it.
				int freeCells = 0;
				int emptyColumns = 0;
				foreach(CardSpot spot in spots)
				{
					// The target itself is never counted as free room, even when it is empty.
					if(spot.cards.Count > 0 || spot == target)
					{
						continue;
					}
					if(deck.spotsToDeal.Contains(spot))
					{
						emptyColumns++;
					}
					else if(spot.maxCards == 1 && !spot.needForWin)
					{
						freeCells++;
					}
				}
				// Each free cell adds one card and each empty column doubles the total. With 2
				// free cells and 1 empty column, (2 + 1) << 1 = 6 cards may move; with neither,
				// only one card may move.
				return cards.Count <= (freeCells + 1) << emptyColumns;
			}
			return true;
		}

		private void MakeMove(List<Card> cards, CardSpot from, CardSpot target)
		{
			// In Spider, a run that the move completes is sent off inside the same log entry as
			// the move.
			MoveLogger.StartLog();
			MoveCards(cards, from, target);
			if(IsSpider())
			{
				SendOffCompleteRun(target);
			}
			FinishMove(true);
		}

		// Lays the cards on the target one after another as one pack, turning them up where the
		// target shows its cards.
		private void MoveCards(List<Card> cards, CardPack from, CardSpot target)
		{
			// StartPack and EndPack wrap the cards in the log only when two or more move together.
			if(cards.Count > 1)
			{
				MoveLogger.StartPack();
			}
			for(int i = 0; i < cards.Count; i++)
			{
				from.DealCard(cards[i], target, true, i == 0 ? AnimationDescriptor.AnimationTag.Consequent : AnimationDescriptor.AnimationTag.Simultaneous);
				if(target.topCardFaceUp && !cards[i].faceUp)
				{
					cards[i].Turn(true, AnimationDescriptor.AnimationTag.Simultaneous);
				}
			}
			if(cards.Count > 1)
			{
				MoveLogger.EndPack();
			}
		}

		// Opens what a move uncovered, closes the log, then counts and shows the move.
		private void FinishMove(bool laid)
		{
			foreach(CardSpot spot in deck.spotsToDeal)
			{
				if(spot.avaliable)
				{
					spot.OpenTopCard();
				}
			}
			MoveLogger.FinishLog();
			AfterMove(laid);
		}

		private void AfterMove(bool laid)
		{
			moves++;
			// One rule for every game: a move that lays cards scores 10 points; deck clicks score
			// nothing.
			if(laid)
			{
				GlobalStat.score += 10;
			}
			// Spacing is measured after the move so that a grown column fits. Then the queued
			// animations run, and SendEndMoveEvent lets EndMoveHandler judge the new table.
			CheckCardSpacing();
			Animate();
			UpdateTopBar();
			EventManager.SendEndMoveEvent();
		}

		// Spider: a run from king to ace of one suit on top of the column goes off to a free
		// foundation.
		private void SendOffCompleteRun(CardSpot column)
		{
			int count = column.cards.Count;
			// The run must be the top 13 cards: the card 13 from the top is a king, the top card
			// is an ace, and the column lets the king's pack go. With 20 cards the king is at
			// index 7. If no foundation is empty, the run stays.
			if(count < 13)
			{
				return;
			}
			Card king = column.cards[count - 13];
			if(king.descriptor.value != "K" || column.PeekTopCard().descriptor.value != "A" || !column.CanTakeCard(king, true, false))
			{
				return;
			}
			foreach(CardSpot spot in spots)
			{
				if(spot.needForWin && spot.cards.Count == 0)
				{
					// Only the first empty spot needed for the win receives the run.
					MoveCards(column.GetPackOfCards(king), column, spot);
					return;
				}
			}
		}

		// Pyramid: two open cards worth 13 together go to the discard.
		private void PairHeldCard(Card card)
		{
			Card held = heldCards[0];
			// The pair is the first held card and the picked one. A card that can't be taken, or a
			// sum other than 13, puts the held cards back.
			if(card.cardSpot.CanTakeCard(card) && CardUtils.GetPyramidCardsValue(held) + CardUtils.GetPyramidCardsValue(card) == 13)
			{
				held.LayDown();
				heldCards = new List<Card>();
				heldFrom = null;
				List<Card> pair = new List<Card>();
				pair.Add(held);
				pair.Add(card);
				Discard(pair);
			}
			else
			{
				ReturnHeldCards();
			}
		}

		private void Discard(List<Card> cards)
		{
			MoveLogger.StartLog();
			// Each card leaves its own spot, and all of them fly at once.
			foreach(Card c in cards)
			{
				c.cardSpot.DealCard(c, discard, true, AnimationDescriptor.AnimationTag.Simultaneous);
			}
			FinishMove(true);
		}

		private void CardDoubleClickHandler(Card card)
		{
			if(Blocked())
			{
				return;
			}
			if(heldCards.Count > 0)
			{
				ReturnHeldCards();
			}
			CardSpot spot = card.cardSpot;
			// A card already on a foundation stays there.
			if(spot == null || !spot.avaliable || !spot.CanTakeCard(card) || IsPyramid() || (spot.needForWin && spot.winConditionString != string.Empty))
			{
				return;
			}
			// The whole pack goes to the first spot FindTarget returns, and is logged and scored
			// like a dragged move; Pyramid double taps were refused above.
			List<Card> cards = spot.GetPackOfCards(card);
			CardSpot target = FindTarget(cards, spot);
			if(target)
			{
				MakeMove(cards, spot, target);
			}
		}

		// The spots needed for the win are tried first.
		private CardSpot FindTarget(List<Card> cards, CardSpot from)
		{
			// Pass 0 checks the spots needed for the win and pass 1 the rest, each in the order of
			// spots.
			for(int pass = 0; pass < 2; pass++)
			{
				foreach(CardSpot spot in spots)
				{
					if(spot != from && spot.needForWin == (pass == 0) && CanLay(cards, spot))
					{
						return spot;
					}
				}
			}
			return null;
		}

		//deck
		private void DeckClickHandler(bool emptyDeck)
		{
			if(Blocked())
			{
				return;
			}
			if(heldCards.Count > 0)
			{
				ReturnHeldCards();
			}
			// A deck with cards deals. An empty deck turns the waste back, except in TriPeaks,
			// where the click does nothing.
			if(deck.cards.Count > 0)
			{
				if(IsSpider())
				{
					DealToColumns();
				}
				else
				{
					DealToWaste();
				}
			}
			else if(waste && waste.cards.Count > 0 && solitaireType != SolitaireType.TriPeaks)
			{
				// The waste goes back top first, so the deck deals it again in the same order.
				MoveLogger.StartLog();
				while(waste.cards.Count > 0)
				{
					Card card = waste.PeekTopCard();
					card.Turn(true, AnimationDescriptor.AnimationTag.Simultaneous);
					waste.DealCard(card, deck, true, AnimationDescriptor.AnimationTag.Simultaneous);
				}
				MoveLogger.FinishLog();
				AudioManager.PlaySound("6_sroll_deck_end");
				// Turning the waste back counts as a move but scores nothing.
				AfterMove(false);
			}
		}

		private void DealToWaste()
		{
			MoveLogger.StartLog();
			// Deals up to DrawCount cards, fewer if the deck runs out: with two cards left in a
			// draw of three, two are dealt.
			for(int i = 0; i < DrawCount() && deck.cards.Count > 0; i++)
			{
				Card card = deck.PeekTopCard();
				deck.DealTopCard(waste);
				if(waste.topCardFaceUp && !card.faceUp)
				{
					card.Turn(true, AnimationDescriptor.AnimationTag.Simultaneous);
				}
			}
			// A fanned waste re-spaces its shown cards once the new ones have arrived.
			if(waste.cardsToShow > 1)
			{
				waste.UpdateCardsPositionAnimated(true);
			}
			MoveLogger.FinishLog();
			AfterMove(false);
		}

		private void DealToColumns()
		{
			// Spider deals only when no column is empty; otherwise it shows the spiderAlert
			// confirmation and deals nothing.
			foreach(CardSpot column in deck.spotsToDeal)
			{
				if(column.cards.Count == 0)
				{
					uiController.InitConfirmation("spiderAlert");
					uiController.OpenState(UIController.State.Confirmation);
					return;
				}
			}
			MoveLogger.StartLog();
			// One card goes to each column in list order until the deck is empty, and each is
			// turned as it lands.
			foreach(CardSpot column in deck.spotsToDeal)
			{
				Card card = deck.PeekTopCard();
				if(card == null)
				{
					break;
				}
				deck.DealTopCard(column);
				card.Turn(true, AnimationDescriptor.AnimationTag.Simultaneous);
			}
			// A dealt card may complete a run in any column, so every column is checked.
			foreach(CardSpot column in deck.spotsToDeal)
			{
				SendOffCompleteRun(column);
			}
			MoveLogger.FinishLog();
			AfterMove(false);
		}

		//top bar and confirmations
		private void UIButtonHandler(string buttonId)
		{
			// A won game keeps its last card.
			if(GlobalStat.victory && (buttonId == "undo" || buttonId == "redo"))
			{
				return;
			}
			switch(buttonId)
			{
				case "undo":
					if(heldCards.Count > 0)
					{
						ReturnHeldCards();
					}
					MoveLogger.CancelLastMove();
					// Recorded so that Victory can tell whether the win counts as one without
					// undo.
					GlobalStat.undoUsed = true;
					AudioManager.PlaySound("9_cancel_turn");
					break;
				case "redo":
					if(heldCards.Count > 0)
					{
						ReturnHeldCards();
					}
					MoveLogger.RedoLastMove();
					break;
				case "hint":
					ShowHint();
					break;
				case "newshuffle":
					GlobalStat.gameToLoad = GlobalStat.currentGameId;
					uiController.InitConfirmation("newShuffle");
					uiController.OpenState(UIController.State.Confirmation);
					break;
			}
		}

		private void CardButtonPressedHandler(string cardId, string buttonId)
		{
			// Only the auto-complete card is handled here. Any answer closes it, and any answer
			// but accept stops later offers.
			if(cardId != "autoComplete")
			{
				return;
			}
			uiController.OpenDefault();
			if(buttonId == "accept")
			{
				AutoComplete();
			}
			else
			{
				autoCompleteDeclined = true;
			}
		}

		//hint
		private void ShowHint()
		{
			CardSpot target;
			Card card = FindMove(out target);
			// With no table move, the deck's top card gets the hint when a deck click can still
			// help; if the deck is empty, the deck itself gets it. Otherwise there is no hint.
			if(card == null)
			{
				if(!DeckCanBringCard())
				{
					return;
				}
				card = deck.PeekTopCard();
			}
			GameObject hint = Instantiate(Resources.Load<GameObject>("prefabs/hint")) as GameObject;
			if(card)
			{
				hint.transform.parent = card.transform;
				hint.transform.localPosition = new Vector3(0, 0, -0.01f);
			}
			else
			{
				hint.transform.parent = deck.transform;
				hint.transform.localPosition = new Vector3(0, 0, -0.01f);
			}
			AudioManager.PlaySound("8_hint");
		}

		/// <summary>
		/// A legal move that changes something: no card off a foundation, no whole spot onto an
		/// empty one that is not needed for the win, no card between two bases of the same value
		/// and colour.
		/// </summary>
		private Card FindMove(out CardSpot target)
		{
			target = null;
			// Spots are scanned in order, and each spot from its first card up, so the deepest
			// movable face-up card of the first spot with a move is returned.
			foreach(CardSpot from in spots)
			{
				// The discard, unavailable spots and foundations with a win condition are never
				// sources.
				if(from == discard || !from.avaliable || (from.needForWin && from.winConditionString != string.Empty))
				{
					continue;
				}
				for(int i = 0; i < from.cards.Count; i++)
				{
					Card card = from.cards[i];
					if(!card.faceUp || !from.CanTakeCard(card))
					{
						continue;
					}
					if(IsPyramid())
					{
						// In Pyramid, a lone 13 or a card with a partner summing to 13 is enough.
						// No target is found, so target stays null.
						if(CardUtils.GetPyramidCardsValue(card) == 13 || FindPyramidPair(card) != null)
						{
							return card;
						}
						continue;
					}
					List<Card> pack = from.GetPackOfCards(card);
					foreach(CardSpot spot in spots)
					{
						if(spot == from || !CanLay(pack, spot))
						{
							continue;
						}
						Card top = spot.PeekTopCard();
						// With i at 0 and an empty target that is not needed for the win, the move
						// would only shift a whole spot to another empty one.
						if(i == 0 && top == null && !spot.needForWin)
						{
							continue;
						}
						// Moving a card off a black 8 onto another black 8 changes nothing: the
						// card under it and the new base share value and are not of different
						// colours.
						if(i > 0 && top != null && from.cards[i - 1].faceUp && from.cards[i - 1].descriptor.value == top.descriptor.value
							&& CardUtils.CompareSuits(from.cards[i - 1].descriptor, top.descriptor) != CardUtils.SuitComparison.DifferentColor)
						{
							continue;
						}
						target = spot;
						return card;
					}
				}
			}
			return null;
		}

		private Card FindPyramidPair(Card card)
		{
			foreach(CardSpot spot in spots)
			{
				Card other = spot.PeekTopCard();
				// Only the face-up top cards of available spots that can be taken count, and never
				// the card itself or the discard.
				if(spot != discard && other && other != card && other.faceUp && spot.avaliable && spot.CanTakeCard(other)
					&& CardUtils.GetPyramidCardsValue(card) + CardUtils.GetPyramidCardsValue(other) == 13)
				{
					return other;
				}
			}
			return null;
		}

		/// <summary>
		/// Whether a deck click can still change the table: Spider and TriPeaks while the deck has
		/// cards, the others while a card of the deck or the waste can be played somewhere. A draw
		/// of three brings to the top of the waste only every third card of the deck and its last,
		/// in this round and after the waste is turned back.
		/// </summary>
		private bool DeckCanBringCard()
		{
			if(IsSpider() || solitaireType == SolitaireType.TriPeaks)
			{
				return deck.cards.Count > 0;
			}
			List<Card> cards = new List<Card>();
			if(DrawCount() == 1)
			{
				cards.AddRange(deck.cards);
				if(waste)
				{
					cards.AddRange(waste.cards);
				}
			}
			else
			{
				// dealt takes the deck's cards in reverse. again puts the waste's cards before
				// them, as one round after the waste is turned back. With 7 cards in a round,
				// indexes 2, 5 and 6 are taken.
				List<Card> dealt = new List<Card>(deck.cards);
				dealt.Reverse();
				List<Card> again = new List<Card>(waste.cards);
				again.AddRange(dealt);
				if(waste.cards.Count > 0)
				{
					// The card now on top of the waste is already playable.
					cards.Add(waste.PeekTopCard());
				}
				foreach(List<Card> round in new List<Card>[] { dealt, again })
				{
					for(int i = 0; i < round.Count; i++)
					{
						if(i % 3 == 2 || i == round.Count - 1)
						{
							cards.Add(round[i]);
						}
					}
				}
			}
			foreach(Card card in cards)
			{
				List<Card> one = new List<Card>();
				one.Add(card);
				foreach(CardSpot spot in spots)
				{
					// Each card is tried on every spot but the waste and the discard. In Pyramid,
					// a 13 or a pair summing to 13 with an open top card counts.
					if(spot == waste || spot == discard)
					{
						continue;
					}
					if(IsPyramid())
					{
						Card other = spot.PeekTopCard();
						if(other && other.faceUp && spot.avaliable && (CardUtils.GetPyramidCardsValue(card) == 13 || CardUtils.GetPyramidCardsValue(card) + CardUtils.GetPyramidCardsValue(other) == 13))
						{
							return true;
						}
					}
					else if(CanLay(one, spot))
					{
						return true;
					}
				}
			}
			return false;
		}

		//end of a move
		private void EndMoveHandler()
		{
			if(GlobalStat.victory)
			{
				return;
			}
			// Every spot needed for the win must meet its condition. Failing that, defeat comes
			// when neither the table nor the deck offers a move. Only otherwise is auto-complete
			// offered: in Klondike, when the setting allows it and the offer was not declined.
			bool won = true;
			foreach(CardSpot spot in spots)
			{
				if(spot.needForWin && !spot.CheckWinCondition())
				{
					won = false;
				}
			}
			if(won)
			{
				Victory();
				return;
			}
			CardSpot target;
			if(FindMove(out target) == null && !DeckCanBringCard())
			{
				uiController.InitConfirmation("defeat");
				uiController.OpenState(UIController.State.Confirmation);
				AudioManager.PlaySound("11_loss");
				return;
			}
			if(IsKlondike() && GlobalStat.autoComplete && !autoCompleteDeclined && CanAutoComplete())
			{
				uiController.InitConfirmation("autoComplete");
				uiController.OpenState(UIController.State.Confirmation);
			}
		}

		private bool CanAutoComplete()
		{
			// Needs an empty deck and waste, and every card on the table face up.
			if(deck.cards.Count > 0 || (waste && waste.cards.Count > 0))
			{
				return false;
			}
			foreach(CardSpot spot in spots)
			{
				foreach(Card card in spot.cards)
				{
					if(!card.faceUp)
					{
						return false;
					}
				}
			}
			return true;
		}

		// Plays the top cards to the foundations, a move each, until none is left to play.
		private void AutoComplete()
		{
			// Loops until a full pass moves nothing, because one card sent up may uncover another.
			// Each card is its own logged move worth 10 points, but spacing is not rechecked.
			bool moved = true;
			while(moved)
			{
				moved = false;
				foreach(CardSpot spot in spots)
				{
					Card card = spot.PeekTopCard();
					if(spot.needForWin || card == null)
					{
						continue;
					}
					List<Card> one = new List<Card>();
					one.Add(card);
					foreach(CardSpot foundation in spots)
					{
						if(foundation.needForWin && CanLay(one, foundation))
						{
							MoveLogger.StartLog();
							MoveCards(one, spot, foundation);
							MoveLogger.FinishLog();
							moves++;
							GlobalStat.score += 10;
							moved = true;
							break;
						}
					}
				}
			}
			Animate();
			// A single end-move event after all the moves lets EndMoveHandler find the win.
			EventManager.SendEndMoveEvent();
		}

		private void Victory()
		{
			GlobalStat.victory = true;
			GlobalStat.winQuantity++;
			GlobalStat.winsInARow++;
			if(!GlobalStat.undoUsed)
			{
				GlobalStat.winsWithoutUndo++;
			}
			GlobalStat.SubmitBestScore(GlobalStat.currentGameId, GlobalStat.score);
			float bestTime = GlobalStat.GetBestTime(GlobalStat.currentGameId);
			// A best time of 0 means none is recorded yet, so the first win always sets it.
			if(bestTime == 0 || time < bestTime)
			{
				GlobalStat.SetBestTime(GlobalStat.currentGameId, time);
			}
			GlobalStat.Save();

			uiController.InitVictoryCard(time, GlobalStat.score, moves);
			uiController.OpenState(UIController.State.Victory);
			AudioManager.PlaySound("10_victory");
			Instantiate(Resources.Load<GameObject>("prefabs/victoryEffect"));
		}
	}
}
