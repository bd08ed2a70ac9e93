using FlexCel.Core;
using System;

namespace FlexCel.Core
{
    internal sealed class VolumeInfo : ConfigLog
    {
        internal VolumeInfo(int argCount, ExitKind kind, FakeFile file)
            : base(argCount, kind, file) { }

        internal override object CompileStub(MemberBookmark args, Comparison context, ActionGroups parent, WithContainer left, ToDoSkill right)
        {
            int rowCount = args.Test1x2x0();

            // First pass finds the count and sum so the mean is known before deviations are taken.
            CtorReader res = ConfigLog.RuleFor(this.ToDoTask, args, context, KnownTypeCache.InputQueue, left, right, false);
            if (res.QnaInfo)
                return res.MethodCache;
            // With no values there is no mean, so the result is #NUM!.
            if (res.CallCancelled <= 0)
                return TFlxFormulaErrorValue.ErrNum;

            double mean1 = res.SectThunk / res.CallCancelled;

            // Rewinds the arguments so the second pass reads the same values again.
            args.TryHandlePaste(rowCount);

            res = ConfigLog.RuleFor(this.ToDoTask, args, context, new ClassOverrides(mean1, false), left, right, false);
            if (res.QnaInfo)
                return res.MethodCache;

            // The second pass total, accumulated against the mean, is returned as is.
            return res.SectThunk;
        }
    }
}
