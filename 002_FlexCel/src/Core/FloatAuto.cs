/*
 * Collects the sum of reciprocals and the count of the numeric cells in a range, reading stored
 * cells in OnFailed or an evaluated array in Test1747Case2. CopyDatabase merges partial results,
 * and IsBetween adds one value to a partial result. OnFailed uses no stored result.
 */
namespace FlexCel.Core
{
	/// <summary>
	/// Performs an average of all reciprocals.
	/// </summary>
	internal class FloatAuto:TRangeAggregator
	{
		private const TFlxFormulaErrorValue NoError = (TFlxFormulaErrorValue)255;

		internal static readonly FloatAuto DocumentType = new FloatAuto();

		private FloatAuto()
		{
		}

		internal override object OnFailed(TFormulaCellContext Context, string Name, int Sheet1, int Sheet2, int Row1, int Col1, int Row2, int Col2, TEvalState Options, TEvaluationId Watcher)
		{
			GetWikiById(ref Sheet1, ref Sheet2, ref Row1, ref Col1, ref Row2, ref Col2);

			double Res = 0;
			long Count = 0;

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
							if (!Options.CurrentMembers) return Err;
						}
						else if (CellType == TCellType.Number)
						{
							// A zero or negative number makes the whole result #NUM!, and so does
							// a sum that becomes NaN or infinite.
							if (val <= 0) return TFlxFormulaErrorValue.ErrNum;
							Res += (1 / val);

							if (double.IsNaN(Res) || double.IsInfinity(Res)) return TFlxFormulaErrorValue.ErrNum;

							Count++;
						}
					}
				}
			}

			// Cells 2 and 4 give Value 0.75 and Count 2.
			return new TValueAndCount(Res, Count);
		}

		internal override object CopyDatabase(object First, object Second, bool Flag)
		{
			// Errors win, First before Second. A null part acts as empty, and other values that
			// are not a TValueAndCount give #VALUE!.
			if (First is TFlxFormulaErrorValue) return First;
			if (Second is TFlxFormulaErrorValue) return Second;

			TValueAndCount FirstAvg = First as TValueAndCount;
			TValueAndCount SecondAvg = Second as TValueAndCount;

			if (FirstAvg == null)
			{
				if (First == null) return SecondAvg;

				return TFlxFormulaErrorValue.ErrValue;
			}
			if (SecondAvg == null)
			{
				if (Second == null) return FirstAvg;

				return TFlxFormulaErrorValue.ErrValue;
			}

			return FirstAvg.RedirectAction(SecondAvg);
		}

		internal override object Test1747Case2(object[,] Values)
		{
			TValueAndCount Res = new TValueAndCount(0, 0);

			for (int r = 0; r < Values.GetLength(0); r++)
			{
				for (int c = 0; c < Values.GetLength(1); c++)
				{
					object o = Values[r, c];
					// The array form returns no error values from the array; it skips anything
					// that is not a double.
					if (o is double)
					{
						if ((double)o <= 0) return TFlxFormulaErrorValue.ErrNum;

						Res.Value += (1 / (double)o);
						Res.Count++;
					}
				}
			}

			return Res;
		}

		internal override void IsBetween(TValueAndCount A, double B)
		{
			// Adds the reciprocal of B to the sum and one to the count.
			A.Value += (1 / B);
			A.Count++;
		}
	}
}
