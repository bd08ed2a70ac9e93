/*
 * Aggregates spreadsheet date serials, sorting each whole day by whether it lies between two
 * bounds. Process converts each serial using the workbook's 1904 setting and files dates outside
 * the bounds in Layer. In-range dates go into SourceCopy unless their weekday is flagged in
 * ClassNameRegex or the date is already there. ChannelName then counts the distinct in-range dates
 * kept, and TestNone reports whether a date fell outside the bounds.
 */
using System;
using FlexCel.Core;
using System.Collections.Generic;

namespace FlexCel.AddinFunctions
{
	#region Class Created Dates
	internal class BaseSource: IUserDefinedFunctionAggregator
	{
		#region Variables
        private ExcelFile Leased;
		DateTime MarkerBrush;
		DateTime Visibility;
		internal bool[] ClassNameRegex;
		private Dictionary<DateTime, DateTime> SourceCopy = new Dictionary<DateTime, DateTime>();
		private Dictionary<DateTime, DateTime> Layer = new Dictionary<DateTime, DateTime>();
		#endregion

        /// <summary>
        /// The swap keeps MarkerBrush &lt;= Visibility, so the bounds may be given in either order
        /// and the range stays inclusive at both ends.
        /// </summary>
        public BaseSource(ExcelFile AreChanged, DateTime Jobtype, DateTime IsInvalid, bool[] ResolvedLinkTo)
		{
			Leased = AreChanged;
			if (Jobtype <= IsInvalid)
			{
				MarkerBrush = Jobtype;
				Visibility = IsInvalid;
			}
			else
			{
				MarkerBrush = IsInvalid;
				Visibility = Jobtype;
			}

			ClassNameRegex = ResolvedLinkTo;
		}

		#region IUserDefinedFunctionAggregator Members

        public bool Process(double IsAbsolute, out TFlxFormulaErrorValue IntProperty3)
		{
			IntProperty3 = TFlxFormulaErrorValue.ErrNA;
			DateTime Date;
            // A negative or unconvertible serial returns false with ErrNum; Math.Floor drops the
            // time part, so 45000.75 counts as day 45000.
            if (IsAbsolute < 0 || !FlxDateTime.TryFromOADate(Math.Floor(IsAbsolute), Leased.OptionsDates1904, out Date))
			{
				IntProperty3 = TFlxFormulaErrorValue.ErrNum;
				return false;
			}

			if (Date < MarkerBrush || Date > Visibility)
			{
				Layer[Date] = Date;
				return true;
			}

            if (AddEnumMembers(Date)) return true;

			SourceCopy.Add(Date, Date);	

			return true;
		}

        public bool AddEnumMembers(DateTime RenewalDate)
		{
            return ReadLong(RenewalDate) || SourceCopy.ContainsKey(RenewalDate);
		}

        public bool ReadLong(DateTime NestedTypes)
		{
			return ClassNameRegex[(int)NestedTypes.DayOfWeek];			
		}

        public bool TestNone(DateTime ProcessId)
		{
			return Layer.ContainsKey(ProcessId);
		}

		public int ChannelName
		{
			get
			{
				return SourceCopy.Count;
			}
		}

		#endregion

	}
	#endregion
}
