/*
 * Collects, for each row, lists of consecutive id ranges and then emits structure tags through an
 * IPdfTagger. Capitalize records the ranges, and Base64Encode writes one "TR" tag per row plus
 * "Table" tags that group rows. Rows are grouped in blocks of ActiveArgument: 8000 when the
 * constructor flag is set, otherwise int.MaxValue, which keeps every row in a single group. Each
 * row tag is parented to TimerHandle + r / ActiveArgument, so row 8001 with a group size of 8000
 * goes under TimerHandle + 1.
 */
using System.Collections.Generic;

namespace FlexCel.Pdf
{
	internal class ArgumentSource
	{
		internal void Base64Encode(int idTable, IPdfTagger TS)
		{
			int RowsPerPage = RecordHandled();

			for (int r = 0; r < RowsPerPage; r++)
			{
				// The row tag's children are the ids expanded from that row's ranges, and its own
				// id is HasSecurity + r.
				TS.AddStructTag(HasSecurity + r, TimerHandle + (r / ActiveArgument), GetRequestId(r), "TR");
			}

			for (int c = 0; c < EnclosingClass; c++)
			{
				TS.AddStructTag(TimerHandle + c, idTable, JValueEquals(RowsPerPage, c), "Table");
			}
		}

		private int RecordHandled() 
		{
			return OriginalEnd.Length;
		}

		private IEnumerable<int> GetRequestId(int PerRowIndex)
		{
			List<CompatMixins> offsets = OriginalEnd[PerRowIndex];
			// A row that never received a range stays null and yields no children.
			if (offsets == null) yield break;
			foreach (CompatMixins cp in offsets)
				for (int i = 0; i < cp.MaxYear; i++)
					yield return cp.ForkedReader + i;
		
		}

		private IEnumerable<int> JValueEquals(int RowCount, int RowIndex)
		{
			// The group's rows are clipped to RowCount. With RowCount 20000, a group size of 8000
			// and RowIndex 2, this yields ids HasSecurity+16000 through HasSecurity+19999. A group
			// starting past RowCount yields none.
			int MaxRow = (RowIndex + 1) * ActiveArgument;
			if (MaxRow > RowCount) MaxRow = RowCount;
			
			for (int x = RowIndex * ActiveArgument; x < MaxRow; x ++)
				yield return HasSecurity + x;
		}

		internal void Capitalize(int MethodFlags, int rk, int ValueIUser)
		{
			// rk is 1-based. The list is created only when the first range arrives for that row.
			if (OriginalEnd[rk - 1] == null) OriginalEnd[rk - 1] = new List<CompatMixins>();
			OriginalEnd[rk - 1].Add(new CompatMixins(MethodFlags, ValueIUser));
		}

		internal static int TestAsInt32(bool BlockStack)
		{
			if (BlockStack) return 8000;
			return int.MaxValue;
		}

		public readonly int TimerHandle;
		public readonly int EnclosingClass;
		public readonly int HasSecurity;


		private List<CompatMixins>[] OriginalEnd;

		public readonly int ActiveArgument;

		public ArgumentSource(int SdNr,int RowCount, int FirstTr, int TableCount, bool p)
		{
			this.TimerHandle = SdNr;
			this.EnclosingClass = RowCount;
			this.HasSecurity = FirstTr;

			OriginalEnd = new List<CompatMixins>[TableCount];
			ActiveArgument = TestAsInt32(p);
		}
	}
}
