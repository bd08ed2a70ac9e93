/*
 * Serves rows of a DataTable to a report as a cursor state, filtered to the current master record
 * and split slice when links exist. With links, FilterView keeps the source sorted by the child
 * key fields so that FindRows can locate matches. MoveMasterRecord then refills FilteredTable, an
 * empty clone owned by this state, with those matches. Without links, FilteredTable is the source
 * table itself. SortedView applies the report sort over FilteredTable, and GetValue reads the row
 * at Position through it.
 */
namespace FlexCel.Report
{
	#region Using directives

	using System;
	using System.Data;
	using System.Xml.XPath;
	using System.Xml.Xsl;
	using FlexCel.Core;
    using FlexCel.XlsAdapter;
	#endregion

	internal class ServiceImage : VirtualDataTableState
	{

		private DataView FilterView;
		private DataTable FilteredTable;
		private DataView SortedView;
		private bool OwnsTable;


		public ServiceImage(VirtualDataTable createdBy, DataTable table, string sort, TMasterDetailLink[] masterDetailLinks, TSplitLink splitLink):base(createdBy)
		{
			if (masterDetailLinks.Length > 0 || splitLink != null)
			{
				// Sorting by the child fields in link order is what lets FindRows take the key
				// that GetMasterKey builds in the same order.
				FilterView = new DataView(table, string.Empty, GetSortString(masterDetailLinks), DataViewRowState.CurrentRows);

				// Clone copies the columns but no rows; rows arrive only when MoveMasterRecord
				// filters.
				FilteredTable = table.Clone();
				OwnsTable = true;
			}
			else
			{
				FilteredTable = table;
			}

			// FilterRows clears and refills this same table, so the view picks up each new set of
			// rows without being rebuilt.
			SortedView = new DataView(FilteredTable);
			SortedView.Sort = sort;
		}

		#region VirtualDataTableState Members

		public override int RowCount
		{
            get{return FilteredTable.Rows.Count;}
		}

		public override object GetValue(int column)
		{
			return SortedView[Position].Row[column];
		}

		public override void MoveFirst()
		{
			//will not run for left joins but that's ok, as we are just filtering, so it is not necessary to do anything here.
		}

		public override void MoveNext()
		{
			//will not run for left joins but that's ok, as we are just filtering, so it is not necessary to do anything here.
		}

		public override void MoveToRecord(int recordNumber)
		{
			//Will not run as a master record
		}

		public override void MoveMasterRecord(TMasterDetailLink[] masterDetailLinks, TSplitLink splitLink)
		{
			if (masterDetailLinks.Length > 0 || splitLink != null) FilterRows(masterDetailLinks, splitLink);
		}

		public override int FilteredRowCount(TMasterDetailLink[] masterDetailLinks)
		{
            // Without master links this counts the whole source. With links it counts the source
            // rows matching the current master key, not just the current split slice.
            if (masterDetailLinks.Length <= 0) return FilterView == null ? FilteredTable.Rows.Count : FilterView.Count;

            object[] key = GetMasterKey(masterDetailLinks);
            return FilterView.FindRows(key).Length;
		}

		#endregion

		#region Auxiliary

		private static string GetSortString(TMasterDetailLink[] links)
		{
            System.Text.StringBuilder result = new System.Text.StringBuilder();
            foreach(TMasterDetailLink l in links)
            {
                if (result.Length > 0) result.Append(",");
                result.Append(l.ChildFieldName);
            }
            return result.ToString();
		}

        private static object[] GetMasterKey(TMasterDetailLink[] links)
        {
            object[] key = new object[links.Length];
            for (int i = 0; i < links.Length; i++)
            {
                // A parent with no rows leaves its key slot null.
                if (links[i].ParentDataSource.RowCount > 0) key[i] = links[i].ParentDataSource.GetValue(links[i].ParentField);
            }
            return key;
        }
		private void FilterRows(TMasterDetailLink[] masterDetailLinks, TSplitLink splitLink)
		{
			FilteredTable.Clear();
            DataRowView[] rows = null;
            if (masterDetailLinks.Length > 0)
            {
                object[] key = GetMasterKey(masterDetailLinks);
                rows = FilterView.FindRows(key);
            }

			if (splitLink != null)
			{

				// For SplitCount 10 and parent Position 2, rows 20 to 29 are imported, stopping
				// early when the matches or the whole FilterView run out.
				int first = splitLink.ParentDataSource.Position * splitLink.SplitCount;
				for(int i = first; i < first + splitLink.SplitCount; i++)
				{
                    if (rows != null)
                    {
                        if (i >= rows.Length) return;
                    }
                    else if (i >= FilterView.Count) return;
  
                    ImportRow(FilteredTable, rows, FilterView, i);
				}
			}
			else
			{
                foreach (DataRowView r in rows) FilteredTable.ImportRow(r.Row);
			}
		}

        private static void ImportRow(DataTable target, DataRowView[] rows, DataView view, int index)
        {
            if (rows != null)
            {
                target.ImportRow(rows[index].Row);
            }
            else
            {
                target.ImportRow(view[index].Row);
            }
        }

		#endregion

		protected override void Dispose(bool disposing)
		{
            try
            {
                if (disposing)
                {
                    if (FilterView != null) FilterView.Dispose();
                    FilterView = null;

                    if (SortedView != null) SortedView.Dispose();
                    SortedView = null;

                    // Only a table cloned here is disposed; a source table passed in is left to
                    // its owner.
                    if (FilteredTable != null && OwnsTable) FilteredTable.Dispose();
                    FilteredTable = null;
                }
            }
            finally
            {
                base.Dispose(disposing);
            }
		}

    }

}
