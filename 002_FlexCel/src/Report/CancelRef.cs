/*
 * Exposes an ADO.NET DataTable as a report data source. Filtering and distinct build new
 * DataTables and wrap them in new instances that own them, so Dispose frees those copies. Each
 * copy also keeps the table the chain started from, so relations defined on that table can still
 * be found. Lookups can go through a lock-guarded cache of sorted DataViews, one per key-column
 * expression. Each cached view remembers the last row it found. HexFunction compares object arrays
 * value by value.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Text;
using FlexCel.Core;
using System.Data;

namespace FlexCel.Report
{
    
	/// <summary>
	/// A VirtualDataTable from a DataTable.
	/// </summary>
	/// <internalapi/>
	internal class CancelRef: VirtualDataTable
	{
        /// <summary>
        /// The table that rows and columns are read from; it may be a filtered or distinct copy
        /// built by this class.
        /// </summary>
        internal DataTable LogsCmd;
		/// <summary>
		/// True only for tables built by FilterData or GetDistinct, which this wrapper then
		/// disposes.
		/// </summary>
		private bool Expiration; //Should we dispose the set or not?
        /// <summary>
        /// Keyed by the sort expression made of the lookup key columns.
        /// </summary>
        private DockLayout NonVariant; //Used to store lookup caches.
        /// <summary>
        /// Passed unchanged to every filtered or distinct copy, so GetRelationWith searches the
        /// relations defined on the starting table.
        /// </summary>
        internal DataTable BrokenBrowsers;

		#region Constructors

		/// <summary>
		/// With no separate starting table given, the data table is also used as its own starting
		/// table.
		/// </summary>
		public CancelRef(string HasError, VirtualDataTable StartTime, DataTable Rulers, bool NoMatches): this(HasError, StartTime, Rulers, NoMatches, Rulers)
		{
		}

		public CancelRef(string TotalIndexSize, VirtualDataTable ExpiresIn, DataTable GrantType, bool AffectedEntity, DataTable GrandChildInt): base(TotalIndexSize, ExpiresIn)
		{
			LogsCmd = GrantType;
			Expiration = AffectedEntity;
            NonVariant = new DockLayout();
            BrokenBrowsers = GrandChildInt;
		}
		#endregion

		#region VirtualDataTable members
		public override CultureInfo Locale 
		{
			get 
			{
				return LogsCmd.Locale;
			}
		}

		public override VirtualDataTableState CreateState(string SubJoinQuery, TMasterDetailLink[] SemicolonToken, TSplitLink TheString1)
		{
			return new WhitespaceNode(this, LogsCmd, SubJoinQuery, SemicolonToken, TheString1);
		}


		//Information about columns.
		#region Columns
        public override int ColumnCount
        {
            get
            {
                return LogsCmd.Columns.Count;
            }

        }

        /// <summary>
        /// Returns the column ordinal, or -1 when the table has no column of that name.
        /// </summary>
        public override int GetColumn(string IsUnicodeClass)
        {
            DataColumn Column = LogsCmd.Columns[IsUnicodeClass];
            if (Column == null) return -1;
            return Column.Ordinal;
        }

        public override string GetColumnName(int LayoutName)
        {
            return LogsCmd.Columns[LayoutName].ColumnName;
        }

        public override string GetColumnCaption(int MetaObject)
        {
            return LogsCmd.Columns[MetaObject].Caption;
        }
		#endregion

		//Filters, distincts and so on (methods that returned another VirtualDataTable
		#region Methods that return another VirtualDataTable

		public override VirtualDataTable FilterData(string LastLineNumber, 	string PresetValues)
		{
			// An empty filter shares the same table without taking ownership, so disposing the new
			// wrapper leaves the table alive.
			if (string.IsNullOrEmpty(PresetValues))
			{
				return new CancelRef(LastLineNumber, this, LogsCmd, false, BrokenBrowsers);
			}

			DataTable rez = null;

			try
			{
				// The view applies the filter over current rows with no sort. Matching rows are
				// copied into a schema clone, with load mode suspending notifications and index
				// upkeep while importing.
				using (DataView dvf = new DataView(LogsCmd, PresetValues, string.Empty, DataViewRowState.CurrentRows))
				{
					rez = LogsCmd.Clone();
					rez.BeginLoadData();
					try
					{
						foreach (DataRowView drv in dvf)
						{
							rez.ImportRow(drv.Row);
						}
					}
					finally
					{
						rez.EndLoadData();
					}
				}

				return new CancelRef(LastLineNumber, this, rez, true, this.BrokenBrowsers);
			}
			catch
			{
				// On any failure the partly filled copy is freed before the exception is rethrown.
				if (rez != null) rez.Dispose();
				throw;
			}

		}

		public override VirtualDataTable GetDistinct(string TcpPort, int[] OutputProp)
		{
			// For case-sensitive tables, DataView.ToTable with distinct set drops duplicates over
			// the chosen columns. Otherwise the manual path below is used, so strings that differ
			// only in case, accents, kana type, width or surrounding spaces collapse to one row.
			if (LogsCmd.CaseSensitive)
			{
				DataTable rez = null;
				try
				{
					using (DataView view = new DataView(LogsCmd))
					{
						string[] columns = new string[OutputProp.Length];
						for (int i = 0; i < columns.Length; i++) columns[i] = LogsCmd.Columns[OutputProp[i]].ColumnName;
						rez = view.ToTable(LogsCmd.TableName, true, columns);
					}
					return new CancelRef(TcpPort, this, rez, true, BrokenBrowsers);
				}
				catch
				{
					rez.Dispose();
					throw;
				}
			}
			else
			{
				// Sorting by every chosen column makes equal rows neighbours; a row is then kept
				// only when it differs from the last one kept. For instance, "Ann", "ann " and
				// "Bob" give two rows.
				DataColumn[] cols = InsertLayer(LogsCmd, OutputProp);
				string cnm = CalcChunkNum(cols);
				DataTable rez = new DataTable();
				try
				{
					// TrimStart compares values using the copy's Locale and CaseSensitive, so
					// these must match the source before any row is loaded.
					rez.Locale = LogsCmd.Locale;
					rez.CaseSensitive = LogsCmd.CaseSensitive;

					IListIndexOf(cols, rez);

					using (DataView dv = new DataView(LogsCmd, string.Empty, cnm, DataViewRowState.CurrentRows))
					{
						object[] last = null;

						rez.BeginLoadData();
						foreach (DataRowView drv in dv)
						{
							TrimStart(cols, drv, rez, ref last);
						}

						rez.EndLoadData();
					}
					return new CancelRef(TcpPort, this, rez, true, BrokenBrowsers);
				}
				catch
				{
					rez.Dispose();
					throw;
				}
			}
		}

        /// <summary>
        /// Maps column indexes to DataColumns in the order given.
        /// </summary>
        private static DataColumn[] InsertLayer(DataTable Identifiers, int[] FileChunks)
        {
            DataColumn[] cols = new DataColumn[FileChunks.Length];
            for (int i = 0; i < cols.Length; i++) cols[i] = Identifiers.Columns[FileChunks[i]];
            return cols;
        }

        /// <summary>
        /// Builds a comma-separated sort expression; for example, columns Name and City give
        /// "Name,City", and no columns give an empty string, meaning no sort.
        /// </summary>
        private static string CalcChunkNum(DataColumn[] Signum)
        {
            if (Signum.Length == 0) return string.Empty;

            StringBuilder ColString = new StringBuilder(Signum[0].ColumnName);
            for (int i = 1; i < Signum.Length; i++)
            {
                ColString.Append(",");
                ColString.Append(Signum[i].ColumnName);
            }
            return ColString.ToString();
        }

        /// <summary>
        /// Adds one new column per source column, with the same name, type and mapping but no
        /// expression.
        /// </summary>
        private static void IListIndexOf(DataColumn[] IsRejected, DataTable IsChildContext)
        {
            DataColumn[] retCols = new DataColumn[IsRejected.Length];
            for (int i = 0; i < IsRejected.Length; i++)
            {
                DataColumn col = IsRejected[i];
                retCols[i] = new DataColumn(col.ColumnName, col.DataType, string.Empty, col.ColumnMapping);
                IsChildContext.Columns.Add(retCols[i]);
            }
            // With every column in the primary key, LoadDataRow updates an existing row with the
            // same key instead of adding a second copy. Primary key columns cannot hold DBNull, so
            // the key is only set when no source column allows it.
            if (Array.TrueForAll(IsRejected, c => !c.AllowDBNull)) IsChildContext.PrimaryKey = retCols;
        }

        /// <summary>
        /// DBNull equals only DBNull, and null equals only null. Two strings are trimmed, then
        /// compared with the table's locale, ignoring accents, kana type and width, and also case
        /// when the table is not case-sensitive. So " Café" and "cafe" match in a case-insensitive
        /// table. Any other pair falls back to Equals.
        /// </summary>
        private static bool BaseTestMethod(object UserFlags, object InMemorySize, DataTable TokenSecret)
        {
            if (UserFlags == DBNull.Value && InMemorySize == DBNull.Value) return true;
            if (UserFlags == DBNull.Value || InMemorySize == DBNull.Value) return false;

            if (UserFlags == null)
            {
                if (InMemorySize == null) return true;
                return false;
            }

            string st0 = UserFlags as string;
            if (st0 != null)
            {
                string st1 = InMemorySize as string;
                if (st1 != null)
                {
                    st0 = st0.Trim();
                    st1 = st1.Trim();
                    CompareOptions opt = CompareOptions.IgnoreNonSpace | CompareOptions.IgnoreKanaType | CompareOptions.IgnoreWidth;
                    if (!TokenSecret.CaseSensitive) opt |= CompareOptions.IgnoreCase;
                    return TokenSecret.Locale.CompareInfo.Compare(st0, st1, opt) == 0;
                }
            }
            return UserFlags.Equals(InMemorySize);
        }

        /// <summary>
        /// Expects both arrays to have the same length; returns true only when every position
        /// matches.
        /// </summary>
        private static bool CompileResults(object[] DefaultObject, object[] ToolbarOrder, DataTable Source)
        {
            for (int i = 0; i < DefaultObject.Length; i++)
            {
                if (!BaseTestMethod(DefaultObject[i], ToolbarOrder[i], Source)) return false;
            }
            return true;
        }

        /// <summary>
        /// Reads the chosen columns of the current view row and skips it when it equals the last
        /// row loaded. Otherwise it loads the row, accepting changes, and remembers it as the new
        /// last row. With a primary key set, LoadDataRow updates a row of the same key instead of
        /// adding one.
        /// </summary>
        private static void TrimStart(DataColumn[] Scheme, DataRowView GuidValue, DataTable CanonicalXri, ref object[] Disallow)
        {

            object[] val = new object[Scheme.Length];
            for (int i = 0; i < val.Length; i++) val[i] = GuidValue[Scheme[i].ColumnName];

            if (Disallow != null && CompileResults(Disallow, val, CanonicalXri)) return;
            
            CanonicalXri.LoadDataRow(val, true);
            Disallow = val;

        }


		/// <summary>
		/// Walks up CreatedBy from the other table to the nearest wrapper of this type. It then
		/// looks in this starting table's child relations for one whose child is that wrapper's
		/// starting table. Relation columns are turned into each wrapper's own column indexes by
		/// name.
		/// </summary>
		public override TRelation GetRelationWith(VirtualDataTable ObjectCount)
		{
			VirtualDataTable t = ObjectCount;
            CancelRef p = null;
			while (t != null)
			{
                p = t as CancelRef;
				if (p != null) break;
				t = t.CreatedBy;
			}
			if (p != null && BrokenBrowsers.ChildRelations != null)
			{
				foreach (DataRelation rel in BrokenBrowsers.ChildRelations)
				{
					if (rel.ChildTable == p.BrokenBrowsers) return new TRelation(this, p, GetTimeAfter(rel.ParentColumns, this), GetTimeAfter(rel.ChildColumns, p));
				}
			}
			return null;
		}

        /// <summary>
        /// A column the wrapper lacks gives -1 at that position.
        /// </summary>
        private static int[] GetTimeAfter(DataColumn[] Int64N, CancelRef HasTypes)
		{
			int[] Rez = new int[Int64N.Length];
			for (int i = 0; i < Rez.Length; i++) Rez[i] = HasTypes.GetColumn(Int64N[i].ColumnName);
			return Rez;
		}

		public override object Lookup(TLookupFieldDefinition Postal, object[] HasBeenFlushed, string IsPolymorphic)
		{
			// The legacy path uses the key field definition as the sort expression of a cached
			// view.
			if (FlexCelReport.UseLegacyLookup) return OnToolAdded(Postal.ResultField, Postal.OriginalKeyFieldsDefinition, HasBeenFlushed);
			return base.Lookup(Postal, HasBeenFlushed, IsPolymorphic);
		}

		/// <summary>
		/// Performs a lookup in an internal dictionary the first time you call it, and returns the result field of the first record that matches the supplied field name.
		/// </summary>
		/// <param name="Minimize">Result column</param>
		/// <param name="OnFirstWrite">Columns to form the key.</param>
		/// <param name="WrappedNode">Values of the key.</param>
		/// <returns></returns>
		public object OnToolAdded(int Minimize, string OnFirstWrite, object[] WrappedNode)
		{
            // The lock serializes access to the cache and to the remembered row and key inside
            // each cached view.
            lock (NonVariant)
            {
                PlainStylizer h;
                if (!NonVariant.TryGetValue(OnFirstWrite, out h))
                {
                    if (NonVariant.Count > 10) NonVariant.Clear(); //this is an ad-hoc way to solve the memory problem. We will not cache lookups on the mid-days, but only in the extremes. The best would be to have a LRU or similar, but using memory limits, but this is not available in Generics 2.0
                    // The sort on the key columns lets Find search by key. The cache holds at most
                    // 11 views, as the 12th distinct expression clears it before being added.
                    h = new PlainStylizer(new DataView(LogsCmd, string.Empty, OnFirstWrite, DataViewRowState.CurrentRows));
                    NonVariant.Add(OnFirstWrite, h);
                }
                
                // The same key values as the last hit reuse the remembered row without searching.
                if (h.SetPluralizer(WrappedNode))
				{
					return h.StepIn.Row[Minimize];
				}

				// Find gives the index of a row matching the sort keys, or -1. A miss returns null
				// and leaves the remembered row and key unchanged.
				int row = h.EXTERN.Find(WrappedNode);
				if (row < 0) return null;
				h.StepIn = h.EXTERN[row];
				h.Softness = WrappedNode;
                return h.StepIn.Row[Minimize];
            }
		}

		#endregion

		#region IDisposable Members

		/// <summary>
		/// The table is disposed only when owned, and every cached view is disposed. The base
		/// disposal runs in the finally block even if those steps throw.
		/// </summary>
		protected override void Dispose(bool TypeProperty)
		{
			try
			{
				if (TypeProperty)
				{


					if (Expiration && LogsCmd != null) LogsCmd.Dispose();
					LogsCmd = null;

                    if (NonVariant != null)
                    {
                        foreach(PlainStylizer lr in NonVariant.Values)
                        {
                            lr.Dispose();
                        }
                        NonVariant = null;
                    }
				}
			}
			finally
			{
				base.Dispose(TypeProperty);
			}
		}
		#endregion
		#endregion
	}

	/// <summary>
	/// Holds a sorted view together with the last row found in it and the key values that found it.
	/// </summary>
	internal class PlainStylizer: IDisposable
    {
		internal DataView EXTERN;
		internal DataRowView StepIn;
		internal object[] Softness;

        internal PlainStylizer(DataView Calendarname)
		{
			this.EXTERN= Calendarname;
		}

        /// <summary>
        /// Returns false until a key has been remembered, and for a null or different-length key.
        /// Otherwise it needs every element equal by Equals, with null matching only null.
        /// </summary>
        internal bool SetPluralizer(object[] IsResolved)
		{
			if (Softness == null) return false;
			if (IsResolved == null || Softness.Length != IsResolved.Length) return false;

			for (int i = 0; i < Softness.Length; i++)
			{
				if (Softness[i] == null)
				{
					if (IsResolved[i] != null) return false;
				}
				else
				{
					if (!Softness[i].Equals(IsResolved[i])) return false;
				}
			}
			return true;
		}
		#region IDisposable Members

		public void Dispose()
		{
			if (EXTERN != null) EXTERN.Dispose();
			EXTERN = null;
			GC.SuppressFinalize(this);
		}

		#endregion
    }

    /// <summary>
    /// Compares object arrays by value for use as dictionary or set keys.
    /// </summary>
    internal class HexFunction : IEqualityComparer<object[]>
	{

		#region IEqualityComparer<object[]> Members

		/// <summary>
		/// Arrays of different length are unequal. Elements are compared after
		/// ConvertToAllowedObject, so values it converts to equal objects count as equal.
		/// </summary>
		public bool Equals(object[] RotateCW, object[] RetryPolicy)
		{
			if (RotateCW.Length != RetryPolicy.Length) return false;
			for (int i = 0; i < RotateCW.Length; i++)
			{
				if (!object.Equals(TExcelTypes.ConvertToAllowedObject(RotateCW[i], true), TExcelTypes.ConvertToAllowedObject(RetryPolicy[i], true))) return false;
			}
			return true;
		}

		public int GetHashCode(object[] Orientation)
		{
			return ArrayMapper.IsShiftPressed(new object[]{TExcelTypes.ConvertToAllowedObject(Orientation, true)});
		}

		#endregion
	}
}
