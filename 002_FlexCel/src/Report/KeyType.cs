/*
 * Binds one named data source (a VirtualDataTable) to its place in a band hierarchy and exposes a
 * row cursor over it. The constructor walks from the parent band up through Predecessor links and
 * collects master-detail links from each ancestor that has data. Those links come from table
 * relations and from two lists of manual relations. It also picks up at most one split master.
 * These links create the table state that filters rows and that later methods move and read.
 * Cursor members delegate to that state, and Dispose releases it.
 */
using System;

using System.Data;
using FlexCel.Core;
using System.Globalization;
using System.Diagnostics.CodeAnalysis;




namespace FlexCel.Report
{
    internal class KeyType : IDisposable
    {
        private VirtualDataTable table;
        private VirtualDataTableState tableState;
        /// <summary>
        /// Links in the order they were found, nearest ancestor first. The same array is passed to
        /// FilteredRowCount and MoveMasterRecord so that counting and positioning use the links the
        /// state was created with.
        /// </summary>
        private TMasterDetailLink[] masterLinks;
        /// <summary>
        /// Set only when an ancestor's state is an IndexBased whose AnyChar names this source; it
        /// stays null otherwise.
        /// </summary>
        internal TSplitLink TypeInfos;
        private string sourceName;

        public KeyType(string name, VirtualDataTable dataTable, Association manualRelations, Association extraRelations, LogOnModel parentBand, string filter, TypeElement sources)
        {
            TypeInfos = null;

            LogOnModel band = parentBand;
            BehaviorChain links = new BehaviorChain();

            // Every ancestor band is visited, not only the direct parent, so a detail can be
            // linked to a grandparent's data as well.
            while (band != null)
            {
                if (band.IsTypeBuilder != null)
                {
                    TRelation tr = band.IsTypeBuilder.table.GetRelationWith(dataTable);
                    if (tr != null)
                        links.GetKeyMapping1(band.IsTypeBuilder.tableState, tr);

                    IndexBased m = band.IsTypeBuilder.tableState as IndexBased;
                    // The name comparison uses the current culture and ignores case.
                    if (m != null && string.Equals(m.AnyChar, name, StringComparison.CurrentCultureIgnoreCase))
                    {
                        // A second ancestor naming this source as its split target raises
                        // ErrSplitNeedsOnlyOneMaster with both masters' table names.
                        if (TypeInfos != null)
                            FlxMessages.ThrowException(FlxErr.ErrSplitNeedsOnlyOneMaster, name, m.TableName, TypeInfos.ParentDataSource.TableName);

                        TypeInfos = new TSplitLink(m, m.CompensateId);

                    }

                    // Manual and extra relations are checked against every ancestor with data,
                    // each adding links to the same chain after any built-in relation found for
                    // that band.
                    AddManualRelationships(sources, dataTable, manualRelations, band, links);
                    AddManualRelationships(sources, dataTable, extraRelations, band, links);
                }
                band = band.Predecessor;
            }

            masterLinks = links.ToArray();

            table = dataTable;
            // The filter and links are fixed here; changing masterLinks or TypeInfos afterwards
            // does not rebuild the state.
            tableState = dataTable.CreateState(filter, masterLinks, TypeInfos);
            tableState.NamespaceStack = name;

            sourceName = name;
        }

        private static void AddManualRelationships(TypeElement sources, VirtualDataTable dataTable, Association relations, LogOnModel band, BehaviorChain links)
        {
            foreach(Unbound b in relations)
            {
                // Parent and child sources are looked up by name. A missing source, or one whose
                // TheImage is null, raises ErrInvalidManualRelationshipDatasetNull with the
                // missing name.
                TFChunkManager parentSource = sources.DeletedStream(b.CssRule);
                if (parentSource == null || parentSource.TheImage == null)FlxMessages.ThrowException(FlxErr.ErrInvalidManualRelationshipDatasetNull, b.CssRule);
                TFChunkManager childSource = sources.DeletedStream(b.GetMethod);
                if (childSource == null || childSource.TheImage == null)FlxMessages.ThrowException(FlxErr.ErrInvalidManualRelationshipDatasetNull, b.GetMethod);
		
                // The relation applies only when this table descends from the child source's table
                // and the band's table descends from the parent source's table. For example, a
                // child table "OrdersFiltered" whose CreatedBy is "Orders" matches a relation
                // declared on "Orders".
                if (IsSameOrCreator(childSource.TheImage, dataTable) && 
                    IsSameOrCreator(parentSource.TheImage, band.IsTypeBuilder.table))
                {
                    // These calls only validate column names on the declared source tables,
                    // raising ErrColumNotFound if one is missing; their results are discarded.
                    GetColumnIndexes(parentSource.TheImage, b.MaxRedirects, true);
                    GetColumnIndexes(childSource.TheImage, b.FunctionToken, true);

                    // The same names are resolved again on the actual tables. If any is absent
                    // there, the lookup returns null and the relation is skipped without error.
                    int[] childCols = GetColumnIndexes(dataTable, b.FunctionToken, false);
                    int[] parentCols = GetColumnIndexes(band.IsTypeBuilder.table, b.MaxRedirects, false);

                    if (childCols != null && parentCols != null)
                        links.GetKeyMapping1(band.IsTypeBuilder.tableState, new TRelation(band.IsTypeBuilder.table, dataTable, parentCols, childCols));
                }
            }
        }

        /// <summary>
        /// Maps names to column indexes in the given order, e.g. ["Id","Date"] becomes [0,3] when
        /// those are the columns' positions. A missing name either raises or makes the whole result
        /// null, depending on mustExist.
        /// </summary>
        private static int[] GetColumnIndexes(VirtualDataTable dataTable, string[] columnNames, bool mustExist)
        {
            int[] Cols = new int[columnNames.Length];
            for (int i = 0; i < Cols.Length; i++)
            {
                int j = dataTable.GetColumn(columnNames[i]);
                if (j < 0)
                {
                    if (mustExist)
                    {
                        FlxMessages.ThrowException(FlxErr.ErrColumNotFound, columnNames[i], dataTable.TableName);
                    }
                    else
                    {
                        return null;
                    }
                }

                Cols[i] = j;
            }

            return Cols;
        }

        private static bool IsSameOrCreator(VirtualDataTable target, VirtualDataTable dataTable)
        {
            // This walks up dataTable's CreatedBy chain until a table with the same TableName as
            // target is found. It returns false once the chain ends. Tables match by name, not by
            // reference.
            if (dataTable == null) return target == null;
            if (target == null) return false;

            if (target.TableName == dataTable.TableName) return true;

            return IsSameOrCreator(target, dataTable.CreatedBy);
        }

        /// <summary>
        /// Raises ErrColumNotFound, naming this source, when the column is absent; CheckError
        /// instead returns the negative index unchanged.
        /// </summary>
        public int AddCompilation(string columnName)
        {          
            int rc = table.GetColumn(columnName);
            if (rc < 0)
            {
                FlxMessages.ThrowException(FlxErr.ErrColumNotFound, columnName, this.BlobType);
            }
            return rc;
        }
        public int CheckError(string columnName)
        {
           return table.GetColumn(columnName);
        }

        public VirtualDataTable GetMimeMapping() { return table; }

        public CultureInfo MinimumItems
        {
            get { return table.Locale; }
        }

        public BaseEntity RequestCount
        {
            get { return this.table as BaseEntity; }
        }

        /// <summary>
        /// Counts rows that pass this source's filter and master links, unlike AccessorRemove,
        /// which reads the state's RowCount.
        /// </summary>
        internal int GetStackRange()
        {
            return tableState.FilteredRowCount(masterLinks);
        }

        /// <summary>
        /// Moves to the matching master record.
        /// </summary>
        public void WithIndex()
        {
            tableState.MoveMasterRecord(masterLinks, TypeInfos);
        }

        /// <summary> 
        /// Returns the number of rows in the query.
        /// </summary>
        public int AccessorRemove
        {
            get { return tableState.RowCount; }
        }

        public int Cancelled
        {
            get { return tableState.Position; }
        }

        public void SetCredentials()
        {
            tableState.ArglistAccess();
        }

        public void IsSelectedPage()
        {
            tableState.FindBigWord1();
        }

        /// <summary>
        /// Returns true if we are at the end of the data.
        /// </summary>
        public bool GenUnboxArg()
        {
            return tableState.Eof();
        }

        /// <summary>
        /// Finds the value for the cell at Col in the present position.
        /// </summary>
        /// <param name="column"></param>
        /// <returns></returns>
        public object ChunkedSend(int column)
        {
            // Column -1 returns the row count and is checked before the end-of-data test, so it
            // works even when the cursor is past the last row.
            if (column == -1) 
                return tableState.RowCount;

            if (GenUnboxArg())
            {
                FlxMessages.ThrowException(FlxErr.ErrReadAfterEOF);
            }

            // Other negative columns are special codes cast to BinaryPixelOp. Only PatchRequest is
            // handled, returning the current position; any other code raises ErrInternal.
            if (column < 0) //User functions
            {
                BinaryPixelOp bpo = (BinaryPixelOp) column;
                switch (bpo)
                {
                    case BinaryPixelOp.PatchRequest:
                        return tableState.Position;
                    default:
                        FlxMessages.ThrowException(FlxErr.ErrInternal);
                        break;
                }
            }

            return tableState.GetValue(column);

        }

        /// <summary>
        /// Finds the value for the cell at Row, Col. Forward and backward calls are allowed.
        /// </summary>
        /// <param name="row"></param>
        /// <param name="column"></param>
        /// <returns></returns>
        public object ReleaseChunk(int row, int column)
        {
            if (column == -1) 
                return tableState.RowCount;

            // Valid rows run from 0 to RowCount-1; for 10 rows, row 10 raises ErrReadAfterEOF and
            // row -1 raises ErrReadBeforeBOF.
            if (row >= AccessorRemove)
            {
                FlxMessages.ThrowException(FlxErr.ErrReadAfterEOF);
            }
            else
                if (row < 0)
                {
                    FlxMessages.ThrowException(FlxErr.ErrReadBeforeBOF);
                }

            // Non-negative columns must be below the table's column count. Negative codes other
            // than PatchRequest raise ErrInvalidColumn here rather than ErrInternal.
            if (column >= HasArglist) FlxMessages.ThrowException(FlxErr.ErrInvalidColumn, column);
            if (column < 0)
            {
                BinaryPixelOp bpo = (BinaryPixelOp)column;
                switch (bpo)
                {
                    case BinaryPixelOp.PatchRequest:
                        return tableState.Position;                        
                    default:
                        FlxMessages.ThrowException(FlxErr.ErrInvalidColumn, column);
                        break;
                }
            }

            // The current row is read through the single-argument GetValue; any other row goes
            // through the row-addressed overload, which allows forward and backward access.
            if (row == tableState.Position)
            {
                return tableState.GetValue(column);
            }
            else return tableState.GetValue(row, column);
        }

        /// <summary>
        /// Number of columns in the table.
        /// </summary>
        public int HasArglist
        {
            get { return table.ColumnCount; }
        }
        /// <summary>
        /// Number of columns in the full dataset. 
        /// </summary>
        public int IListProperty
        {
            get { return table.FullDataSetColumnCount; }
        }

        internal int NotACmd(int column)
        {
            return table.GetFullDataSetColumn(column);
        }

        public string ImportAssembly(int column)
        {
            return table.GetColumnCaption(column);
        }

        public string BlobType
        {
            get { return sourceName; }
        }

        [SuppressMessage("Microsoft.Design", "CA1063:ImplementIDisposableCorrectly")]
        public void Dispose()
        {
            if (tableState != null) tableState.Dispose();
            // Clearing the field makes a second Dispose harmless, but any cursor member used
            // afterwards dereferences null.
            tableState = null;
            GC.SuppressFinalize(this);
        }

        #region ExcelReportEngine
        internal VirtualDataTable TriggerExists(string dataMember, VirtualDataTable parentTable)
        {
            return table.GetDetail(dataMember, parentTable);
        }

        internal bool ContainsN(TAggregateType aggregateType, int column, out double? result)
        {
            return tableState.TryAggregate(aggregateType, column, out result);
        }

        /// <summary>
        /// Gives the same result as GenUnboxArg.
        /// </summary>
        internal bool CreateStore()
        {
            return (tableState.Eof());
        }

        #endregion

    }
}
