/*
 * Builds a two-way map between each category's original position and its place in sorted order,
 * and records the smallest and largest category after rounding to a date unit. SetCategories fills
 * the maps and bounds; the translate methods then fall back to the index they are given wherever
 * no mapping exists. The static helpers step and size date units using the workbook's 1904 date
 * setting.
 */
using System;
using FlexCel.Core;

namespace FlexCel.Render
{
	/// <summary>
    /// This class contains the methods for translating an index in a ChartSeries into a CategoriesAxis.
	/// </summary>
	internal class TableExecutor
	{
		#region private
        private int[] orderSeries;
        private int[] serOrder;

        private ExcelFile xls;
		
		internal TableExecutor(ExcelFile xls)
		{
			this.xls = xls;
		}

        //Must be called before any other method
        internal bool SetCategories(ChartSeries categoryAdapters, DockGroup categories, object[] categoriesValues)
        {
            // With no values, no map is built, so both translate methods return their input; the
            // method returns false.
            if (categoriesValues == null) return false;
            bool hasCategories = true;
            System.Collections.Generic.List<RestResponse> s = new System.Collections.Generic.List<RestResponse>(categoriesValues.Length);

            bool first = true;
            for (int i = 0; i < categoriesValues.Length; i++)
            {
                if (categoriesValues[i] != null)
                {
                    // Only doubles get a sort slot. A non-null non-double makes the result false,
                    // but the loop continues; null entries are skipped.
                    if (categoriesValues[i] is double)
                    {
                        double d = (double)categoriesValues[i];
                        s.Add(new RestResponse(i, d));
                        if (first)
                        {
                            // Bounds use the rounded values. If no double is found, minValue and
                            // maxValue keep whatever they held before.
                            minValue = RoundToUnit(d, categories);
                            maxValue = minValue;
                            first = false;
                        }
                        else
                        {
                            double c = RoundToUnit(d, categories);
                            if (c < minValue) minValue = c;
                            if (c > maxValue) maxValue = c;
                        }
                    }
                    else
                        hasCategories = false;
                }
            }

            // The resulting order comes from RestResponse's comparison; DbPath is read back as the
            // original position.
            s.Sort();

            orderSeries = new int[categoriesValues.Length];
            serOrder = new int[categoriesValues.Length]; 

            for (int i = 0; i < orderSeries.Length; i++)
            {
                orderSeries[i] = -1;
                serOrder[i] = -1;
            }

            for (int i = 0; i < s.Count; i++)
            {
                // Example: if values {5.0, null, 2.0} sort with index 2 first, serOrder = {2, 0,
                // -1} and orderSeries = {1, -1, 0}.
                serOrder[i] = s[i].DbPath;
                // orderSeries is the inverse of serOrder; null entries keep orderSeries at -1.
                orderSeries[s[i].DbPath] = i;
            }

            return hasCategories;
        }

        internal int SortedToOriginal(int ser)
        {
            // Returns the input when there is no map, the index is out of range, or the slot is
            // -1.
            if (serOrder == null) return ser;
            if (ser >= serOrder.Length) return ser;
            if (serOrder[ser] < 0) return ser;
            return serOrder[ser];
        }

        internal int OriginalToSorted(int detailIndex)
        {
            if (orderSeries == null) return detailIndex;
            if (detailIndex >= orderSeries.Length) return detailIndex;
            if (orderSeries[detailIndex] < 0) return detailIndex;
            return orderSeries[detailIndex];
        }

        internal double Range { get { return maxValue - minValue; } }

        /// <summary>
        /// Rounds down to the start of the unit: a whole number for RecordedText, the first of the
        /// month for VersionName, 1 January for AdditionMask; for example, 15 March becomes 1 March
        /// under VersionName.
        /// </summary>
        internal double RoundToUnit(double d, DockGroup splitUnit)
        {
            switch (splitUnit)
            {
                case DockGroup.RecordedText:
                    return Math.Floor(d);

                case DockGroup.VersionName:
                    DateTime date = FlxDateTime.FromOADate(d, xls.OptionsDates1904);
                    return FlxDateTime.ToOADate(new DateTime(date.Year, date.Month, 1), xls.OptionsDates1904);

                case DockGroup.AdditionMask:
                    return FlxDateTime.ToOADate(new DateTime(FlxDateTime.FromOADate(d, xls.OptionsDates1904).Year, 1, 1), xls.OptionsDates1904);

                default:
                    return d;
            }
        }

        internal double minValue;

        internal double maxValue;

        /// <summary>
        /// Steps a date by split days, months or years according to the unit; any other unit
        /// returns the value unchanged.
        /// </summary>
        internal static double AddUnits(double initialValue, DockGroup splitUnit, int split, bool date1904)
        {
            switch (splitUnit)
            {
                case DockGroup.RecordedText:
                    return FlxDateTime.ToOADate(FlxDateTime.FromOADate(initialValue, date1904).AddDays(split), date1904);
                
                case DockGroup.VersionName:
                    return FlxDateTime.ToOADate(FlxDateTime.FromOADate(initialValue, date1904).AddMonths(split), date1904);

                case DockGroup.AdditionMask:
                    return FlxDateTime.ToOADate(FlxDateTime.FromOADate(initialValue, date1904).AddYears(split), date1904);

                default:
                    return initialValue;
            }
        }

		/// <summary>
		/// Gives approximate days per unit, matching the steps of AddUnits: 30 for a month and 365
		/// for a year.
		/// </summary>
		internal static int DaysInUnit(DockGroup splitUnit)
        {
            switch (splitUnit)
            {
                case DockGroup.VersionName:
                    return 30;
                case DockGroup.AdditionMask:  
                    return 365; //days in year (365,366)
                default:     
                    return 1;        
            }
        }
		#endregion
	}
}
