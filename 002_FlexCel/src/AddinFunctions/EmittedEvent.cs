/*
 * Holds a date as year, month and day, and converts implicitly to and from DateTime without the
 * time of day. MatchValue measures day differences on a scale of 30-day months and 360-day years.
 */
using System;

namespace FlexCel.AddinFunctions
{
	internal struct EmittedEvent
	{
		internal int Ranges;
		internal int AppsReadonly;
		internal int VboxInputSpin;
		internal EmittedEvent(int year, int month, int day)
		{
			Ranges = year;
			AppsReadonly = month;
			VboxInputSpin = day;
		}
		internal EmittedEvent(DateTime date)
		{
			Ranges = date.Year;
			AppsReadonly = date.Month;
			VboxInputSpin = date.Day;
		}
		public static implicit operator DateTime(EmittedEvent value)
		{
			return new DateTime(value.Ranges, value.AppsReadonly, value.VboxInputSpin);
		}
		public static implicit operator EmittedEvent(DateTime date)
		{
			return new EmittedEvent(date.Year, date.Month, date.Day);
		}
		public double MatchValue(EmittedEvent other)
		{
			// Example: month 3 day 31 against month 2 day 28 of the same year gives 0*360 + 1*30 +
			// 3 = 33.
			return (Ranges - other.Ranges) * 360 + (AppsReadonly - other.AppsReadonly) * 30 + (VboxInputSpin - other.VboxInputSpin);
		}
	}
}
