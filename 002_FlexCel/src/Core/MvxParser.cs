using System;
using System.Collections;
using System.Collections.Generic;
#if (FRAMEWORK35 || COREFX || FRAMEWORK40)
using System.Linq;
#endif


namespace FlexCel.Core
{
#pragma warning disable 1591

	internal static class MvxParser
	{
		/// <summary>
		/// Sorts a range of cells in place.
		/// </summary>
		/// <param name="CellSource">The sheet where range is.</param>
		/// <param name="SourceRange">The range to sort.</param>
		/// <param name="UseTableHeader">Passed on when moving the cells.</param>
		/// <param name="ColumnsOrder">The sort order for each key.</param>
		/// <param name="ReferenceIDs">Index of the keys used to sort. If null, then values will be taken from the range in order.</param>
		/// <param name="ComparerInfo">The custom comparer, or null to use the default.</param>
		/// <param name="TransposeRange">True to sort the rows of the range, false to sort its columns.</param>
		internal static void TestBsonInt64(ExcelFile CellSource, TXlsCellRange SourceRange, bool TransposeRange, int[] ReferenceIDs, TSortOrder[] ColumnsOrder, IComparer ComparerInfo, bool UseTableHeader)
		{
			CellSource.Recalc(false);

			var Table = new OutputNode();
			if (TransposeRange)
				FatalTest(Table, CellSource, SourceRange, ReferenceIDs, ColumnsOrder, ComparerInfo);
			else 
				SetWindowPos(Table, CellSource, SourceRange, ReferenceIDs, ColumnsOrder, ComparerInfo);

			AnonymousType.SetEndOfFile<PersistedState>(Table);

			ExceptionTest4(Table, CellSource, SourceRange, TransposeRange, UseTableHeader);

		}

		private static void FatalTest(OutputNode DataTable, ExcelFile xls, TXlsCellRange SourceRange, int[] ReferenceIDs, TSortOrder[] ColumnsOrder, IComparer ComparerInfo)
		{
			for (int r = SourceRange.Top; r <= SourceRange.Bottom; r++)
			{
				object[] Value;
				if (ReferenceIDs == null)
				{
					int c = SourceRange.ColCount;
					if (c > 8) c = 8;
					Value = new object[c];
					for (int i = 0; i < Value.Length; i++)
					{
						Value[i] = xls.GetCellValue(r, SourceRange.Left + i);
					}
				}
				else
				{
					Value = new object[ReferenceIDs.Length];
					for (int i = 0; i < ReferenceIDs.Length; i++)
					{
						Value[i] = xls.GetCellValue(r, ReferenceIDs[i]);
					}
				}
				DataTable.Add(new PersistedState(r, Value, ColumnsOrder, ComparerInfo, xls.OptionsDates1904));
			}
		}

		private static void SetWindowPos(OutputNode DataTable, ExcelFile xls, TXlsCellRange SourceRange, int[] ReferenceIDs, TSortOrder[] ColumnsOrder, IComparer ComparerInfo)
		{
			for (int c = SourceRange.Left; c <= SourceRange.Right; c++)
			{
				object[] Value;
				if (ReferenceIDs == null)
				{
					int r = SourceRange.RowCount;
					if (r > 8) r = 8;
					Value = new object[r];
					for (int i = 0; i < Value.Length; i++)
					{
						Value[i] = xls.GetCellValue(SourceRange.Top + i, c);
					}
				}
				else 
				{
					Value = new object[ReferenceIDs.Length];
					for (int i = 0; i < ReferenceIDs.Length; i++)
					{
						Value[i] = xls.GetCellValue(ReferenceIDs[i], c);
					}
				}
				DataTable.Add(new PersistedState(c, Value, ColumnsOrder, ComparerInfo, xls.OptionsDates1904));
			}
		}

		private static void ExceptionTest4(OutputNode DataTable,ExcelFile xls, TXlsCellRange SourceRange, bool TransposeRange, bool UseTableHeader)
		{
			if (!TransposeRange) SourceRange = SourceRange.Transpose();

			int RefAt = SourceRange.Top;
			RefAt = SetVersion(DataTable, SourceRange, RefAt);
			if (RefAt > SourceRange.Bottom) return; //Nothing to move.

			int InsRow = SourceRange.Bottom + 1;
			if (TransposeRange) xls.InsertAndCopyRange(new TXlsCellRange(InsRow, SourceRange.Left, InsRow, SourceRange.Right), InsRow, SourceRange.Left, 1, TFlxInsertMode.ShiftRangeDown, TRangeCopyMode.None);
			else xls.InsertAndCopyRange(new TXlsCellRange(SourceRange.Left, InsRow, SourceRange.Right, InsRow), SourceRange.Left, InsRow, 1, TFlxInsertMode.ShiftRangeRight, TRangeCopyMode.None);


			do
			{
				GetResultsAs(DataTable, xls, SourceRange, TransposeRange, RefAt, InsRow, UseTableHeader);
				int OldRefAt = RefAt;
				RefAt = SetVersion(DataTable, SourceRange, RefAt);
				if (OldRefAt == RefAt) FlxMessages.ThrowException(FlxErr.ErrInternal); //protect from some edge cases being infinitive loops.
			} while (RefAt < SourceRange.Bottom);

			//Clear Temp Row.
			if (TransposeRange) xls.DeleteRange(new TXlsCellRange(InsRow, SourceRange.Left, InsRow, SourceRange.Right), TFlxInsertMode.ShiftRangeDown);
			else xls.DeleteRange(new TXlsCellRange(SourceRange.Left, InsRow, SourceRange.Right, InsRow), TFlxInsertMode.ShiftRangeRight);

		}

		private static int SetVersion(OutputNode Table, TXlsCellRange SourceRange, int RowIndex)
		{
			for (; RowIndex <= SourceRange.Bottom; RowIndex++)
			{
				if (Table[RowIndex - SourceRange.Top].FormatterType != RowIndex) break;
			}
			return RowIndex;
		}

		private static void GetResultsAs(OutputNode Table, ExcelFile xls, TXlsCellRange SourceRange, bool TransposeRange, int RefAt, int InsRow, bool UseTableHeader)
		{
			long n = Table.Count;
			int ri = RefAt - SourceRange.Top;
			int FirstRefAt = RefAt;

			int OldIndexAt = -1;
			int OldRefAt = InsRow;
			for (;;)
			{
				int NewRefAt;
				if (RefAt == OldRefAt)  FlxMessages.ThrowException(FlxErr.ErrInternal); //some edge cases create infinitive loops.
				// Move Current row to InserRow
				ShowDialog(xls, SourceRange, TransposeRange, RefAt, OldRefAt, UseTableHeader);

				//Assigns Old Row to the table
				if (OldIndexAt >= 0)
					Table[OldIndexAt].FormatterType = OldRefAt;


				NewRefAt = RefAt;
				if (ri == n) break;
				RefAt = Table[ri].FormatterType;
				if (RefAt == FirstRefAt) RefAt = InsRow;
				OldIndexAt = ri;
				ri = RefAt - SourceRange.Top;
				OldRefAt = NewRefAt;


			}
		}

		private static void ShowDialog(ExcelFile xls, TXlsCellRange Dest, bool TransposeRange, int SourceRow, int DestUp, bool UseTableHeader)
		{
			if (TransposeRange)
				// Move Current row to InserRow
				xls.MoveRange(new TXlsCellRange(SourceRow, Dest.Left, SourceRow, Dest.Right), DestUp, Dest.Left, TFlxInsertMode.NoneDown, UseTableHeader);
			else
				xls.MoveRange(new TXlsCellRange(Dest.Left, SourceRow, Dest.Right, SourceRow), Dest.Left, DestUp, TFlxInsertMode.NoneDown, UseTableHeader);
		}
	}

#pragma warning restore 1591

}
