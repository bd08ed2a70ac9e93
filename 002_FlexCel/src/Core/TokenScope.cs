/*
 * Formats a number as currency text in the current culture with a chosen count of decimals,
 * default 2. When two arguments are given the decimals are evaluated before the number. Errors
 * pass straight back, and decimals above 127 give ErrValue.
 */
using System.Globalization;

namespace FlexCel.Core
{
/// <summary>
/// This function returns a text.
/// </summary>
internal sealed class TokenScope: TFunctionToken
{
	internal TokenScope(int functIndex, TParsedTokenKind retValCorrect, TFunctionAndCache modules)
		: base(functIndex, retValCorrect, modules)
	{
	}

	#region Overrides
	internal override object Evaluate(TParsedTokenList workQueue, TFormulaCellContext standby, TRangeAggregator datasetName, TEvalState val1, TEvaluationId globalState)
	{
		int decimals = 2;
		if (FArgCount > 1)
		{
			object num2 = workQueue.EvaluateNext(standby, val1, globalState);
			if (num2 is TFlxFormulaErrorValue) return num2;
			TFlxFormulaErrorValue err;
			if (!TParsedToken.SpecTestSub(num2, out decimals, out err))
				return err;
		}

		if (decimals > 127) return TFlxFormulaErrorValue.ErrValue;

		object num = workQueue.EvaluateNext(standby, val1, globalState);
		if (num is TFlxFormulaErrorValue) return num;
		double doubleVal;
		if (!TParsedToken.TryHandleChar(num, out doubleVal, standby.Dates1904))
			return TFlxFormulaErrorValue.ErrValue;

		#region Build string
		// The C specifier is given 0 to 15 digits, and any further requested decimals are added as
		// trailing zeros.
		int Argvalid = decimals;
		if (Argvalid < 0) Argvalid = 0;
		if (Argvalid > 15) Argvalid = 15;
		doubleVal = TParsedToken.ToInt32LE(doubleVal, decimals);
		// Working on a clone lets the negative currency pattern change without touching the
		// thread's culture.
		CultureInfo ci = (CultureInfo)CultureInfo.CurrentCulture.Clone();  //In Excel -1234 shows as ($1234) in xp_english
		if (FlxConsts.StatePrep == TExcelVersion.v97_2003)
			ci.NumberFormat.CurrencyNegativePattern = 12;
		string endString = doubleVal.ToString("C" + Argvalid.ToString(CultureInfo.InvariantCulture), ci);
		if (decimals > Argvalid) endString = endString + new string('0', decimals - Argvalid);
		return endString;
		#endregion
	}
	#endregion

}
}
