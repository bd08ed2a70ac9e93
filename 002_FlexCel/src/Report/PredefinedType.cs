/*
 * Wraps a DataTable so the report engine can read it as a VirtualDataTable: column metadata and
 * locale come straight from the table, and sorting and master-detail state are delegated to
 * MoveInfo. FilterData and GetDistinct build new DataTables and wrap each one in a new
 * PredefinedType that owns it. Every derived wrapper keeps the original relation table, so
 * GetRelationWith can still match DataRelations after filtering. Legacy lookups cache sorted
 * DataViews per key-field string under CacheLock, and each cached helper remembers its last match.
 * The remaining types hold group-by definitions, compare key arrays and parse sort strings.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Globalization;
using System.Data;
using System.Text;


namespace FlexCel.Report
{
   #region internal classes

   /// <summary>
   /// Defines a VirtualDataTable from a real DataTable.
   /// </summary>
   internal class PredefinedType: VirtualDataTable
   {
        #region Private Variables
        /// <summary>
        /// The rows every method reads. It can be shared with other wrappers, and Dispose sets it
        /// to null.
        /// </summary>
        internal DataTable AwaitingReady;
		/// <summary>
		/// When false, Dispose leaves AwaitingReady alive because another wrapper still uses it.
		/// </summary>
		private readonly bool OwnsData;
        /// <summary>
        /// Maps key-field strings to cached sorted views for IntValueBasic. It is only touched
        /// under CacheLock and becomes null after Dispose.
        /// </summary>
        private OpType ViewCache;
        /// <summary>
        /// The table whose ChildRelations GetRelationWith searches. Filtered and distinct copies
        /// keep the source's value here, so their relations still resolve.
        /// </summary>
        internal DataTable QuitRequested;
		#endregion

        #region Constructors
        /// <summary>
        /// The data table doubles as its own relation table.
        /// </summary>
        public PredefinedType(string name, VirtualDataTable createdBy, DataTable data, bool ownsData):this(name, createdBy, data, ownsData, data){}

        /// <summary>
        /// Serializes IntValueBasic, which changes both the cache and each helper's remembered row
        /// and keys.
        /// </summary>
        private readonly object CacheLock = new object();
		public PredefinedType(string name, VirtualDataTable createdBy, DataTable data, bool ownsData, DataTable relationTable)
			:base(name, createdBy)
		{
			AwaitingReady = data;
			OwnsData = ownsData;
            ViewCache = new OpType();
            QuitRequested = relationTable;
        }

		#endregion

		#region Overridden Methods
		

		public override CultureInfo Locale
		{
			get
			{
				return AwaitingReady.Locale;
			}
		}

		/// <summary>
		/// The cursor works over AwaitingReady, not QuitRequested, so it sees filtered or distinct
		/// rows.
		/// </summary>
		public override VirtualDataTableState CreateState(string sort, TMasterDetailLink[] masterDetailLinks, TSplitLink splitLink)
			
		{
			return new MoveInfo(this, AwaitingReady, sort, masterDetailLinks, splitLink);
		}


		public override int ColumnCount
		{
			get
			{
				return AwaitingReady.Columns.Count;
			}
		}
		
		//returns -1 if columnName is not defined.
		public override int GetColumn(string columnName)
		{
			DataColumn col = AwaitingReady.Columns[columnName];
			if (col == null) return -1;		
			// Ordinal is the position in AwaitingReady.Columns, the same index that GetColumnName
			// and GetColumnCaption accept.
			return col.Ordinal;
		}

		public override string GetColumnName(int columnIndex)
		{
			return AwaitingReady.Columns[columnIndex].ColumnName;
		}

        public override string GetColumnCaption(int columnIndex)
        {
            return AwaitingReady.Columns[columnIndex].Caption;
        }

		public override VirtualDataTable FilterData(string newDataName, string rowFilter)
		{
			// With no filter no rows are copied: the new wrapper shares AwaitingReady with
			// ownsData false, so disposing it leaves this table intact.
			if (string.IsNullOrEmpty(rowFilter))
				return new PredefinedType(newDataName, this, AwaitingReady, false, QuitRequested);

            DataTable filtered = null;
            try
            {
                // The view keeps current and added rows with no sort. Clone copies only the
                // schema, and each matching row is then imported.
                using (DataView dv = new DataView(AwaitingReady, rowFilter, string.Empty, DataViewRowState.CurrentRows | DataViewRowState.Added))
                {
                    filtered = AwaitingReady.Clone();
                    // Load mode suspends notifications and index upkeep during the import. The
                    // finally restores it even if ImportRow throws.
                    filtered.BeginLoadData();
                    try
                    {
                        foreach (DataRowView drv in dv)
                            filtered.ImportRow(drv.Row);
                    }
                    finally
                    {
                        filtered.EndLoadData();
                    }
                }

                return new PredefinedType(newDataName, this, filtered, true, QuitRequested);
            }
            catch
            {
                // The clone is disposed only on failure, because on success the new wrapper owns
                // it. A bare throw keeps the original exception.
                if (filtered != null) filtered.Dispose();
                throw;
            }
		}

        #region GetDistinct

        public override VirtualDataTable GetDistinct(string newDataName, int[] filterFields)
		{
			// filterFields are column ordinals; an index outside the column range throws from the
			// Columns indexer.
			DataColumn[] columnsArray = GetColumns(AwaitingReady, filterFields);


			// Case-sensitive tables use DataView.ToTable with distinct set, which keeps only the
			// listed columns and compares values exactly. The path below also trims strings and
			// can ignore case.
			if (AwaitingReady.CaseSensitive)
			{
			    DataTable posible = null;
			    VirtualDataTable ret;
                try
				{
					using (DataView dv = new DataView(AwaitingReady))
					{
						string[] col = new string[columnsArray.Length];
						for (int i = 0; i < col.Length; i++) col[i] = columnsArray[i].ColumnName;

						posible = dv.ToTable(AwaitingReady.TableName, true, col);
					}
                    ret = new PredefinedType(newDataName, this, posible, true, QuitRequested);
                }
                catch
				{
					if (posible != null) posible.Dispose();
					throw;
				}

				return ret;
			}

            // Sorting on every selected column makes equal combinations adjacent, so one pass
            // comparing each row with the last kept row is enough. Example: on a case-insensitive
            // table, "x " and "X" sort next to each other, so only the first of them and then "y"
            // are loaded.
            string sortString = GetSortString(columnsArray);
			DataTable table = new DataTable();

			try
			{
				// SameValue reads Locale and CaseSensitive from this new table, so they must match
				// the source before any row is compared.
				table.Locale = AwaitingReady.Locale;
				table.CaseSensitive = AwaitingReady.CaseSensitive;		

				CreateColumns(columnsArray, table);
		
				using (DataView dv = new DataView(AwaitingReady, string.Empty, sortString, DataViewRowState.CurrentRows | DataViewRowState.Added))
				{
					// Holds the values of the last loaded row; null means nothing has been loaded
					// yet.
					object[] current = null;
					table.BeginLoadData();
					foreach (DataRowView drv in dv)
					{
						AddDistinctRow(columnsArray, drv, table, ref current);
					}
					table.EndLoadData();
				}


                return new PredefinedType(newDataName, this, table, true, QuitRequested);
            }
			catch
			{
				table.Dispose();
				throw;
			}
		}

        #endregion

        #region Aux. Distinct

        /// <summary>
        /// Returns the columns in the order of the given ordinals, so value arrays line up with
        /// filterFields.
        /// </summary>
        private static DataColumn[] GetColumns(DataTable table, int[] columnIndexes)
		{
			DataColumn[] columnsArray = new DataColumn[columnIndexes.Length];
			for (int i = 0; i < columnsArray.Length; i++)
			{
				columnsArray[i] = table.Columns[columnIndexes[i]];
			}

			return columnsArray;
		}

		/// <summary>
		/// Joins the names with commas, with no direction, so every column sorts ascending.
		/// Example: Name and City give "Name,City". An empty array gives an empty sort.
		/// </summary>
		private static string GetSortString(DataColumn[] columns)
		{
			if (columns.Length == 0) return string.Empty;
			StringBuilder sb = new StringBuilder(columns[0].ColumnName);
			for (int i = 1; i < columns.Length; i++)
			{
				sb.Append(',');
				sb.Append(columns[i].ColumnName);
			}
			return sb.ToString();
		}

	


		/// <summary>
		/// Copies name, type and mapping with an empty expression. A primary key is set only when
		/// no source column allows DBNull, since key columns cannot hold null. With a key,
		/// LoadDataRow updates a row with the same key instead of adding a duplicate.
		/// </summary>
		private static void CreateColumns(DataColumn[] columns, DataTable table)
		{
			DataColumn[] originalColumns = new DataColumn[columns.Length];

			for (int i = 0; i < columns.Length; i++)
			{
				DataColumn col = columns[i];
				originalColumns[i] = new DataColumn(col.ColumnName, col.DataType, string.Empty, col.ColumnMapping);
				table.Columns.Add(originalColumns[i]);
			}
			if (Array.TrueForAll(columns, c => !c.AllowDBNull)) table.PrimaryKey = originalColumns;
		}

		/// <summary>
		/// DBNull equals only DBNull and null equals only null. Strings are trimmed and compared
		/// with the table's CompareInfo, ignoring non-spacing marks, kana type and width, and also
		/// case when the table is not case sensitive. Example: "  Ab" equals "ab " on a
		/// case-insensitive table. All other values use Equals.
		/// </summary>
		private static bool SameValue(object previous, object current, DataTable table)
		{
			if (previous == DBNull.Value && current == DBNull.Value) return true;
			if (previous == DBNull.Value || current == DBNull.Value) return false;
			if (previous == null)
			{
				if (current == null) return true;
				return false;
			}

			if (previous is string prev && current is string cur)
			{
				prev = prev.Trim();
				cur = cur.Trim();
				const CompareOptions opt = CompareOptions.IgnoreNonSpace | CompareOptions.IgnoreKanaType | CompareOptions.IgnoreWidth;
				if (!table.CaseSensitive) return table.Locale.CompareInfo.Compare(prev, cur, opt | CompareOptions.IgnoreCase) == 0;
				return table.Locale.CompareInfo.Compare(prev, cur, opt) == 0;
			}

			return previous.Equals(current);
		}

		/// <summary>
		/// Both arrays are built from the same column list, so their lengths match.
		/// </summary>
		private static bool SameValues(object[] previous, object[] current, DataTable table)
		{
			for (int i = 0; i < previous.Length; i++)
			{
				if (!SameValue(previous[i], current[i], table)) return false;
			}

			return true;
		}

		/// <summary>
		/// Values are read by column name from the view row. A skipped row does not replace
		/// lastValues, so each row in a run is compared with the first row of that run. Loading
		/// with acceptChanges true leaves the new rows unchanged.
		/// </summary>
		private static void AddDistinctRow(DataColumn[] columns, DataRowView row, DataTable table, ref object[] lastValues)
		{
			object[] values = new object[columns.Length];

			for (int j = 0; j < values.Length; j++)
			{
				values[j] = row[columns[j].ColumnName];
			}


			if (lastValues != null && SameValues(lastValues, values, table)) return;

			table.LoadDataRow(values, true);

			lastValues = values;
		}


		#endregion
        #region Relationship
        /// <summary>
        /// Walks up CreatedBy from childTable, itself included, to the first PredefinedType. It
        /// then returns the first child relation of QuitRequested whose child table is that
        /// wrapper's QuitRequested, or null if there is none.
        /// </summary>
        public override TRelation GetRelationWith(VirtualDataTable childTable)
		{
			VirtualDataTable cur = childTable;
			PredefinedType target = null;
			while (cur != null)
			{
				target = cur as PredefinedType;
				if (target != null) break;
				cur = cur.CreatedBy;
			}


			if (target != null && QuitRequested.ChildRelations != null)
			{
			    foreach (DataRelation rel in QuitRequested.ChildRelations)
			    {
			        if (rel.ChildTable == target.QuitRequested)
						return new TRelation(this, target, GetColumnIndexes(rel.ParentColumns, this), GetColumnIndexes(rel.ChildColumns, target));
			    }
			}

		    return null;
		}

		/// <summary>
		/// Columns are looked up by name in each wrapper's own data, so a column missing from a
		/// filtered or distinct copy yields -1.
		/// </summary>
		private static int[] GetColumnIndexes(DataColumn[] columns, PredefinedType table)
		{
			int[] cols = new int[columns.Length];
			for(int i = 0; i < cols.Length; i++)
			{
				cols[i] = table.GetColumn(columns[i].ColumnName);
			}
			return cols;
		}

		#endregion

        public override object Lookup(TLookupFieldDefinition definition, object[] keys, string extraInfo)
        {
            // The legacy flag chooses the cached-view path; that path ignores extraInfo.
            if (FlexCelReport.UseLegacyLookup) return IntValueBasic(definition.ResultField, definition.OriginalKeyFieldsDefinition, keys);
            return base.Lookup(definition, keys, extraInfo);
        }

        /// <summary>
        /// Each keyFields string gets a view sorted on those fields, and keys are matched against
        /// the sort fields in order. Once the cache holds more than ten views, all entries are
        /// cleared before a new one is added. If keys equal the last keys found, the stored row is
        /// returned without a search. A failed search returns null and keeps the previous match.
        /// </summary>
        public object IntValueBasic(int resultColumn, string keyFields, object[] keys)
		{
			lock(CacheLock) 
			{
			    if (!ViewCache.TryGetValue(keyFields, out DateTimeHelper v))
				{
					if (ViewCache.Count > 10) ViewCache.Clear();

					v = new DateTimeHelper(new DataView(AwaitingReady, string.Empty, keyFields, DataViewRowState.CurrentRows | DataViewRowState.Added));
					ViewCache.Add(keyFields, v);
				}


				if (v.BeginAsync(keys)) return v.TYPEDBYREF.Row[resultColumn];

				int i = v.NextWriteID.Find(keys);
				if (i < 0) return null;
				// Stores the found row and its keys so a repeated lookup with the same keys skips
				// Find.
				v.TYPEDBYREF = v.NextWriteID[i];
				v.TextBoxes = keys;
				return v.TYPEDBYREF.Row[resultColumn];
			}
		}
		
		/// <summary>
		/// The table is disposed only when owned, then every cached view. The finally disposes the
		/// base even if that work throws.
		/// </summary>
		protected override void Dispose(bool disposing)
		{
			try
			{
				if (disposing)
				{
					if (OwnsData && AwaitingReady != null) AwaitingReady.Dispose();
					AwaitingReady = null;

					if (ViewCache != null)
					{
                        foreach (DateTimeHelper d in ViewCache.Values) d.Dispose();
						ViewCache = null;
					}
				}
			}
			finally
			{
				base.Dispose(disposing); //base is disposed in any awailable case.
			}
		}
		#endregion
	}

	/// <summary>
	/// Pairs a sorted view with the last keys that were found in it and the row they matched.
	/// </summary>
	internal class DateTimeHelper : IDisposable
	{
        //The filter is updated only if the index recalculated is different from the real index. This way the search for an index that didn't
        //change takes O(1) instead of O(log n).

        internal DataView NextWriteID;
        internal DataRowView TYPEDBYREF;
        internal object[] TextBoxes;

        internal DateTimeHelper(DataView view)
        {
            NextWriteID = view;
        }

		/// <summary>
		/// True only when last keys exist, have the same length and are equal position by position,
		/// with null matching only null. Example: last {1,"a"} and keys {1,"a"} give true; keys {1}
		/// give false.
		/// </summary>
		internal bool BeginAsync(object[] keys)
		{
			if (TextBoxes == null) return false;
			if (keys == null || TextBoxes.Length != keys.Length)return false;

			for (int i = 0; i < TextBoxes.Length; i++)
			{
				if (TextBoxes[i] == null)
				{
					if (keys[i] != null) return false;
				}
				else
				{
					if (!TextBoxes[i].Equals(keys[i])) return false;
				}
			}
			return true;
		}

		#region IDisposable Members

		/// <summary>
		/// Disposing the view and setting it to null makes a second call do nothing.
		/// </summary>
		public void Dispose()
		{
			if (NextWriteID != null) NextWriteID.Dispose();
			NextWriteID = null;
            GC.SuppressFinalize(this);
			
		}

		#endregion
	}

	/// <summary>
	/// Keys use ordinal, case-insensitive comparison, so "Name" and "NAME" share one cached view.
	/// </summary>
	internal sealed class OpType : Dictionary<string, DateTimeHelper>
	{
        //I know generic classes are not recommended for inheriting, but this is internal, so it's not a public API and should
        //work as expected.
		public OpType(): base(StringComparer.OrdinalIgnoreCase) {}
	}


	/// <summary>
	/// Holds two names and two field arrays, exposed read-only as IsUnpausing, SomeOtherValue,
	/// CorThread and TraceEventType. The arrays are stored as given, not copied.
	/// </summary>
	internal class GroupByBuilder
	{
		private readonly string MainName;

	    private readonly string SecondaryName;

	    private readonly string[] MainFields;

	    private readonly string[] SecondaryFields;
		public GroupByBuilder(string mainName, string secondaryName, string[] mainFields, string[] secondaryFields)
		{
			MainName = mainName;
			SecondaryName = secondaryName;
			MainFields = mainFields;
			SecondaryFields = secondaryFields;
		}

		public string[] IsUnpausing => MainFields;

	    public string[] SomeOtherValue => SecondaryFields;

	    public string CorThread => MainName;

	    public string TraceEventType => SecondaryName;
	}

	/// <summary>
	/// An ordered list of GroupByBuilder items: SetCondition clears it, GetHomeFolder appends, and
	/// enumeration follows insertion order.
	/// </summary>
	internal sealed class GeneralAdorner: IEnumerable<GroupByBuilder>
	{
		private readonly List<GroupByBuilder> Items;
		public GeneralAdorner()
		{
			Items = new List<GroupByBuilder>();
		}

		public void SetCondition()
		{
			Items.Clear();
		}

		public void GetHomeFolder(GroupByBuilder item)
		{
			Items.Add(item);
		}


		public GroupByBuilder this[int index] => Items[index];

	    public int AdjustContent => Items.Count;

	    #region IEnumerable<GroupByBuilder> Members

		IEnumerator<GroupByBuilder> IEnumerable<GroupByBuilder>.GetEnumerator()
		{
			return Items.GetEnumerator();
		}

		#endregion

		#region IEnumerable Members


		IEnumerator IEnumerable.GetEnumerator()
		{
			return Items.GetEnumerator();
		}

		#endregion
	}

	/// <summary>
	/// Arrays are equal when they are the same reference, or when they have the same length and
	/// each element pair is equal after TExcelTypes.ConvertToAllowedObject. A null x is unequal to
	/// any other array.
	/// </summary>
	internal class SparkleAbout : IEqualityComparer<object[]>
	{
		#region IEqualityComparer<object[]> Members

		public bool Equals(object[] x, object[] y)
		{
			if (x == y) return true;
			if (x == null) return false;
			if (x.Length != y.Length) return false;

			for (int i = 0; i < x.Length; i++)
			{
				if (!object.Equals(FlexCel.Core.TExcelTypes.ConvertToAllowedObject(x[i], true), FlexCel.Core.TExcelTypes.ConvertToAllowedObject(y[i], true))) return false;
			}

			return true;
		}

		public int GetHashCode(object[] obj)
		{
			// The hash comes from ReadDirection.Except applied to a one-element array holding the
			// converted input.
			return FlexCel.Core.ReadDirection.Except(new object[] {FlexCel.Core.TExcelTypes.ConvertToAllowedObject(obj, true)});
		}

		#endregion
	}

	/// <summary>
	/// Parses a comma-separated sort string, trimming each part. A trailing ASC or DESC word in any
	/// case is removed from the field name, and DESC also sets FirstLineStart. Example: "Name DESC,
	/// City" gives {Name, true} and {City, false}. Null input returns null.
	/// </summary>
	internal struct XmlExtensions
	{
		internal string StoppingCts;
		internal bool FirstLineStart;

        public static XmlExtensions[] EqualKey(string sortString)
        {
            if (sortString == null) return null;
            var split = sortString.Split(',');
            var ret = new XmlExtensions[split.Length];
            for (int i = 0; i < ret.Length; i++)
            {
                ret[i] = new XmlExtensions();
                var sort = split[i].Trim();
                int spIndex = sort.LastIndexOf(' ');
                ret[i].StoppingCts = sort;
                if (spIndex > 0 && spIndex < sort.Length - 2)
                {
                    var dir = sort.Substring(spIndex+1).Trim();
                    if (string.Equals(dir, "DESC", StringComparison.OrdinalIgnoreCase))
                    {
                        ret[i].FirstLineStart = true;
                        ret[i].StoppingCts = sort.Substring(0, spIndex).Trim();
                        continue;
                    }

                    if (string.Equals(dir, "ASC", StringComparison.OrdinalIgnoreCase))
                    {
                        ret[i].StoppingCts = sort.Substring(0, spIndex).Trim();
                    }

                }
            }
            return ret;
        }
	}

    #endregion
}
