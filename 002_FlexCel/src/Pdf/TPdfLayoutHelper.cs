/*
 * Collects, for one sheet page, the numbers that make up its tagged structure and passes them to
 * an IPdfTagger. GrantTypes keeps ranges of child numbers as _Source start and count pairs, plus
 * an optional TypeParameters when rowsPerBig is above zero. FatalTest records per-row ranges into
 * that table. FindIdMember then emits the TR and Table tags first, then the sheet's own tag. The
 * numbers chain: each TR passes as its second argument the number its Table is added with, and
 * each Table passes MessageQueue, the number the sheet tag is added with.
 */
using System.Collections.Generic;

namespace FlexCel.Pdf
{
	internal struct _Source
	{
		public readonly int UserFollow;
		public readonly int CSharp;
		public _Source(int start, int count)
		{
			UserFollow = start;
			CSharp = count;
		}
	}

	internal class GrantTypes
	{
	// ReSharper disable UnaccessedField.Global
		public readonly int MessageQueue;
		private readonly TypeParameters TableTag;
        private readonly FlexCel.Core.TSheetType SheetType;
		// ReSharper restore UnaccessedField.Global


		public  List<_Source> HeadOfTf = new List<_Source>();

		/// <summary>
		/// TableTag is created only when rowsPerBig is above zero. Without it, the sheet's kids are
		/// just the recorded ranges.
		/// </summary>
		internal GrantTypes(int pageIndex, int rowsPerBig, int totalRows, int rowsPerBigH, int colsPerBigW, bool colsWider, FlexCel.Core.TSheetType sheetType) 
		{
			MessageQueue = pageIndex;
			SheetType = sheetType;
			if (rowsPerBig > 0)
				TableTag = new TypeParameters (rowsPerBig, totalRows, rowsPerBigH, colsPerBigW, colsWider);
		}

		internal void DatePartial(_Source entry)
		{
            HeadOfTf.Add(entry);
		}

		/// <summary>
		/// Rescale runs first so that every TR and Table tag is added before the sheet tag that
		/// lists the Table numbers among its kids.
		/// </summary>
		internal void FindIdMember(int perItemIndex, IPdfTagger tagger)
		{
            if (TableTag != null) TableTag.Rescale(MessageQueue, tagger);
			tagger.AddStructTag(MessageQueue, perItemIndex, GetKids(), GetSheetTagName(), null);
		}

        private string GetSheetTagName()
        {
			switch (SheetType)
			{
				case Core.TSheetType.Chart:
					return "Chartsheet";
				case Core.TSheetType.Dialog:
					return "Dialogsheet";
				case Core.TSheetType.Macro:
					return "Macrosheet";
				case Core.TSheetType.Other:
				// Other and any value not listed fall back to "Worksheet".
				default:
					return "Worksheet";
			}
		}

		/// <summary>
		/// Yields the table numbers first, then every range expanded. For example, with no table
		/// and ranges (10, 3) and (20, 2), it yields 10, 11, 12, 20, 21.
		/// </summary>
		private IEnumerable<int> GetKids()
		{
            if (TableTag != null)
				for (int i = 0; i < TableTag.Isflat32; i++)
              	   yield return TableTag.RemovedIn3 + i;

			for (int i = 0; i < HeadOfTf.Count; i++)
              for (int k = 0; k < HeadOfTf[i].CSharp; k++)
				yield return HeadOfTf[i].UserFollow + k;
		}

		internal int GetCsrfToken()
		{
			// This requires a table: when Interfaces is false, TableTag is null and this line
			// throws.
			return TableTag.UnprotectThunk;
		}

		public bool Interfaces
		{
			get
			{
				return TableTag != null;
			}
		}

		internal void FatalTest(int i, int rowsPerBig, int count)
		{
			// Zero-length ranges and pages without a table are ignored.
			if (count == 0 || TableTag == null) return;
			TableTag.InitObj3(i, rowsPerBig, count);
		}

	}

	internal class TypeParameters
	{
	// ReSharper disable UnaccessedField.Global
		public readonly int RemovedIn3;
		public readonly int Isflat32;
		public readonly int UnprotectThunk;
		public readonly int OptionPages;
		// ReSharper restore UnaccessedField.Global
		private readonly List<_Source>[] RowRanges;

		public TypeParameters(int rowsPerBig, int totalRows, int rowsPerBigH, int colsPerBigW, bool colsWider)
		{
			RemovedIn3 = rowsPerBig;
			// Isflat32 is how many Table tags Rescale adds, and RowRanges.Length is how many TR
			// tags.
			Isflat32 = totalRows;
			UnprotectThunk = rowsPerBigH;
			RowRanges = new List<_Source>[colsPerBigW];
			OptionPages = Test2x0x0(colsWider);
		}

		internal void Rescale(int pageIndex, IPdfTagger pdfTagger)
		{
			int rowCount = RowCount();

			for (int r = 0; r < rowCount; r++)
			{
				// Row r hangs under table r / OptionPages. With OptionPages at 8000, row 8500 goes
				// under RemovedIn3 + 1, so Isflat32 must be large enough to cover every row's
				// table.
				pdfTagger.AddStructTag(UnprotectThunk + r, RemovedIn3 + r / OptionPages, GetRowKids(r), "TR", null);
			}

			for (int i = 0; i < Isflat32; i++)
			{
				pdfTagger.AddStructTag(RemovedIn3 + i, pageIndex, GetTableRows(rowCount, i), "Table", null);
			}
		}

		private int RowCount()
		{
			return RowRanges.Length;
		}

		private IEnumerable<int> GetRowKids(int line)
        {
			if (RowRanges[line] == null)
				yield break;

			for (int i = 0; i < RowRanges[line].Count; i++)
			{
                var rng = RowRanges[line][i];
               
                for (int k = 0; k < rng.CSharp; k++)
				{
					yield return rng.UserFollow + k;
				}
			}
        }

		private IEnumerable<int> GetTableRows(int maxRows, int col)
		{
			// Table col owns rows col * OptionPages up to (col + 1) * OptionPages, clipped to
			// maxRows. For example, with OptionPages at 8000 and 20000 rows, col 2 yields rows
			// 16000 to 19999.
			int xmaxRow = (col + 1)*OptionPages;
			if (xmaxRow > maxRows) xmaxRow = maxRows;
			for (int i = col * OptionPages; i < xmaxRow; i++)
			{
				yield return UnprotectThunk + i;
			}
		}

        internal void InitObj3(int i, int localRow, int value)
		{
			// localRow is 1-based and must be between 1 and RowRanges.Length. A row's list is
			// created on its first range.
			if (RowRanges[localRow - 1] == null) RowRanges[localRow - 1] = new List<_Source>();
			RowRanges[localRow - 1].Add(new _Source(i, value));
		}

		internal static int Test2x0x0(bool colsWider)
		{
			// Wide column layouts put 8000 rows in each Table. Otherwise a single Table takes all
			// rows.
			if (colsWider) return 8000;
			return int.MaxValue ;
		}
    }
}
