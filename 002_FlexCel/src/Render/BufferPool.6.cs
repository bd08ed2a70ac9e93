/*
 * Works out the value and category axis ranges of a chart from its series data, draws axis lines
 * and tick marks, and paints each chart group's series. ToCode fills the two value axes and the
 * point counts. Unindent must run after it, because each category axis takes the opposite
 * orientation of its value axis and uses those point counts. ReadData paints the series through
 * GetReport, then processes the per-axis data and a pending schedule collected along the way. For
 * 100% stacked groups the series values are overwritten in place with percentages, after one
 * snapshot of the originals is taken.
 */
using System;
using FlexCel.Core;
using System.Globalization;


namespace FlexCel.Render 
{
	#region BufferPool

	internal partial class BufferPool : BrushSorter
	{

		/// <summary>
		/// Draws the axis line only when the axis has a ConfirmMore value; the pen built from it is
		/// disposed by the using block. AxisRect is passed for both rectangle arguments.
		/// </summary>
		private void  AsRedirect(OcticonPath  Canvas, TUIRectangle  AxisRect, TypeNameObject  Axis, TypeNameObject  OtherAxis, double  AxisPos) 
		{ 
			if (Axis.ConfirmMore != null)
			{
				using (TUIPen AxisPen = DefineMethods(Axis.ConfirmMore)) 
				{ 
					EvaluateParams(Canvas, AxisPen, AxisRect, AxisRect, AxisPos, OtherAxis, Axis, MyBehavior.Log4netLogger); 
				} 
			}
		} 
		
		/// <summary>
		/// Builds the band that tick marks occupy around AxisPos. Inside ticks extend to the
		/// negative side, Outside to the positive side, and Cross to both. None leaves both offsets
		/// at zero, giving an empty band on the axis line. Example, horizontal Inside with
		/// TickLength 3: top=-3 and bottom=0, so the band runs from AxisPos-3 to AxisPos.
		/// </summary>
		private static TUIRectangle SaveContext(TTickType TickType, TUIRectangle AxisRect, bool Horizontal, double AxisPos, double TickLength, bool Forward)
		{
			double top = 0;
			double bottom = 0;

			switch (TickType)
			{
				case TTickType.Inside:
					top = -TickLength;
					break;

				case TTickType.Outside:
					bottom = TickLength;
					break;

				case TTickType.Cross:
					top = -TickLength;
					bottom = TickLength;
					break;
			}
			// Reversing swaps and negates the offsets, which mirrors the band onto the other side
			// of the axis. In the example, Inside becomes top=0 and bottom=3. Cross stays
			// symmetric.
			if (Forward == false)
			{
				double temp = bottom;
				bottom = -top;
				top = -temp;
			}

			if (Horizontal)
			{
				return TUIRectangle.FromLTRB(AxisRect.Left, AxisPos + top, AxisRect.Right, AxisPos + bottom);
			}
			else
			{
				// Vertical axes subtract the offsets, so for the same tick type the band lies on
				// the opposite side from the horizontal case.
				return TUIRectangle.FromLTRB(AxisPos - top, AxisRect.Top, AxisPos - bottom, AxisRect.Bottom);
			}
		}

		/// <summary>
		/// Draws the major and minor tick marks of one axis. It returns at once when the axis has
		/// no ByReference tick settings. Major ticks use a third of TickLength and minor ticks a
		/// fifth; for TickLength 15 that is 5 and 3. Both calls share one TickPositions list.
		/// </summary>
		private void  IsWindow(OcticonPath  Canvas, TUIRectangle  AxisRect, TypeNameObject  Axis, TypeNameObject  OtherAxis, double  AxisPos, double  TickLength, bool  Forward, double  Offset, bool  Invert) 
		{ 
			if (Axis.ByReference == null) return;
			System.Collections.Generic.List<double> TickPositions = new System.Collections.Generic.List<double>();
			
			if (Axis.ByReference.MajorTickType != TTickType.None || Axis.ByReference.MinorTickType != TTickType.None) 
			{ 
				TUIRectangle MajorTickClip = SaveContext(Axis.ByReference.MajorTickType, AxisRect, Axis.Advapi32, AxisPos, TickLength / 3, Forward); 
				TUIRectangle MinorTickClip = SaveContext(Axis.ByReference.MinorTickType, AxisRect, Axis.Advapi32, AxisPos, TickLength / 5, Forward); 
				
				using (TUIPen AxisPen = DefineMethods(Axis.ConfirmMore)) 
				{ 
					if (AxisPen != null) 
					{ 
						// Arrow heads are removed so that the axis line's arrow style is not drawn
						// on every tick.
						AxisPen.HeadArrow = TLineArrow.None; 
						AxisPen.TailArrow = TLineArrow.None; 
					} 

					// Unread suppresses the tick kind for which the axis draws gridlines of the
					// same kind.
					if (Axis.ByReference.MajorTickType != TTickType.None && !Unread(Axis, true)) 
					{ 
						Test3655Case2(Canvas, AxisPen, AxisRect, MajorTickClip, Axis, OtherAxis, Axis.ApiKey, Offset, TickPositions, Invert, Axis.Translations, true, false, MyBehavior.HmacProvider); 
					} 
					if (Axis.ByReference.MinorTickType != TTickType.None && !Unread(Axis, false)) 
					{ 
						Test3655Case2(Canvas, AxisPen, AxisRect, MinorTickClip, Axis, OtherAxis, Axis.Committer, Offset, TickPositions, Invert, Axis.TryReadString, true, true, MyBehavior.HmacProvider); 
					} 
				} 
			}
		}


		/// <summary>
		/// Returns true only when the axis has Notice set and ConfirmMore carries gridlines of the
		/// requested kind. ToCode sets Notice on radar value axes, and SimpleFieldGet sets it on
		/// category axes.
		/// </summary>
		private static bool  Unread(TypeNameObject  Axis, bool  Major) 
		{ 
			if (!Axis.Notice) return false; 
			
			if (Major) return Axis.ConfirmMore != null && Axis.ConfirmMore.MajorGridLines != null; 
			return Axis.ConfirmMore != null && Axis.ConfirmMore.MinorGridLines != null; 
		}



		/// <summary>
		/// Creates one Subscriptions per value axis and a shared Schedule, and lets GetReport paint
		/// the series and fill both. It then runs ReadAsJson on every axis pair before any
		/// CalcNewSizes call. The pending items are handled last.
		/// </summary>
		private void  ReadData(OcticonPath  Canvas, UdtSym  Workbook, ExcelChart  Chart, TChartOptions []  Options, TUIRectangle  PlotRect, ChartSeries []  Series, ChartBubbleSeries []  BubbleSeries, int []  PointCounts, TypeNameObject []  ValueAxes, TypeNameObject []  CategoryAxes, int []  SeriesCounts, CV_CFL_DATA  Groups, TUIRectangle  ClipRect, TChartPlotArea  PlotArea, ref bool  AxesDrawn, TUIRectangle []  []  BarRects) 
		{ 
			Subscriptions [] AxisData = new Subscriptions [ValueAxes.Length];
			
			Schedule Pending = new Schedule(); 
			
			for (int i = 0; i < AxisData.Length; i++) AxisData[i] = new Subscriptions(); 
			
			GetReport(Canvas, Workbook, Chart, Options, PlotRect, Series, BubbleSeries, PointCounts, ValueAxes, CategoryAxes, SeriesCounts, Groups, AxisData, Pending, ClipRect, PlotArea, ref AxesDrawn, BarRects); 
			
			for (int iRow = 0; iRow < ValueAxes.Length; iRow++) 
				ReadAsJson(Canvas, AxisData[iRow], CategoryAxes[iRow], ValueAxes[iRow]); 
			for (int iRow = 0; iRow < ValueAxes.Length; iRow++) 
				CalcNewSizes(Canvas, AxisData[iRow], CategoryAxes[iRow], ValueAxes[iRow]); 


			// Takes the largest overlap over every pending item with a non-empty MinusAssign, and
			// then passes that one value to every AddVariables call. If no item qualifies, the
			// value stays 0.
			double maxBarOverlap = 0; 
			for (int i = 0; i < Pending.ListBox; i++) 
			{ 
				TChartOptions seriesOptions = Options[Pending[i].Century.ChartOptionsIndex]; 
				if (Pending[i].MinusAssign != null && Pending[i].MinusAssign.Length > 0) 
				{ 
					double overlap = DownloadItem(Pending[i].Network, Pending[i].MinSpin, seriesOptions); 
					if (overlap > maxBarOverlap) maxBarOverlap = overlap; 
				} 
			} 

			for (int i = 0; i < Pending.ListBox; i++) 
			{ 
				bool sameOptions = CtorBadXri(Pending[i].FakeEnvelope.SeriesOptions, Pending[i].Century.Options[-1], null);
				AddVariables(Canvas, PlotRect, ClipRect, Options, Pending[i].Century, Pending[i].FakeEnvelope, Pending[i].MinusAssign, Pending[i].ParamTypes, Pending[i].SetupRequired, Pending[i].MinSpin, sameOptions, Pending[i].Network, maxBarOverlap); 
			} 
		} 
		
		/// <summary>
		/// The outer loop walks the chart groups, one per options entry. The inner loop scans every
		/// series but keeps only those whose ChartOptionsIndex equals the current group, so series
		/// are painted group by group in options order. The stacking buffers, points and pie state
		/// are reset for each group, so stacking only accumulates within one group.
		/// </summary>
		private void  GetReport(OcticonPath  Canvas, UdtSym  Workbook, ExcelChart  Chart, TChartOptions []  Options, TUIRectangle  PlotRect, ChartSeries []  Series, ChartBubbleSeries []  BubbleSeries, int []  PointCounts, TypeNameObject []  ValueAxes, TypeNameObject []  CategoryAxes, int []  SeriesCounts, CV_CFL_DATA  Groups, Subscriptions []  AxisData, Schedule  Pending, TUIRectangle  ClipRect, TChartPlotArea  PlotArea, ref bool  AxesDrawn, TUIRectangle [] []  BarRects) 
		{ 
			int[] seriesIndex = new int[SeriesCounts.Length];
			object[] originalValues = null;
			
			for (int i = 0; i < SeriesCounts.Length; i++) 
			{ 
				double[] stackedValues = null; 
				double[] stackedNegValues = null; 
				TPointF[] points = null;
				double pieState = 0;
				for (int s = 0; s < Series.Length; s++) 
				{ 
					//validate that this series is in the chart we are painting 
					int cti = Series[s].ChartOptionsIndex; 
					int ai = Options[cti].AxisNumber; 
					if (cti != i) continue; 
					// The category axis shares the value axis index only when that category axis
					// has DbPathDescr set; otherwise axis 0 is used.
					int cai = CategoryAxes[ai].DbPathDescr ? ai : 0;
					
					switch (Options[cti].ChartType) 
					{ 
						case TChartType.Area: 
							// A continue inside this switch moves on to the next series. It also
							// skips the seriesIndex increment at the end of the loop, so
							// seriesIndex counts only the series that were handled.
							if (ValueAxes[ai].ApiKey <= 0) continue; 
							if (Options[cti].IsStacked() && stackedValues == null) 
								stackedValues = new double[PointCounts[cai]]; 
							
							CastNegation(Chart, Series[s], Canvas, PlotRect, Options[cti], ((TAreaLineChartOptions)Options[cti]).DropBars, CategoryAxes[cai], ValueAxes[ai], 
								true, PointCounts[cai], stackedValues, ref points, Groups.RepeatMagic(s, cti), null, s == 0, s == Series.Length - 1, Pending, ref originalValues);
							
							break; 
							
						case TChartType.Bar: 
							if (ValueAxes[ai].ApiKey <= 0) continue; 
							if (Options[cti].IsStacked()) 
							{ 
								// Stacked bars keep separate positive and negative accumulators,
								// each sized to the category point count.
								if (stackedValues == null) stackedValues = new double[PointCounts[cai]]; 
								if (stackedNegValues == null) stackedNegValues = new double[PointCounts[cai]]; 
							} 
							
							GetScheduler(Chart, Series[s], seriesIndex[cti], SeriesCounts[cti], Canvas, Canvas.DispatchType, PlotRect, (TBarChartOptions)Options[cti], 
								CategoryAxes[cai], ValueAxes[ai], PointCounts[cai], stackedValues, stackedNegValues, Groups.RepeatMagic(s, cti),
								BarRects[cai], cai);
							break; 
							
						case TChartType.Line: 
							if (ValueAxes[ai].ApiKey <= 0) continue; 
							if (Options[cti].IsStacked() && stackedValues == null) 
								stackedValues = new double[PointCounts[cai]]; 
							TPointF[] LinePoints = null;
							// Line, radar, scatter and bubble series call OtherOperators before
							// painting when AxesDrawn is false. Its out parameter sets the flag,
							// so the call happens once per render. Area and bar series never
							// trigger it.
							if (!AxesDrawn) OtherOperators(Canvas, Workbook, PlotRect, ValueAxes, CategoryAxes, ClipRect, PlotArea, out AxesDrawn);
							CastNegation(Chart, Series[s], Canvas, PlotRect, Options[cti], ((TAreaLineChartOptions)Options[cti]).DropBars, CategoryAxes[cai], ValueAxes[ai],
								false, PointCounts[cai], stackedValues, ref LinePoints, Groups.RepeatMagic(s, cti), AxisData[ai], s == 0, s == Series.Length - 1, Pending, ref originalValues);
							
							break; 
							
						case TChartType.Pie: 
							// Pie drawing is bracketed by Sanity1 and OrTest on the canvas.
							// Afterwards the clip is set to the plot rectangle intersected with
							// BadGateway.
							Canvas.Sanity1(); 
							
							IsMemberMatch(Series[s], seriesIndex[cti], SeriesCounts[cti], Chart, Canvas, Workbook, PlotRect, (TPieChartOptions)Options[cti], ref pieState, Groups.RepeatMagic(s, cti));
							Canvas.OrTest(); 
							Canvas.Writable.SetClipReplace(AcceptsAny(PlotRect)); 
							
							break; 
						case TChartType.Radar: 
							if (ValueAxes[ai].ApiKey <= 0 || CategoryAxes[cai].ApiKey <= 0) continue; 
							if (!AxesDrawn) OtherOperators(Canvas, Workbook, PlotRect, ValueAxes, CategoryAxes, ClipRect, PlotArea, out AxesDrawn);

							TRadarChartOptions rco = (TRadarChartOptions)Options[cti];
							ForceSync(Chart, Series[s], Canvas, PlotRect, rco, rco.RadarStyle, CategoryAxes[cai], ValueAxes[ai], rco.RadarStyle == TChartRadarStyle.Filled, PointCounts[cai], ref points, Groups.RepeatMagic(s, cti), Pending);
							break; 
							
						case TChartType.Scatter: 
						case TChartType.Bubble: 
							if (ValueAxes[ai].ApiKey <= 0 || CategoryAxes[cai].ApiKey <= 0) continue; 
							if (!AxesDrawn) OtherOperators(Canvas, Workbook, PlotRect, ValueAxes, CategoryAxes, ClipRect, PlotArea, out AxesDrawn);

							WrappingSearch(Chart, Series[s], BubbleSeries[s], Canvas, PlotRect, (TScatterChartOptions)Options[cti], 
								CategoryAxes[cai], ValueAxes[ai], Groups.RepeatMagic(s, cti), Pending);
							break; 
					} 
					
					seriesIndex[cti]++; 
				} 
			} 
		} 
		
		/// <summary>
		/// Clips any rectangle to the BadGateway bounds.
		/// </summary>
		private TUIRectangle AcceptsAny(TUIRectangle Bounds) 
		{ 
			return BadGateway.Intersect(Bounds); 
		} 

		/// <summary>
		/// Sets AxesDrawn first, then swaps the BottomPadding clip for ClipRect limited to
		/// BadGateway. The finally block puts the previous clip back even if ExpectAllNodes throws.
		/// </summary>
		private void OtherOperators(OcticonPath Canvas, UdtSym Workbook, TUIRectangle PlotRect, TypeNameObject[] ValueAxes, TypeNameObject[] CategoryAxes, TUIRectangle ClipRect, TChartPlotArea PlotArea, out bool AxesDrawn) 
		{ 
			AxesDrawn = true;
			TUIRectangle oldClip = BottomPadding.ClipBounds;
			BottomPadding.SetClipReplace(AcceptsAny(ClipRect));
			try 
			{ 
				ExpectAllNodes(Canvas, ClipRect, PlotRect, Workbook, CategoryAxes, ValueAxes, PlotArea, false, true); 
			} 
			finally 
			{ 
				BottomPadding.SetClipReplace(oldClip); 
			} 
		} 
		
		/// <summary>
		/// True only for bar charts; it selects the bar-specific handling of negatives and
		/// percentage ranges.
		/// </summary>
		private static bool KeepRetrying(TChartType ChartType)
		{
			return ChartType == TChartType.Bar;
		}

		/// <summary>
		/// For groups in Stacked100 mode, rewrites each value as a percentage of the point's total
		/// span, stackedPos minus stackedNeg. Example: positives summing 30 and negatives summing
		/// -10 give a span of 40, so a value of 20 becomes 50. For bars, the axis range comes from
		/// the ends of the span: 100*30/40=75 and 100*-10/40=-25. Other types add each percentage
		/// to a running total per point, so the range follows the stack tops. Points whose span is
		/// not positive are left untouched.
		/// </summary>
		private static void CreatePopup(ChartSeries[] Series, TChartOptions[] Options, int[] PointCounts, TypeNameObject[] Axes, bool[] FirstMax, bool[] FirstMin, double[][] StackedNeg, double[][] StackedPos, bool Dates1904, ref object[][] OriginalValues)
		{
			double[][] acc = new double[Options.Length][];
			for (int i = 1; i <= Series.Length; i++)
			{
				int cti = Series[i - 1].ChartOptionsIndex;
				TChartOptions cbt = Options[cti];
 
				if (AsJEnumerable(cbt.ChartType)) continue;

				IStackedOptions stackedOptions = cbt as IStackedOptions;
				int ai = cbt.AxisNumber;

				if (stackedOptions == null || stackedOptions.StackedMode != TStackedMode.Stacked100) continue;

				// Only non-bar groups need the running percentage totals.
				if (!KeepRetrying(cbt.ChartType) && acc[cti] == null) acc[cti] = new double[PointCounts[ai]];

				for (int iPt = 0; iPt < PointCounts[ai]; iPt++)
				{
					// Stops at the end of a series that is shorter than the axis point count.
					if (Series[i - 1].DataValues == null || iPt >= Series[i - 1].DataValues.Length) break;
					double actBegin = StackedNeg[cti] == null ? 0 : StackedNeg[cti][iPt];
					double actEnd = StackedPos[cti] == null ? 0 : StackedPos[cti][iPt];
					double actSize = actEnd - actBegin;

					double val;
					// Values that InvokeDispose cannot read as numbers count as 0.
					if (!HistoryPad.InvokeDispose(Series[i - 1].DataValues[iPt], out val, Dates1904)) val = 0.0;

					if (actSize > 0)
					{
						double percentage = 100 * val / actSize;
						// The snapshot of all original values is taken once, just before the first
						// overwrite, and is shared by later calls through the ref parameter.
						if (OriginalValues == null) OriginalValues = AsMapped(Series);
						Series[i - 1].DataValues[iPt] = percentage;

						double maximum, minimum;

						if (KeepRetrying(cbt.ChartType))
						{
							maximum = 100 * actEnd / actSize;
							minimum = 100 * actBegin / actSize;
						}
						else
						{
							acc[cti][iPt] += percentage;
                            maximum = acc[cti][iPt];
                            minimum = maximum;
						}

						// FirstMax and FirstMin make the first value seen on an axis replace
						// whatever range the axis already held.
						if (FirstMax[ai] || maximum > Axes[ai].InnerRule)
						{
							Axes[ai].InnerRule = maximum;
							FirstMax[ai] = false;
						}
						if (FirstMin[ai] || minimum < Axes[ai].TheInner)
						{
							Axes[ai].TheInner = minimum;
							FirstMin[ai] = false;
						}
					}
				}
			}
		}

		private static bool AsJEnumerable(TChartType ChartType)
		{
			return ChartType == TChartType.Pie;
		}

		/// <summary>
		/// Copies each series' DataValues into a new array. Null series or null DataValues leave a
		/// null entry.
		/// </summary>
		private static object[][] AsMapped(ChartSeries[] s)
		{
			object[][] ret = new object[s.Length][];
			for (int i = 0; i < s.Length; i++)
			{
				if (s[i] != null && s[i].DataValues != null)
				{
					ret[i] = new object[s[i].DataValues.Length];
					for (int j = 0; j < s[i].DataValues.Length; j++)
						ret[i][j] = s[i].DataValues[j];
				}
			}
			return ret;
		}

		/// <summary>
		/// Always builds exactly two value axes. An axis with no matching chart axis, or a deleted
		/// one, gets RegisterType. Ranges are found in two passes over the series, then Stacked100
		/// groups are converted by CreatePopup, and finally each axis is padded, given a font and
		/// finished by NewLines and Sentiment.
		/// </summary>
		private void  ToCode(TUIRectangle PlotRect, UdtSym Workbook, ExcelChart Chart, ChartSeries []  Series, TChartOptions []  Options, TChartAxis []  ChartAxes, out int []  PointCounts, out TypeNameObject []  ValueAxes, out int []  SeriesCounts, ref object [] []  OriginalValues) 
		{ 
			PointCounts = new int[2];
			ValueAxes = new TypeNameObject [2];
			
			bool [] FirstMax = new bool[ValueAxes.Length];
			bool [] FirstMin = new bool[ValueAxes.Length];
			
			for (int i = 0; i < ValueAxes.Length; i++) 
			{ 
				ValueAxes[i] = new TypeNameObject(0, 0, 0, 0, false, false, false, false); 
				if (i >= ChartAxes.Length || ChartAxes[i].ValueAxis.Deleted) ValueAxes[i].RegisterType = true; 
				FirstMax[i] = true; 
				FirstMin[i] = true;
			}

			SeriesCounts = new int[Options.Length];
			double[][] positive = new double[Options.Length][];
			double[][] negative = new double[Options.Length][];
			double[][] stackedNeg = new double[Options.Length][];
			double[][] stackedPos = new double[Options.Length][];
			// Pass 0 counts series per group and finds the point count per axis. Pass 1 needs
			// those counts to size its accumulators, so it cannot be merged into the first pass.
			for (int j = 0; j < 2; j++)
			{
				for (int i = 1; i <= Series.Length; i++)
				{
					int cti = Series[i - 1].ChartOptionsIndex;
					// Pie series are counted too, because the increment comes before the pie skip.
					if (j == 0) SeriesCounts[cti]++;


					TChartOptions cbt = Options[cti];
					if (AsJEnumerable(cbt.ChartType)) continue;

					int ai = cbt.AxisNumber;
					// The bubble size ratio stored here later makes NeedsEscaping widen the range
					// so the bubbles fit.
					if (cbt.ChartType == TChartType.Bubble) ValueAxes[ai].ImageDesc = ((TScatterChartOptions)cbt).BubblePercentRatio;
					ValueAxes[ai].DbPathDescr = true;
					if (cbt.ChartType == TChartType.Radar) ValueAxes[ai].Notice = true;

					IStackedOptions stackedOptions = cbt as IStackedOptions;
					TStackedMode mode = stackedOptions == null ? TStackedMode.Standard : stackedOptions.StackedMode;

					if (mode == TStackedMode.Stacked100)
						ValueAxes[ai].InternalName = true;
					else
						ValueAxes[ai].CharSetNotSpec = true;

					if (KeepRetrying(cbt.ChartType) && ((TBarChartOptions)cbt).Horizontal)
						ValueAxes[ai].Advapi32 = true;

					if (Series[i - 1].DataValues == null) continue;

					TCategoryAxis nca = (ai < ChartAxes.Length && ChartAxes[ai].CategoryAxis is TCategoryAxis) ? (TCategoryAxis)ChartAxes[ai].CategoryAxis : null;
					bool isDateAxis = nca != null && ((nca.AxisOptions & TCategoryAxisOptions.DateAxis) != 0);

					if (j == 0)
					{
						if (Series[i - 1].DataValues.Length > PointCounts[ai])
							PointCounts[ai] = Math.Max(PointCounts[ai], OnPoolDisposed(Series[i - 1], isDateAxis));
					}
					else
					{
						int len = OnPoolDisposed(Series[i - 1], isDateAxis);
						for (int iPt = 0; iPt < len; iPt++)
						{
							object o = Series[i - 1].DataValues[iPt];
							// Empty cells become 0 only when the chart plots them as zero. Every
							// other non-double value is skipped.
							if (o == null && Chart.PlotEmptyCells == TPlotEmptyCells.Zero) o = 0.0;
							if (!(o is double)) continue;

							double val = Convert.ToDouble(o, CultureInfo.CurrentCulture);
							// On log-scale axes with a base of at least 2, values of zero or below
							// take no part in the range.
							if (GetMatches(ChartAxes, ai) && val <= 0) continue;

							// Negative bar values stack in their own matrix, so stacked bars grow
							// up and down separately. Example: 5, -3 and 4 at one point give a
							// positive total of 9 and a negative total of -3. Other chart types
							// add negatives into the positive matrix.
							double[][] matrix = val < 0 && KeepRetrying(cbt.ChartType) ? negative : positive;

							if (matrix[cti] == null)	matrix[cti] = new double[PointCounts[ai]];
							if (KeepRetrying(cbt.ChartType))
							{
								// For bars, the span arrays used by CreatePopup point to the same
								// positive and negative accumulators.
								stackedPos[cti] = positive[cti];
								stackedNeg[cti] = negative[cti];
							}
							else if (mode == TStackedMode.Stacked100)
							{
								if (stackedNeg[cti] == null) stackedNeg[cti] = new double[PointCounts[ai]];
								if (stackedPos[cti] == null) stackedPos[cti] = new double[PointCounts[ai]];
								if (val > 0)
									stackedPos[cti][iPt] += val;
								else
									stackedNeg[cti][iPt] += val;
							}

							// The accumulator is only written back in stacked modes, so Standard
							// and Clustered values stay as they are, since they add 0. In stacked
							// modes, values 2 then 3 at one point report 2 and then 5.
							if (iPt < PointCounts[ai])
							{
								val += matrix[cti][iPt];
								if (mode != TStackedMode.Standard && mode != TStackedMode.Clustered) matrix[cti][iPt] = val;
							}

							double valMax = val;
							double valMin = val;

							TChartErrorBars cb = Series[i - 1].VerticalErrorBars;

							// CastTest receives the series' vertical error bars and may change
							// valMax and valMin through its ref parameters.
							CastTest(iPt, ref valMax, ref valMin, cb);

							// Stacked100 ranges are set later by CreatePopup, after the values
							// become percentages.
							if (mode != TStackedMode.Stacked100)
							{
								if (FirstMax[ai] || valMax > ValueAxes[ai].InnerRule)
								{
									ValueAxes[ai].InnerRule = valMax;
									FirstMax[ai] = false;
								}
								if (FirstMin[ai] || valMin < ValueAxes[ai].TheInner)
								{
									ValueAxes[ai].TheInner = valMin;
									FirstMin[ai] = false;
								}
							}
						}
					}
				}
			}
			CreatePopup(Series, Options, PointCounts, ValueAxes, FirstMax, FirstMin, stackedNeg, stackedPos, BaseCommit.OptionsDates1904, ref OriginalValues);

			
			for (int ai = 0; ai < ValueAxes.Length; ai++)
			{
				// These flags are set before GetFloat reads the chart's value axis settings. The
				// checks below read OldAuthors and the range as GetFloat leaves them.
				ValueAxes[ai].Opcast = true;
				ValueAxes[ai].OldAuthors = true;
				ValueAxes[ai].DefaultResult = true;
				ValueAxes[ai].TextBottom = true;

				bool setBase = false;
				if (ai < ChartAxes.Length)
				{
					TChartAxis ch = ChartAxes[ai];
					GetFloat(false, Series, Options, ai, ValueAxes[ai], ch.ValueAxis);
				}
				
				
				if (ValueAxes[ai].CorrelationId == null) 
				{ 
					// The fallback font is a copy of the chart's default axis font, with its size
					// scaled. Example: Size20 of 400 at Scale 1.5 becomes 600.
					ValueAxes[ai].CorrelationId = (TFlxChartFont)Chart.DefaultAxisFont.Clone(); 
					ValueAxes[ai].CorrelationId.Font.Size20 = (int)Math.Round(Chart.DefaultAxisFont.Font.Size20 * Chart.DefaultAxisFont.Scale); 
				} 

				NeedsEscaping(ValueAxes[ai]);

				// A range that is all zero becomes 0 to 1. A minimum above the maximum sets the
				// maximum to twice the minimum; for example, a minimum of 5 gives a maximum of 10.
				// Both cases pass setBase to NewLines.
				if (ValueAxes[ai].OldAuthors && ValueAxes[ai].TheInner == ValueAxes[ai].InnerRule && ValueAxes[ai].TheInner == 0) 
				{
					ValueAxes[ai].InnerRule = ValueAxes[ai].TheInner + 1;
					setBase = true;
				}

				if (ValueAxes[ai].OldAuthors && ValueAxes[ai].TheInner > ValueAxes[ai].InnerRule)
				{
					ValueAxes[ai].InnerRule = ValueAxes[ai].TheInner * 2;
					setBase = true;
				}

				NewLines(BottomPadding, PlotRect, Workbook, FoundIssues, ValueAxes[ai], setBase);
				Sentiment(ValueAxes, ai);
			} 
		}


		/// <summary>
		/// Pads the range by the span divided by 6.66, times the bubble ratio percent. Example: a
		/// range of 0 to 100 with ratio 100 gives a delta of about 15.02. Each end moves only if
		/// its flag is set. A ratio of 0 leaves the range unchanged.
		/// </summary>
		private static void NeedsEscaping(TypeNameObject Axis)
		{
			if (Axis.ImageDesc == 0) return;
			double average = 6.66;
			double delta = (Axis.InnerRule - Axis.TheInner) / average * Axis.ImageDesc / 100;
			if (Axis.OldAuthors) Axis.InnerRule += delta;
			if (Axis.Opcast) Axis.TheInner -= delta;
		}


		/// <summary>
		/// For axes with AssertVar set, a minimum of zero or below, or NaN, becomes 1E-300, and a
		/// NaN maximum becomes double.MaxValue.
		/// </summary>
		private static void Sentiment(TypeNameObject [] Axes, int Index)
		{
			if (Axes[Index].AssertVar)
			{
				if (Axes[Index].TheInner <= 0 || double.IsNaN(Axes[Index].TheInner)) Axes[Index].TheInner = 1E-300;

			}

			if (Axes[Index].AssertVar && double.IsNaN(Axes[Index].InnerRule))
			{
				Axes[Index].InnerRule = double.MaxValue;

			}
		}


		/// <summary>
		/// True only when the chart axis exists, has LogScale set and uses a log base of at least
		/// 2.
		/// </summary>
		private static bool GetMatches(TChartAxis [] ChartAxes, int AxisIndex) 
		{ 
			if (AxisIndex >= ChartAxes.Length) 
				return false; 
			
			return (LongFromYaml(ChartAxes[AxisIndex].ValueAxis) & TValueAxisOptions.LogScale) != 0 && ChartAxes[AxisIndex].ValueAxis.LogBase >= 2; 
		} 

		/// <summary>
		/// Callers reach this only after checking that DataValues is not null. Example: 10 values
		/// and 8 categories on a date axis give 8.
		/// </summary>
		private static int OnPoolDisposed(ChartSeries Series, bool IsDateAxis)
		{
			if (Series.CategoriesValues == null || !IsDateAxis) return Series.DataValues.Length;
			return Math.Min(Series.DataValues.Length, Series.CategoriesValues.Length);
		}

		/// <summary>
		/// Always builds two category axes. Each takes its radar flag, its category presence and
		/// its bubble ratio from the series and options. A chart axis that is a TValueAxis is
		/// handled by GetFloat, and a TCategoryAxis by GetLineEnd. Without a chart axis, the four
		/// drawing flags are cleared.
		/// </summary>
		private void  Unindent(TUIRectangle PlotRect, UdtSym Workbook, ExcelChart Chart, ChartSeries []  Series, TChartOptions []  Options, TChartAxis []  ChartAxes, int []  PointCounts, TypeNameObject []  ValueAxes, out TypeNameObject []  CategoryAxes) 
		{ 
			CategoryAxes = new TypeNameObject[2];
			
			for (int i = 0; i < CategoryAxes.Length; i++) 
			{ 
				CategoryAxes[i] = new TypeNameObject(0, 0, 0, 0, false, false, true, false);
				CategoryAxes[i].TokenParameter = true; 
					
				CategoryAxes[i].Notice = SimpleFieldGet(i, Options); 
				CategoryAxes[i].MaxAgeToken = SetLineLength(Series, Options, i); 
				CategoryAxes[i].ImageDesc = DeleteTag(Series, Options, i); 

				if (i >= ChartAxes.Length || ChartAxes[i].CategoryAxis.Deleted) CategoryAxes[i].RegisterType = true; 
				CategoryAxes[i].Opcast = true; 
				CategoryAxes[i].OldAuthors = true; 
				CategoryAxes[i].TextBottom = true; 
				CategoryAxes[i].DefaultResult = true; 

				if (i < ChartAxes.Length) 
				{ 
					TValueAxis valueAxis = ChartAxes[i].CategoryAxis as TValueAxis; 
					if (valueAxis != null) 
					{ 
						GetFloat(true, Series, Options, i, CategoryAxes[i], valueAxis); 
						GetConverters(CategoryAxes, valueAxis, i); 
					} 
					
					
					TCategoryAxis categoryAxis = ChartAxes[i].CategoryAxis as TCategoryAxis; 
					if (categoryAxis != null) 
					{ 
						GetLineEnd(Series, Options, i, CategoryAxes[i], categoryAxis, BaseCommit.OptionsDates1904); 
						GetConverters(CategoryAxes, categoryAxis, i); 
						CategoryAxes[i].ExpectedType = categoryAxis.NumberFormatLinkedToSource; 
					} 

					if (!CategoryAxes[i].DbPathDescr) 
					{ 
						CategoryAxes[i].CreateChunk = true; 
					}
				} 
				else 
				{ 
					CategoryAxes[i].Opcast = false; 
					CategoryAxes[i].OldAuthors = false; 
					CategoryAxes[i].TextBottom = false; 
					CategoryAxes[i].DefaultResult = false; 
				} 
				
				if (CategoryAxes[i].CorrelationId == null) 
				{ 
					CategoryAxes[i].CorrelationId = (TFlxChartFont)Chart.DefaultAxisFont.Clone(); 
					CategoryAxes[i].CorrelationId.Font.Size20 = (int)Math.Round(Chart.DefaultAxisFont.Font.Size20 * Chart.DefaultAxisFont.Scale); 
				} 
				// Orientation is always the opposite of the matching value axis, so a horizontal
				// bar's value axis gives a vertical category axis.
				CategoryAxes[i].Advapi32 = !ValueAxes[i].Advapi32; 

				// ToEntry handles axes that are not Writing or have no category values. Otherwise
				// PageLeft runs first, and Writing axes then go to IsNotEmpty, while the others
				// are padded and laid out with NewLines.
				if (CategoryAxes[i].TokenParameter && (!CategoryAxes[i].Writing || !CategoryAxes[i].MaxAgeToken))
				{
					ToEntry(PlotRect, CategoryAxes[i], i, Series, Options, PointCounts);
				}
				else
				{
					UpdateDocument toDo = new UpdateDocument(BaseCommit);
					PageLeft(CategoryAxes[i], Series, Options, i, toDo);

					if (CategoryAxes[i].Writing)
					{
						IsNotEmpty(Workbook, CategoryAxes[i], Series, PlotRect);
					}
					else
					{
						NeedsEscaping(CategoryAxes[i]);
						NewLines(BottomPadding, PlotRect, Workbook, FoundIssues, CategoryAxes[i], false); 
					}
				}

				Sentiment(CategoryAxes, i);
			} 
		} 
		
		/// <summary>
		/// Only the first options entry on the given axis decides the result; later groups on that
		/// axis are ignored. Returns false when no group uses the axis.
		/// </summary>
		private static bool SimpleFieldGet(int AxisNumber, TChartOptions[] Options) 
		{ 
			for (int i = 0; i < Options.Length; i++) 
			{ 
			    if (Options[i].AxisNumber != AxisNumber) continue; 
				
			    return Options[i].ChartType == TChartType.Radar; 
			} 
			return false; 
		} 


		/// <summary>
		/// True when any non-pie series on the axis has category values.
		/// </summary>
		private static bool SetLineLength(ChartSeries[] Series, TChartOptions[] Options, int AxisNumber)
		{
			for (int i = 1; i <= Series.Length; i++)
			{
				int cti = Series[i - 1].ChartOptionsIndex;
				TChartOptions cbt = Options[cti];
				if (AsJEnumerable(cbt.ChartType) || cbt.AxisNumber != AxisNumber || Series[i - 1].CategoriesValues == null) continue;

				return true;
			}
			return false;
		}


		/// <summary>
		/// Returns the bubble ratio of the first bubble series on the axis, or 0 when there is
		/// none.
		/// </summary>
		private static int DeleteTag(ChartSeries[] Series, TChartOptions[] Options, int AxisNumber)
		{
			for (int i = 1; i <= Series.Length; i++)
			{
				int cti = Series[i - 1].ChartOptionsIndex;
				TChartOptions cbt = Options[cti];
				if (AsJEnumerable(cbt.ChartType) || cbt.ChartType != TChartType.Bubble || cbt.AxisNumber != AxisNumber) continue;

				return ((TScatterChartOptions)cbt).BubblePercentRatio;
			}
			return 0;
		}

	}
	#endregion


}
