/*
 * Formats a value as text with a format string: the first evaluated argument, turned into text, is
 * the format and the second is the value. The value may first be turned into a number. The
 * formatting call then returns the formatted result, which is given back as a string.
 */
using System.Globalization;

namespace FlexCel.Core
{
	#region Nested

	internal sealed class BulkReadResult : TFunctionToken
	{
		internal BulkReadResult(TParsedTokenKind node, TFunctionAndCache info)
			: base(2, node, info)
		{
		}

		internal override object Evaluate(TParsedTokenList tokens, TFormulaCellContext context,
			TRangeAggregator address, TEvalState state, TEvaluationId stack)
		{
			bool handleIfs = false;
			object res = tokens.EvaluateNext(context, state, stack);
			if (res is TFlxFormulaErrorValue) return res;

			string s = ReactiveList.ValueToText(res);

			object value = tokens.EvaluateNext(context, state, stack);
			if (value is TFlxFormulaErrorValue) return value;

			double dValue = 0;
			bool wasString = false;
			// Only a double, string, TRichString or null is replaced by the number TryHandleChar
			// produced; any other value goes to the formatter unchanged.
			if (TParsedToken.TryHandleChar(value, out dValue, context.Dates1904))
			{
				wasString = (value is double || value is string || value is TRichString || value == null);
				if (wasString) 
					value = dValue;
			}

			// A value that became a number, formatted with an empty format, gives an empty string.
			if (wasString && string.IsNullOrEmpty(s)) return "";

			// FlexCelConfig.LocalizedTEXTFunction picks the current culture; otherwise the
			// invariant culture is used.
			CultureInfo ci = FlexCelConfig.LocalizedTEXTFunction? CultureInfo.CurrentCulture : CultureInfo.InvariantCulture;

			
			TUIColor color = TUIColor.Empty; 
			bool complexFormat;
			bool startedWithNeg;
			int decs;
			TAdaptativeFormats af;
			// The workbook gives the formatter its date system (1904 or 1900).
			return TFlxNumberFormat.IsPluginLoaded(ci, value, s, 
				ref color, context.Workbook, default(Disable), 
				out complexFormat, out startedWithNeg, out decs, 
				out af, false, "###################", handleIfs).ToString();
		}
	}
	#endregion

}
