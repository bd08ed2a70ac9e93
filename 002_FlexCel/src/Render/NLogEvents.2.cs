/*
 * Lays out and draws one chart into a rectangle. CharLeft reads the chart's options, axes, labels
 * and visible series, and insets the drawing area. It positions the title, then runs up to three
 * passes that size the plot area and rebuild the axis data from it. Finally it draws the plot,
 * series and data labels through a TraceModule, and places the axis titles. The fields
 * ExplicitRole, Deactivated and ReduceFunc are set at the start of CharLeft and read by the
 * helpers it calls. Each MockLog.IsDeleted call is paired with a PutContentType call in a finally
 * block.
 */
using System;
using FlexCel.Core;

namespace FlexCel.Render
{
    internal partial class NLogEvents: PortableServer
	{
		#region Internal Interface
        /// <summary>
        /// Returns without drawing when the inner rectangle, a pass's plot rectangle or the final
        /// plot rectangle is empty or too small, or when the axis data is null or not finite. Every
        /// step below feeds the next through locals, so keep their order when changing anything.
        /// </summary>
        internal void CharLeft(FlexCel.Core.ExcelChart SubNarf, FlexCel.Core.JsonException WasDisposed)
		{
            // The outer finally block calls PutContentType, so it also runs on each early return
            // below.
            MockLog.Percent1(Quantity);
            MockLog.IsDeleted();
            try
            {
                // These fields are set before any helper runs. Deactivated also decides, inverted,
                // whether the border inset is applied here and in HttpUrl.
                ExplicitRole = SubNarf.Style;
                Deactivated = SubNarf.IsXlsxChart;

                GetCertificate(SubNarf);

                FlexCel.Core.TChartOptions[] ChartOptions = SubNarf.ChartOptions;
                _ = SubNarf.Chart3DOptions;

                FlexCel.Core.TChartAxis[] Axis = SubNarf.GetChartAxis();
                FlexCel.Core.TDataLabel[] DataLabels = SubNarf.GetDataLabels();
                FlexCel.Core.TDataLabel atTitle = SubNarf.GetTitle();

                // PServer is built once from the data labels and chart options, and passed later
                // to both ThrowProtocol and FixAllTypes.
                JsonPosition PServer = new JsonPosition(DataLabels, ChartOptions);
                // A chart with no plot area counts as not using the older layout.
                bool plotAreaLayoutAsExcel2003 = SubNarf.PlotArea != null && SubNarf.PlotArea.LayoutAsExcel2003;

                // Attempts supplies the spacing values read below: AllNames for the border inset,
                // Runner for the title area, CorArrayValue for the title gap, SafeMode and
                // NotSerialized for axis title gaps, and AsBsonDateTime for the automatic plot
                // layout.
                BitSet Attempts = new BitSet(EscapeChar, plotAreaLayoutAsExcel2003);

                FlexCel.Core.TUIRectangle ChartRect = WebSocketFunc;
                // The inset applies only when Deactivated is false. For other charts TestIndirect
                // equals ChartRect.
                FlexCel.Core.TUIRectangle TestIndirect = FindInnerType(ChartRect, !Deactivated, Attempts);
                if (TestIndirect.Height <= 0.0 || TestIndirect.Width <= 0.0) return; //Occurs if drawing area was too small. Nothing to draw, so exit.

                FlexCel.Core.ChartSeries[] Local_SeriesValues = new FlexCel.Core.ChartSeries[SubNarf.SeriesCount];

                // One entry is made per series, in subchart order. SeriesInSubchart summed over
                // all subchart numbers must not exceed SeriesCount, or Indx runs past the array.
                FlexCel.Core.TRichString[][] DataLabelsListOnly = new FlexCel.Core.TRichString[SubNarf.SeriesCount][];
                int Indx = 0;
                for (int sc = 1; sc <= SubNarf.SubchartCount; sc++)
                {
                    for (int ss = 1; ss <= SubNarf.SeriesInSubchart(sc); ss++)
                    {
                        DataLabelsListOnly[Indx] = SubNarf.GetDataLabelsRange(sc, ss).Value;
                        Indx++;
                    }
                }
                int j = 0;
                // Series numbers passed to GetSeries start at 1, while j counts only series whose
                // values are not hidden, so visible series are packed at the front of the array.
                for (int i = 1; i <= Local_SeriesValues.Length; i++)
                {
                    FlexCel.Core.ChartSeries LocalSeries = SubNarf.GetSeries(i, false, true, true);
                    if (!LocalSeries.DataValuesHidden)
                    {
                        Local_SeriesValues[j] = LocalSeries;
                        FlexCel.Core.TChartType chartSeriesChartType = SubNarf.ChartOptions[Local_SeriesValues[j].ChartOptionsIndex].ChartType;
                        // Only scatter and bubble series, judged by the chart type of their own
                        // options entry, go through ThrowIfFrozen.
                        if (chartSeriesChartType == FlexCel.Core.TChartType.Scatter || chartSeriesChartType == FlexCel.Core.TChartType.Bubble) ThrowIfFrozen(Local_SeriesValues[j]);
                        j++;
                    }
                }
                // Example: SeriesCount is 4 and one series is hidden, so j is 3 and the array is
                // cut to 3 entries. Later loops then never meet an empty slot.
                if (j != SubNarf.SeriesCount)
                {
                    FlexCel.Core.ChartSeries[] NewSeriesValues = new FlexCel.Core.ChartSeries[j];
                    Array.Copy(Local_SeriesValues, NewSeriesValues, j);
                    Local_SeriesValues = NewSeriesValues;
                }

                // These start as null and are filled by TestMultiply inside the layout loop.
                // DataValues is passed by ref and can be replaced there.
                object[][] DataValues = null;

                int[] MaxCatCount = null;
                UserCast[] categoryAxis = null;
                UserCast[] valueAxis = null;
                int[] subLabelCount = null;

                // The lambdas index the packed array, so seriesIndex means a position among
                // visible series. A point that is not a double counts as 0. A vertical point
                // counts as present when it is not null, and a horizontal point only when it is a
                // double.
                for (int i = 0; i < Local_SeriesValues.Length; i++)
                {
                    if (Local_SeriesValues[i].VerticalErrorBars != null && Local_SeriesValues[i].DataValues != null)
                    {
                        Local_SeriesValues[i].VerticalErrorBars.CalcErrorValues(Local_SeriesValues.Length, Local_SeriesValues[i].DataValues.Length,
                            (seriesIndex, pointIndex) => Local_SeriesValues[seriesIndex].DataValues[pointIndex] is double ? (double)Local_SeriesValues[seriesIndex].DataValues[pointIndex] : 0, (seriesIndex, pointIndex) => Local_SeriesValues[seriesIndex].DataValues[pointIndex] != null, i);
                    }

                    if (Local_SeriesValues[i].HorizontalErrorBars != null && Local_SeriesValues[i].CategoriesValues != null)
                    {
                        Local_SeriesValues[i].HorizontalErrorBars.CalcErrorValues(Local_SeriesValues.Length, Local_SeriesValues[i].CategoriesValues.Length,
                            (seriesIndex, pointIndex) => Local_SeriesValues[seriesIndex].CategoriesValues[pointIndex] is double ? (double)Local_SeriesValues[seriesIndex].CategoriesValues[pointIndex] : 0, (seriesIndex, pointIndex) => Local_SeriesValues[seriesIndex].CategoriesValues[pointIndex] is double, i);
                    }
                }

                // tmp holds the plot rectangle from the previous pass. Starting at Empty makes the
                // first pass always differ, because an empty result returns first.
                FlexCel.Core.TUIRectangle tmp = FlexCel.Core.TUIRectangle.Empty;

                // InitPrl has no MockLog, parser or JContainer. It serves the layout steps that
                // run before the plot exists, while the full ConfigB is built later as Lookup.
                ConfigB InitPrl = new ConfigB(this, Conflict, null, SubNarf, ChartRect, TestIndirect, ChartRect, WasDisposed, EscapeChar, ChartOptions, Local_SeriesValues, DataValues, null, plotAreaLayoutAsExcel2003, TypeIdentity, Deactivated, DataLabelsListOnly, null);
                bool IsPie = DrawImage(ChartOptions, Local_SeriesValues);
                // ReduceFunc is stored before pu is built because pu receives it.
                this.ReduceFunc = new BulkInserter(ChartOptions, Local_SeriesValues);

                JContainer pu = new JContainer(this, Conflict, MockLog, SubNarf, ChartRect, TestIndirect, Local_SeriesValues, WasDisposed, EscapeChar, ChartOptions, IsPie, plotAreaLayoutAsExcel2003, TypeIdentity, this.ReduceFunc);

                // PieOnly is true only when there is at least one options entry and all of them
                // are pie. An empty options array gives false.
                bool PieOnly = GetRedirect(ChartOptions);

                //Title and single data label
                if (Local_SeriesValues.Length == 1 || (PieOnly && Local_SeriesValues.Length > 0))
                {
                    // With exactly one visible series, or any visible series in a pie-only chart,
                    // StrongConnect may replace a missing or blank title with that series' title.
                    atTitle = StrongConnect(atTitle, Local_SeriesValues[0], SubNarf.DefaultTitleFont);
                }

                // ParseReference stores PositionZeroBased on the title, and ExtractDockBar reads
                // it next. Swapping these two calls would give a stale or zero offset.
                ParseReference(atTitle, ChartRect, TestIndirect, InitPrl, Attempts, SubNarf.DefaultTitleFont);

                double ChartTitleOffset = ExtractDockBar(atTitle, ChartRect, TestIndirect, InitPrl, Attempts, SubNarf.DefaultTitleFont);
                pu.BindGroupBy(ChartTitleOffset);

                // The plot rectangle depends on the axis labels, and TestMultiply rebuilds the
                // axes from the rectangle, so the passes repeat until the rectangle stops
                // changing, up to three times. The first pass runs with null axes.
                for (int i = 0; i < 3; i++)
                {
                    FlexCel.Core.TUIRectangle OldRect = tmp;
                    tmp = GetForeignKey(WasDisposed, SubNarf.PlotArea, Axis, valueAxis, categoryAxis, ref ChartRect, pu, InitPrl, atTitle, ref DataValues, Attempts, ChartOptions, ShowStats(DataLabels), SubNarf.DefaultTitleFont, SubNarf.DefaultFont, TestIndirect);
                    if (tmp.Height <= 0.0 || tmp.Width <= 0.0) return;

                    // A break can only happen after at least one TestMultiply call, because an
                    // Empty result has already returned.
                    if (tmp == OldRect) break;

                    TestMultiply(SubNarf, WasDisposed, tmp, Local_SeriesValues, ChartOptions, Axis, out MaxCatCount, out categoryAxis, out subLabelCount,
                        ref DataValues, out valueAxis);
                }

                // TestMultiply may still leave the axes null. Any non-finite Duration or
                // MaxValueCount below also stops drawing, rather than laying out with NaN or
                // infinite values.
                if (valueAxis == null || categoryAxis == null) return;

                for (int i = 0; i < categoryAxis.Length; i++)
                {
                    if (Double.IsNaN(categoryAxis[i].Duration) || Double.IsInfinity(categoryAxis[i].Duration)) return;
                    if (Double.IsNaN(categoryAxis[i].MaxValueCount) || Double.IsInfinity(categoryAxis[i].MaxValueCount)) return;
                }

                for (int i = 0; i < valueAxis.Length; i++)
                {
                    if (Double.IsNaN(valueAxis[i].Duration) || Double.IsInfinity(valueAxis[i].Duration)) return;
                    if (Double.IsNaN(valueAxis[i].MaxValueCount) || Double.IsInfinity(valueAxis[i].MaxValueCount)) return;
                }

                // When the plot area carries a usable calculated position, GetCallSite replaces
                // tmp, and the axes are rebuilt once more for the new rectangle.
                if (GetCallSite(ref tmp, SubNarf, TestIndirect, ChartRect, ChartOptions))
                {
                    TestMultiply(SubNarf, WasDisposed, tmp, Local_SeriesValues, ChartOptions, Axis, out MaxCatCount, out categoryAxis, out subLabelCount,
                        ref DataValues, out valueAxis);
                }
                if (tmp.Width <= 1 || tmp.Height <= 1) return; //Can occur if we put the legend so big that the plot area ends too small. In that case, we just don't draw.

                TraceModule Parser = new TraceModule(MockLog, tmp, WebSocketFunc, TestIndirect, EscapeChar);
                FlexCel.Core.TChartPlotArea pt = SubNarf.PlotArea;

                bool ExcludeDisplay = false;
                // Only non-xlsx charts whose first options entry is pie are excluded. Together
                // with PieOnly this skips drawing the axes.
                if (ChartOptions.Length > 0 && !SubNarf.IsXlsxChart) ExcludeDisplay = ChartOptions[0].ChartType == FlexCel.Core.TChartType.Pie;

                MakeText(Parser, pt);
                if (!ExcludeDisplay && !PieOnly)
                {
                    // The axes are drawn from the last index to the first, each value axis with
                    // the category axis at the same index.
                    for (int i = valueAxis.Length - 1; i >= 0; i--)
                    {
                        AddChange(Parser, valueAxis[i], categoryAxis[i]);
                    }
                }

                WriteConstant(Parser, pt);

                bool IncorrectMode = false;
                // Each array gets one rectangle per category for the matching MaxCatCount entry.
                // ThrowProtocol receives them, and FixAllTypes uses them afterward.
                FlexCel.Core.TUIRectangle[][] DataLabelRects = new FlexCel.Core.TUIRectangle[MaxCatCount.Length][];
                for (int i = 0; i < MaxCatCount.Length; i++) DataLabelRects[i] = new FlexCel.Core.TUIRectangle[MaxCatCount[i]];

                // This inner pair wraps only the series drawing, so PutContentType runs here even
                // if ThrowProtocol throws.
                MockLog.IsDeleted();
                try
                {
                    MockLog.Percent1(FindRelated(tmp));
                    ThrowProtocol(Parser, WasDisposed, SubNarf, ChartOptions, tmp, Local_SeriesValues, MaxCatCount, categoryAxis, valueAxis, subLabelCount, PServer, ChartRect, pt, ref IncorrectMode, DataLabelRects);
                }
                finally
                {
                    MockLog.PutContentType();
                }

                // IncorrectMode can be set by ThrowProtocol through ref, and its inverse is passed
                // on here.
                TestPolygon3D(Parser, ChartRect, tmp, WasDisposed, valueAxis, categoryAxis, pt, true, !IncorrectMode);
                // Unlike InitPrl, Lookup carries MockLog, the parser and pu, so it can render
                // rather than only measure.
                ConfigB Lookup = new ConfigB(this, Conflict, MockLog, SubNarf, ChartRect, TestIndirect, ChartRect, WasDisposed, EscapeChar, ChartOptions, Local_SeriesValues, DataValues, Parser, plotAreaLayoutAsExcel2003, TypeIdentity, Deactivated, DataLabelsListOnly, pu);
                Lookup.FixAllTypes(atTitle, PServer, DataLabelRects);

                for (int i = 0; i < valueAxis.Length; i++)
                {
                    // Only axes with PlaceHolder1 set get a title. DrawLine positions the title
                    // before TryGetService renders it.
                    if (valueAxis[i].PlaceHolder1)
                    {
                        DrawLine(valueAxis[i], categoryAxis[i], ChartRect, TestIndirect, tmp, Attempts, InitPrl, SubNarf.DefaultAxisTitleFont); //distance will be calculated in DrawLine.
                        TryGetService(SubNarf, Lookup, valueAxis[i].RootFrame);
                    }
                }
                for (int i = 0; i < categoryAxis.Length; i++)
                {
                    if (categoryAxis[i].PlaceHolder1)
                    {
                        DrawLine(categoryAxis[i], valueAxis[i], ChartRect, TestIndirect, tmp, Attempts, InitPrl, SubNarf.DefaultAxisTitleFont); //distance will be calculated in DrawLine.
                        TryGetService(SubNarf, Lookup, categoryAxis[i].RootFrame);
                    }
                }
                // The title offset given to pu here is the same one given to BindGroupBy before
                // the layout passes.
                pu.EmitMoveNext(ChartTitleOffset);
            }
            finally
            {
                MockLog.PutContentType();
            }
		}
		#endregion

        private static void TryGetService(FlexCel.Core.ExcelChart SubNarf, ConfigB Components, FlexCel.Core.TDataLabel Counter5)
        {
            // The axis title is rendered with the chart's default axis title font and an Empty
            // rectangle.
            Components.RenderSection(Counter5, null, SubNarf.DefaultAxisTitleFont, FlexCel.Core.TUIRectangle.Empty, false);
        }

        private void TestMultiply(FlexCel.Core.ExcelChart TestAnswers, FlexCel.Core.JsonException Redirect, FlexCel.Core.TUIRectangle SourceTypes, FlexCel.Core.ChartSeries[] IsVirtual, FlexCel.Core.TChartOptions[] RefireCount, FlexCel.Core.TChartAxis[] DumbName,
			out int[] ScopeCompleted, out UserCast[] OpCounters, out int[] ItemIdReprompt, ref object[][] CallMethod, out UserCast[] InitLocals)
		{
			// The three steps must run in this order. EndPutBlock produces ScopeCompleted and
			// OpCounters for TestPlugins, and TestPlugins produces InitLocals for TrueAndFalse.
			EndPutBlock(SourceTypes, Redirect, TestAnswers, IsVirtual, RefireCount, DumbName, out ScopeCompleted, out OpCounters, out ItemIdReprompt, ref CallMethod);
			TestPlugins(SourceTypes, Redirect, TestAnswers, IsVirtual, RefireCount, DumbName, ScopeCompleted, OpCounters, out InitLocals);
			TrueAndFalse(InitLocals, ScopeCompleted, Redirect, SourceTypes);
		}

		private bool GetCallSite(ref FlexCel.Core.TUIRectangle DownloadPath, FlexCel.Core.ExcelChart ByStreams, FlexCel.Core.TUIRectangle TopExpression, FlexCel.Core.TUIRectangle MemberProvider, FlexCel.Core.TChartOptions[] Ethnicity)
		{
			// Returns false, leaving DownloadPath unchanged, when there is no plot area, when
			// either size is automatic, or when X2 or Y2 is not positive.
			if (ByStreams.PlotArea == null || ByStreams.PlotArea.CalculatedPosition.WidthMode == FlexCel.Core.TChartLayoutMode.Automatic
				|| ByStreams.PlotArea.CalculatedPosition.HeightMode == FlexCel.Core.TChartLayoutMode.Automatic
				|| ByStreams.PlotArea.CalculatedPosition.X2 <= 0 || ByStreams.PlotArea.CalculatedPosition.Y2 <= 0) return false;

			// A manual layout that targets the inner plot area is also left to the automatic
			// passes.
			if (ByStreams.PlotArea.Position.LayoutTarget == FlexCel.Core.TChartLayoutTarget.Inner && !ByStreams.PlotArea.Position.IsAutomatic) return false;

			FlexCel.Core.TUIRectangle plotAreaRect = ByStreams.PlotArea.CalculatedPosition.CalcRect(new FlexCel.Core.TPointF(0, 0), TopExpression);

			// Both clips can only shrink the rectangle, first to the current plot rectangle and
			// then to the chart rectangle.
			plotAreaRect = IntDefault(DownloadPath, plotAreaRect); //we never grow the rect.
			plotAreaRect = IntDefault(plotAreaRect, MemberProvider); //we never grow the rect.

			plotAreaRect = TestOutInline(Ethnicity, plotAreaRect.X, plotAreaRect.Y, plotAreaRect.Right, plotAreaRect.Bottom);	
			// Example: a calculated rectangle that clips to a width of 0.5 fails this check, and
			// the current plot rectangle is kept.
			if (plotAreaRect.Height <= 1 || plotAreaRect.Width <= 1) return false;

			// Returning false when nothing changed spares the caller another TestMultiply call.
			if (DownloadPath == plotAreaRect) return false;

			DownloadPath = plotAreaRect;
			return true;
		}

        /// <summary>
        /// Calculates the interior rectangle of the ChartRect.
        /// </summary>
		public FlexCel.Core.TUIRectangle HttpUrl()
		{
			// Unlike CharLeft, which passes the older-layout flag, this passes !Deactivated as the
			// second BitSet argument.
			return FindInnerType(WebSocketFunc, !Deactivated, new BitSet(EscapeChar, !Deactivated));
		}

		private static FlexCel.Core.TUIRectangle FindInnerType(FlexCel.Core.TUIRectangle Surrounding, bool DirectlyToMe, BitSet Attempts)
		{
			// When DirectlyToMe is false, Surrounding is returned unchanged. Otherwise it is
			// inflated by minus AllNames on both axes.
			FlexCel.Core.TUIRectangle Result = Surrounding;

			if (DirectlyToMe)
			{
				Result.Inflate(-Attempts.AllNames, -Attempts.AllNames);
			}

			return Result;
		}

#region Private Methods
		private FlexCel.Core.TDataLabel StrongConnect(FlexCel.Core.TDataLabel ClientType, FlexCel.Core.ChartSeries BestCandidate, FlexCel.Core.TFlxChartFont ExplicitThis)
		{
			// A title counts as blank when it has no label values or only a single null-or-empty
			// string, as judged by IsBranch.
			if (ClientType == null || //no TDataLabel for title
				ClientType.LabelValues == null || ClientType.LabelValues.Length == 0 || IsBranch(ClientType))
			{
				if (BestCandidate != null)
				{
					//We don't ever want to modify the serialization class that was passed by the user.
					FlexCel.Core.TDataLabel clone = ClientType == null ? new FlexCel.Core.TDataLabel() : (FlexCel.Core.TDataLabel)ClientType.Clone(); 
					// The clone takes the series title value and is linked to the chart title. It
					// gets the default font only if it has text options without a font.
					clone.LinkedTo = FlexCel.Core.TLinkOption.ChartTitle;
					clone.LabelValues = new object[] {BestCandidate.TitleValue };
					if (clone.TextOptions != null && clone.TextOptions.Font == null) clone.TextOptions.Font = ExplicitThis;
					return clone;
				}
			}

			// Reached when the title is not blank or there is no series. A title whose text
			// options lack a font gets a clone with a fixed font, at scale 1.0.
			if (ClientType.TextOptions != null && ClientType.TextOptions.Font == null)
			{
				FlexCel.Core.TDataLabel clone = (FlexCel.Core.TDataLabel)ClientType.Clone();
				clone.TextOptions.Font = new FlexCel.Core.TFlxChartFont();
				clone.TextOptions.Font.Scale = 1.0;
				clone.TextOptions.Font.Font = new FlexCel.Core.TFlxFont("Arial", 360, Colors.Black, FlexCel.Core.TFlxFontStyles.None, FlexCel.Core.TFlxUnderline.None, 0, 0, FlexCel.Core.TFontScheme.None);
				return clone;
			}

			return ClientType;
		}
        /// <summary>
        /// Returns true if the only value on the label is null or "".
        /// </summary>
		static private bool IsBranch(FlexCel.Core.TDataLabel Tooltip)
		{
			if (Tooltip.LabelValues.Length != 1) return false;

			string result = Tooltip.LabelValues[0] as string;

			// A null or non-string value fails here, so only a single string value reaches the
			// last line: "" returns true and any other text returns false.
			if (result == null && !(Tooltip.LabelValues[0] is string)) return false;

			return string.IsNullOrEmpty(result);
		}

		private FlexCel.Core.TDataLabel ShowStats(FlexCel.Core.TDataLabel[] CountChanged)
		{
			if (CountChanged == null) return null;
			// Returns the first label with DataPointIndex -1, or null when there is none or the
			// array is null.
			for (int i = 0; i < CountChanged.Length; i++)
			{
				if (CountChanged[i] != null && CountChanged[i].DataPointIndex == -1)
				{
					return CountChanged[i];
				}
			}
			return null;
		}

		private static bool GetRedirect(FlexCel.Core.TChartOptions[] AddReferences)
		{
			bool Result = false;
			// Example: [Pie, Pie] gives true, [Pie, Bar] stops at Bar and gives false, and an
			// empty array gives false.
			for (int i = 0; i < AddReferences.Length; i++)
			{
				if (AddReferences[i].ChartType != FlexCel.Core.TChartType.Pie) return false;
				else Result = true;
			}
			return Result;
		}
		
		private void ParseReference(FlexCel.Core.TDataLabel LoggerOrdinal, FlexCel.Core.TUIRectangle NumberMoved, FlexCel.Core.TUIRectangle BookRestaurant, ConfigB RootNode, BitSet Include, FlexCel.Core.TFlxChartFont UseCheckpoints)
		{
			// A missing, deleted or textless title is left unpositioned, so ExtractDockBar then
			// reads whatever PositionZeroBased it already had.
			if (LoggerOrdinal == null) return;
			if (LoggerOrdinal.LabelOptions == null || LoggerOrdinal.LabelOptions.Deleted) return;
			if (LoggerOrdinal.TextOptions == null) return;

			FlexCel.Core.TUIRectangle ToProcess = BitSet.PreProcess(ref NumberMoved, Include.Runner);
			FlexCel.Core.TUIRectangle ToBeRendererd = TestReadString(ToProcess, LoggerOrdinal, RootNode, "Chart Title", UseCheckpoints, BookRestaurant);

			// The title is centered horizontally and placed CorArrayValue below the top. Example:
			// a 400-wide chart and a 100-wide title give X = 150.
			FlexCel.Core.TPointF location = new FlexCel.Core.TPointF((NumberMoved.Width - ToBeRendererd.Width) / 2, Include.CorArrayValue);
			if (LoggerOrdinal.LabelOptions.Position != FlexCel.Core.TChartLabelPosition.Value)
			{
				// A position other than Value goes through TestFind, using the 4000-unit scale for
				// titles.
				location = TestFind(location, LoggerOrdinal, NumberMoved, BookRestaurant, BookRestaurant, 4000, false, 1, 1);
			}
			CreateMatch(NumberMoved, ref location, ToBeRendererd);

            // The layout is stored as fractions of the chart rectangle. Example: X 150 and a title
            // 100x20 in a 400x300 chart give 0.375, Y/300, 0.25 and about 0.067.
            LoggerOrdinal.PositionZeroBased = new FlexCel.Core.TChartRelativeRectangle(
                FlexCel.Core.TChartLayoutMode.Edge, FlexCel.Core.TChartLayoutMode.Edge,
                FlexCel.Core.TChartLayoutMode.Factor, FlexCel.Core.TChartLayoutMode.Factor,
                location.X / NumberMoved.Width, location.Y / NumberMoved.Height,
                ToBeRendererd.Width / NumberMoved.Width, ToBeRendererd.Height / NumberMoved.Height);
            LoggerOrdinal.EnclosingRect = GetCachePath(NumberMoved, LoggerOrdinal.EnclosingRect, location, ToBeRendererd.Width, ToBeRendererd.Height, LoggerOrdinal.EnclosingRectRotation);
		}

		private static void CreateMatch(FlexCel.Core.TUIRectangle AllPlans, ref FlexCel.Core.TPointF UseRegexText, FlexCel.Core.TUIRectangle SubtypeId)
		{
			// The title is pulled back inside the container. Example: a width of 400, a label of
			// 100 and X = 350 give X = 300. A label wider than the container ends with a negative
			// X, because the right-edge check runs last.
			if (UseRegexText.X < 0) UseRegexText.X = 0;
			if (UseRegexText.X + SubtypeId.Width > AllPlans.Width) UseRegexText.X = AllPlans.Width - SubtypeId.Width;

			if (UseRegexText.Y < 0) UseRegexText.Y = 0;
			if (UseRegexText.Y + SubtypeId.Height > AllPlans.Height) UseRegexText.Y = AllPlans.Height - SubtypeId.Height;
		}

		private FlexCel.Core.TPointF TestFind(FlexCel.Core.TPointF TextProvider, FlexCel.Core.TDataLabel ImportPaths, FlexCel.Core.TUIRectangle AutoGenerated, FlexCel.Core.TUIRectangle FloatProperty, FlexCel.Core.TUIRectangle ByStream, 
			double IsDeclared, bool TextLength, double ImageSize, double ResultUrl)
		{
            // Result is the label's absolute point, made from the container's corner and the
            // relative location.
            FlexCel.Core.TPointF Result = new FlexCel.Core.TPointF(AutoGenerated.Left + TextProvider.X, AutoGenerated.Top + TextProvider.Y);

            if (ImportPaths.PositionZeroBased != null)
            {
                FlexCel.Core.TUIRectangle pt = ImportPaths.PositionZeroBased.Value.CalcRect(Result, AutoGenerated);
                return new FlexCel.Core.TPointF(pt.X - AutoGenerated.Left, pt.Y - AutoGenerated.Top);
            }

            FlexCel.Core.TXlsChartLabelPosition Backsubst = ImportPaths.PositionXls;

            // This form ignores the incoming location, since Left minus Left is 0. Example: Point
            // (2000, 1000) with FloatProperty 400x300 gives (200, 75).
            if (Backsubst.PointIs0to4000)
                return new FlexCel.Core.TPointF(
                    AutoGenerated.Left - AutoGenerated.Left + FloatProperty.Width * Backsubst.Point.X / 4000,
                    AutoGenerated.Top - AutoGenerated.Top + FloatProperty.Height * Backsubst.Point.Y / 4000);

            // When TextLength is true the stored X and Y are swapped before scaling.
            double x = TextLength ? Backsubst.Point.Y : Backsubst.Point.X;
            double y = TextLength ? Backsubst.Point.X : Backsubst.Point.Y;

            // Otherwise the offset is added to the location, scaled by ByStream's size over
            // IsDeclared. Example: X 400, IsDeclared 4000, width 200 and ImageSize 1 give +20.
            Result = new FlexCel.Core.TPointF(
                Result.X - AutoGenerated.Left + ImageSize * ByStream.Width * x / IsDeclared,
                Result.Y - AutoGenerated.Top + ResultUrl * ByStream.Height * y / IsDeclared);

          return Result;
		}

        private void DrawLine(UserCast AllowedMethods, UserCast PadCharacter, FlexCel.Core.TUIRectangle IsUnreachable, FlexCel.Core.TUIRectangle AdditionalInfo, FlexCel.Core.TUIRectangle Setter,
			BitSet TileHeight, ConfigB StrictMode, FlexCel.Core.TFlxChartFont PagePos)
        {
            if (AllowedMethods.RootFrame == null) return;
            if (AllowedMethods.RootFrame.LabelOptions == null || AllowedMethods.RootFrame.LabelOptions.Deleted) return;
            if (AllowedMethods.RootFrame.TextOptions == null) return;

            double SumArgs;
            double PlusMinus;

            // SpeedOrders caches the measured title size, so TestReadString runs only when a
            // cached width or height is 0.
            double width = AllowedMethods.SpeedOrders.Width;
            double HEIGHT = AllowedMethods.SpeedOrders.Height;

            if (width == 0 || HEIGHT == 0)
            {
                AllowedMethods.SpeedOrders = TestReadString(IsUnreachable, AllowedMethods.RootFrame, StrictMode, "Axis Title", PagePos, AdditionalInfo);
                width = AllowedMethods.SpeedOrders.Width;
                HEIGHT = AllowedMethods.SpeedOrders.Height;
            }

            FlexCel.Core.TChartLegendPos lPlacement = BindWhere(AllowedMethods, PadCharacter);

            // A NativeColor axis gets its title centered horizontally over the plot rectangle,
            // either above or below it. Any other axis gets its title centered vertically, to its
            // left or right.
            if (AllowedMethods.NativeColor)
            {
                SumArgs = Setter.Left + Setter.Width / 2 - (width / 2);
                if (lPlacement == FlexCel.Core.TChartLegendPos.Top)
                {
                    // Above the plot, the title sits a full height above the top edge unless
                    // overlap is allowed. Example: top 50 and height 12 give Y = 38.
                    double offset = AllowedMethods.RootFrame.LabelOptions != null && AllowedMethods.RootFrame.LabelOptions.CanOverlapWithChart ? 0 : HEIGHT;
                    // When the axis labels reach above the plot, the title goes above them with a
                    // further SafeMode gap.
                    if (AllowedMethods.Inside.ChainLinks != null && AllowedMethods.Inside.ChainLinks.Value < Setter.Top)
                    {
                        PlusMinus = AllowedMethods.Inside.ChainLinks.Value - offset - TileHeight.SafeMode;
                    }
                    else
                    {
                        PlusMinus = Setter.Top - offset;
                    }
                }
                else
                {
                    // Below the plot, the title starts at the bottom edge, or ends at it when
                    // overlap is allowed.
                    double offset = AllowedMethods.RootFrame.LabelOptions != null && AllowedMethods.RootFrame.LabelOptions.CanOverlapWithChart ? HEIGHT : 0;
                    if (AllowedMethods.Inside.DateTimeRange != null && AllowedMethods.Inside.DateTimeRange.Value > Setter.Bottom)
                    {
                        PlusMinus = AllowedMethods.Inside.DateTimeRange.Value - offset + TileHeight.SafeMode;
                    }
                    else
                    {
                        PlusMinus = Setter.Bottom - offset;
                    }
                }
            }
            else
            {
                PlusMinus = Setter.Top + Setter.Height / 2 - (HEIGHT / 2);
                if (lPlacement == FlexCel.Core.TChartLegendPos.Left)
                {
                    double offset = AllowedMethods.RootFrame.LabelOptions != null && AllowedMethods.RootFrame.LabelOptions.CanOverlapWithChart ? 0 : width;
                    // The same rules as above apply sideways, using the label edges and the
                    // NotSerialized gap.
                    if (AllowedMethods.Inside.SchemaChngd != null && AllowedMethods.Inside.SchemaChngd.Value < Setter.Left)
                    {
                        SumArgs = AllowedMethods.Inside.SchemaChngd.Value - offset - TileHeight.NotSerialized;
                    }
                    else
                    {
                        SumArgs = Setter.Left - offset;
                    }
                }
                else
                {
                    double offset = AllowedMethods.RootFrame.LabelOptions != null && AllowedMethods.RootFrame.LabelOptions.CanOverlapWithChart ? width : 0;
                    if (AllowedMethods.Inside.LocalHost != null && AllowedMethods.Inside.LocalHost.Value > Setter.Right)
                    {
                        SumArgs = AllowedMethods.Inside.LocalHost.Value - offset + TileHeight.NotSerialized;
                    }
                    else
                    {
                        SumArgs = Setter.Right - offset;
                    }
                }
            }

            FlexCel.Core.TPointF location = new FlexCel.Core.TPointF(SumArgs - IsUnreachable.Left, PlusMinus - IsUnreachable.Top);
            if (AllowedMethods.RootFrame.LabelOptions.Position != FlexCel.Core.TChartLabelPosition.Value)
            {
                // Hmax is this axis when it is NativeColor and the paired axis otherwise, and Wmax
                // is the reverse. The X offset is negated only when Hmax is the paired axis with
                // SdkVersion set. The Y offset is negated unless Wmax is the paired axis with
                // SdkVersion set.
                UserCast Hmax = AllowedMethods.NativeColor ? AllowedMethods : PadCharacter;
                UserCast Wmax = !AllowedMethods.NativeColor ? AllowedMethods : PadCharacter;

                double oppXSign = Hmax.SdkVersion && Hmax != AllowedMethods ? -1 : 1;
                double oppYSign = Wmax.SdkVersion && Wmax != AllowedMethods ? 1 : -1;

                // Axis titles use a 1000-unit scale measured against the plot rectangle, unlike
                // the 4000 used for the chart title.
                location = TestFind(location, AllowedMethods.RootFrame, IsUnreachable, AdditionalInfo, Setter, 1000, AllowedMethods.NativeColor, oppXSign, oppYSign);
            }
            // The title is then clamped inside the chart rectangle.
            CreateMatch(IsUnreachable, ref location, new FlexCel.Core.TUIRectangle(0, 0, width, HEIGHT));

            AllowedMethods.RootFrame.PositionZeroBased = new FlexCel.Core.TChartRelativeRectangle(
                FlexCel.Core.TChartLayoutMode.Edge, FlexCel.Core.TChartLayoutMode.Edge,
                FlexCel.Core.TChartLayoutMode.Factor, FlexCel.Core.TChartLayoutMode.Factor,
                location.X / IsUnreachable.Width, location.Y / IsUnreachable.Height,
                width / IsUnreachable.Width, HEIGHT / IsUnreachable.Height);
            AllowedMethods.RootFrame.EnclosingRect = GetCachePath(IsUnreachable, AllowedMethods.RootFrame.EnclosingRect, location, width, HEIGHT, AllowedMethods.RootFrame.EnclosingRectRotation);
        }

		private FlexCel.Core.TUIRectangle GetCachePath(FlexCel.Core.TUIRectangle ServiceClient, FlexCel.Core.TUIRectangle BestFriend, FlexCel.Core.TPointF WhenExpression, double IsFriend, double Durable, double Endpoints)
		{
			// cX and cY are the center of the unrotated label box.
			double cX = WhenExpression.X + IsFriend / 2;
			double cY = WhenExpression.Y + Durable / 2;

			double sn = Math.Sin(Endpoints * Math.PI / 180);
			double cs = Math.Cos(Endpoints * Math.PI / 180);

			// The rotated extent comes from EnclosingRect and the angle in degrees. The returned
			// rectangle centers that extent on the same center, offset by the container's corner,
			// but keeps EnclosingRect's own width and height.
			FlexCel.Core.TUIRectangle rect = ConfigB.AnchorPoint2(BestFriend, sn, cs);
			return new FlexCel.Core.TUIRectangle(ServiceClient.Left + cX - rect.Width / 2, ServiceClient.Top + cY - rect.Height / 2, BestFriend.Width, BestFriend.Height);
		}

		private double ExtractDockBar(FlexCel.Core.TDataLabel LastExpr, FlexCel.Core.TUIRectangle ILRange, FlexCel.Core.TUIRectangle BookPrice, ConfigB MobileUrl, BitSet AutoSelect, FlexCel.Core.TFlxChartFont ByteProperty)
		{
			if (LastExpr == null) return 0;
            if (LastExpr.LabelOptions == null || LastExpr.LabelOptions.Deleted) return 0;
            if (LastExpr.TextOptions == null) return 0;
			// A title that may overlap the chart, or that was never positioned, takes no vertical
			// space.
			if (LastExpr.LabelOptions.CanOverlapWithChart) return 0;

			if (LastExpr.PositionZeroBased == null) return 0;

			// Example: Y2 of 0.1 on a chart 300 high with CorArrayValue 5 gives 35. A Y2 of 0
			// gives 0, with no gap added.
			double gap = LastExpr.PositionZeroBased.Value.Y2 == 0 ? 0 : AutoSelect.CorArrayValue;
			return LastExpr.PositionZeroBased.Value.Y2 * ILRange.Height + gap;
		}

		/// <summary>
		/// Gets the area for the plot inside the inner rect.
		/// </summary>
		private FlexCel.Core.TUIRectangle GetForeignKey(FlexCel.Core.JsonException NumberOne, FlexCel.Core.TChartPlotArea CompletionText, FlexCel.Core.TChartAxis[] ForumId, UserCast[] AskForLocation, UserCast[] AuthType,
			ref FlexCel.Core.TUIRectangle ChildObject, JContainer CurrentEntries, ConfigB SecretLength, FlexCel.Core.TDataLabel LeftMost, ref object[][] NoDefaultValue, BitSet CronExpression, FlexCel.Core.TChartOptions[] DateRangeType, FlexCel.Core.TDataLabel BreakBefore, FlexCel.Core.TFlxChartFont Parents, FlexCel.Core.TFlxChartFont DirectDelegate,
			FlexCel.Core.TUIRectangle ViewEngines)
		{
			FlexCel.Core.TUIRectangle rect;
            FlexCel.Core.TUIRectangle TextureRect = FlexCel.Core.TUIRectangle.Empty;

            // A missing plot area or an automatic position selects the automatic layout. Otherwise
            // the stored manual rectangle is used.
            bool GetIsn = CompletionText == null || CompletionText.Position.IsAutomatic;
			FlexCel.Core.TUIRectangle ATextureRect; //Rectangle inside axis labels and title.

			if (GetIsn)
			{
				// Automatic path: the title and spacing are removed from ChildObject, then
				// LoadIcon trims further. TextureRect keeps the rectangle from before that trim.
				rect = IsDbReference(ChildObject, LeftMost, CronExpression);
				rect = UpdateSubject(rect, CronExpression, CurrentEntries);
				TextureRect = rect;

				rect = LoadIcon(ChildObject, rect, ViewEngines, SecretLength, AskForLocation, AuthType, CronExpression, DirectDelegate);
                ATextureRect = rect;
			}
			else
			{
				// Manual layout is relative to ChildObject or to ViewEngines, as
				// RectangleStartsAtZero decides.
				FlexCel.Core.TUIRectangle SourceRect = CompletionText.Position.RectangleStartsAtZero ? ChildObject : ViewEngines;

				FlexCel.Core.TChartRelativeRectangle ParamValue = CompletionText.Position.Rectangle;

				// A non-factor size is mapped through 2*v-1 and floored at 0. Example: X2 0.9
				// gives 0.8, and 0.4 gives 0.
				double sc = ParamValue.WidthMode == FlexCel.Core.TChartLayoutMode.Factor ? ParamValue.X2 : ParamValue.X2 * 2 - 1;
				if (sc < 0) sc = 0;
				double ss = ParamValue.HeightMode == FlexCel.Core.TChartLayoutMode.Factor ? ParamValue.Y2 : ParamValue.Y2 * 2 - 1;
				if (ss < 0) ss = 0;

				// The start point centers the size factor in the source. Example: factor 0.8 on a
				// width of 500 starts 50 in from Left.
				FlexCel.Core.TPointF pt = new FlexCel.Core.TPointF(SourceRect.Left + SourceRect.Width * (1 - sc) / 2, SourceRect.Top + SourceRect.Height * (1 - ss) / 2);
				rect = ParamValue.CalcRect(pt, SourceRect);

				rect = IntDefault(rect, ChildObject);

				// An outer target describes the plot with its labels, so the labels are laid out
				// inside it.
				if (CompletionText.Position.LayoutTarget == FlexCel.Core.TChartLayoutTarget.Outer)
				{
					rect = HasElementType(NumberOne, ForumId, AskForLocation, AuthType, SecretLength, ref NoDefaultValue,
						CronExpression, rect, rect, FlexCel.Core.TUIRectangle.Empty, false, rect);
				}
				ATextureRect = ChildObject;
			}
			// Both paths finish through HasElementType. Only the automatic path passes TextureRect
			// and true.
			rect = HasElementType(NumberOne, ForumId, AskForLocation, AuthType, SecretLength, ref  NoDefaultValue, CronExpression, ATextureRect, rect, TextureRect, true, ViewEngines);

			// The automatic path alone gets the AsBsonDateTime adjustment and, after
			// TestOutInline, AtomHat4 with the single whole-series label.
			if (GetIsn) rect = MixinsArgs(TextureRect, rect, CronExpression.AsBsonDateTime);
			rect = TestOutInline(DateRangeType, rect.X, rect.Y, rect.Right, rect.Bottom);
			if (GetIsn) rect = AtomHat4(DateRangeType, BreakBefore, rect);
			return rect;
		}

		private FlexCel.Core.TUIRectangle IntDefault(FlexCel.Core.TUIRectangle VisitorPlugins, FlexCel.Core.TUIRectangle Int64N)
		{
			// Returns the first rectangle unchanged when it already lies inside the second.
			// Otherwise it returns the intersection. Example: (0,0,200,100) and (10,10,190,90)
			// give (10,10,190,90).
			if (VisitorPlugins.Left >= Int64N.Left && VisitorPlugins.Right <= Int64N.Right &&
				VisitorPlugins.Top >= Int64N.Top && VisitorPlugins.Bottom <= Int64N.Bottom) return VisitorPlugins;
			
			return FlexCel.Core.TUIRectangle.FromLTRB(Math.Max(VisitorPlugins.Left, Int64N.Left), 
				Math.Max(VisitorPlugins.Top, Int64N.Top), Math.Min(VisitorPlugins.Right, Int64N.Right), 
				Math.Min(VisitorPlugins.Bottom, Int64N.Bottom));
		}

    #endregion
    }
}
