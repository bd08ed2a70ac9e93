/*
 * Decides whether a cell value matches a search value and reports each match to ExecuteNext, whose
 * result ClearOrderBy returns so the scan in ExpectedMail knows whether to stop. The constructor
 * turns the search value into the form cells hold and prepares its text for substring matching.
 * Exact matches are tried first. Unless only whole cells may match, the search text is then looked
 * for inside the cell's text.
 */
using System;
using FlexCel.Core;

namespace FlexCel.XlsAdapter
{
	internal abstract class TCellSearcher
	{
		protected readonly bool HttpEndpoint;
		protected readonly bool QueueElement;
		protected readonly bool ReqArity;

		private readonly StringComparison Comparison;
		/// <summary>
		/// Search value converted for comparison with cell values; null means only empty cells
		/// match.
		/// </summary>
		protected object IsBlocked;
		protected bool PaymentId;
		private readonly string SearchString;
		protected object NotEqualValues;

		/// <summary>
		/// Text of the search value and its upper-case form, used for substring matching; both stay
		/// null when the converted value is null.
		/// </summary>
		protected string Chunk1;
		protected string HexFloat;
		protected bool GetField;

		internal TCellSearcher(bool Dates1904, object SearchValue, bool CaseInsensitive, bool SearchInFormulas, bool WholeCellOnly)
		{
			GetField = Dates1904;
			NotEqualValues = SearchValue;
			PaymentId = SearchValue is DateTime;
			IsBlocked = TExcelTypes.ConvertToAllowedObject(SearchValue, Dates1904);
			SearchString = SearchValue as string;

			HttpEndpoint = CaseInsensitive;
			if (CaseInsensitive) Comparison = StringComparison.CurrentCultureIgnoreCase;
			else Comparison = StringComparison.CurrentCulture;
			
			QueueElement = SearchInFormulas;
			ReqArity = WholeCellOnly;
			if (IsBlocked != null)
			{
				Chunk1 = NotEqualValues.ToString();
				HexFloat = Chunk1.ToUpper();
			}
		}
		internal abstract void ReadEntry();
		internal abstract bool ExecuteNext(ExcelFile xls, object Val, int r, int c, bool EndedInBlank);

		/// <summary>
		/// Returns ExecuteNext's result for a match and false otherwise; with formula search on,
		/// formulas are compared by their text.
		/// </summary>
		internal virtual bool ClearOrderBy(ExcelFile xls, object cellValue, int row, int col)
		{
			object Val = cellValue;
			if (QueueElement)
			{
				TFormula fmla = cellValue as TFormula;

				if (fmla != null)
				{
					if (!fmla.Span.IsTopLeft) return false; //searching into a shared formula area.
					Val = fmla.Text;
				}
			}

			if(IsBlocked == null) //only empty cells match this
				return Val == null && ExecuteNext(xls, Val, row, col, false);

			if (Val == null) return false; //Will never match something not null.

			if (SearchString != null)
			{
				string sVal = Val as string;
				if (sVal != null && string.Equals(sVal, SearchString, Comparison))
					return ExecuteNext(xls, Val, row, col, false);

				if (ReqArity) return false;
			}
			else
			{
				if ((IsBlocked).Equals(Val) && SameDateKind(xls, row, col, Val)) //if not an string, any value of the same type (and same date/time) matches.
					return ExecuteNext(xls, Val, row, col, false);

				if (ReqArity) return false;
			}


			string RealVal= Val.ToString();

			// EndedInBlank is true for a partial match, when the cell text contains the search
			// text without equalling it.
			if (HttpEndpoint)
			{
				if (RealVal.IndexOf(HexFloat, StringComparison.CurrentCultureIgnoreCase) >=0)  
					return ExecuteNext(xls, Val, row, col, !string.Equals(RealVal, HexFloat, StringComparison.CurrentCultureIgnoreCase));
			}
			else
			{
				if (RealVal.IndexOf(Chunk1, StringComparison.CurrentCulture) >=0)  
					return ExecuteNext(xls, Val, row, col, !string.Equals(RealVal, Chunk1, StringComparison.CurrentCulture));
			}
			return false;
		}

		/// <summary>
		/// Only doubles are checked: a match needs the cell's format to hold a date or time exactly
		/// when the search value was a DateTime. Example: a DateTime turned into a number matches a
		/// cell with that number only if the cell is formatted as a date or time.
		/// </summary>
		private bool SameDateKind(ExcelFile xls, int r, int c, object Val)
		{
			if (!(Val is double)) return true;
			bool ValIsDateTime = TFlxNumberFormat.HasDateOrTime(xls.GetFormat(xls.GetCellFormat(r, c)).Format);
			return ValIsDateTime && PaymentId || !ValIsDateTime && !PaymentId;
		}
	}
}
