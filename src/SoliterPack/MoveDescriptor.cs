namespace SoliterPack
{
	/// <summary>
	/// One logged step of a move: a card turned, a card moved from one pack to another, or the
	/// start or end of cards that move together.
	/// </summary>
	public class MoveDescriptor
	{
		public enum Type { TurnCard, MoveCard, StartPack, EndPack }

		public Type type;
		public Card card;
		public bool cardFaceUpBefore;
		public CardPack basePack;
		public CardPack targetPack;

		public MoveDescriptor(Type _type)
		{
			type = _type;
		}

		public MoveDescriptor(Card _card, bool _cardFaceUpBefore)
		{
			type = Type.TurnCard;
			card = _card;
			cardFaceUpBefore = _cardFaceUpBefore;
		}

		public MoveDescriptor(Card _card, CardPack _basePack, CardPack _targetPack)
		{
			type = Type.MoveCard;
			card = _card;
			basePack = _basePack;
			targetPack = _targetPack;
		}
	}
}
