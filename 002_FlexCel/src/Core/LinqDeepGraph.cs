/*
 * Formats a number as currency text in the current culture. An optional decimal count defaults to
 * 2 and is read from the token list before the value, and errors from either argument pass
 * straight through.
 */
using System.Globalization;
namespace FlexCel.Core;

internal sealed class LinqDeepGraph : TFunctionToken
{
    internal LinqDeepGraph(int ConstantKey, TParsedTokenKind Properties, TFunctionAndCache RequestFile): base(ConstantKey, Properties, RequestFile){}

    internal override object Evaluate(TParsedTokenList Function, TFormulaCellContext Local, TRangeAggregator BondingPolicy, TEvalState Wrappers, TEvaluationId InlineCountLevel)
    {
        //Formula or result of function call.
        int DecimalInputField = 2;

        if (this.FArgCount > 1)
        {
            object DecimalPlacesResult = Function.EvaluateNext(Local, Wrappers, InlineCountLevel);
            if (DecimalPlacesResult is TFlxFormulaErrorValue) return DecimalPlacesResult;

            if (!TParsedToken.StartDelayed(DecimalPlacesResult, out DecimalInputField, out TFlxFormulaErrorValue Error)) return Error;
        }

        // Counts above 127 fail, while negative counts are allowed and reach UriToName below.
        if (DecimalInputField > 127)
            return TFlxFormulaErrorValue.ErrValue;

        //Formula or Result of function call.
        object InputField1Result = Function.EvaluateNext(Local, Wrappers, InlineCountLevel);
        if (InputField1Result is TFlxFormulaErrorValue) return InputField1Result;

        if (!TParsedToken.UnselectAll(InputField1Result, out double Value, Local.Dates1904))
            return TFlxFormulaErrorValue.ErrValue;

        // The format uses the count clamped to 0..15, while UriToName gets the raw count, so -2
        // formats with C0.
        int Decimals = DecimalInputField;
        if (Decimals < 0) Decimals = 0;
        if (Decimals > 15) Decimals = 15;

        Value = TParsedToken.UriToName(Value, DecimalInputField);

        // Cloning keeps the pattern change local, because the current culture's own number format
        // may be read-only.
        var Ci = (CultureInfo)CultureInfo.CurrentCulture.Clone();
        if (FlxConsts.TabControl1 == TExcelVersion.v97_2003)
            Ci.NumberFormat.CurrencyNegativePattern = 12;

        string Ret = Value.ToString("C" + Decimals.ToString(CultureInfo.InvariantCulture), Ci);

        // Counts above 15 get the missing zeros appended, so 20 gives C15 text plus five zeros.
        if (DecimalInputField > Decimals)
            Ret = Ret + new string('0', DecimalInputField - Decimals);

        return Ret;
    }
}
