/*
 * Sorts a series' values and keeps index maps between original and sorted positions. It also
 * tracks the smallest and largest value after rounding down to a date unit. WriteRsrc must run
 * first; until then Download and AlterUrl return their argument unchanged. The date helpers
 * convert through FlxDateTime, using the workbook's 1904 setting or a flag passed in.
 */
using FlexCel.Core;
using System;
using System.Collections.Generic;

namespace FlexCel.Render
{
    internal class TableAttribute
    {
        private int[] LineUp;
        private int[] UnlockedValue;

        [Borrower] private readonly ExcelFile TrackerRaw;
        internal double LeftWidth;
        internal double Queues;

        internal TableAttribute(ExcelFile ReorderEvents)
        {
            TrackerRaw = ReorderEvents;
        }

        /// <summary>
        /// A null array returns false and leaves earlier maps in place. Null entries are skipped,
        /// and any non-double entry makes the result false while the rest are still processed. With
        /// no double values, LeftWidth and Queues keep their earlier values.
        /// </summary>
        internal bool WriteRsrc(ChartSeries ExceptionText, TDateUnits MinCount, object[] Precedence)
        {
            if (Precedence == null) return false;
            bool Ret = true;
            List<CurvesData> ObjectProvider = new List<CurvesData>(Precedence.Length);
            bool ApplicationManager = true;
            for (int i = 0; i < Precedence.Length; i++)
            {
                if (Precedence[i] == null) continue;
                if (!(Precedence[i] is double))
                {
                    Ret = false;
                    continue;
                }
                double Pi = (double)Precedence[i];
                ObjectProvider.Add(new CurvesData(i, Pi));
                if (ApplicationManager)
                {
                    LeftWidth = AddAsDetail(Pi, MinCount);
                    Queues = LeftWidth;
                    ApplicationManager = false;
                }
                else
                {
                    double Ri = AddAsDetail(Pi, MinCount);
                    if (Ri < LeftWidth) LeftWidth = Ri;
                    if (Ri > Queues) Queues = Ri;
                }
            }
            // List.Sort is not stable, so equal values may end up in either order.
            ObjectProvider.Sort();

            LineUp = new int[Precedence.Length];
            UnlockedValue = new int[Precedence.Length];

            // Positions with no sorted value get -1, meaning they map to themselves.
            for (int i = 0; i < LineUp.Length; i++)
            {
                LineUp[i] = -1;
                UnlockedValue[i] = -1;
            }

            // Example: values [3.0, null, 1.0] sort to positions 2 then 0, giving UnlockedValue
            // [2, 0, -1] and LineUp [1, -1, 0].
            for (int i = 0; i < ObjectProvider.Count; i++)
            {
                UnlockedValue[i] = ObjectProvider[i].TypeFilters;
                LineUp[ObjectProvider[i].TypeFilters] = i;
            }
            return Ret;
        }

        /// <summary>
        /// Maps a sorted position to its original index, e.g. 0 to 2 in the example above; unmapped
        /// or out-of-range positions return themselves.
        /// </summary>
        internal int Download(int PaddingLeft)
        {
            if (UnlockedValue == null) return PaddingLeft;
            return PaddingLeft >= UnlockedValue.Length || UnlockedValue[PaddingLeft] < 0 ? PaddingLeft : UnlockedValue[PaddingLeft];
        }

        /// <summary>
        /// Maps an original index to its sorted position, the inverse of Download.
        /// </summary>
        internal int AlterUrl(int BaseUrl)
        {
            if (LineUp == null) return BaseUrl;
            return BaseUrl >= LineUp.Length || LineUp[BaseUrl] < 0 ? BaseUrl : LineUp[BaseUrl];
        }

        internal double IndentSize
        {
            get { return Queues - LeftWidth; }
        }

        /// <summary>
        /// Rounds a serial date down to the start of its day, month or year; e.g. 45000.75 in Days
        /// gives 45000. Other units return the value as is.
        /// </summary>
        internal double AddAsDetail(double SaveAll, TDateUnits IsNative)
        {
            switch (IsNative)
            {
                case TDateUnits.Days:
                    return Math.Floor(SaveAll);
                case TDateUnits.Months:
                    {
                        DateTime Localized = FlxDateTime.FromOADate(SaveAll, TrackerRaw.OptionsDates1904);
                        return FlxDateTime.ToOADate(new DateTime(Localized.Year, Localized.Month, 1), TrackerRaw.OptionsDates1904);
                    }

                case TDateUnits.Years:
                    {
                        DateTime Localized = FlxDateTime.FromOADate(SaveAll, TrackerRaw.OptionsDates1904);
                        return FlxDateTime.ToOADate(new DateTime(Localized.Year, 1, 1), TrackerRaw.OptionsDates1904);
                    }
                default:
                    return SaveAll;
            }
        }

        /// <summary>
        /// Moves a serial date by NameChanged days, months or years, letting DateTime handle month
        /// lengths; other units return it unchanged.
        /// </summary>
        internal static double HasBookmark(double ExplicitWidth, TDateUnits HasFixedSize, int NameChanged, bool SpaMassage)
        {
            switch (HasFixedSize)
            {
                case TDateUnits.Days:
                    return FlxDateTime.ToOADate(FlxDateTime.FromOADate(ExplicitWidth, SpaMassage).AddDays(NameChanged), SpaMassage);
                case TDateUnits.Months:
                    return FlxDateTime.ToOADate(FlxDateTime.FromOADate(ExplicitWidth, SpaMassage).AddMonths(NameChanged), SpaMassage);
                case TDateUnits.Years:
                    return FlxDateTime.ToOADate(FlxDateTime.FromOADate(ExplicitWidth, SpaMassage).AddYears(NameChanged), SpaMassage);
                default:
                    return ExplicitWidth;
            }
        }

        /// <summary>
        /// Gives a rough length in days of one unit: 30 for months, 365 for years, 1 for anything
        /// else.
        /// </summary>
        internal static int OnLoggingIn(TDateUnits SearchPattern)
        {
            switch (SearchPattern)
            {
                case TDateUnits.Months:
                    return 30;
                case TDateUnits.Years:
                    return 365;
            }
            return 1;
        }
    }
}
