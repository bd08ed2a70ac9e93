/*
 * Tracks a fixed number of slots, each with a flag set by TestExcept and read by Search1, plus a
 * counter. CreateTextView increments every counter from a start index to the end, so the last
 * counter becomes non-zero after any call that starts within range; ClosingBracket reports that.
 * The two borrowed references are only stored.
 */
using FlexCel.Core;

namespace FlexCel.XlsAdapter
{
	internal class TrackedSegment
	{
		private readonly bool[] CountProperty;
		private readonly int[] SendAs;
		private readonly int AtomServiceDoc;

	    [FlexCel.Core.Borrower]
		internal readonly UserCast ExecuteImpl;

	    [FlexCel.Core.Borrower]
		internal readonly ViewModel3 GrowLimit;

		internal bool InferredTypes;

		internal TrackedSegment(int ValueToCompare, UserCast ShowLines, ViewModel3 FieldHandle)
		{
			CountProperty = new bool[ValueToCompare];
			SendAs = new int[ValueToCompare];
			AtomServiceDoc = ValueToCompare;
			ExecuteImpl = ShowLines;
			GrowLimit = FieldHandle;
			InferredTypes = false;
		}

		internal bool Search1(int LeaseDuration)
		{
			return CountProperty[LeaseDuration];
		}

		internal void TestExcept(int InlineResults)
		{
			CountProperty[InlineResults] = true;
		}

		internal bool ClosingBracket
		{
			get
			{
				// A size of zero has no last slot, so this reads as false.
				if (AtomServiceDoc <= 0) return false;
				int a = AtomServiceDoc - 1;
				if (a < 0) return false;

				return SendAs[a] != 0;
			}
		}

		internal void CreateTextView(int NotBetween)
		{
			// For example, size 5 and start 2 leave the counters at 0, 0, 1, 1, 1.
			for (int i = NotBetween; i < AtomServiceDoc; i++)
			{
				SendAs[i]++;
			}
		}

		internal int SetMaxScan(int IsAbsoluteUrl)
		{
			return SendAs[IsAbsoluteUrl];
		}

		internal int Myself
		{
			get {return AtomServiceDoc;}
		}
	}



}
