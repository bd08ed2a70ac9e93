/*
 * Base of the chart groups. Each group has a fixed chart type, kept XML elements in Flags, an
 * optional Helper, and a series list that subclasses expose through Different (the count) and
 * GetPayload (by index). Each of the seven pass methods walks the series from 0 up to Different(),
 * skipping null entries, then makes the matching call on Helper when one is set. PropertyNode adds
 * an array of axis ids and a copy step that duplicates it.
 */
using FlexCel.Core;

namespace FlexCel.XlsAdapter;

internal abstract class TChartGroupBase
{
    internal readonly TChartType ChartType;

    protected TChartGroupBase(TChartType chartType)
    {
        ChartType = chartType;
    }
    /// <summary>
    /// Copies the base state into target. Helper goes through CompleteAsync only when present;
    /// Flags goes through TKeptXmlElementList.GetRootScope, which is called even when Flags is
    /// null.
    /// </summary>
    public void CreateMainMenu(TChartGroupBase target)
    {
        if (Helper is not null)
        {
            target.Helper = Helper.CompleteAsync();
        }

			target.Flags = TKeptXmlElementList.GetRootScope(Flags);}
    /// <summary>
    /// Returns a new array holding the same values, so source and copy can change apart. Null input
    /// gives null, and an empty array gives a new empty array.
    /// </summary>
    public long[] UpdateVisible(long[] source)
    {
        if (source is null)
        {
            return null;
        }

        long[] result = new long[source.Length];
        source.CopyTo(result, 0);
        return result;
    }
    /// <summary>
    /// Flags is passed by ref, so ForProperty can assign a new list to this field.
    /// </summary>
    internal void CheckIndex(TKeptXmlElement encoder)
    {
        TKeptXmlElementList.ForProperty(ref Flags, encoder);
    }

    public TKeptXmlElementList Flags;
    public abstract TChartGroupBase UseNancy();
    public abstract int Different();
    public abstract TXlsxChartSeries GetPayload(int index);
    public abstract void MouseUp();
    public abstract void TestOfTypeD(int count);
    internal void CommitNext(FlexCel.Core.TXlsCellRange range, int rowCount, int colCount, TCopyContext workflow)
    {
        // Different() is evaluated again on each pass of the loop, and GetPayload is called twice
        // per entry: once for the null check and once for the call.
        for (int i = 0; i < Different(); i++)
        {
            if (GetPayload(i) is not null)
            {
                GetPayload(i).SafeGet(range, rowCount, colCount, workflow);
            }
        }
        if (Helper is not null)
        {
            Helper.ApplyWrappers(range, rowCount, colCount, workflow);
        }
    }
    internal void GetNodeByIndex(FlexCel.Core.TXlsCellRange range, int rowCount, int colCount, TCopyContext workflow)
    {
        for (int i = 0; i < Different(); i++)
        {
            if (GetPayload(i) is not null)
            {
                GetPayload(i).Ordering(range, rowCount, colCount, workflow);
            }
        }
        if (Helper is not null)
        {
            Helper.ScaffoldAction(range, rowCount, colCount, workflow);
        }
    }
    internal void Input6(string oldValue, string newValue)
    {
        for (int i = 0; i < Different(); i++)
        {
            if (GetPayload(i) is not null)
            {
                GetPayload(i).StoreResult(oldValue, newValue);
            }
        }
        if (Helper is not null)
        {
            Helper.GetGenerator(oldValue, newValue);
        }
    }
    internal void PopTail(TCopyContext workflow)
    {
        for (int i = 0; i < Different(); i++)
        {
            if (GetPayload(i) is not null)
            {
                GetPayload(i).ProcessHeaders(workflow);
            }
        }
        if (Helper is not null)
        {
            Helper.ReduceBigInt(workflow);
        }
    }
    internal void AllAssetsEqual()
    {
        for (int i = 0; i < Different(); i++)
        {
            if (GetPayload(i) is not null)
            {
                GetPayload(i).EscapeHtml();
            }
        }
        if (Helper is not null)
        {
            Helper.AppendCount();
        }
    }
    internal void ReadElement(int position, int count, TCopyContext workflow)
    {
        for (int i = 0; i < Different(); i++)
        {
            if (GetPayload(i) is not null)
            {
                GetPayload(i).LogTest(position, count, workflow);
            }
        }
        if (Helper is not null)
        {
            Helper.MatchThis(position, count, workflow);
        }
    }
    /// <summary>
    /// Returns true as soon as any series answers true, checking them in index order and Helper
    /// last. With no series and no Helper it returns false.
    /// </summary>
    internal bool BgraToUInt32()
    {
        for (int i = 0; i < Different(); i++)
        {
            if (GetPayload(i) is not null && GetPayload(i).WriteIndent())
            {
                return true;
            }
        }
        if (Helper is not null && Helper.CanMatch())
        {
            return true;
        }
        return false;
    }

    /// <summary>
    /// Optional. Every pass skips it when null, and a copy receives the result of CompleteAsync.
    /// </summary>
    internal LinqTypeHelper Helper;

    #region Members used under their hash names
    // Each stands for the member named in its body.
    internal ref LinqTypeHelper q0a518714d42f4766ad0ca6a582889a7e => ref Helper;
    /// <summary>
    /// Plain getters rather than ref returns, because ChartType is readonly and is set only by the
    /// constructor.
    /// </summary>
    internal TChartType dispatcher => ChartType;
    internal TChartType cb534de71ac91403b9cc496cffd5c6780 => ChartType;
    #endregion
}

/// <summary>
/// Adds axis ids to the base state; GetVariables is the copy step that subclasses call before
/// copying their own fields.
/// </summary>
internal abstract class PropertyNode : TChartGroupBase
{

    internal PropertyNode(TChartType chartType)
        : base(chartType)
    {
    }

    /// <summary>
    /// Copies the TChartGroupBase state and gives target its own copy of AxisIds.
    /// </summary>
    public void GetVariables(PropertyNode target)
    {
        CreateMainMenu(target);
        target.AxisIds = UpdateVisible(AxisIds);
    }

    /// <summary>
    /// May be null; GetVariables then gives the copy null as well.
    /// </summary>
    internal long[] AxisIds;
}
