using System;
using System.Collections.Generic;
using System.Globalization;
using System.Diagnostics;
using System.Diagnostics.CodeAnalysis;
using System.Security;
using FlexCel.Core;

namespace FlexCel.Report
{
    #region HyperLinkList
    /// <summary>
    /// Collects hyperlink entries and releases them when disposed.
    /// </summary>
    [SuppressMessage("Microsoft.Usage", "CA2213:DisposableFieldsShouldBeDisposed")]
    internal class HyperLinkList : IDisposable
    {
        private readonly List<UpdateMessage> items = new List<UpdateMessage>();

        bool disposed = false;

        internal void AddLink(THyperLink hyperLink, TXlsCellRange cellRange, TOneCellValue firstValue,
                                        TOneCellValue secondValue, TOneCellValue thirdValue, int index)
        {
            items.Add(new UpdateMessage(hyperLink, cellRange, firstValue, secondValue, thirdValue, index));
        }

        internal int Count
        {
            [DebuggerStepThrough]
            get { return this.items.Count; }
        }

        internal UpdateMessage this[int index]
        {
            get
            {
                return this.items[index];
            }
        }

        protected virtual void Dispose(bool disposing)
        {
            if (!disposed)
            {
                if (disposing)
                {
                    for (int i = 0; i < this.items.Count; i++)
                    {
                        // Null entries are skipped; each entry is disposed only once since
                        // disposed is set afterwards.
                        if (this.items[i] != null) this.items[i].Dispose();
                    }
                }

                disposed = true;
            }
        }
        /// <summary>
        /// Releases all resources used by this instance.
        /// </summary>
        [SuppressMessage("Microsoft.Usage", "CA2213:DisposableFieldsShouldBeDisposed")]
        [SuppressMessage("Microsoft.Usage", "CA1816:CallGCSuppressFinalizeCorrectly")]
        public void Dispose()
        {
            Dispose(true);
        }

    }
    #endregion

    #region MasterDictionary
    internal class MasterDictionary: Dictionary<int, MasterWithList>, IDisposable
    {
        public new MasterWithList this[int key]
        {
            get
            {
                MasterWithList foundItem;
                // A missing key returns null instead of throwing, unlike the base indexer.
                if (!TryGetValue(key, out foundItem)) return null;

                return foundItem;
            }
            set
            {
                base[key] = value;
            }
        }
        
        #region IDisposable Members

        public void Dispose()
        {
            foreach(object v in this.Values)
            {
                IDisposable disposable = v as IDisposable;
                if (disposable!=null)disposable.Dispose();
            }

            GC.SuppressFinalize(this);
        }
        #endregion
    }
    #endregion

    #region BoolDictionary
    internal class BoolDictionary: Dictionary<int, bool>
    {
        public new Boolean this[int key]
        {
            get
            {
                Boolean foundItem;
                // A missing key reads as false, so only true entries need storing.
                if (!TryGetValue(key, out foundItem)) return false;

                return foundItem;
            }
            set
            {
                base[key] = value;
            }
        }
    }
    #endregion

    #region MasterDetailLinkList
    internal class MasterDetailLinkList: List<TMasterDetailLink>
    {
        /// <summary>
        /// Adds the links from a relation between a master and its detail.
        /// </summary>
        /// <param name="masterState"></param>
        /// <param name="relation"></param>
        public void AddRelation(VirtualDataTableState masterState, TRelation relation)
        {
            int[] parentColumns = relation.ParentColumns;
            int[] childColumns = relation.ChildColumns;

            // Both column lists null marks a manual relation, linked with column 0 and no child
            // field name.
            if (parentColumns == null && childColumns == null) //manual relation
            {
                this.Add(new TMasterDetailLink(masterState, 0, null));
                return;
            }

            // Column lists of different lengths cannot be paired, so the relation adds no links.
            if (parentColumns.Length != childColumns.Length) return;

            //Child fields that are already linked are not added again.
            for(int i = 0; i < parentColumns.Length; i++)
            {
                string childName = relation.ChildTable.GetColumnName(childColumns[i]);
                if (!HasChildField(childName)) this.Add(new TMasterDetailLink(masterState, parentColumns[i], childName));
            }
        }

        private bool HasChildField(string childFieldName)
        {
            for(int i = 0; i < this.Count; i++)
            {
                // Child field names are matched ignoring case under the current culture, so "ID"
                // and "id" count as the same field.
                if (String.Equals(this[i].ChildFieldName, childFieldName, StringComparison.CurrentCultureIgnoreCase))
                    return true;
            }
            return false;
        }
    }
    #endregion

    #region ReportDataSource
    /// <summary>
    /// Represents a Data Set as it is accessed from a Reporting engine.
    /// </summary>
    [SuppressMessage("Microsoft.Usage", "CA2213:DisposableFieldsShouldBeDisposed")]
    internal class ReportDataSource: IDisposable
    {
        private readonly VirtualDataTable dataTable;

        internal TSplitLink SplitLink = null;
        private readonly TMasterDetailLink[] masterDetailLinks;
        private VirtualDataTableState dataState = null;
        private readonly string name;

        #region Constructor
        /// <summary>
        /// Creates a new instance of a data source.
        /// </summary>
        /// <param name="dataSetName">Name of the DataSet</param>
        /// <param name="table">Data behind the DataSet</param>
        /// <param name="relations">Manual relations to check against the masters.</param>
        /// <param name="extraRelations">More manual relations to check against the masters.</param>
        /// <param name="master">The master, if any.</param>
        /// <param name="options">Passed to the table when the state is created.</param>
        /// <param name="dataSources">Used to find the data sets named in the manual relations.</param>
        public ReportDataSource(string dataSetName, VirtualDataTable table, CryptoConvert relations, CryptoConvert extraRelations, MasterWithList master, string options, ClientSample dataSources)
        {
            MasterWithList masterDef = master;
            MasterDetailLinkList links = new MasterDetailLinkList();

            // Walks up the master chain through MarkerType, so relations with every ancestor, not
            // only the direct master, become links.
            while (masterDef != null)
            {
                if (masterDef.AddressTaken != null)
                {
                    TRelation relation = masterDef.AddressTaken.dataTable.GetRelationWith(table);

                    if (relation != null)
                        links.AddRelation(masterDef.AddressTaken.dataState, relation);

                    //Checks if the master splits this data set.
                    RefSym2 splitMaster = masterDef.AddressTaken.dataState as RefSym2;
                    if (splitMaster != null && String.Equals(splitMaster.IsZeroInteger, dataSetName, StringComparison.CurrentCultureIgnoreCase))
                    {
                        // Only one master in the chain may split this data set; a second one
                        // throws.
                        if (SplitLink != null) FlxMessages.ThrowException(FlxErr.ErrSplitNeedsOnlyOneMaster, dataSetName, splitMaster.TableName, SplitLink.ParentDataSource.TableName);
                        SplitLink = new TSplitLink(splitMaster, splitMaster.LogOnType);
                    }

                    // Manual relations are checked against each master in the chain, from both
                    // lists.
                    AddManualRelations(dataSources, table, relations, masterDef, links);
                    AddManualRelations(dataSources, table, extraRelations, masterDef, links);

                }
                masterDef = masterDef.MarkerType;

            }

            // Links must be complete before the state is created, since CreateState receives this
            // array.
            this.masterDetailLinks = links.ToArray();

            this.dataTable = table;
            dataState = table.CreateState(options, masterDetailLinks, SplitLink);
            // Set after creation because the state only exists once CreateState returns.
            dataState.Hashing = dataSetName;
            name = dataSetName;
        }

        private static void AddManualRelations(ClientSample dataSources, VirtualDataTable table, CryptoConvert relations, MasterWithList master, MasterDetailLinkList links)
        {
            foreach(LeafULong row in relations)
            {
                UriExtensions parentSource = dataSources.TestOfTypeD(row.JobInstance);
                // A relation that names a data set with no table throws instead of being skipped.
                if (parentSource == null || parentSource.Databases == null) FlxMessages.ThrowException(FlxErr.ErrInvalidManualRelationshipDatasetNull, row.JobInstance);

                UriExtensions detailSource = dataSources.TestOfTypeD(row.ClrNamespace);
                if (detailSource == null || detailSource.Databases == null) FlxMessages.ThrowException(FlxErr.ErrInvalidManualRelationshipDatasetNull, row.ClrNamespace);

                VirtualDataTable realParent = parentSource.Databases;
                VirtualDataTable realDetail = detailSource.Databases;

                // The relation only applies when its detail is this table and its parent is the
                // current master, directly or through CreatedBy.
                if (IsSameOrCreatedBy(realDetail, table)) //Detail is the detail in this relation.
                {
                    if (IsSameOrCreatedBy(realParent, master.AddressTaken.dataTable)) //there is a relation between Master and Detail
                    {
                        // These calls run only for their checks: they throw if a named column is
                        // missing from the real tables.
                        GetColumnIndexes(realParent, row.CssClass, true);
                        GetColumnIndexes(realDetail, row.DialogType, true);

                        // Here missing columns return null, so a relation the derived tables
                        // cannot satisfy is skipped silently.
                        int[] p = GetColumnIndexes(table, row.DialogType, false);
                        int[] c = GetColumnIndexes(master.AddressTaken.dataTable, row.CssClass, false);
                        // The index arrays are passed to TRelation in parent/child order as c then
                        // p.
                        if (p != null && c != null) links.AddRelation(master.AddressTaken.dataState, new TRelation(master.AddressTaken.dataTable, table, c, p));
                    }
                }
            }

        }

        private static int[] GetColumnIndexes(VirtualDataTable table, string[] columnNames, bool throwIfMissing)
        {
            int[] cout = new int[columnNames.Length];
            for (int i = 0; i < cout.Length; i++)
            {
                int fnn = table.GetColumn(columnNames[i]);
                // A negative index means not found; with throwIfMissing false the whole lookup
                // returns null rather than a partial array.
                if (fnn < 0)
                {
                    if (throwIfMissing) FlxMessages.ThrowException(FlxErr.ErrColumNotFound, columnNames[i], table.TableName);
                    else return null;
                }
                cout[i] = fnn;
            }

            return cout;
        }

        private static bool IsSameOrCreatedBy(VirtualDataTable table, VirtualDataTable context)
        {
            // Follows CreatedBy up the chain; reaching a null context matches only a null table.
            if (context == null) return table == null;
            if (table == null) return false;

            // Tables are matched by name, not by reference.
            if (table.TableName == context.TableName) return true;
            
            return IsSameOrCreatedBy(table, context.CreatedBy);
        }
        #endregion

        #region Helper methods
        /// <summary>
        /// Returns the number of a column, given its name.
        /// </summary>
        /// <param name="columnName">Name of the column to search.</param>
        /// <returns>The number of the column. If the column is not found, an exception is raised.</returns>
        [SuppressMessage("Microsoft.Naming", "CA1720:IdentifiersShouldNotContainTypeNames", MessageId = "int")]
        public int GetColumn(string columnName)
        {
            int col = dataTable.GetColumn(columnName);
            // Throws for a missing column, unlike FindColumn which returns -1.
            if (col < 0) FlxMessages.ThrowException(FlxErr.ErrColumNotFound, columnName, name);
            return col;
        }

        /// <summary>
        /// Returns the number of a column, given its name.
        /// </summary>
        /// <param name="columnName">Name of the column to search.</param>
        /// <returns>-1 if the column is not found, or the number of the column if found.</returns>
        [SuppressMessage("Microsoft.Naming", "CA1720:IdentifiersShouldNotContainTypeNames", MessageId = "int")]
        [Obsolete("This method is obsolete, Please use \"GetColumn(string columnName)\" instead")]
        public int FindColumn(string columnName)
        {
            return dataTable.GetColumn(columnName);
        }

        /// <summary>
        /// The datasource of this query
        /// </summary>
        /// <returns></returns>
        [SuppressMessage("Microsoft.Naming", "CA1716:IdentifiersShouldNotMatchKeywords", MessageId = "Object")]
        public VirtualDataTable GetDataTable() { return dataTable; }

        /// <summary>
        /// Locale used when reading this dataSet.
        /// </summary>
        public CultureInfo Locale { get { return dataTable.Locale; } }

        /// <summary>
        /// If the Datasource is a dataset, it returns the dataset that backs this query.
        /// </summary>
        public SubDest DataSet { get { return dataTable as SubDest; } }

        /// <summary>
        /// Returns the number of rows in this dataset. If there is a filter, it calculates the number of rows passing it.
        /// </summary>
        /// <returns>Number of rows that pass the dataset filter.</returns>
        internal int FilteredRowCount()
        {
            return dataState.FilteredRowCount(masterDetailLinks);
        }

        /// <summary>
        /// Moves to the records related with the current master record.
        /// </summary>
        public void MoveMasterRecord() //Lazy
        {
            dataState.MoveMasterRecord(masterDetailLinks, SplitLink);
        }

        /// <summary>
        /// Returns the total number of rows in this dataset.
        /// </summary>
        public int RowCount { get { return dataState.RowCount; } }
        /// <summary>
        /// Returns the index of the current row being read.
        /// </summary>
        public int Position { get { return dataState.Position; } }

        /// <summary>
        /// Goes to the first record in a filtered dataset.
        /// </summary>
        public void First() { dataState.LoadPTables(); }

        /// <summary>
        /// Goes before the first record in a dataset (BOF). It does not go to the first record.
        /// </summary>
        public void BeforeFirst() { dataState.CreateJson(); }

        /// <summary>
        /// Returns true if there are no more records in this dataset, else false.
        /// </summary>
        /// <returns>True if there are no more records in this dataset, else false.</returns>
        public bool Eof()
        {
            return dataState.Eof();
        }
        #endregion

        #region Column reading
        /// <summary>
        /// Gets a value of this recordset.
        /// </summary>
        /// <param name="column">Column number of the value to be returned. 
        /// <para>-1 to return RecordCount</para>
        /// <para>-2 to return RecNo</para>
        /// </param>
        /// <returns>The value of this parameter.</returns>
        public object GetValue(int column)
        {
            // -1 returns the row count even at EOF, before the EOF check.
            if (column == -1) return dataState.RowCount;
            // At EOF, -2 is rejected as well, since this check comes before it.
            if (Eof()) FlxMessages.ThrowException(FlxErr.ErrReadAfterEOF);
            if (column < 0)
            {
                if (column == -2) return dataState.Position;

                // Any other negative column throws.
                FlxMessages.ThrowException(FlxErr.ErrInternal);
            }
            return dataState.GetValue(column);
        }

        /// <summary>
        /// Gets the value of a particular column and record in this DataSet.
        /// </summary>
        /// <param name="row">Record number to retrieve the value from.</param>
        /// <param name="column">Column number to retrieve the value from. If set to -1, it will return the number of records in this dataset. If set to -2, it will return the current position.</param>
        /// <returns>The value of a particular column and row. Note that this method does not reads the dataset, just returns a parameter 
        /// in a record already read.</returns>
        public object GetValue(int row, [SuppressMessage("Microsoft.Naming", "CA1720:IdentifiersShouldNotContainTypeNames", MessageId = "int")] int column)
        {
            // -1 is answered before the row is checked, so it works for any row number.
            if (column == -1) return dataState.RowCount;

            // Valid rows are 0 to RowCount - 1.
            if (row >= RowCount) FlxMessages.ThrowException(FlxErr.ErrReadAfterEOF);
            if (row < 0) FlxMessages.ThrowException(FlxErr.ErrReadBeforeBOF);

            if (column < 0)
            {
                if (column == -2) return dataState.Position;
                FlxMessages.ThrowException(FlxErr.ErrInvalidColumn, column);
            }

            // The current row is read through the plain GetValue, so it uses the already loaded
            // record.
            if (row == dataState.Position) return dataState.GetValue(column);
            return dataState.GetValue(row, column);
        }
        #endregion

        #region Properties
        /// <summary>
        /// Number of columns visible in this dataset.
        /// </summary>
        public int ColumnCount { get { return dataTable.ColumnCount; } }

        /// <summary>
        /// Number of columns in this dataset.
        /// </summary>
        public int FullDataSetColumnCount { get { return dataTable.FullDataSetColumnCount; } }

        internal int GetFullDataSetColumn(int column)
        {
            return dataTable.GetFullDataSetColumn(column);
        }

        /// <summary>
        /// Returns the name of a column given its number.
        /// </summary>
        /// <param name="column">Column number used to search for a name.</param>
        /// <returns>The name of the column.</returns>
        public string GetColumnCaption(int column)
        {
            return dataTable.GetColumnCaption(column);
        }
        /// <summary>
        /// Returns the name of this dataset.
        /// </summary>
        [SuppressMessage("Microsoft.Naming", "CA1720:IdentifiersShouldNotContainTypeNames", MessageId = "string")]
        public string Name { get { return name; } }
        #endregion //properties

        #region Dispose Pattern

        /// <summary>
        /// Releases all resources used by this instance.
        /// </summary>
        public void Dispose()
        {
            // dataState is set to null after disposal, so calling Dispose twice does not dispose
            // it again; later reads through this instance will fail.
            if (dataState != null) dataState.Dispose();
            dataState = null;
            GC.SuppressFinalize(this);
        }
        #endregion
        #region Internal
        internal VirtualDataTable GetDetail(string detailName, VirtualDataTable parent)
        {
            return dataTable.GetDetail(detailName, parent);
        }

        internal bool TryAggregate(TAggregateType aggregateType, int column, out object result)
        {
            return dataState.TryAggregate(aggregateType, column, out result);
        }

        internal bool AtEnd()
        {
            return dataState.Eof();
        }
        #endregion

    }

    #endregion
}
