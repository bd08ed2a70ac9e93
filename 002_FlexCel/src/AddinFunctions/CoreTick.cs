/*
 * Stores a calendar date as separate year, month and day integers, converts to and from DateTime
 * implicitly with the time of day dropped, and measures the gap between two dates as if every
 * month had 30 days and every year 360.
 */
using System;
using FlexCel.Core;
using FlexCel.XlsAdapter;


namespace FlexCel.AddinFunctions
{
    #region Internal Structs
    internal struct CoreTick
    {
        internal int EmptyObject;
        internal int CtIntersection;
        internal int MessageTypes;

        internal CoreTick(int year, int month, int day)
        {
            EmptyObject = year;
            CtIntersection = month;
            MessageTypes = day;
        }

        internal CoreTick(DateTime dt)
        {
            EmptyObject = dt.Year;
            CtIntersection = dt.Month;
            MessageTypes = dt.Day;
        }

        public static implicit operator DateTime(CoreTick d)
        {
            return new DateTime(d.EmptyObject, d.CtIntersection, d.MessageTypes);
        }

        public static implicit operator CoreTick(DateTime dt)
        {
            return new CoreTick(dt.Year, dt.Month, dt.Day);
        }

        //Difference in days, counting 30-day months and 360-day years.
        public double ConnectTo(CoreTick d)
        {
            // Day numbers enter as they stand: if this is one year, one month and three days past
            // d, as with day 31 against day 28, the result is 360 + 30 + 3 = 393.
            double s1 = (EmptyObject - d.EmptyObject) * 360;
            double s2 = (CtIntersection - d.CtIntersection) * 30;
            double s3 = (MessageTypes - d.MessageTypes);
            return s1 + s2 + s3;
        }
    }
    #endregion
}
