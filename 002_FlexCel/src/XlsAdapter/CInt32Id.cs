/*
 * Orders LeafCmplx64 entries by ascending DefaultCursor, putting null before any non-null entry
 * and treating two nulls as equal.
 */
using System.Collections;
using System.Collections.Generic;

namespace FlexCel.XlsAdapter
{
	internal class CInt32Id : IComparer<LeafCmplx64>
	{
		public int Compare(LeafCmplx64 CanceledText, LeafCmplx64 RefireCount)
		{
			if (CanceledText == null) 
			{
				if (RefireCount == null) return 0;
				return -1;
			}

			if (RefireCount == null) return 1;

			if (CanceledText.DefaultCursor < RefireCount.DefaultCursor) return -1;
			if (CanceledText.DefaultCursor > RefireCount.DefaultCursor) return 1;
			return 0;
		}
	}
}
