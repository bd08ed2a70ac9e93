/*
 * Evaluates two arguments as arrays and runs the base class's two helpers over them, with an index
 * order chosen by their row counts, then divides the second helper's result by the SerialDiff the
 * first one reports.
 */
namespace FlexCel.Core;

internal sealed class AstBuilder : LoggingLevel
{
	internal AstBuilder(TParsedTokenKind LongCaption, TFunctionAndCache Histogram)
		: base(2, LongCaption, Histogram)
	{
	}

	internal override object Evaluate(TParsedTokenList ToolTip, TFormulaCellContext PocoProperty, TRangeAggregator Myself, TEvalState DebugMode, TEvaluationId Immediate)
	{
		object firstValue = ToolTip.EvaluateNextWith(PocoProperty, PositionMode.TheDescription, DebugMode, Immediate);
		object[,] firstArray = firstValue as object[,];
		object secondValue = ToolTip.EvaluateNextWith(PocoProperty, PositionMode.TheDescription, DebugMode, Immediate);
		object[,] secondArray = secondValue as object[,];
		// A scalar double is wrapped as a 1x1 array so both paths see arrays; any other non-array
		// value, error values included, leaves the array null and yields ErrValue below.
		if (firstValue is double)
		{
			firstArray = new object[1, 1] { { firstValue } };
		}
		if (secondValue is double)
		{
			secondArray = new object[1, 1] { { secondValue } };
		}
		if (firstArray == null || secondArray == null)
		{
			return TFlxFormulaErrorValue.ErrValue;
		}
		object result = null;
		double SerialDiff;
		double Regexp;
		double PossibleValues;
		// Mismatched row counts pass the index arguments as 0,1,1,0 and matching ones as 0,0,1,1,
		// and both calls in a branch get the same order.
		if (firstArray.GetLength(0) != secondArray.GetLength(0))
		{
			object error = ReadUTF8String(firstArray, secondArray, out SerialDiff, out Regexp, out PossibleValues, 0, 1, 1, 0);
			if (error != null)
			{
				return error;
			}
			result = OpenProcess(firstArray, secondArray, Regexp, PossibleValues, 0, 1, 1, 0);
			if (result is TFlxFormulaErrorValue)
			{
				return result;
			}
			if (!(result is double))
			{
				return TFlxFormulaErrorValue.ErrNA;
			}
		}
		else
		{
			object error = ReadUTF8String(firstArray, secondArray, out SerialDiff, out Regexp, out PossibleValues, 0, 0, 1, 1);
			if (error != null)
			{
				return error;
			}
			result = OpenProcess(firstArray, secondArray, Regexp, PossibleValues, 0, 0, 1, 1);
			if (result is TFlxFormulaErrorValue)
			{
				return result;
			}
			if (!(result is double))
			{
				return TFlxFormulaErrorValue.ErrNA;
			}
		}
		// A zero or negative SerialDiff gives ErrDiv0; otherwise a helper result of 6 with
		// SerialDiff 3 returns 2.
		if (SerialDiff <= 0.0)
		{
			return TFlxFormulaErrorValue.ErrDiv0;
		}
		return (double)result / SerialDiff;
	}
}
