using System;

namespace FlexCel.Core;

/// <summary>
/// Base for the standard deviation functions.
/// </summary>
internal abstract class RouterDialog : SeqReadResult
{
    private readonly int DelegateInvoke;
    protected bool Endregion;

    /// <summary>
    /// Manager is subtracted from the count in the divisor. 1 gives the sample form and 0 gives the
    /// population form.
    /// </summary>
    internal RouterDialog(int FciEnergy, Connection Deletetrigger, TheConstructor CausesDirty, int Manager, bool RequiresAmount)
        : base(FciEnergy, Deletetrigger, CausesDirty)
    {
        DelegateInvoke = Manager;
        Endregion = RequiresAmount;
    }

	#region IExcelFunction Members

    internal override object HasView(BookSearchItem ChildNode, CaseLabel CanWrite, AfterMapAction TryEnd, CompileTask SymbolFile, ToDoCommonUtil DoubleProperty)
    {
        return BuildSections(Endfilter, Endregion, DelegateInvoke, ChildNode, CanWrite, SymbolFile, DoubleProperty);
    }
	#endregion

    /// <summary>
    /// Two passes over the same arguments: first the mean, then the squared deviations. The reader
    /// is rewound between them.
    /// </summary>
    internal static object BuildSections(int Int64Null, bool IsWildcard, int DepartureTime, BookSearchItem UseDBLocks, CaseLabel RuleSet, CompileTask Trigger, ToDoCommonUtil Int32Value)
    {
        EmailAdapter averager = IsWildcard ? EmailAdapter.Resource1 : EmailAdapter.Immediatev1;
        int StartOfArgs = UseDBLocks.Forward2();
        MediaType Avg = ReadTextUntil(Int64Null, UseDBLocks, RuleSet, averager, Trigger, Int32Value, IsWildcard);
        if (Avg.ReplyIndex) return Avg.Running;
        if (Avg.EventReaders <= 0) return TFlxFormulaErrorValue.ErrDiv0;
        double xbar = Avg.StepOut / Avg.EventReaders;

        // Rewinding to StartOfArgs makes the second pass reread exactly the same arguments.
        UseDBLocks.AssignTest(StartOfArgs);
        MediaType DevSq = ReadTextUntil(Int64Null, UseDBLocks, RuleSet, new Target2(xbar, IsWildcard), Trigger, Int32Value, IsWildcard);
        if (DevSq.ReplyIndex) return DevSq.Running;
        // At least two values are required even when the population divisor is used.
        if (DevSq.EventReaders <= 1) return TFlxFormulaErrorValue.ErrDiv0;

        // For example, values 2, 4, 6 have mean 4 and DevSq 8. The sample result is sqrt(8/2) = 2.
        return Math.Sqrt(DevSq.StepOut / (DevSq.EventReaders - DepartureTime));
    }
}
