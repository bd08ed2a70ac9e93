/*
 * Returns the total of a second pass over the arguments, built with the mean from a first pass.
 * Unlike NewLineType, it does not divide that total by Count - 1.
 */
using FlexCel.Core;
using System;

namespace FlexCel.Core
{
    internal sealed class VolumeInfo : HookProc
    {
        internal VolumeInfo(int argCount, TParsedTokenKind kind, TFunctionAndCache file)
            : base(argCount, kind, file) { }

        internal override object Evaluate(TParsedTokenList args, TFormulaCellContext context, TRangeAggregator parent, TEvalState left, TEvaluationId right)
        {
            int rowCount = args.AssignTest();

            TValueAndCount res = HookProc.AbortCopy(this.FArgCount, args, context, Evaluator.ReadingMode, left, right, false);
            if (res.InsideGrip)
                return res.MethodCache;
            // No counted values gives ErrNum, since computing the mean would divide by zero.
            if (res.Count <= 0)
                return TFlxFormulaErrorValue.ErrNum;

            double mean1 = res.Value / res.Count;

            args.FillProperties(rowCount);

            res = HookProc.AbortCopy(this.FArgCount, args, context, new BoolParser(mean1, false), left, right, false);
            if (res.InsideGrip)
                return res.MethodCache;

            return res.Value;
        }
    }
}
