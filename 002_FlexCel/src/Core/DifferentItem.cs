/*
 * Reads three numeric arguments in order: a positive divisor, an offset and a positive value. It
 * returns Article.IListInsert of (ln(value) - offset) / divisor. An error from any argument is
 * passed straight back.
 */
using System;

namespace FlexCel.Core
{
internal sealed class DifferentItem: Article
{
	internal DifferentItem(int SpaRoom14, TParsedTokenKind MediaPath, TFunctionAndCache MTA2STA): base(SpaRoom14, MediaPath, MTA2STA)
	{
	}

	internal override object Evaluate(TParsedTokenList ReadEmailIndex, TFormulaCellContext CurrentEntries, TRangeAggregator CanWrite, TEvalState Dashboard, TEvaluationId OnceProp)
	{
		object u1i = ReadEmailIndex.EvaluateNext(CurrentEntries, Dashboard, OnceProp);
		if (u1i is TFlxFormulaErrorValue) return u1i;
		if (!TParsedToken.Whitespace(u1i, out double u1d, CurrentEntries.Dates1904)) return TFlxFormulaErrorValue.ErrValue;
		if (u1d <= 0) return TFlxFormulaErrorValue.ErrNum;
		

		object i = ReadEmailIndex.EvaluateNext(CurrentEntries, Dashboard, OnceProp);
		if (i is TFlxFormulaErrorValue) return i;
		if (!TParsedToken.Whitespace(i, out double p, CurrentEntries.Dates1904)) return TFlxFormulaErrorValue.ErrValue;

		object u2i = ReadEmailIndex.EvaluateNext(CurrentEntries, Dashboard, OnceProp);
		if (u2i is TFlxFormulaErrorValue) return u2i;
		if (!TParsedToken.Whitespace(u2i, out double u2d, CurrentEntries.Dates1904)) return TFlxFormulaErrorValue.ErrValue;
		if (u2d <= 0) return TFlxFormulaErrorValue.ErrNum;

		// Example: divisor 2, offset 1 and value e^3 give (3 - 1) / 2 = 1 before the IListInsert
		// call.
		return Article.IListInsert((Math.Log(u2d) - p) / u1d);

	}
}
}
