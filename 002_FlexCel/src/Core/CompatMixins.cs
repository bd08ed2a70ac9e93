/*
 * Sums the numeric cells of a range, from stored cells in OnFailed or an evaluated array in
 * Test1747Case2. CopyDatabase adds two partial results. OnFailed checks SignOutCalled under
 * SimpleFactory.MinFlushDelay before scanning and passes the sum to Forward3 afterwards.
 */
using System;

namespace FlexCel.Core
{
	/// <summary>
	/// Performs Add on known variables.
	/// </summary>
	internal class CompatMixins:TRangeAggregator
	{
		private const TFlxFormulaErrorValue NoError = (TFlxFormulaErrorValue)255;

		internal static readonly CompatMixins ErrorText = new CompatMixins();

		internal override object OnFailed(TFormulaCellContext Context, string Name, int Sheet1, int Sheet2, int Row1, int Col1, int Row2, int Col2, TEvalState Options, TEvaluationId Watcher)
		{
			GetWikiById(ref Sheet1, ref Sheet2, ref Row1, ref Col1, ref Row2, ref Col2);

			double Add;
			Client1 MergeHelper = new Client1(Sheet1, Sheet2, Row1, Col1, Row2, Col2, Options);
			if (Context.Workbook.SignOutCalled.NoLevelsTest(SimpleFactory.MinFlushDelay, MergeHelper, out Add)) return Add;

			Add = 0;
			for (int r = Sheet1; r <= Sheet2; r++)
			{
				int RowCount = Context.Workbook.GetRowCount(r);
				// Clamping the last c to GetRowCount(r) has the same effect as the break used in
				// the other scans.
				int LastRow = Math.Min(Row2, RowCount);

				for (int c = Row1; c <= LastRow; c++)
				{
					if (Options.Markers && Context.Workbook.GetRowHidden(r, c)) continue;

					// Indices run down from ColToIndex(r, c, Col2). Entries past Col2 or at column
					// 0 are skipped, and the first entry before Col1 ends the walk.
					for (int i = Context.Workbook.ColToIndex(r, c, Col2); i > 0; i--)
					{
						int CellCol = Context.Workbook.ColFromIndex(r, c, i);
						if (CellCol > Col2 || CellCol == 0) continue;
						if (CellCol < Col1) break;

						TCellType CellType;
						TFlxFormulaErrorValue Err;
						double val = Context.Workbook.UpdateQuery(r, c, CellCol, i, Options, Watcher, out CellType, out Err);

						if (Err != NoError)
						{
							// An error ends the scan only when CurrentMembers is false; otherwise
							// that cell is skipped.
							if (!Options.CurrentMembers) return Err;
						}
						else if (CellType == TCellType.Number) Add += val;
					}
				}
			}

			Context.Workbook.SignOutCalled.Forward3(SimpleFactory.MinFlushDelay, MergeHelper, Add);
			return Add;
		}

		internal override object CopyDatabase(object First, object Second, bool Flag)
		{
			if (First is TFlxFormulaErrorValue) return First;
			if (Second is TFlxFormulaErrorValue) return Second;
			// Null parts count as 0, so merging 5 with null gives 5. Parts that cannot be
			// converted give #VALUE!.
			double FirstA = 0;
			if (First != null && !TParsedToken.TryHandleChar(First, out FirstA, Flag)) return TFlxFormulaErrorValue.ErrValue;

			double SecondA = 0;
			if (Second != null && !TParsedToken.TryHandleChar(Second, out SecondA, Flag)) return TFlxFormulaErrorValue.ErrValue;

			return FirstA + SecondA;
		}

		internal override object Test1747Case2(object[,] Values)
		{
			double Res = 0;

			for (int r = 0; r < Values.GetLength(0); r++)
			{
				for (int c = 0; c < Values.GetLength(1); c++)
				{
					object o = Values[r, c];
					// The first error met in row-major order is returned.
					if (o is TFlxFormulaErrorValue) return o;
					if (o is double)
					{
						Res += (double)o;
					}
                }
			}

			return Res;
		}
	}
}
