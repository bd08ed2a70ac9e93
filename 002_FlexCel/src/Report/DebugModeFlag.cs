/*
 * Wraps a VirtualDataTable and a VirtualDataTableState for one named table of the report, and
 * exposes row count, position, end of data, cell values and aggregates through that state. The
 * constructor walks up the chain of master snippets and collects links into an LRUItem. The links
 * come from relations the master data defines with this table, from a split whose target is this
 * table, and from two lists of manual relations. The resulting link array and split link are given
 * to CreateState, and they are reused by TryPeekAnyOf and EvaluateArray. Dispose releases only the
 * state.
 */
using System;
using System.Data;
using FlexCel.Core;
using FlexCel.Report;
using System.Globalization;

namespace FlexCel.Report
{
    ///<summary>
    /// Handles the source of a report, namely rows and columns.
    /// Also has the Master/Detail relation.
    ///</summary> 
	///<exclude/>
	///<Node>Data</Node>            
    internal class DebugModeFlag : IDisposable
    {
        /// <summary>
        /// Table queried for columns, locale, captions and details; assigned once in the
        /// constructor.
        /// </summary>
        private VirtualDataTable fData;
        /// <summary>
        /// Cursor over fData that does all positioning, value reads, filtering and aggregation;
        /// null after Dispose.
        /// </summary>
        private VirtualDataTableState fState;
        /// <summary>
        /// Links gathered from every master in the chain. They are passed to CreateState,
        /// FilteredRowCount and MoveMasterRecord, so the rows visible here follow the current
        /// master rows.
        /// </summary>
        private TMasterDetailLink[] fMasterDetailLinks;

        /// <summary>
        /// Split link found while walking the masters. At most one master may supply it; a second
        /// match throws ErrSplitNeedsOnlyOneMaster.
        /// </summary>
        internal TSplitLink ExpectedType = null;

        /// <summary>
        /// Creates the data with Parent/Children relations.
        /// </summary>
        public DebugModeFlag(string aTableName, VirtualDataTable aDataSet, GETAttribute aRelations, GETAttribute aExtraRelations, Snippet aMasterSnippet, string aCustomSortValue, NullIdentifier aDataSources)
        {
            ExpectedType = null;
            Snippet crtSnippet = aMasterSnippet;
            LRUItem relations = new LRUItem();
            // Walks from aMasterSnippet through each parent (EntireSurface) until null. Snippets
            // without data are skipped, but the walk continues past them.
            while (crtSnippet != null)
            {
                if (crtSnippet.NewItems != null)
                {
                     // A relation that the master's table defines with this dataset is recorded
                     // against the master's state.
                     TRelation masterRelation = crtSnippet.NewItems.fData.GetRelationWith(aDataSet);
                    if (masterRelation != null)
                        relations.Capitalize(crtSnippet.NewItems.fState, masterRelation);

                    //Relation from relationships
                    Article ir = (crtSnippet.NewItems.fState as Article);
                    // When the master's state is an Article whose NavigateToData equals aTableName
                    // (case-insensitive, current culture), this table is a split of that master.
                    if (ir != null)
                        if (string.Equals(ir.NavigateToData, aTableName, StringComparison.CurrentCultureIgnoreCase))
                        {
                            // A second matching master while ExpectedType is already set throws,
                            // naming this table, the new master and the earlier one.
                            if (ExpectedType != null)
                                FlxMessages.ThrowException(FlxErr.ErrSplitNeedsOnlyOneMaster, aTableName, ir.TableName, ExpectedType.ParentDataSource.TableName);
                            ExpectedType = new TSplitLink(ir, ir.CanBeSet);
                        }

                    // Both relation lists are checked against every master in the chain; entries
                    // that do not involve this master and this dataset are skipped inside
                    // AddManualRelations.
                    AddManualRelations(aDataSources, aDataSet, aRelations, crtSnippet, relations);
                    AddManualRelations(aDataSources, aDataSet, aExtraRelations, crtSnippet, relations);
                }
                crtSnippet = crtSnippet.EntireSurface;
            }
            fMasterDetailLinks = relations.ToArray();

            fData = aDataSet;
            // The state is created only after all links and the split link are known, because
            // CreateState receives them together with the sort value.
            fState = aDataSet.CreateState(aCustomSortValue, fMasterDetailLinks, ExpectedType);
            fState.Descendents = aTableName;

            fTableName = aTableName;
        }

        /// <summary>
        /// For each manual relation, resolves both named data sources, validates their columns, and
        /// adds a TRelation from the master snippet's data (parent) to aDataSet (child) when both
        /// sides match.
        /// </summary>
        private static void AddManualRelations(NullIdentifier aDataSources, VirtualDataTable aDataSet, GETAttribute aRelations, Snippet aSnippet, LRUItem Relations)
        {
            foreach (BlueFixture rel in aRelations)
            {
                AXmlParser lPar = aDataSources.TestConcat(rel.DBProvider);
                // Each named source must exist and have a Deletetrigger table; otherwise
                // ErrInvalidManualRelationshipDatasetNull is thrown with that name.
                if (lPar == null || lPar.Deletetrigger == null) FlxMessages.ThrowException(FlxErr.ErrInvalidManualRelationshipDatasetNull, rel.DBProvider);
                AXmlParser fPar = aDataSources.TestConcat(rel.Ethnicity);
                if (fPar == null || fPar.Deletetrigger == null) FlxMessages.ThrowException(FlxErr.ErrInvalidManualRelationshipDatasetNull, rel.Ethnicity);

                // The Ethnicity-side table must be aDataSet or a table aDataSet was created from,
                // and the DBProvider-side table must be the master's data or one of its creators.
                if (!DerivesFrom(fPar.Deletetrigger, aDataSet) || !DerivesFrom(lPar.Deletetrigger, aSnippet.NewItems.fData)) continue; //One of the relations is not with the master/detail datasets.

                // These calls only verify that AuthorName exists in the DBProvider table and
                // Clients exists in the Ethnicity table, throwing ErrColumNotFound if not; their
                // results are discarded.
                GetColumnIndexes(lPar.Deletetrigger, rel.AuthorName, true);
                GetColumnIndexes(fPar.Deletetrigger, rel.Clients, true);

                // Ordinals are then resolved in the derived tables: Clients in aDataSet and
                // AuthorName in the master data. A missing column gives null, and the relation is
                // then dropped without an error.
                int[] lchild = GetColumnIndexes(aDataSet, rel.Clients, false);
                int[] fchild = GetColumnIndexes(aSnippet.NewItems.fData, rel.AuthorName, false);

                if (lchild != null && fchild != null)
                    Relations.Capitalize(aSnippet.NewItems.fState, new TRelation(aSnippet.NewItems.fData, //parent
                                                aDataSet, // child 
                                                fchild, //parent
                                                lchild) //child
                    );
            }
        }

        /// <summary>
        /// Returns the ordinals of colNames in order. On the first missing column it either throws
        /// or returns null; an empty colNames gives an empty array.
        /// </summary>
        private static int[] GetColumnIndexes(VirtualDataTable table, string[] colNames, bool throwException)
        {
            int[] ret = new int[colNames.Length];
            for (int i = 0; i < ret.Length; i++)
            {
                int c = table.GetColumn(colNames[i]);
                if (c < 0)
                {
                    if (throwException)
                        FlxMessages.ThrowException(FlxErr.ErrColumNotFound, colNames[i], table.TableName);
                    else
                        return null;
                }
                ret[i] = c;

            }
            return ret;
        }




        /// <summary>
        /// True when child, or any table reached by following CreatedBy from child, has the same
        /// TableName as parent (ordinal comparison). For example, if C was created by B and B by A,
        /// DerivesFrom(A, C) checks C, then B, then A. When the chain ends in null with a non-null
        /// parent, the result is false; two nulls give true.
        /// </summary>
        private static bool DerivesFrom(VirtualDataTable parent, VirtualDataTable child)
        {
            if (child == null)
                return parent == null;

            if (parent == null)
                return false;

            if (parent.TableName == child.TableName) return true;

            return DerivesFrom(parent, child.CreatedBy);
        }


        /// <summary>
        /// Maps a columname to an ordinal.
        /// </summary>
        public int EnsureEditable(string aColName)
        {
            // GetColumn returns a negative value for an unknown name; here that throws
            // ErrColumNotFound with this table's name instead of returning it.
            int mapped = fData.GetColumn(aColName);
            if (mapped < 0) FlxMessages.ThrowException(FlxErr.ErrColumNotFound, aColName, FieldOfView);
            return mapped;
        }


        /// <summary>
        /// Maps the name of a parameter to the position it has on the database.
        /// </summary>
        public int CtorsCache(string aParameterName)
        {
            // Unlike EnsureEditable, an unknown name comes back as the negative GetColumn result,
            // so callers must check it.
            return fData.GetColumn(aParameterName); 
        }

       
        /// <summary>
        /// The datatable that holds the result of the query/stored procedure.
        /// </summary>
        public VirtualDataTable UnscheduleJobs()
        {
            return fData;
        }


        /// <summary>
        /// The culture of the data.
        /// </summary>
        public CultureInfo StrokeColor
        {
            get
            {
                return fData.Locale;
            }
        }


        public FakeViewModel DatabaseName
        {
            get
            {
                return fData as FakeViewModel;
            }
        }

        #region Delegates and Properties

        /// <summary>
        /// Row count after filtering by the master/detail links, as opposed to TextBox, which
        /// returns the state's RowCount.
        /// </summary>
        internal int TryPeekAnyOf()
        {
            return fState.FilteredRowCount(fMasterDetailLinks);
        }

        /// <summary>
        /// Resets calculations and position.
        /// </summary>
        public void EvaluateArray()
        {
            // Repositions the state for the current master record, using the links and split link
            // fixed at construction.
            fState.MoveMasterRecord(fMasterDetailLinks, ExpectedType);
        }

        /// <summary>
        /// Number of rows on the dataset. Always 1 with a parameter query.
        /// </summary>
        public int TextBox
        {
            get { return fState.RowCount; }
        }

        /// <summary>
        /// Current row.
        /// </summary>
        public int ExpirationDate
        {
            get { return fState.Position; }
        }


        /// <summary>
        /// When starting an element that will have data below.
        /// </summary>
        public void ZipCompare()
        {
            fState.LogsForBottle();
        }

        /// <summary>
        /// When closing an element.
        /// </summary>
        public void IsSymbolFont()
        {
            fState.RemoveBehavior();
        }

        /// <summary>
        /// True if <see cref="FlexCel.Report.DebugModeFlag.ExpirationDate"/>= <see cref="FlexCel.Report.DebugModeFlag.TextBox"/>.
        /// </summary>
        public bool MarkReachable()
        {
            return fState.Eof();
        }

        /// <summary>
        /// Not recommended. This give low level access to the value of each cell.
        /// </summary>
        public object TestMapUInt16(int aNum)
        {
            // A column of -1 means row count and is answered even past the end of data.
            if (aNum == -1) return fState.RowCount;

            // Any other read after the last row throws ErrReadAfterEOF.
            if (MarkReachable())
            {
                FlxMessages.ThrowException(FlxErr.ErrReadAfterEOF);
            }


            // Other negative numbers are cast to LinearBase. Only OriginalChild is handled,
            // returning the current position; any other value throws ErrInternal.
            if (aNum < 0)
            {
                switch ((LinearBase)aNum)
                {
                    case LinearBase.OriginalChild:
                        return fState.Position;

                    default:
                        FlxMessages.ThrowException(FlxErr.ErrInternal);
                        break;
                }
            }

            return fState.GetValue(aNum);
        }

        /// <summary>
        /// Not recommended, this exposes low level access to the data in the ddatatable.
        /// </summary>
        public object CreateTypeList(int aRow, int aCol)
        {
            // The -1 row count convention is checked before the row bounds, so it works for any
            // aRow.
            if (aCol == -1) return fState.RowCount;
            // Valid rows are 0 to TextBox-1. For example, with 3 rows, aRow 3 throws
            // ErrReadAfterEOF and aRow -1 throws ErrReadBeforeBOF.
            if (aRow >= TextBox)
            {
                FlxMessages.ThrowException(FlxErr.ErrReadAfterEOF);
            }

            if (aRow < 0)
            {
                FlxMessages.ThrowException(FlxErr.ErrReadBeforeBOF);
            }
            // The column upper bound is fData.ColumnCount.
            if (aCol >= ReceiveCalls)
            {
                FlxMessages.ThrowException(FlxErr.ErrInvalidColumn, aCol);
            }

            if (aCol < 0)
            {
                switch ((LinearBase)aCol)
                {
                    case LinearBase.OriginalChild:
                        return fState.Position;

                    default:
                        FlxMessages.ThrowException(FlxErr.ErrInvalidColumn, aCol);
                        break;
                }
            }

            // The current row is read through the single-argument GetValue; any other row goes
            // through GetValue(aRow, aCol).
            if (aRow == fState.Position)
                return fState.GetValue(aCol);
            else
                return fState.GetValue(aRow, aCol);
        }

        /// <summary>
        /// Number of cols
        /// </summary>
        public int ReceiveCalls
        {
            get
            {
                return fData.ColumnCount;
            }
        }

        /// <summary>
        /// The name of the column
        /// </summary>
        public string TheLastRoute(int aCol)
        {
            return fData.GetColumnCaption(aCol);
        }
        #endregion

        #region IDisposable Members

        /// <summary>
        /// The name of the object fetching the data (Query Name, Stored procedure name, recordset object if used).
        /// </summary>
        public string FieldOfView
        {
            get { return fTableName; }
        }


        private string fTableName;

        /// <summary>
        /// Frees memory.
        /// </summary>
        public void Dispose()
        {
            // Only the state is released here, not fData. Nulling it makes a second Dispose skip
            // the state.
            if (fState != null) fState.Dispose();
            fState = null;
            GC.SuppressFinalize(this);
        }

        #endregion


        internal VirtualDataTable ReadDictionary(string aRelationName, VirtualDataTable aParentTable)
        {
            return fData.GetDetail(aRelationName, aParentTable);
        }


        /// <summary>
        /// Returns whatever TryAggregate reports, and aResult carries the value it produced.
        /// </summary>
        internal bool AddBundles(TAggregateType aAggregateType, int aColumn, out double? aResult)
        {
            return fState.TryAggregate(aAggregateType, aColumn, out aResult);
        }


        /// <summary>
        /// Same result as MarkReachable: true when the state reports end of data.
        /// </summary>
        internal bool SetDescription()
        {
            return fState.Eof();
        }
    }
}
