/*
 * Exposes an ADO.NET DataTable as a VirtualDataTable, where states read rows through MvxSingleton.
 * Filtering copies the matching rows into a new table that this wrapper owns and disposes. An
 * empty filter instead shares the table without owning it. Distinct values come from
 * DataView.ToTable on case-sensitive tables. Otherwise they come from a sorted scan that drops
 * rows whose trimmed key equals the previous one under culture rules. Relations are resolved
 * against the relation table passed in, so copies still find the DataSet relations of the table
 * they came from. Legacy lookups go through a small cache of sorted DataViews under a lock.
 */
using System;
using System.Data;
using System.Collections.Generic;

namespace FlexCel.Report
{
	/// <summary>
	/// Pairs a sorted DataView with the row found by the last search and the keys used for it, so a
	/// repeated lookup with equal keys skips DataView.Find.
	/// </summary>
	internal class TCachedDataView: IDisposable
	{
		internal DataView View;
		internal DataRowView LastRow;
		internal object[] LastKeys;

		internal TCachedDataView(DataView view)
		{
			View = view;
		}

		internal bool SameKeys(object[] KeyValues)
		{
			// With no previous search, the keys never match, so the first lookup always searches.
			if (LastKeys == null)
				return false;
			if (KeyValues == null || LastKeys.Length != KeyValues.Length)
				return false;

			for (int i = 0; i < LastKeys.Length; i++)
			{
				// A null previous key matches only a null new key. Other values are compared with
				// Equals.
				if (LastKeys[i] == null)
				{
					if (KeyValues[i] != null) return false;
				}
				else
				{
					if (!LastKeys[i].Equals(KeyValues[i])) return false;
				}
			}
			return true;
		}

		#region IDisposable Members

		public void Dispose()
		{
			// Setting View to null makes a second Dispose do nothing.
			if (View != null) View.Dispose();
			View = null;
			GC.SuppressFinalize(this);
		}

		#endregion
	}

	internal sealed class TCachedDataViewDictionary: Dictionary<string, TCachedDataView>
	{
		/// <summary>
		/// Cache keys are sort strings, so names that differ only in case share one view.
		/// </summary>
		public TCachedDataViewDictionary(): base(StringComparer.OrdinalIgnoreCase)
		{}
	}

	internal class ProcSymMips : VirtualDataTable
	{
		internal DataTable IsAdded;
		/// <summary>
		/// When true, Dispose also disposes the DataTable, because this wrapper created it.
		/// </summary>
		private readonly bool OwnsData;
		private TCachedDataViewDictionary ViewCache;
		/// <summary>
		/// Used only in GetRelationWith. Filtered and distinct copies pass it on, because the
		/// copies are not part of the DataSet's relations.
		/// </summary>
		internal DataTable Coloring;

		public ProcSymMips(string tableName, VirtualDataTable createdBy, DataTable data, bool ownsData)
			: this(tableName, createdBy, data, ownsData, data)
		{ }

		private readonly object CacheLock = new object();
		public ProcSymMips(string tableName, VirtualDataTable createdBy, DataTable data, bool ownsData, DataTable relationTable)
			: base(tableName, createdBy)
		{
			IsAdded = data;
			OwnsData = ownsData;
			ViewCache = new TCachedDataViewDictionary();
			Coloring = relationTable;
		}
	
		public override System.Globalization.CultureInfo Locale
		{
			get { return IsAdded.Locale; }
		}

		public override VirtualDataTableState CreateState(string sort, TMasterDetailLink[] masterDetailLinks, TSplitLink splitLink)
		{
			return new MvxSingleton(this, IsAdded, sort, masterDetailLinks, splitLink);
		}

		public override int ColumnCount
		{
			get { return IsAdded.Columns.Count; }
		}

		public override int GetColumn(string columnName)
		{
			DataColumn col = IsAdded.Columns[columnName];
			if (col == null) return -1;
			return col.Ordinal;
		}

		public override string GetColumnName(int columnIndex)
		{
			return IsAdded.Columns[columnIndex].ColumnName;
		}

		public override string GetColumnCaption(int columnIndex)
		{
			return IsAdded.Columns[columnIndex].Caption;
		}

		public override VirtualDataTable FilterData(string newDataName, string rowFilter)
		{
			// A missing filter shares the same DataTable. ownsData is false, so disposing this
			// wrapper leaves the shared table alive.
			if (string.IsNullOrEmpty(rowFilter)) //no where, send a reference.
				return new ProcSymMips(newDataName, this, IsAdded, false, Coloring);
				
			DataTable tbl = null;
			try
			{
				using (DataView view = new DataView(IsAdded, rowFilter, string.Empty, DataViewRowState.CurrentRows))
				{
					// Clone copies only the schema. Only the rows the view lets through are
					// imported.
					tbl = IsAdded.Clone();
					tbl.BeginLoadData();
					try
					{
						foreach (DataRowView row in view)
						{
							tbl.ImportRow(row.Row);
						}
					}
					finally
					{
						tbl.EndLoadData();
					}
				}
				return new ProcSymMips(newDataName, this, tbl, true, Coloring);
			}
			catch
			{
				// If building the copy fails, the partly built table is disposed before the
				// exception goes on.
				if (tbl != null) tbl.Dispose();
				throw;
			}
		}

		public override VirtualDataTable GetDistinct(string newDataName, int[] filterFields)
		{
			DataColumn[] cols = GetColumns(IsAdded, filterFields);

			// Case-sensitive tables use the built-in distinct of DataView.ToTable. The scan below
			// compares keys case-insensitively.
			if (IsAdded.CaseSensitive)
			{
				DataTable tbl = null;
				try
				{
					using (DataView view = new DataView(IsAdded))
					{
						string[] colNames = new string[cols.Length];
						for (int i = 0; i < colNames.Length; i++)
						{
							colNames[i] = cols[i].ColumnName;
						}
						tbl = view.ToTable(IsAdded.TableName, true, colNames);
					}
					return new ProcSymMips(newDataName, this, tbl, true, Coloring);
				}
				catch
				{
					if (tbl != null) tbl.Dispose();
					throw;
				}
			}

			string sortString = GetSortString(cols);

			// The group table takes the source's locale and case setting, which KeyValueEquals
			// reads when comparing strings.
			DataTable group = new DataTable();
			try
			{
				group.Locale = IsAdded.Locale;
				group.CaseSensitive = IsAdded.CaseSensitive;
				CreateKeyColumns(cols, group);

				// Sorting by the key columns makes equal keys adjacent, so comparing each row with
				// only the last kept key is enough to drop duplicates.
				using (DataView view = new DataView(IsAdded, string.Empty, sortString, DataViewRowState.CurrentRows))
				{
					object[] lastKeys = null;
					group.BeginLoadData();
					foreach (DataRowView row in view)
					{
						AddDistinctRow(cols, row, group, ref lastKeys);
					}
					group.EndLoadData();
				}
				return new ProcSymMips(newDataName, this, group, true, Coloring);
			}
			catch
			{
				group.Dispose();
				throw;
			}
		}

		private static DataColumn[] GetColumns(DataTable table, int[] columnIndexes)
		{
			DataColumn[] cols = new DataColumn[columnIndexes.Length];
			for (int i=0; i<cols.Length; i++)
				cols[i] = table.Columns[columnIndexes[i]];

			return cols;
		}

		private static string GetSortString(DataColumn[] columns)
		{
			// The column names are joined with commas, for example "Country,City". No columns
			// gives an empty sort.
			if (columns.Length == 0) return string.Empty;
			System.Text.StringBuilder sd = new System.Text.StringBuilder(columns[0].ColumnName);
			for (int i=1; i<columns.Length; i++)
			{
				sd.Append(',');
				sd.Append(columns[i].ColumnName);
			}
			return sd.ToString();
		}

		private static void CreateKeyColumns(DataColumn[] columns, DataTable table)
		{
			DataColumn[] newKeys = new DataColumn[columns.Length];
			bool canBeKey = true;
			for (int i=0; i<columns.Length; i++)
			{
				DataColumn col = columns[i];
				// One column that allows DBNull is enough to leave the table without a primary
				// key.
				if (col.AllowDBNull) canBeKey = false;
				newKeys[i] = new DataColumn(col.ColumnName, col.DataType, string.Empty, col.ColumnMapping);
				table.Columns.Add(newKeys[i]);
			}
			// With these columns as the primary key, LoadDataRow updates a row whose key matches
			// instead of adding a second one. Columns that may hold nulls cannot form a key.
			if (canBeKey) table.PrimaryKey = newKeys;
		}


		private static bool KeyValueEquals(object  value1, object value2, DataTable table)
		{
			// Two DBNull values count as equal, so rows with a null key collapse into one.
			if (value1 == DBNull.Value && value2 == DBNull.Value) return true;
			if (value1 == DBNull.Value || value2 == DBNull.Value) return false;
			if (value1 == null) 
			{
				if (value2 == null) return true;
				return false;
			}
	
			string strFromDb = value1 as string;
			if (strFromDb != null)
			{
				string str = value2 as string;
				if (str != null)
				{
					// Strings are trimmed and compared by culture, ignoring accents, kana type and
					// width. For example, "abc " and "abc" are equal, so only the first row is
					// kept.
					strFromDb = strFromDb.Trim();
					str = str.Trim();

          System.Globalization.CompareOptions coptions = System.Globalization.CompareOptions.IgnoreNonSpace
            | System.Globalization.CompareOptions.IgnoreKanaType
            | System.Globalization.CompareOptions.IgnoreWidth;


          // In the scan's branch the source table is not case-sensitive, so case is always ignored
          // here, and "ABC" matches "abc".
          if (!table.CaseSensitive) coptions |= System.Globalization.CompareOptions.IgnoreCase;
					return table.Locale.CompareInfo.Compare(strFromDb, str, coptions) == 0;
				}
			}

			return value1.Equals(value2);
		}

		private static bool KeysEqual(object[] keys1, object[] keys2, DataTable table)
		{
			for(int i=0; i<keys1.Length; i++)
			{
				if (!KeyValueEquals(keys1[i], keys2[i], table)) return false;
			}

			return true;
		}

		private static void AddDistinctRow(DataColumn[] columns, DataRowView row, DataTable table, ref object[] lastKeys)
		{
			object[] key = new object[columns.Length];
			for (int i=0; i<key.Length; i++)
				key[i] = row[columns[i].ColumnName];

			// The first row always gets added. After that, a row is added only when its key
			// differs from the previous one.
			if (lastKeys != null)
			{
				if (KeysEqual(lastKeys, key, table))
					return;
			}
				
			table.LoadDataRow(key, true);
			lastKeys = key;
		}

		public override TRelation GetRelationWith(VirtualDataTable detailTable)
		{
			VirtualDataTable otherTable = detailTable;
			ProcSymMips db = null;
			// Walks up the CreatedBy chain, so a detail made by another wrapper still finds the
			// DataTable wrapper it came from.
			for (; otherTable != null; otherTable = otherTable.CreatedBy)
			{
				db = otherTable as ProcSymMips;
				if (db != null) break;
			}

			if (db != null && Coloring.ChildRelations != null)
			{
				foreach (System.Data.DataRelation re in Coloring.ChildRelations)
				{
					// Only the first relation whose child is the detail's relation table is used.
					// Its columns are matched by name in each current table, and a missing name
					// gives index -1.
					if (re.ChildTable == db.Coloring)
						return new TRelation(this, db, GetColumnIndexes(re.ParentColumns, this), GetColumnIndexes(re.ChildColumns, db));
				}
			}

			return null;
		}

		private static int[] GetColumnIndexes(System.Data.DataColumn[] columns, ProcSymMips table)
		{
			int[] ret = new int[columns.Length];
			for (int i=0; i<ret.Length; i++)
				ret[i] = table.GetColumn(columns[i].ColumnName);

			return ret;
		}

		public override object Lookup(TLookupFieldDefinition lookupDefinition, object[] keys, string dataName)
		{
			// The legacy flag sends lookups to ModeKindTest. Without it, the base lookup handles
			// them.
			if (FlexCelReport.UseLegacyLookup) return ModeKindTest(lookupDefinition.ResultField, lookupDefinition.OriginalKeyFieldsDefinition, keys);
			return base.Lookup(lookupDefinition, keys, dataName);
		}

		public object ModeKindTest(int resultField, string keyFields, object[] keys)
		{
			lock (CacheLock)
				{
					TCachedDataView view;

					if (!ViewCache.TryGetValue(keyFields, out view))
					{
						// When more than 10 views are cached, all of them are dropped before the
						// new one is added, so the cache holds at most 11 views.
						if (ViewCache.Count > 10) ViewCache.Clear();
						view =
							new TCachedDataView(new DataView(IsAdded, String.Empty, keyFields,
								DataViewRowState.CurrentRows));
						ViewCache.Add(keyFields, view);
					}

					bool soFar = view.SameKeys(keys);
					if (soFar)
					{
						return view.LastRow.Row[resultField];
					}

					// DataView.Find needs one key value per sort column in keyFields, in that
					// order. When nothing is found, the result is null and the last-row cache
					// stays as it was.
					int idx = view.View.Find(keys);
					if (idx < 0) return null;

					view.LastRow = view.View[idx];
					// Keeps a reference to the caller's array, so the next SameKeys check compares
					// against its current contents.
					view.LastKeys = keys;
					return view.LastRow.Row[resultField];
				}
		}

		protected override void Dispose(bool disposing)
		{
			try
			{
				if (disposing)
				{
					// The DataTable is disposed only if this wrapper owns it. Shared tables are
					// left to their owner.
					if (OwnsData && IsAdded != null) IsAdded.Dispose();
					IsAdded = null;

					if (ViewCache != null)
					{
						foreach (TCachedDataView view in ViewCache.Values)
						{
							view.Dispose();
						}
						ViewCache = null;
					}
				}
			}
			finally
			{
				// The base dispose runs even if disposing the table or views throws.
				base.Dispose(disposing);
			}
		}

	}
}
