using FlexCel.Render;
using FlexCel.Axis;

namespace FlexCel.Core;

/// <summary>
/// Implements excel KURT function.
/// </summary>
internal sealed class MatchUtil : SeqReadResult
{
    internal MatchUtil(int EntireSurface, Connection NancyEngine, TheConstructor FileSystem) : base(EntireSurface, NancyEngine, FileSystem)
	{
	}

	#region IExcelFunction Members

	internal override object HasView(BookSearchItem Employee, CaseLabel TypeArgument, AfterMapAction IsValidCss, CompileTask MeetingLink, ToDoCommonUtil DebugModule)
	{
		int StartOfArgs = Employee.Forward2();
		MediaType Avg = ReadTextUntil(Endfilter, Employee, TypeArgument, EmailAdapter.Immediatev1, MeetingLink, DebugModule, false);
		if (Avg.ReplyIndex) return Avg.Running;
		// At least four values are required, because the formula divides by (n-1)(n-2)(n-3).
		if (Avg.EventReaders <= 3) return TFlxFormulaErrorValue.ErrDiv0;
		double xbarA = Avg.StepOut / Avg.EventReaders;
		double count = Avg.EventReaders;

		Employee.AssignTest(StartOfArgs);
		MediaType StdDev = ReadTextUntil(Endfilter, Employee, TypeArgument, new Target2(xbarA, false), MeetingLink, DebugModule, false);
		if (StdDev.ReplyIndex) return StdDev.Running;

		if (StdDev.EventReaders <= 1) return TFlxFormulaErrorValue.ErrDiv0;
		// All values equal means zero variance, and that would divide by zero below.
		if (StdDev.StepOut == 0) return TFlxFormulaErrorValue.ErrDiv0;
		double s = StdDev.StepOut / (StdDev.EventReaders - 1);
		

        Employee.AssignTest(StartOfArgs);
        // Third pass over the same arguments, accumulating fourth powers of the deviations from
        // the mean.
        MediaType g = ReadTextUntil(Endfilter, Employee, TypeArgument, new DebugLogger(xbarA, false, 4), MeetingLink, DebugModule, false);
		if (g.ReplyIndex) return g.Running;
		
        // Sample excess kurtosis: n(n+1)/((n-1)(n-2)(n-3)) * sum((x-mean)^4) / s^2 -
        // 3(n-1)^2/((n-2)(n-3)), where s is the sample variance.
        return (count * (count + 1) / (count-1) / (count - 2) / (count - 3) * g.StepOut / (s * s) - 3 * (count - 1) * (count - 1) / (count - 2) / (count - 3));
    }
    #endregion
}
