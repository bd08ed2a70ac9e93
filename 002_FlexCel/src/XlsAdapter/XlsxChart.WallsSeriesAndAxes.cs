using System;
using System.Collections.Generic;
#if (MONOTOUCH || ANDROID || NETFX_CORE)
using FlexCel.Render.Utils;
#else
#endif //MONOTOUCH || ANDROID
using FlexCel.Core;

namespace FlexCel.XlsAdapter
{
	/// <summary>
	/// xlsx: Charts 04312715/4.2.7
	/// </summary>
	public partial class XlsxChart: XlsBaseChart
	{		
		#region Private Methods
		private TChartOptions GetFrameType(ToolBoxPad pad)
		{
			TChartOptions to = new TLineChartOptions(IsMaxima(pad.AxisIds), pad.Gaps, 1, pad.LinesBetweenMarkers, false, null, ExecuteReader(pad.UpAndDown, pad.HighLow, pad.SeriesLines), null);
			return to;
		}

		private TChartOptions FixParent(LabelSym32 bar)
		{
			TChartOptions to = new TAreaChartOptions(IsMaxima(bar.AxisIds), bar.Overlap, 1, bar.Gaps, false, null, ExecuteReader(null, null, bar.SeriesLines), null);
			return to;
		}

		private TChartDropBars ExecuteReader(WebPair upDownBar, TObjectProperties highLowLines, TObjectProperties seriesLines)
		{
			if (upDownBar == null &&  highLowLines == null && seriesLines == null)
				return null;

			ChartLineOptions slines = seriesLines == null? null : new ChartLineOptions(seriesLines.ShapeBorder);
			ChartLineOptions hlLines = highLowLines == null ? null : new ChartLineOptions(highLowLines.ShapeBorder);

			TChartOneDropBar withTrue = upDownBar == null || upDownBar.UpBar == null? null : new TChartOneDropBar(new TChartFrameOptions(new ChartLineOptions(upDownBar.UpBar.ShapeBorder), new ChartFillOptions(upDownBar.UpBar.ShapeFill), false), (int)(upDownBar.Width * 100));
			TChartOneDropBar withTrue2 = upDownBar == null || upDownBar.DownBar == null? null : new TChartOneDropBar(new TChartFrameOptions(new ChartLineOptions(upDownBar.DownBar.ShapeBorder), new ChartFillOptions(upDownBar.DownBar.ShapeFill), false), (int)(upDownBar.Width * 100));
			return new TChartDropBars(slines, hlLines, withTrue, withTrue2);
		}

		private TChartOptions AbortSession(TXlsxPieChartBase surface, bool palette, int holes, double angle)
		{
			TChartOptions to = new TPieChartOptions(0, surface.values, 1, (int)Math.Round(angle * 100), palette, holes, false, null, null);
			return to;
		}

		private TChartOptions AsReadFile(PowFixture line)
		{
			return new TRadarChartOptions(IsMaxima(line.AxisIds), line.values, 1, null, DataTypesTest(line.RadarStyle));
		}

		private TChartRadarStyle DataTypesTest(TXlsxRadarStyle value)
		{
			switch (value)
			{
				case TXlsxRadarStyle.MultipleCategories: return TChartRadarStyle.Marker;
				case TXlsxRadarStyle.SharedCategories: return TChartRadarStyle.Filled;
				default: return TChartRadarStyle.Standard;
			}
		}

		private TChartOptions SetForeground(MethodFactory scatter)
		{
			TChartOptions to = new TScatterChartOptions(IsMaxima(scatter.AxisIds), scatter.ScatterStyle, 1, null, 0, TBubbleSizeType.None, false, false, false, null);
			return to;
		}

		private TChartOptions GetDestPath(PintaCanvas bubble)
		{
			return new TScatterChartOptions(IsMaxima(bubble.AxisIds), bubble.VaryColors, 1, null, (int)Math.Round(bubble.Scale * 100), MethodTests(bubble.SizeRepresents), true, bubble.ShowNegative, false, null);
		}

		private TBubbleSizeType MethodTests(TXlsxBubbleSizeKind value)
		{
			switch (value)
			{
				case TXlsxBubbleSizeKind.Width: return TBubbleSizeType.BubbleSizeIsWidth;
				case TXlsxBubbleSizeKind.Area: default: return TBubbleSizeType.BubbleSizeIsArea;
			}
		}

		private int IsMaxima(long[] axisIds)	
		{
			if (u8b12c57f830c450cba4d9cdebffa9c69 == null || u8b12c57f830c450cba4d9cdebffa9c69.CLIHeader == null || u8b12c57f830c450cba4d9cdebffa9c69.CLIHeader.Order == null) return 0;
			if (axisIds == null || axisIds.Length < 1) return 0;

			HashSet<long> ids = ValidateSecond();
			int j = 0;
			for (int i = 0; i < u8b12c57f830c450cba4d9cdebffa9c69.CLIHeader.Order.Count; i++)
			{
				if (ids.Contains(u8b12c57f830c450cba4d9cdebffa9c69.CLIHeader.Order[i].axId1))
				{
					if (u8b12c57f830c450cba4d9cdebffa9c69.CLIHeader.Order[i].axId1 == axisIds[0]) return j;
					j++;
				}
			}
			return 0;
		}

		private HashSet<long> ValidateSecond()
		{
			return u8b12c57f830c450cba4d9cdebffa9c69.CLIHeader.HavingToWhere();
		}

		private long[] GetMethodInfo(int axisIndex)
		{
			if (u8b12c57f830c450cba4d9cdebffa9c69 == null || u8b12c57f830c450cba4d9cdebffa9c69.CLIHeader == null || u8b12c57f830c450cba4d9cdebffa9c69.CLIHeader.Order == null) return null;

			if (axisIndex < 0)
				XlsMessages.ThrowException(XlsErr.ErrInvalidNegativeAxisId, axisIndex);
			
			HashSet<long> ids = ValidateSecond();
			int j = 0;
			for (int i = 0; i < u8b12c57f830c450cba4d9cdebffa9c69.CLIHeader.Order.Count; i++)
			{
				if (ids.Contains(u8b12c57f830c450cba4d9cdebffa9c69.CLIHeader.Order[i].axId1))
				{
					if (j == axisIndex)	return new long[] {u8b12c57f830c450cba4d9cdebffa9c69.CLIHeader.Order[i].axId1, u8b12c57f830c450cba4d9cdebffa9c69.CLIHeader.Order[i].axId2};
					j++;
				}
			}

			XlsMessages.ThrowException(XlsErr.ErrInvalidAxisId, axisIndex, ids.Count);

			return null;
		}
		#endregion
	
		#region Override Methods

		#region 3D
		public override TChart3DOptions Chart3DOptions
		{
			get => 
				//3D formats not implemented in xlsx or xlsb.
				null;
		}
		#endregion

		#region Walls
		/// <summary>
		///  This property gets the floor of the chart.
		///  If you want to change one property of the wall, you can get it, change the property, and then assign it back to the chart.
		/// </summary>
		public override ChartWallOptions Floor { 
			get 
			{
				return RangeOfNumbers(u8b12c57f830c450cba4d9cdebffa9c69.Floor);
			}
		}

		/// <summary>
		/// This property gets the side wall of the chart.
		/// If you want to change one property of the wall,you can get it, change the property, and then assign it back to the chart.
		/// </summary>
		public override ChartWallOptions SideWall
		{ 
			get
			{
				return RangeOfNumbers(u8b12c57f830c450cba4d9cdebffa9c69.SideWall);
			}
		}

		/// <summary>
		/// This property gets the back wall of the chart.
		/// If you want to change one property of the wall,you can get it, change the property, and then assign it back to the chart.
		/// </summary>
		public override ChartWallOptions BackWall
		{ 
			get 
			{
				return RangeOfNumbers(u8b12c57f830c450cba4d9cdebffa9c69.BackWall);
			}
		}


        private ChartWallOptions RangeOfNumbers(TXlsxChartWall walls)
        {
            if (walls == null || walls.PcPr == null) return null;
            return new ChartWallOptions(new ChartFillOptions(walls.PcPr.ShapeFill), new ChartLineOptions(walls.PcPr.ShapeBorder));
        }
		#endregion
		
		#region CellRanges

		/// <summary>
		/// Adds a new Series at the end of the Chart.
		/// </summary>
		/// <param name="value">Series to add to the chart.</param>
		/// <returns>Series index.</returns>
		public override int AddSeries(ChartSeries value)
		{
			if (u8b12c57f830c450cba4d9cdebffa9c69.CLIHeader.PivotFunctions.Count == 0)
				XlsMessages.ThrowException(XlsErr.ErrInvalidChart);

			u8b12c57f830c450cba4d9cdebffa9c69.CLIHeader.PivotFunctions[u8b12c57f830c450cba4d9cdebffa9c69.CLIHeader.PivotFunctions.Count - 1].MouseUp();

			int index = SeriesCount;
			CreateBlob(-1, index, value, true);

			return index;
		}

		/// <summary>
		/// Deletes an existing Series from the chart.
		/// </summary>
		/// <param name="index">Index of the series to delete (starts at 1).</param>
		public override void DeleteSeries(int index)
		{
			CheckRange(index, 1, SeriesCount, FlxParam.SeriesIndex);
			int ser = index - 1;

			int chartSeries = 0;
			for (int i = 0; i < u8b12c57f830c450cba4d9cdebffa9c69.CLIHeader.PivotFunctions.Count; i++)
			{
				int sc = u8b12c57f830c450cba4d9cdebffa9c69.CLIHeader.PivotFunctions[i].Different();
				if (chartSeries + sc > ser )
				{
					u8b12c57f830c450cba4d9cdebffa9c69.CLIHeader.PivotFunctions[i].TestOfTypeD(ser - chartSeries);
					if (u8b12c57f830c450cba4d9cdebffa9c69.CLIHeader.PivotFunctions[i].Different() == 0 && u8b12c57f830c450cba4d9cdebffa9c69.CLIHeader.PivotFunctions.Count > 1)
					{
						SendMessage(u8b12c57f830c450cba4d9cdebffa9c69.CLIHeader.PivotFunctions[i], i);
						u8b12c57f830c450cba4d9cdebffa9c69.CLIHeader.PivotFunctions.RemoveAt(i);						
					}					
					return;
				}
				else
					chartSeries += sc;
			}
		}

		private void SendMessage(TChartGroupBase token, int fromIndex)
		{
			var p = token as PropertyNode;
			if (p == null || p.AxisIds == null) return;

			if (WriteDateTimes(p.AxisIds, fromIndex)) return;

			//Remove axis too!
			for (int i = u8b12c57f830c450cba4d9cdebffa9c69.CLIHeader.Order.Count - 1; i >= 0; i--)
			{
				if (SumOfQueries(p.AxisIds, i))
					u8b12c57f830c450cba4d9cdebffa9c69.CLIHeader.Order.RemoveAt(i);
			}
		}

		//This prevents many copies of a series that refer to the same axis to delete all axes at once by accident. Excel doesn't allow that.
		private bool WriteDateTimes(long[] axisIds, int currentIndex)
		{
			for (int i = 0; i < u8b12c57f830c450cba4d9cdebffa9c69.CLIHeader.PivotFunctions.Count; i++)
			{
				if (i == currentIndex)continue;

				var p = u8b12c57f830c450cba4d9cdebffa9c69.CLIHeader.PivotFunctions[i] as PropertyNode;
				if (p == null || p.AxisIds == null) continue;

				for (int j = 0; j < p.AxisIds.Length; j++)
				{
					for (int k = 0; k < axisIds.Length; k++)						
					{
						if (p.AxisIds[j] == axisIds[k])
							return true;
					}
				}
			}

			return false;
		}

		private bool SumOfQueries(long[] axIds, int axis)
		{
			for (int i = 0; i < axIds.Length; i++)						
			{
				if (u8b12c57f830c450cba4d9cdebffa9c69.CLIHeader.Order[axis].axId1 == axIds[i])
					return true;
			}

			return false;
		}

		/// <summary>
		/// Gets information about a series in the chart.
		/// </summary>
		/// <param name="index">Index of the series to get (starts at 1).</param>
		/// <param name="getDefinitions">If <i>true</i> all the output definitions are valid. Otherwise, the key fields of the output definition are not valid.</param>
		/// <param name="getValues">If <i>true</i> all the output values are valid. Otherwise, the key fields of the output values are not valid.</param>
		/// <param name="getOptions">If <i>true</i> font and fill fields are returned.</param>
		/// <returns>A struct containing data about the series. Uses the current cell referece convention. </returns>
		public override ChartSeries GetSeries(int index, bool getDefinitions, bool getValues, bool getOptions)
		{
			CheckConnected();
			CheckRange(index, 1, SeriesCount, FlxParam.SeriesIndex);
			int cs = Workbook.GetSheetIndexFromID(CurrentSheet);
			if (cs < 1) return new ChartSeries(String.Empty, String.Empty, String.Empty, TFlxFormulaErrorValue.ErrRef, new object[]{TFlxFormulaErrorValue.ErrRef}, new object[]{TFlxFormulaErrorValue.ErrRef}, null, null, 0, 0, 0);

			int subchart;
			TXlsxChartSeries ser = u8b12c57f830c450cba4d9cdebffa9c69.CLIHeader.IntParse(index - 1, out subchart);
			return ser.Singularize(Workbook, MonthMap, cs, getDefinitions, getValues, getOptions, Math.Min(FVerticalFontScaling, FHorizontalFontScaling), Workbook.OneGig, ShowDataInHiddenRowsAndCols, subchart);
		}

		/// <summary>
		/// Gets information about a series in a particular subchart.
		/// </summary>
		/// <param name="subchart">Subchart to get series from (starts at 1).</param>
		/// <param name="indexInSubchart">Index of the series inside the subchart (starts at 1).</param>
		/// <param name="getDefinitions">If <i>true</i> all the output definitions are valid. Otherwise, the key fields of the output definition are not valid.</param>
		/// <param name="getValues">If <i>true</i> all the output values are valid. Otherwise, the key fields of the output values are not valid.</param>
		/// <param name="getOptions">If <i>true</i> font and fill fields are returned.</param>
		/// <returns>A struct containing data about the series. Uses the current cell referece convention. </returns>
		public override ChartSeries GetSeriesInSubchart(int subchart, int indexInSubchart, bool getDefinitions, bool getValues, bool getOptions)
		{
			CheckConnected();
			CheckRange(subchart, 1, SubchartCount, FlxParam.SeriesIndex);
			CheckRange(indexInSubchart, 1, SeriesInSubchart(subchart), FlxParam.SeriesIndex);

			int cs = Workbook.GetSheetIndexFromID(CurrentSheet);
			if (cs < 1) return new ChartSeries(String.Empty, String.Empty, String.Empty, TFlxFormulaErrorValue.ErrRef, new object[]{TFlxFormulaErrorValue.ErrRef}, new object[]{TFlxFormulaErrorValue.ErrRef}, null, null, 0, 0, 0);

			TXlsxChartSeries ser = u8b12c57f830c450cba4d9cdebffa9c69.CLIHeader.PivotFunctions[subchart - 1].GetPayload(indexInSubchart - 1);
			return ser.Singularize(Workbook, MonthMap, cs, getDefinitions, getValues, getOptions, Math.Min(FVerticalFontScaling, FHorizontalFontScaling), Workbook.OneGig, ShowDataInHiddenRowsAndCols, subchart - 1);
		}

		private void CreateBlob(int subChart, int indexInSubchart, ChartSeries value, bool isNew)
		{
			CheckConnected();
			CheckRange(indexInSubchart, 1, SeriesCount, FlxParam.SeriesIndex);
			int cs = Workbook.GetSheetIndexFromID(CurrentSheet);
			if (cs < 1) return;

			TXlsxChartSeries ser;
			if (subChart < 1)
			{
				int ignored;
				ser = u8b12c57f830c450cba4d9cdebffa9c69.CLIHeader.IntParse(indexInSubchart - 1, out ignored);
			}
			else
				ser = u8b12c57f830c450cba4d9cdebffa9c69.CLIHeader.PivotFunctions[subChart - 1].GetPayload(indexInSubchart - 1);

			int category = isNew? FromCategory(indexInSubchart - 1): -1;
			ser.ListChangesets(Workbook, cs, value, category);
		}

		/// <summary>
		/// Sets the value for an existing Series to the chart.
		/// </summary>
		/// <param name="index">Index of the series to set (starts at 1).</param>
		/// <param name="value">Value to set for the series.</param>
		public override void SetSeries(int index, ChartSeries value)
		{
			CreateBlob(-1, index, value, false);
		}

		/// <summary>
		/// Sets the value for an existing Series in a subchart.
		/// </summary>
		/// <param name="subchart">Subchart to set series from (starts at 1).</param>
		/// <param name="indexInSubchart">Index of the series inside the subchart (starts at 1).</param>
		/// <param name="value">Value to set for the series.</param>
		public override void SetSeriesInSubchart(int subchart, int indexInSubchart, ChartSeries value)
		{
			CreateBlob(subchart, indexInSubchart, value, false);
		}

		/// <summary>
		/// Returns the number of series in the chart.
		/// </summary>
		public override int SeriesCount
		{
			get
			{
				int result = 0;
				for (int i = 0; i < u8b12c57f830c450cba4d9cdebffa9c69.CLIHeader.PivotFunctions.Count; i++)
				{
					result += u8b12c57f830c450cba4d9cdebffa9c69.CLIHeader.PivotFunctions[i].Different();
				}
				return result;
			}
		}

		/// <summary>
		/// From Category chart, next series starts in a different "color".
		/// </summary>
		private int FromCategory(int serToIgnore)
		{
			int maxCateg = -1;	//category number in set.
			int maxVal = -2;	//val number in parent. There can be a line here and yet no cat number in the set.
			int chartSeries = 0;
			for (int i = 0; i < u8b12c57f830c450cba4d9cdebffa9c69.CLIHeader.PivotFunctions.Count; i++)
			{
				for (int j = 0; j < u8b12c57f830c450cba4d9cdebffa9c69.CLIHeader.PivotFunctions[i].Different(); j++)
				{
					chartSeries++;
					if (chartSeries - 1 == serToIgnore) continue;
                        if ((u8b12c57f830c450cba4d9cdebffa9c69.CLIHeader.PivotFunctions[i].GetPayload(j).calendarService) > maxCateg)
                            maxCateg = (int)(u8b12c57f830c450cba4d9cdebffa9c69.CLIHeader.PivotFunctions[i].GetPayload(j).calendarService);
                        if ((u8b12c57f830c450cba4d9cdebffa9c69.CLIHeader.PivotFunctions[i].GetPayload(j).enumToken) > maxCateg)
                            maxCateg = (int)(u8b12c57f830c450cba4d9cdebffa9c69.CLIHeader.PivotFunctions[i].GetPayload(j).enumToken);

				}
				maxVal += u8b12c57f830c450cba4d9cdebffa9c69.CLIHeader.PivotFunctions[i].Different();
			}
			if (maxVal > maxCateg) maxCateg = maxVal;
			return maxCateg + 1;
		}

		/// <summary>
		/// Gets the formulas associated with a bubble series.
		/// </summary>
		/// <param name="index">Index of the series to get (starts at 1).</param>
		/// <param name="getDefinitions">If <i>true</i> all the output definitions are valid. Otherwise, the key fields of the output definition are not valid.</param>
		/// <param name="getValues">If <i>true</i> all the output values are valid. Otherwise, the key fields of the output values are not valid.</param>
		/// <returns>A struct containing the formulas for the series.</returns>
		public override ChartBubbleSeries GetBubbleSeries(int index, bool getDefinitions, bool getValues)
		{
			CheckConnected();
			CheckRange(index, 1, SeriesCount, FlxParam.SeriesIndex);

			int cs = Workbook.GetSheetIndexFromID(CurrentSheet);
			if (cs < 1) return new ChartBubbleSeries();

			int subChart;
			TXlsxChartSeries ser = u8b12c57f830c450cba4d9cdebffa9c69.CLIHeader.IntParse(index - 1, out subChart);
			return ser.HasRules(Workbook, MonthMap, cs, getDefinitions, getValues, Workbook.OneGig, ShowDataInHiddenRowsAndCols);
		}


		/// <summary>
		/// Sets the formulas for a bubble series.
		/// </summary>
		/// <param name="index">Index of the series to set (starts at 1).</param>
		/// <param name="bubbleSeries">A struct containing the formulas and rules for the series.</param>
		public override void SetBubbleSeries(int index, ChartBubbleSeries bubbleSeries)
		{
			CheckConnected();
			CheckRange(index, 1, SeriesCount, FlxParam.SeriesIndex);

			int cs = Workbook.GetSheetIndexFromID(CurrentSheet);
			if (cs < 1) return;

			int subChart;
			var ser = u8b12c57f830c450cba4d9cdebffa9c69.CLIHeader.IntParse(index - 1, out subChart) as SubDestination;
			if (ser == null)
				XlsMessages.ThrowException(XlsErr.SeriesIsntBubble, index);
			
			ser.ReadXmlString(Workbook, cs, bubbleSeries);
		}
		#endregion

		#region Axis
		/// <summary>
		/// Gets information about the chart's axis.
		/// </summary>
		public override TChartAxis[] GetChartAxis()
		{
			List<TXlsxChartAxis> tags = u8b12c57f830c450cba4d9cdebffa9c69.CLIHeader.Order;
			List<TChartAxis> top = new List<TChartAxis>();
			HashSet<long> ids = ValidateSecond();

			int j = 0;
			for (int t = 0; t < tags.Count; t++)
			{
				var tag = tags[t];
				if (ids.Contains(tag.axId1))
				{
					top.Add(ArrayDouble(j, tag, tags[ZipFill(tag.axId2)]));
					j++;
				}
			}

			return top.ToArray();
		}

		/// <summary>
		/// Sets information about the chart's axis.
		/// </summary>
		/// <param name="axis">Holds data about the axis to set.</param>
		public override void SetChartAxis(TChartAxis axis)
		{
			if (axis == null) return;
			CheckRange(axis.Index, 0, 1, FlxParam.AxisIndex);

			long[] method = GetMethodInfo(axis.Index);
			InformToken(method[0], method[1], axis.CategoryAxis, axis.ValueAxis);
			InformToken(method[1], method[0], axis.ValueAxis, axis.CategoryAxis);
		}

		private void InformToken(long axId1, long axId2, TBaseAxis axis1, TBaseAxis axis2)
		{
            int i = ZipFill(axId1);

            if (axis1 is TCategoryAxis cat)
            {
                SystemRoles cax = new SystemRoles();
                cax.variableResize = cat.LabelOffset;
                if (cat.RangeOptions != null)
                {
                    cax.boundingClientRect = cat.RangeOptions.LabelFrequency == 0 ? (long?)null : cat.RangeOptions.LabelFrequency;
                    cax.scrollTarget = Math.Max(1, cat.RangeOptions.TickFrequency);
                    cax.shiftKey = !cat.RangeOptions.MultiLevelLabels;
                }
                else
                {
                    cax.boundingClientRect = 1;
                    cax.scrollTarget = 1;
                    cax.shiftKey = false;
                }

                GetRegex(cax, cat, axis2);
                cax.axId1 = axId1;
                cax.axId2 = axId2;
                u8b12c57f830c450cba4d9cdebffa9c69.CLIHeader.Order[i] = cax;
            }
            else if (axis1 is TValueAxis val)
            {
                TXlsxValueAxis val2 = new TXlsxValueAxis();
                val2.format = FromRgba(axis2);
                if ((val.AxisOptions & TValueAxisOptions.AutoMajor) == 0)
                    val2.Major = val.Major;
                else
                    val2.Major = null;

                if ((val.AxisOptions & TValueAxisOptions.AutoMinor) == 0)
                    val2.Minor = val.Minor;
                else
                    val2.Minor = null;

                TransformCall(val2, val, axis2);
                val2.axId1 = axId1;
                val2.axId2 = axId2;
                u8b12c57f830c450cba4d9cdebffa9c69.CLIHeader.Order[i] = val2;
            }
        }

		#endregion

		#endregion
	}
}
