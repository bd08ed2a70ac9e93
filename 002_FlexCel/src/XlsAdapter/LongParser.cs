/*
 * Performs one replace step per cell for a search. Depending on the cell's current content, it
 * writes a value of the same kind, a rebuilt formula, or text parsed into a value. An optional
 * callback may change the format and value or cancel each replacement. ThrowOnStart counts the
 * replacements attempted.
 */
using System;
using FlexCel.Core;

namespace FlexCel.XlsAdapter
{

	/// <summary>
	/// Internal class to handle replacements. Don't use directly.
	/// </summary>
    internal class LongParser : IsFunction
	{
		private readonly object aNewValue;
		private readonly TRichString sNewValue;
        /// <summary>
        /// Replacement counter, incremented after each write attempt, including ones the callback
        /// skipped; the callback receives it plus one.
        /// </summary>
        public int ThrowOnStart;

        public Action<TReplaceAction> CorEval;
		internal LongParser(bool IsRegularExpression, object aSearchFor, object aNewValueString, bool aWholeCellContents, bool aMatchCase, bool Activated, Action<TReplaceAction> aDelegateToken):
			base(IsRegularExpression, aSearchFor, aWholeCellContents, aMatchCase, Activated)
		{
			CorEval = aDelegateToken;

            // DateTime values are kept as given; others go through ConvertToAllowedObject. After
            // the next lines sNewValue is never null: null input yields an empty TRichString.
            if (aNewValueString is DateTime) aNewValue = aNewValueString;
            else aNewValue= TExcelTypes.ConvertToAllowedObject(aNewValueString, IsRegularExpression);
			this.sNewValue = aNewValueString as TRichString;
			if (this.sNewValue == null && aNewValueString != null) this.sNewValue = new TRichString(aNewValueString.ToString());
			if (sNewValue == null) this.sNewValue = new TRichString();
		}

		internal override bool GetRegisterSet(ExcelFile aWorkbook, object Content, int aRow, int aCol, bool aHitOnPopulate)
		{
			// With ImportSym set, the formula is read from the cell even when Content holds only
			// its result.
			TFormula frm = Content as TFormula ?? (this.ImportSym ? aWorkbook.GetCellValue(aRow, aCol) as TFormula : null);
			int xf = aWorkbook.GetCellFormat(aRow, aCol);

			// Without ImportSym, formula cells are never changed.
			if (!this.ImportSym && frm != null)
			{
				return false;
			}
			if (Content == null) 
			{
				return false;
			}
			// When the old and new values are the same kind (see FindOperator), the typed new
			// value is written directly, so a number stays a number instead of being reparsed from
			// text.
			if (!aHitOnPopulate && FindOperator(Content, aNewValue, aWorkbook, aRow, aCol))
			{
                object aValue= aNewValue;
                if (!FormatLabel(aWorkbook, aRow, aCol, ref xf, ref aValue))
                    aWorkbook.SetCellValue(aRow, aCol, aValue, xf);
            }
			else
			{
				TRichString sValue = DoOneTimeSetUp(aWorkbook, Content, aRow, aCol, aHitOnPopulate);
				// Text starting with the formula start token becomes a new formula, reusing the
				// old formula's span when there was one.
				if (sValue != null && sValue.Value != null && sValue.Length > 0 && sValue.Value.StartsWith(TFormulaMessages.TokenString(TFormulaToken.fmStartFormula), StringComparison.Ordinal))
				{ //reselect if formula.
					TFormulaSpan aSpan = (frm == null) ? new TFormulaSpan(): frm.Span;

					 TFormula aNewF = new TFormula( sValue.Value, null, aSpan);
                    object aValue= aNewF;
                    if (!FormatLabel(aWorkbook, aRow, aCol, ref xf, ref aValue))
                        aWorkbook.SetCellValue(aRow, aCol, aValue, xf);
                }
				else
				{
					if (frm != null)
					{
						TFormulaSpan aSpan = frm.Span;
						// Formulas spanning several cells are left untouched and are not counted.
						if (!aSpan.IsOneCell) return false; 
					}

					object aValue = aWorkbook.ConvertString(sValue, ref xf, null);
                    if (!FormatLabel(aWorkbook, aRow, aCol, ref xf, ref aValue))
                        aWorkbook.SetCellValue(aRow, aCol, aValue, xf);
				}
			}

            ThrowOnStart += 1;
            // Every path in this method returns false.
            return false;
		}

        private bool FormatLabel(ExcelFile aWorkbook, int aRow, int aCol, ref int xf, ref object aValue)
        {
            if (CorEval != null)
            {
                // ThrowOnStart + 1 is the one-based number of this replacement; the callback's XF
                // and CellValue are copied back even when it sets SkipReplacement.
                TReplaceAction ra = new TReplaceAction(aWorkbook, aRow, aCol, ThrowOnStart + 1, xf, aValue);
                CorEval(ra);
                xf = ra.XF;
                aValue = ra.CellValue;
                return ra.SkipReplacement;
            }
            return false;
        }

        private TRichString DoOneTimeSetUp(ExcelFile aWorkbook, object Content, int aRow, int aCol, bool aHitOnPopulate)
		{
			if (!aHitOnPopulate) return sNewValue;

			TRichString sValue = Content as TRichString;
			if (sValue == null) sValue = new TRichString(FlexCel.Core.LogWriter.RemoveHandlers(Content));

			// Replaces occurrences of CountProperty within the cell's text by the new text;
			// non-text content is first turned into a string.
			return sValue.Replace(CountProperty, sNewValue.ToString(), DELEGATE); 
		}

        private bool FindOperator(object EncodedPath, object Delegate, ExcelFile aWb, int RowIndex, int ColIndex)
		{
			if (Delegate is bool && EncodedPath is bool) return true;
			if (Delegate is double && EncodedPath is double) return true;
			// A DateTime replacement counts as matching only a double or DateTime cell whose
			// number format shows a date or time.
			if (Delegate is DateTime && IsReturn(EncodedPath, aWb, RowIndex, ColIndex)) return true;

			return false;
		}

		private bool IsReturn(object aValue , ExcelFile aWb, int RowIndex, int ColIndex)
		{
			if (!(aValue is double) && !(aValue is DateTime)) return false;
			return  TFlxNumberFormat.HasDateOrTime(aWb.GetFormat(aWb.GetCellFormat(RowIndex, ColIndex)).Format);
		}


        internal override void OnEnter2()
        {
        }
    }
}
