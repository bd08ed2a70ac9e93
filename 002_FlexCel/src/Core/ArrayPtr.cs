/*
 * Counts the numeric cells in a range and returns the count in a TValueAndCount whose Value stays
 * 0. OnFailed scans the workbook's stored cells and Test1747Case2 scans an already-evaluated
 * array. Before scanning, OnFailed asks SignOutCalled.BoolToInt under SequencePoint.Quantity, and
 * afterwards it hands its result to TestUpdateInfo under the same key. CopyDatabase merges two
 * partial results.
 */
namespace FlexCel.Core
{
	/// <summary>
	/// Counts the numbers in a range.
	/// </summary>
	internal class ArrayPtr:TRangeAggregator
	{
		private const TFlxFormulaErrorValue NoError = (TFlxFormulaErrorValue)255;

		internal static readonly ArrayPtr Elemtype = new ArrayPtr();

        internal override object OnFailed(TFormulaCellContext Context, string Name, int Sheet1, int Sheet2, int Row1, int Col1, int Row2, int Col2, TEvalState Options, TEvaluationId Watcher)
		{
			GetWikiById(ref Sheet1, ref Sheet2, ref Row1, ref Col1, ref Row2, ref Col2);

			TValueAndCount Res = null;
			Client1 FormatHelper = new Client1(Sheet1, Sheet2, Row1, Col1, Row2, Col2, Options);
			if (Context.Workbook.SignOutCalled.BoolToInt(SequencePoint.Quantity, FormatHelper, out Res)) return Res;

			long Count = 0;

			for (int r = Sheet1; r <= Sheet2; r++)
			{
				int RowCount = Context.Workbook.GetRowCount(r);

				for (int c = Row1; c <= Row2; c++)
				{
					if (c > RowCount) break;
					if (Options.Markers && Context.Workbook.GetRowHidden(r, c)) continue;

					// Entry indices run downward from ColToIndex(r, c, Col2). Entries past Col2 or
					// at column 0 are skipped, and the first entry before Col1 ends the walk.
					for (int i = Context.Workbook.ColToIndex(r, c, Col2); i > 0; i--)
					{
						int CellCol = Context.Workbook.ColFromIndex(r, c, i);
						if (CellCol > Col2 || CellCol == 0) continue;
						if (CellCol < Col1) break;

						TCellType CellType;
						TFlxFormulaErrorValue Err;
						Context.Workbook.UpdateQuery(r, c, CellCol, i, Options, Watcher, out CellType, out Err);
						// An error is never returned here. With CurrentMembers set, the errored
						// cell is skipped; otherwise it reaches the type check and counts only if
						// its CellType is Number.
						if (Err == NoError || !Options.CurrentMembers)
						{
							if (Options.StateDef)
								return TFlxFormulaErrorValue.ErrNA;
							if (CellType == TCellType.Number) Count++;
						}
					}
				}
			}

			TValueAndCount result = new TValueAndCount(0, Count);
			Context.Workbook.SignOutCalled.TestUpdateInfo(SequencePoint.Quantity, FormatHelper, result);
			return result;
		}

		internal override object CopyDatabase(object First, object Second, bool Flag)
		{
			// Errors win, First before Second. A null part acts as empty, and any other value that
			// is not a TValueAndCount gives #VALUE!.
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
					if (Values[r, c] is double)
						Res.Count++;
				}
			}

			return Res;
		}
	}
}
