/*
 * Carries a row and column offset, an extra row and column delta, and the row and column limits
 * past which the TemplateFor methods add those deltas.
 */
namespace FlexCel.Report
{
	internal class MongoMaxKey
    {
		internal int DumpResponse2;
		internal int ArgumentNames;
		internal int BufferQ;
		internal int NoAction;
		internal int SmallPrimes;
		internal int Expect;

		internal MongoMaxKey(int RowOffset, int ColOffset, int RowDelta, int ColDelta, int RowLimit, int ColLimit)
		{
			DumpResponse2 = RowOffset;
			ArgumentNames = ColOffset;
			BufferQ = RowDelta;
			NoAction = ColDelta;
			SmallPrimes = RowLimit;
			Expect = ColLimit;

		}
	}
}
