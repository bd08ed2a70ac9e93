using FlexCel.Core;
using System;

namespace FlexCel.Core
{
    internal sealed class NewLineType : ConfigLog
    {
        internal NewLineType(int argCount, ExitKind kind, FakeFile file)
            : base(argCount, kind, file) { }

        internal override object CompileStub(MemberBookmark args, Comparison context, ActionGroups parent, WithContainer left, ToDoSkill right)
        {
            // Remembered so the same arguments can be read again for the second and third passes.
            int rowCount = args.Test1x2x0();

            CtorReader res = ConfigLog.RuleFor(this.ToDoTask, args, context, KnownTypeCache.InputQueue, left, right, false);
            if (res.QnaInfo)
                return res.MethodCache;
            // The final formula divides by n-1, n-2 and n-3, so at least four values are needed.
            if (res.CallCancelled <= 3)
                return TFlxFormulaErrorValue.ErrDiv0;

            double mean1 = res.SectThunk / res.CallCancelled;
            double n1 = res.CallCancelled;

            // Rewinds the arguments so the pass against the mean sees the same values.
            args.TryHandlePaste(rowCount);

            res = ConfigLog.RuleFor(this.ToDoTask, args, context, new ClassOverrides(mean1, false), left, right, false);
            if (res.QnaInfo)
                return res.MethodCache;
            if (res.CallCancelled <= 1)
                return TFlxFormulaErrorValue.ErrDiv0;
            // All values equal leaves a variance of zero, which the final formula would divide by.
            if (res.SectThunk == 0)
                return TFlxFormulaErrorValue.ErrDiv0;

            double variance = res.SectThunk / (res.CallCancelled - 1);

            args.TryHandlePaste(rowCount);

            res = ConfigLog.RuleFor(this.ToDoTask, args, context, new XshdRegexType(mean1, false, 4), left, right, false);
            if (res.QnaInfo)
                return res.MethodCache;

            // Sample excess kurtosis: n(n+1)/((n-1)(n-2)(n-3)) times the fourth-power sum over
            // variance squared, minus 3(n-1)^2/((n-2)(n-3)).
            return n1 * (n1 + 1) / (n1 - 1) / (n1 - 2) / (n1 - 3) * res.SectThunk / (variance * variance)
                    - 3 * (n1 - 1) * (n1 - 1) / (n1 - 2) / (n1 - 3);
        }

    }
}
