/*
 * Pending operation that runs a MockEndPoint to produce a workbook, finds a sheet-local named
 * range in it, and copies that range into the output at the operation's position. It first inserts
 * space sideways for ShiftColRight and ShiftRangeRight, or downward for every other mode. It then
 * copies column or row formats as the flags require, and finally copies the range contents.
 */
using FlexCel.Core;

namespace FlexCel.Report
{
	internal class UntypedExpr : TimedLock
	{
		private readonly MockEndPoint AwaitRole;
		private readonly bool DefaultSource;
		private readonly bool ProxyModule;

		internal UntypedExpr(MockEndPoint Param, int ReserveWay, int BundleExtension, bool AsLogT, bool IsMultiple)
			: base(Param.SignReturnTo, ReserveWay, BundleExtension)
		{
			AwaitRole = Param;
			ProxyModule = AsLogT;
			DefaultSource = IsMultiple;
		}

		internal override void FinalizeResult(ExcelFile Results, XshdRegexType Offsets, SkipAttribute Stripped)
		{
			// The named range is resolved directly and then passed through TestForeignKey, and a
			// null result throws ErrCantFindNamedRange.
			ExcelFile TempResult = AwaitRole.Run();
			TXlsNamedRange Range = TempResult.GetNamedRange(AwaitRole.Optimisation, -1);
			Range = MockEndPoint.TestForeignKey(AwaitRole.Optimisation, TempResult, Range);
			if (Range == null)
				FlxMessages.ThrowException(FlxErr.ErrCantFindNamedRange, AwaitRole.Optimisation);

			// A range whose SheetIndex is below 1 is not tied to a sheet and is rejected, because
			// the copy needs a source sheet.
			if (Range.SheetIndex < 1)
				FlxMessages.ThrowException(FlxErr.ErrInvalidName, AwaitRole.Optimisation);
			TempResult.ActiveSheet = Range.SheetIndex;

			if (DBUserName == TFlxInsertMode.ShiftColRight || DBUserName == TFlxInsertMode.ShiftRangeRight)
			{
				// The space to insert is the range minus its last column. Together with the column
				// already at the destination, this gives room for the full width: a 4-column range
				// inserts 3.
				TXlsCellRange SourceRange = new TXlsCellRange(Range.Top, Range.Left, Range.Bottom, Range.Right - 1);

				if (DBUserName == TFlxInsertMode.ShiftColRight)
				{
					// When whole columns are shifted, the source spans every row, so full columns
					// are inserted.
					SourceRange.Top = 1;
					SourceRange.Bottom = FlxConsts.Max_Rows + 1;
				}

				if (Range.Left > Range.Right)
				{
				}
				else if (Range.Left < Range.Right)
				{
					// Insertion starts at the destination row, or at row 1 when whole columns are
					// inserted.
					int InsCols = IndentXml + Offsets.Sizeof;
					if (DBUserName == TFlxInsertMode.ShiftColRight) InsCols = (1);
					Results.InsertAndCopyRange(SourceRange, InsCols, Signum + Offsets.FromParameter, 1, DBUserName, TRangeCopyMode.None);

					if (Stripped != null)
					{
						// Tells the band bookkeeping about the inserted columns over the affected
						// rows and adds them to Servers.
						Stripped.AddBeforeSelf(SourceRange.ColCount, IndentXml + Offsets.Sizeof, IndentXml + Offsets.Sizeof + SourceRange.RowCount, Offsets.Sizeof);
						Stripped.Servers += SourceRange.ColCount;
					}
				}

				// Formats are copied before the contents. The final copy uses a "none" insert mode
				// because the space already exists.
				FormatPreserver(Results, Offsets, TempResult, Range);
				if (Range.Left <= Range.Right)
					Results.InsertAndCopyRange(Range, IndentXml + Offsets.Sizeof, Signum + Offsets.FromParameter, 1, TFlxInsertMode.NoneRight, TRangeCopyMode.AllIncludingDontMoveAndSizeObjects, TempResult, TempResult.ActiveSheet);
			}
			else
			{
				// Row counterpart: the range minus its last row is inserted, so a 5-row range adds
				// 4 rows below the existing destination row.
				TXlsCellRange SourceRange = new TXlsCellRange(Range.Top, Range.Left, Range.Bottom - 1, Range.Right);

				if (DBUserName == TFlxInsertMode.ShiftRowDown)
				{
					SourceRange.Left = 1;
					SourceRange.Right = FlxConsts.Max_Columns + 1;
				}

				if (Range.Top > Range.Bottom){}
				else if (Range.Top < Range.Bottom)
				{
					int InsRows = Signum + Offsets.FromParameter;
					if (DBUserName == TFlxInsertMode.ShiftRowDown) InsRows = 1;

					Results.InsertAndCopyRange(SourceRange, IndentXml + Offsets.Sizeof, InsRows, 1, DBUserName, TRangeCopyMode.None);

					if (Stripped != null)
					{
						// Records the inserted rows for the affected columns and adds them to
						// Friend.
						Stripped.EnsurePositive(SourceRange.RowCount, Signum + Offsets.FromParameter, Signum + Offsets.FromParameter + SourceRange.ColCount, Offsets.FromParameter);
						Stripped.Friend += SourceRange.RowCount;
					}
				}

				FormatPreserver(Results, Offsets, TempResult, Range);
				// Contents are copied only for a non-inverted range that starts at row and column
				// 1 or later.
				if (Range.Top <= Range.Bottom && Range.Left <= Range.Right && Range.Top > 0 && Range.Left > 0)
					Results.InsertAndCopyRange(Range, IndentXml + Offsets.Sizeof, Signum + Offsets.FromParameter, 1, TFlxInsertMode.NoneDown, TRangeCopyMode.AllIncludingDontMoveAndSizeObjects, TempResult, TempResult.ActiveSheet);
			}
		}

		private void FormatPreserver(ExcelFile Results, XshdRegexType Offsets, ExcelFile Source, TXlsCellRange Origin)
		{
			// Column formats are copied when DefaultSource is set, or when whole columns were
			// inserted but the named range does not cover every row.
			if (DefaultSource|| (DBUserName == TFlxInsertMode.ShiftColRight && (Origin.Top > 1 || Origin.Bottom < FlxConsts.Max_Rows + 1)))
			    Results.CopyColFormats (Source, Source.ActiveSheet, Origin.Left, Signum + Offsets.FromParameter, Origin.ColCount);
			if (ProxyModule || (DBUserName == TFlxInsertMode.ShiftRowDown && (Origin.Left > 1 || Origin.Right < FlxConsts.Max_Columns + 1)))
			{
				// Bottom is inclusive here: every row of the source range is copied.
				for (int Row = Origin.Top; Row <= Origin.Bottom; Row++)
				{
					if (!Source.IsEmptyRow(Row))
					{
						// Maps a source row to the destination; for example, Origin.Top 5 and a
						// destination row of 10 send row 7 to row 12.
						int DestRow = Row - Origin.Top + IndentXml + Offsets.Sizeof;
						Results.SetRowHeight(DestRow, Source.GetRowHeight(Row));
						Results.SetRowOptions(DestRow, Source.GetRowOptions(Row));
						int xfi = Source.GetRowFormat(Row);
						if (xfi >= 0)
						{
							TFlxFormat Fmt = Source.GetFormat(xfi);
							// Automatic style choice is turned off on the copied format before it
							// is added to the output workbook.
							Fmt.LinkedStyle.AutomaticChoose = false;
							Results.SetRowFormat(DestRow, Results.AddFormat(Fmt));
						}
						// The keep-together link to the next row is set only when that next row
						// exists on the sheet.
						if (DestRow + 1 <= FlxConsts.Max_Rows)
							Results.KeepRowsTogether(DestRow, DestRow + 1, Source.GetKeepRowsTogether(Row), true);
					}
				}
			}
		}
	}
}
