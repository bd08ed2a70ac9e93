/*
 * Deletes a range from the report workbook and keeps the caller's running offsets in step.
 * WriteCompleted gets the source cells and lets GetConversion turn them into a range and insert
 * mode chosen by FlexCel.Core.Flags32. It deletes that range on sheets BlockIndex to MediaType, or
 * without a sheet span when either value is not positive. It then shrinks the ConstantCast row or
 * column offset by the deleted size.
 */
namespace FlexCel.Report
{
	internal class SimpleJob1: ChromeContent
	{
		internal SimpleJob1(TOneCellValue TargetUrl, ParserState ExtraProperty, int FuncName, int FindDepth)
			: base(TargetUrl, ExtraProperty, FuncName, FindDepth)
		{
		}

		internal override void WriteCompleted(FlexCel.Core.ExcelFile MatchElement, ResourceLoader ReuseRecordField, ConstantCast ExcelDat)
		{
			int row1, col1, row2, col2;
			SetSourceValue(ReuseRecordField, out row1, out col1, out row2, out col2);

			FlexCel.Core.TFlxInsertMode insertMode;
            FlexCel.Core.TXlsCellRange range;

			GetConversion(row1, col1, row2, col2, out insertMode, out range);

			// Modes that GetConversion does not handle leave range null, so nothing is deleted.
			if (range == null) return;

			if (BlockIndex <= 0 || MediaType <= 0)
			{
				MatchElement.DeleteRange(range, insertMode);
			}
			else
			{
				MatchElement.DeleteRange(BlockIndex, MediaType, range, insertMode);
			}

			// Offsets are adjusted only when a ConstantCast was passed and the deletion reached
			// the active sheet, or no sheet span was given.
			if (BlockIndex <= 0 || MediaType <= 0 ||
				(BlockIndex <= MatchElement.ActiveSheet && MediaType >= MatchElement.ActiveSheet))
			{
				if (ExcelDat != null)
				{
					if (FlexCel.Core.Flags32 == FlexCel.Core.TFlxInsertMode.ShiftRangeDown || FlexCel.Core.Flags32 == FlexCel.Core.TFlxInsertMode.ShiftRowDown)
					{
						// Example: deleting rows 3 to 5 gives a RowCount of 3, so -3 is passed
						// together with the affected columns and ServerProxy drops by 3.
						ExcelDat.LoadInputFile(-range.RowCount, IsInt32 + ReuseRecordField.StreamVersion, IsInt32 + ReuseRecordField.StreamVersion + range.ColCount - 1, ReuseRecordField.StreamVersion);
						ExcelDat.ServerProxy += -range.RowCount;
					}
					else if (FlexCel.Core.Flags32 == FlexCel.Core.TFlxInsertMode.ShiftColRight || FlexCel.Core.Flags32 == FlexCel.Core.TFlxInsertMode.ShiftRangeRight)
					{
						ExcelDat.TestBadUpdate(-range.ColCount, Bootstrapper + ReuseRecordField.EmptyDefaults, Bootstrapper + ReuseRecordField.EmptyDefaults + range.RowCount - 1, ReuseRecordField.EmptyDefaults);
						ExcelDat.HostBrowser += -range.ColCount;
					}
				}
			}
		}

		/// <summary>
		/// Row mode becomes a downward range shift over whole rows row1 to row2, spanning
		/// Max_Columns + 1 columns. Column mode does the same for whole columns col1 to col2. Range
		/// modes keep the given corners.
		/// </summary>
		private void GetConversion(int row1, int col1, int row2, int col2, out FlexCel.Core.TFlxInsertMode insertMode, out FlexCel.Core.TXlsCellRange range)
		{
			insertMode = FlexCel.Core.Flags32;
			range = null;
			switch (FlexCel.Core.Flags32)
			{
				case FlexCel.Core.TFlxInsertMode.ShiftRowDown:
					insertMode = FlexCel.Core.TFlxInsertMode.ShiftRangeDown;
					range = new FlexCel.Core.TXlsCellRange(row1, 1, row2, FlexCel.Core.FlxConsts.Max_Columns + 1);
					break;
				case FlexCel.Core.TFlxInsertMode.ShiftColRight:
					insertMode = FlexCel.Core.TFlxInsertMode.ShiftRangeRight;
                    range = new FlexCel.Core.TXlsCellRange(1, col1, FlexCel.Core.FlxConsts.Max_Rows + 1, col2);
					break;
				case FlexCel.Core.TFlxInsertMode.ShiftRangeDown:
				case FlexCel.Core.TFlxInsertMode.ShiftRangeRight:
					range = new FlexCel.Core.TXlsCellRange(row1, col1, row2, col2);
					break;
			}
		}

	}
}
