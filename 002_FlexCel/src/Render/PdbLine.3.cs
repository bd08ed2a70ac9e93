/*
 * Works out the value ranges and settings of a chart's axes before they are laid out. GetFileSize
 * handles the two value axes: one pass counts values per axis, a second accumulates stacked sums
 * and tracks a lower bound (FpSave) and an upper bound (NonScheduled). ToBigDecimal then rescales
 * 100% stacked series to percentages, and ReadAxisSettings overlays any limits the axis fixes.
 * CreateIndex builds the matching records for the two category axes, from category counts or from
 * numeric category values. TestTryCatch can then align a secondary value axis with the primary
 * one, and each record array is indexed by TChartOptions.AxisNumber.
 */
using System.Globalization;
using FlexCel.Core;
using System.Collections.Generic;
using System;


namespace FlexCel.Render
{
	internal partial class PdbLine : OEM_ID
	{
		#region Other
		/// <summary>
		/// Returns only the part of rect inside ThisSym, so processing bounds never extend past it.
		/// </summary>
		private TUIRectangle ClipRect(TUIRectangle rect)
		{
			return ThisSym.Intersect(rect);
		}

		/// <summary>
		/// Runs TestMapGuid with LockObject's processing bounds narrowed to rotationBounds clipped
		/// to ThisSym. The finally block restores the previous bounds even if the call throws, and
		/// considerAxisBounds is set to true and left that way.
		/// </summary>
		private void GetHeading(PatternHelper layout, MainPage page, TUIRectangle metafileRect, ActionJackson[] valueAxisS, ActionJackson[] numberOneS, TUIRectangle rotationBounds, TChartPlotArea plotArea,
			out bool considerAxisBounds)
		{

			considerAxisBounds = true;
			// Saved so the finally block can put them back.
			TUIRectangle oldProcessingBounds = LockObject.CountryRegion;

			LockObject.OnErrorMessage(ClipRect(rotationBounds));
			try
			{
				TestMapGuid(layout, rotationBounds, metafileRect, page, numberOneS, valueAxisS, plotArea, false, true);
			}
			finally
			{
				LockObject.OnErrorMessage(oldProcessingBounds);
			}
		}

		private static bool IsBarChart(TChartType ctype)
		{
			return ctype == TChartType.Bar;
		}

		/// <summary>
		/// Turns values of 100% stacked series into percentages of each category's total and widens
		/// the axis bounds to cover them. The total is the positive sum minus the (negative)
		/// negative sum; for example 30 and -10 give a total of 40, so they become 75 and -25.
		/// Categories whose total is 0 keep their raw values.
		/// </summary>
		private static void ToBigDecimal(ChartSeries[] series, TChartOptions[] options, int[] temp2, ActionJackson[] minMax, bool[] isNewMin, bool[] isNewMax, double[][] negData, double[][] posData, bool workbook_1904, ref object[][] dataValues)
		{
			// Running percentage per options group and category, used only for non-bar charts; it
			// makes each series stack on the ones before it.
			double[][] stackSum = new double[options.Length][];
			for (int j = 1; j <= series.Length; j++)
			{
				int optionsIndex = series[j - 1].ChartOptionsIndex;
				TChartOptions o = options[optionsIndex];
				if (o.ChartType == TChartType.Pie) continue;
				IStackedOptions stacked = o as IStackedOptions;
				int axisIndex = o.AxisNumber;

				if (stacked != null && stacked.StackedMode == TStackedMode.Stacked100)
				{
					if (!IsBarChart(o.ChartType) && stackSum[optionsIndex] == null)
						stackSum[optionsIndex] = new double[temp2[axisIndex]];

					for (int i = 0; i < temp2[axisIndex]; i++)
					{
						// Stops at the end of a shorter series; later categories are left
						// unchanged.
						if (series[j - 1].DataValues == null || i >= series[j - 1].DataValues.Length) break;

						double n = negData[optionsIndex] == null ? 0 : negData[optionsIndex][i];
						double p = posData[optionsIndex] == null ? 0 : posData[optionsIndex][i];
						double total = p - n;

						double val;
						// Values that can't be read as numbers count as 0.
						if (!UrlStatus.WithMany(series[j - 1].DataValues[i], out val, workbook_1904)) val = 0;

						if (total > 0)
						{
							double relativeVal = 100 * val / total;

							// dataValues is null only before the first overwrite, so the original
							// values are copied exactly once and the caller keeps them.
							if (dataValues == null)
							{
								dataValues = CloneDataValues(series);
							}
							series[j - 1].DataValues[i] = relativeVal;

							double endPoint;
							double startPoint;
							// A bar spans from the negative share to the positive share of the
							// total. With p = 30, n = -10 and total 40 it covers -25 to 75.
							if (IsBarChart(o.ChartType))
							{
								endPoint = 100 * p / total;
								startPoint = 100 * n / total;
							}
							else
							{
								// Lines and areas plot at the cumulative percentage; shares of 20
								// and 30 plot at 20 and 50.
								stackSum[optionsIndex][i] += relativeVal;
								endPoint = stackSum[optionsIndex][i];
								startPoint = endPoint;
							}

							// The first point on an axis seeds the bound whatever its value, and
							// later points can only widen it. The flags come from GetFileSize, so
							// a seed already taken there is kept.
							if (isNewMin[axisIndex] || endPoint > minMax[axisIndex].NonScheduled) 
							{
								minMax[axisIndex].NonScheduled = endPoint;
								isNewMin[axisIndex] = false;
							}

							if (isNewMax[axisIndex] || startPoint < minMax[axisIndex].FpSave) 
							{
								minMax[axisIndex].FpSave = startPoint;
								isNewMax[axisIndex] = false;
							}
						}
					}
				}
			}
		}

		/// <summary>
		/// Copies each series' DataValues element by element into a new jagged array. Null series
		/// or value arrays leave a null entry. Later writes replace whole array slots, so this copy
		/// keeps the old values.
		/// </summary>
		private static object[][] CloneDataValues(ChartSeries[] series)
		{
			object[][] ret = new object[series.Length][];
			for (int j = 0; j < series.Length; j++)
			{
				if (series[j] == null || series[j].DataValues == null) continue;
				ret[j] = new object[series[j].DataValues.Length];
				for (int i = 0; i < series[j].DataValues.Length; i++)
				{
					ret[j][i] = series[j].DataValues[i];
				}
			}
			return ret;
		}


		/// <summary>
		/// Builds the range records for the two value axes. Pass 0 counts series per options group
		/// in indexAtCategory and sets recordHeaders to the largest value count per axis. Pass 1
		/// uses those counts to size the per-category accumulators, then feeds each numeric value,
		/// widened by error bars, into the bounds. Each axis then gets its settings, a fallback
		/// font and a non-empty range before SetNextNode.
		/// </summary>
		private void GetFileSize(TUIRectangle metafileRect, MainPage page, ExcelChart chart, ChartSeries[] series, TChartOptions[] opts, TChartAxis[] axes, out int[] recordHeaders, out ActionJackson[] minMax, out int[] indexAtCategory, ref
			object[][] dataValues)
		{
			recordHeaders = new int[2];
			minMax = new ActionJackson[2];
			bool[] isNewMin = new bool[minMax.Length];
			bool[] isNewMax = new bool[minMax.Length];

			for (int i = 0; i < minMax.Length; i++)
			{
				minMax[i] = new ActionJackson(0, 0, 0, 0, false, false, false, false);
				// An axis index past the end of the axes array is treated like a deleted axis.
				if (i >= axes.Length || axes[i].ValueAxis.Deleted) minMax[i].Program = true; //If a value axis is deleted, don't take it into account.

				isNewMin[i] = true;
				isNewMax[i] = true;
			}
			indexAtCategory = new int[opts.Length];
			double[][] secondaryData = new double[opts.Length][];
			double[][] tertiaryData = new double[opts.Length][];
			double[][] negData = new double[opts.Length][];
			double[][] posData = new double[opts.Length][];

			// Two passes are needed because the accumulator arrays are sized from recordHeaders,
			// which is only complete after pass 0.
			for (int pass = 0; pass < 2; pass++)
			{
				for (int j = 1; j <= series.Length; j++)
				{
					int optionsIndex = series[j - 1].ChartOptionsIndex;
					// Counted before the pie check, so pie series add to indexAtCategory too.
					if (pass == 0) indexAtCategory[optionsIndex]++;
					TChartOptions o = opts[optionsIndex];
					if (o.ChartType == TChartType.Pie) continue;
					int axisIndex = o.AxisNumber;

					minMax[axisIndex].StopOnEof = true;


					IStackedOptions stacked = o as IStackedOptions;
					TStackedMode smode = stacked == null ? TStackedMode.Standard : stacked.StackedMode;

					if (smode == TStackedMode.Stacked100)
						minMax[axisIndex].Authentication = true;
					else
						minMax[axisIndex].TryAgain = true;

					if (IsBarChart(o.ChartType) && ((o as TBarChartOptions).Horizontal))
						minMax[axisIndex].Combobox = true;

					if (series[j - 1].DataValues != null)
					{
						TCategoryAxis ca = axisIndex < axes.Length ? axes[axisIndex].CategoryAxis as TCategoryAxis : null;
						bool dateAxis = ca != null && (ca.AxisOptions & TCategoryAxisOptions.DateAxis) != 0;
						if (pass == 0)
						{
							// With a date category axis the count is capped at the number of
							// categories (see GetValueCount).
							if (series[j - 1].DataValues.Length > recordHeaders[axisIndex]) recordHeaders[axisIndex] = Math.Max(recordHeaders[axisIndex], GetValueCount(series[j - 1], dateAxis));
						}
						else
						{
							int ln = GetValueCount(series[j - 1], dateAxis);
							for (int i = 0; i < ln; i++)
							{
								// Non-double entries are skipped, but i still advances, so
								// positions stay aligned with categories.
								if (!(series[j - 1].DataValues[i] is double)) continue;
								double val = Convert.ToDouble(series[j - 1].DataValues[i], CultureInfo.CurrentCulture);

								// A log axis can't show zero or negative values, so they don't
								// affect its bounds.
								if (IsLogAxis(axes, axisIndex) && val <= 0) continue;

								double[][] currentData;
								// Negative bar values stack in their own array, so a stacked bar
								// grows down from zero apart from its positive part.
								if (val < 0 && IsBarChart(o.ChartType))
									currentData = tertiaryData;
								else
									currentData = secondaryData;

								if (currentData[optionsIndex] == null) currentData[optionsIndex] = new double[recordHeaders[axisIndex]];
								if (IsBarChart(o.ChartType))
								{
									// For bars, the stacking arrays double as the negative and
									// positive totals that ToBigDecimal reads.
									negData[optionsIndex] = tertiaryData[optionsIndex];
									posData[optionsIndex] = secondaryData[optionsIndex];
								}
								else if (smode == TStackedMode.Stacked100)
								{
									// For other 100% stacked charts, positives and negatives are
									// summed into separate arrays here.
									if (negData[optionsIndex] == null) negData[optionsIndex] = new double[recordHeaders[axisIndex]];
									if (posData[optionsIndex] == null) posData[optionsIndex] = new double[recordHeaders[axisIndex]];
									if (val > 0)
										posData[optionsIndex][i] += val;
									else
										negData[optionsIndex][i] += val;
								}

								// In stacked modes val becomes the running total for the category
								// and is stored back. Series values 5 then 3 give 5 and 8, so the
								// axis covers 8. In standard and clustered modes the array stays
								// zero and val is unchanged.
								if (i < recordHeaders[axisIndex])
								{
									val += currentData[optionsIndex][i];

									if (smode != TStackedMode.Standard && smode != TStackedMode.Clustered)
									{
										currentData[optionsIndex][i] = val;
									}
								}

								double chartMax = val;
								double chartMin = val;

								TChartErrorBars eb = series[j - 1].VerticalErrorBars;
								AddErrorBarWidth(i, ref chartMax, ref chartMin, eb);

								// 100% stacked bounds come from percentages in ToBigDecimal, not
								// from raw values.
								if (smode != TStackedMode.Stacked100)
								{
									if (isNewMin[axisIndex] || chartMax > minMax[axisIndex].NonScheduled)
									{
										minMax[axisIndex].NonScheduled = chartMax;
										isNewMin[axisIndex] = false;
									}
									if (isNewMax[axisIndex] || chartMin < minMax[axisIndex].FpSave)
									{
										minMax[axisIndex].FpSave = chartMin;
										isNewMax[axisIndex] = false;
									}
								}
							}
						}
					}
				}
			}

			// Runs after both passes because it needs the complete negData and posData totals.
			ToBigDecimal(series, opts, recordHeaders, minMax, isNewMin, isNewMax, negData, posData, IsVirtual.OptionsDates1904, ref dataValues);

			for (int i = 0; i < minMax.Length; i++)
			{
				// All four auto flags start set; ReadAxisSettings clears each one the axis fixes.
				minMax[i].CurrentNode = true;
				minMax[i].EventType = true;
				minMax[i].BaseRuleSet = true;
				minMax[i].TxtPort = true;

				bool rangeExpanded;
				if (i < axes.Length)
				{
					TChartAxis axis = axes[i];
					ReadAxisSettings(false, series, opts, i, minMax[i], axis.ValueAxis);
				}
				if (minMax[i].CurrentAwaiter == null) //For defaultaxisfont when no series available
				{
					minMax[i].CurrentAwaiter = (TFlxChartFont)chart.DefaultAxisFont.Clone();
					// Applies the font scale to the size, so 200 with a scale of 1.5 becomes 300.
					minMax[i].CurrentAwaiter.Font.Size20 = (int)Math.Round(chart.DefaultAxisFont.Font.Size20 * chart.DefaultAxisFont.Scale);
				}

				rangeExpanded = false;
				// An automatic maximum with all data at zero would give an empty range, so the
				// upper bound becomes 1, giving 0 to 1.
				if (minMax[i].EventType && minMax[i].FpSave == minMax[i].NonScheduled && minMax[i].FpSave == 0)
				{
					minMax[i].NonScheduled = minMax[i].FpSave + 1;
					rangeExpanded = true;
				}

				// When the lower bound exceeds the upper and the maximum is automatic, the upper
				// becomes twice the lower; a lower of 5 gives 10.
				if (minMax[i].EventType && minMax[i].FpSave > minMax[i].NonScheduled)
				{
					minMax[i].NonScheduled = minMax[i].FpSave * 2;
					rangeExpanded = true;
				}

                // rangeExpanded tells SetNextNode the bounds were altered above rather than taken
                // from the data.
                SetNextNode(LockObject, metafileRect, page, CheckRed, minMax[i], rangeExpanded);
				LoadCardJson(minMax, i);
			}
		}

		/// <summary>
		/// On log axes (ReDisplay, set by ReadAxisSettings) keeps the bounds usable: a non-positive
		/// or NaN lower bound becomes 1E-300, and a NaN upper bound becomes double.MaxValue.
		/// </summary>
		private static void LoadCardJson(ActionJackson[] tm, int count)
		{
			if (tm[count].ReDisplay)
			{
				if (tm[count].FpSave <= 0 || double.IsNaN(tm[count].FpSave)) tm[count].FpSave = 1E-300;
			}
			if (tm[count].ReDisplay && double.IsNaN(tm[count].NonScheduled)) tm[count].NonScheduled = double.MaxValue;
		}

		/// <summary>
		/// Uses the same rule as ReadAxisSettings: the log scale flag plus a base of at least 2. An
		/// index past the axes array is not log.
		/// </summary>
		private static bool IsLogAxis(TChartAxis[] axes, int i)
		{
			if (i >= axes.Length) return false;
			return ((TryComplete(axes[i].ValueAxis) & TValueAxisOptions.LogScale) != 0) && axes[i].ValueAxis.LogBase >= 2;
		}

		/// <summary>
		/// Only date axes cap the count at the number of categories; otherwise every value counts,
		/// even without categories.
		/// </summary>
		private static int GetValueCount(ChartSeries ser, bool dateAxis)
		{
			if (ser.CategoriesValues == null || !dateAxis) return ser.DataValues.Length;
			return Math.Min(ser.DataValues.Length, ser.CategoriesValues.Length);
		}

		/// <summary>
		/// Builds the range records for the two category axes. Value-type category axes read their
		/// settings through ReadAxisSettings, and category-type ones through ParseColor. A record
		/// that is still count based (NewBsonString), unless it is IsAccessor with category values,
		/// is sized from the counts in temp2 by TestOneInt64. Otherwise its bounds come from the
		/// numeric category values.
		/// </summary>
		private void CreateIndex(TUIRectangle metafileRect, MainPage page, ExcelChart chart, ChartSeries[] series, TChartOptions[] opts, TChartAxis[] axes, int[]
			temp2, ActionJackson[] minMax, out ActionJackson[] minMax2)
		{
			minMax2 = new ActionJackson[2];
			for (int i = 0; i < minMax2.Length; i++)
			{
				minMax2[i] = new ActionJackson(0, 0, 0, 0, false, false, true, false);
				minMax2[i].NewBsonString = true;


				// Records whether any non-pie series on this axis group has category values.
				minMax2[i].AttachButton = AddLeft(series, opts, i);


				if (i >= axes.Length || axes[i].CategoryAxis.Deleted) minMax2[i].Program = true; //If a categroy axis is deleted, don't take it into account.

				minMax2[i].CurrentNode = true;
				minMax2[i].EventType = true;
				minMax2[i].TxtPort = true;
				minMax2[i].BaseRuleSet = true;
				if (i < axes.Length)
				{
					TValueAxis va = axes[i].CategoryAxis as TValueAxis;
					if (va != null)
					{
						ReadAxisSettings(true, series, opts, i, minMax2[i], va);
						CanDelete(minMax2, va, i);
					}
					TCategoryAxis ca = axes[i].CategoryAxis as TCategoryAxis;
					if (ca != null)
					{
						ParseColor(series, opts, i, minMax2[i], ca, IsVirtual.OptionsDates1904);
						CanDelete(minMax2, ca, i);
					}
					// CanDelete sets StopOnEof for both known axis kinds, so this mainly applies
					// when the category axis is neither kind.
					if (!minMax2[i].StopOnEof) minMax2[i].InsertedText = true;
				}
				else
				{
					// Without an axis definition nothing is automatic.
					minMax2[i].CurrentNode = false;
					minMax2[i].EventType = false;
					minMax2[i].TxtPort = false;
					minMax2[i].BaseRuleSet = false;
				}
				if (minMax2[i].CurrentAwaiter == null) //For defaultaxisfont when no series available
				{
					minMax2[i].CurrentAwaiter = (TFlxChartFont)chart.DefaultAxisFont.Clone();
					minMax2[i].CurrentAwaiter.Font.Size20 = (int)Math.Round(chart.DefaultAxisFont.Font.Size20 * chart.DefaultAxisFont.Scale);
				}

				// The flag is the inverse of the matching value axis's flag, which is set for
				// horizontal bar charts.
				minMax2[i].Combobox = !minMax[i].Combobox;


				if (minMax2[i].NewBsonString && (!minMax2[i].IsAccessor || !minMax2[i].AttachButton))
				{
					TestOneInt64(metafileRect, minMax2[i], i, series, opts, temp2);
				}
				else
				{
					// Formatter that SplitScopes uses to convert category values when IsAccessor
					// is set.
					DatabaseRunner vf = new DatabaseRunner(IsVirtual);
					SplitScopes(minMax2[i], series, opts, i, vf);
					if (minMax2[i].IsAccessor)
					{
						FullLine(page, minMax2[i], series, metafileRect);
					}
					else
                    {
                        SetNextNode(LockObject, metafileRect, page, CheckRed, minMax2[i], false);
					}
				}
				LoadCardJson(minMax2, i);
			}
		}

		/// <summary>
		/// True when any non-pie series on axis group i has category values.
		/// </summary>
		private bool AddLeft(ChartSeries[] series, TChartOptions[] opts, int i)
		{
			for (int j = 1; j <= series.Length; j++)
			{
				int optionsIndex = series[j - 1].ChartOptionsIndex;
				TChartOptions o = opts[optionsIndex];
				if (o.ChartType == TChartType.Pie) continue;

				if (o.AxisNumber == i && series[j - 1].CategoriesValues != null) return true;
			}
			return false;
		}

		/// <summary>
		/// Aligns value axes. The first axis with StopOnEof is primary, and each other one marked
		/// Program that has data and a non-zero range is merged in. Where MakeRegion allows it, the
		/// primary's bounds grow to cover the secondary and both get the larger count in temp2. The
		/// secondary then copies the primary's bounds. A grown, value-based primary is recomputed
		/// by GetStreamHead, and BasicDocument follows when EqualsArray is nonzero.
		/// </summary>
		private void TestTryCatch(ActionJackson[] axes1, int[] temp2, MainPage page, TUIRectangle metafileRect)
		{
			if (axes1 == null) return;

			//We extend the valueaxes, so they all look the same.

			int valueAxis = 0;
			// If no axis has StopOnEof, axis 0 stays the primary.
			for (int i = 0; i < axes1.Length; i++)
			{
				if (axes1[i].StopOnEof)
				{
					valueAxis = i;
					break;
				}
			}

			bool axesExtended = false;
			for (int i = 0; i < axes1.Length; i++)
			{
                if (axes1[i].Program && i != valueAxis && axes1[i].StopOnEof)
				{
					// An axis with both bounds at zero has nothing to merge.
					if (axes1[i].FpSave != 0 || axes1[i].NonScheduled != 0)
					{
						if (MakeRegion(axes1[i], axes1[valueAxis]))
						{
							if (axes1[i].FpSave < axes1[valueAxis].FpSave)
							{
								axes1[valueAxis].FpSave = axes1[i].FpSave;
								axesExtended = true;
							}
							if (axes1[i].NonScheduled > axes1[valueAxis].NonScheduled)
							{
								axes1[valueAxis].NonScheduled = axes1[i].NonScheduled;
								axesExtended = true;
							}

                            // Both counts end up as the larger one, so 5 and 8 both become 8.
                            if (temp2[i] > temp2[valueAxis])
                            {
                                temp2[valueAxis] = temp2[i];
                            }else if (temp2[i] < temp2[valueAxis])
                            {
                                temp2[i] = temp2[valueAxis];
                            }
						}

						// The copy happens even when MakeRegion refused the merge, so the
						// secondary mirrors the primary either way.
						axes1[i].FpSave = axes1[valueAxis].FpSave;
						axes1[i].NonScheduled = axes1[valueAxis].NonScheduled;
					}
				}
			}
			if (!axesExtended || axes1[valueAxis].NewBsonString)
				return;


			GetStreamHead(LockObject, metafileRect, page, CheckRed, axes1[valueAxis]);
			if (axes1[valueAxis].EqualsArray == 0)
				return;

			BasicDocument(axes1[valueAxis]);
		}

		/// <summary>
		/// Merging is allowed only when both records are the same kind, both count based or both
		/// value based.
		/// </summary>
		private bool MakeRegion(ActionJackson axis1, ActionJackson axis2)
		{
			if (axis1.NewBsonString) return axis2.NewBsonString;
			return !axis2.NewBsonString;
		}

		private static void CanDelete(ActionJackson[] minMax, TBaseAxis axis, int count)
		{
			minMax[count].StopOnEof = true;
		}

		/// <summary>
		/// Computes category-axis bounds from the numeric category values of non-pie series on axis
		/// group count, including horizontal error bars. Values go through valueFormatter when
		/// IsAccessor is set, and non-positive ones are skipped on log axes. Only bounds still
		/// automatic are updated: EventType for the upper and CurrentNode for the lower. The first
		/// value seeds each bound.
		/// </summary>
		private static void SplitScopes(ActionJackson minMax, ChartSeries[] series, TChartOptions[] opts, int count, DatabaseRunner valueFormatter)
		{
			bool print1st = true;
			bool other1st = true;
			for (int j = 1; j <= series.Length; j++)
			{
				int optionsIndex = series[j - 1].ChartOptionsIndex;
				TChartOptions o = opts[optionsIndex];
				if (o.ChartType == TChartType.Pie) continue;

				if (o.AxisNumber == count)
				{
					object[] values = series[j - 1].CategoriesValues;
					if (values != null)
					{
						for (int i = 0; i < values.Length; i++)
						{
							if (!(values[i] is double)) continue;
							double val = Convert.ToDouble(values[i], CultureInfo.CurrentCulture);

							if (minMax.IsAccessor)
							{
								val = valueFormatter.RemoveStart(val, minMax.Interfaces);
							}

							if (minMax.ReDisplay && val <= 0) continue;

							double chartMax = val;
							double chartMin = val;

							TChartErrorBars eb = series[j - 1].HorizontalErrorBars;
							AddErrorBarWidth(i, ref chartMax, ref chartMin, eb);

							if (minMax.EventType)
							{
								if (print1st || chartMax > minMax.NonScheduled)
								{
									minMax.NonScheduled = chartMax;
									print1st = false;
								}
							}
							if (minMax.CurrentNode && (other1st || chartMin < minMax.FpSave))
							{
								minMax.FpSave = chartMin;
								other1st = false;
							}
						}
					}
				}

			}
		}

		/// <summary>
		/// Widens a point's range to reach its error bar ends. For standard deviation bars the ends
		/// are measured from StdAvg, not from the point, and replace a bound only when they lie
		/// further out. Other types apply the bar to the point's own max and min.
		/// </summary>
		private static void AddErrorBarWidth(int index, ref double chartMax, ref double chartMin, TChartErrorBars errorBars)
		{
			if (errorBars != null)
			{
				if (errorBars.ErrorType != TChartErrorBarErrorType.StdDev)
				{
					chartMax = errorBars.TestPrimary(chartMax, index);
					chartMin = errorBars.WriteTestData(chartMin, index);
				}
				else
				{
					double temp = errorBars.TestPrimary(errorBars.StdAvg, index);
					if (temp > chartMax)
						chartMax = temp;

					temp = errorBars.WriteTestData(errorBars.StdAvg, index);
					if (temp < chartMin)
						chartMin = temp;
				}
			}
		}

		/// <summary>
		/// Copies font, number formats, line and tick options and caption from the axis. Each fixed
		/// limit clears its auto flag and stores the fixed value. The series format comes from the
		/// first series on the axis group: category formats when fontOnly is true, data formats
		/// otherwise.
		/// </summary>
		private static void ReadAxisSettings(bool fontOnly, ChartSeries[] series, TChartOptions[] options, int axisNumber, ActionJackson minMax, TBaseAxis axis)
		{
			// Clearing this marks the record as value based, which CreateIndex and MakeRegion
			// check.
			minMax.NewBsonString = false;
			minMax.CurrentAwaiter = axis.Font;
			minMax.AllOperations = axis.NumberFormat;
			int sIndex = OutlineField(series, options, axisNumber);
			if (sIndex >= 0)
			{
				string[] nf = fontOnly ? series[sIndex].CategoriesFormats : series[sIndex].DataFormats;
				if (nf != null && nf.Length != 0)
					minMax.RemoveFirst = nf[0];
			}

			minMax.Applied = axis.AxisLineOptions;
			minMax.Original = axis.TickOptions;

			minMax.BadXri = null;
			TValueAxisOptions ao = TryComplete(axis);

			if ((ao & TValueAxisOptions.LogScale) != 0 && axis.LogBase >= 2)
			{
				minMax.ReDisplay = true;
				minMax.StateInEquals = axis.LogBase;
			}

			minMax.Easting = 0;
			minMax.InsertedText = (ao & TValueAxisOptions.MaxCross) != 0;
			minMax.Duration = axis.Caption;

			PropertyNode axisValues = TextChanged(axis);

			if ((ao & TValueAxisOptions.AutoMin) == 0)
			{
				minMax.CurrentNode = false;
				minMax.FpSave = axisValues.AppVirtualPath;
			}

			if ((ao & TValueAxisOptions.AutoMax) == 0)
			{
				minMax.EventType = false;
				minMax.NonScheduled = axisValues.SignedExpiry;
			}

			if ((ao & TValueAxisOptions.AutoMajor) == 0)
			{
				minMax.BaseRuleSet = false;
				minMax.CurrentToken = axisValues.Prior;
			}

			if ((ao & TValueAxisOptions.AutoMinor) == 0)
			{
				minMax.TxtPort = false;
				minMax.Recovering = axisValues.TextBlock;
			}

			if ((ao & TValueAxisOptions.AutoCross) == 0)
			{
				minMax.BigInt = axisValues.Fiber;
			}

			if ((ao & TValueAxisOptions.Reverse) != 0)
			{
				minMax.Implicit = true;
			}

		}

		/// <summary>
		/// Packs max, min, major, minor and cross value for either axis kind; any other kind yields
		/// all zeros.
		/// </summary>
		private static PropertyNode TextChanged(TBaseAxis axis)
		{
			TValueAxis va = axis as TValueAxis;
			if (va != null)
			{
				return new PropertyNode(va.Max, va.Min, va.Major, va.Minor, va.CrossValue);
			}
			TCategoryAxis ca = axis as TCategoryAxis;
			if (ca != null)
			{
				return new PropertyNode(ca.Max, ca.Min, ca.MajorValue, ca.MinorValue, ca.CrossValue);
			}
			return new PropertyNode(0, 0, 0, 0, 0);
		}

		/// <summary>
		/// Maps category-axis flags onto value-axis flags so ReadAxisSettings can treat both kinds
		/// alike; AutoCrossDate maps to AutoCross. Any other axis kind counts as automatic in min,
		/// max, major and minor only.
		/// </summary>
		private static TValueAxisOptions TryComplete(TBaseAxis axis)
		{
			TValueAxis va = axis as TValueAxis;
			if (va != null) return va.AxisOptions;

			TValueAxisOptions ret = TValueAxisOptions.None;
			TCategoryAxis ca = axis as TCategoryAxis;
			if (ca != null)
			{
				TCategoryAxisOptions o = ca.AxisOptions;
				if ((o & TCategoryAxisOptions.AutoMin) != 0) ret |= TValueAxisOptions.AutoMin;
				if ((o & TCategoryAxisOptions.AutoMax) != 0) ret |= TValueAxisOptions.AutoMax;
				if ((o & TCategoryAxisOptions.AutoMinor) != 0) ret |= TValueAxisOptions.AutoMinor;
				if ((o & TCategoryAxisOptions.AutoMajor) != 0) ret |= TValueAxisOptions.AutoMajor;
				if ((o & TCategoryAxisOptions.AutoCrossDate) != 0) ret |= TValueAxisOptions.AutoCross;

				if (ca.RangeOptions != null)
				{
					if (ca.RangeOptions.ReverseCategories) ret |= TValueAxisOptions.Reverse;
					if (ca.RangeOptions.ValueAxisAtMaxCategory) ret |= TValueAxisOptions.MaxCross;
				}
				return ret;
			}


			ret |= TValueAxisOptions.AutoMax;
			ret |= TValueAxisOptions.AutoMinor;
			ret |= TValueAxisOptions.AutoMajor;
			ret |= TValueAxisOptions.AutoMin;
			return ret;

		}

		/// <summary>
		/// Picks the date unit from the spacing of the sorted numeric values. Any neighbours less
		/// than a month apart give Days; otherwise any less than a year apart give Months;
		/// otherwise Years. Null input gives Days, and fewer than two numeric values give Years.
		/// </summary>
		private static TDateUnits GetDateUnits(object[] dataValues, bool workbook_1904)
		{
			TDateUnits ret = TDateUnits.Days;

			if (dataValues == null) return ret;

			List<double> l = new List<double>();
			foreach (object o in dataValues)
			{
				if (o is double)
				{
					l.Add((double)o);
				}
			}

			// Sorting lets the loop compare neighbours only.
			l.Sort();

			ret = TDateUnits.Years;
			for (int i = 1; i < l.Count; i++)
			{
				DateTime d1;
				DateTime d2;
				if (FlxDateTime.TryFromOADate(l[i - 1], workbook_1904, out d1)
					&& FlxDateTime.TryFromOADate(l[i], workbook_1904, out d2))
				{
					// A gap of exactly one month is not less than a month, so it yields Months,
					// not Days.
					if (d1.AddMonths(1) > d2) return TDateUnits.Days;
					if (d1.AddYears(1) > d2) ret = TDateUnits.Months;
				}
			}

			return ret;
		}

		/// <summary>
		/// Index of the first series on the axis group, or -1; pie series are not skipped here.
		/// </summary>
		private static int OutlineField(ChartSeries[] series, TChartOptions[] opts, int axisNumber)
		{
			for (int j = 0; j < series.Length; j++)
			{
				int optionsIndex = series[j].ChartOptionsIndex;
				if (opts[optionsIndex].AxisNumber == axisNumber) return j;
			}
			return -1;
		}


		/// <summary>
		/// Formats the first category that has both a value and a format, in the first series on
		/// the axis group, and reports whether the result spans several lines. A matching series
		/// without categories or formats returns false at once, without checking later series.
		/// </summary>
		private bool AddReference(ChartSeries[] series, TChartOptions[] opts, int axisNumber)
		{
			for (int j = 0; j < series.Length; j++)
			{
				int optionsIndex = series[j].ChartOptionsIndex;
				if (opts[optionsIndex].AxisNumber == axisNumber)
				{
					if (series[j].CategoriesValues == null || series[j].CategoriesFormats == null) return false;
					for (int i = 0; i < series[j].CategoriesValues.Length; i++)
					{
						if (series[j].CategoriesValues[i] != null && series[j].CategoriesFormats[i] != null)
						{
							TUIColor tc = TUIColor.Empty;
							bool multiline;
							bool wrapText;
							// Only the multiline result is used; the colour and wrap outputs are
							// ignored.
							TFlxNumberFormat.FormatValue(series[j].CategoriesValues[i], series[j].CategoriesFormats[i], ref tc, IsVirtual, out multiline, out wrapText);
							return multiline;
						}
					}
				}
			}
			return false;
		}

		#endregion
	}
}
