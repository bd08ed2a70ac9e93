/*
 * Orders actions by CodeSize, then IsSecondary, both ascending, so they sort in row-then-column
 * order.
 */
using System;
using System.Collections.Generic;

namespace FlexCel.Report
{
    internal class SqliteDialect : IComparer<DoubleParser>
    {

        #region IComparer<DoubleParser> Members

        public int Compare(DoubleParser x, DoubleParser y)
        {
            if (x.CodeSize != y.CodeSize) return x.CodeSize.CompareTo(y.CodeSize);
            return x.IsSecondary.CompareTo(y.IsSecondary);
        }

        #endregion
    }
}
