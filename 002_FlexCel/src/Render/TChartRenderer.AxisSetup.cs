/*
 * Builds the layout data for a chart's two axes. WriteUndefined creates one TAxisInfo per axis
 * index and starts its min, max, major and minor flags as automatic. It then copies any explicit
 * settings from a value or category axis, scans the categories of the series plotted on that axis
 * number to find a range, and calls further layout steps. The helpers find those series by
 * following each series' ChartOptionsIndex into chartOptions and matching AxisNumber. OddPow runs
 * on the finished array and makes the other flagged axes share the range and maxTies of the first
 * axis marked Oauth2Version.
 */
using System;
using System.Collections.Generic;
using System.Globalization;

using FlexCel.Core;

namespace FlexCel.Render
{
    internal partial class TChartRenderer : TBaseChartRenderer
    {
        /// <summary>
        /// Counts the points to draw for a series. With limitToCategories set and categories
        /// present it takes the shorter of the two arrays, so 10 data values and 7 categories give
        /// 7; otherwise it returns the full data length.
        /// </summary>
        private static int MediaMixin2(ChartSeries series, bool limitToCategories)
        {
            if (series.CategoriesValues == null || !limitToCategories) return series.DataValues.Length;
            return Math.Min(series.DataValues.Length, series.CategoriesValues.Length);
        }

        /// <summary>
        /// Always fills exactly two entries, whatever axes.Length is, and reads previousAxisInfo[0]
        /// and [1], so that array needs at least two items. Indexes past axes.Length are treated as
        /// missing axes.
        /// </summary>
        private void WriteUndefined(TUIRectangle chartBounds, InputModel painter, ExcelChart chart, ChartSeries[] series, TChartOptions[] chartOptions, TChartAxis[] axes, int[] maxTies, TAxisInfo[] previousAxisInfo, out TAxisInfo[] axisInfo)
        {
            axisInfo = new TAxisInfo[2];
            for (int i = 0; i < axisInfo.Length; i++)
            {
                axisInfo[i] = new TAxisInfo(0, 0, 0, 0, false, false, true, false);
                // Obsolete starts true; TestOrWithAll sets it back to false when a value axis is
                // found.
                axisInfo[i].Obsolete = true;
                axisInfo[i].SingleLine = ReadBlobIndex(i, chartOptions);
                axisInfo[i].RightPadding = ShowOrFocus(series, chartOptions, i);
                axisInfo[i].IUnknown = Replace2(series, chartOptions, i);

                // TheRights marks an axis that is missing or whose CategoryAxis is deleted; OddPow
                // only copies the shared range into axes with this flag.
                if (i >= axes.Length || axes[i].CategoryAxis.Deleted)
                {
                    axisInfo[i].TheRights = true;
                }
                // The four flags stand for automatic min, max, minor and major. TestOrWithAll
                // clears each one when the axis fixes that value, and ObtainLock only writes
                // ParamMin or ParamMax while its flag is still set, so a fixed bound is not
                // overwritten by the data scan.
                axisInfo[i].TheFilePath = true;
                axisInfo[i].CmapType = true;
                axisInfo[i].Preferred32Bit = true;
                axisInfo[i].RecordRead = true;

                if (i < axes.Length)
                {
                    // A value axis passes isNumeric true, so TestOrWithAll takes its format from
                    // the first matching series' CategoriesFormats rather than its DataFormats.
                    TValueAxis numericAxis = axes[i].CategoryAxis as TValueAxis;
                    if (numericAxis != null)
                    {
                        TestOrWithAll(true, series, chartOptions, i, axisInfo[i], numericAxis);
                        SendChange(axisInfo, numericAxis, i);
                    }

                    TCategoryAxis cAxis = axes[i].CategoryAxis as TCategoryAxis;
                    if (cAxis != null)
                    {
                        GetLastLine4(series, chartOptions, i, axisInfo[i], cAxis, Workbook.OptionsDates1904);
                        SendChange(axisInfo, cAxis, i);
                        axisInfo[i].NoCode = cAxis.NumberFormatLinkedToSource;
                    }
                    // An axis that neither branch marked with Oauth2Version gets CrossesAtMax forced
                    // on.
                    if (!axisInfo[i].Oauth2Version)
                    {
                        axisInfo[i].CrossesAtMax = true;
                    }
                }
                else
                {
                    // With no axis at this index, all automatic flags are cleared, so ObtainLock
                    // leaves ParamMin and ParamMax at their constructor values.
                    axisInfo[i].TheFilePath = false;
                    axisInfo[i].CmapType = false;
                    axisInfo[i].Preferred32Bit = false;
                    axisInfo[i].RecordRead = false;
                }

                // Falls back to a copy of the chart's default axis font when no axis supplied one.
                // The size is multiplied by Scale and rounded: Size20 200 with Scale 1.5 becomes
                // 300.
                if (axisInfo[i].Graph1 == null)
                {
                    axisInfo[i].Graph1 = (TFlxChartFont)chart.DefaultAxisFont.Clone();
                    axisInfo[i].Graph1.Font.Size20 = (int)Math.Round(chart.DefaultAxisFont.Font.Size20 * chart.DefaultAxisFont.Scale); //reset scale.
                }

                // Horizontal is the inverse of the previous info's flag at the same index.
                axisInfo[i].Horizontal = !previousAxisInfo[i].Horizontal;

                // DeleteList handles an axis that is still Obsolete unless both FirstEvent and
                // RightPadding are set. Every other axis gets its range from numeric categories
                // first, and FirstEvent then chooses between the two layout paths.
                if (axisInfo[i].Obsolete && (!axisInfo[i].FirstEvent || !axisInfo[i].RightPadding))
                {
                    DeleteList(chartBounds, axisInfo[i], i, series, chartOptions, maxTies);
                }
                else
                {
                    // A new converter is made for each axis and is used only by ObtainLock to
                    // round values when FirstEvent is set.
                    TDateCategories c9 = new TDateCategories(Workbook);
                    ObtainLock(axisInfo[i], series, chartOptions, i, c9);

                    if (axisInfo[i].FirstEvent)
                    {
                        IListSmokeTest(painter, axisInfo[i], series, chartBounds);
                    }
                    else
                    {
                        AddRef(axisInfo[i]);
                        TestDateUTC(Canvas, chartBounds, painter, Zoom, axisInfo[i], false);
                    }
                }
                ReadSemantics(axisInfo, i);

            }
        }

        /// <summary>
        /// Only the first options entry for the axis counts: the result is true when it is a Radar
        /// chart, and false when that entry is another type or no entry uses the axis.
        /// </summary>
        private static bool ReadBlobIndex(int axisNumber, TChartOptions[] chartOptions)
        {
            for (int i = 0; i < chartOptions.Length; i++)
            {
                if (chartOptions[i].AxisNumber == axisNumber)
                {
                    return chartOptions[i].ChartType == TChartType.Radar;
                }
            }
            return false;
        }

        /// <summary>
        /// True as soon as any series on this axis whose type fails IsKnownType has category
        /// values. The 1-based loop reads series[s - 1], so each series is visited once. Every
        /// ChartOptionsIndex must be a valid index into chartOptions.
        /// </summary>
        private static bool ShowOrFocus(ChartSeries[] series, TChartOptions[] chartOptions, int axisNumber)
        {
            for (int s = 1; s <= series.Length; s++)
            {
                int chartOptionsIndex = series[s - 1].ChartOptionsIndex;
                TChartOptions options = chartOptions[chartOptionsIndex];
                if (!IsKnownType(options.ChartType) && options.AxisNumber == axisNumber)
                {
                    if (series[s - 1].CategoriesValues != null) return true;
                }
            }
            return false;
        }

        /// <summary>
        /// Returns BubblePercentRatio from the first series on this axis whose options are Bubble,
        /// and 0 if there is none. The cast expects bubble options to be TScatterChartOptions.
        /// </summary>
        private static int Replace2(ChartSeries[] series, TChartOptions[] chartOptions, int bubbleAxisNum)
        {
            for (int s = 1; s <= series.Length; s++)
            {
                int chartOptionsIndex = series[s - 1].ChartOptionsIndex;
                TChartOptions options = chartOptions[chartOptionsIndex];
                if (!IsKnownType(options.ChartType) && options.ChartType == TChartType.Bubble && options.AxisNumber == bubbleAxisNum)
                {
                    return ((TScatterChartOptions)options).BubblePercentRatio;
                }
            }
            return 0;
        }

        /// <summary>
        /// The reference axis is the first one with Oauth2Version, or index 0 when none has it.
        /// maxTies is indexed in step with axisInfo, so it needs at least as many entries.
        /// </summary>
        private void OddPow(TAxisInfo[] axisInfo, int[] maxTies, InputModel painter, TUIRectangle chartBounds)
        {
            if (axisInfo == null) return;

            int denominator = 0;
            for (int i = 0; i < axisInfo.Length; i++)
            {
                if (axisInfo[i].Oauth2Version)
                {
                    denominator = i;
                    break;
                }
            }
            bool missionName = false;

            for (int i = 0; i < axisInfo.Length; i++)
            {
                if (axisInfo[i].TheRights && i != denominator && axisInfo[i].Oauth2Version)
                {
                    if (axisInfo[i].ParamMin != 0 || axisInfo[i].ParamMax != 0) //we cannot have both at 0.
                    {
                        // The range is widened and maxTies set to the larger value only when both
                        // axes have the same Obsolete state. For example, a reference range of [0,
                        // 50] and another axis at [-10, 40] make the reference [-10, 50].
                        if (MethodSpec(axisInfo[i], axisInfo[denominator]))
                        {
                            if (axisInfo[i].ParamMin < axisInfo[denominator].ParamMin)
                            {
                                axisInfo[denominator].ParamMin = axisInfo[i].ParamMin;
                                missionName = true;
                            }
                            if (axisInfo[i].ParamMax > axisInfo[denominator].ParamMax)
                            {
                                axisInfo[denominator].ParamMax = axisInfo[i].ParamMax;
                                missionName = true;
                            }
                            if (maxTies[i] > maxTies[denominator]) maxTies[denominator] = maxTies[i];
                            else if (maxTies[i] < maxTies[denominator]) maxTies[i] = maxTies[denominator];
                        }
                        // This copy runs even when MethodSpec fails, so such an axis takes the
                        // reference range without widening it.
                        axisInfo[i].ParamMin = axisInfo[denominator].ParamMin;
                        axisInfo[i].ParamMax = axisInfo[denominator].ParamMax;
                    }
                }
            }
            // Layout is run again only if the reference range grew and that axis is not Obsolete;
            // RequestPurge is skipped when RealMax is 0.
            if (missionName && !axisInfo[denominator].Obsolete)
            {
                OnSwitchMode(Canvas, chartBounds, painter, Zoom, axisInfo[denominator]);
                if (axisInfo[denominator].RealMax != 0) RequestPurge(axisInfo[denominator]);
            }
        }

        /// <summary>
        /// True when both axes have the same Obsolete value, whether both true or both false.
        /// </summary>
        private static bool MethodSpec(TAxisInfo axis1, TAxisInfo axis2)
        {
            if (axis1.Obsolete) return axis2.Obsolete;
            else return !axis2.Obsolete;
        }

        /// <summary>
        /// Sets Oauth2Version, which makes WriteUndefined leave CrossesAtMax alone and lets OddPow
        /// pick this axis as the reference.
        /// </summary>
        private static void SendChange(TAxisInfo[] axisInfo, TBaseAxis axis, int index)
        {
            axisInfo[index].Oauth2Version = true;
        }

        /// <summary>
        /// lockFactor and lockCrush stay true until the first value is stored, so the first
        /// qualifying category sets the bound without a comparison. Later values can only push
        /// ParamMax up and ParamMin down.
        /// </summary>
        private static void ObtainLock(TAxisInfo axisInfo, ChartSeries[] series, TChartOptions[] chartOptions, int axisNumber, TDateCategories converter)
        {
            bool lockFactor = true;
            bool lockCrush = true;
            for (int s = 1; s <= series.Length; s++)
            {
                int chartOptionsIndex = series[s - 1].ChartOptionsIndex;
                TChartOptions options = chartOptions[chartOptionsIndex];
                if (!IsKnownType(options.ChartType) && options.AxisNumber == axisNumber)
                {
                    object[] categories = series[s - 1].CategoriesValues;
                    if (categories != null)
                    {
                        for (int i = 0; i < categories.Length; i++)
                        {
                            // Only boxed doubles are counted, so text or other category values
                            // leave the range unchanged.
                            if (categories[i] is double)
                            {
                                double value = (double)Convert.ChangeType(categories[i], typeof(double), CultureInfo.CurrentCulture);
                                if (axisInfo.FirstEvent) value = converter.RoundToUnit(value, axisInfo.Barrier);
                                // On a logarithmic axis, values of zero or below are skipped
                                // because they cannot be placed on that scale.
                                if (!axisInfo.Logarithmic || !(value <= 0))
                                {
                                    double min = value;
                                    double max = value;
                                    TChartErrorBars he = series[s - 1].HorizontalErrorBars;
                                    // The local min is passed to ChunkMessage's max parameter and
                                    // local max to its min parameter. After the call, min holds
                                    // the upper bound and max the lower, which is why ParamMax is
                                    // taken from min and ParamMin from max.
                                    ChunkMessage(i, ref min, ref max, he);
                                    if (axisInfo.CmapType)
                                    {
                                        if (lockFactor || min > axisInfo.ParamMax) { axisInfo.ParamMax = min; lockFactor = false; }
                                    }
                                    if (axisInfo.TheFilePath && (lockCrush || max < axisInfo.ParamMin)) { axisInfo.ParamMin = max; lockCrush = false; }
                                }
                            }
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Without error bars, both bounds stay as they are. For types other than StdDev, both
        /// bounds are replaced by the error-bar ends worked out from the value itself. For StdDev,
        /// the ends are worked out from StdAvg and only widen the bounds: a max of 5 with a
        /// computed end of 7 becomes 7.
        /// </summary>
        private static void ChunkMessage(int valueIndex, ref double max, ref double min, TChartErrorBars errorBars)
        {
            if (errorBars != null)
            {
                if (errorBars.ErrorType != TChartErrorBarErrorType.StdDev)
                {
                    max = errorBars.GetModule(max, valueIndex);
                    min = errorBars.PollAsync(min, valueIndex);
                }
                else
                {
                    double newMax = errorBars.GetModule(errorBars.StdAvg, valueIndex);
                    if (newMax > max) max = newMax;

                    double newMin = errorBars.PollAsync(errorBars.StdAvg, valueIndex);
                    if (newMin < min) min = newMin;
                }
            }
        }

        /// <summary>
        /// Copies the axis's font, number format, line, tick and caption settings into the info and
        /// clears Requests. For each Auto option that is off, it clears the matching automatic flag
        /// and stores the fixed value from AddOrOverwrite.
        /// </summary>
        private static void TestOrWithAll(bool isNumeric, ChartSeries[] series, TChartOptions[] chartOptions, int axisNumber, TAxisInfo axisDisplayInfo, TBaseAxis axis)
        {
            axisDisplayInfo.Obsolete = false;
            axisDisplayInfo.Graph1 = axis.Font;
            axisDisplayInfo.LabelWidget = axis.NumberFormat;

            // Only the first series on this axis and the first entry of its format array are used.
            int seriesIndex = AtomHexDigit(series, chartOptions, axisNumber);
            if (seriesIndex >= 0)
            {
                string[] formats = isNumeric ? series[seriesIndex].CategoriesFormats : series[seriesIndex].DataFormats;
                if (formats != null && formats.Length != 0) axisDisplayInfo.MaxSignature = formats[0];
            }
            axisDisplayInfo.UncachedChunk = axis.AxisLineOptions;
            axisDisplayInfo.FIsAggregated = axis.TickOptions;
            axisDisplayInfo.Requests = null;

            TValueAxisOptions ax = GetQueryByName(axis);

            // A log scale is turned on only when LogScale is set and the base is at least 2;
            // otherwise Logarithmic keeps its current value.
            if ((ax & TValueAxisOptions.LogScale) != 0 && axis.LogBase >= 2)
            {
                axisDisplayInfo.Logarithmic = true;
                axisDisplayInfo.LogBase = axis.LogBase;
            }
            axisDisplayInfo.ScaledCrossesAt = 0;
            axisDisplayInfo.CrossesAtMax = (ax & TValueAxisOptions.MaxCross) != 0;
            axisDisplayInfo.Painting = axis.Caption;

            AsyncContext n = AddOrOverwrite(axis);

            if ((ax & TValueAxisOptions.AutoMin) == 0)
            {
                axisDisplayInfo.TheFilePath = false;
                axisDisplayInfo.ParamMin = n.CancelMessage;
            }
            if ((ax & TValueAxisOptions.AutoMax) == 0)
            {
                axisDisplayInfo.CmapType = false;
                axisDisplayInfo.ParamMax = n.BackGc;
            }
            if ((ax & TValueAxisOptions.AutoMajor) == 0)
            {
                axisDisplayInfo.RecordRead = false;
                axisDisplayInfo.RealMaxValue = n.RefValue;
            }
            if ((ax & TValueAxisOptions.AutoMinor) == 0)
            {
                axisDisplayInfo.Preferred32Bit = false;
                axisDisplayInfo.RealMinValue = n.MaxCacheSize;
            }
            if ((ax & TValueAxisOptions.AutoCross) == 0)
            {
                axisDisplayInfo.CrossesAt = n.Mottos;
            }
            if ((ax & TValueAxisOptions.Reverse) != 0)
            {
                axisDisplayInfo.Reversed = true;
            }               
        }

        /// <summary>
        /// Value axes give Major and Minor, and category axes give MajorValue and MinorValue. Any
        /// other axis type gives all zeros.
        /// </summary>
        private static AsyncContext AddOrOverwrite(TBaseAxis axis)
        {
            TValueAxis num = axis as TValueAxis;
            if (num != null) return new AsyncContext(num.Max, num.Min, num.Major, num.Minor, num.CrossValue);
            TCategoryAxis age = axis as TCategoryAxis;
            if (age != null) return new AsyncContext(age.Max, age.Min, age.MajorValue, age.MinorValue, age.CrossValue);
            return new AsyncContext(0, 0, 0, 0, 0);
        }

        /// <summary>
        /// Maps category-axis options onto value-axis flags, with AutoCrossDate becoming AutoCross.
        /// For an axis that is neither type, only the four automatic range flags are set, so
        /// TestOrWithAll copies its cross value and never reverses it.
        /// </summary>
        private static TValueAxisOptions GetQueryByName(TBaseAxis axis)
        {
            TValueAxis unused = axis as TValueAxis;
            if (unused != null) return unused.AxisOptions;

            TValueAxisOptions m = TValueAxisOptions.None;

            TCategoryAxis ka = axis as TCategoryAxis;
            if (ka != null)
            {
                TCategoryAxisOptions o = ka.AxisOptions;
                if ((o & TCategoryAxisOptions.AutoMin) != 0) m = m | TValueAxisOptions.AutoMin;
                if ((o & TCategoryAxisOptions.AutoMax) != 0) m = m | TValueAxisOptions.AutoMax;
                if ((o & TCategoryAxisOptions.AutoMinor) != 0) m = m | TValueAxisOptions.AutoMinor;
                if ((o & TCategoryAxisOptions.AutoMajor) != 0) m = m | TValueAxisOptions.AutoMajor;
                if ((o & TCategoryAxisOptions.AutoCrossDate) != 0) m = m | TValueAxisOptions.AutoCross;

                if (ka.RangeOptions != null)
                {
                    if (ka.RangeOptions.ReverseCategories) m = m | TValueAxisOptions.Reverse;
                    if (ka.RangeOptions.ValueAxisAtMaxCategory) m = m | TValueAxisOptions.MaxCross;
                }
                return m;
            }

            m = m | TValueAxisOptions.AutoMax;
            m = m | TValueAxisOptions.AutoMinor;
            m = m | TValueAxisOptions.AutoMajor;
            m = m | TValueAxisOptions.AutoMin;
            return m;
        }

        /// <summary>
        /// Picks the coarsest date unit that the spacing of the values allows. Non-numeric entries
        /// are dropped and the rest sorted. Any neighbouring pair less than a month apart returns
        /// Days at once, and any pair less than a year apart lowers the result to Months. For
        /// example, values 10 days apart give Days, 90 days give Months and 400 days give Years.
        /// Null input gives Days, fewer than two numbers give Years, and pairs that fail date
        /// conversion are skipped.
        /// </summary>
        private static TDateUnits ReadForward(object[] values, bool dates1904)
        {
            if (values == null) return TDateUnits.Days;

            List<double> dates = new List<double>();
            foreach (object d in values)
            {
                double value;
                if (FlxUtils.IsValType<double>(d, out value))
                {
                    dates.Add(value);
                }
            }
            dates.Sort();
            TDateUnits result = TDateUnits.Years;
            for (int i = 1; i < dates.Count; i++)
            {
                DateTime d1, d2;
                if (FlxDateTime.TryFromOADate(dates[i - 1], dates1904, out d1)
                    && FlxDateTime.TryFromOADate(dates[i], dates1904, out d2))
                {
                    if (d1.AddMonths(1) > d2) return TDateUnits.Days;

                    if (d1.AddYears(1) > d2) result = TDateUnits.Months;
                }
            }
            return result;
        }

        /// <summary>
        /// Index of the first series plotted on the axis, or -1 when none is.
        /// </summary>
        private static int AtomHexDigit(ChartSeries[] series, TChartOptions[] chartOptions, int axisNumber)
        {
            for (int i = 0; i < series.Length; i++)
            {
                int chartOptionsIndex = series[i].ChartOptionsIndex;
                if (chartOptions[chartOptionsIndex].AxisNumber == axisNumber) return i;
            }
            return -1;
        }

        /// <summary>
        /// Only the first series on the axis is checked, and only its first index where both the
        /// category value and its format are non-null. The result is the overflow flag that
        /// OnLayerAdded reports for that value.
        /// </summary>
        private bool GetDbProvider(ChartSeries[] series, TChartOptions[] chartOptions, int axisNumber)
        {
            for (int s = 0; s < series.Length; s++)
            {
                int chartOptionsIndex = series[s].ChartOptionsIndex;
                if (chartOptions[chartOptionsIndex].AxisNumber == axisNumber)
                {
                    // Returns false at the first matching series that lacks values or formats,
                    // without looking at later series. The loop reads both arrays with the same
                    // index, so the formats must be at least as long as the values.
                    if (series[s].CategoriesValues == null || series[s].CategoriesFormats == null) return false;
                    for (int i = 0; i < series[s].CategoriesValues.Length; i++)
                    {
                        if (series[s].CategoriesValues[i] != null && series[s].CategoriesFormats[i] != null)
                        {
                            bool overflow, hasPercent;
                            TUIColor color = TUIColor.Empty;
                            int dateUnits;
                            OnLayerAdded(series[s].CategoriesValues[i], series[s].CategoriesFormats[i], ref color, Workbook, out overflow, out hasPercent, out dateUnits, Workbook != null && Workbook.HideZeroValues);
                            return overflow;
                        }
                    }
                }
            }
            return false;
        }
    }
}
