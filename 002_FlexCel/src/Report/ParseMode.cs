/*
 * Exposes a DataTable to the report engine as a virtual table state whose visible rows follow the
 * current master record. When master-detail or split links exist, the constructor builds a view of
 * the source sorted by the child fields plus an empty clone, and each MoveMasterRecord call
 * refills that clone with the matching rows or the current split chunk. Values are read through a
 * second view over the visible table, ordered by the sort string.
 */
namespace FlexCel.Report {
	internal class ParseMode: VirtualDataTableState {
		private System.Data.DataView fullView;
		private System.Data.DataTable filteredTable;
		private System.Data.DataView sortedView;
		private bool ownsTable;

		public ParseMode(VirtualDataTable tableData, System.Data.DataTable table, string sort, TMasterDetailLink[] masterDetailLinks, TSplitLink splitLink)
			: base(tableData)
		{
			if ((masterDetailLinks.Length > 0) || (splitLink != null))
			{
				// Sort keys follow the link order, so FindRows can match the parent values
				// positionally.
				fullView = new System.Data.DataView(table, string.Empty, GetSortString(masterDetailLinks), System.Data.DataViewRowState.CurrentRows);

				// Clone copies only the schema; FilterData imports the rows later.
				filteredTable = table.Clone();
				ownsTable = true;
			}
			else
			{
				filteredTable = table;
			}
			// GetValue indexes this view, so row numbers follow the sort order, not the table's
			// insertion order.
			sortedView = new System.Data.DataView(filteredTable);
			sortedView.Sort = sort;
		}

		public override int RowCount
		{
			get { return filteredTable.Rows.Count; }
		}

		public override object GetValue(int column)
		{
			return sortedView[Position].Row[column];
		}

		public override object GetValue(int row, int column)
		{
			return sortedView[row].Row[column];
		}

		/// <summary>
		/// No cursor state is kept here; GetValue(column) reads at the inherited Position.
		/// </summary>
		public override void MoveFirst()
		{
		}

		public override void MoveNext()
		{
		}

		public override void MoveMasterRecord(TMasterDetailLink[] masterDetailLinks, TSplitLink splitLink)
		{
			if ((masterDetailLinks.Length > 0) || (splitLink != null))
			{
				FilterData(masterDetailLinks, splitLink);
			}
		}

		public override int FilteredRowCount(TMasterDetailLink[] masterDetailLinks)
		{
			// Without master links, the split case counts every source row through fullView.
			if (masterDetailLinks.Length <= 0) return fullView == null ? filteredTable.Rows.Count : fullView.Count;
			object[] filterValues = GetFilterValues(masterDetailLinks);

			return fullView.FindRows(filterValues).Length;
		}

		private static string GetSortString(TMasterDetailLink[] masterDetailLinks)
		{
			System.Text.StringBuilder sb = new System.Text.StringBuilder();

			foreach (TMasterDetailLink link in masterDetailLinks)
			{
				if (sb.Length > 0) { sb.Append(","); }
				sb.Append(link.ChildFieldName);
			}

			return sb.ToString();
		}

		private static object[] GetFilterValues(TMasterDetailLink[] masterDetailLinks)
		{
			object[] filterValues = new object[masterDetailLinks.Length];
			for (int i = 0; i < masterDetailLinks.Length; i++)
			{
				// A parent with no rows leaves its key slot null.
				if (masterDetailLinks[i].ParentDataSource.RowCount > 0)
				{
					filterValues[i] = masterDetailLinks[i].ParentDataSource.GetValue(masterDetailLinks[i].ParentField);
				}
			}

			return filterValues;
		}

		private void FilterData(TMasterDetailLink[] masterDetailLinks, TSplitLink splitLink)
		{
			// Clearing first drops the previous master record's rows.
			filteredTable.Clear();
			System.Data.DataRowView[] rows = null;
			if (masterDetailLinks.Length > 0)
			{
                object[] filterValues = GetFilterValues(masterDetailLinks);
                rows = fullView.FindRows(filterValues);
			}

            if (splitLink != null)
			{
                // Example: parent Position 2 with SplitCount 5 imports rows 10 to 14, stopping
                // early when the source runs out.
                int startRow = splitLink.ParentDataSource.Position * splitLink.SplitCount;
				for (int i = startRow; i < startRow + splitLink.SplitCount; i++)
				{
					if (rows != null)
					{
						if (i >= rows.Length) return;
					}
					else
					{
						if (i >= fullView.Count) return;
					}

					ImportRowAt(filteredTable, rows, fullView, i);
				}
			}
			else
			{
 				foreach (System.Data.DataRowView row in rows)
				{
					filteredTable.ImportRow(row.Row);
				}
			}
		}

        private static void ImportRowAt(System.Data.DataTable destination, System.Data.DataRowView[] rows, System.Data.DataView view, int index)
		{
 			if (rows != null)
			{
                destination.ImportRow(rows[index].Row);
                return;
			}

            destination.ImportRow(view[index].Row);
		}

		#region IDisposable Members

		protected override void Dispose(bool disposing)
		{
			try
			{
				if (disposing)
				{
					if (fullView != null) { fullView.Dispose(); }
					fullView = null;
					if (sortedView != null) { sortedView.Dispose(); }
					sortedView = null;
					// Without links the table belongs to the caller, so it is disposed only when
					// it was cloned here.
					if (filteredTable != null && ownsTable)
					{
						filteredTable.Dispose();
					}
					filteredTable = null;
				}
			}
			finally
			{
				base.Dispose(disposing);
			}
		}

		#endregion
	}
} //namespace
