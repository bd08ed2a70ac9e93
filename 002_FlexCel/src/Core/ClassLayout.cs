/*
 * Multiplies the numeric cells of a range, scanning stored cells in OnFailed or an evaluated array
 * in Test1747Case2. OnFailed reads a result through SignOutCalled keyed by SimpleFactory.Soap11
 * and FormatHelper, and writes its own result back under the same key. CopyDatabase multiplies two
 * partial results. Both scans return null when they find no number.
 */
namespace FlexCel.Core
{
	/// <summary>
	/// Calculates the product of all numbers.
	/// </summary>
	internal class ClassLayout:TRangeAggregator
	{
		private const TFlxFormulaErrorValue NoError = (TFlxFormulaErrorValue)255;

		internal static readonly ClassLayout MockLog = new ClassLayout();

		internal override object OnFailed(TFormulaCellContext Context, string Name, int Sheet1, int Sheet2, int Row1, int Col1, int Row2, int Col2, TEvalState Options, TEvaluationId Watcher)
		{
			GetWikiById(ref Sheet1, ref Sheet2, ref Row1, ref Col1, ref Row2, ref Col2);

            double Res;

			Client1 FormatHelper = new Client1(Sheet1, Sheet2, Row1, Col1, Row2, Col2, Options);
			if (Context.Workbook.SignOutCalled.NoLevelsTest(SimpleFactory.Soap11, FormatHelper, out Res)) return Res;

			// First marks that no number has been seen yet, so the first value seeds Res instead
			// of being multiplied into 0; cells 2, 3 and 4 give 24.
			bool First = true;
			Res = 0;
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
							// With CurrentMembers false, the first error ends the scan; with it
							// true, errored cells are skipped.
							if (!Options.CurrentMembers) return Err;
						}
						else if (CellType == TCellType.Number)
						{
							if (First)
							{
								Res = val;
								First = false;
							}
							else
								Res *= val;
						}
					}
				}
			}

			// When the range holds no number, null is returned and nothing is stored; CopyDatabase
			// then treats that null as 1.
			if (First) return null;

			Context.Workbook.SignOutCalled.Forward3(SimpleFactory.Soap11, FormatHelper, Res);
			return Res;
		}

		internal override object CopyDatabase(object First, object Second, bool Flag)
		{
			if (First is TFlxFormulaErrorValue) return First;
			if (Second is TFlxFormulaErrorValue) return Second;
			double FirstA = 1;
			// Null parts default to 1, so merging null with 6 gives 6. A part that TryHandleChar
			// cannot convert gives #VALUE!.
			if (First != null && !TParsedToken.TryHandleChar(First, out FirstA, Flag)) return TFlxFormulaErrorValue.ErrValue;

			double SecondA = 1;
			if (Second != null && !TParsedToken.TryHandleChar(Second, out SecondA, Flag)) return TFlxFormulaErrorValue.ErrValue;

			return FirstA * SecondA;
		}

		internal override object Test1747Case2(object[,] Values)
		{
			object Res = null;

			for (int r = 0; r < Values.GetLength(0); r++)
			{
				for (int c = 0; c < Values.GetLength(1); c++)
				{
					if (Values[r, c] is TFlxFormulaErrorValue) return Values[r, c];
					if (Values[r, c] is double)
					{
						if (Res != null)
							Res = (double)Res * (double)Values[r, c];
						else
							Res = (double)Values[r, c];
					}
				}
			}

			return Res;
		}
	}
}
