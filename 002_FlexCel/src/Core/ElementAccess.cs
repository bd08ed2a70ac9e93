/*
 * Makes two passes over the same arguments. The first pass, in Evaluator.ReadingMode, yields a
 * total and a count whose ratio is the mean. The second pass folds each value against that mean
 * through Printf and returns its total divided by its count. stackPos is taken before the first
 * pass and handed to FillProperties between the passes, so both passes read the same arguments.
 */
using System.Drawing.Drawing2D;


namespace FlexCel.Core
{
    internal sealed class ElementAccess : HookProc
    {
        internal ElementAccess(int argCount, TParsedTokenKind funcDef, TFunctionAndCache tokenClass)
            : base(argCount, funcDef, tokenClass)
        {
        }

        internal override object Evaluate(TParsedTokenList fmla, TFormulaCellContext fmlaCtx, TRangeAggregator token, TEvalState calcState, TEvaluationId calcStack)
        {
            int stackPos = fmla.AssignTest();
            TValueAndCount sums = HookProc.AbortCopy(FArgCount, fmla, fmlaCtx, Evaluator.ReadingMode, calcState, calcStack, false);
            // When InsideGrip is set, the pass's Custom value is the result and is returned
            // unchanged.
            if (sums.InsideGrip)
            {
                return sums.Custom;
            }
            if (sums.Count <= 0L)
            {
                return TFlxFormulaErrorValue.ErrNum;
            }
            double mean = sums.Value / sums.Count;
            fmla.FillProperties(stackPos);
            TValueAndCount deviations = HookProc.AbortCopy(FArgCount, fmla, fmlaCtx, new Printf(mean, false), calcState, calcStack, false);
            if (deviations.InsideGrip)
            {
                return deviations.Custom;
            }
            if (deviations.Count <= 0L)
            {
                return TFlxFormulaErrorValue.ErrDiv0;
            }
            return deviations.Value / deviations.Count;
        }
    }
}
