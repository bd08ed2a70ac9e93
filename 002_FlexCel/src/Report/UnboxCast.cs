/*
 * Serves rows of a DataTable through a view sorted by the Sort expression. With no master-detail
 * links and no split link, it reads the source table directly. Otherwise View orders the source by
 * the child key fields, and DataSource starts as an empty clone. Each MoveMasterRecord refills the
 * clone with the rows that match the current master's keys, limited to the current split chunk
 * when one is given. The clone is owned and disposed here, while a source table passed in directly
 * is not.
 */
using System;
using System.Text;
using System.Data;
using FlexCel.Core;
#pragma warning disable 1591

namespace FlexCel.Report
{
	/// <summary>
	/// An state of a <see cref="VirtualDataTable"/> built from a DataView.
	/// </summary>
	internal class UnboxCast: VirtualDataTableState
	{
		private DataView View;
		private DataTable DataSource;
		private DataView SortedView;
		private bool OwnsDataTable;

		public UnboxCast(VirtualDataTable Owner, DataTable Source, string Sort, TMasterDetailLink[] Params, TSplitLink SplitLink): base(Owner)
		{
			if (Params.Length > 0 || SplitLink != null)
			{
				// Sorting on the child field names, joined by commas in link order, lets FindRows
				// look rows up by key values given in that same order.
				View = new DataView(Source, string.Empty, SafeConvert(Params),
					DataViewRowState.CurrentRows);
				// Clone copies only the schema, so the table stays empty until GenerateFilter
				// fills it.
				DataSource = Source.Clone();
				OwnsDataTable = true;
			}
			else
			{
				DataSource = Source;
			}

			SortedView = new DataView(DataSource) {Sort = Sort};
		}


		public override int RowCount
		{
			get { return DataSource.Rows.Count; }
		}

		public override object GetValue(int Col)
		{
			return SortedView[Position].Row[Col];
		}

		public override object GetValue(int Row, int Col)
		{
			return SortedView[Row].Row[Col];
		}

		public override void MoveFirst()
		{
		}

		public override void MoveNext()
		{
		}

		public override void MoveMasterRecord(TMasterDetailLink[] Params, TSplitLink SplitLink)
		{
			if (Params.Length > 0 || SplitLink != null)
			{
				GenerateFilter(Params, SplitLink);
			}
		}

		public override int FilteredRowCount(TMasterDetailLink[] Params)
		{
			// With links, it counts the rows matching the current master keys without filling the
			// table.
			if (Params.Length <= 0) return View == null ? DataSource.Rows.Count : View.Count;
			object[] keys = GetKeyValues(Params);
			return View.FindRows(keys).Length;
		}

		private static string SafeConvert(TMasterDetailLink[] MasterDetail)
		{
			StringBuilder Sb = new StringBuilder();
			foreach (TMasterDetailLink Md in MasterDetail)
			{
				if (Sb.Length > 0) Sb.Append(",");
				Sb.Append(Md.ChildFieldName);
			}

			return Sb.ToString();
		}

		private static object[] GetKeyValues(TMasterDetailLink[] MasterDetail)
		{
			object[] keys = new object[MasterDetail.Length];
			for (int i = 0; i < MasterDetail.Length; i++)
			{
                // When a parent has no rows, its key stays null.
                if (MasterDetail[i].ParentDataSource.RowCount > 0) keys[i] = MasterDetail[i].ParentDataSource.GetValue(MasterDetail[i].ParentField);
			}
			return keys;
		}

		private void GenerateFilter(TMasterDetailLink[] Params, TSplitLink SplitLink)
		{
			DataSource.BeginLoadData();
			try
			{
				DataSource.Clear();
				DataRowView[] foundRows = null;
				if (Params.Length > 0)
				{
					object[] keys = GetKeyValues(Params);
					foundRows = View.FindRows(keys);
				}

				if (SplitLink != null)
				{
					// Split chunks are consecutive: with SplitCount 3 and parent position 2, rows
					// 6 to 8 are imported, stopping early at the end of the matches or of the
					// view.
					int firstSplit = SplitLink.ParentDataSource.Position * SplitLink.SplitCount;
					for (int j = firstSplit; j < firstSplit + SplitLink.SplitCount; j++)
					{
						if (foundRows != null)
						{
							if (j >= foundRows.Length) break;
						}
						else
						{
							if (j >= View.Count) break;
						}
						FillType(DataSource, foundRows, View, j);
					}
				}
				else
				{
					// ReSharper disable once PossibleNullReferenceException
					foreach (DataRowView row in foundRows) DataSource.ImportRow(row.Row);
				}
			}
			finally
			{
				// EndLoadData runs even when an import throws, so the table leaves load mode.
				DataSource.EndLoadData();
			}
		}

		private static void FillType(DataTable DataSource, DataRowView[] FoundRows, DataView View, int Split)
		{
			if (FoundRows != null) DataSource.ImportRow(FoundRows[Split].Row); else DataSource.ImportRow(View[Split].Row);
		}

		#region IDisposable Members

		protected override void Dispose(bool Alsosetlayout)
		{
			try
			{
				if (Alsosetlayout)
				{
					if (View != null) View.Dispose();
					View = null;
					if (SortedView != null) SortedView.Dispose();
					SortedView = null;
					if (DataSource != null && OwnsDataTable) DataSource.Dispose();
					DataSource = null;
				}
			}
			finally
			{
				base.Dispose(Alsosetlayout);	
			}
		}
		#endregion
	}
}
