/*
 * Decides once, from the chart options and the series, whether per-point values come from the
 * first series or from each series. It then hands out a MixinsFixture for each data point,
 * carrying a number, a count, the series-wide options and the point's own options. The constructor
 * runs CheckedResolve to fill the stored count and flag that MergeTo reads later.
 */
using FlexCel.Core;

namespace FlexCel.Render
{
    internal class BulkInserter
    {
        private readonly ChartSeries[] PUBLIC;
        private readonly int OtherMethods;
        /// <summary>
        /// True only when every series passed the check in GetNegotiator and none used an options
        /// index above 0; MergeTo then ignores its series argument and reads the first stored
        /// series.
        /// </summary>
        internal readonly bool QnaMsgEvent;
        public BulkInserter(TChartOptions[] Schemas, ChartSeries[] SpaManiPedi)
        {
            PUBLIC = SpaManiPedi;
            CheckedResolve(Schemas, PUBLIC, out OtherMethods, out QnaMsgEvent);
        }

        /// <summary>
        /// RemainingSeats is the data point index: Options[-1] gives the series-wide options and
        /// Options[RemainingSeats] the point's own. Example: with the flag set, a null RotateCW and
        /// five values in the first series, point 3 gets number 3 and count 5.
        /// </summary>
        public MixinsFixture MergeTo(TChartOptions RotateCW, int RemainingSeats, ChartSeries LocalName)
        {
            int SeriesNumber;
            int DataValuesLength;
            ChartSeriesOptions onoOptions;
            ChartSeriesOptions theoOptions;

            if (QnaMsgEvent)
            {
                theoOptions = PUBLIC[0].Options[RemainingSeats];
                SeriesNumber = RotateCW == null || RotateCW.ChangeColorsOnEachSeries ? RemainingSeats : PUBLIC[0].SeriesNumber;
                DataValuesLength = RotateCW == null || RotateCW.ChangeColorsOnEachSeries ? PUBLIC[0].DataValues.Length : 1;
                onoOptions = PUBLIC[0].Options[-1];
            }
            else
            {
                SeriesNumber = LocalName.SeriesNumber;
                DataValuesLength = OtherMethods;
                onoOptions = LocalName.Options[-1];
                theoOptions = LocalName.Options[RemainingSeats];
            }
            return new MixinsFixture(SeriesNumber, DataValuesLength, onoOptions, theoOptions);
        }


        /// <summary>
        /// LogOnText starts at the series count and rises to the largest SeriesNumber; for example,
        /// three series numbered 0, 1 and 7 give 7. UsageTypes starts true and becomes false as
        /// soon as any series fails the check.
        /// </summary>
        private static void CheckedResolve(TChartOptions[] TextViewState, ChartSeries[] Hometown, out int LogOnText, out bool UsageTypes)
        {
            LogOnText = Hometown.Length;
            UsageTypes = true;

            for (int i= 0; i < Hometown.Length; i++)
            {
                if (Hometown[i].SeriesNumber > LogOnText)
                    LogOnText = Hometown[i].SeriesNumber;

                int NotOrdered = Hometown[i].ChartOptionsIndex;
                if (GetNegotiator(TextViewState, NotOrdered, Hometown[i].Options, Hometown.Length))
                    UsageTypes = false;

                if (NotOrdered > 0) UsageTypes = false;
            }
        }

        /// <summary>
        /// Returns false, which leaves the flag set, for pie charts. It also returns false when
        /// there is a single options entry and a single series that either changes colors on each
        /// series or, outside area charts, has more than one options entry or one whose -1 slot is
        /// null. Every other case returns true.
        /// </summary>
        private static bool GetNegotiator(TChartOptions[] IdConvention, int CanAdd, TSeriesOptionsList AdapterType, int NotOrdered)
        {
            if (IdConvention[CanAdd].ChartType == TChartType.Pie)
                return false;

            if (IdConvention.Length == 1 && NotOrdered == 1)
            {
                if (IdConvention[CanAdd].ChangeColorsOnEachSeries)
                    return false;
                if (AdapterType != null && IdConvention[CanAdd].ChartType != TChartType.Area)
                    if (AdapterType.Count > 1 || (AdapterType.Count == 1 && AdapterType[-1] == null))
                        return false;
            }
            return true;
        }

    }
}
