/*
 * Chooses, for a chart data point, an index, a count and the default and per-point series options
 * to use. The constructor scans the series once. It keeps the larger of the series count and the
 * highest SeriesNumber, and sets the Months flag, which stays true only if GetIndexerTest returns
 * false for every series and each series has ChartOptionsIndex 0 or below. When Months is set,
 * FindCombiner takes all values from the first series; otherwise it takes them from the series
 * passed in.
 */
using FlexCel.Core;

namespace FlexCel.Render
{
    internal class QueueMessage
    {
        private readonly ChartSeries[] ClientFactory;
        private readonly int CloudSetup;
        internal readonly bool Months;

        public QueueMessage(TChartOptions[] NotifyChange, ChartSeries[] EventHour)
        {
            ClientFactory = EventHour;
            ToProper(NotifyChange, ClientFactory, out CloudSetup, out Months);
        }

        /// <summary>
        /// When Months is set, the passed series is ignored. If the options are null or change
        /// colors on each series, the index is the point index and the count is the first series'
        /// number of data values; otherwise they are the first series' SeriesNumber and 1.
        /// </summary>
        public Native32 FindCombiner(TChartOptions WideSpaceWidth, int ToggleButton, ChartSeries IsInteger)
        {
            int SecuritySo;
            int TipItem;
            ChartSeriesOptions CaptionText;
            ChartSeriesOptions FriendId;

            if (Months)
            {
                FriendId = ClientFactory[0].Options[ToggleButton];
                SecuritySo = (WideSpaceWidth == null || WideSpaceWidth.ChangeColorsOnEachSeries) ? ToggleButton : ClientFactory[0].SeriesNumber;
                TipItem = (WideSpaceWidth == null || WideSpaceWidth.ChangeColorsOnEachSeries) ? ClientFactory[0].DataValues.Length : 1;
                CaptionText = ClientFactory[0].Options[-1];
            }
            else
            {
                SecuritySo = IsInteger.SeriesNumber;
                TipItem = CloudSetup;
                CaptionText = IsInteger.Options[-1];
                FriendId = IsInteger.Options[ToggleButton];
            }

            return new Native32(SecuritySo, TipItem, CaptionText, FriendId);
        }

        /// <summary>
        /// Starts the count at the number of series and raises it to any larger SeriesNumber, e.g.
        /// three series numbered 0, 1 and 5 give 5; with no series the count is 0 and Months stays
        /// true.
        /// </summary>
        private static void ToProper(TChartOptions[] ExternalTcpIp, ChartSeries[] IsConstrained, out int Utilities, out bool BagType)
        {
            Utilities = IsConstrained.Length;
            BagType = true;
            for (int i = 0; i < IsConstrained.Length; i++)
            {
                if (IsConstrained[i].SeriesNumber > Utilities) Utilities = IsConstrained[i].SeriesNumber;
                int co = IsConstrained[i].ChartOptionsIndex;
                if (GetIndexerTest(ExternalTcpIp, co, IsConstrained[i].Options, IsConstrained.Length)) BagType = false;
                if (co > 0) BagType = false;
            }
        }

        /// <summary>
        /// Returns false, keeping Months, for pie charts. With exactly one chart options entry and
        /// one series, it also returns false when that entry changes colors on each series, or when
        /// CombineFilters holds and the option list has more than one entry or only a null default.
        /// </summary>
        private static bool GetIndexerTest(TChartOptions[] TimeLocked, int Positions, TSeriesOptionsList PrimaryKey, int Mimetypes)
        {
            if (TimeLocked[Positions].ChartType == TChartType.Pie) return false;

            if (TimeLocked.Length == 1 && Mimetypes == 1)
            {
                if (TimeLocked[Positions].ChangeColorsOnEachSeries) return false;
                if (PrimaryKey != null && CombineFilters(TimeLocked[Positions]))
                {
                    if (PrimaryKey.Count > 1 || PrimaryKey.Count == 1 && PrimaryKey[-1] == null) return false;
                }
            }
            return true;
        }

        private static bool CombineFilters(TChartOptions InMemorySize)
        {
            if (InMemorySize.ChartType == TChartType.Radar) return ((TRadarChartOptions)InMemorySize).RadarStyle != TChartRadarStyle.Filled;
            return InMemorySize.ChartType != TChartType.Area;
        }
    }

    internal struct Native32
    {
        public readonly int ModifierNone;
        public readonly int ProgramStart;
        public readonly ChartSeriesOptions CaptionText;
        public readonly ChartSeriesOptions ClassProps;

        public Native32(int CompleteCalled, int RoleName, ChartSeriesOptions FriendId, ChartSeriesOptions Brands)
        {
            ModifierNone = CompleteCalled;
            ProgramStart = RoleName;
            CaptionText = FriendId;
            ClassProps = Brands;
        }
    }
}
