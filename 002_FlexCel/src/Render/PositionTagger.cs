/*
 * Renders an Excel chart onto a graphics surface. It derives axis scales from the series data,
 * then draws the chart and plot-area frames, gridlines, area, bar, line, pie and scatter series,
 * drop, hi-lo and series lines, up/down bars, markers, axis lines, ticks and tick labels. GetCache
 * drives the whole sequence. Value-axis limits (Uncollapse) are computed before category-axis
 * limits (StopTotal), because StopTotal copies its orientation from them; a LeafNestType helper
 * then returns the final plot rectangle used by everything after. The inherited members Replace
 * (workbook), DatabasePath (graphics unit), ParseError (page rectangle) and NodeTotalCount (the
 * vertical resolution used to scale fonts and pictures) are shared by all drawing methods.
 * Graphics-state changes are bracketed by NotNull and LineRight calls in try/finally blocks, so
 * each NotNull is matched even when drawing throws.
 */
using System;
using System.Collections.Generic;
using FlexCel.Core;
using System.Globalization;

namespace FlexCel.Render
{
    /// <summary>
    /// One instance draws one chart through GetCache, using the graphics unit, workbook, page
    /// rectangle and resolution held by the MvxSingleton base.
    /// </summary>
    internal class PositionTagger : MvxSingleton
    {
        #region Constructors
        /// <summary>
        /// Forwards every argument unchanged to the base constructor; all state lives in the base
        /// class.
        /// </summary>
        public PositionTagger(AfterPipeline graphicsUnit, ExcelFile workbook, TShapeProperties workbooksDefaultShapeProperties, ContainsASrc cellGetter, TUIRectangle pageRectangle, double dpiY, TClippingStyle clippingStyle)
            : base(graphicsUnit, workbook, workbooksDefaultShapeProperties, cellGetter, pageRectangle, dpiY, clippingStyle)
        {
        }
        /// <summary>
        /// Builds a tagger over an existing renderer by passing that object's members in the same
        /// positions the first constructor uses for graphics unit, workbook, default shape
        /// properties, cell getter, page rectangle, resolution and clipping style, so both objects
        /// draw to the same surface.
        /// </summary>
        public PositionTagger(MvxSingleton baseObject)
            : base(baseObject.DatabasePath, baseObject.Replace, baseObject.WriteAs, baseObject.PtMinTrackSize, baseObject.ParseError, baseObject.NodeTotalCount, baseObject.EndOfInput)
        {
        }
        #endregion

        private const double SeriesRectangleMarginPoints = 5;
        private const double DataLabelGapPoints = 2.5;
        /// <summary>
        /// GetCache insets the page rectangle by this many points on every side before placing the
        /// plot area, leaving room for the chart border.
        /// </summary>
        internal const double AxisRectangleMarginPoints = 5;
        /// <summary>
        /// Gap in points between a bar and a data label anchored at its edge; VerifyBlobMD5 and
        /// TestBookmark add or subtract it from the bar rectangle's sides.
        /// </summary>
        private const double AxisTickLength = 2.5;
        private const bool lastDrawnIsHorizontal = false;

        /// <summary>
        /// Returns the options that carry pie settings, checking the point's own entry first, then
        /// the series-wide entry at index -1, then the chart-level series options; null when none
        /// defines PieOptions. OnKeyDown asks for it only on the last ring, so only that ring's
        /// slices are pushed outward.
        /// </summary>
        static private ChartSeriesOptions AddItem(ChartSeriesOptions seriesOptions, TSeriesOptionsList seriesList, int itemNumber)
        {
            if (seriesList[itemNumber] != null && seriesList[itemNumber].PieOptions != null) return seriesList[itemNumber];
            if (seriesList[-1] != null && seriesList[-1].PieOptions != null) return seriesList[-1];
            if (seriesOptions != null && seriesOptions.PieOptions != null) return seriesOptions;
            return null;
        }

        /// <summary>
        /// Same precedence as AddItem (point entry, series entry at -1, chart-level options) but
        /// keyed on MiscOptions; NestedLambda passes the result to DoInit, which reads
        /// SmoothedLines from it.
        /// </summary>
        static private ChartSeriesOptions TestOrNull(ChartSeriesOptions options, TSeriesOptionsList series, int itemNumber)
        {
            if (series[itemNumber] != null && series[itemNumber].MiscOptions != null) return series[itemNumber];
            if (series[-1] != null && series[-1].MiscOptions != null) return series[-1];
            if (options != null && options.MiscOptions != null) return options;
            return null;
        }

		/// <summary>
		/// True only when the options hold a fill that is not automatic. RunDecodeTest uses this to
		/// decide that a point needs its own brush instead of reusing the series brush.
		/// </summary>
		internal static bool GetRealObject(ChartSeriesOptions options)
		{
			return options != null && options.FillOptions != null && !options.FillOptions.AutomaticColors;
		}

		/// <summary>
		/// True when the options carry line settings. Callers treat that as a sign that a point
		/// overrides the series pen and must get a pen of its own.
		/// </summary>
		internal static bool IsMaxima(ChartSeriesOptions options)
		{
			return options != null && options.LineOptions != null;
		}

		/// <summary>
		/// True when the options carry marker settings, which makes TestNotExists resolve a
		/// per-point marker pen, brush, size and shape.
		/// </summary>
		internal static bool Route3(ChartSeriesOptions options)
		{
			return options != null && options.MarkerOptions != null;
		}

		/// <summary>
		/// Builds a fill brush. Shape options are tried first through GuidToString. If they yield
		/// nothing, the plain fill settings decide: pattern None gives null (no fill), and any
		/// other pattern gives a solid brush in the foreground colour. Patterns are therefore
		/// reduced to their foreground colour on this path.
		/// </summary>
		static private TUIBrush ToSByte(AfterPipeline graphicsUnit, ExcelFile workbook, TUIRectangle pageRectangle, ChartFillOptions options, TShapeOptionList shapeOptions)
		{
			if (shapeOptions != null)
			{
				var prop = new TShapeProperties()
				{
					ShapeOptions = shapeOptions,
				};
				var brush = MvxSingleton.GuidToString(graphicsUnit, workbook, pageRectangle, prop, new ContainsASrc(LeafModifier.TypeParameter, 0), 1, false, CompileHogan.MaxLocal);
				if (brush != null) return brush;
			}
			if (options.Pattern == TFillPattern.None) return null;
			return TUISolidBrush.Create(options.FgColor);
		}

        /// <summary>
        /// Chooses an automatic fill colour. When colours vary per series, or the chart is not a
        /// pie, index i picks the palette entry. A pie that does not vary colours gets entry 0 for
        /// every slice.
        /// </summary>
        static private TUIBrush SaveFileAs(ExcelFile workbook, TChartOptions options, int i, bool xlsxMode)
        {
            if (options.ChangeColorsOnEachSeries || options.ChartType != TChartType.Pie)
            {
                return EndOfLine2(workbook, i, xlsxMode);
            }
            
            return EndOfLine2(workbook, 0, xlsxMode);
        }

        /// <summary>
        /// Resolves the brush for a bar, area or slice by precedence: the point's options
        /// (dataOption), then the series-wide options (sOption2), then the chart-level series
        /// options (sOption). The first one with FillOptions wins. If its fill is automatic, the
        /// colour comes from the palette by index i; otherwise the explicit fill is used. The
        /// caller owns and disposes the returned brush.
        /// </summary>
        static internal TUIBrush ScheduleJob(AfterPipeline printGraphicsConverter, ExcelFile workbook, TUIRectangle pageRectangle, 
			TChartOptions options, ChartSeriesOptions sOption, ChartSeriesOptions sOption2, ChartSeriesOptions dataOption, int i)
		{
			if (dataOption != null && dataOption.FillOptions != null)
			{
				if (dataOption.FillOptions.AutomaticColors)
				{
					return SaveFileAs(workbook, options, i, dataOption.XlsxMode);
				}

				return ToSByte(printGraphicsConverter, workbook, pageRectangle, dataOption.FillOptions, dataOption.ExtraOptions);
			}

			if (sOption2 != null && sOption2.FillOptions != null)
			{
				if (sOption2.FillOptions.AutomaticColors)
				{
					return SaveFileAs(workbook, options, i, sOption2.XlsxMode);
				}

				return ToSByte(printGraphicsConverter, workbook, pageRectangle, sOption2.FillOptions, sOption2.ExtraOptions);
			}

			if (sOption != null && sOption.FillOptions != null)
			{
				if (sOption.FillOptions.AutomaticColors)
				{
					return SaveFileAs(workbook, options, i, sOption.XlsxMode);
				}

				return ToSByte(printGraphicsConverter, workbook, pageRectangle, sOption.FillOptions, sOption.ExtraOptions);
			}

			// Nothing defines a fill, so an automatic colour is used; the themed/palette choice
			// follows the chart-level series options and falls back to palette mode when there are
			// none.
			bool xlsx = options.SeriesOptions == null ? false : options.SeriesOptions.XlsxMode;
			return SaveFileAs(workbook, options, i, xlsx);
		}

		/// <summary>
		/// Brush for a frame such as the chart background or plot area. Explicit fill options win.
		/// Otherwise defColor is used, and TUIColor.Empty means no fill (null).
		/// </summary>
		static internal TUIBrush ReadElement(AfterPipeline printGraphicsConverter, ExcelFile workbook, TUIRectangle pageRectangle, TChartFrameOptions options, TUIColor defColor)
        {
            if (options != null && options.FillOptions != null)
            {
                return ToSByte(printGraphicsConverter, workbook, pageRectangle, options.FillOptions, options.ExtraOptions);
            }

			if (defColor == TUIColor.Empty) return null;
            return TUISolidBrush.Create(defColor);
        }

        /// <summary>
        /// Pen for explicit line options, with black as the colour when lineOptions is null.
        /// </summary>
        internal TUIPen AddToCache(ChartLineOptions lineOptions, TShapeOptionList shapeProperties)
        {
            return NameConflict3(lineOptions, shapeProperties, Colors.Black);
        }

        /// <summary>
        /// Builds a pen from shape properties first (through FindWord4). If that gives nothing, the
        /// pen comes from lineOptions: null gives a one-unit pen in defColor, and style None gives
        /// null so nothing is stroked. Other styles set width from the weight and map dotted and
        /// dashed styles onto the matching dash style. Styles not listed in the switch keep the
        /// pen's default dash.
        /// </summary>
        private TUIPen NameConflict3(ChartLineOptions lineOptions, TShapeOptionList shapeProperties, TUIColor defColor)
        {
            if (shapeProperties != null)
            {
                var prop = new TShapeProperties();
                prop.ShapeOptions = shapeProperties;
				var cPen = FindWord4(Replace, prop, new ContainsASrc(LeafModifier.TypeParameter, 0));
                if (cPen != null) return cPen;
            }

            if (lineOptions == null) return TUIPen.Create(defColor);
            if (lineOptions.Style == TChartLineStyle.None)
                return null;

            // Width comes from the weight enum, not from a measured size; see AddEventsRange for
            // the mapping.
            double lineWidth = AddEventsRange(lineOptions);
            var res = TUIPen.Create(lineOptions.LineColor, lineWidth);

            switch (lineOptions.Style)
            {
                case TChartLineStyle.Dot:
                    res.DashStyle = TUIDashStyle.Dot;
                    break;

                case TChartLineStyle.Dash:
                    res.DashStyle = TUIDashStyle.Dash;
                    break;

                case TChartLineStyle.DashDot:
                    res.DashStyle = TUIDashStyle.DashDot;
                    break;

                case TChartLineStyle.DashDotDot:
                    res.DashStyle = TUIDashStyle.DashDotDot;
                    break;
            }

            return res;
        }

        /// <summary>
        /// Maps the line-weight enum to a pen width: its integer value plus one is used when that
        /// lands in 1..3, otherwise the width stays 1. For example, an integer value of 1 gives
        /// width 2, 2 gives width 3, and 3 gives lw 4, which falls back to width 1.
        /// </summary>
        private static double AddEventsRange(ChartLineOptions lineOptions)
        {
            double lineWidth = 1;
            int lw = (int)lineOptions.LineWeight + 1;
            if (lw > 0 && lw < 4)
                lineWidth = lw;
            return lineWidth;
        }

        /// <summary>
        /// Automatic line pen. A grayed request returns plain black at once. Otherwise the width
        /// follows the options' line weight (1 when there are no options), and the colour comes
        /// from the palette by series index i, or entry 0 for a pie that does not vary colours.
        /// </summary>
        private TUIPen DecodeBlob(TChartOptions baseOptions, int i, bool grayed, ChartSeriesOptions options)
        {
            if (grayed) return TUIPen.Create(Colors.Black);
            
			bool xlsx = options != null && options.XlsxMode;
            double lineWidth = options == null ? 1 : AddEventsRange(options.LineOptions);
            if (baseOptions.ChangeColorsOnEachSeries || baseOptions.ChartType != TChartType.Pie)
            {
                return LoadFileData(Replace, i, xlsx, lineWidth);
            }
            
            return LoadFileData(Replace, 0, xlsx, lineWidth);
        }

        /// <summary>
        /// Resolves a series or point pen by precedence: point options, then series-wide options,
        /// then chart-level options. The first with LineOptions wins. Automatic colours use the
        /// palette only when not grayed; with grayed set, the options' own LineColor is used
        /// through AddToCache. Bars and pies pass grayed true, and areas pass true as well. With no
        /// line options anywhere, DecodeBlob gives a palette pen, or black when grayed.
        /// </summary>
        internal TUIPen TestSetWrapped(TChartOptions baseOptions, ChartSeriesOptions baseSeries, ChartSeriesOptions baseSeries2, ChartSeriesOptions options, int i, bool grayed)
        {
            if (options != null && options.LineOptions != null)
            {
                if (options.LineOptions.AutomaticColors && !grayed) return DecodeBlob(baseOptions, i, grayed, options);
                return AddToCache(options.LineOptions, options.ExtraOptions);
            }

            if (baseSeries2 != null && baseSeries2.LineOptions != null)
            {
                if (baseSeries2.LineOptions.AutomaticColors && !grayed) return DecodeBlob(baseOptions, i, grayed, baseSeries2);
                return AddToCache(baseSeries2.LineOptions, baseSeries2.ExtraOptions);
            }

            if (baseSeries != null && baseSeries.LineOptions != null)
            {
                if (baseSeries.LineOptions.AutomaticColors && !grayed) return DecodeBlob(baseOptions, i, grayed, baseSeries);
                return AddToCache(baseSeries.LineOptions, baseSeries.ExtraOptions);
            }

            return DecodeBlob(baseOptions, i, grayed, null);
        }

        /// <summary>
        /// Pen described by shape properties; a null result means they define no line, so
        /// NameConflict3 falls back to the chart line options.
        /// </summary>
        static internal TUIPen FindWord4(ExcelFile workbook, TShapeProperties options, ContainsASrc cellGetter)
        {
			return MvxSingleton.TryReadPrev(workbook, options, cellGetter, false);
        }

        /// <summary>
        /// Border pen for a frame: explicit line options win; otherwise defColor, with
        /// TUIColor.Empty meaning no border (null).
        /// </summary>
        internal TUIPen IsReplica(TChartFrameOptions options, TUIColor defColor)
        {
            if (options != null && options.LineOptions != null)
            {
                return AddToCache(options.LineOptions, options.ExtraOptions);
            }

			if (defColor == TUIColor.Empty) return null;
			return TUIPen.Create(defColor);
        }

        /// <summary>
        /// Pen for the axis line itself; when no axis line options exist, the axis is drawn with a
        /// one-unit black pen.
        /// </summary>
        internal TUIPen ToCode(TAxisLineOptions options)
        {
            if (options == null || options.MainAxis == null) return TUIPen.Create(Colors.Black);
            return AddToCache(options.MainAxis, null);
        }

        /// <summary>
        /// Pen for major gridlines, defaulting to one-unit black; IsConvertible only calls it when
        /// MajorGridLines is set.
        /// </summary>
        internal TUIPen StartDelayed(TAxisLineOptions options)
        {
            if (options == null || options.MajorGridLines == null) return TUIPen.Create(Colors.Black);
            return AddToCache(options.MajorGridLines, null);
        }

        /// <summary>
        /// Pen for minor gridlines, with the same black default; IsConvertible only calls it when
        /// MinorGridLines is set.
        /// </summary>
        internal TUIPen FlushLog(TAxisLineOptions options)
        {
            if (options == null || options.MinorGridLines == null) return TUIPen.Create(Colors.Black);
            return AddToCache(options.MinorGridLines, null);
        }

		/// <summary>
		/// Automatic colour for item itemNumber. Themed mode cycles through six theme colours
		/// starting at theme index 4 and adds 0.1 of tint for every full cycle; item 7, for
		/// example, gives theme index 5 with tint 0.1. Palette mode picks the 1-based entry
		/// (itemNumber + 16 + itemNumber2) mod ColorPaletteCount + 1; with 56 entries, item 0 and
		/// offset 0 give entry 17, and pens (offset 8) give entry 25.
		/// </summary>
		static internal TUIColor ProcessChar(ExcelFile workbook, int itemNumber, int itemNumber2, bool themed)
		{
			if (themed)
			{
				double tint = (0.0 + 0.1 * (itemNumber / 6));
				return TExcelColor.FromTheme((TThemeColor)(4 + (itemNumber % 6)), tint).ToColor(workbook);
			}
			// The modulo keeps any non-negative item inside the palette, and the +1 converts it to
			// the 1-based index GetColorPalette takes.
			itemNumber = (itemNumber + 16 + itemNumber2) % workbook.ColorPaletteCount + 1;
			return workbook.GetColorPalette(itemNumber, Colors.White);
		}

		/// <summary>
		/// Automatic series fill. In palette mode, items past each full palette cycle keep the
		/// wrapped colour but switch to a hatch over white, so series stay distinguishable. With 56
		/// colours, items 0-55 are solid, 56-111 use Percent50, 112-167 DarkDownwardDiagonal, and
		/// so on, up to SmallCheckerBoard from 280. Themed mode is always solid.
		/// </summary>
		static internal TUIBrush EndOfLine2(ExcelFile workbook, int itemNumber, bool themed)
		{
			if (!themed)
			{
				// The tests run from the largest multiple down, so the first match is the highest
				// cycle the item has reached.
				if (itemNumber >= workbook.ColorPaletteCount * 5) return TUIHatchBrush.Create(TUIHatchStyle.SmallCheckerBoard, Colors.White, ProcessChar(workbook, itemNumber, 0, themed));
				if (itemNumber >= workbook.ColorPaletteCount * 4) return TUIHatchBrush.Create(TUIHatchStyle.DarkVertical, Colors.White, ProcessChar(workbook, itemNumber, 0, themed));
				if (itemNumber >= workbook.ColorPaletteCount * 3) return TUIHatchBrush.Create(TUIHatchStyle.DarkHorizontal, Colors.White, ProcessChar(workbook, itemNumber, 0, themed));
				if (itemNumber >= workbook.ColorPaletteCount * 2) return TUIHatchBrush.Create(TUIHatchStyle.DarkDownwardDiagonal, Colors.White, ProcessChar(workbook, itemNumber, 0, themed));
				if (itemNumber >= workbook.ColorPaletteCount) return TUIHatchBrush.Create(TUIHatchStyle.Percent50, Colors.White, ProcessChar(workbook, itemNumber, 0, themed));
			}

			return TUISolidBrush.Create(ProcessChar(workbook, itemNumber, 0, themed));
		}

		/// <summary>
		/// Automatic line pen for item itemNumber. Passing offset 8 to ProcessChar shifts
		/// palette-mode line colours eight entries away from fills of the same index.
		/// </summary>
		static internal TUIPen LoadFileData(ExcelFile workbook, int itemNumber, bool themed, double lineWidth)
        {
            return TUIPen.Create(ProcessChar(workbook, itemNumber, 8, themed), lineWidth);
        }

        /// <summary>
        /// Default marker shape for a series: nine shapes cycle by series number, so series 10
        /// gives 10 % 9 = 1, a Square.
        /// </summary>
        static internal TChartMarkerType AddToBounds(int seriesNum)
        {
            switch (seriesNum % 9)
            {
                case 0:
                    return TChartMarkerType.Diamond;

                case 1:
                    return TChartMarkerType.Square;

                case 2:
                    return TChartMarkerType.Triangle;

                case 3:
                    return TChartMarkerType.X;

                case 4:
                    return TChartMarkerType.Star;

                case 5:
                    return TChartMarkerType.Circle;

                case 6:
                    return TChartMarkerType.Plus;

                case 7:
                    return TChartMarkerType.DowJones;

                default:
                    return TChartMarkerType.StandardDeviation;
            }
        }

        /// <summary>
        /// Whether a marker shape has an interior to fill. X, Star and Plus are stroked only, so
        /// automatic fills give them no brush.
        /// </summary>
        static internal bool AddFieldRVA(TChartMarkerType type)
        {
            if (type == TChartMarkerType.X || type == TChartMarkerType.Star || type == TChartMarkerType.Plus)
                return false;

            return true;
        }

        /// <summary>
        /// Picks the number format for axis labels. An explicit format wins. Otherwise a non-date
        /// axis falls back to col2, the source data's format. A date axis (InternalSet) with no
        /// usable format gets one from its base unit: CachedReads gives "mmm-yy", MaxSignature
        /// gives "yyyy", and any other unit gives the regional date format. A date axis therefore
        /// ignores col2.
        /// </summary>
        static internal string ValidateError(string numFormat, string col2, FromUnixTime cInfo)
        {
            string numFmt = numFormat;
            if (numFmt == null && (cInfo == null || !cInfo.InternalSet))
            {
                numFmt = col2;
            }

            if (cInfo != null && cInfo.InternalSet)
            {
                if (numFmt == null || numFmt.Length == 0)
                {
                    switch (cInfo.CbOldLines)
                    {
                        case TextEditor.CachedReads:
                            numFmt = "mmm-yy";
                            break;
                        case TextEditor.MaxSignature:
                            numFmt = "yyyy";
                            break;
                        default:
                            numFmt = TFlxNumberFormat.RegionalDateString;
                            break;
                    }
                }
            }
            return numFmt;
        }

        /// <summary>
        /// Draws the whole chart in a fixed order: background and clip, axis limits, plot-rectangle
        /// layout, plot-area fill, gridlines, plot-area border, series inside a plot-rectangle
        /// clip, axes with ticks and labels, data labels, axis captions, and finally the helper's
        /// closing step. Later steps paint over earlier ones, so this order decides what is
        /// visible.
        /// </summary>
        internal void GetCache(ExcelChart chart, SecureModule fileInfo)
        {
			// Matched by the LineRight in the outer finally, which also runs on the early return
			// for degenerate rectangles below.
			DatabasePath.NotNull();
			try
			{
				// Paints the chart background and clips all further drawing to the page rectangle.
				EscapeUnicode(chart);

				var co = chart.ChartOptions;
				var co2 = chart.GetChartAxis();
				var dl = chart.GetDataLabels();
				TUIRectangle plotRectangle;
				// ob is the page rectangle inset by the axis margin; the plot area is placed
				// inside it.
				TUIRectangle ob = ParseError;
				ob.Inflate(-AxisRectangleMarginPoints, -AxisRectangleMarginPoints);

				// The first axis record stores the plot-area position in units of 1/4000 of ob.
				// For example, Left 500 on an ob 400 wide places the plot 50 points in from ob's
				// left edge.
				if (co2 != null && co2.Length > 0)
				{
					var ax = co2[0].AxisLocation;
					plotRectangle = new TUIRectangle(ob.Left + ob.Width * ax.Left / 4000.0,
						ob.Top + ob.Height * ax.Top / 4000.0,
						ob.Width * ax.Width / 4000.0,
						ob.Height * ax.Height / 4000.0);
				}
				else
				{
					plotRectangle = ob;
				}

				// An empty or inverted area would make later scale divisions meaningless, so
				// nothing more is drawn.
				if (plotRectangle.Height <= 0 || plotRectangle.Width <= 0 || ob.Height <= 0 || ob.Width <= 0) return;

				// GetSeries is 1-based while the array is 0-based.
				var cs = new ChartSeries[chart.SeriesCount];
				for (int i = 1; i <= cs.Length; i++)
				{
					cs[i - 1] = chart.GetSeries(i, false, true, true);
				}

				int[] categoryCounters;
				FromUnixTime[] limitsYMin;
				FromUnixTime[] limitsX;
				int[] sCounter2;
				// Value-axis limits must exist first: StopTotal reads their orientation to orient
				// each category axis the other way.
				Uncollapse(plotRectangle, fileInfo, chart, cs, co, co2, out categoryCounters, out limitsYMin, out sCounter2);
				StopTotal(plotRectangle, fileInfo, chart, cs, co, co2, categoryCounters, limitsYMin, out limitsX);

				// The helper receives the limits through the series and options, and its returned
				// rectangle replaces plotRectangle, so all later layout uses the adjusted area.
				var lambdaHelper = new LeafNestType(this, Replace, DatabasePath, chart, ob, plotRectangle, cs, fileInfo, NodeTotalCount, co);
				plotRectangle = lambdaHelper.WriteEndObject();

				//Finished getting limits.

				var plotRec = new SourceRecorder(DatabasePath, plotRectangle, ParseError);

				//Drawing the chart frame
				int k = 0;
				// The first option group with a plot area, or any pie group, supplies the
				// plot-area frame; a pie also suppresses gridlines.
				for (; k < co.Length; k++)
				{
					if (co[k].PlotArea != null || co[k].ChartType == TChartType.Pie) break; //First defined axis.
				}
				
				TChartPlotArea ca = null;
				bool isPie = false;
				if (k < co.Length)
				{
					ca = co[k].PlotArea;
					isPie = co[k].ChartType == TChartType.Pie;
				}

				HasRules(plotRec, ca);

				int k2 = 0;
				// Gridlines are drawn for the first axis group only, behind the series.
				if (!isPie) StartedOn(plotRec, limitsX[k2], limitsYMin[k2]);
				AppendMessage(plotRec, ca);

				//Drawing series
				JContainer sLabels = new JContainer(dl, co);
				// Series are clipped to the plot rectangle; the finally restores the state so the
				// axes drawn next are not clipped.
				DatabasePath.NotNull();
				try
				{
					DatabasePath.GenAssign(plotRectangle);

					MaybeConvert(plotRec, fileInfo, chart, co, plotRectangle, cs, categoryCounters, limitsYMin, limitsX, sCounter2, sLabels);
				}
				finally
				{
					DatabasePath.LineRight();
				}

				// Axes are drawn after the series so axis lines and labels sit on top of them.
				FileEscape(plotRec, ob, plotRectangle, fileInfo, limitsX, limitsYMin, ca);

                var gps = new FavoriteSite(this, Replace, DatabasePath, chart, ob, plotRectangle, fileInfo, NodeTotalCount, co, cs, plotRec);
                gps.WriteEnd(dl, sLabels, limitsX, limitsYMin);

                // Draws the caption of every axis, category and value, in each axis group.
                for (int i = 0; i < limitsYMin.Length; i++)
                {
                    gps.TemplateId(limitsX[i].IpJson);
                    gps.TemplateId(limitsYMin[i].IpJson);
                }

                lambdaHelper.TestTryParse();
            }
            finally
			{
				DatabasePath.LineRight();
			}
        }

        /// <summary>
        /// Fills and outlines the chart background only when one is defined, with white fill and
        /// black border as defaults. It then sets the page rectangle as the clip in every case.
        /// </summary>
        private void EscapeUnicode(ExcelChart chart)
        {
            //Chart frame
            if (chart.Background != null)
            {
                using (TUIBrush solidBrush = ReadElement(DatabasePath, Replace, ParseError, chart.Background, Colors.White))
                {
                    DatabasePath.Properties(solidBrush, ParseError);
                }
                using (TUIPen p = IsReplica(chart.Background, Colors.Black))
                {
                    DatabasePath.StoreValue(p, ParseError.Left, ParseError.Top, ParseError.Width, ParseError.Height);
                }
            }

            //Clip
            DatabasePath.GenAssign(ParseError);
        }

        /// <summary>
        /// Fills the plot area, defaulting to silver when the plot area has no fill of its own;
        /// nothing is drawn without a plot area.
        /// </summary>
        private void HasRules(SourceRecorder g, TChartPlotArea a)
        {
            if (a != null)
            {
                using (TUIBrush solidBrush = ReadElement(g.TestEvent, Replace, g.Provable, a.ChartFrameOptions, Colors.Silver))
                {
                    g.GetEndPoint(null, null, solidBrush, g.Provable);
                }
            }
        }

        /// <summary>
        /// Draws gridlines for both axes of the first group. Each call has its own list of drawn
        /// positions, so value and category gridlines never suppress each other.
        /// </summary>
        private void StartedOn(SourceRecorder plotRec, FromUnixTime xAxis, FromUnixTime yAxis)
        {
            var yLines = new List<double>();
            IsConvertible(plotRec, yAxis, xAxis, yAxis.ProcessingLag, yLines, Replace.OptionsDates1904);

            var xLines = new List<double>();
            IsConvertible(plotRec, xAxis, yAxis, xAxis.ProcessingLag, xLines, Replace.OptionsDates1904);
        }

        /// <summary>
        /// Outlines the plot area in black unless its frame options say otherwise; it runs after
        /// the gridlines so the border covers their ends.
        /// </summary>
        private void AppendMessage(SourceRecorder plotRec, TChartPlotArea a)
        {
            if (a != null)
            {
                using (TUIPen p = IsReplica(a.ChartFrameOptions, Colors.Black))
                {
                    plotRec.TestEvent.StoreValue(p, plotRec.Provable.Left, plotRec.Provable.Top, plotRec.Provable.Width, plotRec.Provable.Height);
                }
            }
        }

        /// <summary>
        /// Draws major then minor gridlines for axis y. Both passes share shownValues, so a minor
        /// line falling on a position already used by a major line is skipped. With major 20 and
        /// minor 4, for example, minor step 5 lands on 20 and is not drawn twice.
        /// </summary>
        private void IsConvertible(SourceRecorder plotRec, FromUnixTime y, FromUnixTime x, double objectMargin, List<double> shownValues, bool is1904)
        {
            if (y.Constraint != null && y.Constraint.MajorGridLines != null)
            {
                using (TUIPen p = StartDelayed(y.Constraint))
                {
                    AssertInBounds(plotRec, p, plotRec.Provable, y, x, y.SnFixup, objectMargin, shownValues, is1904, y.JtSquare);
                }
            }

            if (y.Constraint != null && y.Constraint.MinorGridLines != null)
            {
                using (TUIPen p = FlushLog(y.Constraint))
                {
                    AssertInBounds(plotRec, p, plotRec.Provable, y, x, y.LowLink, objectMargin, shownValues, is1904, y.LogFilePath);
                }
            }
        }

        /// <summary>
        /// Walks along the axis from objectMin, drawing a line through r at each step position that
        /// is not yet in shownValues. shownValues stays sorted, because each new value is inserted
        /// at the complement of BinarySearch's result. The walk stops once the position passes the
        /// far end of r, with EmSize as slack.
        /// </summary>
        private static void AssertInBounds(SourceRecorder plotRec, TUIPen p, TUIRectangle r, FromUnixTime axisInfo, FromUnixTime axisInfo2, double tickSpacing, double iPM, List<double> shownValues, bool is1904, TextEditor baseUnit)
        {
            // A zero or negative spacing would never advance, so it draws nothing.
            if (tickSpacing <= 0) return;
            
			double min;
			int direction;
			double objectWidth, objectMin;
            OnPreviewKeyUp(r, axisInfo, tickSpacing, iPM, out min, out direction, out objectWidth, out objectMin);

            // A zero step, or one pointing against the axis direction, would never reach the end,
            // so nothing is drawn.
            if (objectWidth == 0 || Math.Sign(objectWidth) != Math.Sign(direction)) return;
            double x = objectMin;
            int i = 0;
            while (x * direction <= min + EmSize)
            {
                // Positions are recorded as offsets from the axis minimum (i × spacing), so major
                // and minor passes compare like with like.
                double actValue = i * tickSpacing;
                int index = shownValues.BinarySearch(actValue);
                if (index < 0)
                {
                    shownValues.Insert(~index, actValue);
                    WithFlags(plotRec, p, r, x, axisInfo, axisInfo2);
                }
                i++;
                x = SetSnapshot(ref r, axisInfo, tickSpacing, iPM, is1904, direction, objectWidth, objectMin, i, baseUnit);
            }
        }

        /// <summary>
        /// Screen position of step j. Date axes with a positive range step in calendar units:
        /// GetViewEngines adds j × spacing base units to the minimum, and the resulting date is
        /// mapped linearly across the usable width (size minus two margins). Other axes step
        /// linearly by objectWidth.
        /// </summary>
        static private double SetSnapshot(ref TUIRectangle r, FromUnixTime axisInfo, double tickSpacing, double IPM, bool is1904, int direction, double objectWidth, double objectMin, int j, TextEditor baseUnit)
        {
            if (axisInfo.InternalSet && axisInfo.Connecting > axisInfo.ObjectToID)
            {
                double newTickEnd = MyObject.GetViewEngines(axisInfo.ObjectToID, baseUnit, (int)tickSpacing * j, is1904);
                double wid = axisInfo.WhenToKill ? r.Width : r.Height;
                wid -= 2.0 * IPM;
                return objectMin + direction * (wid * (newTickEnd - axisInfo.ObjectToID) / (axisInfo.Connecting - axisInfo.ObjectToID));
            }

            return objectMin + objectWidth * j;
        }

        /// <summary>
        /// Sets up walking geometry along r. Horizontal axes (WhenToKill) start at Left with
        /// direction +1 and end at Right. Vertical axes start at Bottom with direction -1, and
        /// their end is stored as -Top, so the test "x × direction ≤ min" works for both. A
        /// zero-length range places one tick at the centre, then multiplies the step by four so the
        /// next position falls past the end. A reversed range or a zero step gives width 0.
        /// Otherwise the width per step is the usable length divided by the range, times the step;
        /// for example, 400 points over 0..100 with step 20 gives 80.
        /// </summary>
        private static void OnPreviewKeyUp(TUIRectangle r, FromUnixTime axisInfo, double majorAlign, double IPM, out double min, out int direction, out double objectWidth, out double objectMin)
        {
            double size = axisInfo.WhenToKill ? r.Width : r.Height;
            min = axisInfo.WhenToKill ? r.Right : -r.Top;
            direction = axisInfo.WhenToKill ? 1 : -1;
            objectMin = axisInfo.WhenToKill ? r.Left : r.Bottom;

            if (axisInfo.Connecting == axisInfo.ObjectToID)
            {
                objectWidth = direction * size / 2;
                objectMin += objectWidth;
                objectWidth *= 4.0;
            }
            else if (axisInfo.Connecting < axisInfo.ObjectToID || majorAlign == 0)
            {
                objectWidth = 0;
            }
            else
            {
                objectWidth = direction * (size - 2.0 * IPM) / (axisInfo.Connecting - axisInfo.ObjectToID) * majorAlign;
            }
        }

        /// <summary>
        /// Draws a line across r at position x: a vertical line for a horizontal axis and a
        /// horizontal line for a vertical one.
        /// </summary>
        private static void WithFlags(SourceRecorder plotRec, TUIPen p, TUIRectangle r, double x, FromUnixTime axisInfo, FromUnixTime axisInfo2)
        {
            if (axisInfo.WhenToKill)
            {
                plotRec.GetDescription(axisInfo, axisInfo2, p, x, r.Top, x, r.Bottom);
            }
            else
            {
                plotRec.GetDescription(axisInfo, axisInfo2, p, r.Left, x, r.Right, x);
            }
        }

        /// <summary>
        /// Background brush for tick labels; it is only built when at least one of the four axes
        /// asks for an opaque label background, otherwise null.
        /// </summary>
        private TUIBrush CreateOne(TUIRectangle r, TChartPlotArea a, FromUnixTime axisInfo, FromUnixTime axisInfo2, FromUnixTime otherInfo, FromUnixTime otherInfo2)
        {
            if ((axisInfo.HmacSha256 == null || axisInfo.HmacSha256.BackgroundMode != TBackgroundMode.Opaque) &&
               (axisInfo2.HmacSha256 == null || axisInfo2.HmacSha256.BackgroundMode != TBackgroundMode.Opaque) &&
               (otherInfo.HmacSha256 == null || otherInfo.HmacSha256.BackgroundMode != TBackgroundMode.Opaque) &&
               (otherInfo2.HmacSha256 == null || otherInfo2.HmacSha256.BackgroundMode != TBackgroundMode.Opaque))
            {
                return null;
            }

            return ReadElement(DatabasePath, Replace, r, a.ChartFrameOptions, Colors.Silver);
        }

        /// <summary>
        /// Draws the value-axis family first, then the category-axis family, sharing one
        /// opaque-label brush that is disposed after both.
        /// </summary>
        private void FileEscape(SourceRecorder plotRec, TUIRectangle ob, TUIRectangle plotRectangle, SecureModule info, FromUnixTime[] limitsX, FromUnixTime[] limitsYMin, TChartPlotArea A)
        {
            using (TUIBrush b = CreateOne(plotRectangle, A, limitsX[0], limitsX[1], limitsYMin[0], limitsYMin[1]))
            {
                CreateMetaData(plotRec, ob, plotRectangle, info, limitsYMin, limitsX, b);
                CreateMetaData(plotRec, ob, plotRectangle, info, limitsX, limitsYMin, b);
            }
        }

        /// <summary>
        /// Where one axis crosses the other, in screen units. When the other axis crosses at its
        /// maximum, the line sits on the top or right edge and definedByBounds becomes false, which
        /// moves ticks and labels to the other side. Otherwise the fraction (cross - min) / (max -
        /// min) positions it, with min lowered by 0.5 when values sit between categories. The
        /// result never goes above Top or left of Left. For example, height 200, range 0..100,
        /// cross 25 and no margin put a horizontal axis 50 points above Bottom.
        /// </summary>
        static private double IndexerOnly(TUIRectangle r, FromUnixTime axisInfo, FromUnixTime axisInfo2, out bool definedByBounds)
        {
            definedByBounds = true;

            if (axisInfo2.ClusterDnsEnv)
            {
                definedByBounds = false;
                return axisInfo.WhenToKill ? r.Top : r.Right;
            }

            double min = axisInfo2.ObjectToID;
            if (axisInfo2.TraceLevel != null && axisInfo2.TraceLevel.ValueAxisBetweenCategories)
            {
                min -= 0.5;
            }

            double posPerValue = axisInfo2.Connecting == axisInfo2.ObjectToID ? 0 : (axisInfo2.GetAgeButton - min) / (axisInfo2.Connecting - axisInfo2.ObjectToID);

            double outsideLimit = axisInfo.WhenToKill ? r.Top : r.Left;
            double refLimit = axisInfo.WhenToKill ?
                                    (r.Bottom - (r.Height - axisInfo2.ProcessingLag * 2) * posPerValue) + axisInfo2.ProcessingLag :
                                    (r.Left + (r.Width - axisInfo2.ProcessingLag * 2) * posPerValue) - axisInfo2.ProcessingLag;

			if (refLimit < outsideLimit)
			{
				refLimit = outsideLimit;
			}

			return refLimit;
		}

        /// <summary>
        /// For each axis in the family: find its crossing position, scale its font, measure "M" as
        /// a size reference, draw the axis line and ticks, then walk the tick positions and draw a
        /// label at each. Category axes that are not date axes use a label step of 1, so every
        /// category is a candidate, and LabelFrequency thins them out later.
        /// </summary>
        private void CreateMetaData(SourceRecorder Candidates, TUIRectangle SpecialMap, TUIRectangle recL, SecureModule measurer, FromUnixTime[] firstAxis, FromUnixTime[] secondAxis, TUIBrush b)
        {
            for (int iPair = 0; iPair < firstAxis.Length; iPair++)
            {
                double oVals;
                bool definedByBounds;
                oVals = IndexerOnly(recL, firstAxis[iPair], secondAxis[iPair], out definedByBounds);

                TUIFont iFont = measurer.AddNonceRow(firstAxis[iPair].MimeType.Font, NodeTotalCount);

                // The size of "M" sets tick lengths in DoTest and the gap between axis and labels
                // in ProblemsFor.
                TUISize maxSide = Candidates.ManyToOne("M", iFont);

				EmitThis(Candidates, recL, firstAxis[iPair], secondAxis[iPair], oVals);
				DoTest(Candidates, recL, firstAxis[iPair], secondAxis[iPair], oVals, maxSide, definedByBounds, firstAxis[iPair].ProcessingLag, Replace.OptionsDates1904);

				// Labels follow the major unit, except on plain category axes.
				double tickSpacing = firstAxis[iPair].SnFixup;
                if (firstAxis[iPair].OldToNew && !firstAxis[iPair].InternalSet)
                {
                    tickSpacing = 1;
                }

                if (tickSpacing != 0)
                {
                    double min;
                    int direction;
                    double objectWidth, objectMin;
                    OnPreviewKeyUp(recL, firstAxis[iPair], tickSpacing, firstAxis[iPair].ProcessingLag, out min, out direction, out objectWidth, out objectMin);
                    if (objectWidth == 0 || Math.Sign(objectWidth) != Math.Sign(direction)) return;
                    
					// On value-ranged axes where values sit between categories, labels shift by
					// half a category, the margin, so they centre on categories instead of on
					// boundaries.
					double inc = 0;
                    if (firstAxis[iPair].Connecting > firstAxis[iPair].ObjectToID)
                    {
                        if (firstAxis[iPair].InternalSet)
                        {
                            inc = firstAxis[iPair].ProcessingLag * direction;
                        }
                        else if (firstAxis[iPair].TraceLevel != null && firstAxis[iPair].TraceLevel.ValueAxisBetweenCategories)
                        {
                            inc = firstAxis[iPair].ProcessingLag * direction;
                        }
                    }

                    double x = objectMin + inc;

					// Paired with the LineRight after the loop, so state changes made while
					// drawing labels do not leak to the next axis.
					Candidates.TestEvent.NotNull();
                    int j = 0;
                    while (x*direction <= min + EmSize)
                    {
                        // The next position is computed first so the label knows the distance to
                        // its neighbour; that distance becomes the label box size along the axis.
                        double nextValue = SetSnapshot(ref recL, firstAxis[iPair], tickSpacing, firstAxis[iPair].ProcessingLag, Replace.OptionsDates1904, direction, objectWidth, objectMin + inc, j + 1, firstAxis[iPair].JtSquare);
						ProblemsFor(Candidates, measurer, SpecialMap, ref recL, firstAxis[iPair], secondAxis[iPair], b, oVals, definedByBounds, iFont, ref maxSide, x, j, tickSpacing, nextValue - x);
                        x = nextValue;
                        j++;
                    }

                    Candidates.TestEvent.LineRight();
                }
            }
        }

        /// <summary>
        /// Draws one tick label. By argument order, xLead is the axis crossing position, oVals is
        /// the tick spacing and sampleSize is the distance to the next tick. A label is skipped
        /// when the axis has no tick options, when the label position is None, when labels depend
        /// on a hidden axis line, or when pos is not a multiple of LabelFrequency. With a frequency
        /// of 3, for example, only positions 0, 3 and 6 are labelled.
        /// </summary>
        private void ProblemsFor(SourceRecorder Candidates, SecureModule csz, TUIRectangle pl, ref TUIRectangle recL, FromUnixTime axisInfo, FromUnixTime axisInfo2, TUIBrush brush, double xLead, bool definedByBounds, TUIFont axisFont, ref TUISize maxSide, double x, int pos, double oVals, double sampleSize)
        {
            if (axisInfo.HmacSha256 == null || axisInfo.HmacSha256.LabelPosition == TTickLabelPosition.None) return;
            if (axisInfo.Constraint != null && axisInfo.Constraint.DoNotDrawLabelsIfNotDrawingAxis && axisInfo.Constraint.MainAxis.Style == TChartLineStyle.None)
                return;

            // Labels flip sides when the axis is placed by the far edge or the other axis is
            // reversed, and the XOR flips them back when both hold.
            bool reverse = definedByBounds ^ axisInfo2.BindName;
            
            int freq = 1;
            if (axisInfo.TraceLevel != null) freq = axisInfo.TraceLevel.LabelFrequency;
            if (freq > 0 && pos % freq != 0) return;

            TUIColor color;
            string autoText;
            IsDerivedFrom(axisInfo, pos, oVals, out color, out autoText);

            int rotation = 0;
            THFlxAlignment HA = THFlxAlignment.center;
            TVFlxAlignment VA = definedByBounds ? TVFlxAlignment.top : TVFlxAlignment.bottom;
            if (!axisInfo.WhenToKill)
            {
                HA = definedByBounds ? THFlxAlignment.right : THFlxAlignment.left;
                VA = TVFlxAlignment.center;
            }

            if (axisInfo.HmacSha256 != null) rotation = axisInfo.HmacSha256.Rotation;

            // The label box spans the distance to the next tick; height starts as half of it so
            // the box centres on the tick.
            double heightD2 = Math.Abs(sampleSize);
            double height = heightD2 / 2;
            bool reverse90;
            double angle = FlagsHandle.SpawnMethod(rotation, out reverse90);
            
            if (axisInfo.WhenToKill)
            {
                // For angled text on a horizontal axis, the box is anchored at its right or left
                // edge instead of its centre. The choice depends on the sign of the angle, the
                // side the labels are on and whether the axis is reversed, so the text runs away
                // from its tick.
                if (angle != 90 && angle != -90)
                {
                    bool rot90 = angle > 0 && reverse || angle < 0 && !reverse;
                    bool rot90W = angle > 0 && !reverse || angle < 0 && reverse;
                    if ((rot90 && !axisInfo.BindName) || (rot90W && axisInfo.BindName))
                    {
                        HA = THFlxAlignment.right;
                        height = heightD2;
                    }
                    else if ((rot90 && axisInfo.BindName) || (rot90W && !axisInfo.BindName))
                    {
                        HA = THFlxAlignment.left;
                        height = 0;
                    }
                }
				else if (!definedByBounds)
				{
					VA = TVFlxAlignment.bottom;
				}
            }
            else
            {
                // The same anchoring for vertical axes, choosing the top or bottom edge of the
                // box.
                if (angle != 90 && angle != -90)
                {
                    bool rot90 = angle > 0 && reverse || angle < 0 && !reverse;
                    bool rot90W = angle > 0 && !reverse || angle < 0 && reverse;
                    if ((rot90 && !axisInfo.BindName) || (rot90W && axisInfo.BindName))
                    {
                        VA = TVFlxAlignment.top;
                        height = 0;						
                    }
                    else if ((rot90 && axisInfo.BindName) || (rot90W && !axisInfo.BindName))
                    {
                        VA = TVFlxAlignment.bottom;
                        height = heightD2;
                    }
                }
				else if (!definedByBounds)
				{
					HA = THFlxAlignment.right;
				}
			}

            double sinAngle = Math.Sin(angle * Math.PI / 180);
            double cosAngle = Math.Cos(angle * Math.PI / 180);
			
            TUISize labelSize;
            ClaimsRequest txaRunCountPtr;
            BaseClass scratchBuffer;

            Reflector gA = Reflector.ProjectImports;
            Destination vA = Destination.ProvRsaFull;

            bool hAlignFlag;
            FlagsHandle.Birthdates(HA, ref gA, out hAlignFlag);
			FlagsHandle.ParseHexString(VA, angle, ref vA); 

			TUIRectangle ar;
            // Horizontal axis: the box starts one "M" width below the axis, spans freq × distance
            // centred on the tick, and is as tall as the room left to the plot-area edge on that
            // side. InsertAddEnd may move the reference position first.
            if (axisInfo.WhenToKill)
            {
                double arY = xLead;
                Candidates.InsertAddEnd(axisInfo2, ref arY, 0);
                double arX = xLead + maxSide.Width;

                double maxHDT = reverse ? pl.Bottom - (arY + maxSide.Width) : arY - maxSide.Width - pl.Top;
                ar = new TUIRectangle(x - freq * height, arX, freq * heightD2, maxHDT);
            }
            else
            {
                // Vertical axis: the box starts one "M" width beside the axis and is as wide as
                // the room left to the page edge on that side.
                double arX = xLead;
                Candidates.GetAtIndex(axisInfo2, ref arX, 0);
                double maxWDT = reverse ? arX - maxSide.Width - pl.Left : pl.Right - arX - maxSide.Width;
                ar = new TUIRectangle(xLead + maxSide.Width, x - freq * height, maxWDT, freq * heightD2);
            }

            var rs = new TRichString(autoText);
            EpochManager.Search1(Candidates.TestEvent, csz, NodeTotalCount, ar, 0, true, angle, reverse90, rs, axisFont, null, out labelSize, out txaRunCountPtr, out scratchBuffer);

            // If the text layout produced no entries, there is nothing to draw.
            if (txaRunCountPtr.Count <= 0) return;

            double[] xo = null;
            double[] yo = null;
			TUIRectangle labelRect = EpochManager.OffsetPolygons(out xo, out yo, rs, vA, ref gA, 0, angle, ar, 0, labelSize, hAlignFlag, reverse90, sinAngle, cosAngle, txaRunCountPtr, Replace.Linespacing, VA);

			// The box was laid out on the default side; labels that belong on the other side are
			// shifted across the axis by the box size plus two "M" heights or widths.
			if (axisInfo.WhenToKill)
			{
				if (!definedByBounds) EpochManager.CountOfOneItem(ref labelRect, xo, yo, 0, -ar.Height - 2 * maxSide.Height);
			}
			else
			{
				if (definedByBounds) EpochManager.CountOfOneItem(ref labelRect, xo, yo, -ar.Width - 2 * maxSide.Width, 0);
			}

            if (axisInfo2.BindName || axisInfo.BindName)
            {
                Candidates.BuildResultEx(axisInfo, axisInfo2, ref labelRect, ref xo, ref yo, txaRunCountPtr, sinAngle, cosAngle);
            }

            // An opaque label background is only painted when the label overlaps the plot
            // rectangle.
            if (axisInfo.HmacSha256 != null && axisInfo.HmacSha256.BackgroundMode == TBackgroundMode.Opaque)
			{
				if (!(labelRect.Right <= recL.Left || labelRect.Left >= recL.Right)
					&& !(labelRect.Top >= recL.Bottom || labelRect.Bottom <= recL.Top))
				{
					Candidates.TestEvent.Properties(brush, labelRect);
				}
			}

			EpochManager.Negations(Replace, Candidates.TestEvent, csz, NodeTotalCount, true, ref labelRect, ref pl, ref labelRect, ref labelRect, 0.0, HA, VA, angle, color, new GsaslException(TFlxFontStyles.None), rs, labelSize, txaRunCountPtr, axisFont, scratchBuffer, xo, yo);
		}
		
		/// <summary>
		/// Produces the text and colour of the label at tick pos. Value and date axes show min +
		/// pos × step, with date axes stepping in calendar units; for example, min 0, step 20 and
		/// pos 3 give 60. The value is formatted, and "%" is appended on 100%-stacked axes.
		/// Category axes index SequentialId at pos × step, and positions past the end give empty
		/// text. The colour starts as black or the tick label colour, and FormatValue may change
		/// it.
		/// </summary>
		internal void IsDerivedFrom(FromUnixTime axisInfo, int pos, double value, out TUIColor color, out string autoText)
		{
			autoText = null;
			color = Colors.Black;
			// A missing axis is replaced by a default one, so the rest of the method needs no null
			// checks.
			if (axisInfo == null) axisInfo = new FromUnixTime(1, 1, 1, 1, false, false, false);
			if (axisInfo.HmacSha256 != null)
			{
				color = axisInfo.HmacSha256.LabelColor;
			}

			string numFmt = ValidateError(axisInfo.Algorithm, axisInfo.CurrentKey, axisInfo);
			if (axisInfo.SequentialId == null)
			{
				double val = axisInfo.ObjectToID + pos * value;
				if (axisInfo.InternalSet) val = MyObject.GetViewEngines(axisInfo.ObjectToID, axisInfo.JtSquare, (int)value * pos, Replace.OptionsDates1904);
				TRichString result = TFlxNumberFormat.FormatValue(val, numFmt, ref color, Replace);
				autoText = result == null ? string.Empty : result.ToString();
				if (axisInfo.IfRequired) autoText += "%";
			}
			else
			{
				int ipos = (int)(pos * value);
				if (ipos >= axisInfo.SequentialId.Length)
				{
					autoText = string.Empty;
					return;
				}
				autoText = ResponseStatus.IsAjaxRequest(TFlxNumberFormat.FormatValue(axisInfo.SequentialId[ipos], numFmt, ref color, Replace));
			}
		}

        /// <summary>
        /// Draws the axis line. Passing the other axis first makes WithFlags draw along this axis,
        /// at its crossing position size, instead of across it.
        /// </summary>
        private void EmitThis(SourceRecorder plotRec, TUIRectangle ob, FromUnixTime axisInfo, FromUnixTime axisInfo2, double size)
        {
            if (axisInfo.Constraint != null)
            {
                using (TUIPen p = ToCode(axisInfo.Constraint))
                {
                    WithFlags(plotRec, p, ob, size, axisInfo2, axisInfo);
                }
            }
        }

        /// <summary>
        /// Rectangle that holds tick marks around position x1. Inside ticks extend toward one side,
        /// Outside ticks toward the other, and Cross ticks toward both, each y long. When inside is
        /// false, the extents swap sides and change sign, so ticks mirror with the labels.
        /// </summary>
        static private TUIRectangle GetList(TTickType type, TUIRectangle plotRectangle, bool vertical, double x1, double y, bool inside)
        {
            double a = 0, b = 0;
            switch (type)
            {
                case TTickType.Inside: 
                    a = -y;
                    break;
                    
                case TTickType.Outside: 
                    b = y;
                    break;
                    
                case TTickType.Cross: 
                    a = -y;
                    b = y;
                    break;
            }
            
            if (!inside)
            {
                double t = b;
                b = -a;
                a = -t;
            }
            
            if (vertical)
            {
                return TUIRectangle.FromLTRB(plotRectangle.Left, x1 + a, plotRectangle.Right, x1 + b);
            }
            else
            {
                return TUIRectangle.FromLTRB(x1 - a, plotRectangle.Top, x1 - b, plotRectangle.Bottom);
            }
        }

        /// <summary>
        /// Draws major and minor tick marks. Major ticks are a third of the "M" height long and
        /// minor ticks a fifth. Both passes share one list of drawn positions, so minor ticks are
        /// skipped where a major tick already is. The vertical parameter receives the caller's
        /// definedByBounds and only decides which side the ticks face.
        /// </summary>
        private void DoTest(SourceRecorder plotRec, TUIRectangle plotRectangle, FromUnixTime axisInfo, FromUnixTime axisInfo2, double x1, TUISize maxSide, bool vertical, double xLead, bool is1904)
        {
            if (axisInfo.HmacSha256 == null) return;
            List<double> shownValues = new List<double>();

            if (axisInfo.HmacSha256.MajorTickType != TTickType.None || axisInfo.HmacSha256.MinorTickType != TTickType.None)
            {
                var majorTick = GetList(axisInfo.HmacSha256.MajorTickType, plotRectangle, axisInfo.WhenToKill, x1, maxSide.Height / 3, vertical);
                var minorTick = GetList(axisInfo.HmacSha256.MinorTickType, plotRectangle, axisInfo.WhenToKill, x1, maxSide.Height / 5, vertical);

                using (TUIPen p = ToCode(axisInfo.Constraint))
                {
                    if (axisInfo.HmacSha256.MajorTickType != TTickType.None) AssertInBounds(plotRec, p, majorTick, axisInfo, axisInfo2, axisInfo.SnFixup, xLead, shownValues, is1904, axisInfo.JtSquare);
                    if (axisInfo.HmacSha256.MinorTickType != TTickType.None) AssertInBounds(plotRec, p, minorTick, axisInfo, axisInfo2, axisInfo.LowLink, xLead, shownValues, is1904, axisInfo.LogFilePath);
                }
            }
        }

        /// <summary>
        /// Draws every series, then the per-axis hi-lo lines, then up/down bars, and last the
        /// markers collected from line and scatter series, so markers lie on top of all lines.
        /// </summary>
        private void MaybeConvert(SourceRecorder plotRec, SecureModule fileInfo, ExcelChart chart, TChartOptions[] co, TUIRectangle plotRectangle, ChartSeries[] cs, int[] categoryCounters, FromUnixTime[] limitsYMin, FromUnixTime[] limitsX, int[] sCounter2, JContainer sLabels)
        {
            Associations[] associations = new Associations[limitsYMin.Length];
            RunProjections series2Pass = new RunProjections();
            for (int i = 0; i < associations.Length; i++) associations[i] = new Associations();

            FixtureSetUp(plotRec, fileInfo, chart, co, plotRectangle, cs, categoryCounters, limitsYMin, limitsX, sCounter2, sLabels, associations, series2Pass);

            for (int i = 0; i < limitsYMin.Length; i++)
            {
                KeyDown1(plotRec, associations[i], limitsX[i], limitsYMin[i]);
            }

            for (int i = 0; i < limitsYMin.Length; i++)
            {
                DetokenizeUrl(plotRec, associations[i], limitsX[i], limitsYMin[i]);
            }

            for (int j = 0; j < series2Pass.OptionValue; j++)
            {
                TestNotExists(plotRec, series2Pass[j].VimBufferImpl, series2Pass[j].ViewRenderers, series2Pass[j].Callback, series2Pass[j].Handle, series2Pass[j].TildeRole, null);
            }
        }

        /// <summary>
        /// The outer loop runs over chart option groups, and the inner loop draws the series that
        /// belong to the current group. Series are therefore drawn group by group, and the stacking
        /// buffers are reset for each group. By argument order, limitsX here holds the value-axis
        /// limits and limitsYMin the category-axis limits. sCounter counts the series drawn so far
        /// in each group, giving each series its slot for bar offsets and pie rings.
        /// </summary>
        private void FixtureSetUp(SourceRecorder recolor, SecureModule fileInfo, ExcelChart chart, TChartOptions[] co, TUIRectangle plotRectangle, ChartSeries[] cs, int[] MinSize, FromUnixTime[] limitsX, FromUnixTime[] limitsYMin, int[] SomeCounter, JContainer sLabels, Associations[] saveAssociations, RunProjections CallBack)
        {
            int[] sCounter = new int[SomeCounter.Length];
            object[] xValues = null;
            for (int aIndex = 0; aIndex < SomeCounter.Length; aIndex++)
            {
            	double[] stackMin = null;
                double[] stackMax = null;
                TPointF[] reverse = null;
                double w = 0;

                for (int a = 0; a < cs.Length; a++)
                {
                    int chIndex = cs[a].ChartOptionsIndex;
                    int axIndex = co[chIndex].AxisNumber;
                    if (chIndex == aIndex)
                    {
                        int axis = axIndex;

                        //Draw series.
                        switch (co[chIndex].ChartType)
                        {
                            case TChartType.Area:
                                // An axis without a positive step has no valid scale, so the
                                // series is skipped without counting it.
                                if (limitsX[axIndex].SnFixup <= 0) continue;
                                // Stacked areas share one per-category offset buffer in screen
                                // units; each area adds its height so the next starts on top of
                                // it.
                                if (((TAreaLineChartOptions)co[chIndex]).StackedMode != TStackedMode.None && stackMin == null) stackMin = new double[MinSize[axis]];
                                // Areas pass true for the area flag and keep reverse across the
                                // group, so each stacked area closes against the previous one's
                                // outline. They pass no hi-lo associations.
                                TestQuery(chart, cs[a], recolor, plotRectangle, (TAreaLineChartOptions)co[chIndex], limitsYMin[axis], limitsX[axIndex], true, MinSize[axis], stackMin, ref reverse, sLabels.GetRefValue(a, chIndex), null, a == 0, a == cs.Length - 1, CallBack, ref xValues);
                                break;

                            case TChartType.Bar:
                                if (limitsX[axIndex].SnFixup <= 0) continue;
                                // Stacked bars track positive and negative stacks separately.
                                if (((TBarChartOptions)co[chIndex]).StackedMode != TStackedMode.None)
                                {
                                    if (stackMin == null) stackMin = new double[MinSize[axis]];
                                    if (stackMax == null) stackMax = new double[MinSize[axis]];
                                }

                                RunDecodeTest(chart, cs[a], sCounter[chIndex], SomeCounter[chIndex], recolor, plotRectangle, (TBarChartOptions)co[chIndex], limitsYMin[axis], limitsX[axIndex], MinSize[axis], stackMin, stackMax, sLabels.GetRefValue(a, chIndex));
                                break;

                            case TChartType.Line:
                                if (limitsX[axIndex].SnFixup <= 0) continue;
                                if (((TAreaLineChartOptions)co[chIndex]).StackedMode != TStackedMode.None && stackMin == null) stackMin = new double[MinSize[axis]];
                                // Lines get a fresh point buffer and never stack their outlines,
                                // but they feed hi-lo and up/down bar data through the
                                // associations of their axis.
                                TPointF[] p = null;
                                TestQuery(chart, cs[a], recolor, plotRectangle, (TAreaLineChartOptions)co[chIndex], limitsYMin[axis], limitsX[axIndex], false, MinSize[axis], stackMin, ref p, sLabels.GetRefValue(a, chIndex), saveAssociations[axIndex], a == 0, a == cs.Length - 1, CallBack, ref xValues);
                                break;

                            case TChartType.Pie:
                                // Pies are drawn outside the plot-rectangle clip: the current
                                // state is popped, then pushed and clipped again afterwards, so
                                // the LineRight in GetCache stays balanced.
                                recolor.TestEvent.LineRight();
                                ProjectionsGet(cs[a], sCounter[chIndex], SomeCounter[chIndex], chart, recolor, fileInfo, plotRectangle, (TPieChartOptions)co[chIndex], ref w, sLabels.GetRefValue(a, chIndex));
                                recolor.TestEvent.NotNull();
                                recolor.TestEvent.GenAssign(plotRectangle);
                                break;

                            case TChartType.Scatter:
                                // Scatter needs valid steps on both axes because both are value
                                // scales.
                                if (limitsX[axIndex].SnFixup <= 0 || limitsYMin[axIndex].SnFixup <= 0) continue;
                                AddValidator(chart, cs[a], recolor, plotRectangle, (TScatterChartOptions)co[chIndex], limitsYMin[axIndex], limitsX[axIndex], sLabels.GetRefValue(a, chIndex), CallBack);
                                break;
                        }

                        sCounter[chIndex]++;
                    }
                }
            }
        }

        static private bool ToMont(TChartType ctype)
        {
			return ctype == TChartType.Bar;
		}

		/// <summary>
		/// Turns 100%-stacked values into percentages of their category total, overwriting the
		/// series' DataValues, and widens the axis limits to fit. bStack holds each group's
		/// negative sums and bStack100 its positive sums, so tot is the sum of magnitudes. For bars
		/// with 3 and -1 in a category, tot is 4, the values become 75 and -25, and the limits
		/// reach 75 and -25. Other types accumulate percentages per category, so the limits reach
		/// the running top of the stack.
		/// </summary>
		static private void EnableCaching(ChartSeries[] cs, TChartOptions[] co, int[] sCounter, FromUnixTime[] limitsX, bool[] xDone, bool[] xDone2, double[][] bStack, double[][] bStack100)
		{
			double[][] cLabel = new double[co.Length][];

			for (int i = 1; i <= cs.Length; i++)
			{
				int chTa = cs[i - 1].ChartOptionsIndex;
				TChartOptions o = co[chTa];

				if (o.ChartType != TChartType.Pie)
				{
					IStackedOptions s = o as IStackedOptions;
					int ax = o.AxisNumber;
					if (s != null && s.StackedMode == TStackedMode.Stacked100)
					{
						if (!ToMont(o.ChartType))
						{
							if (cLabel[chTa] == null) cLabel[chTa] = new double[sCounter[ax]];
						}

						for (int j = 0; j < sCounter[ax]; j++)
						{
							// Series shorter than the category count simply stop early.
							if (cs[i - 1].DataValues == null || j >= cs[i - 1].DataValues.Length) break;

							double negativePart = bStack == null || bStack[chTa] == null ? 0 : bStack[chTa][j];
							double totalPart = bStack100 == null || bStack100[chTa] == null ? 0 : bStack100[chTa][j];

							double tot = totalPart - negativePart;

							double v;
							// Values that DoClearToolBar cannot read count as 0.
							if (!MetaDataImport.DoClearToolBar(cs[i - 1].DataValues[j], out v)) v = 0;
							
							// A category whose sum of magnitudes is zero is left unscaled, which
							// also avoids division by zero.
							if (tot > 0)
							{
								double percValue = 100 * v / tot;
								cs[i - 1].DataValues[j] = percValue;
								double max, min;

								if (ToMont(o.ChartType))
								{
									max = 100 * totalPart / tot;
									min = 100 * negativePart / tot;
								}
								else
								{
									cLabel[chTa][j] += percValue;
									max = cLabel[chTa][j];
									min = max;
								}

								// The xDone flags mean no value has set that limit yet, so the
								// first value is taken unconditionally and later values only widen
								// the range.
								if (xDone[ax] || max > limitsX[ax].Connecting)
								{
									limitsX[ax].Connecting = max;
									xDone[ax] = false;
								}

								if (xDone2[ax] || min < limitsX[ax].ObjectToID)
								{
									limitsX[ax].ObjectToID = min;
									xDone2[ax] = false;
								}
							}
						}
					}
				}
			}
		}

		/// <summary>
		/// Computes the value-axis limits for both axis groups. Pass 0 counts series per option
		/// group and the longest series per axis. Pass 1 needs those counts to size the stacking
		/// buffers, and it sums stacked values per category so limits cover the tops of the stacks.
		/// Stacked100 values are scaled afterwards by EnableCaching. Each axis then takes fixed
		/// values from its axis record, gets a default font if it has none, and receives automatic
		/// scaling from GetCompletions.
		/// </summary>
		private void Uncollapse(TUIRectangle ob, SecureModule fileInfo, ExcelChart chart, ChartSeries[] cs, TChartOptions[] co, TChartAxis[] co2, out int[] categoryCounters, out FromUnixTime[] limitsYMin, out int[] SomeCounter)
		{
			categoryCounters = new int[2];
			limitsYMin = new FromUnixTime[2];
			bool[] xDone = new bool[limitsYMin.Length];
			bool[] xDone2 = new bool[limitsYMin.Length];

			for (int i = 0; i < limitsYMin.Length; i++)
			{
				limitsYMin[i] = new FromUnixTime(0, 0, 0, 0, false, false, false);
				xDone[i] = true;
				xDone2[i] = true;
			}

			SomeCounter = new int[co.Length];
			double[][] b = new double[co.Length][];
			double[][] negBars = new double[co.Length][];
			double[][] retBar = new double[co.Length][];
			double[][] retBar100 = new double[co.Length][];

			for (int pass = 0; pass < 2; pass++)
			{
				for (int i = 1; i <= cs.Length; i++)
				{
					int chTa = cs[i - 1].ChartOptionsIndex;
					if (pass == 0) SomeCounter[chTa]++;

					TChartOptions o = co[chTa];

					if (o.ChartType != TChartType.Pie)
					{
						int ax = o.AxisNumber;
						IStackedOptions s = o as IStackedOptions;
						TStackedMode smode = s == null ? TStackedMode.None : s.StackedMode; 
						// Stacked100 axes get the "%" suffix on labels (IfRequired). Any other
						// series on the axis sets EButton, which stops GetCompletions from capping
						// automatic limits at ±100.
						if (smode == TStackedMode.Stacked100)
						{
							limitsYMin[ax].IfRequired = true;
						}
						else
						{
							limitsYMin[ax].EButton = true;
						}

						if (ToMont(o.ChartType))
						{
							TBarChartOptions barOptions = o as TBarChartOptions;
							if (barOptions.Horizontal)
							{
								// Horizontal bars lay the value axis horizontally; StopTotal then
								// turns the category axis vertical.
								limitsYMin[ax].WhenToKill = true;
							}
						}

						if (cs[i - 1].DataValues != null)
						{
							if (pass == 0)
							{
								if (cs[i - 1].DataValues.Length > categoryCounters[ax])
								{
									categoryCounters[ax] = cs[i - 1].DataValues.Length;
								}
							}
							else
							{
								for (int j = 0; j < cs[i - 1].DataValues.Length; j++)
								{
									if (cs[i - 1].DataValues[j] is double)
									{
										double x = Convert.ToDouble(cs[i - 1].DataValues[j], CultureInfo.CurrentCulture);
										double[][] val;
										// Negative bar values stack downward separately from
										// positive ones; other types use one running sum per
										// category.
										if (x < 0 && ToMont(o.ChartType)) val = negBars; else val = b;

										if (val[chTa] == null) val[chTa] = new double[categoryCounters[ax]];
										if (ToMont(o.ChartType))
										{
											// For bars, the percentage buffers alias the running
											// sums themselves.
											retBar[chTa] = b[chTa];
											retBar100[chTa] = negBars[chTa];
										}
										else if (smode == TStackedMode.Stacked100)
										{
											if (retBar[chTa] == null) retBar[chTa] = new double[categoryCounters[ax]];
											if (retBar100[chTa] == null) retBar100[chTa] = new double[categoryCounters[ax]];
											if (x > 0)
												retBar[chTa][j] += x;
											else
												retBar100[chTa][j] += x;
										}

										// x becomes the top of the stack at this category, and it
										// is stored back only for stacked modes, so unstacked
										// series measure each value alone.
										x += val[chTa][j];

										if (smode != TStackedMode.None)
										{
											val[chTa][j] = x;
										}

										if (smode != TStackedMode.Stacked100)
										{
											if (xDone[ax] || x > limitsYMin[ax].Connecting)
											{
												limitsYMin[ax].Connecting = x;
												xDone[ax] = false;
											}

											if (xDone2[ax] || x < limitsYMin[ax].ObjectToID)
											{
												limitsYMin[ax].ObjectToID = x;
												xDone2[ax] = false;
											}
										}
									}
								}
							}
						}
					}
				}
			}

			// The arguments are crossed on purpose by position: EnableCaching's negative-part
			// parameter receives retBar100 (negative sums) and its total parameter receives retBar
			// (positive sums).
			EnableCaching(cs, co, categoryCounters, limitsYMin, xDone, xDone2, retBar100, retBar);

			for (int i = 0; i < limitsYMin.Length; i++)
			{
				bool autoMin = true;
				bool autoMax = true;
				bool autoMajor = true;
				bool autoMinor = true;
				if (i < co2.Length)
				{
					TChartAxis axisLimits = co2[i];
					Geographic(false, cs, co, i, limitsYMin[i], ref autoMin, ref autoMax, ref autoMinor, ref autoMajor, axisLimits.ValueAxis);
				}

				if (limitsYMin[i].MimeType == null)
				{
					limitsYMin[i].MimeType = (TFlxChartFont)chart.DefaultAxisFont.Clone();
					// The default axis font is cloned so the scaling here does not change the
					// chart's own default font. Its size is scaled by the font's Scale and
					// rounded; for example, Size20 200 at scale 1.5 becomes 300.
					limitsYMin[i].MimeType.Font.Size20 = (int)Math.Round(chart.DefaultAxisFont.Font.Size20 * chart.DefaultAxisFont.Scale);
				}

				GetCompletions(DatabasePath, ob, fileInfo, NodeTotalCount, limitsYMin[i], autoMin, autoMax, autoMinor, autoMajor);
			}
		}

		/// <summary>
		/// Computes the category-axis limits for both groups. A value-type category axis (scatter)
		/// gets value scaling. A category axis is scaled by category count, or by date when it is a
		/// date axis. Without an axis record, every auto flag is cleared, so the limits the
		/// FromUnixTime constructor set are kept. The orientation is always the opposite of the
		/// matching value axis.
		/// </summary>
		private void StopTotal(TUIRectangle plotRectangle, SecureModule fileInfo, ExcelChart chart, ChartSeries[] cs, TChartOptions[] co, TChartAxis[] co2, int[] categoryCounters, FromUnixTime[] limitsYMin, out FromUnixTime[] limitsX)
		{
			limitsX = new FromUnixTime[2];
			for (int i = 0; i < limitsX.Length; i++)
			{
				limitsX[i] = new FromUnixTime(0, 0, 0, 0, false, false, true);
				limitsX[i].OldToNew = true;

				bool autoMin = true;
				bool autoMax = true;
				bool autoMajor = true;
				bool autoMinor = true;
				if (i < co2.Length)
				{
					TValueAxis valueAxis = co2[i].CategoryAxis as TValueAxis;
					if (valueAxis != null)
					{
						Geographic(true, cs, co, i, limitsX[i], ref autoMin, ref autoMax, ref autoMinor, ref autoMajor, valueAxis);
					}

					TCategoryAxis categoryAxis = co2[i].CategoryAxis as TCategoryAxis;
					if (categoryAxis != null)
					{
						AddPluralRule(cs, co, i, limitsX[i], ref autoMin, ref autoMax, ref autoMinor, ref autoMajor, categoryAxis, Replace.OptionsDates1904);
					}
				}
				else
				{
					autoMin = false;
					autoMax = false;
					autoMinor = false;
					autoMajor = false;
				}

				if (limitsX[i].MimeType == null)
				{
					limitsX[i].MimeType = (TFlxChartFont)chart.DefaultAxisFont.Clone();
					limitsX[i].MimeType.Font.Size20 = (int)Math.Round(chart.DefaultAxisFont.Font.Size20 * chart.DefaultAxisFont.Scale);
				}

				limitsX[i].WhenToKill = !limitsYMin[i].WhenToKill;
				// Plain category axis: the limits are the category numbers 1..count.
				if (limitsX[i].OldToNew && !limitsX[i].InternalSet)
				{
					TestUseSsl(plotRectangle, limitsX[i], i, cs, co, categoryCounters, autoMin, autoMax, autoMinor, autoMajor);
				}
				else
				{
					// Value-ranged or date category axis: the numeric category values set the
					// range first, then date or numeric scaling refines it.
					MyObject testTextHelper = new MyObject(Replace);
					GeneratedSqlIs(limitsX[i], cs, co, i, autoMin, autoMax, testTextHelper);

					if (limitsX[i].InternalSet)
					{
						BindWhere(fileInfo, limitsX[i], cs, plotRectangle, autoMin, autoMax, autoMinor, autoMajor);
					}
					else
					{
						GetCompletions(DatabasePath, plotRectangle, fileInfo, NodeTotalCount, limitsX[i], autoMin, autoMax, autoMinor, autoMajor);
					}
				}
			}
		}

		/// <summary>
		/// Scans the numeric category values of every non-pie series on this axis and widens the
		/// automatic maximum and minimum. Date axes first convert each value into the axis base
		/// unit with GetLines5. The first value seen sets each limit unconditionally, and limits
		/// fixed by the user are left alone.
		/// </summary>
		private static void GeneratedSqlIs(FromUnixTime xAxis, ChartSeries[] cs, TChartOptions[] co, int axis, bool autoMin, bool autoMax, MyObject txtHelper)
		{
			bool vMaxIsFirst = true;
			bool vMinIsFirst = true;

			for (int i = 1; i <= cs.Length; i++)
			{
				int chTa = cs[i - 1].ChartOptionsIndex;
				TChartOptions o = co[chTa];
				if (o.ChartType != TChartType.Pie)
				{
					int ax = o.AxisNumber;
					if (ax == axis)
					{
						object[] xv = cs[i - 1].CategoriesValues;
						if (xv != null)
						{
							for (int j = 0; j < xv.Length; j++)
							{
								if (xv[j] is double)
								{
									double val = Convert.ToDouble(xv[j], CultureInfo.CurrentCulture);
									if (xAxis.InternalSet) val = txtHelper.GetLines5(val, xAxis.CbOldLines);
									if (autoMax)
									{
										if (vMaxIsFirst || val > xAxis.Connecting)
										{
											xAxis.Connecting = val;
											vMaxIsFirst = false;
										}
									}
									if (autoMin && (vMinIsFirst || val < xAxis.ObjectToID))
									{
										xAxis.ObjectToID = val;
										vMinIsFirst = false;
									}
								}
							}
						}
					}
				}
			}
		}

		/// <summary>
		/// Copies a value axis record into the limit object: font, number format, line and tick
		/// options, range options, caption, and crossing at the maximum. Each option bit that is
		/// clear means the user fixed that value, so the auto flag is cleared and the fixed min,
		/// max, major, minor or cross value is taken. bVertical picks the first series' category
		/// formats or data formats as the fallback label format.
		/// </summary>
		private static void Geographic(bool bVertical, ChartSeries[] cs, TChartOptions[] co, int axis, FromUnixTime fileInfo, ref bool autoMin, ref bool autoMax, ref bool autoMinor, ref bool autoMajor, TValueAxis efv)
		{
			fileInfo.OldToNew = false;
			fileInfo.MimeType = efv.Font;
			fileInfo.Algorithm = efv.NumberFormat;

			int cIndex = FromJsonBytes(cs, co, axis);

			string[] sFormat;
			if (cIndex >= 0)
			{
				sFormat = bVertical ? cs[cIndex].CategoriesFormats : cs[cIndex].DataFormats;

				if (sFormat != null && sFormat.Length > 0)
				{
					fileInfo.CurrentKey = sFormat[0];
				}
			}
			
			fileInfo.Constraint = efv.AxisLineOptions;
			fileInfo.HmacSha256 = efv.TickOptions;
			fileInfo.TraceLevel = efv.RangeOptions;
			fileInfo.ClusterDnsEnv = (efv.AxisOptions & TValueAxisOptions.MaxCross) != 0;
			fileInfo.IpJson = efv.Caption;

			// A set Reverse bit makes BindName true; a set LogScale bit makes Latch true. A
			// cleared AutoCross bit stores the user's cross value.
			TValueAxisOptions o = efv.AxisOptions;

			if ((o & TValueAxisOptions.AutoMin) == 0)
			{
				autoMin = false;
				fileInfo.ObjectToID = efv.Min;
			}

			if ((o & TValueAxisOptions.AutoMax) == 0)
			{
				autoMax = false;
				fileInfo.Connecting = efv.Max;
			}

			if ((o & TValueAxisOptions.AutoMajor) == 0)
			{
				autoMajor = false;
				fileInfo.SnFixup = efv.Major;
			}

			if ((o & TValueAxisOptions.AutoMinor) == 0)
			{
				autoMinor = false;
				fileInfo.LowLink = efv.Minor;
			}

			if ((o & TValueAxisOptions.AutoCross) == 0)
			{
				fileInfo.GetAgeButton = efv.CrossValue;
			}

			if ((o & TValueAxisOptions.Reverse) != 0)
			{
				fileInfo.BindName = true;
			}

			if ((o & TValueAxisOptions.LogScale) != 0)
			{
				fileInfo.Latch = true;
			}
		}

		/// <summary>
		/// Finds a base unit for a date axis from the sorted numeric category dates. Any two
		/// consecutive dates less than a month apart give Before at once; otherwise any gap under a
		/// year gives CachedReads, and only wider gaps give MaxSignature. For example, 1 January
		/// and 1 March give CachedReads. Null input gives Before, and fewer than two dates give
		/// MaxSignature. Pairs that cannot be converted to dates are ignored.
		/// </summary>
		static private TextEditor AppendLabel(object[] dates, bool is1904)
		{
			if (dates == null) return TextEditor.Before;
			var datesAsDouble = new List<double>();
			foreach (object date in dates)
			{
				if (date is double)
				{
					datesAsDouble.Add((double)date);
				}
			}
			datesAsDouble.Sort();

			var res = TextEditor.MaxSignature;
			for (int i = 1; i < datesAsDouble.Count; i++)
			{
				DateTime d1, d2;
				if (FlxDateTime.TryFromOADate(datesAsDouble[i - 1], is1904, out d1) && FlxDateTime.TryFromOADate(datesAsDouble[i], is1904, out d2))
				{
					if (d1.AddMonths(1) > d2) return TextEditor.Before;
					if (d1.AddYears(1) > d2) res = TextEditor.CachedReads; //Less than a year diff
				}
			}
			return res;
		}

		/// <summary>
		/// Index of the first series whose option group uses this axis, or -1 if none does; pie
		/// groups are not excluded.
		/// </summary>
		static private int FromJsonBytes(ChartSeries[] cs, TChartOptions[] co, int axis)
		{
			for (int i = 0; i < cs.Length; i++)
			{
				int chTa = cs[i].ChartOptionsIndex;
				int ax = co[chTa].AxisNumber;
				if (ax == axis) return i;
			}
			return -1;
		}

		/// <summary>
		/// Decides automatic date mode. For series on this axis, the first category having both a
		/// value and a format is formatted, and the result flag from FormatValue is returned.
		/// Series with no such pair are passed over, but a series on the axis whose category values
		/// or formats are missing ends the search with false.
		/// </summary>
		private bool LoadDialogRoot(ChartSeries[] cs, TChartOptions[] co, int axis)
		{
			for (int i = 0; i < cs.Length; i++)
			{
				int chTa = cs[i].ChartOptionsIndex;
				int ax = co[chTa].AxisNumber;
				if (ax == axis)
				{
					if (cs[i].CategoriesValues == null || cs[i].CategoriesFormats == null) return false;
					for (int j = 0; j < cs[i].CategoriesValues.Length; j++)
					{
						if (cs[i].CategoriesValues[j] != null && cs[i].CategoriesFormats[j] != null)
						{
							bool result, enhance;
							TUIColor color = TUIColor.Empty;
							TFlxNumberFormat.FormatValue(cs[i].CategoriesValues[j], cs[i].CategoriesFormats[j], ref color, Replace, out result, out enhance);
							return result;
						}
					}
				}
			}

			return false;
		}

		/// <summary>
		/// Copies a category axis record into the limit object. By call order, vMinIsFirst and
		/// vMaxIsFirst carry the caller's auto-min and auto-max flags, and hMinIsFirst and
		/// hMaxIsFirst its auto-minor and auto-major flags; each is cleared when the user fixed
		/// that value. It also decides date mode and, for date axes, the base, major and minor
		/// units.
		/// </summary>
		private void AddPluralRule(ChartSeries[] cs, TChartOptions[] co, int axis, FromUnixTime fileInfo, ref bool vMinIsFirst, ref bool vMaxIsFirst, ref bool hMinIsFirst, ref bool hMaxIsFirst, TCategoryAxis tca, bool is1904)
		{
			fileInfo.OldToNew = true;
			fileInfo.MimeType = tca.Font;
			fileInfo.Algorithm = tca.NumberFormat;

			int cIndex = FromJsonBytes(cs, co, axis);

			string[] sFormat;
			if (cIndex >= 0)
			{
				sFormat = cs[cIndex].CategoriesFormats;

				if (sFormat != null && sFormat.Length > 0)
				{
					fileInfo.CurrentKey = sFormat[0];
				}
			}

			fileInfo.Constraint = tca.AxisLineOptions;
			fileInfo.HmacSha256 = tca.TickOptions;
			fileInfo.TraceLevel = tca.RangeOptions;
			fileInfo.IpJson = tca.Caption;
			if (tca.RangeOptions != null)
			{
				fileInfo.ClusterDnsEnv = tca.RangeOptions.ValueAxisAtMaxCategory;
			}

			TCategoryAxisOptions o = tca.AxisOptions;

			if ((o & TCategoryAxisOptions.AutoMin) == 0)
			{
				vMinIsFirst = false;
				fileInfo.ObjectToID = tca.Min;
			}

			if ((o & TCategoryAxisOptions.AutoMax) == 0)
			{
				vMaxIsFirst = false;
				fileInfo.Connecting = tca.Max;
			}

			if ((o & TCategoryAxisOptions.AutoMajor) == 0)
			{
				hMaxIsFirst = false;
				fileInfo.SnFixup = tca.MajorValue;
			}

			if ((o & TCategoryAxisOptions.AutoMinor) == 0)
			{
				hMinIsFirst = false;
				fileInfo.LowLink = tca.MinorValue;
			}

			// AutoDate asks the data whether categories are dates; an explicit DateAxis forces
			// date mode and sets OriginalColor, which lets TestQuery drop back to category mode
			// when dates cannot be read.
			if ((o & TCategoryAxisOptions.AutoDate) != 0)
			{
				fileInfo.InternalSet = LoadDialogRoot(cs, co, axis);
			}
			else if ((o & TCategoryAxisOptions.DateAxis) != 0)
			{
				fileInfo.InternalSet = true;
				fileInfo.OriginalColor = true;
			}

			if (fileInfo.InternalSet)
			{
				TextEditor actUnit = TextEditor.Before;
				bool baseUnitAuto = (o & TCategoryAxisOptions.AutoBase) != 0;
				// The unit detected from the data is only needed when some unit is automatic.
				if (hMaxIsFirst || hMinIsFirst || baseUnitAuto)
				{
					int cIndex2 = FromJsonBytes(cs, co, axis);
					if (cIndex2 >= 0)
					{
						actUnit = AppendLabel(cs[cIndex2].CategoriesValues, is1904);
					}
				}

				if (!baseUnitAuto)
				{
					fileInfo.CbOldLines = (TextEditor)tca.BaseUnit;
				}
				else fileInfo.CbOldLines = actUnit;

				// Automatic major and minor units take the coarser of the detected and base units,
				// judged by the enum's integer value.
				if (hMaxIsFirst)
				{
					fileInfo.JtSquare = (TextEditor)Math.Max((int)actUnit, (int)fileInfo.CbOldLines);
				}
				else fileInfo.JtSquare = (TextEditor)tca.MajorUnit;

				if (hMinIsFirst)
				{
					fileInfo.LogFilePath = (TextEditor)Math.Max((int)actUnit, (int)fileInfo.CbOldLines);
				}
				else fileInfo.LogFilePath = (TextEditor)tca.MinorUnit;
				
				// The base unit is clamped so it is never coarser than the minor or major unit,
				// again by integer value.
				if ((int)fileInfo.CbOldLines > (int)fileInfo.LogFilePath)
				{
					fileInfo.CbOldLines = fileInfo.LogFilePath;
				}
				
				if ((int)fileInfo.CbOldLines > (int)fileInfo.JtSquare)
				{
					fileInfo.CbOldLines = fileInfo.JtSquare;
				}
			}

			// The cross value is set here in every case; for date axes BindWhere later reads it as
			// a 1-based count of base units from the minimum.
			fileInfo.GetAgeButton = tca.CrossValue;
			if (tca.RangeOptions != null)
			{
				fileInfo.BindName = tca.RangeOptions.ReverseCategories;
			}
		}

		/// <summary>
		/// Picks a first major step near a fifth of the range, rounded down to 1, 2 or 5 times a
		/// power of ten. For example, 105 / 5 = 21 gives exponent 10 and factor 2.1, so the step is
		/// 20; 47 / 5 = 9.4 gives factor 9.4, so the step is 5. Ranges so small that a fifth is
		/// below the threshold give 10.
		/// </summary>
		static private double TryStart(double val)
		{
			double v = Math.Abs(val);
			double first = v / 5;

			if (first < 1.401298464324817e-44) return 10;
			double exp = Math.Pow(10, Math.Floor(Math.Log10(first)));
			double factor = first / exp;
			double firstFactor;

			if (factor < 2)
				firstFactor = 1;
			else if (factor < 4)
				firstFactor = 2;
			else
				firstFactor = 5;

			firstFactor *= exp;
			return firstFactor;
		}

		/// <summary>
		/// Next larger step in the 1-2-5 sequence: 1 becomes 2, 2 becomes 5, and 5 becomes 10 (each
		/// times the same power of ten). GetCompletions and BindWhere call it until labels no
		/// longer overlap.
		/// </summary>
		static private double HashElements(double val)
		{
			double exp = Math.Pow(10, Math.Floor(Math.Log10(val)));
			double factor = val / exp;
			double firstFactor;

			if (factor < 2)
				firstFactor = 2;
			else if (factor < 4)
				firstFactor = 5;
			else
				firstFactor = 10;

			firstFactor *= exp;
			return firstFactor;
		}

		/// <summary>
		/// Pulls an automatic range to include zero when the data sits close enough to it. For
		/// example, min 80 and max 100 give a span of 20, and 20 × 6 = 120 &gt; 100, so min becomes
		/// 0; min 95 keeps its value because 30 ≤ 100. Negative ranges are treated the same way for
		/// the maximum.
		/// </summary>
		static private void GetPEKind(FromUnixTime scaleInfo, bool autoMin, bool autoMax)
		{
			double dist = Math.Abs(scaleInfo.Connecting - scaleInfo.ObjectToID);
			if (autoMin && scaleInfo.ObjectToID > 0)
			{
				if (dist == 0 || dist * 6 > scaleInfo.Connecting)
				{
					scaleInfo.ObjectToID = 0;
				}
			}

			if (autoMax && scaleInfo.Connecting < 0)
			{
				if (dist == 0 || dist * 6 > Math.Abs(scaleInfo.ObjectToID))
				{
					scaleInfo.Connecting = 0;
				}
			}
		}

		/// <summary>
		/// Scales a value axis automatically. It chooses a major step from the positive and
		/// negative parts of the range and enlarges it until labels fit the axis length. The minor
		/// step becomes a fifth of the major. Automatic max and min are rounded outward to whole
		/// steps with a 5% margin. Values are capped at ±100 when only 100%-stacked series use the
		/// axis, and the cross value is clamped into the range. For example, 0..100 gives step 20,
		/// minor 4 and max ceil(105 / 20) × 20 = 120.
		/// </summary>
		static private void GetCompletions(AfterPipeline printGraphicsUnit, TUIRectangle r, SecureModule fam, double dpiY, FromUnixTime scaleInfo, bool autoMin, bool autoMax, bool autoMinor, bool autoMajor)
		{
			GetPEKind(scaleInfo, autoMin, autoMax);
			// reducedOverlap is the bare 5% margin; overlap + reducedOverlap gives a 10% margin
			// for ranges that do not include zero.
			double overlap = 1.05; //5% overlap per segment
			double reducedOverlap = overlap - 1;

			if (autoMajor)
			{
				double firstFactor = 0;
				double secondFactor = 0;

				if (scaleInfo.Connecting > 0)
				{
					if (scaleInfo.ObjectToID > 0)
					{
						firstFactor = TryStart((scaleInfo.Connecting - scaleInfo.ObjectToID) * (overlap + reducedOverlap));
					}
					else
					{
                        firstFactor = TryStart(scaleInfo.Connecting * overlap);
					}
				}

				if (scaleInfo.ObjectToID < 0)
				{
					if (scaleInfo.Connecting < 0)
					{
						secondFactor = TryStart((-scaleInfo.ObjectToID + scaleInfo.Connecting) * (overlap + reducedOverlap));
					}
					else
					{
						secondFactor = TryStart(scaleInfo.ObjectToID * overlap);
					}
				}

				// When data spans both signs, the larger of the positive-side and negative-side
				// steps is used.
				scaleInfo.SnFixup = Math.Max(secondFactor, firstFactor);
				if (scaleInfo.SnFixup > 0 && scaleInfo.Connecting - scaleInfo.ObjectToID > 0)
				{
					double size = scaleInfo.WhenToKill ? r.Width : r.Height;

					TUIFont axisFont = fam.AddNonceRow(scaleInfo.MimeType.Font, dpiY);
					// A label needs about 1.1 "M" heights, more when rotated (see PlotRotate). The
					// step grows until the distance between ticks, IPM × step, reaches that size.
					// For example, with 2 points per unit and a 12-point label, step 5 gives 10
					// points and grows to 10.
					double textHSize = printGraphicsUnit.SaveChanges("M", axisFont).Height * 1.1;
					textHSize *= PlotRotate(scaleInfo);

					double IPM = size / (scaleInfo.Connecting - scaleInfo.ObjectToID);
					while (IPM > 0 && IPM * scaleInfo.SnFixup < textHSize)
					{
						scaleInfo.SnFixup = HashElements(scaleInfo.SnFixup);
					}
				}
			}

			// A zero step, as when all data is zero, leaves the axis without ticks and skips
			// rounding the limits.
			if (scaleInfo.SnFixup == 0) return;
			if (autoMinor)
			{
				scaleInfo.LowLink = scaleInfo.SnFixup / 5;
			}

			double size2, dist2, extreme;
			if (autoMax && scaleInfo.Connecting != 0)
			{
				dist2 = scaleInfo.Connecting - Math.Max(0, scaleInfo.ObjectToID);
				extreme = -scaleInfo.ObjectToID + Math.Min(0, scaleInfo.Connecting);

				if (scaleInfo.Connecting > 0)
				{
					scaleInfo.Connecting = Math.Ceiling((Math.Max(0, scaleInfo.ObjectToID) + dist2 * overlap) / scaleInfo.SnFixup) * scaleInfo.SnFixup;
				}
				else
				{
					scaleInfo.Connecting = Math.Floor((-scaleInfo.Connecting - extreme * reducedOverlap) / scaleInfo.SnFixup) * -scaleInfo.SnFixup;
					if (scaleInfo.Connecting > 0) scaleInfo.Connecting = 0;
				}
			}

			if (autoMin && scaleInfo.ObjectToID != 0)
			{
				size2 = scaleInfo.Connecting - Math.Max(0, scaleInfo.ObjectToID);
				extreme = -scaleInfo.ObjectToID + Math.Min(0, scaleInfo.Connecting);

				if (scaleInfo.ObjectToID < 0)
				{
					scaleInfo.ObjectToID = Math.Ceiling((-Math.Min(0, scaleInfo.Connecting) + extreme * overlap) / scaleInfo.SnFixup) * -scaleInfo.SnFixup;
				}
				else
				{
					scaleInfo.ObjectToID = Math.Floor((scaleInfo.ObjectToID - size2 * reducedOverlap) / scaleInfo.SnFixup) * scaleInfo.SnFixup;
					if (scaleInfo.ObjectToID < 0) scaleInfo.ObjectToID = 0;
				}
			}

			if (!scaleInfo.EButton)
			{
				if (autoMax && scaleInfo.Connecting > 100)
					scaleInfo.Connecting = 100;

                if (autoMin && scaleInfo.ObjectToID < -100)
					scaleInfo.ObjectToID = -100;
			}

			// Only a positive range can hold a cross value, so clamping is skipped otherwise.
			if (scaleInfo.Connecting - scaleInfo.ObjectToID <= 0) return;

			InvertCase(scaleInfo);
		}

		/// <summary>
		/// Scales a plain category axis: min 1, max equal to the number of categories, major step 1
		/// (or the tick frequency) and minor half of it, each only when automatic. Label texts come
		/// from the first non-pie series on the axis. When values sit between categories, the
		/// margin is half a category. For example, 10 categories over 500 points give 50 per
		/// category and a margin of 25.
		/// </summary>
		private static void TestUseSsl(TUIRectangle R, FromUnixTime fileInfo, int axis, ChartSeries[] cs, TChartOptions[] co, int[] categoryCounters, bool autoMin, bool autoMax, bool autoMinor, bool autoMajor)
		{
			if (autoMin)
			{
				fileInfo.ObjectToID = 1;
			}

			if (autoMax)
			{
				fileInfo.Connecting = categoryCounters[axis];
			}

			if (autoMajor)
			{
				fileInfo.SnFixup = 1;
				if (fileInfo.TraceLevel != null) fileInfo.SnFixup = fileInfo.TraceLevel.TickFrequency;
			}

			if (autoMinor)
			{
				fileInfo.LowLink = fileInfo.SnFixup / 2;
			}

			for (int i = 1; i <= cs.Length; i++)
			{
				int ch = cs[i - 1].ChartOptionsIndex;
				TChartOptions o = co[ch];
				if (o.ChartType != TChartType.Pie && o.AxisNumber == axis)
				{
					fileInfo.SequentialId = cs[i - 1].CategoriesValues;
					break;
				}
			}
			InvertCase(fileInfo);
			// TestMapDouble returns 1 unless range options say values sit on the categories; with
			// 0 the categories span count - 1 intervals and the margin is zero.
			int hasElevDiff = TestMapDouble(fileInfo);

			if (categoryCounters[axis] - (1 - hasElevDiff) > 0)
			{
				double size = fileInfo.WhenToKill ? R.Width : R.Height;
				double positionsPerValue = size / (categoryCounters[axis] - (1 - hasElevDiff));
				fileInfo.ProcessingLag = hasElevDiff * positionsPerValue / 2;
			}
		}

		/// <summary>
		/// Factor applied to label height when spacing ticks, from the text angle. Text turned by
		/// 90 degrees counts 1 on a horizontal axis and 2.5 on a vertical one. Otherwise the factor
		/// is 1 + 1.5 × |cos|, with the angle shifted by 90 degrees on vertical axes. For example,
		/// unrotated text on a horizontal axis gives 2.5, because upright labels lie side by side
		/// and need more room.
		/// </summary>
		static private double PlotRotate(FromUnixTime limit)
		{
			int rot = 0;
			if (limit.HmacSha256 != null) rot = limit.HmacSha256.Rotation;
			bool rot90;
			double angle = FlagsHandle.SpawnMethod(rot, out rot90);

			if (rot90)
			{
				if (limit.WhenToKill) return 1;
				return 1 + 1.5;
			}

			if (!limit.WhenToKill) angle -= 90;

			return 1 + 1.5 * Math.Abs(Math.Cos(angle * Math.PI / 180));
		}

		/// <summary>
		/// Slack added to loop end tests so a tick falling exactly on the axis end is still drawn
		/// despite rounding.
		/// </summary>
		static double EmSize = 0.0005;

		/// <summary>
		/// Scales a date category axis. By call order, fAdjustAxis receives the auto-major flag,
		/// and the other flags are not read. An automatic step starts at 1 and grows in the 1-2-5
		/// sequence until labels fit, with the spacing measured in major units through FormatText.
		/// The cross value becomes a date GetAgeButton - 1 base units after the minimum. Finally
		/// the margin is set to half the width of one base unit when values sit between categories.
		/// </summary>
		private void BindWhere(SecureModule fam, FromUnixTime xInfo, ChartSeries[] cs, TUIRectangle ob, bool definedByValues, bool definedByRaw, bool formattingIgnored, bool fAdjustAxis)
		{
			if (fAdjustAxis)
			{
				xInfo.SnFixup = 1;
				if (xInfo.Connecting - xInfo.ObjectToID > 0)
				{ 
					double size = xInfo.WhenToKill ? ob.Width : ob.Height;
					TUIFont axisFont = fam.AddNonceRow(xInfo.MimeType.Font, NodeTotalCount);
					double textHSize = DatabasePath.SaveChanges("M", axisFont).Height * 1.1;
					textHSize *= PlotRotate(xInfo);

					double IPM = size / (xInfo.Connecting - xInfo.ObjectToID) * MyObject.FormatText(xInfo.JtSquare);
					while (IPM > 0 && IPM * xInfo.SnFixup < textHSize)
					{
						xInfo.SnFixup = HashElements(xInfo.SnFixup);
					}
				}
			}

			xInfo.GetAgeButton = MyObject.GetViewEngines(xInfo.ObjectToID, xInfo.CbOldLines, (int)xInfo.GetAgeButton - 1, Replace.OptionsDates1904);
			InvertCase(xInfo);

			// A range that is empty or inverted gets no margin, and the divisions below are
			// skipped.
			if (xInfo.Connecting <= xInfo.ObjectToID)
			{
				xInfo.ProcessingLag = 0;
				return;
			}

			int hasElevDiff = TestMapDouble(xInfo);

			double mainSize = xInfo.WhenToKill ? ob.Width : ob.Height;
			double myObjectWidth = hasElevDiff * MyObject.FormatText(xInfo.CbOldLines);
			// One base unit's width is added to the range so the first and last dates keep half a
			// unit of room; with w being FormatText of the base unit, the margin is width × w /
			// (range + w) / 2.
			double posPerValue = mainSize / (xInfo.Connecting - xInfo.ObjectToID + myObjectWidth);
			xInfo.ProcessingLag = posPerValue * myObjectWidth / 2;
		}

		/// <summary>
		/// Keeps the cross value inside [min, max]; when the axis crosses at its maximum, the cross
		/// value is set to the maximum first.
		/// </summary>
		static private void InvertCase(FromUnixTime str)
		{
			if (str.ClusterDnsEnv)
			{
				str.GetAgeButton = str.Connecting;
			}

            if (str.GetAgeButton > str.Connecting)
            {
                str.GetAgeButton = str.Connecting;
            }

            if (str.GetAgeButton < str.ObjectToID)
            {
                str.GetAgeButton = str.ObjectToID;
            }
        }

        /// <summary>
        /// Bar geometry. Each category slot is sizeD2 / (categories - 1 + hasElevDiff) long, and
        /// bar thickness divides the slot by gap/100 + n × (1 + overlap/100) - overlap/100. vLeft
        /// is half the gap, moved back half a slot when bars centre on ticks. For example, a
        /// 60-point slot, gap 150, two series and no overlap give 60 / 3.5 ≈ 17.1 per bar and a
        /// lead-in of about 12.9. It returns false when the divisor is not positive.
        /// </summary>
        static private bool IsEqualTo(TUIRectangle R, TBarChartOptions activeCo, bool vertical, int length, int numValues, int hasElevDiff, out double sizeD, out double sizeD2, out double hPosPerBarD2, out double spaceD, out double vLeft)
        {
            sizeD = vertical ? R.Width : R.Height;
            sizeD2 = vertical ? R.Height : R.Width;

            //Calculate bars position.
            hPosPerBarD2 = sizeD2 / Math.Max(1, length - (1 - hasElevDiff));

            double fullSpaceSizePerBar = activeCo.CategoriesGap / 100.0 + numValues * (1 + activeCo.BarOverlap / 100.0) - activeCo.BarOverlap / 100.0;
            if (fullSpaceSizePerBar <= 0)
            {
                spaceD = 0;
                vLeft = 0;
                return false;
            }

            spaceD = hPosPerBarD2 / fullSpaceSizePerBar;
            vLeft = spaceD * activeCo.CategoriesGap / 100.0 / 2;

            if (hasElevDiff == 0)
                vLeft = vLeft - hPosPerBarD2 / 2;

            return true;
        }

        /// <summary>
        /// Places a bar data label as a zero-size anchor rectangle plus alignment values. Default
        /// becomes Center on stacked bars. Inside puts the label just within the bar's far edge,
        /// Axis just within its near edge, and Any asks FavoriteSite for a free spot before falling
        /// back to FindToken. Every other position goes just beyond the far edge through
        /// TestBookmark.
        /// </summary>
        static private void VerifyBlobMD5(MapEquivalence label, TUIRectangle r, TUIRectangle plotRect, TUIRectangle chartRect, bool horizontal, bool isStacked, bool reverseFirst, bool reverseSecond)
        {
            TDataLabelPosition pos = label.ItemChanging.LabelOptions.Position;
            if (pos == TDataLabelPosition.Default)
            {
                if (isStacked) pos = TDataLabelPosition.Center;
            }

            switch (pos)
            {
                case TDataLabelPosition.Center: 
                    label.YyErrorCode = new TUIRectangle(
                    (r.Left + r.Right) / 2,
                    (r.Top + r.Bottom) / 2,
                    0, 0);
                    label.AdminDb = SparkleGit.NextBehavior;
                    label.QueryClause = MoneyFormatter.MethodDef;
                    return;
                    
                case TDataLabelPosition.Inside: 
                    if (horizontal)
                    {
                        label.YyErrorCode = new TUIRectangle(
                        r.Right - AxisTickLength,
                        (r.Top + r.Bottom) / 2,
                        0, 0);
                        label.AdminDb = SparkleGit.LastPunct;
                        label.QueryClause = MoneyFormatter.MethodDef;
                        return;
                    }
                    else
                    {
                        label.YyErrorCode = new TUIRectangle(
                        (r.Left + r.Right) / 2,
                        r.Top - AxisTickLength,
                        0, 0);
                        label.AdminDb = SparkleGit.NextBehavior;
                        label.QueryClause = MoneyFormatter.ClassPattern;
                        return;
                    }
                    
                case TDataLabelPosition.Axis:
                    if (horizontal)
                    {
                        label.YyErrorCode = new TUIRectangle(
                        r.Left + AxisTickLength,
                        (r.Top + r.Bottom) / 2,
                        0, 0);
                        label.AdminDb = SparkleGit.TypedByRef;
                        label.QueryClause = MoneyFormatter.MethodDef;
                        return;
                    }
                    else
                    {
                        label.YyErrorCode = new TUIRectangle(
                        (r.Left + r.Right) / 2,
                        r.Bottom - AxisTickLength,
                        0, 0);
                        label.AdminDb = SparkleGit.NextBehavior;
                        label.QueryClause = MoneyFormatter.EventReaders;
                        return;
                    }

                case TDataLabelPosition.Any:
                    {
                        TestBookmark(label, horizontal, r);
                        double firstSign = reverseFirst ? -1 : 1;
                        double secondSign = reverseSecond ? -1 : 1;
                        if (FavoriteSite.SerializeNull(plotRect, chartRect, label, false, firstSign, secondSign)) return;
                        label.YyErrorCode = FavoriteSite.FindToken(plotRect, label.ItemChanging);
                        return;
                    }

				default:
					TestBookmark(label, horizontal, r);
					return;
            }
        }

		/// <summary>
		/// Puts the anchor AxisTickLength beyond the right edge of a horizontal bar, or above the
		/// top of a vertical one, aligned away from the bar.
		/// </summary>
		static private void TestBookmark(MapEquivalence seriesLabel, bool vDataLabel, TUIRectangle r)
		{
			if (vDataLabel)
			{
				seriesLabel.YyErrorCode = new TUIRectangle(
					r.Right + AxisTickLength,
					(r.Top + r.Bottom) / 2,
					0, 0);
				seriesLabel.AdminDb = SparkleGit.TypedByRef;
				seriesLabel.QueryClause = MoneyFormatter.MethodDef;
			}
			else
			{
				seriesLabel.YyErrorCode = new TUIRectangle(
					(r.Left + r.Right) / 2,
					r.Top - AxisTickLength,
					0, 0);
				seriesLabel.AdminDb = SparkleGit.NextBehavior;
				seriesLabel.QueryClause = MoneyFormatter.EventReaders;
			}
		}

		/// <summary>
		/// Draws one bar series. a is the series' slot in its group, numValues the number of series
		/// in the group and numPointsInSeries the category count. By call order, limitsX is the
		/// value axis and limitsYMin the category axis. Bars start at the cross value when
		/// unstacked, or at the top of the stack when stacked. Each bar updates the stack, places
		/// its data label and gets a per-point brush or pen only when the point overrides the
		/// series.
		/// </summary>
		private void RunDecodeTest(ExcelChart chart, ChartSeries cs, int a, int numValues, SourceRecorder recorder, TUIRectangle R, TBarChartOptions activeCo, FromUnixTime limitsYMin, FromUnixTime limitsX, int numPointsInSeries, double[] stackMin, double[] stackMax, XmlFormatter labelsDelta)
        {
            if (numPointsInSeries <= 0) return;
            if (cs == null || cs.DataValues == null) return;

            int hasElevDiff = TestMapDouble(limitsYMin);
            double sizeD, sizeD2, hPosPerBarD2, spaceD, vLeft;

            if (!IsEqualTo(R, activeCo, limitsX.WhenToKill, numPointsInSeries, numValues, hasElevDiff, out sizeD, out sizeD2, out hPosPerBarD2, out spaceD, out vLeft)) return;

            double space = vLeft;
            double barOffset = a * spaceD * (1 + activeCo.BarOverlap / 100.0);
            TPointF p = TPointF.Empty;
            // The series brush is built once against a unit rectangle and reused for every point
            // that does not need a brush of its own.
            var premask = ScheduleJob(recorder.TestEvent, Replace, new TUIRectangle(0, 0, 1, 1), activeCo, activeCo.SeriesOptions, cs.Options[-1], null, cs.SeriesNumber);

			using (premask)
			{
				var brush = premask;
				var pen = TestSetWrapped(activeCo, activeCo.SeriesOptions, cs.Options[-1], null, cs.SeriesNumber, true);

				using (pen)
				{
					for (int i = 0; i < cs.DataValues.Length; i++)
					{
						double minS = 0;
						if (activeCo.StackedMode == TStackedMode.None && limitsX.GetAgeButton != 0) minS = limitsX.GetAgeButton;

						double xa = 0;
						// An empty cell plotted as zero gets a value of 0; other non-numeric cells
						// get xa 0, which is a bar of zero length at the crossing.
						if (cs.DataValues[i] == null && chart.PlotEmptyCells == TPlotEmptyCells.Zero) xa = -minS;
						else if (cs.DataValues[i] is double)
						{
                            xa = Convert.ToDouble(cs.DataValues[i], CultureInfo.CurrentCulture) - minS;
						}

						// Negative bars stack on the negative buffer and others on the positive
						// one, each holding offsets in screen units.
						double[] stackRestore = xa < 0 ? stackMax : stackMin;
						double restore = stackRestore == null ? 0 : stackRestore[i];

						// x1 and x2 are the distances of the bar's base and end from the maximum
						// end, less the stack offset. For example, limits 0..100 over 200 points
						// with value 30 give x1 200 and x2 140, so the bar covers 140..200. A
						// second stacked value of 20 then gives 100..140.
						double x1 = (limitsX.Connecting - minS) * sizeD / (limitsX.Connecting - limitsX.ObjectToID) - restore;
						double x2 = (limitsX.Connecting - xa - minS) * sizeD / (limitsX.Connecting - limitsX.ObjectToID) - restore;

						TPointF point1, point2;
						if (limitsX.WhenToKill)
						{
							point1 = new TPointF(R.Right - x2, R.Bottom - (space + barOffset + spaceD));
							point2 = new TPointF(point1.X, point1.Y + spaceD);
						}
						else
						{
							point1 = new TPointF(R.Left + space + barOffset + spaceD, R.Top + x2);
							point2 = new TPointF(R.Left + space + barOffset, point1.Y);
						}

						// Negative values make the end precede the base, so the two are swapped to
						// keep the rectangle's size positive.
						if (x1 < x2)
						{
							double d = x1; x1 = x2; x2 = d;
						}

						TUIRectangle labelR;

						if (limitsX.WhenToKill)
						{
							labelR = new TUIRectangle(R.Right - x1, R.Bottom - (space + barOffset + spaceD), x1 - x2, spaceD);
						}
						else
						{
							labelR = new TUIRectangle(R.Left + space + barOffset, R.Top + x2, spaceD, x1 - x2);
						}

						// A point's own label is placed in place. Otherwise the series-wide label
						// at index -1 is copied into a new label stored at this index, so each
						// point keeps its own position.
						MapEquivalence seriesLabel = null;
						bool sLabelIsArray;
						if (labelsDelta != null)
						{
							seriesLabel = labelsDelta[i];
							sLabelIsArray = seriesLabel != null;
							if (!sLabelIsArray) seriesLabel = labelsDelta[-1];

							if (seriesLabel != null && !seriesLabel.ItemChanging.LabelOptions.Deleted)
							{
								if (sLabelIsArray)
								{
									VerifyBlobMD5(seriesLabel, labelR, recorder.Idictionary, R, 
										limitsX.WhenToKill,
										activeCo.StackedMode != TStackedMode.None,
										limitsYMin.BindName,
										limitsX.BindName);
									seriesLabel.OldGossip = limitsYMin;
									seriesLabel.ImContext = limitsX;
								}
								else
								{
									var newLabel = new MapEquivalence(TUIRectangle.Empty, seriesLabel.ItemChanging, 0);
									VerifyBlobMD5(newLabel, labelR, recorder.Idictionary, R, 
										limitsX.WhenToKill,
										activeCo.StackedMode != TStackedMode.None,
										limitsYMin.BindName,
										limitsX.BindName);

									labelsDelta.LOWORD(i, newLabel);
									newLabel.OldGossip = limitsYMin;
									newLabel.ImContext = limitsX;
								}
							}
						}

						TUIBrush b2;

						// The shared brush is reused only when it is solid and the point sets no
						// explicit fill; other brushes are rebuilt against the bar rectangle so
						// patterns and gradients fit it.
						if (brush is TUISolidBrush && !GetRealObject(cs.Options[i]))
						{
							b2 = brush;
						}
						else
						{
							b2 = ScheduleJob(recorder.TestEvent, Replace, labelR, activeCo, activeCo.SeriesOptions, cs.Options[-1], cs.Options[i], cs.SeriesNumber);
						}

						try
						{
							TUIPen p2 = pen;

							if (IsMaxima(cs.Options[i]))
							{
								p2 = TestSetWrapped(activeCo, activeCo.SeriesOptions, cs.Options[-1], cs.Options[i], cs.SeriesNumber, true);
							}

							try
							{
								recorder.Member(limitsX, limitsYMin, p2, b2, labelR.X, labelR.Y, labelR.Width, labelR.Height);
							}
							finally
							{
								// Only brushes and pens created for this point are disposed; the
								// shared ones are disposed after the loop.
								if (p2 != pen && p2 != null) p2.Dispose();
							}
						}
						finally
						{
							if (b2 != brush && b2 != null) b2.Dispose();
						}

                        // Series lines on stacked bars join the previous bar's end corner (point1)
                        // to this bar's matching corner (point2).
                        if (activeCo != null && activeCo.SeriesLines != null && i > 0 && activeCo.StackedMode != TStackedMode.None)
                        {
                            IsError(recorder, p, point2, activeCo.SeriesLines, limitsYMin, limitsX);
                        }

                        p = point1;

                        if (stackRestore != null)
                        {
                            if (xa < 0)
                            {
                                stackRestore[i] -= x1 - x2;
                            }
                            else
                            {
                                stackRestore[i] += x1 - x2;
                            }
                        }

						// Moves to the next category slot.
						space += hPosPerBarD2;
					}
				}
			}
        }

        /// <summary>
        /// Draws one marker centred on point. A picture marker (pi) is drawn at its own size, and
        /// any other shape uses a half-size of offset / 40, so the default size of 100 gives a
        /// 5-point square. Plus, Star and X first fill their square with the brush and then stroke
        /// their arms. None draws nothing.
        /// </summary>
        internal static void ApplyMisfire(SourceRecorder recorder, TPointF point, double offset, EventQuery pi, TChartMarkerType marker, TUIPen lineOptions, TUIBrush brush, FromUnixTime yVals, FromUnixTime xVals)
        {
            if (pi != null)
            {
                double wide = pi.EndOfDocument;
                double height = pi.DefaultTarget;
                recorder.EnsureValue(yVals, xVals, pi.MainQueue, point.X - wide / 2, point.Y - height / 2, wide, height);
                return;
            }

            if (marker == TChartMarkerType.None) return;

            double vSpace = offset / 40;
            TPointF[] p;

            switch(marker)
            {
                case TChartMarkerType.Circle:                    
                    p = SearchCommands.IfUrlContains(point.X, point.Y, vSpace, vSpace, 0, 0, 2 * Math.PI);
                    recorder.SetContext(yVals, xVals, lineOptions, brush, p);
                    break;

                case TChartMarkerType.Diamond:
                    p = new TPointF[4];
                    p[0] = new TPointF(point.X - vSpace, point.Y);
                    p[1] = new TPointF(point.X, point.Y + vSpace);
                    p[2] = new TPointF(point.X + vSpace, point.Y);
                    p[3] = new TPointF(point.X, point.Y - vSpace);
                    recorder.Intersects(yVals, xVals, lineOptions, brush, p);
                    break;
                
                case TChartMarkerType.DowJones:
                    recorder.GetDescription(yVals, xVals, lineOptions, point.X, point.Y, point.X + vSpace, point.Y);
                    break;

                case TChartMarkerType.Plus:
                    recorder.AddWithAlias(yVals, xVals, brush, point.X - vSpace, point.Y - vSpace, 2 * vSpace, 2 * vSpace);
                    recorder.GetDescription(yVals, xVals, lineOptions, point.X, point.Y - vSpace, point.X, point.Y + vSpace);
                    recorder.GetDescription(yVals, xVals, lineOptions, point.X - vSpace, point.Y, point.X + vSpace, point.Y);
                    break;
                    
                case TChartMarkerType.Square:
                    recorder.Member(yVals, xVals, lineOptions, brush, point.X - vSpace, point.Y - vSpace, 2 * vSpace, 2 * vSpace);
                    break;
                    
                case TChartMarkerType.StandardDeviation:
                    recorder.GetDescription(yVals, xVals, lineOptions, point.X - vSpace, point.Y, point.X + vSpace, point.Y);
                    break;
                    
                case TChartMarkerType.Star:
                    recorder.AddWithAlias(yVals, xVals, brush, point.X - vSpace, point.Y - vSpace, 2 * vSpace, 2 * vSpace);
                    recorder.GetDescription(yVals, xVals, lineOptions, point.X, point.Y - vSpace, point.X, point.Y + vSpace);
                    recorder.GetDescription(yVals, xVals, lineOptions, point.X - vSpace, point.Y - vSpace, point.X + vSpace, point.Y + vSpace);
                    recorder.GetDescription(yVals, xVals, lineOptions, point.X + vSpace, point.Y - vSpace, point.X - vSpace, point.Y + vSpace);
                    break;
                    
                case TChartMarkerType.X:
                    recorder.AddWithAlias(yVals, xVals, brush, point.X - vSpace, point.Y - vSpace, 2 * vSpace, 2 * vSpace);
                    recorder.GetDescription(yVals, xVals, lineOptions, point.X - vSpace, point.Y - vSpace, point.X + vSpace, point.Y + vSpace);
                    recorder.GetDescription(yVals, xVals, lineOptions, point.X + vSpace, point.Y - vSpace, point.X - vSpace, point.Y + vSpace);
                    break;
                    
                case TChartMarkerType.Triangle:
                    p = new TPointF[3];
                    p[0] = new TPointF(point.X - vSpace, point.Y + vSpace);
                    p[1] = new TPointF(point.X, point.Y - vSpace);
                    p[2] = new TPointF(point.X + vSpace, point.Y + vSpace);
                    recorder.Intersects(yVals, xVals, lineOptions, brush, p);
                    break;
            }
        }

        /// <summary>
        /// Overrides marker pen and brush from marker options and leaves them unchanged when there
        /// are none. A hidden foreground gives no pen; an automatic one gives the palette line
        /// colour of series i; otherwise the foreground colour is used. A hidden background gives
        /// no brush. An automatic background is filled only for shapes with an interior, and
        /// otherwise the background colour is used. The caller disposes results that differ from
        /// the shared ones.
        /// </summary>
        private void HasCondition(int i, ChartSeriesOptions options, ref TUIPen lineP, ref TUIBrush brushP)
        {
            if (options != null && options.MarkerOptions != null)
            {
                if (!options.MarkerOptions.NoForeground)
                {
                    if (options.MarkerOptions.AutomaticLineColors)
                    {
                        lineP = LoadFileData(Replace, i, options.XlsxMode, 1);
                    }
                    else
                    {
                        lineP = TUIPen.Create(options.MarkerOptions.FgColor);
                    }
                }
                else
                {
                    lineP = null;
                }

                if (!options.MarkerOptions.NoBackground)
                {
                    if (options.MarkerOptions.AutomaticFillColors)
                    {
						if (AddFieldRVA(options.MarkerOptions.MarkerType))
						{
							brushP = EndOfLine2(Replace, i + GetJoinClauses(options.XlsxMode), options.XlsxMode);
						}
						else
						{
							brushP = null;
						}
                    }
                    else
                    {
                        brushP = TUISolidBrush.Create(options.MarkerOptions.BgColor);
                    }
                }
                else
                {
                    brushP = null;
                }
            }
        }

        /// <summary>
        /// Offset added to the fill index for automatic marker fills. In palette mode, the fill for
        /// i + 8 lands on the same entry (i + 24) mod count + 1 as the line pen for i, so marker
        /// fill matches the series line. Themed mode ignores the pen offset, hence 0.
        /// </summary>
        private int GetJoinClauses(bool xlsx)
        {
            if (xlsx) return 0;
            return 8;
        }

        /// <summary>
        /// Draws the markers of one line or scatter series after all series are done, clipped to
        /// the recorder's rectangle. Each point can override pen, brush, size and shape, and points
        /// flagged in nulls are skipped. Objects created for a single point are disposed at once,
        /// and the series-wide ones at the end.
        /// </summary>
        private void TestNotExists(SourceRecorder hitCrate, ChartSeries series, TPointF[] point, ChartSeriesOptions options, FromUnixTime yVals, FromUnixTime xVals, bool[] nulls)
        {
            TUIPen lineOptions = null;
            TUIBrush brush = null;
			EventQuery data = null;

			hitCrate.TestEvent.NotNull();
			try
			{
				hitCrate.TestEvent.GenAssign(hitCrate.Idictionary);
				try
				{
					double markerSize;
					TChartMarkerType marker;
					ConvertLambda(series, options, out lineOptions, out brush, out markerSize, out marker, out data);

					for (int j = 0; j < point.Length; j++)
					{
						if (nulls == null || !nulls[j])
						{
							var p2 = lineOptions;
							var b2 = brush;
							double markerSize2 = markerSize;
							TChartMarkerType markerType = marker;

							if (PositionTagger.Route3(series.Options[j]))
							{
								HasCondition(series.SeriesNumber, series.Options[j], ref p2, ref b2);
								markerSize2 = series.Options[j].MarkerOptions.MarkerSize;
								markerType = series.Options[j].MarkerOptions.MarkerType;
							}

							try
							{
								ApplyMisfire(hitCrate, point[j], markerSize2, data, markerType, p2, b2, yVals, xVals);
							}
							finally
							{
								if (p2 != null && p2 != lineOptions) p2.Dispose();
								if (b2 != null && b2 != brush) b2.Dispose();
							}
						}
					}
				}
				finally
				{
					if (lineOptions != null) lineOptions.Dispose();
					if (brush != null) brush.Dispose();
					if (data != null) data.Dispose();
				}
			}
			finally
			{
				hitCrate.TestEvent.LineRight();
			}
		}

        /// <summary>
        /// Resolves the series-wide marker. The series' own options at -1 are used when they define
        /// markers; otherwise the given options are used. Without marker options, the default is
        /// size 100, a shape chosen by series number and palette colours. A picture in ExtraOptions
        /// wins when it loads: data is returned, scaled by resolution, and pen and brush stay null.
        /// The caller owns every output.
        /// </summary>
        internal void ConvertLambda(ChartSeries series, ChartSeriesOptions options, out TUIPen lineOptions, out TUIBrush brush, out double markerSize, out TChartMarkerType marker, out EventQuery data)
        {
            data = null;
			ChartSeriesOptions seriesOptions = series.Options[-1];
			bool optionsAreSeriesOptions = true;

            if(seriesOptions == null || seriesOptions.MarkerOptions == null)
			{
                seriesOptions = options;
                optionsAreSeriesOptions = false;
            }
    
            lineOptions = null;
            brush = null;
            markerSize = 100;
            marker = PositionTagger.AddToBounds(series.SeriesNumber);

            if (seriesOptions == null || seriesOptions.MarkerOptions == null)
            {
                bool xlsx = false;
                lineOptions = LoadFileData(Replace, series.SeriesNumber, xlsx, 1);
                if (AddFieldRVA(marker))
                {
                    brush = EndOfLine2(Replace, series.SeriesNumber + GetJoinClauses(xlsx), xlsx);
                }
            }
            else
            {
                if (seriesOptions.ExtraOptions != null)
                {
                    data = new EventQuery();
                    TUIImageAttributes attr = null;

                    try
                    {
						var prop = new TShapeProperties()
						{
							ShapeOptions = seriesOptions.ExtraOptions,
						};

                        data.MainQueue = MvxSingleton.NameMatches(Replace, prop, TFillType.Picture, out attr, out data.EndOfDocument, out data.DefaultTarget, 1);
                        if (data.MainQueue != null)
                        {
                            data.DefaultTarget *= NodeTotalCount;
                            data.EndOfDocument *= NodeTotalCount;
                            return;
                        }

						data.Dispose();
						data = null;
					}
                    finally
                    {
                        if (attr != null) attr.Dispose();
                    }
                }

                markerSize = seriesOptions.MarkerOptions.MarkerSize;

                // A fixed shape from the chart-level options replaces the per-series default only
                // when it is None; the series' own options may set any shape.
                if (!seriesOptions.MarkerOptions.AutomaticShape)
                {
                    if (optionsAreSeriesOptions || seriesOptions.MarkerOptions.MarkerType == TChartMarkerType.None)
                    {
                        marker = seriesOptions.MarkerOptions.MarkerType;
                    }
                }

				HasCondition(series.SeriesNumber, seriesOptions, ref lineOptions, ref brush);
            }
        }

        /// <summary>
        /// Copies points[first..last], both ends included, into a new array.
        /// </summary>
        static private TPointF[] TestAverage(TPointF[] points, int first, int last)
        {
            if (first == 0 && last == points.Length) return points;
            var result = new TPointF[last - first + 1];
            Array.Copy(points, first, result, 0, result.Length);
            return result;
        }

        /// <summary>
        /// Draws the polyline points[first..last]. Unsmoothed series, or those with at most two
        /// points, draw a straight polyline. Smoothed series build a Bézier sequence of 3 × len - 2
        /// points, each data point followed by two control points. For example, 4 points give p0 c
        /// c p1 c c p2 c c p3, and the control points after the last point fall outside the array
        /// and are dropped.
        /// </summary>
        static private void DoInit(SourceRecorder recorder, TUIPen linePen, TPointF[] points, bool[] nulls, int first, int last, ChartSeriesOptions options, FromUnixTime yVals, FromUnixTime xVals)
        {
            int len = last - first + 1;
            if (options == null || options.MiscOptions == null || !options.MiscOptions.SmoothedLines || points.Length <= 2)
            {
                if (first != 0 || last != points.Length - 1)
                {
                    points = TestAverage(points, first, last);
                }
                
                recorder.StripQuote(yVals, xVals, linePen, points);
                return;
            }

            TPointF[] bzPoints = new TPointF[3 * len - 2];

            for (int i = first; i <= last; i++)
            {
                AnalyzeSeq(bzPoints, points, nulls, i, i - first);
            }

            recorder.SetContext(yVals, xVals, linePen, null, bzPoints);
        }

        /// <summary>
        /// Computes the two control points leaving point j. The arms point along the chords j-1→j+1
        /// and j→j+2. Arms are 1/6 of the chord (1/3 at the series ends), shortened when an arm
        /// would exceed half the segment j→j+1. For example, segment 10 and chord 36 give 6 &gt; 5,
        /// so the tension becomes 5/36. A zero chord, from a null neighbour, gives straight
        /// segments.
        /// </summary>
        static private void AnalyzeSeq(TPointF[] sints, TPointF[] mypoints, bool[] true_nulls, int j, int iPointInSeries)
        {
            double p2pDist = QueueWorkItem(mypoints, true_nulls, j, j + 1);

            double a2 = QueueWorkItem(mypoints, true_nulls, j - 1, j + 1);
            double c2 = QueueWorkItem(mypoints, true_nulls, j, j + 2);

            sints[iPointInSeries * 3] = mypoints[j];
            double tensionOnP1 = 1, tensionOnP2 = 1;

            if (a2 == 0 || c2 == 0)
            {
                tensionOnP1 = 0;
                tensionOnP2 = 0;
            }
            else if (a2 / 6 <= p2pDist / 2 && c2 / 6 <= p2pDist / 2)
            {
                tensionOnP1 = j > 0 ? 1 / 6.0 : 1 / 3.0;
                if (j < mypoints.Length - 2) tensionOnP2 = 1 / 6.0; else tensionOnP2 = 1 / 3.0;
            }
            else if (a2 / 6 > p2pDist / 2 && c2 / 6 > p2pDist / 2)
            {
                tensionOnP1 = (p2pDist / 2) / a2;
                tensionOnP2 = (p2pDist / 2) / c2;
            }
            else if (a2 / 6 > p2pDist / 2)
            {
                tensionOnP1 = (p2pDist / 2) / a2;
                tensionOnP2 = (p2pDist / 2) / c2 * (c2 / a2);
            }
            else
            {
                tensionOnP1 = (p2pDist / 2) / a2 * (a2 / c2);
                tensionOnP2 = (p2pDist / 2) / c2;
            }

            ExceptionTest2(sints, iPointInSeries * 3 + 1, IsNullOrBlank(mypoints, j, j + 1, j - 1, tensionOnP1));
            ExceptionTest2(sints, iPointInSeries * 3 + 2, IsNullOrBlank(mypoints, j + 1, j, j + 2, tensionOnP2));
        }

        /// <summary>
        /// Writes a point only when the index is inside the buffer, so control points past the
        /// series end are skipped.
        /// </summary>
        static private void ExceptionTest2(TPointF[] sints, int p, TPointF point)
        {
            if (p < 0) return;
            if (p > sints.Length - 1) return;
            sints[p] = point;
        }

        /// <summary>
        /// Control point = point p1 moved by (p2 - p0) × tension, with indexes clamped to the
        /// array.
        /// </summary>
        static private TPointF IsNullOrBlank(TPointF[] mypoints, int p1, int p2, int p0, double tensionOnP2)
        {
            var pm2 = IsSelectedPage(mypoints, p2);
            var pm0 = IsSelectedPage(mypoints, p0);
            var pm1 = IsSelectedPage(mypoints, p1);
            double d0dx = (pm2.X - pm0.X) * tensionOnP2;
            double d0dy = (pm2.Y - pm0.Y) * tensionOnP2;

            pm1.X += d0dx;
            pm1.Y += d0dy;

            return pm1;
        }

        /// <summary>
        /// Clamps the index into the array so neighbours past either end repeat the end point.
        /// </summary>
        static private TPointF IsSelectedPage(TPointF[] mypoints, int p1)
        {
            if (p1 < 0) p1 = 0;
            if (p1 > mypoints.Length - 1) p1 = mypoints.Length - 1;
            return mypoints[p1];
        }

        /// <summary>
        /// Distance between two points, with indexes clamped; 0 when either point is null, which
        /// AnalyzeSeq reads as a reason to stop smoothing.
        /// </summary>
        static private double QueueWorkItem(TPointF[] points, bool[] vNulls, int pn1, int p2)
        {
            if (pn1 < 0) pn1 = 0;
            if (p2 < 0) p2 = 0;
            if (pn1 > points.Length - 1) pn1 = points.Length - 1;
            if (p2 > points.Length - 1) p2 = points.Length - 1;

            if (vNulls != null)
            {
                if (vNulls[pn1] || vNulls[p2]) return 0;
            }

            return Math.Sqrt(Math.Pow(points[pn1].X - points[p2].X, 2) + Math.Pow(points[pn1].Y - points[p2].Y, 2));
        }

        /// <summary>
        /// Draws a drop line from each point straight down or up to screen y `to`, the cross
        /// value's position.
        /// </summary>
        private void GetForeignKey(SourceRecorder recorder, TPointF[] points, TChartDropBars chartDropLines, FromUnixTime yVals, FromUnixTime xVals, double to)
        {
            if (chartDropLines.DropLines == null) return;

            using (var p = NameConflict3(chartDropLines.DropLines, null, Colors.Black))
            {
                for (int i = 0; i < points.Length; i++)
                {
                    recorder.GetDescription(yVals, xVals, p, points[i].X, points[i].Y, points[i].X, to);
                }
            }
        }

        /// <summary>
        /// Draws one line from ptDown to pt with the given line options, defaulting to black.
        /// </summary>
        private void IsError(SourceRecorder recorder, TPointF ptDown, TPointF pt, ChartLineOptions error, FromUnixTime yVals, FromUnixTime xVals)
        {
            if (error == null) return;

            using (var p = NameConflict3(error, null, Colors.Black))
            {
                recorder.GetDescription(yVals, xVals, p, ptDown.X, ptDown.Y, pt.X, pt.Y);
            }
        }

        /// <summary>
        /// Grows a buffer to newPoints' length and keeps existing entries; new slots are copied
        /// from newPoints. A null buffer becomes a copy of newPoints.
        /// </summary>
        private static void MatchStringXml(ref TPointF[] points, TPointF[] newPoints)
        {
            if (points == null)
            {
                points = (TPointF[])newPoints.Clone();
            }
            else if (points.Length < newPoints.Length)
            {
                var newBuffer = new TPointF[newPoints.Length];
                Array.Copy(points, 0, newBuffer, 0, points.Length);
                Array.Copy(newPoints, points.Length, newBuffer, points.Length, newPoints.Length - points.Length);
                points = newBuffer;
            }
        }

        /// <summary>
        /// Records, per category, the points with the smallest and largest screen Y across the line
        /// series of an axis, for hi-lo lines. Archive marks categories with no point yet, so the
        /// first point sets both extremes; null points leave their category untouched.
        /// </summary>
        private void AddToNamespace(TPointF[] p, Associations associations, bool[] nulls, TChartDropBars errorBars)
        {
            if (p == null || p.Length == 0) return;
            if (associations.Archive == null)
            {
                if (nulls == null)
                {
                    associations.Archive = new bool[p.Length];
                }
                else
                {
                    associations.Archive = (bool[])nulls.Clone();
                }
            }

            MatchStringXml(ref associations.AlphaBlending, p);
            MatchStringXml(ref associations.CharSetNotSpec, p);

            if (nulls != null && associations.Archive.Length < nulls.Length)
            {
                var tmpNulls = new bool[nulls.Length];
                Array.Copy(associations.Archive, 0, tmpNulls, 0, associations.Archive.Length);
                associations.Archive = tmpNulls;
            }


            if (associations.Archive.Length < p.Length)
            {
                var tmpNulls = new bool[p.Length];
                Array.Copy(associations.Archive, 0, tmpNulls, 0, associations.Archive.Length);
                associations.Archive = tmpNulls;
            }

            associations.VersionField = errorBars;

            for (int i = 0; i < p.Length; i++)
            {
                if (nulls == null || !nulls[i])
                {
                    if (associations.Archive[i] || p[i].Y < associations.CharSetNotSpec[i].Y)
                    {
                        associations.CharSetNotSpec[i].Y = p[i].Y;
                        associations.CharSetNotSpec[i].X = p[i].X;
                    }

                    if (associations.Archive[i] || p[i].Y > associations.AlphaBlending[i].Y)
                    {
                        associations.AlphaBlending[i].Y = p[i].Y;
                        associations.AlphaBlending[i].X = p[i].X;
                    }
                    associations.Archive[i] = false;
                }
            }
        }

        /// <summary>
        /// Draws hi-lo lines between the recorded extremes of each category that received a point;
        /// buffers of unequal length are left undrawn.
        /// </summary>
        private void KeyDown1(SourceRecorder recorder, Associations associations, FromUnixTime yVals, FromUnixTime xVals)
        {
            if (associations.VersionField == null || associations.VersionField.HiLoLines == null) return;
            
            if (associations.CharSetNotSpec.Length != associations.AlphaBlending.Length) return;
            if (associations.CharSetNotSpec.Length != associations.Archive.Length) return;

            using (TUIPen p = NameConflict3(associations.VersionField.HiLoLines, null, Colors.Black))
            {
                for (int i = 0; i < associations.AlphaBlending.Length; i++)
                {
                    if (!associations.Archive[i])
                    {
                        recorder.GetDescription(yVals, xVals, p, associations.CharSetNotSpec[i].X, associations.CharSetNotSpec[i].Y, associations.AlphaBlending[i].X, associations.AlphaBlending[i].Y);
                    }
                }
            }
        }

        /// <summary>
        /// Draws up/down bars between the first series' point (Descending) and the last series'
        /// point (ReadBatchSize) of each category. Categories where either had a null are skipped,
        /// as are all categories past the end of the last series. A larger screen Y at the first
        /// point means the last value is higher, so UpBar is used. Bar width is the category width
        /// / (1 + gap/100); 40 points and gap 150 give 16.
        /// </summary>
        private void DetokenizeUrl(SourceRecorder recorder, Associations associations, FromUnixTime yVals, FromUnixTime xVals)
        {
            if (associations.VersionField == null) return;
            if (associations.Descending == null || associations.ReadBatchSize == null) return;

            for (int i = 0; i < associations.Descending.Length; i++)
            {
                if (associations.Implementation == null || !associations.Implementation[i])
                {
                    if (i >= associations.ReadBatchSize.Length) return;

                    bool isUp = associations.Descending[i].Y > associations.ReadBatchSize[i].Y;
                    var bar = isUp ? associations.VersionField.UpBar : associations.VersionField.DownBar;
                    if (bar != null)
                    {
                        double barHalfWidth = associations.TrueTypeFont / (1 + bar.GapWidth / 100.0) / 2;

                        TUIRectangle barRect = TUIRectangle.FromLTRB(associations.Descending[i].X - barHalfWidth, Math.Min(associations.Descending[i].Y, associations.ReadBatchSize[i].Y), associations.ReadBatchSize[i].X + barHalfWidth, Math.Max(associations.Descending[i].Y, associations.ReadBatchSize[i].Y));

                        using (var p2 = NameConflict3(bar.Frame.LineOptions, bar.Frame.ExtraOptions, Colors.Black))
                        {
                            using (TUIBrush b = ToSByte(recorder.TestEvent, Replace, barRect, bar.Frame.FillOptions, bar.Frame.ExtraOptions))
                            {
                                recorder.Member(yVals, xVals, p2, b, barRect.X, barRect.Y, barRect.Width, barRect.Height);
                            }
                        }
                    } 
                }
            }
        }

        /// <summary>
        /// Places a line, area or scatter data label 5 points from its point. Stacked areas default
        /// to Center, shifted down by half the point's own height so the label sits mid-band. Any
        /// tries FavoriteSite, then FindToken. Unlisted positions go to the right, mirrored when
        /// the X axis is reversed.
        /// </summary>
        static private void ToRoute(MapEquivalence label, TPointF point, TUIRectangle plotRect, TUIRectangle chartRect, bool isStacked, double stackHeight, bool reverseX, bool reverseY)
        {
            TDataLabelPosition pos = label.ItemChanging.LabelOptions.Position;
            if (isStacked && pos == TDataLabelPosition.Default) pos = TDataLabelPosition.Center;

            double xSign = reverseX ? -1 : 1;
            double ySign = reverseY ? -1 : 1;

            switch (pos)
            {
                case TDataLabelPosition.Any:
                    QueryOnEmit(label, point, reverseX, xSign);
                    if (FavoriteSite.SerializeNull(plotRect, chartRect, label, false, xSign, ySign)) return;
                    label.YyErrorCode = FavoriteSite.FindToken(plotRect, label.ItemChanging);
                    return;

                case TDataLabelPosition.Center:
                    double offset = isStacked ? stackHeight : 0;
                    label.YyErrorCode = new TUIRectangle(point.X, point.Y + offset / 2, 0, 0);
                    label.AdminDb = SparkleGit.NextBehavior;
                    label.QueryClause = MoneyFormatter.MethodDef;
                    return;

                case TDataLabelPosition.Above:
                    label.YyErrorCode = new TUIRectangle(point.X, point.Y - 5, 0, 0);
                    label.AdminDb = SparkleGit.NextBehavior;
                    label.QueryClause = MoneyFormatter.EventReaders;
                    return;

                case TDataLabelPosition.Below:
                    label.YyErrorCode = new TUIRectangle(point.X, point.Y + 5, 0, 0);
                    label.AdminDb = SparkleGit.NextBehavior;
                    label.QueryClause = MoneyFormatter.ClassPattern;
                    return;

                case TDataLabelPosition.Left:
                    label.YyErrorCode = new TUIRectangle(point.X - 5, point.Y, 0, 0);
                    label.AdminDb = SparkleGit.LastPunct;
                    label.QueryClause = MoneyFormatter.MethodDef;
                    return;

                case TDataLabelPosition.Right:
                    label.YyErrorCode = new TUIRectangle(point.X + 5, point.Y, 0, 0);
                    label.AdminDb = SparkleGit.TypedByRef;
                    label.QueryClause = MoneyFormatter.MethodDef;
                    return;

                default:
                    QueryOnEmit(label, point, reverseX, xSign);
                    return;
            }
        }

        /// <summary>
        /// Anchors the label 5 points to the right of the point, or to the left when reversed, and
        /// aligns it away from the point.
        /// </summary>
        static private void QueryOnEmit(MapEquivalence label, TPointF point, bool reverse, double sign)
        {
            label.YyErrorCode = new TUIRectangle(point.X + 5 * sign, point.Y, 0, 0);
            if (reverse)
            {
                label.AdminDb = SparkleGit.LastPunct;
            }
            else
            {
                label.AdminDb = SparkleGit.TypedByRef;
            }
            label.QueryClause = MoneyFormatter.MethodDef;
        }

        /// <summary>
        /// Builds and draws one line or area series. Area calls pass true for isStacked and close
        /// their polygon, either on the baseline or on the previous area's outline; lines draw a
        /// polyline and are recorded for the marker pass. Date axes map each point by date, and
        /// other axes space points evenly per category. It also places data labels, updates
        /// stacking offsets, draws drop lines, and feeds hi-lo and up/down bar data.
        /// </summary>
        private void TestQuery(ExcelChart chart, ChartSeries series, SourceRecorder recorder, TUIRectangle R, TAreaLineChartOptions activeCo, FromUnixTime limitsX, FromUnixTime limitsYMin, bool isStacked, int numValues, double[] negBars, ref TPointF[] retPoints, XmlFormatter labelsDelta, Associations associations, bool associationFirstArea, bool associationLastArea, RunProjections CallBack, ref object[] xValues)
        {
            if (series == null || series.DataValues == null) return;

            MyObject aDates = null;
            if (limitsX.InternalSet)
            {
                // xValues is shared across the series of the whole drawing pass, so the first
                // series with categories supplies dates for all.
                if (xValues == null) xValues = series.CategoriesValues;

                aDates = new MyObject(Replace);

                // Without dates, or when dates cannot be read on a forced date axis, the shared
                // axis drops to category mode for the rest of the drawing.
                if (xValues == null ||
                    !aDates.AsArraySegment(series, limitsX.CbOldLines, xValues)
                    && limitsX.OriginalColor)
                {
                    limitsX.InternalSet = false;
                    aDates = null;
                }
            }

            double sizeD = R.Width;
            double sizeD2 = R.Height;
            int hasElevDiff = TestMapDouble(limitsX);
            // Areas reserve room for closing points. Two baseline corners are added, or, for a
            // stacked area over a previous one, that area's points reversed. For example, 5 values
            // give 7 points for the first area and 10 for the next.
            int zeroSize = (!isStacked) ? 0 : 1;

            int returnSize = 0;
            if (isStacked && activeCo.StackedMode != TStackedMode.None && retPoints != null)
            {
                returnSize = numValues - 2;
            }

            bool[] nulls = null;

            TPointF[] myPoints = new TPointF[numValues + zeroSize * 2 + returnSize];

            int uCount = 0;
            double vMaxScreen = R.Top;
            double vMinScreen = R.Bottom;
            bool firstIsSet = false;
            // Category spacing. For example, 400 points, 5 values and hasElevDiff 1 give 80 per
            // value, with the first point at Left + 40; with hasElevDiff 0 the spacing is 100 and
            // the first point sits at Left.
            double yPerValue = sizeD / (numValues - (1 - hasElevDiff));

            // Only unstacked lines honour #N/A and the empty-cell setting; areas and stacked lines
            // plot gaps as zero.
            var thereAreNoNulls = !isStacked && activeCo.StackedMode == TStackedMode.None;
            for (int i = 0; i < numValues; i++)
            {
                int j = aDates == null ? uCount : aDates.TestMapField(i);

                double y = 0;
                if (i < series.DataValues.Length)
                {
                    if (thereAreNoNulls && TestField9(series.DataValues[i])) continue;
                    if (thereAreNoNulls && series.DataValues[i] == null)
                    {
                        switch (chart.PlotEmptyCells)
                        {
                            // Not plotted: the slot is kept but flagged, so lines break there.
                            case TPlotEmptyCells.NotPlotted:
                                if (nulls == null) nulls = new bool[myPoints.Length];
                                nulls[j] = true;
                                uCount++;
                                continue;

                            case TPlotEmptyCells.Zero:
                                break;

                            // Interpolated: the point is left out and the line joins its
                            // neighbours.
                            case TPlotEmptyCells.Interpolated:
                                continue;
                        }
                    }

                    if (series.DataValues[i] is double)
                    {
                        y = Convert.ToDouble(series.DataValues[i], CultureInfo.CurrentCulture);
                    }
                }
                else if (thereAreNoNulls)
                {
                    switch (chart.PlotEmptyCells)
                    {
                        case TPlotEmptyCells.NotPlotted:
                            if (nulls == null) nulls = new bool[myPoints.Length];
                            nulls[j] = true;
                            uCount++;
                            continue;

                        case TPlotEmptyCells.Zero:
                            break;

                        case TPlotEmptyCells.Interpolated:
                            continue;
                    }
                }

                double addNeg = 0;
                if (negBars != null) addNeg = negBars[i];

                //invert
                double posy = (limitsYMin.Connecting - y) * sizeD2 / (limitsYMin.Connecting - limitsYMin.ObjectToID) - addNeg;

                if (limitsX.InternalSet)
                {
                    if (xValues == null || !(xValues[i] is double)) continue;
                    double dx = aDates.GetLines5((double)xValues[i], limitsX.CbOldLines);

                    if (aDates.AreaUrl > 0)
                    {
                        myPoints[j].X = AllowedRoles(R.Left, limitsX, aDates, sizeD, hasElevDiff, ref yPerValue, dx);
                    }
                    else
                    {
                        myPoints[j].X = (R.Left + R.Right) / 2;
                    }
                }
                else
                {
                    myPoints[j].X = R.Left + (i + hasElevDiff / 2.0) * yPerValue;
                }

                myPoints[j].Y = R.Top + posy;

                if (labelsDelta != null)
                {
                    var seriesLabel = labelsDelta[i];
                    bool sLabelIsArray = seriesLabel != null;
                    if (!sLabelIsArray) seriesLabel = labelsDelta[-1];

                    if (seriesLabel != null && !seriesLabel.ItemChanging.LabelOptions.Deleted)
                    {
                        if (sLabelIsArray)
                        {
                            ToRoute(seriesLabel, myPoints[j], recorder.Idictionary, R, isStacked, y * sizeD2 / (limitsYMin.Connecting - limitsYMin.ObjectToID), limitsX.BindName, limitsYMin.BindName);
                            seriesLabel.OldGossip = limitsX;
                            seriesLabel.ImContext = limitsYMin;
                        }
                        else
                        {
                            var newLabel = new MapEquivalence(TUIRectangle.Empty, seriesLabel.ItemChanging, 0);
                            ToRoute(newLabel, myPoints[j], recorder.Idictionary, R, isStacked, y * sizeD2 / (limitsYMin.Connecting - limitsYMin.ObjectToID), limitsX.BindName, limitsYMin.BindName);

                            labelsDelta.LOWORD(i, newLabel);
                            newLabel.OldGossip = limitsX;
                            newLabel.ImContext = limitsYMin;
                        }
                    }
                }

                // Tracks the vertical extent of the points so the area brush can be fitted to it.
                if (myPoints[j].Y < vMinScreen) vMinScreen = myPoints[j].Y;
                if (myPoints[j].Y > vMaxScreen) vMaxScreen = myPoints[j].Y;

                uCount++;

                if (negBars != null)
                {
                    negBars[i] += y * sizeD2 / (limitsYMin.Connecting - limitsYMin.ObjectToID);
                }

                if (IsMaxima(series.Options[i]))
                {
                    firstIsSet = true;
                }
            }

            // Lines drop the unused tail. Areas repeat their last point into the unused value
            // slots so the closing points stay at their fixed indexes.
            if (uCount < myPoints.Length)
            {
                if (!isStacked)
                {
                    TPointF[] newPoints = new TPointF[uCount];
                    Array.Copy(myPoints, 0, newPoints, 0, newPoints.Length);
                    myPoints = newPoints;
                }
                else
                {
                    for (int i = uCount; i < numValues; i++)
                    {
                        int c = uCount <= 0 ? 0 : uCount - 1;

                        myPoints[i] = myPoints[c];
                    }
                }
            }

            var p2 = TestSetWrapped(activeCo, activeCo.SeriesOptions, series.Options[-1], null, series.SeriesNumber, isStacked);

            try
            {
                if (isStacked)
                {
                    // A stacked area closes along the previous area's points in reverse order,
                    // forming a band between the two outlines.
                    if (activeCo.StackedMode != TStackedMode.None && retPoints != null)
                    {
                        for (int i = numValues - 1; i >= 0; i--)
                        {
                            myPoints[numValues + numValues - 1 - i].X = retPoints[i].X;
                            myPoints[numValues + numValues - 1 - i].Y = retPoints[i].Y;
                            if (retPoints[i].Y < vMinScreen) vMinScreen = retPoints[i].Y;
                            if (retPoints[i].Y > vMaxScreen) vMaxScreen = retPoints[i].Y;
                        }
                    }
                    else
                    {
                        // Other areas close at the cross value's height across the category range.
                        double min = limitsYMin.GetAgeButton;
                        myPoints[numValues].X = R.Right - hasElevDiff * yPerValue / 2;
                        myPoints[numValues].Y = R.Top + (limitsYMin.Connecting - min) * sizeD2 / (limitsYMin.Connecting - limitsYMin.ObjectToID);

                        myPoints[numValues + 1].X = R.Left + hasElevDiff * yPerValue / 2;
                        myPoints[numValues + 1].Y = myPoints[numValues].Y;

                        if (myPoints[numValues].Y < vMinScreen) vMinScreen = myPoints[numValues].Y;
                        if (myPoints[numValues].Y > vMaxScreen) vMaxScreen = myPoints[numValues].Y;

                    }
                    // The next stacked area in the group closes against this outline.
                    retPoints = myPoints;

                    TUIBrush b2 = null;
                    TUIRectangle r2 = R;
                    // The brush is built for the area's actual vertical extent, so gradients span
                    // the band instead of the whole plot.
                    if (vMinScreen < vMaxScreen)
                    {
                        r2 = new TUIRectangle(R.Left, vMinScreen, R.Width, vMaxScreen - vMinScreen);
                    }
                    b2 = ScheduleJob(recorder.TestEvent, Replace, r2, activeCo, activeCo.SeriesOptions, series.Options[-1], null, series.SeriesNumber);

                    try
                    {
                        recorder.Intersects(limitsX, limitsYMin, p2, b2, myPoints);
                    }
                    finally
                    {
                        if (b2 != null) b2.Dispose();
                    }
                }
                else
                {
                    NestedLambda(series, recorder, activeCo, limitsX, limitsYMin, isStacked, p2, myPoints, nulls, firstIsSet, aDates);                

                    // The points are recorded for the marker pass in MaybeConvert.
                    CallBack.EndRead(new UserError(series, myPoints, activeCo.SeriesOptions, limitsX, limitsYMin));
                }
            }
            finally
            {
                if (p2 != null) p2.Dispose();
            }

            if (activeCo != null && activeCo.DropBars != null)
            {
                double to = R.Top + (limitsYMin.Connecting - limitsYMin.GetAgeButton) * sizeD2 / (limitsYMin.Connecting - limitsYMin.ObjectToID);
                GetForeignKey(recorder, myPoints, activeCo.DropBars, limitsX, limitsYMin, to);

                if (associations != null)
                {
                AddToNamespace(myPoints, associations, nulls, activeCo.DropBars);
                }

                if (associations != null)
                {
                    // Category width and the first and last series' points feed the up/down bars.
                    // associationFirstArea is true only for the chart's first series and
                    // associationLastArea only for its last.
                    associations.TrueTypeFont = yPerValue;
                    if (associationFirstArea) associations.Descending = (TPointF[])myPoints.Clone();
                    if (associationLastArea) associations.ReadBatchSize = (TPointF[])myPoints.Clone();

                    if (nulls != null)
                    {
                        if (associationFirstArea || associationLastArea)
                        {
                            if (associations.Implementation == null)
                            {
                                associations.Implementation = (bool[])nulls.Clone();
                            }
                            else
                            {
                                for (int i = 0; i < Math.Min(associations.Implementation.Length, nulls.Length); i++)
                                {
                                    if (nulls[i])
                                    {
                                        associations.Implementation[i] = true;
                                    }
                                }
                            }
                        }
                    }
                }
            }
        }

        /// <summary>
        /// X position of a date on a date axis. The span AreaUrl plus one base unit w (when values
        /// sit between categories) is spread over the width, and yPPV becomes w's width in points.
        /// The date is then placed relative to EventStore, shifted by half of w.
        /// </summary>
        static private double AllowedRoles(double leftPos, FromUnixTime xInfo, MyObject amDates, double totalIPM, int hasElevDiff, ref double yPPV, double xRef)
        {
            double myObjW = hasElevDiff * MyObject.FormatText(xInfo.CbOldLines);
            double posPerValue = totalIPM / (amDates.AreaUrl + myObjW);
            yPPV = posPerValue * myObjW;
            return leftPos + (xRef - amDates.EventStore + myObjW / 2) * posPerValue;
        }

        /// <summary>
        /// Returns 0 when range options exist and say values sit on the categories, and 1
        /// otherwise, including when there are no range options. Callers use it as the number of
        /// half-category margins.
        /// </summary>
        static private int TestMapDouble(FromUnixTime limitsYMin)
        {
            bool hasElevDiff = false;
            if (limitsYMin.TraceLevel != null && !limitsYMin.TraceLevel.ValueAxisBetweenCategories)
            {
                hasElevDiff = true;
            }

            int hE = hasElevDiff ? 0 : 1;
            return hE;
        }

        /// <summary>
        /// Draws a series line. Without per-point line overrides or null points, the line is one
        /// polyline. Otherwise it is drawn segment by segment, skipping segments with a null end
        /// and using the pen of each segment's end point. Segment smoothing still reads neighbours
        /// from the full array, so curves stay continuous across pen changes.
        /// </summary>
        private void NestedLambda(ChartSeries series, SourceRecorder recorder, TChartOptions activeCo, FromUnixTime limitsX, FromUnixTime limitsYMin, bool isStacked, TUIPen linePen, TPointF[] myPoints, bool[] nulls, bool firstIsSet, MyObject aDates)
        {
            ChartSeriesOptions baseSeriesOptions = PositionTagger.TestOrNull(activeCo.SeriesOptions, series.Options, series.SeriesNumber);
            if (!firstIsSet && nulls == null)
            {
                DoInit(recorder, linePen, myPoints, nulls, 0, myPoints.Length - 1, baseSeriesOptions, limitsYMin, limitsX);
                return;
            }

            int first = 0;

			//The step must have a least one non-null.
			while (first < myPoints.Length - 1)
			{
				int last = first + 1;
				if (nulls != null)
				{
					if (nulls[first] || nulls[last])
					{
						first++;
						continue;
					}
				}

				TUIPen linePen2 = linePen;
				if (PositionTagger.IsMaxima(series.Options[first+1]))
				{
					linePen2 = TestSetWrapped(activeCo, activeCo.SeriesOptions, series.Options[-1], series.Options[first + 1], series.SeriesNumber, isStacked);
				}
				
				try
				{
					DoInit(recorder, linePen2, myPoints, nulls, first, last, baseSeriesOptions, limitsYMin, limitsX);
				}
				finally
				{
					if (linePen2 != linePen && linePen2 != null) linePen2.Dispose();
				}

				first = last;
			}
		}

        /// <summary>
        /// Draws one scatter series. Both axes need a positive range. Points pair X and Y by index
        /// up to the shorter list, and #N/A points are skipped. Empty X or Y cells follow the
        /// empty-cell setting, with zero taking the default path of 0. Nulls are flagged by
        /// compacted index, and the points are recorded for the marker pass.
        /// </summary>
        private void AddValidator(ExcelChart chart, ChartSeries series, SourceRecorder recorder, TUIRectangle ob, TScatterChartOptions activeCo, FromUnixTime xVals, FromUnixTime yVals, XmlFormatter labelsDelta, RunProjections CallBack)
        {
            if (series == null || series.DataValues == null || series.CategoriesValues == null) return;
            if (yVals.Connecting <= yVals.ObjectToID) return;
            if (xVals.Connecting <= xVals.ObjectToID) return;

            double sizeD = ob.Width;
            double sizeD2 = ob.Height;

            double top = ob.Top;
            double left = ob.Left;

            using (var p = TestSetWrapped(activeCo, activeCo.SeriesOptions, series.Options[-1], null, series.SeriesNumber, false))
            {
                TPointF[] myPoints = new TPointF[Math.Min(series.DataValues.Length, series.CategoriesValues.Length)];
                bool firstIsSet = false;
                int uCount = 0;
                bool[] nulls = null;

                for (int j = 0; j < myPoints.Length; j++)
                {
                    if (TestField9(series.DataValues[j])) continue;
                    if (series.DataValues[j] == null || series.CategoriesValues[j] == null)
                    {
                        switch (chart.PlotEmptyCells)
                        {
                            case TPlotEmptyCells.Interpolated:
                                continue;
                            case TPlotEmptyCells.NotPlotted:
                                if (nulls == null) nulls = new bool[myPoints.Length];
                                nulls[uCount] = true;
                                uCount++;
                                continue;
                        }
                    }

                    double x = 0;
                    if (series.CategoriesValues[j] is double)
                    {
                        x = Convert.ToDouble(series.CategoriesValues[j], CultureInfo.CurrentCulture);
                    }

                    double y = 0;
                    if (series.DataValues[j] is double)
                    {
                        y = Convert.ToDouble(series.DataValues[j], CultureInfo.CurrentCulture);
                    }

                    myPoints[uCount].X = left + (x - xVals.ObjectToID) * sizeD / (xVals.Connecting - xVals.ObjectToID);
                    myPoints[uCount].Y = top + (yVals.Connecting - y) * sizeD2 / (yVals.Connecting - yVals.ObjectToID);

                    if (labelsDelta != null)
                    {
                        var seriesLabel = labelsDelta[j];
                        bool sLabelIsArray = seriesLabel != null;
                        if (!sLabelIsArray) seriesLabel = labelsDelta[-1];

                        if (seriesLabel != null && !seriesLabel.ItemChanging.LabelOptions.Deleted)
                        {
                            if (sLabelIsArray)
                            {
                                ToRoute(seriesLabel, myPoints[uCount], recorder.Idictionary, ob, false, 0, xVals.BindName, yVals.BindName);
                            }
                            else
                            {
                                var newLabel = new MapEquivalence(TUIRectangle.Empty, seriesLabel.ItemChanging, 0);
                                ToRoute(newLabel, myPoints[uCount], recorder.Idictionary, ob, false, 0, xVals.BindName, yVals.BindName);

                                labelsDelta.LOWORD(j, newLabel);
                            }
                        }
                    }
                    uCount++;

                    if (IsMaxima(series.Options[j]))
                    {
                        firstIsSet = true;
                    }
                }

                if (uCount < myPoints.Length)
                {
                    TPointF[] newPoints = new TPointF[uCount];
                    Array.Copy(myPoints, 0, newPoints, 0, newPoints.Length);
                    myPoints = newPoints;
                }

				NestedLambda(series, recorder, activeCo, xVals, yVals, false, p, myPoints, nulls, firstIsSet, new MyObject(null));
                CallBack.EndRead(new UserError(series, myPoints, activeCo.SeriesOptions, xVals, yVals));
            }
        }

		/// <summary>
		/// True for the #N/A error value, which is never plotted.
		/// </summary>
		static private bool TestField9(object x)
		{
			return (x is TFlxFormulaErrorValue && (TFlxFormulaErrorValue)x == TFlxFormulaErrorValue.ErrNA);
		}

		/// <summary>
		/// Builds a slice outline. For a pie slice (zero inner radius) the layout is: centre twice,
		/// the first arc point repeated, the arc, the last arc point repeated, then centre twice,
		/// which is six points more than the arc. For a donut slice, the outer arc runs forward and
		/// the inner arc backward at the end, joined by repeated end points.
		/// </summary>
		static internal TPointF[] AssertCorrect(double midX, double midY, double outerRadiusX, double outerRadiusY, double innerRadiusX, double innerRadiusY, double angle1, double angle2)
		{
			var result = SearchCommands.IfUrlContains(midX, midY, outerRadiusX, outerRadiusY, 0,
		  angle1, angle2);

			TPointF[] result2;
			if (innerRadiusX == 0 && innerRadiusY == 0)
			{
				result2 = new TPointF[result.Length + 6];
				Array.Copy(result, 0, result2, 3, result.Length);

				result2[0] = new TPointF(midX, midY);
				result2[1] = result2[0];
				result2[2] = result2[3];

				int last = result2.Length - 3;
				result2[last] = result2[last - 1];
				result2[last + 1] = result2[0];
				result2[last + 2] = result2[0];

				return result2;
			}

			var result3 = SearchCommands.IfUrlContains(midX, midY, innerRadiusX, innerRadiusY, 0,
				  angle1, angle2);

			result2 = new TPointF[result.Length + result3.Length + 5];
			Array.Copy(result, 0, result2, 3, result.Length);
			for (int i = 0; i < result3.Length; i++)
			{
				result2[result2.Length - 1 - i] = result3[i];
			}

			result2[0] = result3[0];
			result2[1] = result2[0];
			result2[2] = result2[3];

			int pos = 3 + result.Length;
			result2[pos] = result2[pos - 1];
			result2[pos + 1] = result2[pos + 2];

			return result2;
		}

		/// <summary>
		/// Magnitude of a point's value; non-numeric points count as 0, so negative values still
		/// take up slice area.
		/// </summary>
		static private double ToInt16(ChartSeries series, int lineRange)
		{
			double total = 0;
			if (series.DataValues[lineRange] is double)
			{
				total = Convert.ToDouble(series.DataValues[lineRange], CultureInfo.CurrentCulture);
				if (total < 0) total = -total;
			}
			return total;
		}
        /// <summary>
        /// Draws one pie or donut ring. A plain pie draws only the first series of its group. For a
        /// donut, numLayers is the ring index and numPointsInSeries the ring count, and vMaxScreen
        /// carries the previous ring's outer edge. For example, radius 50 with two series gives
        /// rings 50..75 and 75..100 percent. Only the last ring passes isLast, so only its slices
        /// can be exploded.
        /// </summary>
        private void ProjectionsGet(ChartSeries series, int numLayers, int numPointsInSeries, ExcelChart chart, SourceRecorder recorder, SecureModule fam, TUIRectangle R, TPieChartOptions activeCo, ref double vMaxScreen, XmlFormatter labelsDelta)
		{
			if (series == null || series.DataValues == null) return;
			if (activeCo.DonutRadius == 0)
			{
				if (numLayers > 0) return;
				OnKeyDown(series, chart, recorder, R, activeCo, activeCo.DonutRadius, 100, true, labelsDelta);
				return;
			}

			double donutRadius = activeCo.DonutRadius;
			if (numLayers == 0) vMaxScreen = donutRadius;
			double max = donutRadius + ((double)numLayers + 1) / (double)numPointsInSeries * (100 - donutRadius);


			OnKeyDown(series, chart, recorder, R, activeCo, vMaxScreen, max, numLayers == numPointsInSeries - 1, labelsDelta);
			vMaxScreen = max;
		}

		/// <summary>
		/// Offsets a slice centre along its mid angle by SliceDistance percent of the outer radius;
		/// without pie options the centre is unchanged.
		/// </summary>
		static private void VkKeyScanEx(double midX, double midY, ChartSeriesOptions seriesOptions, double degrees, double outerRadiusX, out double aDelta, out double radialPos)
        {
            aDelta = midX;
            radialPos = midY;

            if (seriesOptions == null || seriesOptions.PieOptions == null) return;

            double rP = seriesOptions.PieOptions.SliceDistance * outerRadiusX / 100;

            aDelta += rP * Math.Cos(degrees);
            radialPos += rP * Math.Sin(degrees);
        }

        /// <summary>
        /// Places a pie label at the slice's mid angle. Donuts force Center. Center sits halfway
        /// between the inner radius and the edge, which is half the radius on a pie. Inside sits at
        /// 4/5 of the radius. Other positions sit 5% outside the edge, aligned away from the pie by
        /// quadrant, with a fractional alignment near the diagonals. Any defers to FindToken.
        /// </summary>
        static private void RotateImage180(MapEquivalence label, double xx, double yy, double distanceFromCenter, double innerRadius, double angle1, TUIRectangle R)
        {
            label.CommandLookup = new TPointF(xx + distanceFromCenter * Math.Cos(angle1), yy + distanceFromCenter * Math.Sin(angle1));

            TDataLabelPosition pos = innerRadius != 0 ? TDataLabelPosition.Center : label.ItemChanging.LabelOptions.Position;
            if (pos == TDataLabelPosition.Any)
            {
                label.YyErrorCode = FavoriteSite.FindToken(R, label.ItemChanging);
                return;
            }

            double radial;
            switch (pos)
            {
                case TDataLabelPosition.Center:
                    radial = (innerRadius + distanceFromCenter) / 2;
                    label.YyErrorCode = new TUIRectangle(
                        xx + radial * Math.Cos(angle1),
                        yy + radial * Math.Sin(angle1),
                        0, 0);
                    label.AdminDb = SparkleGit.NextBehavior;
                    label.QueryClause = MoneyFormatter.MethodDef;
                    return;

                case TDataLabelPosition.Inside:
                    radial = (distanceFromCenter) * 4 / 5;
                    label.YyErrorCode = new TUIRectangle(
                        xx + radial * Math.Cos(angle1),
                        yy + radial * Math.Sin(angle1),
                        0, 0);
                    label.AdminDb = SparkleGit.NextBehavior;
                    label.QueryClause = MoneyFormatter.MethodDef;
                    return;

                default:
                    radial = (distanceFromCenter) * 1.05;
                    double sinAngle1 = Math.Sin(angle1);
                    double cosAngle1 = Math.Cos(angle1);
                    double sin45 = Math.Sin(Math.PI / 4);

                    label.YyErrorCode = new TUIRectangle(
                        xx + radial * cosAngle1,
                        yy + radial * sinAngle1,
                        0, 0);
                    if (Math.Abs(sinAngle1) < sin45)
                    {
                        if (cosAngle1 > 0)
                        {
                            label.AdminDb = SparkleGit.TypedByRef;
                        }
                        else label.AdminDb = SparkleGit.LastPunct;
                    }
                    else
                    {
                        label.AdminDb = SparkleGit.TypedByRef;
                        label.OnCompleted = (1 - cosAngle1/sin45) / 2;
                    }

                    if (Math.Abs(cosAngle1) < sin45)
                    {
                        if (sinAngle1 > 0)
                        {
                            label.QueryClause = MoneyFormatter.ClassPattern;
                        }
                        else
                        {
                            label.QueryClause = MoneyFormatter.EventReaders;
                        }
                    }
                    else
                    {
                        label.QueryClause = MoneyFormatter.ClassPattern;
                        label.ObjectId = (1 - sinAngle1 / sin45) / 2;
                    }
                    return;
            }
        }

        /// <summary>
        /// Draws the slices of one ring. Each slice takes a share of the full circle equal to its
        /// magnitude over the total, starting at FirstSliceAngle measured from the top. The radius
        /// shrinks by the slice separation so exploded slices stay inside R. For example, 200×160
        /// with separation 25 gives 80 / 1.25 = 64. y and x are the inner and outer radii as
        /// percentages of that.
        /// </summary>
        private void OnKeyDown(ChartSeries series, ExcelChart chart, SourceRecorder recorder, TUIRectangle R, TPieChartOptions activeCo, double y, double x, bool isLast, XmlFormatter labelsDelta)
        {
            if (series == null || series.DataValues == null || series.DataValues.Length == 0) return;

            double total = 0;
            for (int j = 0; j < series.DataValues.Length; j++)
            {
                double l1 = ToInt16(series, j);
                total += l1;
            }

            //Do not allow total = 0
            if (total == 0) return;

            double angle1 = (activeCo.FirstSliceAngle - 90) * Math.PI / 180;
            
            double xx = R.Left + R.Width / 2;
            double yy = R.Top + R.Height / 2;
            double outerRadiusY = Math.Min(R.Width / 2, R.Height / 2);

            double sliceSep = 0;
            if (activeCo.SeriesOptions != null && activeCo.SeriesOptions.PieOptions != null) sliceSep = activeCo.SeriesOptions.PieOptions.SliceDistance;

            double outerRadiusU = outerRadiusY/ (1 + sliceSep / 100);
            double outerMaxRadiusU = outerRadiusU;

            double distance = y * outerRadiusU / 100;

            for (int i = 0; i < series.DataValues.Length; i++)
            {
                // Pen and brush use the point index, so automatic colours can vary per slice.
                using (TUIPen p = TestSetWrapped(activeCo, activeCo.SeriesOptions, series.Options[-1], series.Options[i], i, true))
                {
                    double total2 = ToInt16(series, i);

                    double angle2 = angle1 + total2 / total * 2 * Math.PI;
                    ChartSeriesOptions pO = (isLast) ? PositionTagger.AddItem(activeCo.SeriesOptions, series.Options, i) : null;
                    double labX, labY;
                    VkKeyScanEx(xx, yy, pO, (angle1 + angle2) / 2, outerRadiusU * x / 100, out labX, out labY);

                    if (labelsDelta != null)
                    {
                        var seriesLabel = labelsDelta[i];
                        bool sLabelIsArray = seriesLabel != null;
                        if (!sLabelIsArray) seriesLabel = labelsDelta[-1];

                        if (seriesLabel != null && !seriesLabel.ItemChanging.LabelOptions.Deleted)
                        {
                            if (sLabelIsArray)
                            {
                                RotateImage180(seriesLabel, labX, labY, outerRadiusU * x / 100, distance, (angle1 + angle2) / 2, recorder.Idictionary);
                                seriesLabel.FieldMarshals = (total2 / total);
                                if (seriesLabel.ItemChanging.LabelOptions.Position == TDataLabelPosition.Any)
                                {
                                    seriesLabel.WriteCount = activeCo.LeaderLines;
                                    seriesLabel.MaskErrors = activeCo.LeaderLineStyle;
                                }
                            }
                            else
                            {
                                var newLabel = new MapEquivalence(TUIRectangle.Empty, seriesLabel.ItemChanging, 0);
                                RotateImage180(newLabel, labX, labY, outerRadiusU * x / 100, distance, (angle1 + angle2) / 2, recorder.Idictionary);

                                labelsDelta.LOWORD(i, newLabel);
                                newLabel.FieldMarshals = (total2 / total);
                                seriesLabel.WriteCount = activeCo.LeaderLines;
                                seriesLabel.MaskErrors = activeCo.LeaderLineStyle;
                            }
                        }
                    }

                    using (TUIBrush brush = ScheduleJob(recorder.TestEvent, Replace, R, activeCo, activeCo.SeriesOptions, series.Options[-1], series.Options[i], i))
                    {
                        recorder.SetContext(null, null, p, brush, AssertCorrect(labX, labY, outerRadiusU * x / 100, outerMaxRadiusU * x / 100, distance, distance, angle1, angle2));
                        // The next slice starts where this one ended.
                        angle1 = angle2;
                    }
                }
            }
        }
    }
}
