/*
 * Reads a mode from 0 to 7 and then a function number from the selector arguments, turns the
 * mode's bits into three option flags, and dispatches through TestFSync.
 */
namespace FlexCel.Core;

internal sealed class DbResult : BsonSymbol
{
	internal DbResult(int OnSerialized, TParsedTokenKind IndexSizes, TFunctionAndCache MessageVersion)
		: base(OnSerialized, IndexSizes, MessageVersion, 2, SizeOnDisk: false, OpeningBracket: false)
	{
	}

	internal override object Evaluate(TParsedTokenList FilterString, TFormulaCellContext RegisterText, TRangeAggregator AddressLine1, TEvalState SpaRoom15, TEvaluationId CatchToken)
	{
		int savedPosition = FilterString.AssignTest();
		for (int i = CurrentTotal; i < FArgCount; i = checked(i + 1))
		{
			if (!FilterString.Retrieve())
			{
				return TFlxFormulaErrorValue.ErrNA;
			}
		}
		// The mode is read and range-checked before the function number, so a bad mode returns
		// ErrValue even when the function number is also invalid.
		object modeValue = FilterString.EvaluateNext(RegisterText, SpaRoom15, CatchToken);
		if (modeValue is TFlxFormulaErrorValue)
		{
			return modeValue;
		}
		TFlxFormulaErrorValue error;
		if (!TParsedToken.ApplyInputType(modeValue, out var mode, out error))
		{
			return error;
		}
		if (mode < 0 || mode > 7)
		{
			return TFlxFormulaErrorValue.ErrValue;
		}
		object functionValue = FilterString.EvaluateNext(RegisterText, SpaRoom15, CatchToken);
		if (functionValue is TFlxFormulaErrorValue)
		{
			return functionValue;
		}
		if (!TParsedToken.ApplyInputType(functionValue, out var functionIndex, out error))
		{
			return error;
		}
		FilterString.FillProperties(savedPosition);
		TEvalState options = SpaRoom15.Redraw();
		// Bit 2 clear sets TotalCount, bit 0 sets Label4 and bit 1 sets EdgeStatus; mode 5 (binary
		// 101) gives false, true, false.
		options.TotalCount = mode <= 3;
		options.Label4 = mode == 1 || mode == 3 || mode == 5 || mode == 7;
		options.EdgeStatus = mode == 2 || mode == 3 || mode == 6 || mode == 7;
		// Numbers above 19 fail here, while 0 and negatives reach TestFSync's default branch.
		if (functionIndex > 19)
		{
			return TFlxFormulaErrorValue.ErrValue;
		}
		return TestFSync(FilterString, RegisterText, SpaRoom15, ref CatchToken, functionIndex, options);
	}
}
