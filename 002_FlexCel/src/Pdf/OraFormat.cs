/*
 * Computes a total width for a sequence of integer codes. Each code's width is read from
 * FileChunks, clamped into range, and scaled by 1000/BreakBefore. When IsCLSCompliant is set, an
 * adjacent pair adds a value from IsNestedFamily. A code flagged in DirectionToken adds nothing.
 */
using FlexCel.Core;

namespace FlexCel.Pdf
{
	internal static class OraFormat
	{
		public static uint ListViews(long BottomPadding, long Optimization)
		{
			// Puts the first value in the high 16 bits: (65, 86) gives 65 * 65536 + 86 = 4259926.
			return (uint)(BottomPadding << 16) + (uint)Optimization;
		}

		public static int BuildNew(int RequestResults, int[] InKeyword)
		{
			// Out-of-range indices clamp to the ends: 300 on a 256-entry table reads entry 255,
			// and an empty table returns 0.
			if (RequestResults >= InKeyword.Length) RequestResults = InKeyword.Length - 1;
			if (RequestResults < 0) RequestResults = 0;
			return RequestResults >= InKeyword.Length ? 0 : InKeyword[RequestResults];
		}

		public static double AddEdgeToSEL(int[] GetIsSpecified, bool IsCLSCompliant, int[] FileChunks, ServiceFactory IsNestedFamily, double BreakBefore, bool[] DirectionToken)
		{
			double total = 0;
			if (GetIsSpecified.Length == 0) return total;

			int last = GetIsSpecified[0];
			if (!DirectionToken[0]) 
				total += BuildNew(last, FileChunks) * 1000.0 / BreakBefore;
			for (int i = 1; i < GetIsSpecified.Length; i++)
			{
				int current = GetIsSpecified[i];
				double kern = 0; 
				uint pairCode = ListViews(last, current);
				// The pair key uses the previous code even when that code was flagged and added
				// nothing.
				if (IsCLSCompliant && IsNestedFamily != null && IsNestedFamily.ContainsKey(pairCode))
				{
					kern = IsNestedFamily[pairCode] * 1000.0 / BreakBefore;
				}
				if (!DirectionToken[i]) 
					total += ((double)BuildNew(current, FileChunks)) * 1000.0 / BreakBefore + kern;
				last = current;
			}
			return total;
		}

	}
}
