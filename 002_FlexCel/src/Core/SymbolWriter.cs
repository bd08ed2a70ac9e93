/*
 * Finds the 1-based position of a lookup value in a one-row or one-column range or array, either
 * as an exact search (match type 0) or as an ordered one (any other value, default 1). If the
 * lookup value or the match type is an array, each element is looked up on its own and the answers
 * come back as an array. Sheet ranges go to SetScriptSite, which can use the workbook's Identifier
 * cache, and in-memory arrays go to Remove1.
 */
namespace FlexCel.Core
{
	internal class SymbolWriter : TFunctionToken
	{
		internal SymbolWriter(int lastIdx, TParsedTokenKind typeIndices, TFunctionAndCache s)
			: base(lastIdx, typeIndices, s)
		{
		}

		/// <summary>
		/// Only ErrValue from the match-type argument is turned into ErrRef; other errors pass
		/// through unchanged.
		/// </summary>
		private static object ConvertMatchTypeError(object value)
		{
			switch ((TFlxFormulaErrorValue)value)
			{
				case TFlxFormulaErrorValue.ErrValue:
					return TFlxFormulaErrorValue.ErrRef;
			}
			return value;
		}

		#region Evaluate
		internal override object Evaluate(TParsedTokenList data, TFormulaCellContext currentarg, TRangeAggregator key, TEvalState col, TEvaluationId delegateArgs)
		{
			int matchType = 1;
			object[,] matchTypeArray = null;

			object[,] valueArray = null;

			// Arguments come off data in this order: the optional match type, then the range, then
			// the lookup value.
			if (FArgCount > 2)
			{
				object tag = data.EvaluateNext(currentarg, col, delegateArgs);
				if (tag is TFlxFormulaErrorValue) return ConvertMatchTypeError(tag);

				TFlxFormulaErrorValue err;
				// The match type may be an array or a single integer; if it is neither, its
				// conversion error is returned.
				if (!TParsedToken.IsBaseProperty(tag, out matchTypeArray)
					&& !TParsedToken.SpecTestSub(tag, out matchType, out err)) return err;
			}

			TCellRef cell1;
			TCellRef cell2;
			object[,] searchArray;
			TFlxFormulaErrorValue rangeErr = TParsedToken.SetFontFamily(data, currentarg, col, delegateArgs, out cell1, out cell2, out searchArray, TFlxFormulaErrorValue.ErrNA, true);
			// 255 means no error; the range comes back either as cell1 and cell2 or as
			// searchArray.
			if (rangeErr != (TFlxFormulaErrorValue)255) return rangeErr;
			if (cell1 != null)
			{
				// Both ends must share Defaulto and FireMethod, or the result is ErrRef.
				if (!ReferenceEquals(cell1.Defaulto, cell2.Defaulto)
					|| cell1.FireMethod != cell2.FireMethod)
				{
					return TFlxFormulaErrorValue.ErrRef;
				}
			}
			object lookupValue = data.EvaluateNext(currentarg, col, delegateArgs);
			if (lookupValue is TFlxFormulaErrorValue) return lookupValue;

			if (TParsedToken.IsBaseProperty(lookupValue, out valueArray) || matchTypeArray != null)
			{
				TParsedToken.SetName(ref matchTypeArray, matchType);
				TParsedToken.SetName(ref valueArray, lookupValue);

				// Both sides go through SetName with their scalar form before CreateAnchor
				// compares them. A false result gives ErrNA, and LogOnAsync supplies the results
				// grid that is filled below.
				if (!TParsedToken.CreateAnchor(valueArray, matchTypeArray)) return TFlxFormulaErrorValue.ErrNA;

				object[,] results = TParsedToken.LogOnAsync(valueArray, matchTypeArray);

				if (searchArray != null)
				{
					for (int i = 0; i < results.GetLength(0); i++)
					{
						for (int j = 0; j < results.GetLength(1); j++)
						{
							TFlxFormulaErrorValue itemErr;
							lookupValue = TParsedToken.EnumDiff(valueArray, i, j);
							// A bad element stores its error in its own result cell instead of
							// failing the whole array.
							if (lookupValue is TFlxFormulaErrorValue)
							{
								results[i, j] = lookupValue;
								continue;
							}
							object itemMatchType = TParsedToken.EnumDiff(matchTypeArray, i, j);
							if (itemMatchType is TFlxFormulaErrorValue)
							{
								results[i, j] = itemMatchType;
								continue;
							}
							if (!TParsedToken.SpecTestSub(itemMatchType, out matchType, out itemErr))
							{
								results[i, j] = itemErr;
								continue;
							}

							results[i, j] = TParsedToken.ReadFile(Remove1(searchArray, lookupValue, matchType, currentarg.Dates1904), currentarg.Dates1904);
						}
					}
				}
				else
				{
					for (int i = 0; i < results.GetLength(0); i++)
					{
						for (int j = 0; j < results.GetLength(1); j++)
						{
							TFlxFormulaErrorValue itemErr;
							lookupValue = TParsedToken.EnumDiff(valueArray, i, j);
							if (lookupValue is TFlxFormulaErrorValue)
							{
								results[i, j] = lookupValue;
								continue;
							}
							object itemMatchType = TParsedToken.EnumDiff(matchTypeArray, i, j);
							if (itemMatchType is TFlxFormulaErrorValue)
							{
								results[i, j] = itemMatchType;
								continue;
							}
							if (!TParsedToken.SpecTestSub(itemMatchType, out matchType, out itemErr))
							{
								results[i, j] = itemErr;
								continue;
							}

							results[i, j] = TParsedToken.ReadFile(SetScriptSite(cell1.Defaulto, cell1.FireMethod, cell1.GetterRole, cell1.Scrollable,
								 cell2.GetterRole, cell2.Scrollable, lookupValue, matchType, col, delegateArgs, false), currentarg.Dates1904);
						}
					}
				}
				return TParsedToken.SetFullName(results);

			}
			if (searchArray != null) return Remove1(searchArray, lookupValue, matchType, currentarg.Dates1904);
			return SetScriptSite(cell1.Defaulto, cell1.FireMethod, cell1.GetterRole, cell1.Scrollable, cell2.GetterRole, cell2.Scrollable,
				 lookupValue, matchType, col, delegateArgs, false);


		}
		#endregion

		/// <summary>
		/// The search cache is used for every ordered search, but for an exact search only when
		/// AppendType, used as the wildcard test, reports false for the text.
		/// </summary>
		private static bool CanUseSearchCache(int matchType, string valueStr)
		{
			return matchType != 0 || !TParsedToken.AppendType(valueStr);
		}

		#region SetScriptSite
		internal static object SetScriptSite(ExcelFile workbook, int sheet, int row1, int col1, int row2, int col2, object lookupValue, int matchType, TEvalState col, TEvaluationId delegateArgs, bool allow2D)
		{
			int topR = 0;
			int topC = 0;

			TParsedToken.SendRunnerPage(ref topR, ref topC, ref row1, ref col1, ref row2, ref col2);
			// Without allow2D, a block with more than one row and more than one column gives
			// ErrNA.
			if (!allow2D && row1 != row2 && col1 != col2) return TFlxFormulaErrorValue.ErrNA;

			// horiz is true when the row span is at least the column span, and then the scan steps
			// through rows of col1; otherwise it steps through columns of row1.
			bool horiz = (row2 - row1 >= col2 - col1);
			int topLeft = horiz ? row1 : col1;
			int bottomRight = horiz ? row2 : col2;

			// A topLeft equal to bottomRight + 1 still passes and scans nothing; a larger gap
			// gives ErrRef.
			if (topLeft - 1 > bottomRight) return TFlxFormulaErrorValue.ErrRef;

			object value = TParsedToken.ReadFile(lookupValue, workbook.OptionsDates1904);
			string valueStr = lookupValue as string;
			bool hasWildcards = TParsedToken.AppendType(valueStr);

			int cachedPos;
			// A cache hit returns at once as a 1-based position: cached position 7 with topLeft 3
			// gives 5.
			if (workbook.Identifier != null && workbook.Identifier.CreateEvents(sheet, row1, col1, row2, col2, value, false, out cachedPos)) return cachedPos - topLeft + 1;

			if (matchType != 0 && workbook.Identifier != null)
			{
				workbook.Identifier.ParseValue(sheet, row1, col1, row2, col2, false);
			}

			int iStart = topLeft;
			int rFinal = -1;
			int j = topLeft;
			if (workbook.Identifier != null && CanUseSearchCache(matchType, valueStr))
			{


				// Test1x2x2 gives the position already covered, so the scan resumes after it; for
				// match types -1 and 1, AssignSetting also supplies rFinal as a fallback position.
				iStart = workbook.Identifier.Test1x2x2(sheet, row1, col1, row2, col2, false, topLeft - 1);
				j = iStart + 1;

				if (matchType == -1)
				{
					workbook.Identifier.AssignSetting(sheet, row1, col1, row2, col2, false, value, true, out rFinal);
				}
				else if (matchType == 1)
				{
					workbook.Identifier.AssignSetting(sheet, row1, col1, row2, col2, false, value, false, out rFinal);
				}
			}


			int rInc = 0;

			for (int i = j; i <= bottomRight; i++)
			{
				object cellValue = horiz ?
					workbook.Adjust(sheet, i, col1, -1, col, delegateArgs) :
					workbook.Adjust(sheet, row1, i, -1, col, delegateArgs);

				if (cellValue != null)
				{
					object o = TParsedToken.ReadFile(cellValue, workbook.OptionsDates1904);
					if (workbook.Identifier != null && i > iStart)
					{
						workbook.Identifier.ConsWorks(sheet, row1, col1, row2, col2, false, i, o, i, matchType != 0);
					}
					TFlxFormulaErrorValue err;
					int cmp = TParsedToken.GetResource(o, value, valueStr, hasWildcards, matchType == 0, true, out err);
					if (err == (TFlxFormulaErrorValue)255)
					{
						// In an ordered search, the first cell whose cmp has the same sign as
						// matchType ends the scan. The answer is then the last cell before it that
						// compared without error (rInc), then rFinal, then ErrNA.
						if (cmp == 0 && matchType == 0) return i - topLeft + 1;
						if ((matchType > 0 && cmp > 0) || (matchType < 0 && cmp < 0))
						{
							if (rInc > 0) return rInc;
							if (rFinal != -1) return rFinal - topLeft + 1;
							return TFlxFormulaErrorValue.ErrNA;
						}
						rInc = i - topLeft + 1;
					}
				}
			}

			// If the scan ran off the end, the last candidate is returned only when CompileQuery
			// accepts its cell against lookupValue; otherwise the result is rFinal or ErrNA.
			if (rInc > 0 && matchType != 0)
			{
				if (TParsedToken.CompileQuery(horiz ?
					workbook.Adjust(sheet, row1+rInc-1, col1, -1, col, delegateArgs) :
					workbook.Adjust(sheet, row1, col1+rInc-1, -1, col, delegateArgs), lookupValue)) return rInc;
			}

			if (rFinal != -1) return rFinal - topLeft + 1;

			return TFlxFormulaErrorValue.ErrNA;
		}
		#endregion

		#region Remove1
		internal static object Remove1(object[,] lookupArray, object lookupValue, int matchType, bool dates1904)
		{
			// Only a one-row or one-column array is searched; dim is the dimension longer than
			// one, or the columns for a single row or a single cell.
			if (lookupArray.GetLength(0) > 1 && lookupArray.GetLength(1) > 1) return TFlxFormulaErrorValue.ErrNA;
			int dim = lookupArray.GetLength(0) > 1 ? 0 : 1;
			object value = TParsedToken.ReadFile(lookupValue, dates1904);

			string valueStr = lookupValue as string;
			bool hasWildcards = TParsedToken.AppendType(valueStr);

			for (int i = 0; i < lookupArray.GetLength(dim); i++)
			{
				TFlxFormulaErrorValue err;

				int cmp = dim == 0? TParsedToken.GetResource(TParsedToken.ReadFile(lookupArray[i, 0], dates1904), value, valueStr, hasWildcards, matchType == 0, true, out err):
					TParsedToken.GetResource(TParsedToken.ReadFile(lookupArray[0, i], dates1904), value, valueStr, hasWildcards, matchType == 0, true, out err);
					

				if (err == (TFlxFormulaErrorValue)255)
				{
					// Positions are 1-based. In ordered mode the element before the first passing
					// one is returned: a pass at zero-based index 2 returns 2, and a pass at the
					// first element gives ErrNA.
					if (cmp == 0 && matchType == 0) return i + 1;
					if ((matchType > 0 && cmp > 0) || (matchType < 0 && cmp < 0))
					{
						if (i > 0) return i;
						return TFlxFormulaErrorValue.ErrNA;
					}
				}
			}

			// In ordered mode, a scan that never passes the lookup returns the last position, also
			// for a one-element array.
			if (matchType != 0 && lookupArray.GetLength(dim) > 0) return lookupArray.GetLength(dim);

			return TFlxFormulaErrorValue.ErrNA;
		}
		#endregion

	}
}
