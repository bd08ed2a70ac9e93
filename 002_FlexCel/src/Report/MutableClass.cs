/*
 * Exposes an ADO.NET DataTable (IdProperties) as a report table. Filtering, distinct and lookup
 * work through DataView and build new MutableClass wrappers over derived tables. LoginPrompt marks
 * whether the wrapper owns IdProperties and must dispose it. Archive keeps the table whose
 * DataRelations define master-detail links, and it is passed unchanged to every derived wrapper,
 * so relations still resolve after filtering. Lookups cache one sorted DataView per key definition
 * in Reference, and a lock on InnerBinder guards that cache.
 */
using System;
using System.Data;
using System.Globalization;
using System.Text;
using FlexCel.Core;

namespace FlexCel.Report
{
    internal class MutableClass: VirtualDataTable
    {
        internal DataTable IdProperties;
        private readonly bool LoginPrompt;
        private TStringConstToken Reference;
        internal DataTable Archive;
        /// <summary>
        /// This short form uses the data table itself as the relation source.
        /// </summary>
        public MutableClass(string RankCode, VirtualDataTable Addresses, DataTable Decimal1, bool IsObjectId): this(RankCode, Addresses, Decimal1, IsObjectId, Decimal1)
        {
        }

        private readonly object InnerBinder = new object();
        public MutableClass(string ViewType, VirtualDataTable DumbName, DataTable MinLevel, bool IfRange, DataTable CryptoKeyStore) : base(ViewType, DumbName)
        {
            IdProperties = MinLevel;
            LoginPrompt = IfRange;
            Reference = new TStringConstToken();
            Archive = CryptoKeyStore;
        }

        public override CultureInfo Locale
        {
            get { return IdProperties.Locale; }
        }

        public override VirtualDataTableState CreateState(string ParentItem, TMasterDetailLink[] Bodytype, TSplitLink ShouldShow)
        {
            return new CommonUtil(this, IdProperties, ParentItem, Bodytype, ShouldShow);
        }

        public override int ColumnCount
        {
            get { return IdProperties.Columns.Count; }
        }

        public override int GetColumn(string InitialValue)
        {
            DataColumn C = IdProperties.Columns[InitialValue];
            if (C == null) return -1;
            return C.Ordinal;
        }

        public override string GetColumnName(int IsGeneral)
        {
            return IdProperties.Columns[IsGeneral].ColumnName;
        }

        public override string GetColumnCaption(int ShowExpander)
        {
            return IdProperties.Columns[ShowExpander].Caption;
        }

        /// <summary>
        /// With no filter, the new wrapper shares this table and does not own it, so disposing it
        /// leaves the data intact. Otherwise the schema is cloned and the matching rows are copied
        /// into a new owned table. If copying fails, that table is disposed before rethrowing.
        /// </summary>
        public override VirtualDataTable FilterData(string PaidDate, string SomeDate)
        {
            if (string.IsNullOrEmpty(SomeDate)) return new MutableClass(PaidDate, this, IdProperties, false, Archive);

            DataTable Res = null;
            try
            {
                using (DataView DV = new DataView(IdProperties, SomeDate, string.Empty, DataViewRowState.CurrentRows))
                {
                Res = IdProperties.Clone();
                Res.BeginLoadData();
                try
                {
                    foreach (DataRowView R in DV)
                        Res.ImportRow(R.Row);
                }
                finally
                {
                    Res.EndLoadData();
                }
                }
                return new MutableClass(PaidDate, this, Res, true, Archive);
            }
            catch
            {
                if (Res != null) Res.Dispose();
                throw;
            }
        }

        /// <summary>
        /// Turns column indexes into the DataColumn objects of the given table, in the same order.
        /// </summary>
        private static DataColumn[] KillProcess(DataTable TrueStatement, int[] OldReference)
        {
            DataColumn[] Result = new DataColumn[OldReference.Length];
            for (int i = 0; i < Result.Length; i++)
                Result[i] = TrueStatement.Columns[OldReference[i]];
            return Result;
        }

        /// <summary>
        /// Builds a comma-separated list of column names, which GetDistinct passes to DataView as
        /// its sort expression. For columns A and B the result is "A,B", and an empty array gives
        /// an empty string.
        /// </summary>
        private static string Negations(DataColumn[] DisplayFlags)
        {
            if (DisplayFlags.Length == 0) return string.Empty;
            StringBuilder Filter = new StringBuilder(DisplayFlags[0].ColumnName);
            for (int i = 1; i < DisplayFlags.Length; i++)
            {
                Filter.Append(",");
                Filter.Append(DisplayFlags[i].ColumnName);
            }
            return Filter.ToString();
        }

        /// <summary>
        /// Adds fresh copies of the key columns to the target and makes them its primary key when
        /// no source column allows DBNull (a key column cannot hold it). LoadDataRow then updates a
        /// row with an equal key instead of adding a duplicate.
        /// </summary>
        private static void NDCBottomTest(DataColumn[] JsonEncode, DataTable MyMessages)
        {
            DataColumn[] Keys = new DataColumn[JsonEncode.Length];
            for (int i = 0; i < JsonEncode.Length; i++)
            {
                var C = JsonEncode[i];
                Keys[i] = new DataColumn(C.ColumnName, C.DataType, string.Empty, C.ColumnMapping);
                MyMessages.Columns.Add(Keys[i]);
            }
            

            if (Array.TrueForAll(JsonEncode, c => !c.AllowDBNull)) MyMessages.PrimaryKey = Keys;
        }

        /// <summary>
        /// Decides whether two key values count as the same in the case-insensitive distinct path.
        /// Two DBNull values are equal, and one DBNull is never equal to anything else. Strings are
        /// trimmed and compared with the table's locale, ignoring non-spacing marks, kana type and
        /// width, and also case when the table is not case sensitive. For example, "ABC " matches
        /// "abc" in a case-insensitive table. Other values use Equals.
        /// </summary>
        private static bool DeployConsole(object NIndexesWas, object IsDoubleColon, DataTable CanExecute)
        {
            if (NIndexesWas == DBNull.Value && IsDoubleColon == DBNull.Value) return true;
            if (NIndexesWas == DBNull.Value || IsDoubleColon == DBNull.Value) return false;
            if (NIndexesWas == null) return IsDoubleColon == null;
            string S1 = NIndexesWas as string;
            if (S1 != null)
            {
                string S2 = IsDoubleColon as string;
                if (S2 != null)
                {
                    S1 = S1.Trim();
                    S2 = S2.Trim();

                    var Opts = CompareOptions.IgnoreNonSpace | CompareOptions.IgnoreKanaType | CompareOptions.IgnoreWidth;
                    if (!CanExecute.CaseSensitive) Opts |= CompareOptions.IgnoreCase;
                    return CanExecute.Locale.CompareInfo.Compare(S1, S2, Opts) == 0;
                }
            }

            return NIndexesWas.Equals(IsDoubleColon);
        }

        /// <summary>
        /// Both arrays must have the same length, and the comparison stops at the first pair that
        /// differs.
        /// </summary>
        private static bool ReassignValue(object[] IsSynchronized, object[] OpenConnection, DataTable TotalTime)
        {
            for (int i = 0; i < IsSynchronized.Length; i++)
            {
                if (!DeployConsole(IsSynchronized[i], OpenConnection[i], TotalTime)) return false;
            }

            return true;
        }

        /// <summary>
        /// Reads the key columns of one row by name. The row is loaded into the target only when
        /// its key differs from the last one loaded, and that key then becomes the new reference in
        /// QueueId. This only removes duplicates if equal keys are adjacent, which the sorted view
        /// in GetDistinct provides.
        /// </summary>
        private static void EmptyValueTest(DataColumn[] ProcessingLag, DataRowView Mention, DataTable BaseClassMap, ref object[] QueueId)
        {
            object[] Values = new object[ProcessingLag.Length];
            for (int i = 0; i < Values.Length; i++)
            {
                Values[i] = Mention[ProcessingLag[i].ColumnName];
            }

            if (QueueId != null && ReassignValue(QueueId, Values, BaseClassMap)) return;

            BaseClassMap.LoadDataRow(Values, true);
            QueueId = Values;
        }

        /// <summary>
        /// A case-sensitive table uses DataView.ToTable with distinct set to true. Otherwise the
        /// rows are sorted by the key columns and walked, with each new key compared against the
        /// previous one. For example, sorted values "abc", "ABC ", "b" give two rows, because "ABC
        /// " is skipped. Either way the result is a new owned table holding only the key columns.
        /// </summary>
        public override VirtualDataTable GetDistinct(string GlobalLock, int[] DepartureTime)
        {
            DataColumn[] Keys = KillProcess(IdProperties, DepartureTime);

            VirtualDataTable VDT;
            if (IdProperties.CaseSensitive) //We cant use the distinct function with caseinsensitive strings because of bug http://msdn.microsoft.com/es-es/library/texts56x(VS.71).aspx
            {
                DataTable Res = null;
                try
                {
                    using (DataView DV = new DataView(IdProperties))
                    {
                    string[] Cols = new string[Keys.Length];
                    for (int i = 0; i < Cols.Length; i++)
                    {
                        Cols[i] = Keys[i].ColumnName;
                    }
                    Res = DV.ToTable(IdProperties.TableName, true, Cols); //faster than sql because we don't manage strings here.
                }
                    VDT = new MutableClass(GlobalLock, this, Res, true, Archive);
                }
                catch
                {
                    Res.Dispose();
                    throw;
                }
            }
            else
            {
                string Where = Negations(Keys);
                DataTable Dt = new DataTable();
                try
                {
                    // The new table copies Locale and CaseSensitive, so that comparisons and the
                    // primary key behave like the source.
                    Dt.Locale = IdProperties.Locale;
                    Dt.CaseSensitive = IdProperties.CaseSensitive;
                    NDCBottomTest(Keys, Dt);

                    using (DataView DV = new DataView(IdProperties, string.Empty, Where, DataViewRowState.CurrentRows))
                    {
                        object[] Values = null;
                        Dt.BeginLoadData();

                        foreach (DataRowView Mention in DV)
                        {
                            EmptyValueTest(Keys, Mention, Dt, ref Values);
                        }
                        Dt.EndLoadData();
                    }
                    VDT = new MutableClass(GlobalLock, this, Dt, true, Archive);
                }
                catch
                {
                    Dt.Dispose();
                    throw;
                }
            }
            return VDT;
        }

        /// <summary>
        /// The other table may be a wrapper, so its CreatedBy chain is followed up to the first
        /// MutableClass. A relation is returned only when a child relation of Archive has that
        /// table's Archive as its child. Its columns are then mapped to indexes by name, and the
        /// result is null otherwise.
        /// </summary>
        public override TRelation GetRelationWith(VirtualDataTable XrdElements)
        {
            VirtualDataTable VDT = XrdElements;
            MutableClass VC = null;
            while (VDT != null)
            {
                VC = VDT as MutableClass;
                if (VC != null) break;
                VDT = VDT.CreatedBy;
            }
            if (VC != null && Archive.ChildRelations != null)
            {
                foreach (DataRelation DR in Archive.ChildRelations)
                {
                    if (DR.ChildTable == VC.Archive)
                    {
                        return new TRelation(this, VC, KeyFrame(DR.ParentColumns, this), KeyFrame(DR.ChildColumns, VC));
                    }
                }
            }

            return null;
        }

        /// <summary>
        /// Each column is matched by name, so a column that is absent from the wrapper maps to -1.
        /// </summary>
        private static int[] KeyFrame(DataColumn[] ShouldIgnore, MutableClass Tooltip)
        {
            int[] Res = new int[ShouldIgnore.Length];
            for (int i = 0; i < Res.Length; i++) Res[i] = Tooltip.GetColumn(ShouldIgnore[i].ColumnName);
            return Res;
        }

        /// <summary>
        /// The older lookup path is used only while FlexCelReport.UseLegacyLookup is set, and the
        /// definition's original key text serves as the DataView sort.
        /// </summary>
        public override object Lookup(TLookupFieldDefinition SymDocuments, object[] MaxLocal, string EmailLink)
        {
            if (FlexCelReport.UseLegacyLookup) return Inverse(SymDocuments.ResultField, SymDocuments.OriginalKeyFieldsDefinition, MaxLocal);
            return base.Lookup(SymDocuments, MaxLocal, EmailLink);
        }

        /// <summary>
        /// Finds a row by key and returns its LastReading column. One sorted DataView is cached for
        /// each sort string, and the cache is emptied once it holds more than 10 entries. If the
        /// keys equal those of the previous call on that view, the row found then is reused without
        /// searching. A key that is not found returns null and leaves the previous row and keys in
        /// place.
        /// </summary>
        public object Inverse(int LastReading, string PropertyFunc, object[] ListStore)
        {
            lock (InnerBinder)
            {
                CastEnumerable EKeys;
                if (!Reference.TryGetValue(PropertyFunc, out EKeys))
                {
                    if (Reference.Count > 10) Reference.Clear(); //Sunday quick&dirty cache
                    EKeys = new CastEnumerable(new DataView(IdProperties, string.Empty, PropertyFunc, DataViewRowState.CurrentRows));
                    Reference.Add(PropertyFunc, EKeys);
                }

                if (EKeys.ListEquals(ListStore)) return EKeys.ServiceAndApi.Row[LastReading];

                int I = EKeys.KeyValueForm.Find(ListStore);
                if (I < 0) return null;
                EKeys.ServiceAndApi = EKeys.KeyValueForm[I];
                EKeys.MaxForwards = ListStore;
                return EKeys.ServiceAndApi.Row[LastReading];
            }
        }

        /// <summary>
        /// Only an owned data table is disposed, and the cached views are always disposed. The base
        /// class is disposed in the finally block, so it runs even if one of these throws.
        /// </summary>
        protected override void Dispose(bool BuildLogger)
        {
            try
            {
                if (BuildLogger)
                {
                    if (LoginPrompt && IdProperties != null)
                        IdProperties.Dispose();
                    IdProperties = null;

                    if (Reference !=null)
                    {                    
                    foreach (CastEnumerable C in Reference.Values)
                        C.Dispose();
                    Reference = null;
                    }
                }
            }
            finally
            {
                base.Dispose(BuildLogger);
            }
        }        
    }

    /// <summary>
    /// Holds one cached sorted view together with the row and key values of its last successful
    /// lookup.
    /// </summary>
    internal class CastEnumerable: IDisposable
    {
        internal DataView KeyValueForm;
        internal DataRowView ServiceAndApi;
        internal object[] MaxForwards;

        internal CastEnumerable(DataView AssertMessage)
        {
            KeyValueForm = AssertMessage;
        }

        /// <summary>
        /// The keys count as equal only when both arrays have the same length and every element is
        /// equal, with null equal only to null. Before any lookup succeeds, the result is always
        /// false.
        /// </summary>
        internal bool ListEquals(object[] AsBsonNull)
        {
            if (MaxForwards == null) return false;
            if (AsBsonNull == null || MaxForwards.Length != AsBsonNull.Length) return false;
            for (int i = 0; i < MaxForwards.Length; i++)
                if (MaxForwards[i] == null)
                {
                    if (AsBsonNull[i] != null) return false;
                }
                else
                    if (!MaxForwards[i].Equals(AsBsonNull[i])) return false;
            return true;
        }

        #region IDisposable Members
        public void Dispose()
        {
            if (KeyValueForm != null) KeyValueForm.Dispose();
            KeyValueForm = null;

            GC.SuppressFinalize(this);
        }
        #endregion
    }
}
