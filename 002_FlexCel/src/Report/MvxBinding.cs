/*
 * Binds a report band to one data table. The constructor gathers the master-detail links that tie
 * the table to each enclosing band's table, then creates a table state from those links. That
 * state answers row counts, cursor moves and value reads. Links come from relations the tables
 * report between themselves and from manual relations in Relationships and Parameters; GenericImpl
 * drops repeats by child field name. Column metadata comes straight from the table, and Dispose
 * releases the state.
 */
#region Using directives

using System;

using FlexCel.Core;
using System.Data.Common;
using System.Globalization;
#endregion

namespace FlexCel.Report
{
    /// <summary>
    /// All code in this file is for internal use of FlexCel,
    /// and subject to change without prior notice.
    /// </summary>
    class MvxBinding : IDisposable
    {
        private VirtualDataTable table;
        private VirtualDataTableState tableState;
        /// <summary>
        /// Links to the enclosing bands' tables, passed to the state calls that filter or move so
        /// detail rows follow the master.
        /// </summary>
        private TMasterDetailLink[] links;
        /// <summary>
        /// Set only when an enclosing band's state is a ConstSpec whose ResultUrl matches this
        /// band's data source; null otherwise.
        /// </summary>
        internal TSplitLink splitLink;
        private string registerAdapter;

        public MvxBinding(string masterDataSource, VirtualDataTable parentTable, ActivityBase Relationships, ActivityBase Parameters,
            MockRealm Context, string lokaliseLocation, MongoHash logger)
        {
            splitLink = null;
            MockRealm o = Context;
            GenericImpl foundLinks = new GenericImpl();
            // Walks outward through the enclosing bands via NextStatement, passing over entries
            // without AnimalProperty.
            for (; o != null; o = o.NextStatement)
            {
                if (o.AnimalProperty != null)
                {
                    TRelation rel = o.AnimalProperty.table.GetRelationWith(parentTable);
                    if (rel != null)
                        foundLinks.LookupAll(o.AnimalProperty.tableState, rel);

                    //Is this object the split relationship?
                    ConstSpec IVDA = o.AnimalProperty.tableState as ConstSpec;
                    if (IVDA != null && string.Equals(IVDA.ResultUrl, masterDataSource, StringComparison.CurrentCultureIgnoreCase))
                    {
                        // A second matching master is an error, so at most one split link exists.
                        if (splitLink != null) FlxMessages.ThrowException(FlxErr.ErrSplitNeedsOnlyOneMaster, masterDataSource, IVDA.TableName, splitLink.ParentDataSource.TableName);
                        splitLink = new TSplitLink(IVDA, IVDA.ColumnName);
                    }

                    // Manual relations are matched against the same outer band, first those in
                    // Relationships, then those in Parameters.
                    StartDelayed(logger, parentTable, Relationships, o, foundLinks);
                    StartDelayed(logger, parentTable, Parameters, o, foundLinks);

                }
            }

            links = foundLinks.ToArray();

            table = parentTable;
            tableState = parentTable.CreateState(lokaliseLocation, links, splitLink);
            tableState.NonScheduled = masterDataSource;
            registerAdapter = masterDataSource;
        }
        /// <summary>
        /// For each manual relation, OptionalList names the master table and FamilyName the detail
        /// table; an unknown name, or one without a table, throws. It links only when the detail is
        /// this band's table (or one it was created from) and the master is the outer band's table.
        /// </summary>
        private static void StartDelayed(MongoHash logger, VirtualDataTable parent, ActivityBase Transitions, MockRealm directiveProgram, GenericImpl links)
        {
            foreach (AnyPattern rel in Transitions)
            {
                UpdateResult primaryTable = logger.KeyToKeyInput(rel.OptionalList);
                if (primaryTable == null || primaryTable.Mutator == null)
                {
                    FlxMessages.ThrowException(FlxErr.ErrInvalidManualRelationshipDatasetNull, rel.OptionalList);
                }

                UpdateResult childTable = logger.KeyToKeyInput(rel.FamilyName);
                if (childTable == null || childTable.Mutator == null)
                {
                    FlxMessages.ThrowException(FlxErr.ErrInvalidManualRelationshipDatasetNull, rel.FamilyName);
                }

                //Check not to use data tables from another report.
                if (!ProcessStream(childTable.Mutator, parent)) continue;
                if (!ProcessStream(primaryTable.Mutator, directiveProgram.AnimalProperty.table)) continue;

                // Both column lists must exist in the named tables or an error is thrown. The
                // later lookups against the band tables instead return null on a missing column,
                // and the relation is then skipped.
                GetSessionID(primaryTable.Mutator, rel.AllModes, true);
                GetSessionID(childTable.Mutator, rel.NativeColor, true);

                //Columns of dataSource1 as added in the link.
                int[] dataSource1Columns = GetSessionID(parent, rel.NativeColor, false);
                int[] dataSource2Columns = GetSessionID(directiveProgram.AnimalProperty.table, rel.AllModes, false);

                if (dataSource1Columns != null && dataSource2Columns != null)
                    links.LookupAll(directiveProgram.AnimalProperty.tableState, new TRelation(directiveProgram.AnimalProperty.table, parent, dataSource2Columns, dataSource1Columns));
            }
        }

        /// <summary>
        /// Maps field names to column indices in order. A missing name throws when mustExist is
        /// true and otherwise makes the whole result null.
        /// </summary>
        private static int[] GetSessionID(VirtualDataTable database, string[] fieldNames, bool mustExist)
        {
            int[] ret = new int[fieldNames.Length];
            for (int i = 0; i < ret.Length; i++)
            {
                int Indices = database.GetColumn(fieldNames[i]);
                if (Indices < 0)
                {
                    if (mustExist) FlxMessages.ThrowException(FlxErr.ErrColumNotFound, fieldNames[i], database.TableName);
                    else return null;
                }
                ret[i] = Indices;
            }
            return ret;
        }
        /// <summary>
        /// True when Equal has the same TableName as Images or as any table up its CreatedBy chain.
        /// If B was created by A, ProcessStream(A, B) checks B, then A, and returns true. Reaching
        /// the null end of the chain gives false.
        /// </summary>
        private static bool ProcessStream(VirtualDataTable Equal, VirtualDataTable Images)
        {
            if (Images == null) return Equal == null;
            if (Equal == null) return false;
            if (Equal.TableName == Images.TableName) return true;
            return ProcessStream(Equal, Images.CreatedBy);
        }

        public int PutBlobImpl(string columnName)
        {
            int Indices = table.GetColumn(columnName);
            if (Indices < 0) FlxMessages.ThrowException(FlxErr.ErrColumNotFound, columnName, ServiceTypes);
            return Indices;
        }

        /// <summary>
        /// Unlike PutBlobImpl, a missing column yields the negative index from GetColumn instead of
        /// an error.
        /// </summary>
        public int FlushAll(string columnName)
        {
            return table.GetColumn(columnName);
        }



        public VirtualDataTable SetFlyValue()
        {
            return table;
        }

        public CultureInfo RecentData { get { return table.Locale; } }

        public OAuthToken CamelCase { get { return table as OAuthToken; } }

        internal int SeqCountWorks()
        {
            return tableState.FilteredRowCount(links);
        }

        public void InsertTrigger()
        {
            tableState.MoveMasterRecord(links, splitLink);
        }

        public int Whitespace { get { return tableState.RowCount; } }
        public int Favorited { get { return tableState.Position; } }

        public void SetCondition()
        {
            tableState.GetEnvVarName();
        }

        public void AddRef()
        {
            tableState.JTokenWriter();
        }

        public bool AsTask()
        {
            return tableState.Eof();
        }

        /// <summary>
        /// Reads from the current row. A columnIndex of -1 returns the row count even past the end.
        /// Other negative values are special requests, of which only StateExecuting (the current
        /// position) is accepted.
        /// </summary>
        public object CreateBindings(int columnIndex)
        {
            if (columnIndex == -1) return tableState.RowCount;
            if (AsTask()) FlxMessages.ThrowException(FlxErr.ErrReadAfterEOF);
            if (columnIndex < 0)
            {
                CommitInfo option = (CommitInfo)columnIndex;
                if (option == CommitInfo.StateExecuting) return tableState.Position;
                FlxMessages.ThrowException(FlxErr.ErrInternal);
            }
            return tableState.GetValue(columnIndex);
        }

        /// <summary>
        /// Random-access read: rowIndex must be within 0..Whitespace-1 and columnIndex below
        /// FirstInWins. The current row goes through the single-argument GetValue.
        /// </summary>
        public object GetOrCreate(int rowIndex, int columnIndex)
        {
            if (columnIndex == -1) return tableState.RowCount;
            if (rowIndex >= Whitespace) FlxMessages.ThrowException(FlxErr.ErrReadAfterEOF);
            if (rowIndex < 0) FlxMessages.ThrowException(FlxErr.ErrReadBeforeBOF);
            if (columnIndex >= FirstInWins) FlxMessages.ThrowException(FlxErr.ErrInvalidColumn, columnIndex);
            if (columnIndex < 0)
            {
                CommitInfo option = (CommitInfo)columnIndex;
                if (option == CommitInfo.StateExecuting) return tableState.Position;
                FlxMessages.ThrowException(FlxErr.ErrInvalidColumn, columnIndex);
            }
            if (rowIndex == tableState.Position)
                return tableState.GetValue(columnIndex);
            return tableState.GetValue(rowIndex, columnIndex);
        }

        public int FirstInWins{get{return table.ColumnCount;}}
        public int WriteWindow { get { return table.FullDataSetColumnCount; } }

        internal int MakeResult(int PreProperty)
        {
            return table.CreateIdMap(PreProperty);
        }

        public string FindTypeRef(int i)
        {
            return table.GetColumnCaption(i);
        }


        public string ServiceTypes
        {
            get { return registerAdapter; }
        }

        #region IDisposable Members

        /// <summary>
        /// Nulling tableState makes a second Dispose do nothing.
        /// </summary>
        public void Dispose()
        {
            if (tableState != null) tableState.Dispose();
            tableState = null;
            GC.SuppressFinalize(this);
        }


        #endregion

        internal VirtualDataTable ValuesFor(string detailDataSource, VirtualDataTable initialDatasource)
        {
            return table.GetDetail(detailDataSource, initialDatasource);
        }


        internal bool AddLocalName(TAggregateType parameters, int fieldIndex, out double? value)
        {
            return tableState.TryAggregate(parameters, fieldIndex, out value);
        }

        internal bool CanExecuteUndo()
        {
            return tableState.Eof();
        }   


    }
}
