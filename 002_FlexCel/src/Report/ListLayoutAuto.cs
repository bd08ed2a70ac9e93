/*
 * Fills a report area from a named range in a second workbook. It finds the range, makes room in
 * the target sheet by inserting cells to the right or below according to ActiveArgument, copies
 * column or row formats, then copies the range's contents and objects. Target coordinates are the
 * base position AddToDo and RatingSignals plus the row and column offsets from the ValidateResult.
 */
using FlexCel.Core;

namespace FlexCel.Report
{
 internal class ListLayoutAuto: BufferPage
{
	#region Private Fields
	private readonly _Child FieldParts;
	private readonly bool DeadThread;
	private readonly bool Signaled;
	#endregion

	/// <summary>
	/// Latitude turns on row format copying in BeginObject and StartOffset turns on column format
	/// copying.
	/// </summary>
	internal ListLayoutAuto(_Child IsDeleted, int DocumentHeight, int FallbackValue, bool Latitude, bool StartOffset)
		:base(IsDeleted.Referrer, DocumentHeight, FallbackValue, DocumentHeight, FallbackValue)
	{
		FieldParts = IsDeleted;
		Signaled = Latitude;
		DeadThread = StartOffset;
	}

	internal override void ToString2(ExcelFile Negate, ValidateResult Stepper, Charge HomePath)
	{
		ExcelFile RecentFile = FieldParts.Run();
		TXlsNamedRange DateDete = RecentFile.GetNamedRange(FieldParts.ThirdItem, -1);
		// DoInit may substitute another range for the lookup result; a missing range, or one whose
		// sheet index is below 1, raises an error.
		DateDete = _Child.DoInit(FieldParts.ThirdItem, RecentFile, DateDete);
		if (DateDete == null) FlxMessages.ThrowException(FlxErr.ErrCantFindNamedRange, FieldParts.ThirdItem);
        if (DateDete.SheetIndex < 1) FlxMessages.ThrowException(FlxErr.ErrInvalidName, FieldParts.ThirdItem);

		RecentFile.ActiveSheet = DateDete.SheetIndex;
		if (ActiveArgument == TFlxInsertMode.ShiftColRight || ActiveArgument == TFlxInsertMode.ShiftRangeRight)
		{
			// The inserted block is one column narrower than the source, so source columns 2 to 5
			// insert columns 2 to 4, three columns.
			TXlsCellRange SiteRank = new TXlsCellRange(DateDete.Top, DateDete.Left, DateDete.Bottom, DateDete.Right - 1);
			if (ActiveArgument == TFlxInsertMode.ShiftColRight) 
			{
				// With ShiftColRight the block spans every row, so whole columns move.
				SiteRank.Top = 1;
				SiteRank.Bottom = FlxConsts.Max_Rows + 1;
			}
			// Insertion happens only when the range is wider than one column, since a one-column
			// range leaves zero columns to insert.
			if (DateDete.Left <= DateDete.Right && DateDete.Left < DateDete.Right)
			{
				int sourceRow = AddToDo + Stepper.ReceivePort;
				// For whole-column shifts the source row is 1, where the block starts.
				if (ActiveArgument == TFlxInsertMode.ShiftColRight) sourceRow = 1;
				Negate.InsertAndCopyRange(SiteRank, sourceRow, RatingSignals + Stepper.Native, 1, ActiveArgument, TRangeCopyMode.None);
				if (FieldParts.HalfEven != null)
				{
					// HalfEven receives the inserted column count and the affected target rows,
					// and its KeywordList grows by that count.
					FieldParts.HalfEven.GenerateProcId(SiteRank.ColCount, AddToDo + Stepper.ReceivePort, AddToDo + Stepper.ReceivePort + SiteRank.RowCount - 1, Stepper.ReceivePort);
					FieldParts.HalfEven.KeywordList += SiteRank.ColCount;
				}
			}
			// Formats are copied before contents, into the space just made.
			BeginObject(Negate, Stepper, RecentFile, DateDete);
			// NoneRight copies the whole range, objects included, without inserting again.
			if (DateDete.Left <= DateDete.Right) Negate.InsertAndCopyRange(DateDete, AddToDo + Stepper.ReceivePort, RatingSignals + Stepper.Native, 1, TFlxInsertMode.NoneRight, TRangeCopyMode.AllIncludingDontMoveAndSizeObjects, RecentFile, RecentFile.ActiveSheet);
		}
		else
		{
			// This branch mirrors the column branch: the block is one row shorter than the source,
			// spans every column for ShiftRowDown, and HalfEven's Filter3 grows by the inserted
			// row count.
			TXlsCellRange DateRangeType = new TXlsCellRange(DateDete.Top, DateDete.Left, DateDete.Bottom -1, DateDete.Right);
			if (ActiveArgument == TFlxInsertMode.ShiftRowDown)
			{
				DateRangeType.Left = 1;
				DateRangeType.Right = FlxConsts.Max_Columns + 1;
			}
			if (DateDete.Top <= DateDete.Bottom && DateDete.Top < DateDete.Bottom)
			{
				int sourceCol = RatingSignals + Stepper.Native;
				if (ActiveArgument == TFlxInsertMode.ShiftRowDown) sourceCol = 1;
				Negate.InsertAndCopyRange(DateRangeType, AddToDo + Stepper.ReceivePort, sourceCol, 1, ActiveArgument, TRangeCopyMode.None);
				if (FieldParts.HalfEven != null)
				{
					FieldParts.HalfEven.SetContentType(DateRangeType.RowCount, RatingSignals + Stepper.Native, RatingSignals + Stepper.Native + DateRangeType.ColCount - 1, Stepper.Native);
					FieldParts.HalfEven.Filter3 += DateRangeType.RowCount;
				}
			}
			BeginObject(Negate, Stepper, RecentFile, DateDete);
			if (DateDete.Top <= DateDete.Bottom && DateDete.Left <= DateDete.Right && DateDete.Top > 0 && DateDete.Left > 0) Negate.InsertAndCopyRange(DateDete, AddToDo + Stepper.ReceivePort, RatingSignals + Stepper.Native, 1, TFlxInsertMode.NoneDown, TRangeCopyMode.AllIncludingDontMoveAndSizeObjects, RecentFile, RecentFile.ActiveSheet);
		}
	}

	private void BeginObject(ExcelFile String3, ValidateResult Business, ExcelFile NumberScanned, TXlsCellRange DateRangeType)
	{
		// && binds tighter than ||, so column formats are copied when DeadThread is set, or for a
		// ShiftColRight range that does not cover every row.
		if (DeadThread || ActiveArgument == TFlxInsertMode.ShiftColRight && (DateRangeType.Top > 1 || DateRangeType.Bottom < FlxConsts.Max_Rows + 1))
			String3.CopyColFormats(NumberScanned, NumberScanned.ActiveSheet, DateRangeType.Left, RatingSignals + Business.Native, DateRangeType.ColCount);

		if (Signaled || ActiveArgument == TFlxInsertMode.ShiftRowDown && (DateRangeType.Left > 1 || DateRangeType.Right < FlxConsts.Max_Columns + 1))
		{
            // Only non-empty source rows are copied. With Top 10, AddToDo 20 and an offset of 3,
            // row 12 maps to 12 - 10 + 23 = 25.
            for (int r = DateRangeType.Top; r <= DateRangeType.Bottom; r++)
            {
                if (!NumberScanned.IsEmptyRow(r))
                {
                    int newRow = r - DateRangeType.Top + AddToDo + Business.ReceivePort;
                    String3.SetRowHeight(newRow, NumberScanned.GetRowHeight(r));
                    String3.SetRowOptions(newRow, NumberScanned.GetRowOptions(r));
                    int fmt = NumberScanned.GetRowFormat(r);
                    if (fmt >= 0) 
                    {
                        TFlxFormat frm = NumberScanned.GetFormat(fmt);
                        // AutomaticChoose is cleared on the copied format before the format is
                        // added to the target file.
                        frm.LinkedStyle.AutomaticChoose = false;
                        String3.SetRowFormat(newRow, String3.AddFormat(frm));
                    }
                    // Keep-together links each row to the next one, so the last allowed row has no
                    // next row to link.
                    if (newRow + 1 <= FlxConsts.Max_Rows) String3.KeepRowsTogether(newRow, newRow + 1, NumberScanned.GetKeepRowsTogether(r), true);
                }
            }
		}
	}
}
}
