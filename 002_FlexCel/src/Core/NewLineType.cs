/*
 * Computes a statistic over the arguments in three HookProc.AbortCopy passes. A plain total and
 * count give the mean, a pass built with that mean gives a total for the variance, and a pass with
 * the mean and 4 gives the total used in the final formula.
 */
using FlexCel.Core;
using System;

namespace FlexCel.Core
{
    internal sealed class NewLineType : HookProc
    {
        internal NewLineType(int argCount, TParsedTokenKind kind, TFunctionAndCache file)
            : base(argCount, kind, file) { }

        internal override object Evaluate(TParsedTokenList args, TFormulaCellContext context, TRangeAggregator parent, TEvalState left, TEvaluationId right)
        {
            int rowCount = args.AssignTest();

            TValueAndCount res = HookProc.AbortCopy(this.FArgCount, args, context, Evaluator.ReadingMode, left, right, false);
            if (res.InsideGrip)
                return res.MethodCache;
            // Fewer than four counted values give ErrDiv0, since n - 3 divides the result.
            if (res.Count <= 3)
                return TFlxFormulaErrorValue.ErrDiv0;

            double mean1 = res.Value / res.Count;
            double n1 = res.Count;

            // The rowCount saved from AssignTest is handed back before each later pass over args,
            // because each pass needs the mean from the first.
            args.FillProperties(rowCount);

            res = HookProc.AbortCopy(this.FArgCount, args, context, new BoolParser(mean1, false), left, right, false);
            if (res.InsideGrip)
                return res.MethodCache;
            if (res.Count <= 1)
                return TFlxFormulaErrorValue.ErrDiv0;
            // A zero total means zero variance, which is squared in the divisor, so the result is
            // ErrDiv0.
            if (res.Value == 0)
                return TFlxFormulaErrorValue.ErrDiv0;

            double variance = res.Value / (res.Count - 1);

            args.FillProperties(rowCount);

            res = HookProc.AbortCopy(this.FArgCount, args, context, new XshdRegexType(mean1, false, 4), left, right, false);
            if (res.InsideGrip)
                return res.MethodCache;

            // Computes n(n+1)/((n-1)(n-2)(n-3)) · total / variance² - 3(n-1)²/((n-2)(n-3)), which
            // is the shape of the sample excess kurtosis.
            return n1 * (n1 + 1) / (n1 - 1) / (n1 - 2) / (n1 - 3) * res.Value / (variance * variance)
                    - 3 * (n1 - 1) * (n1 - 1) / (n1 - 2) / (n1 - 3);
        }

    }
}
