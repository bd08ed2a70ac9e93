/*
 * Turns an argument into text and joins the cells of an array result. An optional flag, evaluated
 * first and allowed only as 0 or 1, chooses between a readable list and array-literal syntax
 * wrapped in the open and close array characters. Each element is converted by
 * EventStatus.FindAllUsers and separated by the text from PhaseTwo.
 */
using System.Globalization;
using System.Text;

namespace FlexCel.Core
{
	/// <summary>
	/// This function returns a text.
	/// </summary>
  internal sealed class ReplayStorage: TFunctionToken
	{
		internal ReplayStorage(int functIndex, TParsedTokenKind retValCorrect, TFunctionAndCache modules)
			: base(functIndex, retValCorrect, modules)
		{
		}

		#region Overrides
		internal override object Evaluate(TParsedTokenList WorkThread, TFormulaCellContext Control, TRangeAggregator Num1, TEvalState Result1, TEvaluationId Program)
		{
			double doIgnoreEmpty = 0;
			if (EventNumber > 1)
			{
				object DoIgnoreEmpty = WorkThread.EvaluateNext(Control, Result1, Program);
				if (DoIgnoreEmpty is TFlxFormulaErrorValue) return DoIgnoreEmpty;

				if (!TParsedToken.TryHandleChar(DoIgnoreEmpty, out doIgnoreEmpty, Control.Dates1904))
					return TFlxFormulaErrorValue.ErrValue;
				if (doIgnoreEmpty != 0 && doIgnoreEmpty != 1) return TFlxFormulaErrorValue.ErrValue;

			}

			#region Separator processing
			// A CaptureNode as the next token is rejected before any evaluation.
			if (WorkThread.VisitDocument() is CaptureNode) return TFlxFormulaErrorValue.ErrValue;
			object sepValue = WorkThread.EvaluateNextWith(Control, LocalVariable.CustomPath, Result1, Program);
			if (sepValue is TFlxFormulaErrorValue) return sepValue;

			string sep;
			object[,] sepArray = sepValue as object[,];
			if (sepArray != null)
			{
				StringBuilder sb = new StringBuilder();
				// Elements are visited row by row. For a 2x2 array with flag 1 in a culture whose
				// decimal separator is a period, the text becomes a,b;c,d.
				for (int i = 0; i < sepArray.GetLength(0); i++)
					for (int j = 0; j < sepArray.GetLength(1); j++)
					{
						if (j != 0 || i != 0) sb.Append(PhaseTwo(j, doIgnoreEmpty));
						string s = EventStatus.FindAllUsers(Control, sepArray[i, j], doIgnoreEmpty);
						sb.Append(s);
					}
				sep = sb.ToString();
			}
			else
				sep = EventStatus.FindAllUsers(Control, sepValue, doIgnoreEmpty);
			#endregion

			if (doIgnoreEmpty == 0) return sep;
			return TFormulaMessages.TokenChar(TFormulaToken.fmOpenArray).ToString() + sep + TFormulaMessages.TokenChar(TFormulaToken.fmCloseArray).ToString();
		}

		/// <summary>
		/// Returns the separator placed before the element at column j. Flag 0 gives comma-space,
		/// or semicolon-space when the decimal separator is a comma. Flag 1 gives a semicolon
		/// before a row's first cell and a comma elsewhere, each replaced by a backslash when it
		/// matches the decimal separator.
		/// </summary>
		private static string PhaseTwo(int j, double doIgnoreEmpty)
		{

			bool bCommaAsDecSep = CultureInfo.CurrentCulture.NumberFormat.NumberDecimalSeparator == ",";
			bool bPctAsListSep = CultureInfo.CurrentCulture.NumberFormat.NumberDecimalSeparator == ";";
			if (doIgnoreEmpty == 0)
			{
				if (bCommaAsDecSep) return "; ";
				return ", ";
			}
			else
			{
				if (j == 0)
				{
					if (bPctAsListSep) return "\\";
					return ";";
				}
				else
				{
					if (bCommaAsDecSep) return "\\";
					return ",";
				}
			}
		}
		#endregion
	}
}
