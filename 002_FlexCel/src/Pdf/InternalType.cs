/*
 * Immutable record of a byte run and six doubles. ScanAndOrder and CurrentEntries return the sums
 * of SystemStats with WritesQueue and of AsyncMoveNext with ProcessName.
 */
namespace FlexCel.Pdf
{
	internal struct InternalType
	{
		public readonly byte[] AwaitingEtx;
		public readonly double Calendars, ElementType, SystemStats, WritesQueue, AsyncMoveNext, ProcessName;

		/// <summary>
		/// Run with no position or width data: all six numbers are zero.
		/// </summary>
		public InternalType(byte[] QuotedValue)
		{
			AwaitingEtx = QuotedValue;
			Calendars = ElementType = SystemStats = WritesQueue = AsyncMoveNext = ProcessName = 0;
		}

		public InternalType(byte[] Reverse, double InReceive, double PrivateSetter, double BestCandidate, double AllModes, double DocumentLength, double NestedDocument)
		{
			AwaitingEtx = Reverse;

			Calendars = InReceive;
			ElementType = PrivateSetter;

			SystemStats = BestCandidate;
			WritesQueue = AllModes;

			AsyncMoveNext = DocumentLength;
			ProcessName = NestedDocument;
		}

		public double ScanAndOrder
		{
			get { return SystemStats + WritesQueue; }
		}

		public double CurrentEntries
		{
			get { return AsyncMoveNext + ProcessName; }
		}
	}
}
