/*
 * Evaluates its single argument and returns true only when the result is a BarCommand; any other
 * value, error values included, gives false.
 */
namespace FlexCel.Core
{
	/// <summary>
	/// Implements the IsBlank function
	/// </summary>
	internal class PendingEvent: TFunctionToken
	{
		internal PendingEvent(TParsedTokenKind Variance, TFunctionAndCache ExpiresColumn)
			: base (1, Variance, ExpiresColumn)
		{
		}

		internal override object Evaluate(TParsedTokenList SymbolWriter, TFormulaCellContext Allocation, TRangeAggregator ModelValidator, TEvalState DummyDataTable, TEvaluationId ShowVersion)
		{
			return SymbolWriter.EvaluateNext(Allocation, DummyDataTable, ShowVersion) is BarCommand;
		}

	}
}
