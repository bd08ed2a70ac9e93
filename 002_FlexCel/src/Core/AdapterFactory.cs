/*
 * Evaluates a three-argument function over a table range: one range supplies criteria, one value
 * picks a column, and another range is scanned row by row. CalcNewSizes checks both ranges and the
 * column choice. factorSequences and setThresholds then match criteria headers to table columns by
 * header text, and parseSections turns each criteria row into an array of EventField tests stored
 * in resultRestrictions.StaticField. visitorsForEntries walks the table rows and keeps those for
 * which Process32Next finds a criteria row whose tests all pass. It hands each kept value to the
 * subclass's GetFieldSig, which decides when the scan stops.
 */
using System;
using System.Globalization;
using FlexCel.Core;


namespace FlexCel.Core
{
    internal abstract class AdapterFactory: TFunctionToken
    {
        /// <summary>
        /// Called for each table row that meets the criteria, with that row's value in the chosen
        /// column. Returning null continues the scan; any other value ends it and becomes the
        /// result.
        /// </summary>
        protected abstract object GetFieldSig(object ledgerSearch, BaseAuto instanceIdentifier);

        protected AdapterFactory(TParsedTokenKind kind, TFunctionAndCache file)
            : base(3, kind, file)
        {
        }

        internal object CalcNewSizes(TParsedTokenList reader, BaseAuto resultRestrictions,
            TFormulaCellContext service, TEvalState fullText, TEvaluationId watcher)
        {
            // The first range read is the criteria range: its first GetterRole holds the headers
            // and each later GetterRole is one criteria row.
            object beg = reader.TestMonthShift(service, fullText, watcher);
            if (beg is TFlxFormulaErrorValue)
                return TFlxFormulaErrorValue.ErrValue;

            TCellRef minCell = null;
            TCellRef maxCell = null;
            TFlxFormulaErrorValue err = TParsedToken.ReadResolution(beg, out minCell, out maxCell, TFlxFormulaErrorValue.ErrValue);
            if (err != TFlxFormulaErrorValue.NoError) return err;
            // Both corners must share Defaulto and FireMethod, and the range must span at least
            // two GetterRole values (a header plus one criteria row); otherwise the result is
            // ErrValue.
            if (minCell.Defaulto != maxCell.Defaulto || minCell.FireMethod != maxCell.FireMethod) return TFlxFormulaErrorValue.ErrValue;
            if (minCell.GetterRole >= maxCell.GetterRole) return TFlxFormulaErrorValue.ErrValue;

            // The middle value picks the result column, either as header text or as a 1-based
            // position.
            object end = reader.EvaluateNextWith(service, AuthModule.TextEncoding, fullText, watcher);
            if (end is TFlxFormulaErrorValue) return end;

            // The last range read is the table, and it is checked by the same rules as the
            // criteria range.
            object valReplace = reader.TestMonthShift(service, fullText, watcher);
            if (valReplace is TFlxFormulaErrorValue) return TFlxFormulaErrorValue.ErrValue;

            TCellRef minLimits = null;
            TCellRef maxLimits = null;
            err = TParsedToken.ReadResolution(valReplace, out minLimits, out maxLimits, TFlxFormulaErrorValue.ErrValue);
            if (err != TFlxFormulaErrorValue.NoError) return err;
            if (minLimits.Defaulto != maxLimits.Defaulto || minLimits.FireMethod != maxLimits.FireMethod)
                return TFlxFormulaErrorValue.ErrValue;
            if (minLimits.GetterRole >= maxLimits.GetterRole) return TFlxFormulaErrorValue.ErrValue;

            string sValEnd = end as string;
            int spec = -1;
            if (sValEnd != null)
            {
                // Header text is matched ignoring case against each header cell converted with the
                // current culture, and the first match wins. For headers at Scrollable 3 to 6 and
                // a match at 5, spec is 5 - 3 + 1 = 3.
                for (int i = minLimits.Scrollable; i <= maxLimits.Scrollable; i++)
                {
                    if (String.Equals(sValEnd, Convert.ToString(minLimits.Defaulto.Adjust(
                         minLimits.FireMethod, minLimits.GetterRole, i, -1, fullText, watcher), CultureInfo.CurrentCulture),
                         StringComparison.OrdinalIgnoreCase))
                    {
                        spec = i - minLimits.Scrollable + 1;
                        break;
                    }
                }
            }
            else
            {
                double dblValEnd;
                if (!TParsedToken.Whitespace(end, out dblValEnd, service.Dates1904)) return TFlxFormulaErrorValue.ErrValue;
                // A number is floored, so 2.9 selects the second column.
                spec = (int)Math.Floor(dblValEnd);
            }

            // spec must lie in 1..width. Text that matched no header leaves spec at -1 and fails
            // here.
            if (spec <= 0 || spec > maxLimits.Scrollable - minLimits.Scrollable + 1)
                return TFlxFormulaErrorValue.ErrValue;

            //test unicity
            Tokens dctInput = factorSequences(service.Workbook, minLimits, maxLimits, fullText, watcher);

            // The criteria tests must be built into resultRestrictions.StaticField before the
            // scan, which reads them for every table row. The table header row is passed along for
            // formula criteria.
            parseSections(service.Workbook, resultRestrictions, minCell, maxCell, dctInput, fullText, watcher, minLimits.GetterRole);

            //Now check for the range used by the result.
            return visitorsForEntries(service.Workbook, resultRestrictions, minLimits, maxLimits, minLimits.Scrollable + spec - 1,
                fullText, watcher);
        }

        /// <summary>
        /// Maps each non-empty header text of the table to its Scrollable position. Null cells are
        /// skipped, and for duplicate headers only the first, lowest position is kept.
        /// </summary>
        private static Tokens factorSequences(ExcelFile xls,
			TCellRef minLimits, TCellRef maxLimits,
			TEvalState fullText, TEvaluationId watcher)
		{
			Tokens result = new Tokens();
			for (int i = minLimits.Scrollable; i <= maxLimits.Scrollable; i++)
			{
				object beg = TParsedToken.ReadFile(minLimits.Defaulto.Adjust(minLimits.FireMethod, 
                    minLimits.GetterRole, i, -1, fullText, watcher), xls.OptionsDates1904);
				if (beg != null)
				{
					string key = Convert.ToString(beg, CultureInfo.CurrentCulture);
					if (key != null && key.Length != 0 && !result.ContainsKey(key)) result[key] = i;
				}
			}
			return result;
		}

		/// <summary>
		/// For each criteria column, looks its header text up in the table map and stores the table
		/// position, or -1 when the header names no table column. A null header converts to an
		/// empty string, which is never stored, so it also gets -1.
		/// </summary>
		private static int[] setThresholds(ExcelFile xls,
			TCellRef minCell, TCellRef maxCell,
			Tokens hashLimits, TEvalState fullText, TEvaluationId watcher)
		{
			int[] result = new int[maxCell.Scrollable - minCell.Scrollable + 1];
			for (int i = minCell.Scrollable; i <= maxCell.Scrollable; i++)
			{
				string key = Convert.ToString(TParsedToken.ReadFile(minCell.Defaulto.Adjust(minCell.FireMethod, 
                    minCell.GetterRole, i, -1, fullText, watcher), xls.OptionsDates1904), CultureInfo.CurrentCulture);
                int row;
                if (hashLimits.TryGetValue(key, out row))
                {
                    result[i - minCell.Scrollable] = row;
                }
                else result[i - minCell.Scrollable] = -1;
			}
			return result;
		}

        /// <summary>
        /// Creates one EventField array per criteria row below the header, each as long as the
        /// criteria range is wide. Tests are packed from index 0 in column order, so the first null
        /// slot marks the end of a row's tests.
        /// </summary>
        static private void parseSections(ExcelFile xls, BaseAuto resultRestrictions, TCellRef minCell, TCellRef maxCell,
			Tokens hashLimits, TEvalState fullText, TEvaluationId watcher, int headerRow)
		{
			int[] thr = setThresholds(xls, minCell, maxCell, hashLimits, fullText, watcher);

			resultRestrictions.StaticField = new EventField[maxCell.GetterRole - minCell.GetterRole][];
			int index = 0;
			for (int lst = minCell.GetterRole + 1; lst <= maxCell.GetterRole; lst++)
			{
				int irow = 0;
				resultRestrictions.StaticField[index] = new EventField[maxCell.Scrollable - minCell.Scrollable + 1];
				for (int i = minCell.Scrollable; i <= maxCell.Scrollable; i++)
				{
					int row = thr[i - minCell.Scrollable];
					if (row < 0) //this is a critieria.
					{
						int jcol = -1;
						// A column whose header is not a table column is read raw. An empty cell
						// adds no test, and a formula becomes a TypeOfMember built from the cell's
						// position and the table header row.
						object oc = minCell.Defaulto.GetCellValue(minCell.FireMethod, lst, i, ref jcol);
						if (oc == null) continue;

						TFormula f = oc as TFormula;
						if (f != null)
						{
							resultRestrictions.StaticField[index][irow] = new TypeOfMember(f.AspectRatio, minCell.Defaulto, minCell.FireMethod, 
                                new ConsoleTable(lst, 0, i, 0), headerRow); 
							irow++;
						}
						else
						{
							// A boolean true adds no test. Any other value puts a ToolBarLabel at
							// slot 0 and stops the row; since ToolBarLabel.HasColumn is always
							// false, that row then matches nothing.
							bool isCaseSensitive;
							if (TParsedToken.UpdateSeats(oc, out isCaseSensitive))
							{
								if (isCaseSensitive) continue;
							}
							//else not a string bool
							resultRestrictions.StaticField[index][0] = new ToolBarLabel();
							break; 
						}

					}
					else //it's a value
					{
						// A column that names a table column gets a test from its non-null value,
						// tied to the table position taken from thr.
						object val = TParsedToken.ReadFile(minCell.Defaulto.Adjust(minCell.FireMethod, lst, 
                            i, -1, fullText, watcher), xls.OptionsDates1904);
						if (val != null)
						{
							resultRestrictions.StaticField[index][irow] = EquatableModel.ParseDouble(val, thr[i - minCell.Scrollable], true);
							irow++;
						}
					}
				}
				index++;
			}
		}

		/// <summary>
		/// Every test in one criteria row must pass. Reaching a null slot ends the row as a match,
		/// so a row with no tests matches every table row.
		/// </summary>
		private static bool ResolveLValue(ExcelFile xls, TEvalState fullText, TEvaluationId watcher,
			int sheetIndex, int fromRow, EventField[] criteria)
		{
			for (int i = 0; i < criteria.Length; i++)
			{
				EventField criterion = criteria[i];
				if (criterion == null) return true;
				if (!criterion.HasColumn(xls, fullText, watcher, sheetIndex, fromRow))
					return false;
			}		
			return true;
		}

		/// <summary>
		/// A table row qualifies when any criteria row matches it. Criteria rows are tried in
		/// order, and the first match stops the search.
		/// </summary>
		private static bool Process32Next(ExcelFile xls, TEvalState fullText, TEvaluationId watcher,
			BaseAuto resultRestrictions, int sheetIndex, int fromRow)
		{
			for (int i = 0; i < resultRestrictions.StaticField.Length; i++)
			{
				if (ResolveLValue(xls, fullText, watcher, sheetIndex, fromRow, resultRestrictions.StaticField[i]))
					return true;
			}
			return false;
		}

        /// <summary>
        /// Scans table rows in order from just below the header, reading the value at resultColumn
        /// for each qualifying row. Returns null when GetFieldSig never returns a value.
        /// </summary>
        private object visitorsForEntries(ExcelFile xls, BaseAuto resultRestrictions,
			TCellRef minLimits, TCellRef maxLimits,
			int resultColumn,
			TEvalState fullText, TEvaluationId watcher)
		{
			for (int iSht = minLimits.GetterRole + 1; iSht <= maxLimits.GetterRole; iSht++)
			{
				if (Process32Next(minLimits.Defaulto, fullText, watcher, resultRestrictions, minLimits.FireMethod, iSht))
				{
					object val = TParsedToken.ReadFile(minLimits.Defaulto.Adjust(minLimits.FireMethod, 
                        iSht, resultColumn, -1, fullText, watcher), xls.OptionsDates1904);
					object valRes = GetFieldSig(val, resultRestrictions);
					if (valRes != null) return valRes;
				}
			}
			return null;
		}
    }
}
