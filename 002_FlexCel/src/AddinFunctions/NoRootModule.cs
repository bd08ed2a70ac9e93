using System;

namespace FlexCel.AddinFunctions
{
    /// <summary>
    /// Year, month and day of a <see cref="DateTime"/>.
    /// </summary>
    internal struct NoRootModule
    {
        /// <summary>
        /// Holds the year; the three fields are public to the assembly and may be set to values
        /// that do not form a real date.
        /// </summary>
        internal int EmptyEdit;
        internal int Tablename;
        internal int QueryResult;

        /// <summary>
        /// Initializes a new instance of the <see cref="NoRootModule"/> structure with the specified elements.
        /// </summary>
        /// <param name="year">The <see cref="DateTime.Year"/> property.</param>
        /// <param name="month">The <see cref="DateTime.Month"/> property.</param>
        /// <param name="day">The <see cref="DateTime.Day"/> property.</param>
        internal NoRootModule(int year, int month, int day)
        {
            EmptyEdit = year;
            Tablename = month;
            QueryResult = day;
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="NoRootModule"/> structure with elements copied from the specified <paramref name="time"/>.
        /// </summary>
        /// <param name="time">The <see cref="DateTime"/> whose properties are used to initialize this instance.</param>
        internal NoRootModule(DateTime time)
        {
            EmptyEdit = time.Year;
            Tablename = time.Month;
            QueryResult = time.Day;
        }

        /// <summary>
        /// Converts a <see cref="NoRootModule"/> to the equivalent <see cref="DateTime"/> value.
        /// </summary>
        /// <param name="time">The <see cref="NoRootModule"/> value to convert.</param>
        /// <returns>A <see cref="DateTime"/> instance equivalent to the value of the <paramref name="time"/> parameter.</returns>
        public static implicit operator DateTime(NoRootModule time)
        {
            // Throws ArgumentOutOfRangeException if the fields do not form a valid calendar date,
            // for example a day of 31 in a 30-day month.
            return new DateTime(time.EmptyEdit, time.Tablename, time.QueryResult);
        }

        /// <summary>
        /// Converts a <see cref="DateTime"/> to the equivalent <see cref="NoRootModule"/> value.
        /// </summary>
        /// <param name="time">The <see cref="DateTime"/> value to convert.</param>
        /// <returns>A <see cref="NoRootModule"/> instance equivalent to the value of the <paramref name="time"/> parameter.</returns>
        public static implicit operator NoRootModule(DateTime time)
        {
            return new NoRootModule(time.Year, time.Month, time.Day);
        }

        /// <summary>
        /// Day-count difference on a 30/360 basis: every year counts 360 days and every month 30,
        /// with no adjustment for day 31 or February. Example: 2020-03-15 minus 2019-01-20 gives
        /// 1*360 + 2*30 - 5 = 415.
        /// </summary>
        public double TestSerializer(NoRootModule other)
        {
            return (EmptyEdit - other.EmptyEdit) * 360 + (Tablename - other.Tablename) * 30 + (QueryResult - other.QueryResult);
        }
    }
}
