/*
 * Runs three passes over the same arguments and rewinds to stackPos before each repeat. The totals
 * give the mean, BoolParser's fold against the mean gives squares, and SpritedCss with exponent 3
 * gives cubes. The result is n / (n − 1) / (n − 2) · cubes / s³, where s = √(squares /
 * (squares.Count − 1)).
 */
using System;

namespace FlexCel.Core
{
    internal sealed class EnumeratorSeq : HookProc
    {
        internal EnumeratorSeq(int argCount, TParsedTokenKind funcDef, TFunctionAndCache tokenClass)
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
            // Fewer than three values would make n − 2 zero or negative in the final factor.
            if (sums.Count <= 2L)
            {
                return TFlxFormulaErrorValue.ErrDiv0;
            }
            double mean = sums.Value / sums.Count;
            double count = sums.Count;
            fmla.FillProperties(stackPos);
            TValueAndCount squares = HookProc.AbortCopy(FArgCount, fmla, fmlaCtx, new BoolParser(mean, false), calcState, calcStack, false);
            if (squares.InsideGrip)
            {
                return squares.Custom;
            }
            if (squares.Count <= 1L)
            {
                return TFlxFormulaErrorValue.ErrDiv0;
            }
            // A zero squares total makes s zero, and s³ is the divisor.
            if (squares.Value == 0d)
            {
                return TFlxFormulaErrorValue.ErrDiv0;
            }
            double stdDev = System.Math.Sqrt(squares.Value / checked(squares.Count - 1L));
            fmla.FillProperties(stackPos);
            TValueAndCount cubes = HookProc.AbortCopy(FArgCount, fmla, fmlaCtx, new SpritedCss(mean, false, 3), calcState, calcStack, false);
            if (cubes.InsideGrip)
            {
                return cubes.Custom;
            }
            // For example, if squares and cubes are summed squared and cubed deviations, then 1,
            // 2, 6 give mean 3, squares 14, s = √7 ≈ 2.646 and cubes 18, so 3 / 2 / 1 · 18 / 18.52
            // ≈ 1.458.
            return (count / (count - 1d)) / (count - 2d) * cubes.Value / (stdDev * stdDev * stdDev);
        }
    }
}
