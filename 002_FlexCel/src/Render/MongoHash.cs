/*
 * Renders one chart onto the canvas this object was built with. InvokeCancel is the entry point:
 * it paints the chart background, keeps the series that have visible data, and sizes the legend
 * and plot area. It then paints the plot area, gridlines, series, axes, data labels, axis captions
 * and finally the legend. CalcValueAxes and CalcCategoryAxes each fill a two-element array of
 * Driver objects (index 0 primary, index 1 secondary) with ranges, units, margins and flags, and
 * nearly every drawing method reads those shared objects. Pens and brushes resolve from the
 * point's options, then the series-wide entry at index -1, then the chart group's options, then an
 * automatic palette colour. Markers, hi-lo lines and up-down bars are collected while series are
 * drawn and painted afterwards, so they end up above the series.
 */
namespace FlexCel.Render
{
    using System;
    using System.Collections.Generic;
    using System.Globalization;
    using FlexCel.Core;

    /// <summary>
    /// Overrides several base members (ConvertAlias, GetFieldIndex, GetNewEnum, BuildNodeModel,
    /// GetTimeout) and keeps the rest of its work in private helpers. Distances in the constants
    /// below are in the same units as the canvas rectangles.
    /// </summary>
    internal class MongoHash : Indent
    {
        internal const double YubicoPanel = 5;
        /// <summary>
        /// Gap between a bar's edge and a data label anchored at that edge, used by PlaceBarLabel
        /// and PlaceLabelOutside.
        /// </summary>
        private const double LabelGap = 2.5;

        /// <summary>
        /// Used as the inset of the chart area, as the padding after a subtracted legend or axis
        /// caption, as the offset of point labels, and as a divisor in the marker radius
        /// (markerSize / 40).
        /// </summary>
        private const double AxisPadding = 5;

        private const double HalfGap = 2.5;

        /// <summary>
        /// Shorthand for false, passed wherever a flag must be off and used in comparisons against
        /// false.
        /// </summary>
        private const bool NoFlag = false;

        /// <summary>
        /// Forwards the drawing target, workbook, shape, settings, bounds, zoom and clipping style
        /// to the base constructor unchanged.
        /// </summary>
        public MongoHash(GroupBy TotalTime, ExcelFile Partitions, TShapeProperties EndCount, SettingsModel WatermarkColor, TUIRectangle SyntaxErrors, double TableEndpoint, TClippingStyle Int64Property)
            : base(TotalTime, Partitions, EndCount, WatermarkColor, SyntaxErrors, TableEndpoint, Int64Property)
        {
        }

        /// <summary>
        /// Copies seven properties of PadCharacter into the base constructor, in the same order as
        /// the parameters of the constructor above.
        /// </summary>
        public MongoHash(BsonBinaryData PadCharacter)
            : base(PadCharacter.IsVirtual, PadCharacter.SocketTimeout, PadCharacter.IpDefault, PadCharacter.IsSingleProc, PadCharacter.WuQuantizer, PadCharacter.ClrNamespace, PadCharacter.Callback)
        {
        }

        /// <summary>
        /// Returns the first options object that carries PieOptions, checking the point's own
        /// entry, then the entry at -1 (series-wide), then the chart group defaults. It returns the
        /// whole options object, not PieOptions, so the caller reads PieOptions itself. It returns
        /// null when no level defines pie settings, and ExplodeSlice then leaves the slice centred.
        /// </summary>
        private static ChartSeriesOptions GetPieOptions(ChartSeriesOptions defaultOptions, TSeriesOptionsList options, int index)
        {
            if (options[index] != null && options[index].PieOptions != null) return options[index];
            if (options[-1] != null && options[-1].PieOptions != null) return options[-1];
            if (defaultOptions != null && defaultOptions.PieOptions != null) return defaultOptions;
            return null;
        }

        /// <summary>
        /// Same lookup order as GetPieOptions, but for MiscOptions. DrawLines uses the result to
        /// decide whether lines are smoothed.
        /// </summary>
        private static ChartSeriesOptions GetMiscOptions(ChartSeriesOptions defaultOptions, TSeriesOptionsList options, int index)
        {
            if (options[index] != null && options[index].MiscOptions != null) return options[index];
            if (options[-1] != null && options[-1].MiscOptions != null) return options[-1];
            if (defaultOptions != null && defaultOptions.MiscOptions != null) return defaultOptions;
            return null;
        }

        /// <summary>
        /// True only for an explicit, non-automatic fill. DrawBarSeries uses it to decide whether a
        /// point needs its own brush instead of the series brush.
        /// </summary>
        internal static bool GetFirstBatch(ChartSeriesOptions options)
        {
            return options != null && options.FillOptions != null && !options.FillOptions.AutomaticColors;
        }

        /// <summary>
        /// True when the options carry their own line formatting. Line and scatter drawing use it
        /// to switch from one polyline to per-segment drawing, and bars use it to build a per-point
        /// pen.
        /// </summary>
        internal static bool QueueWorkItem(ChartSeriesOptions options)
        {
            return options != null && options.LineOptions != null;
        }

        /// <summary>
        /// True when marker options exist; DrawMarkers then takes size, type and colours from the
        /// point instead of the series.
        /// </summary>
        internal static bool DefineParam(ChartSeriesOptions options)
        {
            return options != null && options.MarkerOptions != null;
        }

        /// <summary>
        /// Extra shape options take priority. If they exist but produce no brush, the method falls
        /// back to fillOptions, which must then be non-null. A None pattern means no fill and
        /// returns null. Any other pattern is painted as a solid brush in FgColor, so pattern
        /// detail is not reproduced here. The caller owns the returned brush.
        /// </summary>
        private static TUIBrush CreateFillBrush(GroupBy canvas, ExcelFile workbook, TUIRectangle bounds, ChartFillOptions fillOptions, TShapeOptionList extraOptions)
        {
            if (extraOptions != null)
            {
                TShapeProperties shapeProps = new TShapeProperties();
                shapeProps.ShapeOptions = extraOptions;
                // The rectangle is passed so that gradient or picture fills can be sized to the
                // shape being filled.
                TUIBrush brush = BsonBinaryData.BuildCreator(canvas, workbook, bounds, shapeProps, new SettingsModel(TimeReporter.Converted, 0), 1, NoFlag, Migrator.DependsOn);
                if (brush != null)
                {
                    return brush;
                }
            }
            if (fillOptions.Pattern == TChartFillOptionsPattern.None)
            {
                return null;
            }
            return TUISolidBrush.Create(fillOptions.FgColor);
        }

        /// <summary>
        /// Pie charts without per-series colour variation use palette entry 0 for every slice. All
        /// other cases use colorIndex, so bar and line series get distinct automatic colours.
        /// </summary>
        private static TUIBrush CreateAutomaticBrush(ExcelFile workbook, TChartOptions chartOptions, int colorIndex, bool xlsxMode)
        {
            if (chartOptions.ChangeColorsOnEachSeries || chartOptions.ChartType != TChartType.Pie)
            {
                return WordBoundary1(workbook, colorIndex, xlsxMode);
            }
            else
            {
                return WordBoundary1(workbook, 0, xlsxMode);
            }
        }

        /// <summary>
        /// Resolves a fill brush from the most specific options level that has FillOptions: point,
        /// then series, then chart group. AutomaticColors at that level gives a palette brush
        /// instead of the stored fill. When no level has a fill, the result is an automatic brush
        /// whose xlsx colour mode comes from the chart group's SeriesOptions. The result may be
        /// null (a None pattern), and callers wrap it in using.
        /// </summary>
        internal static TUIBrush TryGetValue(GroupBy canvas, ExcelFile workbook, TUIRectangle bounds, TChartOptions chartOptions, ChartSeriesOptions chartSeriesOptions, ChartSeriesOptions seriesOptions, ChartSeriesOptions pointOptions, int colorIndex)
        {
            if (pointOptions != null && pointOptions.FillOptions != null)
            {
                if (pointOptions.FillOptions.AutomaticColors)
                {
                    return CreateAutomaticBrush(workbook, chartOptions, colorIndex, pointOptions.XlsxMode);
                }
                return CreateFillBrush(canvas, workbook, bounds, pointOptions.FillOptions, pointOptions.ExtraOptions);
            }

            if (seriesOptions != null && seriesOptions.FillOptions != null)
            {
                if (seriesOptions.FillOptions.AutomaticColors)
                {
                    return CreateAutomaticBrush(workbook, chartOptions, colorIndex, seriesOptions.XlsxMode);
                }
                return CreateFillBrush(canvas, workbook, bounds, seriesOptions.FillOptions, seriesOptions.ExtraOptions);
            }

            if (chartSeriesOptions != null && chartSeriesOptions.FillOptions != null)
            {
                if (chartSeriesOptions.FillOptions.AutomaticColors)
                {
                    return CreateAutomaticBrush(workbook, chartOptions, colorIndex, chartSeriesOptions.XlsxMode);
                }
                return CreateFillBrush(canvas, workbook, bounds, chartSeriesOptions.FillOptions, chartSeriesOptions.ExtraOptions);
            }

            // No options level set a fill, so the palette colour mode follows the chart group's
            // series options; with no group options it is the non-xlsx palette.
            bool xlsxMode = chartOptions.SeriesOptions != null && chartOptions.SeriesOptions.XlsxMode;
            return CreateAutomaticBrush(workbook, chartOptions, colorIndex, xlsxMode);
        }

        /// <summary>
        /// Brush for a chart or plot-area frame: the frame's own fill when it has one, else a solid
        /// defaultColor. An Empty default returns null, which the callers treat as no background.
        /// InvokeCancel's background passes white, and the plot area passes silver.
        /// </summary>
        internal static TUIBrush StopWatching(GroupBy canvas, ExcelFile workbook, TUIRectangle bounds, TChartFrameOptions frame, TUIColor defaultColor)
        {
            if (frame != null && frame.FillOptions != null)
            {
                return CreateFillBrush(canvas, workbook, bounds, frame.FillOptions, frame.ExtraOptions);
            }

            if (defaultColor == TUIColor.Empty)
            {
                return null;
            }

            return TUISolidBrush.Create(defaultColor);
        }

        /// <summary>
        /// Uses black as the colour when lineOptions is null; the pen may be null when the line
        /// style is None.
        /// </summary>
        internal override TUIPen ConvertAlias(ChartLineOptions lineOptions, TShapeOptionList extraOptions)
        {
            return CreateLinePen(lineOptions, extraOptions, Colors.Black);
        }

        /// <summary>
        /// Extra shape options, when present and convertible, win over lineOptions. With no line
        /// options the pen is a 0.5-wide pen in defaultColor. Style None returns null, and every
        /// drawing call here receives that null to mean no outline.
        /// </summary>
        private TUIPen CreateLinePen(ChartLineOptions lineOptions, TShapeOptionList extraOptions, TUIColor defaultColor)
        {
            if (extraOptions != null)
            {
                TShapeProperties shapeProps = new TShapeProperties();
                shapeProps.ShapeOptions = extraOptions;
                TUIPen pen = VeryMagic2(SocketTimeout, shapeProps, new SettingsModel(TimeReporter.Converted, 0));
                if (pen != null)
                {
                    return pen;
                }
            }

            if (lineOptions == null)
            {
                return TUIPen.Create(defaultColor, .5);
            }
            if (lineOptions.Style == TChartLineStyle.None)
            {
                return null;
            }
            return CreatePenFromLineOptions(lineOptions);
        }

        /// <summary>
        /// Builds a pen of the clamped weight in LineColor. Styles outside the four dashed cases
        /// keep whatever DashStyle TUIPen.Create gave the pen.
        /// </summary>
        private static TUIPen CreatePenFromLineOptions(ChartLineOptions lineOptions)
        {
            double width = GetLineWidth(lineOptions);

            TUIPen pen = TUIPen.Create(lineOptions.LineColor, width);
            switch (lineOptions.Style)
            {
                case TChartLineStyle.Dot:
                    pen.DashStyle = TUIDashStyle.Dot;
                    break;

                case TChartLineStyle.Dash:
                    pen.DashStyle = TUIDashStyle.Dash;
                    break;

                case TChartLineStyle.DashDot:
                    pen.DashStyle = TUIDashStyle.DashDot;
                    break;

                case TChartLineStyle.DashDotDot:
                    pen.DashStyle = TUIDashStyle.DashDotDot;
                    break;
            }
            return pen;
        }

        /// <summary>
        /// Negative weights become 0 and all other weights are used unchanged. lineOptions must not
        /// be null.
        /// </summary>
        private static double GetLineWidth(ChartLineOptions lineOptions)
        {
            if (lineOptions.LineWeight < 0)
            {
                return 0;
            }
            return lineOptions.LineWeight;
        }

        /// <summary>
        /// A border request (useBlack) returns a plain black pen regardless of the palette.
        /// Otherwise the width comes from the series' line options or is 1. CreateEngine picks the
        /// palette colour with the same pie rule as CreateAutomaticBrush.
        /// </summary>
        private TUIPen CreateAutomaticPen(TChartOptions chartOptions, int colorIndex, bool useBlack, ChartSeriesOptions seriesOptions)
        {
            if (useBlack)
            {
                return TUIPen.Create(Colors.Black);
            }
            bool xlsxMode = seriesOptions != null && seriesOptions.XlsxMode;
            // Every caller that passes non-null seriesOptions has already checked that its
            // LineOptions is non-null, so GetLineWidth is not handed null.
            double width = seriesOptions == null ? 1 : GetLineWidth(seriesOptions.LineOptions);

            if (chartOptions.ChangeColorsOnEachSeries || chartOptions.ChartType != TChartType.Pie)
            {
                return CreateEngine(SocketTimeout, colorIndex, xlsxMode, width);
            }
            else
            {
                return CreateEngine(SocketTimeout, 0, xlsxMode, width);
            }
        }

        /// <summary>
        /// Walks point, series and chart-group options and uses the first with LineOptions. An
        /// automatic line colour gives a palette pen only when the pen is not for a border; a
        /// border with automatic colour goes through ConvertAlias. With no options at any level, a
        /// border gets a black pen and a non-border gets an automatic palette pen of width 1.
        /// </summary>
        internal override TUIPen GetFieldIndex(TChartOptions chartOptions, ChartSeriesOptions chartSeriesOptions, ChartSeriesOptions seriesOptions, ChartSeriesOptions pointOptions, int colorIndex, bool isBorder)
        {
            if (pointOptions != null && pointOptions.LineOptions != null)
            {
                if (pointOptions.LineOptions.AutomaticColors && isBorder == false)
                {
                    return CreateAutomaticPen(chartOptions, colorIndex, isBorder, pointOptions);
                }
                return ConvertAlias(pointOptions.LineOptions, pointOptions.ExtraOptions);
            }

            if (seriesOptions != null && seriesOptions.LineOptions != null)
            {
                if (seriesOptions.LineOptions.AutomaticColors && isBorder == false)
                {
                    return CreateAutomaticPen(chartOptions, colorIndex, isBorder, seriesOptions);
                }
                return ConvertAlias(seriesOptions.LineOptions, seriesOptions.ExtraOptions);
            }

            if (chartSeriesOptions != null && chartSeriesOptions.LineOptions != null)
            {
                if (chartSeriesOptions.LineOptions.AutomaticColors && isBorder == false)
                {
                    return CreateAutomaticPen(chartOptions, colorIndex, isBorder, chartSeriesOptions);
                }
                return ConvertAlias(chartSeriesOptions.LineOptions, chartSeriesOptions.ExtraOptions);
            }

            return CreateAutomaticPen(chartOptions, colorIndex, isBorder, null);
        }

        /// <summary>
        /// Thin wrapper that builds a pen from shape properties with the extra flag forced off; it
        /// may return null, and CreateLinePen then falls back to the line options.
        /// </summary>
        internal static TUIPen VeryMagic2(ExcelFile workbook, TShapeProperties shapeProps, SettingsModel settings)
        {
            return BsonBinaryData.ValidateLogOn(workbook, shapeProps, settings, NoFlag);
        }

        /// <summary>
        /// Border pen for a chart or plot-area frame. With no frame line options it uses
        /// defaultColor, and an Empty default gives null, meaning no border.
        /// </summary>
        internal override TUIPen GetNewEnum(TChartFrameOptions frame, TUIColor defaultColor)
        {
            if (frame != null && frame.LineOptions != null)
            {
                return ConvertAlias(frame.LineOptions, frame.ExtraOptions);
            }

            if (defaultColor == TUIColor.Empty)
            {
                return null;
            }

            return TUIPen.Create(defaultColor);
        }

        /// <summary>
        /// Pen for the main axis line and its tick marks; black when the axis has no line options.
        /// </summary>
        internal TUIPen GetReport(TAxisLineOptions axisLines)
        {
            if (axisLines == null || axisLines.MainAxis == null)
            {
                return TUIPen.Create(Colors.Black);
            }
            return ConvertAlias(axisLines.MainAxis, null);
        }

        /// <summary>
        /// Pen for major gridlines, black when none are configured. DrawAxisGridLines only calls it
        /// after checking MajorGridLines, so the fallback matters only to other callers.
        /// </summary>
        internal TUIPen GetContentType(TAxisLineOptions axisLines)
        {
            if (axisLines == null || axisLines.MajorGridLines == null)
            {
                return TUIPen.Create(Colors.Black);
            }

            return ConvertAlias(axisLines.MajorGridLines, null);
        }

        /// <summary>
        /// Minor gridline counterpart of GetContentType.
        /// </summary>
        internal TUIPen TestNewSyntax(TAxisLineOptions axisLines)
        {
            if (axisLines == null || axisLines.MinorGridLines == null)
            {
                return TUIPen.Create(Colors.Black);
            }

            return ConvertAlias(axisLines.MinorGridLines, null);
        }

        /// <summary>
        /// Maps an automatic colour index to a colour. In xlsx mode it cycles through six theme
        /// colours starting at theme index 4, and the tint rises by 0.1 for each completed cycle:
        /// colorIndex 8 gives theme index 6 with tint 0.1. Otherwise it picks a one-based palette
        /// entry after shifting by 16 plus paletteOffset and wrapping. With a palette of 56
        /// entries, colorIndex 0 gives entry 17 (offset 0) or entry 25 (offset 8).
        /// </summary>
        internal static TUIColor IsMacOsX(ExcelFile workbook, int colorIndex, int paletteOffset, bool xlsxMode)
        {
            if (xlsxMode)
            {
                double tint = 0 + .1 * (colorIndex / 6);
                return TExcelColor.FromTheme((TThemeColor)(4 + (colorIndex % 6)), tint).ToColor(workbook);
            }
            else
            {
                // The modulo keeps the result inside the palette, and the +1 converts the
                // zero-based remainder to the one-based index GetColorPalette takes.
                colorIndex = (colorIndex + 16 + paletteOffset) % (workbook.ColorPaletteCount) + 1;
                return workbook.GetColorPalette(colorIndex, Colors.White);
            }
        }

        /// <summary>
        /// In non-xlsx mode, indices beyond the palette size still get a distinct look: the same
        /// wrapped colour is drawn through a hatch on white, with a different hatch for each
        /// further multiple of the palette size. With 56 entries, index 60 becomes a 50% hatch,
        /// index 120 a dark downward diagonal, and index 300 a small checkerboard. Below the
        /// palette size, and always in xlsx mode, the brush is solid.
        /// </summary>
        internal static TUIBrush WordBoundary1(ExcelFile workbook, int colorIndex, bool xlsxMode)
        {
            if (!xlsxMode)
            {
                if (colorIndex >= workbook.ColorPaletteCount * 5)
                {
                    return TUIHatchBrush.Create(TUIHatchStyle.SmallCheckerBoard, Colors.White, IsMacOsX(workbook, colorIndex, 0, xlsxMode));
                }
                else if (colorIndex >= workbook.ColorPaletteCount * 4)
                {
                    return TUIHatchBrush.Create(TUIHatchStyle.DarkVertical, Colors.White, IsMacOsX(workbook, colorIndex, 0, xlsxMode));
                }
                else if (colorIndex >= workbook.ColorPaletteCount * 3)
                {
                    return TUIHatchBrush.Create(TUIHatchStyle.DarkHorizontal, Colors.White, IsMacOsX(workbook, colorIndex, 0, xlsxMode));
                }
                else if (colorIndex >= workbook.ColorPaletteCount * 2)
                {
                    return TUIHatchBrush.Create(TUIHatchStyle.DarkDownwardDiagonal, Colors.White, IsMacOsX(workbook, colorIndex, 0, xlsxMode));
                }
                else if (colorIndex >= workbook.ColorPaletteCount)
                {
                    return TUIHatchBrush.Create(TUIHatchStyle.Percent50, Colors.White, IsMacOsX(workbook, colorIndex, 0, xlsxMode));
                }
            }
            return TUISolidBrush.Create(IsMacOsX(workbook, colorIndex, 0, xlsxMode));
        }

        /// <summary>
        /// Automatic line pen. The palette offset of 8 shifts non-xlsx lines by eight entries
        /// relative to fills of the same index; xlsx mode ignores the offset.
        /// </summary>
        internal static TUIPen CreateEngine(ExcelFile workbook, int colorIndex, bool xlsxMode, double width)
        {
            return
                TUIPen.Create(
                    IsMacOsX(workbook, colorIndex, 8, xlsxMode), width);
        }

        /// <summary>
        /// Picks a marker shape by cycling through nine shapes. For example, series 10 gives 10 % 9
        /// = 1, a square. A negative number leaves a negative remainder and falls to the default
        /// case.
        /// </summary>
        internal static TChartMarkerType CompareTypeIs(int seriesNumber)
        {
            seriesNumber = seriesNumber % 9; //Since we could use more items from the secondary axis that didn't have markers, we could cycle

            switch (seriesNumber)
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
        /// False for the three marker shapes drawn from crossing lines (X, Star, Plus). Automatic
        /// marker colouring gives those no fill brush.
        /// </summary>
        internal static bool SimpleLinq(TChartMarkerType markerType)
        {
            return !(markerType == TChartMarkerType.X || markerType == TChartMarkerType.Star || markerType == TChartMarkerType.Plus);
        }

        /// <summary>
        /// Chooses the label number format. The axis format wins; a non-date axis with no axis
        /// format falls back to the source cells' format and returns it even when null. A date axis
        /// with no usable format gets a default picked from its base unit: "mmm-yy", "yyyy", or the
        /// regional date format. On a date axis an empty axis format also leads to these defaults.
        /// </summary>
        internal static string DateOf(string axisFormat, string sourceFormat, Driver axis)
        {
            string format = axisFormat;
            if (format == null && (axis == null || axis.DragStarted == false))
            {
                format = sourceFormat;
            }
            if ((axis == null || axis.DragStarted == false || (format != null && format.Length > 0)))
            {
                return format;
            }
            switch (axis.NsSymbolPat)
            {
                case GroupByInfo.IsGenerated:
                    {
                        return "mmm-yy";
                    }
                case GroupByInfo.WExtra:
                    {
                        return "yyyy";
                    }
                default:
                    {
                        return TFlxNumberFormat.RegionalDateString;
                    }
            }
        }

        /// <summary>
        /// Draws the whole chart. The outer TestInt64Shell call is matched by the IsClosureType in
        /// the finally block, so an exception or early return still closes it.
        /// </summary>
        internal void InvokeCancel(ExcelChart chart, EventTable fonts)
        {
            IsVirtual.TestInt64Shell();
            try
            {
                // The background is painted first so everything else is drawn on top of it.
                DrawBackground(chart);
                TChartOptions[] chartOptions = chart.ChartOptions;
                TChartAxis[] chartAxes = chart.GetChartAxis();
                TDataLabel[] dataLabels = chart.GetDataLabels();

                // Built once from the data labels and chart groups. The same table is handed to
                // each series drawer so labels placed there are later drawn by labelDrawer.
                TableAttribute labelTable = new TableAttribute(dataLabels, chartOptions);

                // The chart area is the canvas bounds shrunk by AxisPadding on every side, so a
                // 200 by 100 area becomes 190 by 90. If nothing remains, nothing else is drawn.
                TUIRectangle chartArea = WuQuantizer;
                chartArea.Inflate(-AxisPadding, -AxisPadding);
                if (chartArea.Height <= 0 || chartArea.Width <= 0)
                {
                    return;
                }

                // Keep only the series that have visible data values.
                ChartSeries[] series = new ChartSeries[chart.SeriesCount];
                int visibleCount = 0;

                // Series numbers passed to GetSeries are one-based, while the series array is
                // filled from index 0.
                for (int seriesNumber = 1; seriesNumber <= series.Length; seriesNumber++)
                {
                    ChartSeries oneSeries = chart.GetSeries(seriesNumber, false, true, true);
                    if (!oneSeries.DataValuesHidden)
                    {
                        series[visibleCount] = oneSeries;

                        // Scatter series need numeric X values before the category axis is scaled,
                        // so text or missing categories are replaced here.
                        if (chart.ChartOptions[series[visibleCount].ChartOptionsIndex].ChartType == TChartType.Scatter)
                        {
                            FixScatterCategories(series[visibleCount]);
                        }

                        visibleCount++;
                    }
                }

                // Shrinks the array so later code sees only the visible series and series.Length
                // counts only those.
                if (visibleCount != chart.SeriesCount)
                {
                    ChartSeries[] visibleSeries = new ChartSeries[visibleCount];
                    Array.Copy(series, visibleSeries, visibleCount);
                    series = visibleSeries;
                }

                // These stay null until the first layout pass; CalcPlotArea treats null axes as
                // "use the raw axis rectangle".
                int[] pointCounts = null;

                Driver[] valueAxes = null;

                Driver[] categoryAxes = null;

                int[] groupSeriesCount = null;

                // Error amounts are computed before any axis is scaled, because
                // ApplyErrorBarLimits reads them to widen the axis ranges.
                for (int i = 0; i < series.Length; i++)
                {
                    if (series[i].VerticalErrorBars != null && series[i].DataValues != null)
                    {
                        // The lambdas let the error bars read any series' value by series and
                        // point index. Non-numeric cells read as 0. A vertical bar treats any
                        // non-null cell as present, while a horizontal bar accepts only numeric
                        // categories.
                        series[i].VerticalErrorBars.CalcErrorValues(series.Length, series[i].DataValues.Length,
                            (si, pi) => series[si].DataValues[pi] is double ? (double)series[si].DataValues[pi] : 0,
                            (si, pi) => series[si].DataValues[pi] != null, i);
                    }

                    if (series[i].HorizontalErrorBars != null && series[i].CategoriesValues != null)
                    {
                        series[i].HorizontalErrorBars.CalcErrorValues(series.Length, series[i].CategoriesValues.Length,
                            (si, pi) => series[si].CategoriesValues[pi] is double ? (double)series[si].CategoriesValues[pi] : 0,
                            (si, pi) => series[si].CategoriesValues[pi] is double, i);
                    }
                }

                // OnCaretEvent runs before the layout loop, because SubtractLegend reads the
                // legend's bounds and position while the plot area is computed.
                SQLiteDelegate legend = new SQLiteDelegate(this, SocketTimeout, IsVirtual, chart, chartArea, series, fonts, ClrNamespace, chartOptions);
                legend.OnCaretEvent();

                TUIRectangle plotArea = TUIRectangle.Empty;

                // This instance has no canvas; it is used only through MeasureLabel and
                // AdjustForAxisLabels to measure titles, captions and axis labels.
                MutexProtector measurer = new MutexProtector(this, SocketTimeout, null, chart, chartArea, fonts, ClrNamespace, chartOptions, series, null);
                // Up to three passes, because label sizes depend on the axis scales and the scales
                // depend on the plot area. The first pass runs with null axes; later passes shrink
                // the area to fit the labels of the axes from the previous pass. The loop stops
                // early once the area stops changing, and after every pass the axes match the
                // latest area.
                for (int pass = 0; pass < 3; pass++)
                {
                    TUIRectangle previousPlotArea = plotArea;
                    plotArea = CalcPlotArea(fonts, chart.AutoScalePlotArea, chartAxes, categoryAxes, valueAxes, ref chartArea, legend, measurer, FindTitleLabel(dataLabels));
                    if (plotArea.Height <= 0 || plotArea.Width <= 0)
                    {
                        return;
                    }

                    if (plotArea == previousPlotArea)
                    {
                        break;
                    }

                    CalcValueAxes(plotArea, fonts, chart, series, chartOptions, chartAxes, out pointCounts, out valueAxes, out groupSeriesCount);
                    CalcCategoryAxes(plotArea, fonts, chart, series, chartOptions, chartAxes, pointCounts, valueAxes, out categoryAxes);
                }

                // From here on drawing goes through this wrapper, which carries the final plot
                // area and the full canvas bounds.
                DataReportBase canvas = new DataReportBase(IsVirtual, plotArea, WuQuantizer);

                // Finds the first chart group that has plot-area formatting or is a pie; that
                // group alone decides the plot-area fill and border and whether gridlines are
                // drawn.
                int plotIndex = 0;
                while (plotIndex < chartOptions.Length && chartOptions[plotIndex].PlotArea == null && chartOptions[plotIndex].ChartType != TChartType.Pie)
                {
                    plotIndex++;
                }

                TChartPlotArea plotAreaOptions = null;
                bool isPie = false;
                if (plotIndex < chartOptions.Length)
                {
                    plotAreaOptions = chartOptions[plotIndex].PlotArea;
                    isPie = chartOptions[plotIndex].ChartType == TChartType.Pie;
                }

                FillPlotArea(canvas, plotAreaOptions);

                int axisIndex = 0;
                if (!isPie)
                {
                    // Gridlines use only the primary axes (index 0), and pies get none.
                    DrawGridLines(canvas, categoryAxes[axisIndex], valueAxes[axisIndex]);
                }

                DrawPlotAreaBorder(canvas, plotAreaOptions);

                // AddUrlAcl receives the plot area only while the series are drawn. The finally
                // block closes the pair even if a series throws.
                IsVirtual.TestInt64Shell();
                try
                {
                    IsVirtual.AddUrlAcl(plotArea);
                    DrawSeries(canvas, fonts, chart, chartOptions, plotArea, series, pointCounts, valueAxes, categoryAxes, groupSeriesCount, labelTable);
                }
                finally
                {
                    IsVirtual.IsClosureType();
                }

                // Axes come after the series so axis lines and labels sit above the data.
                DrawAxes(canvas, chartArea, plotArea, fonts, categoryAxes, valueAxes, plotAreaOptions);

                // A second instance, this time bound to the real canvas, draws the data labels
                // placed during series drawing and then each axis caption.
                MutexProtector labelDrawer = new MutexProtector(this, SocketTimeout, IsVirtual, chart, chartArea, fonts, ClrNamespace, chartOptions, series, canvas);
                labelDrawer.AddDefaultItem(dataLabels, labelTable, categoryAxes, valueAxes);

                for (int i = 0; i < categoryAxes.Length; i++)
                {
                    labelDrawer.Singularize(categoryAxes[i].CurrentRequest);
                }

                for (int i = 0; i < valueAxes.Length; i++)
                {
                    labelDrawer.Singularize(valueAxes[i].CurrentRequest);
                }

                // The legend is drawn last so nothing covers it.
                legend.TryReadNull();
            }
            finally
            {
                IsVirtual.IsClosureType();
            }
        }

        /// <summary>
        /// Returns the first data label linked to the chart title, or null when there is no title
        /// or no labels.
        /// </summary>
        private TDataLabel FindTitleLabel(TDataLabel[] dataLabels)
        {
            if (dataLabels == null) return null;

            for (int i = 0; i < dataLabels.Length; i++)
            {
                if (dataLabels[i].LinkedTo == TLinkOption.ChartTitle)
                {
                    return dataLabels[i];
                }
            }
            return null;
        }

        /// <summary>
        /// The first axis record's location is in units of 1/4000 of the chart area. For a chart
        /// area 400 wide starting at 0, Left 200 and Width 3000 give x = 20 and width 300. Once
        /// axes exist, the inner area from CalcInnerPlotArea can only move each edge inward, never
        /// enlarge the rectangle. Without axis records the whole chart area is the plot area.
        /// </summary>
        private TUIRectangle CalcPlotArea(EventTable fonts, bool autoScale, TChartAxis[] chartAxes, Driver[] categoryAxes, Driver[] valueAxes, ref TUIRectangle chartArea, SQLiteDelegate legend, MutexProtector measurer, TDataLabel title)
        {
            TUIRectangle result;
            if (chartAxes != null && chartAxes.Length > 0)
            {
                TUIRectangle axisLocation = chartAxes[0].AxisLocation;

                result = new TUIRectangle(chartArea.Left + (chartArea.Width * axisLocation.Left / 4000), chartArea.Top + (chartArea.Height * axisLocation.Top / 4000), chartArea.Width * axisLocation.Width / 4000, chartArea.Height * axisLocation.Height / 4000);

                if (categoryAxes != null && valueAxes != null)
                {
                    // The inner area is computed on its own; the checks below apply only the edges
                    // where it is tighter than the stored location.
                    TUIRectangle inner = CalcInnerPlotArea(autoScale, fonts, chartArea, result, chartAxes, categoryAxes, valueAxes, legend, measurer, title);
                    if (inner.X > result.X)
                    {
                        double newLeft = inner.X;
                        double oldRight = result.Right;
                        result.X = newLeft;
                        result.Width = oldRight - newLeft;
                    }

                    if (inner.Y > result.Y)
                    {
                        double newTop = inner.Y;
                        double oldBottom = result.Bottom;
                        result.Y = newTop;
                        result.Height = oldBottom - newTop;
                    }

                    if (inner.Right < result.Right)
                    {
                        result.Width = inner.Right - result.X;
                    }

                    if (inner.Bottom < result.Bottom)
                    {
                        result.Height = inner.Bottom - result.Y;
                    }
                }
            }
            else
            {
                result = chartArea;
            }

            return result;
        }

        /// <summary>
        /// With auto-scaling, the title, legend and axis captions are removed from the chart area
        /// first; otherwise the full chart area is available. CalcAxesFreeArea then marks a region
        /// the label adjustments may not cut into. Two passes move the left/right and then the
        /// top/bottom edges just far enough that measured axis labels stay inside the available
        /// space.
        /// </summary>
        private TUIRectangle CalcInnerPlotArea(bool autoScale, EventTable fonts, TUIRectangle chartArea, TUIRectangle axisRect, TChartAxis[] chartAxes, Driver[] categoryAxes, Driver[] valueAxes, SQLiteDelegate legend, MutexProtector measurer, TDataLabel title)
        {
            double left = axisRect.X;
            double top = axisRect.Y;
            double right = axisRect.Right;
            double bottom = axisRect.Bottom;

            TUIRectangle available;
            if (autoScale)
            {
                available = SubtractTitle(chartArea, measurer, title);
                available = SubtractLegend(available, legend);

                available = SubtractAxisCaptions(available, measurer, categoryAxes, valueAxes);
            }
            else
            {
                available = chartArea;
            }

            TUIRectangle inner = CalcAxesFreeArea(chartArea, ref available, categoryAxes, valueAxes);
            // The horizontal pass measures on a rectangle that already uses the inner width, and
            // the vertical pass uses the left and right just computed, so the second pass sees the
            // first one's result.
            AdjustForAxisLabels(true, fonts, chartAxes, measurer, ref left, ref right, ref available, ref inner, new TUIRectangle(inner.Left, axisRect.Top, inner.Width, axisRect.Height));
            AdjustForAxisLabels(false, fonts, chartAxes, measurer, ref top, ref bottom, ref available, ref inner, TUIRectangle.FromLTRB(left, inner.Top, right, inner.Bottom));

            return TUIRectangle.FromLTRB(left, top, right, bottom);
        }

        /// <summary>
        /// Measures labels by drawing them onto a throwaway ErrorPipeline canvas. Axes are
        /// recomputed for the trial bounds from the chart, series and options the measurer was
        /// built with. The rectangle that DeleteToken reports afterwards is treated as the labels'
        /// extent, and AdjustHorizontalLimits or AdjustVerticalLimits turn any overflow into new
        /// edges.
        /// </summary>
        private void AdjustForAxisLabels(bool horizontal, EventTable fonts, TChartAxis[] chartAxes, MutexProtector measurer, ref double low, ref double high, ref TUIRectangle available, ref TUIRectangle inner, TUIRectangle bounds)
        {
            ErrorPipeline measureCanvas = new ErrorPipeline(IsVirtual);
            DataReportBase canvas = new DataReportBase(measureCanvas, bounds, WuQuantizer);

            int[] pointCounts;
            Driver[] valueAxes;
            int[] groupSeriesCount;
            CalcValueAxes(bounds, fonts, measurer.Arrays, measurer.TheValue, measurer.IsInUse, chartAxes, out pointCounts, out valueAxes, out groupSeriesCount);

            Driver[] categoryAxes;
            CalcCategoryAxes(bounds, fonts, measurer.Arrays, measurer.TheValue, measurer.IsInUse, chartAxes, pointCounts, valueAxes, out categoryAxes);

            Driver[] firstAxes = horizontal ? categoryAxes : valueAxes;
            Driver[] secondAxes = horizontal ? valueAxes : categoryAxes;

            // The primary category axis orientation decides which axis list holds the labels that
            // matter for this pass; see DrawAxisLabelsOnly.
            DrawAxisLabelsOnly(fonts, categoryAxes[0].SYMBOLS, firstAxes, secondAxes, available, bounds, canvas);
            if (horizontal)
            {
                AdjustHorizontalLimits(ref available, ref inner, ref bounds, measureCanvas.DeleteToken(), ref low, ref high);
            }
            else
            {
                AdjustVerticalLimits(ref available, ref inner, ref bounds, measureCanvas.DeleteToken(), ref low, ref high);
            }
        }

        /// <summary>
        /// Labels with no extent change nothing. Otherwise each edge moves inward by the overflow
        /// plus 0.01, measured from the available area. For example, bounds.Left 50, labels
        /// starting at 30 and available.Left 10 give left 30.01; if inner.Left is 25, left stops at
        /// 25 because an edge may not pass the free-area boundary. The right edge works the same
        /// way in the other direction.
        /// </summary>
        private static void AdjustHorizontalLimits(ref TUIRectangle available, ref TUIRectangle inner, ref TUIRectangle bounds, TUIRectangle labelBounds, ref double left, ref double right)
        {
            if (labelBounds.Width == 0 || labelBounds.Height == 0)
            {
                return;
            }
            double overflow = bounds.Left - labelBounds.Left + .01;

            if (overflow > 0)
            {
                left = available.Left + overflow;
                if (left > inner.Left)
                {
                    left = inner.Left;
                }
            }

            overflow = labelBounds.Right - bounds.Right + .01;

            if (overflow > 0)
            {
                right = available.Right - overflow;
                if (right < inner.Right)
                {
                    right = inner.Right;
                }
            }
        }

        /// <summary>
        /// Vertical counterpart of AdjustHorizontalLimits: top and bottom move inward by the label
        /// overflow plus 0.01, but never past inner's top and bottom.
        /// </summary>
        private static void AdjustVerticalLimits(ref TUIRectangle available, ref TUIRectangle inner, ref TUIRectangle bounds, TUIRectangle labelBounds, ref double top, ref double bottom)
        {
            if (labelBounds.Width == 0 || labelBounds.Height == 0)
            {
                return;
            }

            double overflow = bounds.Top - labelBounds.Top + .01;
            if (overflow > 0)
            {
                top = available.Top + overflow;
                if (top > inner.Top)
                {
                    top = inner.Top;
                }
            }

            overflow = labelBounds.Bottom - bounds.Bottom + .01;

            if (overflow > 0)
            {
                bottom = available.Bottom - overflow;
                if (bottom < inner.Bottom)
                {
                    bottom = inner.Bottom;
                }
            }
        }

        /// <summary>
        /// The horizontal pass needs the labels that stick out to the left or right, and those
        /// belong to the vertical axes. When the primary category axis runs horizontally (swapped),
        /// those are the value axes, so the lists trade places. A null label brush means no
        /// background is painted while measuring.
        /// </summary>
        private void DrawAxisLabelsOnly(EventTable fonts, bool swapped, Driver[] firstAxes, Driver[] secondAxes, TUIRectangle chartArea, TUIRectangle plotArea, DataReportBase canvas)
        {
            if (swapped)
            {
                DrawAxisList(canvas, chartArea, plotArea, fonts, secondAxes, firstAxes, null);
            }
            else
            {
                DrawAxisList(canvas, chartArea, plotArea, fonts, firstAxes, secondAxes, null);
            }
        }

        /// <summary>
        /// Records which sides carry a shown axis, then keeps part of each span as a free area the
        /// label adjustments may not enter. On a span 0..400, axes on both sides keep 100..300 and
        /// a low-side-only axis keeps 200..400; any other case keeps 0..200.
        /// </summary>
        private static TUIRectangle CalcAxesFreeArea(TUIRectangle chartArea, ref TUIRectangle area, Driver[] categoryAxes, Driver[] valueAxes)
        {
            bool atLeft = false;
            bool atRight = false;
            bool atTop = false;
            bool atBottom = false;

            FindAxisSides(categoryAxes, valueAxes, ref atLeft, ref atRight, ref atTop, ref atBottom);
            FindAxisSides(valueAxes, categoryAxes, ref atLeft, ref atRight, ref atTop, ref atBottom);

            double left;
            double top;
            double right;
            ShrinkRange(area.Left, area.Right, atLeft, atRight, out left, out right);

            double bottom;
            ShrinkRange(area.Top, area.Bottom, atTop, atBottom, out top, out bottom);

            return new TUIRectangle(left, top, right - left, bottom - top);
        }

        /// <summary>
        /// An axis counts only when shown (Forced). A horizontal axis (SYMBOLS) sits at the top
        /// when its partner axis is reversed and at the bottom otherwise. A vertical axis sits on
        /// the left or right depending on whether its partner crosses at its maximum (LessEqual)
        /// and is reversed; either condition alone moves it right. Axes pair by index with
        /// otherAxes, so both arrays must be the same length.
        /// </summary>
        private static void FindAxisSides(Driver[] axes, Driver[] otherAxes, ref bool atLeft, ref bool atRight, ref bool atTop, ref bool atBottom)
        {
            for (int i = 0; i < axes.Length; i++)
            {
                Driver axis = axes[i];
                if (axis.Forced)
                {
                    if (axis.SYMBOLS)
                    {
                        if (otherAxes[i].PartitionState)
                        {
                            atTop = true;
                        }
                        else
                        {
                            atBottom = true;
                        }
                    }
                    else
                    {
                        if (otherAxes[i].LessEqual)
                        {
                            if (otherAxes[i].PartitionState)
                            {
                                atLeft = true;
                            }
                            else
                            {
                                atRight = true;
                            }
                        }
                        else
                        {
                            if (otherAxes[i].PartitionState)
                            {
                                atRight = true;
                            }
                            else
                            {
                                atLeft = true;
                            }
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Worked spans for start 0 and end 400: low and high side give 100..300, low side only
        /// gives 200..400, and anything else gives 0..200.
        /// </summary>
        private static void ShrinkRange(double start, double end, bool lowSide, bool highSide, out double newStart, out double newEnd)
        {
            double length = end - start;
            if (lowSide)
            {
                if (highSide)
                {
                    newStart = start + length / 4;
                    newEnd = end - length / 4;
                }
                else
                {
                    newStart = start + length / 2;
                    newEnd = end;
                }
            }
            else
            {
                newStart = start;
                newEnd = end - length / 2;
            }
        }

        /// <summary>
        /// A missing title leaves the area unchanged. Otherwise its measured height is cut from the
        /// top, with no extra padding.
        /// </summary>
        private TUIRectangle SubtractTitle(TUIRectangle area, MutexProtector measurer, TDataLabel title)
        {
            if (title == null)
            {
                return area;
            }

            TUIRectangle titleBounds = MeasureLabel(area, title, measurer);
            return SubtractRect(area, titleBounds, TChartLegendPos.Top);
        }

        /// <summary>
        /// Category captions are removed before value captions; each step works on the area the
        /// previous one left.
        /// </summary>
        private TUIRectangle SubtractAxisCaptions(TUIRectangle area, MutexProtector measurer, Driver[] categoryAxes, Driver[] valueAxes)
        {
            TUIRectangle result = area;
            result = SubtractAxisCaptionsFor(measurer, categoryAxes, valueAxes, result);
            result = SubtractAxisCaptionsFor(measurer, valueAxes, categoryAxes, result);
            return result;
        }

        /// <summary>
        /// Hidden axes have no caption space. Each shown axis removes its caption from the side
        /// chosen by GetCaptionPosition.
        /// </summary>
        private TUIRectangle SubtractAxisCaptionsFor(MutexProtector measurer, Driver[] axes, Driver[] otherAxes, TUIRectangle area)
        {
            for (int i = 0; i < axes.Length; i++)
            {
                if (axes[i].Forced)
                {
                    area = SubtractAxisCaption(area, measurer, axes[i], otherAxes[i]);
                }
            }
            return area;
        }

        private TUIRectangle SubtractAxisCaption(TUIRectangle area, MutexProtector measurer, Driver axis, Driver otherAxis)
        {
            TUIRectangle captionBounds = MeasureLabel(area, axis.CurrentRequest, measurer);
            return SubtractRect(area, captionBounds, GetCaptionPosition(axis, otherAxis));
        }

        /// <summary>
        /// Uses the same side rules as FindAxisSides and reuses the legend position enum to tell
        /// SubtractRect which edge to cut.
        /// </summary>
        private TChartLegendPos GetCaptionPosition(Driver axis, Driver otherAxis)
        {
            if (axis.SYMBOLS)
            {
                if (otherAxis.PartitionState)
                {
                    return TChartLegendPos.Top;
                }
                return TChartLegendPos.Bottom;
            }
            else
            {
                if (otherAxis.LessEqual)
                {
                    if (otherAxis.PartitionState)
                    {
                        return TChartLegendPos.Left;
                    }
                    return TChartLegendPos.Right;
                }
                else
                {
                    if (otherAxis.PartitionState)
                    {
                        return TChartLegendPos.Right;
                    }
                    return TChartLegendPos.Left;
                }
            }
        }

        /// <summary>
        /// Rebinds the shared measurer to a fresh measuring canvas and area before drawing, so the
        /// reported extent covers only this label. The measurer keeps this canvas until the next
        /// call rebinds it.
        /// </summary>
        private TUIRectangle MeasureLabel(TUIRectangle area, TDataLabel label, MutexProtector measurer)
        {
            ErrorPipeline measureCanvas = new ErrorPipeline(IsVirtual);
            DataReportBase canvas = new DataReportBase(measureCanvas, area, WuQuantizer);

            measurer.AddFault(measureCanvas, canvas);
            measurer.ParseTo(area);
            measurer.Singularize(label);

            return measureCanvas.DeleteToken();
        }

        /// <summary>
        /// The legend's position picks the edge SubtractRect trims.
        /// </summary>
        private TUIRectangle SubtractLegend(TUIRectangle area, SQLiteDelegate legend)
        {
            TUIRectangle legendBounds = legend.AbortSession();
            TChartLegendPos legendPos = legend.TestBAsA();
            return SubtractRect(area, legendBounds, legendPos);
        }

        /// <summary>
        /// A zero-sized rectangle removes nothing. Bottom, right and left cut the used size plus
        /// AxisPadding, and top cuts the height alone. Corner cuts both the top (height plus
        /// padding) and the right (width plus padding). For example, a 400-wide area with an
        /// 80-wide legend on the right ends at 400 - 80 - 5 = 315. NotDocked and unknown positions
        /// leave the area as is.
        /// </summary>
        private static TUIRectangle SubtractRect(TUIRectangle area, TUIRectangle used, TChartLegendPos position)
        {
            if (used.Width == 0 || used.Height == 0)
            {
                return area;
            }

            switch (position)
            {
                case TChartLegendPos.Bottom:
                    return TUIRectangle.FromLTRB(area.Left, area.Top, area.Right, area.Bottom - used.Height - AxisPadding);

                case TChartLegendPos.Corner:
                    return TUIRectangle.FromLTRB(area.Left, area.Top + used.Height + AxisPadding, area.Right - used.Width - AxisPadding, area.Bottom);

                case TChartLegendPos.Top:
                    return TUIRectangle.FromLTRB(area.Left, area.Top + used.Height, area.Right, area.Bottom);

                case TChartLegendPos.Right:
                    return TUIRectangle.FromLTRB(area.Left, area.Top, area.Right - used.Width - AxisPadding, area.Bottom);

                case TChartLegendPos.Left:
                    return TUIRectangle.FromLTRB(area.Left + used.Width + AxisPadding, area.Top, area.Right, area.Bottom);

                case TChartLegendPos.NotDocked:
                default:
                    return area;
            }
        }

        /// <summary>
        /// True as soon as any category is a string or rich string; null categories return false.
        /// </summary>
        private bool HasTextCategories(ChartSeries series)
        {
            if (series.CategoriesValues == null) return false;
            for (int i = 0; i < series.CategoriesValues.Length; i++)
            {
                if (series.CategoriesValues[i] is string || series.CategoriesValues[i] is TRichString)
                {
                    return true;
                }
            }
            return false;
        }

        /// <summary>
        /// Scatter X values must be numbers. Missing categories become 1..n, one per data value.
        /// Text categories are replaced by their one-based position, except nulls at the end: ["a",
        /// null, "b", null] becomes [1, 2, 3, null]. All-numeric categories are left untouched.
        /// </summary>
        private void FixScatterCategories(ChartSeries series)
        {
            if (series.CategoriesValues == null && series.DataValues != null)
            {
                series.CategoriesValues = new object[series.DataValues.Length];
                for (int i = 0; i < series.CategoriesValues.Length; i++)
                {
                    series.CategoriesValues[i] = (double)(i + 1);
                }
            }
            else
            {
                if (HasTextCategories(series))
                {
                    bool trailingEmpty = true;
                    for (int i = series.CategoriesValues.Length - 1; i >= 0; i--)
                    {
                        if (series.CategoriesValues[i] == null && trailingEmpty)
                        {
                            continue;
                        }
                        trailingEmpty = false;
                        series.CategoriesValues[i] = (double)(i + 1);
                    }
                }
            }
        }

        /// <summary>
        /// The background fill defaults to white and its border to black. Rounded corners go
        /// through one call; otherwise the rectangle is filled and outlined separately. AddUrlAcl
        /// receives the canvas bounds whether or not a background exists.
        /// </summary>
        private void DrawBackground(ExcelChart chart)
        {
            if (chart.Background != null)
            {
                using (TUIBrush brush = StopWatching(IsVirtual, SocketTimeout, WuQuantizer, chart.Background, Colors.White))
                using (TUIPen pen = GetNewEnum(chart.Background, Colors.Black))
                {
                    if (chart.Background.RoundedCorners)
                    {
                        TextTool.NumberConst(IsVirtual, WuQuantizer, TClippingStyle.None, .1, brush, pen);
                    }
                    else
                    {
                        IsVirtual.TrimFragment(brush, WuQuantizer);
                        IsVirtual.ToCookie(pen, WuQuantizer.Left, WuQuantizer.Top, WuQuantizer.Width, WuQuantizer.Height);
                    }
                }
            }
            IsVirtual.AddUrlAcl(WuQuantizer);
        }

        /// <summary>
        /// Without plot-area options nothing is painted. With options but no frame fill, the plot
        /// area is filled silver.
        /// </summary>
        private void FillPlotArea(DataReportBase canvas, TChartPlotArea plotAreaOptions)
        {
            if (plotAreaOptions != null)
            {
                using (TUIBrush brush = StopWatching(canvas.ColumnIntProp1, SocketTimeout, canvas.Baseline, plotAreaOptions.ChartFrameOptions, Colors.Silver))
                {
                    canvas.WriteOperand(null, null, brush, canvas.Baseline);
                }
            }
        }

        /// <summary>
        /// Value-axis gridlines come first. Each axis has its own list, so duplicate suppression
        /// works only between one axis's major and minor lines.
        /// </summary>
        private void DrawGridLines(DataReportBase canvas, Driver categoryAxis, Driver valueAxis)
        {
            List<double> valueLines = new List<double>();
            DrawAxisGridLines(canvas, valueAxis, categoryAxis, valueAxis.Rvtype, valueLines, SocketTimeout.OptionsDates1904);

            List<double> categoryLines = new List<double>();
            DrawAxisGridLines(canvas, categoryAxis, valueAxis, categoryAxis.Rvtype, categoryLines, SocketTimeout.OptionsDates1904);
        }

        /// <summary>
        /// Outlines the plot area with the frame's line or black; skipped without plot-area
        /// options.
        /// </summary>
        private void DrawPlotAreaBorder(DataReportBase canvas, TChartPlotArea plotAreaOptions)
        {
            if (plotAreaOptions != null)
            {
                using (TUIPen pen = GetNewEnum(plotAreaOptions.ChartFrameOptions, Colors.Black))
                {
                    canvas.ColumnIntProp1.ToCookie(pen, canvas.Baseline.Left, canvas.Baseline.Top, canvas.Baseline.Width, canvas.Baseline.Height);
                }
            }
        }

        /// <summary>
        /// A hidden axis draws no gridlines. Major lines are drawn first and share drawnLines with
        /// the minor pass, so a minor line is skipped where a major line already stands. With major
        /// 10 and minor 2, the minor offsets 0 and 10 are skipped and 2, 4, 6 and 8 are drawn.
        /// </summary>
        private void DrawAxisGridLines(DataReportBase canvas, Driver axis, Driver otherAxis, double margin, List<double> drawnLines, bool dates1904)
        {
            if (axis.Forced == false) return;

            if (axis.BindingInits != null && axis.BindingInits.MajorGridLines != null)
            {
                using (TUIPen pen = GetContentType(axis.BindingInits))
                {
                    DrawTicks(canvas, pen, canvas.Baseline, axis, otherAxis, axis.Millisecond, margin, drawnLines, dates1904, axis.CurrentHandler);
                }
            }

            if (axis.BindingInits != null && axis.BindingInits.MinorGridLines != null)
            {
                using (TUIPen pen = TestNewSyntax(axis.BindingInits))
                {
                    DrawTicks(canvas, pen, canvas.Baseline, axis, otherAxis, axis.JobMgr, margin, drawnLines, dates1904, axis.EventLock);
                }
            }
        }

        /// <summary>
        /// Walks the tick positions from the axis start toward its end. Multiplying by direction
        /// turns the vertical case (moving up, toward smaller y) into the same "at most axisEnd"
        /// test as the horizontal case. drawnPositions stays sorted: BinarySearch's complement is
        /// the insertion index, so each offset (tickIndex * unit, counted from the axis start) is
        /// drawn at most once per list.
        /// </summary>
        private static void DrawTicks(DataReportBase canvas, TUIPen pen, TUIRectangle bounds, Driver axis, Driver otherAxis, double unit, double margin, List<double> drawnPositions, bool dates1904, GroupByInfo dateUnit)
        {
            if (unit <= 0)
            {
                return;
            }

            double axisEnd;
            int direction;
            double spacing;
            double firstTick;
            CalcTickSpacing(bounds, axis, unit, margin, out axisEnd, out direction, out spacing, out firstTick);

            // A zero spacing or one pointing against the axis direction (empty or inverted range)
            // draws nothing.
            if (spacing == 0 || Math.Sign(spacing) != Math.Sign(direction)) return;

            double position = firstTick;
            int tickIndex = 0;

            while (position * direction <= axisEnd + Tolerance)
            {
                double tickValue = tickIndex * unit;

                int found = drawnPositions.BinarySearch(tickValue);

                if (found < 0)
                {
                    drawnPositions.Insert(~found, tickValue);
                    DrawAxisLineAt(canvas, pen, bounds, position, axis, otherAxis);
                }

                tickIndex++;
                position = GetNextTickPosition(ref bounds, axis, unit, margin, dates1904, direction, spacing, firstTick, tickIndex, dateUnit);
            }
        }


        /// <summary>
        /// On a date axis ticks advance by calendar steps. SetMaxCount returns the date tickIndex *
        /// unit steps after the axis minimum, and that date is mapped linearly onto the axis length
        /// minus both margins. Steps of months or years are not equally wide. On any other axis
        /// ticks are evenly spaced.
        /// </summary>
        private static double GetNextTickPosition(ref TUIRectangle bounds, Driver axis, double unit, double margin, bool dates1904, int direction, double spacing, double firstTick, int tickIndex, GroupByInfo dateUnit)
        {
            if (axis.DragStarted && axis.SignOutCalled > axis.ErrorReason)
            {
                double tickDate = NoopPublisher.SetMaxCount(axis.ErrorReason, dateUnit, (int)unit * tickIndex, dates1904);
                double length = axis.SYMBOLS ? bounds.Width : bounds.Height;
                length -= 2 * margin;
                return firstTick + direction * (length * (tickDate - axis.ErrorReason) / (axis.SignOutCalled - axis.ErrorReason));
            }

            return firstTick + spacing * tickIndex;
        }

        /// <summary>
        /// Produces the first tick, the spacing and the end test for an axis running right
        /// (horizontal) or up (vertical). When min equals max there is a single tick in the middle:
        /// on a horizontal axis 200 wide starting at 0, firstTick is 100 and spacing becomes 400,
        /// so the next tick is already past the end. An inverted range or zero unit gives spacing
        /// 0. Otherwise spacing is the usable length over the range times the unit: height 300,
        /// margin 0, range 0..100 and unit 20 give -60.
        /// </summary>
        private static void CalcTickSpacing(TUIRectangle bounds, Driver axis, double unit, double margin, out double axisEnd, out int direction, out double spacing, out double firstTick)
        {
            double length = axis.SYMBOLS ? bounds.Width : bounds.Height;
            axisEnd = axis.SYMBOLS ? bounds.Right : -bounds.Top;
            direction = axis.SYMBOLS ? 1 : -1;

            firstTick = axis.SYMBOLS ? bounds.Left : bounds.Bottom;

            if (axis.SignOutCalled == axis.ErrorReason)
            {
                spacing = direction * length / 2; firstTick += spacing; spacing = spacing * 4;
                return;
            }

            if (axis.SignOutCalled < axis.ErrorReason || unit == 0)
            {
                spacing = 0;
                return;
            }
            spacing = direction * (length - 2 * margin) / (axis.SignOutCalled - axis.ErrorReason) * unit;
        }

        /// <summary>
        /// Draws across the axis: a horizontal axis gets vertical segments spanning the bounds'
        /// height at x = position, and a vertical axis gets horizontal segments spanning the width.
        /// </summary>
        private static void DrawAxisLineAt(DataReportBase canvas, TUIPen pen, TUIRectangle bounds, double position, Driver axis, Driver otherAxis)
        {
            if (axis.SYMBOLS)
            {
                canvas.TestOkTrue(axis, otherAxis, pen, position, bounds.Top, position, bounds.Bottom);
            }
            else
            {
                canvas.TestOkTrue(axis, otherAxis, pen, bounds.Left, position, bounds.Right, position);
            }
        }

        /// <summary>
        /// The label background brush exists only when at least one of the four axes asks for an
        /// opaque label background; it then uses the plot-area fill, or silver when the frame has
        /// no fill.
        /// </summary>
        private TUIBrush GetLabelBackgroundBrush(TUIRectangle plotArea, TChartPlotArea plotAreaOptions, Driver categoryAxis1, Driver categoryAxis2, Driver valueAxis1, Driver valueAxis2)
        {
            if ((categoryAxis1.LogLevels == null || categoryAxis1.LogLevels.BackgroundMode != TBackgroundMode.Opaque)
                && (categoryAxis2.LogLevels == null || categoryAxis2.LogLevels.BackgroundMode != TBackgroundMode.Opaque)
                && (valueAxis1.LogLevels == null || valueAxis1.LogLevels.BackgroundMode != TBackgroundMode.Opaque)
                && (valueAxis2.LogLevels == null || valueAxis2.LogLevels.BackgroundMode != TBackgroundMode.Opaque))
            {
                return null;
            }

            return StopWatching(IsVirtual, SocketTimeout, plotArea, plotAreaOptions.ChartFrameOptions, Colors.Silver);
        }

        /// <summary>
        /// Value axes are drawn before category axes. The shared label brush is disposed only after
        /// both lists are finished.
        /// </summary>
        private void DrawAxes(DataReportBase canvas, TUIRectangle chartArea, TUIRectangle plotArea, EventTable fonts, Driver[] categoryAxes, Driver[] valueAxes, TChartPlotArea plotAreaOptions)
        {
            using (TUIBrush labelBrush = GetLabelBackgroundBrush(plotArea, plotAreaOptions, categoryAxes[0], categoryAxes[1], valueAxes[0], valueAxes[1]))
            {
                DrawAxisList(canvas, chartArea, plotArea, fonts, valueAxes, categoryAxes, labelBrush);
                DrawAxisList(canvas, chartArea, plotArea, fonts, categoryAxes, valueAxes, labelBrush);
            }
        }

        /// <summary>
        /// Finds where this axis crosses its partner. If the partner crosses at its maximum, the
        /// axis goes to the plot's top (horizontal axis) or right (vertical axis) with labels above
        /// or right. Otherwise the partner's cross value (Author) is turned into a fraction of its
        /// range. For example, partner range 0..100 with cross 25, plot bottom 300, height 200 and
        /// margin 0 put a horizontal axis at y = 250. Positions beyond the top or left edge are
        /// pulled back to it.
        /// </summary>
        private static double GetAxisPosition(TUIRectangle plotArea, Driver axis, Driver otherAxis, out bool labelsBelow, out bool ticksBelow, out double labelPosition)
        {
            labelsBelow = true;

            if (otherAxis.LessEqual)
            {
                labelsBelow = false;

                double maxPosition = axis.SYMBOLS ? plotArea.Top : plotArea.Right;

                ticksBelow = labelsBelow;
                labelPosition = GetLabelPosition(plotArea, axis, maxPosition, ref labelsBelow);

                return maxPosition;
            }

            double otherMin = otherAxis.ErrorReason;

            if (otherAxis.Received != null && otherAxis.Received.ValueAxisBetweenCategories)
            {
                // Between-categories partners place the crossing half a category earlier, matching
                // where the category slots begin.
                otherMin -= .5;
            }

            double crossFraction = otherAxis.SignOutCalled == otherAxis.ErrorReason
                ? 0
                : ((otherAxis.Author - otherMin) / (otherAxis.SignOutCalled - otherAxis.ErrorReason));

            double minPosition = axis.SYMBOLS ? plotArea.Top : plotArea.Left;

            double position = axis.SYMBOLS
                                ? plotArea.Bottom - (plotArea.Height - otherAxis.Rvtype * 2) * crossFraction + otherAxis.Rvtype
                                : plotArea.Left + (plotArea.Width - otherAxis.Rvtype * 2) * crossFraction - otherAxis.Rvtype;
            if (position < minPosition)
            {
                position = minPosition;
            }

            // The tick side is captured before GetLabelPosition runs, because that call may move
            // the labels to the low or high end while the ticks stay beside the axis.
            ticksBelow = labelsBelow;
            labelPosition = GetLabelPosition(plotArea, axis, position, ref labelsBelow);
            return position;
        }

        /// <summary>
        /// None and NextToAxis keep the labels at the axis. LowEnd forces them to the plot's bottom
        /// (horizontal axis) or left (vertical axis) with labelsBelow true. HighEnd forces them to
        /// the top or right with labelsBelow false.
        /// </summary>
        private static double GetLabelPosition(TUIRectangle plotArea, Driver axis, double axisPosition, ref bool labelsBelow)
        {
            if (axis.LogLevels != null)
            {
                switch (axis.LogLevels.LabelPosition)
                {
                    case TAxisLabelPosition.None:

                    case TAxisLabelPosition.NextToAxis:
                        {
                            break;
                        }
                    case TAxisLabelPosition.LowEnd:
                        {
                            labelsBelow = true;
                            if (!axis.SYMBOLS) return plotArea.Left;
                            return plotArea.Bottom;
                        }
                    case TAxisLabelPosition.HighEnd:
                        {
                            labelsBelow = false;
                            if (!axis.SYMBOLS) return plotArea.Right;
                            return plotArea.Top;
                        }
                }
            }
            return axisPosition;
        }

        /// <summary>
        /// For each shown axis: compute its position, resolve the label font, measure a sample text
        /// once, then draw the axis line, the tick marks and one label per major step. The sample
        /// height sets the tick lengths and its width sets the label gap. Per-label drawing is
        /// wrapped in TestInt64Shell and IsClosureType on the canvas.
        /// </summary>
        private void DrawAxisList(DataReportBase canvas, TUIRectangle chartArea, TUIRectangle plotArea, EventTable fonts, Driver[] axes, Driver[] otherAxes, TUIBrush labelBrush)
        {
            for (int i = 0; i < axes.Length; i++)
            {
                if (axes[i].Forced)
                {
                    bool labelsBelow;
                    bool ticksBelow;
                    double labelPosition;
                    double axisPosition = GetAxisPosition(plotArea, axes[i], otherAxes[i], out labelsBelow, out ticksBelow, out labelPosition);

                    TUIFont font = fonts.RoundtripAsync(axes[i].S2dLookupX.Font, ClrNamespace);
                    TUITextDecoration decoration = ExcelFont.ConvertTextDecoration(axes[i].S2dLookupX.Font);

                    TUISize textSize = canvas.PrepareCommand(UrlStatus.SchemaChngd, font, null);

                    DrawAxisLine(canvas, plotArea, axes[i], otherAxes[i], axisPosition);

                    DrawTickMarks(canvas, plotArea, axes[i], otherAxes[i], axisPosition, textSize.Height, ticksBelow, axes[i].Rvtype, SocketTimeout.OptionsDates1904);

                    double majorUnit = axes[i].Millisecond;
                    // Plain category axes label every category (unit 1), whatever major unit ticks
                    // and gridlines use.
                    if (axes[i].IsIdentity && axes[i].DragStarted == false)
                    {
                        majorUnit = 1;
                    }
                    if (majorUnit != 0)
                    {
                        double axisEnd;
                        int direction;
                        double spacing;
                        double firstTick;
                        CalcTickSpacing(plotArea, axes[i], majorUnit, axes[i].Rvtype, out axisEnd, out direction, out spacing, out firstTick);

                        if (spacing == 0 || Math.Sign(spacing) != Math.Sign(direction))
                        {
                            return;
                        }

                        // On date axes and between-category axes the labels move one margin along
                        // the axis, so they sit in the middle of the category slot. With a
                        // category width of 40 (margin 20), the first label sits 20 past the axis
                        // start.
                        double offset = 0;
                        if (axes[i].SignOutCalled > axes[i].ErrorReason)
                        {
                            if (axes[i].DragStarted)
                            {
                                offset = axes[i].Rvtype * direction;
                            }
                            else if (axes[i].Received != null && axes[i].Received.ValueAxisBetweenCategories)
                            {
                                offset = axes[i].Rvtype * direction;
                            }
                        }

                        double tickPosition = firstTick + offset;

                        canvas.ColumnIntProp1.TestInt64Shell();
                        int tickIndex = 0;
                        while (tickPosition * direction <= axisEnd + Tolerance)
                        {
                            // The next tick is computed first so DrawAxisLabel gets the slot width
                            // between two labels, which it uses to size and align the label.
                            double nextTick = GetNextTickPosition(ref plotArea, axes[i], majorUnit, axes[i].Rvtype, SocketTimeout.OptionsDates1904, direction, spacing, firstTick + offset, tickIndex + 1, axes[i].CurrentHandler);

                            DrawAxisLabel(canvas, fonts, chartArea, ref plotArea, axes[i],
                                otherAxes[i], labelBrush, labelPosition, labelsBelow, font, decoration,
                                ref textSize, tickPosition, tickIndex, majorUnit, nextTick - tickPosition);

                            tickPosition = nextTick;
                            tickIndex++;
                        }
                        canvas.ColumnIntProp1.IsClosureType();
                    }
                }
            }
        }

        /// <summary>
        /// Skips labels that are turned off, labels on an invisible axis line when the options ask
        /// for that, and ticks not on the label frequency. It then builds the text, a rectangle
        /// between the axis and the chart edge, and an alignment that depends on the rotation. Text
        /// is laid out into lines, and the rectangle is mirrored to the other side of the axis when
        /// needed. An opaque background is painted before the text is drawn.
        /// </summary>
        private void DrawAxisLabel(DataReportBase canvas, EventTable fonts, TUIRectangle chartArea, ref TUIRectangle plotArea, Driver axis, Driver otherAxis, TUIBrush labelBrush,
            double labelPosition, bool labelsBelow, TUIFont font, TUITextDecoration decoration, ref TUISize textSize, double tickPosition, int tickIndex, double majorUnit, double tickSpacing)
        {
            if (axis.LogLevels == null || axis.LogLevels.LabelPosition == TAxisLabelPosition.None)
                return;

            if (axis.BindingInits != null && axis.BindingInits.DoNotDrawLabelsIfNotDrawingAxis && axis.BindingInits.MainAxis.Style == TChartLineStyle.None)
                return;

            // Labels are mirrored when exactly one of "labels below" and "partner axis reversed"
            // is true.
            bool flipped = labelsBelow ^ otherAxis.PartitionState;

            int labelFrequency = 1;
            if (axis.Received != null)
            {
                labelFrequency = axis.Received.LabelFrequency;
            }

            // With a LabelFrequency of 3, labels appear at ticks 0, 3, 6 and so on; a frequency of
            // 0 or less labels every tick.
            if (labelFrequency > 0 && tickIndex % labelFrequency != 0)
            {
                return;
            }

            TUIColor labelColor;
            string labelText;
            BuildNodeModel(axis, tickIndex, majorUnit, out labelColor, out labelText);

            int rotation = 0;

            THFlxAlignment hAlign = THFlxAlignment.center;
            TVFlxAlignment vAlign = labelsBelow ? TVFlxAlignment.top : TVFlxAlignment.bottom;
            if (!axis.SYMBOLS)
            {
                hAlign = labelsBelow ? THFlxAlignment.right : THFlxAlignment.left;
                vAlign = TVFlxAlignment.center;
            }

            if (axis.LogLevels != null)
            {
                rotation = axis.LogLevels.Rotation;
            }
            bool alignFlag;
            bool isVertical;

            // The tick step is negative on vertical axes, so its absolute value is used. Centred
            // labels start half a step before the tick.
            double labelSpan = Math.Abs(tickSpacing);
            double labelOffset = labelSpan / 2;

            // Converts the stored rotation into the angle in degrees that the rest of the method
            // uses, and reports whether the text is vertical.
            double angle = FixedField.GetMemberValue(rotation, out isVertical, false);

            if (axis.SYMBOLS)
            {
                // A rotated label on a horizontal axis is anchored at one end so it hangs from its
                // tick. Which end depends on the rotation direction, mirroring and axis reversal,
                // and the offset puts that end exactly at the tick. Labels at exactly ±90 degrees
                // stay centred.
                if (angle != 90 && angle != -90)
                {
                    bool rotatedForward = (angle > 0 && flipped) || (angle < 0 && !flipped);
                    bool rotatedBackward = (angle > 0 && !flipped) || (angle < 0 && flipped);

                    if (
                        (rotatedForward && !axis.PartitionState) ||
                        (rotatedBackward && axis.PartitionState))
                    {
                        hAlign = THFlxAlignment.right;
                        labelOffset = labelSpan;
                    }
                    else if (
                        (rotatedForward && axis.PartitionState) ||
                        (rotatedBackward && !axis.PartitionState))
                    {
                        hAlign = THFlxAlignment.left;
                        labelOffset = 0;
                    }
                }
                else
                {
                    if (!labelsBelow)
                    {
                        vAlign = TVFlxAlignment.bottom;
                    }
                }
            }
            else
            {
                // Same rule for vertical axes, with vertical alignment choosing the end of the
                // label that touches the tick.
                if (angle != 90 && angle != -90)
                {
                    bool rotatedForward = (angle > 0 && flipped) || (angle < 0 && !flipped);
                    bool rotatedBackward = (angle > 0 && !flipped) || (angle < 0 && flipped);

                    if (
                        (rotatedForward && !axis.PartitionState) ||
                        (rotatedBackward && axis.PartitionState))
                    {
                        vAlign = TVFlxAlignment.top;
                        labelOffset = 0;
                    }
                    else if (
                        (rotatedForward && axis.PartitionState) ||
                        (rotatedBackward && !axis.PartitionState))
                    {
                        vAlign = TVFlxAlignment.bottom;
                        labelOffset = labelSpan;
                    }
                }
                else
                {
                    if (!labelsBelow)
                    {
                        hAlign = THFlxAlignment.right;
                    }
                }
            }

            double sinAngle = Math.Sin(angle * Math.PI / 180);
            double cosAngle = Math.Cos(angle * Math.PI / 180);


            QValue hAlignKind = QValue.TriggersByKey;
            ParseMode vAlignKind = ParseMode.ConvertVisitor;
            FixedField.GetMutexName(hAlign, ref hAlignKind, out alignFlag);
            FixedField.GetStringIndex(vAlign, angle, ref vAlignKind);
            TUIRectangle labelRect;

            // For a horizontal axis the label box starts one sample-text width beyond the label
            // position and runs to the chart edge on the side given by flipped. Its width covers
            // labelFrequency tick steps, so skipped ticks give their space to the shown label.
            if (axis.SYMBOLS)
            {
                double adjustedPosition = labelPosition;
                canvas.SearchForTab(otherAxis, ref adjustedPosition, 0);
                double labelTop = labelPosition + textSize.Width;
                double labelHeight = flipped ? chartArea.Bottom - (adjustedPosition + textSize.Width) : adjustedPosition - textSize.Width - chartArea.Top;

                labelRect = new TUIRectangle(tickPosition - labelFrequency * labelOffset, labelTop, labelFrequency * labelSpan, labelHeight);
            }
            else
            {
                // For a vertical axis the box starts one sample width to the right of the label
                // position and runs to the chart edge; a later shift moves it to the left when
                // labels are below.
                double adjustedPosition = labelPosition;
                canvas.ApplyInputType(otherAxis, ref adjustedPosition, 0);
                double labelWidth = flipped ? adjustedPosition - textSize.Width - chartArea.Left : chartArea.Right - adjustedPosition - textSize.Width;

                labelRect = new TUIRectangle(labelPosition + textSize.Width, tickPosition - labelFrequency * labelOffset, labelWidth, labelFrequency * labelSpan);
            }

            UrlStatus text = new UrlStatus(new TRichString(labelText), TFlxReadingOrder.Context);

            TUISize textExtent;
            MessageBase textLines;
            TypeParameter textInfo;
            // Lays the text out into lines inside the box; zero lines means nothing fits and the
            // label is skipped.
            CompilerAssign.IsDeleteRight(canvas.ColumnIntProp1, fonts, ClrNamespace, labelRect, 0, true, angle, isVertical, text, font, null, out textExtent, out textLines, out textInfo);
            if (textLines.Count <= 0)
            {
                return;
            }

            double[] lineXs;
            double[] lineYs;
            TUIRectangle textBounds = CompilerAssign.AppendToLog(out lineXs, out lineYs, text, vAlignKind, ref hAlignKind, 0, angle, labelRect, 0, textExtent, alignFlag, isVertical, sinAngle, cosAngle, textLines, SocketTimeout.Linespacing, vAlign, false);
            // Boxes were built on the below or right side; labels above a horizontal axis or left
            // of a vertical axis are shifted across the axis by the box size plus twice the sample
            // size.
            if (axis.SYMBOLS && !labelsBelow)
            {
                CompilerAssign.DidTagsChange(ref textBounds, lineXs, lineYs, 0, -labelRect.Height - 2 * textSize.Height);
            }

            if (axis.SYMBOLS == false && labelsBelow)
            {
                CompilerAssign.DidTagsChange(ref textBounds, lineXs, lineYs, -labelRect.Width - 2 * textSize.Width, 0);
            }

            // Reversed axes let the canvas rework the text position and the line coordinates.
            if (otherAxis.PartitionState || axis.PartitionState)
            {
                canvas.WritePages(axis, otherAxis, ref textBounds, ref lineXs, ref lineYs, textLines, sinAngle, cosAngle);
            }

            if (axis.LogLevels != null && axis.LogLevels.BackgroundMode == TBackgroundMode.Opaque)
            {
                // An opaque background is painted only when the text overlaps the plot area.
                if (!(textBounds.Right <= plotArea.Left || textBounds.Left >= plotArea.Right || textBounds.Top >= plotArea.Bottom || textBounds.Bottom <= plotArea.Top))
                {
                    canvas.ColumnIntProp1.TrimFragment(labelBrush, textBounds);
                }
            }
            CompilerAssign.PostMetadata(SocketTimeout, canvas.ColumnIntProp1, fonts, ClrNamespace, true,
                ref textBounds, ref chartArea, ref textBounds, ref textBounds, 0, hAlign, vAlign, angle,
                labelColor, new JArray(TFlxFontStyles.None), text, textExtent, textLines, font, decoration,
                textInfo, lineXs, lineYs, 1);
        }

        /// <summary>
        /// Produces the text and colour of the label at one tick. A null axis is replaced by a
        /// default Driver, so callers may pass none. FormatValue may change the colour through its
        /// ref argument. Numeric axes show min + tickIndex * majorUnit, or the calendar step on a
        /// date axis, and 100% stacked axes add "%". Category axes show the category at tickIndex *
        /// majorUnit: major 2 at tick 3 shows category 6, and an index past the list gives an empty
        /// string.
        /// </summary>
        internal override void BuildNodeModel(Driver axis, int tickIndex, double majorUnit, out TUIColor labelColor, out string labelText)
        {
            labelText = null;
            labelColor = Colors.Black;

            if (axis == null)
            {
                axis = new Driver(1, 1, 1, 1, NoFlag, NoFlag, NoFlag, NoFlag);
            }

            if (axis.LogLevels != null)
            {
                labelColor = axis.LogLevels.LabelColor;
            }

            string format = DateOf(axis.ProjectionId, axis.MaxSize, axis);

            if (axis.Sessionless == null)
            {
                double value = axis.ErrorReason + tickIndex * majorUnit;
                if (axis.DragStarted)
                {
                    value = NoopPublisher.SetMaxCount(axis.ErrorReason, axis.CurrentHandler, (int)majorUnit * tickIndex, SocketTimeout.OptionsDates1904);
                }

                TRichString formatted = TFlxNumberFormat.FormatValue(value, format, ref labelColor, SocketTimeout);
                labelText = formatted == null ? string.Empty : formatted.ToString(CultureInfo.CurrentCulture);
                if (axis.ViewLocation)
                {
                    labelText = labelText + "%";
                }
            }
            else
            {
                int categoryIndex = (int)(tickIndex * majorUnit);
                if (categoryIndex >= axis.Sessionless.Length)
                {
                    labelText = string.Empty;
                    return;
                }

                labelText = Snippet.Randomize(TFlxNumberFormat.FormatValue(axis.Sessionless[categoryIndex], format, ref labelColor, SocketTimeout));
            }
        }

        /// <summary>
        /// No axis line options means no line. The axes are passed to DrawAxisLineAt in swapped
        /// order, so a horizontal axis gets a horizontal line at its position and a vertical axis a
        /// vertical one.
        /// </summary>
        private void DrawAxisLine(DataReportBase canvas, TUIRectangle plotArea, Driver axis, Driver otherAxis, double axisPosition)
        {
            if (axis.BindingInits != null)
            {
                using (TUIPen pen = GetReport(axis.BindingInits))
                {
                    DrawAxisLineAt(canvas, pen, plotArea, axisPosition, otherAxis, axis);
                }
            }
        }

        /// <summary>
        /// Builds a strip along the axis whose thickness covers the tick: Inside spans -length..0,
        /// Outside 0..length and Cross -length..length. When ticks are not below, the span is
        /// mirrored. For example, axisPosition 300, length 4, Outside and below give a strip from
        /// 300 to 304. Vertical axes subtract the span, so "below" means to the left. None leaves a
        /// zero-thickness strip.
        /// </summary>
        private static TUIRectangle GetTickRect(TTickType tickType, TUIRectangle plotArea, bool horizontal, double axisPosition,
            double tickLength, bool below)
        {
            double start = 0;
            double end = 0;
            switch (tickType)
            {
                case TTickType.Inside:
                    {
                        start = -tickLength;
                        break;
                    }
                case TTickType.Outside:
                    {
                        end = tickLength;
                        break;
                    }

                case TTickType.Cross:
                    {
                        start = -tickLength;
                        end = tickLength;
                        break;
                    }
            }


            if (below == false)
            {
                double swap = end; end = -start; start = -swap;
            }

            if (horizontal)
            {
                return TUIRectangle.FromLTRB(plotArea.Left, axisPosition + start, plotArea.Right, axisPosition + end);
            }
            else
            {
                return TUIRectangle.FromLTRB(axisPosition - start, plotArea.Top, axisPosition - end, plotArea.Bottom);
            }
        }

        /// <summary>
        /// Major ticks are a third of the label text height and minor ticks a fifth, so 12-point
        /// text gives 4 and 2.4. Both use the axis line pen and share one list, so a minor tick is
        /// not drawn where a major tick is.
        /// </summary>
        private void DrawTickMarks(DataReportBase canvas, TUIRectangle plotArea, Driver axis, Driver otherAxis, double axisPosition, double textHeight, bool ticksBelow, double margin, bool dates1904)
        {
            if (axis.LogLevels == null) return;

            List<double> drawnTicks = new List<double>();

            if (axis.LogLevels.MajorTickType != TTickType.None || axis.LogLevels.MinorTickType != TTickType.None)
            {
                TUIRectangle majorRect = GetTickRect(axis.LogLevels.MajorTickType, plotArea, axis.SYMBOLS, axisPosition, textHeight / 3, ticksBelow);
                TUIRectangle minorRect = GetTickRect(axis.LogLevels.MinorTickType, plotArea, axis.SYMBOLS, axisPosition, textHeight / 5, ticksBelow);

                using (TUIPen pen = GetReport(axis.BindingInits))
                {
                    if (axis.LogLevels.MajorTickType != TTickType.None)
                    {
                        DrawTicks(canvas, pen, majorRect, axis, otherAxis, axis.Millisecond, margin, drawnTicks, dates1904, axis.CurrentHandler);
                    }
                    if (axis.LogLevels.MinorTickType != TTickType.None)
                    {
                        DrawTicks(canvas, pen, minorRect, axis, otherAxis, axis.JobMgr, margin, drawnTicks, dates1904, axis.EventLock);
                    }
                }
            }
        }

        /// <summary>
        /// One hi-lo collector per value axis gathers points while line series draw. Hi-lo lines
        /// and up-down bars are drawn after all series, then the queued markers, so markers end up
        /// on top.
        /// </summary>
        private void DrawSeries(DataReportBase canvas, EventTable fonts, ExcelChart chart, TChartOptions[] chartOptions, TUIRectangle plotArea, ChartSeries[] series, int[] pointCounts, Driver[] valueAxes, Driver[] categoryAxes, int[] groupSeriesCount, TableAttribute labelTable)
        {
            MockMailTarget[] hiLoData = new MockMailTarget[valueAxes.Length];
            HttpMessage markerQueue = new HttpMessage();

            for (int i = 0; i < hiLoData.Length; i++)
            {
                hiLoData[i] = new MockMailTarget();
            }

            DrawChartGroups(canvas, fonts, chart, chartOptions, plotArea, series, pointCounts, valueAxes, categoryAxes, groupSeriesCount, labelTable, hiLoData, markerQueue);

            for (int i = 0; i < valueAxes.Length; i++)
            {
                DrawHiLoLines(canvas, hiLoData[i], categoryAxes[i], valueAxes[i]);
            }

            for (int i = 0; i < valueAxes.Length; i++)
            {
                DrawUpDownBars(canvas, hiLoData[i], categoryAxes[i], valueAxes[i]);
            }

            for (int i = 0; i < markerQueue.Prepend; i++)
            {
                DrawMarkers(canvas, markerQueue[i].BoolPrimitive, markerQueue[i].SourcePathVar, markerQueue[i].ToAdd, markerQueue[i].IsFrozen, markerQueue[i].Slice, null);
            }
        }

        /// <summary>
        /// Draws series group by group, in chart-group order, and in series order within a group.
        /// Stack arrays and the previous area outline restart for each group and hold distances in
        /// drawing units, not data values. seriesInGroup gives each series its position for bar
        /// clustering and donut rings. A series skipped by continue does not advance it.
        /// </summary>
        private void DrawChartGroups(DataReportBase canvas, EventTable fonts, ExcelChart chart, TChartOptions[] chartOptions, TUIRectangle plotArea, ChartSeries[] series, int[] pointCounts, Driver[] valueAxes, Driver[] categoryAxes, int[] groupSeriesCount, TableAttribute labelTable,
            MockMailTarget[] hiLoData, HttpMessage markerQueue)
        {
            int[] seriesInGroup = new int[groupSeriesCount.Length];
            object[] dateCategories = null;

            for (int group = 0; group < groupSeriesCount.Length; group++)
            {
                double[] positiveStack = null;
                double[] negativeStack = null;
                TPointF[] previousAreaPoints = null;
                double previousPieRadius = 0;

                for (int s = 0; s < series.Length; s++)
                {
                    int optionsIndex = series[s].ChartOptionsIndex;
                    int axisNumber = chartOptions[optionsIndex].AxisNumber;

                    if (optionsIndex == group)
                    {
                        int categoryAxisNumber = axisNumber;
                        switch (chartOptions[optionsIndex].ChartType)
                        {
                            case TChartType.Area:
                                {
                                    // A non-positive major unit means the value axis could not be
                                    // scaled, so the series is skipped.
                                    if (valueAxes[axisNumber].Millisecond <= 0) continue;
                                    if (((TAreaLineChartOptions)chartOptions[optionsIndex]).StackedMode != TStackedMode.None)
                                    {
                                        if (positiveStack == null) positiveStack = new double[pointCounts[categoryAxisNumber]];
                                    }

                                    DrawLineOrAreaSeries(chart, series[s], canvas, plotArea, (TAreaLineChartOptions)chartOptions[optionsIndex], categoryAxes[categoryAxisNumber], valueAxes[axisNumber], true, pointCounts[categoryAxisNumber], positiveStack, ref previousAreaPoints, labelTable.ObjectToString(s, optionsIndex), null,
                                         s == 0, s == series.Length - 1, markerQueue, ref dateCategories);
                                    break;
                                }
                            case TChartType.Bar:
                                {
                                    if (valueAxes[axisNumber].Millisecond <= 0) continue;
                                    if (((TBarChartOptions)chartOptions[optionsIndex]).StackedMode != TStackedMode.None)
                                    {
                                        if (positiveStack == null) positiveStack = new double[pointCounts[categoryAxisNumber]];
                                        if (negativeStack == null) negativeStack = new double[pointCounts[categoryAxisNumber]];
                                    }

                                    // Bars need both stacks because negative values stack downward
                                    // from the axis while positive ones stack upward.
                                    DrawBarSeries(chart, series[s], seriesInGroup[optionsIndex], groupSeriesCount[optionsIndex], canvas, plotArea, (TBarChartOptions)chartOptions[optionsIndex], categoryAxes[categoryAxisNumber], valueAxes[axisNumber], pointCounts[categoryAxisNumber], positiveStack, negativeStack, labelTable.ObjectToString(s, optionsIndex), series.Length);
                                    break;
                                }
                            case TChartType.Line:
                                {
                                    if (valueAxes[axisNumber].Millisecond <= 0) continue;
                                    if (((TAreaLineChartOptions)chartOptions[optionsIndex]).StackedMode != TStackedMode.None)
                                    {
                                        if (positiveStack == null) positiveStack = new double[pointCounts[categoryAxisNumber]];
                                    }

                                    // Each line series starts from a fresh outline, so lines never
                                    // form bands the way stacked areas do.
                                    TPointF[] linePoints = null;

                                    DrawLineOrAreaSeries(chart, series[s], canvas, plotArea, (TAreaLineChartOptions)chartOptions[optionsIndex], categoryAxes[categoryAxisNumber], valueAxes[axisNumber], false, pointCounts[categoryAxisNumber], positiveStack, ref linePoints, labelTable.ObjectToString(s, optionsIndex), hiLoData[axisNumber],
                                          s == 0, s == series.Length - 1, markerQueue, ref dateCategories);
                                    break;
                                }
                            case TChartType.Pie:
                                {
                                    // Pies are drawn outside the plot-area pair opened in
                                    // InvokeCancel, which is reopened afterwards with the plot
                                    // area.
                                    canvas.ColumnIntProp1.IsClosureType();
                                    DrawPieSeries(series[s], seriesInGroup[optionsIndex], groupSeriesCount[optionsIndex], chart, canvas, fonts, plotArea, (TPieChartOptions)chartOptions[optionsIndex], ref previousPieRadius, labelTable.ObjectToString(s, optionsIndex));
                                    canvas.ColumnIntProp1.TestInt64Shell();
                                    canvas.ColumnIntProp1.AddUrlAcl(plotArea);
                                    break;
                                }
                            case TChartType.Scatter:
                                {
                                    if (valueAxes[axisNumber].Millisecond <= 0 || categoryAxes[axisNumber].Millisecond <= 0) continue;
                                    DrawScatterSeries(chart, series[s], canvas, plotArea, (TScatterChartOptions)chartOptions[optionsIndex], categoryAxes[axisNumber], valueAxes[axisNumber], labelTable.ObjectToString(s, optionsIndex), markerQueue);
                                    break;
                                }
                            // Surface charts are not drawn.
                            case TChartType.Surface:
                                {
                                    break;
                                }
                        }
                        seriesInGroup[optionsIndex]++;
                    }
                }
            }
        }

        /// <summary>
        /// Only the Bar chart type counts; horizontal bars are still Bar with a Horizontal flag.
        /// </summary>
        private static bool IsBar(TChartType chartType)
        {
            return chartType == TChartType.Bar;
        }

        /// <summary>
        /// For 100% stacked groups, replaces each value in DataValues by its percentage of the
        /// point's positive total minus its negative total. With values 30, -10 and 60 the range is
        /// 90 - (-10) = 100, giving 30, -10 and 60 percent. Bars set the axis to the stacked
        /// extremes (here 90 and -10). Lines and areas use the running percent sum (30, 20, 80). A
        /// point whose range is not positive is left as it was.
        /// </summary>
        private static void ApplyStacked100(ChartSeries[] series, TChartOptions[] chartOptions, int[] pointCounts, Driver[] valueAxes, bool[] maxUnset, bool[] minUnset, double[][] negativeTotals, double[][] positiveTotals, bool dates1904)
        {
            double[][] runningTotals = new double[chartOptions.Length][];
            for (int seriesNumber = 1; seriesNumber <= series.Length; seriesNumber++)
            {
                int optionsIndex = series[seriesNumber - 1].ChartOptionsIndex;
                TChartOptions options = chartOptions[optionsIndex];
                if (options.ChartType == TChartType.Pie) continue;

                IStackedOptions stackedOptions = options as IStackedOptions;

                int axisNumber = options.AxisNumber;
                if (stackedOptions == null || stackedOptions.StackedMode != TStackedMode.Stacked100)
                {
                    continue;
                }

                // Running totals are only needed for lines and areas; bar limits come directly
                // from the totals.
                if (!IsBar(options.ChartType) && runningTotals[optionsIndex] == null)
                {
                    runningTotals[optionsIndex] = new double[pointCounts[axisNumber]];
                }

                for (int point = 0; point < pointCounts[axisNumber]; point++)
                {
                    if (point >= series[seriesNumber - 1].DataValues.Length)
                    {
                        break;
                    }

                    double negativeTotal = negativeTotals[optionsIndex] == null ? 0 : negativeTotals[optionsIndex][point];
                    double positiveTotal = positiveTotals[optionsIndex] == null ? 0 : positiveTotals[optionsIndex][point];

                    double range = positiveTotal - negativeTotal;

                    double value;
                    if (!CountComparer.Update3D(series[seriesNumber - 1].DataValues[point], out value, dates1904))
                    {
                        value = 0;
                    }

                    if (range > 0)
                    {
                        double percent = 100 * value / range;
                        series[seriesNumber - 1].DataValues[point] = percent;

                        double maxValue;
                        double minValue;

                        if (IsBar(options.ChartType))
                        {
                            maxValue = 100 * positiveTotal / range;
                            minValue = 100 * negativeTotal / range;
                        }
                        else
                        {
                            runningTotals[optionsIndex][point] += percent;
                            maxValue = runningTotals[optionsIndex][point];
                            minValue = maxValue;
                        }

                        if (maxUnset[axisNumber] || maxValue > valueAxes[axisNumber].SignOutCalled)
                        {
                            valueAxes[axisNumber].SignOutCalled = maxValue;
                            maxUnset[axisNumber] = false;
                        }

                        if (minUnset[axisNumber] || minValue < valueAxes[axisNumber].ErrorReason)
                        {
                            valueAxes[axisNumber].ErrorReason = minValue;
                            minUnset[axisNumber] = false;
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Two passes over the visible series. Pass 0 counts series per group and records each
        /// value axis's longest point count. Pass 1 stacks values and tracks each axis's minimum
        /// and maximum, widened by error bars. Then come the 100% conversion, the axis options, a
        /// default font and the fixes for degenerate ranges, and CalcAxisScale rounds everything.
        /// Both value axes always exist; unused ones keep zero ranges and Forced false.
        /// </summary>
        private void CalcValueAxes(TUIRectangle plotArea, EventTable fonts, ExcelChart chart, ChartSeries[] series, TChartOptions[] chartOptions, TChartAxis[] chartAxes, out int[] pointCounts, out Driver[] valueAxes, out int[] groupSeriesCount)
        {
            pointCounts = new int[2];
            valueAxes = new Driver[2];
            bool[] maxUnset = new bool[valueAxes.Length];
            bool[] minUnset = new bool[valueAxes.Length];

            for (int i = 0; i < valueAxes.Length; i++)
            {
                valueAxes[i] = new Driver(0, 0, 0, 0, NoFlag, NoFlag, NoFlag, NoFlag);
                maxUnset[i] = true;
                minUnset[i] = true;
            }

            groupSeriesCount = new int[chartOptions.Length];

            double[][] positiveStack = new double[chartOptions.Length][];
            double[][] negativeStack = new double[chartOptions.Length][];
            double[][] currentStack;


            double[][] negativeTotals = new double[chartOptions.Length][];
            double[][] positiveTotals = new double[chartOptions.Length][];
            for (int pass = 0; pass < 2; pass++)
            {
                for (int seriesNumber = 1; seriesNumber <= series.Length; seriesNumber++)
                {
                    int optionsIndex = series[seriesNumber - 1].ChartOptionsIndex;
                    if (pass == 0)
                    {
                        groupSeriesCount[optionsIndex]++;
                    }

                    TChartOptions options = chartOptions[optionsIndex];
                    if (options.ChartType == TChartType.Pie) continue;

                    int axisNumber = options.AxisNumber;
                    // A value axis becomes visible only because some non-pie series uses it.
                    valueAxes[axisNumber].Forced = true;

                    IStackedOptions stackedOptions = options as IStackedOptions;
                    TStackedMode stackedMode = stackedOptions == null ? TStackedMode.None : stackedOptions.StackedMode;
                    if (stackedMode == TStackedMode.Stacked100)
                    {
                        // ViewLocation marks 100% stacked axes, whose labels get "%".
                        // GroupDecrease marks axes that also carry other series; CalcAxisScale
                        // caps automatic limits at ±100 only when it is false.
                        valueAxes[axisNumber].ViewLocation = true;
                    }
                    else
                    {
                        valueAxes[axisNumber].GroupDecrease = true;
                    }

                    // Horizontal bars turn the value axis sideways; CalcCategoryAxes then makes
                    // the paired category axis vertical.
                    if (IsBar(options.ChartType) && (options as TBarChartOptions).Horizontal)
                    {
                        valueAxes[axisNumber].SYMBOLS = true;
                    }

                    if (series[seriesNumber - 1].DataValues == null)
                    {
                        continue;
                    }
                    if (pass == 0)
                    {
                        if (series[seriesNumber - 1].DataValues.Length > pointCounts[axisNumber])
                            pointCounts[axisNumber] = series[seriesNumber - 1].DataValues.Length;
                    }
                    else
                    {
                        for (int point = 0; point < series[seriesNumber - 1].DataValues.Length; point++)
                        {
                            if (series[seriesNumber - 1].DataValues[point] is double)
                            {
                                double value = Convert.ToDouble(series[seriesNumber - 1].DataValues[point], CultureInfo.CurrentCulture);
                                // Only bars keep negative values on a separate downward stack;
                                // lines and areas add every value to one stack.
                                if (value < 0 && IsBar(options.ChartType))
                                {
                                    currentStack = negativeStack;
                                }
                                else
                                {
                                    currentStack = positiveStack;
                                }

                                if (currentStack[optionsIndex] == null)
                                {
                                    currentStack[optionsIndex] = new double[pointCounts[axisNumber]];
                                }
                                // For bars the totals arrays are the stack arrays themselves, so
                                // after the pass they hold the full positive and negative sums
                                // that ApplyStacked100 reads.
                                if (IsBar(options.ChartType))
                                {
                                    positiveTotals[optionsIndex] = positiveStack[optionsIndex];
                                    negativeTotals[optionsIndex] = negativeStack[optionsIndex];
                                }
                                else if (stackedMode == TStackedMode.Stacked100)
                                {
                                    if (positiveTotals[optionsIndex] == null)
                                    {
                                        positiveTotals[optionsIndex] = new double[pointCounts[axisNumber]];
                                    }

                                    if (negativeTotals[optionsIndex] == null)
                                    {
                                        negativeTotals[optionsIndex] = new double[pointCounts[axisNumber]];
                                    }
                                    if (value > 0)
                                    {
                                        positiveTotals[optionsIndex][point] += value;
                                    }
                                    else
                                    {
                                        negativeTotals[optionsIndex][point] += value;
                                    }
                                }

                                // Unstacked groups never write to the stack, so it stays at zero
                                // and the value passes through unchanged.
                                value = value + currentStack[optionsIndex][point];
                                if (stackedMode != TStackedMode.None)
                                {
                                    currentStack[optionsIndex][point] = value;
                                }

                                double maxValue = value;
                                double minValue = value;
                                TChartErrorBars errorBars = series[seriesNumber - 1].VerticalErrorBars;
                                ApplyErrorBarLimits(point, ref maxValue, ref minValue, errorBars);

                                // 100% stacked limits come from ApplyStacked100 after the
                                // conversion, not from raw values.
                                if (stackedMode != TStackedMode.Stacked100)
                                {
                                    if (maxUnset[axisNumber] || maxValue > valueAxes[axisNumber].SignOutCalled)
                                    {
                                        valueAxes[axisNumber].SignOutCalled = maxValue;
                                        maxUnset[axisNumber] = false;
                                    }

                                    if (minUnset[axisNumber] || minValue < valueAxes[axisNumber].ErrorReason)
                                    {
                                        valueAxes[axisNumber].ErrorReason = minValue;
                                        minUnset[axisNumber] = false;
                                    }
                                }
                            }
                        }
                    }
                }
            }

            ApplyStacked100(series, chartOptions, pointCounts, valueAxes, maxUnset, minUnset, negativeTotals, positiveTotals, SocketTimeout.OptionsDates1904);

            for (int i = 0; i < valueAxes.Length; i++)
            {
                bool autoMin = true;
                bool autoMax = true;
                bool autoMajor = true;
                bool autoMinor = true;

                if (i < chartAxes.Length)
                {
                    TChartAxis chartAxis = chartAxes[i];
                    LoadValueAxis(false, series, chartOptions, i, valueAxes[i], ref autoMin, ref autoMax, ref autoMinor, ref autoMajor, chartAxis.ValueAxis);
                }
                if (valueAxes[i].S2dLookupX == null)
                {
                    // An axis without its own font gets a copy of the chart's default axis font,
                    // with its size multiplied by the default's scale and rounded.
                    valueAxes[i].S2dLookupX = (TFlxChartFont)chart.DefaultAxisFont.Clone();
                    valueAxes[i].S2dLookupX.Font.Size20 = (int)Math.Round(chart.DefaultAxisFont.Font.Size20 * chart.DefaultAxisFont.Scale);
                }
                bool fixedRange = false;
                // An automatic axis with an all-zero range becomes 0..1. An automatic maximum
                // below a fixed minimum becomes twice that minimum, so minimum 50 gives 50..100.
                // In both cases fixedRange keeps CalcAxisScale from rounding the maximum again.
                if (autoMax && valueAxes[i].ErrorReason == valueAxes[i].SignOutCalled && valueAxes[i].ErrorReason == 0)
                {
                    valueAxes[i].SignOutCalled = valueAxes[i].ErrorReason + 1;
                    fixedRange = true;
                }

                if (autoMax && valueAxes[i].ErrorReason > valueAxes[i].SignOutCalled)
                {
                    valueAxes[i].SignOutCalled = valueAxes[i].ErrorReason * 2;
                    fixedRange = true;
                }

                CalcAxisScale(IsVirtual, plotArea, fonts, ClrNamespace,
                    valueAxes[i], autoMin, autoMax, autoMinor, autoMajor, fixedRange);
            }
        }

        /// <summary>
        /// Builds the two category axes, each paired by index with a value axis and running the
        /// other way. Options come from the axis record, as a value-style axis (numeric X) or a
        /// real category axis. Without a record, every auto flag is cleared so the range stays as
        /// constructed. The scale then comes from plain category counting, the date scale, or
        /// CalcAxisScale for numeric X values.
        /// </summary>
        private void CalcCategoryAxes(TUIRectangle plotArea, EventTable fonts, ExcelChart chart, ChartSeries[] series, TChartOptions[] chartOptions, TChartAxis[] chartAxes, int[] pointCounts, Driver[] valueAxes, out Driver[] categoryAxes)
        {
            categoryAxes = new Driver[2];
            for (int i = 0; i < categoryAxes.Length; i++)
            {
                categoryAxes[i] = new Driver(0, 0, 0, 0, NoFlag, NoFlag, true, NoFlag);
                categoryAxes[i].IsIdentity = true;
                bool autoMin = true;
                bool autoMax = true;
                bool autoMajor = true;
                bool autoMinor = true;

                if (i < chartAxes.Length)
                {
                    TValueAxis valueAxis = chartAxes[i].CategoryAxis as TValueAxis;
                    if (valueAxis != null)
                    {
                        LoadValueAxis(true, series, chartOptions, i, categoryAxes[i], ref autoMin, ref autoMax, ref autoMinor, ref autoMajor, valueAxis);
                        categoryAxes[i].Forced = true;
                    }

                    TCategoryAxis categoryAxis = chartAxes[i].CategoryAxis as TCategoryAxis;
                    if (categoryAxis != null)
                    {
                        LoadCategoryAxis(series, chartOptions, i, categoryAxes[i], ref autoMin, ref autoMax, ref autoMinor, ref autoMajor, categoryAxis, SocketTimeout.OptionsDates1904);
                        categoryAxes[i].Forced = true;
                    }
                }
                else
                {
                    autoMin = false;
                    autoMax = false;
                    autoMajor = false;
                    autoMinor = false;
                }

                if (categoryAxes[i].S2dLookupX == null)
                {
                    categoryAxes[i].S2dLookupX = (TFlxChartFont)chart.DefaultAxisFont.Clone();
                    categoryAxes[i].S2dLookupX.Font.Size20 = (int)Math.Round(chart.DefaultAxisFont.Font.Size20 * chart.DefaultAxisFont.Scale);
                }
                categoryAxes[i].SYMBOLS = !valueAxes[i].SYMBOLS;
                // IsIdentity stays true only for non-date category axes, and LoadValueAxis clears
                // it for numeric X axes.
                if (categoryAxes[i].IsIdentity && categoryAxes[i].DragStarted == false)
                {
                    CalcCategoryScale(plotArea, categoryAxes[i], i, series, chartOptions, pointCounts, autoMin, autoMax, autoMinor, autoMajor);
                }
                else
                {
                    NoopPublisher dateScale = new NoopPublisher(SocketTimeout);
                    CalcCategoryLimits(categoryAxes[i], series, chartOptions, i, autoMin, autoMax, dateScale);
                    if (categoryAxes[i].DragStarted)
                    {
                        CalcDateAxisScale(fonts, categoryAxes[i], series, plotArea, autoMin, autoMax, autoMinor, autoMajor);
                    }
                    else
                    {
                        CalcAxisScale(IsVirtual, plotArea, fonts, ClrNamespace, categoryAxes[i], autoMin, autoMax, autoMinor, autoMajor, false);
                    }
                }
            }
        }

        /// <summary>
        /// Tracks the minimum and maximum numeric category on this axis, widened by horizontal
        /// error bars. On a date axis each value is first converted by dateScale in the axis base
        /// unit. Non-numeric categories are ignored, and limits set by hand (auto flag off) are
        /// left alone.
        /// </summary>
        private static void CalcCategoryLimits(Driver axis, ChartSeries[] series, TChartOptions[] chartOptions, int axisNumber, bool autoMin, bool autoMax, NoopPublisher dateScale)
        {
            bool maxUnset = true;
            bool minUnset = true;

            for (int seriesNumber = 1; seriesNumber <= series.Length; seriesNumber++)
            {
                int optionsIndex = series[seriesNumber - 1].ChartOptionsIndex;
                TChartOptions options = chartOptions[optionsIndex];
                if (options.ChartType == TChartType.Pie) continue;

                if (options.AxisNumber != axisNumber) continue;

                object[] categories = series[seriesNumber - 1].CategoriesValues;
                if (categories == null) continue;

                for (int point = 0; point < categories.Length; point++)
                {
                    if (categories[point] is double)
                    {
                        double value = Convert.ToDouble(categories[point], CultureInfo.CurrentCulture);

                        if (axis.DragStarted)
                        {
                            value = dateScale.AsReadCommand(value, axis.NsSymbolPat);
                        }

                        double maxValue = value;
                        double minValue = value;

                        TChartErrorBars errorBars = series[seriesNumber - 1].HorizontalErrorBars;
                        ApplyErrorBarLimits(point, ref maxValue, ref minValue, errorBars);

                        if (autoMax)
                        {
                            if (maxUnset || maxValue > axis.SignOutCalled)
                            {
                                axis.SignOutCalled = maxValue; maxUnset = false;
                            }
                        }
                        if (autoMin && (minUnset || minValue < axis.ErrorReason))
                        {
                            axis.ErrorReason = minValue; minUnset = false;
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Without error bars the limits stay. For any type other than standard deviation, maxValue
        /// is replaced by AliasedType's result and minValue by OnQueryCursor's for this point. For
        /// standard deviation the two ends are computed around StdAvg and only widen the limits
        /// when they lie outside them.
        /// </summary>
        private static void ApplyErrorBarLimits(int point, ref double maxValue, ref double minValue, TChartErrorBars errorBars)
        {
            if (errorBars == null) return;

            if (errorBars.ErrorType != TChartErrorBarErrorType.StdDev)
            {
                maxValue = errorBars.AliasedType(maxValue, point);
                minValue = errorBars.OnQueryCursor(minValue, point);
                return;
            }

            double upper = errorBars.AliasedType(errorBars.StdAvg, point);
            if (upper > maxValue) maxValue = upper;

            double lower = errorBars.OnQueryCursor(errorBars.StdAvg, point);
            if (lower < minValue) minValue = lower;
        }

        /// <summary>
        /// Copies a value-style axis record onto the Driver. Every option turned off in AxisOptions
        /// clears the matching auto flag and stores the fixed value. The source format comes from
        /// the first series on the axis: its category formats for an X axis, its data formats
        /// otherwise. Without a fixed cross value, Author keeps the value it already had.
        /// </summary>
        private static void LoadValueAxis(bool isCategory, ChartSeries[] series, TChartOptions[] chartOptions, int axisNumber, Driver axis, ref bool autoMin, ref bool autoMax, ref bool autoMinor, ref bool autoMajor, TValueAxis valueAxis)
        {
            axis.IsIdentity = false;

            axis.S2dLookupX = valueAxis.Font;
            axis.ProjectionId = valueAxis.NumberFormat;
            int firstSeries = FindFirstSeriesForAxis(series, chartOptions, axisNumber);

            if (firstSeries >= 0)
            {
                string[] formats = isCategory ? series[firstSeries].CategoriesFormats : series[firstSeries].DataFormats;
                if (formats != null && formats.Length > 0)
                {
                    axis.MaxSize = formats[0];
                }
            }

            axis.BindingInits = valueAxis.AxisLineOptions;
            axis.LogLevels = valueAxis.TickOptions;
            axis.Received = valueAxis.RangeOptions;
            // LessEqual records that the partner axis crosses at this axis's maximum;
            // ClampCrossValue and the side rules read it.
            axis.LessEqual = (valueAxis.AxisOptions & TValueAxisOptions.MaxCross) != 0;
            axis.CurrentRequest = valueAxis.Caption;

            TValueAxisOptions axisOptions = valueAxis.AxisOptions;
            if ((axisOptions & TValueAxisOptions.AutoMin) == 0)
            {
                autoMin = false; axis.ErrorReason = valueAxis.Min;
            }
            if ((axisOptions & TValueAxisOptions.AutoMax) == 0)
            {
                autoMax = false; axis.SignOutCalled = valueAxis.Max;
            }
            if ((axisOptions & TValueAxisOptions.AutoMajor) == 0)
            {
                autoMajor = false; axis.Millisecond = valueAxis.Major;
            }
            if ((axisOptions & TValueAxisOptions.AutoMinor) == 0)
            {
                autoMinor = false; axis.JobMgr = valueAxis.Minor;
            }
            if ((axisOptions & TValueAxisOptions.AutoCross) == 0)
            {
                axis.Author = valueAxis.CrossValue;
            }
            if ((axisOptions & TValueAxisOptions.Reverse) != 0)
            {
                axis.PartitionState = true;
            }
            if ((axisOptions & TValueAxisOptions.LogScale) != 0)
            {
                axis.ChunkFile = true;
            }
        }

        /// <summary>
        /// Guesses a date base unit from the numeric categories in ascending order. Any two
        /// neighbours less than a month apart (including duplicates) give MacroKey. Otherwise a gap
        /// under a year gives IsGenerated, and larger gaps leave WExtra. Monthly data such as 1
        /// Jan, 1 Feb and 1 Mar gives IsGenerated. Values TryFromOADate cannot convert are skipped,
        /// and null categories give MacroKey.
        /// </summary>
        private static GroupByInfo GuessDateUnit(object[] categories, bool dates1904)
        {
            if (categories == null)
            {
                return GroupByInfo.MacroKey;
            }

            List<double> dates = new List<double>();
            foreach (object category in categories)
            {
                if (category is double)
                {
                    dates.Add((double)category);
                }
            }
            dates.Sort();
            GroupByInfo result = GroupByInfo.WExtra;

            for (int i = 1; i < dates.Count; i++)
            {
                DateTime previousDate;
                DateTime currentDate;
                if (FlxDateTime.TryFromOADate(dates[i - 1], dates1904, out previousDate) && FlxDateTime.TryFromOADate(dates[i], dates1904, out currentDate))
                {
                    if (previousDate.AddMonths(1) > currentDate)
                    {
                        return GroupByInfo.MacroKey;
                    }

                    if (previousDate.AddYears(1) > currentDate)
                    {
                        result = GroupByInfo.IsGenerated;
                    }
                }
            }
            return result;
        }

        /// <summary>
        /// Index of the first visible series whose group uses this axis number, or -1 when none
        /// does. Pie series are not excluded.
        /// </summary>
        private static int FindFirstSeriesForAxis(ChartSeries[] series, TChartOptions[] chartOptions, int axisNumber)
        {
            for (int i = 0; i < series.Length; i++)
            {
                int optionsIndex = series[i].ChartOptionsIndex;
                if (chartOptions[optionsIndex].AxisNumber == axisNumber)
                {
                    return i;
                }
            }
            return -1;
        }

        /// <summary>
        /// Only the first series on the axis is examined. Null categories or formats return false.
        /// Otherwise the first category that has both a value and a format decides: it is
        /// formatted, and whether the result contained a date is returned.
        /// </summary>
        private bool CategoriesAreDates(ChartSeries[] series, TChartOptions[] chartOptions, int axisNumber)
        {
            for (int i = 0; i < series.Length; i++)
            {
                int optionsIndex = series[i].ChartOptionsIndex;

                if (chartOptions[optionsIndex].AxisNumber != axisNumber) continue;

                if (series[i].CategoriesValues == null || series[i].CategoriesFormats == null)
                {
                    return false;
                }

                for (int k = 0; k < series[i].CategoriesValues.Length; k++)
                {
                    if (series[i].CategoriesValues[k] != null && series[i].CategoriesFormats[k] != null)
                    {
                        bool hasDate;
                        bool hasTime;
                        TUIColor color = TUIColor.Empty;
                        TFlxNumberFormat.FormatValue(series[i].CategoriesValues[k], series[i].CategoriesFormats[k], ref color, SocketTimeout, out hasDate, out hasTime);
                        return hasDate;
                    }
                }
            }
            return false;
        }

        /// <summary>
        /// Copies a category axis record onto the Driver. Fixed minimum, maximum and units turn off
        /// their auto flags. The date flags decide whether the axis is a date axis: detected from
        /// the data (AutoDate) or forced (DateAxis). A forced date axis also sets CaseLabelRole,
        /// which lets line drawing drop back to plain categories when the dates cannot be used.
        /// </summary>
        private void LoadCategoryAxis(ChartSeries[] series, TChartOptions[] chartOptions, int axisNumber, Driver axis, ref bool autoMin, ref bool autoMax, ref bool autoMinor, ref bool autoMajor, TCategoryAxis categoryAxis, bool dates1904)
        {
            axis.IsIdentity = true;

            axis.S2dLookupX = categoryAxis.Font;
            axis.ProjectionId = categoryAxis.NumberFormat;
            int firstSeries = FindFirstSeriesForAxis(series, chartOptions, axisNumber);

            if (firstSeries >= 0)
            {
                string[] formats = series[firstSeries].CategoriesFormats;
                if (formats != null && formats.Length > 0)
                {
                    axis.MaxSize = formats[0];
                }
            }

            axis.BindingInits = categoryAxis.AxisLineOptions;
            axis.LogLevels = categoryAxis.TickOptions;
            axis.Received = categoryAxis.RangeOptions;
            axis.CurrentRequest = categoryAxis.Caption;
            if (categoryAxis.RangeOptions != null)
            {
                axis.LessEqual = categoryAxis.RangeOptions.ValueAxisAtMaxCategory;
            }

            TCategoryAxisOptions axisOptions = categoryAxis.AxisOptions;
            if ((axisOptions & TCategoryAxisOptions.AutoMin) == 0) { autoMin = false; axis.ErrorReason = categoryAxis.Min; }
            if ((axisOptions & TCategoryAxisOptions.AutoMax) == 0) { autoMax = false; axis.SignOutCalled = categoryAxis.Max; }
            if ((axisOptions & TCategoryAxisOptions.AutoMajor) == 0) { autoMajor = false; axis.Millisecond = categoryAxis.MajorValue; }
            if ((axisOptions & TCategoryAxisOptions.AutoMinor) == 0) { autoMinor = false; axis.JobMgr = categoryAxis.MinorValue; }
            if ((axisOptions & TCategoryAxisOptions.AutoDate) != 0)
            {
                axis.DragStarted = CategoriesAreDates(series, chartOptions, axisNumber);
            }
            else if ((axisOptions & TCategoryAxisOptions.DateAxis) != 0)
            {
                axis.DragStarted = true; axis.CaseLabelRole = true;
            }

            if (axis.DragStarted)
            {
                GroupByInfo guessedUnit = GroupByInfo.MacroKey;
                bool autoBase = (axisOptions & TCategoryAxisOptions.AutoBase) != 0;

                // The unit is guessed only when some date unit is automatic.
                if (autoMajor | autoMinor | autoBase)
                {
                    int seriesIndex = FindFirstSeriesForAxis(series, chartOptions, axisNumber);
                    if (seriesIndex >= 0)
                    {
                        guessedUnit = GuessDateUnit(series[seriesIndex].CategoriesValues, SocketTimeout.OptionsDates1904);
                    }
                }

                if (autoBase == false)
                {
                    axis.NsSymbolPat = (GroupByInfo)categoryAxis.BaseUnit;
                }
                else
                {
                    axis.NsSymbolPat = guessedUnit;
                }

                if (autoMajor == true)
                {
                    // Automatic major and minor units take the larger enum value of the guessed
                    // unit and the base unit.
                    axis.CurrentHandler = (GroupByInfo)Math.Max((int)guessedUnit, (int)axis.NsSymbolPat);
                }
                else
                {
                    axis.CurrentHandler = (GroupByInfo)categoryAxis.MajorUnit;
                }

                if (autoMinor == true)
                {
                    axis.EventLock = (GroupByInfo)Math.Max((int)guessedUnit, (int)axis.NsSymbolPat);
                }
                else
                {
                    axis.EventLock = (GroupByInfo)categoryAxis.MinorUnit;
                }

                // The base unit is lowered so its enum value never exceeds the minor or major
                // unit.
                if ((int)axis.NsSymbolPat > (int)axis.EventLock) { axis.NsSymbolPat = axis.EventLock; }
                if ((int)axis.NsSymbolPat > (int)axis.CurrentHandler) { axis.NsSymbolPat = axis.CurrentHandler; }
            }

            // The cross value is stored as given; CalcDateAxisScale later converts it into a date
            // on date axes.
            axis.Author = categoryAxis.CrossValue;
            if (categoryAxis.RangeOptions != null)
            {
                axis.PartitionState = categoryAxis.RangeOptions.ReverseCategories;
            }
        }

        /// <summary>
        /// Aims for about five major steps and rounds the step down to 1, 2 or 5 times a power of
        /// ten. A range of 73 gives 14.6 and so 10; a range of 230 gives 46 and so 50. A range too
        /// small for Log10 returns 10.
        /// </summary>
        private static double RoundMajorUnit(double range)
        {
            double unit = Math.Abs(range) / 5;
            if (unit < 1.401298464324817e-44)
            {
                return 10;
            }

            double magnitude = Math.Pow(10, Math.Floor(Math.Log10(unit)));
            double mantissa = unit / magnitude;

            double rounded;
            if (mantissa < 2)
            {
                rounded = 1;
            }
            else if (mantissa < 4)
            {
                rounded = 2;
            }
            else
            {
                rounded = 5;
            }

            rounded *= magnitude;
            return rounded;
        }

        /// <summary>
        /// Steps up the 1-2-5 ladder: 10 becomes 20, 20 becomes 50 and 50 becomes 100. The unit
        /// must be positive, and callers only pass positive units.
        /// </summary>
        private static double NextMajorUnit(double unit)
        {
            double magnitude = Math.Pow(10, Math.Floor(Math.Log10(unit)));
            double mantissa = unit / magnitude;
            double next;
            if (mantissa < 2)
            {
                next = 2;
            }
            else if (mantissa < 4)
            {
                next = 5;
            }
            else
            {
                next = 10;
            }

            next *= magnitude;
            return next;
        }

        /// <summary>
        /// An automatic minimum above zero drops to zero when the data range is over a sixth of the
        /// maximum. Range 50..100 starts at 0 (6 × 50 &gt; 100), while 95..100 keeps 95 (30 is not
        /// over 100). A zero range always drops to zero. Negative ranges treat the maximum the same
        /// way.
        /// </summary>
        private static void AdjustZeroBase(Driver axis, bool autoMin, bool autoMax)
        {
            double range = Math.Abs(axis.SignOutCalled - axis.ErrorReason);
            if (autoMin && axis.ErrorReason > 0)
            {
                if (range == 0 || range * 6 > axis.SignOutCalled)
                {
                    axis.ErrorReason = 0;
                }
            }
            if (autoMax && axis.SignOutCalled < 0)
            {
                if (range == 0 || range * 6 > Math.Abs(axis.ErrorReason))
                {
                    axis.SignOutCalled = 0;
                }
            }
        }

        /// <summary>
        /// Rounds an axis to neat limits. It picks the larger of the steps for the positive and
        /// negative parts of the range, each grown by 5% (10% when the range does not include
        /// zero). It raises that step until labels are at least 1.1 text heights apart, times the
        /// rotation factor. Automatic limits are then rounded outward to whole steps with 5%
        /// headroom. For example, data -30..50 gives step 10 and axis -40..60.
        /// </summary>
        private static void CalcAxisScale(GroupBy canvas, TUIRectangle plotArea, EventTable fonts, double zoom, Driver axis, bool autoMin, bool autoMax, bool autoMinor, bool autoMajor, bool fixedRange)
        {
            AdjustZeroBase(axis, autoMin, autoMax);

            double growFactor = 1.05;
            double growExtra = growFactor - 1;

            if (autoMajor)
            {
                double positiveUnit = 0;
                double negativeUnit = 0;
                if (axis.SignOutCalled > 0)
                {
                    if (axis.ErrorReason > 0)
                    {
                        positiveUnit = RoundMajorUnit((axis.SignOutCalled - axis.ErrorReason) * (growFactor + growExtra));
                    }
                    else
                    {
                        positiveUnit = RoundMajorUnit(axis.SignOutCalled * growFactor);
                    }
                }
                if (axis.ErrorReason < 0)
                {
                    if (axis.SignOutCalled < 0)
                    {
                        negativeUnit = RoundMajorUnit((-axis.ErrorReason + axis.SignOutCalled) * (growFactor + growExtra));
                    }
                    else
                    {
                        negativeUnit = RoundMajorUnit(axis.ErrorReason * growFactor);
                    }
                }
                // An axis whose range is zero at both ends gets step 0; the method then stops here
                // and the drawing code skips such axes.
                axis.Millisecond = Math.Max(negativeUnit, positiveUnit);

                if (axis.Millisecond > 0 && (axis.SignOutCalled - axis.ErrorReason) > 0)
                {
                    double axisLength = axis.SYMBOLS ? plotArea.Width : plotArea.Height;
                    TUIFont font = fonts.RoundtripAsync(axis.S2dLookupX.Font, zoom);
                    double minSpacing = canvas.TestCtor(UrlStatus.SchemaChngd, font, null).Height * 1.1;

                    minSpacing *= GetLabelSpacingFactor(axis);

                    double pointsPerUnit = axisLength / (axis.SignOutCalled - axis.ErrorReason);
                    // pointsPerUnit times the step is the on-screen gap between labels; the loop
                    // stops once that gap is at least minSpacing.
                    while (pointsPerUnit > 0 && pointsPerUnit * axis.Millisecond < minSpacing)
                    {
                        axis.Millisecond = NextMajorUnit(axis.Millisecond);
                    }
                }
            }

            if (axis.Millisecond == 0)
            {
                return;
            }

            if (autoMinor)
            {
                // An automatic minor step is a fifth of the major step.
                axis.JobMgr = axis.Millisecond / 5;
            }

            // fixedRange keeps a maximum that CalcValueAxes already chose. A zero maximum stays at
            // zero.
            if (autoMax && axis.SignOutCalled != 0 && fixedRange == false)
            {
                double positiveRange = axis.SignOutCalled - Math.Max(0, axis.ErrorReason);
                double negativeRange = -axis.ErrorReason + Math.Min(0, axis.SignOutCalled);

                if (axis.SignOutCalled > 0)
                {
                    // Data 0..73 with step 10 gives ceil(76.65 / 10) × 10 = 80.
                    axis.SignOutCalled = Math.Ceiling((Math.Max(0, axis.ErrorReason) + positiveRange * growFactor) / axis.Millisecond) * axis.Millisecond;
                }
                else
                {
                    axis.SignOutCalled = Math.Floor((-axis.SignOutCalled - negativeRange * growExtra) / axis.Millisecond) * -axis.Millisecond;
                    if (axis.SignOutCalled > 0)
                    {
                        axis.SignOutCalled = 0;
                    }
                }
            }

            if (autoMin && axis.ErrorReason != 0)
            {
                double positiveRange = axis.SignOutCalled - Math.Max(0, axis.ErrorReason);
                double negativeRange = -axis.ErrorReason + Math.Min(0, axis.SignOutCalled);

                if (axis.ErrorReason < 0)
                {
                    // Data -30..50 with step 10 gives ceil(31.5 / 10) × -10 = -40.
                    axis.ErrorReason = Math.Ceiling((-Math.Min(0, axis.SignOutCalled) + negativeRange * growFactor) / axis.Millisecond) * -axis.Millisecond;
                }
                else
                {
                    axis.ErrorReason = Math.Floor((axis.ErrorReason - positiveRange * growExtra) / axis.Millisecond) * axis.Millisecond;

                    if (axis.ErrorReason < 0)
                    {
                        axis.ErrorReason = 0;
                    }
                }
            }

            // Axes that carry only 100% stacked series keep automatic limits inside -100..100.
            if (!axis.GroupDecrease)
            {
                if (autoMax && axis.SignOutCalled > 100) axis.SignOutCalled = 100;
                if (autoMin && axis.ErrorReason < -100) axis.ErrorReason = -100;
            }

            if (axis.SignOutCalled - axis.ErrorReason <= 0)
            {
                return;
            }

            ClampCrossValue(axis);
        }

        /// <summary>
        /// Category axes count categories: automatic minimum 1, maximum the point count, major step
        /// 1 (or the tick frequency), minor step half the major. The first non-pie series on the
        /// axis supplies the label texts. Between categories the margin is half a category: width
        /// 400 with 4 points gives categories 100 wide and margin 50, while on ticks there are 3
        /// divisions and margin 0.
        /// </summary>
        private static void CalcCategoryScale(TUIRectangle plotArea, Driver axis, int axisNumber, ChartSeries[] series, TChartOptions[] chartOptions, int[] pointCounts, bool autoMin, bool autoMax, bool autoMinor, bool autoMajor)
        {
            if (autoMin)
            {
                axis.ErrorReason = 1;
            }
            if (autoMax)
            {
                axis.SignOutCalled = pointCounts[axisNumber];
            }
            if (autoMajor)
            {
                axis.Millisecond = 1;
                if (axis.Received != null)
                {
                    axis.Millisecond = axis.Received.TickFrequency;
                }
            }
            if (autoMinor)
            {
                axis.JobMgr = axis.Millisecond / 2;
            }

            for (int seriesNumber = 1; seriesNumber <= series.Length; seriesNumber++)
            {
                int optionsIndex = series[seriesNumber - 1].ChartOptionsIndex;
                TChartOptions options = chartOptions[optionsIndex];
                if (options.ChartType != TChartType.Pie && options.AxisNumber == axisNumber)
                {
                    axis.Sessionless = series[seriesNumber - 1].CategoriesValues;
                    break;
                }
            }
            ClampCrossValue(axis);

            int betweenOffset = GetBetweenCategoriesOffset(axis);
            if (pointCounts[axisNumber] - (1 - betweenOffset) > 0)
            {
                double categoryWidth = (axis.SYMBOLS ? plotArea.Width : plotArea.Height) / (pointCounts[axisNumber] - (1 - betweenOffset));
                axis.Rvtype = betweenOffset * categoryWidth / 2;
            }
        }

        /// <summary>
        /// Scales the minimum label spacing by the text orientation. Vertical text needs factor 1
        /// on a horizontal axis and 2.5 on a vertical one. Other angles give 1 + 1.5 × |cos|,
        /// measured from the axis direction: unrotated labels need 2.5 on a horizontal axis and 1
        /// on a vertical one.
        /// </summary>
        private static double GetLabelSpacingFactor(Driver axis)
        {
            int rotation = 0;
            if (axis.LogLevels != null)
            {
                rotation = axis.LogLevels.Rotation;
            }

            bool isVertical;

            double angle = FixedField.GetMemberValue(rotation, out isVertical, false);

            if (isVertical)
            {
                if (axis.SYMBOLS)
                {
                    return 1;
                }
                return 2.5;
            }

            if (axis.SYMBOLS == false)
            {
                angle -= 90;
            }
            return 1 + 1.5 * Math.Abs(Math.Cos(angle * Math.PI / 180));
        }

        /// <summary>
        /// Date axes step in units: the major step starts at 1 and grows along the 1-2-5 ladder
        /// until labels are far enough apart. CreateAndMap converts the major unit into the
        /// base-unit scale of the range. The cross value is counted in base units from the minimum:
        /// Author 1 gives the minimum itself. Between categories one extra base unit is shared out
        /// as half a unit of margin at each end.
        /// </summary>
        private void CalcDateAxisScale(EventTable fonts, Driver axis, ChartSeries[] series, TUIRectangle plotArea, bool autoMin, bool autoMax, bool autoMinor, bool autoMajor)
        {
            if (autoMajor)
            {
                axis.Millisecond = 1;

                if (axis.SignOutCalled - axis.ErrorReason > 0)
                {
                    double axisLength = axis.SYMBOLS ? plotArea.Width : plotArea.Height;
                    TUIFont font = fonts.RoundtripAsync(axis.S2dLookupX.Font, ClrNamespace);
                    double minSpacing = IsVirtual.TestCtor(UrlStatus.SchemaChngd, font, null).Height * 1.1;

                    minSpacing *= GetLabelSpacingFactor(axis);

                    double pointsPerUnit = axisLength / (axis.SignOutCalled - axis.ErrorReason) * NoopPublisher.CreateAndMap(axis.CurrentHandler);

                    while (pointsPerUnit > 0 && pointsPerUnit * axis.Millisecond < minSpacing)
                    {
                        axis.Millisecond = NextMajorUnit(axis.Millisecond);
                    }
                }
            }

            axis.Author = NoopPublisher.SetMaxCount(axis.ErrorReason, axis.NsSymbolPat, (int)axis.Author - 1, SocketTimeout.OptionsDates1904);

            ClampCrossValue(axis);

            if (axis.SignOutCalled <= axis.ErrorReason)
            {
                axis.Rvtype = 0;
                return;
            }


            int betweenOffset = GetBetweenCategoriesOffset(axis);

            double axisSize = axis.SYMBOLS ? plotArea.Width : plotArea.Height;

            double extraUnits = betweenOffset * NoopPublisher.CreateAndMap(axis.NsSymbolPat);
            double unitWidth = axisSize / (axis.SignOutCalled - axis.ErrorReason + extraUnits);

            axis.Rvtype = unitWidth * extraUnits / 2;
        }

        /// <summary>
        /// An axis whose partner crosses at the maximum takes the maximum as its cross value. Any
        /// other cross value is clamped into the axis range.
        /// </summary>
        private static void ClampCrossValue(Driver axis)
        {
            if (axis.LessEqual)
            {
                axis.Author = axis.SignOutCalled;
            }

            if (axis.Author > axis.SignOutCalled)
            {
                axis.Author = axis.SignOutCalled;
            }
            if (axis.Author < axis.ErrorReason)
            {
                axis.Author = axis.ErrorReason;
            }
        }

        /// <summary>
        /// Splits a category into bar slots: the gap as a fraction plus each series' width with
        /// overlap, less one overlap. For example, gap 150 with 2 series and no overlap gives 3.5
        /// slots; a 100-wide category then gets bars 28.57 wide, starting 21.43 into the category.
        /// On-ticks axes shift the start back half a category so the cluster centres on the tick.
        /// Zero or negative slots draw no bars.
        /// </summary>
        private static bool CalcBarSpacing(TUIRectangle plotArea, TBarChartOptions options, bool horizontal, int pointCount, int seriesCount, int betweenOffset, out double valueLength, out double categoryLength, out double categoryWidth, out double barWidth, out double startOffset)
        {
            categoryLength = horizontal ? plotArea.Height : plotArea.Width;
            valueLength = horizontal ? plotArea.Width : plotArea.Height;
            categoryWidth = categoryLength / Math.Max(1, pointCount - (1 - betweenOffset));

            double slots = (options.CategoriesGap / 100.0 + (seriesCount * (1 + options.BarOverlap / 100.0)) - options.BarOverlap / 100.0);
            if (slots <= 0)
            {
                barWidth = 0;
                startOffset = 0;
                return false;
            }

            barWidth = categoryWidth / slots;
            startOffset = barWidth * options.CategoriesGap / 100.0 / 2;
            if (betweenOffset == 0)
            {
                startOffset = startOffset - categoryWidth / 2;
            }
            return true;
        }

        /// <summary>
        /// Sets the anchor point of a bar label as a zero-sized rectangle, plus the two alignment
        /// values the label drawer reads. Automatic on stacked bars means centred. Inside uses the
        /// bar's value end and Axis its base. Any first tries the outside spot through ComputeCtor
        /// and falls back to ResetVisited. Other positions go outside the value end.
        /// </summary>
        private static void PlaceBarLabel(FixedTextChunk label, TUIRectangle barRect, TUIRectangle chartArea, TUIRectangle plotArea, bool horizontal, bool stacked, bool categoryReversed, bool valueReversed)
        {
            TDataLabelPosition position = label.InstanceSeed.LabelOptions.Position;

            if (position == TDataLabelPosition.Automatic && stacked)
            {
                position = TDataLabelPosition.Center;
            }

            switch (position)
            {
                case TDataLabelPosition.Center:
                    {
                        label.ServerInstance = new TUIRectangle((barRect.Left + barRect.Right) / 2, (barRect.Top + barRect.Bottom) / 2, 0, 0);
                        label.Faults = TypeOfMethod.GlobalIgnore;
                        label.RPRealmUri = MvxViewModel.LogPosition;
                        return;
                    }

                case TDataLabelPosition.Inside:
                    {
                        if (horizontal)
                        {
                            label.ServerInstance = new TUIRectangle(barRect.Right - LabelGap, (barRect.Top + barRect.Bottom) / 2, 0, 0);
                            label.Faults = TypeOfMethod.ProxyTypes;
                            label.RPRealmUri = MvxViewModel.LogPosition;
                        }
                        else
                        {
                            label.ServerInstance = new TUIRectangle((barRect.Left + barRect.Right) / 2, barRect.Top - LabelGap, 0, 0);
                            label.Faults = TypeOfMethod.GlobalIgnore;
                            label.RPRealmUri = MvxViewModel.DbLock;
                        }
                        return;
                    }

                case TDataLabelPosition.Any:
                    {
                        PlaceLabelOutside(label, horizontal, barRect);

                        double xDirection = categoryReversed ? -1 : 1;
                        double yDirection = valueReversed ? -1 : 1;

                        if (MutexProtector.ComputeCtor(chartArea, plotArea, label, NoFlag, xDirection, yDirection)) return;

                        label.ServerInstance = MutexProtector.ResetVisited(chartArea, label.InstanceSeed);
                        break;
                    }

                case TDataLabelPosition.Axis:
                    {
                        if (horizontal)
                        {
                            label.ServerInstance = new TUIRectangle(barRect.Left + LabelGap, (barRect.Top + barRect.Bottom) / 2, 0, 0);
                            label.Faults = TypeOfMethod.OriginalMargin;
                            label.RPRealmUri = MvxViewModel.LogPosition;
                        }
                        else
                        {
                            label.ServerInstance = new TUIRectangle((barRect.Left + barRect.Right) / 2, barRect.Bottom - LabelGap, 0, 0);
                            label.Faults = TypeOfMethod.GlobalIgnore;
                            label.RPRealmUri = MvxViewModel.GenericType;
                        }
                        return;
                    }

                default:
                    {
                        PlaceLabelOutside(label, horizontal, barRect);
                        break;
                    }
            }
        }

        /// <summary>
        /// Anchors the label LabelGap beyond the bar's value end: right of a horizontal bar, above
        /// a vertical one.
        /// </summary>
        private static void PlaceLabelOutside(FixedTextChunk label, bool horizontal, TUIRectangle barRect)
        {
            if (horizontal)
            {
                label.ServerInstance = new TUIRectangle(barRect.Right + LabelGap, (barRect.Top + barRect.Bottom) / 2, 0, 0);
                label.Faults = TypeOfMethod.OriginalMargin;
                label.RPRealmUri = MvxViewModel.LogPosition;
            }
            else
            {
                label.ServerInstance = new TUIRectangle((barRect.Left + barRect.Right) / 2, barRect.Top - LabelGap, 0, 0);
                label.Faults = TypeOfMethod.GlobalIgnore;
                label.RPRealmUri = MvxViewModel.GenericType;
            }
        }

        /// <summary>
        /// Draws one bar series point by point in its slot within each category. For each point it
        /// builds the bar rectangle from the value axis, places its label, fills and outlines it,
        /// and joins stacked bars with series lines. It then adds the bar's length to the matching
        /// stack. Bar ends are collected for error bars, drawn after the loop.
        /// </summary>
        private void DrawBarSeries(ExcelChart chart, ChartSeries series, int seriesPosition, int seriesCount, DataReportBase canvas, TUIRectangle plotArea, TBarChartOptions options, Driver categoryAxis, Driver valueAxis,
            int pointCount, double[] positiveStack, double[] negativeStack, PlainStylizer labels, int totalSeries)
        {
            if (pointCount <= 0)
            {
                return;
            }

            if (series == null || series.DataValues == null)
            {
                return;
            }

            int betweenOffset = GetBetweenCategoriesOffset(categoryAxis);

            double categoryLength;
            double valueLength;
            double categoryWidth;
            double barWidth;
            double startOffset;

            if (!CalcBarSpacing(plotArea, options, valueAxis.SYMBOLS, pointCount, seriesCount, betweenOffset, out valueLength, out categoryLength, out categoryWidth, out barWidth, out startOffset))
            {
                return;
            }

            double categoryOffset = startOffset;
            // Shifts this series within the cluster: with bar width 28.57 and no overlap, the
            // second series starts 28.57 further along.
            double seriesOffset = seriesPosition * barWidth * (1 + options.BarOverlap / 100.0);
            TPointF previousEnd = TPointF.Empty;

            TPointF[] errorPoints = null;

            int[] pointIndexes = null;

            // Error points are collected only when vertical error bars have values. Index -1 marks
            // points without a bar, and DrawErrorBars skips those.
            if (series.VerticalErrorBars != null && series.VerticalErrorBars.ValuesPlus != null)
            {
                errorPoints = new TPointF[series.DataValues.Length];
                pointIndexes = new int[errorPoints.Length];
                for (int i = 0; i < pointIndexes.Length; i++)
                {
                    pointIndexes[i] = -1;
                }
            }

            bool[] emptyPoints = errorPoints == null ? null : new bool[errorPoints.Length];
            if (emptyPoints != null)
            {
                for (int i = 0; i < emptyPoints.Length; i++)
                {
                    emptyPoints[i] = true;
                }
            }

            for (int point = 0; point < series.DataValues.Length; point++)
            {
                // Colours vary per point only for single-series charts that ask for it; otherwise
                // each point uses the series colour.
                int colorIndex = options.ChangeColorsOnEachSeries && totalSeries == 1 ? point : series.SeriesNumber;
                // Series-level brush and pen are built per point on a dummy 1×1 rectangle. The
                // brush is replaced below when it is not solid (its geometry must match the bar)
                // or when the point has its own fill.
                using (TUIBrush defaultBrush = TryGetValue(canvas.ColumnIntProp1, SocketTimeout, new TUIRectangle(0, 0, 1, 1), options, options.SeriesOptions, series.Options[-1], null, colorIndex))
                using (TUIPen defaultPen = GetFieldIndex(options, options.SeriesOptions, series.Options[-1], null, colorIndex, true))
                {
                    double crossValue = 0;
                    // Unstacked bars grow from the value axis's cross value rather than zero, so
                    // every value is measured from it.
                    if (options.StackedMode == TStackedMode.None && valueAxis.Author != 0)
                    {
                        crossValue = valueAxis.Author;
                    }

                    double value = 0;
                    // An empty cell plotted as zero becomes a bar from the cross value to zero.
                    // Other non-numeric cells give a zero-length bar.
                    if (series.DataValues[point] == null && chart.PlotEmptyCells == TPlotEmptyCells.Zero)
                    {
                        value = -crossValue;
                    }
                    else if (series.DataValues[point] is double)
                    {
                        value = Convert.ToDouble(series.DataValues[point], CultureInfo.CurrentCulture) - crossValue;
                    }

                    double[] stack = value < 0 ? negativeStack : positiveStack;
                    double stackBase = stack == null ? 0 : stack[point];
                    // Distances from the plot's top (or right, for horizontal bars) to the bar's
                    // base and tip, less the stack already below. With range 0..100, height 200
                    // and value 40 the bar spans 120..200; a stack of 50 moves it to 70..150.
                    double barStart = (valueAxis.SignOutCalled - crossValue) * valueLength / (valueAxis.SignOutCalled - valueAxis.ErrorReason) - stackBase;
                    double barEnd = (valueAxis.SignOutCalled - value - crossValue) * valueLength / (valueAxis.SignOutCalled - valueAxis.ErrorReason) - stackBase;

                    TPointF barEndPoint, barStartPoint;
                    if (valueAxis.SYMBOLS)
                    {
                        barEndPoint = new TPointF(plotArea.Right - barEnd, plotArea.Bottom - (categoryOffset + seriesOffset + barWidth));
                        barStartPoint = new TPointF(barEndPoint.X, barEndPoint.Y + barWidth);
                    }
                    else
                    {
                        barEndPoint = new TPointF(plotArea.Left + categoryOffset + seriesOffset + barWidth, plotArea.Top + barEnd);
                        barStartPoint = new TPointF(plotArea.Left + categoryOffset + seriesOffset, barEndPoint.Y);
                    }

                    // Negative values put the tip beyond the base; swapping keeps the rectangle's
                    // width and height non-negative.
                    if (barStart < barEnd)
                    {
                        double swap = barStart;
                        barStart = barEnd;
                        barEnd = swap;
                    }

                    TUIRectangle barRect;
                    if (valueAxis.SYMBOLS)
                    {
                        barRect = new TUIRectangle(plotArea.Right - barStart, plotArea.Bottom - (categoryOffset + seriesOffset + barWidth), barStart - barEnd, barWidth);
                    }
                    else
                    {
                        barRect = new TUIRectangle(plotArea.Left + categoryOffset + seriesOffset, plotArea.Top + barEnd, barWidth, barStart - barEnd);
                    }
                    // A point with its own label is placed directly. A point using the series
                    // label gets a copy, placed and registered under its index. The same pattern
                    // is used for line, scatter and pie labels.
                    if (labels != null)
                    {
                        FixedTextChunk label = labels[point];

                        bool hasOwnLabel = label != null;
                        if (hasOwnLabel == false)
                        {
                            label = labels[-1];
                        }

                        if (label != null && label.InstanceSeed.LabelOptions.Deleted == false)
                        {
                            if (hasOwnLabel)
                            {
                                PlaceBarLabel(label, barRect, canvas.PostTitleBox, plotArea, valueAxis.SYMBOLS, options.StackedMode != TStackedMode.None, categoryAxis.PartitionState, valueAxis.PartitionState);
                                label.ExternAlias = categoryAxis;
                                label.Adjustments = valueAxis;
                            }
                            else
                            {
                                FixedTextChunk pointLabel = new FixedTextChunk(TUIRectangle.Empty, label.InstanceSeed, 0);
                                PlaceBarLabel(pointLabel, barRect, canvas.PostTitleBox, plotArea, valueAxis.SYMBOLS, options.StackedMode != TStackedMode.None, categoryAxis.PartitionState, valueAxis.PartitionState);
                                labels.BindGetMember(point, pointLabel);
                                pointLabel.ExternAlias = categoryAxis;
                                pointLabel.Adjustments = valueAxis;
                            }
                        }
                    }

                    TUIBrush barBrush = defaultBrush;
                    if (!(defaultBrush is TUISolidBrush) || GetFirstBatch(series.Options[point]))
                    {
                        barBrush = TryGetValue(canvas.ColumnIntProp1, SocketTimeout, barRect, options, options.SeriesOptions, series.Options[-1], series.Options[point], series.SeriesNumber);
                    }
                    try
                    {
                        TUIPen barPen = defaultPen;
                        if (QueueWorkItem(series.Options[point]))
                        {
                            barPen = GetFieldIndex(options, options.SeriesOptions, series.Options[-1], series.Options[point], series.SeriesNumber, true);
                        }
                        try
                        {
                            canvas.RestartEvery(valueAxis, categoryAxis, barPen, barBrush, barRect.X, barRect.Y, barRect.Width, barRect.Height);

                            if (errorPoints != null)
                            {
                                pointIndexes[point] = point;
                                if (valueAxis.SYMBOLS)
                                {
                                    errorPoints[point] = new TPointF(barRect.Right, barRect.Y + barRect.Height / 2);
                                }
                                else
                                {
                                    errorPoints[point] = new TPointF(barRect.X + barRect.Width / 2, barRect.Y);
                                }
                            }

                            if (emptyPoints != null)
                            {
                                if (valueAxis.SYMBOLS)
                                {
                                    emptyPoints[point] = barRect.Width == 0;
                                }
                                else
                                {
                                    emptyPoints[point] = barRect.Height == 0;
                                }
                            }
                        }
                        finally
                        {
                            // Only pens and brushes made for this point are disposed; the series
                            // defaults are disposed by their using blocks.
                            if (barPen != defaultPen && barPen != null) barPen.Dispose();
                        }
                    }
                    finally
                    {
                        if (barBrush != defaultBrush && barBrush != null) barBrush.Dispose();
                    }

                    // Series lines join the previous bar's tip corner to this bar's, and only
                    // between stacked bars.
                    if (options != null && options.SeriesLines != null && point > 0 && options.StackedMode != TStackedMode.None)
                    {
                        DrawSeriesLine(canvas, previousEnd, barStartPoint, options.SeriesLines, categoryAxis, valueAxis);
                    }

                    previousEnd = barEndPoint;

                    // The stack stores drawn lengths, so the next series in the group starts where
                    // this bar ended; negative bars lower the negative stack.
                    if (stack != null)
                    {
                        if (value < 0)
                        {
                            stack[point] -= barStart - barEnd;
                        }
                        else
                        {
                            stack[point] += barStart - barEnd;
                        }
                    }
                    categoryOffset += categoryWidth;
                }
            }

            // Horizontal bars swap the roles of the two error-bar directions and axes.
            if (errorPoints != null)
            {
                if (valueAxis.SYMBOLS)
                {
                    DrawErrorBars(plotArea, valueAxis, categoryAxis, canvas, errorPoints, emptyPoints, series.VerticalErrorBars, series.HorizontalErrorBars, pointIndexes);
                }
                else
                {
                    DrawErrorBars(plotArea, categoryAxis, valueAxis, canvas, errorPoints, emptyPoints, series.HorizontalErrorBars, series.VerticalErrorBars, pointIndexes);
                }
            }
        }

        /// <summary>
        /// Draws one marker centred on a point with radius markerSize / 40, so the default size 100
        /// gives a 5-wide marker. Cross-style shapes fill a square behind their strokes. Image
        /// markers draw the texture brush's picture at the given size, or at the picture's own
        /// size, times zoom; without a texture brush nothing is drawn. Shapes without a case draw
        /// nothing.
        /// </summary>
        internal static void VisitAccessor(DataReportBase canvas, TPointF center, double markerSize, TChartMarkerType markerType, TUISize imageSize, TUIPen pen, TUIBrush brush, Driver categoryAxis, Driver valueAxis, double zoom)
        {
            if (markerType == TChartMarkerType.None)
            {
                return;
            }

            double radius = markerSize / (AxisPadding * 8);

            switch (markerType)
            {
                default:
                    {
                        return;
                    }
                case TChartMarkerType.Circle:
                    {
                        TPointF[] circlePoints = PanoramaTile.GetEventLog(center.X, center.Y, radius, radius, 0, 0, 2 * Math.PI);
                        canvas.GetSaturation(categoryAxis, valueAxis, pen, brush, circlePoints);
                        return;
                    }
                case TChartMarkerType.Diamond:
                    {
                        TPointF[] diamond = new TPointF[4];
                        diamond[0] = new TPointF(center.X - radius, center.Y);
                        diamond[1] = new TPointF(center.X, center.Y + radius);
                        diamond[2] = new TPointF(center.X + radius, center.Y);
                        diamond[3] = new TPointF(center.X, center.Y - radius);

                        canvas.InitResolver(categoryAxis, valueAxis, pen, brush, diamond);
                        return;
                    }
                case TChartMarkerType.DowJones:
                    {
                        canvas.TestOkTrue(categoryAxis, valueAxis, pen, center.X, center.Y, center.X + radius, center.Y);
                        return;
                    }
                case TChartMarkerType.Plus:
                    {
                        canvas.Project(categoryAxis, valueAxis, brush, center.X - radius, center.Y - radius, 2 * radius, 2 * radius);
                        canvas.TestOkTrue(categoryAxis, valueAxis, pen, center.X, center.Y - radius, center.X, center.Y + radius);
                        canvas.TestOkTrue(categoryAxis, valueAxis, pen, center.X - radius, center.Y, center.X + radius, center.Y);
                        return;
                    }
                case TChartMarkerType.Square:
                    {
                        canvas.RestartEvery(categoryAxis, valueAxis, pen, brush, center.X - radius, center.Y - radius, 2 * radius, 2 * radius);
                        return;
                    }
                case TChartMarkerType.StandardDeviation:
                    {
                        canvas.TestOkTrue(categoryAxis, valueAxis, pen, center.X - radius, center.Y, center.X + radius, center.Y);
                        return;
                    }
                case TChartMarkerType.Star:
                    {
                        canvas.Project(categoryAxis, valueAxis, brush, center.X - radius, center.Y - radius, 2 * radius, 2 * radius);

                        canvas.TestOkTrue(categoryAxis, valueAxis, pen, center.X, center.Y - radius, center.X, center.Y + radius);
                        canvas.TestOkTrue(categoryAxis, valueAxis, pen, center.X - radius, center.Y - radius, center.X + radius, center.Y + radius);
                        canvas.TestOkTrue(categoryAxis, valueAxis, pen, center.X + radius, center.Y - radius, center.X - radius, center.Y + radius);
                        return;
                    }
                case TChartMarkerType.X:
                    {
                        canvas.Project(categoryAxis, valueAxis, brush, center.X - radius, center.Y - radius, 2 * radius, 2 * radius);
                        canvas.TestOkTrue(categoryAxis, valueAxis, pen, center.X - radius, center.Y - radius, center.X + radius, center.Y + radius);
                        canvas.TestOkTrue(categoryAxis, valueAxis, pen, center.X + radius, center.Y - radius, center.X - radius, center.Y + radius);
                        return;
                    }
                case TChartMarkerType.Triangle:
                    {
                        TPointF[] triangle = new TPointF[3];
                        triangle[0] = new TPointF(center.X - radius, center.Y + radius);
                        triangle[1] = new TPointF(center.X, center.Y - radius);
                        triangle[2] = new TPointF(center.X + radius, center.Y + radius);

                        canvas.InitResolver(categoryAxis, valueAxis, pen, brush, triangle);
                        return;
                    }
                case TChartMarkerType.Image:
                    {
                        TUITextureBrush textureBrush = brush as TUITextureBrush;
                        if (textureBrush != null)
                        {
                            double width = imageSize.Width;
                            double height = imageSize.Height;
                            if (width == 0 || height == 0)
                            {
                                width = textureBrush.Image.WidthInPoints;
                                height = textureBrush.Image.HeightInPoints;
                            }
                            width *= zoom;
                            height *= zoom;

                            canvas.SetAcl(categoryAxis, valueAxis, textureBrush.Image, center.X - width / 2, center.Y - height / 2, width, height);
                        }
                        break;
                    }
            }
        }

        /// <summary>
        /// Changes pen and brush only when marker options exist. NoForeground removes the pen. An
        /// automatic or missing line format gives a width-1 palette pen, otherwise the stored
        /// format. NoBackground removes the brush. Automatic fill gives a palette brush, except for
        /// line-only shapes; a custom fill gets a brush sized to the marker rectangle.
        /// </summary>
        private void GetMarkerPenAndBrush(TUIRectangle markerRect, int seriesNumber, ChartSeriesOptions options, ref TUIPen pen, ref TUIBrush brush)
        {
            if (options != null && options.MarkerOptions != null)
            {
                if (!options.MarkerOptions.NoForeground)
                {
                    if (options.MarkerOptions.AutomaticLineColors || options.MarkerOptions.LineFormat == null)
                    {
                        pen = CreateEngine(SocketTimeout, seriesNumber, options.XlsxMode, 1);
                    }
                    else
                    {
                        pen = CreatePenFromLineOptions(options.MarkerOptions.LineFormat);
                    }
                }

                else
                {
                    pen = null;
                }

                if (!options.MarkerOptions.NoBackground)
                {
                    if (options.MarkerOptions.AutomaticFillColors)
                    {
                        if (SimpleLinq(options.MarkerOptions.MarkerType))
                        {
                            // The index is raised by 8 in non-xlsx mode, so the fill wraps to the
                            // same palette entry as the automatic pen, which shifts by 8 inside
                            // IsMacOsX.
                            brush = WordBoundary1(SocketTimeout,
                                seriesNumber + GetMarkerColorOffset(options.XlsxMode), options.XlsxMode);
                        }
                        else
                        {
                            brush = null;
                        }
                    }
                    else
                    {
                        brush = BsonBinaryData.DrawTriangles(markerRect, IsVirtual, SocketTimeout, options.MarkerOptions.Fill, ClrNamespace);
                    }
                }
                else
                {
                    brush = null;
                }
            }
        }

        private int GetMarkerColorOffset(bool xlsxMode)
        {
            if (xlsxMode) { return 0; } else { return 8; }
        }

        /// <summary>
        /// Resolves the series-level pen and brush once, then overrides them for points with their
        /// own marker options. Gradient or texture series brushes are rebuilt for each marker so
        /// they fit its rectangle. Hidden points are skipped. Per-point objects are disposed after
        /// each marker and the series objects when all markers are drawn.
        /// </summary>
        private void DrawMarkers(DataReportBase canvas, ChartSeries series, TPointF[] points, ChartSeriesOptions defaultOptions, Driver categoryAxis, Driver valueAxis, bool[] hiddenPoints)
        {
            TUIPen seriesPen = null;

            TUIBrush seriesBrush = null;

            canvas.ColumnIntProp1.TestInt64Shell();
            try
            {
                // AddUrlAcl receives the canvas area that holds the chart title, set only while
                // markers are drawn.
                canvas.ColumnIntProp1.AddUrlAcl(canvas.PostTitleBox);

                double seriesMarkerSize;

                TChartMarkerType seriesMarkerType;

                TUISize imageSize;
                GetTimeout(series, defaultOptions, out seriesPen, out seriesBrush, out seriesMarkerSize, out seriesMarkerType, out imageSize);

                for (int i = 0; i < points.Length; i++)
                {
                    if (hiddenPoints != null && hiddenPoints[i]) { continue; }

                    TUIPen pen = seriesPen;
                    TUIBrush brush = seriesBrush;
                    double markerSize = seriesMarkerSize;

                    TChartMarkerType markerType = seriesMarkerType;

                    if (DefineParam(series.Options[i]))
                    {
                        markerSize = series.Options[i].MarkerOptions.MarkerSize;
                        markerType = series.Options[i].MarkerOptions.MarkerType;
                        imageSize = series.Options[i].MarkerOptions.MarkerImageSize;
                        GetMarkerPenAndBrush(GetMarkerRect(markerSize, points[i]), series.SeriesNumber, series.Options[i], ref pen, ref brush);
                    }
                    else if (seriesBrush is TUILinearGradientBrush || seriesBrush is TUIPathGradientBrush || seriesBrush is TUITextureBrush)
                    {
                        if (series.Options[-1] != null && series.Options[-1].MarkerOptions != null)
                        {
                            brush = BsonBinaryData.DrawTriangles(GetMarkerRect(seriesMarkerSize, points[i]), IsVirtual, SocketTimeout, series.Options[-1].MarkerOptions.Fill, ClrNamespace);
                        }
                    }

                    try
                    {
                        VisitAccessor(canvas, points[i], markerSize, markerType, imageSize, pen, brush, categoryAxis, valueAxis, ClrNamespace);
                    }
                    finally
                    {
                        if (pen != null && pen != seriesPen) pen.Dispose();
                        if (brush != null && brush != seriesBrush) brush.Dispose();
                    }
                }
            }
            finally
            {
                if (seriesPen != null) seriesPen.Dispose();
                if (seriesBrush != null) seriesBrush.Dispose();


                canvas.ColumnIntProp1.IsClosureType();
            }
        }

        /// <summary>
        /// Uses the same radius rule as VisitAccessor, so a marker's fill matches its drawn size.
        /// </summary>
        private TUIRectangle GetMarkerRect(double markerSize, TPointF center)
        {
            double radius = markerSize / (AxisPadding * 8);
            return new TUIRectangle(center.X - radius, center.Y - radius, radius * 2, radius * 2);
        }

        /// <summary>
        /// Marker settings for a series: its own entry at -1, or the group defaults when it has
        /// none. Defaults are size 100, a 72×72 image, and a shape cycled by series number. Without
        /// any marker options the automatic pen is used, and a brush only for fillable shapes.
        /// Group-level options override the cycled shape only to turn markers off, so series keep
        /// distinct shapes.
        /// </summary>
        internal override void GetTimeout(ChartSeries series, ChartSeriesOptions defaultOptions, out TUIPen pen, out TUIBrush brush, out double markerSize, out TChartMarkerType markerType, out TUISize imageSize)
        {
            ChartSeriesOptions options = series.Options[-1];

            bool ownOptions = true;

            if (options == null || options.MarkerOptions == null)
            {
                options = defaultOptions;
                ownOptions = NoFlag;
            }

            pen = null;
            brush = null;
            markerSize = 100;
            imageSize = new TUISize(72, 72);
            markerType = CompareTypeIs(series.SeriesNumber);

            if (options == null || options.MarkerOptions == null)
            {
                bool xlsxMode = false;
                pen = CreateEngine(SocketTimeout, series.SeriesNumber, xlsxMode, 1);
                if (SimpleLinq(markerType))
                {
                    brush = WordBoundary1(SocketTimeout, series.SeriesNumber + GetMarkerColorOffset(xlsxMode), xlsxMode);
                    return;
                }
            }
            else
            {
                imageSize = options.MarkerOptions.MarkerImageSize;
                markerSize = options.MarkerOptions.MarkerSize;
                if (!options.MarkerOptions.AutomaticShape)
                {
                    if (ownOptions || options.MarkerOptions.MarkerType == TChartMarkerType.None)
                    {
                        markerType = options.MarkerOptions.MarkerType;
                    }
                }
                GetMarkerPenAndBrush(GetMarkerRect(markerSize, new TPointF(0, 0)), series.SeriesNumber, options, ref pen, ref brush);
            }
        }

        /// <summary>
        /// Copies points first..last inclusive. Callers reach it only with a strict sub-range, so
        /// the whole-array case is not hit there.
        /// </summary>
        private static TPointF[] SubArray(TPointF[] points, int first, int last)
        {
            if (first == 0 && last == points.Length)
            {
                return points;
            }

            TPointF[] result = new TPointF[last - first + 1];
            Array.Copy(points, first, result, 0, result.Length);
            return result;
        }

        /// <summary>
        /// Draws points first..last as straight lines unless the series is smoothed and has more
        /// than two points. Smoothed lines become cubic Bézier data: each point followed by two
        /// control points, 3 × count - 2 entries, so 4 points give 10. Neighbours outside the range
        /// still shape the control points, so separately drawn segments join smoothly.
        /// </summary>
        private static void DrawLineSegment(DataReportBase canvas, TUIPen pen, TPointF[] points, bool[] hiddenPoints, int first, int last, ChartSeriesOptions miscOptions, Driver valueAxis, Driver categoryAxis)
        {
            int count = last - first + 1;

            if (miscOptions == null || miscOptions.MiscOptions == null || miscOptions.MiscOptions.SmoothedLines == NoFlag || points.Length <= 2)
            {
                if (first != 0 || last != points.Length - 1)
                {
                    points = SubArray(points, first, last);
                }

                canvas.BuildMessage(valueAxis, categoryAxis, pen, points);
            }
            else
            {
                TPointF[] bezierPoints = new TPointF[3 * count - 2];
                for (int i = first; i <= last; i++)
                {
                    AddBezierPoints(bezierPoints, points, hiddenPoints, i, i - first);
                }

                canvas.GetSaturation(valueAxis, categoryAxis, pen, null, bezierPoints);
            }
        }

        /// <summary>
        /// Writes the point and the two control points toward the next point. Controls lie along
        /// the line from the previous to the next point (and from the next-but-one back), scaled by
        /// a factor. Normally the factor is 1/6, or 1/3 at the ends. When a neighbour is far away
        /// compared with this segment the factor shrinks, keeping controls within half the segment.
        /// A hidden or missing neighbour gives distance 0 and a straight segment.
        /// </summary>
        private static void AddBezierPoints(TPointF[] bezierPoints, TPointF[] points, bool[] hiddenPoints, int index, int segment)
        {
            double segmentLength = GetDistance(points, hiddenPoints, index, index + 1);
            double previousSpan = GetDistance(points, hiddenPoints, index - 1, index + 1);
            double nextSpan = GetDistance(points, hiddenPoints, index, index + 2);

            double startFactor = 1, endFactor = 1;
            bezierPoints[segment * 3] = points[index];

            if (previousSpan == 0 || nextSpan == 0)
            {
                startFactor = 0; endFactor = 0;
            }
            else
            {
                if (previousSpan / 6 <= segmentLength / 2 && nextSpan / 6 <= segmentLength / 2)
                {
                    startFactor = (index > 0) ? 1.0 / 6 : 1.0 / 3; if (index < points.Length - 2) { endFactor = 1.0 / 6; } else { endFactor = 1.0 / 3; }
                }
                else if (previousSpan / 6 > segmentLength / 2 && nextSpan / 6 > segmentLength / 2)
                {
                    startFactor = segmentLength / 2 / previousSpan; endFactor = segmentLength / 2 / nextSpan;
                }
                else if (previousSpan / 6 > segmentLength / 2)
                {
                    startFactor = segmentLength / 2 / previousSpan; endFactor = segmentLength / 2 / nextSpan * (nextSpan / previousSpan);
                }
                else
                {
                    startFactor = segmentLength / 2 / previousSpan * (previousSpan / nextSpan); endFactor = segmentLength / 2 / nextSpan;
                }
            }

            SetPointSafe(bezierPoints, segment * 3 + 1, GetControlPoint(points, index, index + 1, index - 1, startFactor));
            SetPointSafe(bezierPoints, segment * 3 + 2, GetControlPoint(points, index + 1, index, index + 2, endFactor));
        }

        /// <summary>
        /// Drops writes outside the array; the last point's control points fall outside and are
        /// discarded.
        /// </summary>
        private static void SetPointSafe(TPointF[] points, int index, TPointF value)
        {
            if (index < 0) return;
            if (index > points.Length - 1) return;
            points[index] = value;
        }

        /// <summary>
        /// Moves the base point by factor times the vector from fromIndex to towardsIndex; indices
        /// beyond either end reuse the end point.
        /// </summary>
        private static TPointF GetControlPoint(TPointF[] points, int baseIndex, int towardsIndex, int fromIndex, double factor)
        {
            TPointF result = GetPointClamped(points, baseIndex);
            TPointF towards = GetPointClamped(points, towardsIndex);
            TPointF from = GetPointClamped(points, fromIndex);

            double dx = (towards.X - from.X) * factor;
            double dy = (towards.Y - from.Y) * factor;

            result.X += dx;
            result.Y += dy;

            return result;
        }

        private static TPointF GetPointClamped(TPointF[] points, int index)
        {
            if (index < 0)
            {
                index = 0;
            }

            if (index > points.Length - 1)
            {
                index = points.Length - 1;
            }
            return points[index];
        }

        /// <summary>
        /// Clamped indices mean the first and last points use themselves as missing neighbours. A
        /// hidden point returns 0, which AddBezierPoints uses to flatten the curve.
        /// </summary>
        private static double GetDistance(TPointF[] points, bool[] hiddenPoints, int index1, int index2)
        {
            if (index1 < 0) index1 = 0;
            if (index2 < 0) index2 = 0;
            if (index1 > points.Length - 1) index1 = points.Length - 1;
            if (index2 > points.Length - 1) index2 = points.Length - 1;

            if (hiddenPoints != null)
            {
                if (hiddenPoints[index1] || hiddenPoints[index2])
                {
                    return 0;
                }
            }

            return
                Math.Sqrt(Math.Pow(points[index1].X - points[index2].X, 2) +
                          Math.Pow(points[index1].Y - points[index2].Y, 2));
        }

        /// <summary>
        /// Points whose index is -1 have no source value and are skipped, as are hidden points.
        /// Scales convert data units to drawing units; the vertical scale is negative because y
        /// grows downward. An axis with a zero range gets scale 0, giving zero-length bars.
        /// </summary>
        private void DrawErrorBars(TUIRectangle plotArea, Driver xAxis, Driver yAxis, DataReportBase canvas, TPointF[] points, bool[] hiddenPoints, TChartErrorBars xErrorBars, TChartErrorBars yErrorBars, int[] pointIndexes)
        {
            if (points == null) { return; }
            if (xErrorBars == null && yErrorBars == null) { return; }

            for (int i = 0; i < points.Length; i++)
            {
                if (pointIndexes[i] < 0) { continue; }
                if (hiddenPoints == null || hiddenPoints[i] == false)
                {
                    double xRange = xAxis.SignOutCalled - xAxis.ErrorReason;
                    double xScale = xRange == 0 ? 0 : plotArea.Width / xRange;
                    DrawErrorBar(plotArea.Left, xAxis, yAxis, canvas, points[i], xErrorBars, TChartErrorBarDirection.Horizontal, pointIndexes[i], xScale);

                    double yRange = yAxis.SignOutCalled - yAxis.ErrorReason;
                    double yScale = yRange == 0 ? 0 : plotArea.Height / yRange;
                    DrawErrorBar(plotArea.Top, xAxis, yAxis, canvas, points[i], yErrorBars, TChartErrorBarDirection.Vertical, pointIndexes[i], -yScale);
                }
            }
        }

        /// <summary>
        /// A bar starts at the point, or for standard deviation at StdAvg's position on the axis.
        /// Plus and minus amounts are multiplied by the scale: with scale -2, a plus amount of 5
        /// ends 10 above the point. A bar type outside the switch draws nothing. T-shaped bars add
        /// 4-long caps at each drawn end.
        /// </summary>
        private void DrawErrorBar(double origin, Driver xAxis, Driver yAxis, DataReportBase canvas, TPointF point, TChartErrorBars errorBars, TChartErrorBarDirection direction, int pointIndex, double scale)
        {
            if (errorBars == null) { return; }
            if (errorBars.ValuesPlus == null || pointIndex >= errorBars.ValuesPlus.Length) { return; }

            using (TUIPen pen = CreateLinePen(errorBars.LineOptions, null, Colors.Black))
            {
                double plusEnd = direction == TChartErrorBarDirection.Horizontal ? point.X : point.Y;

                if (errorBars.ErrorType == TChartErrorBarErrorType.StdDev)
                {
                    if (direction == TChartErrorBarDirection.Horizontal)
                    {
                        plusEnd = origin + (-xAxis.ErrorReason + errorBars.StdAvg) * scale;
                    }
                    else
                    {
                        plusEnd = origin - (yAxis.SignOutCalled - errorBars.StdAvg) * scale;
                    }
                }

                double minusEnd = plusEnd;

                switch (errorBars.BarType)
                {
                    case TChartErrorBarBarType.Both:
                        {
                            plusEnd = plusEnd + errorBars.ValuesPlus[pointIndex] * scale;
                            minusEnd = minusEnd - errorBars.ValuesMinus[pointIndex] * scale;
                            break;
                        }
                    case TChartErrorBarBarType.Plus:
                        {
                            plusEnd = plusEnd + errorBars.ValuesPlus[pointIndex] * scale;
                            break;
                        }
                    case TChartErrorBarBarType.Minus:
                        {
                            minusEnd = minusEnd - errorBars.ValuesMinus[pointIndex] * scale;
                            break;
                        }
                    default:
                        {
                            return;
                        }
                }

                if (direction == TChartErrorBarDirection.Horizontal)
                {
                    canvas.TestOkTrue(xAxis, yAxis, pen, minusEnd, point.Y, plusEnd, point.Y);
                    if (errorBars.IsTShaped)
                    {
                        if (errorBars.BarType == TChartErrorBarBarType.Minus || errorBars.BarType == TChartErrorBarBarType.Both)
                        {
                            canvas.TestOkTrue(xAxis, yAxis, pen, minusEnd, point.Y + 2, minusEnd, point.Y - 2);
                        }

                        if (errorBars.BarType == TChartErrorBarBarType.Plus || errorBars.BarType == TChartErrorBarBarType.Both)
                        {
                            canvas.TestOkTrue(xAxis, yAxis, pen, plusEnd, point.Y + 2, plusEnd, point.Y - 2);
                        }
                    }
                }
                else
                {
                    canvas.TestOkTrue(xAxis, yAxis, pen, point.X, minusEnd, point.X, plusEnd);
                    if (errorBars.IsTShaped)
                    {
                        if (errorBars.BarType == TChartErrorBarBarType.Minus || errorBars.BarType == TChartErrorBarBarType.Both)
                        {
                            canvas.TestOkTrue(xAxis, yAxis, pen, point.X + 2, minusEnd, point.X - 2, minusEnd);
                        }

                        if (errorBars.BarType == TChartErrorBarBarType.Plus || errorBars.BarType == TChartErrorBarBarType.Both)
                        {
                            canvas.TestOkTrue(xAxis, yAxis, pen, point.X + 2, plusEnd, point.X - 2, plusEnd);
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Draws a line from each point straight down (or up) to baseY, the value axis's cross
        /// line.
        /// </summary>
        private void DrawDropLines(DataReportBase canvas, TPointF[] points, TChartDropBars dropBars, Driver categoryAxis, Driver valueAxis, double baseY)
        {
            if (dropBars.DropLines == null) return;
            using (TUIPen pen = CreateLinePen(dropBars.DropLines, null, Colors.Black))
            {
                for (int i = 0; i < points.Length; i++)
                {
                    canvas.TestOkTrue(categoryAxis, valueAxis, pen, points[i].X, points[i].Y, points[i].X, baseY);
                }
            }
        }

        /// <summary>
        /// No line options means no series line.
        /// </summary>
        private void DrawSeriesLine(DataReportBase canvas, TPointF start, TPointF end, ChartLineOptions lineOptions, Driver categoryAxis, Driver valueAxis)
        {
            if (lineOptions == null)
            {
                return;
            }

            using (TUIPen pen = CreateLinePen(lineOptions, null, Colors.Black))
            {
                canvas.TestOkTrue(categoryAxis, valueAxis, pen, start.X, start.Y, end.X, end.Y);
            }
        }

        /// <summary>
        /// The first call clones the source. Later calls only grow the target, filling new slots
        /// from the source's tail and keeping the extremes already collected.
        /// </summary>
        private static void EnsurePoints(ref TPointF[] target, TPointF[] source)
        {
            if (target == null)
            {
                target = (TPointF[])source.Clone();
            }
            else
            {
                if (target.Length < source.Length)
                {
                    TPointF[] enlarged = new TPointF[source.Length];
                    Array.Copy(target, 0, enlarged, 0, target.Length);
                    Array.Copy(source, target.Length, enlarged, target.Length, source.Length - target.Length);
                    target = enlarged;
                }
            }
        }

        /// <summary>
        /// Across all line series on one value axis, keeps the highest point (smallest y, in
        /// Factorys) and lowest point (largest y, in YySindex) for each category. OptionWidth marks
        /// categories with no value yet: it starts as a copy of the first series' hidden flags (or
        /// all false), and the first visible value replaces the stored one. Flags still set at the
        /// end mark categories no series filled, which DrawHiLoLines skips.
        /// </summary>
        private void AccumulateHiLo(TPointF[] points, MockMailTarget hiLo, bool[] hiddenPoints, TChartDropBars dropBars)
        {
            if (points == null || points.Length == 0)
            {
                return;
            }

            if (hiLo.OptionWidth == null)
            {
                if (hiddenPoints == null)
                {
                    hiLo.OptionWidth = new bool[points.Length];
                }
                else
                {
                    hiLo.OptionWidth = (bool[])hiddenPoints.Clone();
                }
            }

            EnsurePoints(ref hiLo.YySindex, points);
            EnsurePoints(ref hiLo.Factorys, points);

            if (hiddenPoints != null && hiLo.OptionWidth.Length < hiddenPoints.Length)
            {
                bool[] enlarged = new bool[hiddenPoints.Length];
                Array.Copy(hiLo.OptionWidth, 0, enlarged, 0, hiLo.OptionWidth.Length);
                hiLo.OptionWidth = enlarged;
            }

            if (hiLo.OptionWidth.Length < points.Length)
            {
                bool[] enlarged = new bool[points.Length];
                Array.Copy(hiLo.OptionWidth, 0, enlarged, 0, hiLo.OptionWidth.Length);
                hiLo.OptionWidth = enlarged;
            }

            hiLo.PcPriClassBase = dropBars;

            for (int i = 0; i < points.Length; i++)
            {
                if (hiddenPoints == null || hiddenPoints[i] == false)
                {
                    if (hiLo.OptionWidth[i] || points[i].Y < hiLo.Factorys[i].Y)
                    {
                        hiLo.Factorys[i].Y = points[i].Y;
                        hiLo.Factorys[i].X = points[i].X;
                    }
                    if (hiLo.OptionWidth[i] || points[i].Y > hiLo.YySindex[i].Y)
                    {
                        hiLo.YySindex[i].Y = points[i].Y;
                        hiLo.YySindex[i].X = points[i].X;
                    }
                    hiLo.OptionWidth[i] = NoFlag;
                }
            }
        }

        /// <summary>
        /// Needs hi-lo line formatting and arrays of matching length, otherwise nothing is drawn.
        /// Each category gets one line between its highest and lowest point.
        /// </summary>
        private void DrawHiLoLines(DataReportBase canvas, MockMailTarget hiLo, Driver categoryAxis, Driver valueAxis)
        {
            if (hiLo.PcPriClassBase == null || hiLo.PcPriClassBase.HiLoLines == null) { return; }
            if (hiLo.Factorys.Length != hiLo.YySindex.Length) { return; }
            if (hiLo.Factorys.Length != hiLo.OptionWidth.Length) { return; }
            using (TUIPen pen = CreateLinePen(hiLo.PcPriClassBase.HiLoLines, null, Colors.Black))
            {
                for (int i = 0; i < hiLo.YySindex.Length; i++)
                {
                    if (hiLo.OptionWidth[i] == false)
                    {
                        canvas.TestOkTrue(categoryAxis, valueAxis, pen, hiLo.Factorys[i].X, hiLo.Factorys[i].Y, hiLo.YySindex[i].X, hiLo.YySindex[i].Y);
                    }
                }
            }
        }

        /// <summary>
        /// Compares the first series' point with the last series' point at each category: if the
        /// first lies lower on screen, the up bar is drawn, otherwise the down bar. The bar width
        /// is the category width over 1 plus the gap, so 60 with gap 150 gives 24. Categories
        /// hidden in the first or last series get no bar.
        /// </summary>
        private void DrawUpDownBars(DataReportBase canvas, MockMailTarget hiLo, Driver categoryAxis, Driver valueAxis)
        {
            if (hiLo.PcPriClassBase == null) { return; }
            if (hiLo.IsDelete == null || hiLo.Registries == null) { return; }
            for (int i = 0; i < hiLo.IsDelete.Length; i++)
            {
                if (hiLo.ParentItem == null || hiLo.ParentItem[i] == false)
                {
                    if (i >= hiLo.Registries.Length) { return; }
                    TChartOneDropBar bar = hiLo.IsDelete[i].Y > hiLo.Registries[i].Y ? hiLo.PcPriClassBase.UpBar : hiLo.PcPriClassBase.DownBar;
                    if (bar != null)
                    {
                        double halfWidth = hiLo.TypeofGenList / (1 + bar.GapWidth / 100) / 2;
                        TUIRectangle barRect = TUIRectangle.FromLTRB(hiLo.IsDelete[i].X - halfWidth, Math.Min(hiLo.IsDelete[i].Y, hiLo.Registries[i].Y), hiLo.Registries[i].X + halfWidth, Math.Max(hiLo.IsDelete[i].Y, hiLo.Registries[i].Y));

                        using (TUIPen pen = CreateLinePen(bar.Frame.LineOptions, bar.Frame.ExtraOptions, Colors.Black))
                        using (TUIBrush brush = CreateFillBrush(canvas.ColumnIntProp1, SocketTimeout, barRect, bar.Frame.FillOptions, bar.Frame.ExtraOptions))
                        {
                            canvas.RestartEvery(categoryAxis, valueAxis, pen, brush, barRect.X, barRect.Y, barRect.Width, barRect.Height);
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Areas treat Automatic as Center, which sits halfway between the point and the area's
        /// base (areaHeight below it). Any tries beside the point and falls back to ResetVisited.
        /// Explicit sides offset the anchor by AxisPadding, and the remaining positions go beside
        /// the point.
        /// </summary>
        private static void PlacePointLabel(FixedTextChunk label, TPointF point, TUIRectangle chartArea, TUIRectangle plotArea, bool isArea, double areaHeight, bool categoryReversed, bool valueReversed)
        {
            TDataLabelPosition position = label.InstanceSeed.LabelOptions.Position;

            if (isArea && position == TDataLabelPosition.Automatic)
            {
                position = TDataLabelPosition.Center;
            }

            double xDirection = categoryReversed ? -1 : 1;
            double yDirection = valueReversed ? -1 : 1;

            switch (position)
            {
                case TDataLabelPosition.Any:
                    {
                        PlaceLabelBeside(label, point, categoryReversed, xDirection);
                        if (MutexProtector.ComputeCtor(chartArea, plotArea, label, NoFlag, xDirection, yDirection)) return;
                        label.ServerInstance = MutexProtector.ResetVisited(chartArea, label.InstanceSeed);
                        return;
                    }

                case TDataLabelPosition.Center:
                    {
                        double height = isArea ? areaHeight : 0;

                        label.ServerInstance = new TUIRectangle(point.X, point.Y + height / 2, 0, 0);
                        label.Faults = TypeOfMethod.GlobalIgnore;
                        label.RPRealmUri = MvxViewModel.LogPosition;
                        return;
                    }

                case TDataLabelPosition.Above:
                    {
                        label.ServerInstance = new TUIRectangle(point.X, point.Y - AxisPadding, 0, 0);
                        label.Faults = TypeOfMethod.GlobalIgnore;
                        label.RPRealmUri = MvxViewModel.GenericType;
                        return;
                    }
                case TDataLabelPosition.Below:
                    {
                        label.ServerInstance = new TUIRectangle(point.X, point.Y + AxisPadding, 0, 0);
                        label.Faults = TypeOfMethod.GlobalIgnore;
                        label.RPRealmUri = MvxViewModel.DbLock;
                        return;
                    }
                case TDataLabelPosition.Left:
                    {
                        label.ServerInstance = new TUIRectangle(point.X - AxisPadding, point.Y, 0, 0);
                        label.Faults = TypeOfMethod.ProxyTypes;
                        label.RPRealmUri = MvxViewModel.LogPosition;
                        return;
                    }

                case TDataLabelPosition.Right:
                    {
                        label.ServerInstance = new TUIRectangle(point.X + AxisPadding, point.Y, 0, 0);
                        label.Faults = TypeOfMethod.OriginalMargin;
                        label.RPRealmUri = MvxViewModel.LogPosition;
                        return;
                    }

                default:
                    {
                        PlaceLabelBeside(label, point, categoryReversed, xDirection);
                        break;
                    }
            }
        }

        /// <summary>
        /// Puts the label AxisPadding to the right of the point, or to the left on a reversed
        /// category axis, with alignment matching the side.
        /// </summary>
        private static void PlaceLabelBeside(FixedTextChunk label, TPointF point, bool reversed, double direction)
        {
            label.ServerInstance = new TUIRectangle(point.X + AxisPadding * direction, point.Y, 0, 0);

            if (reversed)
            {
                label.Faults = TypeOfMethod.ProxyTypes;
            }
            else
            {
                label.Faults = TypeOfMethod.OriginalMargin;
            }

            label.RPRealmUri = MvxViewModel.LogPosition;
        }

        /// <summary>
        /// Turns one line or area series into a point array and draws it. X is the category slot or
        /// date position and y comes from the value axis, lifted by the stack. Labels are placed on
        /// the way. A line is drawn as lines plus queued markers. An area is closed into a polygon,
        /// either down to the cross value or back along the previous stacked series. Drop lines,
        /// hi-lo data and up-down bar snapshots follow.
        /// </summary>
        private void DrawLineOrAreaSeries(ExcelChart chart, ChartSeries series, DataReportBase canvas, TUIRectangle plotRect, TAreaLineChartOptions options, Driver categoryAxis, Driver valueAxis, bool isArea, int pointCount, double[] stackedValues, ref TPointF[] previousPoints, PlainStylizer labels, MockMailTarget hiLo, bool isFirstSeries, bool isLastSeries,
            HttpMessage markerQueue, ref object[] dateCategories)
        {
            if (series == null || series.DataValues == null) { return; }
            NoopPublisher dateScale = null;
            // The first series' categories are kept through dateCategories and reused by later
            // series. If the categories cannot be used, date mode is switched off on the shared
            // axis for every later series and for axis drawing. That happens when there are no
            // categories, or when SendError fails on a forced date axis.
            if (categoryAxis.DragStarted)
            {
                if (dateCategories == null) { dateCategories = series.CategoriesValues; }
                dateScale = new NoopPublisher(SocketTimeout);
                if (dateCategories == null || dateScale.SendError(series, categoryAxis.NsSymbolPat, dateCategories) == false && categoryAxis.CaseLabelRole)
                {
                    categoryAxis.DragStarted = NoFlag; dateScale = null;
                }
            }

            double width = plotRect.Width;
            double height = plotRect.Height;
            int betweenOffset = GetBetweenCategoriesOffset(categoryAxis);
            // Areas get two extra closing points. Stacked areas that follow another area get
            // pointCount - 2 more, so the array can hold pointCount of their own points plus the
            // previous series' pointCount points in reverse.
            int closingPoints = isArea ? 1 : 0;
            int stackedPoints = 0;
            if (isArea && options.StackedMode != TStackedMode.None && previousPoints != null)
            {
                stackedPoints = pointCount - 2;
            }

            bool[] hiddenPoints = null;

            TPointF[] points = new TPointF[pointCount + closingPoints * 2 + stackedPoints];
            int[] pointIndexes = new int[points.Length];

            for (int i = 0; i < pointIndexes.Length; i++)
            {
                pointIndexes[i] = -1;
            }

            int count = 0;
            double maxY = plotRect.Top;
            double minY = plotRect.Bottom;
            bool hasCustomLines = NoFlag;
            // Between categories each point owns a full slot, otherwise points sit on the slot
            // edges. With 5 points and width 400 between categories, slots are 80 wide and the
            // first point is at left + 40.
            int divisions = pointCount - (1 - betweenOffset);
            if (divisions < 1)
            {
                divisions = 1;
            }

            double categoryWidth = width / divisions;

            // Only unstacked lines may skip or hide empty cells; areas and stacked lines plot them
            // as 0 so stacks stay aligned.
            bool skipEmpty = isArea == false && options.StackedMode == TStackedMode.None;

            for (int point = 0; point < pointCount; point++)
            {
                int position = dateScale == null ? count : dateScale.ResolveFile(point);
                double value = 0;

                if (point < series.DataValues.Length)
                {
                    // #N/A cells are dropped without a gap, so the line joins the neighbours.
                    // Empty cells follow the chart setting: Interpolated also joins, NotPlotted
                    // leaves a hidden slot that breaks the line, and any other setting plots 0.
                    if (skipEmpty && IsNA(series.DataValues[point])) continue;

                    if (skipEmpty && series.DataValues[point] == null)
                    {
                        switch (chart.PlotEmptyCells)
                        {
                            case TPlotEmptyCells.Interpolated:
                                {
                                    continue;
                                }
                            case TPlotEmptyCells.NotPlotted:
                                {
                                    if (hiddenPoints == null)
                                    {
                                        hiddenPoints = new bool[points.Length];
                                    }
                                    hiddenPoints[position] = true; count++; continue;
                                }
                        }
                    }
                    if (series.DataValues[point] is double)
                    {
                        value = Convert.ToDouble(series.DataValues[point], CultureInfo.CurrentCulture);
                    }
                }
                else if (skipEmpty)
                {
                    switch (chart.PlotEmptyCells)
                    {
                        case TPlotEmptyCells.Interpolated:
                            {
                                continue;
                            }
                        case TPlotEmptyCells.NotPlotted:
                            {
                                if (hiddenPoints == null)
                                {
                                    hiddenPoints = new bool[points.Length];
                                }
                                hiddenPoints[position] = true; count++; continue;
                            }
                    }
                }

                double stackBase = stackedValues == null ? 0 : stackedValues[point];
                // Distance from the plot top: range 0..100, height 200 and value 25 give 150. The
                // stack, already in drawing units, raises stacked series.
                double y = (valueAxis.SignOutCalled - value) * height / (valueAxis.SignOutCalled - valueAxis.ErrorReason) - stackBase;

                if (categoryAxis.DragStarted)
                {
                    // Points whose category is not a date number are dropped on a date axis. When
                    // dateScale.StatusUrl is not positive, all points go to the middle of the
                    // plot.
                    if (dateCategories == null || !(dateCategories[point] is double)) continue;

                    double date = dateScale.AsReadCommand((double)dateCategories[point], categoryAxis.NsSymbolPat);
                    if (dateScale.StatusUrl > 0)
                    {
                        points[position].X = GetDateX(plotRect.Left, categoryAxis, dateScale, width, betweenOffset, ref categoryWidth, date);
                    }
                    else
                    {
                        points[position].X = (plotRect.Left + plotRect.Right) / 2;
                    }
                }
                else
                {
                    // betweenOffset / 2.0 moves points to the slot centre between categories and
                    // leaves them on the edges on ticks.
                    points[position].X = plotRect.Left + (point + betweenOffset / 2.0) * categoryWidth;
                }
                points[position].Y = plotRect.Top + y;
                pointIndexes[position] = point;

                if (labels != null)
                {
                    FixedTextChunk label = labels[point];

                    bool hasOwnLabel = label != null;
                    if (hasOwnLabel == false)
                    {
                        label = labels[-1];
                    }

                    if (label != null && label.InstanceSeed.LabelOptions.Deleted == false)
                    {
                        if (hasOwnLabel)
                        {
                            PlacePointLabel(label, points[position], canvas.PostTitleBox, plotRect, isArea, value * height / (valueAxis.SignOutCalled - valueAxis.ErrorReason), categoryAxis.PartitionState, valueAxis.PartitionState);
                            label.ExternAlias = categoryAxis;
                            label.Adjustments = valueAxis;
                        }
                        else
                        {
                            FixedTextChunk pointLabel = new FixedTextChunk(TUIRectangle.Empty, label.InstanceSeed, 0);
                            PlacePointLabel(pointLabel, points[position], canvas.PostTitleBox, plotRect, isArea, value * height / (valueAxis.SignOutCalled - valueAxis.ErrorReason), categoryAxis.PartitionState, valueAxis.PartitionState);
                            labels.BindGetMember(point, pointLabel);
                            pointLabel.ExternAlias = categoryAxis;
                            pointLabel.Adjustments = valueAxis;
                        }
                    }
                }

                // minY and maxY start at the opposite edges, so after the loop they hold the
                // actual extent of the drawn shape.
                if (points[position].Y < minY)
                {
                    minY = points[position].Y;
                }
                if (points[position].Y > maxY)
                {
                    maxY = points[position].Y;
                }
                count++;

                if (stackedValues != null)
                {
                    // The stack grows by this value's height in drawing units, matching how
                    // stackBase is subtracted above.
                    stackedValues[point] += value * height / (valueAxis.SignOutCalled - valueAxis.ErrorReason);
                }

                if (QueueWorkItem(series.Options[point]))
                {
                    hasCustomLines = true;
                }
            }
            // Lines drop unused slots. Areas keep their length and copy the last valid point into
            // the unused category slots, so the closing indices stay fixed.
            if (count < points.Length)
            {
                if (isArea == false)
                {
                    TPointF[] trimmed = new TPointF[count];
                    Array.Copy(points, 0, trimmed, 0, trimmed.Length);
                    points = trimmed;
                }
                else
                {
                    for (int i = count; i < pointCount; i++)
                    {
                        int lastValid = count > 0 ? count - 1 : 0;
                        points[i] = points[lastValid];
                    }
                }
            }

            if (isArea == false)
            {
                // Line error bars are drawn before the line so the line covers them; area error
                // bars come after the polygon.
                DrawErrorBars(plotRect, categoryAxis, valueAxis, canvas, points, hiddenPoints, series.HorizontalErrorBars, series.VerticalErrorBars, pointIndexes);
            }

            // Areas ask for a border pen, so automatic colours give them a black outline instead
            // of a palette line.
            using (TUIPen pen = GetFieldIndex(options, options.SeriesOptions, series.Options[-1], null, series.SeriesNumber, isArea))
            {
                if (isArea)
                {
                    //polygon area
                    if (options.StackedMode != TStackedMode.None && previousPoints != null)
                    {
                        for (int i = pointCount - 1; i >= 0; i--)
                        {
                            points[pointCount + pointCount - 1 - i].X = previousPoints[i].X;
                            points[pointCount + pointCount - 1 - i].Y = previousPoints[i].Y;
                            if (previousPoints[i].Y < minY)
                            {
                                minY = previousPoints[i].Y;
                            }
                            if (previousPoints[i].Y > maxY)
                            {
                                maxY = previousPoints[i].Y;
                            }
                        }
                    }
                    else
                    {
                        double crossValue = valueAxis.Author;
                        points[pointCount].X = plotRect.Right - betweenOffset * categoryWidth / 2;
                        points[pointCount].Y = plotRect.Top + (valueAxis.SignOutCalled - crossValue) * height / (valueAxis.SignOutCalled - valueAxis.ErrorReason);

                        points[pointCount + 1].X = plotRect.Left + betweenOffset * categoryWidth / 2;
                        points[pointCount + 1].Y = points[pointCount].Y;

                        if (points[pointCount].Y < minY)
                        {
                            minY = points[pointCount].Y;
                        }
                        if (points[pointCount].Y > maxY)
                        {
                            maxY = points[pointCount].Y;
                        }
                    }

                    // Stored for the next area in the group; only its first pointCount entries,
                    // the top edge, are read back.
                    previousPoints = points;

                    TUIBrush brush = null;
                    TUIRectangle brushRect = plotRect;
                    // The brush covers the polygon's vertical extent, so gradient fills span the
                    // shape.
                    if (minY < maxY)
                    {
                        brushRect = new TUIRectangle(plotRect.Left, minY, plotRect.Width, maxY - minY);
                    }
                    brush = TryGetValue(canvas.ColumnIntProp1, SocketTimeout, brushRect, options, options.SeriesOptions, series.Options[-1], null, series.SeriesNumber);

                    try
                    {
                        canvas.InitResolver(categoryAxis, valueAxis, pen, brush, points);
                    }
                    finally
                    {
                        if (brush != null) brush.Dispose();
                    }
                }
                else
                {
                    DrawLines(series, canvas, options, categoryAxis, valueAxis, isArea, pen, points, hiddenPoints, hasCustomLines, dateScale);
                    // Markers are queued rather than drawn now, so DrawSeries can paint them after
                    // hi-lo lines and up-down bars.
                    markerQueue.GetFavorites(new StopBuilder(series, points, options.SeriesOptions, categoryAxis, valueAxis));
                }
            }
            if (isArea)
            {
                DrawErrorBars(plotRect, categoryAxis, valueAxis, canvas, points, hiddenPoints, series.HorizontalErrorBars, series.VerticalErrorBars, pointIndexes);
            }

            if (options != null && options.DropBars != null)
            {
                // Drop lines end at the value axis's cross line.
                DrawDropLines(canvas, points, options.DropBars, categoryAxis, valueAxis, plotRect.Top + (valueAxis.SignOutCalled - valueAxis.Author) * height / (valueAxis.SignOutCalled - valueAxis.ErrorReason));
                if (hiLo != null)
                {
                    AccumulateHiLo(points, hiLo, hiddenPoints, options.DropBars);
                }

                if (hiLo != null)
                {
                    // Up-down bars use the first and last series in the group and the category
                    // width of the latest series. Hidden points from either end series are merged
                    // so those categories get no bar.
                    hiLo.TypeofGenList = categoryWidth;
                    if (isFirstSeries)
                    {
                        hiLo.IsDelete = (TPointF[])points.Clone();
                    }
                    if (isLastSeries)
                    {
                        hiLo.Registries = (TPointF[])points.Clone();
                    }
                    if (hiddenPoints != null && (isFirstSeries | isLastSeries))
                    {
                        if (hiLo.ParentItem == null)
                        {
                            hiLo.ParentItem = (bool[])hiddenPoints.Clone();
                        }
                        else
                        {
                            for (int i = 0; i < Math.Min(hiLo.ParentItem.Length, hiddenPoints.Length); i++)
                            {
                                if (hiddenPoints[i]) hiLo.ParentItem[i] = true;
                            }
                        }
                    }
                }
            }
            return;
        }

        /// <summary>
        /// Maps a date (in base units) across the plot: unitWidth = width / (StatusUrl +
        /// extraUnits), and x starts half the extra units in. With width 300, StatusUrl 29 and one
        /// extra unit, unitWidth is 10 and a date three units past TsmapSize lands at left + 35.
        /// categoryWidth is overwritten with the extra units' width, and later up-down bars use
        /// that value.
        /// </summary>
        private static double GetDateX(double left, Driver axis, NoopPublisher dateScale, double width, int betweenOffset, ref double categoryWidth, double date)
        {
            double extraUnits = betweenOffset * NoopPublisher.CreateAndMap(axis.NsSymbolPat);
            double unitWidth = width / (dateScale.StatusUrl + extraUnits);
            categoryWidth = unitWidth * extraUnits;
            return left + (date - dateScale.TsmapSize + extraUnits / 2) * unitWidth;
        }

        /// <summary>
        /// Returns 1 (between categories) unless range options exist and say otherwise, then 0 (on
        /// ticks). An axis with no range options is between categories.
        /// </summary>
        private static int GetBetweenCategoriesOffset(Driver axis)
        {
            bool onTicks = NoFlag;
            if (axis.Received != null && axis.Received.ValueAxisBetweenCategories == NoFlag)
            {
                onTicks = true;
            }

            if (onTicks == NoFlag)
            {
                return 1;
            }

            return 0;
        }

        /// <summary>
        /// Without per-point line formats or hidden points the series is one polyline. Otherwise it
        /// is drawn segment by segment. Segments touching a hidden point are skipped, and each
        /// segment takes its pen from the formatting of the point it ends at.
        /// </summary>
        private void DrawLines(ChartSeries series, DataReportBase canvas, TChartOptions options, Driver categoryAxis, Driver valueAxis, bool isBorder, TUIPen pen, TPointF[] points, bool[] hiddenPoints, bool hasCustomLines, NoopPublisher dateScale)
        {
            ChartSeriesOptions miscOptions = GetMiscOptions(options.SeriesOptions, series.Options, series.SeriesNumber);

            if (hasCustomLines == false && hiddenPoints == null)
            {
                DrawLineSegment(canvas, pen, points, hiddenPoints, 0, points.Length - 1, miscOptions, valueAxis, categoryAxis);
            }
            else
            {
                int start = 0;
                while (start < points.Length - 1)
                {
                    int end = start + 1;
                    if (hiddenPoints != null)
                    {
                        if (hiddenPoints[start] || hiddenPoints[end])
                        {
                            start++;
                            continue;
                        }
                    }

                    TUIPen segmentPen = pen;
                    if (QueueWorkItem(series.Options[start + 1]))
                    {
                        segmentPen = GetFieldIndex(options, options.SeriesOptions, series.Options[-1], series.Options[start + 1], series.SeriesNumber, isBorder);
                    }

                    try
                    {
                        DrawLineSegment(canvas, segmentPen, points, hiddenPoints, start, end, miscOptions, valueAxis, categoryAxis);
                    }
                    finally
                    {
                        if (segmentPen != null && segmentPen != pen) segmentPen.Dispose();
                    }

                    start = end;
                }
            }
        }

        /// <summary>
        /// Plots X from the category value and Y from the data value, both scaled linearly; both
        /// axes need a positive range. Boolean X values count as 1 or 0. #N/A points are dropped. A
        /// missing X or Y is dropped, hidden, or plotted at 0 depending on the empty-cell setting.
        /// Points are compacted, so pointIndexes maps each drawn point back to its source index for
        /// error bars.
        /// </summary>
        private void DrawScatterSeries(ExcelChart chart, ChartSeries series, DataReportBase canvas, TUIRectangle plotRect, TScatterChartOptions options, Driver xAxis, Driver yAxis, PlainStylizer labels, HttpMessage markerQueue)
        {
            if (series == null || series.DataValues == null || series.CategoriesValues == null)
            {
                return;
            }

            if (yAxis.SignOutCalled <= yAxis.ErrorReason)
            {
                return;
            }
            if (xAxis.SignOutCalled <= xAxis.ErrorReason)
            {
                return;
            }
            double width = plotRect.Width;
            double height = plotRect.Height;
            double top = plotRect.Top;
            double left = plotRect.Left;

            using (TUIPen pen = GetFieldIndex(options, options.SeriesOptions, series.Options[-1], null, series.SeriesNumber, false))
            {
                TPointF[] points = new TPointF[Math.Min(series.DataValues.Length, series.CategoriesValues.Length)];
                int[] pointIndexes = new int[points.Length];

                for (int i = 0; i < pointIndexes.Length; i++)
                {
                    pointIndexes[i] = -1;
                }

                bool hasCustomLines = NoFlag;
                int count = 0;
                bool[] hiddenPoints = null;

                for (int point = 0; point < points.Length; point++)
                {
                    if (IsNA(series.DataValues[point])) continue;

                    if (series.DataValues[point] == null || series.CategoriesValues[point] == null)
                    {
                        switch (chart.PlotEmptyCells)
                        {
                            case TPlotEmptyCells.Interpolated:
                                {
                                    continue;
                                }
                            case TPlotEmptyCells.NotPlotted:
                                {
                                    if (hiddenPoints == null)
                                    {
                                        hiddenPoints = new bool[points.Length];
                                    }
                                    hiddenPoints[count] = true; count++; continue;
                                }
                        }
                    }

                    double xValue = 0;
                    if (series.CategoriesValues[point] is double)
                    {
                        xValue = Convert.ToDouble(series.CategoriesValues[point], CultureInfo.CurrentCulture);
                    }
                    if (series.CategoriesValues[point] is bool)
                    {
                        if ((bool)series.CategoriesValues[point])
                        {
                            xValue = 1;
                        }
                    }

                    double yValue = 0;
                    if (series.DataValues[point] is double)
                    {
                        yValue = Convert.ToDouble(series.DataValues[point], CultureInfo.CurrentCulture);
                    }

                    points[count].X = left + (xValue - xAxis.ErrorReason) * width / (xAxis.SignOutCalled - xAxis.ErrorReason);
                    points[count].Y = top + (yAxis.SignOutCalled - yValue) * height / (yAxis.SignOutCalled - yAxis.ErrorReason);
                    pointIndexes[count] = point;

                    if (labels != null)
                    {
                        FixedTextChunk label = labels[point];

                        bool hasOwnLabel = label != null;
                        if (hasOwnLabel == false)
                        {
                            label = labels[-1];
                        }
                        if (label != null && label.InstanceSeed.LabelOptions.Deleted == false)
                        {
                            if (hasOwnLabel)
                            {
                                PlacePointLabel(label, points[count], canvas.PostTitleBox, plotRect, NoFlag, 0, xAxis.PartitionState, yAxis.PartitionState);
                            }
                            else
                            {
                                FixedTextChunk pointLabel = new FixedTextChunk(TUIRectangle.Empty, label.InstanceSeed, 0);
                                PlacePointLabel(pointLabel, points[count], canvas.PostTitleBox, plotRect, NoFlag, 0, xAxis.PartitionState, yAxis.PartitionState);
                                labels.BindGetMember(point, pointLabel);
                            }
                        }
                    }

                    count++;
                    if (QueueWorkItem(series.Options[point]))
                    {
                        hasCustomLines = true;
                    }
                }

                if (count < points.Length)
                {
                    TPointF[] trimmed = new TPointF[count];
                    Array.Copy(points, 0, trimmed, 0, trimmed.Length);
                    points = trimmed;
                }

                DrawErrorBars(plotRect, xAxis, yAxis, canvas, points, hiddenPoints, series.HorizontalErrorBars, series.VerticalErrorBars, pointIndexes);

                DrawLines(series, canvas, options, xAxis, yAxis, NoFlag, pen, points, hiddenPoints, hasCustomLines, new NoopPublisher(null));
                markerQueue.GetFavorites(new StopBuilder(series, points, options.SeriesOptions, xAxis, yAxis));
            }
        }

        /// <summary>
        /// True only for the #N/A formula error.
        /// </summary>
        private static bool IsNA(object value)
        {
            if (value is TFlxFormulaErrorValue && (TFlxFormulaErrorValue)value == TFlxFormulaErrorValue.ErrNA)
            {
                return true;
            }
            return false;
        }

        /// <summary>
        /// Builds a closed slice outline in the start, control, control, end layout that
        /// PanoramaTile.GetEventLog uses for arcs. A plain slice runs centre, arc, centre,
        /// repeating endpoints as control points so the joins to the centre are straight. A donut
        /// slice runs along the outer arc, then straight across to the inner arc's end, then back
        /// along the inner arc to where it started.
        /// </summary>
        internal static TPointF[] TraceWindow(double centerX, double centerY, double radiusX, double radiusY, double innerRadiusX, double innerRadiusY, double startAngle, double endAngle)
        {
            TPointF[] outerArc = PanoramaTile.GetEventLog(centerX, centerY, radiusX, radiusY, 0, startAngle, endAngle);

            if (innerRadiusX == 0 && innerRadiusY == 0)
            {
                TPointF[] slice = new TPointF[outerArc.Length + 6];
                Array.Copy(outerArc, 0, slice, 3, outerArc.Length);

                slice[0] = new TPointF(centerX, centerY);
                slice[1] = slice[0]; slice[2] = slice[3];

                int closeIndex = slice.Length - 3;
                slice[closeIndex] = slice[closeIndex - 1];
                slice[closeIndex + 1] = slice[0]; slice[closeIndex + 2] = slice[0];
                return slice;
            }
            else
            {
                TPointF[] innerArc = PanoramaTile.GetEventLog(centerX, centerY, innerRadiusX, innerRadiusY, 0, startAngle, endAngle);

                TPointF[] ring = new TPointF[outerArc.Length + innerArc.Length + 5];
                outerArc.CopyTo(ring, 3);
                for (int i = 0; i < innerArc.Length; i++)
                {
                    ring[ring.Length - 1 - i] = innerArc[i];
                }

                // The inner arc was stored reversed at the end, so the path finishes at
                // innerArc[0], the point it started from.
                ring[0] = innerArc[0]; ring[1] = ring[0]; ring[2] = ring[3];
                int joinIndex = 3 + outerArc.Length;
                ring[joinIndex] = ring[joinIndex - 1];
                ring[joinIndex + 1] = ring[joinIndex + 2];

                return ring;
            }
        }

        /// <summary>
        /// Pie slices use absolute values; non-numeric cells count as 0.
        /// </summary>
        private static double GetAbsValue(ChartSeries series, int index)
        {
            double value = 0;
            if (series.DataValues[index] is double)
            {
                value = Convert.ToDouble(series.DataValues[index], CultureInfo.CurrentCulture);
                if (value < 0) { value = -value; }
            }

            return value;
        }

        /// <summary>
        /// Without a hole only the group's first series is drawn, as a full pie. With a hole,
        /// series share the space between hole and rim equally: hole 50 with two series gives rings
        /// 50..75 and 75..100. Only the outermost ring may explode its slices.
        /// </summary>
        private void DrawPieSeries(ChartSeries series, int seriesPosition, int seriesCount, ExcelChart chart, DataReportBase canvas, EventTable fonts, TUIRectangle plotArea, TPieChartOptions options, ref double previousRadius, PlainStylizer labels)
        {
            if (series == null || series.DataValues == null)
            {
                return;
            }

            if (options.DonutRadius == 0)
            {
                if (seriesPosition > 0) { return; }
                DrawPie(series, chart, canvas, plotArea, options, options.DonutRadius, 100, true, labels);
            }
            else
            {
                double donutRadius = options.DonutRadius;
                if (seriesPosition == 0)
                {
                    previousRadius = donutRadius;
                }
                double outerRadius = donutRadius + ((seriesPosition + 1.0) / seriesCount) * (100 - donutRadius);
                DrawPie(series, chart, canvas, plotArea, options, previousRadius, outerRadius, seriesPosition == seriesCount - 1, labels);
                previousRadius = outerRadius;
            }
        }

        /// <summary>
        /// Moves the slice centre along its middle angle by SliceDistance percent of the radius;
        /// without pie options the slice stays centred.
        /// </summary>
        private static void ExplodeSlice(double centerX, double centerY, ChartSeriesOptions pieOptions, double angle, double radius, out double sliceX, out double sliceY)
        {
            sliceX = centerX;
            sliceY = centerY;
            if (pieOptions == null || pieOptions.PieOptions == null) { return; }
            double distance = pieOptions.PieOptions.SliceDistance * radius / 100.0;
            sliceX = sliceX + distance * Math.Cos(angle);
            sliceY = sliceY + distance * Math.Sin(angle);
        }

        /// <summary>
        /// Stores the rim point at the slice's middle angle. Donut rings always centre their
        /// labels. Automatic positions place the label inside and also store an outside
        /// alternative, so the label drawer can choose between them.
        /// </summary>
        private static void PlacePieLabel(FixedTextChunk label, double centerX, double centerY, double radius, double innerRadius, double startAngle, double endAngle, TUIRectangle chartArea)
        {
            double middleAngle = (startAngle + endAngle) / 2;
            label.ThrowError = new TPointF(centerX + radius * Math.Cos(middleAngle), centerY + radius * Math.Sin(middleAngle));

            TDataLabelPosition position = innerRadius != 0 ? TDataLabelPosition.Center : label.InstanceSeed.LabelOptions.Position;

            switch (position)
            {
                case TDataLabelPosition.Any:
                    {
                        label.ServerInstance = MutexProtector.ResetVisited(chartArea, label.InstanceSeed);
                        return;
                    }

                case TDataLabelPosition.Center:
                    {
                        PlacePieLabelCenter(label, centerX, centerY, radius, innerRadius, middleAngle);
                        return;
                    }

                case TDataLabelPosition.Inside:
                    {
                        PlacePieLabelInside(label, centerX, centerY, radius, middleAngle);
                        return;
                    }
                case TDataLabelPosition.Automatic:
                case TDataLabelPosition.AutoPie:
                    {
                        PlacePieLabelInside(label, centerX, centerY, radius, middleAngle);

                        label.MultipleStatus = new BSomethingDoer(centerX, centerY, radius, startAngle, endAngle);
                        CalcOutsidePieLabel(centerX, centerY, radius, middleAngle, out label.MultipleStatus.ReadPoint, out label.MultipleStatus.DefaultCulture, out label.MultipleStatus.FInlSpec, out label.MultipleStatus.AccessToken, out label.MultipleStatus.Improvements);
                        return;
                    }

                default:
                    {
                        PlacePieLabelOutside(label, centerX, centerY, radius, middleAngle);
                        return;
                    }
            }
        }

        private static void PlacePieLabelOutside(FixedTextChunk label, double centerX, double centerY, double radius, double angle)
        {
            CalcOutsidePieLabel(centerX, centerY, radius, angle, out label.ServerInstance, out label.Faults, out label.RPRealmUri, out label.FoldData, out label.Label4);
        }

        /// <summary>
        /// Anchors the label at 1.05 times the radius. Near the horizontal (|sin| below sin 45°)
        /// the side sets horizontal alignment; otherwise a shift fraction is set. Vertical
        /// alignment follows the same rule with cos. At 90 degrees (straight down, since y grows
        /// downward), hShift is 0.5 and vertical alignment is DbLock.
        /// </summary>
        private static void CalcOutsidePieLabel(double centerX, double centerY, double radius, double angle, out TUIRectangle position, out TypeOfMethod hAlign, out MvxViewModel vAlign, out double hShift, out double vShift)
        {
            hShift = 0;
            vShift = 0;
            double labelRadius = radius * 1.05;
            double sinAngle = Math.Sin(angle);
            double cosAngle = Math.Cos(angle);
            double limit = Math.Sin(Math.PI / 4);

            position = new TUIRectangle(centerX + labelRadius * cosAngle, centerY + labelRadius * sinAngle, 0, 0);

            if (Math.Abs(sinAngle) < limit)
            {
                if (cosAngle > 0)
                {
                    hAlign = TypeOfMethod.OriginalMargin;
                }
                else
                {
                    hAlign = TypeOfMethod.ProxyTypes;
                }
            }
            else
            {
                hAlign = TypeOfMethod.OriginalMargin;
                hShift = (1 - cosAngle / limit) / 2.0;
            }

            if (Math.Abs(cosAngle) < limit)
            {
                if (sinAngle > 0)
                {
                    vAlign = MvxViewModel.DbLock;
                }
                else
                {
                    vAlign = MvxViewModel.GenericType;
                }
            }
            else
            {
                vAlign = MvxViewModel.DbLock;
                vShift = (1 - sinAngle / limit) / 2.0;
            }
        }

        /// <summary>
        /// Centre labels sit halfway between the inner and outer radius, so donut labels land in
        /// the middle of the ring.
        /// </summary>
        private static void PlacePieLabelCenter(FixedTextChunk label, double centerX, double centerY, double radius, double innerRadius, double angle)
        {
            double middleRadius = (innerRadius + radius) / 2;
            label.ServerInstance = new TUIRectangle(centerX + middleRadius * Math.Cos(angle), centerY + middleRadius * Math.Sin(angle), 0, 0);
            label.Faults = TypeOfMethod.GlobalIgnore;
            label.RPRealmUri = MvxViewModel.LogPosition;
        }

        /// <summary>
        /// Inside labels sit at four fifths of the radius along the middle angle.
        /// </summary>
        private static void PlacePieLabelInside(FixedTextChunk label, double centerX, double centerY, double radius, double angle)
        {
            double labelRadius = radius * 4 / 5;
            label.ServerInstance = new TUIRectangle(centerX + labelRadius * Math.Cos(angle), centerY + labelRadius * Math.Sin(angle), 0, 0);
            label.Faults = TypeOfMethod.GlobalIgnore;
            label.RPRealmUri = MvxViewModel.LogPosition;
        }

        /// <summary>
        /// Sums absolute values; a zero total draws nothing. Slices run clockwise from the top,
        /// rotated by FirstSliceAngle. The radius shrinks so exploded slices fit: a space for
        /// radius 100 with distance 25 gives 80. Each slice sweeps its share of 2π, and its colour
        /// index is the point number.
        /// </summary>
        private void DrawPie(ChartSeries series, ExcelChart chart, DataReportBase canvas, TUIRectangle plotArea, TPieChartOptions options, double innerPercent, double outerPercent, bool canExplode, PlainStylizer labels)
        {
            if (series == null || series.DataValues == null || series.DataValues.Length == 0)
            {
                return;
            }

            double total = 0;
            for (int i = 0; i < series.DataValues.Length; i++)
            {
                double value = GetAbsValue(series, i);
                total = total + value;
            }

            if (total == 0)
            {
                return;
            }

            // Subtracting 90 degrees starts slices at the top, because y grows downward on this
            // canvas.
            double startAngle = (options.FirstSliceAngle - 90) * Math.PI / 180;
            double centerX = plotArea.Left + plotArea.Width / 2;
            double centerY = plotArea.Top + plotArea.Height / 2;
            double maxRadius = Math.Min(plotArea.Width / 2, plotArea.Height / 2);

            double sliceDistance = 0;
            if (options.SeriesOptions != null && options.SeriesOptions.PieOptions != null)
            {
                sliceDistance = options.SeriesOptions.PieOptions.SliceDistance;
            }

            double radius = maxRadius / (1 + sliceDistance / 100);
            double radiusY = radius;
            double innerRadius = innerPercent * radius / 100;

            for (int point = 0; point < series.DataValues.Length; point++)
            {
                using (TUIPen pen = GetFieldIndex(options, options.SeriesOptions, series.Options[-1], series.Options[point], point, true))
                {
                    double value = GetAbsValue(series, point);
                    double endAngle = startAngle + value / total * 2 * Math.PI;

                    double sliceX;
                    double sliceY;

                    ChartSeriesOptions pieOptions = canExplode ? GetPieOptions(options.SeriesOptions, series.Options, point) : null;
                    ExplodeSlice(centerX, centerY, pieOptions, (startAngle + endAngle) / 2, radius * outerPercent / 100, out sliceX, out sliceY);
                    if (labels != null)
                    {
                        FixedTextChunk label = labels[point];

                        bool hasOwnLabel = label != null;
                        if (hasOwnLabel == false)
                        {
                            label = labels[-1];
                        }
                        if (label != null && label.InstanceSeed.LabelOptions.Deleted == false)
                        {
                            if (hasOwnLabel)
                            {
                                PlacePieLabel(label, sliceX, sliceY, radius * outerPercent / 100, innerRadius, startAngle, endAngle, canvas.PostTitleBox);
                                label.AddValue = value / total;
                                if (UsesLeaderLines(label.InstanceSeed.LabelOptions.Position))
                                {
                                    label.IsInChange = options.LeaderLines;
                                    label.NonVariant = options.LeaderLineStyle;
                                }
                            }
                            else
                            {
                                FixedTextChunk pointLabel = new FixedTextChunk(TUIRectangle.Empty, label.InstanceSeed, 0);
                                PlacePieLabel(pointLabel, sliceX, sliceY, radius * outerPercent / 100, innerRadius, startAngle, endAngle, canvas.PostTitleBox);
                                labels.BindGetMember(point, pointLabel);
                                pointLabel.AddValue = value / total;
                                if (UsesLeaderLines(label.InstanceSeed.LabelOptions.Position))
                                {
                                    pointLabel.IsInChange = options.LeaderLines;
                                    pointLabel.NonVariant = options.LeaderLineStyle;
                                }
                            }
                        }
                    }

                    using (TUIBrush brush = TryGetValue(canvas.ColumnIntProp1, SocketTimeout, plotArea, options, options.SeriesOptions, series.Options[-1], series.Options[point], point))
                    {
                        // Radii are scaled to this ring's outer percentage, so inner rings of a
                        // donut are drawn smaller.
                        canvas.GetSaturation(null, null, pen, brush, TraceWindow(sliceX, sliceY, radius * outerPercent / 100, radiusY * outerPercent / 100, innerRadius, innerRadius, startAngle, endAngle));
                        startAngle = endAngle;
                    }
                }
            }
        }

        /// <summary>
        /// Only positions that may move the label away from the slice get leader line settings.
        /// </summary>
        private bool UsesLeaderLines(TDataLabelPosition position)
        {
            return position == TDataLabelPosition.Automatic || position == TDataLabelPosition.AutoPie || position == TDataLabelPosition.Any;
        }

        /// <summary>
        /// Slack in the tick loops, so a tick that lands on the axis end is not lost to rounding.
        /// </summary>
        private static double Tolerance = 0.0005;
    }
}
