/*
 * Returns the total that BoolParser folds from each value against the mean, the same fold that
 * EnumeratorSeq calls squares. A first pass in Evaluator.ReadingMode gives the total and count for
 * the mean, and FillProperties(stackPos) rewinds so the second pass reads the same arguments. If
 * BoolParser sums squared deviations, then 1, 2, 6 give mean 3 and 4 + 1 + 9 = 14.
 */
namespace FlexCel.Core
{
    internal sealed class LeafShort : HookProc
    {
        internal LeafShort(int argCount, TParsedTokenKind funcDef, TFunctionAndCache tokenClass)
            : base(argCount, funcDef, tokenClass)
        {
        }

        internal override object Evaluate(TParsedTokenList fmla, TFormulaCellContext fmlaCtx, TRangeAggregator token, TEvalState calcState, TEvaluationId calcStack)
        {
            int stackPos = fmla.AssignTest();
            TValueAndCount sums = HookProc.AbortCopy(FArgCount, fmla, fmlaCtx, Evaluator.ReadingMode, calcState, calcStack, false);
            if (sums.InsideGrip)
            {
                return sums.Custom;
            }
            // With no counted value there is no mean, so the result is #NUM!.
            if (sums.Count <= 0L)
            {
                return TFlxFormulaErrorValue.ErrNum;
            }
            double mean = sums.Value / sums.Count;
            fmla.FillProperties(stackPos);
            TValueAndCount squares = HookProc.AbortCopy(FArgCount, fmla, fmlaCtx, new BoolParser(mean, false), calcState, calcStack, false);
            if (squares.InsideGrip)
            {
                return squares.Custom;
            }
            return squares.Value;
        }
    }	
}
