/*
 * Collects the product and the count of the numeric cells in a range, from stored cells in
 * OnFailed or an evaluated array in Test1747Case2. The first number seeds the product and every
 * later one multiplies it; IsBetween follows the same rule for a single value. CopyDatabase merges
 * partial results through DispatchTo. OnFailed uses no stored result.
 */
namespace FlexCel.Core
{
	/// <summary>
	/// Calculates the product and count needed for a geometric mean.
	/// </summary>
	internal class MixinsFixture:TRangeAggregator
	{
		private const TFlxFormulaErrorValue NoError = (TFlxFormulaErrorValue)255;

		internal static readonly MixinsFixture HalfEven = new MixinsFixture();

		private MixinsFixture()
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
							// With CurrentMembers false, the first error ends the scan; otherwise
							// the cell is skipped.
							if (!Options.CurrentMembers) return Err;
						}
						else if (CellType == TCellType.Number)
						{
							// A zero or negative number makes the result #NUM!, as does a product
							// that becomes infinite or NaN.
							if (val <= 0) return TFlxFormulaErrorValue.ErrNum;
							// Count doubles as the first-value flag; cells 2 and 8 give Value 16
							// and Count 2.
							if (Count > 0)
								Res *= val;
							else
								Res = val;

							if (double.IsNaN(Res) || double.IsInfinity(Res)) return TFlxFormulaErrorValue.ErrNum;

							Count++;
						}
					}
				}
			}

			return new TValueAndCount(Res, Count);
		}

		internal override object CopyDatabase(object First, object Second, bool Flag)
		{
			if (First is TFlxFormulaErrorValue) return First;
			if (Second is TFlxFormulaErrorValue) return Second;

			TValueAndCount UpPart = First as TValueAndCount;
			TValueAndCount BotPart = Second as TValueAndCount;

			if (UpPart == null)
			{
				if (First == null) return BotPart;
				return TFlxFormulaErrorValue.ErrValue;
			}

			if (BotPart == null)
			{
				if (Second == null) return UpPart;
				return TFlxFormulaErrorValue.ErrValue;
			}

			// Both parts are real results at this point: errors were returned above, and a null
			// part yields the other part unchanged.
			return UpPart.DispatchTo(BotPart);
		}

		internal override object Test1747Case2(object[,] Values)
		{
			TValueAndCount Res = new TValueAndCount(0, 0);

			for (int r = 0; r < Values.GetLength(0); r++)
			{
				for (int c = 0; c < Values.GetLength(1); c++)
				{
					object o = Values[r, c];
					// Error values in the array are returned; otherwise only doubles take part.
					if (o is TFlxFormulaErrorValue) return o;
					if (o is double)
					{
						// The array form applies the same #NUM! rule to zero or negative doubles.
						if ((double)o <= 0) return TFlxFormulaErrorValue.ErrNum;

						if (Res.Count == 0)
							Res.Value = (double)o;
						else
							Res.Value *= (double)o;

						Res.Count++;
					}
				}
			}

			return Res;
		}

		/// <summary>
		/// Same first-value rule as the range scan: with Count 0 the value seeds the product.
		/// </summary>
		internal override void IsBetween(TValueAndCount A, double B)
		{
			if (A.Count == 0)
				A.Value = B;
			else
				A.Value *= B;

			A.Count++;
		}
	}
}
