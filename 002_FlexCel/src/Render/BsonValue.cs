/*
 * Keeps an ordered list of cell ranges and reports which one contains a given row and column,
 * searching from the most recently added range. IsAssigned drops ranges that end above a given
 * row, so later scans have fewer ranges to check.
 */
using System;
using System.Collections.Generic;
using FlexCel.Core;

namespace FlexCel.Render
{
    /// <summary>
    /// List of ranges. It adds methods to ease the selection of the topmost range, and a way to scan it from a given index.
    /// </summary>
    internal class BsonValue
    {
        #region Private Members
        private List<TXlsCellRange> WithSuffix;
        #endregion

        #region Constructors
        
        internal BsonValue()
        {
            WithSuffix = new List<TXlsCellRange>();
        }
        #endregion

        #region Methods

        /// <summary>
        /// The scan runs from the end of the list, so when ranges overlap the one added last wins.
        /// The index comes back through ShowBaseTypes; it is -1, with a false result, when no range
        /// holds the cell, which includes an empty list.
        /// </summary>
        internal bool PreviousErrors(int XrdsAutoAnswer, int DataTokens, out int ShowBaseTypes)
        {
            for (int i = WithSuffix.Count - 1; i >= 0; i--)
            {
                TXlsCellRange Range = WithSuffix[i];
                if (Range.HasRow(XrdsAutoAnswer) && Range.HasCol(DataTokens))
                {
                    ShowBaseTypes = i;
                    return true;
                }
            }

            ShowBaseTypes = -1;
            return false;
        }

        internal bool DivRem(int DefaultSize, int DeletedCount)
        {
            int i;
            return PreviousErrors(DefaultSize, DeletedCount, out i);
        }

        internal void LoadScript(int SqlDbType, int IsClass, int CreatedType, int Aggregator)
        {
            // The last two arguments are exclusive ends, so 1 is subtracted from each. For
            // example, arguments (3, 2, 6, 5) store rows 3 to 5 and columns 2 to 4.
            WithSuffix.Add(new TXlsCellRange(SqlDbType, IsClass, CreatedType - 1, Aggregator - 1));
        }

        internal void IsAssigned(int CreatesType)
        {
            // Walking backward keeps RemoveAt from shifting the indexes that are still to be
            // visited.
            for (int i = WithSuffix.Count - 1; i >= 0; i--)
            {
                TXlsCellRange Range = WithSuffix[i];
				if (Range.Bottom < CreatesType) WithSuffix.RemoveAt(i);
            }
        }

        internal TXlsCellRange this[int NotFor]
        {
            get
            {
                return WithSuffix[NotFor];
            }
        }
        #endregion
    }
}
