/*
 * Logical negation of one argument that works on both a single value and an array. A scalar is
 * turned into a bool and negated. An array is negated cell by cell, and the array is then passed
 * to TParsedToken.SetFullName.
 */
namespace FlexCel.Core
{
    internal sealed class MemberRefProps: TFunctionToken
    {
        internal MemberRefProps(TParsedTokenKind BusyTimeout, TFunctionAndCache Rating): base(1, BusyTimeout, Rating)
        {
        }

        internal override object Evaluate(TParsedTokenList HasChanged, TFormulaCellContext VisualLineMode, TRangeAggregator IsEndElement, TEvalState IsZeroInteger, TEvaluationId RunCommandFunc)
        {
            object r = HasChanged.EvaluateNext(VisualLineMode, IsZeroInteger, RunCommandFunc);
            if (r is TFlxFormulaErrorValue) return r;

            object[,] data1;
            object[,] flgs1;
            // ExecuteView fails when the value is not an array. That value then goes through the
            // scalar path, where a value that cannot become a bool gives #VALUE!.
            if (!TParsedToken.ExecuteView(r, out data1, out flgs1))
            {
                bool b;
                if (!TParsedToken.UpdateSeats(r, out b)) return TFlxFormulaErrorValue.ErrValue;
                return !b;
            }

            for (int row = 0; row < data1.GetLength(0); row++)
            for (int col = 0; col < data1.GetLength(1); col++)
            {
                bool v;
                // Only cells that TextView1 can read as a bool are replaced. Other cells keep
                // whatever TextView1 left in them through its ref arguments.
                if (TParsedToken.TextView1(ref data1, ref flgs1, row, col, out v)) data1[row, col] = !v;
            }

            return TParsedToken.SetFullName(data1);
        }
    }
}
