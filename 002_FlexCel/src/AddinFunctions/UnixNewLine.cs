/*
 * Year, month and day triple that converts to and from DateTime; IEnumToArray gives the day
 * difference on a 360-day calendar of 30-day months.
 */
using System;

namespace FlexCel.AddinFunctions
{
	internal struct UnixNewLine
	{
		internal int HasAggregate;

		internal int FreeDelivery;

		internal int PrefixLength;

		internal UnixNewLine(int MaxCount, int ThisVariable, int ColorInLow)
		{
			this.HasAggregate = MaxCount;
			this.FreeDelivery = ThisVariable;
			this.PrefixLength = ColorInLow;
		}

		internal UnixNewLine(DateTime EolMarker)
		{
			this.HasAggregate = EolMarker.Year;
			this.FreeDelivery = EolMarker.Month;
			this.PrefixLength = EolMarker.Day;
		}

		public static implicit operator DateTime(UnixNewLine MapPathsToWeb)
		{
			// Throws if the triple is not a valid calendar date.
			return new DateTime(MapPathsToWeb.HasAggregate, MapPathsToWeb.FreeDelivery, MapPathsToWeb.PrefixLength);
		}

		public static implicit operator UnixNewLine(DateTime EolMarker)
		{
			return new UnixNewLine(EolMarker.Year, EolMarker.Month, EolMarker.Day);
		}

		public double IEnumToArray(UnixNewLine MovementType)
		{
			// Example: 2020-03-15 minus 2019-01-20 is 1*360 + 2*30 - 5 = 415; checked arithmetic
			// throws OverflowException instead of wrapping.
			return checked((double)((this.HasAggregate - MovementType.HasAggregate) * 360 + (this.FreeDelivery - MovementType.FreeDelivery) * 30 + (this.PrefixLength - MovementType.PrefixLength)));
		}
	}
}
