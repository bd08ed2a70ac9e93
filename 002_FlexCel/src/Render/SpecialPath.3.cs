/*
 * Works out the numeric ranges of a chart's two value axes and two category axes before the plot
 * is drawn. GetBlendOps scans the series twice: first it counts items per axis, then it builds
 * stacked totals and min/max values. GetRedirect then rescales 100%-stacked series to percentages.
 * Forward1 builds the category-axis ranges, and IsGlobal copies each axis's fixed settings over
 * the automatic defaults. SetContentType runs last on each axis so that log axes never keep a
 * non-positive or NaN bound.
 */
using System;
using System.Collections.Generic;
using FlexCel.Core;
using ExcelChart = FlexCel.Core.ExcelChart;
using System.Globalization;

namespace FlexCel.Render
{
	internal partial class SpecialPath: Immortal
	{
		private void WriteYaml(WarningRegions regions, SetOperation canvas, TUIRectangle chartBounds, MongoMessage[] valueLimits, MongoMessage[] categoryLimits, TUIRectangle plotBounds, TChartPlotArea plotArea, out bool scalingChanged)
		{
			scalingChanged = true;  //This function sets the axis bounds.

			// The current value is swapped for one derived from plotBounds only for the
			// IsAnonymous call, and the finally block puts it back even if that call throws.
			TUIRectangle OldPrCopy = StateEquals.BufferedOutput;
			StateEquals.Test3x1(MixedUnits(plotBounds));

			try
			{
				IsAnonymous(regions, plotBounds, chartBounds, canvas, categoryLimits, valueLimits, plotArea, false, true);
			}
			finally
			{
				StateEquals.Test3x1(OldPrCopy);
			}
		}

		/// <summary>
		/// True only for TChartType.Bar. Bars stack negatives in a separate array and take their
		/// 100% range from the totals, not from a running sum.
		/// </summary>
		private static bool IsInside(TChartType chartType)
		{
			return (chartType == TChartType.Bar);
		}


		/// <summary>
		/// Rescales each Stacked100 series in place so that every value becomes its share of the
		/// category total. It also updates the per-axis max/min with the firstMax/firstMin flags
		/// shared with GetBlendOps. GetBlendOps skipped min/max for these axes, so the flags are
		/// usually still true here.
		/// </summary>
		private static void GetRedirect(ChartSeries[] series, TChartOptions[] options, int[] itemsInBar, MongoMessage[] perAxis, bool[] firstMax, bool[] firstMin, double[][] negative, double[][] positive, bool zeroAsBlank, ref object[][] originalValues)
		{
			double[][] sumPerSeries = new double[options.Length][];


			for (int i = 1; i <= series.Length; i++)
			{
				int optIndex = series[i - 1].ChartOptionsIndex;
				TChartOptions co = options[optIndex];
				if (co.ChartType == TChartType.Pie) continue;

				IStackedOptions so = co as IStackedOptions;
				int axNumber = co.AxisNumber;

				if (so==null || so.StackedMode != TStackedMode.Stacked100) continue;

				if (!IsInside(co.ChartType))
				{
					// Non-bar options add up percentages series by series, so each point's top is
					// the cumulative percent so far.
					if (sumPerSeries[optIndex] == null) sumPerSeries[optIndex] = new double[itemsInBar[axNumber]];
				}

				for (int j = 0; j < itemsInBar[axNumber]; j++)
				{
					if (series[i - 1].DataValues == null || j >= series[i - 1].DataValues.Length) break;
					// negative holds the summed non-positive values (zero or less), so sum is the
					// total of absolute values. For example, positives 30 and negatives -10 give a
					// sum of 40, and a value of 30 becomes 75.
					double negX = negative[optIndex] == null? 0 : negative[optIndex][j];
					double posX = positive[optIndex] == null ? 0 : positive[optIndex][j];

					double sum = posX - negX;

					double cur;
					// A value that can't be read as a number counts as 0 and becomes 0%.
					if (!LeafUOct.EnumFieldProps(series[i - 1].DataValues[j], out cur, zeroAsBlank)) cur = 0;

					// A zero or NaN total fails this test, so those points keep their raw values
					// and don't move the limits.
					if (!(sum > 0)) continue;

					double percent = 100 * cur / sum;
					// The untouched values are copied only once, just before the first overwrite.
					// The ref parameter returns that copy to the caller.
					if (originalValues == null) originalValues = ExecuteAsGet(series);
					series[i - 1].DataValues[j] = percent;

					double p, n;

					if (IsInside(co.ChartType)) //place bars outside.
					{
						// For bars the axis spans the whole positive and negative split. With 30
						// and -10, p is 75 and n is -25.
						p = 100 * posX / sum;
						n = 100 * negX / sum;
					}
					else
					{
						sumPerSeries[optIndex][j] += percent;

						p = sumPerSeries[optIndex][j];
						n = p;
					}

					if (firstMax[axNumber] || p > perAxis[axNumber].LoopContinue)
					{
						perAxis[axNumber].LoopContinue = p;
						firstMax[axNumber] = false;
					}

					if (firstMin[axNumber] || n < perAxis[axNumber].MergeChunks)
					{
						perAxis[axNumber].MergeChunks = n;
						firstMin[axNumber] = false;
					}
				}
			}
		}

		/// <summary>
		/// Copies each series' DataValues into a new array of the same length. A null series or a
		/// null DataValues array leaves a null row, so the row indexes still match the series
		/// indexes.
		/// </summary>
		private static object[][] ExecuteAsGet(ChartSeries[] series)
		{
			object[][] ret = new object[series.Length][];

			for (int i = 0; i < series.Length; i++)
			{
				if (series[i] != null && series[i].DataValues != null)
				{
					ret[i] = new object[series[i].DataValues.Length];

					for (int j = 0; j < series[i].DataValues.Length; j++)
					{
						ret[i][j] = series[i].DataValues[j];
					}
				}
			}

			return ret;
		}

		/// <summary>
		/// Builds the limits for the two value axes. Pass 0 counts the series per option and the
		/// longest item count per axis, so that pass 1 can size the stacking arrays. Pass 1 adds up
		/// stacked values, applies vertical error bars and tracks min/max. After that, Stacked100
		/// values are rescaled and each axis gets its fixed settings, font, zero-range handling and
		/// final tick calculation.
		/// </summary>
		private void GetBlendOps(TUIRectangle bounds, SetOperation canvas, ExcelChart chart, ChartSeries[] series, TChartOptions[] options, TChartAxis[] axes, out int[] itemsPerAxis, out MongoMessage[] limits, out int[] seriesPerOption, ref object[][] originalValues)
		{
			itemsPerAxis = new int[2];
			limits = new MongoMessage[itemsPerAxis.Length];
			bool[] firstMax = new bool[limits.Length];
			bool[] firstMin = new bool[limits.Length];

			for (int k = 0; k < limits.Length; k++)
			{
				limits[k] = new MongoMessage(0, 0, 0, 0, false, false, false, false);
				// An axis that has no entry in axes, or whose value axis is deleted, is flagged
				// here. Unprotect later uses this flag to fold its range into the owner axis.
				if (k >= axes.Length || axes[k].ValueAxis.Deleted) limits[k].UserBinPath = true;

				firstMax[k] = true;
				firstMin[k] = true;
			}

			seriesPerOption = new int[options.Length];

			double[][] positive = new double[options.Length][];
			double[][] negative = new double[options.Length][];

			double[][] nInput = new double[options.Length][];
			double[][] pInput = new double[options.Length][];

			for (int pass = 0; pass < 2; pass++)
			{
				for (int i = 1; i <= series.Length; i++)
				{
					int optIndex = series[i - 1].ChartOptionsIndex;
					if (pass == 0)
					{
						seriesPerOption[optIndex]++;
					}

					TChartOptions co = options[optIndex];

					if (co.ChartType == TChartType.Pie) continue;

					int axNumber = co.AxisNumber;
					// Both passes set these flags. Setting them twice gives the same result, and
					// they mark the axis as having at least one non-pie series.
					limits[axNumber].NonceLength = true;

					IStackedOptions so = co as IStackedOptions;
					TStackedMode StackedMode = (so == null) ? TStackedMode.Standard : so.StackedMode;

					if (StackedMode == TStackedMode.Stacked100)
					{
						limits[axNumber].FindConditions = true;
					}
					else
					{
						limits[axNumber].FileBlobType = true;
					}

					// The cast is valid because IsInside passed only for Bar options.
					if (IsInside(co.ChartType) && (((TBarChartOptions)co).Horizontal)) limits[axNumber].TpType = true;


					if (series[i - 1].DataValues == null) continue;

					TCategoryAxis axis = axNumber < axes.Length? axes[axNumber].CategoryAxis as TCategoryAxis : null;

					bool dateAxis = (axis != null && (axis.AxisOptions & TCategoryAxisOptions.DateAxis) != 0);

					if (pass == 0)
					{
						// The count can be shorter than DataValues on a date axis (see
						// GetMSUserAsync), so the larger of the stored count and the new count is
						// kept.
						if (series[i - 1].DataValues.Length > itemsPerAxis[axNumber]) itemsPerAxis[axNumber] = Math.Max(itemsPerAxis[axNumber], GetMSUserAsync(series[i - 1], dateAxis));
					}
					else
					{
						int len = GetMSUserAsync(series[i - 1], dateAxis);

						for (int j = 0; j < len; j++)
						{
							if (!(series[i - 1].DataValues[j] is double)) continue;

							double val = System.Convert.ToDouble(series[i - 1].DataValues[j], CultureInfo.CurrentCulture);

							// Non-positive values can't be placed on a log axis, so they add
							// nothing to the stacks or to the limits.
							if (ReadLocals(axes, axNumber) && (val <= 0)) continue; //only valid for series that are on an axis with log scale.

							double[][] dict;
							// Only bars split by sign. For other chart types, negative values go
							// into the positive array and stack algebraically.
							if (val < 0 && IsInside(co.ChartType)) dict = negative; else dict = positive; //in bar charts negative is always to the left.

							if (dict[optIndex] == null) dict[optIndex] = new double[itemsPerAxis[axNumber]];
							if (IsInside(co.ChartType))
							{
								// For bars these point at the same arrays as the stacks, so
								// GetRedirect sees the final positive and negative totals. They
								// are taken again on each value because either array may still be
								// null at first.
								pInput[optIndex] = positive[optIndex];
								nInput[optIndex] = negative[optIndex];
							}
							else
							{
								if (StackedMode == TStackedMode.Stacked100)
								{
									if (pInput[optIndex] == null) pInput[optIndex] = new double[itemsPerAxis[axNumber]];
									if (nInput[optIndex] == null) nInput[optIndex] = new double[itemsPerAxis[axNumber]];

									if (val > 0) pInput[optIndex][j] += val;
									else nInput[optIndex][j] += val;
								}
							}

							// j is always below len, and len is never above itemsPerAxis, because
							// pass 0 kept the larger count. So this guard keeps the stack index
							// within the array allocated at 204.
							if (j < itemsPerAxis[axNumber])
							{
								val += dict[optIndex][j];
								// Only stacked modes store the running total. For Standard and
								// Clustered the slot stays 0 and val stays the raw value. Stacked
								// values 3 then 4 in one category give 7 as the second val.
								if (StackedMode != TStackedMode.Standard && StackedMode != TStackedMode.Clustered) dict[optIndex][j] = val;
							}

							//For error bars stacked, the error bar depends on the accumulated value
							double errAdd = val;
							double errSub = val;
							TChartErrorBars eb = series[i-1].VerticalErrorBars;
							AtomOctal(j, ref errAdd, ref errSub, eb);

							// Stacked100 limits are set in GetRedirect after rescaling, because
							// raw totals would give the wrong range.
							if (StackedMode != TStackedMode.Stacked100)
							{
								if (firstMax[axNumber] || errAdd > limits[axNumber].LoopContinue)
								{
									limits[axNumber].LoopContinue = errAdd;
									firstMax[axNumber] = false;
								}

								if (firstMin[axNumber] || errSub < limits[axNumber].MergeChunks)
								{
									limits[axNumber].MergeChunks = errSub;
									firstMin[axNumber] = false;
								}
							}
						}
					}
				}
			}

			//Stacked 100% series are rescaled once the totals are known.
			GetRedirect(series, options, itemsPerAxis, limits, firstMax, firstMin, nInput, pInput, Calltype.OptionsDates1904, ref originalValues);

			//Set here whatever is the same for s and s100
			for (int axNumber = 0; axNumber < limits.Length; axNumber++)
			{
				// Every axis starts with automatic min, max, major and minor. IsGlobal clears each
				// flag whose value the axis fixes and copies that fixed value in.
				limits[axNumber].InsertCommand = true;
				limits[axNumber].IsVirtual = true;
				limits[axNumber].Active = true;
				limits[axNumber].IListOfT = true;

				if (axNumber < axes.Length)
				{
					TChartAxis ax = axes[axNumber];
					IsGlobal(false, series, options, axNumber, limits[axNumber], ax.ValueAxis);
				}

				if (limits[axNumber].IsBlocked == null)
				{
					limits[axNumber].IsBlocked = (TFlxChartFont)chart.DefaultAxisFont.Clone();
					// Size20 is scaled by the font's Scale: 200 with a scale of 1.5 becomes 300.
					limits[axNumber].IsBlocked.Font.Size20 = (int)Math.Round(chart.DefaultAxisFont.Font.Size20 * chart.DefaultAxisFont.Scale);
				}

				bool didAdjustDataMax = false;

				// All-zero data, or no data at all, would give an empty range, so an automatic max
				// is raised to 1.
				if (limits[axNumber].IsVirtual && limits[axNumber].MergeChunks == limits[axNumber].LoopContinue && limits[axNumber].MergeChunks == 0)
				{
					limits[axNumber].LoopContinue = limits[axNumber].MergeChunks + 1;
					didAdjustDataMax = true;
				}

				// A fixed min above the data max, for example 10 against 5, makes an automatic max
				// of twice the min, here 20.
				if (limits[axNumber].IsVirtual && limits[axNumber].MergeChunks > limits[axNumber].LoopContinue)
				{
					limits[axNumber].LoopContinue = limits[axNumber].MergeChunks * 2;
					didAdjustDataMax = true;
				}

				FromNewFormat(StateEquals, bounds, canvas, EmptyRecords, limits[axNumber], didAdjustDataMax);

				SetContentType(limits, axNumber);
			}
		}

		/// <summary>
		/// Only log axes (MaxYear, set in IsGlobal) are changed. A min at or below zero, or NaN,
		/// becomes 1E-300, and a NaN max becomes double.MaxValue, so that logarithms of the bounds
		/// exist.
		/// </summary>
		private static void SetContentType(MongoMessage[] data, int axNumber)
		{
			if (data[axNumber].MaxYear) //must do after everything.
			{
				if (data[axNumber].MergeChunks <= 0 || double.IsNaN(data[axNumber].MergeChunks))
					data[axNumber].MergeChunks = 1E-300;
			}

			if (data[axNumber].MaxYear && double.IsNaN(data[axNumber].LoopContinue)) //only valid for log axis, so we need to set all always
				data[axNumber].LoopContinue = double.MaxValue;

		}

		/// <summary>
		/// False when the axis has no entry. Otherwise the value axis needs the LogScale flag and a
		/// LogBase of at least 2, which is the same test IsGlobal uses to set MaxYear.
		/// </summary>
		private static bool ReadLocals(TChartAxis[] axes, int axNumber)
		{
			if (axNumber >= axes.Length) return false;
			return ((TestGet(axes[axNumber].ValueAxis) & TValueAxisOptions.LogScale) != 0)
				&& axes[axNumber].ValueAxis.LogBase >= 2;
		}

		/// <summary>
		/// On a date axis with categories, only points that have a category count. For example, 10
		/// values and 8 categories give 8. Otherwise all data values count.
		/// </summary>
		private static int GetMSUserAsync(ChartSeries series, bool dateAxis)
		{
			if (series.CategoriesValues == null || !dateAxis) return series.DataValues.Length;
			return Math.Min(series.DataValues.Length, series.CategoriesValues.Length);
		}
		/// <summary>
		/// Builds the limits for the two category axes. A value-typed category axis takes its
		/// settings from IsGlobal, and a category axis goes to TestUnderflow. Depending on the
		/// flags, the range then comes from MakeFrozenPen, or from scanning category values in
		/// WithIndex followed by either RecognizeAsync or FromNewFormat.
		/// </summary>
		private void Forward1(TUIRectangle bounds, SetOperation canvas, ExcelChart chart, ChartSeries[] series, TChartOptions[] options, TChartAxis[] axes, int[] itemsPerAxis, MongoMessage[] valueLimits, out MongoMessage[] Context)
		{
			//This is used for PLOT AREA
			Context = new MongoMessage[2];
			for (int axis = 0; axis < Context.Length; axis++)
			{
				Context[axis] = new MongoMessage(0, 0, 0, 0, false, false, true, false);
				// Stays true unless IsGlobal clears it, which happens only for a category axis
				// that is a TValueAxis.
				Context[axis].OpcodeBase = true;
				Context[axis].DefinesEnv = SetAutoIncPK(series, options, axis);
				if (axis >= axes.Length || axes[axis].CategoryAxis.Deleted) Context[axis].UserBinPath = true;

				Context[axis].InsertCommand = true;
				Context[axis].IsVirtual = true;
				Context[axis].IListOfT = true;
				Context[axis].Active = true;

				if (axis < axes.Length)
				{
					TValueAxis ax = axes[axis].CategoryAxis as TValueAxis;
					if (ax != null)
					{
						IsGlobal(true, series, options, axis, Context[axis], ax);
						GetChunkFor(Context, ax, axis);
					}

					TCategoryAxis ct = axes[axis].CategoryAxis as TCategoryAxis;
					if (ct != null)
					{
						TestUnderflow(series, options, axis, Context[axis], ct, Calltype.OptionsDates1904);
						GetChunkFor(Context, ct, axis);
					}

					if (!Context[axis].NonceLength) Context[axis].Temporary = true; //If we don't have a serie for this axis, make sure axis is visible.
				}
				else
				{
					// With no axis entry, all four automatic flags are cleared, so nothing is
					// calculated for this slot.
					Context[axis].InsertCommand = false;
					Context[axis].IsVirtual = false;
					Context[axis].IListOfT = false;
					Context[axis].Active = false;
				}


				if (Context[axis].IsBlocked == null)
				{
					Context[axis].IsBlocked = (TFlxChartFont)chart.DefaultAxisFont.Clone();
					Context[axis].IsBlocked.Font.Size20 = (int)Math.Round(chart.DefaultAxisFont.Font.Size20 * chart.DefaultAxisFont.Scale);
				}

				// This is the opposite of the value axis flag, which GetBlendOps sets for
				// horizontal bars.
				Context[axis].TpType = !valueLimits[axis].TpType;

				// The older item-count method is used when OpcodeBase is still set and either
				// Nternal is off or no series on this axis has category values.
				bool oldGetMinMax = Context[axis].OpcodeBase && (!Context[axis].Nternal || !Context[axis].DefinesEnv);
				if (oldGetMinMax)
				{
					MakeFrozenPen(bounds, Context[axis], axis, series, options, itemsPerAxis);
				}
				else
				{
					AXUtilities dateAdjust = new AXUtilities(Calltype);
					WithIndex(Context[axis], series, options, axis, dateAdjust);

					if (Context[axis].Nternal)
					{
						RecognizeAsync(canvas, Context[axis], series, bounds);
					}
					else
					{
						FromNewFormat(StateEquals, bounds, canvas, EmptyRecords, Context[axis], false);
					}
				}

				SetContentType(Context, axis);
			}
		}

		/// <summary>
		/// True as soon as one non-pie series on mainAxis has category values. It returns false
		/// when no series, or only pie series, are on that axis.
		/// </summary>
		private bool SetAutoIncPK(ChartSeries[] internalSeries, TChartOptions[] options, int mainAxis)
		{
			for (int i = 1; i <= internalSeries.Length; i++)
			{
				int optIndex = internalSeries[i - 1].ChartOptionsIndex;
				TChartOptions co = options[optIndex];
				if (co.ChartType == TChartType.Pie) continue;
				if (co.AxisNumber != mainAxis) continue;

				if (internalSeries[i - 1].CategoriesValues == null) continue;

				return true;
			}

			return false;
		}

		/// <summary>
		/// Merges the range of each flagged, non-owner axis that has data into the owner axis, then
		/// copies the owner's range back to it, so both sides of the chart share one scale. The
		/// owner is recalculated only when its range grew and OpcodeBase is clear. For example, an
		/// owner at 0..100 and a flagged axis at 0..150 both end up at 0..150.
		/// </summary>
		private void Unprotect(MongoMessage[] limits, int[] numberOfCategories, SetOperation canvas, TUIRectangle bounds)
		{
			if (limits == null) return;

			// If no axis has data, the default 0 doesn't matter, because the loop below then skips
			// every axis.
			int ownerAx = 0;
			for (int axis = 0; axis < limits.Length; axis++)
			{
				if (limits[axis].NonceLength)
				{
					ownerAx = axis; //first axis with data will be the owner of the simmetry.
					break;
				}
			}

			bool changed = false;

			for (int axis = 0; axis < limits.Length; axis++)
			{
				if (!limits[axis].UserBinPath || axis == ownerAx || !limits[axis].NonceLength) continue;


				//This should fix issues with col2.xlsx, where there is a big charts axis and no data on it, in the side of the chart. If the user wants that white space, he must set the axis max and min, at least one of them.
				if (limits[axis].MergeChunks == 0 && limits[axis].LoopContinue == 0) continue;

				// Ranges are merged only when both axes have the same OpcodeBase value. The copy
				// back at the end of the loop runs either way.
				if (DeleteTemplate(limits[axis], limits[ownerAx]))
				{
					if (limits[axis].MergeChunks < limits[ownerAx].MergeChunks)
					{
						limits[ownerAx].MergeChunks = limits[axis].MergeChunks;
						changed = true;
					}

					if (limits[axis].LoopContinue > limits[ownerAx].LoopContinue)
					{
						limits[ownerAx].LoopContinue = limits[axis].LoopContinue;
						changed = true;
					}

					//owner AX is always the one that has all series attached.
					if (numberOfCategories[axis] > numberOfCategories[ownerAx])
						numberOfCategories[ownerAx] = numberOfCategories[axis];
					else
						if (numberOfCategories[axis] < numberOfCategories[ownerAx])
						numberOfCategories[axis] = numberOfCategories[ownerAx];
				}

				//do this after otherwise we will have to get tick adjust function to work on aditional data.
				limits[axis].MergeChunks = limits[ownerAx].MergeChunks;
				limits[axis].LoopContinue = limits[ownerAx].LoopContinue;
			}


			// The copy above was taken before this recalculation, so the flagged axes keep the
			// merged values from before it.
			if (!changed || limits[ownerAx].OpcodeBase) return;


			OnTextChanged(StateEquals, bounds, canvas, EmptyRecords, limits[ownerAx]);

			if (limits[ownerAx].PromptTags == 0) return;
			ContainsPoint(limits[ownerAx]);
		}

		/// <summary>
		/// True when both limits have the same OpcodeBase value.
		/// </summary>
		private bool DeleteTemplate(MongoMessage secondary, MongoMessage ownerAx)
		{
			if (secondary.OpcodeBase) return ownerAx.OpcodeBase;
			return !ownerAx.OpcodeBase;
		}


		private static void GetChunkFor(MongoMessage[] limits, TBaseAxis baseAxis, int axis)
		{
			limits[axis].NonceLength = true;

		}
		/// <summary>
		/// Widens ax to cover the numeric category values of the non-pie series on mainAxis,
		/// including horizontal error bars. Text categories are skipped. Max is updated only with
		/// automatic max (IsVirtual) and min only with automatic min, and the first-iteration flags
		/// make the first value found the starting bound.
		/// </summary>
		private static void WithIndex(MongoMessage ax, ChartSeries[] internalSeries, TChartOptions[] options, int mainAxis, AXUtilities daysAdj)
		{
			bool isFirstIterationMax = true;
			bool isFirstIterationMin = true;

			for (int i = 1; i <= internalSeries.Length; i++)
			{
				int optIndex = internalSeries[i - 1].ChartOptionsIndex;
				TChartOptions co = options[optIndex];
				if (co.ChartType == TChartType.Pie) continue;

				if (co.AxisNumber != mainAxis) continue;

				object[] serieCat = internalSeries[i - 1].CategoriesValues;

				if (serieCat != null)
				{
					for (int j = 0; j < serieCat.Length; j++)
					{
						if (!(serieCat[j] is double)) continue;

						//Date axis will round the dates when placing it in the axis, so we must do it also when autoscalling.
						double amount = System.Convert.ToDouble(serieCat[j], CultureInfo.CurrentCulture);

						if (ax.Nternal) amount = daysAdj.PromptToHandle(amount, ax.DirectCall);

						// On a log axis, non-positive categories are left out, as GetBlendOps does
						// with values.
						if (ax.MaxYear && amount <= 0) continue;

						double errAdd = amount;
						double errSub = amount;
						TChartErrorBars eb = internalSeries[i - 1].HorizontalErrorBars;
						AtomOctal(j, ref errAdd, ref errSub, eb);

						if (ax.IsVirtual)
						{
							if (isFirstIterationMax || errAdd > ax.LoopContinue)
							{
								ax.LoopContinue = errAdd;
								isFirstIterationMax = false;
							}
						}

						// Only an automatic minimum is lowered to the smallest value seen; a
						// fixed one is kept.
						if (ax.InsertCommand && (isFirstIterationMin
							|| errSub < ax.MergeChunks))
						{
							ax.MergeChunks = errSub;
							isFirstIterationMin = false;
						}
					}
				}
			}
		}

		/// <summary>
		/// With no error bars the bounds are unchanged. StdDev bars are computed from StdAvg
		/// instead of the point, and they can only widen the bounds. Other types replace each bound
		/// with the bar applied to that bound's own value.
		/// </summary>
		private static void AtomOctal(int index, ref double errAdd, ref double errSub, TChartErrorBars chartErrorBars)
		{
			if (chartErrorBars == null) return;

			if (chartErrorBars.ErrorType == TChartErrorBarErrorType.StdDev)
			{
				double errHi = chartErrorBars.ResizeImpl(chartErrorBars.StdAvg, index);
				if (errHi > errAdd) errAdd = errHi;

				double errLow = chartErrorBars.GetTopicSender(chartErrorBars.StdAvg, index);
				if (errLow < errSub) errSub = errLow;
			}
			else
			{
				errAdd = chartErrorBars.ResizeImpl(errAdd, index);
				errSub = chartErrorBars.GetTopicSender(errSub, index);
			}
		}

		/// <summary>
		/// Copies an axis's display settings into groupData and clears OpcodeBase. Each setting the
		/// axis fixes replaces its automatic value, and log scale and reverse order are marked.
		/// isPlotArea chooses between category and data formats of the first series found on the
		/// axis.
		/// </summary>
		private static void IsGlobal(bool isPlotArea, ChartSeries[] internalSeries, TChartOptions[] options, int optIndex, MongoMessage groupData, TBaseAxis data)
		{
			groupData.OpcodeBase = false;
			groupData.IsBlocked = data.Font;
			groupData.BsonType = data.NumberFormat;

			int series = LoadFromXml(internalSeries, options, optIndex);
			if (series >= 0)
			{
				string[] f = isPlotArea ? internalSeries[series].CategoriesFormats : internalSeries[series].DataFormats; //IF we have a useable format, use.
				// Only the first entry of the format array is used, and only when the array is not
				// empty.
				if (f != null && (f.Length != 0)) groupData.PipelineItems = f[0];
			}

			groupData.ThreadRandom = data.AxisLineOptions;
			groupData.RealmLabel = data.TickOptions;
			groupData.PendingWaits = null;

			TValueAxisOptions options2 = TestGet(data);

			if ((options2 & TValueAxisOptions.LogScale) != 0 && data.LogBase >= 2)
			{
				groupData.MaxYear = true;
				groupData.HInstance = data.LogBase;
			}

			groupData.RetentionDays = 0;
			groupData.Temporary = (options2 & TValueAxisOptions.MaxCross) != 0;

			groupData.OriginalSize = data.Caption;

			Profile ab = TestAverage(data);

			// A cleared Auto flag means the value is fixed. The automatic flag is turned off and
			// the axis value from TestAverage is copied in.
			if ((options2 & TValueAxisOptions.AutoMin) == 0)
			{
				groupData.InsertCommand = false;
				groupData.MergeChunks = ab.ContentLoaded;
			}


			if ((options2 & TValueAxisOptions.AutoMax) == 0)
			{
				groupData.IsVirtual = false;
				groupData.LoopContinue = ab.CurrentBundle;
			}

			if ((options2 & TValueAxisOptions.AutoMajor) == 0)
			{
				groupData.Active = false;
				groupData.IconFile = ab.Event8;
			}

			if ((options2 & TValueAxisOptions.AutoMinor) == 0)
			{
				groupData.IListOfT = false;
				groupData.MinimumValue = ab.ComErrorMask;
			}

			if ((options2 & TValueAxisOptions.AutoCross) == 0)
			{
				groupData.EnvPrefix = ab.NewBody;
			}

			if ((options2 & TValueAxisOptions.Reverse) != 0)
			{
				groupData.SystemCore = true;
			}
		}

		/// <summary>
		/// Takes the max, min, major, minor and cross values from a value or category axis. For any
		/// other axis type all five are zero.
		/// </summary>
		private static Profile TestAverage(TBaseAxis ax)
		{
			TValueAxis vl = ax as TValueAxis;
			if (vl != null) return new Profile(vl.Max, vl.Min, vl.Major, vl.Minor, vl.CrossValue);


			var ct = ax as TCategoryAxis;
			if (ct != null) return new Profile(ct.Max, ct.Min, ct.MajorValue, ct.MinorValue, ct.CrossValue);


			return new Profile(0, 0, 0, 0, 0);
		}

		/// <summary>
		/// Value axes return their own options. Category axis flags are mapped one by one, with
		/// AutoCrossDate becoming AutoCross and the range options giving Reverse and MaxCross. Any
		/// other axis type gets all four Auto flags, so nothing is fixed. A category axis never
		/// gets LogScale from this mapping.
		/// </summary>
		private static TValueAxisOptions TestGet(TBaseAxis ax)
		{
			TValueAxis vl = ax as TValueAxis;
			if (vl != null)
			{
				return vl.AxisOptions;
			}

			TValueAxisOptions options = TValueAxisOptions.None;

			TCategoryAxis ct = ax as TCategoryAxis;
			if (ct != null)
			{
				var visM = ct.AxisOptions;

				if ((visM & TCategoryAxisOptions.AutoMin) != 0) options |= TValueAxisOptions.AutoMin;
				if ((visM & TCategoryAxisOptions.AutoMax) != 0) options |= TValueAxisOptions.AutoMax;
				if ((visM & TCategoryAxisOptions.AutoMinor) != 0) options |= TValueAxisOptions.AutoMinor;
				if ((visM & TCategoryAxisOptions.AutoMajor) != 0) options |= TValueAxisOptions.AutoMajor;
				if ((visM & TCategoryAxisOptions.AutoCrossDate) != 0) options |= TValueAxisOptions.AutoCross;

				if (ct.RangeOptions != null)
				{
					if (ct.RangeOptions.ReverseCategories) options |= TValueAxisOptions.Reverse;
					if (ct.RangeOptions.ValueAxisAtMaxCategory) options |= TValueAxisOptions.MaxCross;
				}

				return options;
			}

			options |= TValueAxisOptions.AutoMax;
			options |= TValueAxisOptions.AutoMinor;
			options |= TValueAxisOptions.AutoMajor;
			options |= TValueAxisOptions.AutoMin;
			return options;
		}

		/// <summary>
		/// Picks a date unit from the gaps between sorted numeric categories. Any gap under a month
		/// returns Days at once, including duplicates such as 1 Jan and 1 Jan. A gap under a year
		/// gives Months, and otherwise the result is Years. A null array gives Days, and fewer than
		/// two numbers give Years.
		/// </summary>
		private static TDateUnits GetPayLoad(object[] categories, bool unit1904)
		{
			if (categories == null) return TDateUnits.Days;
			var values = new List<double>();

			foreach (object o in categories)
			{
				if (o is double)
					values.Add((double)o);
			}

			values.Sort();
			TDateUnits units = TDateUnits.Years;

			for (int i = 1; i < values.Count; i++)
			{
				DateTime prev;
				// A value that can't be turned into a date is skipped, and so is any gap that
				// involves it.
				if (!FlxDateTime.TryFromOADate(values[i - 1], unit1904, out prev)) continue;

				DateTime next;
				if (!FlxDateTime.TryFromOADate(values[i], unit1904, out next)) continue;

				if (prev.AddMonths(1) > next) return TDateUnits.Days;
				if (prev.AddYears(1) > next) units = TDateUnits.Months;
			}

			return units;
		}

		/// <summary>
		/// Returns the index of the first series whose options use the given axis number, or -1 if
		/// none does. Pie series are not excluded.
		/// </summary>
		private static int LoadFromXml(ChartSeries[] internalSeries, TChartOptions[] options, int optIndex)
		{
			for (int i = 0; i < internalSeries.Length; i++)
			{
				int optI = internalSeries[i].ChartOptionsIndex;
				if (options[optI].AxisNumber == optIndex)
				{
					return i;
				}
			}

			return -1;
		}

		/// <summary>
		/// Only the first series on the axis is decisive, and within it only the first category
		/// that has both a value and a format. isTime is returned from formatting that category.
		/// Missing arrays on that series give false.
		/// </summary>
		private bool IsTimeIncluded(ChartSeries[] series, TChartOptions[] options, int axNumber)
		{
			for (int i = 0; i < series.Length; i++)
			{
				int optIndex = series[i].ChartOptionsIndex;

				if (options[optIndex].AxisNumber == axNumber)
				{
					if (series[i].CategoriesValues == null || series[i].CategoriesFormats == null) return false;
					for (int j = 0; j < series[i].CategoriesValues.Length; j++)
					{
						if (series[i].CategoriesValues[j] == null || series[i].CategoriesFormats[j] == null) continue;
						bool isTime, utc;
						TUIColor color = TUIColor.Empty;
						TFlxNumberFormat.FormatValue(series[i].CategoriesValues[j], series[i].CategoriesFormats[j], ref color, Calltype, out isTime, out utc);
						return isTime;
					}
				}
			}

			return false;
		}
	}
}
