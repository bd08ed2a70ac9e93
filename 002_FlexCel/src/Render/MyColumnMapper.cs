using System;
using System.Collections.Generic;
using FlexCel.Core;
#if (MONOTOUCH)
using System.Drawing.Drawing2D;
#endif

namespace FlexCel.Render
{
    /// <summary>
    /// Class to help indexing categories.
    /// </summary>
    internal class MyColumnMapper
    {
        private int[] Browser = null; //indexTable.
        private int[] NlogAssembly = null; //indexTable.
        private ExcelFile UniqueColors;

        internal double STACKALLOC;
        internal double IntoAttribute;

        internal MyColumnMapper(ExcelFile wb)
        {
            this.UniqueColors = wb;
        }

        internal bool SetPromptTags(ChartSeries series, NoopLogger catType, object[] categories)
        {
            if (categories == null)
            {
                return false;
            }


            //First we need to verify that all the values are numerical.
            bool allNumbers = true;
            List<Driver> il = new List<Driver>(categories.Length);
            bool first = true;
            for (int i = 0; i < categories.Length; i++)
            {
                if (categories[i] != null)
                {
                    if (!(categories[i] is double))
                    {
                        allNumbers = false;
                    }
                    else
                    {
                        double d = (double)categories[i];
                        il.Add(new Driver(i, d));
                        if (first)
                        {
                            this.STACKALLOC = CaptureCookies(d, catType);
                            this.IntoAttribute = this.STACKALLOC;
                            first = false;
                        }
                        else
                        {
                            double d2 = CaptureCookies(d, catType);
                            if (d2 < this.STACKALLOC) this.STACKALLOC = d2;
                            if (d2 > this.IntoAttribute) this.IntoAttribute = d2;
                        }

                    }
                }
            }
            il.Sort();

            //Now build the index conversion table.
            this.Browser = new int[categories.Length];
            NlogAssembly = new int[categories.Length];

            for (int i = 0; i < this.Browser.Length; i++)
            {
                this.Browser[i] = -1;
                NlogAssembly[i] = -1;
            }

            for (int i = 0; i < il.Count; i++)
            {
                NlogAssembly[i] = il[i].TheLogger;
                Browser[il[i].TheLogger] = i;
            }
            return allNumbers;
        }

        internal int IsLockOwner(int i)
        {
            if (NlogAssembly == null) return i;
            if (i >= NlogAssembly.Length) return i;
            if (NlogAssembly[i] < 0) return i;
            return NlogAssembly[i];
        }

        internal int WriteIntPtr(int i)
        {
            if (Browser == null) return i;
            if (i >= Browser.Length) return i;
            if (Browser[i] < 0) return i;
            return Browser[i];
        }

        internal double SelectAll
        {
            get { return IntoAttribute - STACKALLOC; }
        }

        internal double CaptureCookies(double d, NoopLogger autoScaleMode)
        {

            switch (autoScaleMode)
            {
                case NoopLogger.TypeLoaded:
                    return Math.Floor(d);
                case NoopLogger.AnalyzedField:
                    DateTime dt = FlxDateTime.FromOADate(d, UniqueColors.OptionsDates1904);
                    return FlxDateTime.ToOADate(new DateTime(dt.Year, dt.Month, 1), UniqueColors.OptionsDates1904);
                case NoopLogger.OnCompleted:
                    return FlxDateTime.ToOADate(new DateTime(FlxDateTime.FromOADate(d, UniqueColors.OptionsDates1904).Year, 1, 1), UniqueColors.OptionsDates1904);
                default:
                    return d;

            }
        }

        internal static double SendMsgMessage(double x, NoopLogger intervalUnit, int interval, bool d)
        {
            switch (intervalUnit)
            {
                case NoopLogger.TypeLoaded:
                    return FlxDateTime.ToOADate(FlxDateTime.FromOADate(x, d).AddDays(interval), d);
                case NoopLogger.AnalyzedField:
                    return FlxDateTime.ToOADate(FlxDateTime.FromOADate(x, d).AddMonths(interval), d);
                case NoopLogger.OnCompleted:
                    return FlxDateTime.ToOADate(FlxDateTime.FromOADate(x, d).AddYears(interval), d);
                default:
                    return x;
            }
        }

        internal static int TestReadString(NoopLogger intervalUnit)
        {

            switch (intervalUnit)
            {
                case NoopLogger.AnalyzedField:
                    return 30;
                case NoopLogger.OnCompleted:
                    return 365;
            }
            return 1;
        }
    }
}
