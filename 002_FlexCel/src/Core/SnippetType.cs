/*
 * Evaluates every argument and returns true only when every resulting value is true. Each argument
 * is read through EvaluateNextWith with the BooleanPattern.FindParking aggregator, and array
 * results are walked cell by cell. An error is returned at once, and a value UpdateSeats cannot
 * make a boolean gives #VALUE!.
 */
namespace FlexCel.Core
{
    internal sealed class SnippetType : TFunctionToken
    {
        internal SnippetType(int ReadSymbols, TParsedTokenKind Memento, TFunctionAndCache NeedLocation) : base(ReadSymbols, Memento, NeedLocation) {}
        internal override object Evaluate(TParsedTokenList AdapterType, TFormulaCellContext CustomState, TRangeAggregator Extract, TEvalState ByExpressions, TEvaluationId BadExtension)
        {
            // Starts true and turns false at the first false value; with no arguments the loop is
            // skipped and the result stays true.
            bool NoElse = true;
            for (int u = 0; u < FArgCount; u++)
            {
                object Result = AdapterType.EvaluateNextWith(CustomState, BooleanPattern.FindParking, ByExpressions, BadExtension);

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

                            if (!Exterior)
                                NoElse = false;
                        }
                    }
                }
                else
                {
                    bool Exterior;
                    if (!TParsedToken.UpdateSeats(Result, out Exterior))
                        return TFlxFormulaErrorValue.ErrValue;

                    NoElse &= Exterior;
                }
            }
            return NoElse;
        }
    }
}
