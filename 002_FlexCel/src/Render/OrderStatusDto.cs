/*
 * Resolves the brushes and pens used to draw chart series, frames, axes and grid lines from
 * layered option objects. Fill lookups cascade from per-point to per-series to default options,
 * ending in automatic palette brushes. Explicit fills pass through a grey conversion for
 * black-and-white printing, then an optional inverted-fill step. PolySort then turns the fill
 * style into a brush. Pens go through HttpUrl3 into IsNtlm, which merges the explicit line with
 * the chart style, scales its width by the inherited Notebooks factor and may shift its colour's
 * luminance for axis and grid line types. The inherited Homepage flag forces black pens and
 * suppresses default frame fills.
 */
using System;
using FlexCel.Core;
namespace FlexCel.Render
{
    internal partial class OrderStatusDto : MvxApplication
    {
        public OrderStatusDto(IFlxGraphics g, ExcelFile xls, TShapeProperties sp, ToDoLU highlightStrings, TUIRectangle layerBounds, TUIRectangle clipRect, double dpiZoom, TClippingStyle absoluteClip, bool greyscaleMode, bool creatingPDF, bool aggregatePath)
            :
            base(g, xls, sp, highlightStrings, layerBounds, clipRect, dpiZoom, absoluteClip, greyscaleMode, creatingPDF, aggregatePath)
        {
        }
        /// <summary>
        /// Forwards every setting held by dataSource to the base constructor, so dataSource must
        /// not be null.
        /// </summary>
        public OrderStatusDto(BlackBranch dataSource)
            :
            base(dataSource.VoiceName, dataSource.TestModel, dataSource.SizeOf, dataSource.NotifyChange, dataSource.LockErr, dataSource.Isconst, dataSource.Notebooks, dataSource.FINALLY, dataSource.EmptyTypeArray, dataSource.Calls, dataSource.Homepage)
        {
        }
        #region Variables
        /// <summary>
        /// When false, the three axis pen methods return a thin black pen whenever the requested
        /// axis or grid line has no options of its own.
        /// </summary>
        private bool ToExpression;
        /// <summary>
        /// Chart style handed to every style-based fill and line lookup made by this instance.
        /// </summary>
        private readonly ChartStyle FileBlobType = new ChartStyle(2);
        /// <summary>
        /// SendLocation reads GroupIncrease without a null check, so this must be assigned before
        /// that method is called.
        /// </summary>
        private InnerSource UMINUS;
        #endregion

        #region Chart
        private const double MaxLength = 2.5;
        private const double Prompt = 5.000000;
        private const int InlineMethod = 10000;
        private const double NormalizedPath = 2.5;
        private const double PermToken = 1.050000;
        private const double PreReplica = 0.050000000000000044;
        internal const double CorrelationId = 5.000000;
        private const bool AccountWrite = true;
        private static ChartSeriesOptions SetEndLocation(ChartSeriesOptions defaultOptions, TSeriesOptionsList serieOptions, int i)
        {
            //Search for pie options in order: serie[i] then serie[-1] and then the default.
            ChartSeriesOptions co = serieOptions[i];
            // Index -1 is the fallback entry consulted when entry i has no pie options; the whole
            // options object is returned, not just its PieOptions.
            if (co != null && co.PieOptions != null) return co;
            co = serieOptions[-1];
            if (co != null && co.PieOptions != null) return co;
            return defaultOptions == null || defaultOptions.PieOptions == null ? null : defaultOptions;
        }
        /// <summary>
        /// Same cascade as SetEndLocation but keyed on MiscOptions: entry i, then entry -1, then
        /// the default, else null.
        /// </summary>
        public static ChartSeriesOptions FillProperty(ChartSeriesOptions defaultOptions, TSeriesOptionsList serieOptions, int i)
        {
            ChartSeriesOptions co = serieOptions[i];
            if (co != null && co.MiscOptions != null) return co;
            co = serieOptions[-1];
            if (co != null && co.MiscOptions != null) return co;
            return defaultOptions == null || defaultOptions.MiscOptions == null ? null : defaultOptions;
        }

        internal static bool CreateAndMap(ChartSeriesOptions defaultOptions, ChartSeriesOptions seriesOptions, bool invertIfNegative)
        {
            if (!invertIfNegative)
                return false; //this option applies only if there are negative values.
            // Series fill options win even when their InvertNegativeValues is false; the default
            // is consulted only when the series has no fill options at all.
            if (seriesOptions != null && seriesOptions.FillOptions != null) return seriesOptions.FillOptions.InvertNegativeValues;
            return defaultOptions != null && defaultOptions.FillOptions != null && defaultOptions.FillOptions.InvertNegativeValues;
        }

        internal static bool ConvertEnum(ChartSeriesOptions seriesOptions)
        {
            // True only for a series with explicit fill options whose colours are not automatic.
            return seriesOptions != null && seriesOptions.FillOptions != null && !seriesOptions.FillOptions.AutomaticColors;
        }

        internal bool SendLocation(bool option, ChartSeriesOptions options)
        {
            // A set GroupIncrease together with option forces true even without line options.
            if (UMINUS.GroupIncrease && option)
                return true;
            return options != null && options.LineOptions != null;
        }

        internal static bool AsClose(ChartSeriesOptions options)
        {
            return (options != null && options.MarkerOptions != null);
        }

        private static TUIBrush TestLinqCount(IFlxGraphics g, ExcelFile xls, TUIRectangle activePadding, ChartFillOptions fo, LeafCmplx32 serieIsDefinition, ChartStyle cs, bool altColorMode)
        {
            // In black-and-white printing, an explicit solid fill is reduced to grey; missing,
            // absent or no-fill styles give no brush at all.
            if (xls.PrintBlackAndWhite)
            {
                if (fo == null || fo.Fill == null || !fo.Fill.HasFill) return null;
                TFillStyle fs = fo.Fill.GetFill(xls);
                if (fs == null) return null;
                switch (fs.FillStyleType)
                {
                    case TFillStyleType.NoFill:
                        return null;
                    case TFillStyleType.Solid:
                        TSolidFill solid = fs as TSolidFill;
                        if (solid == null) return null;
                        TDrawingColor clr = solid.Color;
                        if (clr.ColorType == TDrawingColorType.Theme)
                        {
                            if (clr.Theme == TThemeColor.None) return null;
                            // Theme colours are mapped through ToParseable using the theme enum's
                            // integer value.
                            return ToParseable((int)clr.Theme);
                        }
                        else if (clr.ColorType == TDrawingColorType.RGB)
                        {
                            TUIColor c = clr.ToColor(xls);
                            // Weighted luma of the fractional channels scaled to 0–255, e.g. pure
                            // red (1,0,0) gives 0.299*255 = 76.245, rounded to 76; checked throws
                            // instead of wrapping on overflow.
                            int sc = checked((int)Math.Round((0.299 * c.Rd() + 0.587 * c.Gd() + 0.114 * c.Bd()) * 255));
                            return TUISolidBrush.Create(TUIColor.FromArgb(sc, sc, sc));
                        }
                        // Other colour types, and non-solid fills, fall through to the normal
                        // colour path below.
                        break;
                }
            }
            return SetTextLines(g, xls, activePadding, fo, serieIsDefinition, cs, altColorMode);
        }

        private static TUIBrush SetTextLines(IFlxGraphics g, ExcelFile xls, TUIRectangle r, ChartFillOptions fo, LeafCmplx32 serieIsDefinition, ChartStyle cs, bool altColorMode)
        {
            TFillStyle fs;
            bool invertFill = false;
            TShapeFill sf = fo == null ? null : fo.Fill;
            if (altColorMode)
            {
                // The cast throws if fo is a ChartFillOptions that is not series fill options, so
                // altColorMode must only be set for series fills.
                ChartSeriesFillOptions so = (ChartSeriesFillOptions)fo;
                if (so != null && so.InvertedFill != null)
                {
                    sf = so.InvertedFill;
                    invertFill = true;
                }
            }

            // A missing fill on the IpAddress line type leaves fs null, and it is still handed to
            // PolySort with the chart style.
            if (fo == null || SkipNSessions(serieIsDefinition, sf)) fs = null;
            else if (sf == null) fs = null;
            else
            {
                // An explicit no-fill returns before any brush is created, so there is nothing to
                // dispose.
                if (sf.FillStyle.FillStyleType == TFillStyleType.NoFill || sf.HasFill == false) return null;
                fs = sf.GetFill(xls);
            }

            TUIBrush tb = PolySort(g, xls, fs, r, serieIsDefinition, cs, 1, null);
            try
            {
                // In alternate mode without an explicit inverted fill, the inverted brush is
                // derived from the normal one. GoToDefinition nulls tb when it reuses the same
                // object, so the Dispose here only frees a brush that was replaced.
                if (altColorMode && invertFill == false)
                {
                    TUIBrush newTb = GoToDefinition(ref tb);
                    if (tb != null)
                        tb.Dispose();
                    return newTb;
                }
                return tb;
            }
            catch
            {
                // Frees the brush if anything fails after it was created, then rethrows the
                // original exception.
                if (tb != null) tb.Dispose();
                throw;
            }
        }
        /// <summary>
        /// Solid and hatch brushes are replaced by new objects and the caller keeps ownership of
        /// the old one. Texture and gradient brushes are returned as the same object, and the ref
        /// is set to null so the caller won't dispose it. Gradients have their blend reversed in
        /// place. Any other type gives null.
        /// </summary>
        private static TUIBrush GoToDefinition(ref TUIBrush brush)
        {
            if (brush == null) return null;

            TUISolidBrush solid;
            // A solid brush becomes white carrying only the original alpha.
            if (FlxUtils.IsType<TUISolidBrush>(brush, out solid)) return GetArea(solid.Color.A);

            TUITextureBrush texture = brush as TUITextureBrush;
            if (texture != null)
            {
                TUIBrush ret = brush;
                brush = null;
                return ret;
            }

            TUIHatchBrush hatch;
            if (FlxUtils.IsType<TUIHatchBrush>(brush, out hatch))
                return TUIHatchBrush.Create(hatch.HatchStyle, hatch.BackgroundColor, hatch.ForegroundColor);

            TUILinearGradientBrush grad;
            if (FlxUtils.IsType<TUILinearGradientBrush>(brush, out grad))
            {
                TUIBrush ret = brush;
                brush = null;
                grad.InvertBlend();
                return ret;
            }

            TUIPathGradientBrush grad2 = brush as TUIPathGradientBrush;
            if (grad2 != null)
            {
                TUIBrush ret = brush;
                brush = null;
                grad2.InvertBlend();
                return ret;
            }

            return null;
        }

        private static bool SkipNSessions(LeafCmplx32 serieIsDefinition, TShapeFill sf)
        {
            return sf == null && serieIsDefinition == LeafCmplx32.IpAddress;
        }

        private static TUIBrush ProduceEvents(ExcelFile xls, TChartOptions co, int index, bool dataZoom, ChartStyle cs, int serie)
        {
            // Non-pie charts, and pies set to change colours per series, take the palette slot
            // from index; other pies all share slot 0.
            if (co.ChangeColorsOnEachSeries || co.ChartType != TChartType.Pie) return AddDistinct(xls, index, dataZoom, cs, serie);
            return AddDistinct(xls, 0, dataZoom, cs, serie); //to group does not matter which series we specify
        }

        internal static TUIBrush NewEnum(IFlxGraphics g, ExcelFile xls, TUIRectangle activePadding, TChartOptions co, ChartSeriesOptions o, ChartSeriesOptions mco, ChartSeriesOptions uso, int index, ChartStyle cs, int serie)
        {
            // Entry point for normal fills: GetTypes with depItem false.
            return GetTypes(g, xls, activePadding, co, o, mco, uso, index, cs, serie, false);
        }

        /// <summary>
        /// The first non-null of uso, mco, o that has FillOptions decides the brush. With automatic
        /// colours, depItem gives opaque white; otherwise a palette brush is built using that
        /// option's XlsxMode. Explicit fills go through TestLinqCount with depItem as the
        /// alternate-colour flag. With none of them, the automatic path runs with an XlsxMode
        /// chosen by OnClick.
        /// </summary>
        internal static TUIBrush GetTypes(IFlxGraphics g, ExcelFile xls, TUIRectangle activePadding, TChartOptions co, ChartSeriesOptions o, ChartSeriesOptions mco, ChartSeriesOptions uso, int index, ChartStyle cs, int serie, bool depItem)
        {
            if (uso != null && uso.FillOptions != null)
            {
                if (uso.FillOptions.AutomaticColors)
                {
                    if (depItem) return GetArea(255);
                    return ProduceEvents(xls, co, index, uso.XlsxMode, cs, serie);
                }
                return TestLinqCount(g, xls, activePadding, uso.FillOptions, LeafCmplx32.ToDoTask, cs, depItem);
            }

            if (mco != null && mco.FillOptions != null)
            {
                if (mco.FillOptions.AutomaticColors)
                {
                    if (depItem) return GetArea(255);
                    return ProduceEvents(xls, co, index, mco.XlsxMode, cs, serie);
                }
                return TestLinqCount(g, xls, activePadding, mco.FillOptions, LeafCmplx32.ToDoTask, cs, depItem);
            }

            if (o != null && o.FillOptions != null)
            {
                if (o.FillOptions.AutomaticColors)
                {
                    if (depItem) return GetArea(255);
                    return ProduceEvents(xls, co, index, o.XlsxMode, cs, serie);
                }
                return TestLinqCount(g, xls, activePadding, o.FillOptions, LeafCmplx32.ToDoTask, cs, depItem);
            }

            //In theory, we could return a solid fill with AutomaticColors, but if the fill property XlsxMode is true
            //we should say to xlsx to handle this, and not return a solid color.
            //otherwise this returns the color of the subtype.

            if (depItem) return GetArea(255);
            bool dataSubType = OnClick(o, mco, uso);
            return ProduceEvents(xls, co, index, dataSubType, cs, serie);
        }

        /// <summary>
        /// White with the given alpha, e.g. GetArea(255) is opaque white.
        /// </summary>
        private static TUIBrush GetArea(byte transp)
        {
            return TUISolidBrush.Create(TUIColor.FromArgb(transp, 255, 255, 255));
        }

        /// <summary>
        /// Later assignments override earlier ones, so the priority is uso, then mco, then o; with
        /// all three null the result stays true.
        /// </summary>
        private static bool OnClick(ChartSeriesOptions o, ChartSeriesOptions mco, ChartSeriesOptions uso)
        {
            //Default settings are the same as major.
            bool dataSubType = true;
            if (o != null) dataSubType = o.XlsxMode;
            if (mco != null) dataSubType = mco.XlsxMode;
            if (uso != null) dataSubType = uso.XlsxMode;
            return dataSubType;
        }

        /// <summary>
        /// Returns true as soon as any series-wide entry (index -1) or chart SeriesOptions has
        /// XlsxMode true. It also returns true when no options exist at all. It returns false only
        /// when at least one option exists and every one has XlsxMode false.
        /// </summary>
        private static bool TestPing(TChartOptions[] chartOptions, ChartSeries[] cs)
        {
            bool seriesHaveOptions = false;
            for (int i = 0; i < cs.Length; i++)
            {
                ChartSeriesOptions o = cs[i].Options[-1];
                if (o != null)
                {
                    if (o.XlsxMode) return true;
                    seriesHaveOptions = true; 
                }
            }

            for (int i = 0; i < chartOptions.Length; i++)
            {
                ChartSeriesOptions o = chartOptions[i].SeriesOptions;
                if (o != null)
                {
                    if (o.XlsxMode) return true;
                    seriesHaveOptions = true;
                }
            }

            //at this point all options specify XlsxMode false, but, at least one option
            //is specified. Return true if some option is not specified.
            return !seriesHaveOptions;
        }

        internal override TUIBrush CheckContext(IFlxGraphics g, ExcelFile Xls, TUIRectangle activePadding, TChartFrameOptions frameOptions, TUIColor defaultColor, LeafCmplx32 lineType)
        {

            // A frame with fill options, or in XlsxMode with none, is filled through the normal
            // path with alternate colours off.
            if (frameOptions != null && (frameOptions.FillOptions != null || frameOptions.XlsxMode))
                return SetTextLines(g, Xls, activePadding, frameOptions.FillOptions, lineType, FileBlobType, false);
            // Without frame options, an empty default colour or a set Homepage flag means no
            // background brush.
            if (defaultColor == TUIColor.Empty || Homepage) return null;
            return TUISolidBrush.Create(defaultColor);
        }

        internal override TUIPen HttpUrl3(ChartLineOptions options, LeafCmplx32 serieIsDefinition, bool majorGrid)
        {
            // Major grid lines continue without explicit options so the chart style can supply a
            // default line.
            if ((options == null || options.Line == null) && !majorGrid)
                return null;

            return IsNtlm(TestModel, options, serieIsDefinition, FileBlobType, majorGrid, Notebooks);
        }

        private static TUIBrush PolySort(IFlxGraphics g, ExcelFile xls, TFillStyle fs, TUIRectangle activePadding, LeafCmplx32 serieIsDefinition, ChartStyle cs, double opacity, TShapeProperties sp)
        {
            bool empty;
            // Resolves fs against the chart style for this line type; the empty flag is not used
            // here, and a null result means nothing is drawn.
            TFillStyle fs_i = TShapeFill.ApplyCookies(xls, SimpleQuery.IsInMemory(serieIsDefinition, cs), fs, out empty);

            if (fs_i == null)
                return null;

            return BlackBranch.FindTreeNode(activePadding, g, xls, fs_i, opacity, sp);
        }

        /// <summary>
        /// Explicit HasLine false yields no pen even for major grids. Width is in EMU, 12700 per
        /// point, so 9525 EMU at sizeFactor 1 gives 0.75. Cap, join, miter and arrow settings are
        /// copied only when present.
        /// </summary>
        private static TUIPen IsNtlm(ExcelFile xls, ChartLineOptions options, LeafCmplx32 serieIsManaged, ChartStyle cs, bool majorGrid, double sizeFactor)
        {
            TLineStyle line = null;
            if (options != null && options.Line != null)
            {
                if (!options.Line.HasLine)
                    return null;
                line = options.Line.LineStyle;
            }

            if (line == null && !majorGrid) return null;

            bool empty;
            TLineStyle lnst = TShapeLine.BuildSpec(xls, SimpleQuery.ArglistAccess(serieIsManaged, cs), line, majorGrid, out empty);

            //if we are here on majorgrid and no line, line is null
            if (lnst == null || lnst.Fill == null || lnst.Fill is TNoFill) return null;

            if (!lnst.Width.HasValue)
                return null;

            // Black-and-white printing forces black regardless of the resolved fill colour.
            TUIPen p = TUIPen.Create(xls.PrintBlackAndWhite ? Colors.Black : TestRawValues(lnst.Fill, xls, serieIsManaged, empty), lnst.Width.Value / 12700.0 * sizeFactor);
            if (p == null)
                return null;
            if (lnst.Dashing.HasValue)
                p.DashStyle = BlackBranch.AddQueryInput(lnst.Dashing.Value);

            // For the four ClearWith types, caps and joins come only from the explicit line,
            // defaulting to round caps. Other types use the style-merged line, defaulting to flat
            // caps.
            TLineStyle lineEnds = ClearWith(serieIsManaged) ? line : lnst;
            if (lineEnds == null || !lineEnds.LineCap.HasValue)
            {
                if (ClearWith(serieIsManaged))
                    p.LineCap = TLineCap.Round;
                else
                    p.LineCap = TLineCap.Flat;
            }
            else
                p.LineCap = lineEnds.LineCap.Value;

            // Joins default to round for every line type when none is given.
            if (lineEnds == null || !lineEnds.Join.HasValue)
                p.LineJoin = TLineJoin.Round;
            else
                p.LineJoin = lineEnds.Join.Value;

            if (lnst.MiterLim.HasValue) p.MiterLimit = lnst.MiterLim.Value;

            p.Zoom100 = sizeFactor;

            if (lnst.HeadArrow.HasValue) p.HeadArrow = lnst.HeadArrow.Value;
            if (lnst.TailArrow.HasValue) p.TailArrow = lnst.TailArrow.Value;

            return p;
        }

        /// <summary>
        /// Line types whose missing cap and join settings should not be taken from the style-merged
        /// line.
        /// </summary>
        private static bool ClearWith(LeafCmplx32 type)
        {
            switch (type)
            {
                case LeafCmplx32.UsernameRegex:
                case LeafCmplx32.LogEnabled:
                case LeafCmplx32.FJobDetail:
                case LeafCmplx32.ToDoTask:
                    return true;
                default:
                    return false;
            }
        }

        /// <summary>
        /// Takes the colour of a solid fill, the foreground of a pattern, or the first gradient
        /// stop. The last argument is the empty flag that IsNtlm gets from BuildSpec, so luminance
        /// is adjusted only for those line types when that flag is set.
        /// </summary>
        private static TUIColor TestRawValues(TFillStyle fs, IFlexCelPalette xls, LeafCmplx32 serieIsRawValues, bool serieIsDefinition)
        {
            TUIColor c = TUIColor.Empty;
            TSolidFill sfs = fs as TSolidFill;
            if (sfs != null)
                c = sfs.Color.ToColor(xls);
            else
            {
                TPatternFill pfs = fs as TPatternFill;
                if (pfs != null)
                    c = pfs.FgColor.ToColor(xls);
                else
                {
                    TGradientFill gfs = fs as TGradientFill;
                    if (gfs != null && gfs.GradientStops != null && gfs.GradientStops.Length != 0)
                        c = gfs.GradientStops[0].Color.ToColor(xls);
                }
            }

            if (c != TUIColor.Empty)
                switch (serieIsRawValues)
                {
                    case LeafCmplx32.IpAddress:
                    case LeafCmplx32.MODIFIER:
                    case LeafCmplx32.Inited:
                        if (serieIsDefinition) c = AreEqual(c);
                        break;

                    case LeafCmplx32.TimeMinutes:
                        if (serieIsDefinition) c = TestUpdateBy(c);
                        break;
                }

            return c;

        }

        /// <summary>
        /// Example: luminance 0.5 maps to 0.3929*0.25 + 0.0831*0.5 + 0.5325 ≈ 0.672.
        /// </summary>
        private static TUIColor AreEqual(TUIColor color)
        {
            return AddDeleteRoute(color, 0.3929, 0.0831, 0.5325);
        }

        /// <summary>
        /// Example: luminance 0.5 maps to 0.2657*0.25 + 0.0052*0.5 + 0.74 ≈ 0.809.
        /// </summary>
        private static TUIColor TestUpdateBy(TUIColor color)
        {
            return AddDeleteRoute(color, 0.2657, 0.0052, 0.74);
        }

        /// <summary>
        /// Converts to HSL, replaces luminance with the quadratic of itself clamped to 0..1, and
        /// keeps hue and saturation.
        /// </summary>
        private static TUIColor AddDeleteRoute(TUIColor color, double quadratic, double linear, double constant)
        {
            THSLColor c = (THSLColor)color;
            double l = c.Lum;
            double lo = quadratic * l * l + linear * l + constant;

            if (lo < 0)
                lo = 0;
            if (lo > 1)
                lo = 1;
            return (TUIColor)new THSLColor(c.Hue, c.Sat, lo);
        }

        private TUIPen SendEof(TChartOptions chartOptions, int index, bool dataSubType, ChartSeriesOptions o, int serie, bool? xlsxMode)
        {
            // For this subtype the line is plain black, one unit wide scaled by Notebooks.
            if (dataSubType) return TUIPen.Create(Colors.Black, 1 * Notebooks);

            // An unknown XlsxMode counts as true, which takes the width from the style's default
            // line; otherwise the width stays 1.
            bool useXlsx = xlsxMode.HasValue ? xlsxMode.Value : true;
            double wPixels = 1;
            if (useXlsx)
            {

                bool empty;
                if (o != null && o.LineOptions != null && o.LineOptions.Line != null)
                    wPixels = TShapeLine.BuildSpec(TestModel, SimpleQuery.ArglistAccess(LeafCmplx32.ToDoTask, FileBlobType), o.LineOptions.Line.LineStyle, true, out empty).Width.Value / 12700.0;
                else
                    wPixels = TShapeLine.BuildSpec(TestModel, SimpleQuery.ArglistAccess(LeafCmplx32.ToDoTask, FileBlobType), null, true, out empty).Width.Value / 12700.0;
            }
            // Pies that don't vary colours per series all use palette slot 0, matching
            // ProduceEvents.
            if (chartOptions.ChangeColorsOnEachSeries || chartOptions.ChartType != TChartType.Pie)
                return TestMapUInt16(TestModel, index, useXlsx, wPixels * Notebooks, FileBlobType, serie);

            return TestMapUInt16(TestModel, 0, useXlsx, wPixels * Notebooks, FileBlobType, serie);
        }

        /// <summary>
        /// Checks point, then series, then default options. xlsxMode is taken from the first level
        /// present, even one without line options. Automatic line colours go to SendEof and
        /// explicit lines to HttpUrl3. If no level decides, a pen is built from the palette.
        /// </summary>
        internal override TUIPen OnFocusItem(TChartOptions chartOptions, ChartSeriesOptions defaultOptions, ChartSeriesOptions seriesOptions, ChartSeriesOptions pointOptions, int index, bool dataSubType, int serie)
        {
            if (Homepage) return TUIPen.Create(Colors.Black, 1d);

            bool? xlsxMode = null;

            // The subtype uses the same line type as explicit fills; others use KeyValueRegex.
            LeafCmplx32 lineType = dataSubType ? LeafCmplx32.ToDoTask : LeafCmplx32.KeyValueRegex;

            if (pointOptions != null)
            {
                if (!xlsxMode.HasValue) xlsxMode = pointOptions.XlsxMode;
                if (pointOptions.LineOptions != null)
                {
                    if (AddWhere(pointOptions, dataSubType))
                    {
                        int newColorIndex = ShowBubble(pointOptions, index);
                        return SendEof(chartOptions, newColorIndex, dataSubType, pointOptions, serie, xlsxMode);
                    }
                    else
                        return HttpUrl3(pointOptions.LineOptions, lineType, dataSubType == false);
                }
            }
            if (seriesOptions != null)
            {
                if (!xlsxMode.HasValue) xlsxMode = seriesOptions.XlsxMode;
                if (seriesOptions.LineOptions == null)
                {
                    // A series in XlsxMode with no line options draws no line for this subtype.
                    if (seriesOptions.XlsxMode && dataSubType) return null;
                }
                else
                {
                    if (AddWhere(seriesOptions, dataSubType))
                    {
                        int newColorIndex = ShowBubble(seriesOptions, index);
                        return SendEof(chartOptions, newColorIndex, dataSubType, seriesOptions, serie, xlsxMode);
                    }
                    else
                        return HttpUrl3(seriesOptions.LineOptions, lineType, dataSubType == false);
                }
            }
            // Default options are only used when they are not in XlsxMode.
            if (defaultOptions != null && !defaultOptions.XlsxMode)
            {
                if (!xlsxMode.HasValue) xlsxMode = defaultOptions.XlsxMode;
                if (defaultOptions.LineOptions == null)
                {
                    if (defaultOptions.XlsxMode && dataSubType) return null;
                }
                else
                {
                    if (AddWhere(defaultOptions, dataSubType))
                    {
                        int newColorIndex = ShowBubble(defaultOptions, index);
                        return SendEof(chartOptions, newColorIndex, dataSubType, defaultOptions, serie, xlsxMode);
                    }
                    else
                        return HttpUrl3(defaultOptions.LineOptions, lineType, dataSubType == false);
                }
            }
            return SendEof(chartOptions, index, dataSubType, null, serie, xlsxMode);
        }

        /// <summary>
        /// Keeps the palette index when the line colour is automatic or missing, otherwise 0.
        /// </summary>
        private static int ShowBubble(ChartSeriesOptions options, int colorIndex)
        {
            if (options.LineOptions == null || options.LineOptions.AutomaticColors || options.LineOptions.Line == null ||
                options.LineOptions.Line.LineStyle == null || options.LineOptions.Line.LineStyle.Fill == null)
                return colorIndex;
            return 0;

        }

        /// <summary>
        /// True when the line colour must come from the palette, never for the subtype.
        /// </summary>
        private static bool AddWhere(ChartSeriesOptions options, bool dataSubType)
        {
            if (dataSubType) return false;
            return options.LineOptions == null || options.LineOptions.AutomaticColors || options.LineOptions.Line == null ||
                options.LineOptions.Line.LineStyle == null || options.LineOptions.Line.LineStyle.Fill == null;
        }

        internal override TUIPen DrawRectangle(TChartFrameOptions frameOptions, TUIColor defaultColor, LeafCmplx32 lineType)
        {
            // Frames with options always ask HttpUrl3 for a line, as if for a major grid, so the
            // style may supply one.
            if (frameOptions != null) return HttpUrl3(frameOptions.LineOptions, lineType, true);

            if (defaultColor == TUIColor.Empty) return null;
            // Homepage keeps the default width but forces black.
            return TUIPen.Create(Homepage ? Colors.Black : defaultColor, Notebooks);
        }

        internal TUIPen ToBgraColor(TAxisLineOptions axisOptions)
        {
            // Fallback is black, 0.25 scaled by Notebooks; otherwise the MODIFIER type lets
            // TestRawValues adjust the colour's luminance.
            if (axisOptions == null || (axisOptions.MainAxis == null && !ToExpression))
                return TUIPen.Create(Colors.Black, 0.25 * Notebooks);
            return HttpUrl3(axisOptions.MainAxis, LeafCmplx32.MODIFIER, true);
        }

        /// <summary>
        /// Major grid lines use the Inited type, which shares the axis luminance curve in
        /// TestRawValues.
        /// </summary>
        internal TUIPen IsAccessibleAs(TAxisLineOptions axisOptions)
        {
            if (axisOptions == null || (axisOptions.MajorGridLines == null && !ToExpression))
                return TUIPen.Create(Colors.Black, 0.25 * Notebooks);
            return HttpUrl3(axisOptions.MajorGridLines, LeafCmplx32.Inited, true);
        }

        /// <summary>
        /// Minor grid lines use TimeMinutes, which selects the lighter curve in TestRawValues.
        /// </summary>
        internal TUIPen TestPullTwice(TAxisLineOptions axisOptions)
        {
            if (axisOptions == null || (axisOptions.MinorGridLines == null && !ToExpression))
                return TUIPen.Create(Colors.Black, 0.25 * Notebooks);
            return HttpUrl3(axisOptions.MinorGridLines, LeafCmplx32.TimeMinutes, true);
        }
        internal static TUIColor RemoveTriggers(ExcelFile xls, int colorIndex, int offset, bool dataSubType, ChartStyle cs, int childCount)
        {
            if (dataSubType)
                return SimpleQuery.RecordedLog(colorIndex, cs, childCount).ToColor(xls);
            // Wraps into the palette as a 1-based index, e.g. 56 colours, colorIndex 0 and offset
            // 8 give (0+16+8)%56+1 = 25.
            colorIndex = checked((colorIndex + 16 + offset) % xls.ColorPaletteCount + 1);
            return xls.GetColorPalette(colorIndex, Colors.White);
        }


        #endregion
       }
}
