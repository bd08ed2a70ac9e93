/*
 * Exposes an ADO.NET DataTable as a report data table: column metadata and locale are read
 * straight from PartitionAt, and CreateState hands that table to a JobDataMap for row access.
 * FilterData and GetDistinct build new DataTables and wrap them in new LogHost instances that own
 * them and later dispose them, while SendAs keeps pointing at the original table so DataSet
 * relations still resolve. Legacy lookups cache sorted DataViews per key-column list under a lock.
 * Dispose releases the table only when this instance owns it, and disposes the cached indexes.
 */
#pragma warning disable 1591

using System;
using System.Data;
using System.Globalization;
using System.Text;


namespace FlexCel.Report
{
    /// <summary>
    /// This version of ExcelDataTable uses an ADO.NET DataTable as the underlying data, so any data that can be converted to
    /// a DataTable can be used as input to FlexCel Reports.
    /// Even if using a data access library that does not support natively DataTables, there are hundreds of methods to convert
    /// an object to a DataTable in web sites like http://cod.sourceforge.net/, http://www.codeproject.com, http://msdn.microsoft.com etc.
    /// This data table implementation allows you to use FlexCel Reports to export your data to a wide variety of
    /// blank or preformatted templates.
    /// </summary>
    internal class LogHost: VirtualDataTable
    {
        // keep track of how many indexes have been created and start dropping them when that number is too high.
        //otherwise, memory can build up to use all available ram.
        private readonly object FileInformation = new object();
        /// <summary>
        /// Table that rows, columns and locale are read from; it may be a copy owned by this
        /// instance, as recorded in StatementRole.
        /// </summary>
        internal DataTable PartitionAt;
        /// <summary>
        /// True when PartitionAt was created by FilterData or GetDistinct for this instance, so
        /// Dispose must release it; false when the table belongs to someone else.
        /// </summary>
        private bool StatementRole;
        /// <summary>
        /// Cache of lookup indexes keyed by the comma-separated key column list, compared ignoring
        /// case.
        /// </summary>
        private ImageActions ExactArity;
        /// <summary>
        /// Table whose ChildRelations are searched; filtered and distinct copies inherit it,
        /// because the copies made by Clone or ToTable are not part of the source DataSet.
        /// </summary>
        internal DataTable SendAs;

        /// <summary>
        /// Uses the same table both as the data source and as the relation source.
        /// </summary>
        public LogHost(string OhlohProject, VirtualDataTable IndexLocals, DataTable RedirectUrl, bool StagedEvents)
            : this(OhlohProject, IndexLocals, RedirectUrl, StagedEvents, RedirectUrl)
        {
        }

        public LogHost(string Property3, VirtualDataTable IsUndecided, DataTable IsDebugging, bool InnerFormat, DataTable CryptoKey)
            :base(Property3, IsUndecided)
        {
            PartitionAt = IsDebugging;
            StatementRole = InnerFormat;
            ExactArity = new ImageActions();
            SendAs = CryptoKey;

        }

        public override CultureInfo Locale
        {
            get { return PartitionAt.Locale; }
        }

        public override VirtualDataTableState CreateState(string LocalFileName, TMasterDetailLink[] Discount,
            TSplitLink OldReference)
        {
            return new JobDataMap(this, PartitionAt, LocalFileName, Discount, OldReference);
        }

        #region Methods
        public override int ColumnCount
        {
            get { return PartitionAt.Columns.Count; }
        }

        public override int GetColumn(string Persistence)
        {
            // The name indexer returns null for an unknown name instead of throwing, and that
            // becomes -1, the not-found value the other tables here also return.
            DataColumn Column = PartitionAt.Columns[Persistence];
            if (Column == null) return -1;
            return Column.Ordinal;
        }

        public override string GetColumnName(int ToolTip)
        {
            // An out-of-range index throws IndexOutOfRangeException from the column collection.
            return PartitionAt.Columns[ToolTip].ColumnName;
        }

        public override string GetColumnCaption(int Address1)
        {
            return PartitionAt.Columns[Address1].Caption ;
        }
        #endregion

        #region FilterData
        public override VirtualDataTable FilterData(string UrlCategory, string CurrentNode)
        {
            // An empty filter needs no copy: the new wrapper shares PartitionAt and gets false, so
            // it will not dispose a table it does not own.
            if (string.IsNullOrEmpty(CurrentNode))
            {
                return new LogHost(UrlCategory, this, PartitionAt, false, SendAs);
            }

            DataTable dt = null;
            try
            {
                // The filter is a DataView RowFilter expression, with no sort and only current row
                // versions; an invalid expression throws here, before any table has been created.
                using (DataView dataView = new DataView(PartitionAt, CurrentNode, string.Empty, DataViewRowState.CurrentRows))
                {
                    // Clone copies the schema only, and matching rows are then imported one by
                    // one; BeginLoadData suspends notifications, index upkeep and constraints
                    // during the import, and the finally restores them even if an import fails.
                    dt = PartitionAt.Clone();
                    dt.BeginLoadData();
                    try
                    {
                        foreach (DataRowView LinkObject in dataView)
                        {
                            dt.ImportRow(LinkObject.Row);
                        }
                    }
                    finally
                    {
                        dt.EndLoadData();
                    }
                }
                // The new wrapper owns dt (flag true) and disposes it with itself.
                return new LogHost(UrlCategory, this, dt, true, SendAs);
            }
            catch
            {
                // A copy created before the failure is disposed before rethrowing, since no
                // wrapper has taken ownership of it.
                if (dt != null) dt.Dispose();
                throw;
            }
        }
        #endregion

        #region GetDistinct

        public override VirtualDataTable GetDistinct(string Uppercase, int[] ResponseFlag)
        {
            // Maps the requested ordinals to source columns in the requested order; an ordinal out
            // of range throws here.
            DataColumn[] RequiredColumns = IsNotEmpty(PartitionAt, ResponseFlag);

            // When the table compares strings case-sensitively, DataView.ToTable with distinct set
            // to true produces the result directly; otherwise the pass below compares trimmed
            // strings with the table's culture, ignoring case, accents, kana type and width.
            if (PartitionAt.CaseSensitive)
            {
                DataTable dt = null;
                try
                {
                    using (DataView Dv = new DataView(PartitionAt))
                    {
                        string[] ColumnNames = new string[RequiredColumns.Length];
                        for (int i = 0; i < ColumnNames.Length; i++) ColumnNames[i] = RequiredColumns[i].ColumnName;
                        dt = Dv.ToTable(PartitionAt.TableName, true, ColumnNames);
                    }

                    return new LogHost(Uppercase, this, dt, true, SendAs);
                }
                catch
                {
                    if (dt != null) dt.Dispose();
                    throw;
                }
            }

            // Sorting on all key columns puts rows with equal keys next to each other, so each row
            // only has to be compared with the last kept row. Example: ordinals [0, 2] on columns
            // Name and City give the sort "Name,City".
            string NumberCell = GetNamespaces(RequiredColumns);
            DataTable DistinctDataTable = new DataTable();
            try
            {
                // Copying Locale and CaseSensitive makes the result compare strings the same way
                // as the source; GetAllTypeMaps and the primary key rely on these settings.
                DistinctDataTable.Locale = PartitionAt.Locale;
                DistinctDataTable.CaseSensitive = PartitionAt.CaseSensitive;
                AppendRules(RequiredColumns, DistinctDataTable);

                using (DataView FlatTable = new DataView(PartitionAt, string.Empty, NumberCell, DataViewRowState.CurrentRows))
                {
                    object[] LastRow = null;
                    DistinctDataTable.BeginLoadData();
                    foreach (DataRowView drv in FlatTable)
                    {
                        // OnEmit adds the row only when it differs from the last kept row; LastRow
                        // carries that row from one iteration to the next.
                        OnEmit(RequiredColumns, drv, DistinctDataTable, ref LastRow);
                    }
                    DistinctDataTable.EndLoadData(); ;
                }
                return new LogHost(Uppercase, this, DistinctDataTable, true, SendAs);
            }
            catch
            {
                // On failure the partial table is disposed before rethrowing; on success ownership
                // passes to the new wrapper.
                DistinctDataTable.Dispose();
                throw;
            }
        }

        /// <summary>
        /// A repeated ordinal yields the same column twice, and in the case-insensitive path
        /// AppendRules then throws DuplicateNameException when it adds that name a second time.
        /// </summary>
        private static DataColumn[] IsNotEmpty(DataTable ShouldShow, int[] Orientation)
        {
            DataColumn[] RequiredColumns = new DataColumn[Orientation.Length];
            for (int i = 0; i < RequiredColumns.Length; i++)
            {
                RequiredColumns[i] = ShouldShow.Columns[Orientation[i]];
            }
            return RequiredColumns;
        }

        /// <summary>
        /// Joins column names with commas to form a DataView sort string, so [Name, City] gives
        /// "Name,City"; an empty array gives an empty string, meaning no sort.
        /// </summary>
        private static string GetNamespaces(DataColumn[] IsShuttingDown)
        {
            if (IsShuttingDown.Length == 0) return string.Empty;
            StringBuilder Result = new StringBuilder(IsShuttingDown[0].ColumnName);
            for (int i = 1; i < IsShuttingDown.Length; i++)
            {
                Result.Append(",");
                Result.Append(IsShuttingDown[i].ColumnName);
            }
            return Result.ToString();
        }

        /// <summary>
        /// Adds copies of the key columns and makes them all the primary key, so LoadDataRow can
        /// find a row by key. Primary key columns cannot hold DBNull, so the key is only set when
        /// no source column allows it.
        /// </summary>
        private static void AppendRules(DataColumn[] AutoCrop, DataTable OpenRecent)
        {
            DataColumn[] keys = new DataColumn[AutoCrop.Length];
            for (int i = 0; i < AutoCrop.Length; i++)
            {
                DataColumn c = AutoCrop[i];
                // Only the name, type and column mapping are copied; expressions, defaults and
                // constraints of the source column are not.
                keys[i] = new DataColumn(c.ColumnName, c.DataType, string.Empty, c.ColumnMapping);
                OpenRecent.Columns.Add(keys[i]);
            }
            // Without the key, LoadDataRow always appends a new row, and duplicates are removed
            // only by OnEmit's comparison with the previous row.
            if (Array.TrueForAll(AutoCrop, c => !c.AllowDBNull)) OpenRecent.PrimaryKey = keys;
        }

        /// <summary>
        /// Tests one key value for the distinct pass: DBNull matches only DBNull and null only
        /// null; two strings are trimmed and compared with the table's culture, ignoring accents,
        /// kana type and width, and also case unless the table is case-sensitive; any other pair
        /// uses Equals. Example: " abc " and "ABC" are equal in a case-insensitive table.
        /// </summary>
        private static bool GetAllTypeMaps(object MessageId, object ValueDouble, DataTable Downloadurl)
        {
            if (MessageId == DBNull.Value && ValueDouble == DBNull.Value) return true;
            if (MessageId == DBNull.Value || ValueDouble == DBNull.Value) return false;
            if (MessageId == null)
            {
                if (ValueDouble == null) return true;
                return false;
            }


            string S1 = MessageId as string;
            if (S1 != null)
            {
                string S2 = ValueDouble as string;
                if (S2 != null)
                {
                    S1 = S1.Trim();
                    S2 = S2.Trim();
                    CompareOptions Opt = CompareOptions.IgnoreNonSpace | CompareOptions.IgnoreKanaType | CompareOptions.IgnoreWidth;
                    if (!Downloadurl.CaseSensitive) Opt |= CompareOptions.IgnoreCase;

                    return Downloadurl.Locale.CompareInfo.Compare(S1, S2, Opt) == 0;
                }
            }

            return MessageId.Equals(ValueDouble);
        }

        private static bool AddOrdered(object[] ErrorMessages, object[] ViewBag, DataTable Deletetrigger)
        {
            // Both arrays come from the same column list, so their lengths match; the loop stops
            // at the first position that differs.
            for (int i = 0; i < ErrorMessages.Length; i++)
            {
                if (!GetAllTypeMaps(ErrorMessages[i], ViewBag[i], Deletetrigger)) return false;
            }
            return true;
        }

        private static void OnEmit(DataColumn[] PrepareRecord, DataRowView MinRange, DataTable ViewportHeight,
            ref object[] MessageOrdinal)
        {
            // Reads the key values of the current sorted row by column name, in the order of
            // PrepareRecord.
            object[] NewRow = new object[PrepareRecord.Length];
            for (int i = 0; i < NewRow.Length; i++)
            {
                NewRow[i] = MinRange[PrepareRecord[i].ColumnName];
            }

            // Rows with equal sort keys are adjacent in the sorted view, so comparing with the
            // last kept row is enough. Example: the sorted values A, a, B in a case-insensitive
            // table keep only A and B.
            if (MessageOrdinal != null && AddOrdered(MessageOrdinal, NewRow, ViewportHeight)) return;

            ViewportHeight.LoadDataRow(NewRow, true);

            // Only kept rows become the base for the next comparison; a skipped duplicate leaves
            // it unchanged.
            MessageOrdinal = NewRow;
        }
        #endregion

        #region Relations

        public override TRelation GetRelationWith(VirtualDataTable Values2)
        {
            VirtualDataTable VDT = Values2;
            LogHost Edt = null;
            // Walks up the CreatedBy chain of the other table until it reaches a LogHost, so a
            // detail table wrapped in other proxies still resolves.
            while (VDT != null)
            {
                Edt = VDT as LogHost;
                if (Edt != null) break;
                VDT = VDT.CreatedBy;
            }

            // Relations are searched on the SendAs tables, which filtered and distinct copies
            // share with their source; the column ordinals are then translated by name into this
            // table and the detail table.
            if (Edt != null && SendAs.ChildRelations != null)
            {
                foreach (DataRelation Dr in SendAs.ChildRelations)
                {
                    if (Dr.ChildTable == Edt.SendAs)
                    {
                        return new TRelation(this, Edt, NameConflict2(Dr.ParentColumns, this), NameConflict2(Dr.ChildColumns, Edt));
                    }
                }
            }

            // No DataRelation links the two tables, or no LogHost was found in the chain.
            return null;
        }

        private static int[] NameConflict2(DataColumn[] TextWrapping, LogHost JoinConditions)
        {
            int[] result = new int[TextWrapping.Length];
            for (int i = 0; i < result.Length; i++)
            {
                // A column missing from the table gives -1 at its position, because GetColumn
                // returns -1 for unknown names.
                result[i] = JoinConditions.GetColumn(TextWrapping[i].ColumnName);
            }
            return result;
        }
        #endregion

        #region Lookup

        public override object Lookup(TLookupFieldDefinition  IsSuccess, object[] EndExpression, string SegmentCount)
        {
            // With FlexCelReport.UseLegacyLookup set, the value is answered from a cached sorted
            // DataView; otherwise the base implementation handles the lookup, and SegmentCount is
            // used only there.
            if (FlexCelReport.UseLegacyLookup) return  QuoteWraps2(IsSuccess.ResultField, IsSuccess.OriginalKeyFieldsDefinition, EndExpression);
            return base.Lookup(IsSuccess, EndExpression, SegmentCount);
        }
        

        /// <summary>
        /// HeaderFontSize is the sort string of the key columns, CreateStream is the ordinal of the
        /// result column, and Methodk holds the key values in sort order; the lock serializes
        /// access to the cache and to each index's remembered match.
        /// </summary>
        public object QuoteWraps2(int CreateStream, string HeaderFontSize, object[] Methodk)
        {
            lock (FileInformation)
            {
                DateTimeParser idx;
                if (!ExactArity.TryGetValue(HeaderFontSize, out idx))
                {
                    // A simple size cap: when more than 10 indexes exist, the whole cache is
                    // emptied before the new one is added, so at most 11 entries are kept.
                    if (ExactArity.Count > 10) ExactArity.Clear();

                    // The view is sorted on the key columns, so Find can locate rows by their key
                    // values.
                    idx = new DateTimeParser(new DataView(PartitionAt, string.Empty, HeaderFontSize, DataViewRowState.CurrentRows));
                    ExactArity.Add(HeaderFontSize, idx);
                }


                // When PerformSearch reports a hit, the row stored in KeysPerIndex answers
                // directly, without calling Find.
                if (idx.PerformSearch(Methodk)) return idx.KeysPerIndex.Row[CreateStream];

                // Otherwise Find searches the sorted view; a negative result means no matching row
                // and gives null, and a match is stored together with its key for the next call.
                int i = idx.ILOnly.Find(Methodk);
                if (i < 0) return null;

                idx.KeysPerIndex = idx.ILOnly[i];
                idx.QueueDisabled = Methodk;
                return idx.KeysPerIndex.Row[CreateStream];
            }
        }
        #endregion

        #region IDisposable Members

        /// <summary>
        /// An owned table (StatementRole true) is disposed, while a shared table is only
        /// dereferenced; the finally makes sure the base cleanup runs even if disposing fails.
        /// </summary>
        protected override void Dispose(bool Lastname)
        {
            try
            {
                if (Lastname)
                {
                    if (StatementRole && PartitionAt != null)
                    {
                        PartitionAt.Dispose();
                    }
                    PartitionAt = null;
                    if (ExactArity != null)
                    {
                        foreach (DateTimeParser idx in ExactArity.Values)
                        {
                            idx.Dispose();
                        }
                        ExactArity = null;
                    }
                }
            }
            finally
            {
                base.Dispose(Lastname);
            }
        }
        #endregion
    }

    /// <summary>
    /// Index cache keyed by sort string; OrdinalIgnoreCase makes "Name" and "NAME" share one entry.
    /// </summary>
    internal sealed class ImageActions : System.Collections.Generic.Dictionary<string, DateTimeParser>
    {
        public ImageActions()
            : base(StringComparer.OrdinalIgnoreCase)
        {
        }
    }
}
