#nullable disable
using System;
using FlexCel.Core;
using FlexCel.Render;
using TShapeTextBody = FlexCel.Core.TShapeTextBody;
using System.Drawing;

namespace FlexCel.XlsAdapter
{
	/// <summary>
	/// Provides methods to manage charts in XLSX files.
	/// </summary>
	public partial class XlsxChart : XlsBaseChart
	{
		
		[Borrower]
		readonly OneRowTable loginPage;
		[Borrower]
		readonly TXlsxChartSpace sidebar;

		/// <summary>The plot data of the chart, under the name the other parts of this class use.</summary>
		OneRowTable u8b12c57f830c450cba4d9cdebffa9c69 => loginPage;
		/// <summary>The xlsx chart data, under the name the other parts of this class use.</summary>
		TXlsxChartSpace ka60b8189f02742babbcaa48a79c03acf => sidebar;
		
		internal XlsxChart(ExcelFile xls, TChartSheet newLineFinder, TCellList socket)
			: base(xls, newLineFinder, socket)
		{
			sidebar = PixAutoHide.TokenMissing.EndAbortCopy();
			loginPage = sidebar.PicasaWeb;

			DoAfterConstruction(true);
		}

		#region Properties
		/// <summary>
		/// False for classic charts, true for XLSX charts.
		/// </summary>
		public override bool IsXlsxChart
		{
			get { return true; }
		}

		private TChartFrameOptions CreateSeed()
		{
			return AddBreakOrigin(sidebar.endShould, sidebar.OnStage);
		}

		private TChartFrameOptions AddBreakOrigin(TObjectProperties seed, bool roundCorners)
		{
			var line = new ChartLineOptions(seed == null ? null : seed.ShapeBorder);
			var fill = new ChartFillOptions(seed == null ? null : seed.ShapeFill);

			return new TChartFrameOptions(line, fill, roundCorners);
		}

		/// <summary>
		/// Gets or sets the current style for the chart.
		/// </summary>
		public override ChartStyle Style
		{
			get
			{
				return new ChartStyle(sidebar.EnvVarKey);
			}
			set
			{
				// Extended styles are stored 100 above their id, so extended style 5 is kept as
				// 105; plain styles keep their id unchanged.
				if (value.IsExtended)
					sidebar.EnvVarKey = value.Id + 100;
				else
					sidebar.EnvVarKey = value.Id;
			}
		}
		#endregion

		/// <summary>
		/// Gets the subchart count.
		/// A chart can consist of more than one subchart. For example, an pie/bar chart.
		/// Use SubchartCount to find out how many subcharts are there in the chart, and AddSubchart to add one to it.
		/// </summary>
		public override int SubchartCount
		{
			get
			{
				// Returns 0 when the plot data or its subchart list is missing, instead of
				// throwing.
				if (loginPage == null || loginPage.CLIHeader == null || loginPage.CLIHeader.handlers == null) return 0;
				return loginPage.CLIHeader.handlers.Count;
			}
		}

		/// <summary>
		/// Returns the number of series in a subchart.
		/// A chart can consist of more than one subchart. For example, an pie/bar chart.
		/// </summary>
		public override int SeriesInSubchart(int subchartPos)
		{
			if (loginPage == null || loginPage.CLIHeader == null || loginPage.CLIHeader.handlers == null) return 0;
			// subchartPos is one-based: 1 to SubchartCount.
			CheckRange(subchartPos, 1, loginPage.CLIHeader.handlers.Count, FlxParam.SubchartPos);

			return loginPage.CLIHeader.handlers[subchartPos - 1].Different();
		}

		/// <summary>
		/// Adds a subchart to the chart.
		/// A chart can consist of more than one subchart. For example, an pie/bar chart.
		/// Use SubchartCount to find out how many subcharts are there in the chart, and AddSubchart to add one to it.
		/// </summary>
		public override void AddSubchart(TChartType chartType, int axisIndex)
		{
			// Only the primary (0) or secondary (1) axis is accepted.
			CheckRange(axisIndex, 0, 1, FlxParam.AxisIndex);
			
			if (loginPage == null || loginPage.CLIHeader == null || loginPage.CLIHeader.handlers == null) return;
			// Trailing subcharts with no series are dropped before the new one is added, so
			// repeated calls without adding series do not pile up empty subcharts. Only the tail
			// is trimmed; an empty subchart before a non-empty one stays.
			while (loginPage.CLIHeader.handlers.Count > 0 && loginPage.CLIHeader.handlers[loginPage.CLIHeader.handlers.Count - 1].Different() == 0)
			{
				// Notifies with the subchart and its zero-based index before removing it from the
				// list.
				SendMessage(loginPage.CLIHeader.handlers[loginPage.CLIHeader.handlers.Count - 1], loginPage.CLIHeader.handlers.Count - 1);
				loginPage.CLIHeader.handlers.RemoveAt(loginPage.CLIHeader.handlers.Count - 1);
			}

			loginPage.CLIHeader.GetExpecting(chartType, axisIndex);
		}

		/// <summary>
		/// Gets or sets the chart background options.
		/// </summary>
		public override TChartFrameOptions Background
		{
			get
			{
				return CreateSeed();
			}
			set
			{
				// Null clears both the rounded corners and the frame properties.
				if (value == null)
				{
					sidebar.OnStage = false;
					sidebar.endShould = null;
				}
				else
				{
					CheckCounts(value, ref sidebar.endShould);

					sidebar.OnStage = value.RoundedCorners;
				}
			}
		}
		/// <summary>
		/// Gets a <see cref="TFlxFont"/> with the default font for the chart.
		/// Font is only fully supported in XLSX charts.
		/// </summary>
		public override TFlxChartFont DefaultFont
		{
			get
			{
				return Wizard(sidebar.transport, base.DefaultFont);
			}
			set
			{
				// A null value or a null font clears the three stored font parts. A null value
				// stops there; otherwise the new font is converted into the stored block.
				if (value == null || value.Font == null) { sidebar.transport.Text = null; sidebar.transport.BodyProperties = null; sidebar.transport.ListStyleXml = null; }
				if (value == null) return;
				ConvertBlock(Workbook, 0, TVFlxAlignment.bottom, THFlxAlignment.left, value.Font, ref sidebar.transport);
			}
		}

		/// <summary>
		/// Falls back to the base default when no font is stored.
		/// </summary>
		private TFlxChartFont Wizard(TShapeTextBody plugin, TFlxChartFont defaultFont)
		{
			return SetClusterDns(plugin, defaultFont) ?? defaultFont;
		}

		/// <summary>
		/// Gets a <see cref="TFlxFont"/> with the default font for the chart labels.
		/// Font is only fully supported in XLSX charts.
		/// </summary>
		public override TFlxChartFont DefaultLabelFont
		{
			get
			{
				return Wizard(sidebar.transport, base.DefaultLabelFont);
			}
		}

		/// <summary>
		/// Gets a <see cref="TFlxFont"/> with the default chart axis font.
		/// Font is only fully supported in XLSX charts.
		/// </summary>
		public override TFlxChartFont DefaultAxisFont
		{
			get
			{
				return Wizard(sidebar.transport, base.DefaultAxisFont);
			}
		}

		/// <summary>
		/// Gets a <see cref="TFlxFont"/> with the default chart axis title font.
		/// Font is only fully supported in XLSX charts.
		/// </summary>
		public override TFlxChartFont DefaultAxisTitleFont
		{
			get
			{
				return Wizard(sidebar.transport, base.DefaultAxisTitleFont);
			}
		}

		/// <summary>
		/// Gets a <see cref="TFlxFont"/> with the default font for the chart title.
		/// Font is only fully supported in XLSX charts.
		/// </summary>
		public override TFlxChartFont DefaultTitleFont
		{
			get
			{
				// Unlike the other default fonts, this does not fall back to the base title font,
				// so it may return null.
				return SetClusterDns(sidebar.transport, base.DefaultTitleFont);
			}
		}

		/// <summary>
		/// Indicates how to plot empty cells of the chart.
		/// </summary>
		public override TPlotEmptyCells PlotEmptyCells
		{
			get
			{
				return loginPage.StatusErros;
			}
			set
			{
				loginPage.StatusErros = value;
			}
		}

		/// <summary>
		/// Gets or sets if the chart should plot data in hidden rows or columns. By default <b>false</b>, the chart excludes this data.
		/// </summary>
		public override bool ShowDataInHiddenRowsAndCols
		{
			get
			{
				// The stored flag is the inverse of this property, so true in storage means hidden
				// data is excluded.
				return !loginPage.PositiveNegative;
			}
			set
			{
				loginPage.PositiveNegative = !value;
			}
		}

		/// <summary>
		/// Gets an array of <see cref="TChartOptions"/> (TAreaChartOptions, TBarChartOptions...) for the subcharts in this chart.
		/// </summary>
		public override TChartOptions[] ChartOptions
		{
			get
			{
				TChartOptions[] result = new TChartOptions[loginPage.CLIHeader.handlers.Count];
				for (int i = 0; i < result.Length; i++)
				{
					result[i] = GetFileName(loginPage.CLIHeader.handlers[i]);
					// Series options read from this chart are marked as XLSX so later edits follow
					// XLSX rules.
					if (result[i] != null && result[i].SeriesOptions != null) result[i].SeriesOptions.XlsxMode = true;
				}

				return result;
			}
		}

		/// <summary>
		/// Sets the chart options of a chart stored in the chart.
		/// A chart can consist of more than one subchart. For example, an pie/bar chart.
		/// Use SubchartCount to find out how many subcharts are there in the chart, and AddSubchart to add one to it.
		/// </summary>
		public override void SetChartOptions(int subchartPos, TChartOptions options)
		{
			CheckConnected();

			CheckRange(subchartPos, 1, loginPage.CLIHeader.handlers.Count, FlxParam.SubchartPos);

			RequestErrored(loginPage.CLIHeader.handlers[subchartPos - 1], options);
		}

		/// <summary>
		/// Columns turned into horizontal bars, or back, move the axes of their group to the other sides: an axis at the
		/// left goes to the bottom and one at the bottom to the left.
		/// </summary>
		private void SwapAxisSides(PropertyNode group)
		{
			if (group.AxisIds == null) return;
			foreach (long id in group.AxisIds)
			{
				int i = loginPage.CLIHeader.TestParam(id);
				if (i < 0) continue;
				TXlsxChartAxis axis = loginPage.CLIHeader.Axes[i];
				if (axis.AxisPosition == TXlsxAxisPos.l) axis.AxisPosition = TXlsxAxisPos.b;
				else if (axis.AxisPosition == TXlsxAxisPos.b) axis.AxisPosition = TXlsxAxisPos.l;
			}
		}

		/// <summary>
		/// Only Area, Bar, Line, Pie, Scatter and Bubble are written; any other type is silently
		/// ignored. Options of the wrong class make ObjectToString throw before any field is
		/// changed.
		/// </summary>
		private void RequestErrored(TChartGroupBase route, TChartOptions value)
		{
			switch (route.dispatcher)
			{
				case TChartType.Area:
					var areaOptions = value as TAreaChartOptions;
					ObjectToString(areaOptions, "area", "TAreaChartOptions");

					LabelSym32 areaToken = (LabelSym32)route;
					areaToken.render = areaOptions.StackedMode;
					areaToken.handlebarsFix = areaOptions.ChangeColorsOnEachSeries;
					areaToken.modulenamePath = RemoveNode(areaOptions.DropBars);

					break;
				case TChartType.Bar:
					var barOptions = value as TBarChartOptions;
					ObjectToString(barOptions, "bar", "TBarChartOptions");

					TXlsxBarChart barToken = (TXlsxBarChart)route;
					barToken.timestampToString = barOptions.CategoriesGap;
					// The bar overlap is stored negated, so an overlap of 30 is kept as -30;
					// TestInit negates it back when reading.
					barToken.first = -barOptions.BarOverlap;
					if ((barToken.failed == TXlsxBarDirection.removeHeaders) != barOptions.Horizontal) SwapAxisSides(barToken);
					barToken.failed = barOptions.Horizontal ? TXlsxBarDirection.removeHeaders : TXlsxBarDirection.SupremumUnknown;
					barToken.changeOrigin = barOptions.StackedMode;
					barToken.sendSig = barOptions.ChangeColorsOnEachSeries;
					break;
				case TChartType.Line:
					var lineOptions = value as TLineChartOptions;
					ObjectToString(lineOptions, "line", "TLineChartOptions");

					ToolBoxPad lineToken = (ToolBoxPad)route;
					lineToken.assetsFormat = ReadTimestamp(lineOptions.DropBars);
					lineToken.ioBadRequest = Route0(lineOptions.DropBars);
					lineToken.moduleColor = lineOptions.StackedMode;
					lineToken.GetPopularThemes = lineOptions.ChangeColorsOnEachSeries;
					lineToken.getAssets = RemoveNode(lineOptions.DropBars);

					break;
				case TChartType.Pie:
					var pieOptions = value as TPieChartOptions;
					ObjectToString(pieOptions, "pie", "TPieChartOptions");

					if (pieOptions.IsDoughnut)
					{
						SigType doughnutToken = route as SigType;
						// A pie subchart can't be switched to a doughnut or back here; the stored
						// kind must already match IsDoughnut, otherwise this throws.
						if (doughnutToken == null) XlsMessages.ThrowException(XlsErr.ErrCantChangeAPieToDoughnut);

						// DoughnutRadius and BubblePercentRatio are percentages stored as
						// fractions: 50 becomes 0.5.
						doughnutToken.holeSize = pieOptions.DoughnutRadius / 100d;
						doughnutToken.firstSliceAngle = pieOptions.FirstSliceAngle;
						doughnutToken.GetPopularThemes = pieOptions.ChangeColorsOnEachSeries;
					}
					else
					{
						Animal pieToken = route as Animal;
						if (pieToken == null) XlsMessages.ThrowException(XlsErr.ErrCantChangeADoughnutToPie);

						pieToken.firstSliceAngle = pieOptions.FirstSliceAngle;
						pieToken.GetPopularThemes = pieOptions.ChangeColorsOnEachSeries;
					}
					break;
				case TChartType.Scatter:
					var scatterOptions = value as TScatterChartOptions;
					ObjectToString(scatterOptions, "scatter", "TScatterChartOptions");

					MethodFactory scatterToken = (MethodFactory)route;
					scatterToken.GetPart = scatterOptions.ChangeColorsOnEachSeries;

					break;
				case TChartType.Bubble:
					var bubbleOptions = value as TScatterChartOptions;
					ObjectToString(bubbleOptions, "bubble", "TScatterChartOptions");

					PintaCanvas bubbleToken = (PintaCanvas)route;
					bubbleToken.VaryColors = bubbleOptions.ChangeColorsOnEachSeries;
					bubbleToken.Scale = bubbleOptions.BubblePercentRatio / 100d;
					bubbleToken.ShowNegative = bubbleOptions.ShowNegativeBubbles;
					bubbleToken.SizeRepresents = (bubbleOptions.BubbleSizeType == TBubbleSizeType.BubbleSizeIsArea ? TXlsxBubbleSizeKind.Area : TXlsxBubbleSizeKind.Width);
					break;
			}
		}

		private TObjectProperties RemoveNode(TChartDropBars dropBars)
		{
			// Returns null when there are no drop lines, so the stored token loses them; a
			// line-less DropLines still yields empty properties.
			if (dropBars == null || dropBars.DropLines == null) return null;

			TObjectProperties result = new TObjectProperties();
			if (dropBars.DropLines.Line != null)
			{
				result.ShapeBorder = dropBars.DropLines.Line.Clone();
			}
			return result;
		}

		private TObjectProperties ReadTimestamp(TChartDropBars dropBars)
		{
			if (dropBars == null || dropBars.HiLoLines == null) return null;

			TObjectProperties result = new TObjectProperties();
			if (dropBars.HiLoLines.Line != null)
			{
				result.ShapeBorder = dropBars.HiLoLines.Line.Clone();
			}
			return result;
		}

		private WebPair Route0(TChartDropBars upDownBars)
		{
			if (upDownBars == null) return null;

			WebPair result = new WebPair();
			// Defaults to 1.5, a 150% gap, when neither up nor down bars are given. Up bars take
			// precedence over down bars for the gap; 150 becomes 1.5.
			result.GapWidth = 1.5;

			if (upDownBars.UpBar != null)
			{
				result.GapWidth = upDownBars.UpBar.GapWidth / 100.0;
			}
			else if (upDownBars.DownBar != null)
			{
				result.GapWidth = upDownBars.DownBar.GapWidth / 100.0;
			}

			if (upDownBars.UpBar != null)
			{
				CheckCounts(upDownBars.UpBar.Frame, ref result.UpBarSeedProperties);
			}
			if (upDownBars.DownBar != null)
			{
				CheckCounts(upDownBars.DownBar.Frame, ref result.DownBarSeedProperties);
			}

			return result;
		}

		private void ObjectToString(TChartOptions options, string expectedType, string expectedOptions)
		{
			if (options == null) XlsMessages.ThrowException(XlsErr.ErrInvalidChartOptions, expectedType, expectedOptions);
		}

		/// <summary>
		/// Gets or sets the chart plot area.
		/// </summary>
		public override TChartPlotArea PlotArea
		{
			get
			{
				if (loginPage.CLIHeader == null) return null;
				TChartFrameOptions fo = AddBreakOrigin(loginPage.CLIHeader.toNamespacedPath, false);
				if (fo != null) fo.XlsxMode = true;
				return new TChartPlotArea(fo, OneInOneOut(), false);
			}
			set
			{
				ParseGlobal(value);
			}
		}
		
		private void ParseGlobal(TChartPlotArea plotArea)
		{
			// A null plot area leaves the chart unchanged. The plot container is created on first
			// use so that the frame and layout have somewhere to go.
			if (plotArea == null) return;
			if (loginPage.CLIHeader == null)  loginPage.CLIHeader = new TPlotArea();
			CheckCounts(plotArea.ChartFrameOptions, ref loginPage.CLIHeader.toNamespacedPath);
			TChartPlotAreaPosition p = plotArea.Position;
			WaitForPause(p.Rectangle, p.IsAutomatic, ref loginPage.CLIHeader.GetRequests, PageEvery(p.LayoutTarget));
		}

		/// <summary>
		/// Targets other than Outer and Inner are stored as no target at all.
		/// </summary>
		private TXlsxLayoutTarget? PageEvery(TChartLayoutTarget layoutTarget)
		{
			switch (layoutTarget)
			{
				case TChartLayoutTarget.Outer:
					return TXlsxLayoutTarget.forItem;
				case TChartLayoutTarget.Inner:
					return TXlsxLayoutTarget.enumeratorConfig;
				default:
					return null;
			}
		}

		private bool isCurrent
		{
			get
			{
				return loginPage.CLIHeader == null || loginPage.CLIHeader.GetRequests == null || loginPage.CLIHeader.GetRequests.manifest == null;
			}
		}

		/// <summary>
		/// Automatic layout only clears the manual rectangle and keeps the container. Manual layout
		/// always replaces the container with a new one, dropping any earlier settings in it.
		/// </summary>
		internal static void WaitForPause(TChartRelativeRectangle provideError, bool isAutomatic, ref Redirectable data95, TXlsxLayoutTarget? aspect3 = null)
		{
			if (isAutomatic)
			{
				if (data95 != null) data95.manifest = null;
			}
			else
			{
				data95 = new Redirectable();
				data95.manifest = new TXlsxManualLayout();
				TryGetRecord(provideError, data95.manifest, aspect3);
			}
		}

		private TChartPlotAreaPosition OneInOneOut()
		{
			if (isCurrent)
				return new TChartPlotAreaPosition(isCurrent, TChartRelativeRectangle.Automatic, TChartLayoutTarget.Inner, true);
			var m = loginPage.CLIHeader.GetRequests.manifest;
			// If any of the four coordinates is missing, the layout is reported as automatic even
			// though a manual container exists.
			if (!m.Top2.HasValue || !m.width.HasValue || !m.height.HasValue || !m.left.HasValue) 
				return new TChartPlotAreaPosition(isCurrent, TChartRelativeRectangle.Automatic, TChartLayoutTarget.Inner, true);
			// A stored layout with no target is read as Outer, while the automatic fallback above
			// reports Inner.
			var ct = m.layoutTarget.HasValue ? (TChartLayoutTarget)m.layoutTarget.Value : TChartLayoutTarget.Outer;

			return new TChartPlotAreaPosition(isCurrent, new TChartRelativeRectangle(SetDetails(m.x, TChartLayoutMode.Factor), 
				SetDetails(m.html, TChartLayoutMode.Factor), SetDetails(m.dubious, TChartLayoutMode.Factor), 
				SetDetails(m.panel, TChartLayoutMode.Factor), m.Top2.Value, m.width.Value, m.height.Value, m.left.Value), ct, true);
		}

		/// <summary>
		/// Auto has no stored value of its own, so in AsDeleteRight it is written the same as
		/// Factor and reads back as Factor.
		/// </summary>
		private static TChartLayoutMode ValidIfTrue(TXlsxLayoutMode mode)
		{
			switch(mode)
			{
				case TXlsxLayoutMode.XlsErrEnfOfFile:
					return TChartLayoutMode.Factor;
				case TXlsxLayoutMode.XlsErrLackRecords:
					return TChartLayoutMode.Edge;
				default:
					return TChartLayoutMode.Auto;
			}
		}

		private static TXlsxLayoutMode AsDeleteRight(TChartLayoutMode mode)
		{
			switch (mode)
			{
				case TChartLayoutMode.Factor:
					return TXlsxLayoutMode.XlsErrEnfOfFile;
				case TChartLayoutMode.Edge:
					return TXlsxLayoutMode.XlsErrLackRecords;
				case TChartLayoutMode.Auto:
				default:
					return TXlsxLayoutMode.XlsErrEnfOfFile;
			}
		}
		#region Recordset conversions
		/// <summary>
		/// Returns TUnknownChartOptions when the type is Unknown, or has no case, or when the
		/// stored object doesn't match its declared type. It never returns null.
		/// </summary>
		private TChartOptions GetFileName(TChartGroupBase current)
		{
			switch (current.dispatcher)
			{
				case TChartType.Area:
					LabelSym32 token = current as LabelSym32;
					if (token != null)
						return FixParent(token);
					break;
				case TChartType.Bar:
					TXlsxBarChart barToken = current as TXlsxBarChart;
					if (barToken != null)
						return TestInit(barToken);
					break;
				case TChartType.Line:
					ToolBoxPad token2 = current as ToolBoxPad;
					if (token2 != null)
						return GetFrameType(token2);
					break;
				case TChartType.Pie:
					Animal pieToken = current as Animal;
					if (pieToken != null)
						return AbortSession(pieToken, false, pieToken.firstSliceAngle, 0);
					SigType doughnutToken = current as SigType;
					if (doughnutToken != null)
						return AbortSession(doughnutToken, true, doughnutToken.firstSliceAngle, doughnutToken.holeSize);
					break;
				case TChartType.Radar:
					PowFixture radarToken = current as PowFixture;
					if (radarToken != null)
						return AsReadFile(radarToken);
					break;
				case TChartType.Scatter:
					MethodFactory scatterToken = current as MethodFactory;
					if (scatterToken != null)
						return SetForeground(scatterToken);
					break;
				case TChartType.Bubble:
					PintaCanvas bubbleToken = current as PintaCanvas;
					if (bubbleToken != null)
						return GetDestPath(bubbleToken);
					break;
				case TChartType.Unknown:
					break;
			}
			return new TUnknownChartOptions();
		}

		private TChartOptions TestInit(TXlsxBarChart analysisToken)
		{
			return new TBarChartOptions(IsMaxima(analysisToken.flush), analysisToken.sendSig, 1, -analysisToken.first, analysisToken.timestampToString,
				analysisToken.failed == TXlsxBarDirection.removeHeaders, analysisToken.changeOrigin, false, null, null, null);
		}
		#endregion
	}

}
