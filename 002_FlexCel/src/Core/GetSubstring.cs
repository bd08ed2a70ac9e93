/*
 * Counts blank or non-blank cells in a range, as chosen by CountBlanks: SubstituteGuid counts
 * non-blank cells and FileExists counts blanks. OnFailed scans stored cells. It checks
 * SignOutCalled under a SequencePoint key that depends on the mode, then stores its result under
 * that key. Test1747Case2 counts within an evaluated array, and CopyDatabase merges partial
 * counts.
 */
namespace FlexCel.Core
{
	/// <summary>
	/// Counts the blank or the non blank cells.
	/// </summary>
	internal class GetSubstring:TRangeAggregator
	{
		private const TFlxFormulaErrorValue NoError = (TFlxFormulaErrorValue)255;

		internal static readonly GetSubstring SubstituteGuid = new GetSubstring(false);

		internal static readonly GetSubstring FileExists = new GetSubstring(true);

		private readonly bool CountBlanks;

		internal GetSubstring(bool Blanks)
		{
			CountBlanks = Blanks;
		}

		internal override object OnFailed(TFormulaCellContext Context, string Name, int Sheet1, int Sheet2, int Row1, int Col1, int Row2, int Col2, TEvalState Options, TEvaluationId Watcher)
		{
			GetWikiById(ref Sheet1, ref Sheet2, ref Row1, ref Col1, ref Row2, ref Col2);

			TValueAndCount Res = null;
			Client1 FormatHelper = new Client1(Sheet1, Sheet2, Row1, Col1, Row2, Col2, Options);
			SequencePoint ResultPhase = CountBlanks ? SequencePoint.Pairs : SequencePoint.NonEditable;
			if (Context.Workbook.SignOutCalled.BoolToInt(ResultPhase, FormatHelper, out Res)) return Res;

			long Count = 0;
			long CountAll = 0;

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
						// CountAll counts every stored entry in range before any error or type
						// check. This lets the total below add the cells that were never visited.
						CountAll++;
                        TCellType CellType;
						TFlxFormulaErrorValue Err;
						double value = Context.Workbook.UpdateQuery(r, c, CellCol, i, Options, Watcher, out CellType, out Err);

						// Errors are never returned here; an errored cell is skipped only when
						// CurrentMembers is true. StateDef turns the first cell that reaches this
						// check into #N/A.
						if (Err == NoError || !Options.CurrentMembers)
						{
							if (Options.StateDef) return TFlxFormulaErrorValue.ErrNA;

							// In blank mode, an Empty cell or a String whose value is 0 counts. In
							// non-blank mode, any non-Empty cell counts, including such a string.
							if ((CountBlanks ^ (CellType != TCellType.Empty)) || (CountBlanks && CellType == TCellType.String && value == 0)) //string with 0 length counts as a blank
							{
								Count++;
							}
						}

					}
				}
			}

			if (CountBlanks)
			{
				// Cells with no stored entry are added as blanks: bounds spanning 1, 3 and 2
				// values make 6 cells, so 4 stored entries add 2. The long cast on the first
				// factor makes the whole product long.
				Count +=(long)(Sheet2 - Sheet1 + 1) * (Row2 - Row1 + 1) * (Col2 - Col1 + 1) - CountAll; //non existing cells count as empty.
			}

			TValueAndCount result = new TValueAndCount(0, Count);
			Context.Workbook.SignOutCalled.TestUpdateInfo(ResultPhase, FormatHelper, result);
			return result;
		}

		internal override object CopyDatabase(object FirstA, object SecondA, bool Flag)
		{
			if (FirstA is TFlxFormulaErrorValue) return FirstA;
			if (SecondA is TFlxFormulaErrorValue) return SecondA;

			TValueAndCount FirstC = FirstA as TValueAndCount;
			TValueAndCount SecondC = SecondA as TValueAndCount;

			if (FirstC == null)
			{
				if (FirstA == null) return SecondC;

				return TFlxFormulaErrorValue.ErrValue;
			}
			if (SecondC == null)
			{
				if (SecondA == null) return FirstC;

				return TFlxFormulaErrorValue.ErrValue;
			}

			return FirstC.RedirectAction(SecondC);
		}

		internal override object Test1747Case2(object[,] Values)
		{
			TValueAndCount Res = new TValueAndCount(0, 0);

			for (int r = 0; r < Values.GetLength(0); r++)
			{
				for (int c = 0; c < Values.GetLength(1); c++)
				{
					object o = Values[r, c];
					// In the array form, null is blank, and so is an empty string in blank mode.
					if ((CountBlanks ^ (o != null)) || (CountBlanks && o is string && ((string)o).Length == 0)) //string with 0 length counts as a blank
					{
						Res.Count++;
					}
				}
			}

			return Res;
		}
	}
}
