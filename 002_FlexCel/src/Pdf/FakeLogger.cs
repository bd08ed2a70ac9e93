/*
 * One code's mapping target: NewEnd is the first value and MsftPersonData optional further values.
 * AllowNullItems is the total count, and Center(0) returns NewEnd while Center(n) returns
 * MsftPersonData[n-1].
 */
namespace FlexCel.Pdf
{
	internal struct FakeLogger
	{
		public readonly int NewEnd;
		public readonly int[] MsftPersonData;

		public FakeLogger(int AnyChar)
		{
			NewEnd = AnyChar;
			MsftPersonData = null;
		}

		public FakeLogger(int HashBitLength, int[] IsComplex)
		{
			NewEnd = HashBitLength;
			MsftPersonData = IsComplex;
		}

		public int AllowNullItems
		{
			get
			{
				if (MsftPersonData == null) return 1;
				return checked(1 + MsftPersonData.Length);
			}
		}

		internal int Center(int ExplicitHeight)
		{
			return ExplicitHeight == 0 ? NewEnd : MsftPersonData[ExplicitHeight - 1];
		}
	}
}
