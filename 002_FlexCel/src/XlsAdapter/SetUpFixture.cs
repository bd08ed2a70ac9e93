/*
 * Decides whether a cell value matches a search value and what happens on a match. TestUpdateBy
 * applies the matching rules: formula text, empty cells, exact match, date kind and substring. It
 * reports each match through BeginRemoval, whose result tells the scan whether to stop.
 * AspNetRequest stops at the first match and keeps its address in StreamVersion, which UpdateSizes
 * clears when a scan ends without a match. JsonCodec never stops the scan: it writes a replacement
 * into each matching cell, lets an optional callback change or skip it, and counts matches in
 * StateText.
 */
using FlexCel.Core;
using System;

namespace FlexCel.XlsAdapter
{
	#region Object
	[Alias("Object","TCellValue")]
	internal abstract class SetUpFixture
	{
		protected readonly bool StringFormat;
		protected readonly bool TaskName;
		protected readonly bool ContentLoaded;
		
		private readonly StringComparison Comparison;
		protected object SchedType;
		protected bool ThePackage;
		
		private readonly string SearchString;
		protected readonly object Overloads;

		protected string InitialState;
		protected string Emit3Data;
		protected bool IndexDelegate;
		
		/// <summary>
		/// The search value is kept as given, as converted by ConvertToAllowedObject for comparison
		/// with cell values, and as a string when it is one; its text form Emit3Data drives
		/// substring matching.
		/// </summary>
		internal SetUpFixture(bool dates1904, object searchValue, bool caseInsensitive, bool searchInFormulas, bool wholeCellContents)
		{
		    IndexDelegate = dates1904;
			Overloads = searchValue;
			// Remembers that a date was searched for, which SameDateKind compares with the cell's
			// number format.
			ThePackage = searchValue is DateTime;
			SchedType = TExcelTypes.ConvertToAllowedObject(searchValue, dates1904);
			SearchString = searchValue as string;
			StringFormat = caseInsensitive;

            if (caseInsensitive) Comparison = StringComparison.CurrentCultureIgnoreCase;
            else Comparison = StringComparison.CurrentCulture;

			TaskName = searchInFormulas;
			ContentLoaded = wholeCellContents;

			// Text forms of the searched value are used for substring matching.
			if (SchedType != null)
			{
				Emit3Data = Overloads.ToString();
				InitialState = Emit3Data.ToUpper();
			}				
		}

		internal abstract void UpdateSizes();

		/// <summary>
		/// Returns true only when BeginRemoval does, and that makes the scan stop.
		/// </summary>
		internal virtual bool TestUpdateBy(ExcelFile xls, object value, int row, int col)
		{
			object cellValue = value;
			// In formula search, only the top-left cell of a formula span is tested, and it is
			// tested against the formula text rather than its result.
			if (TaskName)
			{
				TFormula formula = value as TFormula;
				if (formula != null)
				{				
					if (!formula.Span.IsTopLeft) return false;
					cellValue = formula.Text;
				}
			}
			// A null search value matches only empty cells.
			if (SchedType == null)
			{
				if (cellValue == null) return BeginRemoval(xls, cellValue, row, col, false);
				return false;
			}			
			if (cellValue == null) return false;
			// String search: an exact match under the chosen case rule reports partialMatch false;
			// whole-cell mode ends here.
			if (SearchString != null)
			{
				string cellString = cellValue is TRichString ? cellValue.ToString() : cellValue as string; // Rich text is matched as its text.
				if (cellString != null && string.Equals(cellString, SearchString, Comparison)) return BeginRemoval(xls, cellValue, row, col, false);
				if (ContentLoaded) return false;
			}
			else
			{
				// Other values must be equal and, for numbers, must share the date-or-not kind.
				if (SchedType.Equals(cellValue) && SameDateKind(xls, row, col, cellValue)) return BeginRemoval(xls, cellValue, row, col, false);
				if (ContentLoaded) return false;
			}
			// Substring match on the value's text, where partialMatch is true when the text only
			// contains the search text. Example: searching 5 in a cell holding 15 finds "5" inside
			// "15", so partialMatch is true.
			string text = cellValue.ToString();

			if (StringFormat)
			{
				if (text.IndexOf(Emit3Data, StringComparison.CurrentCultureIgnoreCase) >= 0) return BeginRemoval(xls, cellValue, row, col, !string.Equals(text, Emit3Data, StringComparison.CurrentCultureIgnoreCase));
			}
			else if (text.IndexOf(Emit3Data, StringComparison.CurrentCulture) >= 0) return BeginRemoval(xls, cellValue, row, col, !string.Equals(text, Emit3Data, StringComparison.CurrentCulture));
			return false;
		}

        /// <summary>
        /// Only numbers are checked: a number passes when the cell's format shows a date or time
        /// exactly when the search value was a DateTime, so a date search skips cells showing plain
        /// numbers.
        /// </summary>
        private bool SameDateKind(ExcelFile xls, int row, int col, object cellValue)
        {
            if (!(cellValue is double)) return true;
            bool dateInCell = TFlxNumberFormat.HasDateOrTime(xls.GetFormat(xls.GetCellFormat(row, col)).Format);
            return dateInCell && ThePackage || !dateInCell && !ThePackage;
        }

        internal abstract bool BeginRemoval(ExcelFile xls, object cellValue, int row, int col, bool partialMatch);
	}
    #endregion

	internal class AspNetRequest : SetUpFixture
	{
		/// <summary>
		/// Address found by the latest TestUpdateBy, or null when that call or the whole scan found
		/// nothing.
		/// </summary>
		public TCellAddress StreamVersion;
		internal AspNetRequest(bool dates1904, object searchValue, bool caseInsensitive, bool searchInFormulas, bool wholeCellContents):base(dates1904, searchValue, caseInsensitive, searchInFormulas, wholeCellContents)
		{
			
		}

		internal override bool TestUpdateBy(ExcelFile xls, object value, int row, int col)
		{
            StreamVersion = null;			
            return base.TestUpdateBy(xls, value, row, col);			
		}

		internal override bool BeginRemoval(ExcelFile xls, object cellValue, int row, int col, bool partialMatch)
		{
            StreamVersion = new TCellAddress(row, col);
			
			return true;
		}

        internal override void UpdateSizes()
        {
            StreamVersion = null;
        }
	}

	internal class JsonCodec : SetUpFixture
	{
        private readonly object NewValue;
        private readonly TRichString NewText;

		/// <summary>
		/// Count of handled matches; RaiseReplacing passes the next number to the callback, and a
		/// skipped write still counts.
		/// </summary>
		public int StateText;
		public Action<TReplaceAction> DomainExtended;

		internal JsonCodec(bool dates1904, object searchValue, object replaceValue, bool caseInsensitive, bool searchInFormulas, bool wholeCellContents, Action<TReplaceAction> onReplace)
			: base(dates1904, searchValue, caseInsensitive, searchInFormulas, wholeCellContents)
		{
			DomainExtended = onReplace;

			// A DateTime replacement is kept unconverted so SameValueType can still see that it is
			// a date.
			if (replaceValue is DateTime) NewValue = replaceValue;
			else NewValue = TExcelTypes.ConvertToAllowedObject(replaceValue, dates1904);
			// Text used for partial or cross-type replacement: the rich string itself, else the
			// value's text, else an empty rich string when the value is null.
			NewText = replaceValue as TRichString;
			if (NewText == null && replaceValue != null) NewText = new TRichString(replaceValue.ToString());
			if (NewText == null) NewText = new TRichString();
		}

		internal override bool BeginRemoval(ExcelFile xls, object cellValue, int row, int col, bool partialMatch)
		{
            // With formula search the value passed in is the formula text, so the formula is read
            // back from the cell.
            TFormula formula = cellValue as TFormula ?? (TaskName ? xls.GetCellValue(row, col) as TFormula : null);
            int xf = xls.GetCellFormat(row, col);
            // Formulas are left alone unless formulas are being searched.
            if (!TaskName && formula != null) return false;
			
			if (cellValue == null) return false;

			// A whole-cell match with a value of compatible type gets the new value, keeping the
			// cell's format.
			if (!partialMatch && SameValueType(cellValue, NewValue, xls, row, col))
			{
                object cv = NewValue;
                if (!RaiseReplacing(xls, row, col, ref xf, ref cv)) xls.SetCellValue(row, col,
                    cv, xf);
			}
			else
			{
                TRichString cvHtml = GetReplacedText(xls, cellValue, row, col, partialMatch);
                // Replaced text starting with the formula start token is written as a formula that
                // keeps the old formula's span.
                if (cvHtml != null && cvHtml.Value != null && cvHtml.Length > 0 && cvHtml.Value.StartsWith(TFormulaMessages.TokenString(TFormulaToken.fmStartFormula), StringComparison.Ordinal))
				{
                    TFormulaSpan span = formula == null ? new TFormulaSpan() : formula.Span;
                    object cv = new TFormula(cvHtml.Value, null, span);
                    if (!RaiseReplacing(xls, row, col, ref xf, ref cv)) xls.SetCellValue(row, col, cv, xf);
				}
				else
				{
                    // Plain text is not written into one cell of a multi-cell formula span.
                    if (formula != null && !formula.Span.IsOneCell) return false;
					// ConvertString turns the text into a cell value and may change the format
					// index through xf.
					object cv = xls.ConvertString(cvHtml, ref xf, null);
					if (!RaiseReplacing(xls, row, col, ref xf, ref cv)) xls.SetCellValue(row, col, cv, xf);
				}
			}

			StateText++;
			// Always false, so the scan goes on and every match is handled.
			return false;
		}

		/// <summary>
		/// Lets the callback change the format and value before the write; returns true when it
		/// asks to skip the write.
		/// </summary>
		private bool RaiseReplacing(ExcelFile xls, int row, int col, ref int xf, ref object cellValue)
		{
			if (DomainExtended != null)
			{
				TReplaceAction replacement = new TReplaceAction(xls, row, col, StateText+1, xf, cellValue);
				DomainExtended(replacement);
				xf = replacement.XF;
				cellValue = replacement.CellValue;
				return replacement.SkipReplacement;
			}
			return false;
		}

		private TRichString GetReplacedText(ExcelFile xls, object cellValue, int row, int col, bool partialMatch)
		{
			// A partial match replaces the search text within the cell's text by the new text's
			// plain string, passing the case-insensitive flag.
			if (!partialMatch) return NewText;
			TRichString s = cellValue as TRichString;
            if (s == null) s = new TRichString(FlexCel.Core.ReactiveList.ValueToText(cellValue));		    
			return s.Replace(Emit3Data, NewText.ToString(), StringFormat);
		}

        /// <summary>
        /// A bool or number directly replaces a cell of the same kind, and a DateTime replaces only
        /// a number or date in a date-formatted cell; anything else goes through text.
        /// </summary>
        private bool SameValueType(object cellValue, object newValue, ExcelFile xls, int row, int col)
        {
            if (newValue is bool && cellValue is bool) return true;
            if (newValue is double && cellValue is double) return true;
            if (newValue is DateTime && IsDateCell(cellValue, xls, row, col)) return true;
            return false;
        }
             
        private bool IsDateCell(object value, ExcelFile xls, int row, int col)
        {
            if (!(value is double || value is DateTime)) return false;
            return TFlxNumberFormat.HasDateOrTime(xls.GetFormat(xls.GetCellFormat(row, col)).Format);
        }

        /// <summary>
        /// Nothing to reset; StateText keeps its count after the scan.
        /// </summary>
        internal override void UpdateSizes()
        {
        }
	}
}
