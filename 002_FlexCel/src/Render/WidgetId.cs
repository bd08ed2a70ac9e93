/*
 * Renders a chart from an ExcelFile onto a canvas. PopObject is the entry point: it computes the
 * value and category axis ranges from the series data, lays out the plot rectangle, then draws the
 * background, plot area, grid lines, series, axes and labels in that order. Axis state lives in
 * BsonChunk objects, two per direction, indexed by each chart group's AxisNumber; CalcValueAxes
 * and CalcCategoryAxes fill them before anything is drawn. Series are drawn group by group, with
 * stacking buffers that hold pixel offsets, and line and scatter series are queued so their
 * markers are drawn after every group. Pens and brushes resolve options from point, then series,
 * then chart level, falling back to palette or theme colours chosen by index. Canvas state is
 * bracketed by EndOfLine4 and EndPeekMessage calls in try/finally blocks so the pairs stay
 * balanced.
 */
namespace FlexCel.Render
{
    using System;
    using System.Collections.Generic;
    using System.Globalization;
    using FlexCel.Core;


    /// <summary>
    /// Extends EnumType with the chart renderer. The static helpers resolve pens, brushes, colours
    /// and axis scales. The instance methods also use the inherited members DayOfMonth (a canvas),
    /// OVERRIDE (the workbook), Credentials (the target rectangle) and NewThreadState (the zoom
    /// passed to font creation).
    /// </summary>
    internal class WidgetId : EnumType
    {
        /// <summary>
        /// Gap between the end of a bar and a label placed outside it (see PlaceBarLabelOutside).
        /// </summary>
        private const double BarLabelOffset = 2.5;
        /// <summary>
        /// PopObject shrinks the chart rectangle by this amount on every side before it places the
        /// axes and the plot area.
        /// </summary>
        private const double ChartMargin = 5;
        /// <summary>
        /// Gap kept between a bar edge and a label placed inside the bar or at its axis end (see
        /// PlaceBarLabel).
        /// </summary>
        private const double BarLabelInset = 2.5;
        /// <summary>
        /// Offset between a data point and its label for the Above, Below, Left, Right and default
        /// placements in PlacePointLabel and PlacePointLabelRight.
        /// </summary>
        internal const double DateTimeN = 5;
        private const bool ShowLabelBounds = false;

        /// <summary>
        /// Passes every argument to the EnumType constructor; this class stores nothing extra.
        /// </summary>
        public WidgetId(FlexCel.Core.GuidGenerator a_Canvas, FlexCel.Core.ExcelFile a_Workbook, FlexCel.Core.TShapeProperties a_ShapeProperties, PInvoke a_ClipRegion, FlexCel.Core.TUIRectangle a_Coords, double a_Zoom, FlexCel.Core.TClippingStyle a_ClippingStyle) : base( a_Canvas,  a_Workbook,  a_ShapeProperties,  a_ClipRegion,  a_Coords,  a_Zoom,  a_ClippingStyle)
        {
        }
        /// <summary>
        /// Builds a renderer that shares another instance's state by handing a_Source's seven
        /// inherited members to the same base constructor.
        /// </summary>
        public WidgetId(EnumType a_Source) : base(a_Source.DayOfMonth,  a_Source.OVERRIDE,  a_Source.Principal,  a_Source.StartingTime,  a_Source.Credentials, a_Source.NewThreadState, a_Source.SaveProperty)
        {
        }

        /// <summary>
        /// Returns the first option set that carries PieOptions. It tries the point at a_Index,
        /// then the series-wide entry at index -1, then a_Default, and returns null when none of
        /// them has pie options. DrawPie calls it only for the outer ring.
        /// </summary>
        static private FlexCel.Core.ChartSeriesOptions GetPieSeriesOptions(FlexCel.Core.ChartSeriesOptions a_Default, FlexCel.Core.TSeriesOptionsList a_Options, int a_Index)
        {
            if (a_Options[a_Index] != null && a_Options[a_Index].PieOptions != null) return a_Options[a_Index];
            if (a_Options[-1] != null && a_Options[-1].PieOptions != null) return a_Options[-1];
            if (a_Default != null && a_Default.PieOptions != null) return a_Default;
            return null;
        }

        /// <summary>
        /// Uses the same fallback order as GetPieSeriesOptions but looks for MiscOptions. DrawLines
        /// passes the series number as a_Index.
        /// </summary>
        static private FlexCel.Core.ChartSeriesOptions GetMiscSeriesOptions(FlexCel.Core.ChartSeriesOptions a_Default, FlexCel.Core.TSeriesOptionsList a_Options, int a_Index)
        {
            if (a_Options[a_Index] != null && a_Options[a_Index].MiscOptions != null) return a_Options[a_Index];
            if (a_Options[-1] != null && a_Options[-1].MiscOptions != null) return a_Options[-1];
            if (a_Default != null && a_Default.MiscOptions != null) return a_Default;
            return null;
        }
        /// <summary>
        /// True when a point sets its own fill that is not automatic. DrawBarSeries then builds a
        /// brush for that bar instead of reusing the series brush.
        /// </summary>
        static internal bool MissingColon(FlexCel.Core.ChartSeriesOptions a_Options)
        {
            return a_Options != null && a_Options.FillOptions != null && !a_Options.FillOptions.AutomaticColors; 
        }

        /// <summary>
        /// True when the options carry line settings. The draw methods use it to decide whether a
        /// point needs its own pen, and area/line and scatter drawing use it to switch DrawLines to
        /// segment-by-segment drawing.
        /// </summary>
        static internal bool StripNamespace(FlexCel.Core.ChartSeriesOptions a_Options)
        {
            return a_Options != null && a_Options.LineOptions != null;
        }

        /// <summary>
        /// True when the options carry marker settings. DrawMarkers then builds that point's own
        /// marker pen, brush, size and shape.
        /// </summary>
        static internal bool SetRequestSync(FlexCel.Core.ChartSeriesOptions a_Options)
        {
            return a_Options != null && a_Options.MarkerOptions != null;
        }

        ////// May return null if not specified by the overrides. \\\\\
        static private FlexCel.Core.TUIBrush CreateFillBrush(FlexCel.Core.GuidGenerator a_Canvas, FlexCel.Core.ExcelFile a_Workbook, FlexCel.Core.TUIRectangle a_Coords, ChartFillOptions a_FillOptions, FlexCel.Core.TShapeOptionList a_ExtraOptions)
        {
            // Shape options in a_ExtraOptions take priority over the plain fill options. A brush
            // built from them is returned as it is. The code falls back to a_FillOptions only when
            // there are no shape options or they produce no brush.
            if (a_ExtraOptions != null)
            {
                var shapeProperties = new FlexCel.Core.TShapeProperties();
                shapeProperties.ShapeOptions = a_ExtraOptions;

                // ToMongoUrl gets a fresh TShapeProperties that wraps only the extra options, plus
                // a_Coords. Because non-solid brushes are built for a rectangle, callers pass the
                // real bar, slice or band rectangle when it matters.
                FlexCel.Core.TUIBrush retBrush = EnumType.ToMongoUrl(a_Canvas, a_Workbook, a_Coords, shapeProperties, new PInvoke(SelectionLayer.CtUnion,0), 1, false, FlexCel.Core.JsonLists.Separator);
                if (retBrush != null) return retBrush;
            }

            // A None pattern means no fill, so the caller gets null. Every other pattern is
            // reduced to a solid brush in FgColor; neither the pattern nor the background colour
            // is used.
            if (a_FillOptions.Pattern == TFlxFillPattern.None) return null;

            return FlexCel.Core.TUISolidBrush.Create(a_FillOptions.FgColor);
        }

        /// <summary>
        /// Pie charts that do not vary colours use colour index 0 for every slice. Every other
        /// chart type always uses a_SeriesIndex, whatever ChangeColorsOnEachSeries says.
        /// </summary>
        static private FlexCel.Core.TUIBrush CreateAutomaticBrush(FlexCel.Core.ExcelFile a_Workbook, FlexCel.Core.TChartOptions a_ChartOptions, int a_SeriesIndex, bool a_XlsxMode)
        {
            if (a_ChartOptions.ChangeColorsOnEachSeries || a_ChartOptions.ChartType != TChartType.Pie) return ReadCustomMod(a_Workbook, a_SeriesIndex, a_XlsxMode);
            return ReadCustomMod(a_Workbook, 0, a_XlsxMode);
        }

        /// <summary>
        /// Resolves a fill brush. The first non-null FillOptions among the point, the series-wide
        /// entry and the chart group's SeriesOptions decides: automatic colours give a palette
        /// brush, anything else goes through CreateFillBrush. With no fill options at any level the
        /// brush is automatic, and it uses xlsx mode only if the chart's SeriesOptions say so. The
        /// result is null when the chosen fill has pattern None.
        /// </summary>
        static internal FlexCel.Core.TUIBrush CaretOpacity1(FlexCel.Core.GuidGenerator a_Canvas, FlexCel.Core.ExcelFile a_Workbook, FlexCel.Core.TUIRectangle a_Coords, FlexCel.Core.TChartOptions a_ChartOptions, FlexCel.Core.ChartSeriesOptions a_ChartSeriesOptions, FlexCel.Core.ChartSeriesOptions a_SeriesOptions, FlexCel.Core.ChartSeriesOptions a_PointOptions, int a_SeriesIndex)
        {
            if (a_PointOptions != null && a_PointOptions.FillOptions != null)
            {
                if (a_PointOptions.FillOptions.AutomaticColors) return CreateAutomaticBrush(a_Workbook, a_ChartOptions, a_SeriesIndex, a_PointOptions.XlsxMode);
                return CreateFillBrush(a_Canvas, a_Workbook, a_Coords, a_PointOptions.FillOptions, a_PointOptions.ExtraOptions);
            }

            if (a_SeriesOptions != null && a_SeriesOptions.FillOptions != null)
            {
                if (a_SeriesOptions.FillOptions.AutomaticColors) return CreateAutomaticBrush(a_Workbook, a_ChartOptions, a_SeriesIndex, a_SeriesOptions.XlsxMode);
                return CreateFillBrush(a_Canvas, a_Workbook, a_Coords, a_SeriesOptions.FillOptions, a_SeriesOptions.ExtraOptions);
            }

            if (a_ChartSeriesOptions != null && a_ChartSeriesOptions.FillOptions != null)
            {
                if (a_ChartSeriesOptions.FillOptions.AutomaticColors) return CreateAutomaticBrush(a_Workbook, a_ChartOptions, a_SeriesIndex, a_ChartSeriesOptions.XlsxMode);
                return CreateFillBrush(a_Canvas, a_Workbook, a_Coords, a_ChartSeriesOptions.FillOptions, a_ChartSeriesOptions.ExtraOptions);
            }

            // No level sets a fill, so the automatic colour for a_SeriesIndex is used.
            return CreateAutomaticBrush(a_Workbook, a_ChartOptions, a_SeriesIndex, a_ChartOptions.SeriesOptions != null && a_ChartOptions.SeriesOptions.XlsxMode);
        }

        /// <summary>
        /// Builds the brush for a chart frame such as the background or plot area. It uses the
        /// frame's fill options when present, otherwise a solid a_DefaultColor, or null when that
        /// colour is TUIColor.Empty.
        /// </summary>
        static internal FlexCel.Core.TUIBrush TestTwoDoubles(FlexCel.Core.GuidGenerator a_Canvas, FlexCel.Core.ExcelFile a_Workbook, FlexCel.Core.TUIRectangle a_Coords, TChartFrameOptions a_Frame, TUIColor a_DefaultColor)
        {
            if (a_Frame != null && a_Frame.FillOptions != null)
            {
                return CreateFillBrush(a_Canvas, a_Workbook, a_Coords, a_Frame.FillOptions, a_Frame.ExtraOptions);
            }

            if (a_DefaultColor == TUIColor.Empty) return null;
            return FlexCel.Core.TUISolidBrush.Create(a_DefaultColor);
        }

        /// <returns>May return null if was not specified in the proper structures.</returns>
        internal FlexCel.Core.TUIPen Get2CDigit(FlexCel.Core.ChartLineOptions a_LineOptions, FlexCel.Core.TShapeOptionList a_ExtraOptions)
        {
            // Black is the colour CreateLinePen falls back to when a_LineOptions is null. A None
            // line style still yields null.
            return this.CreateLinePen(a_LineOptions, a_ExtraOptions, Colors.Black);
        }

         ///<param name="a_DefaultColor">May be Color.Empty</param>
        private FlexCel.Core.TUIPen CreateLinePen(FlexCel.Core.ChartLineOptions a_LineOptions, FlexCel.Core.TShapeOptionList a_ExtraOptions, TUIColor a_DefaultColor)
        {
            // As with brushes, shape options come first; the workbook resolves them through
            // CutRange.
            if (a_ExtraOptions != null)
            {
                var shapeProperties = new FlexCel.Core.TShapeProperties();
                shapeProperties.ShapeOptions = a_ExtraOptions;
                FlexCel.Core.TUIPen retPen = WidgetId.CutRange(this.OVERRIDE, shapeProperties, new PInvoke(SelectionLayer.CtUnion,0));
                if (retPen !=null) return retPen;
            }

            // With no line options at all, the result is a plain pen in the default colour at the
            // default width.
            if (a_LineOptions == null)
            {
                return FlexCel.Core.TUIPen.Create(a_DefaultColor);
            }

            // An explicit None style means no line, so the method returns null.
            if (a_LineOptions.Style == TChartLineStyle.None) return null;
            double lineWeight = WidgetId.GetLineWeight(a_LineOptions);

            FlexCel.Core.TUIPen p = FlexCel.Core.TUIPen.Create(a_LineOptions.LineColor, lineWeight);

            // Styles not listed here keep whatever dash style TUIPen.Create gives.
            switch (a_LineOptions.Style)
            {
                case TChartLineStyle.Dot:
                   p.DashStyle = TUIDashStyle.Dot;
                   break;

                case TChartLineStyle.Dash:
                   p.DashStyle = TUIDashStyle.Dash;
                   break;

                case TChartLineStyle.DashDot:
                   p.DashStyle = TUIDashStyle.DashDot;
                   break;

                case TChartLineStyle.DashDotDot:
                   p.DashStyle = TUIDashStyle.DashDotDot;
                   break;
            }
 
            return p;
        }

        /// <summary>
        /// Maps the LineWeight enum to a width of 1, 2 or 3. The enum's integer value plus one is
        /// used when it lands in 1..3; anything else gives 1. Example: value 1 gives width 2; value
        /// 3 gives 4, which is out of range, so the width is 1.
        /// </summary>
        static private double GetLineWeight(FlexCel.Core.ChartLineOptions a_LineOptions)
        {
            double lineWeight = 1;
            int lw = ((int)a_LineOptions.LineWeight) + 1;
            if (lw > 0 && lw < 4) lineWeight = lw;
            return lineWeight;
        }

        /// <summary>
        /// a_UseBlack short-circuits to a default black pen; bar, area and pie outlines ask for
        /// this. Otherwise the pen takes the automatic colour for the series from ReadToken, which
        /// is offset from the fill colour, with the line weight from the series' own line options.
        /// </summary>
        private FlexCel.Core.TUIPen CreateAutomaticPen(FlexCel.Core.TChartOptions a_ChartOptions, int a_SeriesIndex, bool a_UseBlack, FlexCel.Core.ChartSeriesOptions a_SeriesOptions)
        {   
            if (a_UseBlack) return FlexCel.Core.TUIPen.Create(Colors.Black);

            bool xlsxMode = a_SeriesOptions != null && a_SeriesOptions.XlsxMode;
            // When a_SeriesOptions is not null it comes from EvalOrExpr's checks and has
            // LineOptions, so GetLineWeight gets a real object. Null options give width 1.
            double lineWeight = a_SeriesOptions == null? 1 : GetLineWeight(a_SeriesOptions.LineOptions);

            // Same pie rule as CreateAutomaticBrush: a pie with a single colour uses index 0.
            if (a_ChartOptions.ChangeColorsOnEachSeries || a_ChartOptions.ChartType != TChartType.Pie) return ReadToken(OVERRIDE, a_SeriesIndex, xlsxMode, lineWeight); 
            return ReadToken(OVERRIDE, 0, xlsxMode, lineWeight); 
        }

        /// <summary>
        /// Resolves the outline pen using the same point, series, chart-group precedence as
        /// CaretOpacity1, keyed on LineOptions. Automatic colours give a palette pen unless
        /// a_UseBlack is set; in that case the level's own line settings are used through
        /// Get2CDigit. With no line options anywhere, the result is CreateAutomaticPen with no
        /// options: black when a_UseBlack is set, otherwise a palette pen of width 1. The result
        /// can be null for a None line style.
        /// </summary>
        internal FlexCel.Core.TUIPen EvalOrExpr(FlexCel.Core.TChartOptions a_ChartOptions, FlexCel.Core.ChartSeriesOptions a_ChartSeriesOptions, FlexCel.Core.ChartSeriesOptions a_SeriesOptions, FlexCel.Core.ChartSeriesOptions a_PointOptions, int a_SeriesIndex, bool a_UseBlack)
        {
            if (a_PointOptions != null && a_PointOptions.LineOptions != null)
            {
                if (a_PointOptions.LineOptions.AutomaticColors && !a_UseBlack) return CreateAutomaticPen(a_ChartOptions, a_SeriesIndex, a_UseBlack, a_PointOptions);
                return Get2CDigit(a_PointOptions.LineOptions, a_PointOptions.ExtraOptions);
            }

            if (a_SeriesOptions != null && a_SeriesOptions.LineOptions != null)
            {
                if (a_SeriesOptions.LineOptions.AutomaticColors && !a_UseBlack) return CreateAutomaticPen(a_ChartOptions, a_SeriesIndex, a_UseBlack, a_SeriesOptions);
                return Get2CDigit(a_SeriesOptions.LineOptions, a_SeriesOptions.ExtraOptions);
            }

            if (a_ChartSeriesOptions != null && a_ChartSeriesOptions.LineOptions != null)
            {
                if (a_ChartSeriesOptions.LineOptions.AutomaticColors && !a_UseBlack) return CreateAutomaticPen(a_ChartOptions, a_SeriesIndex, a_UseBlack, a_ChartSeriesOptions);
                return Get2CDigit(a_ChartSeriesOptions.LineOptions, a_ChartSeriesOptions.ExtraOptions);
            }

            return CreateAutomaticPen(a_ChartOptions, a_SeriesIndex, a_UseBlack, null);
        }

        /// <summary>
        /// Thin wrapper over EnumType.TestPullAll with false as its last argument. It may return
        /// null, which CreateLinePen takes as a signal to use the plain line options.
        /// </summary>
        static internal FlexCel.Core.TUIPen CutRange(FlexCel.Core.ExcelFile a_Workbook, FlexCel.Core.TShapeProperties a_ShapeProperties, PInvoke a_ClipRegion)
        {
            return EnumType.TestPullAll(a_Workbook, a_ShapeProperties, a_ClipRegion, false);
        }

        /// <summary>
        /// Builds the outline pen for a frame: from the frame's line options when present,
        /// otherwise a pen in a_DefaultColor.
        /// </summary>
        internal FlexCel.Core.TUIPen PushMode(TChartFrameOptions a_Frame, TUIColor a_DefaultColor)
        {
            if (a_Frame != null && a_Frame.LineOptions != null) return Get2CDigit(a_Frame.LineOptions, a_Frame.ExtraOptions);
            if (a_DefaultColor == TUIColor.Empty) return null; //nothing to plot
            return FlexCel.Core.TUIPen.Create(a_DefaultColor);

        }

        ////// May return null if was not specified in a_AxisLine.MainAxis \\\\\
        internal FlexCel.Core.TUIPen ParseTo(FlexCel.Core.TAxisLineOptions a_AxisLine)
        {
            // A missing axis-line block, or a missing MainAxis, falls back to a black pen.
            // Explicit options with a None style return null.
            if (a_AxisLine == null || a_AxisLine.MainAxis == null) return FlexCel.Core.TUIPen.Create(Colors.Black);
            return Get2CDigit(a_AxisLine.MainAxis, null);
        }

        ////// May return null if was not specified in a_AxisLine.MajorGridLines \\\\\
        internal FlexCel.Core.TUIPen ETagHeader(FlexCel.Core.TAxisLineOptions a_AxisLine)
        {
            // Same black fallback as ParseTo, for major grid lines.
            if (a_AxisLine == null ||a_AxisLine.MajorGridLines == null) return FlexCel.Core.TUIPen.Create(Colors.Black);
            return Get2CDigit(a_AxisLine.MajorGridLines, null);
        }

        ////// May return null if was not specified in a_AxisLine.MinorGridLines \\\\\
        internal FlexCel.Core.TUIPen AssignNewAlias(FlexCel.Core.TAxisLineOptions a_AxisLine)
        {
            // Same black fallback as ParseTo, for minor grid lines.
            if (a_AxisLine == null || a_AxisLine.MinorGridLines == null) return FlexCel.Core.TUIPen.Create(Colors.Black);
            return Get2CDigit(a_AxisLine.MinorGridLines, null);
        }

        /// <summary>
        /// Chooses the automatic colour for an index. Xlsx mode cycles through the six theme
        /// accents and lightens each further round. Legacy mode picks a palette entry; a_Offset is
        /// added only there.
        /// </summary>
        static internal FlexCel.Core.TUIColor TryDetailJoin(FlexCel.Core.ExcelFile a_Workbook, int a_ColorIndex, int a_Offset, bool  a_XlsxMode)
        {
            if (a_XlsxMode)
            {
                // Every six indices the accent wraps and 10% lightening is added. Example: index 0
                // gives Accent1 at 0, index 7 gives Accent2 at 0.1, and index 13 gives Accent2 at
                // 0.2.
                double lightening = 0 + .1*((int)(a_ColorIndex/6));
                return FlexCel.Core.TExcelColor.FromTheme((FlexCel.Core.TThemeColor)((int)FlexCel.Core.TThemeColor.Accent1 + (a_ColorIndex % 6)),lightening).ToColor(a_Workbook);
            }

            // The result always lies in 1..ColorPaletteCount. Example with 56 entries: index 0
            // with offset 0 gives entry 17, and with offset 8, as pens use, entry 25.
            a_ColorIndex = ((a_ColorIndex + 16 + a_Offset)%a_Workbook.ColorPaletteCount) + 1; //give an offset so it does not begin with black... and make sure there is at least one inequality
            return a_Workbook.GetColorPalette(a_ColorIndex, Colors.White);
        }

        /// <summary>
        /// Builds the automatic fill brush. In xlsx mode it is always a solid theme colour. In
        /// legacy mode, once the index passes the palette size, repeated colours are told apart by
        /// a hatch over white, with one pattern per full palette cycle. The checks run from the
        /// largest threshold down. Example with 56 colours: 0-55 solid, 56-111 Percent50, 112-167
        /// DarkDownwardDiagonal, 168-223 DarkHorizontal, 224-279 DarkVertical, 280 and up
        /// SmallCheckerBoard.
        /// </summary>
        static internal FlexCel.Core.TUIBrush ReadCustomMod(FlexCel.Core.ExcelFile a_Workbook, int a_ColorIndex, bool a_XlsxMode)
        {
            if(!a_XlsxMode)
            {
                if (a_ColorIndex >= a_Workbook.ColorPaletteCount*(2+3)) return FlexCel.Core.TUIHatchBrush.Create(FlexCel.Core.TUIHatchStyle.SmallCheckerBoard, Colors.White, TryDetailJoin(a_Workbook, a_ColorIndex, 0, a_XlsxMode));
                if (a_ColorIndex >= a_Workbook.ColorPaletteCount*(1+3)) return FlexCel.Core.TUIHatchBrush.Create(FlexCel.Core.TUIHatchStyle.DarkVertical, Colors.White, TryDetailJoin(a_Workbook, a_ColorIndex, 0, a_XlsxMode));
                if (a_ColorIndex >= a_Workbook.ColorPaletteCount*3) return FlexCel.Core.TUIHatchBrush.Create(FlexCel.Core.TUIHatchStyle.DarkHorizontal, Colors.White, TryDetailJoin(a_Workbook, a_ColorIndex, 0, a_XlsxMode));
                if (a_ColorIndex >= a_Workbook.ColorPaletteCount*2) return FlexCel.Core.TUIHatchBrush.Create(FlexCel.Core.TUIHatchStyle.DarkDownwardDiagonal, Colors.White, TryDetailJoin(a_Workbook, a_ColorIndex, 0, a_XlsxMode));
                if (a_ColorIndex >= a_Workbook.ColorPaletteCount) return FlexCel.Core.TUIHatchBrush.Create(FlexCel.Core.TUIHatchStyle.Percent50, Colors.White, TryDetailJoin(a_Workbook, a_ColorIndex, 0, a_XlsxMode));
            }

            return FlexCel.Core.TUISolidBrush.Create(TryDetailJoin(a_Workbook, a_ColorIndex, 0, a_XlsxMode));
        }

        /// <summary>
        /// Builds the automatic line pen. It follows the same colour rule as fills but with offset
        /// 8, so in legacy mode a series' line colour differs from its fill. Example: series 0 with
        /// 56 colours gets entry 25 for its line and 17 for its fill. Xlsx mode ignores the offset.
        /// </summary>
        static internal FlexCel.Core.TUIPen ReadToken(FlexCel.Core.ExcelFile a_Workbook, int a_ColorIndex, bool a_XlsxMode, double a_LineWeight)
        {
            return FlexCel.Core.TUIPen.Create(TryDetailJoin(a_Workbook, a_ColorIndex, 8, a_XlsxMode), a_LineWeight);
        }

        /// <summary>
        /// Picks the default marker shape from the series number, cycling through nine shapes.
        /// Example: series 10 gives 10 % 9 = 1, so Square. A negative number leaves a negative
        /// remainder in C# and reaches the default branch.
        /// </summary>
        static internal TChartMarkerType GetStateAsync(int a_SeriesIndex)
        {
            switch (a_SeriesIndex%9)
            {
            case 0: return TChartMarkerType.Diamond;
            case 1: return TChartMarkerType.Square;
            case 2: return TChartMarkerType.Triangle;
            case 3: return TChartMarkerType.X;
            case 4: return TChartMarkerType.Star;
            case 5: return TChartMarkerType.Circle;
            case 6: return TChartMarkerType.Plus;
            case 7: return TChartMarkerType.DowJones;
            default: return TChartMarkerType.StandardDeviation;
            }
        }

        /// <summary>
        /// Returns false for X, Star and Plus. For those shapes, automatic marker fills are skipped
        /// and CreateMarkerPenAndBrush and TestPassword leave the brush null.
        /// </summary>
        static internal bool VerifyToken(TChartMarkerType a_MarkerType)
        {
            if (a_MarkerType == TChartMarkerType.X || a_MarkerType == TChartMarkerType.Star || a_MarkerType == TChartMarkerType.Plus)
                return false;

            return true;
        }

        /// <summary>
        /// Chooses the number format for axis labels. An explicit axis format comes first; a series
        /// format is used only on non-date axes; a date axis with no usable format gets a default
        /// date pattern. AssemblyOS is the date-axis flag that LoadCategoryAxis sets.
        /// </summary>
        static internal string ItemStar3(string a_NumberFormat, string a_SourceFormat, BsonChunk a_Axis)
        {
            string origstring = a_NumberFormat;

            // The source format is borrowed only when the axis is not a date axis. A date axis
            // without an explicit format gets a date pattern below instead.
            if (origstring == null && (a_Axis == null || !a_Axis.AssemblyOS)) origstring = a_SourceFormat;

            // Non-date axes return whatever was found, which may be null. A date axis returns
            // early only when the chosen string is not empty.
            if (a_Axis == null || !a_Axis.AssemblyOS || (origstring != null && origstring.Length > 0)) return origstring;

            // The default date pattern follows the axis base unit: PRIME4 gives month and year,
            // DatabasePath gives only the year, and any other unit gives the regional date format.
            switch(a_Axis.BuffLength)
            {
                case BreakOrigin.PRIME4: return "mmm-yy";
                case BreakOrigin.DatabasePath: return "yyyy";
                default: return TFlxNumberFormat.RegionalDateString;
            }
        }

        /// <summary>
        /// Draws the whole chart into Credentials. The order matters. Value axes are computed
        /// before category axes, because each category axis copies the opposite of its value axis's
        /// orientation. The layout object then sets the plot rectangle. Series are drawn before
        /// axes and labels, so axes and labels are painted after them. If the chart or axis
        /// rectangle is empty, the method returns after the background and draws nothing else.
        /// </summary>
        internal void PopObject(FlexCel.Core.ExcelChart a_Chart, FlexCel.Core.EofReached a_FontCache)
        {
            // Opens a bracket on the canvas that the outer finally block closes with
            // EndPeekMessage, so the pair stays balanced on early returns and exceptions.
            this.DayOfMonth.EndOfLine4();
            try
            {
                this.DrawBackground(a_Chart);

                FlexCel.Core.TChartOptions[] chartOptions = a_Chart.ChartOptions;
                FlexCel.Core.TChartAxis[] chartAxes = a_Chart.GetChartAxis();
                FlexCel.Core.TDataLabel[] dl = a_Chart.GetDataLabels();

                FlexCel.Core.TUIRectangle destRect;
                FlexCel.Core.TUIRectangle initialRect = this.Credentials;

                // Inflate with a negative amount shrinks the rectangle by ChartMargin on each
                // side: 400 by 300 becomes 390 by 290.
                initialRect.Inflate(-ChartMargin, -ChartMargin);

                if (chartAxes != null && chartAxes.Length > 0)
                {
                    // AxisLocation is in units of 1/4000 of the inner chart rectangle. Example:
                    // width 400 and AxisLocation.Left 1000 put the axis area 100 units from the
                    // left edge; a Width of 2000 makes it 200 wide.
                    FlexCel.Core.TUIRectangle axisRect = chartAxes[0].AxisLocation;
                    destRect = new FlexCel.Core.TUIRectangle(initialRect.Left + initialRect.Width * axisRect.Left / (4000), initialRect.Top + initialRect.Height * axisRect.Top / (4000), initialRect.Width * axisRect.Width / (4000), initialRect.Height * axisRect.Height / (4000));
                }
                else destRect = initialRect;

                // A chart that is too small stops here; the finally block still closes the canvas
                // bracket.
                if (destRect.Height <= 0 || destRect.Width <= 0 || initialRect.Height <= 0 || initialRect.Width <= 0) return;

                ChartSeries[] series = new ChartSeries[a_Chart.SeriesCount];

                // GetSeries takes 1-based indices while the array is 0-based.
                for (int i = 1; i <= series.Length; i++)
                {
                    series[i - 1] = a_Chart.GetSeries(i, false, true, true);
                }

                    //In this method we do the following:
                    //Look for the smallest and bigest values in each axis. Also look for the size of each data series.
                    //Place axes, and adjust the data area.
                    //Calculate things like bars for each data serie for all single locations.
                    //Adjust negative placements.
                    //Draw.

                int[] xAxisCount;
                BsonChunk[] xyAxisProp; 
                int[] axisUsed;
                // Fills xAxisCount with the point count of each value axis, xyAxisProp with the
                // two value axes, and axisUsed with the number of series in each chart group.
                this.CalcValueAxes(destRect, a_FontCache, a_Chart, series, chartOptions, chartAxes, out xAxisCount, out xyAxisProp, out axisUsed);

                BsonChunk[] xAxis;
                // Fills xAxis with the two category axes; each one runs across the value axis with
                // the same index.
                this.CalcCategoryAxes(destRect, a_FontCache, a_Chart, series, chartOptions, chartAxes, xAxisCount, xyAxisProp, out xAxis);

                PropertyCase layout = new PropertyCase(this, OVERRIDE, DayOfMonth, a_Chart, initialRect, destRect, series, a_FontCache, NewThreadState, chartOptions);
                // ReadLine returns the rectangle the rest of the method plots into, replacing the
                // one computed from AxisLocation.
                destRect = layout.ReadLine();

                PlainScript plot = new PlainScript(DayOfMonth, destRect, Credentials);

                int axisIndex = 0;
                // Finds the first chart group that has a plot area or is a pie. Its plot area is
                // filled and framed, and a pie there suppresses the grid lines. The loop body is
                // empty because the condition does the work.
                for (; axisIndex < chartOptions.Length && (chartOptions[axisIndex].PlotArea == null && chartOptions[axisIndex].ChartType != TChartType.Pie); axisIndex++);

                TChartPlotArea plotArea = null;
                bool pie = false;
                if (axisIndex < chartOptions.Length)
                {
                    plotArea = chartOptions[axisIndex].PlotArea;
                    pie = chartOptions[axisIndex].ChartType == TChartType.Pie;
                }


                this.FillPlotArea(plot, plotArea);
                int icndex = 0;
                // Grid lines are drawn only for axis group 0.
                if (!pie) this.DrawGridLines(plot, xAxis[icndex], xyAxisProp[icndex]);

                this.DrawPlotAreaFrame(plot, plotArea);

                // Series drawing fills dataLabels with label placements, and labelLayout.OnEndOpen
                // reads them afterwards.
                ScopeEncoder dataLabels = new ScopeEncoder(dl, chartOptions);
                // Opens a second bracket, nested inside the first, around the series drawing, with
                // LongMinValue given the plot rectangle. DrawChartGroups closes and reopens it
                // around each pie series.
                this.DayOfMonth.EndOfLine4();
                try
                {
                    this.DayOfMonth.LongMinValue(destRect);
                    this.DrawSeries(plot, a_FontCache, a_Chart, chartOptions, destRect, series, xAxisCount, xyAxisProp, xAxis, axisUsed, dataLabels);
                }
                finally
                {
                    this.DayOfMonth.EndPeekMessage();
                }
                // Axes are drawn after the series and get the full inner chart rectangle, which
                // bounds how far their labels can extend.
                this.DrawAxes(plot, initialRect, destRect, a_FontCache, xAxis, xyAxisProp, plotArea);

                LeafFieldList labelLayout = new LeafFieldList(this, OVERRIDE, DayOfMonth, a_Chart, initialRect, destRect, a_FontCache, NewThreadState, chartOptions, series, plot);
                labelLayout.OnEndOpen(dl, dataLabels, xAxis, xyAxisProp);
                // Each axis's ByteArray, the caption loaded from the axis definition, is passed to
                // PEVerify: the category axis first, then the value axis.
                for (int i = 0; i < xyAxisProp.Length; i++)
                {
                    labelLayout.PEVerify(xAxis[i].ByteArray);
                    labelLayout.PEVerify(xyAxisProp[i].ByteArray);
                }


                // The layout object created before the plot area was drawn is called once more,
                // after everything else.
                layout.NDCTest();
            }
            finally
            {
                this.DayOfMonth.EndPeekMessage();
            }
        }

        /// <summary>
        /// When the chart has a Background frame, fills and outlines the whole renderer rectangle,
        /// with a white fill and black outline as defaults. Rounded corners go through
        /// GrandParent.DoDisable with 0.1. LongMinValue(Credentials) runs even without a
        /// background.
        /// </summary>
        private void DrawBackground(FlexCel.Core.ExcelChart a_Chart)
        {
            if (a_Chart.Background != null)
            {
                using (FlexCel.Core.TUIBrush backBrush = TestTwoDoubles(this.DayOfMonth, this.OVERRIDE, this.Credentials, a_Chart.Background, Colors.White))
                {
                    using (FlexCel.Core.TUIPen backPen = this.PushMode(a_Chart.Background, Colors.Black))
                    {
                        if (a_Chart.Background.RoundedCorners)
                            GrandParent.DoDisable(this.DayOfMonth, this.Credentials, FlexCel.Core.TClippingStyle.None, 0.1, backBrush, backPen);
                        else
                        {
                            this.DayOfMonth.CanInlineInto(backBrush, this.Credentials);
                            this.DayOfMonth.SetServiceName(backPen, this.Credentials.Left, this.Credentials.Top, this.Credentials.Width, this.Credentials.Height);
                        }
                    }
                }
            }

            this.DayOfMonth.LongMinValue(this.Credentials);
        }


        /// <summary>
        /// Paints the a_Plot.IsDictionary rectangle with the plot area's frame fill, silver by
        /// default. Nothing is painted when there is no plot area.
        /// </summary>
        private void FillPlotArea(PlainScript a_Plot, FlexCel.Core.TChartPlotArea a_PlotArea)
        {
            if (a_PlotArea != null)
            {
                using (FlexCel.Core.TUIBrush plotBrush = TestTwoDoubles(a_Plot.FNoDbgInfo, this.OVERRIDE, a_Plot.IsDictionary, a_PlotArea.ChartFrameOptions, Colors.Silver))
                {
                    a_Plot.CheckFullName(null, null, plotBrush, a_Plot.IsDictionary);
                }
            }
        }

        /// <summary>
        /// Each axis gets its own list of positions already drawn. DrawAxisGridLines shares that
        /// list between major and minor lines, so minor lines that land on major ones are skipped.
        /// Each axis passes its own DefaultVerSize as the margin.
        /// </summary>
        private void DrawGridLines(PlainScript a_Plot, BsonChunk a_CategoryAxis, BsonChunk a_ValueAxis)
        {
            var xLines = new List<double>();
            this.DrawAxisGridLines(a_Plot, a_ValueAxis, a_CategoryAxis, a_ValueAxis.DefaultVerSize, xLines, this.OVERRIDE.OptionsDates1904);

            var yLines = new List<double>();
            this.DrawAxisGridLines(a_Plot, a_CategoryAxis, a_ValueAxis, a_CategoryAxis.DefaultVerSize, yLines, this.OVERRIDE.OptionsDates1904);
        }

        /// <summary>
        /// Outlines the plot rectangle with the frame's pen, black by default; nothing is drawn
        /// without a plot area.
        /// </summary>
        private void DrawPlotAreaFrame(PlainScript  a_Plot, FlexCel.Core.TChartPlotArea a_PlotArea)
        {
            if (a_PlotArea == null) return;

            using (FlexCel.Core.TUIPen plotPen = this.PushMode(a_PlotArea.ChartFrameOptions, Colors.Black))
            {
                a_Plot.FNoDbgInfo.SetServiceName(plotPen, a_Plot.IsDictionary.Left, a_Plot.IsDictionary.Top, a_Plot.IsDictionary.Width, a_Plot.IsDictionary.Height);
            }
        }

        /// <summary>
        /// Major lines go first so their offsets are in a_DrawnLines before the minor pass.
        /// Example: a major unit of 10 records offsets 0, 10, 20 and so on; a minor unit of 2 then
        /// skips 0, 10 and 20 and draws 2, 4, 6, 8, 12 and so on. Major lines use CreatedTime and
        /// NestedMask; minor lines use TopMargin and KeyValueForm.
        /// </summary>
        private void DrawAxisGridLines(PlainScript a_Plot, BsonChunk a_Axis, BsonChunk a_OtherAxis, double a_Margin, List<double> a_DrawnLines, bool a_Dates1904)
        {

            if (a_Axis.Basename != null && a_Axis.Basename.MajorGridLines != null)
            {
                using (TUIPen p = this.ETagHeader(a_Axis.Basename))
                {
                    DrawTickLines(a_Plot, p, a_Plot.IsDictionary, a_Axis, a_OtherAxis, a_Axis.CreatedTime, a_Margin, a_DrawnLines, a_Dates1904, a_Axis.NestedMask);
                }
            }
            if (a_Axis.Basename != null && a_Axis.Basename.MinorGridLines != null)
            {
                using (TUIPen p = this.AssignNewAlias(a_Axis.Basename))
                {
                    DrawTickLines(a_Plot, p, a_Plot.IsDictionary, a_Axis, a_OtherAxis, a_Axis.TopMargin, a_Margin, a_DrawnLines, a_Dates1904, a_Axis.KeyValueForm);
                }
            }
        }



        /// <summary>
        /// Walks tick positions from the axis start to its end and draws a line across a_Coords at
        /// each one not already in a_DrawnLines. The list holds tick offsets (tick count times
        /// a_Unit) in sorted order: BinarySearch finds duplicates, and ~index is the insertion
        /// point that keeps the list sorted. Returns at once for a non-positive unit or when
        /// GetTickLayout gives no usable step.
        /// </summary>
        static private void DrawTickLines(PlainScript a_Plot, FlexCel.Core.TUIPen a_Pen, FlexCel.Core.TUIRectangle a_Coords, BsonChunk a_Axis, BsonChunk a_OtherAxis, double a_Unit, double a_Margin, List<double> a_DrawnLines, bool a_Dates1904, BreakOrigin a_DateUnit)
        {
            if (a_Unit <= 0) return;

            double axisEnd, step, start;
            int sign;
            WidgetId.GetTickLayout(a_Coords, a_Axis, a_Unit, a_Margin, out axisEnd, out sign, out step, out start);

            if (step == 0 || Math.Sign(step) != Math.Sign(sign)) return;

            double nextTick = start;

            int i = 0;
            // sign turns both directions into one test. Horizontal axes run from Left to Right
            // with sign 1. Vertical ones start at Bottom with sign -1 and axisEnd = -Top, so the
            // loop runs while nextTick >= Top. Tolerance absorbs rounding at the last tick.
            while (nextTick * sign <= axisEnd + Tolerance)
            {
                double px = i * a_Unit;
                int index = a_DrawnLines.BinarySearch(px);

                if (index < 0) 
                {
                    a_DrawnLines.Insert(~index, px);
                    WidgetId.DrawAxisLine(a_Plot, a_Pen, a_Coords, nextTick, a_Axis, a_OtherAxis);
                }

                i++;
                // Each position is computed afresh from the start and the tick index, so rounding
                // errors do not pile up from tick to tick.
                nextTick = WidgetId.NextTickPosition(ref a_Coords, a_Axis, a_Unit, a_Margin, a_Dates1904, sign, step, start, i, a_DateUnit);
            }
        }


        /// <summary>
        /// On a date axis with a positive range, each tick goes through
        /// GreenFunction.BeforeTestRun, which gets the axis minimum, the date unit and (int)a_Unit
        /// times the tick index. The result is scaled linearly over the axis length minus both
        /// margins. Every other axis ticks at equal steps from a_Start. a_Coords is passed by ref
        /// but is not changed here.
        /// </summary>
        static private double NextTickPosition(ref FlexCel.Core.TUIRectangle a_Coords, BsonChunk a_Axis, double a_Unit, double a_Margin, bool a_Dates1904, int a_Sign, double a_Step, double a_Start, int a_TickIndex, BreakOrigin a_DateUnit)
        {
            if (a_Axis.AssemblyOS && a_Axis.Unescape > a_Axis.AssignSym)
            {
                double minextract = GreenFunction.BeforeTestRun(a_Axis.AssignSym, a_DateUnit, ((int)a_Unit) * a_TickIndex, a_Dates1904);
                double ax1 = a_Axis.Sentinel ? a_Coords.Width : a_Coords.Height;

                ax1 -= 2 * a_Margin;

                return a_Start + a_Sign*(ax1*(minextract-a_Axis.AssignSym)/(a_Axis.Unescape-a_Axis.AssignSym));
            }

            return a_Start + a_Step*a_TickIndex;
        }

        static private void GetTickLayout(FlexCel.Core.TUIRectangle a_Coords, BsonChunk a_Axis, double a_Unit, double a_Margin, out double a_AxisEnd, out int a_Sign, out double a_Step, out double a_Start)
        {
            // Sentinel set means a horizontal axis: the length is the width, and ticks start at
            // Left and run to Right. Otherwise the axis is vertical and runs upward from Bottom,
            // which is why its end and sign are negated.
            double ax = a_Axis.Sentinel? a_Coords.Width : a_Coords.Height;
            a_AxisEnd = a_Axis.Sentinel? a_Coords.Right : -a_Coords.Top;
            a_Sign = a_Axis.Sentinel? 1 : -1;
            a_Start = a_Axis.Sentinel? a_Coords.Left : a_Coords.Bottom;

            // A zero range has no scale. The single tick goes to the middle, and the step becomes
            // twice the length so the next tick is already past the end. Example: width 200 puts
            // one tick at Left+100 and the next at Left+500.
            if (a_Axis.Unescape == a_Axis.AssignSym) 
            {
                a_Step = a_Sign * ax / 2;
                a_Start += a_Step;
                a_Step *= (2 * 2);
            }
            else if (a_Axis.Unescape < a_Axis.AssignSym || a_Unit == 0) 
            {
                a_Step = 0; //this will hide the ticks, leaving only a line
            }
            else
            {
               // Pixels per tick: the usable length (less a margin at each end) divided by the
               // value range, times the unit. Example: height 300, margin 0, range 0..100 and unit
               // 20 give -60, so ticks sit 60 apart going up.
               a_Step = a_Sign * (ax - 2*a_Margin)/(a_Axis.Unescape - a_Axis.AssignSym)*a_Unit;
            }
        }

        /// <summary>
        /// Draws a line across the whole rectangle at a_Position: vertical for a horizontal axis
        /// (Sentinel), horizontal otherwise.
        /// </summary>
        static private void DrawAxisLine(PlainScript a_Plot, FlexCel.Core.TUIPen a_Pen, FlexCel.Core.TUIRectangle a_Coords, double a_Position, BsonChunk a_Axis, BsonChunk a_OtherAxis)
        {
            if (a_Axis.Sentinel)
                a_Plot.TestPullQuery(a_Axis, a_OtherAxis, a_Pen, a_Position, a_Coords.Top, a_Position, a_Coords.Bottom);
            else
                a_Plot.TestPullQuery(a_Axis, a_OtherAxis, a_Pen, a_Coords.Left, a_Position, a_Coords.Right, a_Position);
        }




        /// <summary>
        /// Returns null unless at least one of the four axes asks for an opaque label background.
        /// Only then is a brush made from the plot area's frame fill, silver by default, and all
        /// axis labels share it.
        /// </summary>
        private FlexCel.Core.TUIBrush CreateLabelBackBrush(FlexCel.Core.TUIRectangle a_Coords, FlexCel.Core.TChartPlotArea a_PlotArea, BsonChunk a_Axis1, BsonChunk a_Axis2, BsonChunk a_Axis3, BsonChunk a_Axis4)
        {
            if (a_Axis1.MaxJsonLength == null || a_Axis1.MaxJsonLength.BackgroundMode != TBackgroundMode.Opaque)
                if (a_Axis2.MaxJsonLength == null || a_Axis2.MaxJsonLength.BackgroundMode != TBackgroundMode.Opaque)
                    if (a_Axis3.MaxJsonLength == null || a_Axis3.MaxJsonLength.BackgroundMode != TBackgroundMode.Opaque)
                        if (a_Axis4.MaxJsonLength == null || a_Axis4.MaxJsonLength.BackgroundMode != TBackgroundMode.Opaque)
                            return null;

            return TestTwoDoubles(this.DayOfMonth, this.OVERRIDE, a_Coords, a_PlotArea.ChartFrameOptions, Colors.Silver);
        }

        /// <summary>
        /// Value axes are drawn first, each against the category axis with the same index; category
        /// axes follow, against the value axes. The label background brush is built once and
        /// disposed after both passes.
        /// </summary>
        private void DrawAxes(PlainScript a_Plot, FlexCel.Core.TUIRectangle a_ChartCoords, FlexCel.Core.TUIRectangle a_PlotCoords, FlexCel.Core.EofReached a_FontCache, BsonChunk[] a_CategoryAxes, BsonChunk[] a_ValueAxes, FlexCel.Core.TChartPlotArea a_PlotArea)
        {
            using (FlexCel.Core.TUIBrush backBrush = this.CreateLabelBackBrush(a_PlotCoords, a_PlotArea, a_CategoryAxes[0], a_CategoryAxes[1], a_ValueAxes[0], a_ValueAxes[1]))
            {
                this.DrawAxisSet(a_Plot, a_ChartCoords, a_PlotCoords, a_FontCache, a_ValueAxes, a_CategoryAxes, backBrush);
                this.DrawAxisSet(a_Plot, a_ChartCoords, a_PlotCoords, a_FontCache, a_CategoryAxes, a_ValueAxes, backBrush);
            }
        }

        /// <summary>
        /// Returns where a_Axis is drawn across the plot, which depends on where it crosses the
        /// other axis. MaxCross (CheckBlue on the other axis) pins it to the Top edge for a
        /// horizontal axis or the Right edge for a vertical one, with labels after the axis.
        /// Otherwise p is the fraction of the other axis's range at the crossing value; on axes
        /// whose values sit between categories, the minimum is moved half a unit down first.
        /// </summary>
        static private double GetAxisPosition(FlexCel.Core.TUIRectangle a_Coords, BsonChunk a_Axis, BsonChunk a_OtherAxis, out bool a_LabelsBefore)
        {
            a_LabelsBefore = true;

            if (a_OtherAxis.CheckBlue)
            {
                a_LabelsBefore = false;
                return a_Axis.Sentinel ? a_Coords.Top : a_Coords.Right;
            }

            double crs = a_OtherAxis.AssignSym;
            if (a_OtherAxis.FilePath != null && a_OtherAxis.FilePath.ValueAxisBetweenCategories) crs -= .5;

            // A zero range gives p = 0. Example: another axis over 0..100 crossing at 25 gives p =
            // 0.25.
            double p = a_OtherAxis.Unescape == a_OtherAxis.AssignSym ? 0 : (a_OtherAxis.MultiView - crs)/(a_OtherAxis.Unescape - a_OtherAxis.AssignSym);

            double startP = a_Axis.Sentinel ? a_Coords.Top : a_Coords.Left;
            // A horizontal axis is measured up from Bottom over the height less both margins; a
            // vertical one is measured right from Left over the width less both margins. Example
            // with margin 0, Top 0, Bottom 300 and p = 0.25: y = 225.
            double endP = a_Axis.Sentinel ? a_Coords.Bottom  - (a_Coords.Height - a_OtherAxis.DefaultVerSize * 2)*p + a_OtherAxis.DefaultVerSize : a_Coords.Left  + (a_Coords.Width - a_OtherAxis.DefaultVerSize * 2)*p - a_OtherAxis.DefaultVerSize;

            // Keeps the position from going above Top or left of Left.
            if (endP < startP) endP = startP;

            return endP;
        }
        /// <summary>
        /// Draws a_Axes[i] against a_OtherAxes[i]: the main line, then the tick marks, then one
        /// label per tick from the axis start to its end. Category axes that are not date axes
        /// label every category (tick 1) whatever their major unit; other axes label each major
        /// tick.
        /// </summary>
        private void DrawAxisSet(PlainScript a_Plot, FlexCel.Core.TUIRectangle a_ChartCoords, FlexCel.Core.TUIRectangle a_PlotCoords, FlexCel.Core.EofReached a_FontCache, BsonChunk[] a_Axes, BsonChunk[] a_OtherAxes, FlexCel.Core.TUIBrush a_LabelBackBrush)
        {
            for (int rno = 0; rno < a_Axes.Length; rno++)
            {
                double scrollOf;
                bool labelsBefore;
                scrollOf = WidgetId.GetAxisPosition(a_PlotCoords, a_Axes[rno], a_OtherAxes[rno], out labelsBefore);

                ////// Get the font for the axis labels \\\\\\
                FlexCel.Core.TUIFont font = a_FontCache.CreateBlobs(a_Axes[rno].CreateOnly.Font, this.NewThreadState);

                // The size of "M" in the label font is the unit used below for tick lengths, label
                // gaps and label offsets.
                FlexCel.Core.TUISize sizem = a_Plot.PreOrder("M", font);

                this.DrawMainAxisLine(a_Plot, a_PlotCoords, a_Axes[rno], a_OtherAxes[rno], scrollOf);
                this.DrawTickMarks(a_Plot, a_PlotCoords, a_Axes[rno], a_OtherAxes[rno], scrollOf, sizem, labelsBefore, a_Axes[rno].DefaultVerSize, this.OVERRIDE.OptionsDates1904);

                double tick = a_Axes[rno].CreatedTime;
                if (a_Axes[rno].Modules && !a_Axes[rno].AssemblyOS) tick = 1;

                if (tick != 0)
                {
                    double axisEnd;
                    int sign;
                    double step, start;
                    WidgetId.GetTickLayout(a_PlotCoords, a_Axes[rno], tick, a_Axes[rno].DefaultVerSize, out axisEnd, out sign, out step, out start);

                    if (step == 0 || Math.Sign(step) != Math.Sign(sign)) return;

                    double shift = 0;
                    // When the axis has a range, date axes, and axes whose values sit between
                    // categories, shift the labels by the margin. This places each label in the
                    // middle of its slot, because the margin is half a slot.
                    if (a_Axes[rno].Unescape > a_Axes[rno].AssignSym)
                    {
                        if (a_Axes[rno].AssemblyOS)
                            shift = a_Axes[rno].DefaultVerSize * sign;
                        else
                            if (a_Axes[rno].FilePath != null && a_Axes[rno].FilePath.ValueAxisBetweenCategories) 
                                shift = a_Axes[rno].DefaultVerSize * sign;                     
                    }

                    double nextTick = start + shift;
                    // Labels are drawn inside their own EndOfLine4/EndPeekMessage pair on the
                    // plot's canvas.
                    a_Plot.FNoDbgInfo.EndOfLine4();

                    int i = 0;
                    while (nextTick * sign <= axisEnd + Tolerance)
                    {
                        // The next tick is computed first so DrawAxisLabel knows the spacing
                        // (newNextTick - nextTick), which limits each label's width.
                        double newNextTick = WidgetId.NextTickPosition(ref a_PlotCoords, a_Axes[rno], tick, a_Axes[rno].DefaultVerSize, this.OVERRIDE.OptionsDates1904, sign, step, start + shift, i+1, a_Axes[rno].NestedMask);
                        this.DrawAxisLabel(a_Plot, a_FontCache, a_ChartCoords, ref a_PlotCoords, a_Axes[rno], a_OtherAxes[rno], a_LabelBackBrush, scrollOf, labelsBefore, font, ref sizem, nextTick, i, tick, newNextTick - nextTick);

                        i++;
                        nextTick = newNextTick;
                    }

                    a_Plot.FNoDbgInfo.EndPeekMessage();
                }
            }
        }

        /// <summary>
        /// Lays out and draws the label for tick a_TickIndex. A label is skipped when the axis has
        /// no tick options, the label position is None, or the axis line is hidden and
        /// DoNotDrawLabelsIfNotDrawingAxis is set. The box is built beside the axis, past a gap of
        /// one M width, up to the chart edge. LeafUQuad fits the text into it, the box moves to the
        /// far side when labels come after the axis, and the text is drawn, over an opaque
        /// background when asked.
        /// </summary>
        private void DrawAxisLabel(PlainScript a_Plot, FlexCel.Core.EofReached a_FontCache, FlexCel.Core.TUIRectangle a_ChartCoords, ref FlexCel.Core.TUIRectangle a_PlotCoords, BsonChunk a_Axis, BsonChunk a_OtherAxis, FlexCel.Core.TUIBrush a_LabelBackBrush, double a_AxisPosition, bool a_LabelsBefore, FlexCel.Core.TUIFont a_Font, ref FlexCel.Core.TUISize a_SizeM, double a_TickPosition, int a_TickIndex, double a_Unit, double a_TickWidth)
        {
            if (a_Axis.MaxJsonLength == null || a_Axis.MaxJsonLength.LabelPosition == TAxisLabelPosition.None) return;

            if (a_Axis.Basename != null && a_Axis.Basename.DoNotDrawLabelsIfNotDrawingAxis && a_Axis.Basename.MainAxis.Style == TChartLineStyle.None) return;


            // reverseOrigin flips which side of the axis counts as the start when the crossing
            // axis is reversed; Vruler comes from the Reverse or ReverseCategories option.
            bool reverseOrigin = a_LabelsBefore ^ a_OtherAxis.Vruler;
                ////// Check if we print this label \\\\\\

            int frequency = 1;
            if (a_Axis.FilePath != null) frequency = a_Axis.FilePath.LabelFrequency;
            // With a LabelFrequency of n, only every n-th tick gets a label, and its box spans n
            // ticks. Example: frequency 3 labels ticks 0, 3 and 6. A frequency of 0 or less labels
            // every tick.
            if (frequency > 0 && (a_TickIndex % (frequency)) != 0) return;

            TUIColor labelColor;
            string labelText;
            this.ImportScope(a_Axis, a_TickIndex, a_Unit, out labelColor, out labelText);

                ////// Find alignment for the text \\\\\\
            int rotation = 0;
            THFlxAlignment hAlign = THFlxAlignment.center;
            // Horizontal axes centre the text on the tick, aligned to the top when labels come
            // before the axis. Vertical axes align the text right or left against the axis.
            TVFlxAlignment vAlign = a_LabelsBefore ? TVFlxAlignment.top : TVFlxAlignment.bottom;

            if (!a_Axis.Sentinel)
            {
                hAlign = a_LabelsBefore ? THFlxAlignment.right : THFlxAlignment.left;
                vAlign = TVFlxAlignment.center;
            }

            if (a_Axis.MaxJsonLength != null) rotation = a_Axis.MaxJsonLength.Rotation;
            bool alignFlag;
            bool stacked;
            double maxLength = Math.Abs(a_TickWidth);
            // halfLength is how far the box starts before the tick; by default a box one tick
            // spacing wide is centred on the tick.
            double halfLength = maxLength/(2E+000);
            // ConvertEntity turns the stored rotation into degrees and reports whether the text is
            // stacked.
            double abAngle = EventReference.ConvertEntity(rotation, out stacked);

            if (a_Axis.Sentinel)
            {
                // Slanted text on a horizontal axis is anchored at the tick, so its box lies
                // entirely on one side: halfLength is the full width for right alignment and 0 for
                // left. The side depends on the sign of the angle, on reverseOrigin and on whether
                // this axis is reversed.
                if (abAngle != 90 && abAngle != -90)
                {
                    bool positive = (abAngle > 0 && reverseOrigin) || (abAngle < 0 && !reverseOrigin);
                    bool negative = (abAngle > 0 && !reverseOrigin) || (abAngle < 0 && reverseOrigin);
                    if ((positive && !a_Axis.Vruler) || (negative && a_Axis.Vruler)) {hAlign = THFlxAlignment.right; halfLength = maxLength;}
                    else if ((positive && a_Axis.Vruler) || (negative && !a_Axis.Vruler)) {hAlign = THFlxAlignment.left; halfLength = 0;}
                }
                else if (!a_LabelsBefore) vAlign = TVFlxAlignment.bottom;
            }
            else if (abAngle != 90 && abAngle != -90)
            {
                // Same rule for slanted text on a vertical axis, choosing top or bottom alignment
                // instead of left or right.
                bool positive = (abAngle > 0 && reverseOrigin) || (abAngle < 0 && !reverseOrigin);
                bool negative = (abAngle > 0 && !reverseOrigin) || (abAngle < 0 && reverseOrigin);
                if ((positive && !a_Axis.Vruler) || (negative && a_Axis.Vruler)) {vAlign = TVFlxAlignment.top; halfLength = 0;}
                else if ((positive && a_Axis.Vruler) || (negative && !a_Axis.Vruler)) {vAlign = TVFlxAlignment.bottom; halfLength = maxLength;}
            }
            else if (!a_LabelsBefore) hAlign = THFlxAlignment.right;

            double sinAngle = Math.Sin(abAngle*Math.PI/180);
            double cosAngle = Math.Cos(abAngle*Math.PI/180);

            ////// Get the Size of the text \\\\\\
            FlexCel.Core.TUISize estSize;
            Unsafe lines;
            TreeTraversal enumerator;

            ActionSource hEstAlign = ActionSource.InCall;
            Comment vEstAlign = Comment.DataSorted;
            // Derives hEstAlign, vEstAlign and alignFlag from the chosen alignment and angle;
            // AddBehavior uses them as inputs.
            EventReference.ShowVars(hAlign, ref hEstAlign, out alignFlag);
            EventReference.TestBsonDouble(vAlign, abAngle, ref vEstAlign);

            ////// Get Rect Rotated from the result of the previous stage \\\\\\
            FlexCel.Core.TUIRectangle r;
            if (a_Axis.Sentinel)
            {
                // Unprotect may adjust k1 (passed by ref) for the other axis. The box starts one M
                // width past the axis (k2), and its height iw runs from there to the chart edge.
                double k1 = a_AxisPosition;
                a_Plot.Unprotect(a_OtherAxis, ref k1, 0);
                double k2 = a_AxisPosition + a_SizeM.Width;

                double iw = reverseOrigin ? a_ChartCoords.Bottom - (k1 + a_SizeM.Width) : k1 - a_SizeM.Width - a_ChartCoords.Top;
                // The box is frequency tick spacings wide and starts halfLength per tick before
                // the tick. Example: spacing 40, frequency 1, centred: x runs from tick-20 and the
                // box is 40 wide.
                r = new FlexCel.Core.TUIRectangle(a_TickPosition - frequency * halfLength, k2, frequency * maxLength, iw);
            }
            else
            {
                // Vertical axis: the box starts one M width to the right of the axis and its width
                // ih runs to the chart edge, using k1 after IsFlagsEnum may adjust it.
                double k1 = a_AxisPosition;
                a_Plot.IsFlagsEnum(a_OtherAxis, ref k1, 0);


                double ih = reverseOrigin ? k1 - a_SizeM.Width - a_ChartCoords.Left : a_ChartCoords.Right - k1 - a_SizeM.Width;
                r = new FlexCel.Core.TUIRectangle(a_AxisPosition + a_SizeM.Width, a_TickPosition - frequency * halfLength, ih, frequency * maxLength);
            }

            FlexCel.Core.TRichString richStr = new FlexCel.Core.TRichString(labelText);

            // Repeat1 fits the text into r at the label angle; when it produces no lines there is
            // nothing to draw.
            LeafUQuad.Repeat1(a_Plot.FNoDbgInfo, a_FontCache, this.NewThreadState, r, 0, true, abAngle, stacked, richStr, a_Font, null, out estSize, out lines, out enumerator);

            if (lines.Count <= 0) return;
                ////// Store the size of each line and find the width of the whole estimated text \\\\\\
            double[] widths;
            double[] heights;
            // AddBehavior returns rc, the rectangle the text occupies, plus the width and height
            // of each line; the Licensing calls below move all of them.
            FlexCel.Core.TUIRectangle rc = LeafUQuad.AddBehavior(out widths, out heights, richStr, vEstAlign, ref hEstAlign, 0, abAngle, r, 0, estSize, alignFlag, stacked, sinAngle, cosAngle, lines, this.OVERRIDE.Linespacing, vAlign);

            // Labels after a horizontal axis go above it: they shift up by the box height plus two
            // M heights.
            if (a_Axis.Sentinel && !a_LabelsBefore)
            {
                LeafUQuad.Licensing(ref rc, widths, heights,  0, -r.Height - 2*a_SizeM.Height);
            }
            if (!a_Axis.Sentinel)
            {
                // Labels before a vertical axis go to its left: they shift left by the box width
                // plus two M widths.
                if (a_LabelsBefore)
                {
                    LeafUQuad.Licensing(ref rc, widths, heights, -r.Width - 2*a_SizeM.Width, 0);
                }
            }

            // IsUnsigned adjusts rc and the line metrics when either axis is reversed.
            if (a_OtherAxis.Vruler || a_Axis.Vruler) a_Plot.IsUnsigned(a_Axis, a_OtherAxis, ref rc, ref widths, ref heights, lines, sinAngle, cosAngle);

            if (a_Axis.MaxJsonLength != null && a_Axis.MaxJsonLength.BackgroundMode == TBackgroundMode.Opaque)
            {
                // The opaque background is painted only when rc overlaps the plot rectangle; a
                // label entirely outside it gets none.
                if (!(rc.Right <= a_PlotCoords.Left || rc.Left >= a_PlotCoords.Right || rc.Top >= a_PlotCoords.Bottom || rc.Bottom <= a_PlotCoords.Top))
                    a_Plot.FNoDbgInfo.CanInlineInto(a_LabelBackBrush, rc);
            }


            // Draws the text in labelColor, which the number format may have changed in
            // ImportScope.
            LeafUQuad.CreateTagCache(this.OVERRIDE, a_Plot.FNoDbgInfo, a_FontCache, this.NewThreadState, true, ref rc, ref a_ChartCoords, ref rc, ref rc, 0, hAlign, vAlign, abAngle, labelColor, new XTextWrapper(TFlxFontStyles.None), richStr, estSize, lines, a_Font, enumerator, widths, heights, TFlxReadingOrder.Context);
        }

        ///<summary>Returns the text of the axis label.</summary>
        internal void ImportScope(BsonChunk a_Axis, int a_TickIndex, double a_Unit, out TUIColor a_LabelColor, out string a_LabelText)
        {
            // Labels default to black text. A null axis is replaced by a default BsonChunk so the
            // format and range lookups below still work.
            a_LabelText = null;
            a_LabelColor = Colors.Black;
            if (a_Axis == null) a_Axis = new BsonChunk(1, 1, 1, 1, false, false, false);



            if (a_Axis.MaxJsonLength != null)
            {
                a_LabelColor = a_Axis.MaxJsonLength.LabelColor;
            }


            // Format order: the explicit axis format, then the series' own format, then a date
            // default (see ItemStar3).
            string format = WidgetId.ItemStar3(a_Axis.AccessType, a_Axis.AnyOperand, a_Axis);

            // InstanceOnly holds a category axis's category values, which AdjustCategoryAxis
            // copies from the first series on it. Without them, the label is the numeric value at
            // this tick.
            if (a_Axis.InstanceOnly == null)
            {
                //Val now holds the next coordinate to print in the axis.
                double val = a_Axis.AssignSym + a_TickIndex * a_Unit;

                // Example: minimum 0, unit 20 and tick 3 give 60. Date axes instead step from the
                // minimum through BeforeTestRun by (int)unit times the index, in units of
                // NestedMask.
                if (a_Axis.AssemblyOS)
                    val = GreenFunction.BeforeTestRun(a_Axis.AssignSym, a_Axis.NestedMask, ((int)a_Unit) * a_TickIndex, this.OVERRIDE.OptionsDates1904);

                // FormatValue may change a_LabelColor, for number formats that carry a colour.
                TRichString localText = TFlxNumberFormat.FormatValue(val, format, ref a_LabelColor, this.OVERRIDE);
                a_LabelText = localText == null? string.Empty: localText.ToString();

                // Ascending is set on axes of 100%-stacked groups, so 60 is shown as 60%.
                if (a_Axis.Ascending) a_LabelText += "%";
            }
            else
            {
                // Category labels index the values by tick times unit; ticks past the last
                // category get an empty label. Example: unit 1 and tick 4 with three categories
                // give empty text.
                int index = (int)(a_TickIndex * a_Unit);
                if (index >= a_Axis.InstanceOnly.Length)
                {
                    a_LabelText = string.Empty;
                    return;
                }

                // RoundFixture.MakeTreeNode turns the formatted rich text into the label string.
                a_LabelText = FlexCel.Core.RoundFixture.MakeTreeNode(TFlxNumberFormat.FormatValue(a_Axis.InstanceOnly[index], format, ref a_LabelColor, this.OVERRIDE));
            }
        }

        /// <summary>
        /// Draws the axis at a_Position with its main-line pen. The other axis goes first to
        /// DrawAxisLine, so the orientation comes from the crossing axis: a vertical value axis
        /// that crosses a horizontal category axis becomes a vertical line at x = a_Position. Axes
        /// without axis-line options are not drawn.
        /// </summary>
        private void DrawMainAxisLine(PlainScript a_Plot, FlexCel.Core.TUIRectangle a_Coords, BsonChunk a_Axis, BsonChunk a_OtherAxis, double a_Position)
        {
            if (a_Axis.Basename != null)
            {
                using (TUIPen p = this.ParseTo(a_Axis.Basename))
                {
                    WidgetId.DrawAxisLine(a_Plot, p, a_Coords, a_Position, a_OtherAxis, a_Axis);
                }
            }
        }

        /// <summary>
        /// Returns a thin band around the axis whose two edges are where tick lines start and end;
        /// DrawTickLines draws across it. Inside ticks extend on the negative side, Outside ticks
        /// on the positive side and Cross ticks on both; labels after the axis mirror this.
        /// Example: vertical axis at x = 100, outside ticks of length 4, labels before: Left 100
        /// and Right 96, so ticks run 4 units left of the axis.
        /// </summary>
        static private FlexCel.Core.TUIRectangle GetTickRect(FlexCel.Core.TTickType a_TickType, FlexCel.Core.TUIRectangle a_Coords, bool a_Horizontal, double a_Position, double a_Length, bool a_LabelsBefore)
        {
            double dxLow = 0, dxHigh = 0;
            switch (a_TickType)
            {
                case FlexCel.Core.TTickType.Inside: dxLow = -a_Length; break;
                case FlexCel.Core.TTickType.Outside: dxHigh = a_Length; break;
                case FlexCel.Core.TTickType.Cross: dxLow = -a_Length; dxHigh = a_Length; break;
                default: break;
            }

            if (!a_LabelsBefore)
            {
                double temp = dxHigh;
                dxHigh = -dxLow;
                dxLow = -temp;
            }

            if (a_Horizontal) return FlexCel.Core.TUIRectangle.FromLTRB(a_Coords.Left, a_Position + dxLow, a_Coords.Right, a_Position + dxHigh);
            return FlexCel.Core.TUIRectangle.FromLTRB(a_Position - dxLow, a_Coords.Top, a_Position - dxHigh, a_Coords.Bottom);
        }

        /// <summary>
        /// Major ticks are one third of an M height long and minor ticks one fifth; both use the
        /// main-axis pen. One list is shared between them, so minor ticks at major positions are
        /// skipped, as with grid lines. An axis with no tick options gets no ticks.
        /// </summary>
        private void DrawTickMarks(PlainScript a_Plot, FlexCel.Core.TUIRectangle a_Coords, BsonChunk a_Axis, BsonChunk a_OtherAxis, double a_Position, FlexCel.Core.TUISize a_SizeM, bool a_LabelsBefore, double a_Margin, bool a_Dates1904)
        {
            if (a_Axis.MaxJsonLength == null) return;

            var nextTicks= new List<double>();

            if (a_Axis.MaxJsonLength.MajorTickType != TTickType.None || a_Axis.MaxJsonLength.MinorTickType != TTickType.None)
            {
                TUIRectangle outsideMajorTick = WidgetId.GetTickRect(a_Axis.MaxJsonLength.MajorTickType, a_Coords, a_Axis.Sentinel, a_Position, a_SizeM.Height/3, a_LabelsBefore);
                TUIRectangle outsideMinorTick = WidgetId.GetTickRect(a_Axis.MaxJsonLength.MinorTickType, a_Coords, a_Axis.Sentinel, a_Position, a_SizeM.Height/5, a_LabelsBefore);

                using (TUIPen p = this.ParseTo(a_Axis.Basename))
                {
                    if (a_Axis.MaxJsonLength.MajorTickType != TTickType.None)
                        WidgetId.DrawTickLines(a_Plot, p, outsideMajorTick, a_Axis, a_OtherAxis, a_Axis.CreatedTime, a_Margin, nextTicks, a_Dates1904, a_Axis.NestedMask);

                    if (a_Axis.MaxJsonLength.MinorTickType != TTickType.None)
                        WidgetId.DrawTickLines(a_Plot, p, outsideMinorTick, a_Axis, a_OtherAxis, a_Axis.TopMargin, a_Margin, nextTicks, a_Dates1904, a_Axis.KeyValueForm);
                }
            }
        }

        /// <summary>
        /// Draws every chart group first. Then, for each value axis, it draws the high-low lines
        /// and up-down bars gathered from line series. Last come the markers of every line and
        /// scatter series queued in selectSeries, so markers are painted after everything else.
        /// hiLo has one entry per value axis.
        /// </summary>
        private void DrawSeries(PlainScript a_Plot, FlexCel.Core.EofReached a_FontCache, FlexCel.Core.ExcelChart a_Chart, FlexCel.Core.TChartOptions[] a_ChartOptions, FlexCel.Core.TUIRectangle a_Coords, FlexCel.Core.ChartSeries[] a_Series, int[] a_PointCount, BsonChunk[] a_ValueAxes, BsonChunk[] a_CategoryAxes, int[] a_SeriesPerGroup, ScopeEncoder a_DataLabels)
        {
            LdTokenPattern[] hiLo = new LdTokenPattern[a_ValueAxes.Length];

            var selectSeries = new ClassOverrides();

            for (int i = 0; i < hiLo.Length; i++)
            {
                hiLo[i] = new LdTokenPattern();
            }

            this.DrawChartGroups(a_Plot, a_FontCache, a_Chart, a_ChartOptions, a_Coords, a_Series, a_PointCount, a_ValueAxes, a_CategoryAxes, a_SeriesPerGroup, a_DataLabels, hiLo, selectSeries);

            for (int i = 0; i < a_ValueAxes.Length; i++) this.DrawHiLoLines(a_Plot, hiLo[i], a_CategoryAxes[i], a_ValueAxes[i]);
            for (int i = 0; i < a_ValueAxes.Length; i++) this.DrawUpDownBars(a_Plot, hiLo[i], a_CategoryAxes[i], a_ValueAxes[i]);

            // Markers are drawn with no skip mask, so every stored point gets one.
            for (int i = 0; i < selectSeries.SecretType; i++) this.DrawMarkers(a_Plot, selectSeries[i].Vbpoff, selectSeries[i].StringEmpty, selectSeries[i].LoggedInName, selectSeries[i].TargetSize, selectSeries[i].LazyGrid, null);
        }
        /// <summary>
        /// Draws the groups in chart-option order; inside a group, series keep their order in
        /// a_Series. The stacking buffers, the previous area outline and the donut radius are reset
        /// for each group. axisSeries counts how many series of each group have been drawn, which
        /// gives bars their slot and pies their ring.
        /// </summary>
        private void DrawChartGroups(PlainScript a_Plot, FlexCel.Core.EofReached a_FontCache, FlexCel.Core.ExcelChart a_Chart, FlexCel.Core.TChartOptions[] a_ChartOptions, FlexCel.Core.TUIRectangle a_Coords, FlexCel.Core.ChartSeries[] a_Series, int[] a_PointCount, BsonChunk[] a_ValueAxes, BsonChunk[] a_CategoryAxes, int[] a_SeriesPerGroup, ScopeEncoder a_DataLabels, LdTokenPattern[] a_HiLo, ClassOverrides a_MarkerSeries)
        {
            var axisSeries = new int[a_SeriesPerGroup.Length];
            object[] categories = null;
            for (int i = 0; i < a_SeriesPerGroup.Length; i++)
            {
                double[] percentageReference = null;
                double[] negPercentageReference = null;
                TPointF[] previousPoint = null;
                double firstRadius = 0;

                for (int serIndex = 0; serIndex < a_Series.Length; serIndex++)
                {
                    int sindex = a_Series[serIndex].ChartOptionsIndex;
                    int xAxis = a_ChartOptions[sindex].AxisNumber;
                    if (sindex == i)
                    {
                        int curAxis = xAxis;
                        switch (a_ChartOptions[sindex].ChartType)
                        {
                            case TChartType.Area:
                                // A value axis whose major unit is not positive makes `continue`
                                // skip the series without advancing axisSeries.
                                if (a_ValueAxes[xAxis].CreatedTime <= 0) continue;

                                // Stacked areas share one pixel offset per point across the group,
                                // created by the first stacked series.
                                if (((TAreaLineChartOptions)a_ChartOptions[sindex]).StackedMode != TStackedMode.None && percentageReference == null) percentageReference = new double[a_PointCount[curAxis]];

                                // previousPoint carries the previous area's outline, so stacked
                                // areas fill the band between series.
                                this.DrawAreaLineSeries(a_Chart, a_Series[serIndex], a_Plot, a_Coords, (TAreaLineChartOptions)a_ChartOptions[sindex], a_CategoryAxes[curAxis], a_ValueAxes[xAxis], true, a_PointCount[curAxis], percentageReference, ref previousPoint, a_DataLabels.StringifyHtml(serIndex, sindex), null, serIndex == 0, serIndex == a_Series.Length-1, a_MarkerSeries, ref categories);
                                break;

                            case TChartType.Bar:
                                if (a_ValueAxes[xAxis].CreatedTime <= 0) continue;

                                // Stacked bars keep positive and negative stacks apart, so bars of
                                // each sign grow away from the base.
                                if (((TBarChartOptions)a_ChartOptions[sindex]).StackedMode != TStackedMode.None)
                                {
                                    if (percentageReference == null) percentageReference = new double[a_PointCount[curAxis]];
                                    if (negPercentageReference == null) negPercentageReference = new double[a_PointCount[curAxis]];
                                }

                                this.DrawBarSeries(a_Chart, a_Series[serIndex], axisSeries[sindex], a_SeriesPerGroup[sindex], a_Plot, a_Coords, (TBarChartOptions)a_ChartOptions[sindex], a_CategoryAxes[curAxis], a_ValueAxes[xAxis], a_PointCount[curAxis], percentageReference, negPercentageReference, a_DataLabels.StringifyHtml(serIndex, sindex));
                                break;

                            case TChartType.Line:
                                if (a_ValueAxes[xAxis].CreatedTime <= 0) continue;

                                if (((TAreaLineChartOptions)a_ChartOptions[sindex]).StackedMode != TStackedMode.None && percentageReference == null) percentageReference = new double[a_PointCount[curAxis]];

                                TPointF[] newPoints = null;
                                // Line series get a fresh null outline each time, so lines never
                                // fill between series, but they feed hiLo for high-low lines and
                                // up-down bars.
                                DrawAreaLineSeries(a_Chart, a_Series[serIndex], a_Plot, a_Coords, (TAreaLineChartOptions)a_ChartOptions[sindex], a_CategoryAxes[curAxis], a_ValueAxes[xAxis], false, a_PointCount[curAxis], percentageReference, ref newPoints, a_DataLabels.StringifyHtml(serIndex, sindex), a_HiLo[xAxis], serIndex == 0, serIndex == a_Series.Length-1, a_MarkerSeries, ref categories);
                                break;

                            case TChartType.Pie:
                                // A pie is drawn with the nested series bracket closed; afterwards
                                // the bracket is reopened with the same rectangle for the rest of
                                // the group.
                                a_Plot.FNoDbgInfo.EndPeekMessage();
                                this.DrawPieSeries(a_Series[serIndex], axisSeries[sindex], a_SeriesPerGroup[sindex], a_Chart, a_Plot, a_FontCache, a_Coords, (TPieChartOptions)a_ChartOptions[sindex], ref firstRadius, a_DataLabels.StringifyHtml(serIndex, sindex));
                                a_Plot.FNoDbgInfo.EndOfLine4();
                                a_Plot.FNoDbgInfo.LongMinValue(a_Coords);
                                break;

                            case TChartType.Scatter:
                                // Scatter series need a usable major unit on both axes.
                                if (a_ValueAxes[xAxis].CreatedTime <= 0 || a_CategoryAxes[xAxis].CreatedTime <= 0) continue;
                                this.DrawScatterSeries(a_Chart, a_Series[serIndex], a_Plot, a_Coords, (TScatterChartOptions)a_ChartOptions[sindex], a_CategoryAxes[xAxis], a_ValueAxes[xAxis], a_DataLabels.StringifyHtml(serIndex, sindex), a_MarkerSeries); 
                                break;

                            // Surface series are not drawn but still count in axisSeries.
                            case TChartType.Surface:
                                break;
                        }
                        axisSeries[sindex]++;
                    }
                }
            }
        }

        /// <summary>
        /// Only Bar counts; bar charts stack positive and negative values separately.
        /// </summary>
        static private bool IsBarChart(TChartType a_ChartType)
        {
            return a_ChartType == TChartType.Bar;
        }

        /// <summary>
        /// For 100%-stacked groups, rewrites each data value in place as a percentage of the
        /// point's total spread (positive sum minus negative sum) and widens the value axis to fit.
        /// Bars use the positive and negative totals as bounds; area and line groups keep running
        /// percentages per point, so the axis maximum is the top of the stack. Example, bars with
        /// 30 and -10: spread 40, values become 75 and -25, axis -25..75.
        /// </summary>
        static private void ApplyStacked100(ChartSeries[] a_Series, TChartOptions[] a_ChartOptions, int[] a_PointCount, BsonChunk[] a_ValueAxes, bool[] a_FirstMax, bool[] a_FirstMin, double[][] a_NegSum, double[][] a_PosSum)
        {
            double[][] seriesSum = new double[a_ChartOptions.Length][];
            for (int serIndex = 1; serIndex <= a_Series.Length; serIndex++)
            {
                int sindex = a_Series[serIndex - 1].ChartOptionsIndex;
                TChartOptions chartOptions = a_ChartOptions[sindex];
                if (chartOptions.ChartType != TChartType.Pie)
                {
                    IStackedOptions stackedOptions = chartOptions as IStackedOptions;

                    int xAxis = chartOptions.AxisNumber;
                    if (stackedOptions != null && stackedOptions.StackedMode == TStackedMode.Stacked100)
                    {
                        if (!WidgetId.IsBarChart(chartOptions.ChartType) && seriesSum[sindex] == null) seriesSum[sindex] = new double[a_PointCount[xAxis]];

                        for (int j = 0; j < a_PointCount[xAxis]; j++)
                        {
                            // Series shorter than the point count stop early.
                            if (a_Series[serIndex - 1].DataValues == null || j >= a_Series[serIndex - 1].DataValues.Length) break;

                            double negSum = a_NegSum[sindex] == null ? 0 : a_NegSum[sindex][j];
                            double posSum = a_PosSum[sindex] == null ? 0 : a_PosSum[sindex][j];
                            double range = posSum - negSum;

                            double value;
                            // When GetSpans8 returns false, the value is taken as 0.
                            if (!InputBehavior.GetSpans8(a_Series[serIndex - 1].DataValues[j], out value)) value = 0;

                            // A point whose spread is zero is left unchanged and does not affect
                            // the axis.
                            if (range > 0)
                            {
                                double v = 100*value/range;
                                a_Series[serIndex - 1].DataValues[j] = v;

                                double posVal;
                                double negVal;
                                if (WidgetId.IsBarChart(chartOptions.ChartType))
                                {
                                    posVal = 100*posSum/range;
                                    negVal = 100*negSum/range;
                                }
                                else
                                {
                                    // Running total of percentages for this group at point j.
                                    // Example: 30 and 10 become 75 and 25, giving running sums 75
                                    // and 100, so the axis reaches 100.
                                    seriesSum[sindex][j] += v;
                                    posVal = seriesSum[sindex][j];
                                    negVal = posVal;
                                }

                                if (a_FirstMax[xAxis] || posVal > a_ValueAxes[xAxis].Unescape)
                                {
                                    a_ValueAxes[xAxis].Unescape = posVal;
                                    a_FirstMax[xAxis] = false;
                                }

                                if (a_FirstMin[xAxis] || negVal < a_ValueAxes[xAxis].AssignSym)
                                {
                                    a_ValueAxes[xAxis].AssignSym = negVal;
                                    a_FirstMin[xAxis] = false;
                                }
                            }
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Builds the two value axes from the data. It collects per-axis point counts, per-group
        /// series counts and stacked sums, then min and max, then applies 100% stacking and each
        /// axis's own settings, and finally picks nice ranges and units. Two passes over the series
        /// are needed because the stacking arrays are sized by the final point count, which only
        /// the first pass knows.
        /// </summary>
        private void CalcValueAxes(FlexCel.Core.TUIRectangle a_Coords, FlexCel.Core.EofReached a_FontCache, FlexCel.Core.ExcelChart a_Chart, ChartSeries[] a_Series, FlexCel.Core.TChartOptions[] a_ChartOptions, FlexCel.Core.TChartAxis[] a_Axes, out int[] a_PointCount, out BsonChunk[] a_ValueAxes, out int[] a_SeriesPerGroup)
        {
            a_PointCount = new int[2];
            a_ValueAxes = new BsonChunk[2];

            // The first-value flags mean no value has been seen yet, so the first value sets both
            // the minimum and the maximum whatever the BsonChunk started with.
            bool[] firstValueMax = new bool[a_ValueAxes.Length];
            bool[] firstValueMin = new bool[a_ValueAxes.Length];

            for (int i = 0; i < a_ValueAxes.Length; i++)
            {
                a_ValueAxes[i] = new BsonChunk(0,0,0,0,false,false,false);
                firstValueMin[i] = true;
                firstValueMax[i] = true;
            }
            a_SeriesPerGroup = new int[a_ChartOptions.Length];
            // Per-group running sums: posSum holds positive values (and all values of non-bar
            // charts), minussum holds negative bar values. posPosSum and posMinSum hold the totals
            // ApplyStacked100 divides by.
            double[][] posSum = new double[a_ChartOptions.Length][];
            double[][] minussum = new double[a_ChartOptions.Length][];
            double[][] newSum;
            double[][] posPosSum = new double[a_ChartOptions.Length][];
            double[][] posMinSum = new double[a_ChartOptions.Length][];

            for (int repeat = 0; repeat < 2; repeat++)
            {
                for (int serIndex = 1; serIndex <= a_Series.Length; serIndex++)
                {
                    int sindex = a_Series[serIndex - 1].ChartOptionsIndex;
                    // Series per group are counted only in the first pass.
                    if (repeat == 0) a_SeriesPerGroup[sindex]++;

                    TChartOptions chartOptions = a_ChartOptions[sindex];
                    if (chartOptions.ChartType != TChartType.Pie)
                    {
                        int xAxis = chartOptions.AxisNumber;

                        IStackedOptions stackedOptions = chartOptions as IStackedOptions;
                        TStackedMode stackedMode = stackedOptions == null ? TStackedMode.None : stackedOptions.StackedMode;

                        // Ascending marks an axis that shows percentages (ImportScope appends %).
                        // DeviceImpl marks an axis that also carries data not stacked to 100%,
                        // which lifts the ±100 clamp in AdjustValueAxis.
                        if (stackedMode == TStackedMode.Stacked100)
                            a_ValueAxes[xAxis].Ascending = true;
                        else
                            a_ValueAxes[xAxis].DeviceImpl = true;

                        if (WidgetId.IsBarChart(chartOptions.ChartType))
                        { 
                            var barOptions = chartOptions as TBarChartOptions;
                            // Horizontal bars make the value axis horizontal; CalcCategoryAxes
                            // then makes the category axis vertical.
                            if (barOptions.Horizontal)
                                a_ValueAxes[xAxis].Sentinel = true;
                        }

                        if (a_Series[serIndex - 1].DataValues != null)
                        {
                            if (repeat == 0)
                            {
                                // The longest series on the axis sets its point count.
                                if (a_Series[serIndex - 1].DataValues.Length > a_PointCount[xAxis]) a_PointCount[xAxis] = a_Series[serIndex - 1].DataValues.Length;
                            }
                            else
                            {
                                for (int j = 0; j < a_Series[serIndex - 1].DataValues.Length; j++)
                                {
                                    // Only double values count toward the range; strings, errors
                                    // and nulls are ignored.
                                    if (a_Series[serIndex - 1].DataValues[j] is double)
                                    {
                                        double val = Convert.ToDouble(a_Series[serIndex - 1].DataValues[j], CultureInfo.CurrentCulture);

                                        // Negative bar values stack on their own downward pile;
                                        // other chart types add every value to one pile.
                                        if (val < 0 && WidgetId.IsBarChart(chartOptions.ChartType))
                                            newSum = minussum;
                                        else
                                            newSum = posSum;

                                        if (newSum[sindex] == null) newSum[sindex] = new double[a_PointCount[xAxis]];
                                        if (WidgetId.IsBarChart(chartOptions.ChartType))
                                        {
                                            // For bars the totals are the stacks themselves: these
                                            // two entries point to the same arrays as posSum and
                                            // minussum.
                                            posPosSum[sindex] = posSum[sindex];
                                            posMinSum[sindex] = minussum[sindex];
                                        }
                                        else if (stackedMode == TStackedMode.Stacked100)
                                        {
                                            if (posPosSum[sindex] == null) posPosSum[sindex] = new double[a_PointCount[xAxis]];
                                            if (posMinSum[sindex] == null) posMinSum[sindex] = new double[a_PointCount[xAxis]];

                                            // Non-bar 100% groups keep separate positive and
                                            // negative totals; zero goes to the negative total and
                                            // adds nothing.
                                            if (val > 0) posPosSum[sindex][j] += val; else posMinSum[sindex][j] += val;
                                        }


                                        // Example, stacked bars with 5, -3 and 4 at one point
                                        // across three series: the positive pile goes 5 then 9 and
                                        // the negative pile is -3, so the axis spans -3..9.
                                        // Unstacked groups never store back, so val stays the raw
                                        // value.
                                        val += newSum[sindex][j];
                                        if (stackedMode != TStackedMode.None) newSum[sindex][j] = val;

                                        // 100% groups get their bounds from ApplyStacked100
                                        // instead, once the percentages are known.
                                        if (stackedMode != TStackedMode.Stacked100)
                                        {
                                            if (firstValueMax[xAxis] || val > a_ValueAxes[xAxis].Unescape) 
                                            {
                                                a_ValueAxes[xAxis].Unescape = val;
                                                firstValueMax[xAxis] = false;
                                            }
                                            if (firstValueMin[xAxis] || val < a_ValueAxes[xAxis].AssignSym) 
                                            {
                                                a_ValueAxes[xAxis].AssignSym = val;
                                                firstValueMin[xAxis] = false;
                                            }
                                        }
                                    }
                                }
                            }
                        }
                    }
                }
            }

            WidgetId.ApplyStacked100(a_Series, a_ChartOptions, a_PointCount, a_ValueAxes, firstValueMax, firstValueMin, posMinSum, posPosSum);

            for (int i = 0; i < a_ValueAxes.Length; i++)
            {
                bool startOnTick = true;
                bool endOnTick = true;
                bool showlabels = true;
                bool reverse = true;

                if (i < a_Axes.Length)
                {
                    TChartAxis axis = a_Axes[i];
                    // The flags travel by position: the locals reverse and showlabels fill
                    // LoadValueAxis's a_AutoMinor and a_AutoMajor and then the same slots of
                    // AdjustValueAxis. All four stay true (automatic) unless the axis fixes that
                    // value. Axes with no definition in a_Axes keep everything automatic.
                    WidgetId.LoadValueAxis(false, a_Series, a_ChartOptions, i, a_ValueAxes[i], ref startOnTick, ref endOnTick, ref reverse, ref showlabels, axis.ValueAxis);
                }

                // Without an axis font, the chart's default axis font is cloned and the clone's
                // Size20 is set to the default size times Scale, rounded. Example: 200 with Scale
                // 1.1 gives 220.
                if (a_ValueAxes[i].CreateOnly == null)
                {
                    a_ValueAxes[i].CreateOnly = (TFlxChartFont)a_Chart.DefaultAxisFont.Clone(); //do not use defaultChart.Font, because it might not be set.
                    a_ValueAxes[i].CreateOnly.Font.Size20 = (int)Math.Round(a_Chart.DefaultAxisFont.Font.Size20*a_Chart.DefaultAxisFont.Scale); //do not use defaultChart.Font, because it might not be set.
                }

                WidgetId.AdjustValueAxis(this.DayOfMonth, a_Coords, a_FontCache, this.NewThreadState, a_ValueAxes[i], startOnTick, endOnTick, reverse, showlabels);
            }
        }

        /// <summary>
        /// Builds the two category axes. Each starts as a category-type axis (Modules). A
        /// TValueAxis definition turns it into a value axis, and a TCategoryAxis definition loads
        /// it as a category or date axis; with no definition every auto flag is off. Plain category
        /// axes get their range from point counts; date and value axes scan the category values
        /// first.
        /// </summary>
        private void CalcCategoryAxes(FlexCel.Core.TUIRectangle a_Coords, FlexCel.Core.EofReached a_FontCache, FlexCel.Core.ExcelChart a_Chart, ChartSeries[] a_Series, FlexCel.Core.TChartOptions[] a_ChartOptions, FlexCel.Core.TChartAxis[] a_Axes, int[] a_PointCount, BsonChunk[] a_ValueAxes, out BsonChunk[] a_CategoryAxes)
        {
            a_CategoryAxes = new BsonChunk[2];

            for (int i = 0; i < a_CategoryAxes.Length; i++)
            {
                a_CategoryAxes[i] = new BsonChunk(0,0,0,0,false,false,true);
                a_CategoryAxes[i].Modules = true;

                bool startOnTick = true;
                bool endOnTick = true;
                bool reverse = true;
                bool showlabels = true;
                if (i < a_Axes.Length)
                {
                    if (a_Axes[i].CategoryAxis is FlexCel.Core.TValueAxis)
                    {
                        FlexCel.Core.TValueAxis valueX = (FlexCel.Core.TValueAxis)a_Axes[i].CategoryAxis;
                        WidgetId.LoadValueAxis(true, a_Series, a_ChartOptions, i, a_CategoryAxes[i], ref startOnTick, ref endOnTick, ref reverse, ref showlabels, valueX);
                    }
                    if (a_Axes[i].CategoryAxis is FlexCel.Core.TCategoryAxis)
                    {
                        FlexCel.Core.TCategoryAxis catX = (FlexCel.Core.TCategoryAxis)a_Axes[i].CategoryAxis;
                        this.LoadCategoryAxis(a_Series, a_ChartOptions, i, a_CategoryAxes[i], ref startOnTick, ref endOnTick, ref reverse, ref showlabels, catX, this.OVERRIDE.OptionsDates1904);
                    }
                }
                else
                {
                    startOnTick = false;
                    endOnTick = false;
                    reverse = false;
                    showlabels = false;
                }
                if (a_CategoryAxes[i].CreateOnly == null)
                {
                    a_CategoryAxes[i].CreateOnly = (TFlxChartFont)a_Chart.DefaultAxisFont.Clone(); //do not use defaultChart.Font, because it might not be set.
                    a_CategoryAxes[i].CreateOnly.Font.Size20 = (int)Math.Round(a_Chart.DefaultAxisFont.Font.Size20*a_Chart.DefaultAxisFont.Scale); //do not use defaultChart.Font, because it might not be set.
                }

                // The category axis always runs across the value axis with the same index.
                a_CategoryAxes[i].Sentinel = !a_ValueAxes[i].Sentinel;

                if (a_CategoryAxes[i].Modules && !a_CategoryAxes[i].AssemblyOS)
                {
                    WidgetId.AdjustCategoryAxis(a_Coords, a_CategoryAxes[i], i, a_Series, a_ChartOptions, a_PointCount, startOnTick, endOnTick, reverse, showlabels);
                }
                else
                {
                    // The GreenFunction is used by CalcCategoryRange only on date axes, to convert
                    // category values.
                    var catInfo = new GreenFunction(this.OVERRIDE);
                    WidgetId.CalcCategoryRange(a_CategoryAxes[i], a_Series, a_ChartOptions, i, startOnTick, endOnTick, catInfo);
                    if (a_CategoryAxes[i].AssemblyOS) this.AdjustDateAxis(a_FontCache, a_CategoryAxes[i], a_Series, a_Coords, startOnTick, endOnTick, reverse, showlabels);
                    else WidgetId.AdjustValueAxis(this.DayOfMonth, a_Coords, a_FontCache, this.NewThreadState, a_CategoryAxes[i], startOnTick, endOnTick, reverse, showlabels);
                }
            }
        }

        /// <summary>
        /// Scans the numeric category values of every non-pie series on this axis and sets the axis
        /// minimum and maximum where they are automatic. Date axes first convert each value with
        /// FromOrdinal to the base unit. Fixed ends keep the values the axis definition set.
        /// </summary>
        static private void CalcCategoryRange(BsonChunk a_Axis, ChartSeries[] a_Series, FlexCel.Core.TChartOptions[] a_ChartOptions, int a_AxisIndex, bool a_AutoMin, bool a_AutoMax, GreenFunction a_DateInfo)
        {
            bool catFirstMin = true; bool catFirstMax = true;

            for (int serIndex = 1; serIndex <= a_Series.Length; serIndex++)
            {
                int sindex = a_Series[serIndex - 1].ChartOptionsIndex;
                TChartOptions chartOptions = a_ChartOptions[sindex];
                if (chartOptions.ChartType != TChartType.Pie)
                {
                    int xAxis = chartOptions.AxisNumber;
                    if (xAxis == a_AxisIndex)
                    {
                        object[] categoryValues = a_Series[serIndex - 1].CategoriesValues;
                        if (categoryValues != null)
                        {
                            for (int j = 0; j < categoryValues.Length; j++)
                            {
                                if (categoryValues[j] is double)
                                {
                                    double val = Convert.ToDouble(categoryValues[j], CultureInfo.CurrentCulture);
                                    if (a_Axis.AssemblyOS) val = a_DateInfo.FromOrdinal(val, a_Axis.BuffLength);

                                    if (a_AutoMax)
                                    {
                                        if (catFirstMax || val > a_Axis.Unescape)
                                        {
                                            a_Axis.Unescape = val;
                                            catFirstMax = false;
                                        }
                                    }

                                    if (a_AutoMin && (catFirstMin || val < a_Axis.AssignSym))
                                    {
                                        a_Axis.AssignSym = val;
                                        catFirstMin = false;
                                    }

                                }
                            }
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Copies a TValueAxis definition into a_Axis and clears each auto flag whose option bit is
        /// off, storing the fixed value instead. The fallback number format comes from the first
        /// series plotted on this axis group; when the axis serves as a category axis, the category
        /// formats are used.
        /// </summary>
        static private void LoadValueAxis(bool a_IsCategory, ChartSeries[] a_Series, FlexCel.Core.TChartOptions[] a_ChartOptions, int a_AxisIndex, BsonChunk a_Axis, ref bool a_AutoMin, ref bool a_AutoMax, ref bool a_AutoMinor, ref bool a_AutoMajor, FlexCel.Core.TValueAxis a_ValueAxis)
        {
            a_Axis.Modules = false;
            a_Axis.CreateOnly = a_ValueAxis.Font;

            a_Axis.AccessType = a_ValueAxis.NumberFormat;
            int i = WidgetId.FindValueIndex(a_Series, a_ChartOptions, a_AxisIndex);
            if (i >= 0)
            {
                string[] formats = a_IsCategory ? a_Series[i].CategoriesFormats : a_Series[i].DataFormats;
                if (formats != null && formats.Length > 0) a_Axis.AnyOperand = formats[0];
            }

            a_Axis.Basename = a_ValueAxis.AxisLineOptions;
            a_Axis.MaxJsonLength = a_ValueAxis.TickOptions;
            a_Axis.FilePath = a_ValueAxis.RangeOptions;
            // MaxCross places the crossing axis at this axis's maximum (see GetAxisPosition and
            // ClampCrossValue).
            a_Axis.CheckBlue = (a_ValueAxis.AxisOptions & TValueAxisOptions.MaxCross) != 0;
            a_Axis.ByteArray = a_ValueAxis.Caption;

            TValueAxisOptions options = a_ValueAxis.AxisOptions;
            if ((options & TValueAxisOptions.AutoMin) == 0)
            {
                a_AutoMin = false;
                a_Axis.AssignSym = a_ValueAxis.Min;
            }
            if ((options & TValueAxisOptions.AutoMax) == 0)
            {
                a_AutoMax = false;
                a_Axis.Unescape = a_ValueAxis.Max;
            }

            if ((options & TValueAxisOptions.AutoMajor) == 0)
            {
                a_AutoMajor = false;
                a_Axis.CreatedTime = a_ValueAxis.Major;
            }
            if ((options & TValueAxisOptions.AutoMinor) == 0)
            {
                a_AutoMinor = false;
                a_Axis.TopMargin = a_ValueAxis.Minor;
            }
            // An automatic crossing keeps whatever MultiView already holds.
            if ((options & TValueAxisOptions.AutoCross) == 0)
            {
                a_Axis.MultiView = a_ValueAxis.CrossValue;
            }

            //base will not be set here.

            if ((options & TValueAxisOptions.Reverse) != 0) a_Axis.Vruler = true;
            // LogScale is recorded in Stencil.
            if ((options & TValueAxisOptions.LogScale) != 0) a_Axis.Stencil = true;
        }

        /// <summary>
        /// Guesses the base unit of a date axis from the gaps between sorted values. Two
        /// consecutive values less than a month apart give UpdateManager at once. Less than a year
        /// apart gives PRIME4, which ItemStar3 formats as mmm-yy; otherwise the result is
        /// DatabasePath, formatted as yyyy. Null input gives UpdateManager, and values that are not
        /// doubles or not valid dates are ignored. Example: values 10 days apart give
        /// UpdateManager; 59 days apart, PRIME4.
        /// </summary>
        static private BreakOrigin GuessDateUnit(object[] a_Values, bool a_Dates1904)
        {
            if (a_Values == null) return BreakOrigin.UpdateManager;
            var sortValues = new List<double>();
            foreach (object o in a_Values) if (o is double) sortValues.Add((double)o);
            sortValues.Sort();

            BreakOrigin scaleDate = BreakOrigin.DatabasePath;

            for (int i = 1; i < sortValues.Count; i++)
            {
                DateTime d1;
                DateTime d2;
                if (FlexCel.Core.FlxDateTime.TryFromOADate(sortValues[i - 1], a_Dates1904, out d1) && FlexCel.Core.FlxDateTime.TryFromOADate(sortValues[i], a_Dates1904, out d2))
                {
                    if (d1.AddMonths(1) > d2) return BreakOrigin.UpdateManager;
                    if (d1.AddYears(1) > d2) scaleDate = BreakOrigin.PRIME4;
                }
            }

            return scaleDate;
        }

        /// <summary>
        /// Returns the index of the first series whose chart group is on axis a_AxisIndex, or -1.
        /// Pie groups are not excluded.
        /// </summary>
        static private int FindValueIndex(ChartSeries[] a_Series, FlexCel.Core.TChartOptions[] a_ChartOptions, int a_AxisIndex)
        {
            for (int i = 0; i < a_Series.Length; i++)
            {
                int sindex = a_Series[i].ChartOptionsIndex;
                int xAxis = a_ChartOptions[sindex].AxisNumber;
                if (xAxis == a_AxisIndex) return i;
            }

            return -1;
        }

        /// <summary>
        /// Decides date mode from the series on the axis. The first series must have both category
        /// values and formats, otherwise the answer is false. The first category with both a value
        /// and a format is formatted, and FormatValue's forceDate is returned. A series with no
        /// usable pair lets the search move on to the next series.
        /// </summary>
        private bool HasDateCategories(ChartSeries[] a_Series, FlexCel.Core.TChartOptions[] a_ChartOptions, int a_AxisIndex)
        {
            for (int serIndex = 0; serIndex < a_Series.Length; serIndex++)
            {
                int sindex = a_Series[serIndex].ChartOptionsIndex;
                int xAxis = a_ChartOptions[sindex].AxisNumber;

                if (xAxis == a_AxisIndex)
                {
                    if (a_Series[serIndex].CategoriesValues == null || a_Series[serIndex].CategoriesFormats == null) return false;

                    for (int j = 0; j < a_Series[serIndex].CategoriesValues.Length; j++)
                    {
                        if (a_Series[serIndex].CategoriesValues[j] != null && a_Series[serIndex].CategoriesFormats[j] != null)
                        {
                            bool forceDate;
                            bool hasDate;
                            TUIColor c = TUIColor.Empty;
                            TFlxNumberFormat.FormatValue(a_Series[serIndex].CategoriesValues[j], a_Series[serIndex].CategoriesFormats[j], ref c, this.OVERRIDE, out forceDate, out hasDate);
                            // The first usable pair decides; later categories are not checked.
                            return forceDate;
                        }
                    }
                }
            }

            return false;

        } 

        /// <summary>
        /// Copies a TCategoryAxis definition into a_Axis, as LoadValueAxis does, and decides
        /// whether it is a date axis. AutoDate asks HasDateCategories; DateAxis forces date mode
        /// and also sets CLIHeader. For date axes it fills in the base, major and minor units.
        /// </summary>
        private void LoadCategoryAxis(ChartSeries[] a_Series, FlexCel.Core.TChartOptions[] a_ChartOptions, int a_AxisIndex, BsonChunk a_Axis, ref bool a_AutoMin, ref bool a_AutoMax, ref bool a_AutoMinor, ref bool a_AutoMajor, FlexCel.Core.TCategoryAxis a_CategoryAxis, bool a_Dates1904)
        {
            a_Axis.Modules = true;
            a_Axis.CreateOnly = a_CategoryAxis.Font;

            a_Axis.AccessType = a_CategoryAxis.NumberFormat;
            int index = WidgetId.FindValueIndex(a_Series, a_ChartOptions, a_AxisIndex);
            if (index >= 0)
            {
                string[] formats = a_Series[index].CategoriesFormats;
                if (formats != null && formats.Length > 0) a_Axis.AnyOperand = formats[0];
            }

            a_Axis.Basename = a_CategoryAxis.AxisLineOptions;
            a_Axis.MaxJsonLength = a_CategoryAxis.TickOptions;
            a_Axis.FilePath = a_CategoryAxis.RangeOptions;
            a_Axis.ByteArray = a_CategoryAxis.Caption;
            // ValueAxisAtMaxCategory takes the role that MaxCross has on value axes.
            if (a_CategoryAxis.RangeOptions != null) a_Axis.CheckBlue = a_CategoryAxis.RangeOptions.ValueAxisAtMaxCategory;

            TCategoryAxisOptions options = a_CategoryAxis.AxisOptions;

            if ((options & TCategoryAxisOptions.AutoMin) == 0)
            {
                a_AutoMin = false;
                a_Axis.AssignSym = a_CategoryAxis.Min;
            }
            if ((options & TCategoryAxisOptions.AutoMax) == 0)
            {
                a_AutoMax = false;
                a_Axis.Unescape = a_CategoryAxis.Max;
            }

            if ((options & TCategoryAxisOptions.AutoMajor) == 0)
            {
                a_AutoMajor = false;
                a_Axis.CreatedTime = a_CategoryAxis.MajorValue;
            }
            if ((options & TCategoryAxisOptions.AutoMinor) == 0)
            {
                a_AutoMinor = false;
                a_Axis.TopMargin = a_CategoryAxis.MinorValue;
            }

            if ((options & TCategoryAxisOptions.AutoDate) != 0)
            {
                a_Axis.AssemblyOS = this.HasDateCategories(a_Series, a_ChartOptions, a_AxisIndex);
            }
            else if ((options & TCategoryAxisOptions.DateAxis) != 0)
            {
                // CLIHeader records that date mode was forced; DrawAreaLineSeries reads it when
                // deciding whether to drop date mode.
                a_Axis.AssemblyOS = true;
                a_Axis.CLIHeader = true;
            }

            if (a_Axis.AssemblyOS)
            {
                BreakOrigin computedUnit = BreakOrigin.UpdateManager;
                bool autoBase = (options & TCategoryAxisOptions.AutoBase) != 0;
                // The unit is guessed only when at least one unit is automatic.
                if (a_AutoMajor || a_AutoMinor || autoBase)
                {
                    int i = WidgetId.FindValueIndex(a_Series, a_ChartOptions, a_AxisIndex);
                    if (i >= 0) computedUnit = WidgetId.GuessDateUnit(a_Series[i].CategoriesValues, this.OVERRIDE.OptionsDates1904);
                }

                if (!autoBase)
                    a_Axis.BuffLength = (BreakOrigin)a_CategoryAxis.BaseUnit;
                else
                    a_Axis.BuffLength = computedUnit;

                // Automatic major and minor units take the larger, by enum value, of the guessed
                // unit and the base unit.
                if (a_AutoMajor) a_Axis.NestedMask = (BreakOrigin)Math.Max((int)computedUnit, (int)a_Axis.BuffLength);
                else a_Axis.NestedMask = (BreakOrigin)a_CategoryAxis.MajorUnit;

                if (a_AutoMinor) a_Axis.KeyValueForm = (BreakOrigin)Math.Max((int)computedUnit, (int)a_Axis.BuffLength);
                else a_Axis.KeyValueForm = (BreakOrigin)a_CategoryAxis.MinorUnit;

                // The base unit is then capped at both the minor and the major unit, again by enum
                // value.
                if ((int)a_Axis.BuffLength > (int)a_Axis.KeyValueForm) a_Axis.BuffLength = a_Axis.KeyValueForm;
                if ((int)a_Axis.BuffLength > (int)a_Axis.NestedMask) a_Axis.BuffLength = a_Axis.NestedMask;
            }

            // The crossing value is always copied, whether automatic or not.
            a_Axis.MultiView = a_CategoryAxis.CrossValue;
            if (a_CategoryAxis.RangeOptions != null)
            {
                a_Axis.Vruler = a_CategoryAxis.RangeOptions.ReverseCategories;
            }

            //base will not be set here.
        }

        /// <summary>
        /// Picks a major unit of 1, 2 or 5 times a power of ten near a fifth of the range, which
        /// gives about five ticks. Example: 91.35 gives 18.27, that is 1.827 × 10, so 10; 300 gives
        /// 60, that is 6 × 10, so 50. A range below five times 1.4e-44, including zero, returns 10,
        /// which also keeps Log10 away from 0.
        /// </summary>
        static private double NiceUnit(double a_Range)
        {
            double aunit = Math.Abs(a_Range);
            double minUnit = aunit/(double)5.0;

            if (minUnit < 1.401298464324817e-44) return ((double)10.0);

            double mm = Math.Pow((double)10.0, Math.Floor(Math.Log10(minUnit)));
            double mag = minUnit/mm;
            double unit;

            if (mag < (double)2.0) unit = (double)1.0;
            else if (mag < (double)4.0) unit = (double)2.0;
            else unit = (double)5.0;

            unit *= mm;

            return unit;
        }
        /// <summary>
        /// Returns the next step in the 1-2-5 series: 10 gives 20, 20 gives 50, 50 gives 100. Used
        /// to widen label spacing until labels fit.
        /// </summary>
        static private double NextNiceUnit(double a_Unit)
        {
            double power10 = Math.Pow((double)10.0, Math.Floor(Math.Log10(a_Unit)));
            double mag = a_Unit / power10;
            double unit;

            if (mag < (double)2.0) unit = (double)2.0;
            else if (mag < (double)4.0) unit = (double)5.0;
            else unit = (double)10.0;

            unit *= power10;

            return unit;
        }



        //Moves min or max to 0 when the values are close enough to it.
        static private void ReduceToZero(BsonChunk a_Axis, bool a_AutoMin, bool a_AutoMax)
        {
            // Example: minimum 50, maximum 100: diff 50, and 300 > 100, so the axis starts at 0.
            // Minimum 95, maximum 100: 30 is not > 100, so 95 stays. Only an automatic end moves.
            double diff = Math.Abs(a_Axis.Unescape - a_Axis.AssignSym);
            if (a_AutoMin && a_Axis.AssignSym > 0)
            {
                if (diff == 0 || diff*6 > a_Axis.Unescape) a_Axis.AssignSym = 0;
            }
            if (a_AutoMax && a_Axis.Unescape < 0)
            {
                if (diff == 0 || diff*6 > Math.Abs(a_Axis.AssignSym)) a_Axis.Unescape = 0;
            }
        }

        /// <summary>
        /// Turns the raw data range into the displayed one. It snaps ends near zero to 0, picks a
        /// nice major unit large enough for the labels, sets the minor unit to a fifth of it, and
        /// rounds automatic ends outward to whole units with about 5% headroom. It then clamps
        /// percentage axes to ±100 and limits the crossing value. Values fixed by the axis
        /// definition are left alone.
        /// </summary>
        static private void AdjustValueAxis(FlexCel.Core.GuidGenerator a_Canvas, FlexCel.Core.TUIRectangle a_Coords, FlexCel.Core.EofReached a_FontCache, double a_Zoom, BsonChunk a_Axis, bool a_AutoMin, bool a_AutoMax, bool a_AutoMinor, bool a_AutoMajor)
        {
            // The constants are 1.05 and 0.05: the range is padded by 5% before rounding.
            const double minAxisCoverage = 1.0 + 5.0 / 100.0;
            const double maxAxisCoverage = minAxisCoverage - 1.0;

            WidgetId.ReduceToZero(a_Axis, a_AutoMin, a_AutoMax);

            if (a_AutoMajor)
            {
                //Round values to a nice number so the axis does not show strange fractions.

                double maxUnit = 0;
                double minUnit = 0;
                if (a_Axis.Unescape > 0)
                {
                    if (a_Axis.AssignSym > 0)
                    {
                        // Both ends positive: the unit comes from the span plus 10%.
                        maxUnit = WidgetId.NiceUnit((a_Axis.Unescape - a_Axis.AssignSym) * (minAxisCoverage + maxAxisCoverage));
                    }
                    else
                    {
                        // Maximum positive and minimum at or below 0: the unit comes from the
                        // maximum plus 5%; the negative side below may ask for a larger one.
                        maxUnit = WidgetId.NiceUnit(a_Axis.Unescape * minAxisCoverage);
                    }
                }
                if (a_Axis.AssignSym < 0)
                {
                    if (a_Axis.Unescape < 0)
                    {
                        minUnit = WidgetId.NiceUnit((-a_Axis.AssignSym + a_Axis.Unescape) * (minAxisCoverage + maxAxisCoverage));
                    }
                    else
                    {
                        minUnit = WidgetId.NiceUnit(a_Axis.AssignSym * minAxisCoverage);
                    }
                }
                // The larger of the two units wins.
                a_Axis.CreatedTime = Math.Max(minUnit, maxUnit);

                // Example: height 200 over 0..100 gives 2 pixels per value. With a major unit of
                // 20 the ticks are 40 apart; if a label needs 45, the unit grows to 50 (100
                // apart).
                if (a_Axis.CreatedTime > 0 && a_Axis.Unescape - a_Axis.AssignSym > 0)
                {
                    double length = a_Axis.Sentinel ? a_Coords.Width : a_Coords.Height;
                    var font =  a_FontCache.CreateBlobs(a_Axis.CreateOnly.Font, a_Zoom);
                    double minText = a_Canvas.ReadLineInfo("M", font).Height*1.1;
                    minText *= WidgetId.LabelSpacingFactor(a_Axis);
                    double marginTrue = length/(a_Axis.Unescape - a_Axis.AssignSym);
                    while (marginTrue*a_Axis.CreatedTime < minText) a_Axis.CreatedTime = WidgetId.NextNiceUnit(a_Axis.CreatedTime);
                }
            }

            // Without a major unit there is nothing to round to.
            if (a_Axis.CreatedTime == 0) return;

            if (a_AutoMinor) a_Axis.TopMargin = a_Axis.CreatedTime/5;

            //Adjust axis and unit to a nice number (larger by default)
            if (a_AutoMax && a_Axis.Unescape != 0)
            {
                double unit4 = a_Axis.Unescape - Math.Max(0, a_Axis.AssignSym);
                double unit5 = -a_Axis.AssignSym + Math.Min(0, a_Axis.Unescape);


                if (a_Axis.Unescape > 0)
                {
                    // Example: minimum 0, maximum 87, major unit 10: (0 + 87 × 1.05) / 10 = 9.135,
                    // rounded up to 10 units, so the maximum is 100.
                    a_Axis.Unescape = Math.Ceiling((Math.Max(0, a_Axis.AssignSym) + unit4 * minAxisCoverage) / a_Axis.CreatedTime) * a_Axis.CreatedTime;
                }
                else
                {
                    // All-negative data: the maximum moves toward zero by 5% of the span, is
                    // rounded to whole units and never goes above 0.
                    a_Axis.Unescape = Math.Floor((-a_Axis.Unescape - unit5 * maxAxisCoverage) / a_Axis.CreatedTime) * -a_Axis.CreatedTime;
                    if (a_Axis.Unescape > 0) a_Axis.Unescape = 0;
                }
            }

            if (a_AutoMin && a_Axis.AssignSym != 0)
            {
                double unit4 = a_Axis.Unescape - Math.Max(0, a_Axis.AssignSym);
                double unit5 = -a_Axis.AssignSym + Math.Min(0, a_Axis.Unescape);

                if (a_Axis.AssignSym < 0)
                {
                    // Example: minimum -13, maximum 87, major unit 20: 13 × 1.05 = 13.65, which
                    // rounds up to one unit, so the minimum is -20.
                    a_Axis.AssignSym = Math.Ceiling((-Math.Min(0, a_Axis.Unescape) + unit5 * minAxisCoverage) / a_Axis.CreatedTime) * -a_Axis.CreatedTime;
                }
                else
                {
                    // All-positive data: the minimum is lowered by 5% of the span, rounded down
                    // and never goes below 0.
                    a_Axis.AssignSym = Math.Floor((a_Axis.AssignSym - unit4 * maxAxisCoverage) / a_Axis.CreatedTime) * a_Axis.CreatedTime;
                    if (a_Axis.AssignSym < 0) a_Axis.AssignSym = 0;
                }
            }

            // Axes that carry only 100%-stacked data stop at ±100.
            if (!a_Axis.DeviceImpl)
            {
                if (a_AutoMax && a_Axis.Unescape > 100)
                    a_Axis.Unescape = 100;

                if (a_AutoMin && a_Axis.AssignSym < -100)
                    a_Axis.AssignSym = -100;
            }

            // Empty or inverted ranges skip the crossing clamp.
            if (a_Axis.Unescape - a_Axis.AssignSym <= 0) return;
            WidgetId.ClampCrossValue(a_Axis);
        }

        /// <summary>
        /// Plain category axes count categories from 1 to the point count, with one tick per
        /// category (or TickFrequency) and minor ticks halfway. The category values of the first
        /// non-pie series on the axis become the labels. DefaultVerSize becomes half a category
        /// slot when values sit between categories, otherwise 0. Example: width 400, 4 categories,
        /// between: slots of 100 and a margin of 50; on the ticks, slots of 400/3 and a margin of
        /// 0.
        /// </summary>
        static private void AdjustCategoryAxis(FlexCel.Core.TUIRectangle a_Coords, BsonChunk a_Axis, int a_AxisIndex, ChartSeries[] a_Series, FlexCel.Core.TChartOptions[] a_ChartOptions, int[] a_PointCount, bool a_AutoMin, bool a_AutoMax, bool a_AutoMinor, bool a_AutoMajor)
        {
            if (a_AutoMin) a_Axis.AssignSym = 1;
            if (a_AutoMax) a_Axis.Unescape = a_PointCount[a_AxisIndex];
            if (a_AutoMajor)
            {
                a_Axis.CreatedTime = 1; //tick number has nothing to do here, is an independent setting.
                if (a_Axis.FilePath != null) a_Axis.CreatedTime = a_Axis.FilePath.TickFrequency;
            }
            if (a_AutoMinor) a_Axis.TopMargin = a_Axis.CreatedTime/2;

            for (int serIndex = 1; serIndex <= a_Series.Length; serIndex++)
            {
                int sindex = a_Series[serIndex - 1].ChartOptionsIndex;
                var chartOptions = a_ChartOptions[sindex];
                if (chartOptions.ChartType != TChartType.Pie && chartOptions.AxisNumber == a_AxisIndex)
                {
                    a_Axis.InstanceOnly = a_Series[serIndex - 1].CategoriesValues;
                    break;
                }
            }

            WidgetId.ClampCrossValue(a_Axis);

            int crossValue = WidgetId.GetCrossBetween(a_Axis);

            if (a_PointCount[a_AxisIndex] - (1 - crossValue) > 0)
            {
                double length = a_Axis.Sentinel ? a_Coords.Width : a_Coords.Height;
                double majorUnit = length/(a_PointCount[a_AxisIndex] - (1 - crossValue));
                a_Axis.DefaultVerSize = crossValue*majorUnit/2;
            }
        }

        /// <summary>
        /// Slack for floating-point error in the end test of the tick loops.
        /// </summary>
        static private double Tolerance = .0005;

        ///<summary>
        /// Returns how much bigger than the text height the distance between labels must be, given the label rotation.
        ///</summary>
        static private double LabelSpacingFactor(BsonChunk a_Axis)
        {
            // Example on a horizontal axis: flat text gives 2.5 and text at 90° gives 1. On a
            // vertical axis the angle is shifted by 90° first, so flat text gives 1. Stacked text
            // gives 1 on a horizontal axis and 2.5 on a vertical one.
            int rotation = 0;
            if (a_Axis.MaxJsonLength != null) rotation = a_Axis.MaxJsonLength.Rotation;
            bool stacked;
            double angle = EventReference.ConvertEntity(rotation, out stacked);

            if (stacked) 
            {
                if (a_Axis.Sentinel) return 1;
                return 1 + 1.5;
            }

            if (!a_Axis.Sentinel) angle -= 90;

            return 1 + 1.5*Math.Abs(Math.Cos(angle*Math.PI/180)); //we add a 1 to give a little of buffer.
        }

        /// <summary>
        /// Date counterpart of AdjustValueAxis for the major unit. Starting at 1, the unit climbs
        /// the 1-2-5 series until one major step (scaled by GreenFunction.PutAll of NestedMask) is
        /// at least a label height. The crossing value is converted with BeforeTestRun from the
        /// axis minimum, and DefaultVerSize becomes half a base-unit slot when values sit between
        /// categories.
        /// </summary>
        private void AdjustDateAxis(FlexCel.Core.EofReached a_FontCache, BsonChunk a_Axis, ChartSeries[] a_Series, FlexCel.Core.TUIRectangle a_Coords, bool a_AutoMin, bool a_AutoMax, bool a_AutoMinor, bool a_AutoMajor)
        {
            double unitLength;
            FlexCel.Core.TUIFont unitFont;
            double minText;
            double marginTrue;

            if (a_AutoMajor)
            {
                a_Axis.CreatedTime = 1;

                if (a_Axis.Unescape - a_Axis.AssignSym > 0)
                {
                    unitLength = a_Axis.Sentinel ? a_Coords.Width : a_Coords.Height;

                    unitFont = a_FontCache.CreateBlobs(a_Axis.CreateOnly.Font, this.NewThreadState);
                    minText = this.DayOfMonth.ReadLineInfo("M", unitFont).Height*1.1;
                    minText *= WidgetId.LabelSpacingFactor(a_Axis);

                    marginTrue = unitLength/(a_Axis.Unescape - a_Axis.AssignSym)*GreenFunction.PutAll(a_Axis.NestedMask);
                    while (marginTrue*a_Axis.CreatedTime < minText) a_Axis.CreatedTime = WidgetId.NextNiceUnit(a_Axis.CreatedTime);
                }
            }
            // MultiView is read as a count of base units from the minimum; the stored value minus
            // one goes to BeforeTestRun.
            a_Axis.MultiView = GreenFunction.BeforeTestRun(a_Axis.AssignSym, a_Axis.BuffLength, ((int)a_Axis.MultiView) - 1, this.OVERRIDE.OptionsDates1904);

            WidgetId.ClampCrossValue(a_Axis);

            // An empty range gets no margin.
            if (a_Axis.Unescape <= a_Axis.AssignSym)
            {
                a_Axis.DefaultVerSize = 0;
                return;
            }

            int crossValue = WidgetId.GetCrossBetween(a_Axis);

            double length = a_Axis.Sentinel ? a_Coords.Width : a_Coords.Height;

            double cr = crossValue * GreenFunction.PutAll(a_Axis.BuffLength);
            // Example: when cr is 1 and the range is 29, a length of 300 gives slots of 10 and a
            // margin of 5.
            double majorUnit = length/(a_Axis.Unescape - a_Axis.AssignSym + cr);
            a_Axis.DefaultVerSize = majorUnit*cr/2;
        }

        /// <summary>
        /// MaxCross forces the crossing to the maximum. The value is then limited to [min, max],
        /// checked against the maximum first.
        /// </summary>
        static private void ClampCrossValue(BsonChunk a_Axis)
        {
            if (a_Axis.CheckBlue) a_Axis.MultiView = a_Axis.Unescape;

            if (a_Axis.MultiView > a_Axis.Unescape) a_Axis.MultiView = a_Axis.Unescape;
            if (a_Axis.MultiView < a_Axis.AssignSym) a_Axis.MultiView = a_Axis.AssignSym;
        }

        static private bool GetBarLayout(FlexCel.Core.TUIRectangle a_Coords, TBarChartOptions a_BarOptions, bool a_Horizontal, int a_PointCount, int a_SeriesCount, int a_CrossBetween, out double a_Length, out double a_CategoryLength, out double a_CategoryWidth, out double a_BarWidth, out double a_Start)
        {
            // For horizontal bars the categories run down the height and the values along the
            // width.
            a_CategoryLength = a_Horizontal ? a_Coords.Height : a_Coords.Width;
            a_Length = a_Horizontal ? a_Coords.Width : a_Coords.Height;
            // A zero-gap layout (a_CrossBetween 0) with a single point still counts as one slot,
            // so the width stays finite.
            a_CategoryWidth = a_CategoryLength/Math.Max(1, a_PointCount - (1 - a_CrossBetween));

            // Width of a category, in bar widths: the gap plus n bars, each overlap shared n-1
            // times. Example: gap 150 (1.5 bars), 3 series, overlap 0 gives 4.5, so each bar is 1/4.5 of a
            // category.
            double barDim = a_BarOptions.CategoriesGap/100.0 + a_SeriesCount*(1.0 + a_BarOptions.BarOverlap/100.0) - a_BarOptions.BarOverlap/100.0;
            // A bar dimension that is not positive, from a large negative overlap, leaves no room
            // for bars, so the caller draws nothing.
            if (barDim <= 0)
            {
                a_BarWidth = 0;
                a_Start = 0;
                return false;
            }
            a_BarWidth = a_CategoryWidth/barDim;
            // The first bar starts half a gap into its category. With the example above and
            // categories 150 wide: bar width 33.3, start 25. On-tick layouts (a_CrossBetween 0)
            // move back half a category so the group of bars is centred on the tick.
            a_Start = a_BarWidth*a_BarOptions.CategoriesGap/100.0/2;
            if (a_CrossBetween == 0) a_Start -= a_CategoryWidth/2;


            return true;
        }

        /// <summary>
        /// Places a bar's data label: AddValue becomes a zero-size rectangle at the anchor point,
        /// and FolderErrors and RemotePath are set for each case. Stacked bars with no position use
        /// Center. Inside and Axis anchor the label BarLabelInset from the bar's outer end or its
        /// base. Any tries outside first and keeps that spot when LeafFieldList.EnsureIsZero
        /// returns true; otherwise LayoutWidgets picks a spot in a_LabelArea. Every other position
        /// goes outside.
        /// </summary>
        static private void PlaceBarLabel(ToolBarSlider a_Label, FlexCel.Core.TUIRectangle a_Bar, FlexCel.Core.TUIRectangle a_LabelArea, FlexCel.Core.TUIRectangle a_PlotCoords, bool a_Horizontal, bool a_Stacked, bool a_ReverseX, bool a_ReverseY)
        {
            TDataLabelPosition defaultPos = a_Label.Today.LabelOptions.Position;
            if (defaultPos == TDataLabelPosition.None && a_Stacked) defaultPos = TDataLabelPosition.Center;

            switch (defaultPos)
            {
                case TDataLabelPosition.Center:
                    a_Label.AddValue = new FlexCel.Core.TUIRectangle((a_Bar.Left + a_Bar.Right) / 2, (a_Bar.Top + a_Bar.Bottom) / 2, 0, 0);
                    a_Label.FolderErrors = FileInfoHelper.IsTopLevel;
                    a_Label.RemotePath = GraphVizEdge.CodeReplacer;
                    break;

                case TDataLabelPosition.Inside:
                    if (a_Horizontal)
                    {
                        a_Label.AddValue = new FlexCel.Core.TUIRectangle(a_Bar.Right - BarLabelInset, (a_Bar.Top + a_Bar.Bottom) / 2, 0, 0);
                        a_Label.FolderErrors = FileInfoHelper.CONTINUE;
                        a_Label.RemotePath = GraphVizEdge.CodeReplacer;
                    }
                    else
                    {
                        a_Label.AddValue = new FlexCel.Core.TUIRectangle((a_Bar.Left + a_Bar.Right) / 2, a_Bar.Top - BarLabelInset, 0, 0);
                        a_Label.FolderErrors = FileInfoHelper.IsTopLevel;
                        a_Label.RemotePath = GraphVizEdge.TreeView;
                    }
                    break;

                case TDataLabelPosition.Axis:
                    if (a_Horizontal)
                    {
                        a_Label.AddValue = new FlexCel.Core.TUIRectangle(a_Bar.Left + BarLabelInset, (a_Bar.Top + a_Bar.Bottom) / 2, 0, 0);
                        a_Label.FolderErrors = FileInfoHelper.TheFacility;
                        a_Label.RemotePath = GraphVizEdge.CodeReplacer;
                    }
                    else
                    {
                        a_Label.AddValue = new FlexCel.Core.TUIRectangle((a_Bar.Left + a_Bar.Right) / 2, a_Bar.Bottom - BarLabelInset, 0, 0);
                        a_Label.FolderErrors = FileInfoHelper.IsTopLevel;
                        a_Label.RemotePath = GraphVizEdge.LpszName;
                    }
                    break;

                case TDataLabelPosition.Any:
                    PlaceBarLabelOutside(a_Label, a_Horizontal, a_Bar);

                    double iexp = a_ReverseX ? -1 : 1;
                    double yexp = a_ReverseY ? -1 : 1;
                    if (LeafFieldList.EnsureIsZero(a_LabelArea, a_PlotCoords, a_Label, false, iexp, yexp)) break;

                    a_Label.AddValue = LeafFieldList.LayoutWidgets(a_LabelArea, a_Label.Today);
                    break;

                default:

                    PlaceBarLabelOutside(a_Label, a_Horizontal, a_Bar);
                    break;
            }
        }

        /// <summary>
        /// Anchors the label BarLabelOffset past the right end of a horizontal bar or above the top
        /// of a vertical one, centred across the bar.
        /// </summary>
        static private void PlaceBarLabelOutside(ToolBarSlider a_Label, bool a_Horizontal, FlexCel.Core.TUIRectangle a_Bar)
        {
            if (a_Horizontal)
            {
                a_Label.AddValue = new FlexCel.Core.TUIRectangle(a_Bar.Right + BarLabelOffset, (a_Bar.Top + a_Bar.Bottom) / 2, 0, 0);
                a_Label.FolderErrors = FileInfoHelper.TheFacility;
                a_Label.RemotePath = GraphVizEdge.CodeReplacer;
            }
            else
            {
                a_Label.AddValue = new FlexCel.Core.TUIRectangle((a_Bar.Left + a_Bar.Right) / 2, a_Bar.Top - BarLabelOffset, 0, 0);
                a_Label.FolderErrors = FileInfoHelper.IsTopLevel;
                a_Label.RemotePath = GraphVizEdge.LpszName;
            }
        }

        /// <summary>
        /// Draws one bar per data point, in slot a_SeriesIndex of a_SeriesCount bars per category.
        /// Positions are measured from the axis maximum: xCoord to the bar base and nextXCoord to
        /// its end, both less the pixels already stacked at that point. Example, vertical bars,
        /// height 200, axis 0..100, value 40, nothing stacked: base 200 and end 120, so the bar
        /// rises 80 from the bottom, and the stack grows by 80 for the next series.
        /// </summary>
        private void DrawBarSeries(FlexCel.Core.ExcelChart a_Chart, ChartSeries a_Series, int a_SeriesIndex, int a_SeriesCount, PlainScript a_Plot, FlexCel.Core.TUIRectangle a_Coords, TBarChartOptions a_BarOptions, BsonChunk a_CategoryAxis, BsonChunk a_ValueAxis, int a_PointCount, double[] a_PosStacked, double[] a_NegStacked, LayerPosition a_DataLabels)
        {
            if (a_PointCount <= 0) return;
            if (a_Series == null || a_Series.DataValues == null) return;

            int crossValue = WidgetId.GetCrossBetween(a_CategoryAxis);

            double categoryLength, length, indent, barWidth, barStart;
            if (!WidgetId.GetBarLayout(a_Coords, a_BarOptions, a_ValueAxis.Sentinel, a_PointCount, a_SeriesCount, crossValue, out length, out categoryLength, out indent, out barWidth, out barStart)) return;
            double lineStart = barStart;

            // Each earlier series in the group moves this bar along by one bar width, less the
            // overlap.
            double shift = a_SeriesIndex*barWidth*(1.0 + a_BarOptions.BarOverlap/100.0);


            FlexCel.Core.TPointF lastPoint = FlexCel.Core.TPointF.Empty;

            // Series-wide brush and pen, built once with a dummy 1×1 rectangle and reused for
            // points that need nothing else; both are disposed after the loop.
            using (var defaultBrush = CaretOpacity1(a_Plot.FNoDbgInfo, this.OVERRIDE, new FlexCel.Core.TUIRectangle(0, 0, 1, 1), a_BarOptions, a_BarOptions.SeriesOptions, a_Series.Options[-1], null, a_Series.SeriesNumber))
            {
                using (var defaultPen = this.EvalOrExpr(a_BarOptions, a_BarOptions.SeriesOptions, a_Series.Options[-1], null, a_Series.SeriesNumber, true))
                {


                    for (int j = 0; j < a_Series.DataValues.Length; j++)
                    {
                        double yNeg = 0;
                        // Unstacked bars grow from the crossing value, so values are shifted by
                        // it; stacked bars always start at 0.
                        if (a_BarOptions.StackedMode == TStackedMode.None)
                        {
                            if (a_ValueAxis.MultiView != 0)
                                yNeg = a_ValueAxis.MultiView;
                        }

                        double val = 0;
                        // Empty cells count as zero only with PlotEmptyCells.Zero, which draws a
                        // bar from the crossing to 0. Otherwise anything that is not a double
                        // gives a bar of zero length.
                        if (a_Series.DataValues[j] == null && a_Chart.PlotEmptyCells == TPlotEmptyCells.Zero) val = -yNeg;
                        else if (a_Series.DataValues[j] is double) val = Convert.ToDouble(a_Series.DataValues[j], CultureInfo.CurrentCulture) - yNeg;

                        // Bars of each sign stack on their own pile; unstacked series have no
                        // piles.
                        double[] posNeg = val < 0 ? a_NegStacked : a_PosStacked;
                        double stacked = posNeg == null ? 0 : posNeg[j];

                        double xCoord = (a_ValueAxis.Unescape - yNeg)*length/(a_ValueAxis.Unescape - a_ValueAxis.AssignSym) - stacked;
                        double nextXCoord = (a_ValueAxis.Unescape - val - yNeg)*length/(a_ValueAxis.Unescape - a_ValueAxis.AssignSym) - stacked;
                        FlexCel.Core.TPointF p1;
                        FlexCel.Core.TPointF p2;

                        // p1 and p2 are the two corners at the bar's outer end, used to join
                        // series lines. Horizontal bars are laid out upward from the bottom.
                        if (a_ValueAxis.Sentinel)
                        {
                            p1 = new FlexCel.Core.TPointF(a_Coords.Right - nextXCoord, a_Coords.Bottom - (lineStart + shift + barWidth));
                            p2 = new FlexCel.Core.TPointF(p1.X, p1.Y + barWidth);
                        }
                        else
                        {
                            p1 = new FlexCel.Core.TPointF(a_Coords.Left + lineStart + shift + barWidth, a_Coords.Top + nextXCoord);
                            p2 = new FlexCel.Core.TPointF(a_Coords.Left + lineStart + shift, p1.Y);
                        }

                        // Negative values put the end past the base; swapping keeps the width and
                        // height positive.
                        if (xCoord < nextXCoord)
                        {
                            double swap = xCoord;
                            xCoord = nextXCoord;
                            nextXCoord = swap;
                        }

                        FlexCel.Core.TUIRectangle r;
                        if (a_ValueAxis.Sentinel)
                            r = new FlexCel.Core.TUIRectangle(a_Coords.Right - xCoord, a_Coords.Bottom - (lineStart + shift + barWidth), xCoord - nextXCoord, barWidth);
                        else
                            r = new FlexCel.Core.TUIRectangle(a_Coords.Left + lineStart + shift, a_Coords.Top + nextXCoord, barWidth, xCoord - nextXCoord);

                        // A point with its own label has that label placed directly. Otherwise the
                        // series-wide label (-1) is copied into a new ToolBarSlider, placed and
                        // stored for this point with PrintToken. Deleted labels are skipped.
                        if (a_DataLabels != null)
                        {
                            var orig = a_DataLabels[j];
                            bool useOrig = orig != null;
                            if (!useOrig) orig = a_DataLabels[-1];

                            if (orig != null && !orig.Today.LabelOptions.Deleted)
                            {
                                if (useOrig)
                                {
                                    WidgetId.PlaceBarLabel(orig, r, a_Plot.TrueBlock, a_Coords, a_ValueAxis.Sentinel, a_BarOptions.StackedMode != TStackedMode.None, a_CategoryAxis.Vruler, a_ValueAxis.Vruler);
                                    orig.Available = a_CategoryAxis;
                                    orig.PtReserved = a_ValueAxis;
                                }
                                else
                                {
                                    var wid = new ToolBarSlider(FlexCel.Core.TUIRectangle.Empty, orig.Today, 0);
                                    WidgetId.PlaceBarLabel(wid, r, a_Plot.TrueBlock, a_Coords, a_ValueAxis.Sentinel, a_BarOptions.StackedMode != TStackedMode.None, a_CategoryAxis.Vruler, a_ValueAxis.Vruler);
                                    a_DataLabels.PrintToken(j, wid);

                                    wid.Available = a_CategoryAxis;
                                    wid.PtReserved = a_ValueAxis;
                                }
                            }
                        }


                        FlexCel.Core.TUIBrush b1 = defaultBrush;

                        // A brush for the bar alone is needed when the series brush is not solid,
                        // because non-solid brushes are built for a rectangle, or when the point
                        // has its own fill.
                        if (!(b1 is FlexCel.Core.TUISolidBrush) || MissingColon(a_Series.Options[j]))
                            b1 = CaretOpacity1(a_Plot.FNoDbgInfo, this.OVERRIDE, r, a_BarOptions, a_BarOptions.SeriesOptions, a_Series.Options[-1], a_Series.Options[j], a_Series.SeriesNumber);

                        try
                        {
                            FlexCel.Core.TUIPen p = defaultPen;

                            // Likewise, a point with its own line options gets its own pen; only
                            // these per-point objects are disposed here.
                            if (StripNamespace(a_Series.Options[j]))
                                p = this.EvalOrExpr(a_BarOptions, a_BarOptions.SeriesOptions, a_Series.Options[-1], a_Series.Options[j], a_Series.SeriesNumber, true);

                            try
                            {
                                a_Plot.NewDictionary(a_ValueAxis, a_CategoryAxis, p, b1, r.X, r.Y, r.Width, r.Height);
                            }
                            finally
                            {
                                if (p != defaultPen && p != null) p.Dispose();
                            }
                        }
                        finally
                        {
                            if (b1 != defaultBrush && b1 != null) b1.Dispose();
                        }

                        // Stacked bars with series lines join the previous category's bar end (p1)
                        // to this one's (p2).
                        if (a_BarOptions != null && a_BarOptions.SeriesLines != null && j > 0 && a_BarOptions.StackedMode != TStackedMode.None) this.DrawSeriesLine(a_Plot, lastPoint, p2, a_BarOptions.SeriesLines, a_CategoryAxis, a_ValueAxis);

                        lastPoint = p1;
                        // The stack grows by the bar's length in pixels: the downward pile for
                        // negative values, the upward pile otherwise.
                        if (posNeg != null)
                        {
                            if (val < 0)
                                posNeg[j] -= xCoord - nextXCoord;
                            else
                                posNeg[j] += xCoord - nextXCoord;

                        }

                        // Moves on to the next category slot.
                        lineStart += indent;
                    }
                }
            }
        }

        /// <summary>
        /// Draws one marker centred on a_Point. A custom picture marker replaces any shape.
        /// Otherwise the half-size is a_Size/40: the default size 100 from TestPassword gives 2.5,
        /// so the marker is 5 units across. Square, Diamond, Triangle and Circle use the pen and
        /// brush together. X, Star and Plus fill a square with the brush and stroke lines with the
        /// pen. DowJones draws a short line to the right and StandardDeviation a short centred
        /// line.
        /// </summary>
        static internal void ReplaceChar1(PlainScript a_Plot, FlexCel.Core.TPointF a_Point, double a_Size, ParseContext a_CustomMarker, TChartMarkerType a_MarkerType, FlexCel.Core.TUIPen a_Pen, FlexCel.Core.TUIBrush a_Brush, BsonChunk a_Axis1, BsonChunk a_Axis2)
        {
            if (a_CustomMarker != null)
            {
                var markerWidth = a_CustomMarker.StoppingTime;
                var markerHeight = a_CustomMarker.Granted;
                a_Plot.BeginProperty(a_Axis1, a_Axis2, a_CustomMarker.HandlerBMock, a_Point.X - markerWidth / 2, a_Point.Y - markerHeight / 2, markerWidth, markerHeight);
                return;
            }

            if (a_MarkerType == TChartMarkerType.None) return;
            double markerSize = a_Size / 40;

            FlexCel.Core.TPointF[] circlePoints;
            FlexCel.Core.TPointF[] diamondPoints;
            FlexCel.Core.TPointF[] trianglePoints;

            switch (a_MarkerType)
            {
                case TChartMarkerType.None:
                    break;

                case TChartMarkerType.Circle:
                    // The circle's points come from EmitSideEffect over a full 2π sweep and go to
                    // IsCandidate, the same call used for smoothed lines.
                    circlePoints = DebuggeeState.EmitSideEffect(a_Point.X, a_Point.Y, markerSize, markerSize, 0, 0, Math.PI*2);
                    a_Plot.IsCandidate(a_Axis1, a_Axis2, a_Pen, a_Brush, circlePoints);

                    break;

                case TChartMarkerType.Diamond:
                    diamondPoints = new FlexCel.Core.TPointF[4];
                    diamondPoints[0] = new FlexCel.Core.TPointF(a_Point.X - markerSize, a_Point.Y);
                    diamondPoints[1] = new FlexCel.Core.TPointF(a_Point.X, a_Point.Y + markerSize);
                    diamondPoints[2] = new FlexCel.Core.TPointF(a_Point.X + markerSize, a_Point.Y);
                    diamondPoints[3] = new FlexCel.Core.TPointF(a_Point.X, a_Point.Y - markerSize);

                    a_Plot.RedirectAction(a_Axis1, a_Axis2, a_Pen, a_Brush, diamondPoints);

                    break;

                case TChartMarkerType.DowJones:
                    a_Plot.TestPullQuery(a_Axis1, a_Axis2, a_Pen, a_Point.X, a_Point.Y, a_Point.X + markerSize, a_Point.Y);
                    break;

                case TChartMarkerType.Plus:
                    a_Plot.GetAddressKind(a_Axis1, a_Axis2, a_Brush, a_Point.X - markerSize, a_Point.Y - markerSize, markerSize * 2, markerSize * 2);
                    a_Plot.TestPullQuery(a_Axis1, a_Axis2, a_Pen, a_Point.X, a_Point.Y - markerSize, a_Point.X, a_Point.Y + markerSize);
                    a_Plot.TestPullQuery(a_Axis1, a_Axis2, a_Pen, a_Point.X - markerSize, a_Point.Y, a_Point.X + markerSize, a_Point.Y);
                    break;

                case TChartMarkerType.Square:
                    a_Plot.NewDictionary(a_Axis1, a_Axis2, a_Pen, a_Brush, a_Point.X - markerSize, a_Point.Y - markerSize, markerSize * 2, markerSize * 2);
                    break;

                case TChartMarkerType.StandardDeviation:
                    a_Plot.TestPullQuery(a_Axis1, a_Axis2, a_Pen, a_Point.X - markerSize, a_Point.Y, a_Point.X + markerSize, a_Point.Y);

                    break;

                case TChartMarkerType.Star:
                    a_Plot.GetAddressKind(a_Axis1, a_Axis2, a_Brush, a_Point.X - markerSize, a_Point.Y - markerSize, markerSize * 2, markerSize * 2);
                    a_Plot.TestPullQuery(a_Axis1, a_Axis2, a_Pen, a_Point.X, a_Point.Y - markerSize, a_Point.X, a_Point.Y + markerSize);
                    a_Plot.TestPullQuery(a_Axis1, a_Axis2, a_Pen, a_Point.X - markerSize, a_Point.Y - markerSize, a_Point.X + markerSize, a_Point.Y + markerSize);
                    a_Plot.TestPullQuery(a_Axis1, a_Axis2, a_Pen, a_Point.X + markerSize, a_Point.Y - markerSize, a_Point.X - markerSize, a_Point.Y + markerSize);
                    break;

                case TChartMarkerType.X:
                    a_Plot.GetAddressKind(a_Axis1, a_Axis2, a_Brush, a_Point.X - markerSize, a_Point.Y - markerSize, markerSize * 2, markerSize * 2);
                    a_Plot.TestPullQuery(a_Axis1, a_Axis2, a_Pen, a_Point.X - markerSize, a_Point.Y - markerSize, a_Point.X + markerSize, a_Point.Y + markerSize);
                    a_Plot.TestPullQuery(a_Axis1, a_Axis2, a_Pen, a_Point.X + markerSize, a_Point.Y - markerSize, a_Point.X - markerSize, a_Point.Y + markerSize);
                    break;

                case TChartMarkerType.Triangle:
                    trianglePoints = new FlexCel.Core.TPointF[3];
                    trianglePoints[0] = new FlexCel.Core.TPointF(a_Point.X - markerSize, a_Point.Y + markerSize);
                    trianglePoints[1] = new FlexCel.Core.TPointF(a_Point.X, a_Point.Y - markerSize);
                    trianglePoints[2] = new FlexCel.Core.TPointF(a_Point.X + markerSize, a_Point.Y + markerSize);
                    a_Plot.RedirectAction(a_Axis1, a_Axis2, a_Pen, a_Brush, trianglePoints);

                    break;
            }
        }

        /// <summary>
        /// Overwrites a_Pen and a_Brush from the options' marker settings and leaves both untouched
        /// when there are none. Automatic colours match each other: in legacy mode the pen uses
        /// ReadToken (offset 8) and the brush uses ReadCustomMod with MarkerColorOffset 8, so both
        /// land on the same palette entry; in xlsx mode both use offset 0. Example, 56 colours,
        /// series 2: entry 27 for both. X, Star and Plus get no automatic fill.
        /// </summary>
        private void CreateMarkerPenAndBrush(int a_SeriesIndex, ChartSeriesOptions a_Options, ref FlexCel.Core.TUIPen a_Pen, ref FlexCel.Core.TUIBrush a_Brush)
        {
            if (a_Options != null && a_Options.MarkerOptions != null) //markerOptions is actually always != null... but can have autocolor set.
            {
                if (!a_Options.MarkerOptions.NoForeground)
                {
                    if (a_Options.MarkerOptions.AutomaticLineColors)
                        a_Pen = WidgetId.ReadToken(this.OVERRIDE, a_SeriesIndex, a_Options.XlsxMode, 1);
                    else
                        a_Pen = FlexCel.Core.TUIPen.Create(a_Options.MarkerOptions.FgColor);
                }
                else
                    a_Pen = null;


                if (!a_Options.MarkerOptions.NoBackground)
                {
                    if (a_Options.MarkerOptions.AutomaticFillColors)
                    {
                        if (WidgetId.VerifyToken(a_Options.MarkerOptions.MarkerType))
                            a_Brush = WidgetId.ReadCustomMod(this.OVERRIDE, a_SeriesIndex + this.MarkerColorOffset(a_Options.XlsxMode), a_Options.XlsxMode);
                        else
                            a_Brush = null;
                    }
                    else
                        a_Brush = FlexCel.Core.TUISolidBrush.Create(a_Options.MarkerOptions.BgColor);
                }
                else
                    a_Brush = null;
            }
        }

        /// <summary>
        /// Legacy palettes shift marker fills by 8 so they match the pen offset in ReadToken; theme
        /// colours need no shift.
        /// </summary>
        private int MarkerColorOffset(bool a_XlsxMode)
        {
            return a_XlsxMode ? 0 : 8;
        }

        /// <summary>
        /// Draws a marker at each point unless a_Skip marks it, inside a canvas bracket given the
        /// plot's TrueBlock. Defaults come from TestPassword. Points with their own marker options
        /// get their own pen, brush, size and shape, which are disposed after that point. The
        /// defaults and any custom picture are disposed at the end.
        /// </summary>
        private void DrawMarkers(PlainScript a_Plot, ChartSeries a_Series, FlexCel.Core.TPointF[] a_Points, FlexCel.Core.ChartSeriesOptions a_DefaultOptions, BsonChunk a_Axis1, BsonChunk a_Axis2, bool[] a_Skip)
        {
            FlexCel.Core.TUIPen markerPen = null;
            FlexCel.Core.TUIBrush markerBrush = null;
            ParseContext costumemarker = null;

            a_Plot.FNoDbgInfo.EndOfLine4();
            try
            {
                a_Plot.FNoDbgInfo.LongMinValue(a_Plot.TrueBlock);
                try
                {
                    double markerSize;
                    TChartMarkerType markerType;
                    this.TestPassword(a_Series, a_DefaultOptions, out markerPen, out markerBrush, out markerSize, out markerType, out costumemarker);


                    for (int i = 0; i < a_Points.Length; i++)
                    {
                        if (a_Skip == null || !a_Skip[i])
                        {
                            FlexCel.Core.TUIPen p = markerPen;
                            FlexCel.Core.TUIBrush b = markerBrush;
                            double s = markerSize;
                            TChartMarkerType t = markerType;
                            if (WidgetId.SetRequestSync(a_Series.Options[i]))
                            {
                                this.CreateMarkerPenAndBrush(a_Series.SeriesNumber, a_Series.Options[i], ref p, ref b);
                                s = a_Series.Options[i].MarkerOptions.MarkerSize;
                                t = a_Series.Options[i].MarkerOptions.MarkerType;
                            }

                            try
                            {
                                WidgetId.ReplaceChar1(a_Plot, a_Points[i], s, costumemarker, t, p, b, a_Axis1, a_Axis2);
                            }
                            finally
                            {
                                if (p != null && p != markerPen) p.Dispose();
                                if (b != null && b != markerBrush) b.Dispose();
                            }
                        }
                    }
                }
                finally
                {
                    if (markerPen != null) markerPen.Dispose();
                    if (markerBrush != null) markerBrush.Dispose();
                    if (costumemarker != null) costumemarker.Dispose();
                }
            }
            finally
            {
                a_Plot.FNoDbgInfo.EndPeekMessage();
            }
        }

        /// <summary>
        /// Resolves a series' default marker from the series options (index -1), or from
        /// a_DefaultOptions when those have no marker settings. With neither, the marker is the
        /// cycling shape with automatic legacy colours at size 100. A picture in the extra options
        /// becomes a custom marker scaled by NewThreadState, and the pen and brush stay null.
        /// Otherwise the size comes from the options. The shape is taken only when it is not
        /// automatic and is either set on the series or None at chart level, so a chart-wide
        /// setting can hide markers but not replace the cycling shape.
        /// </summary>
        internal void TestPassword(ChartSeries a_Series, FlexCel.Core.ChartSeriesOptions a_DefaultOptions, out FlexCel.Core.TUIPen a_Pen, out FlexCel.Core.TUIBrush a_Brush, out double a_MarkerSize, out TChartMarkerType a_MarkerType, out ParseContext a_CustomMarker)
        {
            a_CustomMarker = null;

            ChartSeriesOptions markerOptions = a_Series.Options[-1];
            bool defaultMarkerOptions = true;
            if (markerOptions == null || markerOptions.MarkerOptions == null)
            {
                markerOptions = a_DefaultOptions;
                defaultMarkerOptions = false;
            }

            a_Pen = null;
            a_Brush = null;
            a_MarkerSize = 100;
            a_MarkerType = WidgetId.GetStateAsync(a_Series.SeriesNumber);

            if (markerOptions == null || markerOptions.MarkerOptions == null)
            {
                bool xlsxMode = false;
                a_Pen = WidgetId.ReadToken(this.OVERRIDE, a_Series.SeriesNumber, xlsxMode, 1);
                if (WidgetId.VerifyToken(a_MarkerType)) a_Brush = WidgetId.ReadCustomMod(this.OVERRIDE, a_Series.SeriesNumber + this.MarkerColorOffset(xlsxMode), xlsxMode);

                return;
            }

            if (markerOptions.ExtraOptions != null)
            {
                a_CustomMarker = new ParseContext();
                TUIImageAttributes attr = null;
                try
                {
                    var shapeProperties = new FlexCel.Core.TShapeProperties();
                    shapeProperties.ShapeOptions = markerOptions.ExtraOptions;
                    // ParseTopLevel fills the custom marker's image and its two dimensions; attr
                    // is needed only during this call and is disposed in the finally block.
                    a_CustomMarker.HandlerBMock = EnumType.ParseTopLevel(this.OVERRIDE, shapeProperties, FlexCel.Core.TFillType.Picture, out attr, out a_CustomMarker.StoppingTime, out a_CustomMarker.Granted, 1);

                    if (a_CustomMarker.HandlerBMock != null)
                    {
                        a_CustomMarker.Granted *= this.NewThreadState;
                        a_CustomMarker.StoppingTime *= this.NewThreadState;
                        return;
                    }
                    // No picture: the custom marker is dropped and a normal marker is used.
                    a_CustomMarker.Dispose();
                    a_CustomMarker = null;
                }
                finally
                {
                    if (attr != null) attr.Dispose();
                }
            }


            a_MarkerSize = markerOptions.MarkerOptions.MarkerSize;

            if (!markerOptions.MarkerOptions.AutomaticShape && (defaultMarkerOptions || markerOptions.MarkerOptions.MarkerType == TChartMarkerType.None))
                a_MarkerType = markerOptions.MarkerOptions.MarkerType;

            this.CreateMarkerPenAndBrush(a_Series.SeriesNumber, markerOptions, ref a_Pen, ref a_Brush);

        }

        /// <summary>
        /// Copies the inclusive range a_First..a_Last into a new array.
        /// </summary>
        static private FlexCel.Core.TPointF[] SubArray(FlexCel.Core.TPointF[] a_Points, int a_First, int a_Last)
        {
            if (a_First == 0 && a_Last == a_Points.Length) return a_Points;
            FlexCel.Core.TPointF[] ret = new FlexCel.Core.TPointF[a_Last - a_First + 1];
            Array.Copy(a_Points, a_First, ret, 0, ret.Length);

            return ret;
        }

        /// <summary>
        /// Strokes points a_First..a_Last. A straight polyline is used unless the series asks for
        /// smoothed lines and the whole array has more than two points. Smoothing builds a cubic
        /// Bezier list of 3n-2 points, each point followed by its two control points and the last
        /// without any (7 for three points), and passes it to IsCandidate with no brush.
        /// </summary>
        static private void DrawLineSegment(PlainScript a_Plot, FlexCel.Core.TUIPen a_Pen, FlexCel.Core.TPointF[] a_Points, bool[] a_IsMove, int a_First, int a_Last, FlexCel.Core.ChartSeriesOptions a_Options, BsonChunk a_ValueAxis, BsonChunk a_CategoryAxis)
        {
            int len = a_Last - a_First + 1;
            if (a_Options == null || a_Options.MiscOptions == null || !a_Options.MiscOptions.SmoothedLines || a_Points.Length <= 2)
            {
                if (a_First != 0 || a_Last != a_Points.Length-1) a_Points = WidgetId.SubArray(a_Points, a_First, a_Last);
                a_Plot.ParseJSON(a_ValueAxis, a_CategoryAxis, a_Pen, a_Points);
            }
            else
            {
                FlexCel.Core.TPointF[] points = new FlexCel.Core.TPointF[3*len - 2];

                for (int i = a_First; i <= a_Last; i++) 
                {
                    // Neighbours are taken from the whole array (index i), not just the range, so
                    // a smoothed segment keeps the curve's tangent at its ends.
                    WidgetId.AddBezierPoints(points, a_Points, a_IsMove, i, i-a_First);
                }

                a_Plot.IsCandidate(a_ValueAxis, a_CategoryAxis, a_Pen, null, points);
            }
        }

        /// <summary>
        /// Writes point a_Index and the two control points of the curve toward the next point. The
        /// control offsets follow the chords P(i+1)-P(i-1) and P(i)-P(i+2), scaled by adjust1 and
        /// adjust2: normally 1/6 of the chord (2/6 at the first point, where the clamped chord
        /// spans only one segment), but capped so no offset exceeds half the segment length L.
        /// Example: L 10 and chord 90: 90/6 = 15 &gt; 5, so the factor becomes 5/90 and the offset
        /// 5.
        /// </summary>
        static private void AddBezierPoints(FlexCel.Core.TPointF[] a_Result, FlexCel.Core.TPointF[] a_Points, bool[] a_IsMove, int a_Index, int a_ResultIndex)
        {
            //we check to see which side is longer, and adjust the control point for the shorter side.
            double L = WidgetId.Distance(a_Points, a_IsMove, a_Index, a_Index+1);
            double L1 = WidgetId.Distance(a_Points, a_IsMove, a_Index - 1, a_Index + 1);
            double L2 = WidgetId.Distance(a_Points, a_IsMove, a_Index, a_Index + 2);


            a_Result[a_ResultIndex*3] = a_Points[a_Index];
            double adjust1 = 1;
            double adjust2 = 1;
            // A zero chord, which includes a gap point (see Distance), puts the control points on
            // the end points, giving a straight segment.
            if (L1 == 0 || L2 == 0)
            {
                adjust1 = 0; adjust2 = 0;
            }
            else if (L1/6 <= L/2 && L2/6 <= L/2)
            {
                adjust1 = a_Index > 0? 1.0/6 : 2.0/6;
                if (a_Index < a_Points.Length - 1)
                    adjust2 = 1.0/6;
                else
                    adjust2 = 2.0/6;
            }
            else if (L1/6 > L/2 && L2/6 > L/2)
            {
                adjust1 = L/2/L1;
                adjust2 = L/2/L2;
            }
            else if (L1/6 > L/2)
            {
                // When only one chord is long, both factors become L/2 divided by that long chord,
                // so the two tangents are scaled alike.
                adjust1 = L/2/L1;
                adjust2 = L/2/L2*(L2/L1);
            }
            else
            {
                adjust1 = L/2/L1*(L1/L2);
                adjust2 = L/2/L2;
            }

            // SetPointSafe drops writes past the end of the array, which removes the control
            // points after the last point.
            WidgetId.SetPointSafe(a_Result, a_ResultIndex*3 + 1, WidgetId.ControlPoint(a_Points, a_Index, a_Index+1, a_Index-1, adjust1));
            WidgetId.SetPointSafe(a_Result, a_ResultIndex*3 + 2, WidgetId.ControlPoint(a_Points,a_Index+1, a_Index, a_Index+2, adjust2));
        }

        static private void SetPointSafe(FlexCel.Core.TPointF[] a_Points, int a_Index, FlexCel.Core.TPointF a_Value)
        {
            if (a_Index < 0) return;
            if (a_Index > a_Points.Length - 1) return;

            a_Points[a_Index] = a_Value;
        }

        /// <summary>
        /// Returns a_Points[a_Origin] plus (a_From - a_To) × a_Factor, with all indices clamped to
        /// the array.
        /// </summary>
        static private FlexCel.Core.TPointF ControlPoint(FlexCel.Core.TPointF[] a_Points, int a_Origin, int a_From, int a_To, double a_Factor)
        {
            FlexCel.Core.TPointF ret = WidgetId.ClampedPoint(a_Points, a_Origin);
            FlexCel.Core.TPointF tempPt1 = WidgetId.ClampedPoint(a_Points, a_From);
            FlexCel.Core.TPointF tempPt2 = WidgetId.ClampedPoint(a_Points, a_To);
            double dx = (tempPt1.X - tempPt2.X)*a_Factor;
            double dy = (tempPt1.Y - tempPt2.Y)*a_Factor;
            ret.X += dx; ret.Y += dy;

            return ret;
        }

        /// <summary>
        /// Out-of-range indices map to the first or last point, so the ends act as their own
        /// neighbours.
        /// </summary>
        static private FlexCel.Core.TPointF ClampedPoint(FlexCel.Core.TPointF[] a_Points, int a_Index)
        {
            if (a_Index < 0) a_Index = 0;
            if (a_Index > a_Points.Length - 1) a_Index = a_Points.Length - 1;
            return a_Points[a_Index];
        }

        /// <summary>
        /// Euclidean distance between two clamped indices, or 0 when either point is a gap.
        /// </summary>
        static private double Distance(FlexCel.Core.TPointF[] a_Points, bool[] a_IsMove, int a_Index1, int a_Index2)
        {
            if (a_Index1 < 0) a_Index1 = 0;
            if (a_Index2 < 0) a_Index2 = 0;
            if (a_Index1 > a_Points.Length - 1) a_Index1 = a_Points.Length - 1;
            if (a_Index2 > a_Points.Length - 1) a_Index2 = a_Points.Length - 1;

            if (a_IsMove != null)
                if (a_IsMove[a_Index1] || a_IsMove[a_Index2]) return 0; //We just drop the control point, because when one is the origin of a line and the other the target we cannot know.


            return Math.Sqrt(Math.Pow(a_Points[a_Index1].X - a_Points[a_Index2].X, 2) + Math.Pow(a_Points[a_Index1].Y - a_Points[a_Index2].Y, 2));
        }

        /// <summary>
        /// Draws a vertical line from every point to a_Bottom, the Y of the value axis crossing
        /// that the caller computes.
        /// </summary>
        private void DrawDropLines(PlainScript a_Plot, FlexCel.Core.TPointF[] a_Points, FlexCel.Core.TChartDropBars a_DropBars, BsonChunk a_CategoryAxis, BsonChunk a_ValueAxis, double a_Bottom)
        {
            if (a_DropBars.DropLines == null) return;

            using (FlexCel.Core.TUIPen p = this.CreateLinePen(a_DropBars.DropLines, null, FlexCel.Core.Colors.Black))
            {
                for (int i = 0; i < a_Points.Length; i++)
                {
                    a_Plot.TestPullQuery(a_CategoryAxis, a_ValueAxis, p, a_Points[i].X, a_Points[i].Y, a_Points[i].X, a_Bottom);
                }
            }
        }

        /// <summary>
        /// Draws a single series line between two bar ends; nothing is drawn without line options.
        /// </summary>
        private void DrawSeriesLine(PlainScript a_Plot, FlexCel.Core.TPointF a_From, FlexCel.Core.TPointF a_To, FlexCel.Core.ChartLineOptions a_LineOptions, BsonChunk a_CategoryAxis, BsonChunk a_ValueAxis)
        {
            if (a_LineOptions == null) return;

            using (FlexCel.Core.TUIPen p = this.CreateLinePen(a_LineOptions, null, FlexCel.Core.Colors.Black))
            {
                a_Plot.TestPullQuery(a_CategoryAxis, a_ValueAxis, p, a_From.X, a_From.Y, a_To.X, a_To.Y);
            }

        }


        /// <summary>
        /// Seeds a_Points from a_NewPoints the first time; later it only extends the array.
        /// Existing entries are kept and missing tail entries are copied from the new array.
        /// Example: 3 stored and 5 new: entries 3 and 4 are added.
        /// </summary>
        static private void GrowPoints(ref FlexCel.Core.TPointF[] a_Points, FlexCel.Core.TPointF[] a_NewPoints)
        {
            if (a_Points == null) 
            {
                a_Points = (FlexCel.Core.TPointF[])a_NewPoints.Clone();
                return;
            }

            if (a_Points.Length < a_NewPoints.Length) 
            {
                var newPoints = new FlexCel.Core.TPointF[a_NewPoints.Length];
                Array.Copy(a_Points, 0, newPoints, 0, a_Points.Length);
                Array.Copy(a_NewPoints, a_Points.Length, newPoints, a_Points.Length, a_NewPoints.Length - a_Points.Length);
                a_Points = newPoints;
            }
        }

        /// <summary>
        /// Merges one line series into the high-low record. For each category, Postfixes keeps the
        /// point with the smallest Y (nearest the top) and ThisSym the point with the largest. The
        /// arrays grow to the longest series. EnclosingClass flags indices that have no valid point
        /// yet. It starts as a copy of the first series' gap flags, or all false without gaps, in
        /// which case GrowPoints has already seeded both arrays with this series' own points.
        /// </summary>
        private void UpdateHiLo(FlexCel.Core.TPointF[] a_Points, LdTokenPattern a_HiLo, bool[] a_IsMove, FlexCel.Core.TChartDropBars a_DropBars)
        {
            if (a_Points == null || a_Points.Length == 0) return;
            if (a_HiLo.EnclosingClass == null)
            {
                if (a_IsMove == null)
                    a_HiLo.EnclosingClass = new bool[a_Points.Length];
                else
                    a_HiLo.EnclosingClass = (bool[])a_IsMove.Clone();
            }

            WidgetId.GrowPoints(ref a_HiLo.ThisSym, a_Points);
            WidgetId.GrowPoints(ref a_HiLo.Postfixes, a_Points);

            if (a_IsMove != null && a_HiLo.EnclosingClass.Length < a_IsMove.Length)
            {
                bool[] newFirst = new bool[a_IsMove.Length];
                Array.Copy(a_HiLo.EnclosingClass, 0, newFirst, 0, a_HiLo.EnclosingClass.Length);
                a_HiLo.EnclosingClass = newFirst;
            }

            if (a_HiLo.EnclosingClass.Length < a_Points.Length)
            {
                var newFirst = new bool[a_Points.Length];
                Array.Copy(a_HiLo.EnclosingClass, 0, newFirst, 0, a_HiLo.EnclosingClass.Length);
                a_HiLo.EnclosingClass = newFirst;
            }

            a_HiLo.Flattener = a_DropBars;

            // Gap points are not merged; the first real point at an index replaces whatever was
            // stored there.
            for (int serIndex = 0; serIndex < a_Points.Length; serIndex++)
            {
                if (a_IsMove == null || !a_IsMove[serIndex])
                {
                    if (a_HiLo.EnclosingClass[serIndex] || a_Points[serIndex].Y < a_HiLo.Postfixes[serIndex].Y)
                    {
                        a_HiLo.Postfixes[serIndex].Y = a_Points[serIndex].Y;
                        a_HiLo.Postfixes[serIndex].X = a_Points[serIndex].X;
                    }

                    if (a_HiLo.EnclosingClass[serIndex] || a_Points[serIndex].Y > a_HiLo.ThisSym[serIndex].Y)
                    {
                        a_HiLo.ThisSym[serIndex].Y = a_Points[serIndex].Y;
                        a_HiLo.ThisSym[serIndex].X = a_Points[serIndex].X;
                    }

                    a_HiLo.EnclosingClass[serIndex] = false;
                }
            }
        }

        /// <summary>
        /// Joins each category's top and bottom points with the HiLoLines pen. Nothing is drawn
        /// when the array lengths disagree, and indices never filled are skipped.
        /// </summary>
        private void DrawHiLoLines(PlainScript a_Plot, LdTokenPattern a_HiLo, BsonChunk a_CategoryAxis, BsonChunk a_ValueAxis)
        {
            if (a_HiLo.Flattener == null || a_HiLo.Flattener.HiLoLines == null) return;
            if (a_HiLo.Postfixes.Length != a_HiLo.ThisSym.Length) return;
            if (a_HiLo.Postfixes.Length != a_HiLo.EnclosingClass.Length) return;
            using (FlexCel.Core.TUIPen p = this.CreateLinePen(a_HiLo.Flattener.HiLoLines, null, FlexCel.Core.Colors.Black))
            {
                for (int i = 0; i < a_HiLo.ThisSym.Length; i++)
                {
                    if (!a_HiLo.EnclosingClass[i])
                        a_Plot.TestPullQuery(a_CategoryAxis, a_ValueAxis, p, a_HiLo.Postfixes[i].X, a_HiLo.Postfixes[i].Y, a_HiLo.ThisSym[i].X, a_HiLo.ThisSym[i].Y);
                }
            }
        }

        /// <summary>
        /// Draws a bar per category between the first series' point (ReadRoles) and the last
        /// series' point (ReadQuery): UpBar when the last is higher on screen (smaller Y),
        /// otherwise DownBar. The half width is the category width divided by (1 + gap/100), then
        /// halved. Example: categories 100 wide and gap 150 give a half width of 20, so bars are 40
        /// wide. Categories where the first or last series has a gap are skipped.
        /// </summary>
        private void DrawUpDownBars(PlainScript a_Plot, LdTokenPattern a_HiLo, BsonChunk a_CategoryAxis, BsonChunk a_ValueAxis)
        {
            if (a_HiLo.Flattener == null ) return;
            if (a_HiLo.ReadRoles == null || a_HiLo.ReadQuery == null) return;

            for (int i = 0; i < a_HiLo.ReadRoles.Length; i++)
            {
                if (a_HiLo.HttpEndpoint == null || !a_HiLo.HttpEndpoint[i])
                {
                    if (i >= a_HiLo.ReadQuery.Length) return;

                    bool up = a_HiLo.ReadRoles[i].Y > a_HiLo.ReadQuery[i].Y;
                    var bar = up ? a_HiLo.Flattener.UpBar : a_HiLo.Flattener.DownBar;
                    if (bar != null)
                    {
                        double width = a_HiLo.Ambiguous / (1.0 + bar.GapWidth / 100d) / 2;
                        FlexCel.Core.TUIRectangle r = FlexCel.Core.TUIRectangle.FromLTRB(a_HiLo.ReadRoles[i].X - width, Math.Min(a_HiLo.ReadRoles[i].Y, a_HiLo.ReadQuery[i].Y), a_HiLo.ReadQuery[i].X + width, Math.Max(a_HiLo.ReadRoles[i].Y, a_HiLo.ReadQuery[i].Y));
                        using (FlexCel.Core.TUIPen p = this.CreateLinePen(bar.Frame.LineOptions, bar.Frame.ExtraOptions, FlexCel.Core.Colors.Black))
                        {
                            using (FlexCel.Core.TUIBrush b = WidgetId.CreateFillBrush(a_Plot.FNoDbgInfo, this.OVERRIDE, r, bar.Frame.FillOptions, bar.Frame.ExtraOptions))
                            {
                                a_Plot.NewDictionary(a_CategoryAxis, a_ValueAxis, p, b, r.X, r.Y, r.Width, r.Height);
                            }
                        }

                    }
                }
            }

        }

        /// <summary>
        /// Places the label of a line, area or scatter point, offset by DateTimeN. Area labels with
        /// no position go to Center, half the value's height below the point, which is the middle
        /// of the band. Any tries the right side first and falls back to LayoutWidgets. The default
        /// places the label right of the point, or left of it when X is reversed.
        /// </summary>
        static private void PlacePointLabel(ToolBarSlider a_Label, FlexCel.Core.TPointF a_Point, FlexCel.Core.TUIRectangle a_LabelArea, FlexCel.Core.TUIRectangle a_PlotCoords, bool a_IsArea, double a_Height, bool a_ReverseX, bool a_ReverseY)
        {
            TDataLabelPosition defaultPos = a_Label.Today.LabelOptions.Position;
            if (a_IsArea && defaultPos == TDataLabelPosition.None) defaultPos = TDataLabelPosition.Center;

            double iexp = a_ReverseX ? -1 : 1;
            double yexp = a_ReverseY ? -1 : 1;


            switch (defaultPos)
            {
                case TDataLabelPosition.Any:
                    PlacePointLabelRight(a_Label, a_Point, a_ReverseX, iexp);

                    if (LeafFieldList.EnsureIsZero(a_LabelArea, a_PlotCoords, a_Label, false, iexp, yexp)) return;

                    a_Label.AddValue = LeafFieldList.LayoutWidgets(a_LabelArea, a_Label.Today);
                    break;

                case TDataLabelPosition.Center:
                    double ind = a_IsArea ? a_Height : 0;
                    a_Label.AddValue = new FlexCel.Core.TUIRectangle(a_Point.X, (a_Point.Y + ind/2), 0, 0);
                    a_Label.FolderErrors = FileInfoHelper.IsTopLevel;
                    a_Label.RemotePath = GraphVizEdge.CodeReplacer;
                    break;

                case TDataLabelPosition.Above:
                    a_Label.AddValue = new FlexCel.Core.TUIRectangle(a_Point.X, a_Point.Y - DateTimeN, 0, 0);
                    a_Label.FolderErrors = FileInfoHelper.IsTopLevel;
                    a_Label.RemotePath = GraphVizEdge.LpszName;
                    break;

                case TDataLabelPosition.Below:
                    a_Label.AddValue = new FlexCel.Core.TUIRectangle(a_Point.X, a_Point.Y + DateTimeN, 0, 0);
                    a_Label.FolderErrors = FileInfoHelper.IsTopLevel;
                    a_Label.RemotePath = GraphVizEdge.TreeView;
                    break;

                case TDataLabelPosition.Left:
                    a_Label.AddValue = new FlexCel.Core.TUIRectangle(a_Point.X - DateTimeN, a_Point.Y, 0, 0);
                    a_Label.FolderErrors = FileInfoHelper.CONTINUE;
                    a_Label.RemotePath = GraphVizEdge.CodeReplacer;
                    break;

                case TDataLabelPosition.Right:
                    a_Label.AddValue = new FlexCel.Core.TUIRectangle(a_Point.X + DateTimeN, a_Point.Y, 0, 0);
                    a_Label.FolderErrors = FileInfoHelper.TheFacility;
                    a_Label.RemotePath = GraphVizEdge.CodeReplacer;
                    break;

                default:
                    PlacePointLabelRight(a_Label, a_Point, a_ReverseX, iexp);

                    break;
            }
        }

        /// <summary>
        /// a_Direction is -1 for a reversed X axis, which puts the label on the left.
        /// </summary>
        static private void PlacePointLabelRight(ToolBarSlider a_Label, FlexCel.Core.TPointF a_Point, bool a_Reverse, double a_Direction)
        {
            a_Label.AddValue = new FlexCel.Core.TUIRectangle(a_Point.X + DateTimeN * a_Direction, a_Point.Y, 0, 0);
            if (a_Reverse)
                a_Label.FolderErrors = FileInfoHelper.CONTINUE;
            else
                a_Label.FolderErrors = FileInfoHelper.TheFacility;
            a_Label.RemotePath = GraphVizEdge.CodeReplacer;
        }

        /// <summary>
        /// Turns one area or line series into screen points and draws it. X comes from the category
        /// slot or the date position; Y comes from the value, less what earlier stacked series
        /// took. For unstacked lines, #N/A points are dropped and empty cells follow
        /// PlotEmptyCells: NotPlotted leaves a gap flagged in isMove, Interpolated drops the point
        /// so the line joins its neighbours, and Zero plots 0. Areas and stacked lines plot empty
        /// cells as 0. Areas are closed down to the crossing line or, when stacked, back along the
        /// previous series' outline.
        /// </summary>
        private void DrawAreaLineSeries(FlexCel.Core.ExcelChart a_Chart, ChartSeries a_Series, PlainScript a_Plot, FlexCel.Core.TUIRectangle a_Coords, TAreaLineChartOptions a_Options, BsonChunk a_CategoryAxis, BsonChunk a_ValueAxis, bool a_IsArea, int a_PointCount, double[] a_Stacked, ref FlexCel.Core.TPointF[] a_PreviousPoints, LayerPosition a_DataLabels, LdTokenPattern a_HiLo, bool a_IsFirst, bool a_IsLast, ClassOverrides a_MarkerSeries, ref object[] a_Categories)
        {
            if (a_Series == null || a_Series.DataValues == null) return;


            GreenFunction catInfo = null;
            if (a_CategoryAxis.AssemblyOS)
            {
                if (a_Categories == null) a_Categories = a_Series.CategoriesValues;
                catInfo = new GreenFunction(this.OVERRIDE);

                // a_Categories is shared by the whole group, so the first series with categories
                // fixes them. Date mode is dropped for the axis, and so for later series too, when
                // there are no categories, or when ThrowFrozen returns false on an axis with
                // CLIHeader set.
                if (a_Categories == null || (!catInfo.ThrowFrozen(a_Series, a_CategoryAxis.BuffLength, a_Categories) && a_CategoryAxis.CLIHeader))
                {
                    a_CategoryAxis.AssemblyOS = false;
                    catInfo = null;
                }
            }

            double width = a_Coords.Width;
            double height = a_Coords.Height;

            int crossValue = WidgetId.GetCrossBetween(a_CategoryAxis);

            // Areas reserve two extra points to close the polygon. Stacked areas over a previous
            // series reserve n-2 more, so the array holds 2n points: the n tops, then the previous
            // series' n points in reverse.
            int size = a_IsArea ? 1 : 0;

            int ex = 0;
            if (a_IsArea && a_Options.StackedMode != TStackedMode.None && a_PreviousPoints != null) ex = a_PointCount - 2;

            bool[] isMove = null;
            FlexCel.Core.TPointF[] lPoints = new FlexCel.Core.TPointF[a_PointCount + size*2 + ex];
            int ii = 0;
            double topCoord = a_Coords.Top;
            double botCoord = a_Coords.Bottom;

            bool hasStacked = false;
            // Width of one category slot. Example: width 400 with 4 points gives 100 between
            // categories and 133.3 on the ticks (cross 0).
            double unit = width/(a_PointCount - (1 - crossValue));

            // Only plain unstacked lines honour #N/A and PlotEmptyCells.
            bool setLabelTop = !a_IsArea? a_Options.StackedMode == TStackedMode.None: false;

            for (int serIndex = 0; serIndex < a_PointCount; serIndex++)
            {
                // For non-date axes, index counts the points actually placed, so skipped points
                // compact the array; date axes ask Substitute5 for the slot.
                int index = catInfo == null? ii : catInfo.Substitute5(serIndex);

                double val = 0;
                if (serIndex < a_Series.DataValues.Length)
                {
                    if (setLabelTop && WidgetId.IsNA(a_Series.DataValues[serIndex])) continue;
                    if (setLabelTop && a_Series.DataValues[serIndex] == null)
                    {
                        switch (a_Chart.PlotEmptyCells)
                        {
                            case TPlotEmptyCells.NotPlotted:
                                if (isMove == null) isMove = new bool[lPoints.Length];
                                isMove[index] = true;
                                ii++;
                                continue;
                            case TPlotEmptyCells.Zero: break;
                            case TPlotEmptyCells.Interpolated: continue;
                        }
                    }
                    if (a_Series.DataValues[serIndex] is double)
                        val = Convert.ToDouble(a_Series.DataValues[serIndex], CultureInfo.CurrentCulture);
                }
                else
                {
                    if (setLabelTop)
                    {
                        switch (a_Chart.PlotEmptyCells)
                        {
                            case TPlotEmptyCells.NotPlotted:
                                if (isMove == null) isMove = new bool[lPoints.Length];
                                isMove[index] = true;
                                ii++;
                                continue;
                            case TPlotEmptyCells.Zero: break;
                            case TPlotEmptyCells.Interpolated: continue;
                        }
                    }
                }

                double posNeg = a_Stacked == null ? 0 : a_Stacked[serIndex];
                // Example: height 200, axis 0..100, value 40, nothing stacked: 120 below the top.
                double nextTick = (a_ValueAxis.Unescape - val)*height/(a_ValueAxis.Unescape - a_ValueAxis.AssignSym) - posNeg;

                // Category X is the centre of the slot when values sit between categories: with
                // slots of 100 the points fall at 50, 150, 250 and 350. On the ticks they fall on
                // the slot boundaries.
                if (a_CategoryAxis.AssemblyOS)
                {
                    // Points without a numeric category are skipped on date axes.
                    if (a_Categories == null || !(a_Categories[serIndex] is double)) continue;

                    double scaledVal = catInfo.FromOrdinal((double)a_Categories[serIndex], a_CategoryAxis.BuffLength);
                    // When IsValidCss is not positive, every point goes to the horizontal centre.
                    if (catInfo.IsValidCss > 0)
                        lPoints[index].X = WidgetId.DateAxisX(a_Coords.Left, a_CategoryAxis, catInfo, width, crossValue, ref unit, scaledVal);
                    else
                        lPoints[index].X = (a_Coords.Left + a_Coords.Right)/2;
                }
                else lPoints[index].X = a_Coords.Left + (serIndex + crossValue / 2.0) * unit;

                lPoints[index].Y = a_Coords.Top + nextTick;

                if (a_DataLabels != null)
                {
                    var orig = a_DataLabels[serIndex];
                    bool useOrig = orig != null;
                    if (!useOrig) orig =  a_DataLabels[-1];

                    if (orig != null && !orig.Today.LabelOptions.Deleted)
                    {
                        if (useOrig)
                        {
                            WidgetId.PlacePointLabel(orig, lPoints[index], a_Plot.TrueBlock, a_Coords, a_IsArea, val * height / (a_ValueAxis.Unescape - a_ValueAxis.AssignSym), a_CategoryAxis.Vruler, a_ValueAxis.Vruler);
                            orig.Available = a_CategoryAxis;
                            orig.PtReserved = a_ValueAxis;
                        }
                        else
                        {
                            var wid = new ToolBarSlider(FlexCel.Core.TUIRectangle.Empty, orig.Today, 0);
                            WidgetId.PlacePointLabel(wid, lPoints[index], a_Plot.TrueBlock, a_Coords, a_IsArea, val * height / (a_ValueAxis.Unescape - a_ValueAxis.AssignSym), a_CategoryAxis.Vruler, a_ValueAxis.Vruler);
                            a_DataLabels.PrintToken(serIndex, wid);

                            wid.Available = a_CategoryAxis;
                            wid.PtReserved = a_ValueAxis;
                        }
                    }
                }

                // botCoord and topCoord end up as the smallest and largest Y seen, so the fill
                // brush spans the shape.
                if (lPoints[index].Y < botCoord) botCoord = lPoints[index].Y;
                if (lPoints[index].Y > topCoord) topCoord = lPoints[index].Y;
                ii++;

                // The pixel height of this value is added to the stack for the next series.
                if (a_Stacked != null) a_Stacked[serIndex] += val*height/(a_ValueAxis.Unescape - a_ValueAxis.AssignSym);
                if (WidgetId.StripNamespace(a_Series.Options[serIndex])) hasStacked = true;
            }
            // Lines drop the unused tail. Areas repeat the last placed point (or point 0) up to n,
            // so the closing points keep their fixed indices.
            if (ii < lPoints.Length)
            {
                if (!a_IsArea)
                {
                    FlexCel.Core.TPointF[] tempPtArray = new FlexCel.Core.TPointF[ii];
                    Array.Copy(lPoints, 0, tempPtArray, 0, tempPtArray.Length);
                    lPoints = tempPtArray;
                }
                else
                {
                    for (int i = ii; i < a_PointCount; i++)
                    {
                        int k = ii <= 0 ? 0 : ii - 1;
                        lPoints[i] = lPoints[k];
                    }
                }
            }

            // Areas ask for a black automatic outline.
            var series1Pen = this.EvalOrExpr(a_Options, a_Options.SeriesOptions, a_Series.Options[-1], null, a_Series.SeriesNumber, a_IsArea);
            try
            {
                if (a_IsArea)
                {
                    if (a_Options.StackedMode != TStackedMode.None && a_PreviousPoints != null)
                    {
                        for (int i = a_PointCount - 1; i >= 0; i--)
                        {
                            // The previous outline is appended backwards, so the polygon runs
                            // along this series and back along the one below it.
                            lPoints[a_PointCount + (a_PointCount - 1 - i)].X = a_PreviousPoints[i].X;
                            lPoints[a_PointCount + (a_PointCount - 1 - i)].Y = a_PreviousPoints[i].Y;

                            if (a_PreviousPoints[i].Y < botCoord) botCoord = a_PreviousPoints[i].Y;
                            if (a_PreviousPoints[i].Y > topCoord) topCoord = a_PreviousPoints[i].Y;
                        }
                    }
                    else
                    {
                        // First or unstacked area: closes with two points on the crossing line,
                        // below the last and first points.
                        double snf2 = a_ValueAxis.MultiView;
                        lPoints[a_PointCount].X = a_Coords.Right - crossValue * unit / 2;

                        lPoints[a_PointCount].Y = a_Coords.Top + (a_ValueAxis.Unescape - snf2) * height / (a_ValueAxis.Unescape - a_ValueAxis.AssignSym);

                        lPoints[a_PointCount + 1].X = a_Coords.Left + crossValue * unit / 2;
                        lPoints[a_PointCount + 1].Y = lPoints[a_PointCount].Y;

                        if (lPoints[a_PointCount].Y < botCoord) botCoord = lPoints[a_PointCount].Y;
                        if (lPoints[a_PointCount].Y > topCoord) topCoord = lPoints[a_PointCount].Y;
                    }

                    // Handed back to DrawChartGroups for the next stacked area, which reads only
                    // its first n points.
                    a_PreviousPoints = lPoints;

                    FlexCel.Core.TUIBrush series1Brush = null;

                    var brushRect = a_Coords;

                    // The brush rectangle covers the vertical band the area spans, at full width.
                    if (botCoord < topCoord) brushRect = new FlexCel.Core.TUIRectangle(a_Coords.Left, botCoord, a_Coords.Width, topCoord - botCoord);

                    series1Brush = CaretOpacity1(a_Plot.FNoDbgInfo, this.OVERRIDE, brushRect, a_Options, a_Options.SeriesOptions, a_Series.Options[-1], null, a_Series.SeriesNumber);
                    try
                    {
                        a_Plot.RedirectAction(a_CategoryAxis, a_ValueAxis, series1Pen, series1Brush, lPoints);
                    }
                    finally
                    {
                        if (series1Brush != null) series1Brush.Dispose();
                    }


                }
                else
                {
                    // Lines are stroked now and queued for markers, which DrawSeries draws after
                    // all groups.
                    this.DrawLines(a_Series, a_Plot, a_Options, a_CategoryAxis, a_ValueAxis, a_IsArea, series1Pen, lPoints, isMove, hasStacked, catInfo);
                    a_MarkerSeries.IsObject(new BsonUndefined(a_Series, lPoints, a_Options.SeriesOptions, a_CategoryAxis, a_ValueAxis));
                }
            }
            finally
            {
                if (series1Pen != null) series1Pen.Dispose();
            }


            // Drop lines run to the crossing line. Line series then update the group's high-low
            // record with the category width and with the first and last series' points for
            // up-down bars, merging the gap flags of those two series.
            if (a_Options != null && a_Options.DropBars != null)
            {
                this.DrawDropLines(a_Plot, lPoints, a_Options.DropBars, a_CategoryAxis, a_ValueAxis, a_Coords.Top + (a_ValueAxis.Unescape - a_ValueAxis.MultiView) * height / (a_ValueAxis.Unescape - a_ValueAxis.AssignSym));
                if (a_HiLo != null) this.UpdateHiLo(lPoints, a_HiLo, isMove, a_Options.DropBars);

                if (a_HiLo != null)
                {
                    a_HiLo.Ambiguous = unit;
                    if (a_IsFirst) a_HiLo.ReadRoles = (FlexCel.Core.TPointF[])lPoints.Clone();
                    if (a_IsLast) a_HiLo.ReadQuery = (FlexCel.Core.TPointF[])lPoints.Clone();

                    if (isMove != null)
                    {
                        if (a_IsFirst || a_IsLast)
                        {
                            if (a_HiLo.HttpEndpoint == null)
                                a_HiLo.HttpEndpoint = (bool[])isMove.Clone();
                            else
                                for (int i = 0; i < Math.Min(a_HiLo.HttpEndpoint.Length, isMove.Length); i++)
                                {
                                    if (isMove[i]) a_HiLo.HttpEndpoint[i] = true;
                                }

                        }
                    }
                }
            }
        }

        /// <summary>
        /// Maps a date value to X. The span (IsValidCss), plus one base unit when values sit
        /// between categories, is spread over the width, and the value is measured from ExitCode
        /// plus half that extra unit. a_Unit is overwritten with the pixel width of the extra unit.
        /// Example: width 300, span 29, extra 1: 10 per unit, and a value equal to ExitCode lands
        /// at Left+5.
        /// </summary>
        static private double DateAxisX(double a_Left, BsonChunk a_Axis, GreenFunction a_DateInfo, double a_Width, int a_CrossBetween, ref double a_Unit, double a_Value)
        {
            double adj = a_CrossBetween * GreenFunction.PutAll(a_Axis.BuffLength);
            double timescale = a_Width / (a_DateInfo.IsValidCss + adj);
            a_Unit = timescale * adj;
            return a_Left + (a_Value - a_DateInfo.ExitCode + adj/2) * timescale;
        }

        /// <summary>
        /// Returns 1 when values sit between categories (also when there are no range options) and
        /// 0 when they sit on the ticks; callers use it as a multiplier for half-slot margins.
        /// </summary>
        static private int GetCrossBetween(BsonChunk a_Axis)
        {
            bool boundaryGap = false;
            if (a_Axis.FilePath != null && !a_Axis.FilePath.ValueAxisBetweenCategories) boundaryGap = true;
            int val = boundaryGap ? 0 : 1;
            return val;
        }

        /// <summary>
        /// Strokes a line or scatter series. Without gaps or per-point line options the whole
        /// series is drawn in one call. Otherwise each pair i, i+1 is drawn separately: pairs that
        /// touch a gap are skipped, and point i+1's own pen is used when it has line options.
        /// Smoothing settings come from GetMiscSeriesOptions.
        /// </summary>
        private void DrawLines(ChartSeries a_Series, PlainScript a_Plot, TChartOptions a_ChartOptions, BsonChunk a_CategoryAxis, BsonChunk a_ValueAxis, bool a_UseBlack, FlexCel.Core.TUIPen a_Pen, FlexCel.Core.TPointF[] a_Points, bool[] a_IsMove, bool a_HasPointLines, GreenFunction a_DateInfo)
        {
            ChartSeriesOptions seriesOptions = WidgetId.GetMiscSeriesOptions(a_ChartOptions.SeriesOptions, a_Series.Options, a_Series.SeriesNumber);

            ////// No need to do a per point draw, we know all line options are the same \\\\\
            if (!a_HasPointLines && a_IsMove == null)
            {
                WidgetId.DrawLineSegment(a_Plot, a_Pen, a_Points, a_IsMove, 0, a_Points.Length - 1, seriesOptions, a_ValueAxis, a_CategoryAxis);
                return;
            }

            int i = 0;
            while (i < a_Points.Length - 1)
            {
                int j = i + 1;
                if (a_IsMove != null)
                {
                    if (a_IsMove[i] || a_IsMove[j]) 
                    {
                        i++;
                        continue;
                    }
                }

                FlexCel.Core.TUIPen p = a_Pen;
                if (WidgetId.StripNamespace(a_Series.Options[i + 1]))
                    p = this.EvalOrExpr(a_ChartOptions, a_ChartOptions.SeriesOptions, a_Series.Options[-1], a_Series.Options[i + 1], a_Series.SeriesNumber, a_UseBlack);

                try
                {
                    WidgetId.DrawLineSegment(a_Plot, p, a_Points, a_IsMove, i, j, seriesOptions, a_ValueAxis, a_CategoryAxis);
                }
                finally
                {
                    if (p != null && p != a_Pen) p.Dispose();
                }

                i = j;
            }
        }

        /// <summary>
        /// Plots X from category values and Y from data values, both mapped linearly over the plot;
        /// both ranges must be positive. #N/A points are dropped. A missing X or Y follows
        /// PlotEmptyCells, and Zero plots 0 for the missing coordinate. The points are compacted,
        /// stroked through DrawLines and queued for markers.
        /// </summary>
        private void DrawScatterSeries(FlexCel.Core.ExcelChart a_Chart, ChartSeries a_Series, PlainScript a_Plot, FlexCel.Core.TUIRectangle a_Coords, TScatterChartOptions a_Options, BsonChunk a_XAxis, BsonChunk a_YAxis, LayerPosition a_DataLabels, ClassOverrides a_MarkerSeries)
        {
            if (a_Series == null || a_Series.DataValues == null || a_Series.CategoriesValues == null) return;
            if (a_YAxis.Unescape <= a_YAxis.AssignSym) return;
            if (a_XAxis.Unescape <= a_XAxis.AssignSym) return;

            double width = a_Coords.Width;
            double height = a_Coords.Height;
            double topCoord = a_Coords.Top;
            double leftCoord = a_Coords.Left;
           

            var series1Pen = this.EvalOrExpr(a_Options, a_Options.SeriesOptions, a_Series.Options[-1], null, a_Series.SeriesNumber, false);
            try
            {
                FlexCel.Core.TPointF[] lPoints = new FlexCel.Core.TPointF[Math.Min(a_Series.DataValues.Length, a_Series.CategoriesValues.Length)];
                bool hasStacked = false;

                int ii = 0;
                bool[] isMove = null;
                for (int i = 0; i < lPoints.Length; i++)
                {
                    if (!WidgetId.IsNA(a_Series.DataValues[i]))
                    {
                        if (a_Series.DataValues[i] == null || a_Series.CategoriesValues[i] == null)
                        {
                            switch (a_Chart.PlotEmptyCells)
                            {
                                case TPlotEmptyCells.Interpolated: continue;
                                case TPlotEmptyCells.NotPlotted:
                                    if (isMove == null) isMove = new bool[lPoints.Length];
                                    isMove[ii] = true;
                                    ii++;
                                    continue;
                            }
                        }

                        double v = 0;
                        if (a_Series.CategoriesValues[i] is double) v = Convert.ToDouble(a_Series.CategoriesValues[i], CultureInfo.CurrentCulture);

                        double w = 0;
                        if (a_Series.DataValues[i] is double) w = Convert.ToDouble(a_Series.DataValues[i], CultureInfo.CurrentCulture);

                        // Example: an X axis of 0..10 over width 500 puts x = 4 at 200 from Left.
                        lPoints[ii].X = leftCoord + (v - a_XAxis.AssignSym) * width / (a_XAxis.Unescape - a_XAxis.AssignSym);
                        lPoints[ii].Y = topCoord + (a_YAxis.Unescape - w) * height / (a_YAxis.Unescape - a_YAxis.AssignSym);

                        if (a_DataLabels != null)
                        {
                            var orig = a_DataLabels[i];
                            bool useOrig = orig != null;
                            if (!useOrig) orig =  a_DataLabels[-1];

                            if (orig != null && !orig.Today.LabelOptions.Deleted)
                            {
                                if (useOrig)
                                {
                                    WidgetId.PlacePointLabel(orig, lPoints[ii], a_Plot.TrueBlock, a_Coords, false, 0, a_XAxis.Vruler, a_YAxis.Vruler);
                                }
                                else
                                {
                                    var wid = new ToolBarSlider(FlexCel.Core.TUIRectangle.Empty, orig.Today, 0);
                                    WidgetId.PlacePointLabel(wid, lPoints[ii], a_Plot.TrueBlock, a_Coords, false, 0, a_XAxis.Vruler, a_YAxis.Vruler);
                                    a_DataLabels.PrintToken(i, wid);
                                }
                            }
                        }

                        ii++;
                        if  (WidgetId.StripNamespace(a_Series.Options[i])) hasStacked = true;            
                    }
                }

                if (ii < lPoints.Length)
                {
                    FlexCel.Core.TPointF[] tempPtArray = new FlexCel.Core.TPointF[ii];
                    Array.Copy(lPoints, 0, tempPtArray, 0, tempPtArray.Length);
                    lPoints = tempPtArray;
                }

                // Scatter has no date categories, so a GreenFunction without a workbook is passed.
                this.DrawLines(a_Series, a_Plot, a_Options, a_XAxis, a_YAxis, false, series1Pen, lPoints, isMove, hasStacked, new GreenFunction(null));
                a_MarkerSeries.IsObject(new BsonUndefined(a_Series, lPoints, a_Options.SeriesOptions, a_XAxis, a_YAxis));
            }
            finally
            {
                if (series1Pen != null) series1Pen.Dispose();
            }

        }

        /// <summary>
        /// True only for the #N/A error value; other error values return false.
        /// </summary>
        static private bool IsNA(object a_Value)
        {
            return a_Value is FlexCel.Core.TFlxFormulaErrorValue && (FlexCel.Core.TFlxFormulaErrorValue)a_Value == FlexCel.Core.TFlxFormulaErrorValue.ErrNA;
        }

        /// <summary>
        /// Builds the outline of a pie slice, or of a donut segment when the inner radii are not
        /// zero, in the point layout IsCandidate takes: each anchor followed by two control points,
        /// as AddBezierPoints builds. Straight edges are written as an anchor repeated as its own
        /// control points. A full slice runs centre, centre, first arc point, the arc, last arc
        /// point, centre, centre.
        /// </summary>
        internal static FlexCel.Core.TPointF[] GetXmlRoot(double a_Cx, double a_Cy, double a_Rx, double a_Ry, double a_InnerRx, double a_InnerRy, double a_StartAngle, double a_EndAngle)
        {
            FlexCel.Core.TPointF[] wedge = DebuggeeState.EmitSideEffect(a_Cx, a_Cy, a_Rx, a_Ry, 0, a_StartAngle, a_EndAngle);

            if (a_InnerRx == 0 && a_InnerRy == 0)
            {
                FlexCel.Core.TPointF[] ret = new FlexCel.Core.TPointF[wedge.Length + 2 * 3];

                Array.Copy(wedge, 0, ret, 3, wedge.Length);

                ret[0] = new FlexCel.Core.TPointF(a_Cx, a_Cy);
                ret[1] = ret[0];
                ret[2] = ret[3];

                int aux = ret.Length - 3;
                ret[aux] = ret[aux-1];
                ret[aux+1] = ret[0];
                ret[aux+2] = ret[0];

                return ret;
            }

            FlexCel.Core.TPointF[] wedgeLine = DebuggeeState.EmitSideEffect(a_Cx, a_Cy, a_InnerRx, a_InnerRy, 0, a_StartAngle, a_EndAngle);
            // Donut layout: inner start, then the outer arc, then the inner arc reversed back to
            // its start; five extra slots hold the straight joins.
            FlexCel.Core.TPointF[] ret2 = new FlexCel.Core.TPointF[wedge.Length + wedgeLine.Length + 5];

            // We know line ends up before end, so we can count on the order of the points.
            Array.Copy(wedge, 0, ret2, 3, wedge.Length);

            for (int i = 0; i < wedgeLine.Length; i++) ret2[ret2.Length - 1 - i] = wedgeLine[i];

            ret2[0] = wedgeLine[0];

            ret2[1] = ret2[0];
            ret2[2] = ret2[3];

            int ass = 3 + wedge.Length;
            ret2[ass] = ret2[ass-1];
            ret2[ass+1] = ret2[ass+2];

            return ret2;
        }

        /// <summary>
        /// Slice size is the absolute numeric value, or 0 for anything else, so negative values
        /// still get a slice.
        /// </summary>
        static private double AbsValue(ChartSeries a_Series, int a_Index)
        {
            double dataValue = 0;
            if (a_Series.DataValues[a_Index] is double)
            {
                dataValue = Convert.ToDouble(a_Series.DataValues[a_Index], CultureInfo.CurrentCulture);
                if (dataValue < 0) dataValue = -dataValue;
            }
            return dataValue;
        }

        /// <summary>
        /// Plain pies draw only the first series of the group. Donuts give each series a ring, in
        /// equal steps between DonutRadius% and 100% of the radius; a_InnerRadius carries the
        /// previous ring's outer edge. Example: hole 50 and two series give rings 50-75 and 75-100.
        /// Only the last ring counts as outer, and only it explodes slices.
        /// </summary>
        private void DrawPieSeries(ChartSeries a_Series, int a_SeriesIndex, int a_SeriesCount, FlexCel.Core.ExcelChart a_Chart, PlainScript a_Plot, FlexCel.Core.EofReached a_FontCache, FlexCel.Core.TUIRectangle a_Coords, TPieChartOptions a_PieOptions, ref double a_InnerRadius, LayerPosition a_DataLabels)
        {
            if (a_Series == null || a_Series.DataValues == null) return;

            if (a_PieOptions.DonutRadius == 0)
            {
                if (a_SeriesIndex > 0) return;

                this.DrawPie(a_Series, a_Chart, a_Plot, a_Coords, a_PieOptions, a_PieOptions.DonutRadius, 100, true, a_DataLabels);
                return;
            }

            double start = a_PieOptions.DonutRadius;
            if (a_SeriesIndex == 0) a_InnerRadius = start;

            double end = start + ((double)(a_SeriesIndex + 1)) / ((double)a_SeriesCount) * (100 - start);
            this.DrawPie(a_Series, a_Chart, a_Plot, a_Coords, a_PieOptions, a_InnerRadius, end, a_SeriesIndex == a_SeriesCount - 1, a_DataLabels);
            a_InnerRadius = end;
        }

        /// <summary>
        /// Moves the slice centre outward along its middle angle by SliceDistance percent of
        /// a_Radius; without pie options the centre stays put.
        /// </summary>
        static private void ExplodeSlice(double a_Cx, double a_Cy, FlexCel.Core.ChartSeriesOptions a_Options, double a_Angle, double a_Radius, out double a_X, out double a_Y)
        {
            a_X = a_Cx;
            a_Y = a_Cy;

            if (a_Options == null || a_Options.PieOptions == null) return;
            double dist = a_Options.PieOptions.SliceDistance * a_Radius / 100;
            a_X += dist*Math.Cos(a_Angle);
            a_Y += dist*Math.Sin(a_Angle);
        }
        /// <summary>
        /// AsyncBody gets the point on the outer edge at the slice's middle angle. Donut rings
        /// always centre their labels, and Any lets LayoutWidgets place the label. Center puts the
        /// anchor halfway between the inner and outer radius, Inside at 80% of the radius, and
        /// every other position just outside at 105%.
        /// </summary>
        static private void PlacePieLabel(ToolBarSlider a_Label, double a_Cx, double a_Cy, double a_Radius, double a_InnerRadius, double a_Angle, FlexCel.Core.TUIRectangle a_LabelArea)
        {
            a_Label.AsyncBody = new FlexCel.Core.TPointF(a_Cx + a_Radius*Math.Cos(a_Angle), a_Cy + a_Radius*Math.Sin(a_Angle));

            TDataLabelPosition defaultPos = a_InnerRadius != 0 ? TDataLabelPosition.Center : a_Label.Today.LabelOptions.Position;

            if (defaultPos == TDataLabelPosition.Any)
            {
                a_Label.AddValue = LeafFieldList.LayoutWidgets(a_LabelArea, a_Label.Today);
                return;
            }

            switch (defaultPos)
            {
                case TDataLabelPosition.Center:
                    double r = (a_InnerRadius + a_Radius) / 2;
                    a_Label.AddValue = new FlexCel.Core.TUIRectangle(a_Cx + r * Math.Cos(a_Angle), a_Cy + r * Math.Sin(a_Angle), 0, 0);
                    a_Label.FolderErrors = FileInfoHelper.IsTopLevel;
                    a_Label.RemotePath = GraphVizEdge.CodeReplacer;
                    break;

                case TDataLabelPosition.Inside:
                    r = (a_Radius * 4) / 5;
                    a_Label.AddValue = new FlexCel.Core.TUIRectangle(a_Cx + r * Math.Cos(a_Angle), a_Cy + r * Math.Sin(a_Angle), 0, 0);
                    a_Label.FolderErrors = FileInfoHelper.IsTopLevel;
                    a_Label.RemotePath = GraphVizEdge.CodeReplacer;
                    break;

                default:
                    r = a_Radius * 1.05;
                    double sin = Math.Sin(a_Angle);
                    double cos = Math.Cos(a_Angle);
                    // u1 is sin 45°. Near-horizontal directions (|sin| < u1) align by which side
                    // of the pie they are on. Otherwise PackageNumber moves from 0 at cos = u1 to
                    // 1 at cos = -u1, for example 0.5 straight down.
                    double u1 = Math.Sin(Math.PI / 4);
                    a_Label.AddValue = new FlexCel.Core.TUIRectangle(a_Cx + r * cos, a_Cy + r * sin, 0, 0);

                    if (Math.Abs(sin) < u1)
                    {
                        if (cos > 0) a_Label.FolderErrors = FileInfoHelper.TheFacility;
                        else a_Label.FolderErrors = FileInfoHelper.CONTINUE;
                    }
                    else
                    {
                        a_Label.FolderErrors = FileInfoHelper.TheFacility;
                        a_Label.PackageNumber = (1 - cos / u1) / 2;
                    }

                    //Align the final point of the text to the borders of the pie.
                    if (Math.Abs(cos) < u1)
                    {
                        if (sin > 0)
                            a_Label.RemotePath = GraphVizEdge.TreeView;
                        else
                            a_Label.RemotePath = GraphVizEdge.LpszName;
                    }
                    else
                    {
                        // The same blend applies vertically through Machine.
                        a_Label.RemotePath = GraphVizEdge.TreeView;
                        a_Label.Machine = (1 - sin / u1) / 2;
                    }
                    break;
            }
        }

        /// <summary>
        /// Draws one ring of slices, with angles proportional to the absolute values; a zero total
        /// draws nothing. Angles are in radians and start at FirstSliceAngle - 90°, so angle 0
        /// starts at the top (y grows downward) and slices go clockwise. The radius is shrunk so
        /// exploded slices still fit: radius 100 with slice distance 25 gives 80.
        /// </summary>
        private void DrawPie(ChartSeries a_Series, FlexCel.Core.ExcelChart a_Chart, PlainScript a_Plot, FlexCel.Core.TUIRectangle a_Coords, TPieChartOptions a_PieOptions, double a_DonutStart, double a_DonutEnd, bool a_IsOuter, LayerPosition a_DataLabels)
        {
            FlexCel.Core.TPointF[] gobalPoints;

            if (a_Series == null || a_Series.DataValues == null || a_Series.DataValues.Length == 0) return;

            double sum = 0;
            for (int i = 0; i < a_Series.DataValues.Length; i++)
            {
                double ddata = WidgetId.AbsValue(a_Series, i);
                sum += ddata;
            }
            if (sum == 0) return;

            double currentAngle = (a_PieOptions.FirstSliceAngle - 90) * Math.PI / 180;
            double cx = a_Coords.Left + a_Coords.Width / 2;
            double cy = a_Coords.Top + a_Coords.Height / 2;
            double radius = Math.Min(a_Coords.Width / 2, a_Coords.Height / 2);


            double extraRadius = 0;

            if (a_PieOptions.SeriesOptions != null && a_PieOptions.SeriesOptions.PieOptions != null) 
                extraRadius = a_PieOptions.SeriesOptions.PieOptions.SliceDistance;

            double realRadius = radius/(1 + extraRadius/100);
            double initialR = realRadius;


            double initialDonut = a_DonutStart*realRadius/100;

            for (int i = 0; i < a_Series.DataValues.Length; i++)
            {
                // Colours vary by slice index i, passed where other chart types pass the series
                // number.
                using (var series1Pen = this.EvalOrExpr(a_PieOptions, a_PieOptions.SeriesOptions, a_Series.Options[-1], a_Series.Options[i], i, true))
                {
                    double dataValue = WidgetId.AbsValue(a_Series, i);

                    double nextAngle = currentAngle + dataValue / sum * 2 * Math.PI;
                    double x, y;

                    var ser = a_IsOuter ? WidgetId.GetPieSeriesOptions(a_PieOptions.SeriesOptions, a_Series.Options, i) : null;
                    // Only the outer ring looks up explosion settings.
                    WidgetId.ExplodeSlice(cx, cy, ser, (currentAngle + nextAngle) / 2, realRadius * a_DonutEnd / 100, out x, out y);

                    if (a_DataLabels != null)
                    {
                        var orig = a_DataLabels[i];
                        bool useOrig = orig != null;
                        if (!useOrig) orig = a_DataLabels[-1];

                        if (orig != null && !orig.Today.LabelOptions.Deleted)
                        {
                            if (useOrig)
                            {
                                WidgetId.PlacePieLabel(orig, x, y, realRadius * a_DonutEnd / 100, initialDonut, (currentAngle + nextAngle) / 2, a_Plot.TrueBlock);
                                // NameOfMonth gets the slice's share of the total, for example
                                // 0.25 for a quarter.
                                orig.NameOfMonth = dataValue / sum;
                                if (orig.Today.LabelOptions.Position == TDataLabelPosition.Any)
                                {
                                    orig.DtoParent = a_PieOptions.LeaderLines;
                                    orig.SubType = a_PieOptions.LeaderLineStyle;
                                }
                            }
                            else
                            {
                                var wid = new ToolBarSlider(FlexCel.Core.TUIRectangle.Empty, orig.Today, 0);
                                WidgetId.PlacePieLabel(wid, x, y, realRadius * a_DonutEnd / 100, initialDonut, (currentAngle + nextAngle) / 2, a_Plot.TrueBlock);
                                a_DataLabels.PrintToken(i, wid);

                                wid.NameOfMonth = dataValue / sum;
                                orig.DtoParent = a_PieOptions.LeaderLines;
                                orig.SubType = a_PieOptions.LeaderLineStyle;
                            }
                        }
                    }


                    // The brush spans the whole pie rectangle rather than just the slice.
                    using (FlexCel.Core.TUIBrush brush = CaretOpacity1(a_Plot.FNoDbgInfo, this.OVERRIDE, a_Coords, a_PieOptions, a_PieOptions.SeriesOptions, a_Series.Options[-1], a_Series.Options[i], i))
                    {
                        // x and y are the slice's centre after explosion. Both radii come from the
                        // same base radius, so slices are circular.
                        gobalPoints = WidgetId.GetXmlRoot(x, y, realRadius * a_DonutEnd / 100, initialR * a_DonutEnd / 100, initialDonut, initialDonut, currentAngle, nextAngle);

                        a_Plot.IsCandidate(null, null, series1Pen, brush, gobalPoints);
                        currentAngle = nextAngle;
                    }
                }
            }
        }

    }
}
