/*
 * Draws one Excel chart onto a drawing target: the background, the plot area and its gridlines,
 * the series (bar, line, area, scatter and pie or donut), error bars, drop, hi-lo and series
 * lines, up/down bars, markers, and the axes with their ticks, labels and captions. GenericUri
 * drives it. It keeps the visible series, works out the value-axis and category-axis ranges, and
 * repeats the layout up to three times so the titles and tick labels fit. It then draws the layers
 * from back to front. State for each axis lives in TableJoin objects held in two-element arrays
 * indexed by axis group, one array for value axes and one for category axes, and nearly every
 * method takes them. Pens and brushes come from a cascade that checks the point's options, then
 * the series-wide entry at index -1, then the chart-wide options, with automatic colours taken
 * from the palette or the theme.
 */
using System;
using System.Collections.Generic;
using System.Globalization;

using FlexCel.Core;

namespace FlexCel.Render
{
	/// <summary>
	/// Reads these members of the UacHelper base: CallFilters (the drawing target), OnSave (the
	/// ExcelFile passed wherever a workbook is expected), BasicName (the whole chart rectangle) and
	/// MarkerElement (a double passed where a print zoom is expected).
	/// </summary>
	internal class EnumTypeExpr : UacHelper
	{
		/// <summary>
		/// Gap between a bar's edge and the anchor of its data label. IsLocalUrl and NewOid use it
		/// for the outside-end, inside-end and inside-base placements.
		/// </summary>
		private const double RegularExit = 2.5;
		private const double LerpColors = 5;
        private const double NsSymbolPat = 2.5;
        /// <summary>
        /// Shared value of 5 with several roles: the inset of the data area on each side, the
        /// offset for Above, Below, Left and Right point labels, the divisor that turns a span into
        /// a first major-unit guess, and the ratio of major unit to minor unit.
        /// </summary>
        internal const double Milliseconds = 5;
        private const bool ResultFoo = false;

		#region Constructors
		public EnumTypeExpr(IconBarManager thttpRequester, ExcelFile xls, TShapeProperties shapeProperties, UserDatabase m, TUIRectangle aOuterRectangleWithScale, double xOffset, TClippingStyle clippingStyle)
			: base(thttpRequester, xls, shapeProperties, m, aOuterRectangleWithScale, xOffset, clippingStyle)
		{
		}

		/// <summary>
		/// Hands the TopicSettings properties to the base constructor in the same order as the
		/// parameters of the other constructor.
		/// </summary>
		public EnumTypeExpr(TopicSettings pr):base(pr.CallFilters, pr.OnSave, pr.RequestTraces, pr.PrepareRecord, pr.BasicName, pr.MarkerElement, pr.GetNameButton)
		{
		}
		#endregion

		#region Helpers
		/// <summary>
		/// Picks the options that control pie slice explosion. It tries the point's own entry i,
		/// then the series-wide entry at index -1, then the chart-wide options, and returns the
		/// first that has PieOptions, or null. AddLayoutInfo calls it only for the outermost ring.
		/// </summary>
		private static ChartSeriesOptions IsBackspaceEol(ChartSeriesOptions globalSeriesOptions, TSeriesOptionsList options, int i)
		{
			if (options[i] != null && options[i].PieOptions != null)
				return options[i];
			if (options[-1] != null && options[-1].PieOptions != null)
				return options[-1];
			if (globalSeriesOptions != null && globalSeriesOptions.PieOptions != null)
				return globalSeriesOptions;

			return null;
		}

		/// <summary>
		/// Same cascade as IsBackspaceEol, but for MiscOptions. SaveContext uses the result to
		/// decide whether a line series is smoothed.
		/// </summary>
		private static ChartSeriesOptions EqualsTest(ChartSeriesOptions globalSeriesOptions, TSeriesOptionsList options, int i)
		{
			if (options[i] != null && options[i].MiscOptions != null)
				return options[i];
			if (options[-1] != null && options[-1].MiscOptions != null)
				return options[-1];
			if (globalSeriesOptions != null && globalSeriesOptions.MiscOptions != null)
				return globalSeriesOptions;

			return null;
		}

		/// <summary>
		/// True when a point sets its own fill that is not automatic. BindToType then builds a
		/// brush just for that bar.
		/// </summary>
		internal static bool WithCount(ChartSeriesOptions op)
		{
			return op != null && op.FillOptions != null && !op.FillOptions.AutomaticColors;
		}

		/// <summary>
		/// True when a point carries its own line options. Callers then create a separate pen for
		/// that bar or segment and dispose it afterwards.
		/// </summary>
		internal static bool Licensing(ChartSeriesOptions op)
		{
			return op != null && op.LineOptions != null;
		}

		/// <summary>
		/// True when a point carries its own marker options. Test2x0 then uses that point's size,
		/// type and colours.
		/// </summary>
		internal static bool OnParsed(ChartSeriesOptions op)
		{
			return op != null && op.MarkerOptions != null;
		}

		/// <summary>
		/// Builds a fill brush. Extended shape options win when they produce a brush. Otherwise a
		/// None pattern gives null, meaning no fill, and any other pattern gives a solid brush of
		/// the foreground colour, so hatch patterns are not drawn here.
		/// </summary>
		private static TUIBrush Flatten(IconBarManager thttpRequester, ExcelFile xls, TUIRectangle r, ChartFillOptions fillOptions, TShapeOptionList fopOptions)
		{
			if (fopOptions != null)
			{
				TShapeProperties sp = new TShapeProperties();
				sp.ShapeOptions = fopOptions;
				TUIBrush ret = TopicSettings.OnSeatAssigned(thttpRequester, xls, r, sp, new UserDatabase(Company.PicasaWeb, 0), 1.0, false, SettingsModule.Remote);
				if (ret != null) return ret;
			}

			// This step is reached when fopOptions is null or produced no brush.
			if (fillOptions.Pattern == TFlxFillPattern.None)
				return null;

			return TUISolidBrush.Create(fillOptions.FgColor);
		}

		/// <summary>
		/// Automatic fill for a series. A pie chart without "vary colours" uses colour index 0 for
		/// its slices; every other case uses the series number.
		/// </summary>
		private static TUIBrush CompileImpl(ExcelFile xls, TChartOptions op, int seriesNumber, bool xlsxMode)
		{
			if (!op.ChangeColorsOnEachSeries && op.ChartType == TChartType.Pie)
				return FailMismatch(xls, 0, xlsxMode);

			return FailMismatch(xls, seriesNumber, xlsxMode);
		}

		/// <summary>
		/// Resolves a series or point fill. The point style is checked first, then the series
		/// style, then the chart-wide style; the first with FillOptions decides. Automatic colours
		/// go to the palette, and explicit fills go through Flatten sized to dataArea. With no fill
		/// options anywhere, an automatic brush is built using the chart-wide XlsxMode. Callers own
		/// the returned brush and dispose it.
		/// </summary>
		internal static TUIBrush BeginUpdate(IconBarManager thttpRequester, ExcelFile xls, TUIRectangle dataArea, TChartOptions op, ChartSeriesOptions serieStyle, ChartSeriesOptions oneSeriesStyle, ChartSeriesOptions seriesPointStyle, int seriesNumber)
		{
			if (seriesPointStyle != null && seriesPointStyle.FillOptions != null)
			{
				if (seriesPointStyle.FillOptions.AutomaticColors)
					return CompileImpl(xls, op, seriesNumber, seriesPointStyle.XlsxMode);

				return Flatten(thttpRequester, xls, dataArea, seriesPointStyle.FillOptions, seriesPointStyle.ExtraOptions);
			}

			if (oneSeriesStyle != null && oneSeriesStyle.FillOptions != null)
			{
				if (oneSeriesStyle.FillOptions.AutomaticColors)
					return CompileImpl(xls, op, seriesNumber, oneSeriesStyle.XlsxMode);

				return Flatten(thttpRequester, xls, dataArea, oneSeriesStyle.FillOptions, oneSeriesStyle.ExtraOptions);
			}

			if (serieStyle != null && serieStyle.FillOptions != null)
			{
				if (serieStyle.FillOptions.AutomaticColors)
					return CompileImpl(xls, op, seriesNumber, serieStyle.XlsxMode);

				return Flatten(thttpRequester, xls, dataArea, serieStyle.FillOptions, serieStyle.ExtraOptions);
			}

			bool xlsxMode = op.SeriesOptions != null && op.SeriesOptions.XlsxMode;
			return CompileImpl(xls, op, seriesNumber, xlsxMode);
		}

		/// <summary>
		/// Frame fill. Explicit FillOptions win; otherwise the default colour is used as a solid
		/// brush. A default of TUIColor.Empty returns null, so the frame is left unfilled.
		/// </summary>
		internal static TUIBrush RemoveByName(IconBarManager thttpRequester, ExcelFile xls, TUIRectangle dataArea, TChartFrameOptions f, TUIColor defaultColor)
		{
			if (f != null && f.FillOptions != null)
			{
				return Flatten(thttpRequester, xls, dataArea, f.FillOptions, f.ExtraOptions);
			}

			if (defaultColor == TUIColor.Empty) return null;

			return TUISolidBrush.Create(defaultColor);
		}

		/// <summary>
		/// Pen for explicit line options, with black as the default colour.
		/// </summary>
		internal override TUIPen ToStringTest(ChartLineOptions line, TShapeOptionList shOptions)
		{
			return ConstantAnswer(line, shOptions, Colors.Black);
		}

		/// <summary>
		/// Pen resolution. Extended shape options are tried first. A null line gives a thin
		/// 0.5-weight pen in the default colour. Style None returns null so nothing is stroked. Any
		/// other style goes to LOWORD.
		/// </summary>
		private TUIPen ConstantAnswer(ChartLineOptions line, TShapeOptionList shOptions, TUIColor defaultColor)
		{
			if (shOptions != null)
			{
				TShapeProperties sp = new TShapeProperties();
				sp.ShapeOptions = shOptions;
				TUIPen ret = WhenStarted(OnSave, sp, new UserDatabase(Company.PicasaWeb, 0));
				if (ret != null) return ret;
			}

			// Null line options give a visible thin pen rather than no pen. A caller that wants no
			// border must pass a line whose Style is None.
			if (line == null) return TUIPen.Create(defaultColor, 0.5);

			if (line.Style == TChartLineStyle.None)
				return null;

			return LOWORD(line);
		}

		/// <summary>
		/// Builds a pen from the line colour and its clamped weight, then maps the four dash
		/// styles. Any other style keeps the dash style TUIPen.Create gives.
		/// </summary>
		private static TUIPen LOWORD(ChartLineOptions line)
		{
			double w = JsonInput2(line);
			TUIPen ret = TUIPen.Create(line.LineColor, w);
			switch (line.Style)
			{
				case TChartLineStyle.Dot:
					ret.DashStyle = TUIDashStyle.Dot;
					break;

				case TChartLineStyle.Dash:
					ret.DashStyle = TUIDashStyle.Dash;
					break;

				case TChartLineStyle.DashDot:
					ret.DashStyle = TUIDashStyle.DashDot;
					break;

				case TChartLineStyle.DashDotDot:
					ret.DashStyle = TUIDashStyle.DashDotDot;
					break;
			}
			return ret;
		}

		/// <summary>
		/// Clamps a negative line weight to 0. For example, a weight of -1 gives a pen of width 0,
		/// and 0.75 stays 0.75.
		/// </summary>
		private static double JsonInput2(ChartLineOptions line)
		{
			if (line.LineWeight < 0)
				return 0;
			else
				return line.LineWeight;
		}

		/// <summary>
		/// Automatic line pen. In xlsx mode it is plain black. Otherwise it takes a palette colour
		/// shifted by 8 (see MapWithRemap2), with width from the series line weight or 1 when there
		/// are no series options. AddUsing passes a non-null seriesOp only when that object has
		/// LineOptions, so JsonInput2 gets a line here.
		/// </summary>
		private TUIPen EndGetResponse(TChartOptions op, int seriesNumber, bool xlsxMode, ChartSeriesOptions seriesOp)
		{
			if (xlsxMode)
				return TUIPen.Create(Colors.Black);

			bool seriesXlsxMode = seriesOp != null && seriesOp.XlsxMode;
			double w = seriesOp == null ? 1 : JsonInput2(seriesOp.LineOptions);
			// A pie chart without "vary colours" shares colour index 0; all other charts use the
			// series number.
			if (op.ChangeColorsOnEachSeries || op.ChartType != TChartType.Pie)
				return MapWithRemap2(OnSave, seriesNumber, seriesXlsxMode, w);

			return MapWithRemap2(OnSave, 0, seriesXlsxMode, w);
		}

		/// <summary>
		/// Resolves a series or point line pen through the same point, series, chart-wide cascade.
		/// An automatic line goes to EndGetResponse only when xlsxMode is false; in xlsx mode the
		/// stored line options are used as they are. With no line options anywhere, EndGetResponse
		/// returns black when xlsxMode is set.
		/// </summary>
		internal override TUIPen AddUsing(TChartOptions op, ChartSeriesOptions globalOp, ChartSeriesOptions globalSeriesOp, ChartSeriesOptions seriesPointOp, int seriesNumber, bool xlsxMode)
		{
			if (seriesPointOp != null && seriesPointOp.LineOptions != null)
			{
				if (seriesPointOp.LineOptions.AutomaticColors && !xlsxMode)
					return EndGetResponse(op, seriesNumber, xlsxMode, seriesPointOp);

				return ToStringTest(seriesPointOp.LineOptions, seriesPointOp.ExtraOptions);
			}

			if (globalSeriesOp != null && globalSeriesOp.LineOptions != null)
			{
				if (globalSeriesOp.LineOptions.AutomaticColors && !xlsxMode)
					return EndGetResponse(op, seriesNumber, xlsxMode, globalSeriesOp);

				return ToStringTest(globalSeriesOp.LineOptions, globalSeriesOp.ExtraOptions);
			}

			if (globalOp != null && globalOp.LineOptions != null)
			{
				if (globalOp.LineOptions.AutomaticColors && !xlsxMode)
					return EndGetResponse(op, seriesNumber, xlsxMode, globalOp);

				return ToStringTest(globalOp.LineOptions, globalOp.ExtraOptions);
			}

			return EndGetResponse(op, seriesNumber, xlsxMode, null);
		}

		internal static TUIPen WhenStarted(ExcelFile xls, TShapeProperties shOptions, UserDatabase m)
		{
			return TopicSettings.EndOperation(xls, shOptions, m, false);
		}

		/// <summary>
		/// Frame border. Explicit line options win; otherwise the pen uses the default colour, or
		/// is null when the default is Empty.
		/// </summary>
		internal override TUIPen GetTimeAfter(TChartFrameOptions frameFormat, TUIColor defaultColor)
		{
			if (frameFormat != null && frameFormat.LineOptions != null)
				return ToStringTest(frameFormat.LineOptions, frameFormat.ExtraOptions);

			if (defaultColor == TUIColor.Empty) return null;

			return TUIPen.Create(defaultColor);
		}

		/// <summary>
		/// Pen for the axis line itself, black when the axis has no line options.
		/// </summary>
		internal TUIPen FromJson(TAxisLineOptions axisLineOptions)
		{
			if (axisLineOptions == null || axisLineOptions.MainAxis == null)
				return TUIPen.Create(Colors.Black);

			return ToStringTest(axisLineOptions.MainAxis, null);
		}

		/// <summary>
		/// Pen for major gridlines, black when none are configured. Precalculate only calls this
		/// when MajorGridLines is set.
		/// </summary>
		internal TUIPen IndentLine(TAxisLineOptions axisLineOptions)
		{
			if (axisLineOptions == null || axisLineOptions.MajorGridLines == null)
				return TUIPen.Create(Colors.Black);

			return ToStringTest(axisLineOptions.MajorGridLines, null);
		}

		/// <summary>
		/// Pen for minor gridlines, same fallback as the major gridline pen.
		/// </summary>
		internal TUIPen OrderMembers(TAxisLineOptions axisLineOptions)
		{
			if (axisLineOptions == null || axisLineOptions.MinorGridLines == null)
				return TUIPen.Create(Colors.Black);

			return ToStringTest(axisLineOptions.MinorGridLines, null);
		}


		/// <summary>
		/// Automatic colour number i. In xlsx mode it cycles through the six theme accents and
		/// raises the tint by 0.1 after each full cycle, using integer division: i=7 gives accent
		/// index 1 with tint 0.1. Otherwise it maps i into the workbook palette as (i + 16 +
		/// sxIndex) mod count + 1. With a 56-colour palette, a fill (sxIndex 0) for i=0 gets
		/// palette entry 17 and a line (sxIndex 8) gets entry 25.
		/// </summary>
		internal static TUIColor TypesOf(ExcelFile xls, int i, int sxIndex, bool xlsxMode)
		{
			if (xlsxMode)
			{
				double tint = 0 + 0.1 * ((i)/6);
				return TExcelColor.FromTheme(((i) % 6) + (TThemeColor.Accent1), tint).ToColor(xls);
			}
			else
			{
				i = (i + 16 + sxIndex) % (xls.ColorPaletteCount) + 1;
				return xls.GetColorPalette(i, Colors.White);
			}
		}

		/// <summary>
		/// Automatic fill brush. Outside xlsx mode, once i runs past the palette, each further pass
		/// over the palette gets a hatch over white so colours that repeat stay distinct. With 56
		/// colours, i=60 gives a Percent50 hatch and i=300 (at least 5×56) a checkerboard. Below
		/// the palette size, and in every xlsx case, the brush is solid.
		/// </summary>
		internal static TUIBrush FailMismatch(ExcelFile xls, int i, bool xlsxMode)
		{
			if (!xlsxMode)
			{
			if (i >= xls.ColorPaletteCount * 5) return TUIHatchBrush.Create(TUIHatchStyle.SmallCheckerBoard, Colors.White, TypesOf(xls, i, 0, xlsxMode));
			if (i >= xls.ColorPaletteCount * 4) return TUIHatchBrush.Create(TUIHatchStyle.DarkVertical, Colors.White, TypesOf(xls, i, 0, xlsxMode));
			if (i >= xls.ColorPaletteCount * 3) return TUIHatchBrush.Create(TUIHatchStyle.DarkHorizontal, Colors.White, TypesOf(xls, i, 0, xlsxMode));
			if (i >= xls.ColorPaletteCount * 2) return TUIHatchBrush.Create(TUIHatchStyle.DarkDownwardDiagonal, Colors.White, TypesOf(xls, i, 0, xlsxMode));
			if (i >= xls.ColorPaletteCount) return TUIHatchBrush.Create(TUIHatchStyle.Percent50, Colors.White, TypesOf(xls, i, 0, xlsxMode));
			}

			return TUISolidBrush.Create(TypesOf(xls, i, 0, xlsxMode));
		}

		/// <summary>
		/// Line pen for automatic colours, offset 8 palette positions from the fill of the same
		/// index.
		/// </summary>
		internal static TUIPen MapWithRemap2(ExcelFile xls, int i, bool xlsxMode, double w)
		{
			return TUIPen.Create(TypesOf(xls, i, 8, xlsxMode), w);
		}

		/// <summary>
		/// Default marker shape for a series, cycling through nine shapes. For example, series 10
		/// gives 10 % 9 = 1, a Square.
		/// </summary>
		internal static TChartMarkerType CreatePing(int i)
		{
			switch (i % 9)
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
		/// False for X, Star and Plus, the markers drawn without an automatic fill. Callers skip
		/// creating a fill brush for them.
		/// </summary>
		internal static bool InContext(TChartMarkerType markerType)
		{
			if (markerType == TChartMarkerType.X || markerType == TChartMarkerType.Star || markerType == TChartMarkerType.Plus) return false;
			return true;
		}

		/// <summary>
		/// Number format for axis labels. The axis's own format wins. When it is null, the
		/// source-linked format is used unless the axis is a date axis (DocumentStart). A date axis
		/// still without a format gets one by its base unit: "mmm-yy" for the unit RemoveRight
		/// picks when gaps are under a year, "yyyy" for its widest unit, and the regional date
		/// otherwise.
		/// </summary>
		internal static string OnPointPicked(string number_fmt, string number_fmt_xlsx, TableJoin op)
		{
			string ret = number_fmt;
			if (ret == null)
			{
				if (op == null ||!op.DocumentStart)
					ret = number_fmt_xlsx;
			}

			if (op != null && op.DocumentStart && (ret == null || ret.Length == 0))
			{
				switch(op.ClearLogButton)
				{
					case FakePublisher.LastWord:
						return "mmm-yy";

					case FakePublisher.PointerType:
						return "yyyy";

					default: return TFlxNumberFormat.RegionalDateString;
				}
			}

			return ret;
		}


        /// <summary>
        /// Renders the whole chart. The order matters because later drawing covers earlier drawing:
        /// background, measuring and layout, plot area fill, gridlines, plot frame, series, axes,
        /// data labels, axis captions, title. The CallFilters.ConvertFrom here is paired with the
        /// Equality3 in the outer finally, so the target state is restored even when a step throws
        /// or returns early.
        /// </summary>
        internal void GenericUri(ExcelChart xls, PdbScope startElement)
        {
            CallFilters.ConvertFrom();
            try
            {
                // The background is drawn first so everything else sits on top of it.
                TestTimestamp(xls);

                TChartOptions[] op = xls.ChartOptions;
                TChart3DOptions op3d = xls.Chart3DOptions;

                TChartAxis[] axis = xls.GetChartAxis();

                TDataLabel[] dl = xls.GetDataLabels();
                // The cache is looked up later per series and options index through DateTimeBasics
                // to get that series' data labels.
                ThreadIDHelper cache = new ThreadIDHelper(dl, op);

                TUIRectangle dataArea = BasicName;
                // Shrinks the usable area by 5 on each side, so a 400×300 chart leaves 390×290. A
                // chart too small to survive the inset draws only its background.
                dataArea.Inflate(-Milliseconds, -Milliseconds);

                if (dataArea.Height <= 0 || dataArea.Width <= 0) return;

                // Hidden series are dropped and the rest packed to the front. Scatter series get
                // numeric X values made up first (ProcessOne), because the range and drawing code
                // reads CategoriesValues as numbers.
                ChartSeries[] ser = new ChartSeries[xls.SeriesCount];
                int j = 0;
                for (int i = 1; i <= ser.Length; i++)
                {
                    ChartSeries s = xls.GetSeries(i, false, true, true);
                    if (s.DataValuesHidden) continue;

                    ser[j] = s;
                    if (xls.ChartOptions[ser[j].ChartOptionsIndex].ChartType == TChartType.Scatter)
                        ProcessOne(ser[j]);

                    j++;
                }

                // Trims the array when some series were hidden, so later loops never meet null
                // entries.
                if (j != xls.SeriesCount)
                {
                    ChartSeries[] localSer = new ChartSeries[j];
                    Array.Copy(ser, localSer, j);
                    ser = localSer;
                }

                int[] lastValuesHidden = null;
                TableJoin[] catData1 = null;
                TableJoin[] catData0 = null;
                int[] catUsedSeries = null;

                // Computes error bar amounts before the axis ranges, because BeginChange widens
                // each range by them. The delegates let the error bars read values from any
                // series: a non-number counts as 0, a vertical point counts as present when it is
                // not null, and a horizontal point counts only when it is a number.
                for (int i = 0; i < ser.Length; i++)
                {
                    if (ser[i].VerticalErrorBars != null && ser[i].DataValues != null)
                        ser[i].VerticalErrorBars.CalcErrorValues(ser.Length, ser[i].DataValues.Length,
                            delegate(int i0, int j0) {return (!(ser[i0].DataValues[j0] is double)) ? 0 : (double)ser[i0].DataValues[j0];},
                            delegate (int i0, int j0) {return ser[i0].DataValues[j0] != null;}, i);

                    if (ser[i].HorizontalErrorBars != null && ser[i].CategoriesValues != null)
                        ser[i].HorizontalErrorBars.CalcErrorValues(ser.Length, ser[i].CategoriesValues.Length,
                            delegate(int i0, int j0) {return (!(ser[i0].CategoriesValues[j0] is double)) ? 0 : (double)ser[i0].CategoriesValues[j0];},
                            delegate (int i0, int j0) {return ser[i0].CategoriesValues[j0] is double;}, i);

                }

                // Starts as Empty so the first layout pass cannot match it, which means OnClosing
                // and WaitForCopy run at least once and catData0 and catData1 are filled before
                // they are read below.
                TUIRectangle axisArea = TUIRectangle.Empty;

                // This BranchingType has no drawer. It is used only to measure text while the
                // layout is worked out.
                BranchingType types = new BranchingType(this, OnSave, null, xls, dataArea, startElement, MarkerElement, op, ser, null);
                GameObject text = new GameObject(this, OnSave, CallFilters, xls, dataArea, ser, startElement, MarkerElement, op);

                // Height of the data label linked to the chart title, or 0 when the chart has
                // none. It is passed to the title object before layout.
                double splitSizeY = (GetTypedValue(OnNormalize(dl), dataArea, types));
                text.CreateNewType(splitSizeY);


                // At most three layout passes. Each pass rebuilds the axis ranges for the current
                // rectangle, because the label sizes, and so the space they need, depend on the
                // ranges. The loop stops early when a pass gives back the same rectangle.
                for (int order = 0; order < 3; order++)
                {
                    TUIRectangle aa = axisArea;
                    axisArea = ToChar(startElement, xls.AutoScalePlotArea, splitSizeY, axis, catData0, catData1, ref dataArea, text, types, OnNormalize(dl));
                    if (axisArea.Height <= 0 || axisArea.Width <= 0) return;
                    // A stable rectangle means the last ranges computed still fit, so they are
                    // kept.
                    if (axisArea == aa) break;

                    OnClosing(axisArea, startElement, xls, ser, op, axis, out lastValuesHidden, out catData1, out catUsedSeries);
                    WaitForCopy(axisArea, startElement, xls, ser, op, axis, lastValuesHidden, catData1, out catData0);
                }


                // Drawer for the final axis rectangle. Everything from the plot fill to the labels
                // draws through it.
                MyThing drawer = new MyThing(CallFilters, axisArea, BasicName);

                // Finds the first chart options that has a plot area or is a pie. That entry
                // decides the plot area frame and whether gridlines are skipped.
                int ap = 0;
                while (ap < op.Length && op[ap].PlotArea == null && op[ap].ChartType != TChartType.Pie) ap++;
                TChartPlotArea plotArea = null;
                bool usePieChart = false;

                if (ap < op.Length)
                {
                    plotArea = op[ap].PlotArea;
                    usePieChart = op[ap].ChartType == TChartType.Pie;
                }


                // Plot area fill, then gridlines, then the frame border, so the border sits over
                // the gridline ends.
                GetParent(drawer, plotArea);

                int bb = 0;
                // Gridlines are drawn only for axis group 0, and never for a pie chart.
                if (!usePieChart)
                    LoadPublicKey(drawer, catData0[bb], catData1[bb]);

                ErrorTest(drawer, plotArea);

                // A nested state bracket around the series. OtherOperators receives the axis
                // rectangle, and Equality3 in the inner finally undoes it before the axes are
                // drawn.
                CallFilters.ConvertFrom();
                try
                {
                    CallFilters.OtherOperators(axisArea);

                    ConvertNodes(drawer, startElement, xls, op, axisArea, ser, lastValuesHidden, catData1, catData0, catUsedSeries, cache);
                }
                finally
                {
                    CallFilters.Equality3();
                }

                // Axes, ticks and tick labels are drawn after the series so they stay visible over
                // bars and areas.
                TestEvalNoArgs(drawer, dataArea, axisArea, startElement, catData0, catData1, plotArea);


                // A second BranchingType, this one with the real drawer, draws the data labels
                // after all series.
                BranchingType t = new BranchingType(this, OnSave, CallFilters, xls, dataArea, startElement, MarkerElement, op, ser, drawer);
                t.UnRead(dl, cache, catData0, catData1);


                //Do labels last, so they are in the front.
                for (int i = 0; i < catData0.Length; i++)
                {
                    // Only axes flagged in use (EachCommitHas) get their caption drawn.
                    if (catData0[i].EachCommitHas)
                        t.CreateTextRun(catData0[i].TheHttpMethod);
                }

                for (int i = 0; i < catData1.Length; i++)
                {
                    if (catData1[i].EachCommitHas)
                        t.CreateTextRun(catData1[i].TheHttpMethod);
                }

                text.AddWidgetItem();

            }
            finally
            {
                CallFilters.Equality3();
            }
        }

    /// <summary>
    /// Measures how tall the given label would be inside dataArea; returns 0 when there is no
    /// label.
    /// </summary>
    private double GetTypedValue(TDataLabel dataLabels, TUIRectangle dataArea, BranchingType types)
		{
			if (dataLabels == null) return 0;

			TUIRectangle Tmp = FontLoader(dataArea, dataLabels, types);
				
			return Tmp.Height;
		}

		/// <summary>
		/// Returns the first data label linked to the chart title, or null when there is none or
		/// the list is null.
		/// </summary>
		private TDataLabel OnNormalize(TDataLabel[] defaultLabels)
		{
			if (defaultLabels == null) return null;

			for (int i = 0; i < defaultLabels.Length; i++)
			{
				if (defaultLabels[i].LinkedTo == TLinkOption.ChartTitle)
					return defaultLabels[i];
			}

			return null;
		}
		/// <summary>
		/// Works out the rectangle the axes span. The axis location is stored in 1/4000 units of
		/// the plot area: with a plot 400 wide, Left=500 and Width=3000 give an offset of 50 and a
		/// width of 300. When axis data already exists, FlushAll measures the labels and each side
		/// of the result may only move inward. With no axes, the plot area is used unchanged.
		/// </summary>
		private TUIRectangle ToChar(PdbScope startElement, bool plotOnlyVisibleCells, double titleHeight, TChartAxis[] axis, TableJoin[] catData0, TableJoin[] catData1, ref TUIRectangle plotArea, GameObject title, BranchingType types, TDataLabel dataLabels)
		{
			TUIRectangle ret;
			if (axis != null && axis.Length > 0)
			{
				TUIRectangle aa = axis[0].AxisLocation;
				ret = new TUIRectangle(
					plotArea.Left + plotArea.Width * aa.Left / 4000,
					plotArea.Top + plotArea.Height * aa.Top / 4000,
					plotArea.Width * aa.Width / 4000,
					plotArea.Height * aa.Height / 4000);

				if (catData0 != null && catData1 != null)
				{
					TUIRectangle AxisLocationCross = FlushAll(plotOnlyVisibleCells, startElement, plotArea, ret, axis, catData0, catData1, title, types, dataLabels);

					// Each of the four checks below only shrinks the rectangle, keeping the
					// opposite edge where it was.
					if (AxisLocationCross.X > ret.X)
					{
						double newLeft = AxisLocationCross.X;
						double oldRight = ret.Right;
						ret.X = newLeft;
						ret.Width = oldRight - newLeft;
					}

					if (AxisLocationCross.Y > ret.Y)
					{
						double newTop = AxisLocationCross.Y;
						double oldBottom = ret.Bottom;
						ret.Y = newTop;
						ret.Height = oldBottom - newTop;
					}

					if (AxisLocationCross.Right < ret.Right)
					{
						ret.Width = AxisLocationCross.Right - ret.X;
					}

					if (AxisLocationCross.Bottom <  ret.Bottom)
					{
						ret.Height = AxisLocationCross.Bottom - ret.Y;
					}
				}
			}
			else
				ret = plotArea;

			return ret;
		}

		/// <summary>
		/// Estimates the area left for plotting once titles and tick labels are placed. With
		/// automatic layout (the caller passes AutoScalePlotArea), the chart title, the
		/// title/legend object and the axis captions are subtracted first. ImportScope then gives a
		/// rough inner rectangle, and two measuring passes (horizontal, then vertical) push the
		/// edges in by the real label overflow.
		/// </summary>
		private TUIRectangle FlushAll(bool plotOnlyVisibleCells, PdbScope startElement, TUIRectangle plotArea, TUIRectangle axisArea, TChartAxis[] axis, TableJoin[] catData0, TableJoin[] catData1, GameObject title, BranchingType types, TDataLabel dataLabels)
		{
			TUIRectangle ret;
			if (plotOnlyVisibleCells)
			{
				ret = NodesInserted(plotArea, types, dataLabels);
				ret = StopEditing(ret, title);

				ret = PullAllWrapped(ret, types, catData0, catData1);
			}
			else
				ret = plotArea;

			// ImportScope returns the rough inner rectangle. It also receives ret by ref, but only
			// reads it.
			TUIRectangle AxisLocationCross = ImportScope(plotArea, ref ret, catData0, catData1, true);

			double left = axisArea.X;
			double top = axisArea.Y;
			double right = axisArea.Right;
			double bottom = axisArea.Bottom;
			// With automatic layout the title object may move the outer limits before the label
			// overflow is applied.
			if (plotOnlyVisibleCells)
				title.GetNextChunk(ref left, ref top, ref right, ref bottom);


			// The horizontal pass runs first. The vertical pass uses the left and right limits it
			// produced, so the order matters.
			WriteInt32(true, startElement, axis, types, ref left, ref right, ref ret, ref AxisLocationCross, new TUIRectangle(AxisLocationCross.Left, axisArea.Top, AxisLocationCross.Width, axisArea.Height));
			WriteInt32(false, startElement, axis, types, ref top, ref bottom, ref ret, ref AxisLocationCross, TUIRectangle.FromLTRB(left, AxisLocationCross.Top, right, AxisLocationCross.Bottom));
			return TUIRectangle.FromLTRB(left, top, right, bottom);
		}

		/// <summary>
		/// Measures where one direction's tick labels would fall. Full axis data is rebuilt for
		/// barLimits, the axes are drawn through a measuring canvas (SystemRoles) instead of the
		/// real target, and the measured bounds become new limits in i0 and iN. Nothing reaches the
		/// real target.
		/// </summary>
		private void WriteInt32(bool useRow, PdbScope startElement, TChartAxis[] axis, BranchingType types, ref double i0, ref double iN, ref TUIRectangle plotArea, ref TUIRectangle axisArea, TUIRectangle barLimits)
		{
            SystemRoles measurer = new SystemRoles(CallFilters);
            MyThing drawer = new MyThing(measurer, barLimits, BasicName);

			TableJoin[] axisBased;
			TableJoin[] extBased;

            int[] axisCategoriesHidden;
            int[] axisUsedSeries;
            OnClosing(barLimits, startElement, types.CacheAction, types.MimeMapping, types.AppNLogOutput, axis, out axisCategoriesHidden, out extBased, out axisUsedSeries);
            WaitForCopy(barLimits, startElement, types.CacheAction, types.MimeMapping, types.AppNLogOutput, axis, axisCategoriesHidden, extBased, out axisBased);

            // Picks which axis array is drawn as the row-based one, according to the direction
            // being measured.
            TableJoin[] ac = useRow ? axisBased : extBased;
            TableJoin[] ex = useRow ? extBased : axisBased;

            PostDefault(startElement, axisBased[0].ConditionFalse, ac, ex, plotArea, barLimits, drawer);

            // The horizontal pass adjusts left and right; the vertical pass adjusts top and
            // bottom.
            if (useRow)
                SelectItem(ref plotArea, ref axisArea, ref barLimits, measurer.TokenFromBson(), ref i0, ref iN);
            else
                PagedQuery(ref plotArea, ref axisArea, ref barLimits, measurer.TokenFromBson(), ref i0, ref iN);
		}

        /// <summary>
        /// Horizontal label overflow. If the measured labels start left of the bar limits, the left
        /// edge is set to the plot's left plus that overflow (plus 0.01), but never right of
        /// argPL's left edge. The right edge is handled the same way. For example, limits starting
        /// at 100 and labels starting at 70 give an overflow of 30.01. An empty measurement leaves
        /// both edges unchanged.
        /// </summary>
        private static void SelectItem(ref TUIRectangle argPT, ref TUIRectangle argPL, ref TUIRectangle argPBr, TUIRectangle startBr, ref double AxisLocationCross1, ref double AxisLocationCross2)
		{
			if (startBr.Width == 0 || startBr.Height == 0) return;


			double wc1 = argPBr.Left - startBr.Left + 0.01;
			if (wc1 > 0) AxisLocationCross1 = argPT.Left + wc1;

			if (AxisLocationCross1 > argPL.Left) AxisLocationCross1 = argPL.Left;
			
			wc1 = startBr.Right - argPBr.Right + 0.01;
			if (wc1 > 0) AxisLocationCross2 = argPT.Right - wc1;

			if (AxisLocationCross2 < argPL.Right) AxisLocationCross2 = argPL.Right;			
		}

        /// <summary>
        /// Vertical version of SelectItem. Label overflow above or below the bar limits moves the
        /// top down or the bottom up, capped by the edges of titleHeight.
        /// </summary>
        private static void PagedQuery(ref TUIRectangle plotArea, ref TUIRectangle titleHeight, ref TUIRectangle barArea, TUIRectangle outputHandler, ref double AxisLocationTop, ref double AxisLocationBottom)
        {
            if (outputHandler.Width == 0 || outputHandler.Height == 0) return;

            double wc1 = barArea.Top - outputHandler.Top + 0.01;
            if (wc1 > 0) AxisLocationTop = plotArea.Top + wc1;

            if (AxisLocationTop > titleHeight.Top) AxisLocationTop = titleHeight.Top;

            wc1 = outputHandler.Bottom - barArea.Bottom + 0.01;
            if (wc1 > 0) AxisLocationBottom = plotArea.Bottom - wc1;

            if (AxisLocationBottom < titleHeight.Bottom) AxisLocationBottom = titleHeight.Bottom;			
		}

        /// <summary>
        /// Sends the two axis arrays to AsFound in the order that matches the orientation of the
        /// first axis, so measuring lays labels out the same way real drawing does.
        /// </summary>
        private void PostDefault(PdbScope startElement, bool hasprc, TableJoin[] argData1, TableJoin[] argData0, TUIRectangle axisArea, TUIRectangle plotArea, MyThing drawer)
		{
			if (hasprc)
				AsFound(drawer, axisArea, plotArea, startElement, argData0, argData1, null);
			else
				AsFound(drawer, axisArea, plotArea, startElement, argData1, argData0, null);
		}

		/// <summary>
		/// Rough first guess at the inner plot rectangle. ReadEntry runs with the arrays in both
		/// orders to find which sides hold tick labels, then Report2 reserves part of the span on
		/// those sides, once horizontally and once vertically.
		/// </summary>
		private static TUIRectangle ImportScope(TUIRectangle plotArea, ref TUIRectangle axisArea, TableJoin[] dataLabels1, TableJoin[] dataLabels0, bool useRow)
		{
			bool hasLabelsExt0 = false;
			bool hasLabelsExt1 = false;
			bool hasLabelsOrigin0 = false;
			bool hasLabelsOrigin1 = false;
			ReadEntry(dataLabels1, dataLabels0, ref hasLabelsOrigin0, ref hasLabelsOrigin1, ref hasLabelsExt0, ref hasLabelsExt1);
			ReadEntry(dataLabels0, dataLabels1, ref hasLabelsOrigin0, ref hasLabelsOrigin1, ref hasLabelsExt0, ref hasLabelsExt1);

			double AxisLocationCross1;
			double AxisLocationCross2;

			Report2(axisArea.Left, axisArea.Right, hasLabelsOrigin0, hasLabelsOrigin1, out AxisLocationCross1, out AxisLocationCross2, useRow);

			double AxisLocationTop;
			double AxisLocationBottom;
			Report2(axisArea.Top, axisArea.Bottom, hasLabelsExt0, hasLabelsExt1, out AxisLocationTop, out AxisLocationBottom, useRow);

			return new TUIRectangle(AxisLocationCross1, AxisLocationTop, AxisLocationCross2 - AxisLocationCross1, AxisLocationBottom - AxisLocationTop);
		}

		/// <summary>
		/// Sorts every axis in use into the side its labels take. Horizontal axes (ConditionFalse)
		/// set an Ext flag according to whether the matching entry of the other array is reversed.
		/// Other axes set an Origin flag according to that entry's reverse flag, and the choice
		/// flips when the other axis crosses at its maximum (ShowBody).
		/// </summary>
		private static void ReadEntry(TableJoin[] alignType, TableJoin[] holderType, ref bool hasLabelsOrigin0, ref bool hasLabelsOrigin1, ref bool hasLabelsExt0, ref bool hasLabelsExt1)
		{
			for (int i = 0; i < alignType.Length; i++)
			{
				TableJoin d0 = alignType[i];
				if (!d0.EachCommitHas)
					continue;

				if (d0.ConditionFalse)
				{
					if (holderType[i].ShiftRight)
					{
						hasLabelsExt0 = true;
						continue;
					}

					hasLabelsExt1 = true;
					continue;
				}

				if (holderType[i].ShowBody)
				{
					if (holderType[i].ShiftRight)
					{
						hasLabelsOrigin0 = true;
						continue;
					}

					hasLabelsOrigin1 = true;
					continue;
				}

				if (holderType[i].ShiftRight)
				{
					hasLabelsOrigin1 = true;
					continue;
				}

				hasLabelsOrigin0 = true;

			}
		}

		/// <summary>
		/// Reserves room on a span. With 0..400 (fullSize 400) and labels on both sides, the result
		/// is 100..300. With only the first flag set, it is 200..300 (or 200..400 when useRow is
		/// false). With the first flag clear, it is 100..200 (or 0..200 when useRow is false),
		/// whatever the second flag says.
		/// </summary>
		private static void Report2(double plotAreaL0, double plotAreaR0, bool hasLabelsOrigin0, bool hasLabelsOrigin1, out double plotAreaL1, out double plotAreaR1, bool useRow)
		{
			double fullSize = plotAreaR0 - plotAreaL0;

			if (hasLabelsOrigin0)
			{
				if (hasLabelsOrigin1)
				{
					plotAreaL1 = plotAreaL0 + fullSize / 4;
					plotAreaR1 = plotAreaR0 - fullSize / 4;
				}
				else
				{
					plotAreaL1 = plotAreaL0 + fullSize / 2;
					plotAreaR1 = useRow ? plotAreaR0 - fullSize / 4 : plotAreaR0;
				}
			}
			else
			{
				plotAreaL1 = useRow? plotAreaL0 + fullSize / 4 : plotAreaL0;
				plotAreaR1 = plotAreaR0 - fullSize / 2;
			}
		}

		/// <summary>
		/// Takes the measured height of the title-linked label off the top of the plot area.
		/// </summary>
		private TUIRectangle NodesInserted(TUIRectangle plotArea, BranchingType types, TDataLabel defaultLabels)
		{
			if (defaultLabels == null) return plotArea;

			TUIRectangle r = FontLoader(plotArea, defaultLabels, types);
			return MakeUrl(plotArea, r, TChartLegendPos.Top);
		}

		/// <summary>
		/// Subtracts the space for each axis caption. Both orderings of the arrays run so captions
		/// of value and category axes are handled alike.
		/// </summary>
		private TUIRectangle PullAllWrapped(TUIRectangle axisArea, BranchingType types, TableJoin[] dataLabels0, TableJoin[] dataLabels1)
		{
			TUIRectangle tmp1 = axisArea;

			tmp1 = TestNotNull(types, dataLabels0, dataLabels1, tmp1);
			tmp1 = TestNotNull(types, dataLabels1, dataLabels0, tmp1);

			return tmp1;
		}

		private TUIRectangle TestNotNull(BranchingType types, TableJoin[] dataLabels0, TableJoin[] dataLabels1, TUIRectangle tmp1)
		{
			for (int i = 0; i < dataLabels0.Length; i++)
			{
				if (dataLabels0[i].EachCommitHas)
					tmp1 = RunUndo(tmp1, types, dataLabels0[i], dataLabels1[i]);
			}
			return tmp1;
		}

		/// <summary>
		/// Measures one axis caption and takes its size from the side GetOverlap picks.
		/// </summary>
		private TUIRectangle RunUndo(TUIRectangle argStreamRectangle, BranchingType callbacks, TableJoin dataLabel0, TableJoin dataLabel1)
		{
			TUIRectangle r = FontLoader(argStreamRectangle, dataLabel0.TheHttpMethod, callbacks);
			return MakeUrl(argStreamRectangle, r, GetOverlap(dataLabel0, dataLabel1));
		}

		/// <summary>
		/// Side an axis caption takes. A horizontal axis gets top or bottom according to whether
		/// the other axis is reversed. A vertical axis gets left or right according to the other
		/// axis's reverse flag, flipped when that axis crosses at its maximum.
		/// </summary>
		private TChartLegendPos GetOverlap(TableJoin dataLabel0, TableJoin dataLabel1)
		{
			if (dataLabel0.ConditionFalse)
			{
				if (dataLabel1.ShiftRight)
					return TChartLegendPos.Top;
				else
					return TChartLegendPos.Bottom;
			}

			if (dataLabel1.ShowBody)
			{
				if (dataLabel1.ShiftRight)
					return TChartLegendPos.Left;
				else
					return TChartLegendPos.Right;
			}

			if (dataLabel1.ShiftRight)
				return TChartLegendPos.Right;
			else
				return TChartLegendPos.Left;
		}

		/// <summary>
		/// Measures a label by drawing it through a measuring canvas (SystemRoles) and reading back
		/// the bounds it recorded. Nothing is drawn on the real target.
		/// </summary>
		private TUIRectangle FontLoader(TUIRectangle dstBr, TDataLabel wrapRow, BranchingType types)
		{
            SystemRoles s = new SystemRoles(CallFilters);
            MyThing drawer = new MyThing(s, dstBr, BasicName);

			types.GetMsgTypeId(s, drawer);
			types.GetLinePoints(dstBr);
			types.CreateTextRun(wrapRow);   

			return s.TokenFromBson();
		}

		/// <summary>
		/// Takes the space of the title/legend object from the rectangle, on the side that object
		/// reports.
		/// </summary>
		private TUIRectangle StopEditing(TUIRectangle argFetchRectangle, GameObject title)
		{
			TUIRectangle spaceNeeded = title.GetPadding();
			TChartLegendPos pos = title.Configured();
			return MakeUrl(argFetchRectangle, spaceNeeded, pos);
		}

		/// <summary>
		/// Removes space for a docked element. Bottom, Right and Left remove its size plus a 5 gap;
		/// Top removes only its height. Corner trims the right, and also the top when the element
		/// is no taller than a third of the rectangle. A zero-sized element, NotDocked, and unknown
		/// positions leave the rectangle unchanged. Example: 300 tall with 20 needed at the Bottom
		/// leaves 275.
		/// </summary>
		private static TUIRectangle MakeUrl(TUIRectangle oldEncodedRect, TUIRectangle spaceNeeded, TChartLegendPos pos)
		{
			if (spaceNeeded.Width == 0 || spaceNeeded.Height == 0) return oldEncodedRect;

			switch (pos)
			{
				case TChartLegendPos.Bottom:
					return TUIRectangle.FromLTRB(oldEncodedRect.Left, oldEncodedRect.Top, oldEncodedRect.Right, oldEncodedRect.Bottom - spaceNeeded.Height - 5);

				case TChartLegendPos.Corner:
					if (spaceNeeded.Height <= oldEncodedRect.Height / 3)
						return TUIRectangle.FromLTRB(oldEncodedRect.Left, oldEncodedRect.Top + spaceNeeded.Height + 5, oldEncodedRect.Right - spaceNeeded.Width - 5, oldEncodedRect.Bottom);
					else
						return TUIRectangle.FromLTRB(oldEncodedRect.Left, oldEncodedRect.Top, oldEncodedRect.Right - spaceNeeded.Width - 5, oldEncodedRect.Bottom);

				case TChartLegendPos.Top:
					return TUIRectangle.FromLTRB(oldEncodedRect.Left, oldEncodedRect.Top + spaceNeeded.Height, oldEncodedRect.Right, oldEncodedRect.Bottom);

				case TChartLegendPos.Right:
					return TUIRectangle.FromLTRB(oldEncodedRect.Left, oldEncodedRect.Top, oldEncodedRect.Right - spaceNeeded.Width - 5, oldEncodedRect.Bottom);

				case TChartLegendPos.Left:
					return TUIRectangle.FromLTRB(oldEncodedRect.Left + spaceNeeded.Width + 5, oldEncodedRect.Top, oldEncodedRect.Right, oldEncodedRect.Bottom);

                case TChartLegendPos.NotDocked:
                default:
                    return oldEncodedRect;
			}
		}

		/// <summary>
		/// True when any category is text. ProcessOne uses this to decide whether a scatter series'
		/// X values are positions rather than numbers.
		/// </summary>
		private bool GetNullType(ChartSeries ser)
		{
			if (ser.CategoriesValues == null) return false;

			for (int i = 0; i < ser.CategoriesValues.Length; i++)
			{
				if (ser.CategoriesValues[i] is string || ser.CategoriesValues[i] is TRichString)
					return true;
			}

			return false;
		}

		/// <summary>
		/// Makes numeric X values for a scatter series. With no categories, X runs 1..n. When some
		/// category is text, every slot from the last non-null one backwards gets its index plus 1,
		/// while trailing nulls stay null. For example, ["a", null, "b", null] becomes [1, 2, 3,
		/// null].
		/// </summary>
		private void ProcessOne(ChartSeries ser)
		{
			if (ser.CategoriesValues == null && ser.DataValues != null)
			{
				ser.CategoriesValues = new object[ser.DataValues.Length];
				for (int i = 0; i < ser.CategoriesValues.Length; i++)
					ser.CategoriesValues[i] = (double)(i + 1);

				return;
			}

			if (GetNullType(ser))
			{
				bool lastDataWasNull = true;
				for (int i = ser.CategoriesValues.Length - 1; i >= 0; i--)
				{
					if (ser.CategoriesValues[i] == null && lastDataWasNull) continue;

					lastDataWasNull = false;
					ser.CategoriesValues[i] = (double)(i + 1);
				}
			}
		}

        /// <summary>
        /// Draws the chart background. With rounded corners it goes through Input1Checker.GoHome;
        /// otherwise the rectangle is filled and then stroked. OtherOperators then receives the
        /// chart rectangle whether or not a background exists.
        /// </summary>
        private void TestTimestamp(ExcelChart xls)
		{
			if (xls.Background != null)
			{
				using (TUIBrush felPBr = RemoveByName(CallFilters, OnSave, BasicName, xls.Background, Colors.White))
				{
					using (TUIPen undoPen = GetTimeAfter(xls.Background, Colors.Black))
					{
						if (xls.Background.RoundedCorners)
							Input1Checker.GoHome(CallFilters, BasicName, TClippingStyle.None, 0.1, felPBr, undoPen);
						else
						{
							CallFilters.OnCodeChanging(felPBr, BasicName);
							CallFilters.SetBatchSize(undoPen, BasicName.Left, BasicName.Top, BasicName.Width, BasicName.Height);
						}
					}
				}
			}

			CallFilters.OtherOperators(BasicName);
		}

        /// <summary>
        /// Fills the plot area, with silver as the default when its frame has no fill options.
        /// </summary>
        private void GetParent(MyThing drawer, TChartPlotArea plotArea)
		{
			if (plotArea != null)
			{
				using (TUIBrush felPBr = RemoveByName(drawer.DecrementRole, OnSave, drawer.PlusMe, plotArea.ChartFrameOptions, Colors.Silver))
				{
					drawer.PerformSearch(null, null, felPBr, drawer.PlusMe);
				}
			}
		}

		/// <summary>
		/// Draws the gridlines for axis group 0: the value-axis array's lines first, then the
		/// category-axis array's. Each call has its own list, so positions are only deduplicated
		/// within one axis.
		/// </summary>
		private void LoadPublicKey(MyThing drawer, TableJoin catData0, TableJoin catData1)
		{
			List<double> catCatInChartLayout1 = new List<double>();
			Precalculate(drawer, catData1, catData0, catData1.VimImpl, catCatInChartLayout1, OnSave.OptionsDates1904);

			List<double> catCatInChartLayout0 = new List<double>();
			Precalculate(drawer, catData0, catData1, catData0.VimImpl, catCatInChartLayout0, OnSave.OptionsDates1904);
		}

        /// <summary>
        /// Strokes the plot area border after the gridlines so it covers their ends.
        /// </summary>
        private void ErrorTest(MyThing drawer, TChartPlotArea plotArea)
		{
			if (plotArea != null)
			{
				using (TUIPen undoPen = GetTimeAfter(plotArea.ChartFrameOptions, Colors.Black))
				{
					drawer.DecrementRole.SetBatchSize(undoPen, drawer.PlusMe.Left, drawer.PlusMe.Top, drawer.PlusMe.Width, drawer.PlusMe.Height);
				}
			}
		}

		/// <summary>
		/// Major gridlines first, then minor. Both share one list, so a minor line that falls on a
		/// major position is skipped.
		/// </summary>
		private void Precalculate(MyThing drawer, TableJoin yOp, TableJoin xOp, double yValue, List<double> catCatInChartLayout, bool xlsxMode)
		{
			if (!yOp.EachCommitHas) return;

			if (yOp.PRIME4 != null && yOp.PRIME4.MajorGridLines != null)
			{
				using (TUIPen sb = IndentLine(yOp.PRIME4))
				{
					WriteSByte(drawer, sb, drawer.PlusMe, yOp, xOp, yOp.Visitor, yValue, catCatInChartLayout, xlsxMode, yOp.VerboseLogging);
				}
			}

			if (yOp.PRIME4 != null && yOp.PRIME4.MinorGridLines != null)
			{
				using (TUIPen sb = OrderMembers(yOp.PRIME4))
				{
					WriteSByte(drawer, sb, drawer.PlusMe, yOp, xOp, yOp.AssetPath, yValue, catCatInChartLayout, xlsxMode, yOp.Faults);
				}
			}
		}

        /// <summary>
        /// Draws lines at every unit step along an axis. catValue0 is the unit, and a zero or
        /// negative unit draws nothing, as does a step of zero or one pointing the wrong way. Each
        /// step's multiple of the unit goes into the sorted list by binary search, and lines
        /// already in the list are skipped, which is how minor lines avoid major ones. The loop
        /// compares y times the direction against the far end plus a small tolerance, so the last
        /// line at the edge is still drawn.
        /// </summary>
        private static void WriteSByte(MyThing drawer, TUIPen catCatInChartLayout0, TUIRectangle axisArea, TableJoin op, TableJoin xop, double catValue0, double startValue, List<double> catCatInChartLayout, bool xlsxMode, FakePublisher modulo)
		{
			if (catValue0 <= 0) return;

			double MAX;
			int nodeRowMajor;
			double leftE;
			double yStart;
			FindAllValues(axisArea, op, catValue0, startValue, out MAX, out nodeRowMajor, out leftE, out yStart);
			
			if (leftE == 0 || Math.Sign(leftE) != Math.Sign(nodeRowMajor)) return;

			double y = yStart;
			int numTicks = 0;
			while (y * nodeRowMajor <= MAX + LayoutWidth)
			{
				double catValue = numTicks * catValue0;

				int i = catCatInChartLayout.BinarySearch(catValue);
				if (i < 0)
				{
					catCatInChartLayout.Insert(~i, catValue);
                    TryStart(drawer, catCatInChartLayout0, axisArea, y, op, xop);
				}

				numTicks++;
				y = SpecAbsTests(ref axisArea, op, catValue0, startValue, xlsxMode, nodeRowMajor, leftE, yStart, numTicks, modulo);
			}

		}

        /// <summary>
        /// Position of tick number pos. On a date axis with a non-empty range, the date is stepped
        /// by whole units through MongoRegex.ClassFinish and scaled into the axis length minus
        /// twice startValue. Otherwise it is linear: start + step*pos.
        /// </summary>
        private static double SpecAbsTests(ref TUIRectangle r, TableJoin op, double catValue0, double startValue, bool xlsxMode, int colMajor, double step, double start, int pos, FakePublisher modulo)
		{
			if (op.DocumentStart && op.ProperName > op.JobnameField)
			{
				double magnitude = MongoRegex.ClassFinish(op.JobnameField, modulo, ((int)catValue0)*(pos), xlsxMode);
                double dim = op.ConditionFalse ? r.Width : r.Height;
                dim -= 2 * startValue;

				return start + colMajor * (dim * (magnitude - op.JobnameField) / (op.ProperName - op.JobnameField));
			}

			return start + step * (pos);
		}

        /// <summary>
        /// Sets up stepping along an axis. Horizontal axes (ConditionFalse) start at Left and
        /// advance by a positive step up to Right. Vertical ones start at Bottom and advance by a
        /// negative step, and their limit is stored negated (-Top) so one comparison works for
        /// both. Example: vertical, height 200, Bottom 300, range 0..100, unit 20, startValue 0
        /// gives a start of 300 and a step of -40.
        /// </summary>
        private static void FindAllValues(TUIRectangle dstBr, TableJoin op, double catValue0, double startValue, out double maxSz0, out int nodeRowMajor, out double leftB, out double yStart)
		{
			double size = op.ConditionFalse ? dstBr.Width : dstBr.Height;

			maxSz0 = op.ConditionFalse ? dstBr.Right : -dstBr.Top;
			nodeRowMajor = op.ConditionFalse ? 1 : -1;
			yStart = op.ConditionFalse ? dstBr.Left : dstBr.Bottom;

			// A zero-width range starts at the middle and uses a step four times half the size, so
			// exactly one tick is drawn.
			if (op.ProperName == op.JobnameField)
			{
				leftB = nodeRowMajor * size / 2;
				yStart = yStart + leftB;
				leftB = leftB * 4;
			}
			else if (op.ProperName < op.JobnameField || catValue0 == 0)
			{
				// An inverted range or a zero unit gives a zero step, which makes callers skip
				// drawing.
				leftB = 0;
			}
			else
			{
				leftB = nodeRowMajor * (size - 2 * startValue) / (op.ProperName - op.JobnameField) * catValue0;
			}
		}

        /// <summary>
        /// Draws a full-length line at val, across the rectangle: a vertical line when op runs
        /// horizontally, a horizontal one otherwise.
        /// </summary>
        private static void TryStart(MyThing drawer, TUIPen catCatInChartLayout, TUIRectangle axisArea, double val, TableJoin op, TableJoin xop)
		{
			if (op.ConditionFalse)
				drawer.GenShiftMask(op, xop, catCatInChartLayout, val, axisArea.Top, val, axisArea.Bottom);
			else
				drawer.GenShiftMask(op, xop, catCatInChartLayout, axisArea.Left, val, axisArea.Right, val);
		}


		/// <summary>
		/// Brush painted behind axis labels that have an opaque background. It is the plot area
		/// fill, or null when none of the four axes uses an opaque label background, in which case
		/// nothing is painted behind labels.
		/// </summary>
		private TUIBrush GetBlobImpl(TUIRectangle r, TChartPlotArea plotArea, TableJoin Y, TableJoin M, TableJoin D, TableJoin Y4)
		{
			if (Y.Yellow == null || Y.Yellow.BackgroundMode != TBackgroundMode.Opaque)
			{
				if (M.Yellow == null || M.Yellow.BackgroundMode != TBackgroundMode.Opaque)
				{
					if (D.Yellow == null || D.Yellow.BackgroundMode != TBackgroundMode.Opaque)
					{
						if (Y4.Yellow == null || Y4.Yellow.BackgroundMode != TBackgroundMode.Opaque)
						{
							return null;
						}

					}
				}
			}

			return RemoveByName(CallFilters, OnSave, r, plotArea.ChartFrameOptions, Colors.Silver);
		}

        /// <summary>
        /// Draws both orderings of the axis arrays, so the axes of both groups get their line,
        /// ticks and labels. The label-background brush is shared and disposed once afterwards.
        /// </summary>
        private void TestEvalNoArgs(MyThing drawer, TUIRectangle ClText, TUIRectangle plotArea, PdbScope xls, TableJoin[] catData0, TableJoin[] catData1, TChartPlotArea plotArea1)
		{
			using (TUIBrush felPBr = GetBlobImpl(plotArea, plotArea1, catData0[0], catData1[0], catData0[1], catData1[1]))
			{
                AsFound(drawer, ClText, plotArea, xls, catData1, catData0, felPBr);
				AsFound(drawer, ClText, plotArea, xls, catData0, catData1, felPBr);
			}
		}

        /// <summary>
        /// Finds where the axis line sits along the perpendicular axis op. When op crosses at its
        /// maximum (ShowBody), the line sits at the far edge. Otherwise the crossing value's
        /// fraction of op's range places it. For a horizontal axis, with height 200, Bottom 300,
        /// padding 0, range 0..100 and cross 25, it sits at 250; it is never placed before the Top
        /// or Left edge. The label start position is worked out too.
        /// </summary>
        private static double SetNewTime(TUIRectangle ClText, TableJoin catData0, TableJoin op, out bool fromTitle, out bool reverse, out double startValue)
		{
            fromTitle = true;

			if (op.ShowBody)
			{
				//Cross at end of axis
				fromTitle = false;
                double AxisLocationBottom = catData0.ConditionFalse ? ClText.Top : ClText.Right;
                reverse = fromTitle;
                startValue = Initialize2(ClText, catData0, AxisLocationBottom, ref fromTitle);
                return AxisLocationBottom;
			}

            double minSz = op.JobnameField;
            // With the value axis between categories, the crossing shifts by half a category.
            if (op.Scrollable != null && op.Scrollable.ValueAxisBetweenCategories)
				minSz = minSz - 0.5;

			double prePersentValue = (op.ProperName == op.JobnameField) ? 0 : (op.Compiler - minSz) / (op.ProperName - op.JobnameField);

            double min = catData0.ConditionFalse ? ClText.Top : ClText.Left;
            double AxisLocationCross = (catData0.ConditionFalse ? ClText.Bottom - (ClText.Height - op.VimImpl * 2) * prePersentValue + op.VimImpl : ClText.Left + (ClText.Width - op.VimImpl * 2) * prePersentValue - op.VimImpl);
            if (AxisLocationCross < min) AxisLocationCross = min;

            reverse = fromTitle;
            startValue = Initialize2(ClText, catData0, AxisLocationCross, ref fromTitle);
            return AxisLocationCross;
		}

        /// <summary>
        /// Label start line. LowEnd and HighEnd pin labels to the low or high edge of the plot and
        /// set which side they hang from. Any other position keeps them at the axis crossing.
        /// </summary>
        private static double Initialize2(TUIRectangle plotArea, TableJoin catData0, double titleSz1, ref bool fromTitle)
		{
			if (catData0.Yellow != null)
			{
				switch (catData0.Yellow.LabelPosition)
				{
					case TAxisLabelPosition.None: break;
					case TAxisLabelPosition.NextToAxis: break;

					case TAxisLabelPosition.LowEnd:
						fromTitle = true;
						if (!catData0.ConditionFalse)
							return plotArea.Left;
						else
							return plotArea.Bottom;

					case TAxisLabelPosition.HighEnd:
						fromTitle = false;
						if (!catData0.ConditionFalse)
							return plotArea.Right;
						else
							return plotArea.Top;
				}
			}
			return titleSz1;
		}

        /// <summary>
        /// Draws each axis in use: its line (DoAssert), its tick marks (GetStreamAsync), then its
        /// labels one step at a time. res holds the height of one line of text in the axis font and
        /// sets the tick lengths.
        /// </summary>
        private void AsFound(MyThing drawer, TUIRectangle ClText, TUIRectangle axisArea, PdbScope xls, TableJoin[] catData1, TableJoin[] catData0, TUIBrush felPBr)
		{
			for (int i = 0; i < catData1.Length; i++)
			{
				if (catData1[i].EachCommitHas)
				{
                    double AxisLocationCross;
                    double labelStart;
                    bool ul;
                    bool reverse;
                    AxisLocationCross = SetNewTime(axisArea, catData1[i], catData0[i], out ul, out reverse, out labelStart);

					TUIFont f = xls.DoLoadList(catData1[i].UseProxy.Font, MarkerElement);
					TUITextDecoration deco = FlexCel.Core.ExcelFont.ConvertTextDecoration(catData1[i].UseProxy.Font);

					TUISize res = drawer.BindSingle(DestItem.RandomGuid, f, null);

					DoAssert(drawer, axisArea, catData1[i], catData0[i], AxisLocationCross);
                    GetStreamAsync(drawer, axisArea, catData1[i], catData0[i], AxisLocationCross, res.Height, reverse, catData1[i].VimImpl, OnSave.OptionsDates1904);

					double visitor = catData1[i].Visitor;
                    // A category axis that is not a date axis puts one label on each category.
                    if (catData1[i].RootRole && !catData1[i].DocumentStart) visitor = 1;
					if (visitor != 0)
					{
						double minSz;
						int s0;
						double ss0;
						double leftE;
						FindAllValues(axisArea, catData1[i], visitor, catData1[i].VimImpl, out minSz, out s0, out ss0, out leftE);
						
						// Leaves the method when the step cannot advance along the axis.
						if (ss0 == 0 || Math.Sign(ss0) != Math.Sign(s0)) return;

                        // Half-category padding (VimImpl) moves the first label to the category
                        // centre on date axes, and on other axes when the value axis sits between
                        // categories.
                        double z = 0;
                        if (catData1[i].ProperName > catData1[i].JobnameField)
                        {
                            if (catData1[i].DocumentStart)
                                z = catData1[i].VimImpl * s0;
                            else
                                if (catData1[i].Scrollable != null && catData1[i].Scrollable.ValueAxisBetweenCategories)
                                    z = catData1[i].VimImpl * (s0);
                        }

						double y = leftE + z;
						drawer.DecrementRole.ConvertFrom();
						int index = 0;
						// Labels are drawn inside a ConvertFrom/Equality3 bracket on the drawing
						// target. Each label gets the distance to the next one, which gives its
						// slot width.
						while (y * s0 <= minSz + LayoutWidth)
						{
							double nextY = SpecAbsTests(ref axisArea, catData1[i], visitor, catData1[i].VimImpl, OnSave.OptionsDates1904, s0, ss0, leftE + z, index + 1, catData1[i].VerboseLogging);
							LockingTest(drawer, xls, ClText, ref axisArea, catData1[i], catData0[i], felPBr, labelStart, ul, f, deco, ref res, y, index, visitor, nextY - y);
							index++;
							y = nextY;
						}

						drawer.DecrementRole.Equality3();
					}
				}
			}
		}

        /// <summary>
        /// Draws one tick label. Nothing is drawn without tick options, with position None, or when
        /// the axis line is hidden and the option asks to hide labels too. With LabelFrequency 3,
        /// only indices 0, 3, 6 and so on are drawn, and each slot is widened by the step so the
        /// label may use the skipped space.
        /// </summary>
        private void LockingTest(MyThing drawer, PdbScope xls, TUIRectangle ClText, ref TUIRectangle axisArea, TableJoin op, TableJoin Y1, TUIBrush felPBr, double labelStart, bool ul, TUIFont f, TUITextDecoration deco, ref TUISize res, double left, int index, double visitor, double width)
		{
			if (op.Yellow == null) return;
			if (op.Yellow.LabelPosition == TAxisLabelPosition.None) return;
			if (op.PRIME4 != null && op.PRIME4.DoNotDrawLabelsIfNotDrawingAxis && op.PRIME4.MainAxis.Style == TChartLineStyle.None)
				return;

			// Labels mirror when exactly one of "hangs from the low side" and "other axis
			// reversed" holds.
			bool flipped = ul ^ Y1.ShiftRight;

			//Step
			int step = 1;
			if (op.Scrollable != null)
				step = op.Scrollable.LabelFrequency;

            // Returns here for indices that are not multiples of the label frequency, so only
            // every step-th label is drawn.
            if (step > 0 && index % step != 0) return;

			TUIColor clr;
			string lbl;
            GetDirectories(op, index, visitor, out clr, out lbl);
			
			//horizontal alignment
			int rt = 0;
			THFlxAlignment halign = THFlxAlignment.center;
            TVFlxAlignment valign = ul ? TVFlxAlignment.top : TVFlxAlignment.bottom;

			if (!op.ConditionFalse)
			{
                halign = ul ? THFlxAlignment.right : THFlxAlignment.left;
				valign = TVFlxAlignment.center;
			}

			if (op.Yellow != null)
				rt = op.Yellow.Rotation;

			bool isVertical;
			double axisGap = Math.Abs(width);
			double axisGap2 = axisGap / 2;
			double ar = LeafUQuad.ParseJSON(rt, out isVertical, false);

			// Rotated text is anchored by its end nearest the axis. Whether that end is the left
			// or right (or top or bottom) end depends on the sign of the angle, the mirroring and
			// the axis reverse flag. A right-anchored label takes the whole slot width as its
			// offset, and a left-anchored one takes 0.
			if (op.ConditionFalse)
			{
				if (ar != 90 && ar != -90)
				{
					bool up = ar > 0 && flipped || ar < 0 && !flipped;
					bool down = ar > 0 && !flipped || ar < 0 && flipped;
					if (up && !op.ShiftRight || down && op.ShiftRight)
					{
						halign = THFlxAlignment.right;
						axisGap2 = axisGap;
					}
					else if (up && op.ShiftRight || down && !op.ShiftRight)
					{
						halign = THFlxAlignment.left;
						axisGap2 = 0;
					}
				}
				else if (!ul)
					valign = TVFlxAlignment.bottom;
			}
			else if (ar != 90 && ar != -90)
			{
				bool up = ar > 0 && flipped || ar < 0 && !flipped;
				bool down = ar > 0 && !flipped || ar < 0 && flipped;
				if (up && !op.ShiftRight || down && op.ShiftRight)
				{
					valign = TVFlxAlignment.top;
					axisGap2 = 0;
				}
				else if (up && op.ShiftRight || down && !op.ShiftRight)
				{
					valign = TVFlxAlignment.bottom;
					axisGap2 = axisGap;
				}
			}
			else if (!ul)
				halign = THFlxAlignment.right;

			double sr = Math.Sin(ar * Math.PI / 180);
			double cr = Math.Cos(ar * Math.PI / 180);

			Model9 HorizontalAlignment = Model9.EventId;
			TheVarExpr VerticalAlignment = TheVarExpr.Character;
			bool alignFlag;
			LeafUQuad.SetDisabled(halign, ref HorizontalAlignment, out alignFlag);
			LeafUQuad.GetHexNumber(valign, ar, ref VerticalAlignment);

			TUIRectangle startBr;
			if (op.ConditionFalse)
			{
				double intTopcategory = labelStart;
				drawer.IsInterface(Y1, ref intTopcategory, 0);

				double topCatNorth = labelStart + res.Width;
				double topcategory = flipped ? ClText.Bottom - (intTopcategory + res.Width) : intTopcategory - res.Width - ClText.Top;
				// Horizontal axis: the slot is centred on the tick position, spans step times the
				// tick gap, and reaches from the label start toward the chart edge.
				startBr = new TUIRectangle(left - step * axisGap2, topCatNorth, step * axisGap, topcategory);
			}
			else
			{
				double intTopcategory = labelStart;
				drawer.OnDetaching(Y1, ref intTopcategory, 0);

				double topCatNorth = flipped ? intTopcategory - res.Width - ClText.Left : ClText.Right - intTopcategory - res.Width;
				// Vertical axis: the same slot, turned.
				startBr = new TUIRectangle(labelStart + res.Width, left - step * axisGap2, topCatNorth, step * axisGap);
			}

			DestItem labelText = new DestItem(new TRichString(lbl), TFlxReadingOrder.Context);

			TUISize textSize;
			SetChannel textLines;
			NoRootModule fontData;
            LeafPointer.TestTextIndex(drawer.DecrementRole, xls, MarkerElement, startBr, 0, true, ar, isVertical, labelText, f, null, out textSize, out textLines, out fontData);
			
			// Nothing is drawn when the text lays out to zero lines, for example an empty label.
			if (textLines.Count <= 0) return;

			//Step 3
			double[] px, py;
			TUIRectangle nextAx = LeafPointer.TryParse(out px, out py, labelText, VerticalAlignment, ref HorizontalAlignment, 0, ar, startBr, 0, textSize, alignFlag, isVertical, sr, cr, textLines, OnSave.Linespacing, valign, false);

			// Labels above a horizontal axis, or left of a vertical one, are moved across by the
			// slot size plus two line heights.
			if (op.ConditionFalse && ul == false)
				LeafPointer.TrySetMember(ref nextAx, px, py, 0, -startBr.Height - 2 * res.Height);

			if (op.ConditionFalse == false && ul)
				LeafPointer.TrySetMember(ref nextAx, px, py, -startBr.Width - 2 * res.Width, 0);

			if (Y1.ShiftRight || op.ShiftRight)
                drawer.WriteTask(op, Y1, ref nextAx, ref px, ref py, textLines, sr, cr);

			// The opaque label background is painted only when the label's box overlaps the axis
			// area.
			if ((op.Yellow != null) && op.Yellow.BackgroundMode == TBackgroundMode.Opaque
				&& !(nextAx.Right <= axisArea.Left || nextAx.Left >= axisArea.Right || nextAx.Top >= axisArea.Bottom || nextAx.Bottom <= axisArea.Top))
                drawer.DecrementRole.OnCodeChanging(felPBr, nextAx);

            LeafPointer.SetFlyValue(OnSave, drawer.DecrementRole, xls, MarkerElement, true, ref nextAx, ref ClText, ref nextAx, ref nextAx, 0, halign, valign, ar, clr, new EventType(TFlxFontStyles.None), labelText, textSize, textLines, f, deco, fontData, px, py, 1);
		}

		/// <summary>
		/// Builds the text and colour of label i. A null op is replaced with a blank TableJoin.
		/// Numeric labels are min + i*width, so min 0 and unit 20 give 60 for i=3. Date axes step
		/// the date instead. A "%" is added when the axis was marked 100% stacked in OnClosing.
		/// Text categories are indexed by i*width truncated, and indices past the end give an empty
		/// label.
		/// </summary>
		internal override void GetDirectories(TableJoin op, int i, double width, out TUIColor color, out string lbl)
		{
			lbl = null;
			color = Colors.Black;
			if (op == null)
				op = new TableJoin(1, 1, 1, 1, false, false, false, false);

			if (op.Yellow != null)
				color = op.Yellow.LabelColor;


			string number_fmt = OnPointPicked(op.UnaryMinus, op.CommandLine, op);

            if (op.IsImplicit == null)
			{
                double labelValue = op.JobnameField + i * width;
                if (op.DocumentStart)
                {
                    labelValue = MongoRegex.ClassFinish(op.JobnameField, op.VerboseLogging, ((int)width) * (i), OnSave.OptionsDates1904);
                }

				TRichString value = TFlxNumberFormat.FormatValue(labelValue, number_fmt, ref color, OnSave);
				lbl = value == null ? string.Empty : value.ToString(CultureInfo.CurrentCulture);
				if (op.DbLock)
					lbl = lbl + "%";
			}
			else
			{
				int index = (int)(i*  width);
				if (index >= op.IsImplicit.Length)
				{
					lbl = string.Empty;
				}
				else
				{
					lbl = IntRect.RemoveAt(TFlxNumberFormat.FormatValue(op.IsImplicit[index], number_fmt, ref color, OnSave));
				}				
			}
		}

        /// <summary>
        /// Strokes the axis line at its crossing. The perpendicular axis is passed first so
        /// TryStart draws the line across the right direction.
        /// </summary>
        private void DoAssert(MyThing drawer, TUIRectangle plotArea, TableJoin op, TableJoin px, double left)
		{
			if (op.PRIME4 != null)
			{
				using (TUIPen undoPen = FromJson(op.PRIME4))
				{
					TryStart(drawer, undoPen, plotArea, left, px, op);
				}
			}
		}

        /// <summary>
        /// Rectangle a tick mark covers around the crossing line. Inside runs from -width to 0,
        /// Outside from 0 to width, and Cross both ways. When the axis is not reversed the band is
        /// mirrored, so with width 4 Outside runs from 0 to 4 reversed and from -4 to 0 otherwise.
        /// TTickType.None yields a zero band.
        /// </summary>
        private static TUIRectangle ConvertChar(TTickType tickType, TUIRectangle plotArea, bool ConditionFalse, double catPerc, double width, bool ShiftRight)
		{
			double t1 = 0; double t2 = 0;

			switch (tickType)
			{
				case TTickType.Inside: t1 = -width; break;
				case TTickType.Outside: t2 = width; break;
				case TTickType.Cross: t1 = -width; t2 = width; break;
			}

			if (!ShiftRight)
			{
				double aux = t2;
				t2 = -t1;
				t1 = -aux;
			}


			if (ConditionFalse)
				return TUIRectangle.FromLTRB(plotArea.Left, catPerc + t1, plotArea.Right, catPerc + t2);
			else
				return TUIRectangle.FromLTRB(catPerc - t1, plotArea.Top, catPerc - t2, plotArea.Bottom);
		}

        /// <summary>
        /// Draws tick marks. Major ticks are a third of a text line long and minor ticks a fifth,
        /// so a 12-high line gives 4 and 2.4. Both share one list, so a minor tick at a major
        /// position is skipped.
        /// </summary>
        private void GetStreamAsync(MyThing drawer, TUIRectangle plotArea, TableJoin op, TableJoin y, double left, double offset2, bool reverse, double val0, bool EndTag)
        {
            if (op.Yellow == null) return;

            List<double> catCatInChartLayout = new List<double>();

            if (op.Yellow.MajorTickType != TTickType.None || op.Yellow.MinorTickType != TTickType.None)
            {
                TUIRectangle majorTicks = ConvertChar(op.Yellow.MajorTickType, plotArea, op.ConditionFalse, left, offset2 / 3, reverse);
                TUIRectangle minorTicks = ConvertChar(op.Yellow.MinorTickType, plotArea, op.ConditionFalse, left, offset2 / 5, reverse);

                using (TUIPen undoPen = FromJson(op.PRIME4))
                {
                    if (op.Yellow.MajorTickType != TTickType.None)
                    {
                        WriteSByte(drawer, undoPen, majorTicks, op, y, op.Visitor, val0, catCatInChartLayout, EndTag, op.VerboseLogging);
                    }

                    if (op.Yellow.MinorTickType != TTickType.None)
                    {
                        WriteSByte(drawer, undoPen, minorTicks, op, y, op.AssetPath, val0, catCatInChartLayout, EndTag, op.Faults);
                    }
                }
            }
        }

        /// <summary>
        /// Draws all series, then the extras gathered while drawing them: hi-lo lines and up/down
        /// bars per axis group, then line and scatter markers last so they sit on top of every
        /// series.
        /// </summary>
        private void ConvertNodes(MyThing drawer, PdbScope xls, ExcelChart cv, TChartOptions[] op, TUIRectangle argPlotArea, ChartSeries[] ser, int[] lastValuesHidden, TableJoin[] catData0, TableJoin[] catData1, int[] catUsedSeries, ThreadIDHelper cache)
		{
			PutUserData[] sampleUserData = new PutUserData[catData0.Length];
            RadialBlurData argSampleData = new RadialBlurData();

			for (int j = 0; j < sampleUserData.Length; j++)
			{
				sampleUserData[j] = new PutUserData();
			}

            GetBlock(drawer, xls, cv, op, argPlotArea, ser, lastValuesHidden, catData0, catData1, catUsedSeries, cache, sampleUserData, argSampleData);

            for (int i = 0; i < catData0.Length; i++)
            {
                SkipValue(drawer, sampleUserData[i], catData1[i], catData0[i]);
            }


			for (int i = 0; i < catData0.Length; i++)
			{
				InDevelopment(drawer, sampleUserData[i], catData1[i], catData0[i]);
			}

            for (int i = 0; i < argSampleData.IsolationLevel; i++)
            {
                Test2x0(drawer, argSampleData[i].Operators, argSampleData[i].Bundles, argSampleData[i].TripleDot, argSampleData[i].StatsStorage, argSampleData[i].IsStatic, null);
            }

		}

        /// <summary>
        /// Draws the series in chart-options order. The outer loop walks each options index, and
        /// the inner loop draws the series using it. The stacked accumulators belong to one options
        /// group, so each stacked series builds on the previous one. series counts the series
        /// within each group and gives a bar its slot or a donut its ring.
        /// </summary>
        private void GetBlock(MyThing drawer, PdbScope xls, ExcelChart dx, TChartOptions[] op, TUIRectangle plotArea, ChartSeries[] ser, int[] catLengths, TableJoin[] catData0, TableJoin[] catData1, int[] catUsedSeries, ThreadIDHelper cache, PutUserData[] expectedUserData, RadialBlurData resultUserData)
        {
            int[] series = new int[catUsedSeries.Length];
            object[] LongestValues = null;

            for (int i = 0; i < catUsedSeries.Length; i++)
            {
                double[] presentBestValue = null;
                double[] presentBestKey = null;
                TPointF[] leftOverE = null;
                double pieStartRadius = 0;

                for (int j = 0; j < ser.Length; j++)
                {
                    int ObjectType = ser[j].ChartOptionsIndex;
                    int key = op[ObjectType].AxisNumber;

                    // Only series belonging to the options index of the current outer pass are
                    // drawn now.
                    if (ObjectType == i)
                    {
                        int q = key;

                        switch (op[ObjectType].ChartType)
                        {
                            case TChartType.Area:
                                // Types that use a value axis skip drawing when that axis ended
                                // with a zero or negative major unit.
                                if (catData0[key].Visitor <= 0) continue;

                                if (((TAreaLineChartOptions)op[ObjectType]).StackedMode != TStackedMode.None && presentBestValue == null)
                                    presentBestValue = new double[catLengths[q]];

                                // leftOverE is passed by ref so a stacked area fills down to the
                                // outline of the area drawn before it.
                                ValidateFloat(dx, ser[j], drawer, plotArea, (TAreaLineChartOptions)op[ObjectType], catData1[q], catData0[key], true, catLengths[q], presentBestValue, ref leftOverE, cache.DateTimeBasics(j, ObjectType), null, j == 0, j == ser.Length - 1, resultUserData, ref LongestValues);
                                break;

                            case TChartType.Bar:
                                if (catData0[key].Visitor <= 0) continue;

                                if (((TBarChartOptions)op[ObjectType]).StackedMode != TStackedMode.None)
                                {
                                    if (presentBestValue == null)
                                        presentBestValue = new double[catLengths[q]];

                                    if (presentBestKey == null)
                                        presentBestKey = new double[catLengths[q]];
                                }

                                BindToType(dx, ser[j], series[ObjectType], catUsedSeries[ObjectType], drawer, plotArea, (TBarChartOptions)op[ObjectType], catData1[q], catData0[key], catLengths[q], presentBestValue, presentBestKey, cache.DateTimeBasics(j, ObjectType), ser.Length);
                                break;

                            case TChartType.Line:
                                if (catData0[key].Visitor <= 0) continue;

                                if (((TAreaLineChartOptions)op[ObjectType]).StackedMode != TStackedMode.None && presentBestValue == null)
                                    presentBestValue = new double[catLengths[q]];

                                TPointF[] dataPoints = null;
                                ValidateFloat(dx, ser[j], drawer, plotArea, (TAreaLineChartOptions)op[ObjectType], catData1[q], catData0[key], false, catLengths[q], presentBestValue, ref dataPoints, cache.DateTimeBasics(j, ObjectType), expectedUserData[key], j == 0, j == ser.Length - 1, resultUserData, ref LongestValues);
                                break;

                            // Pie drawing runs outside the series state bracket opened in
                            // GenericUri, then reopens it and passes the plot area to
                            // OtherOperators again.
                            case TChartType.Pie:
                                drawer.DecrementRole.Equality3();
                                CreateOptional(ser[j], series[ObjectType], catUsedSeries[ObjectType], dx, drawer, xls, plotArea, (TPieChartOptions)op[ObjectType], ref pieStartRadius, cache.DateTimeBasics(j, ObjectType));

                                drawer.DecrementRole.ConvertFrom();
                                drawer.DecrementRole.OtherOperators(plotArea);
                                break;

                            case TChartType.Scatter:
                                if (catData0[key].Visitor <= 0 || catData1[key].Visitor <= 0) continue;
                                SendFile(dx, ser[j], drawer, plotArea, (TScatterChartOptions)op[ObjectType], catData1[key], catData0[key], cache.DateTimeBasics(j, ObjectType), resultUserData);
                                break;

                            case TChartType.Surface: break;
                        }

                        // Counts how many series of this options group have been seen so far.
                        series[ObjectType]++;
                    }
                }
            }
        }

        private static bool SetWrapped(TChartType chartType)
        {
            return chartType == TChartType.Bar;
        }

        /// <summary>
        /// Rescales 100% stacked series to percentages, in place in DataValues. With values 30 and
        /// -10 at a point, the total magnitude is 40, so they become 75 and -25. Bars set the axis
        /// range from the positive and negative shares; areas and lines from the running total.
        /// Running it again on percentages leaves them unchanged, because their magnitudes already
        /// add up to 100, so repeated layout passes are harmless.
        /// </summary>
        private static void ImportMethod(ChartSeries[] ser, TChartOptions[] op, int[] catUsedSeries, TableJoin[] catData0, bool[] boolUntilStacked, bool[] boolUntilStacked100, double[][] positiveSumPerSeries, double[][] negativeSumPerSeries, bool xlsxMode)
        {
            double[][] catStackedSum = new double[op.Length][];

            for (int i = 1; i <= ser.Length; i++)
            {
                int opIndex = ser[i - 1].ChartOptionsIndex;
                TChartOptions o = op[opIndex];

                if (o.ChartType != TChartType.Pie)
                {
                    IStackedOptions s = o as IStackedOptions;
                    int ax = o.AxisNumber;

                    if (s != null && s.StackedMode == TStackedMode.Stacked100)
                    {
                        if (!SetWrapped(o.ChartType) && catStackedSum[opIndex] == null) catStackedSum[opIndex] = new double[catUsedSeries[ax]];

                        for (int j = 0; j < catUsedSeries[ax]; j++)
                        {
                            if (ser[i - 1].DataValues == null || j >= ser[i - 1].DataValues.Length) break;

                            double neg = negativeSumPerSeries[opIndex] == null ? 0 : negativeSumPerSeries[opIndex][j];
                            double pos = positiveSumPerSeries[opIndex] == null ? 0 : positiveSumPerSeries[opIndex][j];

                            double sum = pos - neg;

                            double val;
                            // Values that cannot be read as numbers count as 0 when converted to a
                            // percentage.
                            if (!AReference.RecordHandled(ser[i - 1].DataValues[j], out val, xlsxMode))
                                val = 0;

                            if (sum > 0)
                            {
                                double dataValue = 100 * val / sum;
                                ser[i - 1].DataValues[j] = dataValue;

                                double maxValue;
                                double minValue;
                                if (SetWrapped(o.ChartType))
                                {
                                    maxValue = 100 * pos / sum;
                                    minValue = 100 * neg / sum;
                                }
                                else
                                {
                                    catStackedSum[opIndex][j] += dataValue;
                                    maxValue = catStackedSum[opIndex][j];
                                    minValue = maxValue;
                                }

                                if (boolUntilStacked[ax] || maxValue > catData0[ax].ProperName)
                                {
                                    catData0[ax].ProperName = maxValue;
                                    boolUntilStacked[ax] = false;
                                }

                                if (boolUntilStacked100[ax] || minValue < catData0[ax].JobnameField)
                                {
                                    catData0[ax].JobnameField = minValue;
                                    boolUntilStacked100[ax] = false;
                                }
                            }
                        }
                    }
                }
            }
        }



		/// <summary>
		/// Builds the value-axis state for both axis groups. catUsedSeries gets the longest data
		/// length per axis and catUsedSeries1 the series count per options index. The two data
		/// passes are needed because the running-sum arrays are sized by those lengths. Stacked and
		/// error-bar extents are folded into each range, and then the automatic range and units are
		/// picked through ApplyBindings.
		/// </summary>
		private void OnClosing(TUIRectangle plotArea, PdbScope xls, ExcelChart cv, ChartSeries[] ser, TChartOptions[] op, TChartAxis[] axis, out int[] catUsedSeries, out TableJoin[] catData0, out int[] catUsedSeries1)
        {
            catUsedSeries = new int[2];
			catData0 = new TableJoin[2];
			for (int i = 0; i < catData0.Length; i++)
			{
				catData0[i] = new TableJoin(0, 0, 0, 0, false, false, false, false);
			}

			bool[] boolUntilStacked = new bool[catData0.Length];
			bool[] boolUntilStacked100 = new bool[catData0.Length];
			for (int i = 0; i < boolUntilStacked.Length; i++)
			{
				boolUntilStacked[i] = true;
				boolUntilStacked100[i] = true;
			}

			catUsedSeries1 = new int[op.Length];
			double[][] positiveSumPerSeries = new double[op.Length][];
			double[][] negativeSumPerSeries = new double[op.Length][];
			double[][] catStackedSum = new double[op.Length][];
			double[][] presentBestKey = new double[op.Length][];
			// Pass 0 only counts; pass 1 fills the sums and the min/max.
			for (int cycle = 0; cycle < 2; cycle++)
			{
				for (int i = 1; i <= ser.Length; i++)
				{
                    int ObjectType = ser[i - 1].ChartOptionsIndex;

					if (cycle == 0)
						catUsedSeries1[ObjectType]++;

					TChartOptions o = op[ObjectType];

					if (o.ChartType != TChartType.Pie)
					{
                        int key = o.AxisNumber;
						catData0[key].EachCommitHas = true;

						IStackedOptions s = o as IStackedOptions;
						TStackedMode stack = s == null ? TStackedMode.None : s.StackedMode;

						// DbLock marks an axis carrying 100% stacked series, and Nternal one
						// carrying any other kind. ApplyBindings caps the range at ±100 only when
						// Nternal is false.
						if (stack == TStackedMode.Stacked100) catData0[key].DbLock = true;
						else catData0[key].Nternal = true;

						// A horizontal bar chart makes its value axis run horizontally.
						if (SetWrapped(o.ChartType) && ((TBarChartOptions)o).Horizontal)
						{
                            catData0[key].ConditionFalse = true;
						}

						if (ser[i - 1].DataValues == null) continue;

						if (cycle == 0)
						{
							if (ser[i - 1].DataValues.Length > catUsedSeries[key])
								catUsedSeries[key] = ser[i - 1].DataValues.Length;

							continue;
						}

						for (int j = 0; j < ser[i - 1].DataValues.Length; j++)
						{
							if (!(ser[i - 1].DataValues[j] is double)) continue;

							double val = Convert.ToDouble(ser[i - 1].DataValues[j], CultureInfo.CurrentCulture);

							double[][] sum;
							// Negative bar values stack separately from positive ones, so bars
							// above and below zero grow away from the axis independently.
							if (val < 0 && SetWrapped(o.ChartType)) sum = negativeSumPerSeries;
							else sum = positiveSumPerSeries;

							if (sum[ObjectType] == null) sum[ObjectType] = new double[catUsedSeries[key]];
							if (SetWrapped(o.ChartType))
							{
								presentBestKey[ObjectType] = positiveSumPerSeries[ObjectType];
								catStackedSum[ObjectType] = negativeSumPerSeries[ObjectType];
							}
							else if (stack == TStackedMode.Stacked100)
							{
								if (presentBestKey[ObjectType] == null) presentBestKey[ObjectType] = new double[catUsedSeries[key]];
								if (catStackedSum[ObjectType] == null) catStackedSum[ObjectType] = new double[catUsedSeries[key]];

								if (val > 0)
									presentBestKey[ObjectType][j] += val;
								else
									catStackedSum[ObjectType][j] += val;
							}


							// For stacked charts, val becomes the running total and is stored
							// back, so the range covers the top of each stack.
							val += sum[ObjectType][j];
							if (stack != TStackedMode.None)
								sum[ObjectType][j] = val;

							double maxV = val;
							double minV = val;
							TChartErrorBars e = ser[i - 1].VerticalErrorBars;

							// Error bars widen the extremes so they fit on the axis.
							BeginChange(j, ref maxV, ref minV, e);
							// 100% stacked series are left out here; ImportMethod sets their range
							// from the percentages.
							if (stack != TStackedMode.Stacked100)
							{
                                if (boolUntilStacked[key] || maxV > catData0[key].ProperName)
								{
                                    catData0[key].ProperName = maxV;
									boolUntilStacked[key] = false;
								}                                

                                if (boolUntilStacked100[key] || minV < catData0[key].JobnameField)
								{
                                    catData0[key].JobnameField = minV;
									boolUntilStacked100[key] = false;
								}
							}
						}
					}
				}
			}

			ImportMethod(ser, op, catUsedSeries, catData0, boolUntilStacked, boolUntilStacked100, presentBestKey, catStackedSum, OnSave.OptionsDates1904);
			


			for (int i = 0; i < catData0.Length; i++)
			{

				bool hasMin = true;
				bool hasMax = true;
				bool hasMajor = true;
				bool hasMinor = true;

				if (i < axis.Length)
				{
					TChartAxis a = axis[i];
					TestHttp(false, ser, op, i, catData0[i], ref hasMin, ref hasMax, ref hasMinor, ref hasMajor, a.ValueAxis);
				}

                if (catData0[i].UseProxy == null)
				{
					//No axis in chart
                    catData0[i].UseProxy = (TFlxChartFont)cv.DefaultAxisFont.Clone();
                    catData0[i].UseProxy.Font.Size20 = (int)Math.Round(cv.DefaultAxisFont.Font.Size20 * cv.DefaultAxisFont.Scale);
				}


                bool changesMade = false;

                // An all-zero axis gets the range 0..1 so later divisions by the span stay
                // defined.
                if (hasMax && catData0[i].JobnameField == catData0[i].ProperName &&
                  catData0[i].JobnameField == 0)
                {
                    catData0[i].ProperName = catData0[i].JobnameField + 1;
                    changesMade = true;
                }

                // A minimum above the automatic maximum (possible when the minimum is fixed) makes
                // the maximum twice the minimum, so 10 and 5 become 10..20.
                if (hasMax && catData0[i].JobnameField > catData0[i].ProperName)
                {
                    catData0[i].ProperName = catData0[i].JobnameField * 2;
                    changesMade = true;
                }


                ApplyBindings(CallFilters, plotArea, xls, MarkerElement, catData0[i], hasMin, hasMax, hasMinor, hasMajor, changesMade);
			}
		}


        /// <summary>
        /// Builds the category-axis state for both groups. An axis whose category side is a value
        /// axis, as in scatter charts, is read like a value axis. A real category axis goes through
        /// ToTitleCase. With no axis, every automatic setting is turned off. Text categories are
        /// then laid out one per slot (DuplicateToken), date axes get ranges in date units
        /// (BuildUri), and numeric ones are ranged like value axes.
        /// </summary>
        private void WaitForCopy(TUIRectangle plotArea, PdbScope xls, ExcelChart cv, ChartSeries[] ser, TChartOptions[] op, TChartAxis[] axis, int[] catUsedSeries, TableJoin[] catUsedSeries1, out TableJoin[] catData1)
		{
			catData1 = new TableJoin[2];
			for (int i = 0; i < catData1.Length; i++)
			{
				catData1[i] = new TableJoin(0, 0, 0, 0, false, false, true, false);
                catData1[i].RootRole = true;

				bool hasMin = true;
				bool hasMax = true;
				bool hasMinor = true;
				bool hasMajor = true;

				if (i < axis.Length)
				{
					TValueAxis v = axis[i].CategoryAxis as TValueAxis;
					if (v != null)
					{
						TestHttp(true, ser, op, i, catData1[i], ref hasMin, ref hasMax, ref hasMinor, ref hasMajor, v);
						catData1[i].EachCommitHas = true;
					}

					TCategoryAxis c = axis[i].CategoryAxis as TCategoryAxis;
					if (c != null)
					{
						ToTitleCase(ser, op, i, catData1[i], ref hasMin, ref hasMax, ref hasMinor, ref hasMajor, c, OnSave.OptionsDates1904);
						catData1[i].EachCommitHas = true;
					}

				}
				else
				{
					hasMin = false;
					hasMax = false;
					hasMinor = false;
					hasMajor = false;
				}

                if (catData1[i].UseProxy == null)
				{
					//No axis in chart
                    catData1[i].UseProxy = (TFlxChartFont)cv.DefaultAxisFont.Clone();
                    catData1[i].UseProxy.Font.Size20 = (int)Math.Round(cv.DefaultAxisFont.Font.Size20 * cv.DefaultAxisFont.Scale);
				}

                // A category axis always runs across from the value axis of its group.
                catData1[i].ConditionFalse = !catUsedSeries1[i].ConditionFalse;

                // Stays true only for category axes that are not date axes. Their labels are the
                // category values themselves.
                if (catData1[i].RootRole && !catData1[i].DocumentStart)
                {
                    DuplicateToken(plotArea, catData1[i], i, ser, op, catUsedSeries, hasMin, hasMax, hasMinor, hasMajor);
                    continue;
                }

                MongoRegex r = new MongoRegex(OnSave);

                AddBaseType(catData1[i], ser, op, i, hasMin, hasMax, r);

                if (catData1[i].DocumentStart)
                {
                    BuildUri(xls, catData1[i], ser, plotArea, hasMin, hasMax, hasMajor, hasMinor);
                }
                else
                    ApplyBindings(CallFilters, plotArea, xls, MarkerElement, catData1[i], hasMin, hasMax, hasMinor, hasMajor, false);
			}
		}


		private static void AddBaseType(TableJoin yOp, ChartSeries[] ser, TChartOptions[] op, int sIndex, bool hasMin, bool hasMax, MongoRegex r)
		{
			bool isFirst = true;
			bool isNotFirst = true;

			for (int i = 1; i <= ser.Length; i++)
			{
                int ObjectType = ser[i - 1].ChartOptionsIndex;
                TChartOptions o = op[ObjectType];

                if (o.ChartType != TChartType.Pie && o.AxisNumber == sIndex)
				{
					object[] catValues = ser[i - 1].CategoriesValues;

					if (catValues != null)
						for (int j = 0; j < catValues.Length; j++)
						{
							if (!(catValues[j] is double)) continue;

							double value = Convert.ToDouble(catValues[j], CultureInfo.CurrentCulture);
							if (yOp.DocumentStart)
							{
								value = r.WriteData(value, yOp.ClearLogButton);
							}

							double auxMax = value;
							double auxMin = value;

							TChartErrorBars e = ser[i - 1].HorizontalErrorBars;

							BeginChange(j, ref auxMax, ref auxMin, e);

							if (hasMax)
							{
								if (isFirst || auxMax > yOp.ProperName)
								{
									yOp.ProperName = auxMax;
									isFirst = false;
								}
							}
							
							// The minimum is only taken from the data when it is automatic, so a
							// fixed minimum is kept.
							if (hasMin && (isNotFirst || auxMin < yOp.JobnameField))
							{
								yOp.JobnameField = auxMin;
								isNotFirst = false;
							}

						}
				}
			}
		}

        /// <summary>
        /// Widens a range by error bars. For fixed, percent and similar types, the bar's end values
        /// around the point replace the point. For standard deviation, the bars sit around the
        /// series average and only push the extremes further out.
        /// </summary>
        private static void BeginChange(int j, ref double maxV, ref double minV, TChartErrorBars e)
        {
            if (e != null)
            {
                if (e.ErrorType != TChartErrorBarErrorType.StdDev)
                {
                    maxV = e.ReadForType(maxV, j);
                    minV = e.ResolveView(minV, j);
                }
                else
                {
                    double maxS = e.ReadForType(e.StdAvg, j);
                    if (maxS > maxV) maxV = maxS;

                    double minS = e.ResolveView(e.StdAvg, j);
                    if (minS < minV) minV = minS;
                }
            }
        }

        /// <summary>
        /// Copies a value axis's settings into yOp. Each fixed min, max, major or minor clears the
        /// matching auto flag so later ranging keeps it. Cross value, reverse and log scale flags
        /// are copied too. A scatter X axis (ValuesAtLabels) takes its linked format from the
        /// category formats of the first series on the axis.
        /// </summary>
        private static void TestHttp(bool ValuesAtLabels, ChartSeries[] ser, TChartOptions[] op, int axisNumber, TableJoin yOp, ref bool hasMin, ref bool hasMax, ref bool hasMinor, ref bool hasMajor, TValueAxis vAx)
		{
			yOp.RootRole = false;
			yOp.UseProxy = vAx.Font;
			yOp.UnaryMinus = vAx.NumberFormat;

			int sIndex = EmitContainer(ser, op, axisNumber);


			if (sIndex >= 0)
			{
				string[] f = ValuesAtLabels ? ser[sIndex].CategoriesFormats : ser[sIndex].DataFormats;
				if (f != null && f.Length > 0)
					yOp.CommandLine = f[0];
			}

			yOp.PRIME4 = vAx.AxisLineOptions;
            yOp.Adress = vAx.Walls;
			yOp.Yellow = vAx.TickOptions;
            yOp.Scrollable = vAx.RangeOptions;
            yOp.ShowBody = (vAx.AxisOptions & TValueAxisOptions.MaxCross) != 0;
            yOp.TheHttpMethod = vAx.Caption;

			TValueAxisOptions oo = vAx.AxisOptions;

			if ((oo & TValueAxisOptions.AutoMin) == 0)
			{
				hasMin = false;
				yOp.JobnameField = vAx.Min;
			}

			if ((oo & TValueAxisOptions.AutoMax) == 0)
			{
				hasMax = false;
				yOp.ProperName = vAx.Max;
			}

			if ((oo & TValueAxisOptions.AutoMajor) == 0)
			{
				hasMajor = false;
				yOp.Visitor = vAx.Major;
			}

			if ((oo & TValueAxisOptions.AutoMinor) == 0)
			{
				hasMinor = false;
				yOp.AssetPath = vAx.Minor;
			}


			if ((oo & TValueAxisOptions.AutoCross) == 0)
			{
				yOp.Compiler = vAx.CrossValue;
			}

			if ((oo & TValueAxisOptions.Reverse) != 0)
			{
				yOp.ShiftRight = true;
			}

            if ((oo & TValueAxisOptions.LogScale) != 0)
            {
                yOp.MacroKey = true;
            }
		}

        /// <summary>
        /// Picks a date base unit from the gaps between the sorted numeric values. Any gap under a
        /// month gives FirstString, else any gap under a year gives LastWord, else PointerType.
        /// Values that are not valid dates are skipped. For example, Jan 1, Feb 1 and Mar 1 are
        /// exactly a month apart, which is not under a month but is under a year, so the result is
        /// LastWord. Null input gives FirstString.
        /// </summary>
        private static FakePublisher RemoveRight(object[] values, bool orig1904)
        {
            if (values == null) return FakePublisher.FirstString;

            List<double> catData = new List<double>();
            foreach (object o in values)
            {
                if (o is double)
                    catData.Add((double)o);
            }

            catData.Sort();

            FakePublisher baseType = FakePublisher.PointerType;

            for (int i = 1; i < catData.Count; i++)
            {
                DateTime d1;
                if (!FlxDateTime.TryFromOADate(catData[i - 1], orig1904, out d1)) continue;

                DateTime d2;
                if (!FlxDateTime.TryFromOADate(catData[i], orig1904, out d2)) continue;

                if (d1.AddMonths(1) > d2)
                {
                    return FakePublisher.FirstString;
                }

                if (d1.AddYears(1) > d2)
                {
                    baseType = FakePublisher.LastWord;
                }
            }

            return baseType;
        }

        /// <summary>
        /// Index of the first series plotted on the given axis group, or -1 when none is.
        /// </summary>
        private static int EmitContainer(ChartSeries[] ser, TChartOptions[] op, int axisNumber)
        {
            for (int i = 0; i < ser.Length; i++)
            {
                int opIndex = ser[i].ChartOptionsIndex;
                if (op[opIndex].AxisNumber == axisNumber)
                    return i;
            }

            return -1;
        }

        /// <summary>
        /// Automatic date detection. It formats the first non-null category of the first series on
        /// the axis with its own format and reports whether that format produced a date. Missing
        /// values or formats give false.
        /// </summary>
        private bool CreatePoints(ChartSeries[] ser, TChartOptions[] op, int axisNumber)
        {
            for (int i = 0; i < ser.Length; i++)
            {
                int opIndex = ser[i].ChartOptionsIndex;
                if (op[opIndex].AxisNumber == axisNumber)
                {
                    if (ser[i].CategoriesValues == null || ser[i].CategoriesFormats == null) return false;

                    for (int j = 0; j < ser[i].CategoriesValues.Length; j++)
                    {
                        if (ser[i].CategoriesValues[j] == null || ser[i].CategoriesFormats[j] == null)
                            continue;

                        bool foundDate;
                        bool foundTime;
                        TUIColor ensureValues1 = TUIColor.Empty;
                        TFlxNumberFormat.FormatValue(ser[i].CategoriesValues[j], ser[i].CategoriesFormats[j], ref ensureValues1, OnSave, out foundDate, out foundTime);

                        return foundDate;
                    }
                }
            }

            return false;
        }



        /// <summary>
        /// Copies a category axis's settings into yOp, and decides whether it is a date axis:
        /// automatically by CreatePoints, or forced by the DateAxis flag (AssertVar records the
        /// forcing). For date axes it then picks the base, major and minor units.
        /// </summary>
        private void ToTitleCase(ChartSeries[] ser, TChartOptions[] op, int axisNumber, TableJoin yOp, ref bool hasMin, ref bool hasMax, ref bool hasMinor, ref bool hasMajor, TCategoryAxis cAx, bool orig1904)
		{
            yOp.RootRole = true;
            yOp.UseProxy = cAx.Font;
            yOp.UnaryMinus = cAx.NumberFormat;

			int sIndex = EmitContainer(ser, op, axisNumber);

			if (sIndex >= 0)
			{
				string[] f = ser[sIndex].CategoriesFormats;
				if (f != null && f.Length > 0)
					yOp.CommandLine = f[0];
			}

			yOp.PRIME4 = cAx.AxisLineOptions;
            yOp.Adress = cAx.Walls;
			yOp.Yellow = cAx.TickOptions;
			yOp.Scrollable = cAx.RangeOptions;
            yOp.TheHttpMethod = cAx.Caption;
            if (cAx.RangeOptions != null) yOp.ShowBody = cAx.RangeOptions.ValueAxisAtMaxCategory;


			TCategoryAxisOptions oo = cAx.AxisOptions;
			if ((oo & TCategoryAxisOptions.AutoMin) == 0)
			{
				hasMin = false;
				yOp.JobnameField = cAx.Min;
			}

			if ((oo & TCategoryAxisOptions.AutoMax) == 0)
			{
				hasMax = false;
				yOp.ProperName = cAx.Max;
			}

			if ((oo & TCategoryAxisOptions.AutoMajor) == 0)
			{
				hasMajor = false;
				yOp.Visitor = cAx.MajorValue;
			}

			if ((oo & TCategoryAxisOptions.AutoMinor) == 0)
			{
				hasMinor = false;
				yOp.AssetPath = cAx.MinorValue;
			}

			if ((oo & TCategoryAxisOptions.AutoDate) != 0)
			{
				yOp.DocumentStart = CreatePoints(ser, op, axisNumber);
			}
			else if ((oo & TCategoryAxisOptions.DateAxis) != 0)
			{
				yOp.DocumentStart = true;
				yOp.AssertVar = true;
			}

			if (yOp.DocumentStart)
			{
                FakePublisher baseType = FakePublisher.FirstString;
				// When the AutoBase flag is set, the base unit comes from the gaps in the data;
				// otherwise it comes from cAx.BaseUnit.
				bool notAutoBase = (oo & TCategoryAxisOptions.AutoBase) != 0;
				// Gaps are only measured when some unit actually depends on them.
				if (hasMajor || hasMinor || notAutoBase)
				{
					int s = EmitContainer(ser, op, axisNumber);

					if (s >= 0)
                        baseType = RemoveRight(ser[s].CategoriesValues, orig1904);
				}

				if (!notAutoBase)
					yOp.ClearLogButton = (FakePublisher)cAx.BaseUnit;
				else
					yOp.ClearLogButton = baseType;

                // An automatic major or minor unit is the larger of the detected and base units,
                // by enum order. A fixed one is taken from the axis.
                if (hasMajor)
                    yOp.VerboseLogging = (FakePublisher)Math.Max((int)baseType, (int)yOp.ClearLogButton);
                else
                    yOp.VerboseLogging = (FakePublisher)cAx.MajorUnit;

                if (hasMinor)
                    yOp.Faults = (FakePublisher)Math.Max((int)baseType, (int)yOp.ClearLogButton);
                else
                    yOp.Faults = (FakePublisher)cAx.MinorUnit;

                // The base unit is lowered so it is never coarser than the major or minor unit.
                if (yOp.ClearLogButton > yOp.Faults) yOp.ClearLogButton = yOp.Faults;
                if (yOp.ClearLogButton > yOp.VerboseLogging) yOp.ClearLogButton = yOp.VerboseLogging;
			}

            yOp.Compiler = cAx.CrossValue;

		    if (cAx.RangeOptions != null) 
                yOp.ShiftRight = cAx.RangeOptions.ReverseCategories;
		}


		/// <summary>
		/// First guess at a major unit: a fifth of the span, rounded down to 1, 2 or 5 times a
		/// power of ten. For example, 105 becomes 21, then magnitude 10 and ratio 2.1, giving 20. A
		/// span that is effectively zero gives 10.
		/// </summary>
		private static double SetupProcess(double p)
		{
			p = Math.Abs(p) / Milliseconds;

			if (p < 1.401298464324817e-44)
				return 10;

			double magn = Math.Pow(10, Math.Floor(Math.Log10(p)));
			double r = p / magn;

			double ret;

			if (r < 2)
				ret = 1;
			else if (r < 4)
				ret = 2;
			else
				ret = 5;

			ret = ret * magn;

			return ret;
		}

		/// <summary>
		/// Next larger round step: a ratio below 2 goes to 2, one below 4 goes to 5, otherwise to
		/// 10, times the magnitude. The sequence therefore runs 10, 20, 50, 100.
		/// </summary>
		private static double InsertNull(double higherMaxValue)
		{
			double magn = Math.Pow(10, Math.Floor(Math.Log10(higherMaxValue)));
			double r = higherMaxValue / magn;

			double ret;

			if (r < 2)
				ret = 2;
			else if (r < 4)
				ret = 5;
			else
				ret = 10;

			ret = ret * magn;

			return ret;
		}

		/// <summary>
		/// Pulls an automatic end to zero when the data sits close enough to it. With min 50 and
		/// max 100, the spread of 50 times 6 is over 100, so min becomes 0; with min 95 and max 100
		/// it stays at 95. Negative maxima move up to 0 by the same rule.
		/// </summary>
		private static void SetForeground(TableJoin xOp, bool axisIsMinimum, bool axisIsMaximum)
		{
			double dif = Math.Abs(xOp.ProperName - xOp.JobnameField);
			if (axisIsMinimum && xOp.JobnameField > 0)
			{
				if (dif == 0 || dif * 6 > xOp.ProperName) xOp.JobnameField = 0;
			}

			if (axisIsMaximum && xOp.ProperName < 0)
			{
				if (dif == 0 || dif * 6 > Math.Abs(xOp.JobnameField)) xOp.ProperName = 0;
			}
		}

        /// <summary>
        /// Picks the automatic range and units. The major unit comes from the span with 5% headroom
        /// and is then enlarged until labels fit. The minor unit is the major divided by 5. The
        /// ends are rounded out to whole major units, pure 100% stacked axes are capped at ±100,
        /// and the cross value is clamped. Example: data 0..87 gives a major of 10 (from 91.35) and
        /// a max of ceil(91.35/10)*10 = 100.
        /// </summary>
        private static void ApplyBindings(IconBarManager thttpRequester, TUIRectangle plotArea, PdbScope xls, double dataSettings, TableJoin op, bool axisIsMinimum, bool axisIsMaximum, bool axisIsMinor, bool axisIsMajor, bool changesMade)
		{
			SetForeground(op, axisIsMinimum, axisIsMaximum);

			double selectedKeyVal1 = 1.05;
			double selectedKeyVal0 = selectedKeyVal1 - 1;

			if (axisIsMajor)
			{
				double best0 = 0;
				double best1 = 0;

				if (op.ProperName > 0)
                {
                    if (op.JobnameField > 0)
                    {
                        best0 = SetupProcess((op.ProperName - op.JobnameField) * (selectedKeyVal1 + selectedKeyVal0));
                    }
                    else
                    {
                        best0 = SetupProcess(op.ProperName * selectedKeyVal1);
                    }
                }

				if (op.JobnameField < 0)
				{
					if (op.ProperName < 0)
					{
						best1 = SetupProcess((-op.JobnameField + op.ProperName) * (selectedKeyVal1 + selectedKeyVal0));
					}
					else
					{
                        best1 = SetupProcess(op.JobnameField * selectedKeyVal1);
					}
				}

				op.Visitor = Math.Max(best1, best0);

				// Label fit: iFactorOut is the pixels per unit, and axisDim is one text line times
				// a rotation factor. With a length of 200 over a range of 100 (2 per unit) and
				// labels needing 30, a unit of 10 (20 pixels) becomes 20 (40 pixels).
				if (op.Visitor > 0 && (op.ProperName - op.JobnameField) > 0)
				{
                    double dim = op.ConditionFalse ? plotArea.Width : plotArea.Height;

					TUIFont f = xls.DoLoadList(op.UseProxy.Font, dataSettings);
					double axisDim = thttpRequester.BuildSpec(DestItem.RandomGuid, f, null).Height * 1.1;

					axisDim *= CreateBundle(op);					

					double iFactorOut = dim / (op.ProperName - op.JobnameField);

                    while (iFactorOut > 0 && iFactorOut * op.Visitor < axisDim)
                    {
                        op.Visitor = InsertNull(op.Visitor);
                    }

				}
			}

			// A zero major unit leaves the range as computed, without rounding or clamping.
			if (op.Visitor == 0) return;

			if (axisIsMinor)
				op.AssetPath = op.Visitor / Milliseconds;

			// A maximum made up by OnClosing (changesMade) is not rounded again.
			if (axisIsMaximum && op.ProperName != 0 && !changesMade)
			{
				double rang = op.ProperName - Math.Max(0, op.JobnameField);
				double cmin = -op.JobnameField + Math.Min(0, op.ProperName);

				if (op.ProperName > 0)
				{
					op.ProperName= Math.Ceiling((Math.Max(0, op.JobnameField) + rang * selectedKeyVal1) / op.Visitor) * op.Visitor;
				}
				else
				{
					// A negative maximum moves toward zero by 5% of the span, rounded to whole
					// units, and never above 0.
					op.ProperName = Math.Floor((-op.ProperName - cmin  * selectedKeyVal0) / op.Visitor) * -op.Visitor;

					if (op.ProperName > 0)
						op.ProperName = 0;
				}
			}

			if (axisIsMinimum && op.JobnameField != 0)
			{
				double rang = op.ProperName - Math.Max(0, op.JobnameField);
                double cmin = -op.JobnameField + Math.Min(0, op.ProperName);

				if (op.JobnameField < 0)
				{
					// A negative minimum moves outward with 5% headroom to a whole unit. A
					// positive one moves down by 5% of the span, rounded down and never below 0.
					op.JobnameField= Math.Ceiling((-Math.Min(0, op.ProperName) + cmin * selectedKeyVal1) / op.Visitor) * -op.Visitor;
				}
				else
				{
					op.JobnameField = Math.Floor((op.JobnameField - rang * selectedKeyVal0) / op.Visitor) * op.Visitor;

					if (op.JobnameField < 0)
						op.JobnameField = 0;
				}
			}

            // Nternal false means only 100% stacked series use this axis, so the range is capped
            // at ±100.
            if (!op.Nternal)
            {
                if (axisIsMaximum && op.ProperName > 100)
                    op.ProperName = 100;

                if (axisIsMinimum && op.JobnameField < -100)
                    op.JobnameField = -100;
            }

			// An empty or inverted range skips the cross clamp.
			if (op.ProperName - op.JobnameField <= 0)
				return;

			EnqueueMessage(op);
		}

		/// <summary>
		/// Lays out a text category axis: min 1, max the number of categories, major 1 (or the tick
		/// frequency), minor half of that, and labels from the first series on the axis. VimImpl is
		/// half a category wide when points sit in the middle of categories. With 4 categories over
		/// 400 that is 400/4/2 = 50; with points on the ticks (z=0) it is 0.
		/// </summary>
		private static void DuplicateToken(TUIRectangle argFetchRectangle, TableJoin op, int sIndex, ChartSeries[] ser, TChartOptions[] op2, int[] catLength, bool hasMin, bool hasMax, bool hasMinor, bool hasMajor)
		{
			if (hasMin)
                op.JobnameField = 1;

			if (hasMax)
                op.ProperName = catLength[sIndex];

            if (hasMajor)
            {
                op.Visitor = 1;

                if (op.Scrollable != null)
                    op.Visitor = op.Scrollable.TickFrequency;
            }

			if (hasMinor)
				op.AssetPath = op.Visitor / 2;


            int z;
			for (int i = 1; i <= ser.Length; i++)
			{
				int opIndex = ser[i - 1].ChartOptionsIndex;
				TChartOptions o = op2[opIndex];

				if (o.ChartType != TChartType.Pie && o.AxisNumber == sIndex)
				{
                    op.IsImplicit = ser[i - 1].CategoriesValues;
					break;
				}
			}

            EnqueueMessage(op);
            z = WriteCString(op);

            if (catLength[sIndex] - (1 - z) > 0)
            {
                double h = (op.ConditionFalse ? argFetchRectangle.Width : argFetchRectangle.Height) / (catLength[sIndex] - (1 - z));
                op.VimImpl = z * h / 2;
            }
		}

		/// <summary>
		/// Spacing factor for axis labels by rotation. Vertical stacked text needs 1 on a
		/// horizontal axis and 2.5 on a vertical one. Otherwise it is 1 + 1.5*|cos a|, with a taken
		/// relative to the axis direction, so upright labels on a horizontal axis need 2.5 and
		/// sideways ones need 1.
		/// </summary>
		private static double CreateBundle(TableJoin op)
		{
			int rt = 0;
			if (op.Yellow != null)
				rt = op.Yellow.Rotation;

			bool isVertical;
            double ar = LeafUQuad.ParseJSON(rt, out isVertical, false);

            if (isVertical)
            {
                if (op.ConditionFalse) return 1;

                return 2.5;
            }

            if (!op.ConditionFalse) ar = ar - 90;

            return 1 + 1.5 * Math.Abs(Math.Cos(ar * Math.PI / 180));
		}

        /// <summary>
        /// Lays out a date category axis. An automatic major unit starts at 1 and grows until
        /// labels fit, scaled by the date units per base unit. The cross value, held as a category
        /// number, becomes a date from the minimum. VimImpl becomes half of one base unit in pixels
        /// when points sit in the middle of categories, and 0 for an empty range.
        /// </summary>
        private void BuildUri(PdbScope startElement, TableJoin yOp, ChartSeries[] ser, TUIRectangle plotArea, bool hasMin, bool hasMax, bool hasMajor, bool hasMinor)
		{
			double aH;
			double aOp;
			if (hasMajor)
			{
				yOp.Visitor = 1;
				if (yOp.ProperName - yOp.JobnameField > 0)
				{
                    double dim = yOp.ConditionFalse ? plotArea.Width : plotArea.Height;

					TUIFont f = startElement.DoLoadList(yOp.UseProxy.Font, MarkerElement);

					double axisDim = CallFilters.BuildSpec(DestItem.RandomGuid, f, null).Height * 1.1;
					axisDim *= CreateBundle(yOp);					

					double dif = ((double)dim) / (yOp.ProperName - yOp.JobnameField) * MongoRegex.TrySetValue2(yOp.VerboseLogging);
					while (dif > 0 && dif * yOp.Visitor < axisDim)
					{
						yOp.Visitor = InsertNull(yOp.Visitor);
					}
				}
			}

			yOp.Compiler = MongoRegex.ClassFinish(yOp.JobnameField, yOp.ClearLogButton, ((int)yOp.Compiler) - 1, OnSave.OptionsDates1904);

			EnqueueMessage(yOp);

            if (yOp.ProperName <= yOp.JobnameField)
            {
                yOp.VimImpl = 0;
                return;
            }

            int div = WriteCString(yOp);

            aH = yOp.ConditionFalse ? plotArea.Width : plotArea.Height;
            aOp = div * MongoRegex.TrySetValue2(yOp.ClearLogButton);

            double factor = aH / (yOp.ProperName - yOp.JobnameField + aOp);
            yOp.VimImpl = factor * aOp / 2;
		}

		/// <summary>
		/// Keeps the crossing value inside the range. ShowBody forces it to the maximum.
		/// </summary>
		private static void EnqueueMessage(TableJoin op)
		{
            if (op.ShowBody)
                op.Compiler = op.ProperName;

			if (op.Compiler > op.ProperName)
				op.Compiler = op.ProperName;

			if (op.Compiler < op.JobnameField)
				op.Compiler = op.JobnameField;
		}

        /// <summary>
        /// Bar geometry. With 400 of category length, 4 categories on-tick (moi 1), 2 series, a
        /// 150% gap and no overlap, each category is 100 wide, cw = 1.5 + 2 = 3.5, each bar is
        /// about 28.57 wide, and the first bar starts about 21.43 in. moi 0 moves it back half a
        /// category. A cw of zero or less returns false and the series is not drawn.
        /// </summary>
        private static bool TestAll(TUIRectangle bForLayout, TBarChartOptions op, bool argStartup, int catLength, int series, int moi, out double xBandSize, out double sizeH, out double barSize, out double axisHGap, out double widthHGap)
		{
            sizeH = argStartup ? bForLayout.Height : bForLayout.Width;
            xBandSize = argStartup ? bForLayout.Width : bForLayout.Height;

            barSize = sizeH / Math.Max(1, catLength - (1 - moi));
			double cw = op.CategoriesGap / 100.0 + series * (1 + op.BarOverlap / 100.0) - op.BarOverlap / 100.0;
			if (cw <= 0)
			{
				axisHGap = 0;
				widthHGap = 0;
				return false;
			}

			axisHGap = barSize / cw;
			widthHGap = axisHGap * op.CategoriesGap / 100.0 / 2;

            if (moi == 0) widthHGap = widthHGap - barSize / 2;

			return true;
		}

        /// <summary>
        /// Places a bar's data label. The bar rectangle comes in as plotArea. The fourth flag
        /// (filled with the stacked state) turns Automatic into Center. Any tries the best-fit
        /// search and otherwise falls back to TriggerResumed. Center uses the bar's middle. Inside
        /// is just within the far end, Axis just within the base, and every other position just
        /// outside the far end.
        /// </summary>
        private static void IsLocalUrl(MTA2STA lS, TUIRectangle plotArea, TUIRectangle axisArea, TUIRectangle plotArea1, bool reverse, bool axisIsMinimum, bool StackedMode, bool ShiftRight)
		{
			TDataLabelPosition pos = lS.DateOfBirthRow.LabelOptions.Position;
			if (pos == TDataLabelPosition.Automatic && axisIsMinimum) pos = TDataLabelPosition.Center;

			switch (pos)
			{
				default:
					if (pos == TDataLabelPosition.Any)
					{
						NewOid(lS, reverse, plotArea);
						
						double signInside = StackedMode ? -1 : 1;
						double signOutside = ShiftRight ? -1 : 1;
						if (BranchingType.ToFunc(axisArea, plotArea1, lS, false, signInside, signOutside)) return;

						lS.IsEnumerated = BranchingType.TriggerResumed(axisArea, lS.DateOfBirthRow);
						break;
					}

					NewOid(lS, reverse, plotArea);
					break;

				case TDataLabelPosition.Center:
					lS.IsEnumerated = new TUIRectangle(
						(plotArea.Left + plotArea.Right) / 2,
						(plotArea.Top + plotArea.Bottom) / 2, 0, 0);
					lS.DaysName = Outline.RetReg;
					lS.ToolTip = AttrSlotSym.EntityNotFound;
					break;

				case TDataLabelPosition.Inside:
					if (reverse)
					{
						lS.IsEnumerated = new TUIRectangle(
							plotArea.Right - RegularExit,
							(plotArea.Top + plotArea.Bottom) / 2, 0, 0);

						lS.DaysName = Outline.ExpectedOutput;
						lS.ToolTip = AttrSlotSym.EntityNotFound;

					}
					else
					{
						lS.IsEnumerated = new TUIRectangle(
							(plotArea.Left + plotArea.Right) / 2,
							plotArea.Top - RegularExit, 0, 0);
						lS.DaysName = Outline.RetReg;
						lS.ToolTip = AttrSlotSym.MasterTable;

					}
					break;

				case TDataLabelPosition.Axis:
					if (reverse)
					{
						lS.IsEnumerated = new TUIRectangle(
							plotArea.Left + RegularExit,
							(plotArea.Top + plotArea.Bottom) / 2, 0, 0);

						lS.DaysName = Outline.HttpPost;
						lS.ToolTip = AttrSlotSym.EntityNotFound;
					}
					else
					{
						lS.IsEnumerated = new TUIRectangle(
							(plotArea.Left + plotArea.Right) / 2,
							plotArea.Bottom - RegularExit, 0, 0);
						lS.DaysName = Outline.RetReg;
						lS.ToolTip = AttrSlotSym.CloudAnonAsync;
					}

					break;
			}
		}

		/// <summary>
		/// Outside-end label anchor: right of a horizontal bar, or above a vertical one, at
		/// RegularExit from the edge.
		/// </summary>
		private static void NewOid(MTA2STA lS, bool reverse, TUIRectangle plotArea)
		{
			if (reverse)
			{
				lS.IsEnumerated =
					new TUIRectangle(
						plotArea.Right + RegularExit,
						(plotArea.Top + plotArea.Bottom) / 2,
						0, 0);

				lS.DaysName = Outline.HttpPost;
				lS.ToolTip = AttrSlotSym.EntityNotFound;

			}
			else
			{
				lS.IsEnumerated =
					new TUIRectangle((plotArea.Left + plotArea.Right) / 2,
					plotArea.Top - RegularExit, 0, 0);
				lS.DaysName = Outline.RetReg;
				lS.ToolTip = AttrSlotSym.CloudAnonAsync;
			}
		}

        /// <summary>
        /// Draws one bar series: one rectangle per data point, with its data label anchor, its
        /// per-point brush or pen when set, series lines between stacked bars, and the error bar
        /// anchors, after which the error bars are drawn.
        /// </summary>
        private void BindToType(ExcelChart xls, ChartSeries ser, int seriesIndex, int seriesCount, MyThing drawer, TUIRectangle plotArea, TBarChartOptions op, TableJoin aOp, TableJoin pOp, int catLength, double[] presentBestValue, double[] presentBestKey, ChainImported barArea, int series)
        {
            if (catLength <= 0) return;
            if (ser == null || ser.DataValues == null) return;


            // 1 when points sit in the middle of categories, which sets how the category length is
            // divided.
            int astat = WriteCString(aOp);

            double valueSize;
            double categorySize;
            double categoryWidth;
            double barWidth;
            double firstLeft;


            if (!TestAll(plotArea, op, pOp.ConditionFalse, catLength, seriesCount, astat, out valueSize, out categorySize, out categoryWidth, out barWidth, out firstLeft))
                return;

            double left = firstLeft;
            // Moves this series into its slot within the category. Series 1 with bar width 28.57
            // and no overlap starts 28.57 further in.
            double scaledBarWidth = seriesIndex * barWidth * (1 + op.BarOverlap / 100.0);

            TPointF cross0 = TPointF.Empty;
            TPointF[] titleCross = null;
            int[] positionData = null;

            // Error bar anchors are collected only when vertical plus values exist. Slots stay -1
            // or marked empty until a bar fills them.
            if (ser.VerticalErrorBars != null && ser.VerticalErrorBars.ValuesPlus != null)
            {
                titleCross = new TPointF[ser.DataValues.Length];
                positionData = new int[titleCross.Length];
                for (int i = 0; i < positionData.Length; i++)
                {
                    positionData[i] = -1;
                }
            }

            bool[] isNoneAt = titleCross == null ? null : new bool[titleCross.Length];
            if (isNoneAt != null)
            {
                for (int i = 0; i < isNoneAt.Length; i++)
                {
                    isNoneAt[i] = true;
                }
            }

            for (int j = 0; j < ser.DataValues.Length; j++)
            {
                // Default brush and pen for the series. With "vary colours" and a single series,
                // each point takes its own colour index. The brush is built for a unit rectangle
                // and replaced per bar when that matters.
                using (TUIBrush felPBr = BeginUpdate(drawer.DecrementRole, OnSave, new TUIRectangle(0, 0, 1, 1), op, op.SeriesOptions, ser.Options[-1], null, op.ChangeColorsOnEachSeries && series == 1 ? j : ser.SeriesNumber))
                {
                    using (TUIPen p = AddUsing(op, op.SeriesOptions, ser.Options[-1], null, op.ChangeColorsOnEachSeries && series == 1 ? j : ser.SeriesNumber, true))
                    {
                        // Non-stacked bars grow from the axis crossing value rather than from 0.
                        double zeroValue = 0;
                        if (op.StackedMode == TStackedMode.None && pOp.Compiler != 0)
                            zeroValue = pOp.Compiler;

                        double value = 0;
                        // An empty cell counts as zero only under PlotEmptyCells.Zero; otherwise
                        // it gives a bar of zero length.
                        if (ser.DataValues[j] == null && xls.PlotEmptyCells == TPlotEmptyCells.Zero)
                            value = -zeroValue;
                        else if (ser.DataValues[j] is double)
                            value = Convert.ToDouble(ser.DataValues[j], CultureInfo.CurrentCulture) - zeroValue;

                        // Negative values stack on the negative accumulator and positive ones on
                        // the positive.
                        double[] presentXBestKey = value < 0 ? presentBestKey : presentBestValue;
                        double pValue = presentXBestKey == null ? 0 : presentXBestKey[j];

                        // Converts to pixels from the maximum. With range 0..100 over 200 and
                        // value 30, the base is at 200 and the end at 140, so the bar runs from
                        // top+140 to top+200.
                        double origin = (pOp.ProperName - zeroValue) * valueSize / (pOp.ProperName - pOp.JobnameField) - pValue;
                        double endValue = (pOp.ProperName - value - zeroValue) * valueSize / (pOp.ProperName - pOp.JobnameField) - pValue;

                        TPointF dataPointAnchor;
                        TPointF rightbottom;
                        if (pOp.ConditionFalse)
                        {
                            dataPointAnchor = new TPointF(plotArea.Right - endValue, plotArea.Bottom - (left + scaledBarWidth + barWidth));
                            rightbottom = new TPointF(dataPointAnchor.X, dataPointAnchor.Y + barWidth);
                        }
                        else
                        {
                            dataPointAnchor = new TPointF(plotArea.Left + left + scaledBarWidth + barWidth, plotArea.Top + endValue);
                            rightbottom = new TPointF(plotArea.Left + left + scaledBarWidth, dataPointAnchor.Y);
                        }

                        // Orders the two ends so the rectangle size is never negative.
                        if (origin < endValue)
                        {
                            double aux = origin;
                            origin = endValue;
                            endValue = aux;
                        }

                        TUIRectangle r;
                        if (pOp.ConditionFalse)
                        {
                            r = new TUIRectangle(plotArea.Right - origin, plotArea.Bottom - (left + scaledBarWidth + barWidth), origin - endValue, barWidth);
                        }
                        else
                        {
                            r = new TUIRectangle(plotArea.Left + left + scaledBarWidth, plotArea.Top + endValue, barWidth, origin - endValue);
                        }

                        // Points with their own label entry are positioned in place. Points
                        // covered only by the series-wide entry get a new entry stored for that
                        // index.
                        if (barArea != null)
                        {
                            MTA2STA lS = barArea[j];
                            bool addArc0 = lS != null;

                            if (!addArc0)
                                lS = barArea[-1];

                            if (lS != null && !lS.DateOfBirthRow.LabelOptions.Deleted)
                            {
                                if (addArc0)
                                {
                                    IsLocalUrl(lS, r, drawer.OutAccess, plotArea, pOp.ConditionFalse, op.StackedMode != TStackedMode.None, aOp.ShiftRight, pOp.ShiftRight);
                                    lS.NormalSched = aOp;
                                    lS.DivideRole = pOp;
                                }
                                else
                                {
                                    MTA2STA newLste = new MTA2STA(TUIRectangle.Empty, lS.DateOfBirthRow, 0);
                                    IsLocalUrl(newLste, r, drawer.OutAccess, plotArea, pOp.ConditionFalse, op.StackedMode != TStackedMode.None, aOp.ShiftRight, pOp.ShiftRight);
                                    barArea.GetNewEnum(j, newLste);

                                    newLste.NormalSched = aOp;
                                    newLste.DivideRole = pOp;
                                }
                            }
                        }

                        TUIBrush pF = felPBr;
                        // A bar gets its own brush when the default is not solid (so a gradient or
                        // texture is sized to this bar) or when the point sets its own fill.
                        if (!(felPBr is TUISolidBrush) || WithCount(ser.Options[j]))
                            pF = BeginUpdate(drawer.DecrementRole, OnSave, r, op, op.SeriesOptions, ser.Options[-1], ser.Options[j], ser.SeriesNumber);

                        try
                        {
                            TUIPen p1 = p;
                            if (Licensing(ser.Options[j]))
                            {
                                p1 = AddUsing(op, op.SeriesOptions, ser.Options[-1], ser.Options[j], ser.SeriesNumber, true);
                            }

                            try
                            {
                                drawer.Throws(pOp, aOp, p1, pF, r.X, r.Y, r.Width, r.Height);

                                if (titleCross != null)
                                {
                                    positionData[j] = j;
                                    if (pOp.ConditionFalse)
                                    {
                                        titleCross[j] = new TPointF(r.Right, r.Y + r.Height / 2);
                                    }
                                    else
                                    {
                                        titleCross[j] = new TPointF(r.X + r.Width / 2, r.Y);
                                    }

                                    if (isNoneAt != null)
                                    {
                                        if (pOp.ConditionFalse)
                                        {
                                            isNoneAt[j] = r.Width == 0;
                                        }
                                        else
                                        {
                                            isNoneAt[j] = r.Height == 0;
                                        }
                                    }
                                }
                            }
                            finally
                            {
                                // Only the pens and brushes created for this one bar are disposed;
                                // the series defaults stay alive for the next bar.
                                if (p1 != p)
                                    if (p1 != null) p1.Dispose();
                            }
                        }
                        finally
                        {
                            if (pF != felPBr)
                                if (pF != null) pF.Dispose();
                        }

                        // Series lines link each stacked bar to the previous one, from the earlier
                        // bar's anchor corner to this bar's opposite corner.
                        if (op != null && op.SeriesLines != null && j > 0 && op.StackedMode != TStackedMode.None)
                        {
                            IsSelectedPage(drawer, cross0, rightbottom, op.SeriesLines, aOp, pOp);
                        }

                        cross0 = dataPointAnchor;

                        // Adds this bar's length to the stack so the next series starts where this
                        // one ended.
                        if (presentXBestKey != null)
                        {
                            if (value < 0)
                            {
                                presentXBestKey[j] -= origin - endValue;
                            }
                            else
                            {
                                presentXBestKey[j] += origin - endValue;
                            }
                        }

                        left += categoryWidth;
                    }
                }
            }

            // Horizontal bars swap which axis supplies the horizontal and vertical error bar
            // scales.
            if (titleCross != null)
            {
                if (pOp.ConditionFalse)
                {
                    EncryptMessage(plotArea, pOp, aOp, drawer, titleCross, isNoneAt, ser.VerticalErrorBars, ser.HorizontalErrorBars, positionData);
                }
                else
                {
                    EncryptMessage(plotArea, aOp, pOp, drawer, titleCross, isNoneAt, ser.HorizontalErrorBars, ser.VerticalErrorBars, positionData);
                }
            }
        }

		/// <summary>
		/// Draws one marker centred on a point, with half-size w/40. The default size of 100 gives
		/// 2.5, a 5×5 marker. Plus, Star and X fill their square before drawing strokes. Image
		/// markers use the texture brush's image at the given size, or the image's own size when
		/// that is zero, multiplied by the zoom. A brush that is not a texture draws no image.
		/// </summary>
		internal static void DerefWraps(MyThing h, TPointF PointF, double w, TChartMarkerType markerType, TUISize markerImageSize, TUIPen p, TUIBrush felPBr, TableJoin Y1, TableJoin Y2, double PrintZoom)
		{
			if (markerType == TChartMarkerType.None) return;

			double ds = w / 40;

			switch (markerType)
			{
				case TChartMarkerType.Circle:
                    TPointF[] u = GatherVisitor.NoColumnMapper(PointF.X, PointF.Y, ds, ds, 0, 0, 2 * Math.PI);
					h.GetGraphAsync(Y1, Y2, p, felPBr, u);
					break;

				case TChartMarkerType.Diamond:
					TPointF[] pts = new TPointF[4];
					pts[0] = new TPointF(PointF.X - ds, PointF.Y);
					pts[1] = new TPointF(PointF.X, PointF.Y + ds);
					pts[2] = new TPointF(PointF.X + ds, PointF.Y);
					pts[3] = new TPointF(PointF.X, PointF.Y - ds);

					h.CompareTypeIs(Y1, Y2, p, felPBr, pts);
					break;

				case TChartMarkerType.DowJones:
					h.GenShiftMask(Y1, Y2, p, PointF.X, PointF.Y, PointF.X + ds, PointF.Y);
					break;

				case TChartMarkerType.Plus:
					h.ReadComment(Y1, Y2, felPBr, PointF.X - ds, PointF.Y - ds, 2 * ds, 2 * ds);
					h.GenShiftMask(Y1, Y2, p, PointF.X, PointF.Y - ds, PointF.X, PointF.Y + ds);
					h.GenShiftMask(Y1, Y2, p, PointF.X - ds, PointF.Y, PointF.X + ds, PointF.Y);
					break;

				case TChartMarkerType.Square:
					h.Throws(Y1, Y2, p, felPBr, PointF.X - ds, PointF.Y - ds, 2 * ds, 2 * ds);
					break;

				case TChartMarkerType.StandardDeviation:
					h.GenShiftMask(Y1, Y2, p, PointF.X - ds, PointF.Y, PointF.X + ds, PointF.Y);
					break;

				case TChartMarkerType.Star:
					h.ReadComment(Y1, Y2, felPBr, PointF.X - ds, PointF.Y - ds, 2 * ds, 2 * ds);
					h.GenShiftMask(Y1, Y2, p, PointF.X, PointF.Y - ds, PointF.X, PointF.Y + ds);
					h.GenShiftMask(Y1, Y2, p, PointF.X - ds, PointF.Y - ds, PointF.X + ds, PointF.Y + ds);
					h.GenShiftMask(Y1, Y2, p, PointF.X + ds, PointF.Y - ds, PointF.X - ds, PointF.Y + ds);
					break;

				case TChartMarkerType.X:
					h.ReadComment(Y1, Y2, felPBr, PointF.X - ds, PointF.Y - ds, 2 * ds, 2 * ds);
					h.GenShiftMask(Y1, Y2, p, PointF.X - ds, PointF.Y - ds, PointF.X + ds, PointF.Y + ds);
					h.GenShiftMask(Y1, Y2, p, PointF.X + ds, PointF.Y - ds, PointF.X - ds, PointF.Y + ds);
					break;

				case TChartMarkerType.Triangle:
					TPointF[] ptsT = new TPointF[3];
					ptsT[0] = new TPointF(PointF.X - ds, PointF.Y + ds);
					ptsT[1] = new TPointF(PointF.X, PointF.Y - ds);
					ptsT[2] = new TPointF(PointF.X + ds, PointF.Y + ds);
					h.CompareTypeIs(Y1, Y2, p, felPBr, ptsT);
					break;

				case TChartMarkerType.Image:
					TUITextureBrush tub = felPBr as TUITextureBrush;

					if (tub != null)
					{
						double w0 = markerImageSize.Width;
						double h0 = markerImageSize.Height;

						if (w0 == 0 || h0 == 0)
						{
							w0 = tub.Image.WidthInPoints;
							h0 = tub.Image.HeightInPoints;
						}

						w0 = w0 * PrintZoom;
						h0 = h0 * PrintZoom;

						h.IncludeType(Y1, Y2, tub.Image, PointF.X - w0 / 2, PointF.Y - h0 / 2, w0, h0);
					}
					break;
			}
		}

        /// <summary>
        /// Marker pen and brush from options. NoForeground gives no pen, automatic line colours
        /// give a palette pen, and otherwise the line format is used. Automatic fills use the
        /// palette shifted by HasNewEndpoint but none for X, Star and Plus. Explicit fills are
        /// built for ck1, the marker's bounds. When op has no marker options, p and felPBr are left
        /// as passed.
        /// </summary>
        private void NumberTest(TUIRectangle ck1, int TheInt3, ChartSeriesOptions op, ref TUIPen p, ref TUIBrush felPBr)
		{
			if (op != null && op.MarkerOptions != null)
			{
				if (!op.MarkerOptions.NoForeground)
				{
					if (op.MarkerOptions.AutomaticLineColors || op.MarkerOptions.LineFormat == null)
					{
						p = MapWithRemap2(OnSave, TheInt3, op.XlsxMode, 1);
					}
					else
					{
						p = LOWORD(op.MarkerOptions.LineFormat);
					}
				}
				else
				{
					p = null;
				}

				if (!op.MarkerOptions.NoBackground)
				{
					if (op.MarkerOptions.AutomaticFillColors)
					{
						if (InContext(op.MarkerOptions.MarkerType))
						{
							felPBr = FailMismatch(OnSave, TheInt3 + HasNewEndpoint(op.XlsxMode), op.XlsxMode);
						}
						else
							felPBr = null;
					}
					else
						felPBr = TopicSettings.DoCompare(ck1, CallFilters, OnSave, op.MarkerOptions.Fill, MarkerElement);
				}
				else
					felPBr = null;
			}

		}

        /// <summary>
        /// Fill palette shift for automatic marker fills: 0 in xlsx mode, otherwise 8, the same
        /// shift line pens use, so a marker's fill matches its line colour.
        /// </summary>
        private int HasNewEndpoint(bool orig1904)
        {
            if (orig1904) return 0;
            return 8;
        }

        /// <summary>
        /// Draws all markers of one line or scatter series, inside a drawing state bracket where
        /// OtherOperators receives the drawer's OutAccess. Points marked as gaps are skipped. A
        /// point with its own marker options gets its own size, type and colours. A gradient or
        /// texture default brush is rebuilt for each point's bounds. Per-point objects are disposed
        /// after each point, and the defaults at the end.
        /// </summary>
        private void Test2x0(MyThing drawer, ChartSeries ser, TPointF[] pt, ChartSeriesOptions op, TableJoin Y1, TableJoin Y2, bool[] isNoneAt)
		{
            TUIPen p = null;
			TUIBrush felPBr = null;
			drawer.DecrementRole.ConvertFrom();
			try
			{
				drawer.DecrementRole.OtherOperators(drawer.OutAccess);

				try
				{
					double markerSize;
					TChartMarkerType markerType;
					TUISize Param1;
					HasValidRule(ser, op, out p, out felPBr, out markerSize, out markerType, out Param1);

					for (int j = 0; j < pt.Length; j++)
					{
						if (isNoneAt == null || !isNoneAt[j])
						{
							TUIPen p1 = p;
							TUIBrush felPBr1 = felPBr;
							double markerSize1 = markerSize;
							TChartMarkerType markerType1 = markerType;

							if (OnParsed(ser.Options[j]))
							{
                                markerSize1 = ser.Options[j].MarkerOptions.MarkerSize;
								markerType1 = ser.Options[j].MarkerOptions.MarkerType;
								Param1 = ser.Options[j].MarkerOptions.MarkerImageSize;

                                NumberTest(this.TestQuartz558(markerSize1, pt[j]), ser.SeriesNumber, ser.Options[j], ref p1, ref felPBr1);
							}
							else if (felPBr is TUILinearGradientBrush || felPBr is TUIPathGradientBrush || felPBr is TUITextureBrush)
							{
								if (ser.Options[-1] != null && ser.Options[-1].MarkerOptions != null)
                                    felPBr1 = TopicSettings.DoCompare(TestQuartz558(markerSize, pt[j]), CallFilters, OnSave, ser.Options[-1].MarkerOptions.Fill, MarkerElement);
							}

							try
							{
								DerefWraps(drawer, pt[j], markerSize1, markerType1, Param1, p1, felPBr1, Y1, Y2, MarkerElement);
							}
							finally
							{
								if (p1 != null && p1 != p)
									p1.Dispose();
								if (felPBr1 != null && felPBr1 != felPBr)
									felPBr1.Dispose();
							}
						}
					}
				}
				finally
				{
                    if (p != null)
                        p.Dispose();
					if (felPBr != null)
						felPBr.Dispose();
				}
			}
			finally
			{
				drawer.DecrementRole.Equality3();
			}
		}

        /// <summary>
        /// Marker bounds: a square of half-size p/40 around the point, matching DerefWraps.
        /// </summary>
        private TUIRectangle TestQuartz558(double p, TPointF pointF)
		{
			double ds = p / 40;
			return new TUIRectangle(pointF.X - ds, pointF.Y - ds, ds * 2, ds * 2);
		}



		/// <summary>
		/// Series marker defaults. Series-wide marker options win over those passed in. With none
		/// anywhere, the marker gets palette colours and a shape from the series number. A fixed
		/// shape is taken from the options only when they are series-level or set to None, so
		/// chart-level shapes do not flatten the per-series cycle.
		/// </summary>
		internal override void HasValidRule(ChartSeries ser, ChartSeriesOptions chartPointOptions, out TUIPen p, out TUIBrush felPBr, out double markerSize, out TChartMarkerType markerType, out TUISize Param1)
		{
			ChartSeriesOptions op = ser.Options[-1];

			bool overriden = true;
			if (op == null || op.MarkerOptions == null)
			{
				op = chartPointOptions;
				overriden = false;
			}

			p = null;
			felPBr = null;
			markerSize = 100;
			Param1 = new TUISize(72,72);
			markerType = CreatePing(ser.SeriesNumber);

			if (op == null || op.MarkerOptions == null)
			{
				bool XlsxMode = false;
				p = MapWithRemap2(OnSave, ser.SeriesNumber, XlsxMode, 1);

				if (InContext(markerType))
				{
					felPBr = FailMismatch(OnSave, ser.SeriesNumber + HasNewEndpoint(XlsxMode), XlsxMode);
				}
			}
			else
			{
				Param1 = op.MarkerOptions.MarkerImageSize;
				markerSize = op.MarkerOptions.MarkerSize;

				if (!op.MarkerOptions.AutomaticShape)
				{
					if (overriden || op.MarkerOptions.MarkerType == TChartMarkerType.None)
					{
						markerType = op.MarkerOptions.MarkerType;
					}
				}

				NumberTest(this.TestQuartz558(markerSize, new TPointF(0, 0)), ser.SeriesNumber, op, ref p, ref felPBr);
			}
		}

        /// <summary>
        /// Copies the inclusive range startIndex..endIndex, so 2..4 gives three points.
        /// </summary>
        private static TPointF[] PercentEncode(TPointF[] pt, int startIndex, int endIndex)
		{
			if (startIndex == 0 && endIndex == pt.Length)
				return pt;

			TPointF[] result = new TPointF[endIndex - startIndex + 1];
			Array.Copy(pt, startIndex, result, 0, result.Length);

			return result;
		}

		/// <summary>
		/// Draws a line through points startIndex..endIndex. Without smoothing, or with two points
		/// or fewer, it is a plain polyline. Smoothed lines become a Bezier path of 3n-2 points
		/// (each point followed by two control points), so 3 points give 7. Control points of the
		/// last point fall outside the array and SetValueTest drops them.
		/// </summary>
		private static void RehabService(MyThing currentYPoints, TUIPen currentPen, TPointF[] pt, bool[] isNoneAt, int startIndex, int endIndex, ChartSeriesOptions op, TableJoin Y1, TableJoin Y2)
		{
			int resultSize = endIndex - startIndex + 1;

			if (op == null || op.MiscOptions == null || !op.MiscOptions.SmoothedLines || pt.Length <= 2)
			{
				if (startIndex != 0 || endIndex != pt.Length - 1)
					pt = PercentEncode(pt, startIndex, endIndex);
				currentYPoints.GoPartial(Y1, Y2, currentPen, pt);
			}
			else
			{
				TPointF[] ptAux = new TPointF[3 * resultSize - 2];
				for (int i = startIndex; i <= endIndex; i++)
				{
					ExistingEvent(ptAux, pt, isNoneAt, i, i - startIndex);
				}

				currentYPoints.GetGraphAsync(Y1, Y2, currentPen, null, ptAux);
			}
		}

		/// <summary>
		/// Control points for the segment after point i. They run along the chord between the
		/// neighbours, (p[i+1] - p[i-1]), scaled by 1/6, or 1/3 at the ends where the neighbour is
		/// clamped to the point itself. The scale shrinks when neighbours are far relative to this
		/// segment. A zero distance, such as a gap, gives a factor of 0, so the segment is
		/// straight.
		/// </summary>
		private static void ExistingEvent(TPointF[] resultPt, TPointF[] pt, bool[] isNoneAt, int nextAskedIndex, int shifted)
		{
            double currentToNextDist = ActivateItem(pt, isNoneAt, nextAskedIndex, nextAskedIndex + 1);
			double previoustoCurrentDist = ActivateItem(pt, isNoneAt, nextAskedIndex - 1, nextAskedIndex + 1);
			double nextToThisDist = ActivateItem(pt, isNoneAt, nextAskedIndex, nextAskedIndex + 2);

			resultPt[shifted * 3] = pt[nextAskedIndex];

			double firstP = 1;
			double secondP = 1;

			if (previoustoCurrentDist == 0 || nextToThisDist == 0)
			{
				firstP = 0;
				secondP = 0;
			}
			else if (previoustoCurrentDist / 6 <= currentToNextDist / 2 && nextToThisDist / 6 <= currentToNextDist / 2)
			{
				firstP = nextAskedIndex > 0 ? 1.0 / 6 : 1.0 / 3;
				if (nextAskedIndex < pt.Length - 2)
					secondP = 1.0 / 6;
				else
					secondP = 1.0 / 3;
			}
			else if (previoustoCurrentDist / 6 > currentToNextDist / 2 && nextToThisDist / 6 > currentToNextDist / 2)
			{
				firstP = currentToNextDist / 2 / previoustoCurrentDist;
				secondP = currentToNextDist / 2 / nextToThisDist;
			}
			else if (previoustoCurrentDist / 6 > currentToNextDist / 2)
			{
				firstP = currentToNextDist / 2 / previoustoCurrentDist;
				secondP = currentToNextDist / 2 / nextToThisDist * (nextToThisDist / previoustoCurrentDist);
			}
			else
			{
				firstP = currentToNextDist / 2 / previoustoCurrentDist * (previoustoCurrentDist / nextToThisDist);
				secondP = currentToNextDist / 2 / nextToThisDist;
			}

			SetValueTest(resultPt, shifted * 3 + 1, GetRunAs(pt, nextAskedIndex, nextAskedIndex + 1,
														   nextAskedIndex - 1, firstP));

			SetValueTest(resultPt, shifted * 3 + 2, GetRunAs(pt, nextAskedIndex + 1, nextAskedIndex,
														   nextAskedIndex + 2, secondP));
		}
		
		/// <summary>
		/// Writes only inside the array, which silently drops the control points past the end.
		/// </summary>
		private static void SetValueTest(TPointF[] ptAux, int position, TPointF value)
		{
			if (position < 0) return;
			if (position > ptAux.Length - 1) return;
			ptAux[position] = value;
		}

		/// <summary>
		/// Returns p1 shifted by coef times the vector from p3 to p2.
		/// </summary>
		private static TPointF GetRunAs(TPointF[] pt, int idx1, int idx2, int idx3, double coef)
		{
			TPointF p1 = AssertMap(pt, idx1);
			TPointF p2 = AssertMap(pt, idx2);
			TPointF p3 = AssertMap(pt, idx3);

			double dx = (p2.X - p3.X) * coef;
			double dy = (p2.Y - p3.Y) * coef;

			p1.X += dx;
			p1.Y += dy;

			return p1;
		}

		/// <summary>
		/// Clamps the index to the array so end points stand in for missing neighbours.
		/// </summary>
		private static TPointF AssertMap(TPointF[] pt, int index)
		{
			if (index < 0) index = 0;
			if (index > pt.Length - 1) index = pt.Length - 1;
			return pt[index];
		}

		/// <summary>
		/// Distance between two clamped points, or 0 when either one is a gap.
		/// </summary>
		private static double ActivateItem(TPointF[] pt, bool[] isNoneAt, int idx1, int idx2)
		{
			if (idx1 < 0) idx1 = 0;
			if (idx2 < 0) idx2 = 0;
			if (idx1 > pt.Length - 1) idx1 = pt.Length - 1;
			if (idx2 > pt.Length - 1) idx2 = pt.Length - 1;

			if (isNoneAt != null)
			{
				if (isNoneAt[idx1] || isNoneAt[idx2])
					return 0;
			}

			return Math.Sqrt(Math.Pow(pt[idx1].X - pt[idx2].X, 2) + Math.Pow(pt[idx1].Y - pt[idx2].Y, 2));
		}

        /// <summary>
        /// Draws horizontal and vertical error bars for each plotted point, using indFromOrig to
        /// get back the source index. Pixel scales are length over range, and the vertical one is
        /// negated because screen Y grows downward. A zero range gives scale 0.
        /// </summary>
        private void EncryptMessage(TUIRectangle plotArea, TableJoin op, TableJoin auxOp, MyThing drawer, TPointF[] cross0, bool[] isNoneAt, TChartErrorBars e, TChartErrorBars auxE, int[] indFromOrig)
		{
			if (cross0 == null) return;
			if (e == null && auxE == null) return;

			for (int j = 0; j < cross0.Length; j++)
			{
				if (indFromOrig[j] < 0) continue;

				if (isNoneAt == null || !isNoneAt[j])
				{
					double val = op.ProperName - op.JobnameField;
					double sizeC = val == 0 ? 0 : plotArea.Width / val;

					GetByNumber(plotArea.Left, op, auxOp, drawer, cross0[j], e, TChartErrorBarDirection.Horizontal, indFromOrig[j], sizeC);

					val = auxOp.ProperName - auxOp.JobnameField;
					double sizeC0 = val == 0 ? 0 : plotArea.Height / val;

					GetByNumber(plotArea.Top, op, auxOp, drawer, cross0[j], auxE, TChartErrorBarDirection.Vertical, indFromOrig[j], -sizeC0);

				}
			}
		}

		/// <summary>
		/// Draws one error bar. Standard deviation bars are centred on the series average, not the
		/// point. With a scale of 2 and a plus value of 5, the bar reaches 10 pixels. T-shaped bars
		/// add caps 4 across at each drawn end. BarType None, other types, or a missing value draw
		/// nothing.
		/// </summary>
		private void GetByNumber(double encetPoint0, TableJoin op, TableJoin aop, MyThing drawer, TPointF cross, TChartErrorBars e, TChartErrorBarDirection direction, int j, double sizeC)
		{
			if (e == null) return;
			if (e.ValuesPlus == null || j >= e.ValuesPlus.Length) return;

			using (TUIPen dragPen = ConstantAnswer(e.LineOptions, null, Colors.Black))
			{
				double auxB = direction == TChartErrorBarDirection.Horizontal ? cross.X : cross.Y;

				if (e.ErrorType == TChartErrorBarErrorType.StdDev)
				{
					if (direction == TChartErrorBarDirection.Horizontal)
					{
						auxB = encetPoint0 + (-op.JobnameField + e.StdAvg) * sizeC;
					}
					else
					{
						auxB = encetPoint0 - (aop.ProperName - e.StdAvg) * sizeC;
					}
				}

				double minAuxB = auxB;
				switch (e.BarType)
				{
					case TChartErrorBarBarType.None: return;
					case TChartErrorBarBarType.Both:
						auxB += e.ValuesPlus[j] * sizeC;
						minAuxB -= e.ValuesMinus[j] * sizeC;
						break;

					case TChartErrorBarBarType.Plus:
						auxB += e.ValuesPlus[j] * sizeC;
						break;

					case TChartErrorBarBarType.Minus:
						minAuxB -= e.ValuesMinus[j] * sizeC;
						break;

					default: return;
				}

				if (direction == TChartErrorBarDirection.Horizontal)
				{
					drawer.GenShiftMask(op, aop, dragPen, minAuxB, cross.Y, auxB, cross.Y);

					if (e.IsTShaped)
					{
						if (e.BarType == TChartErrorBarBarType.Minus || e.BarType == TChartErrorBarBarType.Both)
						{
							drawer.GenShiftMask(op, aop, dragPen, minAuxB, cross.Y + 2, minAuxB, cross.Y - 2);
						}

						if (e.BarType == TChartErrorBarBarType.Plus || e.BarType == TChartErrorBarBarType.Both)
						{
							drawer.GenShiftMask(op, aop, dragPen, auxB, cross.Y + 2, auxB, cross.Y - 2);
						}
					}
				}
				else
				{
					drawer.GenShiftMask(op, aop, dragPen, cross.X, minAuxB, cross.X, auxB);

					if (e.IsTShaped)
					{
						if (e.BarType == TChartErrorBarBarType.Minus || e.BarType == TChartErrorBarBarType.Both)
						{
							drawer.GenShiftMask(op, aop, dragPen, cross.X + 2, minAuxB, cross.X - 2, minAuxB);
						}

						if (e.BarType == TChartErrorBarBarType.Plus || e.BarType == TChartErrorBarBarType.Both)
						{
							drawer.GenShiftMask(op, aop, dragPen, cross.X + 2, auxB, cross.X - 2, auxB);
						}
					}
				}
			}

		}

        /// <summary>
        /// Drop lines from every point down to plotLimit, the crossing line of the value axis.
        /// </summary>
        private void SetCredentials(MyThing h, TPointF[] pt, TChartDropBars c, TableJoin Y1, TableJoin Y2, double plotLimit)
        {
            if (c.DropLines == null) return;

            using (TUIPen dragPen = ConstantAnswer(c.DropLines, null, Colors.Black))
            {
                for (int i = 0; i < pt.Length; i++)
                {
                    h.GenShiftMask(Y1, Y2, dragPen, pt[i].X, pt[i].Y, pt[i].X, plotLimit);
                }
            }
        }

        /// <summary>
        /// Series line between two stacked bars, with a null line meaning none.
        /// </summary>
        private void IsSelectedPage(MyThing drawer, TPointF cross0, TPointF magr, ChartLineOptions line, TableJoin Y1, TableJoin Y2)
        {
            if (line == null) return;

            using (TUIPen dragPen = ConstantAnswer(line, null, Colors.Black))
            {
                drawer.GenShiftMask(Y1, Y2, dragPen, cross0.X, cross0.Y, magr.X, magr.Y);
            }
        }

        /// <summary>
        /// Stores a first copy of the points, or extends a shorter stored array with the new
        /// points' tail, so each category has an entry.
        /// </summary>
        private static void MapField(ref TPointF[] auxMax, TPointF[] pt)
        {
            if (auxMax == null)
            {
                auxMax = (TPointF[])pt.Clone();
                return;
            }

            if (auxMax.Length < pt.Length)
            {
                TPointF[] ret = new TPointF[pt.Length];
                Array.Copy(auxMax, 0, ret, 0, auxMax.Length);
                Array.Copy(pt, auxMax.Length, ret, auxMax.Length, pt.Length - auxMax.Length);
                auxMax = ret;
            }
        }

		/// <summary>
		/// Keeps, per category, the highest point (RChevron, smallest Y) and the lowest (Warmth,
		/// largest Y) over all series of a group, for hi-lo lines. Settings[j] true means no value
		/// has been recorded for category j yet, and is seeded from the first series' gaps.
		/// </summary>
		private void PatchRawCode(TPointF[] pt, PutUserData positionData, bool[] isNoneAt, TChartDropBars rawData)
		{
            if (pt == null || pt.Length == 0) return;

			if (positionData.Settings == null)
			{
				if (isNoneAt == null)
				{
					positionData.Settings = new bool[pt.Length];
				}
				else
				{
					positionData.Settings = (bool[])isNoneAt.Clone();
				}
			}

            MapField(ref positionData.Warmth, pt);
            MapField(ref positionData.RChevron, pt);

			if (isNoneAt != null && positionData.Settings.Length < isNoneAt.Length)
			{
				bool[] ret1 = new bool[isNoneAt.Length];
				Array.Copy(positionData.Settings, 0, ret1, 0, positionData.Settings.Length);
				positionData.Settings = ret1;
			}

			if (positionData.Settings.Length < pt.Length)
			{
				bool[] ret1 = new bool[pt.Length];
				Array.Copy(positionData.Settings, 0, ret1, 0, positionData.Settings.Length);
				positionData.Settings = ret1;
			}

            positionData.MacroRecorder = rawData;

            for (int j = 0; j < pt.Length; j++)
            {
                if (isNoneAt == null || !isNoneAt[j])
                {
                    if (positionData.Settings[j] || pt[j].Y < positionData.RChevron[j].Y)
                    {
                        positionData.RChevron[j].Y = pt[j].Y;
                        positionData.RChevron[j].X = pt[j].X;
                    }

                    if (positionData.Settings[j] || pt[j].Y > positionData.Warmth[j].Y)
                    {
                        positionData.Warmth[j].Y = pt[j].Y;
                        positionData.Warmth[j].X = pt[j].X;
                    }

                    positionData.Settings[j] = false;
                }
            }
		}

        /// <summary>
        /// Hi-lo lines from the highest to the lowest point of each category. Nothing is drawn when
        /// the gathered arrays disagree in length.
        /// </summary>
        private void SkipValue(MyThing drawer, PutUserData sampleUserData, TableJoin Yop, TableJoin Yop1)
        {
            if (sampleUserData.MacroRecorder == null || sampleUserData.MacroRecorder.HiLoLines == null) return;

            if (sampleUserData.RChevron.Length != sampleUserData.Warmth.Length) return;
            if (sampleUserData.RChevron.Length != sampleUserData.Settings.Length) return;

            using (TUIPen dragPen = ConstantAnswer(sampleUserData.MacroRecorder.HiLoLines, null, Colors.Black))
            {
                for (int j = 0; j < sampleUserData.Warmth.Length; j++)
                {
                    if (!sampleUserData.Settings[j])
                    {
                        drawer.GenShiftMask(Yop, Yop1, dragPen, sampleUserData.RChevron[j].X, sampleUserData.RChevron[j].Y, sampleUserData.Warmth[j].X, sampleUserData.Warmth[j].Y);
                    }
                }
            }
        }

        /// <summary>
        /// Up/down bars between the first and last series of a group. A bar is "up" when the first
        /// point sits lower on screen than the last one. It is centred on the category, with a
        /// width from the category width narrowed by the bar gap. Categories where either series
        /// has a gap, and indices past the last series' data, are skipped.
        /// </summary>
        private void InDevelopment(MyThing drawer, PutUserData sampleUserData, TableJoin Yop, TableJoin Yop1)
		{
			if (sampleUserData.MacroRecorder == null)
				return;

			if (sampleUserData.Installers == null || sampleUserData.Interactive == null) return;

			for (int j = 0; j < sampleUserData.Installers.Length; j++)
			{
				if (sampleUserData.DayOfYear == null || !sampleUserData.DayOfYear[j])
				{
					if (j >= sampleUserData.Interactive.Length) return;

                    TChartOneDropBar bar = sampleUserData.Installers[j].Y > sampleUserData.Interactive[j].Y ? sampleUserData.MacroRecorder.UpBar : sampleUserData.MacroRecorder.DownBar;

					if (bar != null)
					{
						double w = sampleUserData.InvokeMethod / (1 + bar.GapWidth / 100) / 2;
                        TUIRectangle r = TUIRectangle.FromLTRB(sampleUserData.Installers[j].X - w, Math.Min(sampleUserData.Installers[j].Y, sampleUserData.Interactive[j].Y), sampleUserData.Interactive[j].X + w, Math.Max(sampleUserData.Installers[j].Y, sampleUserData.Interactive[j].Y));

						using (TUIPen p = ConstantAnswer(bar.Frame.LineOptions, bar.Frame.ExtraOptions, Colors.Black))
						{
							using (TUIBrush felPBr = Flatten(drawer.DecrementRole, OnSave, r, bar.Frame.FillOptions, bar.Frame.ExtraOptions))
							{
								drawer.Throws(Yop, Yop1, p, felPBr, r.X, r.Y, r.Width, r.Height); 
							}
						}
					}
				}
			}
		}

		/// <summary>
		/// Places a line, area or scatter point label. On areas (signOutside true), Automatic
		/// becomes Center and is moved down by half the value's height. Above, Below, Left and
		/// Right are offset 5 from the point. Any tries best fit and falls back to TriggerResumed.
		/// Unknown positions go to the right of the point, or to its left when the axis is
		/// reversed.
		/// </summary>
		private static void RegexRange(MTA2STA lS, TPointF p, TUIRectangle plotArea, TUIRectangle plotArea1, bool signOutside, double val0, bool ShiftRight, bool ConditionFalse)
		{
			TDataLabelPosition pos = lS.DateOfBirthRow.LabelOptions.Position;
			if (signOutside && pos == TDataLabelPosition.Automatic)
				pos = TDataLabelPosition.Center;

			double signInside = ShiftRight ? -1 : 1;
			double signOutside1 = ConditionFalse ? -1 : 1;
			switch (pos)
			{

				case TDataLabelPosition.Any:
					WriteObjectId(lS, p, ShiftRight, signInside);
					if (BranchingType.ToFunc(plotArea, plotArea1, lS, false, signInside, signOutside1)) return;

					lS.IsEnumerated = BranchingType.TriggerResumed(plotArea, lS.DateOfBirthRow);
					break;

				case TDataLabelPosition.Center:

					lS.IsEnumerated = new TUIRectangle(p.X, p.Y + (signOutside ? val0 : 0) / 2, 0, 0);
					lS.DaysName = Outline.RetReg;
					lS.ToolTip = AttrSlotSym.EntityNotFound;
					break;

				case TDataLabelPosition.Above:

					lS.IsEnumerated = new TUIRectangle(p.X, p.Y - Milliseconds, 0, 0);
					lS.DaysName = Outline.RetReg;
					lS.ToolTip = AttrSlotSym.CloudAnonAsync;
					break;

				case TDataLabelPosition.Below:
					lS.IsEnumerated = new TUIRectangle(p.X, p.Y + Milliseconds, 0, 0);
					lS.DaysName = Outline.RetReg;
					lS.ToolTip = AttrSlotSym.MasterTable;
					break;

				case TDataLabelPosition.Left:
					lS.IsEnumerated = new TUIRectangle(p.X - Milliseconds, p.Y, 0, 0);
					lS.DaysName = Outline.ExpectedOutput;
					lS.ToolTip = AttrSlotSym.EntityNotFound;
					break;

				case TDataLabelPosition.Right:

					lS.IsEnumerated = new TUIRectangle(p.X + Milliseconds, p.Y, 0, 0);
					lS.DaysName = Outline.HttpPost;
					lS.ToolTip = AttrSlotSym.EntityNotFound;
					break;

				default:
					WriteObjectId(lS, p, ShiftRight, signInside);
					break;
			}
		}

		/// <summary>
		/// Anchors the label axisGap times 5 to the side of the point, aligned away from it.
		/// </summary>
		private static void WriteObjectId(MTA2STA lS, TPointF PointF, bool ConditionFalse, double axisGap)
		{
			lS.IsEnumerated =
				new TUIRectangle(PointF.X + Milliseconds * axisGap,
								 PointF.Y, 0, 0);

			if (ConditionFalse)
				lS.DaysName = Outline.ExpectedOutput;
			else
				lS.DaysName = Outline.HttpPost;

			lS.ToolTip = AttrSlotSym.EntityNotFound;
		}

        /// <summary>
        /// Draws one line or area series. It maps each category to a point (by index or by date),
        /// applies empty-cell rules, positions data labels, then either fills the area or draws the
        /// line. Finally it draws error bars and drop lines and records data for hi-lo lines,
        /// up/down bars and markers.
        /// </summary>
        private void ValidateFloat(ExcelChart xls, ChartSeries ser, MyThing drawer0, TUIRectangle plotArea, TAreaLineChartOptions op, TableJoin op1, TableJoin yOp, bool area, int catLength, double[] presentBestValue, ref TPointF[] titleCross, ChainImported areaLine, PutUserData valCommandUserData, bool first, bool last, RadialBlurData resultUserData, ref object[] LongestValues)
		{
			if (ser == null || ser.DataValues == null) return;

			MongoRegex r = null;
			// A date category axis needs category values that MongoRegex can map. When there are
			// none, or when a forced date axis cannot map them, DocumentStart is cleared on the
			// shared axis state. That change also affects later series and the axis labels.
			if (op1.DocumentStart)
			{
                if (LongestValues == null) LongestValues = ser.CategoriesValues;

                r = new MongoRegex(OnSave);
                if (LongestValues == null || !r.CompileModule(ser, op1.ClearLogButton, LongestValues) && op1.AssertVar)
				{
					op1.DocumentStart = false;
					r = null;
				}
			}

			double width = plotArea.Width;
			double height = plotArea.Height;
			int div = WriteCString(op1);

            // Areas need two extra closing points. A stacked area drawn above an earlier one needs
            // catLength-2 more, giving 2*catLength slots so the earlier outline can be appended in
            // reverse.
            int invert = area ? 1 : 0;
            int addLen = 0;
            if (area && op.StackedMode != TStackedMode.None && titleCross != null) addLen = catLength - 2;

			bool[] isNoneAt = null;
			TPointF[] pt = new TPointF[catLength + invert * 2 + addLen];
			int[] indFromOrig = new int[pt.Length];
			for (int i = 0; i < indFromOrig.Length; i++)
			{
				indFromOrig[i] = -1;
			}

			int j = 0;
			double top = plotArea.Top;
			double bottom = plotArea.Bottom;

			bool hasError = false;

			// Divides the plot width into category slots. With 400 wide and 5 categories, points
			// in the middle of categories sit 80 apart at 40, 120, and so on. Points on the ticks
			// (div 0) use 4 intervals of 100, from 0 to 400.
			int realLength = catLength - (1 - div);
			if (realLength < 1) realLength = 1;

			double realSize = width / realLength;

			// Only plain lines handle gaps and #N/A; stacked lines and areas treat them as 0.
			bool createErrors = !area && op.StackedMode == TStackedMode.None;

			for (int i = 0; i < catLength; i++)
			{
				// Compact index, or the date-ordered slot on a date axis.
				int realIndex = r ==null ? j : r.TextMessage(i);
				double value = 0;
				if (i < ser.DataValues.Length)
				{
					// #N/A values drop the point, so the line joins its neighbours.
					if (createErrors && AddBoxing(ser.DataValues[i])) continue;

					if (createErrors && ser.DataValues[i] == null)
					{
                        // Interpolated skips the point so the line bridges it. NotPlotted keeps an
                        // empty slot flagged as a gap so the line breaks there. Any other setting
                        // falls through with value 0.
                        switch (xls.PlotEmptyCells)
						{
							case TPlotEmptyCells.Interpolated:
								continue;

							case TPlotEmptyCells.NotPlotted:
								if (isNoneAt == null)
								{
									isNoneAt = new bool[pt.Length];
								}
								isNoneAt[realIndex] = true;
								j++;
								continue;

						}
					}

					if (ser.DataValues[i] is double)
						value = Convert.ToDouble(ser.DataValues[i], CultureInfo.CurrentCulture);
				}
				else if (createErrors)
				{
					switch (xls.PlotEmptyCells)
					{
						case TPlotEmptyCells.Interpolated:
							continue;

						case TPlotEmptyCells.NotPlotted:
							if (isNoneAt == null)
							{
								isNoneAt = new bool[pt.Length];
							}
							isNoneAt[realIndex] = true;
							j++;
							continue;
					}
				}

				double previousValue = presentBestValue == null ? 0 : presentBestValue[i];
				// Pixel offset from the top, lifted by the series stacked below. With range 0..100
				// over 200, a value of 30 gives 140.
				double dataValue = (yOp.ProperName - value) * height / (yOp.ProperName - yOp.JobnameField) - previousValue;

				if (op1.DocumentStart)
				{
					if (LongestValues == null || !(LongestValues[i] is double)) continue;

					double date0 = r.WriteData((double)LongestValues[i], op1.ClearLogButton);

					if (r.CommandResult > 0)
					{
                        pt[realIndex].X = ListBlobsImpl(plotArea.Left, op1, r, width, div, ref realSize, date0);
					}
					else
						pt[realIndex].X = (plotArea.Left + plotArea.Right) / 2;
				}
				else
					pt[realIndex].X = plotArea.Left + (i + div / 2.0) * realSize;

				pt[realIndex].Y = plotArea.Top + dataValue;

				indFromOrig[realIndex] = i;

				if (areaLine != null)
				{
					MTA2STA lS = areaLine[i];
					bool addArc0 = lS != null;
					if (!addArc0)
						lS = areaLine[-1];

					if (lS != null && !lS.DateOfBirthRow.LabelOptions.Deleted)
					{
						if (addArc0)
						{
							RegexRange(lS, pt[realIndex], drawer0.OutAccess, plotArea, area, value * height / (yOp.ProperName - yOp.JobnameField), op1.ShiftRight, yOp.ShiftRight);
							lS.NormalSched = op1;
							lS.DivideRole = yOp;
						}
						else
						{
							MTA2STA newLste = new MTA2STA(TUIRectangle.Empty, lS.DateOfBirthRow, 0);
							RegexRange(newLste, pt[realIndex], drawer0.OutAccess, plotArea, area, value * height / (yOp.ProperName - yOp.JobnameField), op1.ShiftRight, yOp.ShiftRight);
							areaLine.GetNewEnum(i, newLste);

							newLste.NormalSched = op1;
							newLste.DivideRole = yOp;

						}
					}
				}

				// bottom tracks the smallest Y and top the largest; they bound the rectangle the
				// area brush is sized to.
				if (pt[realIndex].Y < bottom) bottom = pt[realIndex].Y;
				if (pt[realIndex].Y > top) top = pt[realIndex].Y;

				j++;
				if (presentBestValue != null)
					presentBestValue[i] += value * height / (yOp.ProperName - yOp.JobnameField);

				if (Licensing(ser.Options[i])) hasError = true;
			}

			// Lines are trimmed to the points actually made; areas repeat the last point so the
			// closing indices stay valid.
			if (j < pt.Length)
			{
				if (!area)
				{
					TPointF[] ret = new TPointF[j];
					Array.Copy(pt, 0, ret, 0, ret.Length);
					pt = ret;
				}
				else
				{
					for (int i = j; i < catLength; i++)
					{
						int prev = j > 0 ? j - 1 : 0;
						pt[i] = pt[prev];
					}
				}
			}

			if (!area)
				EncryptMessage(plotArea, op1, yOp, drawer0, pt, isNoneAt, ser.HorizontalErrorBars, ser.VerticalErrorBars, indFromOrig);

			using (TUIPen p = AddUsing(op, op.SeriesOptions, ser.Options[-1], null, ser.SeriesNumber, area))
			{
				if (area)
				{
					TUIBrush felPBr;
					TUIRectangle r0;

					// A stacked area closes along the previous series' outline, reversed.
					// Otherwise it closes down to the crossing baseline across the plot.
					if (op.StackedMode != TStackedMode.None && titleCross != null)
					{
						for (int i = catLength -1; i >= 0; i--)
						{
							pt[catLength + catLength - 1 - i].X = titleCross[i].X;
							pt[catLength + catLength - 1 - i].Y = titleCross[i].Y;

							if (titleCross[i].Y < bottom) bottom = titleCross[i].Y;
							if (titleCross[i].Y > top) top = titleCross[i].Y;

						}
					}
					else
					{
						double val = yOp.Compiler;
						pt[catLength].X = plotArea.Right - div * realSize / 2;
						pt[catLength].Y = plotArea.Top + (yOp.ProperName - val) * height / (yOp.ProperName - yOp.JobnameField);
						pt[catLength + 1].X = plotArea.Left + div * realSize / 2;
						pt[catLength + 1].Y = pt[catLength].Y;

						if (pt[catLength].Y < bottom) bottom = pt[catLength].Y;
						if (pt[catLength].Y > top) top = pt[catLength].Y;

					}

					// Hands this outline back through the ref so the next stacked area closes
					// against it.
					titleCross = pt;

					felPBr = null;
					r0 = plotArea;
					if (bottom < top)
						r0 = new TUIRectangle(plotArea.Left, bottom, plotArea.Width, top - bottom);

					felPBr = BeginUpdate(drawer0.DecrementRole, OnSave, r0, op, op.SeriesOptions, ser.Options[-1], null, ser.SeriesNumber);
					try
					{
						drawer0.CompareTypeIs(op1, yOp, p, felPBr, pt);
					}
					finally
					{
						if (felPBr != null)
							if (felPBr != null) felPBr.Dispose();
					}
				}
				else
				{
					// Lines are stroked now, and their points are queued so markers are drawn
					// later, above all series.
					SaveContext(ser, drawer0, op, op1, yOp, area, p, pt, isNoneAt, hasError, r);

					resultUserData.RoundtripAsync(new AMapEntry(ser, pt, op.SeriesOptions, op1, yOp));
				}
			}

			// Area error bars are drawn after the fill so the fill does not hide them.
			if (area)
				EncryptMessage(plotArea, op1, yOp, drawer0, pt, isNoneAt, ser.HorizontalErrorBars, ser.VerticalErrorBars, indFromOrig);

			// Drop lines run to the crossing line. The same points feed the hi-lo data, and the
			// first and last series' points feed the up/down bars. Gaps from either of those two
			// series mark their categories as skipped.
			if (op != null && op.DropBars != null)
			{
				SetCredentials(drawer0, pt, op.DropBars, op1, yOp, plotArea.Top + (yOp.ProperName - yOp.Compiler) * height / (yOp.ProperName - yOp.JobnameField));
				if (valCommandUserData != null)
				{
					PatchRawCode(pt, valCommandUserData, isNoneAt, op.DropBars);
				}

				if (valCommandUserData != null)
				{
					valCommandUserData.InvokeMethod = realSize;
					if (first) valCommandUserData.Installers = (TPointF[])pt.Clone();
					if (last) valCommandUserData.Interactive = (TPointF[])pt.Clone();

					if (isNoneAt != null && (first || last))
					{
						if (valCommandUserData.DayOfYear == null)
						{
							valCommandUserData.DayOfYear = (bool[])isNoneAt.Clone();
						}
						else
						{
							for (int i = 0; i < Math.Min(valCommandUserData.DayOfYear.Length, isNoneAt.Length); i++)
							{
								if (isNoneAt[i]) valCommandUserData.DayOfYear[i] = true;
							}
						}
					}
				}
			}
		}

		/// <summary>
		/// X position on a date axis. The range in date units plus padding of div times one base
		/// unit spans the width. If TrySetValue2 gives 1 for the base unit, 10 units of range and
		/// div 1 give width/11 per unit, and the point sits half a unit in from its date. dif2
		/// receives the padding width.
		/// </summary>
		private static double ListBlobsImpl(double areaLeft, TableJoin op, MongoRegex r, double width, int div, ref double dif2, double date0)
		{
			double cats = div * MongoRegex.TrySetValue2(op.ClearLogButton);
			double factorIn = width / (r.CommandResult + cats);
			dif2 = factorIn * cats;

			return areaLeft + (date0 - r.GroupActive + cats / 2) * factorIn;
		}

		/// <summary>
		/// 1 unless the axis explicitly turns ValueAxisBetweenCategories off. 1 puts points in the
		/// middle of categories and 0 puts them on the ticks.
		/// </summary>
		private static int WriteCString(TableJoin op)
		{
			bool betweenCats = false;
			if (op.Scrollable != null)
			{
				if (!op.Scrollable.ValueAxisBetweenCategories)
					betweenCats = true;
			} 

			if (!betweenCats) return 1;
			
			return 0;
		}

        /// <summary>
        /// Strokes a line series. With no per-point pens and no gaps, it is one path. Otherwise it
        /// is drawn segment by segment, skipping any segment touching a gap, and each segment uses
        /// the pen of its end point when that point sets one.
        /// </summary>
        private void SaveContext(ChartSeries ser, MyThing drawer, TChartOptions op, TableJoin Y1, TableJoin Y2, bool area, TUIPen p, TPointF[] pt, bool[] isNoneAt, bool hasError, MongoRegex r)
		{
            ChartSeriesOptions auxSerieOption = EqualsTest(op.SeriesOptions, ser.Options, ser.SeriesNumber);

            if (!hasError && isNoneAt == null)
            {
                RehabService(drawer, p, pt, isNoneAt, 0, pt.Length - 1, auxSerieOption, Y2, Y1);
                return;
            }

            int j = 0;
            while (j < pt.Length - 1)
            {
                int k = j + 1;
                if (isNoneAt != null)
                {
                    if (isNoneAt[j] || isNoneAt[k])
                    {
                        j++;
                        continue;
                    }
                }

                TUIPen p1 = p;
                if (Licensing(ser.Options[j + 1]))
                {
                    p1 = AddUsing(op, op.SeriesOptions, ser.Options[-1], ser.Options[j + 1], ser.SeriesNumber, area);
                }

                try
                {
                    RehabService(drawer, p1, pt, isNoneAt, j, k, auxSerieOption, Y2, Y1);
                }
                finally
                {
                    if (p1 != null && p1 != p)
                        if (p1 != null) p1.Dispose();
                }

                j = k;
            }
		}

        /// <summary>
        /// Draws one scatter series: X from the category values (true counts as 1, other
        /// non-numbers as 0) and Y from the data. An empty range on either axis draws nothing.
        /// Gaps, labels, error bars and marker queueing work as for line series, and only pairs
        /// present in both arrays are used.
        /// </summary>
        private void SendFile(ExcelChart xls, ChartSeries ser, MyThing drawer, TUIRectangle plotArea, TScatterChartOptions op, TableJoin xOp, TableJoin pOp, ChainImported barArea, RadialBlurData resultUserData)
		{
			if (ser == null || ser.DataValues == null || ser.CategoriesValues == null) return;

			if (pOp.ProperName <= pOp.JobnameField) return;
			if (xOp.ProperName <= xOp.JobnameField) return;

			double width = plotArea.Width;
			double realHeight = plotArea.Height;
			double top = plotArea.Top;
			double left = plotArea.Left;

			using (TUIPen p = AddUsing(op, op.SeriesOptions, ser.Options[-1], null, ser.SeriesNumber, false))
			{
				TPointF[] pt = new TPointF[Math.Min(ser.DataValues.Length, ser.CategoriesValues.Length)];
				int[] indFromOrig = new int[pt.Length];
				for (int i = 0; i < indFromOrig.Length; i++)
				{
					indFromOrig[i] = -1;
				}

				bool hasError = false;
				int j = 0;
			
				bool[] isNoneAt = null;

				for (int i = 0; i < pt.Length; i++)
				{
					if (AddBoxing(ser.DataValues[i])) continue;


					if (ser.DataValues[i] == null || ser.CategoriesValues[i] == null)
					{
                        switch (xls.PlotEmptyCells)
						{
							case TPlotEmptyCells.Interpolated:
								continue;

							case TPlotEmptyCells.NotPlotted:
								if (isNoneAt == null)
								{
									isNoneAt = new bool[pt.Length];
								}
								isNoneAt[j] = true;
								j++;
								continue;
						}
					}

					double value0 = 0;
					if (ser.CategoriesValues[i] is double)
						value0 = Convert.ToDouble(ser.CategoriesValues[i], CultureInfo.CurrentCulture);

					if (ser.CategoriesValues[i] is bool && ((bool)ser.CategoriesValues[i]))
					{
						value0 = 1;
					}

					double value1 = 0;
					if (ser.DataValues[i] is double)
						value1 = Convert.ToDouble(ser.DataValues[i], CultureInfo.CurrentCulture);

					pt[j].X = left + (value0 -xOp.JobnameField) * width / (xOp.ProperName - xOp.JobnameField);
					pt[j].Y = top + (pOp.ProperName - value1) * realHeight / (pOp.ProperName - pOp.JobnameField);

					indFromOrig[j] = i;

					if (barArea != null)
					{
						MTA2STA lS = barArea[i];
						bool addArc0 = lS != null;
						if (!addArc0)
							lS = barArea[-1];

						if (lS != null && !lS.DateOfBirthRow.LabelOptions.Deleted)
						{
							if (addArc0)
							{
								RegexRange(lS, pt[j], drawer.OutAccess, plotArea, false, 0, xOp.ShiftRight, pOp.ShiftRight);
							}
							else
							{
								MTA2STA newLste = new MTA2STA(TUIRectangle.Empty, lS.DateOfBirthRow, 0);
								RegexRange(newLste, pt[j], drawer.OutAccess, plotArea, false, 0, xOp.ShiftRight, pOp.ShiftRight);
								barArea.GetNewEnum(i, newLste);
							}
						}
					}

					j++;
					if (Licensing(ser.Options[i])) hasError = true;
				}

				if (j < pt.Length)
				{
					TPointF[] ret = new TPointF[j];
					Array.Copy(pt, 0, ret, 0, ret.Length);
					pt = ret;
				}

				EncryptMessage(plotArea, xOp, pOp, drawer, pt, isNoneAt, ser.HorizontalErrorBars, ser.VerticalErrorBars, indFromOrig);
				SaveContext(ser, drawer, op, xOp, pOp, false, p, pt, isNoneAt, hasError, new MongoRegex(null));

				resultUserData.RoundtripAsync(new AMapEntry(ser, pt, op.SeriesOptions, xOp, pOp));
			}
		}

		/// <summary>
		/// True only for the #N/A error value.
		/// </summary>
		private static bool AddBoxing(object o)
		{
			return o is TFlxFormulaErrorValue && (TFlxFormulaErrorValue)o == TFlxFormulaErrorValue.ErrNA;
		}
		
		/// <summary>
		/// Outline of a pie slice or donut segment from arc points made by
		/// GatherVisitor.NoColumnMapper. With zero inner offsets, the outer arc is wrapped with
		/// points at the centre so the slice closes there. Otherwise the outer arc is joined to the
		/// inner arc in reverse order, and points at the joins are repeated.
		/// </summary>
		internal static TPointF[] RenderContacts(double xPositionTmp, double axisTop, double axisEnd, double backBoardEnd, double xPositionTmpOrig, double xPositionBarOrig, double axisGap, double w)
		{
			TPointF[] shadow0 = GatherVisitor.NoColumnMapper(xPositionTmp, axisTop, axisEnd, backBoardEnd, 0, axisGap, w);
			TPointF[] ret;

			if (xPositionTmpOrig == 0 && xPositionBarOrig == 0)
			{
				ret = new TPointF[shadow0.Length + 6];
				Array.Copy(shadow0, 0, ret, 3, shadow0.Length);

				ret[0] = new TPointF(xPositionTmp, axisTop);
				ret[1] = ret[0];
				ret[2] = ret[3];

				int p3 = (ret.Length - 1 - 2);
				ret[p3] = ret[p3 - 1];
				ret[p3 + 1] = ret[0];
				ret[p3 + 2] = ret[0];

				return ret;
			}

            TPointF[] shadow1 = GatherVisitor.NoColumnMapper(xPositionTmp, axisTop, xPositionTmpOrig, xPositionBarOrig, 0, axisGap, w);

            ret = new TPointF[shadow0.Length + shadow1.Length + 5];
            Array.Copy(shadow0, 0, ret, 3, shadow0.Length);
			for (int i = 0; i < shadow1.Length; i++)
			{
				ret[ret.Length - 1 - i] = shadow1[i];
			}

			ret[0] = shadow1[0];

			ret[1] = ret[0];
			ret[2] = ret[3];


			int p0 = 3 + shadow0.Length;
			ret[p0] = ret[p0 - 1];
			ret[p0 + 1] = ret[p0 + 2];

			return ret;
		}

        /// <summary>
        /// Magnitude of a slice value; non-numbers count as 0 and negatives are flipped.
        /// </summary>
        private static double VolatileField(ChartSeries ser, int i)
        {
            double val = 0;
            if (ser.DataValues[i] is double)
            {
                val = Convert.ToDouble(ser.DataValues[i], CultureInfo.CurrentCulture);
                if (val < 0) val = -val;
            }

            return val;
        }

        /// <summary>
        /// Pies and donuts. With no hole, only the first series is drawn, as a full pie. With a
        /// hole of 50% and 2 series, ring 0 runs from 50 to 75 and ring 1 from 75 to 100.
        /// startRadius carries each ring's outer edge to the next, and only the last ring may
        /// explode its slices.
        /// </summary>
        private void CreateOptional(ChartSeries ser, int seriesIndex, int seriesCount, ExcelChart xls, MyThing drawer, PdbScope startElement, TUIRectangle plotArea, TPieChartOptions op, ref double startRadius, ChainImported barArea)
        {
            if (ser == null || ser.DataValues == null) return;

            if (op.DonutRadius == 0)
            {
                if (seriesIndex > 0) return;
                AddLayoutInfo(ser, xls, drawer, plotArea, op, op.DonutRadius, 100, true, barArea);
                return;
            }

            double footSize = op.DonutRadius;
            if (seriesIndex == 0) startRadius = footSize;

            double slicesSize = footSize + (seriesIndex + 1) / (double)seriesCount * (100 - footSize);
            AddLayoutInfo(ser, xls, drawer, plotArea, op, startRadius, slicesSize, seriesIndex == seriesCount - 1, barArea);

            startRadius = slicesSize;
        }

		/// <summary>
		/// Explosion offset: SliceDistance percent of the radius, along the slice's middle angle.
		/// Without pie options the slice stays at the centre.
		/// </summary>
		private static void TestAppend(double left, double top, ChartSeriesOptions op, double angle0, double angle1, out double offsetX, out double offsetY)
		{
			offsetX = left;
			offsetY = top;

			if (op == null || op.PieOptions == null)  return;

			double size = op.PieOptions.SliceDistance * angle1 / 100;

			offsetX = offsetX + size * Math.Cos(angle0);
			offsetY = offsetY + size * Math.Sin(angle0);
		}

		/// <summary>
		/// Places a slice label at the middle angle. Inside a donut (non-zero inner radius), labels
		/// are always centred in the ring. Any uses TriggerResumed. Inside sits at 4/5 of the
		/// radius. Automatic and AutoPie store an inside anchor and also an outside candidate in
		/// IsGenerated for later choice. Every other position goes outside.
		/// </summary>
		private static void GetOverlayIcon(MTA2STA lS, double left, double top, double sizeX, double initRadius0, double angle0, double angle1, TUIRectangle plotArea)
		{
			double alfa = (angle1 + angle0) / 2;
			lS.NonDBFile =
				new TPointF(left + sizeX * Math.Cos(alfa),
							top + sizeX * Math.Sin(alfa));

			TDataLabelPosition padding = initRadius0 != 0 ? TDataLabelPosition.Center : lS.DateOfBirthRow.LabelOptions.Position;

			if (padding == TDataLabelPosition.Any)
			{
				lS.IsEnumerated = BranchingType.TriggerResumed(plotArea, lS.DateOfBirthRow);
				return;
			}


			switch (padding)
			{
				case TDataLabelPosition.Center:
                    AddDefinition(lS, left, top, sizeX, initRadius0, alfa);
					break;

				case TDataLabelPosition.Inside:
                    OnPostHalt(lS, left, top, sizeX, alfa);
					break;

				case TDataLabelPosition.Automatic:
				case TDataLabelPosition.AutoPie:
					OnPostHalt(lS, left, top, sizeX, alfa);
					lS.IsGenerated = new TrieUriRouter(left, top, sizeX, angle0, angle1);
					IsAltGr(left, top, sizeX, alfa, out lS.IsGenerated.LockedValue, out lS.IsGenerated.OutputEncoding,
						out lS.IsGenerated.RootLocations, out lS.IsGenerated.WriteAs, out lS.IsGenerated.OpenId);
					break;

				default:
					TestEnum(lS, left, top, sizeX, alfa);
					break;
			}
		}

        private static void TestEnum(MTA2STA lS, double left, double top, double sizeX, double alfa)
        {
            IsAltGr(left, top, sizeX, alfa, out lS.IsEnumerated, out lS.DaysName, out lS.ToolTip, out lS.RpAssociations, out lS.RightWidth);
        }

        /// <summary>
        /// Outside anchor at 1.05 of the radius. Alignment follows the angle, and near the
        /// diagonals a half-shift fraction blends between alignments. At angle 0 the text is
        /// aligned as HttpPost horizontally and as MasterTable vertically, with a vertical shift of
        /// (1 - 0/0.707)/2 = 0.5.
        /// </summary>
        private static void IsAltGr(double left, double top, double sizeX, double alfa, out TUIRectangle textPointF, out Outline horizontalValue, out AttrSlotSym verticalValue, out double xItemHalfShift, out double yItemHalfShift)
        {
            xItemHalfShift = 0;
            yItemHalfShift = 0;

            double sizeX2 = sizeX * 1.05;
            double sinAlfa = Math.Sin(alfa);
            double cosAlfa = Math.Cos(alfa);

            double sinStd = Math.Sin(Math.PI / 4);

            textPointF = new TUIRectangle(
                left + sizeX2 * cosAlfa,
                top + sizeX2 * sinAlfa,
                0, 0);

            if (Math.Abs(sinAlfa) < sinStd)
            {
                //Middle
                if (cosAlfa > 0)
                    horizontalValue = Outline.HttpPost;
                else
                    horizontalValue = Outline.ExpectedOutput;
            }
            else
            {
                horizontalValue = Outline.HttpPost;
                xItemHalfShift = (1 - cosAlfa / sinStd) / 2;
            }

            if (Math.Abs(cosAlfa) < sinStd)
            {
                //Middle
                if (sinAlfa > 0)
                    verticalValue = AttrSlotSym.MasterTable;
                else
                    verticalValue = AttrSlotSym.CloudAnonAsync;
            }
            else
            {
                verticalValue = AttrSlotSym.MasterTable;
                yItemHalfShift = (1 - sinAlfa / sinStd) / 2;
            }
        }

        /// <summary>
        /// Anchors the label halfway between the inner and outer radius.
        /// </summary>
        private static void AddDefinition(MTA2STA lS, double left, double top, double sizeX, double initRadius0, double alfa)
        {
            double radius1 = (sizeX + initRadius0) / 2;
            lS.IsEnumerated =
                new TUIRectangle(left + radius1 * Math.Cos(alfa),
                                 top + radius1 * Math.Sin(alfa)
                                 , 0, 0);
            lS.DaysName = Outline.RetReg;
            lS.ToolTip = AttrSlotSym.EntityNotFound;
        }

        /// <summary>
        /// Anchors the label at 4/5 of the outer radius.
        /// </summary>
        private static void OnPostHalt(MTA2STA lS, double left, double top, double sizeX, double alfa)
        {
            double radius1 = sizeX * 4 / 5;
            lS.IsEnumerated =
                new TUIRectangle(left + radius1 * Math.Cos(alfa),
                                 top + radius1 * Math.Sin(alfa)
                                 , 0, 0);
            lS.DaysName = Outline.RetReg;
            lS.ToolTip = AttrSlotSym.EntityNotFound;
        }

        /// <summary>
        /// Draws the slices of one pie or ring. Angles start at FirstSliceAngle minus 90°, so 0
        /// begins at the top. The radius is half the shorter side shrunk by the chart-wide
        /// explosion: 400×300 with 25% gives 150/1.25 = 120. Values 1, 1 and 2 give slices of 90°,
        /// 90° and 180°. A series whose values add up to 0 draws nothing.
        /// </summary>
        private void AddLayoutInfo(ChartSeries ser, ExcelChart xls, MyThing drawer, TUIRectangle plotArea, TPieChartOptions op, double initRadius, double endRadius, bool last, ChainImported barArea)
		{
			if (ser == null || ser.DataValues == null || ser.DataValues.Length == 0) return;

			double valueSum = 0;

			for (int i = 0; i < ser.DataValues.Length; i++)
			{
                double val = VolatileField(ser, i);

				valueSum += val;
			}

			if (valueSum == 0) return;

			// Degrees to radians, turned back 90° because screen Y grows downward.
			double angle0 = (op.FirstSliceAngle - 90) * Math.PI / 180;

			double left = plotArea.Left + plotArea.Width / 2;
			double top = plotArea.Top + plotArea.Height / 2;
			double size0 = Math.Min(plotArea.Width / 2, plotArea.Height / 2);

			double distance = 0;
			if (op.SeriesOptions != null && op.SeriesOptions.PieOptions != null)
			{
				distance = op.SeriesOptions.PieOptions.SliceDistance;
			}

			double size = size0 / (1 + distance / 100);
			double size1 = size;

			double sizeX = initRadius * size / 100;

			for (int i = 0; i < ser.DataValues.Length; i++)
			{
				using (TUIPen dragPen = AddUsing(op, op.SeriesOptions, ser.Options[-1], ser.Options[i], i, true))
				{
                    double val = VolatileField(ser, i);

					double angle1 = angle0 + val / valueSum * 2 * Math.PI;
					double offsetX;
					double offsetY;
                    ChartSeriesOptions op0 = last ? IsBackspaceEol(op.SeriesOptions, ser.Options, i) : null;

                    TestAppend(left, top, op0, (angle0 + angle1) / 2, size * endRadius / 100, out offsetX, out offsetY);

					if (barArea != null)
					{
						MTA2STA lS = barArea[i];
						bool addArc0 = lS != null;
						if (!addArc0)
							lS = barArea[-1];

						if (lS != null && !lS.DateOfBirthRow.LabelOptions.Deleted)
						{
							if (addArc0)
							{
								GetOverlayIcon(lS, offsetX, offsetY, size * endRadius / 100, sizeX, angle0, angle1, drawer.OutAccess);
								lS.Gen0Size = val / valueSum;
								// Leader lines are attached only for label positions that can move
								// away from the slice.
								if (OnErrorMessage(lS.DateOfBirthRow.LabelOptions.Position))
								{
									lS.VariableRefA = op.LeaderLines;
									lS.IsNullable = op.LeaderLineStyle;
								}
							}
							else
							{
								MTA2STA newLste = new MTA2STA(TUIRectangle.Empty, lS.DateOfBirthRow, 0);
								GetOverlayIcon(newLste, offsetX, offsetY, size * endRadius / 100, sizeX, angle0, angle1, drawer.OutAccess);
								barArea.GetNewEnum(i, newLste);
								newLste.Gen0Size = val / valueSum;
								if (OnErrorMessage(lS.DateOfBirthRow.LabelOptions.Position))
								{
									newLste.VariableRefA = op.LeaderLines;
									newLste.IsNullable = op.LeaderLineStyle;
								}
							}
						}
					}

					// The slice is filled and stroked before angle0 moves to its end, so the next
					// slice starts where this one ended.
					using (TUIBrush felPBr = BeginUpdate(drawer.DecrementRole, OnSave, plotArea, op, op.SeriesOptions, ser.Options[-1], ser.Options[i], i))
					{
						drawer.GetGraphAsync(null, null, dragPen, felPBr,
							RenderContacts(offsetX,
										   offsetY,
										   size * endRadius / 100,
										   size1 * endRadius / 100,
										   sizeX,
										   sizeX,
										   angle0,
										   angle1));
						angle0 = angle1;
					}
				}
			}

		}

		/// <summary>
		/// True for the label positions that get leader lines: Any, AutoPie and Automatic.
		/// </summary>
		private bool OnErrorMessage(TDataLabelPosition lofpos)
		{
            return lofpos == TDataLabelPosition.Any || lofpos == TDataLabelPosition.AutoPie || lofpos == TDataLabelPosition.Automatic;
		}

		/// <summary>
		/// Tolerance added to the far end in the tick loops, so rounding does not drop the tick
		/// that lands on the edge.
		/// </summary>
		private static double LayoutWidth = 0.0005;
		#endregion
	}
}
