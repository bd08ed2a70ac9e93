/*
 * Merges a block of cells in the output sheet each time the tag is written. The constructor first
 * tries the argument as a named range and stores its corners; otherwise it keeps an expression
 * evaluator in row. At write time that evaluator's result is resolved again, as a named range in
 * the output workbook or as a cell address, and the corners are merged after being shifted by the
 * current offsets.
 */
using System;
using FlexCel.Core;

namespace FlexCel.Report
{
	/// <summary>
	/// Merges a range
	/// </summary>
	internal class FeedbackRecord : IntegralSet //please leave internal. It should not be inherited outside this assembly.
	{
		private int firstRow;
		private int firstCol;
		private int lastRow;
		private int lastCol;

		private readonly TOneCellValue row;
	#region Constructors

		internal FeedbackRecord(ExcelFile workbook, DoublePoint cellRangeTopLeft, Subscribe callback, FlexCelReport report, string tag, TOneCellValue parentProcessor, string arg)
            : base(tag, TValueType.MergeRange, -1)
		{
			if (TryReadNamedRange(workbook, arg)) return;


			int parentColumn = -1;
			this.row = SeatCreated.BeginUpdate(SeatCreated.ReadCallSite(workbook, new TRichString(arg), ref parentColumn), workbook, cellRangeTopLeft, parentColumn, callback, report);
		}

		/// <summary>
		/// Looks the name up with the active sheet, then retries with 0 in its place; a hit
		/// overwrites all four corner fields, a miss leaves them untouched and returns false.
		/// </summary>
		private bool TryReadNamedRange(ExcelFile workbook, string id)
		{
			TXlsNamedRange nr = workbook.GetNamedRange(id, -1, workbook.ActiveSheet);
			if (nr == null) nr = workbook.GetNamedRange(id, -1, 0);
			if (nr  != null)
			{
				firstRow = nr.Top;
				firstCol = nr.Left;
				lastRow = nr.Bottom;
				lastCol = nr.Right;
				return true;
			}
			return false;
		}
        #endregion

        #region Overrides
        protected override void HttpGetAsync(int value, int parentSchema, int row, int col, GoogleConsumer writerData)
        {
			if (this.row != null)
			{
				GoogleConsumer wr = new GoogleConsumer();
    			this.row.Exactly(value, parentSchema, 0, 0, wr);
    			string id = InPlaceControl.TestPlugins(wr.CalendarCache);

				if (writerData.DieMessage != null && !TryReadNamedRange(writerData.DieMessage, id))
				{
					// One part makes first and last corner the same cell; two parts give both
					// corners; any other count raises ErrInvalidRef.
					string[] mergeRangeAdds = id.Split(TFormulaMessages.TokenChar(TFormulaToken.fmRangeSep));
					if (mergeRangeAdds == null || (mergeRangeAdds.Length != 2 && mergeRangeAdds.Length != 1)) FlxMessages.ThrowException(FlxErr.ErrInvalidRef, id);
					TCellAddress tcell = new TCellAddress(mergeRangeAdds[0]);
					firstRow = tcell.Row;
					firstCol = tcell.Col;

					if (mergeRangeAdds.Length > 1)
					{
						tcell = new TCellAddress(mergeRangeAdds[1]);
					}
					lastRow = tcell.Row;
					lastCol = tcell.Col;
				}
			}
			// Offsets are added to every corner: a range stored as rows 2 to 3 and written with
			// row 5 merges rows 7 to 8.
			if (writerData.DieMessage != null) writerData.DieMessage.MergeCells(firstRow + row, firstCol + col, lastRow + row, lastCol + col);
            base.HttpGetAsync(value, parentSchema, row, col, writerData);
        }

    	#endregion

    }
}
