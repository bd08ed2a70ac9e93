/*
 * Counts the distinct in-range dates that Process receives, skipping any date whose weekday is
 * flagged. The constructor takes the workbook for its 1900/1904 date system, two range limits in
 * either order, and weekday flags. Dates outside the range are kept in a separate dictionary that
 * AppendRow can query. IsDelegate gives the count.
 */
using System;
using System.Collections.Generic;
using FlexCel.Core;
using System.Diagnostics.CodeAnalysis;
using System.Diagnostics;

namespace FlexCel.AddinFunctions
{
	internal class ResultHelper : IUserDefinedFunctionAggregator
	{
        [Borrower]
		readonly ExcelFile Ckfinite;
		readonly DateTime BtnConnect;
		readonly DateTime SELECT;
		internal bool[] Child;
		readonly Dictionary<DateTime, DateTime> BindingParser = new Dictionary<DateTime, DateTime>();
		readonly Dictionary<DateTime, DateTime> PendingEvents = new Dictionary<DateTime, DateTime>();

		public ResultHelper(ExcelFile IsComplex, DateTime Rotate180, DateTime XrdElements, bool[] NameChanged)
		{
			Ckfinite = IsComplex;
			// The limits are sorted here, so a range passed end-first behaves the same as one
			// passed start-first.
			if (Rotate180 <= XrdElements)
			{
				BtnConnect = Rotate180; SELECT = XrdElements;
			}
			else
			{
				BtnConnect = XrdElements; SELECT = Rotate180;
			}
			Child = NameChanged;
		}


        public bool Process(double NoWildcardUri, out TFlxFormulaErrorValue ServiceCfg)
        {
            ServiceCfg = TFlxFormulaErrorValue.ErrNA;
            DateTime AttributeCollection;
            // Any time of day is dropped, so 45000.7 and 45000.2 count as the same date. A
            // negative serial or one the date system cannot convert stops the aggregation with
            // ErrNum.
            if (NoWildcardUri < 0 || !FlxDateTime.TryFromOADate(Math.Floor(NoWildcardUri), Ckfinite.OptionsDates1904, out AttributeCollection))
            {
                ServiceCfg = TFlxFormulaErrorValue.ErrNum; return false;
            }

            if (AttributeCollection < BtnConnect || AttributeCollection > SELECT)
            {
                // Dates outside the range are kept apart so they do not change the in-range count.
                // A repeated date here just replaces the earlier entry.
                PendingEvents[AttributeCollection] = AttributeCollection;
                return true;
            }
            // A date is skipped if its weekday is flagged or it is already in the dictionary, so
            // each in-range date is counted once.
            if (SpecAdd(AttributeCollection)) return true;
            BindingParser.Add(AttributeCollection, AttributeCollection);
            return true;
        }

        public bool SpecAdd(DateTime Handler)
        {
            return EnumTypeRefs(Handler) || BindingParser.ContainsKey(Handler);
        }

        public bool EnumTypeRefs(DateTime ErrorStream)
        {
            // DayOfWeek runs from 0 for Sunday to 6 for Saturday, so the flag array needs at least
            // seven entries.
            return Child[(int)ErrorStream.DayOfWeek];
        }

        public bool AppendRow(DateTime IsElevated)
        {
            return PendingEvents.ContainsKey(IsElevated);
        }

        /// <summary>
        /// This is the number of distinct in-range dates on weekdays that are not flagged.
        /// </summary>
        public int IsDelegate
        {
            get { return BindingParser.Count; }
        }

	}
}
