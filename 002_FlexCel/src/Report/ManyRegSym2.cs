/*
 * Parses a comma-separated sort expression into one entry per column, each holding a column text
 * and a descending flag.
 */
using System;
using FlexCel.Core;

#pragma warning disable 1591

namespace FlexCel.Report
{
    internal struct ManyRegSym2
    {
        /// <summary>
        /// Column text, with any trailing ASC or DESC removed.
        /// </summary>
        internal string TheValues;
        /// <summary>
        /// True only when the entry ends in DESC, matched without regard to case.
        /// </summary>
        internal bool ColorBurn;

        public static ManyRegSym2[] HasExtension(string anOrderExpression)
        {
            // A null expression returns null, not an empty array.
            if (anOrderExpression == null) return null;
            string[] orderArray = anOrderExpression.Split(',');
            ManyRegSym2[] ColumnOrders = new ManyRegSym2[orderArray.Length];
            for (int i = 0; i < ColumnOrders.Length; i++)
            {
                ColumnOrders[i] = new ManyRegSym2();
                string columnOrder = orderArray[i].Trim();
                int oix = columnOrder.LastIndexOf(' ');
                ColumnOrders[i].TheValues = columnOrder;
                // The keyword is only checked when a space exists after the first character and at
                // least two characters follow it. "Name desc" gives "Name" with ColorBurn true,
                // while "Price" and "Name ASC" both leave ColorBurn false.
                if (oix > 0 && oix < columnOrder.Length - 2)
                {
                    string optString = columnOrder.Substring(oix + 1).Trim();
                    if (string.Equals(optString, "DESC", StringComparison.OrdinalIgnoreCase))
                    {
                        ColumnOrders[i].ColorBurn = true;
                        ColumnOrders[i].TheValues = columnOrder.Substring(0, oix).Trim();
                    }
                    else
                        if (string.Equals(optString, "ASC", StringComparison.OrdinalIgnoreCase))
                            ColumnOrders[i].TheValues = columnOrder.Substring(0, oix).Trim();
                }
            }
            return ColumnOrders;
        }
    }
}
