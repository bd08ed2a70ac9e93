namespace FlexCel.XlsAdapter;

internal class WebPair
{
    internal FlexCel.Core.TObjectProperties FirstProperties;
    internal FlexCel.Core.TObjectProperties SecondProperties;

    /// <summary>
    /// Copy in which the two property sets are cloned only when set, so null stays null.
    /// </summary>
    public WebPair TestPoint3D()
    {
        WebPair result = new WebPair();
        result.Width = Width;
        if (FirstProperties is not null)
        {
            result.FirstProperties = (FlexCel.Core.TObjectProperties)FirstProperties.Clone();
        }

        if (SecondProperties is not null)
        {
            result.SecondProperties = (FlexCel.Core.TObjectProperties)SecondProperties.Clone();
        }

        result.Flags = TKeptXmlElementList.GetRootScope(Flags);
        return result;
    }

    /// <summary>
    /// New instances start at 1.5; TestPoint3D carries the current value.
    /// </summary>
    internal double Width = 1.5;
    public TKeptXmlElementList Flags;

    internal void TryCommitAsync(TKeptXmlElement encoder)
    {
        TKeptXmlElementList.ForProperty(ref Flags, encoder);
    }

    #region Members used under other names
    // The up bars (upBars) are FirstProperties and the down bars (downBars) SecondProperties, in the order the file
    // has them; Width is the gap between the bars (gapWidth). Each stands for the field named in its body: the chart
    // reader, writer and XlsxChart each name them their own way.
    internal ref FlexCel.Core.TObjectProperties UpBar => ref FirstProperties;
    internal ref FlexCel.Core.TObjectProperties UpBars => ref FirstProperties;
    internal ref FlexCel.Core.TObjectProperties UpBarSeedProperties => ref FirstProperties;
    internal ref FlexCel.Core.TObjectProperties u21750c97e8e64bb8b142bb77e97af68e => ref FirstProperties;
    internal ref FlexCel.Core.TObjectProperties DownBar => ref SecondProperties;
    internal ref FlexCel.Core.TObjectProperties DownBars => ref SecondProperties;
    internal ref FlexCel.Core.TObjectProperties DownBarSeedProperties => ref SecondProperties;
    internal ref FlexCel.Core.TObjectProperties ea6aa065a1fed467ca4f477127dc1d45a => ref SecondProperties;
    internal ref double GapWidth => ref Width;
    internal ref double gdaec36cc3ada4c2b8bbd2907100d9aca => ref Width;
    internal ref TKeptXmlElementList gacb9333677c94a11968f595b8dcd87bc => ref Flags;
    #endregion
}

/// <summary>
/// Group whose chart type is always Radar; its series are kept as TXlsxRadarSeries entries.
/// </summary>
internal class PowFixture : PropertyNode
{
    public PowFixture()
        : base(FlexCel.Core.TChartType.Radar)
    {
    }

    public override TChartGroupBase UseNancy()
    {
        return WriteFlyweight();
    }
    /// <summary>
    /// Copies AxisIds and the base state through GetVariables, then Style, Flag and Series.
    /// </summary>
    public PowFixture WriteFlyweight()
    {
        PowFixture result = new PowFixture();
        GetVariables(result);
        result.Style = Style;
        result.Flag = Flag;
        if (Series is not null)
        {
            result.Series = Series.CastAs();
        }

        return result;
    }
    internal TXlsxRadarStyle Style;
    internal bool Flag;
    internal TXlsxChartSeriesList<TXlsxRadarSeries> Series;
    /// <summary>
    /// Zero when no list exists yet, so the change loops in TChartGroupBase do nothing.
    /// </summary>
    public override int Different()
    {
        if (Series is null)
        {
            return 0;
        }

        return Series.ude42c04d1a3443f3b9ffcec8bfac1347;
    }
    /// <summary>
    /// Creates the list on first use, then appends one new series.
    /// </summary>
    public override void MouseUp()
    {
        if (Series is null)
        {
            Series = new TXlsxChartSeriesList<TXlsxRadarSeries>();
        }

        Series.WithModel(new TXlsxRadarSeries());
    }
    /// <summary>
    /// Only shortens the list, down to count entries; it never adds series.
    /// </summary>
    public override void TestOfTypeD(int count)
    {
        if (Series is not null && Series.ude42c04d1a3443f3b9ffcec8bfac1347 > count)
        {
            Series.SetToken(count);
        }
    }
    public override TXlsxChartSeries GetPayload(int index)
    {
        return Series[index];
    }

    #region Members used under their hash names
    // Each stands for the member named in its body.
    internal ref bool ta081807fc7a04681865941bcaa6e131b => ref Flag;
    internal ref TXlsxRadarStyle rb0e5862f3bc1417fa828ac44bf575c63 => ref Style;
    // XlsxChart's names: values is varyColors (the colours change with each series), RadarStyle the radar style.
    internal ref bool values => ref Flag;
    internal ref TXlsxRadarStyle RadarStyle => ref Style;
    internal ref TXlsxChartSeriesList<TXlsxRadarSeries> abd9d2e8360fe461fa8ffd82e4ac325c1 => ref Series;
    #endregion
}
