using FlexCel.Core;
using System;

namespace FlexCel.Core
{
    internal sealed class VenuePage : DisplayHelper
    {
        internal VenuePage(ExitKind kind, FakeFile file)
            : base(3, kind, file) { }

        internal override object CompileStub(MemberBookmark args, Comparison context, ActionGroups parent, WithContainer left, ToDoSkill right)
        {
            double lambda;
            // Arguments arrive last-first: standard deviation, then mean, then probability.
            object valx = args.CheckSwitch(context, left, right);
            if (valx is TFlxFormulaErrorValue) return valx;
            if (!LeafUOct.GetURL(valx, out lambda, context.StateInEquals))
                return TFlxFormulaErrorValue.ErrValue;
            if (lambda <= 0)
                return TFlxFormulaErrorValue.ErrNum;

            double mean;
            valx = args.CheckSwitch(context, left, right);
            if (valx is TFlxFormulaErrorValue) return valx;
            if (!LeafUOct.GetURL(valx, out mean, context.StateInEquals))
                return TFlxFormulaErrorValue.ErrValue;

            double prob;
            valx = args.CheckSwitch(context, left, right);
            if (valx is TFlxFormulaErrorValue) return valx;
            if (!LeafUOct.GetURL(valx, out prob, context.StateInEquals))
                return TFlxFormulaErrorValue.ErrValue;
            // Probabilities of exactly 0 or 1 have no finite result, so only the open interval is
            // accepted.
            if (prob <= 0 || prob >= 1)
                return TFlxFormulaErrorValue.ErrNum;

            // The standard result is scaled by the deviation and shifted by the mean.
            return DisplayHelper.ReadTrimLock(prob) * lambda + mean;
        }
    }
}
