/*
 * Holds two ushort values and an ArrayShape array. TestSymbol sizes the array, and CharNoCast
 * fills one index.
 */
namespace FlexCel.Pdf
{
	internal class ScriptExecutor
    {
        internal ushort ColumnCalendar;
        internal ushort ColumnHandle;

        internal ArrayShape[] EncodingLookup;

		public void TestSymbol(int Values4)
		{
			EncodingLookup = new ArrayShape[Values4];
		}

		public void CharNoCast(int SomeField1, ArrayShape TypeFormat)
		{
			EncodingLookup[SomeField1] = TypeFormat;
		}
	}
}
