/*
 * Pastes a named range from an included workbook into the report output at this tag's cell.
 * Adjust2 loads the include through the DelayedOption and resolves the range, using the whole
 * active sheet when no name is set. It inserts space one row or column short of the range's size
 * with TRangeCopyMode.None and records that shift on the CookieValue. CorrectSizes then copies row
 * heights and column formats, and only then are the cells copied, with a NoneRight or NoneDown
 * mode so nothing more is inserted. The include's type, handed to the base class, picks the insert
 * mode and so whether space grows rightwards or downwards.
 */
using FlexCel.Core;

namespace FlexCel.Report
{
	internal class ConstantExpr: ProxyGenerator
	{
		private DelayedOption _Option;
		private bool _PasteSizeProp;
		private bool _ExpandColumns;

		/// <summary>
		/// The option's include type becomes the base's NanoContainer, so FlxInsertMode follows the
		/// include; AExpandRows is kept as _PasteSizeProp.
		/// </summary>
		internal ConstantExpr(DelayedOption AOption, int ARow, int ACol, bool AExpandRows, bool AExpandColumns)
			: base(AOption.UseV1MD5, ARow, ACol)
		{
			_Option = AOption;
			_ExpandColumns = AExpandColumns;
			_PasteSizeProp = AExpandRows;
		}

		internal override void Adjust2(ExcelFile AXlsFile, FieldReference AFieldReference, CookieValue ACv)
		{
			// Run opens a new workbook from the buffered bytes on every call.
			ExcelFile IncludeFile = _Option.Run();

			TXlsNamedRange OutRg = IncludeFile.GetNamedRange(_Option.IsInternal, -1);
			OutRg = DelayedOption.IsStale(_Option.IsInternal, IncludeFile, OutRg);

			if (OutRg == null) FlxMessages.ThrowException(FlxErr.ErrCantFindNamedRange, _Option.IsInternal);
			if (OutRg.SheetIndex < 1) FlxMessages.ThrowException(FlxErr.ErrInvalidName, _Option.IsInternal);

			// The height and format reads and the final copy all use IncludeFile.ActiveSheet, so
			// the range's sheet has to be selected first.
			IncludeFile.ActiveSheet = OutRg.SheetIndex;

			if (FlxInsertMode == TFlxInsertMode.ShiftColRight || FlxInsertMode == TFlxInsertMode.ShiftRangeRight)
			{
				// One column fewer than the range is inserted: Left 3, Right 6 gives DestRange
				// columns 3 to 5, so 3 columns open at the destination and the later copy of all 4
				// columns starts there. A one-column range inserts nothing.
				TXlsCellRange DestRange = new TXlsCellRange(OutRg.Top, OutRg.Left, OutRg.Bottom, OutRg.Right - 1);
				if (FlxInsertMode == TFlxInsertMode.ShiftColRight)
				{
					DestRange.Top = 1;
					DestRange.Bottom = FlxConsts.Max_Rows + 1;
				}

				if (OutRg.Left < OutRg.Right)
				{
					// ShiftColRight inserts whole columns, so the insert starts at row 1 and
					// DestRange spans every row.
					int row = Iteration + AFieldReference._StartRow;
					if (FlxInsertMode == TFlxInsertMode.ShiftColRight) row = 1;
					AXlsFile.InsertAndCopyRange(DestRange, row, OutputProp + AFieldReference._BaseColumn, 1, FlxInsertMode, TRangeCopyMode.None);
					if (ACv != null)
					{
						// Records the added columns, over the rows the range covers, on the
						// parent's column forwarder and on this range's counters.
						ACv.AddPageToDataSourceCountChange(DestRange.ColCount, Iteration + AFieldReference._StartRow, Iteration + AFieldReference._StartRow + DestRange.RowCount, AFieldReference._StartRow);
						ACv._OpCodeShortcutShiftAlt += DestRange.ColCount;
					}
				}
				CorrectSizes(AXlsFile, AFieldReference, IncludeFile, OutRg);
				if (OutRg.Left <= OutRg.Right)
				{
					AXlsFile.InsertAndCopyRange(OutRg, Iteration + AFieldReference._StartRow, OutputProp + AFieldReference._BaseColumn, 1, TFlxInsertMode.NoneRight, TRangeCopyMode.AllIncludingDontMoveAndSizeObjects, IncludeFile, IncludeFile.ActiveSheet);
				}
			}
			else
			{
				// Every other mode is handled downwards in the same way: Top 2, Bottom 5 inserts 3
				// rows, while Top 2, Bottom 2 inserts none.
				TXlsCellRange DestRange = new TXlsCellRange(OutRg.Top, OutRg.Left, OutRg.Bottom - 1, OutRg.Right);
				if (FlxInsertMode == TFlxInsertMode.ShiftRowDown)
				{
					DestRange.Left = 1;
					DestRange.Right = FlxConsts.Max_Columns + 1;
				}
				
				if (OutRg.Top < OutRg.Bottom)
				{
					int col = OutputProp + AFieldReference._BaseColumn;
					if (FlxInsertMode == TFlxInsertMode.ShiftRowDown) col = 1;
					AXlsFile.InsertAndCopyRange(DestRange, Iteration + AFieldReference._StartRow, col, 1, FlxInsertMode, TRangeCopyMode.None);
					if (ACv != null)
					{
						ACv.AddPageTo(DestRange.RowCount, OutputProp + AFieldReference._BaseColumn, OutputProp + AFieldReference._BaseColumn + DestRange.ColCount, AFieldReference._BaseColumn);
						ACv._OpCodeShortcutMacroAlt += DestRange.RowCount;
					}
				}
				CorrectSizes(AXlsFile, AFieldReference, IncludeFile, OutRg);
				if (OutRg.Top <= OutRg.Bottom)
				{
					AXlsFile.InsertAndCopyRange(OutRg, Iteration + AFieldReference._StartRow, OutputProp + AFieldReference._BaseColumn, 1, TFlxInsertMode.NoneDown, TRangeCopyMode.AllIncludingDontMoveAndSizeObjects, IncludeFile, IncludeFile.ActiveSheet);
				}
			}
		}

		/// <summary>
		/// We don't want the sizes to change when inserting a row/col. To do this, we capture the sizes and then we correct them.
		/// </summary>
		private void CorrectSizes(ExcelFile AXlsFile, FieldReference AFieldReference, ExcelFile IncludeFile, TXlsCellRange OutRg)
		{
			// Column formats are copied when columns expand, or for whole-column inserts whose
			// range doesn't span every row.
			if (_ExpandColumns || FlxInsertMode == TFlxInsertMode.ShiftColRight && (OutRg.Top > 1 || OutRg.Bottom < FlxConsts.Max_Rows + 1))
			{
				AXlsFile.CopyColFormats(IncludeFile, IncludeFile.ActiveSheet, OutRg.Left, _Col + AFieldReference._BaseColumn, OutRg.ColCount);
			}

			if (_PasteSizeProp || FlxInsertMode == TFlxInsertMode.ShiftRowDown && (OutRg.Left > 1 || OutRg.Right < FlxConsts.Max_Columns + 1))
			{
				// Every row of the include, Bottom included, is copied; rows with nothing in them keep
				// the output's own height and format.
				for(int r = OutRg.Top; r <= OutRg.Bottom; r++)
				{
					if (!IncludeFile.IsEmptyRow(r))
					{
						// Maps include row r to the output: with Top 5, r 7, Iteration 2 and
						// _StartRow 10 the row is 7 - 5 + 2 + 10 = 14.
						int Row1 = r - OutRg.Top + Iteration + AFieldReference._StartRow;
						AXlsFile.SetRowHeight(Row1, IncludeFile.GetRowHeight(r));
						AXlsFile.SetRowOptions(Row1, IncludeFile.GetRowOptions(r));

						int Format = IncludeFile.GetRowFormat(r);
						if (Format >= 0)
						{
							TFlxFormat f = IncludeFile.GetFormat(Format);
							f.LinkedStyle.AutomaticChoose = false;
							AXlsFile.SetRowFormat(Row1, AXlsFile.AddFormat(f));
						}

						// Row1 + 1 would pass the last sheet row, so the last row gets no
						// keep-together setting.
						if (Row1 + 1 <= FlxConsts.Max_Rows)
						{
							AXlsFile.KeepRowsTogether(Row1, Row1+1, IncludeFile.GetKeepRowsTogether(r), true);
						}
					}
				}
			}
		}
	}
}
