/*
 * Relays game signals such as card animations, card picks, deck clicks, double clicks, end of move
 * and pause between parts of the game that hold no references to one another. A sender calls a
 * Send method, which invokes every handler subscribed to the matching static event, or does
 * nothing when there are none.
 */
using UnityEngine;
using System.Collections;

namespace SoliterPack {
	
	public static class EventManager {
		
		/// <summary>
		/// The animation enumerator is only handed to subscribers here, never stepped, so running
		/// it is up to them.
		/// </summary>
		public delegate void CardAnimationEventHandler(System.Collections.IEnumerator animation, AnimationDescriptor.AnimationTag tag);
		public static event CardAnimationEventHandler CardAnimationEvent;
		
		public delegate void CardPickedEventHandler(Card card);
		public static event CardPickedEventHandler CardPickedEvent;
		
		public delegate void DeckClickEventHandler(bool emptyDeck);
		public static event DeckClickEventHandler DeckClickEvent;
		
		public delegate void CardDoubleClickEventHandler(Card card);
		public static event CardDoubleClickEventHandler CardDoubleClickEvent;
		
		public delegate void EndMoveEventHandler();
		public static event EndMoveEventHandler EndMoveEvent;
		
		public delegate void PauseEventHandler(bool pause);
		public static event PauseEventHandler PauseEvent;
		
		public static void SendAnimationEvent(System.Collections.IEnumerator animation, AnimationDescriptor.AnimationTag tag) {
			// An event with no subscribers is null, and invoking it would throw
			// NullReferenceException. Each Send method repeats this check.
			if(CardAnimationEvent != null) {
				CardAnimationEvent(animation, tag);
			}
		}
		
		public static void SendCardPickedEvent(Card card) {
			if(CardPickedEvent != null) {
				CardPickedEvent(card);
			}
		}
		
		public static void SendDeckClickEvent(bool emptyDeck) {
			if(DeckClickEvent != null) {
				DeckClickEvent(emptyDeck);	
			}
		}
		
		public static void SendCardDoubleClickEvent(Card card) {
			if(CardDoubleClickEvent != null) {
				CardDoubleClickEvent(card);	
			}
		}
		
		public static void SendEndMoveEvent() {
			if(EndMoveEvent != null) {
				EndMoveEvent();
			}
		}
		
		public static void SendPauseEvent(bool pause) {
			if(PauseEvent != null) {
				PauseEvent(pause);
			}
		}

	}
}
