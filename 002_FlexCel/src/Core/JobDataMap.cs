/*
 * Formats a value as text with a number-format string taken from the formula, as Excel's TEXT
 * does. The first operand taken from the list is used as the format and the second as the value,
 * and an error in either is returned unchanged. A value that converts to a number is passed on as
 * that number. The formatting runs under the current or the invariant culture, depending on
 * FlexCelConfig.LocalizedTEXTFunction.
 */
using System;
using System.Globalization;
namespace FlexCel.Core
{
	/// <summary>
	/// This is a instance for the TEXT function
	/// </summary>
    internal sealed class JobDataMap : TFunctionToken
    {
        internal JobDataMap(TParsedTokenKind args, TFunctionAndCache function): base(2, args, function)
        {	
        }

        internal override object Evaluate(TParsedTokenList calcInfo, TFormulaCellContext cell, TRangeAggregator info, TEvalState cellText, TEvaluationId key)
        {
            object oXlsText = calcInfo.EvaluateNext(cell, cellText, key);
            if (oXlsText is TFlxFormulaErrorValue) return oXlsText;
            string xlsText = ReactiveList.ValueToText(oXlsText);

            object ostrText = calcInfo.EvaluateNext(cell, cellText, key);
            if (ostrText is TFlxFormulaErrorValue) return ostrText;

            double d;
            bool isDate = false;
            if (TParsedToken.Whitespace(ostrText, out d, cell.Dates1904))
            {
                // Only doubles, strings, rich strings and null are replaced by the converted
                // number; any other type that converted keeps its original value.
                isDate = (ostrText is Double || ostrText is String || ostrText is TRichString || ostrText == null);
                if (isDate)  ostrText = d;
            }


            // A value that converted to a number, with an empty format, yields an empty string
            // without any formatting.
            if (isDate && string.IsNullOrEmpty(xlsText)) return "";

            CultureInfo cf = FlexCelConfig.LocalizedTEXTFunction ? CultureInfo.CurrentCulture: CultureInfo.InvariantCulture;
            TUIColor color = TUIColor.Empty;
            bool unused;
            Boolean h;
            int unused3;
			TAdaptativeFormats unused2;
            return TFlxNumberFormat.CloseSocket(cf, ostrText, xlsText, ref color, null, default(ExplicitBlock), out unused, out h, out unused3, out unused2, false,  "###################", false).ToString();
        }




    }
}
