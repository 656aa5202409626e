/*
 * Keeps moves on a stack, so the most recently added move is the first one popped.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;


namespace SoliterPack
{
	public class GameMove
	{
	
		public Stack<MoveDescriptor> moves;	
	
		public GameMove()
		{
			moves = new Stack<MoveDescriptor>();
		}
		
		public void AddMove(MoveDescriptor move)
		{
			moves.Push(move);
		}
		
		~GameMove()
		{
			moves.Clear();
		}
	}
}
