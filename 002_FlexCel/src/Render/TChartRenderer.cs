/*
 * Turns chart formatting options into the brushes and pens used to draw charts, by looking through
 * chart-level, series-level and marker-level option objects in a fixed order of precedence. Fill
 * requests start at IgnoreGate or OpenIdProvider and pass to FromStrings, which handles
 * black-and-white printing. They then reach UrlEncodeChar, which may swap in an inverted fill,
 * builds the brush through DetermineTopc, and calls SelectSource when an inverted look must be
 * derived. Pens come from UnwrapPackage through FromBytes, which merges default line styles with
 * explicit ones and scales the width by the zoom. Brushes made here are disposable, and each
 * helper either hands one back to its caller or disposes it.
 */
using System;
using FlexCel.Core;


namespace FlexCel.Render
{
    internal partial class TChartRenderer: TBaseChartRenderer   
    {
        #region Privates
        private const double Win32IconFile = 2.5;
        private const double PNumbers = 5;
        private const int DeleteName = 10000;
        private const double IsSending = 2.5;
        private const double AzureRefresh = 1.05;
        /// <summary>
        /// Derived from AzureRefresh, so it evaluates to about 0.05 (1.05 - 1) and follows any
        /// change made to AzureRefresh.
        /// </summary>
        private const double CssUrlRegex = AzureRefresh - 1;
        internal const double ThisBinding = 5;
        private const bool RgbTable = true;
        private bool IsExpandedForm;
        /// <summary>
        /// Read by BuildLambda, whose SameOptions flag decides whether automatic coloring alone is
        /// enough to report line options, so it must be assigned before BuildLambda runs.
        /// </summary>
        private TSeriesFormats StdErrWriter;


        #endregion privates

        #region Constructors
        /// <summary>
        /// Creates a new TChartRenderer from an <see cref="ExcelFile"/> .
        /// </summary>
        public TChartRenderer(FlexCel.Core.IFlxGraphics graphics, ExcelFile xls, FlexCel.Core.TShapeProperties shape, TShadowPass skin, FlexCel.Core.TUIRectangle rect, FlexCel.Core.TUIRectangle clipBound, double zoom100, FlexCel.Core.TClippingStyle clippingStyle, bool clipRectFilled, bool clipRectLoaded, bool isFirstPage)
            : base(graphics, xls, shape, skin, rect, clipBound, zoom100, clippingStyle, clipRectFilled, clipRectLoaded, isFirstPage)
        {
        }

    /// <summary>
    /// The arguments are matched to the base constructor by position, so this list has to keep the
    /// same order as the base parameters: canvas, workbook, shape, shadow pass, coordinates,
    /// bounds, zoom, clipping and then the three flags.
    /// </summary>
    public TChartRenderer(TBaseObjectRenderer style)
        : base(style.Canvas, style.Workbook, style.ShapeProperties, style.ShadowPass, style.Coords, style.Bounds, style.Zoom, style.Clipping, style.RETURN, style.PartialContent, style.BlackAndWhite)
    {
    }

        #endregion constructors

        #region Static Utils

        /// <summary>
        /// Returns the first options object that has PieOptions, searching in this order: the entry
        /// for format index ifmt, then the list's shared entry at index -1, then the chart-wide
        /// options. For example, if seriesOptions[3] has no PieOptions but seriesOptions[-1] does,
        /// the entry at -1 is returned. The result is null when none of them has PieOptions.
        /// seriesOptions itself is indexed without a check, so it must not be null.
        /// </summary>
        private static FlexCel.Core.ChartSeriesOptions EndUpdate(FlexCel.Core.ChartSeriesOptions chartOptions, FlexCel.Core.TSeriesOptionsList seriesOptions, int ifmt)
        {
            FlexCel.Core.ChartSeriesOptions d;
			d = seriesOptions[ifmt];
			if (d != null)
			{
				if (d.PieOptions != null )
				{
					return d;
				};
			}

            // Index -1 holds the options shared by every format index and is only consulted when
            // the specific entry gave nothing.
            d = seriesOptions[-1];
				if (d != null)
				{
					if (d.PieOptions != null )
					{
						return d;
					};
				}

            if (chartOptions != null)
            {
                if (chartOptions.PieOptions != null)
                {
                    return chartOptions;
                }
            }

            return null;
        }


/// <summary>
/// Uses the same three-step lookup as EndUpdate (entry ifmt, then entry -1, then chartOptions), but
/// keys on MiscOptions instead of PieOptions, and returns null when none of the three defines it.
/// </summary>
public static FlexCel.Core.ChartSeriesOptions TestSetTwice(FlexCel.Core.ChartSeriesOptions chartOptions, FlexCel.Core.TSeriesOptionsList seriesOptions, int ifmt)
{
			FlexCel.Core.ChartSeriesOptions d;
			d = seriesOptions[ifmt];
			if (d != null)
			{
				if (d.MiscOptions != null )
				{
					return d;
				};
			}

            d = seriesOptions[-1];
				if (d != null)
				{
					if (d.MiscOptions != null )
					{
						return d;
					};
				}

            if (chartOptions != null)
            {
                if (chartOptions.MiscOptions != null)
                {
                    return chartOptions;
                }
            }
			return null;
}
        /// <summary>
        /// Returns whether negative values get inverted fills. This only applies with automatic
        /// colors: when autoColor is false, the result is false whatever the options say. Series
        /// fill options win over chart fill options as soon as they exist, so a series value of
        /// false hides a chart value of true.
        /// </summary>
        internal static  bool IListClear(FlexCel.Core.ChartSeriesOptions chartOptions, FlexCel.Core.ChartSeriesOptions seriesOptions, bool autoColor)
        {
            if (!autoColor)
            {
                return false;
            }

            if (seriesOptions != null && seriesOptions.FillOptions != null)
            {
                return seriesOptions.FillOptions.InvertNegativeValues;
            }

            if (chartOptions != null && chartOptions.FillOptions != null)
            {
                return chartOptions.FillOptions.InvertNegativeValues;
            }

            return false;
        }

        /// <summary>
        /// True only when the series has explicit fill options with AutomaticColors turned off,
        /// that is, a user-chosen fill. Null options or null fill options give false.
        /// </summary>
        internal static bool RegisterRoutes(FlexCel.Core.ChartSeriesOptions seriesOptions)
        {
            return seriesOptions != null && seriesOptions.FillOptions != null && !seriesOptions.FillOptions.AutomaticColors;
        }

        /// <summary>
        /// Uses the non-short-circuit &amp; on two bools, so both operands are always evaluated;
        /// the result is the same as with &amp;&amp;. StdErrWriter must therefore be non-null even
        /// when autoColor is false.
        /// </summary>
        internal bool BuildLambda(bool autoColor, FlexCel.Core.ChartSeriesOptions seriesOptions)
        {
            if (StdErrWriter.SameOptions & autoColor)
            {
                return true;
            }

            return (seriesOptions != null && seriesOptions.LineOptions != null);
        }

        /// <summary>
        /// True only when the series options exist and carry marker options; null on either level
        /// gives false.
        /// </summary>
        internal static bool ScheduleJobs(FlexCel.Core.ChartSeriesOptions seriesOptions)
        {
            return (seriesOptions != null && seriesOptions.MarkerOptions != null);
        }

        /// <summary>
        /// For black-and-white printing, an explicit solid fill is reduced to gray or handled by
        /// GetBlackAndWhiteBrush, and a missing or empty fill means no brush. Every other case,
        /// including color printing, gradient or pattern fills, and solid colors that are neither
        /// theme nor RGB, falls through to UrlEncodeChar. The returned brush belongs to the caller.
        /// </summary>
        private static  FlexCel.Core.TUIBrush FromStrings(FlexCel.Core.IFlxGraphics graphics, FlexCel.Core.ExcelFile xls, FlexCel.Core.TUIRectangle rectangle, FlexCel.Core.ChartFillOptions fill, TChartStyleElement unencfolderId, FlexCel.Core.ChartStyle optimizer, bool invertSelected)
        {
            if (xls.PrintBlackAndWhite)
            {
                if (fill == null || fill.Fill == null || !fill.Fill.HasFill)
                {
                    return null;
                }

                FlexCel.Core.TFillStyle f = fill.Fill.GetFill(xls);

                if (f == null)
                {
                    return null;
                }

                switch (f.FillStyleType)
                {
                    case FlexCel.Core.TFillStyleType.NoFill:
                        // An explicit NoFill yields no brush at all, without consulting the
                        // default style.
                        return null;

                    case FlexCel.Core.TFillStyleType.Solid:
                        FlexCel.Core.TSolidFill sf = f as FlexCel.Core.TSolidFill;

                        if (sf == null)
                        {
                            return null;
                        }
                        FlexCel.Core.TDrawingColor dc = sf.Color;
                        if (dc.ColorType == FlexCel.Core.TDrawingColorType.Theme)
                        {
                            if (dc.Theme == FlexCel.Core.TThemeColor.None)
                            {
                                return null;
                            }
                                            
                            // Theme colors are not converted to gray here; the theme index is
                            // handed to GetBlackAndWhiteBrush as a plain integer.
                            int theme = (int)dc.Theme;

                            return GetBlackAndWhiteBrush(theme);
                        }
                        else if (dc.ColorType == FlexCel.Core.TDrawingColorType.RGB)
                        {
                            FlexCel.Core.TUIColor o = dc.ToColor(xls);
                            // Converts to luminance with the 0.299/0.587/0.114 weights and scales
                            // by 255. For pure red with channels in the 0..1 range this gives
                            // round(0.299*255) = 76, so the gray is (76,76,76). The checked cast
                            // throws OverflowException rather than wrapping if the value ever
                            // leaves the int range.
                            int gr = checked((int)System.Math.Round((0.299*o.Rd() + 0.587*o.Gd() + 0.114*o.Bd())*255));
                            FlexCel.Core.TUIColor cgr = FlexCel.Core.TUIColor.FromArgb(gr, gr, gr);
                            
                            return FlexCel.Core.TUISolidBrush.Create(cgr);
                        }
                           
                // Leaving the switch sends solid fills whose color is neither theme nor RGB, and
                // all non-solid fill types, on to the normal color path below.
                break;
                }
            }

            return UrlEncodeChar(graphics, xls, rectangle, fill, unencfolderId, optimizer, invertSelected);
        }

        /// <summary>
        /// Builds the brush for a fill, possibly inverted for negative values. With invertSelected,
        /// fill must be null or a ChartSeriesFillOptions, because the explicit cast throws for any
        /// other subtype. An explicit InvertedFill is used as it stands and marks the brush as
        /// already inverted. Otherwise the normal brush is built first and SelectSource derives an
        /// inverted variant from it. Any exception disposes the partly built brush before
        /// rethrowing.
        /// </summary>
        private static  FlexCel.Core.TUIBrush UrlEncodeChar(FlexCel.Core.IFlxGraphics graphics, FlexCel.Core.ExcelFile xls, FlexCel.Core.TUIRectangle rectangle, FlexCel.Core.ChartFillOptions fill, TChartStyleElement fillType, FlexCel.Core.ChartStyle optimizer, bool invertSelected)
        {
            FlexCel.Core.TFillStyle fillStyle;
            bool invert = false;
            FlexCel.Core.TShapeFill shapeFill = fill == null ? null : fill.Fill;
            if (invertSelected)
            {
                FlexCel.Core.ChartSeriesFillOptions  sfill = (FlexCel.Core.ChartSeriesFillOptions)fill;
                if (sfill != null && sfill.InvertedFill != null)
                {
                    shapeFill = sfill.InvertedFill;
                    invert = true;
                }
            }
            // A null fill, or a null shape fill for the PERCENT element, leaves fillStyle null so
            // that DetermineTopc falls back entirely to the default fill of the style element.
            if (fill == null || StoreNonce(fillType, shapeFill))
            {
                fillStyle = null;
            }
            else
            {
                if (shapeFill == null)
                {
                    fillStyle = null;
                }
                else
                {
                    // An explicit NoFill, or a fill without HasFill, returns null at once, so
                    // defaults are not applied in that case.
                    if (shapeFill.FillStyle.FillStyleType == FlexCel.Core.TFillStyleType.NoFill || !shapeFill.HasFill)
                    {
                        return null;
                    }

                    fillStyle = shapeFill.GetFill(xls);
                }
            }

            FlexCel.Core.TUIBrush result = DetermineTopc(graphics, xls, fillStyle, rectangle, fillType, optimizer, 1.0, null);
            try
            {
                if (invertSelected && !invert)
                {
                    // SelectSource sets result to null when it hands back the same object, so the
                    // Dispose below only frees a brush that has been replaced by a new one.
                    FlexCel.Core.TUIBrush res = SelectSource(ref result);

                    if (result != null)
                    {
                        result.Dispose();
                    }
                    return res;
                }
                else
                {
                    return result;
                }
            }
            catch
            {
                if (result != null) result.Dispose();
                throw;
            }
        }

        /// <summary>
        /// Derives the inverted-fill brush from a normal brush. A solid brush becomes white with
        /// the original alpha. A texture brush is passed through unchanged. A hatch brush is
        /// rebuilt as a new brush from its style and colors. Gradient brushes have their blend
        /// inverted in place and are returned as the same object. When the same object is returned,
        /// result is cleared so the caller will not dispose it. Any other brush type gives null,
        /// and the original is still disposed by the caller.
        /// </summary>
        private static FlexCel.Core.TUIBrush SelectSource(ref FlexCel.Core.TUIBrush result)
        {
            if (result == null)
            {
                return null;
            }

            FlexCel.Core.TUISolidBrush sb;
            if (FlexCel.Core.FlxUtils.IsType<FlexCel.Core.TUISolidBrush>(result,out sb))
            {
                return CreateWithTag(sb.Color.A);
            }
            else if (result is FlexCel.Core.TUITextureBrush)
            {
                FlexCel.Core.TUIBrush tb = result;
                result = null;
                return tb;
            }
            else
            {
                FlexCel.Core.TUIHatchBrush hb;
                if (FlexCel.Core.FlxUtils.IsType<FlexCel.Core.TUIHatchBrush>(result,out hb))
                {
                    // A new brush is created here, so result is left set and the caller disposes
                    // the old hatch brush.
                    return FlexCel.Core.TUIHatchBrush.Create(hb.HatchStyle, hb.BackgroundColor, hb.ForegroundColor);
                }
                else
                {
                    FlexCel.Core.TUILinearGradientBrush lg;
                    if (FlexCel.Core.FlxUtils.IsType<FlexCel.Core.TUILinearGradientBrush>(result,out lg))
                    {
                        FlexCel.Core.TUIBrush tmp = result;
                        result = null;
                        lg.InvertBlend();
                        return tmp;
                    }
                    else
                    {
                        FlexCel.Core.TUIPathGradientBrush pg = result as FlexCel.Core.TUIPathGradientBrush;
                        if (pg != null)
                        {
                            FlexCel.Core.TUIBrush tmp = result;
                            result = null;
                            pg.InvertBlend();
                            return tmp;
                        }
                        return null;
                    }
                }
            }
        }

        /// <summary>
        /// True only for the PERCENT element when no shape fill is given; UrlEncodeChar then
        /// resolves the fill from defaults alone.
        /// </summary>
        private static bool StoreNonce(TChartStyleElement fillType, FlexCel.Core.TShapeFill shapeFill)
        {
            return shapeFill == null && fillType == TChartStyleElement.PERCENT;
        }

        /// <summary>
        /// Picks the automatic color. Pie charts that do not change colors on each series always
        /// use color index 0, so every series starts from the same palette entry. All other charts
        /// use the series index; for example, series 2 of a bar chart calls AddDefinition with 2.
        /// </summary>
        private static  FlexCel.Core.TUIBrush EmitGetVar(FlexCel.Core.ExcelFile xls, FlexCel.Core.TChartOptions tchartOptions, int seriesIndex, bool xlsxMode, FlexCel.Core.ChartStyle optimizer, int chartGroup)
        {
            if (tchartOptions.ChangeColorsOnEachSeries || tchartOptions.ChartType != FlexCel.Core.TChartType.Pie)
            {
                return AddDefinition(xls, seriesIndex, xlsxMode, optimizer, chartGroup);
            }
            else
            {
                return AddDefinition(xls, 0, xlsxMode, optimizer, chartGroup);
            }
        }

        /// <summary>
        /// Determine the fill to be used for a line marker.
        /// </summary>
        /// <param name="graphics"><see cref="FlexCel.Core.IFlxGraphics"/> used to draw the shape.</param>
        /// <param name="xls"><see cref="ExcelFile"/> that contains the shape.</param>
        /// <param name="tchartOptions">Chart options, used to decide if automatic colors change on each series.</param>
        /// <param name="baseOptions">Default series options to use for fill options if not set in any other place.</param>
        /// <param name="seriesOptions">Series options to use if not default.</param>
        /// <param name="markerOptions">Options to use for markers fill, if assigned, over <paramref name="seriesOptions"/>.</param>
        /// <param name="index">Index of the series, used for automatic colors.</param>
        /// <param name="optimizer">Options to determine a default value for a <see cref="FlexCel.Core.TUIBrush"/>.</param>
        /// <param name="chartGroup">Chart group.</param>
        /// <returns>Fill to be used from <paramref name="seriesOptions"/> and <paramref name="tchartOptions"/>, or over defaults if null.</returns>
        internal static FlexCel.Core.TUIBrush OpenIdProvider(FlexCel.Core.IFlxGraphics graphics, FlexCel.Core.ExcelFile xls, FlexCel.Core.TUIRectangle rectangle, FlexCel.Core.TChartOptions tchartOptions, FlexCel.Core.ChartSeriesOptions baseOptions, FlexCel.Core.ChartSeriesOptions seriesOptions, FlexCel.Core.ChartSeriesOptions markerOptions, int index, FlexCel.Core.ChartStyle optimizer, int chartGroup)
        {
            // Same fill resolution as IgnoreGate, with forced automatic color turned off.
            return IgnoreGate(graphics, xls, rectangle, tchartOptions, baseOptions, seriesOptions, markerOptions, index, optimizer, chartGroup, false);
        }

        /// <summary>
        /// Determine the fill to be used for a line marker.
        /// </summary>
        /// <param name="graphics"><see cref="FlexCel.Core.IFlxGraphics"/> used to draw the shape.</param>
        /// <param name="xls"><see cref="ExcelFile"/> that contains the shape.</param>
        /// <param name="tchartOptions">Chart options, used to decide if automatic colors change on each series.</param>
        /// <param name="baseOptions">Default series options to use for fill options if not set in any other place.</param>
        /// <param name="seriesOptions">Series options to use if not default.</param>
        /// <param name="markerOptions">Options to use for markers fill, if assigned, over <paramref name="seriesOptions"/>.</param>
        /// <param name="index">Index of the series, used for automatic colors.</param>
        /// <param name="optimizer">Options to determine a default value for a <see cref="FlexCel.Core.TUIBrush"/>.</param>
        /// <param name="chartGroup">Chart group.</param>
        /// <param name="forceAutoColor">If true, automatic colors return a plain white brush, and fills are inverted.</param>
        /// <returns>Fill to be used from <paramref name="seriesOptions"/> and <paramref name="tchartOptions"/>, or over defaults if null.</returns>
        internal static FlexCel.Core.TUIBrush IgnoreGate(FlexCel.Core.IFlxGraphics graphics, FlexCel.Core.ExcelFile xls, FlexCel.Core.TUIRectangle rectangle, FlexCel.Core.TChartOptions tchartOptions, FlexCel.Core.ChartSeriesOptions baseOptions, FlexCel.Core.ChartSeriesOptions seriesOptions, FlexCel.Core.ChartSeriesOptions markerOptions, int index, FlexCel.Core.ChartStyle optimizer, int chartGroup, bool forceAutoColor)
        {
            // Marker fill options override series ones, which override base ones. The first level
            // that has FillOptions decides the result, even when that level asks for automatic
            // colors. Automatic colors give opaque white when forced, and the palette color
            // otherwise. Explicit fills go through FromStrings, with forceAutoColor requesting an
            // inverted fill. When no level has fill options, the result is the forced white or the
            // automatic color.
            if (markerOptions != null && markerOptions.FillOptions != null)
            {
                if (markerOptions.FillOptions.AutomaticColors)
                {
                    if (forceAutoColor)
                    {
                        // CreateWithTag(255) is fully opaque white.
                        return CreateWithTag(255);
                    }
                    return EmitGetVar(xls, tchartOptions, index, markerOptions.XlsxMode, optimizer, chartGroup);
                }
                return FromStrings(graphics, xls, rectangle, markerOptions.FillOptions, TChartStyleElement.LinkTo, optimizer, forceAutoColor);
            }

            if (seriesOptions != null && seriesOptions.FillOptions != null)
            {
                if (seriesOptions.FillOptions.AutomaticColors)
                {
                    if (forceAutoColor)
                    {
                        return CreateWithTag(255);
                    }
                    return EmitGetVar(xls, tchartOptions, index, seriesOptions.XlsxMode, optimizer, chartGroup);
                }
                return FromStrings(graphics, xls, rectangle, seriesOptions.FillOptions, TChartStyleElement.LinkTo, optimizer, forceAutoColor);
            }
            if (baseOptions != null && baseOptions.FillOptions != null)
            {
                if (baseOptions.FillOptions.AutomaticColors)
                {
                    if (forceAutoColor)
                    {
                        return CreateWithTag(255);
                    }
                    return EmitGetVar(xls, tchartOptions, index, baseOptions.XlsxMode, optimizer, chartGroup);
                }
                return FromStrings(graphics, xls, rectangle, baseOptions.FillOptions, TChartStyleElement.LinkTo, optimizer, forceAutoColor);
            }

            if (forceAutoColor)
            {
                return CreateWithTag(255);
            }

            // With no fill options anywhere, the XLSX mode for the automatic color is taken from
            // whichever option objects exist.
            bool xlsxMode = RemoveItemsAt(baseOptions, seriesOptions, markerOptions);
            return EmitGetVar(xls, tchartOptions, index, xlsxMode, optimizer, chartGroup);
        }

        /// <summary>
        /// Creates a new solid white brush with the given alpha; the caller owns and disposes it.
        /// </summary>
        private static FlexCel.Core.TUIBrush CreateWithTag(byte alpha)
        {
            return FlexCel.Core.TUISolidBrush.Create(FlexCel.Core.TUIColor.FromArgb(alpha, 255, 255, 255));
        }

        /// <summary>
        /// The last non-null level wins: marker over series over base. For example, base XlsxMode
        /// true with series XlsxMode false gives false. When all three are null the result is true.
        /// </summary>
        private static bool RemoveItemsAt(FlexCel.Core.ChartSeriesOptions baseOptions, FlexCel.Core.ChartSeriesOptions seriesOptions, FlexCel.Core.ChartSeriesOptions markerOptions)
        {
            bool xlsxMode = true;
            if (baseOptions != null)
            {
                xlsxMode = baseOptions.XlsxMode;
            }

            if (seriesOptions != null)
            {
                xlsxMode = seriesOptions.XlsxMode;

            }

            if (markerOptions != null)
            {
                xlsxMode = markerOptions.XlsxMode;
            }
            return xlsxMode;
        }

        /// <summary>
        /// Scans the shared series options (index -1) of every series, then the series options of
        /// every chart options entry. It returns true as soon as one has XlsxMode set. If some
        /// options exist but none has XlsxMode, it returns false; if no options exist at all, it
        /// returns true. Both arrays and every series in them must be non-null.
        /// </summary>
        private static bool ReadNextNoSeek(FlexCel.Core.TChartOptions[] tchartOptions, FlexCel.Core.ChartSeries[] array)
        {
            bool xlsxMode = false;
            for (int i = 0; i < array.Length; i = checked(i + 1))
            {
                FlexCel.Core.ChartSeriesOptions seriesOptions = array[i].Options[-1];

                if (seriesOptions != null)
                {
                    if (seriesOptions.XlsxMode) return true;
                    xlsxMode = true;
                }
            }

            for (int i = 0; i < tchartOptions.Length; i = checked(i + 1))
            {
                FlexCel.Core.ChartSeriesOptions seriesOptions = tchartOptions[i].SeriesOptions;
                if (seriesOptions != null)
                {
                    if (seriesOptions.XlsxMode) return true;
                    xlsxMode = true;
                }
            }                
            
            if (!xlsxMode)
            {
                return true;
            }

            return false;
        }

        #endregion statics Utils

        #region Overrides

        /// <summary>
        /// Resolves a frame's brush. Frame options that carry fill options, or that are in XLSX
        /// mode, go through UrlEncodeChar without inversion, so in XLSX mode a null FillOptions
        /// falls back to the defaults of optionalSeriesColor. Otherwise the plain uiColor becomes a
        /// solid brush.
        /// </summary>
        internal override FlexCel.Core.TUIBrush TestBit(FlexCel.Core.IFlxGraphics graphics, FlexCel.Core.ExcelFile xls, FlexCel.Core.TUIRectangle rectangle, FlexCel.Core.TChartFrameOptions prod, FlexCel.Core.TUIColor uiColor, TChartStyleElement optionalSeriesColor)
        {
            if (prod != null)
            {
                if (prod.FillOptions != null || prod.XlsxMode)
                {
                    return UrlEncodeChar(graphics, xls, rectangle, prod.FillOptions, optionalSeriesColor, PngOptimizer, false);
                }
            }

            // An empty uiColor, or BlackAndWhite being set, means no brush.
            if (uiColor == FlexCel.Core.TUIColor.Empty || BlackAndWhite)
            {
                return null;
            }
            return FlexCel.Core.TUISolidBrush.Create(uiColor);
        }

        /// <summary>
        /// Default chart style shared by TestBit and UnwrapPackage when they look up default fills
        /// and lines; it is created once per renderer.
        /// </summary>
        private FlexCel.Core.ChartStyle PngOptimizer = new FlexCel.Core.ChartStyle(2);

        /// <summary>
        /// Missing line options mean no pen unless forceUseOfLine is set. In that case FromBytes
        /// builds the pen from default line settings, because forceUseOfLine is also passed as its
        /// invertSelected flag. The renderer's Zoom is used to scale the pen width.
        /// </summary>
        internal override FlexCel.Core.TUIPen UnwrapPackage(FlexCel.Core.ChartLineOptions plan, TChartStyleElement color, bool forceUseOfLine)
        {
            if ((plan == null || plan.Line == null))
            {
                if (!forceUseOfLine)
                {
                    return null;
                }
            }

            return FromBytes(this.Workbook, plan, color, PngOptimizer, forceUseOfLine, this.Zoom);
        }

    

        /// <summary>
        /// Merges the default fill of the style element with the explicit fill through
        /// TShapeFill.TestPopLast, and then builds the brush from the merged style. The varyColors
        /// output is not used here. A null merged style means no brush.
        /// </summary>
        private static FlexCel.Core.TUIBrush DetermineTopc(FlexCel.Core.IFlxGraphics graphics, FlexCel.Core.ExcelFile xls, FlexCel.Core.TFillStyle shapefillStyle, FlexCel.Core.TUIRectangle rectangle, TChartStyleElement shapeFillType, FlexCel.Core.ChartStyle optimizer, double transparency100, FlexCel.Core.TShapeProperties shape)
        {
            bool varyColors;
            FlexCel.Core.TFillStyle defaultFillStyle = FlexCel.Core.TShapeFill.TestPopLast(xls, TChartStyleDefaults.DefaultFill(shapeFillType, optimizer), shapefillStyle, out varyColors);

            if (defaultFillStyle == null)
            {
                return null;
            }
            else
            {
                return TBaseObjectRenderer.LineNumberTest(rectangle, graphics, xls, defaultFillStyle, transparency100, shape);
            }

        }

        #endregion overrides

        #region Helpers

        /// <summary>
        /// Builds a pen. An explicit line with HasLine false means no line. With no explicit style
        /// and no forcing there is no pen either. Otherwise the default line for the element is
        /// merged with the explicit style. The merged format must have a fill that is not NoFill,
        /// and it must have a width. Black-and-white printing draws in black.
        /// </summary>
        private static  FlexCel.Core.TUIPen FromBytes(FlexCel.Core.ExcelFile xls, FlexCel.Core.ChartLineOptions lineOptions, TChartStyleElement unencfolderId, FlexCel.Core.ChartStyle optimizer, bool invertSelected, double transparency100)
        {
            FlexCel.Core.TLineStyle styles = null;
            if (lineOptions != null && lineOptions.Line != null)
            {
                if (!lineOptions.Line.HasLine)
                {
                    return null;
                }
                styles = lineOptions.Line.LineStyle;
            }

            if (styles == null && !invertSelected)
            {
                return null;
            }

            bool addMultisample;
            FlexCel.Core.TLineStyle format = FlexCel.Core.TShapeLine.WrapException(xls, TChartStyleDefaults.DefaultLine(unencfolderId, optimizer), styles, invertSelected, out addMultisample);

            if (format == null || format.Fill == null || format.Fill as FlexCel.Core.TNoFill != null)
            {
                return null;
            }

            if (!format.Width.HasValue)
            {
                return null;
            }

            // Widths are in EMUs, at 12700 per point, and are multiplied by the zoom. For example,
            // 9525 EMUs at zoom 1 gives 0.75, and at zoom 2 gives 1.5.
            FlexCel.Core.TUIPen pen = FlexCel.Core.TUIPen.Create(xls.PrintBlackAndWhite ? FlexCel.Core.Colors.Black : TestUnsetArray(format.Fill, xls, unencfolderId, addMultisample), format.Width.Value / 12700d *transparency100);

            if (pen == null)
            {
                return null;
            }

            if (format.Dashing.HasValue) pen.DashStyle = TBaseObjectRenderer.ToScalarArray(format.Dashing.Value);
            // When Route2 holds for the element, cap and join are read only from the explicit
            // style, and the cap falls back to round if none is given. Otherwise they come from
            // the merged format, and the cap falls back to flat. In both cases the join defaults
            // to round.
            FlexCel.Core.TLineStyle dash = Route2(unencfolderId) ? styles : format;
            if (dash != null && dash.LineCap.HasValue) pen.LineCap = dash.LineCap.Value;
            else if (Route2(unencfolderId)) pen.LineCap = FlexCel.Core.TLineCap.Round;
            else pen.LineCap = FlexCel.Core.TLineCap.Flat;
            if (dash != null && dash.Join.HasValue) pen.LineJoin = dash.Join.Value;
            else pen.LineJoin = FlexCel.Core.TLineJoin.Round;

            if (format.MiterLim.HasValue) pen.MiterLimit = format.MiterLim.Value;
            // The zoom is stored on the pen along with the width that was already scaled by it.
            pen.Zoom100 = transparency100;
            if (format.HeadArrow.HasValue) pen.HeadArrow = format.HeadArrow.Value;
            if (format.TailArrow.HasValue) pen.TailArrow = format.TailArrow.Value;
            return pen;
        }

        #endregion helpers

    }


}
