/*
 * Collects the sum and the count for an average over a range, from stored cells in OnFailed or an
 * evaluated array in Test1747Case2. The two shared instances differ only in IncludeNonNumbers.
 * That flag also picks the SequencePoint key OnFailed uses with SignOutCalled, so the two
 * instances keep their stored results apart. CopyDatabase merges partial results, and IsBetween
 * adds a single value to one.
 */
namespace FlexCel.Core
{
	/// <summary>
	/// Calculates the sum and count needed for an average on known variables.
	/// </summary>
	internal class Evaluator:TRangeAggregator
	{
		private const TFlxFormulaErrorValue NoError = (TFlxFormulaErrorValue)255;

		internal static readonly Evaluator SearchTextBox = new Evaluator(true);

		internal static readonly Evaluator ReadingMode = new Evaluator(false);

		/// <summary>SearchTextBox under the name the variance functions use.</summary>
		internal static Evaluator InlineObjects => SearchTextBox;

		/// <summary>ReadingMode under the name the variance functions use.</summary>
		internal static Evaluator ShouldEmbedUrl => ReadingMode;

		/// <summary>
		/// When true, non-empty cells that are not numbers also raise Count. Only Bool cells add
		/// their value to the sum; strings add nothing.
		/// </summary>
		private readonly bool IncludeNonNumbers;

		private Evaluator(bool NonNumbers)
		{
			IncludeNonNumbers = NonNumbers;
		}

		internal override object OnFailed(TFormulaCellContext Context, string Name, int Sheet1, int Sheet2, int Row1, int Col1, int Row2, int Col2, TEvalState Options, TEvaluationId Watcher)
		{
			GetWikiById(ref Sheet1, ref Sheet2, ref Row1, ref Col1, ref Row2, ref Col2);

			TValueAndCount Res = null;
			Client1 FormatHelper = new Client1(Sheet1, Sheet2, Row1, Col1, Row2, Col2, Options);
			SequencePoint ResultPhase = IncludeNonNumbers ? SequencePoint.Wasted : SequencePoint.LoggedTransaction;
			if (Context.Workbook.SignOutCalled.BoolToInt(ResultPhase, FormatHelper, out Res)) return Res;

			double Avg = 0;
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
							// With CurrentMembers false, the first error ends the scan; with it
							// true, the cell is skipped.
							if (!Options.CurrentMembers) return Err;
						}
						else if (CellType == TCellType.Number)
						{
							Avg += val;
							Count++;
						}
						else if (IncludeNonNumbers && CellType != TCellType.Empty)
						{
							if (CellType == TCellType.Bool) Avg += val;
							Count++;
						}
					}
				}
			}

			// Example with IncludeNonNumbers true: cells 4, 6, "x" and an empty cell give sum 10
			// and Count 3. With it false, the same cells give Count 2.
			TValueAndCount result = new TValueAndCount(Avg, Count);
			Context.Workbook.SignOutCalled.TestUpdateInfo(ResultPhase, FormatHelper, result);
			return result;
		}

		/// <summary>
		/// Merges two partial sum/count results; null means "nothing yet", and any
		/// non-TValueAndCount value is a #VALUE! error.
		/// </summary>
		internal override object CopyDatabase(object First, object Second, bool Flag)
		{
			if (First is TFlxFormulaErrorValue) return First;
			if (Second is TFlxFormulaErrorValue) return Second;

			TValueAndCount FirstGeo = First as TValueAndCount;
			TValueAndCount SecondGeo = Second as TValueAndCount;

			if (FirstGeo == null) return First == null ? SecondGeo : TFlxFormulaErrorValue.ErrValue;
			if (SecondGeo == null) return Second == null ? FirstGeo : TFlxFormulaErrorValue.ErrValue;

			return FirstGeo.RedirectAction(SecondGeo);
		}

		internal override object Test1747Case2(object[,] Values)
		{
			TValueAndCount Res = new TValueAndCount(0, 0);
			for (int r = 0; r < Values.GetLength(0); r++)
			{
				for (int c = 0; c < Values.GetLength(1); c++)
				{
					object o = Values[r, c];
					// The array form ignores IncludeNonNumbers: only doubles count, and the first
					// error in row-major order is returned.
					if (o is TFlxFormulaErrorValue) return o;
					if (o is double)
					{
						Res.Value += (double)o;
						Res.Count++;
					}
				}
			}

			return Res;
		}

		/// <summary>
		/// Adds B to the sum and one to the count of an existing partial result.
		/// </summary>
		internal override void IsBetween(TValueAndCount A, double B)
		{
			A.Value += B;
			A.Count++;
		}
	}
}
