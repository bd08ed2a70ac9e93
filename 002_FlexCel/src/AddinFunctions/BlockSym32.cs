/*
 * Holds a date as separate year, month and day integers, converts implicitly to and from DateTime,
 * and measures the gap to another date on a scale of 30-day months and 360-day years.
 */
using System;
using FlexCel.Core;

namespace FlexCel.AddinFunctions
{
	internal struct BlockSym32
	{
		internal int Int64Null;
		internal int PngOptimizer;
		internal int Indented;

		internal BlockSym32(int Year, int Month, int Day)
		{
			Int64Null = Year;
			PngOptimizer = Month;
			Indented = Day;
		}

		
		internal BlockSym32(DateTime Value)
		{
			Int64Null = Value.Year;
			PngOptimizer = Value.Month;
			Indented = Value.Day;
		}

		public static implicit operator DateTime(BlockSym32 d)
		{
			return new DateTime(d.Int64Null, d.PngOptimizer, d.Indented);
		}

		
		public static implicit operator BlockSym32(DateTime Value)
		{
			return new BlockSym32(Value.Year, Value.Month, Value.Day);
		}

		/// <summary>
		/// Gives the days between two dates, counting 30-day months and 360-day years.
		/// </summary>
		/// <param name="Start">Start date.</param>
		public double IsGlobal(BlockSym32 Start)
		{
			// Example: this = 2020-03-15 and Start = 2019-01-31 gives 1*360 + 2*30 + (15-31) =
			// 404. Day fields are used as stored, with no end-of-month adjustment.
			return (Int64Null - Start.Int64Null) * 360 + (PngOptimizer - Start.PngOptimizer) * 30 + (Indented - Start.Indented);
		}

		
	}

	
}
