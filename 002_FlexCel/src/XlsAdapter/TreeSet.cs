/*
 * Groups two borders and two flags; Clone makes a memberwise copy, and Equals and GetHashCode use
 * the same four fields.
 */
using FlexCel.Core;

namespace FlexCel.XlsAdapter
{
	//should be equatable and hashable.
	internal class TreeSet
	{
		public TFlxOneBorder Left;
		public bool Offset;
		public TFlxOneBorder Right;
		public bool Down;

		internal TreeSet Clone()
		{
			return (TreeSet)MemberwiseClone();
		}

		public override bool Equals(object obj)
		{
			TreeSet o = obj as TreeSet;
			if (o == null)
				return false;

			return
				Left == o.Left &&
				Offset == o.Offset &&
				Right == o.Right &&
				Down == o.Down;
		}

		public override int GetHashCode()
		{
			return FlxHash.HashCodes( Left, Offset, Right, Down);
		}

		internal bool IsNormalBlend()
		{
			// The leading true & has no effect, so this is true only when Offset and Down are both
			// false, whatever the borders hold.
			return
				true &
				!Offset &&
				!Down;
		}
	}
}
