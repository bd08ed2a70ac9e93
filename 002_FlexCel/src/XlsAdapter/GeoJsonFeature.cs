namespace FlexCel.XlsAdapter;

internal abstract class TcpAuthRequest : PropertyNode
{
    /// <summary>
    /// Every group of this kind has the chart type Line, fixed here.
    /// </summary>
    protected TcpAuthRequest() : base(FlexCel.Core.TChartType.Line) { }
    /// <summary>
    /// Properties is copied only when set; Series is copied through CastAs.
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
    internal MvxColor<PlainScript> Series;
    internal FlexCel.Core.TObjectProperties Properties;
    /// <summary>
    /// A null Series counts as zero series, so callers can loop without a null check.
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
    /// Creates the list on first use, then appends one new empty series.
    /// </summary>
    public override void MouseUp()
    {
        if (Series is null)
        {
            Series = new MvxColor<PlainScript>();
        }

        Series.WithModel(new PlainScript());
    }
    /// <summary>
    /// Cuts the list down to count entries; a list with count entries or fewer, or a null list, is
    /// left alone.
    /// </summary>
    public override void TestOfTypeD(int count)
    {
        if (Series is not null && Series.ude42c04d1a3443f3b9ffcec8bfac1347 > count)
        {
            Series.SetToken(count);
        }
    }
    /// <summary>
    /// Expects a valid index; with a null Series this fails, so callers first check Different().
    /// </summary>
    public override GeoJsonPolygon GetPayload(int index)
    {
        return Series[index];
    }
}
internal class ToolBoxPad : TcpAuthRequest
{
    /// <summary>
    /// Copies the shared line state first, then the fields of this type; null LineProperties and
    /// Bars stay null.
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
    public override TypeToken UseNancy()
    {
        return CodeAsync();
    }
    internal FlexCel.Core.TObjectProperties LineProperties;
    internal WebPair Bars;
    internal bool FirstFlag;
    internal bool SecondFlag;
}
internal class FubuFile : TcpAuthRequest
{
    public FubuFile DeleteText()
    {
        FubuFile result = new FubuFile();
        IsPointerImpl(result);
        result.Value = Value;
        return result;
    }
    public override TypeToken UseNancy()
    {
        return DeleteText();
    }
    /// <summary>
    /// New groups start at 1.5; copies carry the current value.
    /// </summary>
    internal double Value = 1.5;
}
