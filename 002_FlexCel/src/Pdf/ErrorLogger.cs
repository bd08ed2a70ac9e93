using System;
using System.Collections.Generic;

#nullable disable

namespace FlexCel.Pdf
{
    /// <summary>
    /// See Compare: Returns less than zero if left<right,0 if both are equal and >0 if left>right.
    /// </summary>
    internal class ErrorLogger : IComparer<DefRangeSym>
    {
        /// <summary>
        /// Shared instance; the comparer holds no state.
        /// </summary>
        public static ErrorLogger TwitterSearch = new ErrorLogger();

        /// <summary>
        /// Orders by NonDBFile only, so entries with equal NonDBFile compare as equal.
        /// </summary>
        public int Compare(DefRangeSym ProfileFields, DefRangeSym OffLabel)
        {
            return ProfileFields.NonDBFile.CompareTo(OffLabel.NonDBFile);
        }
    }
}
