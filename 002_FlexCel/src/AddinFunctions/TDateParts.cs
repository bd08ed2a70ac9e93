using System;

using FlexCel.Core;

namespace FlexCel.AddinFunctions
{
	#region Date
	internal struct TDateParts
	{
		#region Members
		internal int SelectMatch;
		internal int CommandBusMock;
		internal int ProgramStart;
		#endregion

		/// <summary>
		/// Fields hold year, month and day unchecked, so a day above 30 or an invalid date can be
		/// stored here; converting one to DateTime throws.
		/// </summary>
		internal TDateParts(int year, int month, int day)
		{
			CommandBusMock = year;
			ProgramStart = month;
			SelectMatch = day;
		}

		internal TDateParts(DateTime d)
		{
			CommandBusMock = d.Year;
			ProgramStart = d.Month;
			SelectMatch = d.Day;
		}

		#region Conversions

		public static implicit operator DateTime(TDateParts d)
		{
			return new DateTime(d.CommandBusMock, d.ProgramStart, d.SelectMatch);
		}

		public static implicit operator TDateParts(DateTime d)
		{
			return new TDateParts(d.Year, d.Month, d.Day);
		}
		#endregion

		#region Direct Calendar Arithmetic

		///<summary>
		///Returns this-d2 in days, counting 30 days for each month and 360 days for each year.
		///</summary>
		public double AttachDragDrop(TDateParts d2)
		{
			// Example: 2021-03-15 minus 2020-01-31 is 360 + 60 - 16 = 404.
			double retVal = (this.CommandBusMock - d2.CommandBusMock)*360
				+ (ProgramStart - d2.ProgramStart)*30
				+ (SelectMatch - d2.SelectMatch);
			
			return retVal;
		}
		#endregion

	}
	#endregion
}
