/*
 * Draws one Excel chart onto the HttpRoute held by the PluginFinder base, driven from TestTrue. It
 * first derives value-axis ranges (ConvertType) and category or x-axis ranges (TemplateFor) into
 * IndexerSpec objects. It then paints the background, plot area, gridlines, every series, the axes
 * with ticks and labels, data labels and captions. All later drawing reads min, max, major unit,
 * cross value and inset from those IndexerSpec objects, so the range passes must come first. Fills
 * and outlines follow one precedence: per-point options, then the series entry at Options[-1],
 * then chart-level options, then the workbook palette. State shared between series of one chart
 * group travels in arrays and objects handed down from AddAfterStart.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Drawing;
using FlexCel.Core;
using FlexCel.Report;
using System.Globalization;


namespace FlexCel.Render
{
	/// <summary>
	/// Renders through the state held by its PluginFinder base. Instance methods read that state
	/// through ReadOnlyS (the HttpRoute that receives drawing calls), PartialContent (the
	/// workbook), CommitCountCmd (the chart bounds) and ShuttingDown (the value the copy
	/// constructor passes in the scaling position). The static helpers take everything they need as
	/// parameters.
	/// </summary>
	internal  class TintFunction: PluginFinder
   {
      #region Private Vars
      /// <summary>
      /// Gap of 2.5 between a bar edge and the anchor of its data label, used by RunInThread and
      /// AxisPosition.
      /// </summary>
      private const double Gender = 2.5;
      /// <summary>
      /// Inset of 5 applied on every side of the chart bounds before the plot area is laid out in
      /// TestTrue.
      /// </summary>
      private const double RepeatPattern = 5f;
      /// <summary>
      /// Label-room multiplier ParseArray returns for vertical text on a vertical axis, where each
      /// label needs 2.5 times the height of "M".
      /// </summary>
      private const double HiRange = 2.5;
      /// <summary>
      /// Divisor PathAttribute applies to a data range to get the rough size of one major step,
      /// aiming at about five steps per axis.
      /// </summary>
      internal const double FilenameRegex = 5;
      private const bool SingleThread = false;
      #endregion

		/// <summary>
		/// Hands every argument to the PluginFinder base unchanged; nothing here adds state.
		/// </summary>
		public TintFunction(HttpRoute loadWrapper, ExcelFile xls, TShapeProperties mapDoc, SearchMode path, TUIRectangle relativeTo, double scaling, TClippingStyle clipping)
			:base (loadWrapper, xls, mapDoc, path, relativeTo, scaling, clipping)
		{
		}

		/// <summary>
		/// Copies the seven values of an existing PluginFinder in constructor order, so this
		/// instance draws to the same surface and workbook, within the same bounds and at the same
		/// scaling.
		/// </summary>
		public TintFunction (PluginFinder asyncTagger)
			:base (asyncTagger.ReadOnlyS, asyncTagger.PartialContent, asyncTagger.LogimelnoTrale, asyncTagger.SelectClause, asyncTagger.CommitCountCmd, asyncTagger.ShuttingDown, asyncTagger.QuotedRegEx)
		{
		}


		/// <summary>
		/// Used by RunRequest to find slice explosion settings.
		/// </summary>
		private static ChartSeriesOptions GetPieOps(ChartSeriesOptions chp, TSeriesOptionsList sol, int index)
		{
			// Checks the point entry first, then index -1 (the series-wide entry), then the
			// chart-level chp. It returns the whole options object that carries PieOptions, or
			// null when no level sets them.
			if (sol[index] != null && sol[index].PieOptions != null) return sol[index];
			if (sol[-1] != null && sol[-1].PieOptions != null) return sol[-1];
			if (chp != null && chp.PieOptions != null) return chp;
			return null;
		}


		/// <summary>
		/// Same three-level lookup as GetPieOps, but keyed on MiscOptions. TestQtz259Lw uses it to
		/// decide whether a line is drawn smoothed.
		/// </summary>
		private static ChartSeriesOptions GetMiscOps(ChartSeriesOptions chp, TSeriesOptionsList sol, int index)
		{
			if (sol[index] != null && sol[index].MiscOptions != null) return sol[index];
			if (sol[-1] != null && sol[-1].MiscOptions != null) return sol[-1];
			if (chp != null && chp.MiscOptions != null) return chp;
			return null;
		}

		internal static bool Given1(ChartSeriesOptions chp)
		{
			// True only for an explicit fill. FindConverter uses it to give such a point its own
			// brush instead of the shared series brush.
			return chp != null && chp.FillOptions != null && !chp.FillOptions.AutomaticColors;
		}

		internal static bool TestInt64Shell(ChartSeriesOptions chp)
		{
			// A point with its own LineOptions gets its own pen in FindConverter, TestQtz259Lw and
			// HasExplicit.
			return chp != null && chp.LineOptions != null;
		}

		internal static bool SafeGetValue(ChartSeriesOptions chp)
		{
			// A point with its own MarkerOptions gets its own marker colors, size and shape in
			// GenerateCode.
			return chp != null && chp.MarkerOptions != null;
		}

		/// <summary>
		/// The caller owns and disposes the returned brush. A null result means the area is left
		/// unfilled.
		/// </summary>
		private static TUIBrush GetBrushOfSeries(HttpRoute gvr, ExcelFile wb, TUIRectangle dest, ChartFillOptions c, TShapeOptionList so)
		{
			// Shape options take priority. They are wrapped in a TShapeProperties and passed to
			// MembersMatch so gradients and pictures can be fitted to dest; only a null result
			// falls back to the plain chart fill.
			if(so != null)
			{
				TShapeProperties sd = new TShapeProperties();
				sd.ShapeOptions = so;
				TUIBrush r = MembersMatch(gvr, wb, dest, sd, new SearchMode(EventExpr.KeyComparer, 0), 1, false, GenericReader.CloseInput);
				if (r != null) return r;
			}

			// A pattern of None means no fill at all. Any other pattern is reduced to a solid
			// brush of FgColor, so the pattern itself is not drawn.
			if (c.Pattern == TChartPatternStyle.None) return null; //none
			return TUISolidBrush.Create(c.FgColor);
		}

		private static TUIBrush BrushFromPalette(ExcelFile wb, TChartOptions co, int index, bool seriesColors)
		{
			// Every chart type except pie uses the index it is given. A pie uses it too when
			// ChangeColorsOnEachSeries is set, so each slice (RunRequest passes the point index)
			// gets its own color. Otherwise all slices take palette entry 0.
			if (co.ChangeColorsOnEachSeries || co.ChartType != TChartType.Pie) return PopOnBigWorks(wb, index, seriesColors);
			return PopOnBigWorks(wb, 0, seriesColors);
		}


		/// <summary>
		/// The first level that has FillOptions decides the brush: the point entry ord, then the
		/// series entry chsEntry, then the chart series options so. Automatic colors at that level
		/// go to the palette using that level's XlsxMode; explicit fills go to GetBrushOfSeries.
		/// </summary>
		internal static TUIBrush GetShortName(HttpRoute ls, ExcelFile xls, TUIRectangle pb, TChartOptions c, ChartSeriesOptions so, ChartSeriesOptions chsEntry, ChartSeriesOptions ord, int seriesOffset)
		{
			if (ord != null && ord.FillOptions != null)
			{
                if (ord.FillOptions.AutomaticColors) return BrushFromPalette(xls, c, seriesOffset, ord.XlsxMode);
				return GetBrushOfSeries(ls, xls, pb, ord.FillOptions, ord.ExtraOptions);
			}

			if (chsEntry != null && chsEntry.FillOptions != null)
			{
                if (chsEntry.FillOptions.AutomaticColors) return BrushFromPalette(xls, c, seriesOffset, chsEntry.XlsxMode);
				return GetBrushOfSeries(ls, xls, pb, chsEntry.FillOptions, chsEntry.ExtraOptions);
            }

			if (so != null && so.FillOptions != null)
			{
				if (so.FillOptions.AutomaticColors) return BrushFromPalette(xls, c, seriesOffset, so.XlsxMode);
				return GetBrushOfSeries(ls, xls, pb, so.FillOptions, so.ExtraOptions);
			}

            // No level sets a fill, so the palette decides. The chart's series options still
            // choose between theme-based and palette-based colors.
            bool seriesColors = c.SeriesOptions != null && c.SeriesOptions.XlsxMode;
			return BrushFromPalette(xls, c, seriesOffset, seriesColors);
		}


		/// <summary>
		/// Brush for a frame such as the chart background or the plot area. It uses the frame's own
		/// fill when present, otherwise a solid brush of c; an empty c yields null, meaning no
		/// fill.
		/// </summary>
		internal static TUIBrush IsDigit1(HttpRoute gvr, ExcelFile wb, TUIRectangle pb, TChartFrameOptions fr, TUIColor c)
		{
			if (fr != null && fr.FillOptions != null)
			{
				return GetBrushOfSeries(gvr, wb, pb, fr.FillOptions, fr.ExtraOptions);
			}
			if (c == TUIColor.Empty) return null;
			return TUISolidBrush.Create(c);

		}


		/// <summary>
		/// Explicit line options with black as the fallback color.
		/// </summary>
		internal TUIPen GetExtent1(ChartLineOptions cl, TShapeOptionList so)
		{
			return BindBlob(cl, so, Colors.Black);
		}

		//if shapeoptionlist is not null, cl wont be used. it will be checked later on on the drawing methods.
		private TUIPen BindBlob(ChartLineOptions cl, TShapeOptionList so, TUIColor autoColor)
		{
			// Shape options are tried first through RemoveBehavior. Only a null pen from it falls
			// back to cl, as the comment above describes.
			if (so != null)
			{
				TShapeProperties sd = new TShapeProperties();
				sd.ShapeOptions = so;
				TUIPen r = RemoveBehavior(PartialContent, sd, new SearchMode(EventExpr.KeyComparer, 0));
				if (r != null) return r;
			}

			// No line options at all gives a solid pen of the automatic color at the default
			// width.
			if (cl == null) return TUIPen.Create(autoColor);
			// Style None yields a null pen; callers must pass or dispose null safely.
			if (cl.Style == TChartLineStyle.None) return null;
			double width = ToJsonRaw(cl);

			TUIPen result = TUIPen.Create(cl.LineColor, width);
			// Solid and any style not listed keep the dash style TUIPen.Create gives them.
			switch (cl.Style)
			{
				case TChartLineStyle.Dot:
					result.DashStyle = TUIDashStyle.Dot;
					break;
				case TChartLineStyle.Dash:
					result.DashStyle = TUIDashStyle.Dash;
					break;
				case TChartLineStyle.DashDot:
					result.DashStyle = TUIDashStyle.DashDot;
					break;
				case TChartLineStyle.DashDotDot:
					result.DashStyle = TUIDashStyle.DashDotDot;
					break;

			}
			return result;
		}

		/// <summary>
		/// Maps the LineWeight enum to a pen width by adding one to its integer value. Results 1 to
		/// 3 are used as they are, and anything else becomes 1. For example, a weight with value 2
		/// gives width 3, while a value of 3 gives 4, which falls back to 1.
		/// </summary>
		private static double ToJsonRaw(ChartLineOptions cl)
		{
			double width = 1;
			int iw = (int)cl.LineWeight + 1;
			if (iw > 0 && iw < 4) width = iw;
			return width;
		}

		/// <summary>
		/// Palette pen for series that use automatic line colors.
		/// </summary>
		private TUIPen SetElementName(TChartOptions co, int index, bool reversePalette, ChartSeriesOptions chs)
		{
			// In reverse-palette mode the automatic outline is plain black. Bars, areas and pies
			// ask for that mode, so their default outlines are black.
			if (reversePalette) return TUIPen.Create(Colors.Black);

			bool seriesLines = chs != null && chs.XlsxMode;
			// A null series entry gives width 1. Otherwise the width comes from the series line
			// weight through ToJsonRaw.
			double width = chs == null ? 1 : ToJsonRaw(chs.LineOptions);

			// Same pie rule as BrushFromPalette: all slices share entry 0 unless
			// ChangeColorsOnEachSeries is set.
			if (co.ChangeColorsOnEachSeries || co.ChartType != TChartType.Pie) return NDCTest2(PartialContent, index, seriesLines, width);
			return NDCTest2(PartialContent, 0, seriesLines, width);
		}

		/// <summary>
		/// Picks the outline pen from the point entry chsEntry, then the series entry ss, then the
		/// chart options so. The first with LineOptions wins. Automatic colors become a palette pen
		/// unless reversePalette is set; in that case, or with explicit colors, the stored
		/// LineColor and style are used through GetExtent1.
		/// </summary>
		internal TUIPen FromBinder(TChartOptions co, ChartSeriesOptions so, ChartSeriesOptions ss, ChartSeriesOptions chsEntry, int index, bool reversePalette)
		{
			if (chsEntry != null && chsEntry.LineOptions != null)
			{
				if (chsEntry.LineOptions.AutomaticColors && (!reversePalette)) return SetElementName(co, index, reversePalette, chsEntry);
				return GetExtent1(chsEntry.LineOptions, chsEntry.ExtraOptions);
			}

			if (ss != null && ss.LineOptions != null)
			{
                if (ss.LineOptions.AutomaticColors && (!reversePalette)) return SetElementName(co, index, reversePalette, ss);
				return GetExtent1(ss.LineOptions, ss.ExtraOptions);
			}

			if (so != null && so.LineOptions != null)
			{
				if(so.LineOptions.AutomaticColors && (!reversePalette)) return SetElementName(co, index, reversePalette, so);
				return GetExtent1(so.LineOptions, so.ExtraOptions);

			}

			// No level defines lines, so the pen is a palette pen, or black in reverse-palette
			// mode.
			return SetElementName(co, index, reversePalette, null);
		}

		//if shapeoptionlist is not null, return pen wont be used. it will be checked later on on the drawing methods.
		internal static TUIPen RemoveBehavior(ExcelFile xls, TShapeProperties sd, SearchMode mode)
		{
			// Delegates to the inherited ToByte with false as its last argument. BindBlob takes a
			// null result as the signal to use the chart line options.
			return ToByte(xls, sd, mode, false);
		}

		/// <summary>
		/// Frame border pen: the frame's own line options if present, otherwise a solid autoColor
		/// pen, or null (no border) when autoColor is empty.
		/// </summary>
		internal TUIPen UpdateBookmark(TChartFrameOptions fr, TUIColor autoColor)
		{
			if (fr != null && fr.LineOptions != null)
			{
				return GetExtent1(fr.LineOptions, fr.ExtraOptions);
			}
			if (autoColor == TUIColor.Empty) return null;
			return TUIPen.Create(autoColor);
		}


		/// <summary>
		/// Pen for the axis line itself. Missing options give a default black pen.
		/// </summary>
		internal TUIPen StartUndoGroup(TAxisLineOptions axo)
		{
			if (axo == null || axo.MainAxis == null) return TUIPen.Create(Colors.Black);
			return GetExtent1(axo.MainAxis, null);
		}


		/// <summary>
		/// Pen for major gridlines. Missing options give a default black pen, but TestQuartz640
		/// only calls this when MajorGridLines exists.
		/// </summary>
		internal TUIPen CheckField(TAxisLineOptions axo)
		{
			if (axo == null || axo.MajorGridLines == null) return TUIPen.Create(Colors.Black);
			return GetExtent1(axo.MajorGridLines, null);
		}


		/// <summary>
		/// Pen for minor gridlines, with the same fallback as the major gridline pen.
		/// </summary>
		internal TUIPen OnClearToolBar(TAxisLineOptions axo)
		{
			if (axo == null || axo.MinorGridLines == null) return TUIPen.Create(Colors.Black);
			return GetExtent1(axo.MinorGridLines, null);
		}


		/// <summary>
		/// Returns a series color in one of two ways. In reverse-palette mode, used for the
		/// XlsxMode flag here, it cycles through six theme accents and adds 0.1 of tint for each
		/// full cycle of six. For number 7 that is the second accent with tint 0.1.
		/// </summary>
		internal static TUIColor IsRelativePath(ExcelFile relativeFile, int number, int offset, bool reversePalette)
		{
			if (reversePalette)
			{
				double dist = 0 + 0.1 * (number / 6);
				return TExcelColor.FromTheme(TThemeColor.Accent1 + number % 6, dist).ToColor(relativeFile);
			}
			// Otherwise it picks a one-based palette entry. With a 56-entry palette, number 0 and
			// offset 0 give (0+16+0)%56+1 = 17, and the pen offset 8 gives 25, so fills and lines
			// of one series draw from different entries.
			number = (number + 16 + offset) % relativeFile.ColorPaletteCount + 1;
			return relativeFile.GetColorPalette(number, Colors.White);

		}

		/// <summary>
		/// Fill for an automatic series color. In palette mode, indexes past the palette size are
		/// drawn as hatches so series stay distinct. With 56 entries, index 60 gives a Percent50
		/// hatch over white, colored by entry (60+16)%56+1 = 21.
		/// </summary>
		internal static TUIBrush PopOnBigWorks(ExcelFile xls, int index, bool reversePalette)
		{
			if (!reversePalette)
			{
				// Thresholds are checked from the largest multiple down, so an index in its sixth
				// or later pass through the palette gets the checkerboard.
				if (index >= xls.ColorPaletteCount * 5) return TUIHatchBrush.Create(TUIHatchStyle.SmallCheckerBoard, Colors.White, IsRelativePath(xls, index, 0, reversePalette));
				if (index >= xls.ColorPaletteCount * 4) return TUIHatchBrush.Create(TUIHatchStyle.DarkVertical, Colors.White, IsRelativePath(xls, index, 0, reversePalette));
				if (index >= xls.ColorPaletteCount * 3) return TUIHatchBrush.Create(TUIHatchStyle.DarkHorizontal, Colors.White, IsRelativePath(xls, index, 0, reversePalette));
				if (index >= xls.ColorPaletteCount * 2) return TUIHatchBrush.Create(TUIHatchStyle.DarkDownwardDiagonal, Colors.White, IsRelativePath(xls, index, 0, reversePalette));
				if (index >= xls.ColorPaletteCount) return TUIHatchBrush.Create(TUIHatchStyle.Percent50, Colors.White, IsRelativePath(xls, index, 0, reversePalette));
			}

			// Theme mode, or an index inside the first pass, gives a plain solid brush.
			return TUISolidBrush.Create(IsRelativePath(xls, index, 0, reversePalette));
		}

		internal static TUIPen NDCTest2(ExcelFile xls, int index, bool reversePalette, double width)
		{
			// Offset 8 shifts line colors away from the fill color of the same index in palette
			// mode. Theme mode ignores the offset.
			return TUIPen.Create(IsRelativePath(xls, index, 8, reversePalette), width);
		}

		/// <summary>
		/// Default marker shape for a series, cycling through nine shapes by series number.
		/// Remainder 8, and any negative series number (whose remainder is negative), give
		/// StandardDeviation.
		/// </summary>
		internal static TChartMarkerType TestEditRed(int seriesNumber)
		{
			switch (seriesNumber % 9)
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
			}
			return TChartMarkerType.StandardDeviation;
		}

		internal static bool MatchMethod(TChartMarkerType marker)
		{
			// X, Star and Plus are drawn as strokes only. GetMonitorInfo and Querystring skip
			// their automatic fill brush based on this.
			if (marker ==  TChartMarkerType.X || marker == TChartMarkerType.Star || marker == TChartMarkerType.Plus) return false;
			return true;
		}
		/// <summary>
		/// Chooses the number format for axis labels. The axis' own format comes first. If it is
		/// null and the axis is not a date axis, the series format served is used; for a date axis,
		/// served is never used.
		/// </summary>
		internal static string OnStart(string origFieldType, string served, IndexerSpec ai)
		{
			string s = origFieldType;
			if (s == null)
			{
				if (ai == null || !ai.SourceSpanVar) s = served;
			}
			// A non-date axis returns whatever it has, even null or empty. A date axis returns a
			// non-empty format as it is.
			if ((ai == null || !ai.SourceSpanVar || s != null && s.Length > 0)) return s;
			// A date axis without a usable format gets one from its base unit: "mmm-yy" or "yyyy"
			// for the two units shown, else the regional date format.
			switch (ai.VerBuild)
			{
				case Type1Point2.PrivateMeta:
					return "mmm-yy";
				case Type1Point2.ColumnEntryId:
					return "yyyy";
			}
			return TFlxNumberFormat.RegionalDateString;
		}


		/// <summary>
		/// Entry point that draws the whole chart. The ReadOnlyS scope opened here is closed in the
		/// outer finally, even when the method returns early.
		/// </summary>
		internal void TestTrue(ExcelChart cht, Browser bw)
		{
			ReadOnlyS.EnableMenuItem();
			try
			{
				// The background is drawn before any check on the plot area, so a chart too small
				// for a plot still shows its frame.
				GetSentences2(cht);
				TChartOptions[] charts = cht.ChartOptions;
				TChartAxis[] axis = cht.GetChartAxis();
				TDataLabel[] labels = cht.GetDataLabels();
				TUIRectangle workArea = TUIRectangle.Empty;
				TUIRectangle chartPos = CommitCountCmd;
				// Inset the chart rectangle by RepeatPattern on every side.
				chartPos.Inflate(-RepeatPattern, -RepeatPattern);
				if (axis != null && axis.Length > 0)
				{
					// AxisLocation is expressed in 1/4000ths of the chart rectangle. With a chart
					// width of 800 and area.Left of 400, the work area starts 80 units from the
					// left.
					TUIRectangle area = axis[0].AxisLocation;
					workArea = new TUIRectangle(chartPos.Left + chartPos.Width * area.Left / 4000, chartPos.Top + chartPos.Height * area.Top / 4000, chartPos.Width * area.Width / 4000, chartPos.Height * area.Height / 4000);
				}
				else
				{
					workArea = chartPos;
				}

				// A work area or chart with no positive width and height stops here. Nothing
				// beyond the background is drawn.
				if (workArea.Height <= 0 || workArea.Width <= 0 || chartPos.Height <= 0 || chartPos.Width <= 0) return;
				ChartSeries[] ss = new ChartSeries[cht.SeriesCount];
				for (int i = 1; i <= ss.Length; i++)
				{
					// GetSeries is one-based, while the array is zero-based.
					ss[i - 1] = cht.GetSeries(i, false, true, true);
				}

				int[] cntPerAx;

				IndexerSpec[] minMax, auxMinMax;
				int[] seriesOffset;
				// Value axes are computed first: TemplateFor reads minMax to orient each category
				// axis perpendicular to its value axis.
				ConvertType(workArea, bw, cht, ss, charts, axis, out cntPerAx, out minMax, out seriesOffset);

				TemplateFor(workArea, bw, cht, ss, charts, axis, cntPerAx, minMax, out auxMinMax);

				OrderDtoInt plugin = new OrderDtoInt(this, PartialContent, ReadOnlyS, cht, chartPos, workArea, ss, bw, ShuttingDown, charts);
				// OrderDtoInt may shrink the work area; everything after this line uses the
				// returned rectangle. Its HandleSelect is called last, after labels.
				workArea = plugin.EndUndoGroup();

				
				DefaultModel up = new DefaultModel(ReadOnlyS, workArea, CommitCountCmd);

				int plotAreaIndex = 0;
				// Stops at the first chart group that has a plot area or is a pie. That group
				// alone supplies the plot frame and decides whether gridlines are drawn.
				for (; plotAreaIndex < charts.Length && charts[plotAreaIndex].PlotArea == null && charts[plotAreaIndex].ChartType != TChartType.Pie; plotAreaIndex++) ;
				TChartPlotArea plotArea = null;
				bool allPie = false;
				if (plotAreaIndex < charts.Length)
				{
					plotArea = charts[plotAreaIndex].PlotArea;
					allPie = charts[plotAreaIndex].ChartType == TChartType.Pie;
				}

				// Fill, gridlines, then border: the border is painted over the gridline ends.
				CreateSibling(up, plotArea);
				int axisIndex = 0;
				// Gridlines are drawn only for axis group 0, and not at all when the deciding
				// group is a pie.
				if (!allPie) SetCache(up, auxMinMax[axisIndex], minMax[axisIndex]);
				WriteTraceLog(up, plotArea);

				MockSmtpClient resolver = new MockSmtpClient(labels, charts);

				ReadOnlyS.EnableMenuItem();
				// Series are drawn inside a second ReadOnlyS scope limited to the work area. The
				// finally block closes it before the axes are drawn.
				try
				{
					ReadOnlyS.TestToList(workArea);
					InferWithType(up, bw, cht, charts, workArea, ss, cntPerAx, minMax, auxMinMax, seriesOffset, resolver);
				}
				finally
				{
					ReadOnlyS.SetAttributes();
				}
				// Axes, ticks and tick labels are drawn after the series, so they sit on top of
				// the plotted data.
				IsCorrupt(up, chartPos, workArea, bw, auxMinMax, minMax, plotArea);

				DatabaseSchema fileSearch = new DatabaseSchema(this, PartialContent, ReadOnlyS, cht, chartPos, workArea, bw, ShuttingDown, charts, ss, up);
				// Data labels come after the axes so they stay visible over everything else.
				fileSearch.LogicalOrTest(labels, resolver, auxMinMax, minMax); 

				for (int i = 0; i < minMax.Length; i++)
				{
					// Captions for the category and value axes of both axis groups.
					fileSearch.SetFontFamily(auxMinMax[i].LogsEnabled);
					fileSearch.SetFontFamily(minMax[i].LogsEnabled);
				}

				plugin.HandleSelect();

			}
			finally
			{
				ReadOnlyS.SetAttributes();
			}
		}


		/// <summary>
		/// Paints the chart background with a white fill and black border when it has no explicit
		/// ones.
		/// </summary>
		private void GetSentences2(ExcelChart chart)
		{
			if (chart.Background != null)
			{
				using (TUIBrush solidBrush = IsDigit1(ReadOnlyS, PartialContent, CommitCountCmd, chart.Background, Colors.White))
				using (TUIPen solidPen = UpdateBookmark(chart.Background, Colors.Black))
				{
					if (chart.Background.RoundedCorners)
					{
						// Rounded frames are drawn by TransformData.GetActiveChain. Square frames
						// are filled and then outlined directly on ReadOnlyS.
						TransformData.GetActiveChain(ReadOnlyS, CommitCountCmd, TClippingStyle.None, 0.1, solidBrush, solidPen);
					}
					else
					{
						ReadOnlyS.SerializeType(solidBrush, CommitCountCmd);
						ReadOnlyS.MakeCamelCase(solidPen, CommitCountCmd.Left, CommitCountCmd.Top, CommitCountCmd.Width, CommitCountCmd.Height);
					}
				}
			}
			// Runs whether or not a background exists, so the rest of TestTrue always works within
			// the chart bounds.
			ReadOnlyS.TestToList(CommitCountCmd);
		}


		/// <summary>
		/// Fills the plot area, using silver when its frame has no fill of its own.
		/// </summary>
		private void CreateSibling(DefaultModel up, TChartPlotArea plotArea)
		{
			if (plotArea != null)
			{
				using (TUIBrush brush = IsDigit1(up.RawContent, PartialContent, up.BindingParser, plotArea.ChartFrameOptions, Colors.Silver))
					up.SetScriptState(null, null, brush, up.BindingParser);
			}
		}

		/// <summary>
		/// Draws the gridlines of the value axis and then of the category axis. Each axis gets its
		/// own list of positions already drawn, shared between its major and minor lines.
		/// </summary>
		private void SetCache(DefaultModel cd, IndexerSpec auxAxis, IndexerSpec axis)
		{
			List<double> auxAxisMem = new List<double>();
			TestQuartz640(cd, axis, auxAxis, axis.IsDictionary, auxAxisMem, PartialContent.OptionsDates1904);

			List<double> axisMem = new List<double>();
			TestQuartz640(cd, auxAxis, axis, auxAxis.IsDictionary, axisMem, PartialContent.OptionsDates1904);
		}

		/// <summary>
		/// Outlines the plot area with its frame border, black by default.
		/// </summary>
		private void WriteTraceLog(DefaultModel up, TChartPlotArea plotArea)
		{
			if (plotArea != null)
			{
				using (TUIPen solidPen = UpdateBookmark(plotArea.ChartFrameOptions, Colors.Black))
					up.RawContent.MakeCamelCase(solidPen, up.BindingParser.Left, up.BindingParser.Top, up.BindingParser.Width, up.BindingParser.Height);
			}
		}

		/// <summary>
		/// Draws the major and then the minor gridlines of axis g across the plot. width is g's
		/// inset and odIndex the workbook's 1904 date flag. Because both calls share d2num, a minor
		/// line at a position a major line already took is skipped. With major 10 and minor 2,
		/// minor lines at 0 and 10 are not drawn again.
		/// </summary>
		private void TestQuartz640(DefaultModel d, IndexerSpec g, IndexerSpec r, double width, List<double> d2num, bool odIndex)
		{
			if (g.Algorithm != null && g.Algorithm.MajorGridLines != null)
			{
				using (TUIPen pen = CheckField(g.Algorithm))
					ReceiveMessage(d, pen, d.BindingParser, g, r, g.ReplyMessage, width, d2num, odIndex, g.PwcsName);
			}

			if (g.Algorithm != null && g.Algorithm.MinorGridLines != null)
			{
				using (TUIPen pen = OnClearToolBar(g.Algorithm))
					ReceiveMessage(d, pen, d.BindingParser, g, r, g.NegativeOne, width, d2num, odIndex, g.PluginCreator);
			}
		}

		/// <summary>
		/// Draws lines across bounds at each step of setting along axis, for gridlines and for tick
		/// marks. A step of zero or less draws nothing.
		/// </summary>
		private static void ReceiveMessage(DefaultModel db, TUIPen pen, TUIRectangle bounds, IndexerSpec axis, IndexerSpec oaxis, double setting, double width, List<double> d2num, bool insertSql, Type1Point2 d2Start)
		{
			if (setting <= 0) return;

			double max;
			int sign;
			double initD2;
			double initTick;
			LoadSession(bounds, axis, setting, width, out max, out sign, out initD2, out initTick);
			// A zero step, or one pointing the wrong way, means LoadSession found no room or no
			// range for ticks.
			if (initD2 == 0f || Math.Sign(initD2) != Math.Sign(sign)) return; //No space for ticks

			double d2 = initTick;
			int i = 0;
			// sign makes one test work for both directions. Horizontal axes step right until
			// Right; vertical axes step up from Bottom, and -d2 <= -Top keeps d2 at or below Top.
			// AllocStatus absorbs rounding so the last tick is not lost.
			while (d2 * sign <= max + AllocStatus)
			{
				double d2d = i * setting;
				// d2num stays sorted: a miss returns the complement of the insertion point, which
				// Insert uses, so a value already drawn is found on later calls.
				int index = d2num.BinarySearch(d2d);
				if (index < 0)
				{
					d2num.Insert(~index, d2d);
					GetAtIndex(db, pen, bounds, d2, axis, oaxis);
				}
				i++;

				d2 = FinalCleanup(ref bounds, axis, setting, width, insertSql, sign, initD2, initTick, i, d2Start);

			}
		}

		/// <summary>
		/// Pixel position of tick i. On a date axis with a range, the i-th date is computed by
		/// Model3.WriteFlags from the minimum in steps of d2Start. Months differ in length, so
		/// spacing is proportional to the real date span. setting is truncated to an integer before
		/// it is multiplied by i.
		/// </summary>
		private static double FinalCleanup(ref TUIRectangle bounds, IndexerSpec axis, double setting, double width, bool insertSql, int sign, double initD2, double d2tick, int i, Type1Point2 d2Start)
		{
			if (axis.SourceSpanVar && axis.OnPrepared > axis.HmacSha256)
			{
				double d0tick = Model3.WriteFlags(axis.HmacSha256, d2Start, (int)setting * i, insertSql);
				double tickLen = axis.ContextEntries ? bounds.Width : bounds.Height;
				// The usable length excludes the inset at both ends, matching the step LoadSession
				// computes.
				tickLen -= 2 * width;

				return d2tick + sign * (tickLen * (d0tick - axis.HmacSha256) / (axis.OnPrepared - axis.HmacSha256));
			}
			// Linear axes step by a constant initD2 per tick.
			return d2tick + initD2 * i;
		}

		/// <summary>
		/// Sets up stepping along an axis. Horizontal axes start at Left and run to Right with sign
		/// +1. Vertical axes start at Bottom with sign -1, and max is stored as -Top to suit the
		/// sign test in the callers.
		/// </summary>
		private static void LoadSession(TUIRectangle bounds, IndexerSpec axis, double location, double thickness, out double max, out int sign, out double initD2, out double initTick)
		{
			double range = axis.ContextEntries ? bounds.Width : bounds.Height;
			max = axis.ContextEntries ? bounds.Right : -bounds.Top;
			sign = axis.ContextEntries ? 1 : -1;
			initTick = axis.ContextEntries ? bounds.Left : bounds.Bottom;

			// With min equal to max there is one tick in the middle. The step is then multiplied
			// by 4 to twice the axis length, so the next tick falls outside and the loop stops
			// after one.
			if (axis.OnPrepared == axis.HmacSha256)
			{ //Create a tick in the middle
				initD2 = sign * range / 2f;
				initTick += initD2;
				initD2 *= 4;
			}
			else if (axis.OnPrepared >= axis.HmacSha256 && location != 0)
			{
				// Pixels per unit times the step. Axis length 400, inset 10, range 0 to 100 and
				// step 20 give 380/100*20 = 76 pixels per tick. The inset is left for callers to
				// add to the start.
				initD2 = sign * (range - 2 * thickness) / (axis.OnPrepared - axis.HmacSha256) * location;
			}
			else
			{
				// A reversed range or a zero step gives zero, which every caller reads as "draw
				// nothing".
				initD2 = 0;
				return;
			}
		}

		/// <summary>
		/// A horizontal axis gets a vertical line at x = d2 over the full height of bounds; a
		/// vertical axis gets a horizontal line at y = d2 over the full width.
		/// </summary>
		private static void GetAtIndex(DefaultModel db, TUIPen pen, TUIRectangle bounds, double d2, IndexerSpec axis, IndexerSpec oaxis)
		{
			if (axis.ContextEntries)
			{
				db.Percent1(axis, oaxis, pen, d2, bounds.Top, d2, bounds.Bottom);
			}
			else
			{
				db.Percent1(axis, oaxis, pen, bounds.Left, d2, bounds.Right, d2);
			}
		}

		/// <summary>
		/// Creates a plot-area brush only if at least one of the four axes paints its labels on an
		/// opaque background. Null means no label background is filled, and the caller disposes any
		/// brush it gets.
		/// </summary>
		private TUIBrush EnsureCapacity(TUIRectangle rect, TChartPlotArea plotArea, IndexerSpec auxAxis, IndexerSpec lowestVal, IndexerSpec val, IndexerSpec val2)
		{
			if ((auxAxis.Status == null || auxAxis.Status.BackgroundMode != TBackgroundMode.Opaque) &&
				(lowestVal.Status == null || lowestVal.Status.BackgroundMode != TBackgroundMode.Opaque) &&
				(val.Status == null || val.Status.BackgroundMode != TBackgroundMode.Opaque) &&
				(val2.Status == null || val2.Status.BackgroundMode != TBackgroundMode.Opaque)) return null;
			return IsDigit1(ReadOnlyS, PartialContent, rect, plotArea.ChartFrameOptions, Colors.Silver);
		}

		/// <summary>
		/// axisList and auxAxisList must each hold two entries, which ConvertType and TemplateFor
		/// always create. The two PopComments calls draw one list with the other as opposite axes,
		/// then the reverse.
		/// </summary>
		private void IsCorrupt(DefaultModel up, TUIRectangle area, TUIRectangle autoArea, Browser bw, IndexerSpec[] axisList, IndexerSpec[] auxAxisList, TChartPlotArea plotArea)
		{
			using (TUIBrush brush = EnsureCapacity(autoArea, plotArea, axisList[0], axisList[1], auxAxisList[0], auxAxisList[1]))
			{

				PopComments(up, area, autoArea, bw, auxAxisList, axisList, brush);
				PopComments(up, area, autoArea, bw, axisList, auxAxisList, brush);
			}
		}

		/// <summary>
		/// Finds where an axis line crosses its opposite axis ax, as a coordinate across
		/// relativeAx. It also sets reverse, which is true unless the crossing is at ax's maximum.
		/// </summary>
		private static double GetHostName(TUIRectangle rect, IndexerSpec relativeAx, IndexerSpec ax, out bool reverse)
		{
			reverse = true;
			if (ax.StateExecuting)
			{
				reverse = false;
				if (!relativeAx.ContextEntries) return rect.Right;
				return rect.Top;
			}
			else
			{
				double d2max = ax.HmacSha256;
				if (ax.Suffix != null && ax.Suffix.ValueAxisBetweenCategories) d2max -= 0.5f;

				// Fraction of ax's range at which the cross value IsAdded lies, measured from its
				// minimum. Between categories the minimum moves half a category earlier. A range
				// of 0 to 10 crossed at 5 gives 0.5, and with a left edge of 100, a width of 400
				// and no inset the vertical axis sits at 300.
				double tickPos = ax.OnPrepared == ax.HmacSha256 ? 0f : (ax.IsAdded - d2max) / (ax.OnPrepared - ax.HmacSha256);
				double min = relativeAx.ContextEntries ? rect.Top : rect.Left;
				double max = relativeAx.ContextEntries ? rect.Bottom - (rect.Height - ax.IsDictionary * 2) * tickPos + ax.IsDictionary : rect.Left + (rect.Width - ax.IsDictionary * 2) * tickPos - ax.IsDictionary;
				// Only the lower bound is clamped: a cross value below the range sits at the near
				// edge.
				if (max < min) max = min;
				return max;
			}
		}


		/// <summary>
		/// Draws each axis line, its tick marks and its tick labels. Labels step by the major unit,
		/// except plain category axes, which step one category at a time.
		/// </summary>
		private void PopComments(DefaultModel up, TUIRectangle area, TUIRectangle axisArea, Browser bw, IndexerSpec[] axes, IndexerSpec[] opAxes, TUIBrush solidBrush)
		{
			for (int axisIndex = 0; axisIndex < axes.Length; axisIndex++)
			{
				bool reverse;
				double origin = GetHostName(axisArea, axes[axisIndex], opAxes[axisIndex], out reverse);
				// The height of "M" in the axis font sets the length of tick marks and the gaps
				// around labels.
				TUIFont font = bw.GetBottomPt(axes[axisIndex].AChain.Font, ShuttingDown);
				TUISize labelSize = up.AsBlock("M", font);
				SetDefault(up, axisArea, axes[axisIndex], opAxes[axisIndex], origin);
				BindToHeaders(up, axisArea, axes[axisIndex], opAxes[axisIndex], origin, labelSize, reverse, axes[axisIndex].IsDictionary, PartialContent.OptionsDates1904);
				double setting = axes[axisIndex].ReplyMessage;
				// A category axis that is not a date axis labels every category; LabelFrequency in
				// SelectTrigger then thins them.
				if (axes[axisIndex].BoundRemotely && !axes[axisIndex].SourceSpanVar) setting = 1;
				if (setting != 0)
				{
					double max;
					int sign;

					double initD2;
					double initTick;

					LoadSession(axisArea, axes[axisIndex], setting, axes[axisIndex].IsDictionary, out max, out sign, out initD2, out initTick);

					// This return leaves the whole method, not just the current axis.
					if (initD2 == 0f || Math.Sign(initD2) != Math.Sign(sign)) return; //No space for ticks

					double extraDistOnCategAxis = 0;
					// When the axis has a range and is a date axis, or has values between
					// categories, labels start one inset in, so each label centres on its category
					// rather than on the boundary.
					if (axes[axisIndex].OnPrepared > axes[axisIndex].HmacSha256)
					{
						if (axes[axisIndex].SourceSpanVar)
						{
							extraDistOnCategAxis = axes[axisIndex].IsDictionary * sign;
						}
						else if (axes[axisIndex].Suffix != null && axes[axisIndex].Suffix.ValueAxisBetweenCategories)
						{
							extraDistOnCategAxis = axes[axisIndex].IsDictionary * sign;
						}
					}


					double d2 = initTick + extraDistOnCategAxis;
					up.RawContent.EnableMenuItem();
					int labelIndex = 0;
					// Each label's slot runs from d2 to the next tick; that difference becomes the
					// label width in SelectTrigger.
					for (double d2next = d2; d2 * sign <= max + AllocStatus; d2 = d2next)
					{
						d2next = FinalCleanup(ref axisArea, axes[axisIndex], setting, axes[axisIndex].IsDictionary, PartialContent.OptionsDates1904, sign, initD2, initTick + extraDistOnCategAxis, labelIndex + 1, axes[axisIndex].PwcsName);
						SelectTrigger(up, bw, area, ref axisArea, axes[axisIndex], opAxes[axisIndex], solidBrush, origin, reverse, font, ref labelSize, d2, labelIndex, setting, d2next - d2);
						labelIndex++;
					}
					up.RawContent.SetAttributes();
				}
			}
		}

		/// <summary>
		/// Places and draws one tick label. outerRect limits how far a label may extend, and
		/// axisRect decides whether its opaque background is painted.
		/// </summary>
		private void SelectTrigger(DefaultModel nd, Browser bw, TUIRectangle outerRect, ref TUIRectangle axisRect, IndexerSpec axIndexer, IndexerSpec opIndexer, TUIBrush brush, double origin, bool reverse, TUIFont font, ref TUISize labelSize, double pos, int labelIndex, double frequency, double labelWidth)
		{
			// No tick options, or label position None, means no labels for this axis.
			if (axIndexer.Status == null || axIndexer.Status.LabelPosition == TLabelPosition.None) return;
			if (axIndexer.Algorithm != null && axIndexer.Algorithm.DoNotDrawLabelsIfNotDrawingAxis && axIndexer.Algorithm.MainAxis.Style == TChartLineStyle.None) return;

			// reverse and the opposite axis' reversal flip the label side; both flipped leaves it
			// on the normal side.
			bool outside = (reverse ^ opIndexer.OtherEntries);

			int freq = 1;
			if (axIndexer.Suffix != null) freq = axIndexer.Suffix.LabelFrequency;
			// With LabelFrequency 3, only labels 0, 3, 6 and so on are drawn. Each drawn label
			// gets three slots of room in the box set up below.
			if (freq > 0 && labelIndex % freq != 0) return;

			TUIColor color;
			string label;
			HasModifierKey(axIndexer, labelIndex, frequency, out color, out label);

			int rotation = 0;
			THFlxAlignment halign = THFlxAlignment.center;
			// Default alignment: horizontal axes centre text under or over the tick; vertical axes
			// centre it vertically beside the tick.
			TVFlxAlignment valign = reverse ? TVFlxAlignment.top : TVFlxAlignment.bottom;
			if (!axIndexer.ContextEntries)
			{
				halign = reverse ? THFlxAlignment.right : THFlxAlignment.left;
				valign = TVFlxAlignment.center;
			}

			if (axIndexer.Status != null) rotation = axIndexer.Status.Rotation;

			bool vertical;
			bool rotated;
			double rad = Math.Abs(labelWidth);
			// adjust is how far the label box starts before the tick. Half the slot centres the
			// box; a full slot right-aligns it to end at the tick, and zero left-aligns it to
			// start there.
			double adjust = rad/2;
			
			double angle = Service1.MarkLine(rotation, out vertical);
			if (axIndexer.ContextEntries)
			{
				// Slanted text on a horizontal axis is anchored at one end so it hangs from its
				// tick. Which end depends on the slant direction, the side and the axis reversal.
				if (angle != 90 && angle != -90)
				{
					bool alignR1 = (angle > 0 && outside) || (angle < 0 && !outside);
					bool alignR2 = (angle > 0 && !outside) || (angle < 0 && outside);
					if ((alignR1 && !axIndexer.OtherEntries) || (alignR2 && axIndexer.OtherEntries))
					{
						halign = THFlxAlignment.right;
						adjust = rad;
					}
					else if ((alignR1 && axIndexer.OtherEntries) || (alignR2 && !axIndexer.OtherEntries))
					{
						halign = THFlxAlignment.left;
						adjust = 0;
					}
				}
				else if (!reverse)
				{
					valign = TVFlxAlignment.bottom;
				}
			}
			else if (angle != 90 && angle != -90)
			{
				bool alignT1 = (angle > 0 && outside) || (angle < 0 && !outside);
				bool alignT2 = (angle > 0 && !outside) || (angle < 0 && outside);
				if ((alignT1 && !axIndexer.OtherEntries) || (alignT2 && axIndexer.OtherEntries))
				{
					valign = TVFlxAlignment.top;
					adjust = 0;
				}
				else if ((alignT1 && axIndexer.OtherEntries) || (alignT2 && !axIndexer.OtherEntries))
				{
					valign = TVFlxAlignment.bottom;
					adjust = rad;
				}
			}
			else if (!reverse)
			{
				halign = THFlxAlignment.right;
			}


			// Despite its name this holds the sine. Both values are handed to FileWrapper for
			// rotated layout.
			double angleInRadians = Math.Sin(angle * Math.PI / 180);
			double cosInRadians = Math.Cos(angle * Math.PI / 180);

			TUISize textSize;
			UIntLiteral cwsdContentA;
			TypeOfField isoPrefix;
			LeafFriendFcn rotHAlign = LeafFriendFcn.Profile;
			CaretData rotVAlign = CaretData.JtMiter;

			Service1.SetEnd(halign, ref rotHAlign, out rotated);
			Service1.ForData(valign, angle, ref rotVAlign);

			//Initial box:

			TUIRectangle bnds;
			// The box runs from the axis outward across the opposite axis. Along this axis it
			// spans freq slots starting adjust slots before pos.
			if (axIndexer.ContextEntries)
			{
				double axisPos = origin;
				nd.LocatePosRange(opIndexer, ref axisPos, 0);
				double start = origin + labelSize.Width;
				double lenn = outside ? outerRect.Bottom - (axisPos + labelSize.Width) : axisPos - labelSize.Width - outerRect.Top;
				bnds = new TUIRectangle(pos - freq * adjust, start, freq * rad, lenn);
			}
			else
			{
				double axisPos = origin;
				nd.FindHomeChain(opIndexer, ref axisPos, 0);
				double start = outside ? axisPos - labelSize.Width - outerRect.Left : outerRect.Right - axisPos - labelSize.Width;
				bnds = new TUIRectangle(origin + labelSize.Width, pos - freq * adjust, start, freq * rad);
			}

			TRichString val = new TRichString(label);
			// Measures and breaks the label inside bnds at the chosen angle. A result with no
			// lines means nothing is drawn.
			FileWrapper.SetWhereClause(nd.RawContent, bw, ShuttingDown, bnds, 0, true, angle, vertical, val, font, null, out textSize, out cwsdContentA, out isoPrefix);

			if (cwsdContentA.Count <= 0) return;

			double[] colPos;
			double[] rowPos;
			TUIRectangle labelBnds = FileWrapper.WaitForExit(out colPos, out rowPos, val, rotVAlign, ref rotHAlign, 0, angle, bnds, 0, textSize, rotated, vertical, angleInRadians, cosInRadians, cwsdContentA, PartialContent.Linespacing, valign);

			// Labels on the non-reversed side were laid out on the far side of the axis. This
			// moves them across by the box size plus two label heights or widths.
			if (axIndexer.ContextEntries && !reverse) FileWrapper.TestAuthSource(ref labelBnds, colPos, rowPos, 0, -bnds.Height - 2 * labelSize.Height);
			if (!axIndexer.ContextEntries && reverse) FileWrapper.TestAuthSource(ref labelBnds, colPos, rowPos, -bnds.Width - 2 * labelSize.Width, 0);

			// A reversed axis, or a reversed opposite axis, has its label position adjusted
			// through GetPoints6.
			if (opIndexer.OtherEntries || axIndexer.OtherEntries)
			{
				nd.GetPoints6(axIndexer, opIndexer, ref labelBnds, ref colPos, ref rowPos, cwsdContentA, angleInRadians, cosInRadians);
			}

			if (axIndexer.Status != null && axIndexer.Status.BackgroundMode == TBackgroundMode.Opaque)
			{
				// An opaque background is filled only when the label rectangle overlaps axisRect.
				if (!(labelBnds.Right <= axisRect.Left || labelBnds.Left >= axisRect.Right || labelBnds.Top >= axisRect.Bottom || labelBnds.Bottom <= axisRect.Top)) nd.RawContent.SerializeType(brush, labelBnds);
			}

			FileWrapper.GetUsername(PartialContent, nd.RawContent, bw, ShuttingDown, true, ref labelBnds, ref outerRect, ref labelBnds, ref labelBnds, 0, halign, valign, angle, color, new QuartzServer(TFlxFontStyles.None), val, textSize, cwsdContentA, font, isoPrefix, colPos, rowPos, TFlxReadingOrder.Context);
		}

		/// <summary>
		/// Builds the text and color of label labelIndex. A null axis is replaced by a default
		/// IndexerSpec, so the method still returns a label.
		/// </summary>
		internal void HasModifierKey(IndexerSpec ax, int labelIndex, double frequency, out TUIColor foreColor, out string label)
		{
			label = null;
			foreColor = Colors.Black;
			if (ax == null)
			{
				ax = new IndexerSpec(1, 1, 1, 1, false, false, false);
			}

			// Tick options set the base color; FormatValue receives it by reference, so the number
			// format may change it.
			if (ax.Status != null) foreColor = ax.Status.LabelColor;
			string format = OnStart(ax.DbConnection, ax.LastCleaning, ax);


			if (ax.REGION == null)
			{

				// Value axes label min + index*step: minimum 0, step 20 and index 3 give 60. Date
				// axes count index*step base units from the minimum through Model3.WriteFlags.
				double d2val = ax.HmacSha256 + labelIndex * frequency;
				if (ax.SourceSpanVar)
					d2val = Model3.WriteFlags(ax.HmacSha256, ax.PwcsName, (int)frequency * labelIndex, PartialContent.OptionsDates1904);

				TRichString rs = TFlxNumberFormat.FormatValue(d2val, format, ref foreColor, PartialContent);
				label = rs == (TRichString)null ? string.Empty : rs.ToString();
				// PathToken is set by ConvertType for axes holding 100%-stacked groups, whose
				// values are percentages.
				if (ax.PathToken) label += "%";

			}
			else
			{
				// Category axes take the category value at index*step, truncated. Past the end of
				// the categories the label is empty.
				int dataPointIndex = (int)(labelIndex * frequency);
				if (dataPointIndex >= ax.REGION.Length)
				{
					label = string.Empty;
					return;
				}
				label = RealTimer.NoSemiColon3(TFlxNumberFormat.FormatValue(ax.REGION[dataPointIndex], format, ref foreColor, PartialContent));
			}
		}


		/// <summary>
		/// Draws the axis line through origin. GetAtIndex orients the line by the opposite axis, so
		/// a horizontal opposite axis gives a vertical line at x = origin.
		/// </summary>
		private void SetDefault(DefaultModel down, TUIRectangle rowA, IndexerSpec axis, IndexerSpec relAxis, double origin)
		{
			if (axis.Algorithm != null)
			{
				using (TUIPen solidPen = StartUndoGroup(axis.Algorithm))
				{
					GetAtIndex(down, solidPen, rowA, origin, relAxis, axis);
				}
			}
		}

		/// <summary>
		/// Builds the thin strip tick marks are drawn in around the axis line at dist. Inside ticks
		/// extend defDist to one side, outside ticks to the other, and cross ticks to both. reverse
		/// selects a horizontal axis and reverseOrder which side counts as outside.
		/// </summary>
		private static TUIRectangle AddCompilation(TTickType tickType, TUIRectangle rect, bool reverse, double dist, double defDist, bool reverseOrder)
		{
			double dist1 = 0, dist2 = 0;
			switch (tickType)
			{
				case TTickType.Inside:
					dist1 = -defDist;
					break;
				case TTickType.Outside:
					dist2 = defDist;
					break;
				case TTickType.Cross:
					dist1 = -defDist;
					dist2 = defDist;
					break;
			}

			// Mirrors the strip when labels are on the other side. Outside ticks with defDist 4 on
			// a horizontal axis at 300 span 300 to 304, and span 296 to 300 when reverseOrder is
			// false.
			if (!reverseOrder)
			{
				double temp = dist2;
				dist2 = -dist1;
				dist1 = -temp;
			}

			if (reverse) return TUIRectangle.FromLTRB(rect.Left, dist + dist1, rect.Right, dist + dist2);
			else return TUIRectangle.FromLTRB(dist - dist1, rect.Top, dist - dist2, rect.Bottom);
		}

		/// <summary>
		/// Draws major and minor tick marks for axis a. The setting parameter holds the axis inset
		/// and odIndex the 1904 date flag.
		/// </summary>
		private void BindToHeaders(DefaultModel up, TUIRectangle workArea, IndexerSpec a, IndexerSpec relA, double valueAxisOrigin, TUISize labelSize, bool reverse, double setting, bool odIndex)
		{
			if (a.Status == null) return;

			List<double> dates = new List<double>();
			//MajorTicks
			if (a.Status.MajorTickType != TTickType.None || a.Status.MinorTickType != TTickType.None)
			{
				// Major ticks are a third of the label height long and minor ticks a fifth.
				TUIRectangle tick = AddCompilation(a.Status.MajorTickType, workArea, a.ContextEntries, valueAxisOrigin, labelSize.Height / 3, reverse);
				TUIRectangle tick2 = AddCompilation(a.Status.MinorTickType, workArea, a.ContextEntries, valueAxisOrigin, labelSize.Height / 5, reverse);


				// Both kinds share the dates list, so a minor tick at a position a major tick took
				// is skipped.
				using (TUIPen pen = StartUndoGroup(a.Algorithm))
				{
					if (a.Status.MajorTickType != TTickType.None) ReceiveMessage(up, pen, tick, a, relA, a.ReplyMessage, setting, dates, odIndex, a.PwcsName);
					if (a.Status.MinorTickType != TTickType.None) ReceiveMessage(up, pen, tick2, a, relA, a.NegativeOne, setting, dates, odIndex, a.PluginCreator);
				}

			}
		}


		/// <summary>
		/// Draws all series of the chart, then the overlays that depend on several series. Hi-lo
		/// lines come after all series, then up/down bars, then markers. Markers queued in upImages
		/// are drawn last so they sit on top of every line.
		/// </summary>
		private void InferWithType(DefaultModel nd, Browser ud, ExcelChart ch, TChartOptions[] cso, TUIRectangle area, ChartSeries[] ss, int[] cntPerAx, IndexerSpec[] minMax, IndexerSpec[] auxMinMax, int[] seriesOffset, MockSmtpClient resolver)
		{
			Resource[] is_ = new Resource[minMax.Length];
            CultureInfoDTO upImages = new CultureInfoDTO();
			for (int i = 0; i < is_.Length; i++) is_[i] = new Resource();

			AddAfterStart(nd, ud, ch, cso, area, ss, cntPerAx, minMax, auxMinMax, seriesOffset, resolver, is_, upImages);

			for (int i = 0; i < minMax.Length; i++)
			{
				EnableAsync(nd, is_[i], auxMinMax[i], minMax[i]);
			}

			for (int i = 0; i < minMax.Length; i++)
			{
				ReadNextNoSeek(nd, is_[i], auxMinMax[i], minMax[i]);
			}



			for (int i = 0; i < upImages.IsWildcard; i++)
			{
				GenerateCode(nd, upImages[i].RequestMinimum, upImages[i].QuitRequested, upImages[i].MethodFilter, upImages[i].GpmodiSize, upImages[i].Escaped, null);
			}

		}


		/// <summary>
		/// Draws every series, one chart group at a time in index order, then each group's series
		/// in series order. The stacking accumulators, the previous area outline and the pie hole
		/// size restart for each group.
		/// </summary>
		private void AddAfterStart(DefaultModel died, Browser bw, ExcelChart cht, TChartOptions[] cso, TUIRectangle area, ChartSeries[] ss, int[] cntPerAx, IndexerSpec[] minMax, IndexerSpec[] auxMinMax, int[] seriesOffset, MockSmtpClient resolver, Resource[] rangeList, CultureInfoDTO cimg)
		{
			int[] realSeriesCount = new int[seriesOffset.Length];
            object[] cats = null;
			for (int chartIndex = 0; chartIndex < seriesOffset.Length; chartIndex++)
			{
				double[] hiLoSoFar = null;
				double[] loHiSoFar = null;
				TPointF[] areaPoints = null;
				double holeRadPct = 0;
				for (int si = 0; si < ss.Length; si++)
				{
					int index = ss[si].ChartOptionsIndex;
					int axis = cso[index].AxisNumber;
					// Each group scans all series but only draws its own, so groups draw in group
					// order, not series order.
					if (index != chartIndex) continue;

					switch (cso[index].ChartType)
					{
						case TChartType.Area:
							{
								// continue here skips the realSeriesCount increment as well, so a
								// series on an axis without a major step does not take a bar slot.
								if (minMax[axis].ReplyMessage <= 0) continue;
								TAreaLineChartOptions areaChart = (TAreaLineChartOptions)cso[index];
								// Stacked groups share one accumulator per category, so each
								// series starts where the previous one ended.
								if (areaChart.StackedMode != TStackedMode.None && hiLoSoFar == null) hiLoSoFar = new double[cntPerAx[axis]];
								HasExplicit(cht, ss[si], died, area, areaChart, auxMinMax[axis], minMax[axis], true, cntPerAx[axis], hiLoSoFar, ref areaPoints, resolver.TrueReturnsT(si, index), null, si == 0, si == ss.Length - 1, cimg, ref cats);
							}
							break;

						case TChartType.Bar:
							{
								if (minMax[axis].ReplyMessage <= 0) continue;
								TBarChartOptions barChart = (TBarChartOptions)cso[index];
								// Stacked bars keep separate accumulators for positive and
								// negative values, so negative bars stack downward from the axis.
								if (barChart.StackedMode != TStackedMode.None)
								{
									if (hiLoSoFar == null) hiLoSoFar = new double[cntPerAx[axis]];
									if (loHiSoFar == null) loHiSoFar = new double[cntPerAx[axis]];
								}
								FindConverter(cht, ss[si], realSeriesCount[index], seriesOffset[index], died, area, barChart, auxMinMax[axis], minMax[axis], cntPerAx[axis], hiLoSoFar, loHiSoFar, resolver.TrueReturnsT(si, index));
							}
							break;

						case TChartType.Line:
							{
								if (minMax[axis].ReplyMessage <= 0) continue;
								TAreaLineChartOptions lineChart = (TAreaLineChartOptions)cso[index];
								if (lineChart.StackedMode != TStackedMode.None && hiLoSoFar == null) hiLoSoFar = new double[cntPerAx[axis]];
								TPointF[] linePoints = null;
								// Line series pass a fresh point array and the drop-bar collector
								// for their axis. Area series pass areaPoints, which keeps the
								// previous outline for stacking, and no collector.
								HasExplicit(cht, ss[si], died, area, lineChart, auxMinMax[axis], minMax[axis], false, cntPerAx[axis], hiLoSoFar, ref linePoints, resolver.TrueReturnsT(si, index), rangeList[axis], si == 0, si == ss.Length - 1, cimg, ref cats);
							}
							break;

						case TChartType.Pie:
							// Closes the surrounding ReadOnlyS scope while the pie is drawn, then
							// reopens it with the same area.
							died.RawContent.SetAttributes();
							SetCreator(ss[si], realSeriesCount[index], seriesOffset[index], cht, died, bw, area, (TPieChartOptions)cso[index], ref holeRadPct, resolver.TrueReturnsT(si, index));
							died.RawContent.EnableMenuItem();
							died.RawContent.TestToList(area);
							break;

						case TChartType.Scatter:
							// A scatter series needs both a y step and an x step; without either
							// it is skipped.
							if (minMax[axis].ReplyMessage <= 0 || auxMinMax[axis].ReplyMessage <= 0) continue;
							SetMaxScan(cht, ss[si], died, area, (TScatterChartOptions)cso[index], auxMinMax[axis], minMax[axis], resolver.TrueReturnsT(si, index), cimg);
							break;

						case TChartType.Surface:
							break;
					}

					// Counts series drawn so far in the group. Bars use it as their slot and pies
					// as their ring.
					realSeriesCount[index]++;
				}
			}
		}

		/// <summary>
		/// Bars are the only type whose negative values stack separately and whose 100% totals
		/// count both signs.
		/// </summary>
		private static bool GetPrimaryKey(TChartType ct)
		{
			return ct == TChartType.Bar;
		}
		//adjusts the min and max so it takes into account stacked100.
		private static void GoToDefinition(ChartSeries[] ss, TChartOptions[] cso, int[] cntPerAx, IndexerSpec[] minMax, bool[] acceptMax, bool[] acceptMin, double[][] lowTotals, double[][] highTotals)
		{
			double[][] lowTotalByCat = new double[cso.Length][];

			for (int i = 1; i <= ss.Length; i++)
			{
				int index = ss[i - 1].ChartOptionsIndex;
				TChartOptions c = cso[index];
				if(c.ChartType == TChartType.Pie) continue;
				IStackedOptions so = c as IStackedOptions;
				int axisNumber = c.AxisNumber;
				if (so == null || so.StackedMode != TStackedMode.Stacked100) continue;
				if (!GetPrimaryKey(c.ChartType))
				{  //we will calculate the way it looks.
					if (lowTotalByCat[index] == null)
						lowTotalByCat[index] = new double[cntPerAx[axisNumber]];
				}
				for (int j = 0; j < cntPerAx[axisNumber]; j++)
				{
					// A series shorter than the longest on its axis stops early for the categories
					// it lacks.
					if (ss[i - 1].DataValues == null || j >= ss[i - 1].DataValues.Length) break;
					double inferiorData = lowTotals[index] == null ? 0 : lowTotals[index][j];
					double superiorData = highTotals[index] == null ? 0 : highTotals[index][j];
					// The total is the positive sum minus the negative sum from ConvertType. Bar
					// values 30, -10 and 60 give totals 90 and -10, so d0num is 100 and the
					// percentages are 30, -10 and 60.
					double d0num = superiorData - inferiorData;
					double val;
					if (!OidExtensions.GetSummary(ss[i - 1].DataValues[j], out val))
					{
						val = 0;
					}

					// A category whose total is zero keeps its raw values and does not affect the
					// range.
					if (d0num > 0)
					{
						double d2val = 100 * val / (d0num);
						ss[i - 1].DataValues[j] = d2val;
						double dmax;
						double dmin;
						if (GetPrimaryKey(c.ChartType))
						{
							// Bars extend to the positive share (90 in the example) and down to
							// the negative share (-10).
							dmax = 100 * superiorData / d0num;
							dmin = 100 * inferiorData / d0num;
						}
						else
						{

							// Lines and areas accumulate percentages per category, so the range
							// follows the running stack height.
							lowTotalByCat[index][j] += d2val;
							dmax = lowTotalByCat[index][j];
							dmin = dmax;
						}

						// acceptMax and acceptMin stay true until a first value arrives, so the
						// first value replaces the initial zero.
						if (acceptMax[axisNumber] || dmax > minMax[axisNumber].OnPrepared)
						{
							minMax[axisNumber].OnPrepared = dmax;
							acceptMax[axisNumber] = false;
						}
						if (acceptMin[axisNumber] || dmin < minMax[axisNumber].HmacSha256)
						{
							minMax[axisNumber].HmacSha256 = dmin;
							acceptMin[axisNumber] = false;
						}
					}
				}
			}
		}

		//adjusts the min and max so it takes into account stacked modes.
		private void ConvertType(TUIRectangle containingRectangle, Browser bw, ExcelChart cht, ChartSeries[] ss, TChartOptions[] cso, TChartAxis[] axes, out int[] cntPerAx, out IndexerSpec[] minMax, out int[] seriesOffset)
		{
			cntPerAx = new int[2];
			minMax = new IndexerSpec[2];

			bool[] acceptMax = new bool[minMax.Length];
			bool[] acceptMin = new bool[minMax.Length];

			for (int i = 0; i < minMax.Length; i++)
			{
				minMax[i] = new IndexerSpec(0, 0, 0, 0, false, false, false);
				acceptMax[i] = true;
				acceptMin[i] = true;
			}

			seriesOffset = new int[cso.Length];

			double[][] hiLowByGeo = new double[cso.Length][];
			double[][] lowHiByGeo = new double[cso.Length][];
			double[][] lowTotals = new double[cso.Length][];
			double[][] highTotals = new double[cso.Length][];

			for (int iteration = 0; iteration < 2; iteration++)
			{
				for (int i = 1; i <= ss.Length; i++)
				{
					int index = ss[i - 1].ChartOptionsIndex;
					// Counting happens before the pie check, so pie series are included in their
					// group's count.
					if (iteration == 0) seriesOffset[index]++;
					TChartOptions c = cso[index];
					if (c.ChartType == TChartType.Pie) continue;
					int axisNumber = c.AxisNumber;
					IStackedOptions so = c as IStackedOptions;
					TStackedMode sm = so == null ? TStackedMode.None : so.StackedMode;

					if (sm == TStackedMode.Stacked100)
					{
						// PathToken marks an axis with a 100%-stacked group. NistTypeUri marks an
						// axis with any other group; BoxIfNeeded caps auto ranges at plus or minus
						// 100 only when this second flag is missing.
						minMax[axisNumber].PathToken = true;
					}
					else
					{
						minMax[axisNumber].NistTypeUri = true;
					}
					if (GetPrimaryKey(c.ChartType))
					{
						//works only for BarChartOptions
						TBarChartOptions barChart = c as TBarChartOptions;
						// Horizontal bars swap the value axis to run horizontally.
						if (barChart.Horizontal) minMax[axisNumber].ContextEntries = true;
					}

					if (ss[i - 1].DataValues == null) continue;

					if (iteration == 0)
					{
						if (ss[i - 1].DataValues.Length > cntPerAx[axisNumber]) cntPerAx[axisNumber] = ss[i - 1].DataValues.Length;
						continue;
					}
					for (int j = 0; j < ss[i - 1].DataValues.Length; j++)
					{
						// Only numeric values count; text, error values and nulls do not move the
						// range.
						if (ss[i - 1].DataValues[j] is double)
						{
							double val = Convert.ToDouble(ss[i - 1].DataValues[j], CultureInfo.CurrentCulture);

							double[][] loHiByGeo;
							// Negative bar values go to their own accumulator, so negative stacks
							// grow downward separately from positive ones.
							if (val < 0 && GetPrimaryKey(c.ChartType))
							{
								loHiByGeo = lowHiByGeo;
							}
							else
							{
								loHiByGeo = hiLowByGeo;
							}

							if (loHiByGeo[index] == null)
								loHiByGeo[index] = new double[cntPerAx[axisNumber]];
							//low, high.
							if (GetPrimaryKey(c.ChartType))
							{
								// Bars reuse their stacking arrays as the 100% totals: after pass
								// 1 they hold the sums of positive and of negative values.
								highTotals[index] = hiLowByGeo[index];
								lowTotals[index] = lowHiByGeo[index];
							}
							else if (sm == TStackedMode.Stacked100)
							{
								if (highTotals[index] == null)
									highTotals[index] = new double[cntPerAx[axisNumber]];
								if (lowTotals[index] == null)
									lowTotals[index] = new double[cntPerAx[axisNumber]];
								if (val > 0) highTotals[index][j] += val;
								else lowTotals[index][j] += val;
							}

							// Unstacked groups never write their accumulator, so it stays zero and
							// the value is used as it is. Stacked bars 5 and 3 in one category
							// produce 5 and then 8, and the maximum becomes 8.
							val += loHiByGeo[index][j];
							if (sm != TStackedMode.None)
							{
								loHiByGeo[index][j] = val;
							}

							// 100%-stacked values are left to GoToDefinition, which first converts
							// them to percentages.
							if (sm != TStackedMode.Stacked100)
							{
								if (acceptMax[axisNumber] || val > minMax[axisNumber].OnPrepared)
								{
									minMax[axisNumber].OnPrepared = val;
									acceptMax[axisNumber] = false;
								}
								if (acceptMin[axisNumber] || val < minMax[axisNumber].HmacSha256)
								{
									minMax[axisNumber].HmacSha256 = val;
									acceptMin[axisNumber] = false;
								}
							}
						}
					}
				}
			}


			GoToDefinition(ss, cso, cntPerAx, minMax, acceptMax, acceptMin, lowTotals, highTotals);

			for (int i = 0; i < minMax.Length; i++)
			{
				bool autoMin = true;
				bool autoMax = true;
				bool autoMajor = true;
				bool autoMinor = true;

				if (i < axes.Length)
				{
					TChartAxis axis = axes[i];
					// Explicit axis settings replace the computed values and clear the matching
					// auto flags before scaling.
					GenerateSecret(false, ss, cso, i, minMax[i], ref autoMin, ref autoMax, ref autoMinor, ref autoMajor, axis.ValueAxis);
				}

				if (minMax[i].AChain == null)
				{
					// An axis without its own font uses a copy of the chart default, with its size
					// scaled once here.
					minMax[i].AChain = (TFlxChartFont)cht.DefaultAxisFont.Clone();
					minMax[i].AChain.Font.Size20 = (int)Math.Round(cht.DefaultAxisFont.Font.Size20 * cht.DefaultAxisFont.Scale); //no auto now...
				}

				// Rounds the range and chooses the steps for the auto parts of the axis.
				BoxIfNeeded(ReadOnlyS, containingRectangle, bw, ShuttingDown, minMax[i], autoMin, autoMax, autoMinor, autoMajor);
			}


		}
		
		/// <summary>
		/// Builds the two category or x axes. Each is first assumed to be a plain category axis
		/// (BoundRemotely) and then filled from a value axis, as for scatter charts, or from a
		/// category axis. Each runs perpendicular to its value axis.
		/// </summary>
		private void TemplateFor(TUIRectangle containingRectangle, Browser bw, ExcelChart cht, ChartSeries[] ss, TChartOptions[] cso, TChartAxis[] axes, int[] cntPerAx, IndexerSpec[] minMax, out IndexerSpec[] auxMinMax)
		{
			auxMinMax = new IndexerSpec[2];
			for (int i = 0; i < auxMinMax.Length; i++)
			{
				auxMinMax[i] = new IndexerSpec(0, 0, 0, 0, false, false, true);
				auxMinMax[i].BoundRemotely = true;
				bool autoMin = true;
				bool autoMax = true;
				bool autoMajor = true;
				bool autoMinor = true;


				if (i < axes.Length)
				{
					TValueAxis va = axes[i].CategoryAxis as TValueAxis;
					if (va != null) GenerateSecret(true, ss, cso, i, auxMinMax[i], ref autoMin, ref autoMax, ref autoMinor, ref autoMajor, va);
					TCategoryAxis ca = axes[i].CategoryAxis as TCategoryAxis;
					if (ca != null) CreateLayout(ss, cso, i, auxMinMax[i], ref autoMin, ref autoMax, ref autoMinor, ref autoMajor, ca, PartialContent.OptionsDates1904);
				}
				else
				{
					// A missing axis gets no auto range: min, max and steps stay zero unless set
					// elsewhere.
					autoMin = false;
					autoMax = false;
					autoMajor = false;
					autoMinor = false;
				}

				if (auxMinMax[i].AChain == null)
				{
					auxMinMax[i].AChain = (TFlxChartFont)cht.DefaultAxisFont.Clone();
					auxMinMax[i].AChain.Font.Size20 = (int)Math.Round(cht.DefaultAxisFont.Font.Size20 * cht.DefaultAxisFont.Scale); //no auto now...
				}
				auxMinMax[i].ContextEntries = !minMax[i].ContextEntries;

				// Plain category axes are indexed 1 to n by IsHtmlResponse. Value and date axes
				// get their range from the category values first.
				if (auxMinMax[i].BoundRemotely && !auxMinMax[i].SourceSpanVar)
				{
					IsHtmlResponse(containingRectangle, auxMinMax[i], i, ss, cso, cntPerAx, autoMin, autoMax, autoMinor, autoMajor);
				}
				else
				{
					Model3 m3 = new Model3(PartialContent);

					SetSpherical(auxMinMax[i], ss, cso, i, autoMin, autoMax, m3);

					if (auxMinMax[i].SourceSpanVar)
					{
						TestBsonMaxKey(bw, auxMinMax[i], ss, containingRectangle, autoMin, autoMax, autoMinor, autoMajor);
					}
					else
					{
						BoxIfNeeded(ReadOnlyS, containingRectangle, bw, ShuttingDown, auxMinMax[i], autoMin, autoMax, autoMinor, autoMajor);
					}
				}
			}
		}

		/// <summary>
		/// Finds the min and max of the numeric category values of series on axis nAx, for the
		/// limits still on auto. On a date axis each value is first converted to the base unit
		/// through m3.CreateDataDto.
		/// </summary>
		private static void SetSpherical(IndexerSpec ai, ChartSeries[] ss, TChartOptions[] cso, int nAx, bool autoMin, bool autoMax, Model3 m3)
		{
			bool init_max = true;
			bool init_min = true;
			for (int i = 1; i <= ss.Length; i++)
			{
				int index = ss[i - 1].ChartOptionsIndex;
				TChartOptions c = cso[index];
				if(c.ChartType == TChartType.Pie) continue;
				int axisNumber = c.AxisNumber;
				if (axisNumber != nAx) continue;

				if (ss[i - 1].CategoriesValues == null) continue;
				for (int j = 0; j < ss[i - 1].CategoriesValues.Length; j++)
				{

					if (ss[i - 1].CategoriesValues[j] is double)
					{
						double val = Convert.ToDouble(ss[i - 1].CategoriesValues[j], CultureInfo.CurrentCulture);
						if (ai.SourceSpanVar)
						{
							val = m3.CreateDataDto(val, ai.VerBuild);
						}

						if (autoMax)
						{
							if (init_max || val > ai.OnPrepared)
							{
								ai.OnPrepared = val;
								init_max = false;
							}
						}

						if (autoMin && (init_min || val < ai.HmacSha256))
						{
							ai.HmacSha256 = val;
							init_min = false;
						}
					}
				}
			}
		}

		/// <summary>
		/// Copies a value axis' settings into ai. tagertVerto selects the category formats for the
		/// fallback label format (an x axis) rather than the data formats.
		/// </summary>
		private static void GenerateSecret(bool tagertVerto, ChartSeries[] ss, TChartOptions[] cso, int nAx, IndexerSpec ai, ref bool autoMin, ref bool autoMax, ref bool autoMinor, ref bool autoMajor, TValueAxis va)
		{
			ai.BoundRemotely = false;
			ai.AChain = va.Font;
			ai.DbConnection = va.NumberFormat;

			// The first series on this axis supplies the fallback format OnStart uses when the
			// axis has none.
			int series = Detect(ss, cso, nAx);
			if (series >= 0)
			{
				string[] labels = tagertVerto ? ss[series].CategoriesFormats : ss[series].DataFormats;
				if (labels != null && labels.Length > 0)
				{
					ai.LastCleaning = labels[0];
				}
			}

			ai.Algorithm = va.AxisLineOptions;
			ai.Status = va.TickOptions;
			ai.Suffix = va.RangeOptions;
			// MaxCross puts the crossing at the maximum; RegisterFrame and GetHostName act on this
			// flag.
			ai.StateExecuting = (va.AxisOptions & TValueAxisOptions.MaxCross) != 0;
			ai.LogsEnabled = va.Caption;

			TValueAxisOptions op = va.AxisOptions;
			// Each explicit limit or step clears its auto flag, so BoxIfNeeded leaves that value
			// alone.
			if ((op & TValueAxisOptions.AutoMin) == 0)
			{
				autoMin = false;
				ai.HmacSha256 = va.Min;
			}
			if ((op & TValueAxisOptions.AutoMax) == 0)
			{
				autoMax = false;
				ai.OnPrepared = va.Max;
			}
			if ((op & TValueAxisOptions.AutoMajor) == 0)
			{
				autoMajor = false;
				ai.ReplyMessage = va.Major;
			}
			if ((op & TValueAxisOptions.AutoMinor) == 0)
			{
				autoMinor = false;
				ai.NegativeOne = va.Minor;
			}
			if ((op & TValueAxisOptions.AutoCross) == 0)
			{
				ai.IsAdded = va.CrossValue;
			}
            if ((op & TValueAxisOptions.Reverse) != 0)
            {
                ai.OtherEntries = true;
            }
            if ((op & TValueAxisOptions.LogScale) != 0)
            {
                ai.ExpectedTag = true;
            }
		}

		/// <summary>
		/// Picks a base unit from the spacing of the sorted numeric categories. Any pair less than
		/// a month apart, including duplicates, returns the same unit as null input. Pairs at least
		/// a month but under a year apart give PrivateMeta, and wider spacing keeps ColumnEntryId.
		/// Values one month apart give PrivateMeta; one year apart give ColumnEntryId.
		/// </summary>
		private static Type1Point2 SetTags(object[] vals, bool btl)
		{
			if (vals == null) return Type1Point2.TypeDefinition;

			List<double> l = new List<double>();
			foreach (object o in vals)
			{
				if (o is double)
				{
					l.Add((double)o);
				}
			}
			l.Sort();

			Type1Point2 months = Type1Point2.ColumnEntryId;
			for (int i = 1; i < l.Count; i++)
			{
				DateTime last;
				DateTime next;
				// Pairs that cannot convert to dates are ignored.
				if (FlxDateTime.TryFromOADate(l[i - 1], btl, out last) && FlxDateTime.TryFromOADate(l[i], btl, out next))
				{
					if (last.AddMonths(1) > next) return Type1Point2.TypeDefinition;
					if (last.AddYears(1) > next) months = Type1Point2.PrivateMeta;
				}
			}

			return months;
		}

		/// <summary>
		/// Index of the first series plotted on targetAx, or -1 when there is none.
		/// </summary>
		private static int Detect(ChartSeries[] baseFilter, TChartOptions[] opns, int targetAx)
		{
			for (int i = 0; i < baseFilter.Length; i++)
			{
				int index = baseFilter[i].ChartOptionsIndex;
				int axisIndex = opns[index].AxisNumber;
				if (axisIndex == targetAx) return i;
			}
			return -1;
		}

		/// <summary>
		/// Detects a date axis from the first category of the first series on the axis that has
		/// both a value and a format. The answer is whether formatting it reports a date. Series
		/// without category values or formats end the check with false.
		/// </summary>
		private bool VerifyISeqCons(ChartSeries[] bf, TChartOptions[] opns, int targetAx)
		{
			for (int i = 0; i < bf.Length; i++)
			{
				int index = bf[i].ChartOptionsIndex;
				int axisIndex = opns[index].AxisNumber;
				if (axisIndex == targetAx)
				{
					if (bf[i].CategoriesValues == null || bf[i].CategoriesFormats == null) return false;
					for (int j = 0; j < bf[i].CategoriesValues.Length; j++)
					{
						if (bf[i].CategoriesValues[j] != null && bf[i].CategoriesFormats[j] != null)
						{
							bool isDate;
							bool unusedVar;
							TUIColor unusedColor = TUIColor.Empty;
							TFlxNumberFormat.FormatValue(bf[i].CategoriesValues[j], bf[i].CategoriesFormats[j], ref unusedColor, PartialContent, out isDate, out unusedVar);
							return isDate;
						}
					}
				}
			}

			return false;
		}

		/// <summary>
		/// Copies a category axis' settings into ai and works out its date units.
		/// </summary>
		private void CreateLayout(ChartSeries[] ser, TChartOptions[] chartOptions, int nAx, IndexerSpec ai, ref bool autoMin, ref bool autoMax, ref bool autoMinor, ref bool autoMajor, TCategoryAxis ca, bool btl)
		{
			ai.BoundRemotely = true;
			ai.AChain = ca.Font;
			ai.DbConnection = ca.NumberFormat;

			int series = Detect(ser, chartOptions, nAx);
			if (series >= 0)
			{
				string[] labels = ser[series].CategoriesFormats;
				if (labels != null && labels.Length > 0)
				{
					ai.LastCleaning = labels[0];
				}
			}

			ai.Algorithm = ca.AxisLineOptions;
			ai.Status = ca.TickOptions;
			ai.Suffix = ca.RangeOptions;
			ai.LogsEnabled = ca.Caption;
			// Without RangeOptions the crossing flag keeps its current value.
			if (ca.RangeOptions != null) ai.StateExecuting = ca.RangeOptions.ValueAxisAtMaxCategory;


			TCategoryAxisOptions op = ca.AxisOptions;
			if (((op & TCategoryAxisOptions.AutoMin) == 0))
			{
				autoMin = false;
				ai.HmacSha256 = ca.Min;
			}
			if (((op & TCategoryAxisOptions.AutoMax) == 0))
			{
				autoMax = false;
				ai.OnPrepared = ca.Max;
			}
			if (((op & TCategoryAxisOptions.AutoMajor) == 0))
			{
				autoMajor = false;
				ai.ReplyMessage = ca.MajorValue;
			}
			if (((op & TCategoryAxisOptions.AutoMinor) == 0))
			{
				autoMinor = false;
				ai.NegativeOne = ca.MinorValue;
			}
			// AutoDate detects a date axis from the data. DateAxis forces one and sets
			// ArrayOfArrays, which HasExplicit reads when the categories cannot be used as dates.
			if ((op & TCategoryAxisOptions.AutoDate) != 0)
			{
				ai.SourceSpanVar = VerifyISeqCons(ser, chartOptions, nAx);
			}
			else if ((op & TCategoryAxisOptions.DateAxis) != 0)
			{
				ai.SourceSpanVar = true;
				ai.ArrayOfArrays = true;
			}

			if (ai.SourceSpanVar)
			{
				Type1Point2 months = Type1Point2.TypeDefinition;
				bool autoBase = (op & TCategoryAxisOptions.AutoBase) != 0;
				if (autoMajor || autoMinor || autoBase)
				{
					int series2 = Detect(ser, chartOptions, nAx);
					if (series2 >= 0)
					{
						months = SetTags(ser[series2].CategoriesValues, btl);
					}
				}

				if (!autoBase)
				{
					ai.VerBuild = (Type1Point2)ca.BaseUnit;
				}
				else
				{
					ai.VerBuild = months;
				}

				// An auto major or minor unit uses the larger of the detected unit and the base
				// unit, compared by enum value.
				if (autoMajor)
				{
					ai.PwcsName = (Type1Point2)Math.Max((int)months, (int)ai.VerBuild);
				}
				else
				{
					ai.PwcsName = (Type1Point2)ca.MajorUnit;
				}

				if (autoMinor)
				{
					ai.PluginCreator = (Type1Point2)Math.Max((int)months, (int)ai.VerBuild);
				}
				else
				{
					ai.PluginCreator = (Type1Point2)ca.MinorUnit;
				}

				// The base unit is then lowered, if needed, so it is never coarser than the minor
				// or major unit.
				if ((int)ai.VerBuild > (int)ai.PluginCreator) ai.VerBuild = ai.PluginCreator;
				if ((int)ai.VerBuild > (int)ai.PwcsName) ai.VerBuild = ai.PwcsName;
			}

			ai.IsAdded = ca.CrossValue;
			if (ca.RangeOptions != null) ai.OtherEntries = ca.RangeOptions.ReverseCategories;
		}

		//calculates the best granularity given the data size.
		private static double PathAttribute(double d)
		{
			// Rounds a fifth of the range down to 1, 2 or 5 times a power of ten. A range of 87
			// gives 17.4, power 10, ratio 1.74, so the step is 10. A range of 30 gives 6, ratio 6,
			// so the step is 5. A near-zero range returns 10.
			double ad = Math.Abs(d);
			double maxTicks = ad / FilenameRegex;
			if (maxTicks < 1.401298464324817e-44) return 10;
			double pot = Math.Pow(10, Math.Floor(Math.Log10(maxTicks)));
			double c = maxTicks / pot;
			double survivor;
			if (c < 2)
			{
				survivor = 1;
			}
			else if (c < 4)
			{
				survivor = 2;
			}
			else
			{
				survivor = 5;
			}
			survivor = survivor * pot;
			return survivor;
		}

		/// <summary>
		/// Next coarser step, used when labels overlap: 1 goes to 2, 2 to 5 and 5 to 10 within each
		/// decade, so 10 gives 20 and 50 gives 100.
		/// </summary>
		private static double TestServers(double newGrain)
		{
			double pot = Math.Pow(10, Math.Floor(Math.Log10(newGrain)));
			double c = newGrain / pot;
			double survivor;
			if (c < 2)
			{
				survivor = 2;
			}
			else if (c < 4)
			{
				survivor = 5;
			}
			else
			{
				survivor = 10;
			}
			survivor = survivor * pot;
			return survivor;
		}

		/// <summary>
		/// Moves an auto range to include zero when the data lies far enough from it. Positive data
		/// from 40 to 60 (6*20 &gt; 60) starts at zero; data from 50 to 60 (6*10 = 60) keeps 50.
		/// Negative data is mirrored on the maximum. A single repeated value also starts at zero.
		/// </summary>
		private static void WithHeader(IndexerSpec minMax, bool autoMin, bool autoMax)
		{
			double dataSize = Math.Abs(minMax.OnPrepared - minMax.HmacSha256);
			if (autoMin && minMax.HmacSha256 > 0)
			{
				if (dataSize == 0)
				{ //reuse grain!
					minMax.HmacSha256 = 0;
				}
				else if (dataSize * 6 > minMax.OnPrepared)
				{
					minMax.HmacSha256 = 0;
				}
			}
			if (autoMax && minMax.OnPrepared < 0)
			{
				if (dataSize == 0f)
				{ //reuse grain!
					minMax.OnPrepared = 0;
				}
				else if (dataSize * 6 > Math.Abs(minMax.HmacSha256))
				{
					minMax.OnPrepared = 0;
				}
			}
		}

		//does the calculation of the stuff.
		private static void BoxIfNeeded(HttpRoute g, TUIRectangle c, Browser bw, double scaling, IndexerSpec ai, bool autoMin, bool autoMax, bool autoMinor, bool autoMajor)
		{
			// Computes the major step from the range and checks labels for overlap. It then rounds
			// the auto limits outward to whole steps, fills in the minor step and clamps the cross
			// value.
			WithHeader(ai, autoMin, autoMax);
			const double t = 1.05;
			const double sep_t = (t - 1);

			// The range is padded by 5%, or by 10% when it does not span zero. Data from 0 to 87
			// gives PathAttribute(91.35), a step of 10.
			if (autoMajor)
			{
				double d2val_min = 0;
				double d2val_max = 0;
				if (ai.OnPrepared > 0)
				{
					if (ai.HmacSha256 > 0)
						d2val_max = PathAttribute((ai.OnPrepared - ai.HmacSha256) * (t + sep_t));
					else
						d2val_max = PathAttribute(ai.OnPrepared * t);
				}

				if (ai.HmacSha256 < 0)
				{
					if (ai.OnPrepared < 0)
						d2val_min = PathAttribute((-ai.HmacSha256 + ai.OnPrepared) * (t + sep_t));
					else
						d2val_min = PathAttribute(ai.HmacSha256 * t);
				}

				ai.ReplyMessage = Math.Max(d2val_min, d2val_max);

				//we'll now check that there is no overlapping of labels. ugly, but works.
				if (ai.ReplyMessage > 0 && ai.OnPrepared - ai.HmacSha256 > 0)
				{
					// Pixels per unit times the step must reach the label size. On an axis of 200
					// pixels over 0 to 100, step 10 gives 20 pixels; with labels needing 30, the
					// step is raised to 20.
					double axisSize = ai.ContextEntries ? c.Width : c.Height;
					TUIFont font = bw.GetBottomPt(ai.AChain.Font, scaling);
					double size = g.EvalException("M", font).Height * 1.1;
					size *= ParseArray(ai);
					double screen = axisSize / (ai.OnPrepared - ai.HmacSha256);

					while (screen > 0 && screen * ai.ReplyMessage < size)
					{
						ai.ReplyMessage = TestServers(ai.ReplyMessage);
					}
				}
			}

			if (ai.ReplyMessage == 0) return; //nothing to do.

			if (autoMinor)
			{
				// An auto minor step is a fifth of the major.
				ai.NegativeOne = ai.ReplyMessage / 5;
			}


			if (autoMax && ai.OnPrepared != 0)
			{
				double uncrossed = ai.OnPrepared - Math.Max(0, ai.HmacSha256);
				double crossed = -ai.HmacSha256 + Math.Min(0, ai.OnPrepared);
				if (ai.OnPrepared > 0)
					ai.OnPrepared = Math.Ceiling((Math.Max(0, ai.HmacSha256) + uncrossed * t) / ai.ReplyMessage) * ai.ReplyMessage;
				else
				{ //also last resort
					ai.OnPrepared = Math.Floor((-ai.OnPrepared - crossed * sep_t) / ai.ReplyMessage) * -ai.ReplyMessage;
					if (ai.OnPrepared > 0) ai.OnPrepared = 0;
				}

			}
			if (autoMin && ai.HmacSha256 != 0)
			{
				double uncrossed = ai.OnPrepared - Math.Max(0, ai.HmacSha256);
				double crossed = -ai.HmacSha256 + Math.Min(0, ai.OnPrepared);
				if (ai.HmacSha256 < 0)
					ai.HmacSha256 = Math.Ceiling((-Math.Min(0, ai.OnPrepared) + crossed * t) / ai.ReplyMessage) * -ai.ReplyMessage;
				else
				{ //last resort
					ai.HmacSha256 = Math.Floor((ai.HmacSha256 - uncrossed * sep_t) / ai.ReplyMessage) * ai.ReplyMessage;
					if (ai.HmacSha256 < 0) ai.HmacSha256 = 0;
				}
			}

			if (!ai.NistTypeUri)
			{
				// Axes with only 100%-stacked groups have auto limits capped at 100 and -100.
				if (autoMax && ai.OnPrepared > 100) ai.OnPrepared = 100;
				if (autoMin && ai.HmacSha256 < -100) ai.HmacSha256 = -100;
			}
			if (ai.OnPrepared - ai.HmacSha256 <= 0) return; //Cannot create ticks with range 0

			RegisterFrame(ai);
		}

		/// <summary>
		/// Sets up a plain category axis. It runs from category 1 to the longest data row, one
		/// label per category by default (or TickFrequency), with the minor step half the major.
		/// </summary>
		private static void IsHtmlResponse(TUIRectangle containingRectangle, IndexerSpec auxAi, int nAx, ChartSeries[] ss, TChartOptions[] cso, int[] cntPerAx, bool autoMin, bool autoMax, bool autoMinor, bool autoMajor)
		{
			if (autoMin)
			{
				auxAi.HmacSha256 = 1;
			}

			if (autoMax)
			{
				auxAi.OnPrepared = cntPerAx[nAx];
			}

			if (autoMajor)
			{
				auxAi.ReplyMessage = 1;
				if (auxAi.Suffix != null) auxAi.ReplyMessage = auxAi.Suffix.TickFrequency;
			}

			if(autoMinor)
			{
				auxAi.NegativeOne = auxAi.ReplyMessage / 2;
			}

			//we get the labels, if any
			for (int i = 1; i <= ss.Length; i++)
			{
				int index = ss[i - 1].ChartOptionsIndex;
				TChartOptions c = cso[index];
				if(c.ChartType == TChartType.Pie) continue;
				if (c.AxisNumber != nAx) continue;
				// Labels come from the categories of the first non-pie series on this axis.
				auxAi.REGION = ss[i - 1].CategoriesValues;
				break;
			}

			RegisterFrame(auxAi);
            int la = GetMemberMap(auxAi);
			if (cntPerAx[nAx] - (1 - la) > 0)
			{
				double axisSize = auxAi.ContextEntries ? containingRectangle.Width : containingRectangle.Height;
				double screen = axisSize / (cntPerAx[nAx] - (1 - la)); //(-1 length), clustered axis start in the middle of the 1st point.
				// Inset so points sit in the middle of categories when values lie between them. A
				// width of 300 with 3 categories gives slots of 100 and an inset of 50, putting
				// points at 50, 150 and 250. On tick marks the slots are 150 with no inset,
				// putting points at 0, 150 and 300.
				auxAi.IsDictionary = la * screen / 2;
			}
		}

		/// <summary>
		/// Multiplier for the room one tick label needs along the axis. Vertical text gives 1 on
		/// horizontal axes and HiRange (2.5) on vertical ones; otherwise 1 + 1.5*|cos| of the angle,
		/// so text along the axis needs up to 2.5 times the "M" height.
		/// </summary>
		private static double ParseArray(IndexerSpec ai)
		{
			int rotation = 0;
			if (ai.Status != null) rotation = ai.Status.Rotation;
			bool vertical;
			double angle = Service1.MarkLine(rotation, out vertical);
			if (vertical)
			{
				if (ai.ContextEntries) return 1;
				return HiRange;
			}

			// Measured against a vertical axis, horizontal text has angle -90, whose cosine is 0,
			// so the multiplier is 1.
			if (!ai.ContextEntries) angle -= 90;
			return 1 + 1.5 * Math.Abs(Math.Cos(angle * Math.PI / 180));
		}

		/// <summary>
		/// Sets up a date category axis. It chooses an auto major step in major units until labels
		/// fit, then converts the cross value from a category count into a date and sets the inset.
		/// </summary>
		private void TestBsonMaxKey(Browser bw, IndexerSpec ai, ChartSeries[] ss, TUIRectangle containingRectangle, bool autoMin, bool autoMax, bool autoMinor, bool autoMajor)
		{
			if (autoMajor)
			{
				ai.ReplyMessage = 1; //dummy value for calculations
				if (ai.OnPrepared - ai.HmacSha256 > 0)
				{
					double axisSize = ai.ContextEntries ? containingRectangle.Width : containingRectangle.Height;
					TUIFont font = bw.GetBottomPt(ai.AChain.Font, ShuttingDown);
					double size = ReadOnlyS.EvalException("M", font).Height * 1.1;
					size *= ParseArray(ai);

					// Pixels per base unit, scaled by Model3.ConsAddsAtEnd of the major unit, give
					// the pixels per step.
					double screen = axisSize / (ai.OnPrepared - ai.HmacSha256) * Model3.ConsAddsAtEnd(ai.PwcsName);
					while (screen > 0 && screen * ai.ReplyMessage < size)
					{
						ai.ReplyMessage = TestServers(ai.ReplyMessage);
					}
				}
			}

			// The cross value is stored as a one-based category number; this turns it into the
			// date that many base units after the minimum.
			ai.IsAdded = Model3.WriteFlags(ai.HmacSha256, ai.VerBuild, (int)ai.IsAdded - 1, PartialContent.OptionsDates1904);
			RegisterFrame(ai);

			if (ai.OnPrepared <= ai.HmacSha256)
			{
				ai.IsDictionary = 0;
				return;
			}
			int la = GetMemberMap(ai);
			double axisLength = ai.ContextEntries ? containingRectangle.Width : containingRectangle.Height;
			double tickLabels = la * Model3.ConsAddsAtEnd(ai.VerBuild);
			// The axis length is shared between the date span and the la extra slots. The inset is
			// half of those slots, which centres points in their categories when values lie
			// between them.
			double step = axisLength / (ai.OnPrepared - ai.HmacSha256 + tickLabels); //(-1 length), clustered axis start in the middle of the 1st point.
			ai.IsDictionary = step * tickLabels / 2;
		}

		/// <summary>
		/// A crossing at the maximum forces the cross value to the maximum. Any cross value is then
		/// clamped to [min, max]: range 0 to 100 with a cross of 150 gives 100. The minimum check
		/// runs last, so a reversed range leaves the minimum.
		/// </summary>
		private static void RegisterFrame(IndexerSpec mp)
		{
			if (mp.StateExecuting)
			{
				mp.IsAdded = mp.OnPrepared;
			}

			if (mp.IsAdded > mp.OnPrepared) mp.IsAdded = mp.OnPrepared;
			if (mp.IsAdded < mp.HmacSha256) mp.IsAdded = mp.HmacSha256;
		}

		/// <summary>
		/// Lays out one category of bars. Category size = axis length / (points - 1 +
		/// realSeriesCount), and the category is split into gap + n bars with overlaps shared.
		/// Example: gap 150 (1.5 bars), 2 series, overlap 0 gives 3.5 units, so each bar is 1/3.5 of the
		/// category.
		/// </summary>
		private static bool GetRequestNull(TUIRectangle area, TBarChartOptions barOptions, bool horAx, int dataRowLength, int seriesCount, int realSeriesCount, out double otherLength, out double axisLength, out double categorySize, out double barWidth, out double catCenter)
		{
			axisLength = horAx ? area.Height : area.Width;
			otherLength = horAx ? area.Width : area.Height;

			// The Math.Max guard keeps a single category on tick marks from dividing by zero.
			categorySize = axisLength / Math.Max(1, dataRowLength - (1 - realSeriesCount));
			double numCats = barOptions.CategoriesGap / 100.0 + ((double)(seriesCount)) * (1 + barOptions.BarOverlap / 100.0) - barOptions.BarOverlap / 100.0;
			// With no room for bars, such as a large negative overlap, false tells FindConverter
			// to draw nothing.
			if (numCats <= 0)
			{
				barWidth = 0;
				catCenter = 0;
				return false;
			}

			barWidth = categorySize / numCats;
			catCenter = barWidth * barOptions.CategoriesGap / 100.0 / 2;
			// On tick marks the category is centred on its tick, so the first bar starts half a
			// category earlier.
			if (realSeriesCount == 0) catCenter = catCenter - categorySize / 2;
			return true;
		}

		/// <summary>
		/// Places the data label of one bar by setting its anchor point and the two alignment
		/// codes. For a stacked bar, Auto becomes Center.
		/// </summary>
		private static void RunInThread(TDeferredAction fa, TUIRectangle actualRectangle, TUIRectangle axisRectangle, TUIRectangle chartRectangle, bool horAx, bool stacked, bool relAxisReversed, bool axisReversed)
		{
			TDataLabelPosition pos = fa.Field2.LabelOptions.Position;
			if (pos == TDataLabelPosition.Auto)
			{
				if (stacked) pos = TDataLabelPosition.Center;
			}


			switch (pos)
			{
				case TDataLabelPosition.Center:
					fa.NextInLML = new TUIRectangle((actualRectangle.Left + actualRectangle.Right) / 2, (actualRectangle.Top + actualRectangle.Bottom) / 2, 0, 0);
					fa.IoDispatcher = SortByBuilder.ResourceHash;
					fa.TextLine = TypeOfPattern.NButton;
					break;

				case TDataLabelPosition.Inside:
					if (horAx)
					{
						// Inside sits just inside the far end of the bar, at Right for horizontal
						// bars and Top for vertical ones, offset by Gender.
						fa.NextInLML = new TUIRectangle(actualRectangle.Right - Gender, (actualRectangle.Top + actualRectangle.Bottom) / 2, 0, 0);
						fa.IoDispatcher = SortByBuilder.OldPosition;
						fa.TextLine = TypeOfPattern.NButton;
					}
					else
					{
						fa.NextInLML = new TUIRectangle((actualRectangle.Left + actualRectangle.Right) / 2, actualRectangle.Top - Gender, 0, 0);
						fa.IoDispatcher = SortByBuilder.ResourceHash;
						fa.TextLine = TypeOfPattern.CharsUsed;
					}
					break;

				case TDataLabelPosition.Axis:
					if (horAx)
					{
						// Axis sits just inside the base end of the bar.
						fa.NextInLML = new TUIRectangle(actualRectangle.Left + Gender, (actualRectangle.Top + actualRectangle.Bottom) / 2, 0, 0);
						fa.IoDispatcher = SortByBuilder.ReportErrors;
						fa.TextLine = TypeOfPattern.NButton;
					}
					else
					{
						fa.NextInLML = new TUIRectangle((actualRectangle.Left + actualRectangle.Right) / 2, actualRectangle.Bottom - Gender, 0, 0);
						fa.IoDispatcher = SortByBuilder.ResourceHash;
						fa.TextLine = TypeOfPattern.Acquire;
					}
					break;

				case TDataLabelPosition.Any:
					AxisPosition(fa, horAx, actualRectangle);
					double dir = relAxisReversed ? -1 : 1;
					double dir2 = axisReversed ? -1 : 1;
					// Any lets DatabaseSchema try a free place; only when that fails does
					// GetModuleName supply a position.
					if (DatabaseSchema.ReplaceImpl(axisRectangle, chartRectangle, fa, false, dir, dir2)) return;
					fa.NextInLML = DatabaseSchema.GetModuleName(axisRectangle, fa.Field2);
					break;

				default:
                    // Every other position, including Auto on unstacked bars, is placed just
                    // outside the bar end.
                    AxisPosition(fa, horAx, actualRectangle);
					break;
			}
		}

        /// <summary>
        /// Places a label just outside the bar end: past the right edge when reverse is set
        /// (horizontal bars), above the top otherwise.
        /// </summary>
        private static void AxisPosition(TDeferredAction fa, bool reverse, TUIRectangle actualRectangle)
        {
            if (reverse)
            {
                fa.NextInLML = new TUIRectangle(actualRectangle.Right + Gender, (actualRectangle.Top + actualRectangle.Bottom) / 2, 0, 0);
                fa.IoDispatcher = SortByBuilder.ReportErrors;
                fa.TextLine = TypeOfPattern.NButton;
            }
            else
            {
                fa.NextInLML = new TUIRectangle((actualRectangle.Left + actualRectangle.Right) / 2, actualRectangle.Top - Gender, 0, 0);
                fa.IoDispatcher = SortByBuilder.ResourceHash;
                fa.TextLine = TypeOfPattern.Acquire;
            }
        }


		/// <summary>
		/// Draws every bar of one series. si is the series' slot within its group, nseries the bars
		/// per category, and dataRowLength the longest row on the axis.
		/// </summary>
		private void FindConverter(ExcelChart cht, ChartSeries ss, int si, int nseries, DefaultModel nd, TUIRectangle chartPos, TBarChartOptions co, IndexerSpec relAxis, IndexerSpec axis, int dataRowLength, double[] hiLowSoFar, double[] loHiSoFar, PartialFactory resolver)
		{
			if (dataRowLength <= 0) return;
			if (ss == null || ss.DataValues == null) return;

			int realSeriesCount = GetMemberMap(relAxis);
			double otherLength;
			double axisLength;
			double categorySize;
			double barWidth;
			double catCenter;


			if (!GetRequestNull(chartPos, co, axis.ContextEntries, dataRowLength, nseries, realSeriesCount, out otherLength, out axisLength, out categorySize, out barWidth, out catCenter)) return;
			double catStart = catCenter;
			// Offset of this series' slot inside the category. With overlap 0 each slot starts one
			// bar width after the last; slot 2 with width 20 starts 40 in.
			double space = si * barWidth * (1 + co.BarOverlap / 100.0);

			TPointF prevPt = TPointF.Empty;
			// The shared brush is built on a unit rectangle and the outline uses reverse-palette
			// mode, so the default outline is black.
			using (TUIBrush solidBrush = GetShortName(nd.RawContent, PartialContent, new TUIRectangle(0, 0, 1, 1), co, co.SeriesOptions, ss.Options[-1], null, ss.SeriesNumber))
			using (TUIPen solidPen = FromBinder(co, co.SeriesOptions, ss.Options[-1], null, ss.SeriesNumber, true))
			{
				for (int di = 0; di < ss.DataValues.Length; di++)
				{
					double low = 0;
					// Unstacked bars grow from the cross value instead of from zero.
					if (co.StackedMode == TStackedMode.None && axis.IsAdded != 0)
					{
						low = axis.IsAdded;
					}
					double dataValue = 0;
					// An empty cell plotted as zero gets a bar from the cross value to zero. Other
					// non-numeric values give a bar of zero length at the cross value.
					if (ss.DataValues[di] == null && cht.PlotEmptyCells == TPlotEmptyCells.Zero)
					{
						dataValue = -low;
					}
					else if (ss.DataValues[di] is double)
					{ //somehow we could get not doubles, if we have shared axes.
						dataValue = Convert.ToDouble(ss.DataValues[di], CultureInfo.CurrentCulture) - low;
					}

					double[] loHi = dataValue < 0 ? loHiSoFar : hiLowSoFar;
					double alreadyDone = loHi == null ? 0 : loHi[di];

					// Pixel distances from the top (or from the right for horizontal bars) to the
					// bar base and to its tip, minus what lower stacked series already took. With
					// height 200, range 0 to 100 and value 40, these are 200 and 120, so the bar
					// spans 80 pixels.
					double d2val = (axis.OnPrepared - low) * otherLength / (axis.OnPrepared - axis.HmacSha256) - alreadyDone;
					double d2val1 = (axis.OnPrepared - dataValue - low) * otherLength / (axis.OnPrepared - axis.HmacSha256) - alreadyDone;

					TPointF start;
					TPointF top;

					if (axis.ContextEntries)
					{
						start = new TPointF(chartPos.Right - d2val1, chartPos.Bottom - (catStart + space + barWidth));
						top = new TPointF(start.X, start.Y + barWidth);
					}
					else
					{
						start = new TPointF(chartPos.Left + catStart + space + barWidth, chartPos.Top + d2val1);
						top = new TPointF(chartPos.Left + catStart + space, start.Y);
					}


					double d2tmp;
					// Keeps d2val as the larger distance so the rectangle height is positive for
					// negative values.
					if (d2val < d2val1)
					{
						d2tmp = d2val;
						d2val = d2val1;
						d2val1 = d2tmp;
					}

					TUIRectangle rect;
					if (axis.ContextEntries)
					{
						rect = new TUIRectangle(chartPos.Right - d2val, chartPos.Bottom - (catStart + space + barWidth), d2val - d2val1, barWidth);
					}
					else
					{
						rect = new TUIRectangle(chartPos.Left + catStart + space, chartPos.Top + d2val1, barWidth, d2val - d2val1);
					}

					if (resolver != null)
					{
						TDeferredAction dl = resolver[di];
						// A label set for this point wins. Otherwise the series-wide label at -1
						// is copied into a new per-point entry stored under di.
						bool customLabel = !(dl == null);
						if (!customLabel)
							dl = resolver[-1];
						if (dl != null && !dl.Field2.LabelOptions.Deleted)
						{
							if (customLabel)
							{
								RunInThread(dl, rect, nd.LineEnd, chartPos, axis.ContextEntries, co.StackedMode != TStackedMode.None, relAxis.OtherEntries, axis.OtherEntries);
								dl.ActiveObjects = relAxis;
								dl.CommitTimeout = axis;
							}
							else
							{
								TDeferredAction custom = new TDeferredAction(TUIRectangle.Empty, dl.Field2, 0);
								RunInThread(custom, rect, nd.LineEnd, chartPos, axis.ContextEntries, co.StackedMode != TStackedMode.None, relAxis.OtherEntries, axis.OtherEntries);
								resolver.Mixins(di, custom);
								custom.ActiveObjects = relAxis;
								custom.CommitTimeout = axis;
							}
						}
					}

                    TUIBrush brush = solidBrush;
					// Gradient, picture and hatch brushes must be fitted to each bar, and points
					// with their own fill need their own brush. Only a shared solid brush is
					// reused.
					if (!(solidBrush is TUISolidBrush) || Given1(ss.Options[di]))
					{
						brush = GetShortName(nd.RawContent, PartialContent, rect, co, co.SeriesOptions, ss.Options[-1], ss.Options[di], ss.SeriesNumber);
					}

					try
					{
						TUIPen pen = solidPen;
						if (TestInt64Shell(ss.Options[di]))
						{
							pen = FromBinder(co, co.SeriesOptions, ss.Options[-1], ss.Options[di], ss.SeriesNumber, true);
						}

						try
						{
							nd.JTokenWriter(axis, relAxis, pen, brush, rect.X, rect.Y, rect.Width, rect.Height);
						}
						finally
						{
							// Pens and brushes made for one point are disposed here; the shared
							// ones belong to the using blocks.
							if (pen != solidPen && pen != null)
								pen.Dispose();
						}
					}
					finally
					{
						if (brush != solidBrush && brush != null)
							brush.Dispose();
					}


                    // Series lines join the right end of the previous bar's top to this bar's
                    // top-left corner, across the category gap.
                    if (co != null && co.SeriesLines != null && di > 0 && co.StackedMode != TStackedMode.None) IsCharacter(nd, prevPt, top, co.SeriesLines, relAxis, axis);

					prevPt = start;

					if (loHi != null)
					{
						// Adds this bar's pixel length to the stack, subtracting for negative
						// values so the next series continues from here.
						if (dataValue < 0) loHi[di] -= (d2val - d2val1); else loHi[di] += (d2val - d2val1);
					}
					catStart += categorySize;
				}
			}
		}

        /// <summary>
        /// Draws one marker centred on pt. A picture marker in margin replaces the shape entirely.
        /// </summary>
        internal static void SaveToDisk(DefaultModel nd, TPointF pt, double markerSize, SimpleList margin, TChartMarkerType cMarker, TUIPen cPen, TUIBrush cBrush, IndexerSpec relAxis, IndexerSpec axis)
        {
            if (margin != null)
            {
                double wi = margin.EpochPosition;
                double he = margin.Cattrs;

                nd.IsUriAllowable(relAxis, axis, margin.LazyTables, pt.X - wi / 2, pt.Y - he / 2, wi, he);
                return;
            }

            if (cMarker == TChartMarkerType.None) return;
            // Half the marker extent: size 100 gives 2.5, so the shape is 5 wide.
            double size = markerSize / 40;
            switch (cMarker)
            {
                case TChartMarkerType.Square:

                    nd.JTokenWriter(relAxis, axis, cPen, cBrush, pt.X - size, pt.Y - size, 2 * size, 2 * size);
                    break;
                case TChartMarkerType.Triangle:
                    {
                        TPointF[] s1 = new TPointF[3];
                        s1[0] = new TPointF(pt.X - size, pt.Y + size);
                        s1[1] = new TPointF(pt.X, pt.Y - size);
                        s1[2] = new TPointF(pt.X + size, pt.Y + size);
                        nd.LogicalAnd(relAxis, axis, cPen, cBrush, s1);
                    }
                    break;
                case TChartMarkerType.Circle:
                    {
                        TPointF[] pts = AsyncTagger.EvenSecondDate(pt.X, pt.Y, size, size, 0, 0, Math.PI * 2);
                        nd.EndReply(relAxis, axis, cPen, cBrush, pts);
                    }
                    break;

                case TChartMarkerType.Diamond:
                    {
                        TPointF[] s1 = new TPointF[4];
                        s1[0] = new TPointF(pt.X - size, pt.Y);
                        s1[1] = new TPointF(pt.X, pt.Y + size);
                        s1[2] = new TPointF(pt.X + size, pt.Y);
                        s1[3] = new TPointF(pt.X, pt.Y - size);
                        nd.LogicalAnd(relAxis, axis, cPen, cBrush, s1);
                    }
                    break;
                case TChartMarkerType.Plus:
                    {

                        // Stroke-only shapes still paint a square background with cBrush, which is
                        // null for automatic colors, before drawing their strokes.
                        nd.Invariants(relAxis, axis, cBrush, pt.X - size, pt.Y - size, 2 * size, 2 * size);
                        nd.Percent1(relAxis, axis, cPen, pt.X, pt.Y - size, pt.X, pt.Y + size);
                        nd.Percent1(relAxis, axis, cPen, pt.X - size, pt.Y, pt.X + size, pt.Y);
                    }
                    break;
                case TChartMarkerType.X:
                    {
                        nd.Invariants(relAxis, axis, cBrush, pt.X - size, pt.Y - size, 2 * size, 2 * size);
                        nd.Percent1(relAxis, axis, cPen, pt.X - size, pt.Y - size, pt.X + size, pt.Y + size);
                        nd.Percent1(relAxis, axis, cPen, pt.X + size, pt.Y - size, pt.X - size, pt.Y + size);
                    }
                    break;
                case TChartMarkerType.Star:
                    {
                        nd.Invariants(relAxis, axis, cBrush, pt.X - size, pt.Y - size, 2 * size, 2 * size);
                        nd.Percent1(relAxis, axis, cPen, pt.X, pt.Y - size, pt.X, pt.Y + size);
                        nd.Percent1(relAxis, axis, cPen, pt.X - size, pt.Y - size, pt.X + size, pt.Y + size);
                        nd.Percent1(relAxis, axis, cPen, pt.X + size, pt.Y - size, pt.X - size, pt.Y + size);
                    }
                    break;
                case TChartMarkerType.StandardDeviation:
                    {
                        nd.Percent1(relAxis, axis, cPen, pt.X - size, pt.Y, pt.X + size, pt.Y);
                    }
                    break;
                case TChartMarkerType.DowJones:
                    {
                        nd.Percent1(relAxis, axis, cPen, pt.X, pt.Y, pt.X + size, pt.Y);
                    }
                    break;
            }

        }

        /// <summary>
        /// Resolves marker colors from op and overwrites both references when op has MarkerOptions.
        /// NoForeground and NoBackground give null, meaning that part is not drawn.
        /// </summary>
        private void GetMonitorInfo(int chartIndex, ChartSeriesOptions op, ref TUIPen foreCol, ref TUIBrush backCol)
        {
            if (op != null && op.MarkerOptions != null)
            {
                if (!op.MarkerOptions.NoForeground)
                {
                    if (op.MarkerOptions.AutomaticLineColors)
                    {
                        foreCol = NDCTest2(PartialContent, chartIndex, op.XlsxMode, 1);
                    }
                    else
                    {
                        foreCol = TUIPen.Create(op.MarkerOptions.FgColor);
                    }
                }
                else
                {
                    foreCol = null;
                }

                if (!op.MarkerOptions.NoBackground)
                {
                    if (op.MarkerOptions.AutomaticFillColors)
                    {
                        if (MatchMethod(op.MarkerOptions.MarkerType))
                        {
                            // Automatic fills use the palette shifted by EmitExposers: 8 entries
                            // in palette mode, none in theme mode.
                            backCol = PopOnBigWorks(PartialContent, chartIndex + this.EmitExposers(op.XlsxMode), op.XlsxMode);
                        }
                        else
                        {
                            backCol = null;
                        }
                    }
                    else
                    {
                        backCol = TUISolidBrush.Create(op.MarkerOptions.BgColor);
                    }
                }
                else
                {
                    backCol = null;
                }
            }
        }

        /// <summary>
        /// Index shift that makes marker fills in palette mode match the line colors NDCTest2
        /// gives.
        /// </summary>
        private int EmitExposers(bool xlsxMode)
        {
            if (xlsxMode) return 0;
            return 8;
        }

        /// <summary>
        /// Draws the markers of one series, clipped to the plot rectangle. Series-level pen, brush,
        /// size and shape come from Querystring; a point with its own marker options overrides them
        /// for that point only.
        /// </summary>
        private void GenerateCode(DefaultModel nd, ChartSeries ser, TPointF[] pts, ChartSeriesOptions so, IndexerSpec relAxis, IndexerSpec axis, bool[] mask)
        {
            TUIPen pen = null;
            TUIBrush brush = null;
            SimpleList margin = null;

            nd.RawContent.EnableMenuItem();
            try
            {
                nd.RawContent.TestToList(nd.LineEnd);
                double markerSize;
                TChartMarkerType marker;
                Querystring(ser, so, out pen, out brush, out markerSize, out marker, out margin);

                for (int i = 0; i < pts.Length; i++)
                {
                    if (mask != null)
                    {
                        // Masked points, which were not plotted, get no marker.
                        if (mask[i]) continue;
                    }

                    TUIPen tmpOp = pen;
                    TUIBrush tmpBr = brush;
                    double tmpMarkerSize = markerSize;
                    TChartMarkerType tmpMarker = marker;

                    if (SafeGetValue(ser.Options[i]))
                    {
                        this.GetMonitorInfo(ser.SeriesNumber, ser.Options[i], ref tmpOp, ref tmpBr);
                        tmpMarkerSize = ser.Options[i].MarkerOptions.MarkerSize;
                        tmpMarker = ser.Options[i].MarkerOptions.MarkerType;
                    }
                    try
                    {
                        SaveToDisk(nd, pts[i], tmpMarkerSize, margin, tmpMarker, tmpOp, tmpBr, relAxis, axis);					
                    }
                    finally
                    {
                        // Only per-point objects are disposed here. The series objects are
                        // disposed once in the outer finally.
                        if (tmpOp != null && tmpOp != pen) tmpOp.Dispose();
                        if (tmpBr != null && tmpBr != brush) tmpBr.Dispose();
                    }
                }
            }
            finally
            {
                if (pen != null) pen.Dispose();
                if (brush != null) brush.Dispose();
                if (margin != null) margin.Dispose();
                nd.RawContent.SetAttributes();
            }
        }

        /// <summary>
        /// Works out the series-level marker. It reads the series entry at -1 first and falls back
        /// to the chart-level imgo when that has no marker options.
        /// </summary>
        internal void Querystring(ChartSeries ims, ChartSeriesOptions imgo, out TUIPen pen, out TUIBrush brush, out double markerSize, out TChartMarkerType marker, out SimpleList margin)
        {
            margin = null;
                    
            ChartSeriesOptions sop = ims.Options[-1];
            bool onlyCSop = true;
            if (sop == null || sop.MarkerOptions == null)
            { //for some reason, sometimes microsoft excel reports the marker as only on the chart options, except for custom markers. 
                sop = imgo;
                onlyCSop = false;
            }

            pen = null;
            brush = null;
            markerSize = 100;
            marker = TestEditRed(ims.SeriesNumber);

            // With no marker options anywhere, the marker is drawn with palette colors and the
            // shape from TestEditRed.
            if (sop == null || sop.MarkerOptions == null)
            {
                bool grayed = false;
                pen = NDCTest2(PartialContent, ims.SeriesNumber, grayed, 1);
                if (MatchMethod(marker))
                {
                    brush = PopOnBigWorks(PartialContent, ims.SeriesNumber + this.EmitExposers(grayed), grayed);
                }
            }
            else
            {
                if (sop.ExtraOptions != null)
                {
                    margin = new SimpleList();
                    TUIImageAttributes ia = null;
                    try
                    {
                        TShapeProperties sd = new TShapeProperties();
                        sd.ShapeOptions = sop.ExtraOptions;
                        // A picture fill in the extra options becomes an image marker, scaled by
                        // ShuttingDown. The method then returns with pen and brush still null.
                        margin.LazyTables = IsDirty(PartialContent, sd, TFillType.Picture, out ia, out margin.EpochPosition, out margin.Cattrs, 1);

                        if (margin.LazyTables != null)
                        {
                            margin.Cattrs *= this.ShuttingDown;
                            margin.EpochPosition *= this.ShuttingDown;
                            return;
                        }
                        else
                        {
                            margin.Dispose();
                            margin = null;
                        }
                    }
                    finally
                    {
                        if (ia != null) ia.Dispose();
                    }

                }

                markerSize = sop.MarkerOptions.MarkerSize;
                if (!sop.MarkerOptions.AutomaticShape)
                {
                    // An explicit shape is used when it came from the series entry, or when its
                    // type value is 0.
                    if (onlyCSop || (int)sop.MarkerOptions.MarkerType == 0)
                    { //workaround for excel versions earlier than 2007.
                        marker = sop.MarkerOptions.MarkerType;
                    }
                }
                GetMonitorInfo(ims.SeriesNumber, sop, ref pen, ref brush);
            }
        }

        /// <summary>
        /// Copy of arr from start to end inclusive: start 2, end 4 gives three points. The array is
        /// returned as it is only when start is 0 and end equals its length.
        /// </summary>
        private static TPointF[] IListIndexOf(TPointF[] arr, int start, int end)
        {
            if (start == 0 && end == arr.Length) return arr;

            TPointF[] arr1 = new TPointF[end - start + 1];
            Array.Copy(arr, start, arr1, 0, arr1.Length);
            return arr1;
        }

        /// <summary>
        /// Draws points orsm to orem as one line. Smoothed lines become a curve array holding each
        /// point followed by two control points, size*3-2 entries in all: four points give ten
        /// entries.
        /// </summary>
        private static void WithOne(DefaultModel nd, TUIPen pen, TPointF[] pTls, bool[] cacheRange, int orsm, int orem, ChartSeriesOptions cm, IndexerSpec relAxis, IndexerSpec axis)
        {
            int size = orem - orsm + 1;
            if (cm != null && cm.MiscOptions != null && cm.MiscOptions.SmoothedLines && pTls.Length > 2)
            {
                TPointF[] control = new TPointF[size * 3 - 2];
                for (int i = orsm; i <= orem; i++)
                {
                    TestMySql51(control, pTls, cacheRange, i, i - orsm);
                }
                nd.EndReply(relAxis, axis, pen, null, control);
            }
            else
            {
                // Unsmoothed spans shorter than the whole array are copied out first.
                if (orsm != 0 || orem != pTls.Length - 1) pTls = IListIndexOf(pTls, orsm, orem);
                nd.LoadDbiStream(relAxis, axis, pen, pTls);
            }
        }

        /// <summary>
        /// Fills the entry for point i and the two control points toward i+1. Each control point is
        /// offset along the chord of the neighbouring points, normally by a sixth of that chord, or
        /// a third at either end.
        /// </summary>
        private static void TestMySql51(TPointF[] control, TPointF[] pTls, bool[] cacheRange, int i, int j)
        {
            double dv = GetClassLayout(pTls, cacheRange, i, i + 1);
            double sv = GetClassLayout(pTls, cacheRange, i - 1, i + 1);
            double tv = GetClassLayout(pTls, cacheRange, i, i + 2);

            control[j * 3] = pTls[i];

            double t0 = 1, t1 = 1;
            // A gap next to the segment (distance 0) collapses the controls onto the points, so
            // the segment is straight.
            if (sv == 0 || tv == 0)
            {
                t0 = 0;
                t1 = 0;
            }
            else if (sv / 6 <= dv / 2 && tv / 6 <= dv / 2)
            {
                t0 = (i <= 0 ? 1.0 / 3.0 : 1.0 / 6.0);
                t1 = (i >= pTls.Length - 2 ? 1.0 / 3.0 : 1.0 / 6.0);
            }
            else if (sv / 6 > dv / 2 && tv / 6 > dv / 2)
            {
                t0 = dv / 2 / sv;
                t1 = dv / 2 / tv;
            }
            else if (sv / 6 > dv / 2)
            {
                t0 = dv / 2 / sv;
                t1 = dv / 2 / tv * (tv / sv);
            }
            else
            {
                t0 = dv / 2 / sv * (sv / tv);
                t1 = dv / 2 / tv;
            }


            WithTimeout(control, j * 3 + 1, VisitNewLine(pTls, i, i + 1, i - 1, t0));
            WithTimeout(control, j * 3 + 2, VisitNewLine(pTls, i + 1, i, i + 2, t1));
        }

        private static void WithTimeout(TPointF[] control, int index, TPointF value)
        {
            // The last point has no following segment; its control slots fall outside the array
            // and are dropped.
            if (index < 0) return;
            if (index > control.Length - 1) return;
            control[index] = value;
        }

        /// <summary>
        /// Returns pts[i0] moved by f times the vector from pts[i2] to pts[i1]. Indexes past either
        /// end are clamped to the end point.
        /// </summary>
        private static TPointF VisitNewLine(TPointF[] pts, int i0, int i1, int i2, double f)
        {
            TPointF p0 = ReplaceChar4(pts, i0);
            TPointF p1 = ReplaceChar4(pts, i1);
            TPointF p2 = ReplaceChar4(pts, i2);

            double dX = (p1.X - p2.X) * f;
            double dY = (p1.Y - p2.Y) * f;
            p0.X += dX;
            p0.Y += dY;
            return p0;
        }

        private static TPointF ReplaceChar4(TPointF[] pts, int i)
        {
            if (i < 0) i = 0;
            if (i > pts.Length - 1) i = pts.Length - 1;
            return pts[i];
        }


        /// <summary>
        /// Distance between two points, with indexes clamped to the array. It returns 0 when either
        /// point is a not-plotted gap, which straightens the curve next to it.
        /// </summary>
        private static double GetClassLayout(TPointF[] pts, bool[] cache, int i1, int i2)
        {
            if (i1 < 0) i1 = 0;
            if (i2 < 0) i2 = 0;
            if (i1 > pts.Length - 1) i1 = pts.Length - 1;
            if (i2 > pts.Length - 1) i2 = pts.Length - 1;
            if (cache != null)
            {
                if (cache[i1] || cache[i2]) return 0;
            }
            return Math.Sqrt(Math.Pow(pts[i1].X - pts[i2].X, 2) + Math.Pow(pts[i1].Y - pts[i2].Y, 2));
        }

        /// <summary>
        /// Draws a drop line from every point straight down or up to axisAlias, the pixel row of
        /// the cross value.
        /// </summary>
        private void CreateDatabase(DefaultModel nd, TPointF[] pts, TChartDropBars cDb, IndexerSpec relAxis, IndexerSpec axis, double axisAlias)
        {
            if (cDb.DropLines == null) return;
            using (TUIPen pen = BindBlob(cDb.DropLines, null, Colors.Black))
            {
                for (int i = 0; i < pts.Length; i++)
                {
                    nd.Percent1(relAxis, axis, pen, pts[i].X, pts[i].Y, pts[i].X, axisAlias);
                }
            }
        }

        /// <summary>
        /// Draws one series line between stacked bars when the chart defines series lines.
        /// </summary>
        private void IsCharacter(DefaultModel nd, TPointF p0, TPointF p1, ChartLineOptions cDl, IndexerSpec relAxis, IndexerSpec axis)
        {
            if (cDl == null) return;

            using (TUIPen pen = BindBlob(cDl, null, Colors.Black))
            {
                nd.Percent1(relAxis, axis, pen, p0.X, p0.Y, p1.X, p1.Y);
            }
        }

        /// <summary>
        /// Starts v as a copy of p. A shorter v is extended with p's extra points; existing entries
        /// are kept.
        /// </summary>
        private static void SetDropDups(ref TPointF[] v, TPointF[] p)
        {
            if (v == null)
            {
                v = (TPointF[])p.Clone();
                return;
            }

            if (v.Length < p.Length)
            {
                TPointF[] n = new TPointF[p.Length];
                Array.Copy(v, 0, n, 0, v.Length);
                Array.Copy(p, v.Length, n, v.Length, p.Length - v.Length);
                v = n;
            }
        }


        /// <summary>
        /// Collects, per category, the highest and lowest points across the line series of one
        /// axis, for hi-lo lines. RegisterSingle keeps the smallest Y (highest on screen) and
        /// RoomsPerFloor the largest.
        /// </summary>
        private void NameContains(TPointF[] pts, Resource i, bool[] mask, TChartDropBars cDb)
        {
            if (pts == null || pts.Length == 0) return;
            if (i.VisualBuffer == null)
            {
                // VisualBuffer marks categories that have no real point yet. It starts from the
                // not-plotted mask, so the first real value replaces the copied placeholder.
                if (mask == null) i.VisualBuffer = new bool[pts.Length];
                else i.VisualBuffer = (bool[])mask.Clone();
            }

            SetDropDups(ref i.RoomsPerFloor, pts);
            SetDropDups(ref i.RegisterSingle, pts);


            if (mask != null && i.VisualBuffer.Length < mask.Length)
            {
                bool[] n = new bool[mask.Length];
                Array.Copy(i.VisualBuffer, 0, n, 0, i.VisualBuffer.Length);
                i.VisualBuffer = n;
            }

            if (i.VisualBuffer.Length < pts.Length)
            {
                bool[] n = new bool[pts.Length];
                Array.Copy(i.VisualBuffer, 0, n, 0, i.VisualBuffer.Length);
                i.VisualBuffer = n;
            }
            i.OriginalPath = cDb;

            for (int j = 0; j < pts.Length; j++)
            {
                if (mask != null)
                    if (mask[j])
                        continue;

                // A flagged category takes the point unconditionally; otherwise the point must
                // beat the stored extreme.
                if (i.VisualBuffer[j] || pts[j].Y < i.RegisterSingle[j].Y)
                {
                    i.RegisterSingle[j].Y = pts[j].Y;
                    i.RegisterSingle[j].X = pts[j].X;
                }
                if (i.VisualBuffer[j] || pts[j].Y > i.RoomsPerFloor[j].Y)
                {
                    i.RoomsPerFloor[j].Y = pts[j].Y;
                    i.RoomsPerFloor[j].X = pts[j].X;
                }

                i.VisualBuffer[j] = false;
            }
        }

        /// <summary>
        /// Draws a hi-lo line per category between the collected extremes. Categories that never
        /// got a value are skipped, and arrays of different lengths draw nothing.
        /// </summary>
        private void EnableAsync(DefaultModel nd, Resource i, IndexerSpec relAxis, IndexerSpec axis)
        {
            if (i.OriginalPath == null || i.OriginalPath.HiLoLines == null) return;
            if (i.RegisterSingle.Length != i.RoomsPerFloor.Length) return;
            if (i.RegisterSingle.Length != i.VisualBuffer.Length) return;

            using (TUIPen pen = BindBlob(i.OriginalPath.HiLoLines, null, Colors.Black))
            {
                for (int j = 0; j < i.RoomsPerFloor.Length; j++)
                {
                    if (i.VisualBuffer[j]) continue;
                    nd.Percent1(relAxis, axis, pen, i.RegisterSingle[j].X, i.RegisterSingle[j].Y, i.RoomsPerFloor[j].X, i.RoomsPerFloor[j].Y);
                }
            }
        }
        /// <summary>
        /// Draws up/down bars between the first and the last series of the axis for each category.
        /// </summary>
        private void ReadNextNoSeek(DefaultModel nd, Resource i, IndexerSpec relAxis, IndexerSpec axis)
        {
            if (i.OriginalPath == null) return;
            if (i.EcinfoSize == null || i.StatementRole == null) return;
            for (int j = 0; j < i.EcinfoSize.Length; j++)
            {
                if (i.D2sLookupY != null)
                    if (i.D2sLookupY[j]) continue;

                if (j >= i.StatementRole.Length) return;
                // Screen Y grows downward, so a first point lower than the last means the values
                // rose, and the up bar is used.
                bool d1d0 = i.EcinfoSize[j].Y > i.StatementRole[j].Y;

                TChartOneDropBar oDb = d1d0 ? i.OriginalPath.UpBar : i.OriginalPath.DownBar;
                if (oDb != null)
                {
                    // Half width from the category spacing and the gap: spacing 60 with gap 150
                    // gives 60/2.5/2 = 12.
                    double hw = i.FnDo11 / (1 + oDb.GapWidth / 100.0) / 2;
                    TUIRectangle r = TUIRectangle.FromLTRB(i.EcinfoSize[j].X - hw, Math.Min(i.EcinfoSize[j].Y, i.StatementRole[j].Y), i.StatementRole[j].X + hw, Math.Max(i.EcinfoSize[j].Y, i.StatementRole[j].Y));
                    using (TUIPen pen = BindBlob(oDb.Frame.LineOptions, oDb.Frame.ExtraOptions, Colors.Black))
                    using (TUIBrush brush = GetBrushOfSeries(nd.RawContent, PartialContent, r, oDb.Frame.FillOptions, oDb.Frame.ExtraOptions))
                    {
                        nd.JTokenWriter(relAxis, axis, pen, brush, r.X, r.Y, r.Width, r.Height);
                    }
                }
            }
        }

        /// <summary>
        /// Places a data label for a line, area or scatter point. nonStacked is the area flag from
        /// HasExplicit and false for scatter.
        /// </summary>
        private static void MatchStringXml(TDeferredAction fa, TPointF pos, TUIRectangle axis, TUIRectangle actualRectangle, bool nonStacked, double valueAbs, bool relAxisReversed, bool reverseOrder)
        {
            TDataLabelPosition pos1 = fa.Field2.LabelOptions.Position;
            if (nonStacked && pos1 == TDataLabelPosition.Auto) pos1 = TDataLabelPosition.Center;
            double dir = relAxisReversed ? -1 : 1;
            double dir2 = reverseOrder ? -1 : 1;

            switch (pos1)
            {
                case TDataLabelPosition.Any:
                    PlaceBeside(fa, pos, relAxisReversed, dir);
                    if (DatabaseSchema.ReplaceImpl(axis, actualRectangle, fa, false, dir, dir2)) return;
                    fa.NextInLML = DatabaseSchema.GetModuleName(axis, fa.Field2);
                    break;

                case TDataLabelPosition.Center:
                    // On areas, Center moves the label down by half the value's pixel height, into
                    // the filled band. On lines it stays at the point.
                    double d2val = nonStacked ? valueAbs : 0;
                    fa.NextInLML = new TUIRectangle(pos.X, pos.Y + d2val / 2, 0, 0);
                    fa.IoDispatcher = SortByBuilder.ResourceHash;
                    fa.TextLine = TypeOfPattern.NButton;
                    break;

                case TDataLabelPosition.Above:
                    fa.NextInLML = new TUIRectangle(pos.X, pos.Y - 5, 0, 0);
                    fa.IoDispatcher = SortByBuilder.ResourceHash;
                    fa.TextLine = TypeOfPattern.Acquire;
                    break;

                case TDataLabelPosition.Below:
                    fa.NextInLML = new TUIRectangle(pos.X, pos.Y + 5, 0, 0);
                    fa.IoDispatcher = SortByBuilder.ResourceHash;
                    fa.TextLine = TypeOfPattern.CharsUsed;
                    break;

                case TDataLabelPosition.Left:
                    fa.NextInLML = new TUIRectangle(pos.X - 5, pos.Y, 0, 0);
                    fa.IoDispatcher = SortByBuilder.OldPosition;
                    fa.TextLine = TypeOfPattern.NButton;
                    break;

                case TDataLabelPosition.Right:
                    fa.NextInLML = new TUIRectangle(pos.X + 5, pos.Y, 0, 0);
                    fa.IoDispatcher = SortByBuilder.ReportErrors;
                    fa.TextLine = TypeOfPattern.NButton;
                    break;

                default:
                    // Auto on lines and scatter, and any position not listed, go beside the point.
                    PlaceBeside(fa, pos, relAxisReversed, dir);
                    break;

            }
        }

        private static void PlaceBeside(TDeferredAction fa, TPointF pos, bool relAxisReversed, double dir)
        {
            // 5 pixels to the right, or to the left with the alignment swapped when the opposite
            // axis is reversed.
            fa.NextInLML = new TUIRectangle(pos.X + 5 * dir, pos.Y, 0, 0);
            if (relAxisReversed)
            {
                fa.IoDispatcher = SortByBuilder.OldPosition;
            }
            else
            {
                fa.IoDispatcher = SortByBuilder.ReportErrors;
            }
            fa.TextLine = TypeOfPattern.NButton;
        }

        /// <summary>
        /// Draws one line or area series. It computes screen points, places labels and draws the
        /// outline or fill, then updates the stacking, drop-bar and marker state shared with the
        /// other series.
        /// </summary>
        private void HasExplicit(ExcelChart cht, ChartSeries s, DefaultModel nd, TUIRectangle actualRectangle, TAreaLineChartOptions co, IndexerSpec relAxis, IndexerSpec axis, bool isArea, int dataLen, double[] hiLoSoFar, ref TPointF[] poin2D, PartialFactory resolver, Resource ic, bool isFirst, bool isLast, CultureInfoDTO languageProfile, ref object[] cats)
        {
            if (s == null || s.DataValues == null) return;

            Model3 m3 = null;
            if (relAxis.SourceSpanVar)
            {
                // All series of the group use the first series' categories through the shared
                // cats.
                if (cats == null) cats = s.CategoriesValues;
                m3 = new Model3(PartialContent);
                // When the categories cannot be used as dates on a forced date axis, the axis
                // leaves date mode. This changes relAxis for later series and for label drawing
                // too.
                if (cats == null || (!m3.GetStatusAsync(s, relAxis.VerBuild, cats) && relAxis.ArrayOfArrays))
                {
                    relAxis.SourceSpanVar = false;
                    m3 = null;
                }
            }

            double width = actualRectangle.Width;
            double height = actualRectangle.Height;


            int realSeriesCount = GetMemberMap(relAxis);

            int add = isArea ? 1 : 0;
            int extraPoints = 0;
            // A stacked area over a previous one needs room for the previous outline reversed:
            // dataLen + 2 + (dataLen - 2) = 2*dataLen points.
            if (isArea && co.StackedMode != TStackedMode.None && poin2D != null) extraPoints = dataLen - 2;

            bool[] cache = null;
            TPointF[] pts = new TPointF[dataLen + add * 2 + extraPoints];
            int preDataLength = 0;

            double min = actualRectangle.Bottom;
            double max = actualRectangle.Top;
            bool o2D = false;

            // Spacing between points. A width of 300 with 3 points between categories gives 100,
            // putting points at 50, 150 and 250.
            double d2sum = width / (dataLen - (1 - realSeriesCount));
            // Empty cells get special handling only for unstacked lines; areas and stacked lines
            // plot empty cells as zero.
            bool handleEmpty = !isArea && co.StackedMode == TStackedMode.None;
            for (int i1 = 0; i1 < dataLen; i1++)
            {
                int index;
                if (m3 != null) index = m3.ResolveTypeId(i1);
                else index = preDataLength;

                double valueAbs = 0;
                if (i1 < s.DataValues.Length)
                {
                    if (handleEmpty && TimerElapsed(s.DataValues[i1]))
                    {
                        // An #N/A point is left out without keeping its slot, so the line runs
                        // straight to the next point.
                        continue; //we want to exclude this point from the graph
                    }
                    if (handleEmpty && s.DataValues[i1] == null)
                    {
                        TPlotEmptyCells pec = cht.PlotEmptyCells;
                        switch (pec)
                        {
                            case TPlotEmptyCells.NotPlotted:
                                if (cache == null) cache = new bool[pts.Length];
                                // A not-plotted cell keeps its slot but is flagged, leaving a gap
                                // in the line.
                                cache[index] = true;
                                preDataLength++;
                                continue; //we skip this, so it wont be plotted, but the loops will add a 0 in the positions.

                            case TPlotEmptyCells.Zero: //to be processed below.
                                break;

                            case TPlotEmptyCells.Interpolated: //this should be ignored (was processed when formatted the series).
                                continue;
                        }

                    }
                    if (s.DataValues[i1] is double)
                    {
                        valueAbs = Convert.ToDouble(s.DataValues[i1], CultureInfo.CurrentCulture);
                    }
                }
                else
                {
                    if (handleEmpty)
                    {
                        TPlotEmptyCells pec = cht.PlotEmptyCells;
                        switch (pec)
                        {
                            case TPlotEmptyCells.NotPlotted:
                                if (cache == null) cache = new bool[pts.Length];
                                cache[index] = true;
                                preDataLength++;
                                continue; //we skip this, so it wont be plotted, but the loops will add a 0 in the positions.
                            case TPlotEmptyCells.Zero: //to be processed below.
                                break;
                            case TPlotEmptyCells.Interpolated: //not plotted should be ignored here, since this loop has already extrapolated points.
                                continue;
                        }
                    }
                }

                double[] loHi = hiLoSoFar;

                double alreadyDone = loHi == null ? 0 : loHi[i1];

                // Pixels from the top, less what lower stacked series took: height 200, range 0 to
                // 100 and value 25 give 150.
                double d2val = (axis.OnPrepared - valueAbs) * height / (axis.OnPrepared - axis.HmacSha256) - alreadyDone;

                if (relAxis.SourceSpanVar)
                {
                    // On a date axis a point without a numeric category is dropped without keeping
                    // a slot.
                    if (cats == null || !(cats[i1] is double)) continue;
                    double sCatVal = m3.CreateDataDto((double)cats[i1], relAxis.VerBuild);
                    if (m3.NullableDate > 0) pts[index].X = GetBitmap(actualRectangle.Left, relAxis, m3, width, realSeriesCount, ref d2sum, sCatVal);
                    else pts[index].X = (actualRectangle.Left + actualRectangle.Right) / 2;
                }
                else
                {
                    pts[index].X = actualRectangle.Left + (i1 + (double)realSeriesCount / 2) * d2sum;
                }
                pts[index].Y = actualRectangle.Top + d2val;


                TDeferredAction fa = null;
                bool customLabel = false;
                if (resolver != null)
                {
                    fa = resolver[i1];
                    customLabel = !(fa == null);
                    if (!customLabel)
                        fa = resolver[-1];
                    if (fa != null && !fa.Field2.LabelOptions.Deleted)
                    {
                        if (customLabel)
                        {
                            MatchStringXml(fa, pts[index], nd.LineEnd, actualRectangle, isArea, valueAbs * height / (axis.OnPrepared - axis.HmacSha256), relAxis.OtherEntries, axis.OtherEntries);
                            fa.ActiveObjects = relAxis;
                            fa.CommitTimeout = axis;
                        }
                        else
                        {
                            TDeferredAction custom = new TDeferredAction(TUIRectangle.Empty, fa.Field2, 0);
                            MatchStringXml(custom, pts[index], nd.LineEnd, actualRectangle, isArea, valueAbs * height / (axis.OnPrepared - axis.HmacSha256), relAxis.OtherEntries, axis.OtherEntries);
                            resolver.Mixins(i1, custom);
                            custom.ActiveObjects = relAxis;
                            custom.CommitTimeout = axis;
                        }
                    }
                }
                if (pts[index].Y < min) min = pts[index].Y;
                if (pts[index].Y > max) max = pts[index].Y;

                preDataLength++;
                if (loHi != null)
                {
                    loHi[i1] += valueAbs * height / (axis.OnPrepared - axis.HmacSha256);
                }
                if (TestInt64Shell(s.Options[i1]))
                {
                    o2D = true;
                }
            }
            if (preDataLength < pts.Length)
            {
                // Lines are cut to the points actually kept.
                if (!isArea)
                {
                    TPointF[] pts2 = new TPointF[preDataLength];
                    Array.Copy(pts, pts2, pts2.Length);
                    pts = pts2;
                }
                else
                {
                    // Areas fill the unused data slots with the last kept point so the polygon
                    // still closes.
                    for (int k = preDataLength; k < dataLen; k++)
                    {
                        int j = (preDataLength <= 0 ? 0 : preDataLength - 1);
                        pts[k] = pts[j];
                    }
                }
            }

            // Areas request reverse-palette mode, so their default outline is black; lines get
            // palette pens.
            using (TUIPen pen = FromBinder(co, co.SeriesOptions, s.Options[-1], null, s.SeriesNumber, isArea))
            {
                if (isArea)
                {
                    if (co.StackedMode != TStackedMode.None && poin2D != null)
                    {
                        for (int i1 = dataLen - 1; i1 >= 0; i1--)
                        {
                            // Appends the previous series' outline in reverse so the fill covers
                            // only the band between the two series.
                            pts[dataLen + dataLen - 1 - i1].X = poin2D[i1].X;
                            pts[dataLen + dataLen - 1 - i1].Y = poin2D[i1].Y;
                            if (poin2D[i1].Y < min) min = poin2D[i1].Y;
                            if (poin2D[i1].Y > max) max = poin2D[i1].Y;
                        }
                    }
                    else
                    {
                        double hw = axis.IsAdded;

                        // Otherwise the shape closes along the cross-value line, from the right
                        // end back to the left.
                        pts[dataLen].X = actualRectangle.Right - realSeriesCount * d2sum / 2;
                        pts[dataLen].Y = actualRectangle.Top + (axis.OnPrepared - hw) * height / (axis.OnPrepared - axis.HmacSha256);
                        pts[dataLen + 1].X = actualRectangle.Left + realSeriesCount * d2sum / 2;
                        pts[dataLen + 1].Y = pts[dataLen].Y;
                        if (pts[dataLen].Y < min) min = pts[dataLen].Y;
                        if (pts[dataLen].Y > max) max = pts[dataLen].Y;
                    }

                    // Keeps this outline for the next stacked area in the group.
                    poin2D = pts; //a copy has already been made for pts.

                    TUIRectangle fillRect = actualRectangle;
                    // The fill brush is fitted to the vertical span the shape actually covers.
                    if (min < max) fillRect = new TUIRectangle(actualRectangle.Left, min, actualRectangle.Width, max - min);
                    using (TUIBrush brush = GetShortName(nd.RawContent, PartialContent, fillRect, co, co.SeriesOptions, s.Options[-1], null, s.SeriesNumber))
                        nd.LogicalAnd(relAxis, axis, pen, brush, pts);
                }
                else
                {
                    TestQtz259Lw(s, nd, co, relAxis, axis, isArea, pen, pts, cache, o2D, m3);

                    // Markers are queued and drawn after all series by InferWithType.
                    languageProfile.ShowNodes(new ActionBehavior(s, pts, co.SeriesOptions, relAxis, axis));
                }
            }

            if (co != null && co.DropBars != null)
            {
                // Drop lines run down to the cross-value row.
                CreateDatabase(nd, pts, co.DropBars, relAxis, axis, actualRectangle.Top + (axis.OnPrepared - axis.IsAdded) * height / (axis.OnPrepared - axis.HmacSha256));
                if (ic != null)
                {
                    NameContains(pts, ic, cache, co.DropBars);
                }
                if (ic != null)
                {
                    ic.FnDo11 = d2sum;
                    // The first and last series of the axis supply the ends of the up/down bars,
                    // and the spacing sets their width.
                    if (isFirst) ic.EcinfoSize = (TPointF[])pts.Clone();
                    if (isLast) ic.StatementRole = (TPointF[])pts.Clone();
                    if (cache != null)
                    {
                        if (isFirst || isLast)
                        {
                            if (ic.D2sLookupY == null)
                                ic.D2sLookupY = (bool[])cache.Clone();
                            else
                            {
                                // Not-plotted flags of the first and last series are merged, so a
                                // gap in either removes that up/down bar.
                                for (int i = 0; i < Math.Min(ic.D2sLookupY.Length, cache.Length); i++)
                                    if (cache[i]) ic.D2sLookupY[i] = true;
                            }
                        }
                    }
                }

            }
        }
        /// <summary>
        /// X position on a date axis. The width is shared between the date span and istage extra
        /// slots; serDist is reset to the width of those slots and the point sits half of them in
        /// from left.
        /// </summary>
        private static double GetBitmap(double left, IndexerSpec exp, Model3 m3, double sizeInPixels, int istage, ref double serDist, double d2CatVal)
        {
            double numCats = istage * Model3.ConsAddsAtEnd(exp.VerBuild);
            double d2PerDef = sizeInPixels / (m3.NullableDate + numCats);
            serDist = d2PerDef * numCats;
            return left + (d2CatVal - m3.Expand + numCats / 2) * d2PerDef;
        }

        /// <summary>
        /// 1 when values lie between categories or the axis has no range options, 0 when they sit
        /// on tick marks. The result is the number of extra slots added to category spacing.
        /// </summary>
        private static int GetMemberMap(IndexerSpec axis)
        {
            bool addOne = false;
            if (axis.Suffix != null && !axis.Suffix.ValueAxisBetweenCategories)
            {
                addOne = true;
            }
            int realSeriesCount = addOne ? 0 : 1;
            return realSeriesCount;
        }

        /// <summary>
        /// Draws the line for a series. Without per-point line formats or gaps it is one call;
        /// otherwise it goes segment by segment.
        /// </summary>
        private void TestQtz259Lw(ChartSeries ss, DefaultModel nd, TChartOptions cso, IndexerSpec relAxis, IndexerSpec axis, bool isArea, TUIPen pen, TPointF[] pointToRead, bool[] cache, bool forceOne, Model3 m3)
        {
            ChartSeriesOptions so = GetMiscOps(cso.SeriesOptions, ss.Options, ss.SeriesNumber);

            if (!forceOne && cache == null)
            {
                WithOne(nd, pen, pointToRead, cache, 0, pointToRead.Length - 1, so, axis, relAxis);
                return;
            }

            int i = 0;
            while (i < pointToRead.Length - 1)
            {
                int next = i + 1;
                if (cache != null)
                {
                    // Segments touching a not-plotted point are skipped, leaving a gap.
                    if (cache[i] || cache[next])
                    {
                        i++;
                        continue;
                    }
                }

                TUIPen solidPen = pen;
                // A segment takes the line format of the point it ends at.
                if (TestInt64Shell(ss.Options[i + 1]))
                {
                    solidPen = FromBinder(cso, cso.SeriesOptions, ss.Options[-1], ss.Options[i + 1], ss.SeriesNumber, isArea);
                }
                try
                {
                    WithOne(nd, solidPen, pointToRead, cache, i, next, so, axis, relAxis);
                }
                finally
                {
                    if (solidPen != null && solidPen != pen) solidPen.Dispose();
                }
                i = next;
            }
        }

        /// <summary>
        /// Draws one scatter series by mapping x from the categories and y from the values
        /// linearly. An axis with an empty or reversed range draws nothing.
        /// </summary>
        private void SetMaxScan(ExcelChart cht, ChartSeries s, DefaultModel nd, TUIRectangle actualRectangle, TScatterChartOptions co, IndexerSpec xAx, IndexerSpec yAx, PartialFactory resolver, CultureInfoDTO languageProfile)
        {
            if (s == null || s.DataValues == null || s.CategoriesValues == null) return;

            double min = yAx.HmacSha256;
            double max = yAx.OnPrepared;

            double xmin = xAx.HmacSha256;
            double xmax = xAx.OnPrepared;


            if (yAx.OnPrepared <= yAx.HmacSha256) return;
            if (xAx.OnPrepared <= xAx.HmacSha256) return;

            double width = actualRectangle.Width;
            double height = actualRectangle.Height;
            double top = actualRectangle.Top;
            double left = actualRectangle.Left;

            using (TUIPen pen = FromBinder(co, co.SeriesOptions, s.Options[-1], null, s.SeriesNumber, false))
            {
                TPointF[] pts = new TPointF[Math.Min(s.DataValues.Length, s.CategoriesValues.Length)];
                bool o2D = false;

                int preDataLength = 0;
                bool[] cache = null;
                for (int i1 = 0; i1 < pts.Length; i1++)
                {
                    // #N/A points are dropped without keeping a slot.
                    if (TimerElapsed(s.DataValues[i1])) continue;
                    if (s.DataValues[i1] == null || s.CategoriesValues[i1] == null)
                    {
                        switch (cht.PlotEmptyCells)
                        {
                            // Missing x or y is dropped for Interpolated, and kept as a gap for
                            // NotPlotted; any other setting plots it as 0.
                            case TPlotEmptyCells.Interpolated: continue;
                            case TPlotEmptyCells.NotPlotted:
                                if (cache == null) cache = new bool[pts.Length];
                                cache[preDataLength] = true;
                                preDataLength++;
                                continue;
                        }
                    }
                    double xval = 0;
                    if (s.CategoriesValues[i1] is double)
                    {
                        xval = Convert.ToDouble(s.CategoriesValues[i1], CultureInfo.CurrentCulture);
                    }
                    double val = 0;
                    if (s.DataValues[i1] is double)
                    {
                        val = Convert.ToDouble(s.DataValues[i1], CultureInfo.CurrentCulture);
                    }

                    // Linear map: x range 0 to 10 over a width of 200 puts x = 5 at left + 100.
                    pts[preDataLength].X = left + (xval - xmin) * width / (xmax - xmin);
                    pts[preDataLength].Y = top + (max - val) * height / (max - min);

                    if (resolver != null)
                    {
                        TDeferredAction dl = resolver[i1];
                        bool customLabel = !(dl == null);
                        if (!customLabel)
                            dl = resolver[-1];
                        if (dl != null && !dl.Field2.LabelOptions.Deleted)
                        {
                            if (customLabel)
                            {
                                MatchStringXml(dl, pts[preDataLength], nd.LineEnd, actualRectangle, false, 0, xAx.OtherEntries, yAx.OtherEntries);
                            }
                            else
                            {
                                TDeferredAction custom = new TDeferredAction(TUIRectangle.Empty, dl.Field2, 0);
                                MatchStringXml(custom, pts[preDataLength], nd.LineEnd, actualRectangle, false, 0, xAx.OtherEntries, yAx.OtherEntries);
                                resolver.Mixins(i1, custom);
                            }
                        }
                    }
                    preDataLength++;

                    if (TestInt64Shell(s.Options[i1]))
                    {
                        o2D = true;
                    }
                }

                if (preDataLength < pts.Length)
                {
                    TPointF[] pts2 = new TPointF[preDataLength];
                    Array.Copy(pts, pts2, pts2.Length);
                    pts = pts2;
                }

                TestQtz259Lw(s, nd, co, xAx, yAx, false, pen, pts, cache, o2D, new Model3(null));

                languageProfile.ShowNodes(new ActionBehavior(s, pts, co.SeriesOptions, xAx, yAx));
            }
        }

        /// <summary>
        /// True only for the #N/A error value.
        /// </summary>
        private static bool TimerElapsed(object o)
        {
            return (o is TFlxFormulaErrorValue && (TFlxFormulaErrorValue)o == TFlxFormulaErrorValue.ErrNA);
        }

        /// <summary>
        /// Builds the outline of a pie slice or donut segment in the same layout as the curve
        /// arrays WithOne builds, where each straight edge is an end point followed by two control
        /// points equal to its ends.
        /// </summary>
        internal static TPointF[] AnalyzeLambda(double cx, double cy, double outerRx, double outerRy, double innerRx, double innerRy, double startAngle, double endAngle)
        {
            TPointF[] outer = AsyncTagger.EvenSecondDate(cx, cy, outerRx, outerRy, 0, startAngle, endAngle);

            if (innerRx == 0 && innerRy == 0)
            {
                // Slice: centre, a straight edge to the arc start, the arc, then a straight edge
                // back to the centre. The array holds six more points than the arc.
                TPointF[] ptr = new TPointF[outer.Length + 6];
                Array.Copy(outer, 0, ptr, 3, outer.Length);
                ptr[0] = new TPointF(cx, cy);
                ptr[1] = ptr[0];
                ptr[2] = ptr[3];
                int last = ptr.Length - 3;
                ptr[last] = ptr[last - 1];
                ptr[last + 1] = ptr[0];
                ptr[last + 2] = ptr[0];
                return ptr;
            }
            else
            {
                TPointF[] inner = AsyncTagger.EvenSecondDate(cx, cy, innerRx, innerRy, 0, startAngle, endAngle);
                // Donut segment: outer arc, a straight edge to the inner arc end, then the inner
                // arc reversed back to its start, which is also the first point.
                TPointF[] pts = new TPointF[outer.Length + inner.Length + 5];
                Array.Copy(outer, 0, pts, 3, outer.Length);
                for (int i = 0; i<inner.Length; i++)
                {
                    pts[pts.Length - 1 - i] = inner[i];
                }
                pts[0] = inner[0];
                pts[1] = pts[0];
                pts[2] = pts[3];
                int i1 = 3 + outer.Length;
                pts[i1] = pts[i1 - 1];
                pts[i1 + 1] = pts[i1 + 2];

                return pts;
            }
        }


        /// <summary>
        /// Pie value of a point: the absolute value, or 0 for non-numeric entries.
        /// </summary>
        private static double AddProfile(ChartSeries ss, int i)
        {
            double d2abs = 0;
            if (ss.DataValues[i] is double)
            {
                d2abs = Convert.ToDouble(ss.DataValues[i], CultureInfo.CurrentCulture);
                if (d2abs < 0) d2abs = -d2abs; //pies shouldn't have negative values.
            }
            return d2abs;
        }

        /// <summary>
        /// Draws series i of a pie group as a full pie or as one donut ring.
        /// </summary>
        private void SetCreator(ChartSeries ss, int i, int nseries, ExcelChart cht, DefaultModel nd, Browser bw, TUIRectangle actualRectangle, TPieChartOptions pco, ref double holeRadPct, PartialFactory resolver)
        {
            if (ss == null || ss.DataValues == null) return;

            if (pco.DonutRadius == 0)
            {
                // A plain pie shows only the group's first series, always with explosion.
                if (i > 0) return;

                RunRequest(ss, cht, nd, actualRectangle, pco, pco.DonutRadius, 100, true, resolver);
                return;
            }
            double d2num = (double)pco.DonutRadius;
            if (i == 0)
                holeRadPct = d2num;
            // Rings share the space outside the hole equally. Hole 50 with 2 series gives rings
            // from 50 to 75 and from 75 to 100 percent of the radius. Only the outermost ring is
            // exploded.
            double d2num1 = d2num + (double)(i + 1) / (double)nseries * (100f - d2num);
            this.RunRequest(ss, cht, nd, actualRectangle, pco, holeRadPct, d2num1, i == nseries - 1, resolver);
            holeRadPct = d2num1;
        }

        /// <summary>
        /// Moves the slice centre outward along angle ag by SliceDistance percent of extrusion. A
        /// radius of 100 and a distance of 20 move it 20.
        /// </summary>
        private static void WrapException(double d2num, double d2num1, ChartSeriesOptions so, double ag, double extrusion, out double x, out double y)
        {
            x = d2num;
            y = d2num1;
            if (so == null || so.PieOptions == null) return;
            double sep = so.PieOptions.SliceDistance * extrusion / 100;
            x += sep * Math.Cos(ag);
            y += sep * Math.Sin(ag);
        }

        /// <summary>
        /// Places the label of a pie slice and records the point on its outer edge at the
        /// mid-angle.
        /// </summary>
        private static void GeoNear(TDeferredAction fa, double cx, double cy, double a, double dist, double ag, TUIRectangle bnds)
        {
            fa.LastDateTime = new TPointF(cx + a * Math.Cos(ag), cy + a * Math.Sin(ag));

            // Donut rings (nonzero inner radius) always use Center.
            TDataLabelPosition pos = dist != 0 ? TDataLabelPosition.Center : fa.Field2.LabelOptions.Position;
            switch (pos)
            {
                case TDataLabelPosition.Any:
                    fa.NextInLML = DatabaseSchema.GetModuleName(bnds, fa.Field2);
                    break;

                case TDataLabelPosition.Center:
                    {
                        // Center is halfway between the inner and outer radius.
                        double axial = (dist + a) / 2;
                        fa.NextInLML = new TUIRectangle(cx + axial * Math.Cos(ag), cy + axial * Math.Sin(ag), 0, 0);
                        fa.IoDispatcher = SortByBuilder.ResourceHash;
                        fa.TextLine = TypeOfPattern.NButton;
                    }
                    break;

                case TDataLabelPosition.Inside:
                    {
                        double axial = a * 4 / 5;
                        fa.NextInLML = new TUIRectangle(cx + axial * Math.Cos(ag), cy + axial * Math.Sin(ag), 0, 0);
                        fa.IoDispatcher = SortByBuilder.ResourceHash;
                        fa.TextLine = TypeOfPattern.NButton;
                    }
                    break;

                default:
                    {
                        // Other positions sit 5% beyond the edge. Within 45 degrees of horizontal,
                        // text is aligned away from the pie; otherwise a fraction from 0 to 1
                        // slides the anchor smoothly, 0.5 when the angle points straight down or
                        // up.
                        double axial = a * 1.05;
                        double sin = Math.Sin(ag);
                        double cos = Math.Cos(ag);
                        double sin45 = Math.Sin(45 * Math.PI / 180);

                        fa.NextInLML = new TUIRectangle(cx + axial * cos, cy + axial * sin, 0, 0);

                        if (Math.Abs(sin) < sin45)
                        {
                            if (cos > 0)
                            {
                                fa.IoDispatcher = SortByBuilder.ReportErrors;
                            }
                            else
                            {
                                fa.IoDispatcher = SortByBuilder.OldPosition;
                            }
                        }
                        else
                        {
                            fa.IoDispatcher = SortByBuilder.ReportErrors;
                            fa.TextProperty = 0.5f * (1 - cos / sin45);
                        }

                        if (Math.Abs(cos) < sin45)
                        {
                            if (sin > 0)
                            {
                                fa.TextLine = TypeOfPattern.CharsUsed;
                            }
                            else
                            {
                                fa.TextLine = TypeOfPattern.Acquire;
                            }
                        }
                        else
                        {
                            fa.TextLine = TypeOfPattern.CharsUsed;
                            fa.ParseTotal = 0.5f * (1 - sin / sin45);
                        }
                    }
                    break;

            }
        }

        /// <summary>
        /// Draws every slice of one pie or ring between minP and maxP percent of the radius.
        /// </summary>
        private void RunRequest(ChartSeries ss, ExcelChart cht, DefaultModel nd, TUIRectangle actualRectangle, TPieChartOptions pco, double minP, double maxP, bool useExplosion, PartialFactory resolver)
        {
            if (ss == null || ss.DataValues == null || ss.DataValues.Length == 0) return;

            double total = 0;
            for (int i = 0; i < ss.DataValues.Length; i++)
            {
                double d2abs = AddProfile(ss, i);
                total += d2abs;
            }
            // A series whose absolute values sum to zero draws nothing.
            if (total == 0) return;

            // FirstSliceAngle 0 starts at twelve o'clock. With Y growing downward, increasing
            // angles run clockwise.
            double startAngle = ((double)pco.FirstSliceAngle - 90) * Math.PI / 180;

            double cx = actualRectangle.Left + actualRectangle.Width / 2;
            double cy = actualRectangle.Top + actualRectangle.Height / 2;

            double rad = Math.Min(actualRectangle.Width / 2, actualRectangle.Height / 2);
            double explosion = 0;
            if (pco.SeriesOptions != null && pco.SeriesOptions.PieOptions != null) explosion = pco.SeriesOptions.PieOptions.SliceDistance;


            // Shrinks the radius so exploded slices still fit: an explosion of 25 divides it by
            // 1.25.
            double rad2 = rad / (1 + explosion / 100);

            double exp1 = rad2;
            // Inner radius. In a 400 by 300 rectangle with no explosion the radius is 150, so a
            // ring from 50 to 75 percent spans 75 to 112.5.
            double dist = minP * rad2 / 100;
            for (int i = 0; i < ss.DataValues.Length; i++)
            {
                using (TUIPen pen2 = this.FromBinder(pco, pco.SeriesOptions, ss.Options[-1], ss.Options[i], i, true))
                {
                    double dataValue = AddProfile(ss, i);

                    double endAngle = startAngle + dataValue / total * 2 * Math.PI;

                    double cosx;
                    double cosy;
                    ChartSeriesOptions so = useExplosion ? GetPieOps(pco.SeriesOptions, ss.Options, i) : null;

                    WrapException(cx, cy, so, (startAngle + endAngle) / 2, rad2 * maxP / 100, out cosx, out cosy);

                    if (resolver != null)
                    {
                        TDeferredAction fa = resolver[i];
                        bool customLabel = !(fa == null);
                        if (!customLabel)
                            fa = resolver[-1];
                        if (fa != null && !fa.Field2.LabelOptions.Deleted)
                        {
                            if (customLabel)
                            {
                                GeoNear(fa, cosx, cosy, rad2 * maxP / 100, dist, (startAngle + endAngle) / 2, nd.LineEnd);
                                // CommentParser receives the slice's share of the total, 0 to 1.
                                fa.CommentParser = dataValue / total;
                                if (fa.Field2.LabelOptions.Position == TDataLabelPosition.Any)
                                {
                                    fa.Shards = pco.LeaderLines;
                                    fa.LineText = pco.LeaderLineStyle;
                                }
                            }
                            else
                            {
                                TDeferredAction custom = new TDeferredAction(TUIRectangle.Empty, fa.Field2, 0);
                                GeoNear(custom, cosx, cosy, rad2 * maxP / 100, dist, (startAngle + endAngle) / 2, nd.LineEnd);
                                resolver.Mixins(i, custom);
                                custom.CommentParser = dataValue / total;
                                fa.Shards = pco.LeaderLines;
                                fa.LineText = pco.LeaderLineStyle;
                            }
                        }
                    }

                    // The point index serves as the color index, so slices vary by point when the
                    // pie rule in BrushFromPalette allows it.
                    using (TUIBrush brush = GetShortName(nd.RawContent, PartialContent, actualRectangle, pco, pco.SeriesOptions, ss.Options[-1], ss.Options[i], i))
                    {
                        TPointF[] pts = AnalyzeLambda(cosx, cosy, rad2 * maxP / 100, exp1 * maxP / 100, dist, dist, startAngle, endAngle);
                        nd.EndReply(null, null, pen2, brush, pts);
                    }

                    startAngle = endAngle;
                }
            }
        }

		/// <summary>
		/// Tolerance added to the end limit of tick and label loops so rounding does not drop the
		/// last step.
		/// </summary>
		private static double AllocStatus = 0.0005;
	}

}
