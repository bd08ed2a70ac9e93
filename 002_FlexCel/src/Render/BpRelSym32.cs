/*
 * GetLabel scans a series' raw values for a date or value axis. It records the smallest and
 * largest value after rounding each down to the chosen date unit, and it builds two tables between
 * each value's original position and its rank in ascending order. ReadAndResolve and RouteInvoker
 * translate indices through those tables. They return the index unchanged before GetLabel has run
 * or when no entry exists. The static helpers step serial dates by whole units and give a rough
 * day length for each unit.
 */
using System;
using System.Collections.Generic;
using FlexCel.Core;

namespace FlexCel.Render
{
	internal class BpRelSym32
	{

		private int[] SortedPositions;
		private int[] OriginalPositions;
		[Borrower]
		private readonly ExcelFile Workbook;
		internal double ClassSym;
		internal double TableCryptoKey;		

		internal BpRelSym32(ExcelFile workbook)
		{
			Workbook = workbook;
		}

		#region Tools
		internal bool GetLabel(ChartSeries series, TDateUnits dateUnits, object[] values)
		{
			if (values == null) return false;
			bool Success = true;

			List<Render.Metadata> ListOfX = new List<Render.Metadata>(values.Length);
			bool First = true;

			for (int i = 0; i < values.Length; i++)
			{
				if (values[i] == null) continue;
				// A non-numeric value makes the result false, but the scan goes on so the numeric
				// values are still ranked.
				if (!(values[i] is double)) Success = false;
				else
				{
					double v = (double)values[i];
					ListOfX.Add(new Render.Metadata(i, v));
					if (First)
					{
						ClassSym = ReadBString(v, dateUnits);
						TableCryptoKey = ClassSym;
						First = false;
					}
					else
					{
						double value = ReadBString(v, dateUnits);
						if (value < ClassSym) ClassSym = value;
						if (value > TableCryptoKey) TableCryptoKey = value;
					}
				}
			}

			
			// Metadata.CompareTo orders entries by value only, and List.Sort is not stable, so
			// equal values may swap. Example: values {3.0, null, 1.0} sort to (2,1.0),(0,3.0),
			// which gives OriginalPositions [2,0,-1] and SortedPositions [1,-1,0].
			ListOfX.Sort();


			SortedPositions = new int[values.Length];
			OriginalPositions = new int[values.Length];

			// Every slot starts at -1, which stays in the slots past the count of numeric values and
			// at the original positions of nulls and non-numeric values; for example 5 values with 2
			// nulls leaves OriginalPositions[3..4] = -1.
			for (int i = 0; i < SortedPositions.Length; i++)
			{
				SortedPositions[i] = -1;
				OriginalPositions[i] = -1;
			}


			for (int i = 0; i < ListOfX.Count; i++)
			{
				OriginalPositions[i] = ListOfX[i].YieldBreak;
				// Entries for null or non-numeric positions stay -1, because this array is only
				// filled for the numeric ones.
				SortedPositions[ListOfX[i].YieldBreak] = i;
			}
			

			return Success;
		}

		/// <summary>
		/// Maps a rank in ascending order back to the original position; RouteInvoker does the
		/// reverse.
		/// </summary>
		internal int ReadAndResolve(int index)
		{
			if (OriginalPositions == null) return index;
			if (index >= OriginalPositions.Length) return index;
			if (OriginalPositions[index] < 0) return index;
			return OriginalPositions[index];
		}

		internal int RouteInvoker(int index)
		{
			if (SortedPositions == null) return index;
			if (index >= SortedPositions.Length) return index;
			if (SortedPositions[index] < 0) return index;
			return SortedPositions[index];
		}

		#endregion

		internal double EqualsSign
		{
			get { return TableCryptoKey - ClassSym; }
		}

		/// <summary>
		/// Rounds a serial date down to the start of its day, month or year, so the minimum and
		/// maximum fall on unit boundaries; other units return the value as is.
		/// </summary>
		internal double ReadBString(double value, TDateUnits units)
		{
			switch (units)
			{
				case TDateUnits.Days:

					return Math.Floor(value);

				case TDateUnits.Months:

					DateTime d = FlxDateTime.FromOADate(value, Workbook.OptionsDates1904);
					return FlxDateTime.ToOADate(new DateTime(d.Year, d.Month, 1), Workbook.OptionsDates1904);

				case TDateUnits.Years:

					return FlxDateTime.ToOADate(new DateTime(FlxDateTime.FromOADate(value, Workbook.OptionsDates1904).Year, 1, 1), Workbook.OptionsDates1904);

				default:
					return value;
			}
		}

		/// <summary>
		/// Moves a serial date by count whole days, months or years through DateTime, so month and
		/// year steps keep calendar lengths.
		/// </summary>
		internal static double WriteTimestamp(double value, TDateUnits units, int count, bool dates1904)
		{
			switch (units)
			{
				case TDateUnits.Days:

					return FlxDateTime.ToOADate(FlxDateTime.FromOADate(value, dates1904).AddDays(count), dates1904);

				case TDateUnits.Months:

					return FlxDateTime.ToOADate(FlxDateTime.FromOADate(value, dates1904).AddMonths(count), dates1904);

				case TDateUnits.Years:

					return FlxDateTime.ToOADate(FlxDateTime.FromOADate(value, dates1904).AddYears(count), dates1904);

				default:
					return value;
			}
		}

		/// <summary>
		/// Gives approximate days per unit: 30 for months, 365 for years and 1 otherwise.
		/// </summary>
		internal static int CreateSeed(TDateUnits units)
		{
			switch (units)
			{
				case TDateUnits.Months:

					return 30;

				case TDateUnits.Years:

					return 365;

				default:
					return 1;
			}
		}
	}
}
