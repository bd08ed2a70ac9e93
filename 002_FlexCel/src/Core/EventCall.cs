/*
 * Computes the square root of the sum of squares of the numeric cells in a range, from stored
 * cells in OnFailed or an evaluated array in Test1747Case2. Unlike the sum and count scans,
 * OnFailed neither reads nor stores a result through SignOutCalled.
 */
using System;

namespace FlexCel.Core
{
	/// <summary>
	/// Performs a Magnitude function.
	/// </summary>
	internal class EventCall:TRangeAggregator
	{
		private const TFlxFormulaErrorValue NoError = (TFlxFormulaErrorValue)255;

		internal static readonly EventCall Inside = new EventCall();

		internal override object OnFailed(TFormulaCellContext Context, string Name, int Sheet1, int Sheet2, int Row1, int Col1, int Row2, int Col2, TEvalState Options, TEvaluationId Watcher)
		{
			GetWikiById(ref Sheet1, ref Sheet2, ref Row1, ref Col1, ref Row2, ref Col2);

			double Res = 0;

			for (int r = Sheet1; r <= Sheet2; r++)
			{
				int RowCount = Context.Workbook.GetRowCount(r);

				for (int c = Row1; c <= Row2; c++)
				{
					if (c > RowCount) break;
					if (Options.Markers && Context.Workbook.GetRowHidden(r, c)) continue;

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
							// With CurrentMembers false, the first error ends the scan.
							if (!Options.CurrentMembers) return Err;
						}
						else if (CellType == TCellType.Number) Res += val * val;
					}
				}
			}

			// The root is taken once, after all squares are summed; cells 3 and 4 give sqrt(25) =
			// 5.
			return Math.Sqrt(Res);
		}

		internal override object CopyDatabase(object First, object Second, bool Flag)
		{
			if (First is TFlxFormulaErrorValue) return First;
			if (Second is TFlxFormulaErrorValue) return Second;
			double FirstA = 0;
			if (First != null && !TParsedToken.TryHandleChar(First, out FirstA, Flag)) return TFlxFormulaErrorValue.ErrValue;

			double SecondA = 0;
			if (Second != null && !TParsedToken.TryHandleChar(Second, out SecondA, Flag)) return TFlxFormulaErrorValue.ErrValue;

			// Partial results are already roots, so they are squared again before adding: 3 and 4
			// merge to 5. A null part counts as 0 and leaves the other part unchanged.
			return Math.Sqrt(FirstA * FirstA + SecondA * SecondA);
		}

		internal override object Test1747Case2(object[,] Values)
		{
			double Res = 0;

			for (int r = 0; r < Values.GetLength(0); r++)
			{
				for (int c = 0; c < Values.GetLength(1); c++)
				{
					object o = Values[r, c];
					if (o is TFlxFormulaErrorValue) return o;
					if (o is double)
					{
						Res += (double)o * (double)o;
					}
				}
			}

			return Math.Sqrt(Res);
		}
	}
}
