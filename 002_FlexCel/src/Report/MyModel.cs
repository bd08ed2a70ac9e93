/*
 * A state over an ADO.NET DataTable. Without master-detail or split links it reads the caller's
 * table directly through a sorted DataView. With links it keeps a SourceView over the source and a
 * cloned empty Table that FilterRows refills on each MoveMasterRecord with the rows for the
 * current parent record or split block. Reads always go through SortedView over Table. OwnsTable
 * marks the clone so that Dispose frees only that.
 */
using System;
using System.Data;
using System.Text;
namespace FlexCel.Report
{
    internal class MyModel : VirtualDataTableState
    {
        /// <summary>
        /// Set only when links exist. Its sort keys decide what FindRows can match.
        /// </summary>
        private DataView SourceView;

        /// <summary>
        /// Either the caller's table or a private clone with the same schema that FilterRows fills.
        /// </summary>
        private DataTable Table;

        /// <summary>
        /// Applies the report sort to Table; Position and row arguments index this view's order,
        /// not Table.Rows.
        /// </summary>
        private DataView SortedView;

        private bool OwnsTable;

        public MyModel(VirtualDataTable tableData, DataTable data, string sort, TMasterDetailLink[] masterDetailLinks, TSplitLink splitLink)
            : base(tableData)
        {
            if (masterDetailLinks.Length != 0 || splitLink != null)
            {
                if (masterDetailLinks.Length != 0)
                {
                    // The view is sorted by the child field names in link order, so FindRows can
                    // match the parent values from GetParentValues position by position. The
                    // row-state filter keeps current versions of unchanged, added and modified
                    // rows and leaves out deleted ones.
                    SourceView = new DataView(data, string.Empty, GetChildFieldsSort(masterDetailLinks, sort), DataViewRowState.Unchanged | DataViewRowState.Added | DataViewRowState.ModifiedCurrent);
                }
                else
                {
                    // With only a split link, the view uses the report sort so that split blocks
                    // follow the sorted order.
                    SourceView = new DataView(data, string.Empty, sort, DataViewRowState.Unchanged | DataViewRowState.Added | DataViewRowState.ModifiedCurrent);
                }
                // Clone copies the schema but no rows, so Table stays empty until MoveMasterRecord
                // fills it.
                Table = data.Clone();
                OwnsTable = true;
            }
            else
            {
                Table = data;
            }
            // With links this view sits over the clone, so the sort applies to whichever rows
            // FilterRows copied in.
            SortedView = new DataView(Table);
            SortedView.Sort = sort;
        }

        public override int RowCount
        {
            get
            {
                // Counts Table, so with links this is the count for the current master record or
                // block only.
                return Table.Rows.Count;
            }
        }

        public override object GetValue(int column)
        {
            return SortedView[Position].Row[column];
        }

        public override object GetValue(int row, int column)
        {
            return SortedView[row].Row[column];
        }

        public override void MoveFirst()
        {
        }

        public override void MoveNext()
        {
        }

        public override void MoveMasterRecord(TMasterDetailLink[] masterDetailLinks, TSplitLink splitLink)
        {
            if (masterDetailLinks.Length != 0 || splitLink != null)
            {
                FilterRows(masterDetailLinks, splitLink);
            }
        }

        /// <summary>
        /// Counts the matches without copying any rows. With no SourceView this is the full table
        /// count.
        /// </summary>
        public override int FilteredRowCount(TMasterDetailLink[] masterDetailLinks)
        {
            if (SourceView == null)
            {
                return Table.Rows.Count;
            }
            if (masterDetailLinks.Length == 0)
            {
                return SourceView.Count;
            }
            // With links (A, B) and parent values (5, "x"), this counts the rows whose A is 5 and
            // B is "x".
            object[] keys = GetParentValues(masterDetailLinks);
            return SourceView.FindRows(keys).Length;
        }

        /// <summary>
        /// Builds a DataView sort string from the child fields. Links with child fields A and B
        /// give "A,B".
        /// </summary>
        private static string GetChildFieldsSort(TMasterDetailLink[] masterDetailLinks, string sort)
        {
            StringBuilder result = new StringBuilder();
            foreach (TMasterDetailLink link in masterDetailLinks)
            {
                if (result.Length > 0)
                {
                    result.Append(",");
                }
                result.Append(link.ChildFieldName);
            }
            return result.ToString();
        }

        /// <summary>
        /// If a parent has no rows, its slot stays null, so the lookup searches for a null key.
        /// </summary>
        private static object[] GetParentValues(TMasterDetailLink[] masterDetailLinks)
        {
            object[] array = new object[masterDetailLinks.Length];
            for (int i = 0; i < masterDetailLinks.Length; i++)
            {
                if (masterDetailLinks[i].ParentDataSource.RowCount > 0)
                {
                    array[i] = masterDetailLinks[i].ParentDataSource.GetValue(masterDetailLinks[i].ParentField);
                }
            }
            return array;
        }

        /// <summary>
        /// BeginLoadData and EndLoadData bracket the refill to suspend notifications, index
        /// maintenance and constraints. The finally block restores them even on the early returns
        /// below.
        /// </summary>
        private void FilterRows(TMasterDetailLink[] masterDetailLinks, TSplitLink splitLink)
        {
            Table.BeginLoadData();
            try
            {
                // Clears the previous master's rows first, so only the current selection remains.
                Table.Clear();
                DataRowView[] rows = null;
                if (masterDetailLinks.Length != 0)
                {
                    object[] values = GetParentValues(masterDetailLinks);
                    rows = SourceView.FindRows(values);
                }
                if (splitLink != null)
                {
                    // The block starts at parent position times SplitCount. With SplitCount 10 and
                    // parent position 2, the block covers indexes 20 to 29.
                    int start = splitLink.ParentDataSource.Position * splitLink.SplitCount;
                    if (rows != null)
                    {
                        // FindRows returns rows in child-field order, so when a report sort exists
                        // the matches are copied to a temporary table and sorted there, and the
                        // block is taken in report order.
                        if (SortedView != null && !string.IsNullOrEmpty(SortedView.Sort) && SortedView.Sort.Trim() != "")
                        {
                            using (DataTable sortedTable = Table.Clone())
                            {
                                for (int i = 0; i < rows.Length; i++)
                                {
                                    sortedTable.ImportRow(rows[i].Row);
                                }
                                DataRow[] sortedRows = sortedTable.Select("", SortedView.Sort);
                                for (int j = start; j < start + splitLink.SplitCount; j++)
                                {
                                    // Stops at the end of the matches, so the last block can be
                                    // short. With 25 matches, SplitCount 10 and position 2, only
                                    // indexes 20 to 24 are copied.
                                    if (j >= rows.Length)
                                    {
                                        return;
                                    }
                                    Table.ImportRow(sortedRows[j]);
                                }
                                return;
                            }
                        }
                        for (int k = start; k < start + splitLink.SplitCount; k++)
                        {
                            if (k >= rows.Length)
                            {
                                return;
                            }
                            Table.ImportRow(rows[k].Row);
                        }
                        return;
                    }
                    // Split without master links: the block is read straight from SourceView,
                    // which already uses the report sort.
                    for (int l = start; l < start + splitLink.SplitCount; l++)
                    {
                        if (l >= SourceView.Count)
                        {
                            break;
                        }
                        Table.ImportRow(SourceView[l].Row);
                    }
                    return;
                }
                // Master links without a split: every matching row is copied.
                foreach (DataRowView rowView in rows)
                {
                    Table.ImportRow(rowView.Row);
                }
            }
            finally
            {
                Table.EndLoadData();
            }
        }

        /// <summary>
        /// Both views are always disposed, but the table only when this state cloned it, since
        /// otherwise it belongs to the caller. The base Dispose runs in finally even if one of
        /// these throws.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            try
            {
                if (disposing)
                {
                    if (SourceView != null)
                    {
                        SourceView.Dispose();
                    }
                    SourceView = null;
                    if (SortedView != null)
                    {
                        SortedView.Dispose();
                    }
                    SortedView = null;
                    if (Table != null && OwnsTable)
                    {
                        Table.Dispose();
                    }
                    Table = null;
                }
            }
            finally
            {
                base.Dispose(disposing);
            }
        }
    }
}
