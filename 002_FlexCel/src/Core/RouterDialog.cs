/*
 * Computes a deviation in two passes over the same arguments. An averaging pass gives the mean,
 * the token list is rewound to its saved start, and a pass built on that mean gives a total. The
 * result is the square root of that total over the count minus an offset. The offset and an
 * averaging flag come from the constructor; the flag picks the averager and is also passed to both
 * passes.
 */
using System;

namespace FlexCel.Core;

/// <summary>
/// Base for the standard deviation functions.
/// </summary>
internal abstract class RouterDialog : HookProc
{
    /// <summary>
    /// Offset subtracted from the second-pass count to form the divisor.
    /// </summary>
    private readonly int DelegateInvoke;
    protected bool Endregion;

    internal RouterDialog(int FciEnergy, TParsedTokenKind Deletetrigger, TFunctionAndCache CausesDirty, int Manager, bool RequiresAmount)
        : base(FciEnergy, Deletetrigger, CausesDirty)
    {
        DelegateInvoke = Manager;
        Endregion = RequiresAmount;
    }

	#region IExcelFunction Members

    internal override object Evaluate(TParsedTokenList ChildNode, TFormulaCellContext CanWrite, TRangeAggregator TryEnd, TEvalState SymbolFile, TEvaluationId DoubleProperty)
    {
        return BuildSections(FArgCount, Endregion, DelegateInvoke, ChildNode, CanWrite, SymbolFile, DoubleProperty);
    }
	#endregion

    internal static object BuildSections(int Int64Null, bool IsWildcard, int DepartureTime, TParsedTokenList UseDBLocks, TFormulaCellContext RuleSet, TEvalState Trigger, TEvaluationId Int32Value)
    {
        Evaluator averager = IsWildcard ? Evaluator.Resource1 : Evaluator.ReadingMode;
        int StartOfArgs = UseDBLocks.AssignTest();
        TValueAndCount Avg = AbortCopy(Int64Null, UseDBLocks, RuleSet, averager, Trigger, Int32Value, IsWildcard);
        if (Avg.InsideGrip) return Avg.Custom;
        if (Avg.Count <= 0) return TFlxFormulaErrorValue.ErrDiv0;
        double xbar = Avg.Value / Avg.Count;

        UseDBLocks.FillProperties(StartOfArgs);
        TValueAndCount DevSq = AbortCopy(Int64Null, UseDBLocks, RuleSet, new Target2(xbar, IsWildcard), Trigger, Int32Value, IsWildcard);
        if (DevSq.InsideGrip) return DevSq.Custom;
        // The divisor must stay above zero: the sample needs two values, the population one.
        if (DevSq.Count - DepartureTime <= 0) return TFlxFormulaErrorValue.ErrDiv0;

        // Example: offset 1, five values and a total of 10 give √(10 / 4) ≈ 1.58.
        return Math.Sqrt(DevSq.Value / (DevSq.Count - DepartureTime));
    }
}
