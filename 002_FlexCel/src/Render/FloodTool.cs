/*
 * Maps a series' numeric values to their sorted order and back, and rounds or steps those values
 * in whole units. AppendChild must run first: it keeps the double entries, sorts them, records the
 * smallest and largest rounded value in ResourceRole and Written, and fills the two position maps.
 * Until then, or for unmapped slots, LogFormat and IsCandidate return their input unchanged.
 * SaveAs, TestPassives and Unauthorized switch on the same BufferManager unit, and its day, month
 * or year conversions follow the workbook's 1904 date setting.
 */
using System;
using System.Collections.Generic;
using FlexCel.Core;

namespace FlexCel.Render
{
	internal class FloodTool
	{
        int[] SortedPositions;
		int[] OriginalPositions;
		ExcelFile Workbook;
		internal double ResourceRole;
		internal double Written;

		internal FloodTool(ExcelFile aWorkbook)
		{
		    Workbook = aWorkbook;
        }

		internal bool AppendChild(ChartSeries series, BufferManager unit, object[] values)
		{
		    // A null array returns false and leaves both maps and the range as they were.
		    if (values == null) return false;
			bool allNumbers=true;
			List<NoopConsumer> sorted=new List<NoopConsumer>(values.Length);

			bool first = true;
			for (int i = 0; i < values.Length; i++)
			{
				if (values[i] != null)
				{
					// Non-double entries make the result false but are not mapped; null entries
					// are skipped without changing the result.
					if (!(values[i] is double))
					{
						allNumbers=false;
						continue;
					}

					double value=(double)values[i];
					sorted.Add(new NoopConsumer(i, value));
					// The first number seeds both bounds. For example, 3.2 and 7.9 with
					// BinderTarget give ResourceRole 3 and Written 7, so KeyVals is 4.
					if (first)
					{
						ResourceRole=SaveAs(value, unit);
						Written=ResourceRole;
						first=false;
					}
					else
					{
						double rounded=SaveAs(value, unit);
						if (rounded<ResourceRole) ResourceRole=rounded;
						if (rounded>Written) Written=rounded;
					}
				}
			}
			// Ordering comes from NoopConsumer's own comparison.
			sorted.Sort();

			// Both maps are sized to the whole input, not to the count of numbers, so every
			// original index is a valid slot.
			SortedPositions=new int[values.Length];
			OriginalPositions=new int[values.Length];

			// Every slot is marked -1 first, so lookups return unchanged the positions beyond the
			// count of numbers and those of skipped entries.
			for (int k=0;k<SortedPositions.Length;k++)
			{
				SortedPositions[k]=-1;
				OriginalPositions[k]=-1;
			}

			for (int k=0;k<sorted.Count;k++)
			{
				OriginalPositions[k]=sorted[k].OriginalValue;
				// SortedPositions is indexed by original index; slots of skipped entries keep
				// their -1.
				SortedPositions[sorted[k].OriginalValue]=k;
			}

			return allNumbers;
		}

		/// <summary>
		/// Turns a sorted rank into the original index of that value.
		/// </summary>
		internal int LogFormat(int position)
		{
		    if (OriginalPositions == null) return position;
		    if (position >= OriginalPositions.Length) return position;
		    if (OriginalPositions[position] < 0) return position; //values not defined do not get mapped.
		    return OriginalPositions[position];
        }

		/// <summary>
		/// Turns an original index into that value's sorted rank.
		/// </summary>
		internal int IsCandidate(int position)
		{
		    if (SortedPositions == null) return position;
		    if (position >= SortedPositions.Length) return position;
		    if (SortedPositions[position] < 0) return position; //values not defined do not get mapped.
		    return SortedPositions[position];
        }

		internal double KeyVals 
		{
			get
			{
				return Written - ResourceRole;
			}
		}

		internal double SaveAs(double value, BufferManager unit)
		{
			switch (unit)
			{
				case BufferManager.BinderTarget:
					return Math.Floor(value);
				case BufferManager.HorizJoins:
					// Snaps the serial date to the first day of its month.
					DateTime date = FlxDateTime.FromOADate(value, Workbook.OptionsDates1904);
					DateTime firstDay = new DateTime(date.Year, date.Month, 1);
					return FlxDateTime.ToOADate(firstDay, Workbook.OptionsDates1904);
				case BufferManager.JScript:
					// Snaps the serial date to January 1 of its year.
					firstDay = new DateTime(FlxDateTime.FromOADate(value, Workbook.OptionsDates1904).Year, 1, 1);
					return FlxDateTime.ToOADate(firstDay, Workbook.OptionsDates1904);
				default:
					return value;
			}
		}

		/// <summary>
		/// Moves a serial date forward by count days, months or years; being static, it takes the
		/// 1904 setting as an argument.
		/// </summary>
		internal static double TestPassives(double value, BufferManager unit, int count, bool dates1904)
		{
			switch (unit)
			{
				case BufferManager.BinderTarget:
					DateTime date = FlxDateTime.FromOADate(value, dates1904).AddDays(count); //Add days
					return FlxDateTime.ToOADate(date, dates1904);
				case BufferManager.HorizJoins:
					date = FlxDateTime.FromOADate(value, dates1904).AddMonths(count); //Add months
					return FlxDateTime.ToOADate(date, dates1904);
					
				case BufferManager.JScript:
					date = FlxDateTime.FromOADate(value, dates1904).AddYears(count); //Add years
					return FlxDateTime.ToOADate(date, dates1904);
					
				default:
					return value;
			}
		}

		/// <summary>
		/// Gives the approximate length of one unit in days.
		/// </summary>
		internal static int Unauthorized(BufferManager unit)
		{
			switch (unit)
			{
				case BufferManager.HorizJoins:
					return 30;
				case BufferManager.JScript:
					return 365;
				default:
					return 1;
			}
		}
    }
}
