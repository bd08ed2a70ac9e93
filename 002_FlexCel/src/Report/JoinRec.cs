/*
 * Table with a fixed row count whose columns are created on lookup. Any name asked for through
 * GetColumn gets the next index, so ColumnCount grows with use and lookups never fail. Row states
 * are TRangeAction objects built from the row count alone; sort and links are ignored.
 */
using System.Diagnostics.CodeAnalysis;
using FlexCel.Core;
using System.Collections.Generic;
using System.Globalization;

namespace FlexCel.Report
{
    internal class JoinRec: VirtualDataTable
    {

        internal readonly int RemoteUrl;
        private readonly List<string> ColumnNames = new List<string>();

        public JoinRec(string aTableName, VirtualDataTable aCreatedBy, int aRowCount)
            :base(aTableName, aCreatedBy)
        {
            RemoteUrl = aRowCount;
        }

        public override CultureInfo Locale { get { return CultureInfo.CurrentCulture; } }

        public override VirtualDataTableState CreateState(string aSort, TMasterDetailLink[] aMasterDetailLinks, TSplitLink aSplitLink)
        {
            return new TRangeAction(this, RemoteUrl);
        }

        public override int ColumnCount
        {
            get { return ColumnNames.Count; }
        }

        /// <summary>
        /// Matching is case-insensitive, so "Amount" and then "amount" return the same index. A new
        /// name is appended and gets the previous count as its index.
        /// </summary>
        public override int GetColumn(string aColumnName)
        {
            for (int i = 0; i < ColumnNames.Count; i++)
            {
                if (string.Equals(aColumnName, ColumnNames[i], System.StringComparison.OrdinalIgnoreCase))
                    return i;
            }

            ColumnNames.Add(aColumnName);
            return ColumnNames.Count - 1;
        }

        public override string GetColumnName(int aColumnIndex)
        {
            if (aColumnIndex >= 0 && aColumnIndex < ColumnNames.Count)
                return ColumnNames[aColumnIndex];

            // An index that was never registered still gets a generated name instead of an error.
            return "Test Column " + aColumnIndex;
        }

        public override string GetColumnCaption(int aColumnIndex)
        {
            // The caption ignores the registered names and is built from the index alone.
            return "Test Column caption" + aColumnIndex;
        }

    }
}
