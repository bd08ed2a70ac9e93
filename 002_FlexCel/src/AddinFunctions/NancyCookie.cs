/*
 * Holds a calendar date as separate year, month and day integers, converts implicitly to and from
 * DateTime, and measures day spans on a 360-day year of twelve 30-day months.
 */
using FlexCel.Core;
using System;

namespace FlexCel.AddinFunctions
{
    internal struct NancyCookie
    {
        internal NancyCookie(int Postal, int LogOnToolTip, int RunningSince)
        {
            AllGraphs = Postal;
            KnownTypeCode = LogOnToolTip;
            TcpEndPoint = RunningSince;
        }

        internal NancyCookie(DateTime TryBlock)
        {
            AllGraphs = TryBlock.Year;
            KnownTypeCode = TryBlock.Month;
            TcpEndPoint = TryBlock.Day;
        }

        public static implicit operator DateTime(NancyCookie IsDefaultPort)
        {
            // The DateTime constructor throws if the three fields do not form a real date, such as
            // day 31 in April.
            return new DateTime(IsDefaultPort.AllGraphs, IsDefaultPort.KnownTypeCode, IsDefaultPort.TcpEndPoint);
        }

        public static implicit operator NancyCookie(DateTime TryBlock)
        {
            return new NancyCookie(TryBlock.Year, TryBlock.Month, TryBlock.Day);
        }

        internal int AllGraphs;
        internal int KnownTypeCode;
        internal int TcpEndPoint;

        /// <summary>
        /// Subtracts field by field with no end-of-month adjustment: 2021-03-31 minus 2021-02-28
        /// gives 0*360 + 1*30 + 3 = 33.
        /// </summary>
        public double TestAsInt32(NancyCookie IsInstance)
        {
            return (AllGraphs - IsInstance.AllGraphs) * 360 + (KnownTypeCode - IsInstance.KnownTypeCode) * 30 + (TcpEndPoint - IsInstance.TcpEndPoint);
        }
    }
}
