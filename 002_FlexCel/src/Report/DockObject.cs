/*
 * Wraps one data table for the report together with its cursor state. The constructor walks the
 * chain of master resources, collects relations between each master's table and this table
 * (automatic ones and manual ones from two relationship lists) and finds at most one split master.
 * It then creates the cursor state with those links. Later calls either ask the table for column
 * and caption data or ask the state for position, row counts, navigation, values and aggregates.
 * Dispose releases and clears the state, so state-based members cannot be used afterwards.
 */
using System;
using System.Globalization;

#pragma warning disable 1591

namespace FlexCel.Report
{
    internal class DockObject : IDisposable
    {
        private readonly VirtualDataTable Table;
        private VirtualDataTableState State;
        /// <summary>
        /// Relations to master data sources, fixed at construction and passed again on every
        /// filtered count and master move, so the state filters rows against the current master
        /// records.
        /// </summary>
        private readonly TMasterDetailLink[] Links;
        /// <summary>
        /// Set only when a resource in the chain holds a SectionAuto whose Address matches this
        /// table name, ignoring case; a second match throws.
        /// </summary>
        internal TSplitLink MasterInfo;
        private readonly string FTableName;

        public DockObject(string TableName, VirtualDataTable InTable, SetContentType OutTables, SetContentType IgnoreTables, MyResources MasterDetails, string state, Entity3 Reference)
        {
            MasterInfo = null;
            MyResources I = MasterDetails;
            SetValueReport Tasklist = new SetValueReport();
            // Walks from the given resource outward through KeyMap, so every enclosing master is
            // checked, not only the nearest one.
            while (I != null)
            {
                if (I.VisitorPlugins != null)
                {
                    // Automatic relation between the master's table and this table; null when the
                    // tables are unrelated.
                    var link = I.VisitorPlugins.Table.GetRelationWith(InTable);

                    if (link != null)
                    {
                        Tasklist.WriteTestData(I.VisitorPlugins.State, link);
                    }

                    SectionAuto v = I.VisitorPlugins.State as SectionAuto;
                    if (v != null && string.Equals(v.Address, TableName, StringComparison.OrdinalIgnoreCase))
                    {
                        // Throws before overwriting, so a table split by two different masters is
                        // rejected instead of keeping the last one found.
                        if (MasterInfo != null) FlexCel.Core.FlxMessages.ThrowException(FlexCel.Core.FlxErr.ErrSplitNeedsOnlyOneMaster, TableName, v.TableName, MasterInfo.ParentDataSource.TableName);
                        MasterInfo = new TSplitLink(v, v.AddDevices);
                    }

                    // Manual relationships from both lists are checked against the same master,
                    // and any that match are added to the same link list.
                    GetValidTypes(Reference, InTable, OutTables, I, Tasklist);
                    GetValidTypes(Reference, InTable, IgnoreTables, I, Tasklist);
                }
                I = I.KeyMap;
            }
            Links = Tasklist.ToArray();

            Table = InTable;
            // The state is created only after all links and the split master are known, because
            // they are passed in at creation.
            State = InTable.CreateState(state, Links, MasterInfo);
            State.Resource4 = TableName;

            FTableName = TableName;
        }

        /// <summary>
        /// For each manual relationship, resolves both named datasets, checks that they match the
        /// current detail table and master table, and adds a relation when the columns resolve on
        /// the real tables. A name that resolves to no dataset, or to one with no AddedItems,
        /// throws.
        /// </summary>
        private static void GetValidTypes(Entity3 SessionMode, VirtualDataTable Phones, SetContentType Deleted, MyResources RequestUri, SetValueReport Tasklist)
        {
            foreach (RepositoryStub m in Deleted)
            {
                var param1 = SessionMode.WithOptional(m.TheCookie);
                if (param1 == null || param1.AddedItems == null) FlexCel.Core.FlxMessages.ThrowException(FlexCel.Core.FlxErr.ErrInvalidManualRelationshipDatasetNull, m.TheCookie);

                var param2 = SessionMode.WithOptional(m.IoTHubDeviceId);
                if (param2 == null || param2.AddedItems == null) FlexCel.Core.FlxMessages.ThrowException(FlexCel.Core.FlxErr.ErrInvalidManualRelationshipDatasetNull, m.IoTHubDeviceId);

                // Both sides must match: the dataset named by IoTHubDeviceId must be this table or
                // one it was created from, and the one named by TheCookie must be the master table
                // or one of its origins.
                if (TestAmbiguous(param2.AddedItems, Phones) && TestAmbiguous(param1.AddedItems, RequestUri.VisitorPlugins.Table))
                {
                    // Passing true makes a missing column on the declared datasets throw, so a
                    // wrong relationship definition is reported.
                    LoadCompleted(param1.AddedItems, m.GREETING, true);
                    LoadCompleted(param2.AddedItems, m.AllFoldings, true);

                    // Passing false returns null instead of throwing, because derived tables may
                    // lack the columns; in that case no relation is added.
                    var parent = LoadCompleted(Phones, m.AllFoldings, false);
                    var child = LoadCompleted(RequestUri.VisitorPlugins.Table, m.GREETING, false);

                    if (parent != null && child != null)
                    {
                        Tasklist.WriteTestData(RequestUri.VisitorPlugins.State, new TRelation(RequestUri.VisitorPlugins.Table, Phones, child, parent));
                    }
                }
            }
        }

        /// <summary>
        /// Maps column names to indices in order; an empty name list gives an empty array. On the
        /// first missing column it throws when ThisParam is true and returns null otherwise.
        /// </summary>
        private static int[] LoadCompleted(VirtualDataTable UnexpectedType, string[] MessageType, bool ThisParam)
        {
            int[] columns = new int[MessageType.Length];
            for (int i = 0; i < columns.Length; i++)
            {
                int index = UnexpectedType.GetColumn(MessageType[i]);
                if (index < 0)
                {
                    if (ThisParam) FlexCel.Core.FlxMessages.ThrowException(FlexCel.Core.FlxErr.ErrColumNotFound, MessageType[i], UnexpectedType.TableName);
                    else return null;
                }
                columns[i] = index;
            }
            return columns;
        }

        /// <summary>
        /// True when EmptyTemplate has the same TableName as IsPolymorphic or as any table reached
        /// through CreatedBy. For example, a filtered view created from "Orders" matches a dataset
        /// named "Orders" on the second step. Two nulls also count as a match.
        /// </summary>
        private static bool TestAmbiguous(VirtualDataTable EmptyTemplate, VirtualDataTable IsPolymorphic)
        {
            if (IsPolymorphic == null) return EmptyTemplate == null;
            if (EmptyTemplate == null) return false;
            if (EmptyTemplate.TableName == IsPolymorphic.TableName) return true;
            return TestAmbiguous(EmptyTemplate, IsPolymorphic.CreatedBy);
        }

        /// <summary>
        /// Strict column lookup that throws for an unknown name; GetNullType returns the raw
        /// negative index instead.
        /// </summary>
        public int TestSave(string strName)
        {
            int result = Table.GetColumn(strName);
            if (result < 0) FlexCel.Core.FlxMessages.ThrowException(FlexCel.Core.FlxErr.ErrColumNotFound, strName, FTableName);

            return result;
        }

        public int GetNullType(string strName)
        {
            return Table.GetColumn(strName);
        }

        public VirtualDataTable FromAssembly()
        {
            return Table;
        }

        public CultureInfo BodyOnly
        {
            get
            {
                return Table.Locale;
            }
        }

        public SingleVNode ValueString
        {
            get { return Table as SingleVNode; }
        }

        internal int GetTheType()
        {
            // Row count after filtering by the master links, which can differ from TimeMillis.
            return State.FilteredRowCount(Links);
        }

        public void AddMarshalInfo()
        {
            // Repositions the detail state for the current master record; call it whenever a
            // master moves, before reading rows.
            State.MoveMasterRecord(Links, MasterInfo);
        }

        public int TimeMillis
        {
            get
            {
                return State.RowCount;
            }
        }

        public int UserQuestion
        {
            get
            {
                return State.Position;
            }
        }

        public void SelectCreator()
        {
            State.TryReadPrev();
        }

        public void TimeEncode()
        {
            State.GetHotkey();
        }

        public bool OnResponse()
        {
            return State.Eof();
        }

        /// <summary>
        /// Reads a column at the current row. -1 returns the row count even at EOF, -2 returns the
        /// position, and any other negative throws. A read past EOF throws before any column is
        /// touched.
        /// </summary>
        public object CommitMany(int iCol)
        {
            if (iCol == -1) return State.RowCount;
            if (OnResponse()) FlexCel.Core.FlxMessages.ThrowException(FlexCel.Core.FlxErr.ErrReadAfterEOF);

            //Negative values are flags
            if (iCol < 0) //result already checked, so if it's not true we don't test it.
            {
                if (iCol == -2) return State.Position;
                FlexCel.Core.FlxMessages.ThrowException(FlexCel.Core.FlxErr.ErrInternal);

            }
            return State.GetValue(iCol);
        }

        /// <summary>
        /// Reads a column at any row. -1 returns the row count, rows outside 0 to RowCount-1 throw,
        /// -2 returns the current position, and other negatives throw invalid column. The current
        /// row uses the single-argument GetValue and other rows use the row-addressed overload.
        /// </summary>
        public object RequestRestart(int iRow, int iCol)
        {
            if (iCol == -1) return State.RowCount;
            //We don't test result to improve performance
            if (iRow >= TimeMillis) FlexCel.Core.FlxMessages.ThrowException(FlexCel.Core.FlxErr.ErrReadAfterEOF);
            if (iRow < 0) FlexCel.Core.FlxMessages.ThrowException(FlexCel.Core.FlxErr.ErrReadBeforeBOF);

            //Negative values are flags
            if (iCol < 0) //result already checked, so if it's not true we don't test it.
            {
                if (iCol == -2) return State.Position;
                FlexCel.Core.FlxMessages.ThrowException(FlexCel.Core.FlxErr.ErrInvalidColumn, iCol);

            }

            if (iRow == State.Position)
                return State.GetValue(iCol);
            else
                return State.GetValue(iRow, iCol);

        }

        public int IsRecording
        {
            get
            {
                return Table.ColumnCount;
            }
        }

        public int FillCollection(int transCol)
        {
            return Table.FullDataSetColumnCount(transCol);
        }

        internal int RunUpgrade(int transCol, int aColumn)
        {
            return Table.GetFullDataSetColumn(transCol, aColumn);
        }

        /// <summary>
        /// Resolves a full-dataset tag name to a map id. The bare tag or its captions variant maps
        /// to an empty name, and "Name.&lt;tag&gt;" maps to the trimmed "Name". Any other name
        /// throws.
        /// </summary>
        internal int EvaluateTest(string name)
        {
            if (string.Equals(name, ReportTag.StrFullDs, StringComparison.OrdinalIgnoreCase) || string.Equals(name, ReportTag.StrFullDsCaptions, StringComparison.OrdinalIgnoreCase))
            {
                return Table.GetFullDataSetMapId("");
            }

            if (name.EndsWith("." + ReportTag.StrFullDs, StringComparison.OrdinalIgnoreCase))
            {
                // Removes the tag and its dot; for " Sales .<tag>" this leaves " Sales ", which
                // Trim turns into "Sales".
                string sName = name.Substring(0, name.Length - ReportTag.StrFullDs.Length - 1).Trim(); //we know it ends in "." + dataset. 
                return Table.GetFullDataSetMapId(sName);
            }

            if (name.EndsWith("." + ReportTag.StrFullDsCaptions, StringComparison.OrdinalIgnoreCase))
            {
                string sName = name.Substring(0, name.Length - ReportTag.StrFullDsCaptions.Length - 1).Trim(); //we know it ends in "." + dataset. 
                return Table.GetFullDataSetMapId(sName);
            }

            FlexCel.Core.FlxMessages.ThrowException(FlexCel.Core.FlxErr.ErrInternal);
            return 0; //never gets here.
        }

        public string ShortenThis(int iColumn)
        {
            return Table.GetColumnCaption(iColumn);
        }

        public string Department
        {
            get
            {
                return FTableName;
            }
        }

        #region IDisposable Miembros

        /// <summary>
        /// A second call finds State already null and only suppresses finalization again.
        /// </summary>
        public void Dispose()
        {
            if (State != null)
            {
                State.Dispose();
            }
            State = null;
            GC.SuppressFinalize(this);
        }

        #endregion

        internal VirtualDataTable ConcatTrees(string transCol, VirtualDataTable aValue)
        {
            return Table.GetDetail(transCol, aValue);
        }

        internal bool CombineRights(TAggregateType AggType, int ColNum, out object aValue)
        {
            return State.TryAggregate(AggType, ColNum, out aValue);
        }

        internal bool InsertAsLeft()
        {
            // Same end-of-data test as OnResponse.
            return State.Eof();
        }
    }
}
