/*
 * Makes three passes over the same arguments and rewinds the token list to the saved start before
 * each later pass. A plain average gives the mean, a pass centered on that mean gives s, and a
 * pass built from the mean and 4 gives g. The three results are combined in the closing formula.
 */
using FlexCel.Render;
using FlexCel.Axis;

namespace FlexCel.Core;

/// <summary>
/// Implements excel KURT function.
/// </summary>
internal sealed class MatchUtil : HookProc
{
    internal MatchUtil(int EntireSurface, TParsedTokenKind NancyEngine, TFunctionAndCache FileSystem) : base(EntireSurface, NancyEngine, FileSystem)
	{
	}

	#region IExcelFunction Members

	internal override object Evaluate(TParsedTokenList Employee, TFormulaCellContext TypeArgument, TRangeAggregator IsValidCss, TEvalState MeetingLink, TEvaluationId DebugModule)
	{
		int StartOfArgs = Employee.AssignTest();
		TValueAndCount Avg = AbortCopy(FArgCount, Employee, TypeArgument, Evaluator.ReadingMode, MeetingLink, DebugModule, false);
		if (Avg.InsideGrip) return Avg.Custom;
		// The final formula divides by count − 3, so three or fewer values give #DIV/0!.
		if (Avg.Count <= 3) return TFlxFormulaErrorValue.ErrDiv0;
		double xbarA = Avg.Value / Avg.Count;
		double count = Avg.Count;

		Employee.FillProperties(StartOfArgs);
		TValueAndCount StdDev = AbortCopy(FArgCount, Employee, TypeArgument, new Target2(xbarA, false), MeetingLink, DebugModule, false);
		if (StdDev.InsideGrip) return StdDev.Custom;

		// s is the second-pass total over count − 1; a count of one or less, or a zero total,
		// would make a zero divisor here or in g / s².
		if (StdDev.Count <= 1) return TFlxFormulaErrorValue.ErrDiv0;
		if (StdDev.Value == 0) return TFlxFormulaErrorValue.ErrDiv0;
		double s = StdDev.Value / (StdDev.Count - 1);
		

        Employee.FillProperties(StartOfArgs);
        TValueAndCount g = AbortCopy(FArgCount, Employee, TypeArgument, new DebugLogger(xbarA, false, 4), MeetingLink, DebugModule, false);
		if (g.InsideGrip) return g.Custom;
		
        // Example: with n = 4 the leading factor is 4·5 / (3·2·1) ≈ 3.33 and the subtracted term
        // is 3·3·3 / (2·1) = 13.5.
        return (count * (count + 1) / (count-1) / (count - 2) / (count - 3) * g.Value / (s * s) - 3 * (count - 1) * (count - 1) / (count - 2) / (count - 3));
    }
    #endregion
}
