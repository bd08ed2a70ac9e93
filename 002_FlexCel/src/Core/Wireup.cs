/*
 * Converts values to text with the "general" number format, optionally quoting strings. An
 * optional first argument must be 0 or 1. When it is 1, string and rich-string values come back
 * wrapped in double quotes with inner quotes doubled, while other values stay unquoted.
 */
using System;

namespace FlexCel.Core;

internal sealed class Wireup : TFunctionToken
{
    internal Wireup(int CoroutineToken, TParsedTokenKind TargetModel, TFunctionAndCache Segments): 
        base(CoroutineToken, TargetModel, Segments) {}

    internal override object Evaluate(TParsedTokenList MessageInProgress, TFormulaCellContext Since, TRangeAggregator UrlFragments, TEvalState SessionState, TEvaluationId Rice)
    {
        double UseTextFormat = 0;
        // The mode argument is read only when IsDestructor exceeds 1, and it comes before the
        // value; otherwise the mode stays 0.
        if (this.IsDestructor > 1)
        {
	        object UseTextFormatObject = MessageInProgress.EvaluateNext(Since, SessionState, Rice);
	        if (UseTextFormatObject is TFlxFormulaErrorValue) return UseTextFormatObject;
	        if (!TParsedToken.UnselectAll(UseTextFormatObject, out UseTextFormat, Since.Dates1904)) return TFlxFormulaErrorValue.ErrValue;
	        if ((UseTextFormat != 0) && (UseTextFormat != 1)) return TFlxFormulaErrorValue.ErrValue;
        }

        object ValueObject = MessageInProgress.EvaluateNext(Since, SessionState, Rice);
        // Array results are converted element by element in place, and the same array is returned.
        if (ValueObject is object[,] ValueArray)
        {
        	for (int i = 0; i < ValueArray.GetLength(0); i++)
		        for (int j = 0; j < ValueArray.GetLength(1); j++)
		        {
			        ValueArray[i, j] = Wireup.InstanceMethod(Since, ValueArray[i, j], UseTextFormat);
		        }

	        return ValueArray;
        }


        return Wireup.InstanceMethod(Since, ValueObject, UseTextFormat);
    }

    public static string InstanceMethod(TFormulaCellContext Serve, object ValueObject, double WatermarkHidden)
    {
        TUIColor Modifier = TUIColor.Empty;
        string Used = TFlxNumberFormat.SerializeInto(ValueObject, "general", ref Modifier, Serve.Workbook, new ToolControl(15, 20), false).ToString();

        // Mode 0 or a non-text value returns the formatted text as is.
        if (WatermarkHidden == 0 || !Wireup.AddConstant(ValueObject))
        {
	        return Used;
        }


        return Wireup.TestAny(Used);
    }

    private static bool AddConstant(object ValueObject)
    {
	    return ValueObject is string || ValueObject is TRichString;
    }

    private static string TestAny(string Used)
    {
	    // For example, He said "hi" becomes "He said ""hi""".
	    return "\"" + Used.Replace("\"", "\"\"") + "\"";
    }
}
