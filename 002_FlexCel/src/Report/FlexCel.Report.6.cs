/*
 * Wraps an ADO.NET DataTable so the report engine can read it as a VirtualDataTable without
 * loading it. Filtering and distinct queries build new wrapped tables that keep a reference to the
 * first table, so DataSet relations can still be found for master-detail links. Lookups go either
 * to the base implementation or to a legacy path that caches sorted DataViews per key-field string
 * under a lock. The file also holds a list of cached query settings and a lookup cache. That cache
 * maps each lookup definition to a dictionary keyed by arrays of key values, compared with
 * TObjectArrayComparer.
 */
using System;
using System.Collections.Generic;
using FlexCel.Core;
using System.Text;
using FlexCel.XlsAdapter;

using System.Data;
using System.Collections;
using System.Globalization;

#pragma warning disable 1591

namespace FlexCel.Report
{
	///<summary>	
	/// This class is used to manipulate a DataTable without loading it to FlexCel.
	///</summary>
	internal class TDataTableWrapper: VirtualDataTable
	{
		/// <summary>
		/// The rows read by this wrapper; for filtered or distinct results this is a new table, not
		/// the one the user supplied.
		/// </summary>
		internal DataTable Data;
		/// <summary>
		/// True only for tables this wrapper built itself in FilterData or GetDistinct, so Dispose
		/// never disposes a table shared with a parent or owned by the caller.
		/// </summary>
		private readonly bool OwnsData;
		/// <summary>
		/// Sorted views used by LegacyLookup, keyed by the key-field string; only touched while
		/// holding CacheLock.
		/// </summary>
		private TDataViewCache ViewCache;

        /// <summary>
        /// The first table in the chain. Copies made by FilterData and GetDistinct are new tables,
        /// so GetRelationWith looks up DataSet relations through this reference instead of Data.
        /// </summary>
        internal DataTable OriginalTable;

		/// <summary>
		/// Used when the supplied table is also the original, as for a table given directly to the
		/// report.
		/// </summary>
		public TDataTableWrapper(string aTableName, VirtualDataTable aCreatedBy, DataTable aData, bool aOwnsData): this(aTableName, aCreatedBy, aData, aOwnsData, aData){}

		private readonly object CacheLock = new object();
		public TDataTableWrapper(string aTableName, VirtualDataTable aCreatedBy, DataTable aData, bool aOwnsData, DataTable aOriginalTable): base(aTableName, aCreatedBy)
		{
			Data = aData;
			OwnsData = aOwnsData;
			ViewCache = new TDataViewCache();
			OriginalTable = aOriginalTable;
		}

		public override CultureInfo Locale {get {return Data.Locale;}}

		public override VirtualDataTableState CreateState(string aSort, TMasterDetailLink[] aMasterDetailLinks, TSplitLink aSplitLink)
		{ 
			return new ServiceImage(this, Data, aSort, aMasterDetailLinks, aSplitLink);
		}
		
		public override int ColumnCount {get {return Data.Columns.Count;}}
		
		/// <summary>
		/// The DataColumnCollection name indexer returns null for an unknown name, so a missing
		/// column gives -1 here instead of an exception.
		/// </summary>
		public override int GetColumn(string aColumnName)
		{
			DataColumn Col = Data.Columns[aColumnName];
			return Col == null ? -1 : Col.Ordinal;
		}
		public override string GetColumnName(int aColumnIndex) {return Data.Columns[aColumnIndex].ColumnName;}	
		public override string GetColumnCaption(int aColumnIndex)  {return Data.Columns[aColumnIndex].Caption;}

		
		/// <summary>
		/// An empty filter shares Data with the new wrapper and passes false for ownership, so
		/// disposing the child leaves the parent's table intact.
		/// </summary>
		public override VirtualDataTable FilterData(String aNewTableName, string aRowFilter)
		{
			if (string.IsNullOrEmpty(aRowFilter)) return new TDataTableWrapper(aNewTableName, this, Data, false, OriginalTable);

			DataTable Filtered = null;
			try
			{
				// The view applies the row filter expression to current rows only; its rows are
				// imported into a clone with the same schema. BeginLoadData suspends notifications
				// and constraints while loading, and the finally block always ends it.
				using (DataView DView = new DataView(Data, aRowFilter, String.Empty, DataViewRowState.CurrentRows))
				{
					Filtered = Data.Clone();
					Filtered.BeginLoadData();
					try
					{
						foreach(DataRowView Row in DView)
							Filtered.ImportRow(Row.Row);
                    }
					finally
					{
						Filtered.EndLoadData();
					}
				}
				return new TDataTableWrapper(aNewTableName, this, Filtered, true, OriginalTable); 
			}
			catch
			{
				// The partly filled copy is owned by no wrapper yet, so it is disposed here before
				// the exception is rethrown.
				if (Filtered != null) Filtered.Dispose();
				throw;
			}
		}

		/// <summary>
		/// Returns a new owned table holding only the chosen columns, one row per distinct
		/// combination of their values. Case-sensitive tables use DataView.ToTable with distinct
		/// set. Other tables go through a manual path that sorts the rows and keeps a row only when
		/// it differs from the one kept before it.
		/// </summary>
		public override VirtualDataTable GetDistinct(string aNewTableName, int[] aColumnIndexes)
		{
			DataColumn[] ToSort = GetColumns(Data, aColumnIndexes);
			
			if (Data.CaseSensitive)
			{
				DataTable Filtered = null;
				try
				{
					using (var DView = new DataView(Data))
					{
						var Cols = new string[ToSort.Length];
						for(int i = 0; i < Cols.Length; i++)
							Cols[i] = ToSort[i].ColumnName;

                        Filtered = DView.ToTable(Data.TableName, true, Cols);
                    }
					return new TDataTableWrapper(aNewTableName, this, Filtered, true, OriginalTable);
				}
				catch
				{
					if (Filtered != null) Filtered.Dispose();
					throw;
				}
			}


			// Comma-joined column names, e.g. columns Country and City give "Country,City".
			string SortStr = GetSortString(ToSort);
			DataTable Dist = new DataTable();
			try
			{
				Dist.Locale = Data.Locale;
				Dist.CaseSensitive = Data.CaseSensitive;
				// With a primary key set, LoadDataRow updates a row with the same key instead of
				// adding one, giving a second guard against duplicates besides the previous-row
				// check.
				AddKeyColumns(ToSort, Dist);

				using(var DView = new DataView(Data, String.Empty, SortStr, DataViewRowState.CurrentRows))
				{
					// Null until the first row is loaded, so the first sorted row is always kept.
					// Example with sorted values "abc", "abc", "b": the first is loaded, the
					// second matches and is skipped, "b" is loaded, leaving two rows.
					object[] PreviousValues = null;
					Dist.BeginLoadData();
					foreach (DataRowView View in DView)
						AddDistinctRow(ToSort, View, Dist, ref PreviousValues);
					Dist.EndLoadData();
				};
				return new TDataTableWrapper(aNewTableName, this, Dist, true, OriginalTable);
			}
			catch
			{
				Dist.Dispose();
				throw;
			}
		}

		private static DataColumn[] GetColumns(DataTable aTable, int[] aColumnIndexes)
		{
			DataColumn[] ToSort = new DataColumn[aColumnIndexes.Length];
			for(int i = 0; i < ToSort.Length; i++) ToSort[i] = aTable.Columns[aColumnIndexes[i]];
			return ToSort;

		}

		private static string GetSortString(DataColumn[] aColumns)
		{
			if (aColumns.Length == 0) return string.Empty;

			StringBuilder Ret = new StringBuilder(aColumns[0].ColumnName);
			for (int i = 1; i < aColumns.Length; i++ )
			{
				Ret.Append(',');
				Ret.Append(aColumns[i].ColumnName);
			}

			return Ret.ToString();
		}

		/// <summary>
		/// Each new column copies name, type and mapping but gets an empty expression. The key is
		/// set only when no source column allows DBNull, because primary key columns cannot hold
		/// nulls.
		/// </summary>
		private static void AddKeyColumns(DataColumn[] aColumns, DataTable aTarget)
		{
			var ToCreate = new DataColumn[aColumns.Length];
			for (int i = 0; i < aColumns.Length; i++)
			{
				DataColumn c = aColumns[i];
				ToCreate[i] = new DataColumn(c.ColumnName, c.DataType, string.Empty, c.ColumnMapping);
				aTarget.Columns.Add(ToCreate[i]);
			}
			if (Array.TrueForAll(aColumns, c => !c.AllowDBNull)) aTarget.PrimaryKey = ToCreate;
		}

		/// <summary>
		/// DBNull matches only DBNull and null only null. Two strings are trimmed and compared with
		/// the table locale, ignoring accents, kana type and width, and also case when the table is
		/// not case-sensitive. Any other pair uses Equals, so a boxed int 1 and a boxed long 1
		/// count as different.
		/// </summary>
		private static bool SameValue(object aValue1, object aValue2, DataTable aTable)
		{
			if (aValue1 == DBNull.Value && aValue2 == DBNull.Value) return true;
			if (aValue1 == DBNull.Value || aValue2 == DBNull.Value) return false;
			if (aValue1 == null)
			{
				return aValue2 == null;
			}


			string SS = aValue1 as string;
			if (SS != null)
			{
				string OS = aValue2 as string;
				if (OS != null)
				{
					SS = SS.Trim();
					OS = OS.Trim();
					CompareOptions Options = CompareOptions.IgnoreNonSpace | CompareOptions.IgnoreKanaType | CompareOptions.IgnoreWidth;
					if (!aTable.CaseSensitive) Options |= CompareOptions.IgnoreCase;
					return aTable.Locale.CompareInfo.Compare(SS, OS, Options) == 0;
				}
			}
			return aValue1.Equals(aValue2);
		}

		/// <summary>
		/// Both arrays come from the same column list, so they have the same length.
		/// </summary>
		private static bool SameValues(object[] aValues1, object[] aValues2, DataTable aTable)
		{
			for (int i = 0; i < aValues1.Length; i++)
				if (!SameValue(aValues1[i], aValues2[i], aTable)) return false;
			return true;
		}

		/// <summary>
		/// Only the last kept row is compared, which removes duplicates only because the view is
		/// sorted on these same columns and equal values are next to each other.
		/// </summary>
		private static void AddDistinctRow(DataColumn[] aColumns, DataRowView aRow, DataTable aTarget, ref object[] aPreviousValues)
		{
			var Values = new object[aColumns.Length];
			for (int i = 0; i < Values.Length; i++)
				Values[i] = aRow[aColumns[i].ColumnName];

			if (aPreviousValues != null && SameValues(aPreviousValues, Values, aTarget)) return; //First check only, it is faster, because LoadDataRow has lots of special cases.
			aTarget.LoadDataRow(Values, true);
			aPreviousValues = Values;
		}

		/// <summary>
		/// Walks the child's CreatedBy chain until a TDataTableWrapper is found. It then returns
		/// the first relation on OriginalTable whose child is that wrapper's OriginalTable, or null
		/// when there is no wrapper or no matching relation.
		/// </summary>
		public override TRelation GetRelationWith(VirtualDataTable aChildTable)
		{
			VirtualDataTable Tmp = aChildTable;
			TDataTableWrapper ChildWrapper = null;
			while (Tmp != null)
			{
				ChildWrapper = Tmp as TDataTableWrapper;
				if (ChildWrapper != null)
					break;

				Tmp = Tmp.CreatedBy;
			}

			if (ChildWrapper != null && OriginalTable.ChildRelations != null)
			{
				foreach (DataRelation Dr in OriginalTable.ChildRelations)
				{
					if (Dr.ChildTable == ChildWrapper.OriginalTable) return new TRelation(this, ChildWrapper,
						GetColumnIndexes(Dr.ParentColumns, this), GetColumnIndexes(Dr.ChildColumns, ChildWrapper));
				}
			}
			return null;
		}

		/// <summary>
		/// Columns are matched by name, not ordinal, because a filtered or distinct copy may lay
		/// out its columns differently; a name missing from the table gives -1.
		/// </summary>
		private static int[] GetColumnIndexes(DataColumn[] aColumns, TDataTableWrapper aTable)
		{
			var ret = new int[aColumns.Length];
			for (int i = 0; i < ret.Length; i++)
			{
				ret[i] = aTable.GetColumn(aColumns[i].ColumnName);
			}
			return ret;
		}

		/// <summary>
		/// The static flag FlexCelReport.UseLegacyLookup chooses the legacy path, which searches by
		/// the key-field text instead of the resolved key field indexes.
		/// </summary>
		public override object Lookup(TLookupFieldDefinition aLookupDef, object[] aKeys, string aTag)
		{
			if (FlexCelReport.UseLegacyLookup) return LegacyLookup(aLookupDef.ResultField, aLookupDef.OriginalKeyFieldsDefinition, aKeys);
			return base.Lookup(aLookupDef, aKeys, aTag);
		}

        /// <summary>
        /// Runs entirely under CacheLock because the cache and the stored row on each entry are
        /// shared between calls. When a new key-field string arrives and the cache already holds
        /// more than 10 views, all are dropped first. If All.EmptyToNull(aKeys) is true, the row in
        /// TheObjectDef is reused without a search. Otherwise TargetExt.Find searches the sorted
        /// view, giving null when nothing matches, and stores the found row and keys in
        /// TheObjectDef and DrawFrame.
        /// </summary>
        public object LegacyLookup(int aResultField, string aKeyFields, object[] aKeys)
		{
			lock(CacheLock)
			{
                FakeFile All;
				if (!ViewCache.TryGetValue(aKeyFields, out All))
				{
					if (ViewCache.Count > 10)
						ViewCache.Clear();
                    All = new FakeFile(new DataView(Data, string.Empty, aKeyFields, DataViewRowState.CurrentRows));
					ViewCache.Add(aKeyFields, All);
				}

				if (All.EmptyToNull(aKeys)) return All.TheObjectDef.Row[aResultField];

				int i = All.TargetExt.Find(aKeys);
				if (i < 0) return null;

				All.TheObjectDef = All.TargetExt[i];
				All.DrawFrame = aKeys;
				return All.TheObjectDef.Row[aResultField];
			}
		}

		/// <summary>
		/// Data is disposed only when owned, but both references are always cleared. Cached entries
		/// are disposed one by one, and base.Dispose runs even if one of them throws.
		/// </summary>
		protected override void Dispose(bool aDisposing)
		{
			try
			{
				if (aDisposing)
				{
					if (OwnsData && Data != null) Data.Dispose();
					Data = null;

					if (ViewCache != null)
					{
						foreach(FakeFile An in ViewCache.Values)
							An.Dispose();
						ViewCache = null;
					}
				}
			}
			finally
			{
				base.Dispose(aDisposing);
			}
		}
	}

	/// <summary>
	/// Case-insensitive keys, so key-field strings "Name" and "name" share one cached view.
	/// </summary>
	internal sealed class TDataViewCache: Dictionary<string, FakeFile>
	{
		public TDataViewCache(): base(StringComparer.OrdinalIgnoreCase)
		{
		}
	}

	#region DataTableCacher

    /// <summary>
    /// Holds the settings and values of a cached query.
    /// </summary>
    internal class TCachedQuery
    {
        private readonly string FilterText;
        private readonly string SortText;
        private readonly string[] RowValues;
        private readonly string[] CaptionValues;

        /// <summary>
        /// Initializes a new instance of the <see cref="TCachedQuery" /> class
        /// </summary>
        /// <param name="aFilter">The filter text.</param>
        /// <param name="aSort">The sort text.</param>
        /// <param name="aRows">The row values.</param>
        /// <param name="aCaptions">The caption values.</param>
        public TCachedQuery(string aFilter, string aSort, string[] aRows, string[] aCaptions)
        {
            // The arrays are stored as given, so later changes by the caller show through Rows and
            // Captions.
            FilterText = aFilter;
            SortText = aSort;
            RowValues = aRows;
            CaptionValues = aCaptions;
        }

        public string[] Rows { get { return RowValues; } }
        public string[] Captions { get { return CaptionValues; } }
        public string Filter { get { return FilterText; } }
        public string Sort { get { return SortText; } }
    }

    /// <summary>
	/// Exposes a mechanism to manage a group of cached query results
	/// </summary>
    internal sealed class TCachedQueryList : IEnumerable<TCachedQuery>
    {
        private readonly List<TCachedQuery> Items;

        /// <summary>
        /// Initializes a new instance of the <see cref="TCachedQueryList" /> class
        /// </summary>
        public TCachedQueryList()
        {
            Items = new List<TCachedQuery>();
        }

        /// <summary>
        /// Clears the cache
        /// </summary>
        public void Clear()
        {
            Items.Clear();
        }

        /// <summary>
        /// Adds a <see cref="TCachedQuery" /> to the cache
        /// </summary>
        /// <param name="aQuery">The cached query results to add to the cache</param>
        public void Add(TCachedQuery aQuery)
        {
            Items.Add(aQuery);
        }

        /// <summary>
        /// Indexer accessor method
        /// </summary>
        /// <param name="aIndex">Array index</param>
        /// <returns><see cref="TCachedQuery" /> at target array index</returns>
        public TCachedQuery this[int aIndex]
        {
            get { return Items[aIndex]; }
        }

        /// <summary>
        /// Gets the number of query results in the cache
        /// </summary>
        public int Count
        {
            
            get { return Items.Count; }
        }

        #region IEnumerable<TCachedQuery> Members

        IEnumerator<TCachedQuery> IEnumerable<TCachedQuery>.GetEnumerator()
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

    #endregion DataTableCacher

    #region LookupCache

    /// <summary>
    /// Holds one dictionary per lookup definition, from key values to the result value, filled once
    /// by Load and read by GetValue.
    /// </summary>
    internal class TLookupCache
    {

		readonly Dictionary<TLookupFieldDefinition, Dictionary<object[], Object>> Lookups = new Dictionary<TLookupFieldDefinition, Dictionary<object[], Object>>();

		internal bool Contains(TLookupFieldDefinition aLookupDef)
		{
			return Lookups.ContainsKey(aLookupDef);
		}

		private static readonly TObjectArrayComparer KeyComparer = new TObjectArrayComparer();
		/// <summary>
		/// Reads every row from MoveFirst until Eof, calling ApplyModifiers after each row as the
		/// step that moves the state forward. When two rows share a key, the later result replaces
		/// the earlier one. Lookups.Add throws if the definition was already loaded, so callers
		/// check Contains first.
		/// </summary>
		internal void Load(VirtualDataTableState aState, TLookupFieldDefinition aLookupDef)
		{
			var h = new Dictionary<object[], Object>(KeyComparer);
			aState.MoveFirst();
			while (!aState.Eof())
			{
				var Key = new object[aLookupDef.KeyFields.Length];
				for (int i = 0; i < Key.Length; i++)
					Key[i] = aState.GetValue(aLookupDef.KeyFields[i]);

				h[Key] = aState.GetValue(aLookupDef.ResultField);

				aState.ApplyModifiers();
			}
			Lookups.Add(aLookupDef, h);
		}

		/// <summary>
		/// Throws KeyNotFoundException when the definition was never loaded; keys with no row give
		/// null.
		/// </summary>
		internal object GetValue(TLookupFieldDefinition aLookupDef, object[] aKeys)
		{
			object o;
			if (Lookups[aLookupDef].TryGetValue(aKeys, out o)) return o;
			return null;
		}
	}

	/// <summary>
	/// Compares key arrays element by element after passing each value through
	/// TExcelTypes.ConvertToAllowedObject, so arrays of different length never match. The hash is
	/// taken from the converted array through LeafLabel.GetBitArray.
	/// </summary>
	internal class TObjectArrayComparer: IEqualityComparer<object[]>
	{
		#region IEqualityComparer<object[]> Members

		public bool Equals(object[] aValues1, object[] aValues2)
		{
			if (aValues1.Length != aValues2.Length) return false;

			for (int i = 0; i < aValues1.Length; i++)
				if(!object.Equals(TExcelTypes.ConvertToAllowedObject(aValues1[i], true), TExcelTypes.ConvertToAllowedObject(aValues2[i], true))) return false;

			return true;
		}

		public int GetHashCode(object[] aValues)
		{
			return LeafLabel.GetBitArray(TExcelTypes.ConvertToAllowedObject(aValues, true));
		}

		#endregion
	}
#endregion LookupCache
}
