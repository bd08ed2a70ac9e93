using FlexCel.Core;
using System;

namespace FlexCel.Core
{
    internal sealed class CurvesData : DisplayHelper
    {
        internal CurvesData(ExitKind kind, FakeFile file)
            : base(4, kind, file) { }

        internal override object CompileStub(MemberBookmark args, Comparison context, ActionGroups parent, WithContainer left, ToDoSkill right)
        {
            bool cum;
            // Arguments come off in reverse order: the cumulative flag first, then the standard
            // deviation, the mean and finally the x value.
            object valx = args.CheckSwitch(context, left, right);
            if (valx is TFlxFormulaErrorValue) return valx;
            if (!LeafUOct.SetProperties(valx, out cum))
                return TFlxFormulaErrorValue.ErrValue;

            double alpha;
            valx = args.CheckSwitch(context, left, right);
            if (valx is TFlxFormulaErrorValue) return valx;
            if (!LeafUOct.GetURL(valx, out alpha, context.StateInEquals))
                return TFlxFormulaErrorValue.ErrValue;
            if (alpha <= 0)
                return TFlxFormulaErrorValue.ErrNum;

            double x;
            valx = args.CheckSwitch(context, left, right);
            if (valx is TFlxFormulaErrorValue) return valx;
            if (!LeafUOct.GetURL(valx, out x, context.StateInEquals))
                return TFlxFormulaErrorValue.ErrValue;

            double ord;
            valx = args.CheckSwitch(context, left, right);
            if (valx is TFlxFormulaErrorValue) return valx;
            if (!LeafUOct.GetURL(valx, out ord, context.StateInEquals))
                return TFlxFormulaErrorValue.ErrValue;

            // Standardised distance from the mean, e.g. x 3, mean 1, deviation 2 gives 1.
            double val = (ord - x) / alpha;


            if (cum)
                return DisplayHelper.GetClassID(val);

            // Density of the normal curve at val, divided by the deviation so it is per unit of x
            // rather than per unit of val.
            double z2 = val * val / 2;
            return (1.0 / Math.Sqrt(2 * Math.PI) / alpha) * Math.Exp(-z2);
        }
    }
}
