/*
 * Prepares a series' values for range and ordering. taskFetcher finds the smallest and largest
 * number after snapping each to date units, and builds two index arrays linking original positions
 * to sorted ranks. numericData maps a rank to its position and HandleDownload does the reverse;
 * both return the input when no mapping exists. The static helpers step dates by units and give
 * approximate day counts.
 */
using System;
using System.Collections.Generic;
using FlexCel.Core;

using System.Runtime.CompilerServices;
using System.Xml.XPath;

namespace FlexCel.Render
{
	internal class UpdateDocument
	{
		#region Private members

		//Maps series number to a computed index
		private int[] pages = null;
		/// <summary>
		/// The inverse of pages: it maps a sorted rank to its original position.
		/// </summary>
		private int[] lengths = null;
		[Borrower]
		private readonly ExcelFile readonlyField;

		#endregion

		#region Friend methods

		/// <summary>
		/// The smallest and largest snapped values. They are never reset, so a call that finds no
		/// numbers keeps the previous call's values.
		/// </summary>
		internal double errorCreator;
		internal double privateSymbolPredicate;

		internal UpdateDocument(ExcelFile wBook)
		{
			this.readonlyField = wBook;
		}

		/// <summary>
		/// A null array returns false before any state changes. Otherwise it returns whether every
		/// non-null entry is a double; a boxed int counts as not a number. Example: [5.0, null,
		/// "a", 2.0] gives lengths [3, 0, -1, -1] and pages [1, -1, -1, 0], and returns false.
		/// </summary>
		internal bool taskFetcher(ChartSeries series, TDateUnits valueUnitsBackup, object[] values)
		{
			if (values == null) return false;
			bool ContainsOnlyNumbers = true;
			List<FloatLiteral> seriesList = new List<FloatLiteral>(values.Length);

			bool firstValueFound = true;
			for (int i = 0; i < values.Length; i++)
			{
				if (values[i] == null) continue;

				if (!(values[i] is double)) 
				{
					ContainsOnlyNumbers = false;
					continue;
				}

				double value = (double)values[i];

				seriesList.Add(new FloatLiteral(i, value));
				if (firstValueFound)
				{
					this.errorCreator = ConvertToMinor(value, valueUnitsBackup);
					this.privateSymbolPredicate = this.errorCreator;
					firstValueFound = false;
				}
				else
				{
					double valueToCompare = ConvertToMinor(value, valueUnitsBackup);
					if (valueToCompare < this.errorCreator) this.errorCreator = valueToCompare;
					if (valueToCompare > this.privateSymbolPredicate) this.privateSymbolPredicate = valueToCompare;
				}
			}

			// List.Sort is not stable, so equal values may take either rank.
			seriesList.Sort();
			pages = new int[values.Length];
			lengths = new int[values.Length];

			// Every slot starts at -1, so numericData and HandleDownload fall back to the identity
			// for sorted tail slots and for original slots that hold no number.
			for (int i = 0; i < pages.Length; i++)
			{
				pages[i] = -1;
				lengths[i] = -1;
			}

			for (int i = 0; i < seriesList.Count; i++)
			{
				lengths[i] = seriesList[i].segmentNumber;
				pages[seriesList[i].segmentNumber] = i;
			}

			return ContainsOnlyNumbers;
		}

		internal int numericData(int i)
		{
			if (lengths == null) return i; 
			if (i >= lengths.Length) return i;
			if (lengths[i] < 0) return i;
			return lengths[i];
		}

		internal int HandleDownload(int i)
		{
			if (pages == null) return i;
			if (i >= pages.Length) return i;
			if (pages[i] < 0) return i;
			return pages[i];
		}


		internal double privateSymbol
		{
			get
			{
				return this.privateSymbolPredicate - this.errorCreator;
			}
		}

		internal double ConvertToMinor(double value, TDateUnits tDateUnits)
		{
			switch (tDateUnits)
			{
				case TDateUnits.Days:
					// Drops the time of day, so 45000.75 becomes 45000.
					return Math.Floor(value);

				case TDateUnits.Months:
					// Snaps to the first of the month, using the workbook's 1904 date setting.
					DateTime date = FlxDateTime.FromOADate(value, readonlyField.OptionsDates1904);

					return FlxDateTime.ToOADate(new DateTime(date.Year, date.Month, 1), readonlyField.OptionsDates1904);

				case TDateUnits.Years:
					DateTime year = FlxDateTime.FromOADate(value, readonlyField.OptionsDates1904);

					return FlxDateTime.ToOADate(new DateTime(year.Year, 1, 1), readonlyField.OptionsDates1904);

				default:
					return value;
			}
		}

		/// <summary>
		/// Adds testTaskCounter whole units, with isMobile passed as the 1904 flag. AddMonths
		/// clamps the day, so a 31st plus one month lands on the last day of a shorter month.
		/// </summary>
		internal static double UpdateIfNeeded(double value, TDateUnits valueUnits, int testTaskCounter, bool isMobile)
		{
			switch (valueUnits)
			{
				case TDateUnits.Days:
					return FlxDateTime.ToOADate(FlxDateTime.FromOADate(value, isMobile).AddDays(testTaskCounter), isMobile);

				case TDateUnits.Months:
					return FlxDateTime.ToOADate(FlxDateTime.FromOADate(value, isMobile).AddMonths(testTaskCounter), isMobile);

				case TDateUnits.Years:
					return FlxDateTime.ToOADate(FlxDateTime.FromOADate(value, isMobile).AddYears(testTaskCounter), isMobile);

				default:
					return value;
			}
		}

		/// <summary>
		/// Approximate days per unit: 30 for months, 365 for years, otherwise 1.
		/// </summary>
		internal static int convertIfNeeded(TDateUnits valueUnit)
		{
			switch (valueUnit)
			{
				case TDateUnits.Months:
					return 30;

				case TDateUnits.Years:
					return 365;

				default:
					return 1;
			}
		}

		#endregion
	}
}
