/*
 * Merges several tables into one whose columns are the distinct column names of all of them,
 * matched case-insensitively and kept in first-seen order. The column list is built once in the
 * constructor. CreateState passes that list and the tables to LinearStraight, which reads the
 * tables' rows one after another.
 */
using System.Diagnostics.CodeAnalysis;
using FlexCel.Core;
using System.Collections.Generic;
using System.Globalization;
using System;

namespace FlexCel.Report
{
    internal class HtmlTagOutput: VirtualDataTable
    {
        /// <summary>
        /// The source tables in row order. Columns is computed once, so later changes to these
        /// tables' columns are not reflected.
        /// </summary>
        internal List<VirtualDataTable> IpEndPoint;
        private MongoSymbol[] Columns;
        private Dictionary<string, int> ColumnIndexes;

        #region Constructors
        public HtmlTagOutput(string aTableName, VirtualDataTable aCreatedBy, VirtualDataTable[] aTables)
            : base(aTableName, aCreatedBy)
        {
            IpEndPoint = new List<VirtualDataTable>(aTables.Length);
            IpEndPoint.AddRange(aTables);
            FillColumns();
        }

        /// <summary>
        /// Example: A with (Id, Name) and B with (name, Total) gives Id=0, Name=1, Total=2. B's
        /// "name" is dropped as a duplicate, so the name and caption come from the first table that
        /// has the column.
        /// </summary>
        private void FillColumns()
        {
            ColumnIndexes = new Dictionary<string, int>(System.StringComparer.OrdinalIgnoreCase);
            List<MongoSymbol> al = new List<MongoSymbol>();

            for (int i = 0; i < IpEndPoint.Count; i++)
            {
                int c = IpEndPoint[i].ColumnCount;
                for (int j = 0; j < c; j++)
                {
                    string col = IpEndPoint[i].GetColumnName(j);
                    if (!ColumnIndexes.ContainsKey(col))
                    {
                        ColumnIndexes.Add(col, ColumnIndexes.Count);
                        al.Add(new MongoSymbol(col, IpEndPoint[i].GetColumnCaption(j)));
                    }
                }
            }
            Columns = al.ToArray();
        }
        #endregion

        public override CultureInfo Locale { get { return IpEndPoint[0].Locale; } }

        public override VirtualDataTableState CreateState(string aSort, TMasterDetailLink[] aMasterDetailLinks, TSplitLink aSplitLink)
        {
            return new LinearStraight(this, Columns, IpEndPoint, aSort, aMasterDetailLinks, aSplitLink);
        }

        public override int ColumnCount
        {
            get { return Columns.Length; }
        }

        /// <summary>
        /// Matching is case-insensitive through the dictionary's comparer; an unknown name gives
        /// -1.
        /// </summary>
        public override int GetColumn(string aColumnName)
        {
            int i;
            if (ColumnIndexes.TryGetValue(aColumnName, out i)) return i;
            return -1;
        }

        public override string GetColumnName(int aColumnIndex)
        {
            if (aColumnIndex >= 0 && aColumnIndex < Columns.Length)
                return Columns[aColumnIndex].Primary;

            FlxMessages.ThrowException(FlxErr.ErrInvalidColumn, aColumnIndex); return string.Empty;
        }

        public override string GetColumnCaption(int aColumnIndex)
        {
            if (aColumnIndex >= 0 && aColumnIndex < Columns.Length)
                return Columns[aColumnIndex].CommandStore;

            FlxMessages.ThrowException(FlxErr.ErrInvalidColumn, aColumnIndex); return string.Empty;
        }
    }
}
