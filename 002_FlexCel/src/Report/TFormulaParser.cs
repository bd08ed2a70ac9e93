using System;
using System.Collections.Generic;

using FlexCel.Core;

namespace FlexCel.Report
{
    /// <summary>
    /// Immutable record of one command's server name, cache key, titles and notes; the arrays are
    /// stored as passed, not copied, so the caller's arrays and these properties share contents.
    /// </summary>
    internal class TCommandInfo
    {
        private readonly string FServerName;
        private readonly string FCacheKey;
        private readonly string[] FTitles;
        private readonly string[] FCorruptionNotes;

        public TCommandInfo(string serverName, string cacheKey, string[] titles, string[] corruptionNotes)
        {
            FServerName = serverName;
            FCacheKey = cacheKey;
            FTitles = titles;
            FCorruptionNotes = corruptionNotes;
        }

        public string[] Titles { get { return FTitles; } }
        public string[] CorruptionNotes { get { return FCorruptionNotes; } }
        public string ServerName { get { return FServerName; } }
        public string CacheKey { get { return FCacheKey; } }
    }

    /// <summary>
    /// Thin wrapper over a List that keeps insertion order; the indexer throws
    /// ArgumentOutOfRangeException for an index outside 0..Count-1, as List does.
    /// </summary>
    internal sealed class TCommandInfoList : System.Collections.Generic.IEnumerable<TCommandInfo>
    {
        private readonly System.Collections.Generic.List<TCommandInfo> FList;

        public TCommandInfoList()
        {
            FList = new System.Collections.Generic.List<TCommandInfo>();
        }

        public void Clear()
        {
            FList.Clear();
        }

        public void Add(TCommandInfo command)
        {
            FList.Add(command);
        }

        public TCommandInfo this[int index]
        {
            get { return FList[index]; }
        }

        public int Count { get { return FList.Count; } }

        #region IEnumerable<...> Members

        /// <summary>
        /// Both enumerators are implemented explicitly, so foreach over this type enumerates the
        /// inner list directly.
        /// </summary>
        System.Collections.Generic.IEnumerator<TCommandInfo> System.Collections.Generic.IEnumerable<TCommandInfo>.GetEnumerator()
        {
            return FList.GetEnumerator();
        }

        #endregion

        #region IEnumerable Members

        System.Collections.IEnumerator System.Collections.IEnumerable.GetEnumerator()
        {
            return FList.GetEnumerator();
        }

        #endregion
    }

    /// <summary>
    /// Holds one key-to-result dictionary per lookup definition; a definition must be loaded with
    /// LoadDefinition before GetValue is called for it.
    /// </summary>
    internal class TLookupCache
    {
        /// <summary>
        /// Outer keys are structs compared through TLookupFieldDefinition's overridden Equals and
        /// GetHashCode, so two definitions with the same key and result columns share one entry
        /// even if their original text differs.
        /// </summary>
        private readonly System.Collections.Generic.Dictionary<TLookupFieldDefinition, System.Collections.Generic.Dictionary<object[], Object>> FResults = new System.Collections.Generic.Dictionary<TLookupFieldDefinition, System.Collections.Generic.Dictionary<object[], Object>>();
        /// <summary>
        /// The comparer keeps no state, so one static instance serves every inner dictionary.
        /// </summary>
        private static readonly TLookupEqualityComparer FComparer = new TLookupEqualityComparer();

        /// <summary>
        /// Callers use this to avoid loading a definition twice, because LoadDefinition adds with
        /// Dictionary.Add and that throws on a duplicate definition.
        /// </summary>
        internal bool ContainsDefinition(TLookupFieldDefinition aDef)
        {
            return FResults.ContainsKey(aDef);
        }

        /// <summary>
        /// Walks the whole state from MoveFirst until Eof, building a key array from the key
        /// columns of each row and storing the result column value under that key.
        /// </summary>
        internal void LoadDefinition(VirtualDataTableState aState, TLookupFieldDefinition aDef)
        {
            // Keys are object arrays, so without FComparer two arrays with equal contents would be
            // different keys and no lookup would ever hit.
            System.Collections.Generic.Dictionary<object[], object> results = new System.Collections.Generic.Dictionary<object[], object>(FComparer);
            aState.MoveFirst();
            while (!aState.Eof())
            {
                // A new array per row is needed because the dictionary keeps the array itself as
                // the key; reusing one buffer would change keys already stored.
                object[] key = new object[aDef.KeyFields.Length];
                for (int i = 0; i < key.Length; i++)
                {
                    key[i] = aState.GetValue(aDef.KeyFields[i]);
                }
                // The indexer assignment lets a repeated key overwrite the earlier row, so with
                // duplicate keys the last row read wins instead of an exception.
                results[key] = aState.GetValue(aDef.ResultField);
                // AddGotoOrigin is called on the state once per row before Eof is tested again.
                aState.AddGotoOrigin();
            }

            FResults.Add(aDef, results);
        }

        /// <summary>
        /// Indexing FResults throws KeyNotFoundException if the definition was never loaded; an
        /// unknown key only yields null.
        /// </summary>
        internal object GetValue(TLookupFieldDefinition aDef, object[] key)
        {
            object val;
            if (FResults[aDef].TryGetValue(key, out val)) return val;
            //Lookup not found.
            return null;
        }
    }

    /// <summary>
    /// Represents a lookup column (like) in a virtual data table.
    /// </summary>
    public struct TLookupFieldDefinition
    {
        /// <summary>
        /// Copy of the caller's key column numbers, taken in the constructor so later edits to the
        /// passed array do not change equality or hashing.
        /// </summary>
        private readonly int[] FKeyFields;
        private readonly int FResultField;
        private readonly string FOriginalKeyFieldsDefinition;

        /// <summary>
        /// Creates a new Lookup Field Definition.
        /// </summary>
        /// <param name="aKeyFields">Key column number.</param>
        /// <param name="aResultField">Result column number (just as value field in MasterDetail level). </param>
        /// <param name="aOriginalKeyFieldsDefinition"></param>
        public TLookupFieldDefinition(int[] aKeyFields, int aResultField, string aOriginalKeyFieldsDefinition)
        {
            // The original text is stored before validation and takes no part in equality or
            // hashing.
            FOriginalKeyFieldsDefinition = aOriginalKeyFieldsDefinition;
            // An empty or null key list is rejected, because a lookup with no key columns would
            // map every row to the same key.
            if (aKeyFields == null || aKeyFields.Length == 0) FlxMessages.ThrowException(FlxErr.ErrEmptyKeyNames);
            // Copies element by element so the struct holds its own array rather than the
            // caller's.
            FKeyFields = new int[aKeyFields.Length];
            for (int i = 0; i < aKeyFields.Length; i++)
                FKeyFields[i] = aKeyFields[i];
            FResultField = aResultField;
        }

        /// <summary>
        /// The lookup table key fields.
        /// </summary>
        public int[] KeyFields
        {
            get {return FKeyFields; }
        }

        /// <summary>
        /// The lookup table result fields.
        /// </summary>
        public int ResultField
        {
            get { return FResultField; }
        }


        /// <summary>
        /// KeyFields and ResultField as user written them (for instance can include the - sign)
        /// </summary>
        public string OriginalKeyFieldsDefinition { get => FOriginalKeyFieldsDefinition;}


        /// <summary>
        /// Serves as a hash function for a particular type. 
        /// </summary>
        /// <returns>A hash code for the current Object. </returns>
        public override int GetHashCode()
        {
            // Combines the result column with the key columns and leaves out the original text,
            // matching operator == so equal definitions hash alike.
            return FlexCel.Core.HashCombiner.FromStream(FResultField, FlexCel.Core.HashCombiner.ProcessScript(FKeyFields));
        }

        /// <summary>
        /// Indicates whether this object is equal to another.
        /// </summary>
        /// <param name="a1"></param>
        /// <param name="a2"></param>
        /// <returns>True if both objects are equal.</returns>
        public static bool operator ==(TLookupFieldDefinition a1, TLookupFieldDefinition a2)
        {
            // Equality compares the result column first and then the key columns in order, so keys
            // (1,2) and (2,1) are different definitions.
            if (a1.FResultField != a2.FResultField) return false;
            // FKeyFields is null only for a default-constructed struct, since the constructor
            // always fills it; two default values compare equal here.
            if (a1.FKeyFields == null) return a2.FKeyFields == null;
            if (a1.FKeyFields.Length != a2.FKeyFields.Length) return false;
            
            for (int i = 0; i < a1.FKeyFields.Length; i++)
            {
                if (a1.FKeyFields[i] != a2.FKeyFields[i]) return false;
            }
            return true;
        }

        /// <summary>
        /// Indicates whether this object is different from another.
        /// </summary>
        /// <param name="a1"></param>
        /// <param name="a2"></param>
        /// <returns>True if both objects are different.</returns>
        public static bool operator !=(TLookupFieldDefinition a1, TLookupFieldDefinition a2)
        {
            return !(a1 == a2);
        }


        /// <summary>
        /// Indicates whether this instance is equal to another object.
        /// </summary>
        /// <param name="obj">An object.</param>
        /// <returns>True if the objects are equal.</returns>
        public override bool Equals(object obj)
        {
            TLookupFieldDefinition a;
            // FlxUtils.IsValType is called with obj and the out value; Equals returns false when
            // it does not succeed.
            if (!FlxUtils.IsValType(obj, out a)) return false;
            return this == a;
        }
    }

    /// <summary>
    /// Compares key arrays element by element after normalizing each value, so rows read from
    /// different sources can still match.
    /// </summary>
    internal class TLookupEqualityComparer : System.Collections.Generic.IEqualityComparer<object[]>
    {
        #region IEqualityComparer<...> Members

        public bool Equals(object[] x, object[] y)
        {
            // Reference equality covers both arrays being the same instance or both being null.
            if (x == y) return true;
            if (x == null) return false;
            // Arrays of different length never match, for instance a two-column key against a
            // three-column one.
            if (x.Length != y.Length) return false;
            for (int i = 0; i < x.Length; i++)
            {
                // Each element is converted with ConvertToAllowedObject before comparing, so
                // values that become equal after conversion match as keys; a rich string (a key
                // typed in the template) matches by its text.
                if (!object.Equals(KeyValue(x[i]), KeyValue(y[i]))) return false;
            }
            return true;
        }

        /// <summary>
        /// Normalizes one key element: the value goes through ConvertToAllowedObject and a
        /// TRichString result is reduced to its plain text, which is what Equals compares.
        /// </summary>
        private static object KeyValue(object value)
        {
            object v = TExcelTypes.ConvertToAllowedObject(value, true);
            return v is TRichString rs ? rs.ToString() : v;
        }

        /// <summary>
        /// The hash is taken from ConvertToAllowedObject applied to the whole key array, wrapped in
        /// a one-element array and passed to HashCombiner.ValidateFloat.
        /// </summary>
        public int GetHashCode(object[] obj)
        {
            return FlexCel.Core.HashCombiner.ValidateFloat(new object[] { TExcelTypes.ConvertToAllowedObject(obj, true) });
        }

        #endregion
    }

    /// <summary>
    /// Table wrapper that limits how many rows its states report to FTotalCount while passing
    /// columns, locale and relations to the inner table.
    /// </summary>
    internal class TTopRowsTable : VirtualDataTable
    {
        /// <summary>
        /// Inner table that supplies the data, columns and relations.
        /// </summary>
        internal VirtualDataTable FTable;
        /// <summary>
        /// Maximum row count reported; a smaller inner table reports its own count.
        /// </summary>
        internal int FTotalCount;


        public TTopRowsTable(string tableName, VirtualDataTable rootTable, VirtualDataTable table, int totalCount) : base(tableName, rootTable)
        {
            FTable = table;
            FTotalCount = totalCount;
        }

        public override System.Globalization.CultureInfo Locale
        {
            get { return FTable.Locale; }
        }


        /// <summary>
        /// Wraps the inner table's state so the row cap applies to every state created, whatever
        /// alias or links are used.
        /// </summary>
        public override VirtualDataTableState CreateState(string aTableAlias, TMasterDetailLink[] localLinks, TSplitLink aSplitLink)
        {
            return new TTopRowsTableState(this, FTotalCount, FTable.CreateState(aTableAlias, localLinks, aSplitLink));
        }


        #region Column Names
        public override int ColumnCount
        {
            get { return FTable.ColumnCount; }
        }

        public override int GetColumn(string name)
        {
            return FTable.GetColumn(name);
        }

        public override string GetColumnName(int column)
        {
            return FTable.GetColumnName(column);
        }

        public override string GetColumnCaption(int column)
        {
            return FTable.GetColumnCaption(column);
        }
        #endregion

        #region Filtering and Relations
        /// <summary>
        /// The filtered table is wrapped again with the same cap, and this table is passed as its
        /// root, so a filtered top-rows table stays capped.
        /// </summary>
        public override VirtualDataTable FilterData(string tableAlias, string filter)
        {
            return new TTopRowsTable(tableAlias, this, FTable.FilterData(tableAlias, filter), FTotalCount);
        }

        /// <summary>
        /// Distinct rows are capped the same way; the cap is applied after the inner table removes
        /// duplicates.
        /// </summary>
        public override VirtualDataTable GetDistinct(string tableAlias, int[] columns)
        {
            return new TTopRowsTable(tableAlias, this, FTable.GetDistinct(tableAlias, columns), FTotalCount);
        }

        public override TRelation GetRelationWith(VirtualDataTable table)
        {
            return FTable.GetRelationWith(table);
        }
        #endregion
    }

    /// <summary>
    /// State decorator that reports at most FTotalCount rows and passes data access and navigation
    /// to the inner state.
    /// </summary>
    internal class TTopRowsTableState : VirtualDataTableState
    {
        private readonly VirtualDataTableState FDecorated;
        private readonly int FTotalCount;

        public TTopRowsTableState(VirtualDataTable virtualDataTable, int totalCount, VirtualDataTableState decorated): base(virtualDataTable)
        {
            FDecorated = decorated;
            FTotalCount = totalCount;
        }

        /// <summary>
        /// Returns the smaller of the inner count and the cap; for an inner count of 50 and a cap
        /// of 10 it reports 10, and for 4 rows it reports 4.
        /// </summary>
        public override int RowCount
        {
            get
            {
                if (FDecorated.RowCount < FTotalCount) return FDecorated.RowCount;
                return FTotalCount;
            }
        }

        public override object GetValue(int column)
        {
            return FDecorated.GetValue(column);
        }

        /// <summary>
        /// Row reads are passed through unchanged; this method does not check the row against the
        /// cap.
        /// </summary>
        public override object GetValue(int row, int column)
        {
            return FDecorated.GetValue(row, column);
        }

        /// <summary>
        /// MoveFirst calls GetChangesTo on the inner state, and MoveNext calls AddGotoOrigin on it.
        /// </summary>
        public override void MoveFirst()
        {
            FDecorated.GetChangesTo();
        }

        public override void MoveNext()
        {
            FDecorated.AddGotoOrigin();
        }

        public override int Position
        {
            get
            {
                return FDecorated.Position;
            }
        }

        public override void MoveMasterRecord(TMasterDetailLink[] links, TSplitLink splitLink)
        {
            FDecorated.MoveMasterRecord(links, splitLink);
        }

        /// <summary>
        /// Applies the same cap to the count filtered by master-detail links, so detail bands also
        /// see at most FTotalCount rows.
        /// </summary>
        public override int FilteredRowCount(TMasterDetailLink[] links)
        {
            int ret = FDecorated.FilteredRowCount(links);
            if (ret < FTotalCount) return ret;
            return FTotalCount;
        }
    }

    /// <summary>
    /// Table wrapper whose states report at least FNewRowCount rows, rounded up to whole groups of
    /// FColumnCount, filling the extra rows with FDefaultValue.
    /// </summary>
    internal class TPaddedRowsTable : VirtualDataTable
    {
        internal VirtualDataTable FDup;
        /// <summary>
        /// Minimum number of rows the states report, even when the inner table has fewer.
        /// </summary>
        internal int FNewRowCount;
        /// <summary>
        /// Group size for rounding row counts; 0 or 1 means no rounding.
        /// </summary>
        internal int FColumnCount;
        /// <summary>
        /// Value returned for any row that lies past the end of the inner data.
        /// </summary>
        internal object FDefaultValue;

        public TPaddedRowsTable(string tableName, VirtualDataTable rootTable, VirtualDataTable dup, int newRowCount, int columnCount, object defaultValue) : base(tableName, rootTable)
        {
            FDup = dup;
            FNewRowCount = newRowCount;
            FColumnCount = columnCount;
            FDefaultValue = defaultValue;
        }

        public override System.Globalization.CultureInfo Locale
        {
            get { return FDup.Locale; }
        }


        /// <summary>
        /// Each state created gets the same minimum, group size and default value as the table.
        /// </summary>
        public override VirtualDataTableState CreateState(string aTableAlias, TMasterDetailLink[] localLinks, TSplitLink aSplitLink)
        {
            return new TPaddedRowsTableState(this, FNewRowCount, FColumnCount, FDefaultValue, FDup.CreateState(aTableAlias, localLinks, aSplitLink));
        }


        #region Column Names
        public override int ColumnCount
        {
            get { return FDup.ColumnCount; }
        }

        public override int GetColumn(string name)
        {
            return FDup.GetColumn(name);
        }

        public override string GetColumnName(int column)
        {
            return FDup.GetColumnName(column);
        }

        public override string GetColumnCaption(int column)
        {
            return FDup.GetColumnCaption(column);
        }
        #endregion

        #region Filtering and Relations
        /// <summary>
        /// The filtered result is wrapped again with the same padding settings, so filtering
        /// doesn't drop the padding.
        /// </summary>
        public override VirtualDataTable FilterData(string tableAlias, string filter)
        {
            return new TPaddedRowsTable(tableAlias, this, FDup.FilterData(tableAlias, filter), FNewRowCount, FColumnCount, FDefaultValue);
        }

        public override VirtualDataTable GetDistinct(string tableAlias, int[] columns)
        {
            return new TPaddedRowsTable(tableAlias, this, FDup.GetDistinct(tableAlias, columns), FNewRowCount, FColumnCount, FDefaultValue);
        }

        public override TRelation GetRelationWith(VirtualDataTable table)
        {
            return FDup.GetRelationWith(table);
        }
        #endregion
    }

    /// <summary>
    /// State decorator that stretches the inner state to a minimum row count, rounded up to a
    /// multiple of the group size, and returns a default value for rows beyond the real data.
    /// </summary>
    internal class TPaddedRowsTableState : VirtualDataTableState
    {
        private readonly VirtualDataTableState FDuplicate;
        private readonly int FColumnCount;
        private readonly int FNewRowCount;
        private readonly object FDefaultValue;

        /// <summary>
        /// Create a new virtual table state.
        /// </summary>
        /// <param name="virtualDataTable">Virtual table that creates this state.</param>
        /// <param name="newRowCount">Minimum number of virtual rows.</param>
        /// <param name="newColumnCount">Number of virtual columns.</param>
        /// <param name="defaultValue">Default data value for positions outside the data table. Null uses null.</param>
        /// <param name="originalState">Original state decorated with this one.</param>
        public TPaddedRowsTableState(VirtualDataTable virtualDataTable, int newRowCount, int newColumnCount, object defaultValue, VirtualDataTableState originalState) : base(virtualDataTable)
        {
            FDuplicate = originalState;
            FNewRowCount = newRowCount;
            FColumnCount = newColumnCount;
            FDefaultValue = defaultValue;
        }

        /// <summary>
        /// Total number of records in the selection.
        /// </summary>
        public override int RowCount
        {
            get 
            {
                if (FDuplicate.RowCount > FNewRowCount) return RowsToPages(FDuplicate.RowCount);
                return RowsToPages(FNewRowCount);
            }
        }

        /// <summary>
        /// Rounds a row count up to the next multiple of FColumnCount, e.g. 7 rows with 3 per
        /// group: ((7-1)/3+1)*3 = (2+1)*3 = 9, while 6 stays 6.
        /// </summary>
        private int RowsToPages(int rows)
        {
            // Group sizes of 0 or 1 skip rounding, which also avoids dividing by zero.
            if (FColumnCount <= 1) return rows;
            // Zero rows stays zero instead of rounding up to a full group.
            if (rows == 0) return 0;
            return ((rows - 1) / FColumnCount + 1) * FColumnCount;
        }

        #region Data Methods
        /// <summary>
        /// Reads at or past the real row count return the default value, so padded rows never reach
        /// the inner state.
        /// </summary>
        public override object GetValue(int column)
        {
            if (Position >= FDuplicate.RowCount) return FDefaultValue;

            return FDuplicate.GetValue(column);
        }

        /// <summary>
        /// Same rule for direct row access: any row index at or beyond the inner count yields the
        /// default value.
        /// </summary>
        public override object GetValue(int row, int column)
        {
            if (row >= FDuplicate.RowCount) return FDefaultValue;

            return FDuplicate.GetValue(row, column);
        }
        #endregion


        #region Navigation
        /// <summary>
        /// MoveFirst calls GetChangesTo on the inner state.
        /// </summary>
        public override void MoveFirst()
        {
            FDuplicate.GetChangesTo();
        }

        /// <summary>
        /// Once the inner state reports Eof, AddGotoOrigin is no longer called on it while the
        /// padded rows are walked.
        /// </summary>
        public override void MoveNext()
        {
            if (!FDuplicate.Eof()) FDuplicate.AddGotoOrigin();
        }
        #endregion

        #region Master->Detail
        public override void MoveMasterRecord(TMasterDetailLink[] aLinks, TSplitLink aSplitLink)
        {
            FDuplicate.MoveMasterRecord(aLinks, aSplitLink);
        }

        /// <summary>
        /// Uses the larger of the filtered count and the minimum, then rounds up; 2 filtered rows
        /// with a minimum of 4 and a group size of 3 give 6.
        /// </summary>
        public override int FilteredRowCount(TMasterDetailLink[] aLinks)
        {
            int filterRow = FDuplicate.FilteredRowCount(aLinks);
            if (filterRow < FNewRowCount) return RowsToPages(FNewRowCount);
            return RowsToPages(filterRow);
        }

        #endregion
    }

    internal class TDummyDataTable : VirtualDataTable
    {
        internal readonly int FNewRowCount;
        /// <summary>
        /// Column names in the order they were first asked for; the index in this list is the
        /// column number.
        /// </summary>
        private readonly System.Collections.Generic.List<string> FColumners = new System.Collections.Generic.List<string>();

        /// <summary>
        /// The locale is the current thread culture, as no inner table supplies one.
        /// </summary>
        public TDummyDataTable(string tableName, VirtualDataTable rootTable, int newRowCount) : base(tableName, rootTable)
        {
            FNewRowCount = newRowCount;
        }

        public override System.Globalization.CultureInfo Locale
        {
            get { return System.Globalization.CultureInfo.CurrentCulture; }
        }


        public override VirtualDataTableState CreateState(string aTableAlias, TMasterDetailLink[] localLinks, TSplitLink aSplitLink)
        {
            return new TDummyDataTableState(this, FNewRowCount);
        }

        #region Column Names
        public override int ColumnCount
        {
            get { return FColumners.Count; }
        }

        /// <summary>
        /// Matches names ignoring case, and appends a new column for any unknown name, so every
        /// lookup succeeds and ColumnCount grows with each new name.
        /// </summary>
        public override int GetColumn(string name)
        {
            for (int i = 0; i < FColumners.Count; i++)
            {
                if (string.Equals(name, FColumners[i], StringComparison.OrdinalIgnoreCase)) return i;
            }
            FColumners.Add(name);
            return FColumners.Count - 1;
        }

        /// <summary>
        /// A number outside the known names still gets a name built from the number, so callers
        /// never get an index error here.
        /// </summary>
        public override string GetColumnName(int column)
        {
            if (column < 0 || column >= FColumners.Count) return "Test Column " + column.ToString();
            return FColumners[column];
        }

        public override string GetColumnCaption(int column)
        {
            return "Test Column caption" + column.ToString();
        }
        #endregion
    }

    /// <summary>
    /// State for TDummyDataTable that reports a fixed row count and returns text that describes the
    /// requested position instead of stored data.
    /// </summary>
    internal class TDummyDataTableState : VirtualDataTableState
    {
        private readonly int FRowCount;

        /// <summary>
        /// Create a new virtual table state.
        /// </summary>
        /// <param name="virtualDataTable">Virtual table that creates this state.</param>
        /// <param name="newRowCount">Row count.</param>
        public TDummyDataTableState(VirtualDataTable virtualDataTable, int newRowCount) : base(virtualDataTable)
        {
            FRowCount = newRowCount;
        }

        /// <summary>
        /// Total number of records in the selection.
        /// </summary>
        public override int RowCount
        {
            get { return FRowCount; }
        }

        #region Data Methods
        /// <summary>
        /// Builds the text from the current Position and the column number, e.g. "Position: 2,
        /// Column 1".
        /// </summary>
        public override object GetValue(int column)
        {
            return "Position: " + Position.ToString() + ", Column " + column.ToString();
        }

        public override object GetValue(int row, int column)
        {
            return "Row: " + row.ToString() + ", Column " + column.ToString();
        }
        #endregion


        #region Navigation
        /// <summary>
        /// MoveFirst and MoveNext do nothing here, since there is no underlying data to step
        /// through.
        /// </summary>
        public override void MoveFirst()
        {
        }

        public override void MoveNext()
        {
        }

        #endregion
    }

    /// <summary>
    /// Table that has rows but no columns: its state reports FRowCount rows and every column lookup
    /// is handed to FlxMessages.ThrowException as an invalid column.
    /// </summary>
    internal class TNoColumnsDataTable : VirtualDataTable
    {
        internal readonly int FRowCount;

        public TNoColumnsDataTable(string tableName, VirtualDataTable rootTable, int rowCount) : base(tableName, rootTable)
        {
            FRowCount = rowCount;
        }

        public override System.Globalization.CultureInfo Locale
        {
            get { return System.Globalization.CultureInfo.CurrentCulture; }
        }


        public override VirtualDataTableState CreateState(string aTableAlias, TMasterDetailLink[] localLinks, TSplitLink aSplitLink)
        {
            return new TNoColumnsDataTableState(this, FRowCount);
        }


        #region Column Names
        public override int ColumnCount
        {
            get { return 0; }
        }

        /// <summary>
        /// Any name is passed to ThrowException with ErrInvalidColumn, since a table with zero
        /// columns has no valid column to return.
        /// </summary>
        public override int GetColumn(string name)
        {
            FlxMessages.ThrowException(FlxErr.ErrInvalidColumn, name);
            return 0;
        }

        public override string GetColumnName(int column)
        {
            FlxMessages.ThrowException(FlxErr.ErrInvalidColumn, column);
            return String.Empty;
        }

        public override string GetColumnCaption(int column)
        {
            FlxMessages.ThrowException(FlxErr.ErrInvalidColumn, column);
            return String.Empty;
        }
        #endregion
    }

    /// <summary>
    /// State for TNoColumnsDataTable that reports a fixed row count and answers every value read
    /// with null.
    /// </summary>
    internal class TNoColumnsDataTableState : VirtualDataTableState
    {
        private readonly int FRowCount;

        /// <summary>
        /// Create a new virtual table state.
        /// </summary>
        /// <param name="virtualDataTable">Virtual table that creates this state.</param>
        /// <param name="rowCount">Total Number of rows in the table.</param>
        public TNoColumnsDataTableState(VirtualDataTable virtualDataTable, int rowCount) : base(virtualDataTable)
        {
            FRowCount = rowCount;
        }

        /// <summary>
        /// Total number of records in the selection.
        /// </summary>
        public override int RowCount
        {
            get { return FRowCount; }
        }

        #region Data Methods
        public override object GetValue(int column)
        {
            return null;
        }

        public override object GetValue(int row, int column)
        {
            return null;
        }
        #endregion


        #region Navigation
        /// <summary>
        /// MoveFirst and MoveNext do nothing here, since there is no underlying data to step
        /// through.
        /// </summary>
        public override void MoveFirst()
        {
        }

        public override void MoveNext()
        {
        }
        #endregion
    }

    /// <summary>
    /// Mutable pair of a position and a name; as a struct it is copied on assignment, so changing a
    /// copy leaves the original unchanged.
    /// </summary>
    internal struct TPositionAndName
    {
        private int FPosition;
        private string FName;

        public int Position { get { return FPosition; } set { FPosition = value; } }
        public string Name { get { return FName; } set { FName = value; } }

        internal TPositionAndName(int position, string name)
        {
            FPosition = position;
            FName = name;
        }
    }
}
