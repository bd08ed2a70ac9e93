/*
 * Provides row state for a report data source backed by an ADO.NET DataTable. With no
 * master-detail links and no split, it reads the source table directly through a sorted DataView.
 * Otherwise it keeps a view of the source sorted on the child link fields. On each master move it
 * reloads an empty clone of the table with just the matching rows, which the sorted view then
 * exposes. The base class tracks the row position and GetValue reads through it, so MoveFirst and
 * MoveNext do nothing.
 */
using System;

namespace FlexCel.Report
{
    internal class TraceModule : VirtualDataTableState
    {
        /// <summary>
        /// A view of the source sorted by the links' child fields, so FindRows can match parent
        /// values; it is null when there are no links and no split.
        /// </summary>
        private System.Data.DataView AutoMappers;
        /// <summary>
        /// The rows this state exposes: either the source table itself or a schema-only clone
        /// refilled by GetPersistNull.
        /// </summary>
        private System.Data.DataTable VariableRefA;
        private System.Data.DataView UsingStatement;
        /// <summary>
        /// True only when VariableRefA is a clone made here, and only then is it disposed with this
        /// state.
        /// </summary>
        private bool ContextEntries;

        public TraceModule(VirtualDataTable Forename, System.Data.DataTable ReadBufferFull, string Counter1, TMasterDetailLink[] Denominator, TSplitLink Chrome)
            : base(Forename)
        {
            if (Denominator.Length > 0 || Chrome != null)
            {
                // Added rows are included along with current ones, so rows added to the source
                // also take part in matching.
                AutoMappers = new System.Data.DataView(ReadBufferFull, string.Empty, RemoveBuffer2(Denominator), System.Data.DataViewRowState.CurrentRows | System.Data.DataViewRowState.Added);
                VariableRefA = ReadBufferFull.Clone();
                ContextEntries = true;
            } else VariableRefA = ReadBufferFull;

            // A sorted view over the exposed rows. Because a DataView follows its table, reloading
            // VariableRefA shows through it without rebuilding the view.
            UsingStatement = new System.Data.DataView(VariableRefA);
            UsingStatement.Sort = Counter1;
        }

        public override int RowCount
        {
            get { return VariableRefA.Rows.Count; }
        }

        public override object GetValue(int MappedType)
        {
            // The position comes from the base state and indexes the sorted view, not the table's
            // own row order.
            return UsingStatement[Position].Row[MappedType];
        }

        public override object GetValue(int CatchToken, int CodeValue2)
        {
            return UsingStatement[CatchToken].Row[CodeValue2];
        }

        public override void MoveFirst()
        {
            //no need to do anything. We will call GetValue when at the first record and set the position.
        }

        public override void MoveNext()
        {
            //no need to do anything. The dataview will take care of it.
        }

        public override void MoveMasterRecord(TMasterDetailLink[] GlobalLock, TSplitLink OperatorName)
        {
            // Without links or a split the exposed rows never change, so nothing is reloaded.
            if (GlobalLock.Length > 0 || OperatorName != null) GetPersistNull(GlobalLock, OperatorName);
        }

        public override int FilteredRowCount(TMasterDetailLink[] WriterSettings)
        {
            if (WriterSettings.Length <= 0)
            {
                // With no links, the count is the source rows as seen by the view when one exists,
                // or else the table's rows. With links, it is the number of source rows matching
                // the parents' current values.
                return AutoMappers == null ? VariableRefA.Rows.Count : AutoMappers.Count;
            }
            else
            {
                object[] Runner = Command2(WriterSettings);
                return AutoMappers.FindRows(Runner).Length;
            }
        }

        /// <summary>
        /// Joins the child field names with commas; links on CustomerId and Year give
        /// "CustomerId,Year". This string is the view's sort, so FindRows keys line up with the
        /// order of the links.
        /// </summary>
        private static string RemoveBuffer2(TMasterDetailLink[] NumParams)
        {
            System.Text.StringBuilder RawValue = new System.Text.StringBuilder();
            foreach (var Field in NumParams)
            {
                if (RawValue.Length > 0) RawValue.Append(",");
                RawValue.Append(Field.ChildFieldName);
            }
            return RawValue.ToString();
        }

        private static object[] Command2(TMasterDetailLink[] TabStrip)
        {
            object[] Values = new object[TabStrip.Length];
            for (int I = 0; I < TabStrip.Length; I++)
            {
                // A parent with no rows leaves its slot null instead of reading a value.
                if (TabStrip[I].ParentDataSource.RowCount > 0) Values[I] = TabStrip[I].ParentDataSource.GetValue(TabStrip[I].ParentField);
            }
            return Values;
        }

        private void GetPersistNull(TMasterDetailLink[] ValueOne, TSplitLink PersistCommit)
        {
            // BeginLoadData suspends notifications and index upkeep during the bulk import;
            // EndLoadData in finally restores them even if the import fails.
            VariableRefA.BeginLoadData();
            try
            {
                VariableRefA.Clear();
                System.Data.DataRowView[] Matchers=null;
                if (ValueOne.Length > 0)
                {
                    object[] Args = Command2(ValueOne);
                    Matchers = AutoMappers.FindRows(Args);
                }
                if (PersistCommit != null)
                {
                    // A split shows one block of SplitCount rows per parent position. With
                    // Position 2 and SplitCount 5, rows 10 through 14 are imported, stopping early
                    // at the end of the matches or of the source view.
                    int Start = PersistCommit.ParentDataSource.Position * PersistCommit.SplitCount;
                    for (int I = Start; I < Start + PersistCommit.SplitCount; I++)
                    {
                        if (Matchers != null)
                        {
                            if (I >= Matchers.Length) break;
                        }
                        else if (I >= AutoMappers.Count) break;

                        CheckError(VariableRefA, Matchers, AutoMappers, I);
                    }
                }
                else
                {
                    // Without a split, every row matching the parent values is imported.
                    foreach (System.Data.DataRowView Dr in Matchers) VariableRefA.ImportRow(Dr.Row);
                }
            }
            finally { VariableRefA.EndLoadData(); }
        }

        /// <summary>
        /// Copies row InnerStream from the match list when there is one, and otherwise from the
        /// whole source view.
        /// </summary>
        private static void CheckError(System.Data.DataTable TokenIssuer, System.Data.DataRowView[] Writable, System.Data.DataView HasFixedSize, int InnerStream)
        {
            if (Writable != null)
            {
                TokenIssuer.ImportRow(Writable[InnerStream].Row);
            }
            else
            {
                TokenIssuer.ImportRow(HasFixedSize[InnerStream].Row);
            }
        }

        protected override void Dispose(bool OnKeyword)
        {
            try
            {
                // The views always belong to this state; the table belongs to it only when it was
                // cloned.
                if (OnKeyword)
                {
                    if (AutoMappers != null) AutoMappers.Dispose();
                    AutoMappers = null;
                    if (UsingStatement != null) UsingStatement.Dispose();
                    UsingStatement = null;
                    if (VariableRefA != null && ContextEntries) VariableRefA.Dispose();
                    VariableRefA = null;
                }
            }

            finally
            {
                base.Dispose(OnKeyword);
            }
        }
    }
}
