/*
 * Exposes a System.Data DataTable as a VirtualDataTable for reports, mapping column queries to its
 * DataColumns and building states through ServiceImage. Filtering and distinct operations copy
 * matching rows into new DataTables that the new ArraySeq owns and disposes. Each copy keeps the
 * relation table of its parent, so GetRelationWith can still find DataRelations defined on the
 * table first loaded. Legacy lookups search sorted DataViews kept in a small per-instance cache
 * under a lock. LineRange instead builds complete key-to-value dictionaries from a data state,
 * using TObjectArrayComparer so arrays with equal contents act as one key.
 */
using System;
using System.Linq;
using System.Linq.Expressions;
using System.Text;
using FlexCel.Core;
using System.Data;
using System.Collections.Generic;
using System.Globalization;

namespace FlexCel.Report
{
    #region ArraySeq
    /// <summary>
    /// Implements IVirtualDataGroup for a Data Table
    /// </summary>
    internal class ArraySeq : VirtualDataTable
    {
        /// <summary>
        /// The DataTable whose rows and columns this instance exposes; column queries and lookup
        /// views all read it. Dispose sets it to null.
        /// </summary>
        internal DataTable TextBox;
        /// <summary>
        /// True only for the copies made in FilterData and GetDistinct. Dispose disposes TextBox
        /// only when this is set, so a view that shares its parent's table never disposes it.
        /// </summary>
        private readonly bool OwnsTable;
        /// <summary>
        /// Serializes Askpass, because cache entries hold last-row state that each call reads and
        /// rewrites.
        /// </summary>
        private readonly object LookupLock = new object();
        private TLookupCacheDictionary LookupCache;
        /// <summary>
        /// Table whose ChildRelations GetRelationWith searches. Filtered and distinct copies
        /// receive their parent's value, so they keep matching relations of the original table even
        /// though their rows live in a new DataTable.
        /// </summary>
        internal DataTable VimBufferData;

        public ArraySeq(string tableName, VirtualDataTable createdBy, DataTable data, 
            bool ownsTable, DataTable relationTable): base(tableName, createdBy)
        {
            TextBox = data;
            OwnsTable = ownsTable;
            LookupCache = new TLookupCacheDictionary();
            VimBufferData = relationTable;
        }

        /// <summary>
        /// With no separate relation table, the data table itself supplies the relations.
        /// </summary>
        public ArraySeq(string tableName, VirtualDataTable createdBy, DataTable data, bool ownsTable) :
            this(tableName, createdBy, data, ownsTable, data) { }
      
        #region Overrides

        public override CultureInfo Locale
        {
            get { return TextBox.Locale; }
        }

        public override VirtualDataTableState CreateState(string sort, TMasterDetailLink[] masterDetailLinks, TSplitLink splitLink)
        {
            return new ServiceImage(this, TextBox, sort, masterDetailLinks, splitLink);
        }

        public override int ColumnCount
        {
            get { return TextBox.Columns.Count; }
        }

        public override int GetColumn(string columnName)
        {
            // The string indexer of DataColumnCollection returns null for an unknown name, which
            // becomes -1 here instead of an exception.
            DataColumn c = TextBox.Columns[columnName];
            if (c == null) return -1;
            return c.Ordinal;
        }

        public override string GetColumnName(int columnIndex)
        {
            return TextBox.Columns[columnIndex].ColumnName;
        }
        
        public override string GetColumnCaption(int columnIndex)
        {
            return TextBox.Columns[columnIndex].Caption;
        }

        public override VirtualDataTable FilterData(string newDataName, string rowFilter)
        {
            // An empty filter copies nothing: the new instance shares TextBox and passes ownsTable
            // false, so disposing it leaves the data alone.
            if (string.IsNullOrEmpty(rowFilter)) return new ArraySeq(newDataName, this, TextBox, false, VimBufferData);

            DataTable Result = null;
            try
            {
                // The view keeps only current rows that match the filter expression. Clone copies
                // the schema without rows, ImportRow copies each match, and
                // BeginLoadData/EndLoadData suspend notifications and constraints while loading.
                using (DataView FilteredView = new DataView(TextBox, rowFilter, string.Empty, DataViewRowState.CurrentRows))
                {
                    Result = TextBox.Clone();
                    Result.BeginLoadData();
                    try
                    {
                        foreach (DataRowView drv in FilteredView)
                        {
                            Result.ImportRow(drv.Row);
                        }
                    }
                    finally
                    {
                        Result.EndLoadData();
                    }
                    return new ArraySeq(newDataName, this, Result, true, VimBufferData);
                }
            }
            catch
            {
                // A copy that failed while loading is disposed before the exception propagates.
                // Once it is wrapped in the returned ArraySeq, that instance owns it.
                if (Result != null) Result.Dispose();
                throw;
            }
        }
        
        public override VirtualDataTable GetDistinct(string newDataName, int[] filterFields)
        {
            DataColumn[] Cols = GetColumns(TextBox, filterFields);
            // A case-sensitive table can use DataView.ToTable with distinct set. Case-insensitive
            // tables take the manual path below, so strings that differ only in case, width, kana
            // type, diacritics or surrounding spaces collapse into one row.
            if (TextBox.CaseSensitive)
            {
                DataTable Result = null;
                try
                {
                    using (DataView drv = new DataView(TextBox))
                    {
                        string[] ColNames = new string[Cols.Length];
                        for (int i = 0; i < ColNames.Length; i++) ColNames[i] = Cols[i].ColumnName;

                        Result = drv.ToTable(TextBox.TableName, true, ColNames);
                        return new ArraySeq(newDataName, this, Result, true, VimBufferData);
                    }
                }
                catch
                {
                    if (Result != null) Result.Dispose();
                    throw;
                }
            }

            // Sorting by the distinct columns puts equal values next to each other, so each row is
            // compared only with the last row kept. Columns Country and City give the sort string
            // "Country,City".
            string Sort = GetSortString(Cols);

            DataTable dtDistinct = new DataTable();
            try
            {
                dtDistinct.Locale = TextBox.Locale;
                dtDistinct.CaseSensitive = TextBox.CaseSensitive;

                // Only name, type and mapping are copied from each source column, and the
                // copied columns form the primary key when none of them allows DBNull.
                CreateColumns(Cols, dtDistinct);

                using (DataView SortedView = new DataView(TextBox, string.Empty, Sort, DataViewRowState.CurrentRows))
                {
                    // LastRow stays null until the first row is loaded, so the first sorted row is
                    // always added.
                    object[] LastRow = null;
                    dtDistinct.BeginLoadData();
                    foreach (DataRowView drv in SortedView)
                    {
                        AddDistinctRow(Cols, drv, dtDistinct, ref LastRow);
                    }
                    dtDistinct.EndLoadData();
                    return new ArraySeq(newDataName, this, dtDistinct, true, VimBufferData);
                }
            }
            catch
            {
                dtDistinct.Dispose();
                throw;
            }
        }
        
        /// <summary>
        /// Maps column ordinals to DataColumns. An index outside the table makes the collection
        /// indexer throw.
        /// </summary>
        private static DataColumn[] GetColumns(DataTable table, int[] columnIndexes)
        {
            DataColumn[] Cols = new DataColumn[columnIndexes.Length];
            for (int i = 0; i < Cols.Length; i++)
            {
                Cols[i] = table.Columns[columnIndexes[i]];
            }
            return Cols;
        }

        private static string GetSortString(DataColumn[] columns)
        {
            // With no columns the sort string is empty, and the view keeps table order.
            if (columns.Length == 0) return string.Empty;

            StringBuilder sb = new StringBuilder(columns[0].ColumnName);
            for (int i = 1; i < columns.Length; i++)
            {
                sb.Append(",");
                sb.Append(columns[i].ColumnName);
            }
            return sb.ToString();
        }
        
        private static void CreateColumns(DataColumn[] sourceColumns, DataTable table)
        {
            DataColumn[] ColsQ = new DataColumn[sourceColumns.Length];
            for (int i = 0; i < sourceColumns.Length; i++)
            {
                DataColumn c = sourceColumns[i];
                ColsQ[i] = new DataColumn(c.ColumnName, c.DataType, string.Empty, c.ColumnMapping);
                table.Columns.Add(ColsQ[i]);
            }
            // With a primary key over every column, LoadDataRow updates an existing row whose key
            // matches instead of adding a second one. Key columns cannot hold DBNull, so the key is
            // only set when no source column allows it.
            if (Array.TrueForAll(sourceColumns, c => !c.AllowDBNull)) table.PrimaryKey = ColsQ;
        }

        /// <summary>
        /// DBNull equals only DBNull, and null equals only null. Strings are trimmed and compared
        /// with the table's culture, ignoring diacritics, kana type and width, and also case unless
        /// the table is case sensitive. For example, " Café" and "cafe" match in a case-insensitive
        /// table. Other values use Equals, so boxed values of different types, such as int 1 and
        /// long 1, differ.
        /// </summary>
        private static bool SameValue(object value1, object value2, DataTable table)
        {
            if (value1 == DBNull.Value && value2 == DBNull.Value) return true;
            if (value1 == DBNull.Value || value2 == DBNull.Value) return false;
            if (object.Equals(value1, null) && object.Equals(value2, null)) return true;
            if (object.Equals(value1, null) || object.Equals(value2, null)) return false;

            string String1 = value1 as string;
            string String2 = value2 as string;
            if (String1 != null && String2 != null)
            {
                String1 = String1.Trim();
                String2 = String2.Trim();

                const CompareOptions co = CompareOptions.IgnoreNonSpace | CompareOptions.IgnoreKanaType | CompareOptions.IgnoreWidth;
                if (table.CaseSensitive) return table.Locale.CompareInfo.Compare(String1, String2, co) == 0;
                return table.Locale.CompareInfo.Compare(String1, String2, co | CompareOptions.IgnoreCase) == 0;
            }

            return value1.Equals(value2);
        }

        /// <summary>
        /// Compares position by position over the length of values1. Any single mismatch makes the
        /// rows different.
        /// </summary>
        private static bool SameValues(object[] values1, object[] values2, DataTable table)
        {
            for (int i = 0; i < values1.Length; i++)
            {
                if (!SameValue(values1[i], values2[i], table)) return false;
            }
            return true;
        }

        private static void AddDistinctRow(DataColumn[] columns, DataRowView sourceRow, DataTable table, ref object[] lastValues)
        {
            // Values are read by name from the sorted source row in the order of columns. This is
            // the order CreateColumns gave the new table.
            object[] Values = new object[columns.Length];
            for (int i = 0; i < Values.Length; i++)
            {
                Values[i] = sourceRow[columns[i].ColumnName];
            }

            // Efficient Not distinct test.
            if (lastValues != null)
            {
                // Because the view is sorted, checking the previous kept row is enough. In a
                // case-insensitive table with sorted rows "ab", "AB " and "b", the row "AB " trims
                // to match "ab" and is skipped, while "b" differs and is loaded.
                if (SameValues(lastValues, Values, table)) return;
            }

            // With acceptChanges true the row is added as unchanged. If CreateColumns set a
            // primary key and an existing row has the same key, that row is overwritten instead of
            // duplicated.
            table.LoadDataRow(Values, true);
            lastValues = Values; //keep the values of the loaded row to compare them with the next row.
        }

        /// <summary>
        /// Follows the detail table's CreatedBy chain to the nearest ArraySeq. The first relation
        /// in this table's relation table whose child table is that ArraySeq's relation table then
        /// supplies the linked columns. The result is null when there is no ArraySeq or no such
        /// relation.
        /// </summary>
        public override TRelation GetRelationWith(VirtualDataTable detailTable)
        {
            //look if source is an ArraySeq somewhere here.
            VirtualDataTable Source = detailTable;

            ArraySeq SourceArray = null;
            while (Source != null)
            {
                SourceArray = Source as ArraySeq;
                if (SourceArray != null) break;
                Source = Source.CreatedBy;
            }

            if (SourceArray == null) return null; //Couldn't get an ArraySeq as source.
            if (VimBufferData.ChildRelations == null) return null;

            foreach (DataRelation cr in VimBufferData.ChildRelations)
            {
                if (cr.ChildTable != SourceArray.VimBufferData) continue;
                return new TRelation(this, SourceArray,
                    GetColumnIndexes(cr.ParentColumns, this),
                    GetColumnIndexes(cr.ChildColumns, SourceArray));
            }
            return null;
        }

        /// <summary>
        /// Columns are matched by name in each ArraySeq's own table. A copy without one of the
        /// columns, such as a distinct table holding only its distinct fields, yields -1 for it.
        /// </summary>
        private static int[] GetColumnIndexes(DataColumn[] columns, ArraySeq table)
        {
            int[] Result = new int[columns.Length];
            for (int i = 0; i < Result.Length; i++)
            {
                Result[i] = table.GetColumn(columns[i].ColumnName);
            }
            return Result;
        }

        public override object Lookup(TLookupFieldDefinition lookupField, object[] keyValues, string lookupKey)
        {
            // Legacy mode uses the cached sorted-view search in Askpass; otherwise the base class
            // performs the lookup.
            if (FlexCelReport.UseLegacyLookup)
            {
                return Askpass(lookupField.ResultField, lookupField.OriginalKeyFieldsDefinition, keyValues);
            }
            return base.Lookup(lookupField, keyValues, lookupKey);
        }

        /// <summary>
        /// Performs a MasterDetail Lookup.
        /// </summary>
        /// <param name="resultField">The column of the detail table that will be used as result.</param>
        /// <param name="keyFields">A definition of each field used as key.</param>
        /// <param name="keyValues">A value for each field in the key.</param>
        public object Askpass(int resultField, string keyFields, object[] keyValues)
        {
            // The cache is keyed by the key field definition, compared case-insensitively. Each
            // entry keeps a DataView sorted by those fields, plus the last row found and the keys
            // that found it.
            lock (LookupLock)
            {
                TLookupCacheEntry Entry;
                //try to find in our cache, since the result is normally almost the same row,
                //this tends to be eficient.
                if (!LookupCache.TryGetValue(keyFields, out Entry))
                {
                    // Once more than 10 definitions are cached, the whole cache is cleared before
                    // the next add, so it never holds more than 11 views.
                    if (LookupCache.Count > 10) LookupCache.Clear();

                    // The view is sorted by keyFields because DataView.Find searches the sort
                    // columns, taking one key value per sort column.
                    Entry = new TLookupCacheEntry(new DataView(TextBox, string.Empty, keyFields, DataViewRowState.CurrentRows));
                    LookupCache.Add(keyFields, Entry);
                }
                // A repeat of the previous call's key values skips Find and reads the remembered
                // row directly.
                if (Entry.SameKeys(keyValues)) return Entry.LastRow.Row[resultField];


                //search for the best row on the sorted view.
                int n = Entry.View.Find(keyValues);
                // No match returns null. LastRow and LastKeys keep the previous match.
                if (n < 0) return null;

                //save the result offset for next results.
                Entry.LastRow = Entry.View[n];
                Entry.LastKeys = keyValues;
                return Entry.LastRow.Row[resultField];
            }
        }

        #endregion

        #region IDisposable Members
        protected override void Dispose(bool disposing)
        {
            try
            {
                // Managed objects are released only when disposing. base.Dispose runs in finally
                // even if disposing the table or a view throws.
                if (disposing)
                {
                    if (OwnsTable && TextBox != null) TextBox.Dispose();
                    TextBox = null;

                    if (LookupCache != null)
                    {
                        // Every cached sorted view is disposed before the cache is dropped.
                        foreach (TLookupCacheEntry Entry in LookupCache.Values) Entry.Dispose();
                        LookupCache = null;
                    }
                }
            }
            finally
            {
                base.Dispose(disposing);
            }
        }
        #endregion
    }
    #endregion

    #region Support classes
    /// <summary>
    /// One cached sorted view for a key definition, with the row most recently found in it and the
    /// key values used to find it.
    /// </summary>
    internal class TLookupCacheEntry : IDisposable
    {
        internal DataView View;
        internal DataRowView LastRow;
        internal object[] LastKeys;

        internal TLookupCacheEntry(DataView view)
        {
             View = view;
        }

        /// <summary>
        /// No earlier match, a null or different-length key array, or any element that fails Equals
        /// means no match. A null in LastKeys matches only a null.
        /// </summary>
        internal bool SameKeys(object[] keys)
        {
            if (LastKeys == null) return false;
            if (keys == null || LastKeys.Length != keys.Length) return false;

            for (int i = 0; i < LastKeys.Length; i++)
            {
                if (LastKeys[i] == null)
                {
                    if (keys[i] != null) return false;
                }
                else
                {
                    if (!LastKeys[i].Equals(keys[i])) return false;
                }
            }
            return true;
        }
        #region IDisposable Members

        public void Dispose()
        {
            // A second call finds View null and only suppresses finalization again.
            if (View != null) View.Dispose();
            View = null;
            GC.SuppressFinalize(this);
        }

        #endregion
    }


    /// <summary>
    /// Key field definitions that differ only in letter case share one cache entry.
    /// </summary>
    internal sealed class TLookupCacheDictionary: Dictionary<string, TLookupCacheEntry>
    {
        public TLookupCacheDictionary()
            : base(StringComparer.OrdinalIgnoreCase)
        {
        }
    }

    /// <summary>
    /// Holds, for each lookup field, a dictionary from key values to a result, built once by
    /// ParseFontStyle. BindBlob reports whether that has happened. ReadPosMap needs it, because the
    /// indexer throws KeyNotFoundException for a field never loaded.
    /// </summary>
    internal class LineRange
    {
        private readonly Dictionary<TLookupFieldDefinition, Dictionary<object[], object>> Lookups
            = new Dictionary<TLookupFieldDefinition, Dictionary<object[], object>>();

        /// <summary>
        /// Object arrays compare by reference by default. This comparer makes arrays with equal
        /// contents one key.
        /// </summary>
        private static readonly TObjectArrayComparer KeyComparer = new TObjectArrayComparer();

        internal bool BindBlob(TLookupFieldDefinition lookupField)
        {
            return Lookups.ContainsKey(lookupField);
        }

        internal void ParseFontStyle(VirtualDataTableState state, TLookupFieldDefinition lookupField)
        {
            // Reads rows from MoveFirst until Eof and stores the result field under the row's key
            // fields. Rows that repeat a key overwrite earlier ones, so the last one wins.
            // Dictionary.Add throws if this field was already loaded.
            Dictionary<object[], object> Values = new Dictionary<object[], object>(KeyComparer);
            state.MoveFirst();
            while (!state.Eof())
            {
                object[] Key = new object[lookupField.KeyFields.Length];
                for (int i = 0; i < Key.Length; i++)
                {
                    Key[i] = state.GetValue(lookupField.KeyFields[i]);
                }
                Values[Key] = state.GetValue(lookupField.ResultField);

                state.AddGotoOrigin();
            }
            Lookups.Add(lookupField, Values);
        }

        internal object ReadPosMap(TLookupFieldDefinition lookupField, object[] keyValues)
        {
            object ReturnValue;
            // A key with no stored row returns null.
            if (Lookups[lookupField].TryGetValue(keyValues, out ReturnValue)) return ReturnValue;
            return null;
        }
    
    }

    /// <summary>
    /// Arrays of different lengths never match. Otherwise each element pair is passed through
    /// ConvertToAllowedObject and compared with object.Equals, so two nulls count as equal.
    /// </summary>
    internal class TObjectArrayComparer : IEqualityComparer<object[]>
    {
        public bool Equals(object[] x, object[] y)
        {
            if (x.Length != y.Length) return false;

            for (int i = 0; i < x.Length; i++)
            {
                if (!object.Equals(TExcelTypes.ConvertToAllowedObject(x[i], true), 
                                   TExcelTypes.ConvertToAllowedObject(y[i], true))) return false;   
            }
            return true;
        }

        public int GetHashCode(object[] obj)
        {
            return FlexCel.Core.HashCombiner.ValidateFloat(new object[] { TExcelTypes.ConvertToAllowedObject(obj, true) });
        }
    }
    #endregion
}
