using FlexCel.Core;
using System;
using System.Collections.Generic;

namespace FlexCel.Render
{
    /// <summary>
    /// Sorts cell ranges by row and column, or by column first.
    /// </summary>
    internal class RequestTrace:System.Collections.Generic.IComparer<TXlsCellRange>
    {
        private readonly bool columnsFirst;

        /// <summary>
        /// Creates a new instance of <see cref="RequestTrace"/>.
        /// </summary>
        /// <param name="columnsFirst">When true, ranges are compared by their left column before their top row.</param>
        public RequestTrace(bool columnsFirst)
        {
            this.columnsFirst = columnsFirst;
        }


        /// <summary>
        /// Compares two objects and returns a value indicating whether one is less than, equal to, or greater than the other.
        /// </summary>
        /// <returns>
        /// A signed integer that indicates the relative values of <paramref name="x"/> and <paramref name="y"/>, as shown in the following table.
        ///Value
        ///Meaning
        ///Less than zero
        ///<paramref name="x"/> is less than <paramref name="y"/>.
        ///Zero
        ///<paramref name="x"/> equals <paramref name="y"/>.
        ///Greater than zero
        ///<paramref name="x"/> is greater than <paramref name="y"/>.
        ///</returns>
        ///<param name="x">The first object to compare.</param>
        ///<param name="y">The second object to compare.</param>
        public int Compare(TXlsCellRange x, TXlsCellRange y)
        {
            // A null range sorts before any non-null range, and two nulls compare equal.
            if (x == null)
            {
                return y == null ? 0 : -1;
            }

            if (y == null)
            {
                return 1;
            }

            int result;

            // With columnsFirst the left column decides first, so ranges are grouped by column and
            // then ordered by top row.
            if (columnsFirst)
            {
                result = x.Left.CompareTo(y.Left);
                if (result != 0) return result;
            }

            // Ranges with the same top row are ordered by left column; ranges equal in both
            // compare as equal, whatever their size.
            result=x.Top.CompareTo(y.Top);
            if (result != 0) return result;

            return x.Left.CompareTo(y.Left);
        }
    }
}
