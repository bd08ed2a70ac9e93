/*
 * Serves the rows of an ADO.NET DataTable to the report engine through a DataView sorted by the
 * requested sort text. With master/detail or split links, it keeps an index view over the source,
 * keyed on the child fields, and an empty private clone of the table. Each MoveMasterRecord
 * refills the clone with the rows for the current parent values or the current split slice.
 * Without links, the source table is read directly. Reads use the base Position, so MoveFirst and
 * MoveNext have nothing to do.
 */
using System.Data;
using FlexCel.Core;

namespace FlexCel.Report
{
	internal class DbProvider: VirtualDataTableState
    {
		#region Private Fields
        private DataView FilteredView; //can be null if there are no master/detail or split links.
        private DataTable Table;
        private DataView SortedView;
        private bool OwnsTable;
		#endregion

		#region Constructors
        public DbProvider(VirtualDataTable aTableData, DataTable aData, string aSort, TMasterDetailLink[] aMasterDetailLinks, TSplitLink aSplitLink)
            : base(aTableData)
		{
            if (aMasterDetailLinks.Length > 0 || aSplitLink != null) 
            {
                // The view's sort key is the child field names in link order, so FindRows can take
                // the parent values in that same order.
                FilteredView = new DataView(aData, string.Empty, GetChildFieldNames(aMasterDetailLinks), DataViewRowState.CurrentRows);
                // Clone copies only the schema, so Table stays empty until FilterRows fills it.
                Table = aData.Clone();
                // Marks the clone as ours, so Dispose frees it but never the caller's table.
                OwnsTable = true;
            }
            else
            {
                Table = aData;
            }

            // The DataView follows changes to Table, so rows imported later by FilterRows show up
            // here already sorted.
            SortedView = new DataView(Table);
            SortedView.Sort = aSort;
		}
		#endregion

		#region Public Methods
        /// <summary>
        /// In the linked case this counts only the rows copied for the current master record or
        /// slice.
        /// </summary>
        public override int RowCount { get { return Table.Rows.Count; } }

        public override object GetValue(int column)
        {
            // Goes through SortedView, so row order follows aSort, not the order rows were
            // imported.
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
            // Without links Table is the source itself, and nothing is refilled.
            if (masterDetailLinks.Length > 0 || splitLink != null) FilterRows(masterDetailLinks, splitLink);
        }

        public override int FilteredRowCount(TMasterDetailLink[] masterDetailLinks)
        {
            // With no master links, this gives the whole source count, or Table's count when no
            // index view exists. With master links, it counts the matches in the index without
            // copying any rows.
            if (masterDetailLinks.Length <= 0) return FilteredView == null ? Table.Rows.Count : FilteredView.Count;

            object[] vals = GetParentValues(masterDetailLinks);
            return FilteredView.FindRows(vals).Length;
        }
		#endregion

		#region Private Methods
        /// <summary>
        /// Links on "CustId" and "OrderId" give the sort text "CustId,OrderId".
        /// </summary>
        private static string GetChildFieldNames(TMasterDetailLink[] links)
        {
            System.Text.StringBuilder sb = new System.Text.StringBuilder();
            foreach (TMasterDetailLink link in links)
            {
                if (sb.Length > 0) sb.Append(",");
                sb.Append(link.ChildFieldName);
            }
            return sb.ToString();
        }

        private static object[] GetParentValues(TMasterDetailLink[] links)
        {
            object[] vals = new object[links.Length];
            for (int i = 0; i < links.Length; i++)
            {
                // A parent with no rows leaves its slot null, so that key part is searched as
                // null.
                if (links[i].ParentDataSource.RowCount > 0) vals[i] = links[i].ParentDataSource.GetValue(links[i].ParentField);
            }
            return vals;
        }

        private void FilterRows(TMasterDetailLink[] masterDetailLinks, TSplitLink splitLink)
        {
            // BeginLoadData and EndLoadData wrap the bulk refill. The finally block restores
            // normal loading even if an import throws.
            Table.BeginLoadData();
            try
            {
                Table.Clear();
                DataRowView[] filteredRows = null;

                if (masterDetailLinks.Length > 0)
                {
                    object[] vals = GetParentValues(masterDetailLinks);
                    filteredRows = FilteredView.FindRows(vals);
                }

                if (splitLink != null)
                {
                    // With Position 2 and SplitCount 5, rows 10 to 14 are taken. The loop stops
                    // early when the matched rows, or the whole index view when there are no
                    // master links, run out.
                    int firstParentRow = splitLink.ParentDataSource.Position * splitLink.SplitCount;
                    for (int i = firstParentRow; i < firstParentRow + splitLink.SplitCount; i++)
                    {
                        if (filteredRows != null)
                        {
                            if (i >= filteredRows.Length) break;
                        }
                        else
                        {
                            if (i >= FilteredView.Count) break;
                        }
                        ImportRow(Table, filteredRows, FilteredView, i);
                    }
                }
                else
                {
                    // This branch is reached only when master links exist, because the caller
                    // requires a link, so filteredRows is set here.
                    foreach (DataRowView r in filteredRows) Table.ImportRow(r.Row);
                }
            }
            finally
            {
                Table.EndLoadData();
            }
        }

        private static void ImportRow(DataTable table, DataRowView[] rows, DataView view, int index)
        {
            if (rows != null)
            {
                table.ImportRow(rows[index].Row);
                return;
            }
            else
            {
                table.ImportRow(view[index].Row);
            }
        }

        /// <summary>
        /// Views and the owned clone are released and the fields are nulled. base.Dispose runs even
        /// if a release throws.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            try
            {
                if (disposing)
                {
                    if (FilteredView != null) FilteredView.Dispose();
                    FilteredView = null;
                    if (SortedView != null) SortedView.Dispose();
                    SortedView = null;
                    if (Table != null && OwnsTable) Table.Dispose();
                    Table = null;
                }
            }
            finally
            {
                base.Dispose(disposing);
            }
        }
		#endregion
	}
}
