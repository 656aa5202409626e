/*
 * Builds each game's table in code. Table makes the camera, input manager, deck and controller.
 * Spot creates every pile, sizes its collider like a card and adds it to controller.spots in
 * creation order, which is the order Show prints. The game builders then set each spot's rules and
 * add spots to the deck's deal list; most of them pair each dealt spot with a card count in
 * spotCards. Adjust gives a spot a landscape position and must run after its portrait position is
 * set.
 */
using System.Collections.Generic;
using UnityEngine;
using SoliterPack;

namespace Example
{
    /// <summary>
    /// The game levels: a camera, the input manager, the deck, the spots with their rules as
    /// CardSpot and Deck fields, and the GameController. Positions fit a portrait screen.
    /// </summary>
    public static class Tables
    {
        /// <summary>
        /// Shared by every spot, the deck and the card prefab, so a card covers its spot's collider
        /// exactly.
        /// </summary>
        public const float cardWidth = 1.2f;
        public const float cardHeight = 1.7f;

        static GameController Table(float cameraSize, out Deck deck, Vector3 deckPosition)
        {
            // The anchor gets the same size the camera starts with.
            Levels.MainCamera(cameraSize).AddComponent<CameraAnchor>().cameraSize = cameraSize;
            Levels.Child(null, "InputManager", typeof(InputManager));
            GameObject deckObject = Levels.Child(null, "deck", typeof(Deck), typeof(BoxCollider2D), typeof(SpriteRenderer));
            deckObject.transform.position = deckPosition;
            deckObject.GetComponent<BoxCollider2D>().size = new Vector2(cardWidth, cardHeight);
            deck = deckObject.GetComponent<Deck>();
            GameController controller = Levels.Child(null, "GameController", typeof(GameController)).GetComponent<GameController>();
            controller.deck = deck;
            return controller;
        }

        static CardSpot Spot(GameController controller, string name, Vector3 position)
        {
            // Spots live at the scene root, so GameObject.Find and Game's SPOT/N lookups find them
            // by name.
            GameObject go = Levels.Child(null, name, typeof(CardSpot), typeof(BoxCollider2D), typeof(SpriteRenderer));
            go.transform.position = position;
            go.GetComponent<BoxCollider2D>().size = new Vector2(cardWidth, cardHeight);
            CardSpot spot = go.GetComponent<CardSpot>();
            controller.spots.Add(spot);
            return spot;
        }

        // Turns with the device: the landscape position is given, the portrait one is where it is.
        static void Adjust(CardSpot spot, Vector3 landscape)
        {
            // The portrait position is read from the current position, so placing the spot after
            // this call would leave a stale portrait position.
            OrientationPositionAdjuster adjuster = spot.gameObject.AddComponent<OrientationPositionAdjuster>();
            adjuster.portraitPosition = spot.transform.position;
            adjuster.landscapePosition = landscape;
        }

        // Four foundations, needed for the win: an ace first, then the same suit one up.
        static void Foundations(GameController controller, float x, float step, float y, float landscapeX)
        {
            for (int i = 0; i < 4; i++)
            {
                CardSpot spot = Spot(controller, "foundation" + (i + 1), new Vector3(x + i * step, y, 0));
                spot.needForWin = true;
                spot.winConditionType = CardSpot.WinConditionType.ValueOnly;
                // Thirteen two-character codes from "SA" up to "SK", in the order the foundation
                // is built.
                spot.winConditionString = "SAS2S3S4S5S6S7S8S9S0SJSQSK";
                spot.canLayCards = true;
                spot.canTakeCards = true;
                spot.takeOnlyOne = true;
                spot.layOnlyOne = true;
                spot.topCardFaceUp = true;
                // An empty foundation accepts only a card matching "SA" by value.
                spot.firstCardString = "SA";
                spot.firstCardCondition = CardSpot.CardCondition.ValueOnly;
                spot.cardCondition = CardSpot.CardCondition.SuitAndValue;
                spot.cardColorCondition = CardUtils.SuitComparison.SameSuit;
                spot.cardValueCondition = CardUtils.ValueComparison.SucValue;
                // FreeCell passes 0 and keeps its foundations fixed; in Klondike the four move to
                // x 9 at y 5, 2.9, 0.8 and -1.3.
                if (landscapeX != 0)
                {
                    Adjust(spot, new Vector3(landscapeX, 5f - i * 2.1f, 0));
                }
            }
        }

        // Columns going down in alternating colours.
        static CardSpot AlternatingColumn(GameController controller, string name, Vector3 position)
        {
            CardSpot column = Spot(controller, name, position);
            column.canTakeCards = true;
            column.canLayCards = true;
            column.topCardFaceUp = true;
            // Each card sits 0.45 lower than the one it covers.
            column.cardOffset = new Vector2(0, -0.45f);
            column.cardCondition = CardSpot.CardCondition.SuitAndValue;
            column.cardColorCondition = CardUtils.SuitComparison.DifferentColor;
            column.cardValueCondition = CardUtils.ValueComparison.PreValue;
            return column;
        }

        public static void BuildKlondike()
        {
            Deck deck;
            // The deck stands at x -4.05, above the first column.
            GameController controller = Table(8f, out deck, new Vector3(-4.05f, 6f, 0));
            deck.gameInitType = Deck.GameInitType.SomeCardsToSpotsFaceDown;
            OrientationPositionAdjuster deckAdjuster = deck.gameObject.AddComponent<OrientationPositionAdjuster>();
            deckAdjuster.portraitPosition = deck.transform.position;
            deckAdjuster.landscapePosition = new Vector3(-9f, 5f, 0);

            CardSpot waste = Spot(controller, "waste", new Vector3(-2.7f, 6f, 0));
            waste.canTakeCards = true;
            waste.takeOnlyOne = true;
            waste.topCardFaceUp = true;
            waste.cardOffset = new Vector2(0.35f, 0);
            Adjust(waste, new Vector3(-9f, 2.6f, 0));
            controller.waste = waste;

            // Foundations at x 0, 1.35, 2.7 and 4.05 line up with columns 4 to 7.
            Foundations(controller, 0f, 1.35f, 6f, 9f);
            for (int i = 0; i < 7; i++)
            {
                // Columns run from x -4.05 to 4.05 in steps of 1.35, the same x in landscape, only
                // higher.
                CardSpot column = AlternatingColumn(controller, "column" + (i + 1), new Vector3(-4.05f + i * 1.35f, 3.8f, 0));
                column.firstCardString = "SK";
                column.firstCardCondition = CardSpot.CardCondition.ValueOnly;
                Adjust(column, new Vector3(-4.05f + i * 1.35f, 5f, 0));
                deck.spotsToDeal.Add(column);
                // Column i gets i+1 cards: 1+2+...+7 = 28.
                deck.spotCards.Add(i + 1);
            }
        }

        public static void BuildSpider()
        {
            Deck deck;
            // The deck at x 5.85 lines up with the tenth column.
            GameController controller = Table(11f, out deck, new Vector3(5.85f, 9f, 0));
            deck.gameInitType = Deck.GameInitType.SomeCardsToSpotsFaceDown;
            for (int i = 0; i < 8; i++)
            {
                // Foundations run from x -5.85 to 3.25, stopping short of the deck's place at
                // 5.85.
                CardSpot foundation = Spot(controller, "foundation" + (i + 1), new Vector3(-5.85f + i * 1.3f, 9f, 0));
                foundation.needForWin = true;
                foundation.winConditionType = CardSpot.WinConditionType.ValueOnly;
                // The codes run in the opposite order from the Klondike foundations, king first.
                foundation.winConditionString = "SKSQSJS0S9S8S7S6S5S4S3S2SA";
            }
            // 4 × 6 + 6 × 5 = 54 cards go to the columns.
            int[] dealt = { 6, 6, 6, 6, 5, 5, 5, 5, 5, 5 };
            for (int i = 0; i < 10; i++)
            {
                CardSpot column = Spot(controller, "column" + (i + 1), new Vector3(-5.85f + i * 1.3f, 6.8f, 0));
                column.canTakeCards = true;
                column.canLayCards = true;
                column.topCardFaceUp = true;
                column.cardOffset = new Vector2(0, -0.45f);
                // A single card needs only a value one lower, whatever its suit.
                column.cardCondition = CardSpot.CardCondition.ValueOnly;
                column.cardValueCondition = CardUtils.ValueComparison.PreValue;
                // Only a run of one suit moves as a pack.
                column.specialPackCondition = true;
                column.cardPackCondition = CardSpot.CardCondition.SuitAndValue;
                column.cardPackColorCondition = CardUtils.SuitComparison.SameSuit;
                column.cardPackValueCondition = CardUtils.ValueComparison.PreValue;
                deck.spotsToDeal.Add(column);
                deck.spotCards.Add(dealt[i]);
            }
        }

        public static void BuildFreeCell()
        {
            Deck deck;
            GameController controller = Table(9f, out deck, new Vector3(0, 12f, 0));
            // No spotCards are given here; cards go face up to the columns, the only spots added
            // to spotsToDeal.
            deck.gameInitType = Deck.GameInitType.AllCardsToSpotsFaceUp;
            // y 12 lies above the ±9 range that the size-9 camera centred at 0 shows.
            deck.hideWhenCardsRunOut = true;
            for (int i = 0; i < 4; i++)
            {
                // Cells run from x -4.55 to -0.65, each holding at most one card of any kind.
                CardSpot cell = Spot(controller, "cell" + (i + 1), new Vector3(-4.55f + i * 1.3f, 7.2f, 0));
                cell.canTakeCards = true;
                cell.canLayCards = true;
                cell.topCardFaceUp = true;
                cell.maxCards = 1;
                cell.layOnlyOne = true;
                cell.cardCondition = CardSpot.CardCondition.AnyCard;
            }
            // Foundations at x 0.65 to 4.55 sit right of the cells; a landscape x of 0 skips
            // Adjust.
            Foundations(controller, 0.65f, 1.3f, 7.2f, 0f);
            for (int i = 0; i < 8; i++)
            {
                // The eight columns span x -4.55 to 4.55.
                CardSpot column = AlternatingColumn(controller, "column" + (i + 1), new Vector3(-4.55f + i * 1.3f, 5f, 0));
                deck.spotsToDeal.Add(column);
            }
        }

        // Spots for one card each, needed for the win (won when empty), taken one at a time.
        static CardSpot PeakSpot(GameController controller, string name, Vector3 position)
        {
            CardSpot spot = Spot(controller, name, position);
            spot.needForWin = true;
            spot.canTakeCards = true;
            spot.takeOnlyOne = true;
            return spot;
        }

        public static void BuildPyramid()
        {
            Deck deck;
            GameController controller = Table(8f, out deck, new Vector3(-3.9f, -5f, 0));
            deck.gameInitType = Deck.GameInitType.SomeCardsToSpotsFaceDown;
            List<CardSpot> below = new List<CardSpot>();
            List<List<CardSpot>> rows = new List<List<CardSpot>>();
            for (int r = 0; r < 7; r++)
            {
                List<CardSpot> row = new List<CardSpot>();
                for (int i = 0; i <= r; i++)
                {
                    // For r = 6 the spots run from x -3.9 to 3.9 at y 0.1 and z -3; row1_1 sits at
                    // (0, 5.5, 0). z drops by 0.5 per row, so lower rows are nearer the camera at
                    // -10.
                    CardSpot spot = PeakSpot(controller, "row" + (r + 1) + "_" + (i + 1), new Vector3((i - r / 2f) * 1.3f, 5.5f - r * 0.9f, -r * 0.5f));
                    spot.topCardFaceUp = true;
                    row.Add(spot);
                    deck.spotsToDeal.Add(spot);
                    // That gives 28 spots with one card each.
                    deck.spotCards.Add(1);
                }
                rows.Add(row);
            }
            // A card is open once both cards of the row below that cover it are gone.
            for (int r = 0; r < 6; r++)
            {
                for (int i = 0; i <= r; i++)
                {
                    // For example, row1_1 waits on row2_1 and row2_2.
                    rows[r][i].conditionSpots.Add(rows[r + 1][i]);
                    rows[r][i].conditionSpots.Add(rows[r + 1][i + 1]);
                }
            }
            // The waste sits right of the deck at x -3.9.
            CardSpot waste = Spot(controller, "waste", new Vector3(-2.5f, -5f, 0));
            waste.canTakeCards = true;
            waste.takeOnlyOne = true;
            waste.topCardFaceUp = true;
            waste.cardOffset = new Vector2(0.35f, 0);
            controller.waste = waste;
            // The discard is a plain spot, with none of the take or lay flags set here.
            controller.discard = Spot(controller, "discard", new Vector3(3.9f, -5f, 0));
        }

        public static void BuildTriPeaks()
        {
            Deck deck;
            // Camera size 10.5 fits the ten-card bottom row, which spans x -5.4 to 5.4.
            GameController controller = Table(10.5f, out deck, new Vector3(-2.5f, -4f, 0));
            deck.gameInitType = Deck.GameInitType.SomeCardsToSpotsFaceDown;
            deck.hideWhenCardsRunOut = true;
            List<CardSpot> tops = new List<CardSpot>();
            List<CardSpot> seconds = new List<CardSpot>();
            List<CardSpot> thirds = new List<CardSpot>();
            List<CardSpot> bottoms = new List<CardSpot>();
            for (int i = 0; i < 10; i++)
            {
                bottoms.Add(PeakSpot(controller, "row4_" + (i + 1), new Vector3(-5.4f + i * 1.2f, 2.3f, -1.5f)));
            }
            for (int i = 0; i < 9; i++)
            {
                // Each row3 spot sits midway between bottoms i and i+1: -5.4 + 1.2i + 0.6.
                CardSpot spot = PeakSpot(controller, "row3_" + (i + 1), new Vector3(-4.8f + i * 1.2f, 3.2f, -1f));
                spot.conditionSpots.Add(bottoms[i]);
                spot.conditionSpots.Add(bottoms[i + 1]);
                thirds.Add(spot);
            }
            for (int p = 0; p < 3; p++)
            {
                for (int k = 0; k < 2; k++)
                {
                    // j skips every third index (0, 1, 3, 4, 6, 7), so the peaks split apart; for
                    // p = 1 and k = 0, j = 3 gives x -0.6 over thirds 3 and 4.
                    int j = 3 * p + k;
                    CardSpot spot = PeakSpot(controller, "row2_" + (2 * p + k + 1), new Vector3(-4.2f + j * 1.2f, 4.1f, -0.5f));
                    spot.conditionSpots.Add(thirds[j]);
                    spot.conditionSpots.Add(thirds[j + 1]);
                    seconds.Add(spot);
                }
            }
            for (int p = 0; p < 3; p++)
            {
                // Peak tops at x -3.6, 0 and 3.6, each midway between its two row2 spots.
                CardSpot spot = PeakSpot(controller, "row1_" + (p + 1), new Vector3(-3.6f + 3 * p * 1.2f, 5f, 0));
                spot.conditionSpots.Add(seconds[2 * p]);
                spot.conditionSpots.Add(seconds[2 * p + 1]);
                tops.Add(spot);
            }
            // An open card one above or one below the waste's top card goes onto it.
            CardSpot waste = Spot(controller, "waste", new Vector3(-1f, -4f, 0));
            waste.canLayCards = true;
            waste.layOnlyOne = true;
            waste.topCardFaceUp = true;
            waste.cardCondition = CardSpot.CardCondition.ValueOnly;
            waste.cardValueCondition = CardUtils.ValueComparison.DifByOne;
            controller.waste = waste;

            List<CardSpot> dealOrder = new List<CardSpot>();
            dealOrder.AddRange(tops);
            dealOrder.AddRange(seconds);
            dealOrder.AddRange(thirds);
            dealOrder.AddRange(bottoms);
            // The deal goes top row first: 3 + 6 + 9 + 10 = 28 peak cards, then one card to the
            // waste.
            dealOrder.Add(waste);
            foreach (CardSpot spot in dealOrder)
            {
                deck.spotsToDeal.Add(spot);
                deck.spotCards.Add(1);
            }
        }
    }
}
