/*
 * Checks spreadsheet date serials against a date range and a weekend mask, and counts the distinct
 * in-range dates that fall on working days. The constructor puts the two range ends in order,
 * Process converts and files each value, and Aggregator returns the count. DecodeCookie reports
 * whether a date was seen outside the range.
 */
using System;
using System.Collections.Generic;

using FlexCel.Core;

namespace FlexCel.AddinFunctions
{
    internal class JoinClause : IUserDefinedFunctionAggregator
    {
        private ExcelFile Xls;
        private DateTime StartDate;
        private DateTime EndDate;
        internal bool[] PrefixElement;
        private Dictionary<DateTime, DateTime> SigLock = new Dictionary<DateTime, DateTime>(); 
		private Dictionary<DateTime, DateTime> ByNameLookup = new Dictionary<DateTime, DateTime>(); 
        public JoinClause(ExcelFile xls, DateTime startDate, DateTime endDate, bool[] weekend)
        {
            this.Xls = xls;
            if (startDate <= endDate) 
            {
                StartDate = startDate;
                EndDate = endDate;
            }
            else 
            {
                StartDate = endDate;
                EndDate = startDate; 
            }
            // Indexed by DayOfWeek, so it needs at least seven entries, with Sunday first.
            this.PrefixElement = weekend;
        }

        #region IUserDefinedFunctionAggregator Members

        public bool Process(double X, out TFlxFormulaErrorValue errorValue)
        {
            errorValue = TFlxFormulaErrorValue.ErrNA;
            DateTime d;
			// A negative serial, or one that cannot convert, stops the aggregation with #NUM. The
			// fraction is floored away, so times of day collapse to their date.
			if (X < 0 || !FlxDateTime.TryFromOADate(Math.Floor(X), Xls.OptionsDates1904, out d))
            {
                errorValue = TFlxFormulaErrorValue.ErrNum;
                return false;
            }

            // Dates outside the range are recorded apart; a repeated one is recorded once.
            if (d < StartDate || d > EndDate) ByNameLookup[d] = d;
            else if (!GetPrevious(d)) SigLock.Add(d, d);

            return true;
        }

        /// <summary>
        /// True when the date is a weekend day or has already been counted.
        /// </summary>
        public bool GetPrevious(DateTime date)
        {
            return OnNewLine(date) || SigLock.ContainsKey(date);
        }


        public bool OnNewLine(DateTime date)
        {
            return PrefixElement[(int)date.DayOfWeek];
        }


        public bool DecodeCookie(DateTime date)
        {
            return ByNameLookup.ContainsKey(date);
        }

        public int Aggregator
        {
            get { return SigLock.Count; }
        }
        #endregion
    }
}
