/*
 * Evaluates every argument and returns true when at least one resulting value is true. Each
 * argument is read through EvaluateNextWith with the OcticonPath.OpenNoRecall aggregator, and
 * arrays are walked cell by cell. An error value is returned at once, and a value UpdateSeats
 * cannot make a boolean gives #VALUE!.
 */
namespace FlexCel.Core
{
    internal sealed class MedianData : TFunctionToken
    {
        internal MedianData(int CodeColumn, TParsedTokenKind AutoSelect, TFunctionAndCache IsAlive) : base(CodeColumn, AutoSelect, IsAlive) {}
        internal override object Evaluate(TParsedTokenList PrimaryColor, TFormulaCellContext IsDeferred, TRangeAggregator ConnectFailure, TEvalState IsWin32, TEvaluationId IsEmail)
        {
            // Stays false until a true value is seen and is never reset, but later arguments are
            // still evaluated, so their errors are still reported.
            bool Exterior = false;
            for (int u = 0; u < FArgCount; u++)
            {
                object Result = PrimaryColor.EvaluateNextWith(IsDeferred, OcticonPath.OpenNoRecall, IsWin32, IsEmail);

                if (Result is TFlxFormulaErrorValue)
                    return Result;

                object[,] parsed = Result as object[,];
                if (parsed != null)
                {
                    for (int r = 0; r < parsed.GetLength(0); r++)
                    {
                        for (int c = 0; c < parsed.GetLength(1); c++)
                        {
                            if (parsed[r, c] is TFlxFormulaErrorValue)
                                return parsed[r, c];

                            bool w;
                            if (!TParsedToken.UpdateSeats(parsed[r, c], out w))
                                return TFlxFormulaErrorValue.ErrValue;

                            if (w)
                                Exterior = true;
                        }
                    }
                }
                else
                {
                    bool w;
                    if (!TParsedToken.UpdateSeats(Result, out w))
                        return TFlxFormulaErrorValue.ErrValue;

                    Exterior |= w;
                }
            }
            return Exterior;
        }
    }
}
