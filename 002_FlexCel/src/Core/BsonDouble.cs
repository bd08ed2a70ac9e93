/*
 * Reads a function number from the selector argument, maps 101 to 111 onto 1 to 11 with Label4
 * set, and dispatches through TestFSync with copied evaluation options.
 */
namespace FlexCel.Core;

internal sealed class BsonDouble : BsonSymbol
{
	internal BsonDouble(int IsImportant, TParsedTokenKind AllEvents1, TFunctionAndCache ReadCallCount)
		: base(IsImportant, AllEvents1, ReadCallCount, 1, SizeOnDisk: false, OpeningBracket: false)
	{
	}

	internal override object Evaluate(TParsedTokenList Statement, TFormulaCellContext IgnoreFailures, TRangeAggregator LoadedScripts, TEvalState SomeProp, TEvaluationId IsError)
	{
		int savedPosition = Statement.AssignTest();
		// Skips the FArgCount - CurrentTotal data tokens so the next evaluation reads the function
		// number; the saved position is restored afterwards so TestFSync starts at the data.
		for (int i = CurrentTotal; i < FArgCount; i = checked(i + 1))
		{
			if (!Statement.Retrieve())
			{
				return TFlxFormulaErrorValue.ErrNA;
			}
		}
		object value = Statement.EvaluateNext(IgnoreFailures, SomeProp, IsError);
		if (value is TFlxFormulaErrorValue)
		{
			return value;
		}
		TFlxFormulaErrorValue error;
		if (!TParsedToken.ApplyInputType(value, out var functionIndex, out error))
		{
			return error;
		}
		Statement.FillProperties(savedPosition);
		TEvalState options = SomeProp.Redraw();
		options.TotalCount = true;
		options.Label4 = false;
		// For example 109 becomes 9 with Label4 true, and 112 becomes 12 and fails the next check;
		// 0 and negatives reach TestFSync's default branch.
		if (functionIndex > 100)
		{
			functionIndex = checked(functionIndex - 100);
			options.Label4 = true;
		}
		if (functionIndex > 11)
		{
			return TFlxFormulaErrorValue.ErrValue;
		}
		return TestFSync(Statement, IgnoreFailures, SomeProp, ref IsError, functionIndex, options);
	}
}
