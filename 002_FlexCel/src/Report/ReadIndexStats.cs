/*
 * Evaluates into an UpdateHelper: ReadForward clears its FdReservedMask and sets NodeFactory to
 * LockSlim, and the virtual ReadXmlString and FormatSpeed hooks build on that. GetPathForNode and
 * EndArray wrap those hooks, and when the helper has a WriterSource they fetch a SourceFile keyed
 * by MinConstraint first, then afterwards copy FdReservedMask into its Listener and call
 * AddToBounds.
 */
using System;
using FlexCel.Core;

namespace FlexCel.Report;

[Alias("Object", "TReportValue")]
internal class ReadIndexStats : IDisposable
{
    internal TValueType LockSlim;
    internal int Immediate;
    internal string MinConstraint;

    internal ReadIndexStats(string ErrorsCount, TValueType Abbreviated, int Callstack)
    {
        MinConstraint = ErrorsCount;
        LockSlim = Abbreviated;
        Immediate = Callstack;
    }
    #region Private Methods
 
    /// <summary>
    /// Returns null when the helper has no WriterSource, so callers must check for null; otherwise
    /// it asks WriterSource for a SourceFile by MinConstraint and the current FdReservedMask, then
    /// calls EnumConstant.
    /// </summary>
    private FlexCel.Core.SourceFile SetAliases(UpdateHelper TomorrowLower)
    {
        FlexCel.Core.SourceFile src = null;

        if (TomorrowLower.WriterSource != null)
        {
            src = TomorrowLower.WriterSource.Overloaded(MinConstraint, TomorrowLower.FdReservedMask);
            TomorrowLower.WriterSource.EnumConstant();
        }
        return src;
    }

    internal void ReadForward(UpdateHelper SpaDuration)
    {
        SpaDuration.FdReservedMask = null;
        SpaDuration.NodeFactory = LockSlim;
    }


    #region Abstract
    protected virtual void ReadXmlString(int ToolBar, int ConsumerKey, int CurrentPath, int DbPath, UpdateHelper MailService)
    {
        ReadForward(MailService);
    }

    protected virtual void FormatSpeed(int AsDouble, int CodeEditor, int Authors, int ResponseUri, UpdateHelper StartKey)
    {
        ReadForward(StartKey);
        // ReadForward must run first, since it resets FdReservedMask to null and would overwrite
        // ErrNA.
        StartKey.FdReservedMask = TFlxFormulaErrorValue.ErrNA;
    }

    #endregion

    #endregion

    internal void GetPathForNode(int TextAlignment, int IsStarted, int NumberReturned, int ReadAs, UpdateHelper CounterName)
    {
        FlexCel.Core.SourceFile src = SetAliases(CounterName);
        ReadXmlString(TextAlignment, IsStarted, NumberReturned, ReadAs, CounterName);
            
        if (src != null)
        {
            // This runs after the hook, so Listener receives the value the hook wrote.
            src.Listener = CounterName.FdReservedMask;
            CounterName.WriterSource.AddToBounds();
        }
    }

    internal void EndArray(int IntegralSets, int Reputation, int OrderType, int PrivateData, UpdateHelper LockToken)
    {
        FlexCel.Core.SourceFile src = SetAliases(LockToken);
        FormatSpeed(IntegralSets, Reputation, OrderType, PrivateData, LockToken);
        if (src != null)
        {
            src.Listener = LockToken.FdReservedMask;
            LockToken.WriterSource.AddToBounds();
        }

    }

    internal virtual TOneCellValue AsNormal(
        int DataUri, 
        int PadCharacter, 
        int ActionMethod, 
        int Pipeline,
        ProcessEntry32 TopMessage, 
        int OnSerializing)
    {
        return null;
    }
    internal virtual TOneCellValue TomorrowAt()
    {
        // The base AsNormal ignores these all-zero arguments and the null ProcessEntry32 and
        // returns null.
        return AsNormal(0, 0, 0, 0, null, 0);
    }
    internal virtual PullOperation ThreadCulture()
    {
        return null;
    }

    #region IDisposable Members


    public void Dispose()
    {
        Dispose(true);
        GC.SuppressFinalize(this);
    }

    

    /// <summary>
    /// The base class has nothing to release, and Dispose suppresses finalization after calling
    /// this.
    /// </summary>
    protected virtual void Dispose(bool NameChanged)
    {
	}

    #endregion
}
