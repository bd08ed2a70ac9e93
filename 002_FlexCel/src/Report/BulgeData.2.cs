/*
 * Places a block from an included workbook into the destination sheet. GetPermissions opens the
 * include through UShortConstant.Run and looks up its named range, or the whole active sheet when
 * no name is set. It first inserts empty cells one column or row fewer than the range, then copies
 * column and row formats through AllColSpan, and finally copies the range with its contents and
 * objects over that space. FontFamily decides whether the block grows sideways or downward, and
 * the include's node is told about the inserted cells.
 */
using FlexCel.Core;
using FlexCel.XlsAdapter;

namespace FlexCel.Report
{
	internal class BulgeData : TenantType
	{
		[FlexCel.Core.Borrower]
		private readonly UShortConstant sourceFile;
		private readonly bool growRow;
		private readonly bool growCol;

		/// <summary>
		/// rowCount and colCount go to the base both as the position (TextBox, SetType) and as the
		/// size; growRow and growCol only feed AllColSpan.
		/// </summary>
		internal BulgeData(UShortConstant sourceFile, int rowCount, int colCount, bool growRow, bool growCol):
			base(sourceFile.SqlServer, rowCount, colCount, rowCount, colCount)
		{
			this.sourceFile = sourceFile;

			this.growCol = growCol;
			this.growRow = growRow;
		}

		internal override void GetPermissions(ExcelFile destinationFile, VariableSlot displacement, PullOperation parentNode)
		{
			ExcelFile sourceFile = this.sourceFile.Run();

			// When the include has no name, ReducedFrom swaps in a range covering the whole active
			// sheet, so the null check below fails only for a name missing from the file.
			TXlsNamedRange namedRange = sourceFile.GetNamedRange(this.sourceFile.NamespaceURI, -1);
			namedRange = UShortConstant.ReducedFrom(this.sourceFile.NamespaceURI, sourceFile, namedRange);

			if (namedRange == null)
			{
				FlxMessages.ThrowException(FlxErr.ErrCantFindNamedRange, this.sourceFile.NamespaceURI);
			}

			if (namedRange.SheetIndex < 1)
			{
				FlxMessages.ThrowException(FlxErr.ErrInvalidName, this.sourceFile.NamespaceURI);
			}

			sourceFile.ActiveSheet = namedRange.SheetIndex;

			// Column-wise modes. For example, named range B2:E5 has 4 columns, so tempRange B2:D5
			// inserts 3 columns at the target; the later copy of all 4 columns fills the target
			// column plus the 3 new ones.
			if (FontFamily == TFlxInsertMode.ShiftColRight || FontFamily == TFlxInsertMode.ShiftRangeRight)
			{
				var tempRange = new TXlsCellRange(namedRange.Top, namedRange.Left, namedRange.Bottom, namedRange.Right - 1);

				if (FontFamily == TFlxInsertMode.ShiftColRight)
				{
					// ShiftColRight inserts whole columns, so the range is stretched over every
					// row and the insert starts at row 1.
					tempRange.Top = 1;
					tempRange.Bottom = FlxConsts.Max_Rows + 1;
				}


				if (namedRange.Left <= namedRange.Right && namedRange.Left < namedRange.Right)
				{
					// The destination is the block's own row and column plus the displacement's
					// start row (ScrollViewer) and start column (ScrollExtent); for example, 3 +
					// 10 gives row 13.
					int rightCol = TextBox + displacement.ScrollViewer;
					if (FontFamily == TFlxInsertMode.ShiftColRight) rightCol = 1;
					destinationFile.InsertAndCopyRange(tempRange, rightCol, SetType + displacement.ScrollExtent, 1, FontFamily, TRangeCopyMode.None);
					if (this.sourceFile.TypeConverter != null)
					{
						// Passes the inserted column count and the destination row span to the
						// include's node, then adds that count to its Exclamation.
						this.sourceFile.TypeConverter.MultipleTags(tempRange.ColCount, TextBox + displacement.ScrollViewer, TextBox + displacement.ScrollViewer + tempRange.RowCount - 1, displacement.ScrollViewer);
						this.sourceFile.TypeConverter.Exclamation += tempRange.ColCount;
					}
				}

				AllColSpan(destinationFile, displacement, sourceFile, namedRange);

				if (namedRange.Left <= namedRange.Right)
				{
					destinationFile.InsertAndCopyRange(namedRange, TextBox + displacement.ScrollViewer, SetType + displacement.ScrollExtent, 1, TFlxInsertMode.NoneRight, TRangeCopyMode.AllIncludingDontMoveAndSizeObjects, sourceFile, sourceFile.ActiveSheet);
				}

			}
			else
			{
				// Mirrors the branch above: tempRange drops the last row, and ShiftRowDown widens
				// it to every column so whole rows are inserted from column 1.
				var tempRange = new TXlsCellRange(namedRange.Top, namedRange.Left, namedRange.Bottom - 1, namedRange.Right);

				if (FontFamily == TFlxInsertMode.ShiftRowDown)
				{
					tempRange.Left = 1;
					tempRange.Right = FlxConsts.Max_Columns + 1;
				}

				if (namedRange.Top <= namedRange.Bottom && namedRange.Top < namedRange.Bottom)
				{
					int bottomRow = SetType + displacement.ScrollExtent;
					if (FontFamily == TFlxInsertMode.ShiftRowDown) bottomRow = 1;
					destinationFile.InsertAndCopyRange(tempRange, TextBox + displacement.ScrollViewer, bottomRow, 1, FontFamily, TRangeCopyMode.None);
					if (this.sourceFile.TypeConverter != null)
					{
						this.sourceFile.TypeConverter.NewAlpha(tempRange.RowCount, SetType + displacement.ScrollExtent, SetType + displacement.ScrollExtent + tempRange.ColCount - 1, displacement.ScrollExtent);
						this.sourceFile.TypeConverter.Subscription += tempRange.RowCount;
					}
				}

				AllColSpan(destinationFile, displacement, sourceFile, namedRange);

				if (namedRange.Top <= namedRange.Bottom && namedRange.Left <= namedRange.Right && namedRange.Top > 0 && namedRange.Left > 0)
				{
					destinationFile.InsertAndCopyRange(namedRange, TextBox + displacement.ScrollViewer, SetType + displacement.ScrollExtent, 1, TFlxInsertMode.NoneDown, TRangeCopyMode.AllIncludingDontMoveAndSizeObjects, sourceFile, sourceFile.ActiveSheet);
				}

			}
		}

		/// <summary>
		/// Column formats are copied when growCol is set, or in ShiftColRight mode when the range
		/// doesn't span every row. Row height, options, format and keep-together flags are copied
		/// for each non-empty source row under the matching row conditions.
		/// </summary>
		private void AllColSpan(ExcelFile destinationFile, VariableSlot displacement, ExcelFile sourceFile, TXlsCellRange rect)
		{
			if (this.growCol || FontFamily == TFlxInsertMode.ShiftColRight && (rect.Top > 1 || rect.Bottom < FlxConsts.Max_Rows + 1))
			{
				destinationFile.CopyColFormats(sourceFile, sourceFile.ActiveSheet, rect.Left, SetType + displacement.ScrollExtent, rect.ColCount);
			}
			if (this.growRow || FontFamily == TFlxInsertMode.ShiftRowDown && (rect.Left > 1 || rect.Right < FlxConsts.Max_Columns + 1))
			{
				// The last row of rect is included.
				for (int rowNum = rect.Top; rowNum <= rect.Bottom; rowNum++)
				{
					if (!sourceFile.IsEmptyRow(rowNum))
					{
						// Source rows map one to one onto the destination start row. For example,
						// with rect.Top 4, TextBox 2 and ScrollViewer 10, source row 6 goes to 6 -
						// 4 + 12 = row 14.
						int destRow = rowNum - rect.Top + TextBox + displacement.ScrollViewer;
						destinationFile.SetRowHeight(destRow, sourceFile.GetRowHeight(rowNum));
						destinationFile.SetRowOptions(destRow, sourceFile.GetRowOptions(rowNum));
						int rowForm = sourceFile.GetRowFormat(rowNum);
						if (rowForm >= 0)
						{
							var fmt = sourceFile.GetFormat(rowForm);
							fmt.LinkedStyle.AutomaticChoose = false;
							destinationFile.SetRowFormat(destRow, destinationFile.AddFormat(fmt));
						}
						// The keep-together flag links a row with the next one, so it is skipped
						// on the last sheet row, which has no next row.
						if (destRow + 1 <= FlxConsts.Max_Rows) destinationFile.KeepRowsTogether(destRow, destRow + 1, sourceFile.GetKeepRowsTogether(rowNum), true);
					}
				}
			}
		}
	}
}
