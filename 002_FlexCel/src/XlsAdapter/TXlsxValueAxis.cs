namespace FlexCel.XlsAdapter;

/// <summary>
/// A value axis of an xlsx chart: where it crosses the category axis, its units and its display
/// units.
/// </summary>
internal class TXlsxValueAxis : TXlsxChartAxis
{
    public TXlsxValueAxis()
        : base(NancyFxSection.sc9aa5877b1284bd3a58c396803a6932f)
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
    internal TXlsxValueAxis Copy()
    {
        TXlsxValueAxis result = new TXlsxValueAxis();
        ForJob(result);
        result.aId = aId;
        result.majorUnit = majorUnit;
        result.minorUnit = minorUnit;
        result.dispUnits = dispUnits;
        return result;
    }

    /// <summary>Whether the other axis crosses between categories or at them (crossBetween).</summary>
    internal TXlsxCrossBetween aId;
    /// <summary>
    /// Nullable so that an automatic unit, which the file leaves out, stays distinct from a value.
    /// </summary>
    internal double? majorUnit;
    internal double? minorUnit;
    /// <summary>The display units, or null when values show as they are.</summary>
    internal TXlsxDisplayUnits dispUnits;

    #region Members used under their hash names
    // Each stands for the member named in its body.
    internal ref TXlsxCrossBetween a19265a911fa2478b9abe944573ec6a22 => ref aId;
    internal ref double? t93a29535a5b44b6da84fbebffe3eb0e9 => ref majorUnit;
    internal ref double? id5ca9abbac904e58b5ef6cd954d1b251 => ref minorUnit;
    internal ref TXlsxDisplayUnits ha4e786b5162e41c9923a2adbccd2b8b9 => ref dispUnits;
    internal ref double? Major => ref majorUnit;
    internal ref double? Minor => ref minorUnit;
    internal ref TXlsxCrossBetween format => ref aId;
    #endregion
}
