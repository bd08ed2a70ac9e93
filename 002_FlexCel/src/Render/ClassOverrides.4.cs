/*
 * Builds the scale of chart axes into NLogger records. WriteSymbol and TryPutRecord copy font,
 * format, line, tick and scale options from a TBaseAxis or TCategoryAxis into a record. When the
 * axis gives a fixed min, max or step, they store that value and clear the matching auto flag.
 * ReplyWith reads those flags while it scans series category values for the data range, so a
 * record must be filled before it is scanned. GetHeight, TestDBRef and TestTimeToLive then pick a
 * 1-2-5 step, round the ends and set padding, and ResultUpdated makes flagged secondary records
 * share the main record's range.
 */
using System;
using System.Collections.Generic;
using FlexCel.Core;
using System.Drawing;

namespace FlexCel.Render
{
    /// <summary>
    /// A helper class to manipulate axis.
    /// </summary>
	internal partial class ClassOverrides: LoggedEndpoint
	{

        /// <summary>
        /// Reevaluates the scale min and max of the axes, so they share the scale of the main axis.
        /// </summary>
        private void ResultUpdated(NLogger[] axisLabel, int[] numberOfValues, BigDecimalOps fontScalingFactor, TUIRectangle rectSize)
        {
            // A null array does nothing. Otherwise every element must be non-null, and
            // numberOfValues needs at least as many items, because both arrays are indexed by the
            // same i.
            if (axisLabel == null) return;

            // The first element whose FieldMarshal is set (EndExecute sets it) becomes the main
            // entry. If none is set, index 0 is used, and the loop below then skips every entry.
            int mainCategoryAxis = 0;

            for (int i = 0; i < axisLabel.Length; i++)
            {
                if (axisLabel[i].FieldMarshal)
                {
                    mainCategoryAxis = i;
                    break;
                }
            }

            bool needsReeval = false;
            for (int i = 0; i < axisLabel.Length; i++)
            {
                // Only flagged, executed entries other than the main one take part.
                if (!axisLabel[i].ExecuteImpl || i == mainCategoryAxis || !axisLabel[i].FieldMarshal) continue;

                // An entry whose min and max are both 0 is left untouched, so it never widens the
                // main range and is not overwritten by it.
                if (axisLabel[i].ColumnEndTime == 0 && axisLabel[i].NLogTestUser == 0) continue;
		
				// The main range is widened only by an entry of the same GraphBaseUrl kind.
				// Example: main NLogTestUser 0 and ColumnEndTime 50, entry -10 and 80, gives main
				// -10..80. Each widening sets needsReeval.
				if (FindOne(axisLabel[i], axisLabel[mainCategoryAxis]))
                {
                    if (axisLabel[i].NLogTestUser < axisLabel[mainCategoryAxis].NLogTestUser)
                    {
                        axisLabel[mainCategoryAxis].NLogTestUser = axisLabel[i].NLogTestUser;
                        needsReeval = true;
                    }

                    if (axisLabel[i].ColumnEndTime > axisLabel[mainCategoryAxis].ColumnEndTime)
                    {
                        axisLabel[mainCategoryAxis].ColumnEndTime = axisLabel[i].ColumnEndTime;
                        needsReeval = true;
                    }

                    // The value counts are made equal in both directions, so the larger count
                    // wins. Example: 12 and 7 both become 12.
                    if (numberOfValues[i] > numberOfValues[mainCategoryAxis])
                    {
                        numberOfValues[mainCategoryAxis] = numberOfValues[i];
                    }
                    else if (numberOfValues[i] < numberOfValues[mainCategoryAxis])
                    {
                        numberOfValues[i] = numberOfValues[mainCategoryAxis];
                    }
                }

                // Each taking part entry gets the main range, even when FindOne is false. In that
                // case the main range is copied without being widened.
                axisLabel[i].NLogTestUser = axisLabel[mainCategoryAxis].NLogTestUser;
                axisLabel[i].ColumnEndTime = axisLabel[mainCategoryAxis].ColumnEndTime;
            }

            // Only a widened main entry with GraphBaseUrl false gets its step recomputed. The
            // minor value is refreshed only when the new step is non-zero.
            if (needsReeval && !axisLabel[mainCategoryAxis].GraphBaseUrl)
            {

                TestDBRef(this.GlobalAlias, rectSize, fontScalingFactor, RunnerRaw, axisLabel[mainCategoryAxis]);
                if (axisLabel[mainCategoryAxis].MockScheduler != 0)
                    BatchTaskAsync(axisLabel[mainCategoryAxis]);

            }
        }

		/// <summary>
		/// True when both records have the same GraphBaseUrl value. TryPutRecord sets that value to
		/// true and WriteSymbol sets it to false.
		/// </summary>
		private bool	FindOne(NLogger la, NLogger lm)
		{
			if (la.GraphBaseUrl)
				return lm.GraphBaseUrl;
			else
				return !lm.GraphBaseUrl;
		}

        /// <summary>
        /// Sets the FieldMarshal flag that ResultUpdated uses to choose the main entry and the
        /// entries that share its range. The axis argument is not read.
        /// </summary>
        private static void EndExecute(NLogger[] needReeval, TBaseAxis axis, int j)
        {
            needReeval[j].FieldMarshal = true;
        }

        /// <summary>
        /// Computes the min and max of the axis from the category values of the series plotted on it.
        /// </summary>
        private static void ReplyWith(NLogger la, ChartSeries[] chartSeries, TChartOptions[] chartOptions, int numberAxisNo, TableAttribute dateSerie)
        {
            // The two flags are separate, so the first value that passes always seeds both ends.
            // After that, ColumnEndTime only grows and NLogTestUser only shrinks, and each changes
            // only while its auto flag (AssemblyNameID, IsTableEntity) is set.
            bool first = true;
            bool firstMax = true;
            // The loop counts from 1, so every access uses i - 1. It skips series whose chart type
            // MakeText accepts and series on another axis number.
            for (int i = 1; i <= chartSeries.Length; i++)
            {
                int co = chartSeries[i - 1].ChartOptionsIndex;
                TChartOptions theChartOpt = chartOptions[co];
                if (!MakeText(theChartOpt.ChartType) && theChartOpt.AxisNumber == numberAxisNo)
                {
                    object[] values = chartSeries[i - 1].CategoriesValues;
                    if (values != null)
                    {
                        for (int j = 0; j < values.Length; j++)
                        {
                            // Non-double entries such as null or strings are ignored. The value is
                            // already a double, so the culture passed to Convert has no effect.
                            if (values[j] is double)
                            {
                                double min0 = Convert.ToDouble(values[j], System.Globalization.CultureInfo.CurrentCulture);

                                if (la.ConstantsVar)
                                {
                                    min0 = dateSerie.AddAsDetail(min0, la.LinkTo);
                                }

                                // With DeleteRoles set (WriteSymbol sets it for a log scale), zero
                                // and negative values are skipped.
                                if (la.DeleteRoles && min0 <= 0)  continue;
                                double min = min0;
                                double max = min0;
                                TChartErrorBars eb = chartSeries[i - 1].HorizontalErrorBars;
                                // Widens or narrows the single value into a min/max pair using the
                                // series' horizontal error bars at point j.
                                ClearForUpdate(j, ref min, ref max, eb);
								
                                if (la.AssemblyNameID && (first || (min > la.ColumnEndTime)))
                                {
                                    la.ColumnEndTime = min;
                                    first = false;
                                }
								
                                if (la.IsTableEntity && (firstMax || (max < la.NLogTestUser)))
                                {
                                    la.NLogTestUser = max;
                                    firstMax = false;
                                }
                            }
                        }
                    }
                }
            }
        }

        /// <summary>
        /// With no error bars, min and max keep their values. For StdDev bars both ends are
        /// computed from eb.StdAvg at point j, and they only replace min when larger or max when
        /// smaller. For any other type, each end is computed from its own current value.
        /// </summary>
        private static void ClearForUpdate(int j, ref double min, ref double max, TChartErrorBars eb)
        {
            if (eb != null)
            {
                if (eb.ErrorType == TChartErrorBarErrorType.StdDev)
                {
                    double sl = eb.IListSetItem(eb.StdAvg, j);
                    if (sl > min) min = sl;

                    double sh = eb.OddPow(eb.StdAvg, j);
                    if (sh < max) max = sh;
                }
                else
                {
                    min = eb.IListSetItem(min, j);
                    max = eb.OddPow(max, j);
                }
            }
        }


        /// <summary>
        /// Fills the axis info from the options of the axis.
        /// </summary>
        private static void WriteSymbol(bool isX, ChartSeries[] chartSeries, TChartOptions[] chartOptions, int os, NLogger el, TBaseAxis axis)
        {
            // Marks the record as filled from a general axis. ResultUpdated and FindOne read this
            // value when they compare records.
            el.GraphBaseUrl = false;

            //font
            el.ContextType = axis.Font;
            el.Profile = axis.NumberFormat;

            // The number format of the first series on this axis number is used: category formats
            // when isX is set, data formats otherwise. If no series is on the axis, or its array
            // is null or empty, InCall is left as it was.
            int s = HighlightLine(chartSeries, chartOptions, os);
            if (s >= 0)
            {
                string[] formats = isX ? chartSeries[s].CategoriesFormats : chartSeries[s].DataFormats;
                if (formats != null && formats.Length != 0)
                    el.InCall = formats[0];
            }

            el.IndexMap = axis.AxisLineOptions;
            el.Authority = axis.TickOptions;
            el.LastName = null;
            // FileNotFound gives value-axis style flags for any axis type, so the checks below
            // work the same way for category axes.
            TValueAxisOptions axisType = FileNotFound(axis);


            //scale

            if ((axisType & TValueAxisOptions.LogScale) != 0 && axis.LogBase >= 2)
            {
                el.DeleteRoles = true;
                el.DbBinaryType = axis.LogBase;
            }
            el.Logging = 0;

            el.ColonAssign = (axisType & TValueAxisOptions.MaxCross) != 0;
            el.Wildcard = axis.Caption;

            TargetRuntime scale = BitAnd(axis);

            // Each fixed setting clears its auto flag and stores the axis value. A flag is never
            // set to true here, so for an automatic setting the record keeps whatever flag value
            // it already had.
            if ((axisType & TValueAxisOptions.AutoMin) == 0)
            {
                el.IsTableEntity = false;
                el.NLogTestUser = scale.EmptyBuffer;
            }


            if ((axisType & TValueAxisOptions.AutoMax) == 0)
            {
                el.AssemblyNameID = false;
                el.ColumnEndTime = scale.PrevToken;
            }


            if ((axisType & TValueAxisOptions.AutoMajor) == 0)
            {
                el.CacheProvider = false;
                el.IsSpecialCss = scale.Basename;
            }


            if ((axisType & TValueAxisOptions.AutoMinor) == 0)
            {
                el.CommitTimeout = false;
                el.PrimitiveValue = scale.Ambience;
            }


            if ((axisType & TValueAxisOptions.AutoCross) == 0)
            {
                el.Nanoseconds = scale.BaseRuleSet;
            }

            // Finders is only ever set to true here. A record that was already reversed stays
            // reversed.
            if ((axisType & TValueAxisOptions.Reverse) != 0)
                el.Finders = true;
        }

        /// <summary>
        /// Packs the five scale settings of a value or category axis into a TargetRuntime. Any
        /// other axis type gives all zeros.
        /// </summary>
        private static TargetRuntime BitAnd(TBaseAxis axis)
        {
            TValueAxis va = axis as TValueAxis;
            if (va != null)
            {
                return new TargetRuntime(va.Max, va.Min, va.Major, va.Minor, va.CrossValue);
            }
            else
            {
                TCategoryAxis ca = axis as TCategoryAxis;
                if (ca != null)
                {
                    return new TargetRuntime(ca.Max, ca.Min, ca.MajorValue, ca.MinorValue, ca.CrossValue);
                }
            }

            return new TargetRuntime(0, 0, 0, 0, 0);
        }

        /// <summary>
        /// Value axes return their own flags. Category axes map their five auto flags, with
        /// AutoCrossDate becoming AutoCross, and add Reverse and MaxCross from RangeOptions.
        /// </summary>
        private static TValueAxisOptions FileNotFound(TBaseAxis axis)
        {
            TValueAxis va = axis as TValueAxis;
            if (va != null)
            {
                return va.AxisOptions;
            }

            TValueAxisOptions atype = TValueAxisOptions.None;

            TCategoryAxis ca = axis as TCategoryAxis;
            if (ca != null)
            {

                TCategoryAxisOptions catType = ca.AxisOptions;
                if ((catType & TCategoryAxisOptions.AutoMin) != 0) atype |= TValueAxisOptions.AutoMin;
                if ((catType & TCategoryAxisOptions.AutoMax) != 0) atype |= TValueAxisOptions.AutoMax;
                if ((catType & TCategoryAxisOptions.AutoMinor) != 0) atype |= TValueAxisOptions.AutoMinor;
                if ((catType & TCategoryAxisOptions.AutoMajor) != 0) atype |= TValueAxisOptions.AutoMajor;
                if ((catType & TCategoryAxisOptions.AutoCrossDate) != 0) atype |= TValueAxisOptions.AutoCross;

                if (ca.RangeOptions != null)
                {
                    if (ca.RangeOptions.ReverseCategories) atype |= TValueAxisOptions.Reverse;
                    if (ca.RangeOptions.ValueAxisAtMaxCategory) atype |= TValueAxisOptions.MaxCross;

                }

                return atype;
            }

            // Any other axis type gets the four min/max/major/minor auto flags, but no AutoCross,
            // Reverse, MaxCross or LogScale.
            atype |= TValueAxisOptions.AutoMax;
            atype |= TValueAxisOptions.AutoMinor;
            atype |= TValueAxisOptions.AutoMajor;
            atype |= TValueAxisOptions.AutoMin;

            return atype;
        }

        /// <summary>
        /// Returns wether we can use months and years or not.
        /// </summary>
        private static TDateUnits WithContext(object[] dates, bool dates1904)
        {
            // A null array gives Days. An array with fewer than two doubles skips the loop and
            // gives Years.
            if (dates == null) return TDateUnits.Days;

            List<double> arr = new List<double>();
            foreach (object o in dates)
            {
                if (o is double) arr.Add((double)o);
            }
            // Sorting makes each pair of neighbours the closest dates, so checking only neighbours
            // finds the smallest gap.
            arr.Sort();

            TDateUnits ret = TDateUnits.Years;
            for (int i = 1; i < arr.Count; i++)
            {
                DateTime d1, d2;
                // Pairs that cannot be turned into dates are skipped.
                if (FlxDateTime.TryFromOADate(arr[i - 1], dates1904, out d1) && FlxDateTime.TryFromOADate(arr[i], dates1904, out d2))
                {
                    // Any gap under one month ends the check with Days. A gap under one year
                    // lowers the result to Months. Example: Jan 1 and Mar 1 give Months, and Jan 1
                    // and Jan 15 give Days. Duplicate values also give Days.
                    if (d1.AddMonths(1) > d2) return TDateUnits.Days;
                    if (d1.AddYears(1) > d2) ret = TDateUnits.Months;
                }
            }

            return ret;
        }



        /// <summary>
        /// Returns the first series that is plotted on the axis, or -1 if there is none.
        /// </summary>
        /// <param name="chartSeries">All series.</param>
        /// <param name="chartOptions">Options for each series.</param>
        /// <param name="axisIdx">Idx of the axis we are checking.</param>
        /// <returns></returns>
        private static int HighlightLine(ChartSeries[] chartSeries, TChartOptions[] chartOptions, int axisIdx)
        {
            // Each series' ChartOptionsIndex must be a valid index into chartOptions.
            for (int i = 0; i < chartSeries.Length; i++)
            {
                int co = chartSeries[i].ChartOptionsIndex;
                if (chartOptions[co].AxisNumber == axisIdx)
                {
                    return i;
                }
            }
            return -1;
        }

        /// <summary>
        /// Decides from the first formatted category value of the series on this axis number, and
        /// returns FormatValue's Empty flag.
        /// </summary>
        private bool TestAndWithAll(ChartSeries[] chartSeries, TChartOptions[] chartOptions, int numberAxisNo)
        {
            for (int i = 0; i < chartSeries.Length; i++)
            {
                int co = chartSeries[i].ChartOptionsIndex;
                if (chartOptions[co].AxisNumber == numberAxisNo)
                {
                    // A series on this axis with null values or null formats ends the search with
                    // false, even when a later series could decide.
                    if (chartSeries[i].CategoriesValues == null || chartSeries[i].CategoriesFormats == null) return false;
                    for (int j = 0; j < chartSeries[i].CategoriesValues.Length; j++)
                    {
                        // The formats array is indexed with the value index, so it must be at
                        // least as long as the values array.
                        if (chartSeries[i].CategoriesValues[j] != null && chartSeries[i].CategoriesFormats[j] != null)
                        {
                            bool Empty;
                            bool isNumber;
                            TUIColor unusedColor = TUIColor.Empty;
                            TFlxNumberFormat.FormatValue(chartSeries[i].CategoriesValues[j], chartSeries[i].CategoriesFormats[j], ref unusedColor, EmptyStream, out Empty, out isNumber);
                            // The result comes from the first pair where both the value and the
                            // format are non-null. A series with no such pair passes the decision
                            // on to the next series on the axis.
                            return Empty;
                        }
                    }
                }
            }
            return false;
        }

        private void TryPutRecord(ChartSeries[] chartSeries, TChartOptions[] chartOptions, int axisIdx, NLogger ca, TCategoryAxis categoryAxis, bool isXAxis)
        {
            // Marks the record as filled from a category axis, the opposite of WriteSymbol.
            // FindOne compares records by this value.
            ca.GraphBaseUrl = true;

            //font
            ca.ContextType = categoryAxis.Font;
            ca.Profile = categoryAxis.NumberFormat;

            int s = HighlightLine(chartSeries, chartOptions, axisIdx);
            if (s >= 0)
            {
                string[] formats = chartSeries[s].CategoriesFormats;
                if (formats != null && formats.Length != 0)
                    ca.InCall = formats[0];
            }

            ca.IndexMap = categoryAxis.AxisLineOptions;
            ca.Authority = categoryAxis.TickOptions;
            // LastName keeps the range options. TestTimeToLive later reads their TickFrequency.
            ca.LastName = categoryAxis.RangeOptions;
            ca.Wildcard = categoryAxis.Caption;
            if (categoryAxis.RangeOptions != null)
                ca.ColonAssign = categoryAxis.RangeOptions.ValueAxisAtMaxCategory;


            //Scaling options
            TCategoryAxisOptions axisType = categoryAxis.AxisOptions;
            // As in WriteSymbol, a fixed setting clears its auto flag and stores the value, while
            // automatic settings leave the flags as they are.
            if ((axisType & TCategoryAxisOptions.AutoMin) == 0)
            {
                ca.IsTableEntity = false;
                ca.NLogTestUser = categoryAxis.Min;
            }

            if ((axisType & TCategoryAxisOptions.AutoMax) == 0)
            {
                ca.AssemblyNameID = false;
                ca.ColumnEndTime = categoryAxis.Max;
            }

            if ((axisType & TCategoryAxisOptions.AutoMajor) == 0)
            {
                ca.CacheProvider = false;
                ca.IsSpecialCss = categoryAxis.MajorValue;
            }

            if ((axisType & TCategoryAxisOptions.AutoMinor) == 0)
            {
                ca.CommitTimeout = false;
                ca.PrimitiveValue = categoryAxis.MinorValue;
            }

            // With AutoDate, date mode depends on how the category values format. Otherwise the
            // DateAxis flag forces date mode and also sets IterationCode.
            if ((axisType & TCategoryAxisOptions.AutoDate) != 0)
            {
                ca.ConstantsVar = TestAndWithAll(chartSeries, chartOptions, axisIdx);
            }
            else if ((axisType & TCategoryAxisOptions.DateAxis) != 0)
            {
                ca.ConstantsVar = true;
                ca.IterationCode = true;
            }

            if (ca.ConstantsVar)
            {
                TDateUnits maxUnit = TDateUnits.Days;
                bool autoBase = (axisType & TCategoryAxisOptions.AutoBase) != 0;
                // The data is scanned for the finest usable unit only when some unit is automatic:
                // the major step, the minor step or the base unit.
                if (ca.CacheProvider || ca.CommitTimeout || autoBase)
                {
                    int s1 = HighlightLine(chartSeries, chartOptions, axisIdx);
                    if (s1 >= 0)
                    {
                        maxUnit = WithContext(chartSeries[s1].CategoriesValues, EmptyStream.OptionsDates1904);
                    }
                }

                if (!autoBase)
                {
                    ca.LinkTo = categoryAxis.BaseUnit;
                }
                else
                {
                    ca.LinkTo = maxUnit;
                }


                if (ca.CacheProvider)
                {
                    // An automatic major unit uses whichever of the data unit and the base unit
                    // has the larger enum value. The minor unit below follows the same rule.
                    ca.JsonData = (TDateUnits)Math.Max((int)maxUnit, (int)ca.LinkTo);
                }
                else
                {
                    ca.JsonData = categoryAxis.MajorUnit;
                }

                if (ca.CommitTimeout)
                {
                    ca.PrepareRecord = (TDateUnits)Math.Max((int)maxUnit, (int)ca.LinkTo);
                }
                else
                {
                    ca.PrepareRecord = categoryAxis.MinorUnit;
                }

                // The base unit is capped so its enum value never exceeds the minor or major unit.
                // Example: if LinkTo's value is 2 and PrepareRecord's is 1, LinkTo becomes
                // PrepareRecord.
                if ((int)ca.LinkTo > (int)ca.PrepareRecord) ca.LinkTo = ca.PrepareRecord;
                if ((int)ca.LinkTo > (int)ca.JsonData) ca.LinkTo = ca.JsonData;
            }


            ca.Logging = categoryAxis.CrossValue;

            //logic
            if (categoryAxis.RangeOptions != null)
            {
                ca.Finders = categoryAxis.RangeOptions.ReverseCategories;
            }

        }



        /// <summary>
        /// Returns a "nice" multiple of 1, 2, or 5 close to a fifth of reference.
        /// </summary>
        /// <param name="reference"></param>
        /// <returns></returns>
        private static double FlushCallback(double reference)
        {
            // Example: reference 1000 gives basemax 200, magnitude 100 and msd 2, so the step is
            // 200. Reference 37 gives basemax 7.4 and msd 7.4, so the step is 5.
            double basemax = Math.Abs(reference) / 5;
            // Near-zero or zero ranges would make Log10 unusable, so they return a fixed step of
            // 10 instead.
            if (basemax < 1.401298464324817e-44) return 10;

            double magnitude = Math.Pow(10, Math.Floor(Math.Log10(basemax)));
            double msd = basemax / magnitude;

            double round;
            if (msd < 2)
                round = 1;
            else if (msd < 4)
                round = 2;
            else
                round = 5;

            round *= magnitude;
            return round;
        }

        /// <summary>
        /// Returns the next "nice" multiple of 1, 2, or 5 bigger than step.
        /// </summary>
        /// <param name="step"></param>
        /// <returns></returns>
        private static double TruncateAfter(double step)
        {
            // The step must be positive for Log10. TestDBRef calls this only after checking that
            // MockScheduler > 0. Example: 1 gives 2, 2 gives 5 and 5 gives 10, and 200 gives 500.
            double magnitude = Math.Pow(10, Math.Floor(Math.Log10(step)));
            double msd = step / magnitude;

            double round;
            if (msd < 2)
                round = 2;
            else if (msd < 4)
                round = 5;
            else
                round = 10;

            round *= magnitude;
            return round;
        }

        /// <summary>
        ///We need to round to 0 if it gets close. At 5% we would be off 20%, which is too much. At
        /// 10% we would be off 10%, but we have the inverse problem here. We may close the range
        /// by 10%, which is a lot more noticeable than opening it.
        /// </summary> 
        private static void ParseArray(NLogger ca, bool autoMinMax, bool autoMaxMin)
        {
            // Example: min 10 and max 60 give ratio 50. Since 50 * 6 > 60, min is snapped to 0.
            // With min 50 and max 60, 10 * 6 is not above 60, so min stays 50.
            double ratio = Math.Abs(ca.MapBsonArrayTo - ca.Descendents);
            if (autoMinMax && ca.Descendents > 0)
            {
                if (ratio == 0 || ratio * 6 > ca.MapBsonArrayTo)
                {
                    ca.Descendents = 0;
                }
            }

            // The same test mirrors the negative side. An automatic max below zero is snapped to 0
            // when the range is wide compared with |min|.
            if (autoMaxMin && ca.MapBsonArrayTo < 0)
            {
                if (ratio == 0 || ratio * 6 > Math.Abs(ca.Descendents))
                {
                    ca.MapBsonArrayTo = 0;
                }
            }
        }

        private static void GetHeight(SeatQuantity expressionState, TUIRectangle size, BigDecimalOps fontScalingFactor, double relation, NLogger ca, bool isRecurContext)
        {
            // With PaymentDao set, the scale factor is 1 and the extra margin factor is 0, so the
            // ends are rounded only to multiples of the step.
            double FontScalingFactor = ca.PaymentDao ? 1 : EnvVar1Value;
            double mockScheduler = ca.PaymentDao ? 0 : GetterCache;

            // Snapping to zero has to happen before TestDBRef, because the step is computed from
            // the range that results.
            ParseArray(ca, ca.IsTableEntity, ca.AssemblyNameID);
            TestDBRef(expressionState, size, fontScalingFactor, relation, ca);
            // A zero step means no step was computed, so the ends are left unrounded.
            if (ca.MockScheduler == 0) return;

            BatchTaskAsync(ca);

            // An automatic, non-zero max is rounded away from the data to a multiple of the step.
            // Example with PaymentDao set, min 3, max 87 and step 10: len is 84, and ceil(87 / 10)
            // * 10 gives 90.
            if (ca.AssemblyNameID && ca.MapBsonArrayTo != 0 && !isRecurContext)
            {
                double len = ca.MapBsonArrayTo - Math.Max(0, ca.Descendents);
                double t = -ca.Descendents + Math.Min(0, ca.MapBsonArrayTo);

                if (ca.MapBsonArrayTo > 0)
                {
                    ca.MapBsonArrayTo = Math.Ceiling((Math.Max(0, ca.Descendents) + len * FontScalingFactor) / ca.MockScheduler) * ca.MockScheduler;
                }
                else
                {
                    // A negative max is rounded toward zero and capped at 0. Example: max -13,
                    // step 10 and no margin give floor(1.3) * -10 = -10.
                    ca.MapBsonArrayTo = Math.Floor((-ca.MapBsonArrayTo - t * mockScheduler) / ca.MockScheduler) * -ca.MockScheduler;
                    if (ca.MapBsonArrayTo > 0) ca.MapBsonArrayTo = 0;
                }
            }

            if (ca.IsTableEntity && ca.Descendents != 0)
            {
                double len = ca.MapBsonArrayTo - Math.Max(0, ca.Descendents); double t = -ca.Descendents + Math.Min(0, ca.MapBsonArrayTo);

                if (ca.Descendents < 0)
                {
                    // A negative min is rounded downward to a multiple of the step. A positive min
                    // is floored to a multiple and never goes below 0. Example: min 3 and step 10
                    // give 0.
                    ca.Descendents = Math.Ceiling((-Math.Min(0, ca.MapBsonArrayTo) + t * FontScalingFactor) / ca.MockScheduler) * -ca.MockScheduler;
                }
                else
                {
                    ca.Descendents = Math.Floor((ca.Descendents - len * mockScheduler) / ca.MockScheduler) * ca.MockScheduler;
                    if (ca.Descendents < 0) ca.Descendents = 0;
                }
            }

            // Unless CallvirtSetter is set, automatic ColumnEndTime is capped at 100 and automatic
            // NLogTestUser at -100.
            if (!ca.CallvirtSetter)
            {
                if (ca.AssemblyNameID && ca.ColumnEndTime > 100)
                {
                    ca.ColumnEndTime = 100;
                }

                if (ca.IsTableEntity && ca.NLogTestUser < -100)
                {
                    ca.NLogTestUser = -100;
                }
            }

            // An empty or inverted range stops here, before TestQRTZNET152.
            if (ca.ColumnEndTime - ca.NLogTestUser <= 0) return;

            TestQRTZNET152(ca);
        }

        /// <summary>
        /// Makes AxisMajor and AxisMinor integer multiples of eachother.
        /// </summary>
        /// <param name="la"></param>
        private static void BatchTaskAsync(NLogger la)
        {
            // The automatic minor value is one fifth of the step. Example: step 10 gives 2. A
            // fixed minor value is kept.
            if (la.CommitTimeout)
            {
                la.DebugDirectory = la.MockScheduler / 5;
            }

            // On a log scale (DeleteRoles), the minor value never falls below 1.
            if (la.DeleteRoles && la.DebugDirectory < 1)
            {
                la.DebugDirectory = 1;
            }
        }


        private static void TestDBRef(SeatQuantity expressionState, TUIRectangle size, BigDecimalOps fontScalingFactor, double relation, NLogger ca)
        {
            double FontScalingFactor = ca.PaymentDao ? 1 : EnvVar1Value;
            double mockScheduler = ca.PaymentDao ? 0 : GetterCache;

            // Only an automatic major step is computed. A fixed step keeps the value WriteSymbol
            // or TryPutRecord stored.
            if (ca.CacheProvider)
            {
                double vmax = 0;
                double vmin = 0;
                if (ca.MapBsonArrayTo > 0)
                {
                    // Each side of zero gets its own 1-2-5 step. A range that crosses zero uses
                    // only the part on that side, and the larger of the two steps wins.
                    if (ca.Descendents > 0)
                    {
                        vmax = FlushCallback((ca.MapBsonArrayTo - ca.Descendents) * (FontScalingFactor + mockScheduler));
                    }
                    else
                    {
                        vmax = FlushCallback(ca.MapBsonArrayTo * FontScalingFactor);
                    }
                }

                if (ca.Descendents < 0)
                {
                    if (ca.MapBsonArrayTo < 0)
                    {
                        vmin = FlushCallback((-ca.Descendents + ca.MapBsonArrayTo) * (FontScalingFactor + mockScheduler));
                    }
                    else
                    {
                        vmin = FlushCallback(ca.Descendents * FontScalingFactor);
                    }
                }

                ca.MockScheduler = Math.Max(vmin, vmax);
	        
                // Label size check. totalLength is the width or height, chosen by Hashcode, and
                // val is units per pixel inverted, so val * step is the pixel gap between labels.
                if (ca.MockScheduler > 0 && ca.MapBsonArrayTo - ca.Descendents > 0)
                {
                    double totalLength = ca.Hashcode ? size.Width : size.Height;
                    if (totalLength <= 0) return;
                    TUIFont font = fontScalingFactor.SchedulePurge(ca.ContextType.Font, relation);
                    // The minimum gap is 110% of the label font height, multiplied by the angle
                    // factor from StringPlusNull.
                    double minFontsize = expressionState.TransformLock(DefRangeSym.CreatedTables, font, null).Height * 1.1;

                    minFontsize *= StringPlusNull(ca);

                    double val = totalLength / (ca.MapBsonArrayTo - ca.Descendents);
                    while (val * ca.MockScheduler < minFontsize) ca.MockScheduler = TruncateAfter(ca.MockScheduler);
                }

                if (ca.DeleteRoles && ca.MockScheduler < 1)
                {
                    ca.MockScheduler = 1;
                }
            }
        }

        /// <summary>
        /// Sets up an axis counted by category position: automatic min 1 and automatic max equal to
        /// the number of values for this axis number.
        /// </summary>
        private static void TestTimeToLive(TUIRectangle size, NLogger ca, int numberAxisNo, ChartSeries[] chartSeries, TChartOptions[] chartOptions, int[] numberOfValues)
        {
            if (ca.IsTableEntity) ca.NLogTestUser = 1;
            if (ca.AssemblyNameID) ca.ColumnEndTime = numberOfValues[numberAxisNo];

            if (ca.CacheProvider)
            {
                // An automatic step is one category. If range options exist, IsSpecialCss takes
                // their TickFrequency.
                ca.MockScheduler = 1;

                if (ca.LastName != null) ca.IsSpecialCss = ca.LastName.TickFrequency;
            }

            if (ca.CommitTimeout)
            {
                // The automatic minor value is half of MockScheduler. Example: after the automatic
                // step of 1 it is 0.5.
                ca.DebugDirectory = ca.MockScheduler / 2;
            }

            //Label padding
            for (int i = 1; i <= chartSeries.Length; i++)
            {
                int co = chartSeries[i - 1].ChartOptionsIndex;
                TChartOptions theChartOpt = chartOptions[co];
                if (!MakeText(theChartOpt.ChartType) && theChartOpt.AxisNumber == numberAxisNo)
                {
                    int rows; int cols;
                    // Leading and trailing all-null columns are trimmed. The same column range,
                    // returned in rows and cols, is cut from the format array so values and
                    // formats stay aligned.
                    ca.ServiceAndApi = WordBoundary5(chartSeries[i - 1].CategoriesValuesArray, out rows, out cols);
                    if (ca.ServiceAndApi == null) break;
                    ca.OnceOnly = ParseLineRange(chartSeries[i - 1].CategoriesFormatsArray, rows, cols);

                    break;
                }
            }
			
            TestQRTZNET152(ca);
	
            int pad = EmptyLineLoose(ca);
            // The tick width divides the length by the value count minus (1 - pad). Example: 400
            // pixels, 10 values and pad 1 give 40, so StructLayout is 20. With pad 0 the divisor
            // is 9 and StructLayout is 0. A divisor of zero or less skips this step.
            if (numberOfValues[numberAxisNo] - (1 - pad) > 0)
            {
                double tickWidth = (ca.Hashcode ? size.Width : size.Height) / (numberOfValues[numberAxisNo] - (1 - pad));
                ca.StructLayout = pad * tickWidth / 2;
            }

            if (ca.DeleteRoles && ca.MockScheduler < 1)
            {
                ca.MockScheduler = 1;
            }
        }

        /// <summary>
        /// A null input gives null with both bounds 0. Otherwise first is the first non-empty
        /// column and last is the last one.
        /// </summary>
        private static object[,] WordBoundary5(object[,] uptoIdx, out int first, out int last)
        {
            if (uptoIdx == null)
            {
                first = 0;
                last = 0;
                return uptoIdx;
            }

            // Example: a 2x5 array whose columns 0 and 4 are all null gives first 1 and last 3,
            // and the result is a 2x3 copy.
            first = ShouldBeOfType(uptoIdx);
            last = CreateClient(uptoIdx);

            return OnHidden(uptoIdx, first, last);
        }

        /// <summary>
        /// Returns the column count when every column is empty. CreateClient then returns -1, and
        /// OnHidden receives first &gt; last.
        /// </summary>
        private static int ShouldBeOfType(object[,] array)
        {
            for (int i = 0; i < array.GetLength(1); i++)
                if (!SetUserAgent(array, i))
                    return i;

            return array.GetLength(1);
        }

        /// <summary>
        /// Returns -1 when every column is empty.
        /// </summary>
        private static int CreateClient(object[,] array)
        {
            for (int i = array.GetLength(1) - 1; i >= 0; i--)
                if (!SetUserAgent(array, i))
                    return i;

            return -1;
        }

        /// <summary>
        /// The input array itself is returned when all columns are empty or no column is trimmed.
        /// Only a real trim makes a new array.
        /// </summary>
        private static object[,] OnHidden(object[,] array, int first, int last)
        {
            if (array == null || first > last) return array;
            if (first == 0 && last == array.GetLength(1) - 1) return array;

            object[,] ret = new object[array.GetLength(0), last - first + 1];
            for (int i = 0; i < array.GetLength(0); i++)
                for (int j = first; j <= last; j++)
                    ret[i, j - first] = array[i, j];

            return ret;
        }

        /// <summary>
        /// Copies the same column range as OnHidden for a string array. A non-null array needs at
        /// least last + 1 columns.
        /// </summary>
        private static string[,] ParseLineRange(string[,] array, int first, int last)
        {
            if (array == null || first > last) return array;
            if (first == 0 && last == array.GetLength(1) - 1) return array;

            string[,] ret = new string[array.GetLength(0), last - first + 1];
            for (int i = 0; i < array.GetLength(0); i++)
                for (int j = first; j <= last; j++)
                    ret[i, j - first] = array[i, j];

            return ret;
        }

        /// <summary>
        /// True when every row of column j is null, and also when the array has no rows.
        /// </summary>
        private static bool SetUserAgent(object[,] array, int j)
        {
            for (int i = 0; i < array.GetLength(0); i++)
            {
                if (array[i, j] != null) return false;
            }

            return true;
        }

        private static double StringPlusNull(NLogger axis)
        {

            bool block;
            // The block flag is passed to both calls, so the second call's value is the one tested
            // below.
            double tickAngle = NancyContext.StripQuote(CalcNewSizes(axis, out block), out block, false);

            // Factor for the label gap in TestDBRef. When block is set, it is 1 if Hashcode is set
            // and 2.5 otherwise.
            if (block)
            {
                if (axis.Hashcode) return 1;
                else return 5.0 / 2;
            }
            else
            {
                // Otherwise the factor is 1 + 1.5 * cos(angle). Without Hashcode the angle is
                // first moved by 90 degrees. Example: with Hashcode, 0 degrees gives 2.5 and 90
                // degrees gives 1. Without Hashcode, 90 degrees gives 2.5.
                if (!axis.Hashcode) tickAngle = Math.Abs(tickAngle) - 90;
                return 1 + 3.0 / 2 * Math.Cos(Math.Abs(tickAngle) * Math.PI / 180);
            }
        }
    }
} //ns
