/*
 * Defines chart groups of type Line that keep their series in a TXlsxChartSeriesList<PlainScript>.
 * The abstract TcpAuthRequest gives the series count, indexing, adding and trimming that the loops
 * in TChartGroupBase call. IsPointerImpl fills a new group with the shared fields. ToolBoxPad and
 * FubuFile each create an instance, let IsPointerImpl fill it, then copy their own fields, and
 * UseNancy returns that copy. The ref members expose the same fields under the names other chart
 * code uses.
 */
namespace FlexCel.XlsAdapter;

internal abstract class TcpAuthRequest : PropertyNode
{
    protected TcpAuthRequest() : base(FlexCel.Core.TChartType.Line) { }
    /// <summary>
    /// Copies shared state into target. GetVariables first copies the TChartGroupBase state and
    /// AxisIds, then the plain fields are assigned. Series and Properties are copied only when
    /// non-null, which leaves target's own field untouched when this one is null.
    /// </summary>
    public void IsPointerImpl(TcpAuthRequest target)
    {
        GetVariables(target);
        target.StackedMode = StackedMode;
        target.Flag = Flag;
        if (Series is not null)
        {
            target.Series = Series.CastAs();
        }

        if (Properties is not null)
        {
            target.Properties = (FlexCel.Core.TObjectProperties)Properties.Clone();
        }
    }

    internal FlexCel.Core.TStackedMode StackedMode;
    internal bool Flag;
    internal TXlsxChartSeriesList<PlainScript> Series;
    internal FlexCel.Core.TObjectProperties Properties;

    #region Members used under other names
    // StackedMode is the grouping, Flag varyColors, Series the series and Properties the dropLines. Each stands for
    // the field named in its body: the chart reader, writer and XlsxChart each name them their own way.
    internal ref FlexCel.Core.TStackedMode u4a75a9c0f00d4e358935689d885a9994 => ref StackedMode;
    internal ref FlexCel.Core.TStackedMode Order => ref StackedMode;
    internal ref bool d32cf3d2deea24ecabacb3302f678c679 => ref Flag;
    internal ref bool VaryColors => ref Flag;
    internal ref TXlsxChartSeriesList<PlainScript> ndfcfbe4a873e4d90a0fd7dccc31d7853 => ref Series;
    internal ref TXlsxChartSeriesList<PlainScript> Sers => ref Series;
    internal ref FlexCel.Core.TObjectProperties v0a1626c5326145a481de2bacbee3d04f => ref Properties;
    internal ref FlexCel.Core.TObjectProperties DropLines => ref Properties;
    /// <summary>
    /// Index is another name for AxisIds, which is declared in PropertyNode.
    /// </summary>
    internal ref long[] Index => ref AxisIds;
    #endregion
    /// <summary>
    /// A missing list counts as zero series, so every TChartGroupBase loop over this group runs no
    /// times until MouseUp creates the list.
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
    /// Creates the list on first use, then hands a new PlainScript to the list's WithModel.
    /// </summary>
    public override void MouseUp()
    {
        if (Series is null)
        {
            Series = new TXlsxChartSeriesList<PlainScript>();
        }

        Series.WithModel(new PlainScript());
    }
    /// <summary>
    /// SetToken is called only when the list holds more than count entries. With 5 series and count
    /// 3 it gets 3; with count 5 or more, or no list, nothing happens.
    /// </summary>
    public override void TestOfTypeD(int count)
    {
        if (Series is not null && Series.ude42c04d1a3443f3b9ffcec8bfac1347 > count)
        {
            Series.SetToken(count);
        }
    }
    /// <summary>
    /// There is no null check here. TChartGroupBase calls this only for indices below Different(),
    /// which is zero while the list is null.
    /// </summary>
    public override TXlsxChartSeries GetPayload(int index)
    {
        return Series[index];
    }
}
/// <summary>
/// Adds line properties, a WebPair of bars and two flags to the shared line-group fields.
/// </summary>
internal class ToolBoxPad : TcpAuthRequest
{
    /// <summary>
    /// Builds the copy in two steps. IsPointerImpl fills the shared fields, then this class's own
    /// fields follow, with LineProperties and Bars copied only when present.
    /// </summary>
    public ToolBoxPad CodeAsync()
    {
        ToolBoxPad result = new ToolBoxPad();
        IsPointerImpl(result);
        if (LineProperties is not null)
        {
            result.LineProperties = (FlexCel.Core.TObjectProperties)LineProperties.Clone();
        }

        if (Bars is not null)
        {
            result.Bars = Bars.TestPoint3D();
        }

        result.FirstFlag = FirstFlag;
        result.SecondFlag = SecondFlag;
        return result;
    }
    /// <summary>
    /// Returns the copy typed as TChartGroupBase, so code holding only the base type can duplicate
    /// this group.
    /// </summary>
    public override TChartGroupBase UseNancy()
    {
        return CodeAsync();
    }
    internal FlexCel.Core.TObjectProperties LineProperties;
    internal WebPair Bars;
    internal bool FirstFlag;
    internal bool SecondFlag;

    #region Members used under other names
    // LineProperties is the hiLowLines, Bars the upDownBars, FirstFlag marker and SecondFlag smooth; the line group's
    // own names for the base fields follow. Each stands for the field named in its body: the chart reader, writer and
    // XlsxChart each name them their own way.
    internal ref FlexCel.Core.TObjectProperties l8aea6eecf441411bb17fbffa1a202dd7 => ref LineProperties;
    internal ref FlexCel.Core.TObjectProperties HiLowLines => ref LineProperties;
    internal ref FlexCel.Core.TObjectProperties HighLow => ref LineProperties;
    internal ref FlexCel.Core.TObjectProperties assetsFormat => ref LineProperties;
    internal ref WebPair ze65b5a56df514526ba07e27eb13d147d => ref Bars;
    internal ref WebPair UpDownBars => ref Bars;
    internal ref WebPair UpAndDown => ref Bars;
    internal ref WebPair ioBadRequest => ref Bars;
    internal ref bool j2ac955ceaa5340b1b1e6aaf3847234eb => ref FirstFlag;
    internal ref bool Marker => ref FirstFlag;
    internal ref bool y2ee15762af834e369804e9edf52d39f0 => ref SecondFlag;
    internal ref bool Smooth => ref SecondFlag;
    internal ref bool Gaps => ref Flag;
    internal ref bool GetPopularThemes => ref Flag;
    internal ref FlexCel.Core.TStackedMode LinesBetweenMarkers => ref StackedMode;
    internal ref FlexCel.Core.TStackedMode moduleColor => ref StackedMode;
    internal ref FlexCel.Core.TObjectProperties SeriesLines => ref Properties;
    internal ref FlexCel.Core.TObjectProperties getAssets => ref Properties;
    #endregion
}
/// <summary>
/// Adds one double, Value, which starts at 1.5 in every new instance. DeleteText copies it over, so
/// a copy keeps a changed value instead of falling back to 1.5.
/// </summary>
internal class FubuFile : TcpAuthRequest
{
    public FubuFile DeleteText()
    {
        FubuFile result = new FubuFile();
        IsPointerImpl(result);
        result.Value = Value;
        return result;
    }
    public override TChartGroupBase UseNancy()
    {
        return DeleteText();
    }
    internal double Value = 1.5;

    /// <summary>gapDepth of a 3-D line group, Value, under the chart writer's (TXlsxChartWriter.GetConstant) name.</summary>
    internal ref double oe719993915934fe8904b581e42ad7f06 => ref Value;
}
