/*
 * Pairs an animation enumerator with one of three AnimationTag values, kept in public fields.
 */
using System.Collections;

namespace SoliterPack
{
	public class AnimationDescriptor
	{
		public IEnumerator animation;
		public AnimationTag tag;

		public AnimationDescriptor(IEnumerator _animation, AnimationTag _tag)
		{
			this.animation = _animation;
			this.tag = _tag;
		}

		public enum AnimationTag
		{
			Solo,
			Consequent,
			Simultaneous
		}
	}
}
