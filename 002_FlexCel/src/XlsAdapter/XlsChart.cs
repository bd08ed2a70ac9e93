using System;
using System.Collections.Generic;
using System.IO;
using FlexCel.Core;

namespace FlexCel.XlsAdapter
{
	/// <summary>
	/// Provides methods to manage charts in XLS files: the charts read from a BIFF8 file, whose data
	/// is the chart record tree that <see cref="TChartRecords"/> holds (the CHART record and, below it,
	/// the series, the axis groups with their chart formats, legend and texts). Charts made in memory
	/// or read from xlsx files are <see cref="XlsxChart"/>.
	/// </summary>
	public class XlsChart : XlsBaseChart
	{
		#region Record ids
		private const int SerToCrtRecordId = 4165;
		private const int SerAuxTrendRecordId = 4171;
		#endregion

		#region Variables
		/// <summary>
		/// The record tree of the chart. Owned by the chart object, not by this class.
		/// </summary>
		[Borrower]
		private readonly TChartRecords Chart;
		#endregion

		#region Constructors
		internal XlsChart(ExcelFile xls, TChartSheet chartSheet, TCellList context)
			: base(xls, chartSheet, context)
		{
			Chart = PixAutoHide.TokenMissing;
			DoAfterConstruction(false);
		}
		#endregion

		#region Record tree
		/// <summary>
		/// The CHART record, parent of every other record of the chart; null when the tree holds none.
		/// </summary>
		private EnumValues ChartRecord
		{
			get
			{
				if (Chart == null) return null;
				EnumValues Result = Chart.FullExpressions;
				if (Result != null) return Result;
				// The loader does not always cache the CHART record, so it is looked up in the tree.
				FooLayout top = Chart.SetupExpression;
				if (top == null) return null;
				for (int i = 0; i < top.Count; i++)
				{
					Result = top[i] as EnumValues;
					if (Result != null) return Result;
				}
				return null;
			}
		}

		/// <summary>
		/// The direct children of the CHART record of type T, in file order.
		/// </summary>
		private List<T> ChartChildren<T>() where T : TChartRecord
		{
			EnumValues ch = ChartRecord;
			if (ch == null || ch.SubExpr == null) return new List<T>();
			return ch.SubExpr.ToStreamHead<T>();
		}

		/// <summary>
		/// Every SERIES record of the chart, those of the trendlines and error bars included, in file
		/// order. A series that belongs to another (SERPARENT) refers to it by its place in this list.
		/// </summary>
		private List<TChartSeriesRecord> AllSeries()
		{
			return ChartChildren<TChartSeriesRecord>();
		}

		/// <summary>
		/// The series shown in the chart: every SERIES record that is no trendline or error bar of
		/// another series.
		/// </summary>
		private List<TChartSeriesRecord> VisibleSeries()
		{
			List<TChartSeriesRecord> all = AllSeries();
			List<TChartSeriesRecord> Result = new List<TChartSeriesRecord>();
			foreach (TChartSeriesRecord s in all)
			{
				if (s.TestInt32RefId() < 0) Result.Add(s);
			}
			return Result;
		}

		/// <summary>
		/// The chart formats (subcharts) of the chart, each with the axis group that holds it, in file
		/// order: the primary axis group comes before the secondary one.
		/// </summary>
		private List<KeyValuePair<Model9, MyBehavior>> ChartFormats()
		{
			List<KeyValuePair<Model9, MyBehavior>> Result = new List<KeyValuePair<Model9, MyBehavior>>();
			foreach (Model9 axisGroup in ChartChildren<Model9>())
			{
				if (axisGroup.SubExpr == null) continue;
				foreach (MyBehavior format in axisGroup.SubExpr.ToStreamHead<MyBehavior>())
				{
					Result.Add(new KeyValuePair<Model9, MyBehavior>(axisGroup, format));
				}
			}
			return Result;
		}

		/// <summary>
		/// The drawing order of the chart format a series is plotted in (its SERTOCRT record); a series
		/// with none is in the first one.
		/// </summary>
		private static int ChartFormatOf(TChartSeriesRecord series)
		{
			if (series.SubExpr == null) return 0;
			for (int i = series.SubExpr.Count - 1; i >= 0; i--)
			{
				TXlsRecord r = series.SubExpr[i] as TXlsRecord;
				if (r != null && r.OriginalAsset == SerToCrtRecordId && r.RecordData != null && r.RecordData.Length >= 2) return r.GenericEnum(0);
			}
			return 0;
		}

		/// <summary>
		/// The series of the subchart subchartPos (1-based), in file order.
		/// </summary>
		private List<TChartSeriesRecord> SeriesOfSubchart(int subchartPos)
		{
			List<KeyValuePair<Model9, MyBehavior>> formats = ChartFormats();
			int drawingOrder = formats[subchartPos - 1].Value.FragmentCount;
			List<TChartSeriesRecord> Result = new List<TChartSeriesRecord>();
			foreach (TChartSeriesRecord s in VisibleSeries())
			{
				if (ChartFormatOf(s) == drawingOrder) Result.Add(s);
			}
			return Result;
		}

		/// <summary>
		/// The sheet properties record (SHTPROPS) of the chart, or null.
		/// </summary>
		private ListBlobEntry SheetProperties
		{
			get
			{
				List<ListBlobEntry> props = ChartChildren<ListBlobEntry>();
				if (props.Count == 0) return null;
				return props[props.Count - 1];
			}
		}

		/// <summary>
		/// The sheet that holds the chart, 1-based; 0 or less when the sheet was deleted.
		/// </summary>
		private int ChartSheet
		{
			get { return Workbook.GetSheetIndexFromID(CurrentSheet); }
		}

		private double FontScale
		{
			get { return Math.Min(FVerticalFontScaling, FHorizontalFontScaling); }
		}

		private static ChartSeries DeletedSheetSeries()
		{
			return new ChartSeries(String.Empty, String.Empty, String.Empty, TFlxFormulaErrorValue.ErrRef, new object[] { TFlxFormulaErrorValue.ErrRef }, new object[] { TFlxFormulaErrorValue.ErrRef }, null, null, 0, 0, 0);
		}

		/// <summary>
		/// Xls charts keep only what the BIFF8 records can hold; the members that would need records
		/// this file format has no place for are not changed in them.
		/// </summary>
		private static void NotInXlsCharts(string what)
		{
			throw new NotSupportedException(what + " can't be changed in charts read from xls files.");
		}
		#endregion

		#region Properties
		/// <summary>
		/// False for classic charts, true for XLSX charts.
		/// </summary>
		public override bool IsXlsxChart
		{
			get { return false; }
		}

		/// <summary>
		/// Gets or sets the current style for the chart. An xls chart has the default style 2 unless a
		/// future record (CRTMLFRT) that Excel 2007 and later write beside it says otherwise.
		/// </summary>
		public override ChartStyle Style
		{
			get
			{
				ChartStyle Result = new ChartStyle(2);
				EnumValues ch = ChartRecord;
				if (ch == null || ch.SubExpr == null) return Result;
				for (int i = 0; i < ch.SubExpr.Count; i++)
				{
					GeoJsonPoint frt = ch.SubExpr[i] as GeoJsonPoint;
					if (frt != null) Result = frt.SetRequisition(Result);
				}
				return Result;
			}
			set
			{
				NotInXlsCharts("The chart style");
			}
		}

		/// <summary>
		/// Gets the subchart count: the chart formats of all the axis groups.
		/// </summary>
		public override int SubchartCount
		{
			get
			{
				return ChartFormats().Count;
			}
		}

		/// <summary>
		/// Returns the number of series in a subchart.
		/// </summary>
		public override int SeriesInSubchart(int subchartPos)
		{
			CheckRange(subchartPos, 1, SubchartCount, FlxParam.SubchartPos);
			return SeriesOfSubchart(subchartPos).Count;
		}

		public override void AddSubchart(TChartType chartType, int axisIndex)
		{
			CheckRange(axisIndex, 0, 1, FlxParam.AxisIndex);
			NotInXlsCharts("The subcharts");
		}

		/// <summary>
		/// The frame of the whole chart: the FRAME record that is a direct child of the CHART record.
		/// </summary>
		public override TChartFrameOptions Background
		{
			get
			{
				List<AllQualifier> frames = ChartChildren<AllQualifier>();
				if (frames.Count == 0) return null;
				return frames[0].SetMemberValue(Workbook, true);
			}
			set
			{
				NotInXlsCharts("The chart background");
			}
		}

		/// <summary>
		/// How empty cells are plotted, as the SHTPROPS record keeps it (0 not plotted, 1 as zero, 2
		/// interpolated).
		/// </summary>
		public override TPlotEmptyCells PlotEmptyCells
		{
			get
			{
				ListBlobEntry props = SheetProperties;
				if (props == null) return TPlotEmptyCells.NotPlotted;
				return (TPlotEmptyCells)props.Byte2;
			}
			set
			{
				ListBlobEntry props = SheetProperties;
				if (props == null) NotInXlsCharts("How empty cells are plotted");
				props.RecordData[2] = (byte)value;
			}
		}

		/// <summary>
		/// True when the data of hidden rows and columns is plotted: the "plot visible cells only" bit
		/// (1) of the SHTPROPS record is clear.
		/// </summary>
		public override bool ShowDataInHiddenRowsAndCols
		{
			get
			{
				ListBlobEntry props = SheetProperties;
				if (props == null) return false;
				return props.Bit1Clear;
			}
			set
			{
				ListBlobEntry props = SheetProperties;
				if (props == null) NotInXlsCharts("Plotting hidden cells");
				if (value) props.RecordData[0] &= unchecked((byte)~0x02);
				else props.RecordData[0] |= 0x02;
			}
		}

		/// <summary>
		/// The options of each subchart, read from the chart type record of its chart format (BAR,
		/// LINE, PIE, AREA, SCATTER, RADAR, RADARAREA or SURF).
		/// </summary>
		public override TChartOptions[] ChartOptions
		{
			get
			{
				List<KeyValuePair<Model9, MyBehavior>> formats = ChartFormats();
				TChartOptions[] Result = new TChartOptions[formats.Count];
				for (int i = 0; i < Result.Length; i++)
				{
					Result[i] = ReadChartOptions(formats[i].Key, formats[i].Value);
				}
				return Result;
			}
		}

		/// <summary>
		/// Builds the options of one chart format from the first chart type record below it.
		/// </summary>
		private TChartOptions ReadChartOptions(Model9 axisGroup, MyBehavior format)
		{
			int axisNumber = axisGroup.SizeCell;
			bool varied = format.Hidden;
			int zOrder = format.FragmentCount;
			if (format.SubExpr == null) return new TUnknownChartOptions();
			ChartLineOptions seriesLines;
			TChartDropBars dropBars = ReadDropBars(format.SubExpr, out seriesLines);

			for (int i = 0; i < format.SubExpr.Count; i++)
			{
				TXlsRecord r = format.SubExpr[i] as TXlsRecord;
				if (r == null || r.RecordData == null) continue;
				byte[] d = r.RecordData;
				switch (r.OriginalAsset)
				{
					case 4119: //BAR: overlap, gap, flags (transposed, stacked, 100%, shadow).
						{
							int flags = r.GenericEnum(4);
							return new TBarChartOptions(axisNumber, varied, zOrder, BitConverter.ToInt16(d, 0), r.GenericEnum(2), (flags & 1) != 0,
								StackedMode((flags & 2) != 0, (flags & 4) != 0), (flags & 8) != 0, null, seriesLines, null);
						}
					case 4120: //LINE: flags (stacked, 100%, shadow).
						{
							int flags = r.GenericEnum(0);
							return new TLineChartOptions(axisNumber, varied, zOrder, StackedMode((flags & 1) != 0, (flags & 2) != 0), (flags & 4) != 0, null, dropBars, null);
						}
					case 4122: //AREA: flags (stacked, 100%, shadow).
						{
							int flags = r.GenericEnum(0);
							return new TAreaChartOptions(axisNumber, varied, zOrder, StackedMode((flags & 1) != 0, (flags & 2) != 0), (flags & 4) != 0, null, dropBars, null);
						}
					case 4121: //PIE: first slice angle, doughnut hole size, flags (shadow).
						{
							int donut = r.GenericEnum(2);
							return new TPieChartOptions(axisNumber, varied, zOrder, donut, donut > 0, r.GenericEnum(0), (r.GenericEnum(4) & 1) != 0, null, null);
						}
					case 4123: //SCATTER: bubble size ratio, bubble size kind, flags (bubbles, negative bubbles, shadow).
						{
							int flags = r.GenericEnum(4);
							TBubbleSizeType sizeType = r.GenericEnum(2) == 2 ? TBubbleSizeType.BubbleSizeIsWidth : TBubbleSizeType.BubbleSizeIsArea;
							return new TScatterChartOptions(axisNumber, varied, zOrder, null, r.GenericEnum(0), sizeType, (flags & 1) != 0, (flags & 2) != 0, (flags & 4) != 0, null);
						}
					case 4158: //RADAR
						return new TRadarChartOptions(axisNumber, varied, zOrder, null, TChartRadarStyle.Marker);
					case 4160: //RADARAREA
						return new TRadarChartOptions(axisNumber, varied, zOrder, null, TChartRadarStyle.Filled);
				}
			}
			return new TUnknownChartOptions();
		}

		/// <summary>
		/// The lines and bars a chart format draws beside its series: each CHARTLINE record (0 drop
		/// lines, 1 high-low lines, 2 series lines) is followed by the LINEFORMAT of its line, and the
		/// DROPBAR records are the up bars and then the down bars, each with its frame below it.
		/// </summary>
		private TChartDropBars ReadDropBars(FooLayout children, out ChartLineOptions seriesLines)
		{
			ChartLineOptions dropLines = null;
			ChartLineOptions hiLoLines = null;
			seriesLines = null;
			List<FrameProcSym> bars = children.ToStreamHead<FrameProcSym>();
			for (int i = 0; i + 1 < children.Count; i++)
			{
				CommonUtils line = children[i] as CommonUtils;
				TLineFormatRecord lineFormat = children[i + 1] as TLineFormatRecord;
				if (line == null || lineFormat == null) continue;
				if (line.IsDiagonal) dropLines = lineFormat.EmitOperator();
				else if (line.IsWithin) hiLoLines = lineFormat.EmitOperator();
				else if (line.IsNotWithin) seriesLines = lineFormat.EmitOperator();
			}

			TChartOneDropBar upBar = bars.Count > 0 ? new TChartOneDropBar(bars[0].ConvertToType(Workbook), bars[0].LightingValue) : null;
			TChartOneDropBar downBar = bars.Count > 1 ? new TChartOneDropBar(bars[1].ConvertToType(Workbook), bars[1].LightingValue) : null;
			if (dropLines == null && hiLoLines == null && upBar == null && downBar == null) return null;
			return new TChartDropBars(dropLines, hiLoLines, upBar, downBar);
		}

		private static TStackedMode StackedMode(bool stacked, bool percent)
		{
			if (!stacked) return TStackedMode.None;
			return percent ? TStackedMode.Stacked100 : TStackedMode.Stacked;
		}

		public override void SetChartOptions(int subchartPos, TChartOptions options)
		{
			CheckRange(subchartPos, 1, SubchartCount, FlxParam.SubchartPos);
			NotInXlsCharts("The chart options");
		}

		/// <summary>
		/// The plot area of the primary axis group: its frame and its position (the POS record of the
		/// axis group). It is automatic unless the SHTPROPS record says the plot area was placed by hand.
		/// </summary>
		public override TChartPlotArea PlotArea
		{
			get
			{
				List<Model9> groups = ChartChildren<Model9>();
				if (groups.Count == 0) return null;
				ListBlobEntry props = SheetProperties;
				// The plot area is placed by hand when SHTPROPS has bit 3 (manual plot area) set and
				// bit 4 (always automatic) clear.
				bool automatic = props == null || (props.RecordData[0] & 0x08) == 0 || !props.Bit4Clear;
				TChartPlotAreaPosition position = new TChartPlotAreaPosition(automatic, groups[0].RelativePosition, TChartLayoutTarget.Inner, false);
				return TChartSeriesRecord.Collect(Workbook, groups[0], position, automatic);
			}
			set
			{
				NotInXlsCharts("The plot area");
			}
		}

		/// <summary>
		/// Null unless a chart format has a CHART3D record.
		/// </summary>
		public override TChart3DOptions Chart3DOptions
		{
			get
			{
				foreach (KeyValuePair<Model9, MyBehavior> f in ChartFormats())
				{
					if (f.Value.SubExpr != null && f.Value.SubExpr.ShortAndInt<CompileSass>() >= 0) return new TChart3DOptions();
				}
				return null;
			}
		}

		public override ChartWallOptions Floor
		{
			get
			{
				if (Chart == null) return null;
				return Chart.IntRangeTest(Workbook, TChart3DPart.Floor);
			}
		}

		public override ChartWallOptions SideWall
		{
			get
			{
				if (Chart == null) return null;
				return Chart.IntRangeTest(Workbook, TChart3DPart.HeartbeatInfo);
			}
		}

		public override ChartWallOptions BackWall
		{
			get
			{
				if (Chart == null) return null;
				return Chart.IntRangeTest(Workbook, TChart3DPart.XWPFNamespace);
			}
		}
		#endregion

		#region Series
		/// <summary>
		/// Adds a series at the end of the series of the chart and returns the new number of series.
		/// </summary>
		public override int AddSeries(ChartSeries value)
		{
			CheckConnected();
			int cs = ChartSheet;
			if (cs < 1 || ChartRecord == null) XlsMessages.ThrowException(XlsErr.ErrInvalidChart);
			TChartSeriesRecord series = TChartSeriesRecord.RequestNull(Workbook, value, cs, Chart.CurrentExpressions, false, PixAutoHide.OpenId11);
			Chart.AddConstraints(series);
			return SeriesCount;
		}

		/// <summary>
		/// Removes the series index (1-based) with its trendlines and error bars.
		/// </summary>
		public override void DeleteSeries(int index)
		{
			CheckConnected();
			CheckRange(index, 1, SeriesCount, FlxParam.SeriesIndex);
			TChartSeriesRecord series = VisibleSeries()[index - 1];
			List<TChartSeriesRecord> all = AllSeries();
			int position = all.IndexOf(series);

			// The series and the ones that belong to it are removed from the last, so the places of
			// the ones still to remove stay as they are.
			List<int> removed = new List<int>();
			for (int i = all.Count - 1; i >= 0; i--)
			{
				if (i == position || all[i].TestInt32RefId() == position) removed.Add(i);
			}
			foreach (int i in removed) Chart.StartStopwatch(i);

			// The series left that belong to a series after a removed one (SERPARENT, 1-based) now
			// find it one place earlier for each removed series before it.
			for (int i = 0; i < all.Count; i++)
			{
				if (removed.Contains(i)) continue;
				TypeConvertKey parent = all[i].NamedRegister1<TypeConvertKey>();
				if (parent == null) continue;
				int parentPos = parent.MapField() - 1;
				int shift = 0;
				foreach (int r in removed) if (r < parentPos) shift++;
				if (shift > 0) FlexCel.Core.ByteArrayConverter.SetUInt16(parent.RecordData, 0, parentPos - shift + 1);
			}
		}

		public override ChartSeries GetSeries(int index, bool getDefinitions, bool getValues, bool getOptions)
		{
			CheckConnected();
			CheckRange(index, 1, SeriesCount, FlxParam.SeriesIndex);
			int cs = ChartSheet;
			if (cs < 1) return DeletedSheetSeries();
			return VisibleSeries()[index - 1].ReadIA64Image(Workbook, MonthMap, cs, getDefinitions, getValues, getOptions, FontScale, Workbook.OneGig, false);
		}

		public override ChartSeries GetSeriesInSubchart(int subchart, int indexInSubchart, bool getDefinitions, bool getValues, bool getOptions)
		{
			CheckConnected();
			CheckRange(subchart, 1, SubchartCount, FlxParam.SeriesIndex);
			List<TChartSeriesRecord> series = SeriesOfSubchart(subchart);
			CheckRange(indexInSubchart, 1, series.Count, FlxParam.SeriesIndex);
			int cs = ChartSheet;
			if (cs < 1) return DeletedSheetSeries();
			return series[indexInSubchart - 1].ReadIA64Image(Workbook, MonthMap, cs, getDefinitions, getValues, getOptions, FontScale, Workbook.OneGig, false);
		}

		/// <summary>
		/// Changes the title, values and categories definitions of a series.
		/// </summary>
		public override void SetSeries(int index, ChartSeries value)
		{
			CheckConnected();
			CheckRange(index, 1, SeriesCount, FlxParam.SeriesIndex);
			VisibleSeries()[index - 1].PrepareCache(Workbook, value, Chart.CurrentExpressions, PixAutoHide.OpenId11);
		}

		public override void SetSeriesInSubchart(int subchart, int indexInSubchart, ChartSeries value)
		{
			CheckConnected();
			CheckRange(subchart, 1, SubchartCount, FlxParam.SeriesIndex);
			List<TChartSeriesRecord> series = SeriesOfSubchart(subchart);
			CheckRange(indexInSubchart, 1, series.Count, FlxParam.SeriesIndex);
			series[indexInSubchart - 1].PrepareCache(Workbook, value, Chart.CurrentExpressions, PixAutoHide.OpenId11);
		}

		public override int SeriesCount
		{
			get
			{
				return VisibleSeries().Count;
			}
		}

		public override ChartBubbleSeries GetBubbleSeries(int index, bool getDefinitions, bool getValues)
		{
			CheckConnected();
			CheckRange(index, 1, SeriesCount, FlxParam.SeriesIndex);
			int cs = ChartSheet;
			if (cs < 1) return new ChartBubbleSeries();
			return VisibleSeries()[index - 1].CreateDeco(Workbook, MonthMap, cs, getDefinitions, getValues, Workbook.OneGig, false);
		}

		public override void SetBubbleSeries(int index, ChartBubbleSeries bubbleSeries)
		{
			CheckConnected();
			CheckRange(index, 1, SeriesCount, FlxParam.SeriesIndex);
			NotInXlsCharts("The bubble sizes");
		}
		#endregion

		#region Axis, labels, title and legend
		public override TChartAxis[] GetChartAxis()
		{
			if (Chart == null) return null;
			TChartAxis[] all = Chart.ForwardChar2(Workbook, CurrentSheet, MonthMap, FontScale, false);
			// The axis group of a pie holds no AXIS record: it has no axes, as a pie of an xlsx chart has none.
			return all == null ? null : Array.FindAll(all, axis => axis.CategoryAxis != null || axis.ValueAxis != null);
		}

		public override void SetChartAxis(TChartAxis axis)
		{
			NotInXlsCharts("The axes");
		}

		/// <summary>
		/// The texts of the chart (TEXT records below the CHART record): its title, axis titles and
		/// the data labels that stand for themselves.
		/// </summary>
		private List<TDataLabel> ReadTexts()
		{
			List<TDataLabel> Result = new List<TDataLabel>();
			int cs = ChartSheet;
			if (cs < 1) return Result;
			foreach (RootDialog text in ChartChildren<RootDialog>())
			{
				TDataLabel label = text.Test1744(Workbook, MonthMap, cs, true, true, FontScale, Workbook.OneGig, false);
				if (label != null) Result.Add(label);
			}
			return Result;
		}

		public override TDataLabel[] GetDataLabels()
		{
			List<TDataLabel> Result = new List<TDataLabel>();
			foreach (TDataLabel label in ReadTexts())
			{
				if (label.LinkedTo != TLinkOption.ChartTitle) Result.Add(label);
			}
			return Result.ToArray();
		}

		public override void SetDataLabels(TDataLabel[] labels)
		{
			NotInXlsCharts("The data labels");
		}

		/// <summary>
		/// Data labels that take their text from a range were added in Excel 2013 and are not kept in
		/// xls files, so the range is always empty.
		/// </summary>
		public override TDataLabelsRange GetDataLabelsRange(int chartIndex, int seriesIndex)
		{
			CheckRange(chartIndex, 1, SubchartCount, FlxParam.SeriesIndex);
			CheckRange(seriesIndex, 1, SeriesInSubchart(chartIndex), FlxParam.SeriesIndex);
			return new TDataLabelsRange();
		}

		public override void SetDataLabelsRange(int chartIndex, int seriesIndex, TDataLabelsRange value)
		{
			NotInXlsCharts("The data labels ranges");
		}

		public override TDataLabel GetTitle()
		{
			foreach (TDataLabel label in ReadTexts())
			{
				if (label.LinkedTo == TLinkOption.ChartTitle) return label;
			}
			return null;
		}

		public override void SetTitle(TDataLabel value)
		{
			NotInXlsCharts("The chart title");
		}

		/// <summary>
		/// The LEGEND record of the first chart format that has one, with the record that holds it.
		/// </summary>
		private MyControl FindLegend(out FooLayout parent, out int index)
		{
			foreach (KeyValuePair<Model9, MyBehavior> f in ChartFormats())
			{
				if (f.Value.SubExpr == null) continue;
				index = f.Value.SubExpr.ShortAndInt<MyControl>();
				if (index >= 0)
				{
					parent = f.Value.SubExpr;
					return (MyControl)f.Value.SubExpr[index];
				}
			}
			parent = null;
			index = -1;
			return null;
		}

		/// <summary>
		/// The legend: where it is docked, whether it may overlap the chart, its frame (FRAME below
		/// it), its text (TEXT below it) and its position. Null when the chart has no legend.
		/// </summary>
		public override TChartLegend GetChartLegend()
		{
			FooLayout parent;
			int index;
			MyControl legend = FindLegend(out parent, out index);
			if (legend == null) return null;

			EnumValues chart = ChartRecord;
			TChartFrameOptions frame = null;
			TChartTextOptions text = null;
			if (legend.SubExpr != null)
			{
				AllQualifier legendFrame;
				if (legend.SubExpr.ReadMethodBody<AllQualifier>(out legendFrame)) frame = legendFrame.SetMemberValue(Workbook, false);
				RootDialog legendText;
				if (legend.SubExpr.ReadMethodBody<RootDialog>(out legendText)) text = legendText.ForAll(Workbook, FontScale);
			}

			return new TChartLegend((TChartLegendPos)legend.ReadAssembly(chart), legend.GetDateTime(chart), frame, text, legend.TestIgnored(), legend.GetDefault());
		}

		public override void SetChartLegend(TChartLegend value)
		{
			NotInXlsCharts("The legend");
		}

		/// <summary>
		/// Removes the LEGEND record, with the records below it, from the chart format that holds it.
		/// </summary>
		public override void RemoveChartLegend()
		{
			FooLayout parent;
			int index;
			MyControl legend = FindLegend(out parent, out index);
			if (legend == null) return;
			parent.DrawEllipse(index);
		}

		/// <summary>
		/// The trendline of a series: the series that belongs to it (SERPARENT) and has a SERAUXTREND
		/// record; null when it has none.
		/// </summary>
		public override TChartTrendline GetTrendline(int chartIndex, int seriesIndex)
		{
			CheckRange(chartIndex, 1, SubchartCount, FlxParam.SeriesIndex);
			List<TChartSeriesRecord> series = SeriesOfSubchart(chartIndex);
			CheckRange(seriesIndex, 1, series.Count, FlxParam.SeriesIndex);

			List<TChartSeriesRecord> all = AllSeries();
			int position = all.IndexOf(series[seriesIndex - 1]);
			foreach (TChartSeriesRecord s in all)
			{
				if (s.TestInt32RefId() != position || s.SubExpr == null) continue;
				for (int i = 0; i < s.SubExpr.Count; i++)
				{
					TXlsRecord r = s.SubExpr[i] as TXlsRecord;
					if (r != null && r.OriginalAsset == SerAuxTrendRecordId) return ReadTrendline(s, r.RecordData);
				}
			}
			return null;
		}

		/// <summary>
		/// Reads a SERAUXTREND record: kind (byte 0), order or period (byte 1), intercept (8 bytes at
		/// 2, NaN when not set), show equation (10), show R squared (11), forecast forward (12) and
		/// backward (20).
		/// </summary>
		private static TChartTrendline ReadTrendline(TChartSeriesRecord series, byte[] d)
		{
			TChartTrendline Result = new TChartTrendline();
			int order = d[1];
			switch (d[0])
			{
				case 0:
					Result.TrendlineType = order <= 1 ? TChartTrendlineType.Linear : TChartTrendlineType.Polynomial;
					Result.Order = order;
					break;
				case 1: Result.TrendlineType = TChartTrendlineType.Exponential; break;
				case 2: Result.TrendlineType = TChartTrendlineType.Logarithmic; break;
				case 3: Result.TrendlineType = TChartTrendlineType.Power; break;
				default:
					Result.TrendlineType = TChartTrendlineType.MovingAverage;
					Result.Period = order;
					break;
			}
			double intercept = BitConverter.ToDouble(d, 2);
			Result.Intercept = double.IsNaN(intercept) ? (double?)null : intercept;
			Result.DisplayEquation = d[10] != 0;
			Result.DisplayRSquared = d[11] != 0;
			Result.Forward = BitConverter.ToDouble(d, 12);
			Result.Backward = BitConverter.ToDouble(d, 20);

			UrlContext format = series.NamedRegister1<UrlContext>();
			if (format != null)
			{
				TLineFormatRecord line = format.NamedRegister1<TLineFormatRecord>();
				if (line != null) Result.LineOptions = line.EmitOperator();
			}
			return Result;
		}

		public override void SetTrendline(int chartIndex, int seriesIndex, TChartTrendline trendline)
		{
			NotInXlsCharts("The trendlines");
		}
		#endregion

		#region Objects
		public override int ObjectCount
		{
			get
			{
				CheckConnected();
				return PixAutoHide.NonceLock.ObjectCount;
			}
		}

		public override TShapeProperties GetObjectProperties(int objectIndex, bool GetShapeOptions)
		{
			CheckConnected();
			CheckRange(objectIndex, 1, ObjectCount, FlxParam.ObjectIndex);
			return PixAutoHide.NonceLock.ParseBlockItem(Workbook, null, objectIndex - 1, null, GetShapeOptions, StackFrameNode.SchemeField);
		}

		public override void SetObjectText(int objectIndex, string objectPath, string text)
		{
			CheckConnected();
			CheckRangeObjPath(objectPath, objectIndex, 1, ObjectCount, FlxParam.ObjectIndex);
			PixAutoHide.NonceLock.SetText(Workbook, null, objectIndex - 1, objectPath, null, (TDrawingRichString)text, Workbook, null, 0);
		}

		public override void SetObjectText(int objectIndex, string objectPath, TRichString text)
		{
			CheckConnected();
			CheckRangeObjPath(objectPath, objectIndex, 1, ObjectCount, FlxParam.ObjectIndex);
			PixAutoHide.NonceLock.SetText(Workbook, null, objectIndex - 1, objectPath, text, TDrawingRichString.FromRichString(text, Workbook, TDrawingAlignment.Left), Workbook, null, 1);
		}

		public override void SetObjectText(int objectIndex, string objectPath, TDrawingRichString text)
		{
			CheckConnected();
			CheckRangeObjPath(objectPath, objectIndex, 1, ObjectCount, FlxParam.ObjectIndex);
			PixAutoHide.NonceLock.SetText(Workbook, null, objectIndex - 1, objectPath, null, text, Workbook, null, 2);
		}

		public override void DeleteObject(int objectIndex)
		{
			CheckConnected();
			CheckRange(objectIndex, 1, ObjectCount, FlxParam.ObjectIndex);
			PixAutoHide.DeleteObject(objectIndex - 1);
		}

		public override void DeleteObject(int objectIndex, string objectPath)
		{
			CheckConnected();
			CheckRangeObjPath(objectPath, objectIndex, 1, ObjectCount, FlxParam.ObjectIndex);
			PixAutoHide.DeleteObject(objectIndex - 1, objectPath);
		}

		public override void GetImage(int imageIndex, string objectPath, ref TXlsImgType imageType, Stream outStream, bool usesObjectIndex)
		{
			CheckConnected();
			CheckRangeObjPathOrImageIndex(imageIndex, usesObjectIndex, objectPath);
			PixAutoHide.NonceLock.GetImage(imageIndex - 1, objectPath, outStream, ref imageType, usesObjectIndex, TShapeOption.pib, false, false);
		}

		public override void GetImageAlternate(int imageIndex, string objectPath, out TXlsImgType imageType, Stream outStream, bool usesObjectIndex)
		{
			CheckConnected();
			CheckRangeObjPathOrImageIndex(imageIndex, usesObjectIndex, objectPath);
			imageType = TXlsImgType.Unknown;
			PixAutoHide.NonceLock.GetImage(imageIndex - 1, objectPath, outStream, ref imageType, usesObjectIndex, TShapeOption.pib, false, true);
		}
		#endregion
	}
}
