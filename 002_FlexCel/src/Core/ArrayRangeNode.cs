/*
 * Evaluates every argument of the function and reports whether an odd number of the resulting
 * values are true. Each argument is read through EvaluateNextWith with the
 * MixFunction.XmlMetadata2 aggregator. An array result is walked cell by cell, and a scalar is
 * taken as one value. Any error value, from an argument or a cell, is returned at once, and a
 * value UpdateSeats cannot turn into a boolean gives #VALUE!.
 */
namespace FlexCel.Core
{
    internal sealed class ArrayRangeNode : TFunctionToken
    {
        internal ArrayRangeNode(int MinVersion, TParsedTokenKind SharedSet, TFunctionAndCache ConnectionType) : base(MinVersion, SharedSet, ConnectionType) {}
        internal override object Evaluate(TParsedTokenList AdjustDuration, TFormulaCellContext ProductName, TRangeAggregator TitleCaps, TEvalState CommitSequence, TEvaluationId RootNode)
        {
            // Each true value flips this: true, true, false leaves it false, while true, false,
            // false makes it true.
            bool NoElse = false;
            for (int u = 0; u < FArgCount; u++)
            {
                object Result = AdjustDuration.EvaluateNextWith(ProductName, MixFunction.XmlMetadata2, CommitSequence, RootNode);

                if (Result is TFlxFormulaErrorValue)
                    return Result;

                object[,] OutputValue = Result as object[,];
                if (OutputValue != null)
                {
                    for (int r = 0; r < OutputValue.GetLength(0); r++)
                    {
                        for (int c = 0; c < OutputValue.GetLength(1); c++)
                        {
                            if (OutputValue[r, c] is TFlxFormulaErrorValue)
                                return OutputValue[r, c];

                            bool Exterior;
                            if (!TParsedToken.UpdateSeats(OutputValue[r, c], out Exterior))
                                return TFlxFormulaErrorValue.ErrValue;

                            NoElse ^= Exterior;
                        }
                    }
                }
                else
                {
                    bool Exterior;
                    if (!TParsedToken.UpdateSeats(Result, out Exterior))
                        return TFlxFormulaErrorValue.ErrValue;

                    NoElse ^= Exterior;
                }
            }
            return NoElse;
        }
    }
}
