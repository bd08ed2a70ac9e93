using System;
using System.Globalization;
using FlexCel.Core;


namespace FlexCel.Core
{
    internal abstract class AdapterFactory: BarEvent
    {
        protected abstract object CountFrom(object ledgerSearch, GuidMapping instanceIdentifier);

        protected AdapterFactory(ExitKind kind, FakeFile file)
            : base(3, kind, file)
        {
        }

        /// <summary>
        /// Arguments arrive last-first: criteria range, then field, then database range.
        /// </summary>
        internal object AddResult(MemberBookmark reader, GuidMapping resultRestrictions,
            Comparison service, WithContainer fullText, ToDoSkill watcher)
        {
            object beg = reader.Replace3(service, fullText, watcher);
            if (beg is TFlxFormulaErrorValue)
                return TFlxFormulaErrorValue.ErrValue;

            PinvokeMap minCell = null;
            PinvokeMap maxCell = null;
            TFlxFormulaErrorValue err = LeafUOct.ToBgraColor(beg, out minCell, out maxCell, TFlxFormulaErrorValue.ErrValue);
            if (err != TFlxFormulaErrorValue.NoError) return err;
            // A range must lie on one file and sheet, and needs a header row plus at least one
            // more row.
            if (minCell.FHasEH != maxCell.FHasEH || minCell.AutoMaps != maxCell.AutoMaps) return TFlxFormulaErrorValue.ErrValue;
            if (minCell.TextView >= maxCell.TextView) return TFlxFormulaErrorValue.ErrValue;

            object end = reader.GetAncestors(service, AuthModule.TextEncoding, fullText, watcher);
            if (end is TFlxFormulaErrorValue) return end;

            object valReplace = reader.Replace3(service, fullText, watcher);
            if (valReplace is TFlxFormulaErrorValue) return TFlxFormulaErrorValue.ErrValue;

            PinvokeMap minLimits = null;
            PinvokeMap maxLimits = null;
            err = LeafUOct.ToBgraColor(valReplace, out minLimits, out maxLimits, TFlxFormulaErrorValue.ErrValue);
            if (err != TFlxFormulaErrorValue.NoError) return err;
            if (minLimits.FHasEH != maxLimits.FHasEH || minLimits.AutoMaps != maxLimits.AutoMaps)
                return TFlxFormulaErrorValue.ErrValue;
            if (minLimits.TextView >= maxLimits.TextView) return TFlxFormulaErrorValue.ErrValue;

            string sValEnd = end as string;
            int spec = -1;
            if (sValEnd != null)
            {
                // A text field is matched case-insensitively against the database header row and
                // becomes a 1-based column number.
                for (int i = minLimits.WhereCriteria; i <= maxLimits.WhereCriteria; i++)
                {
                    if (String.Equals(sValEnd, Convert.ToString(minLimits.FHasEH.TestOneBoolean(
                         minLimits.AutoMaps, minLimits.TextView, i, -1, fullText, watcher), CultureInfo.CurrentCulture),
                         StringComparison.OrdinalIgnoreCase))
                    {
                        spec = i - minLimits.WhereCriteria + 1;
                        break;
                    }
                }
            }
            else
            {
                double dblValEnd;
                if (!LeafUOct.GetURL(end, out dblValEnd, service.StateInEquals)) return TFlxFormulaErrorValue.ErrValue;
                // A numeric field is truncated down, so 2.7 selects column 2.
                spec = (int)Math.Floor(dblValEnd);
            }

            // The field must name a column inside the database range.
            if (spec <= 0 || spec > maxLimits.WhereCriteria - minLimits.WhereCriteria + 1)
                return TFlxFormulaErrorValue.ErrValue;

            //test unicity
            EnumerateInput dctInput = factorSequences(service.OutlookTaskUrl, minLimits, maxLimits, fullText, watcher);

            parseSections(service.OutlookTaskUrl, resultRestrictions, minCell, maxCell, dctInput, fullText, watcher, minLimits.TextView);

            //Now check for the range used by the result.
            return visitorsForEntries(service.OutlookTaskUrl, resultRestrictions, minLimits, maxLimits, minLimits.WhereCriteria + spec - 1,
                fullText, watcher);
        }

        /// <summary>
        /// Maps each header text to its column. Empty headers are skipped and for repeated headers
        /// the first column wins.
        /// </summary>
        private static EnumerateInput factorSequences(ExcelFile xls,
			PinvokeMap minLimits, PinvokeMap maxLimits,
			WithContainer fullText, ToDoSkill watcher)
		{
			EnumerateInput result = new EnumerateInput();
			for (int i = minLimits.WhereCriteria; i <= maxLimits.WhereCriteria; i++)
			{
				object beg = LeafUOct.TestNotNull(minLimits.FHasEH.TestOneBoolean(minLimits.AutoMaps, 
                    minLimits.TextView, i, -1, fullText, watcher), xls.OptionsDates1904);
				if (beg != null)
				{
					string key = Convert.ToString(beg, CultureInfo.CurrentCulture);
					if (key != null && key.Length != 0 && !result.ContainsKey(key)) result[key] = i;
				}
			}
			return result;
		}

		/// <summary>
		/// For each criteria column, the database column with the same header, or -1 when no header
		/// matches.
		/// </summary>
		private static int[] setThresholds(ExcelFile xls,
			PinvokeMap minCell, PinvokeMap maxCell,
			EnumerateInput hashLimits, WithContainer fullText, ToDoSkill watcher)
		{
			int[] result = new int[maxCell.WhereCriteria - minCell.WhereCriteria + 1];
			for (int i = minCell.WhereCriteria; i <= maxCell.WhereCriteria; i++)
			{
				string key = Convert.ToString(LeafUOct.TestNotNull(minCell.FHasEH.TestOneBoolean(minCell.AutoMaps, 
                    minCell.TextView, i, -1, fullText, watcher), xls.OptionsDates1904), CultureInfo.CurrentCulture);
                int row;
                if (hashLimits.TryGetValue(key, out row))
                {
                    result[i - minCell.WhereCriteria] = row;
                }
                else result[i - minCell.WhereCriteria] = -1;
			}
			return result;
		}

        /// <summary>
        /// Builds one array per criteria row below the header. Rows are alternatives, and entries
        /// within a row must all hold.
        /// </summary>
        static private void parseSections(ExcelFile xls, GuidMapping resultRestrictions, PinvokeMap minCell, PinvokeMap maxCell,
			EnumerateInput hashLimits, WithContainer fullText, ToDoSkill watcher, int headerRow)
		{
			int[] thr = setThresholds(xls, minCell, maxCell, hashLimits, fullText, watcher);

			resultRestrictions.Mulliken = new IssueMarker[maxCell.TextView - minCell.TextView][];
			int index = 0;
			for (int lst = minCell.TextView + 1; lst <= maxCell.TextView; lst++)
			{
				int irow = 0;
				resultRestrictions.Mulliken[index] = new IssueMarker[maxCell.WhereCriteria - minCell.WhereCriteria + 1];
				for (int i = minCell.WhereCriteria; i <= maxCell.WhereCriteria; i++)
				{
					int row = thr[i - minCell.WhereCriteria];
					// A criteria header matching no database column is only used for formula
					// criteria.
					if (row < 0) //this is a critieria.
					{
						int jcol = -1;
						object oc = minCell.FHasEH.GetCellValue(minCell.AutoMaps, lst, i, ref jcol);
						if (oc == null) continue;

						TFormula f = oc as TFormula;
						if (f != null)
						{
							resultRestrictions.Mulliken[index][irow] = new TypeOfMember(f.AspectRatio, minCell.FHasEH, minCell.AutoMaps, 
                                new ConsoleTable(lst, 0, i, 0), headerRow); 
							irow++;
						}
						else
						{
							bool isCaseSensitive;
							if (LeafUOct.SetProperties(oc, out isCaseSensitive))
							{
								// A true value is skipped; false or any non-boolean makes the
								// whole row reject every record.
								if (isCaseSensitive) continue;
							}
							//else not a string bool
							resultRestrictions.Mulliken[index][0] = new ToolBarLabel();
							break; 
						}

					}
					else //it's a value
					{
						object val = LeafUOct.TestNotNull(minCell.FHasEH.TestOneBoolean(minCell.AutoMaps, lst, 
                            i, -1, fullText, watcher), xls.OptionsDates1904);
						// Empty criteria cells add no condition.
						if (val != null)
						{
							resultRestrictions.Mulliken[index][irow] = EquatableModel.ParseDouble(val, thr[i - minCell.WhereCriteria], true);
							irow++;
						}
					}
				}
				index++;
			}
		}

		private static bool ResolveLValue(ExcelFile xls, WithContainer fullText, ToDoSkill watcher,
			int sheetIndex, int fromRow, IssueMarker[] criteria)
		{
			for (int i = 0; i < criteria.Length; i++)
			{
				IssueMarker criterion = criteria[i];
				// Arrays are filled from the front, so the first null ends the conditions. A row
				// with none matches every record.
				if (criterion == null) return true;
				if (!criterion.HasColumn(xls, fullText, watcher, sheetIndex, fromRow))
					return false;
			}		
			return true;
		}

		private static bool Process32Next(ExcelFile xls, WithContainer fullText, ToDoSkill watcher,
			GuidMapping resultRestrictions, int sheetIndex, int fromRow)
		{
			for (int i = 0; i < resultRestrictions.Mulliken.Length; i++)
			{
				if (ResolveLValue(xls, fullText, watcher, sheetIndex, fromRow, resultRestrictions.Mulliken[i]))
					return true;
			}
			return false;
		}

        private object visitorsForEntries(ExcelFile xls, GuidMapping resultRestrictions,
			PinvokeMap minLimits, PinvokeMap maxLimits,
			int resultColumn,
			WithContainer fullText, ToDoSkill watcher)
		{
			// Data rows start below the header; the first non-null result from CountFrom is
			// returned.
			for (int iSht = minLimits.TextView + 1; iSht <= maxLimits.TextView; iSht++)
			{
				if (Process32Next(minLimits.FHasEH, fullText, watcher, resultRestrictions, minLimits.AutoMaps, iSht))
				{
					object val = LeafUOct.TestNotNull(minLimits.FHasEH.TestOneBoolean(minLimits.AutoMaps, 
                        iSht, resultColumn, -1, fullText, watcher), xls.OptionsDates1904);
					object valRes = CountFrom(val, resultRestrictions);
					if (valRes != null) return valRes;
				}
			}
			return null;
		}
    }
}
