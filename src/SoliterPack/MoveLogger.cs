/*
 * Records card moves in groups so they can be undone and redone. StartLog opens a group, and
 * LogMove, StartPack and EndPack add descriptors to it. FinishLog pushes the group onto the undo
 * stack; any of these calls made while no group is open has no effect. Undoing pops a group,
 * reverts its descriptors newest first and pushes the collected record onto the redo stack.
 * Redoing replays that record and pushes it back, and each undo or redo ends by having
 * GameController reposition and animate the cards.
 */
using UnityEngine;
using System;
using System.Collections;
using System.Collections.Generic;

namespace SoliterPack
{
	public static class MoveLogger
	{
		
		
		/// <summary>
		/// Finished groups, with the latest on top.
		/// </summary>
		private static Stack<GameMove> gameMoves;
		
		/// <summary>
		/// Groups undone by CancelLastMove, with the latest undo on top; StartLog empties it.
		/// </summary>
		private static Stack<GameMove> redoMoves;
		
		/// <summary>
		/// Group being recorded, or null while none is open.
		/// </summary>
		private static GameMove loggingMove;
		
		
		
		
		
		static MoveLogger()
		{
			gameMoves = new Stack<GameMove>();
			redoMoves = new Stack<GameMove>();
			
		}

		public static void LogMove(MoveDescriptor move)
		{
			if (loggingMove != null)
			{
				loggingMove.AddMove(move);
			}
		}
		
		public static void Clear()
		{
			gameMoves.Clear();
			redoMoves.Clear();
		}
		
		public static void StartLog()
		{
			
			// An unfinished group is reported and the editor paused; the replacement below then
			// drops that group.
			if (loggingMove != null) 
			{
				Debug.LogError("Previous move is still logging");
				Debug.Break();
			}
			// A new move makes earlier undone moves unreachable, so the redo history is discarded.
			redoMoves.Clear();
			loggingMove = new GameMove();
		}
		
		public static void FinishLog()
		{
			if (loggingMove == null)
			{
				return;
			}
			gameMoves.Push(loggingMove);
			
			loggingMove = null;
		}
		
		public static void StartPack()
		{
			if (loggingMove != null)
			{
				loggingMove.AddMove(new MoveDescriptor(MoveDescriptor.Type.StartPack));
			}
		}
		public static void EndPack()
		{
			if (loggingMove != null)
			{
				loggingMove.AddMove(new MoveDescriptor(MoveDescriptor.Type.EndPack));
			}
		}
		
		/// <summary>
		/// Reverted moves are not pushed to redoMoves, and what was undone before is dropped, so
		/// nothing can be redone after it.
		/// </summary>
		public static void CancelAllMoves()
		{
			redoMoves.Clear();
			while (gameMoves.Count > 0)
			{
				CancelGameMove(gameMoves.Pop());
			}
			
			GameController.instance.UpdateCardsPosition();
			GameController.instance.Animate();
		}
		
		public static void CancelLastMove()
		{
			if (gameMoves.Count > 0)
			{
				redoMoves.Push(CancelGameMove(gameMoves.Pop()));

				GameController.instance.UpdateCardsPosition();
				GameController.instance.CheckCardSpacing();
				GameController.instance.Animate();
			}
		}
		public static void RedoLastMove()
		{
			if (redoMoves.Count > 0)
			{
				gameMoves.Push(RedoGameMove(redoMoves.Pop()));
				
				GameController.instance.UpdateCardsPosition();
				GameController.instance.Animate();
			}
		}
		
		/// <summary>
		/// Pops descriptors newest first, reverting each and adding it to a new group in that
		/// popped order, which RedoGameMove reads oldest first. Every EndPack needs a StartPack
		/// below it in the same group, or Pop throws on the emptied stack.
		/// </summary>
		private static GameMove CancelGameMove(GameMove gameMove)
		{
			GameMove canceledMove = new GameMove();
			
			while (gameMove.moves.Count > 0)
			{
				MoveDescriptor m = gameMove.moves.Pop();
				canceledMove.AddMove(m);
				if (m.type == MoveDescriptor.Type.EndPack)
				{
					// For a pack recorded as StartPack, A, B, EndPack, popping yields B then A,
					// and this stack hands back A then B, so the pack's cards are reverted in
					// recorded order with simultaneous animations.
					Stack<MoveDescriptor> animatedCards = new Stack<MoveDescriptor>();
					
					m = gameMove.moves.Pop();
					canceledMove.AddMove(m);
					while (m.type != MoveDescriptor.Type.StartPack)
					{
						animatedCards.Push(m);
						m = gameMove.moves.Pop();
						canceledMove.AddMove(m);
					}
					canceledMove.AddMove(m);
					while(animatedCards.Count > 0)
					{
						CancelMove(animatedCards.Pop());
					}
				}
				else
				{
					CancelMove(m);
				}
			}
			
			return canceledMove;
		}
				private static GameMove RedoGameMove(GameMove gameMove)
		{
			GameMove redoneMove = new GameMove();
			
			while (gameMove.moves.Count > 0)
			{
				MoveDescriptor m = gameMove.moves.Pop();
				redoneMove.AddMove(m);
				if (m.type == MoveDescriptor.Type.StartPack)
				{
					// Descriptors come oldest first here, so a queue redoes the pack in its
					// recorded order.
					Queue<MoveDescriptor> animatedCards = new Queue<MoveDescriptor>();
					
					m = gameMove.moves.Pop();
					redoneMove.AddMove(m);
					while (m.type != MoveDescriptor.Type.EndPack)
					{
						animatedCards.Enqueue(m);
						m = gameMove.moves.Pop();
						redoneMove.AddMove(m);
					}
					redoneMove.AddMove(m);
					while(animatedCards.Count > 0)
					{
						RedoMove(animatedCards.Dequeue());
					}
				}
				else
				{
					RedoMove(m);
				}
			}
			
			return redoneMove;
		}
		private static void CancelMove(MoveDescriptor move)
		{
			switch (move.type)
			{
				case MoveDescriptor.Type.TurnCard:
					// The card is turned back only if it no longer shows the facing it had before
					// the move.
					if(!(move.card.faceUp.Equals(move.cardFaceUpBefore)))
					move.card.Turn(true, AnimationDescriptor.AnimationTag.Simultaneous);
					break;
				case MoveDescriptor.Type.MoveCard:
					// Deals the card from the pack it went to back to the pack it came from.
					move.targetPack.DealCard(move.card, move.basePack, true, AnimationDescriptor.AnimationTag.Simultaneous);
					break;
			}
		}
		private static void RedoMove(MoveDescriptor move)
		{
			switch(move.type)
			{
				case MoveDescriptor.Type.TurnCard:
					// Turns the card again only if it still shows its earlier facing.
					if(move.card.faceUp.Equals(move.cardFaceUpBefore))
					move.card.Turn(true, AnimationDescriptor.AnimationTag.Simultaneous);
					break;
				case MoveDescriptor.Type.MoveCard:
					move.basePack.DealCard(move.card, move.targetPack, true, AnimationDescriptor.AnimationTag.Simultaneous);
					break;
			}
			
		}
	}
}
