namespace FlexCel.XlsAdapter;

using FlexCel.Core;

/// <summary>
/// A date axis of an xlsx chart: the category axis whose categories are dates, with its base,
/// major and minor time units.
/// </summary>
internal class TXlsxDateAxis : TXlsxChartAxis
{
    public TXlsxDateAxis()
        : base(NancyFxSection.tb822c9f64f82481ba8442582a5004088)
    {
    }

    internal override TXlsxChartAxis TestUtcNow()
    {
        return Copy();
    }

    /// <summary>
    /// Copy of this axis: ForJob fills in the base-class state, then each field of this class is
    /// copied.
    /// </summary>
    internal TXlsxDateAxis Copy()
    {
        TXlsxDateAxis result = new TXlsxDateAxis();
        ForJob(result);
        result.auto = auto;
        result.lblOffset = lblOffset;
        result.baseTimeUnit = baseTimeUnit;
        result.majorUnit = majorUnit;
        result.majorTimeUnit = majorTimeUnit;
        result.minorUnit = minorUnit;
        result.minorTimeUnit = minorTimeUnit;
        return result;
    }

    /// <summary>The base unit and the units are chosen automatically.</summary>
    internal bool auto;
    /// <summary>Distance of the labels from the axis.</summary>
    internal double lblOffset;
    /// <summary>
    /// Nullable so that an absent base unit stays distinct from days.
    /// </summary>
    internal TDateUnits? baseTimeUnit;
    /// <summary>0 when the major unit is automatic.</summary>
    internal double majorUnit;
    internal TDateUnits majorTimeUnit;
    /// <summary>0 when the minor unit is automatic.</summary>
    internal double minorUnit;
    internal TDateUnits minorTimeUnit;

    #region Members used under their hash names
    // Each stands for the member named in its body.
    internal ref bool b4fd4c7c46d9c4c829a853642ea364da4 => ref auto;
    internal ref double mc3ceb74d44b84f638213a792e2148ef6 => ref lblOffset;
    internal ref TDateUnits? f3aa2b10c77304f348d7fbe4ddabd2b81 => ref baseTimeUnit;
    internal ref double v04422ceca7224341bba7b7ee5cac567a => ref majorUnit;
    internal ref TDateUnits p260bfe792c964472a1e7093b71d713fc => ref majorTimeUnit;
    internal ref double we626b3fd9e2e440aa1b521e5b1dedc51 => ref minorUnit;
    internal ref TDateUnits db65bcb6d865547e4bc8a5b797cac78a7 => ref minorTimeUnit;
    #endregion
}
