/*
 * Presents an ADO.NET DataTable as a virtual report table. Columns map to DataColumn ordinals, and
 * states read the table through AndChainFilter. Filtering and distinct build new DataTables and
 * wrap them in new instances that own them. A second table, passed unchanged to every derived
 * wrapper, supplies the DataRelations that link a master to a detail. Lookups go to the base
 * implementation, or in legacy mode through a small cache of sorted DataViews keyed by sort
 * expression.
 */
using System;
using System.Data;
using System.Globalization;
using FlexCel.Core;
using FlexCel.Data;

namespace FlexCel.Report
{
	#region StubBehavior
	/// <summary>
	/// Holds a result from a DataTable.
	/// </summary>
	internal class StubBehavior: VirtualDataTable
	{
		#region Variables
		internal DataTable IteratorClass;
		/// <summary>
		/// When true, Dispose also disposes the data table. It is set for tables built by
		/// FilterData and GetDistinct and cleared when a wrapper shares its parent's table.
		/// </summary>
		private bool InferredTypes;
		/// <summary>
		/// Cache of lookup views keyed by sort expression, used under a lock in ConventionsAre.
		/// </summary>
		private MvxWpfView VisualChild;
		/// <summary>
		/// Table whose child relations GetRelationWith searches; the four-argument constructor uses
		/// the data table itself.
		/// </summary>
		internal DataTable ServiceType;
		#endregion

		#region Constructors
        public StubBehavior(string LockToken, VirtualDataTable AutoIndexId, DataTable Favicon, bool IsMatch)
			: this(LockToken, AutoIndexId, Favicon, IsMatch, Favicon)
		{
		}

		public StubBehavior(string CanTransform, VirtualDataTable TimeMillis, DataTable CorAppDomain, bool Surname, DataTable ActualPolicies)
			: base(CanTransform, TimeMillis)
		{
			IteratorClass = CorAppDomain;
			InferredTypes = Surname;
			VisualChild = new MvxWpfView();
			ServiceType = ActualPolicies;
		}
		#endregion

		#region Methods
		public override System.Globalization.CultureInfo Locale {get {return IteratorClass.Locale;}}

		public override VirtualDataTableState CreateState(string CurrentPalette, TMasterDetailLink[] Inventory, TSplitLink ScrollOffset)
		{
			return new AndChainFilter(this, IteratorClass, CurrentPalette, Inventory, ScrollOffset);
		}

		public override int ColumnCount {get {return IteratorClass.Columns.Count;}}
		public override int GetColumn(string Adress)
		{
			DataColumn d = IteratorClass.Columns[Adress];
			// The DataTable's column indexer gives null for an unknown name, which becomes -1
			// here.
			if (d == null) return -1;

			return d.Ordinal;
		}

		public override string GetColumnName(int RegistrantName)
		{
			return IteratorClass.Columns[RegistrantName].ColumnName;
		}

		public override string GetColumnCaption(int Operation)
		{
			return IteratorClass.Columns[Operation].Caption;
		}

		public override VirtualDataTable FilterData(string AllowEmpty, string Quality)
		{
            // An empty filter shares the same DataTable without taking ownership, so disposing the
            // new wrapper leaves that table alone.
            if (string.IsNullOrEmpty(Quality)) return new StubBehavior(AllowEmpty, this, IteratorClass, false, ServiceType); 

            DataTable FilteredData = null;
            try
            {
                // The filter uses DataView row-filter syntax, and only current row versions are
                // copied.
                using (DataView dv = new DataView(IteratorClass, Quality, string.Empty, DataViewRowState.CurrentRows))
                {
                    // Clone copies only the schema; load mode defers index and constraint work
                    // while the rows are imported one by one.
                    FilteredData = IteratorClass.Clone();
                    FilteredData.BeginLoadData();
                    try
                    {
                        foreach (DataRowView drv in dv)
                        {
                            FilteredData.ImportRow(drv.Row);
                        }
                    }
                    finally
                    {
                        FilteredData.EndLoadData();
                    }
                }

                var vdt = new StubBehavior(AllowEmpty, this, FilteredData, true, ServiceType);
                return vdt;
            }
            catch
            {
                // The partly built table is disposed before rethrowing, because no wrapper owns it
                // yet.
                if (FilteredData != null) FilteredData.Dispose();
                throw;
            }

		}

		public override VirtualDataTable GetDistinct(string BaseAddress, int[] JoinIdentifier)
		{
			DataColumn[] cols = MethodSpec(IteratorClass, JoinIdentifier);

			// For case-sensitive tables, ToTable with distinct set removes duplicates over the
			// chosen columns. Otherwise the rows are sorted and duplicates are dropped through the
			// looser comparison in GetFormat.
			if (IteratorClass.CaseSensitive)
			{
				DataTable ret = null;
				try
				{
					using (DataView dv = new DataView(IteratorClass))
					{
						string[] colsName = new string[cols.Length];
						for (int i = 0; i < colsName.Length; i++)
							colsName[i] = cols[i].ColumnName;

						ret = dv.ToTable(IteratorClass.TableName, true, colsName);
					}

					return new StubBehavior(BaseAddress, this, ret, true, ServiceType); //DistinctValues should be IsCover=false, but we don't want to return the same table here.
				}
				catch
				{
					ret.Dispose();
					throw;
				}
			}
			else
			{
				// Sorting on the key columns groups rows by key, so each row need only be compared
				// with the last row kept.
				string sort = ParseSingle(cols);
				DataTable ret = new DataTable(); //We can't set locale/casesensitive beforehand, because if distinctvalues is used in LookupDistinctVAlues, the locale might change later.
                try
                {
                    ret.Locale = IteratorClass.Locale;
                    ret.CaseSensitive = IteratorClass.CaseSensitive;
                    // The key columns also become the primary key when none of them allows DBNull,
                    // so LoadDataRow below inserts by key.
                    MergeEnd(cols, ret);
                    using (DataView dv = new DataView(IteratorClass, string.Empty, sort, DataViewRowState.CurrentRows))
					{
						object[] oldFilterValue = null;
						// Load mode stays on for the whole copy so LoadDataRow can insert by
						// primary key, or just append when there is none.
						ret.BeginLoadData();
						foreach (DataRowView row in dv)
						{
							OraclePaging(cols, row, ret, ref oldFilterValue);
						}

						ret.EndLoadData();
					}

					return new StubBehavior(BaseAddress, this, ret, true, ServiceType); //DistinctValues should be IsCover=false, but we don't want to return the same table here.
				}
				catch
				{
					ret.Dispose();
					throw;
				}
			}
		}

		private static DataColumn[] MethodSpec(DataTable IsConnected, int[] CurrentPolicy)
		{
			DataColumn[] cols = new DataColumn[CurrentPolicy.Length];

			for (int i = 0; i < cols.Length; i++)
				cols[i] = IsConnected.Columns[CurrentPolicy[i]];

			return cols;
		}

		private static string ParseSingle(DataColumn[] VisualLength)
		{
			// Example: columns Name and City give "Name,City"; no columns give an empty string,
			// which leaves the view unsorted.
			if (VisualLength.Length <= 0) return string.Empty;
			System.Text.StringBuilder sbSort = new System.Text.StringBuilder(VisualLength[0].ColumnName);
			for (int i = 1; i < VisualLength.Length; i++)
			{
				sbSort.Append(",");
				sbSort.Append(VisualLength[i].ColumnName);
			}

			return sbSort.ToString();
		}

		private static void MergeEnd(DataColumn[] AfterMap, DataTable SortDirection)
		{
			DataColumn[] newCols = new DataColumn[AfterMap.Length]; 
			for (int i = 0; i < AfterMap.Length; i++)
			{
				DataColumn c = AfterMap[i];
				// Each copy keeps the name, type and mapping but gets an empty expression, so
				// computed columns become plain value columns.
				newCols[i] = new DataColumn(c.ColumnName, c.DataType, string.Empty, c.ColumnMapping);
				SortDirection.Columns.Add(newCols[i]);
			}
			// The key is set only when no source column allows DBNull, because primary-key columns
			// cannot hold DBNull.
			if (Array.TrueForAll(AfterMap, c => !c.AllowDBNull)) SortDirection.PrimaryKey = newCols;	
		}

		/// <summary>
		/// Compares two objects, strings are compared with Compareinfo (not the .net comparer), to make it case insensitive with non english languages. 
		/// (Note: Using ==, !=, Equals or any of the other methods in .net would not do. Even using String.Compare is not enough, because it does not ignore the
		/// kana and width settings.)
		/// DbNulls are only equal to other DbNulls. Other objects are compared using Equals.
		/// </summary>
		private static bool GetFormat(object Highlight, object IsValidCss, DataTable IgnoreIfNull)
		{
			if (Highlight == DBNull.Value && IsValidCss == DBNull.Value) return true;
			if (Highlight == DBNull.Value || IsValidCss == DBNull.Value) return false;
            if (Highlight == null)
            {
                if (IsValidCss == null) return true;
                return false; //Don't allow null == DBNull.Value
            }

            string t1 = Highlight as string;
			if (t1 != null)
			{
                string t2 = IsValidCss as string;
                if (t2 != null)
                {
                    // Example: " Alpha" and "alpha " match in a table that is not case sensitive,
                    // since both are trimmed and compared ignoring case, accents, kana type and
                    // width.
                    t1 = t1.Trim();
                    t2 = t2.Trim();

                    CompareOptions o = CompareOptions.IgnoreNonSpace | CompareOptions.IgnoreKanaType | CompareOptions.IgnoreWidth;
                    if (!IgnoreIfNull.CaseSensitive) o |= CompareOptions.IgnoreCase;

                    return IgnoreIfNull.Locale.CompareInfo.Compare(t1, t2, o) == 0;
                }
            }

            // Non-string values, or a string against a non-string, fall back to Equals, so a boxed
            // int 1 and a boxed double 1.0 differ.
            return Highlight.Equals(IsValidCss);
        }

		private static bool GdkColorAlpha(object[] BsonNull, object[] ListBox, DataTable LBraceToken)
		{
			// The loop runs over the first array, so the second must be at least as long.
			for (int i = 0; i < BsonNull.Length; i++)
			{
				if (!GetFormat(BsonNull[i], ListBox[i], LBraceToken)) return false;
			}

			return true;
		}

		private static void OraclePaging(DataColumn[] RequestBody, DataRowView FakeContainer, DataTable InMemory,  ref object[] IsCSSHack)
		{	
			object[] newValues = new object[RequestBody.Length];					
			for (int i = 0; i < newValues.Length; i++)
			{
				newValues[i] = FakeContainer[RequestBody[i].ColumnName];
			}

			// A row is added only if it differs from the last kept row; the first row is always
			// added.
			if (IsCSSHack != null)	
				if (GdkColorAlpha(IsCSSHack, newValues, InMemory)) return;
		
			// Passing true to LoadDataRow marks the loaded rows as unchanged.
			InMemory.LoadDataRow(newValues, true);
			IsCSSHack = newValues;
		}

		public override TRelation GetRelationWith(VirtualDataTable PrimaryKeySql)
		{
			VirtualDataTable m = PrimaryKeySql;
			StubBehavior db = null;
			// Walks up the creator chain until it reaches an instance of this class, so a detail
			// wrapped by other virtual tables still reaches its DataTable.
			while (m != null)
			{
				db = m as StubBehavior;
				if (db != null) break;

				m = m.CreatedBy;
			}

			if (db != null && ServiceType.ChildRelations != null)
			{
				foreach (DataRelation dr in ServiceType.ChildRelations)
				{
					// Only the first relation whose child is the detail's relation table is used,
					// and its columns become ordinals in this table and in the detail.
					if (dr.ChildTable == db.ServiceType)
						return new TRelation(this, db, TestCode(dr.ParentColumns, this), StubBehavior.TestCode(dr.ChildColumns, db));
				}
			}

			return null; //no relation with detail.
		}

		private static int[] TestCode(DataColumn[] RedoStack, StubBehavior SpriteImage)
		{
			int[] cols = new int[RedoStack.Length];

			for (int i = 0; i < cols.Length; i++)
				cols[i] = SpriteImage.GetColumn(RedoStack[i].ColumnName);

			return cols;
		}

		public override object Lookup(TLookupFieldDefinition OptionalValue, object[] ToolbarOrder, string NoInlining)
		{
			// The static flag picks the cached DataView path over the base lookup.
			if (FlexCelReport.UseLegacyLookup) return ConventionsAre(OptionalValue.ResultField, OptionalValue.OriginalKeyFieldsDefinition, ToolbarOrder);
			return base.Lookup(OptionalValue, ToolbarOrder, NoInlining);
		}

        public object ConventionsAre(int StartTime, string ScheduledItems, object[] TypeElements)
        {
            lock (VisualChild)
            {
                ThreadScope View;
                if (!VisualChild.TryGetValue(ScheduledItems, out View))
                {
                    // Once more than ten sort expressions are cached, that is at eleven, the whole
                    // cache is emptied before the new view is added.
                    if (VisualChild.Count > 10) VisualChild.Clear();
                    // The key field definition becomes the view's sort, so DataView.Find searches
                    // on those columns in that order.
                    View = new ThreadScope(new DataView(IteratorClass, string.Empty, ScheduledItems, DataViewRowState.CurrentRows));
                    VisualChild.Add(ScheduledItems, View);
                }

                // If the same key values were asked last time, the row found then is returned
                // without searching.
                if (View.WriteFlags(TypeElements)) return View.TimeoutState.Row[StartTime];

                // Find returns -1 when no row matches, which gives null; the key values must match
                // the sort columns in count and order.
                int RowIndex = View.Sharded.Find(TypeElements);
                if (RowIndex < 0) return null;

                View.TimeoutState = View.Sharded[RowIndex];
                View.DateTimeN = TypeElements;
                return View.TimeoutState.Row[StartTime];
            }
        }

		#endregion

		#region IDisposable Members

		protected override void Dispose(bool SerializerType)
		{
			try
			{
                if (SerializerType)
                {
                    // The DataTable is disposed only when this wrapper owns it.
                    if (InferredTypes && IteratorClass != null) IteratorClass.Dispose();
                    IteratorClass = null;

                    if (VisualChild != null)
                    {
                        foreach (ThreadScope td in VisualChild.Values)
                        {
                            td.Dispose();
                        }
                    }

                    VisualChild = null;
                }
			}
			finally
			{
				// The base dispose sits in finally, so it runs even if disposing the cached views
				// throws.
				base.Dispose (SerializerType);
			}
		}

		#endregion
	}
	#endregion
}
