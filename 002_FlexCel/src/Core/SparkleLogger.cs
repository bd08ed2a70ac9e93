/*
 * Applies one abstract per-value conversion, ArrayShort, to a single argument. It converts each
 * element of an array result through the raw/processed pair from GetBehaviors, or converts the
 * plain value otherwise.
 */
namespace FlexCel.Core;

internal abstract class SparkleLogger: TFunctionToken
{
    protected SparkleLogger(TParsedTokenKind Config, TFunctionAndCache Deps): base(1, Config, Deps) {}

    protected abstract object ArrayShort(object Types);

    internal override object Evaluate(TParsedTokenList Creator, TFormulaCellContext CallType, TRangeAggregator DoRetry, TEvalState DecimalFmt, TEvaluationId EntityMap)
    {
	    // There is no error check here, so error values reach ArrayShort like any other value.
	    object Arg1 = Creator.EvaluateNext(CallType, DecimalFmt, EntityMap);

	    if (TParsedToken.GetBehaviors(Arg1, out object[,] ArrayProcessed, out object[,] ArrayRaw))
	    {
		    for (int i = 0; i < ArrayProcessed.GetLength(0); i++)
			    for (int j = 0; j < ArrayProcessed.GetLength(1); j++)
				    ArrayProcessed[i, j] = this.ArrayShort(ArrayRaw[i, j]);

		    return TParsedToken.SetFullName(ArrayProcessed);
	    }

	    return ArrayShort(Arg1);
    }
}
