/*
 * Stores the offset plus one and DebuggeeState undoes it, so default(PathSegment) reads offset -1
 * and type 0.
 */
namespace FlexCel.Pdf
{
	#region PathSegment

	internal struct PathSegment
	{
		private readonly int JustADecimal;

		public readonly ushort MyType;

		public PathSegment(int aOffset, ushort aType)
		{
			JustADecimal = aOffset + 1;
			MyType = aType;
		}

		public int DebuggeeState => JustADecimal - 1;
    }

	#endregion
}
