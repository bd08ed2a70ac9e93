/*
 * Four classes change the output workbook at a stored position, using the row and column offsets
 * in SecondChrome. DebugFieldInfo copies a named range from another workbook: it inserts empty
 * space one row or column short of the source size, copies column and row formats, and then copies
 * the whole source without further insertion. AzureAdOptions deletes a one-row run of columns and
 * TFChunk a one-column run of rows. Enable deletes a range whose shape follows its insert mode.
 * Inserted or deleted counts are reported to a tracker object.
 */
using System;
using System.Data.Common;

using FlexCel.Core;

namespace FlexCel.Report
{
	internal class DebugFieldInfo: LookupGroup
	{
		[Borrower]
		private readonly SeatDifference Stacktrace;
		/// <summary>
		/// BlobElement holds the CopyColFormats flag and SelectedPlugin the CopyRowFormats flag;
		/// GetAsync reads both.
		/// </summary>
		private readonly bool BlobElement;
		private readonly bool SelectedPlugin;

		internal DebugFieldInfo(SeatDifference Source, int Row, int Col, bool CopyRowFormats, bool CopyColFormats) 
			: base(Source.IsZeroInteger, Row, Col, Row, Col)
		{
			Stacktrace = Source;
			SelectedPlugin = CopyRowFormats;
			BlobElement = CopyColFormats;
		}

		internal override void AddDocument(ExcelFile Workbook, SecondChrome Offsets, PreludeScript Tracker)
		{
			ExcelFile SourceFile = Stacktrace.Run();
			// A missing range, or one whose SheetIndex is below 1, raises an error before Workbook
			// is changed.
			TXlsNamedRange SourceRange = SourceFile.GetNamedRange(Stacktrace.CommandTimeout, -1);
			SourceRange = SeatDifference.TestOneE(Stacktrace.CommandTimeout, SourceFile, SourceRange);
			if (SourceRange == null) FlxMessages.ThrowException(FlxErr.ErrCantFindNamedRange, Stacktrace.CommandTimeout);
			if (SourceRange.SheetIndex < 1) FlxMessages.ThrowException(FlxErr.ErrInvalidName, Stacktrace.CommandTimeout);
			// GetAsync and the final copy read the source through SourceFile.ActiveSheet.
			SourceFile.ActiveSheet = SourceRange.SheetIndex;

			if (LinesRenderer == TFlxInsertMode.ShiftColRight || LinesRenderer == TFlxInsertMode.ShiftRangeRight)
			{
				// The insert range drops the last source column: columns 3 to 5 give 3 to 4, so
				// two columns are inserted and the destination column supplies the third.
				TXlsCellRange ColRange = new TXlsCellRange(SourceRange.Top, SourceRange.Left, SourceRange.Bottom, (SourceRange.Right - 1));
				if (LinesRenderer == TFlxInsertMode.ShiftColRight)
				{
					// ShiftColRight inserts whole columns, so rows span 1 to Max_Rows+1 and the
					// insert starts at row 1.
					ColRange.Top = 1;
					ColRange.Bottom = FlxConsts.Max_Rows + 1;
				}

				// Inserting uses TRangeCopyMode.None, so this step only makes empty space. A
				// one-column source needs none.
				if (SourceRange.Left <= SourceRange.Right && SourceRange.Left < SourceRange.Right)
				{
					int DestRow = PropertyChain + Offsets.EmailRow;
					if (LinesRenderer == TFlxInsertMode.ShiftColRight) DestRow = 1;
					Workbook.InsertAndCopyRange(ColRange, DestRow, CurrentRuleSet + Offsets.TopLevels, 1, LinesRenderer, TRangeCopyMode.None);

					// When present, FamANDAssem is told how many columns were inserted for the
					// affected rows, and CustomerID grows by that count.
					if (Stacktrace.FamANDAssem != null)
					{
						Stacktrace.FamANDAssem.Example2(ColRange.ColCount, PropertyChain + Offsets.EmailRow, PropertyChain + Offsets.EmailRow + ColRange.RowCount - 1, Offsets.EmailRow);
						Stacktrace.FamANDAssem.CustomerID += ColRange.ColCount;
					}
				}

				GetAsync(Workbook, Offsets, SourceFile, SourceRange);

				// NoneRight copies without inserting again. The copy includes objects that do not
				// move or size with cells.
				if (SourceRange.Left <= SourceRange.Right)
					Workbook.InsertAndCopyRange(SourceRange, PropertyChain + Offsets.EmailRow, CurrentRuleSet + Offsets.TopLevels, 1, TFlxInsertMode.NoneRight, TRangeCopyMode.AllIncludingDontMoveAndSizeObjects, SourceFile, SourceFile.ActiveSheet);

				return;
			}
				// The row case mirrors the column case: rows 4 to 6 insert two rows, and
				// ShiftRowDown widens the range to whole rows from column 1.
				TXlsCellRange RowRange = new TXlsCellRange(SourceRange.Top, SourceRange.Left, (SourceRange.Bottom - 1), SourceRange.Right);
				if (LinesRenderer == TFlxInsertMode.ShiftRowDown)
				{
					RowRange.Left = 1;
					RowRange.Right = FlxConsts.Max_Columns + 1;
				}

				if (SourceRange.Top <= SourceRange.Bottom && SourceRange.Top < SourceRange.Bottom)
				{
					int DestCol = CurrentRuleSet + Offsets.TopLevels;
					if (LinesRenderer == TFlxInsertMode.ShiftRowDown) DestCol = 1;
					Workbook.InsertAndCopyRange(RowRange, PropertyChain + Offsets.EmailRow, DestCol, 1, LinesRenderer, TRangeCopyMode.None);

					if (Stacktrace.FamANDAssem != null)
					{
						Stacktrace.FamANDAssem.EmitCleanup(RowRange.RowCount, CurrentRuleSet + Offsets.TopLevels, CurrentRuleSet + Offsets.TopLevels + RowRange.ColCount - 1, Offsets.TopLevels);
						Stacktrace.FamANDAssem.ConfirmYes += RowRange.RowCount;
					}
				}

				GetAsync(Workbook, Offsets, SourceFile, SourceRange);			
				
				// Unlike the column branch, the final copy here also needs Top and Left to be
				// positive.
				if (SourceRange.Top <= SourceRange.Bottom && SourceRange.Left <= SourceRange.Right && SourceRange.Top > 0 && SourceRange.Left > 0)
					Workbook.InsertAndCopyRange(SourceRange, PropertyChain + Offsets.EmailRow, CurrentRuleSet + Offsets.TopLevels, 1, TFlxInsertMode.NoneDown, TRangeCopyMode.AllIncludingDontMoveAndSizeObjects, SourceFile, SourceFile.ActiveSheet);
		}

		
		/// <summary>
		/// Column formats are copied when the column flag is set, or for ShiftColRight when the
		/// source does not cover every row.
		/// </summary>
		private void GetAsync(ExcelFile Workbook, SecondChrome Offsets, ExcelFile SourceFile, TXlsCellRange SourceRange)
		{
			//Rows/columns and page breaks.
			//We do this manually because if we did it using copy + numeric value, it would not copy row heights or anything.
			if (BlobElement || (LinesRenderer == TFlxInsertMode.ShiftColRight && (SourceRange.Top > 1 || SourceRange.Bottom < FlxConsts.Max_Rows+1)))
				Workbook.CopyColFormats(SourceFile, SourceFile.ActiveSheet, SourceRange.Left, CurrentRuleSet + Offsets.TopLevels, SourceRange.ColCount);

			// Row settings are copied when the row flag is set, or for ShiftRowDown when the
			// source does not cover every column.
			if (SelectedPlugin || (LinesRenderer == TFlxInsertMode.ShiftRowDown && (SourceRange.Left > 1 || SourceRange.Right < FlxConsts.Max_Columns+1)))
				for (int A = SourceRange.Top; A <= SourceRange.Bottom; A++)
				{
					if (SourceFile.IsEmptyRow(A)) continue;
					
					// Maps a source row to its destination: Top 4, A 6, PropertyChain 10 and
					// EmailRow 2 give row 14.
					int Ar = A - SourceRange.Top + PropertyChain + Offsets.EmailRow;
					Workbook.SetRowHeight(Ar, SourceFile.GetRowHeight(A));
					Workbook.SetRowOptions(Ar, SourceFile.GetRowOptions(A));

					//row format does not work if we use SetRowOptions, but it always works if we set the row format after the SetRowOptions.
					int Fm = SourceFile.GetRowFormat(A);
					if (Fm >= 0)
					{
						var Fo = SourceFile.GetFormat(Fm);
						// The format is copied with AutomaticChoose off on its linked style before
						// it is added to the destination.
						Fo.LinkedStyle.AutomaticChoose = false;
						Workbook.SetRowFormat(Ar, Workbook.AddFormat(Fo));
					}
				
					// The row pair is set only when the next row exists, so the last sheet row is
					// skipped.
					if (Ar + 1 <= FlxConsts.Max_Rows)
						Workbook.KeepRowsTogether(Ar, Ar + 1, SourceFile.GetKeepRowsTogether(A), true);
				}
		}
	} //classDebugFieldInfo


	internal class AzureAdOptions: LookupGroup
	{
		internal int TheData;
		private readonly bool REGION;

		internal AzureAdOptions(int Row, int FirstCol, int LastCol, int SourceCol)
			: base(RealInput.SpacesRegex, Row, FirstCol, Row, SourceCol)
		{
			TheData = LastCol;
			// REGION marks a range covering the full width; AddDocument then deletes columns 1 to
			// MaxColCount whatever the offsets are.
			REGION = (FirstCol <= 1 && !(LastCol < FlxConsts.MaxColCount));
		}

		internal override void AddDocument(ExcelFile Workbook, SecondChrome Offsets, PreludeScript Tracker)
		{
			int NoLockShift = PropertyChain;
			NoLockShift += Offsets.EmailRow;
			// Positions past a threshold get an extra shift: row 8 plus EmailRow 2 is 10, and with
			// UserBirthday 9 and MaxCacheSize 3 it becomes 13.
			if (NoLockShift > Offsets.UserBirthday) NoLockShift += Offsets.MaxCacheSize;

			int MilestoneShift = CurrentRuleSet;
			MilestoneShift += Offsets.TopLevels;
			if (MilestoneShift > Offsets.LessOrEqual) MilestoneShift += Offsets.AlphaUpper;

			int TheDataShift = TheData;
			TheDataShift += Offsets.TopLevels;
			if (TheDataShift > Offsets.LessOrEqual) TheDataShift += Offsets.AlphaUpper;

			// Clamping keeps the deleted columns between 1 and MaxColCount.
			if (REGION || MilestoneShift < 1) MilestoneShift = 1;
			if (REGION || TheDataShift > FlxConsts.MaxColCount) TheDataShift = FlxConsts.MaxColCount;
			Workbook.DeleteRange(new TXlsCellRange(NoLockShift, MilestoneShift, NoLockShift, TheDataShift), TFlxInsertMode.ShiftRangeDown);

			// The tracker gets the columns shifted by TopLevels only, without AlphaUpper. Tracker
			// has no null check, so callers must supply one.
			Tracker.EmitCleanup(-1, CurrentRuleSet + Offsets.TopLevels, TheData + Offsets.TopLevels, Offsets.TopLevels);
			Tracker.ConfirmYes--;
		}
	}


	internal class TFChunk: LookupGroup
	{
		internal int Constraints;
		private readonly bool MainName;

		internal TFChunk(int Col, int FirstRow, int LastRow, int SourceRow)
			: base(RealInput.BlockSize, FirstRow, Col, SourceRow, Col)
		{
			Constraints = LastRow;
			// MainName marks a range covering the full height, from row 1 or less through at least
			// MaxRowCount.
			MainName = (FirstRow <= 1 && !(LastRow < FlxConsts.MaxRowCount));
		}

		internal override void AddDocument(ExcelFile Workbook, SecondChrome Offsets, PreludeScript Tracker)
		{
			int NoLockShift = PropertyChain;
			NoLockShift += Offsets.EmailRow;
			if (NoLockShift > Offsets.UserBirthday) NoLockShift += Offsets.MaxCacheSize;

			int ImageHelperShift = Constraints;
			ImageHelperShift += Offsets.EmailRow;
			if (ImageHelperShift > Offsets.UserBirthday) ImageHelperShift += Offsets.MaxCacheSize;

			int MilestoneShift = CurrentRuleSet;
			MilestoneShift += Offsets.TopLevels;
			if (MilestoneShift > Offsets.LessOrEqual) MilestoneShift += Offsets.AlphaUpper;

			// Rows are clamped to 1 through MaxRowCount, and MainName forces that whole span.
			if (MainName || NoLockShift < 1) NoLockShift = 1;
			if (MainName || ImageHelperShift > FlxConsts.MaxRowCount) ImageHelperShift = FlxConsts.MaxRowCount;
			Workbook.DeleteRange(new TXlsCellRange(NoLockShift, MilestoneShift, ImageHelperShift, MilestoneShift), TFlxInsertMode.ShiftRangeRight);

			// CustomerID drops by one for the removed column.
			Tracker.Example2(-1, PropertyChain + Offsets.EmailRow, Constraints + Offsets.EmailRow, Offsets.EmailRow);
			Tracker.CustomerID--;
		}
	}


	internal class Enable: IdMap4
	{
		internal Enable(TOneCellValue Value, RealInput Kind, int Row, int Col)
			:base(Value, Kind, Row, Col)
		{
		}

		internal override void AddDocument(ExcelFile Workbook, SecondChrome Offsets, PreludeScript Tracker)
		{
			int Left, Top, Right, Bottom;
			SeatGrid(Offsets, out Left, out Top, out Right, out Bottom);
			//Source range
			//modify range according to expansion mode.
			TFlxInsertMode LRe;
			TXlsCellRange Cel;
			ByteAndUShort(Left, Top, Right, Bottom, out LRe, out Cel);

			if (Cel == null) return;

			// When both sheet bounds are positive the delete covers those sheets; otherwise it
			// affects only the active sheet.
			if (RequestContext <= 0 || NextLocalIndex <= 0)
				Workbook.DeleteRange(Cel, LRe);
			else 
				Workbook.DeleteRange(RequestContext, NextLocalIndex, Cel, LRe);
			
			// Because && binds tighter than ||, the tracker is updated when there is no sheet span
			// or when the span includes the active sheet.
			if (RequestContext <= 0 || NextLocalIndex <= 0 || RequestContext <= Workbook.ActiveSheet && NextLocalIndex >= Workbook.ActiveSheet)
			{
				if (Tracker != null)
				{
					// NoneDown and NoneRight delete cells but report no shift.
					if (LinesRenderer == TFlxInsertMode.ShiftRangeDown || LinesRenderer == TFlxInsertMode.ShiftRowDown)
					{
						// Negative counts report removal: deleting rows 5 to 7 passes -3.
						Tracker.EmitCleanup(-Cel.RowCount, CurrentRuleSet+Offsets.TopLevels, CurrentRuleSet+Offsets.TopLevels + Cel.ColCount - 1, Offsets.TopLevels);
						Tracker.ConfirmYes += -Cel.RowCount;
					}
					else if (LinesRenderer == TFlxInsertMode.ShiftColRight || LinesRenderer == TFlxInsertMode.ShiftRangeRight)
					{
						Tracker.Example2(-Cel.ColCount, PropertyChain+Offsets.EmailRow, PropertyChain+Offsets.EmailRow+Cel.RowCount - 1, Offsets.EmailRow);
						Tracker.CustomerID += -Cel.ColCount;
					}
				}
			}
		}

		/// <summary>
		/// ShiftRowDown becomes ShiftRangeDown over columns 1 to Max_Columns+1, and ShiftColRight
		/// becomes ShiftRangeRight over rows 1 to Max_Rows+1. The other listed modes keep the given
		/// corners.
		/// </summary>
		private void ByteAndUShort(int Row1, int Col1, int Row2, int Col2, out TFlxInsertMode InsertMode, out TXlsCellRange Range)
		{
			InsertMode = LinesRenderer;
			Range = null;
			switch (LinesRenderer)
			{
				case TFlxInsertMode.ShiftRowDown:
					InsertMode = TFlxInsertMode.ShiftRangeDown;
					Range = new TXlsCellRange(Row1, 1, Row2, FlxConsts.Max_Columns+1);
					break;

				case TFlxInsertMode.ShiftColRight:
					InsertMode = TFlxInsertMode.ShiftRangeRight;
					Range = new TXlsCellRange(1, Col1, FlxConsts.Max_Rows+1, Col2);
					break;

				case TFlxInsertMode.ShiftRangeDown:
				case TFlxInsertMode.ShiftRangeRight:
				case TFlxInsertMode.NoneDown:
				case TFlxInsertMode.NoneRight:
					Range = new TXlsCellRange(Row1, Col1, Row2, Col2);
					break;

				// Range stays null here, so AddDocument returns without deleting.
				default:
					break;
			}
		}
	}
} //namespace
