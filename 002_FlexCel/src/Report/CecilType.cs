/*
 * Binds one VirtualDataTable to a cursor state that is filtered by master-detail links taken from
 * the variable's ancestors. The constructor walks the parent SsaVariable chain through ActualSize.
 * For each ancestor with a data source, it collects the relation that ancestor's table declares
 * with this one, plus any manual relations, and it may pick one split link. It then builds the
 * state from the sort, those links and the split link. Most other members forward to that state
 * (position, counts, EOF, values, aggregates) or to the table (columns, captions, locale). Dispose
 * releases only the state.
 */
using System;
using System.Globalization;
using FlexCel.Core;

namespace FlexCel.Report
{
    internal class CecilType: IDisposable
	{
		VirtualDataTable fTable;
		VirtualDataTableState fTableState;
        /// <summary>
        /// The same array is passed to CreateState, FilteredRowCount and MoveMasterRecord, so
        /// counting and master moves use the links the state was built with.
        /// </summary>
        TMasterDetailLink[] fMasterLinks;
        /// <summary>
        /// Stays null unless an ancestor's state is a ConferenceInfo whose TotalIndexSize names
        /// this table. A second such ancestor is reported as ErrSplitNeedsOnlyOneMaster.
        /// </summary>
        internal TSplitLink LayoutMask;

        string fName;

        public CecilType(string tableName, VirtualDataTable table, UpdateMessage relations, UpdateMessage moreRelations, SsaVariable parentVariable, string sort, GridFileStream dataSources)
		{
			LayoutMask = null;
            SsaVariable variable = parentVariable;
            V1Loader links = new V1Loader();
			while (variable != null)
			{
				if (variable.ExplainEndKey != null)
				{
                    TRelation relation = variable.ExplainEndKey.fTable.GetRelationWith(table);
					if (relation != null) links.GetCompilation(variable.ExplainEndKey.fTableState, relation);

				    ConferenceInfo splitSource = variable.ExplainEndKey.fTableState as ConferenceInfo;
					if (splitSource != null && string.Equals(splitSource.TotalIndexSize, tableName, StringComparison.CurrentCultureIgnoreCase))
					{
						if (LayoutMask != null) FlxMessages.ThrowException(FlxErr.ErrSplitNeedsOnlyOneMaster, tableName, splitSource.TableName, LayoutMask.ParentDataSource.TableName); 
						LayoutMask = new TSplitLink(splitSource, splitSource.ApprovedScope);
					}

					// Manual relations are added after the declared one for every ancestor.
					// V1Loader skips a child field that is already linked, so earlier links win on
					// duplicates.
					AddManualRelations(dataSources, table, relations, variable, links);
					AddManualRelations(dataSources, table, moreRelations, variable, links);
				}
				variable = variable.ActualSize;
			}

            fMasterLinks = links.ToArray();

            fTable = table;
            fTableState = table.CreateState(sort, fMasterLinks, LayoutMask);
			fTableState.ParseOnly = tableName;

			fName = tableName;
		}

		/// <summary>
		/// A relation applies only when this table descends by name from the detail set and the
		/// ancestor's table descends from the master set. Both named sets must exist and have a
		/// table.
		/// </summary>
		private static void AddManualRelations(GridFileStream dataSources, VirtualDataTable table, UpdateMessage relations, SsaVariable variable, V1Loader links)
		{
			foreach (BuilderContext rel in relations)
			{
				ChaserCaughtUp masterSource = dataSources.GetXML(rel.InitialValue);
				if (masterSource == null || masterSource.Writers == null) FlxMessages.ThrowException(FlxErr.ErrInvalidManualRelationshipDatasetNull, rel.InitialValue);

				ChaserCaughtUp detailSource = dataSources.GetXML(rel.ContainerName);
				if (detailSource == null || detailSource.Writers == null) FlxMessages.ThrowException(FlxErr.ErrInvalidManualRelationshipDatasetNull, rel.ContainerName);

                if (IsSameOrDerived(detailSource.Writers, table) && IsSameOrDerived(masterSource.Writers, variable.ExplainEndKey.fTable))
                {
					// Names are first checked on the registered source tables with errors on, and
					// those indexes are discarded. They are then resolved on the actual tables
					// without errors, and a null result skips the relation.
					GetColumnIndexes(masterSource.Writers, rel.RBraceToken , true);
					GetColumnIndexes(detailSource.Writers, rel.RuleType, true);
                    
					int[] childCols = GetColumnIndexes(table, rel.RuleType,false);
					int[] parentCols = GetColumnIndexes(variable.ExplainEndKey.fTable, rel.RBraceToken, false);
					if (childCols != null && parentCols != null)
					{
						links.GetCompilation(variable.ExplainEndKey.fTableState, new TRelation(variable.ExplainEndKey.fTable, table, parentCols, childCols));
					}
                }
			}		
		}

		/// <summary>
		/// Resolves names in order. With throwIfMissing set, an unknown name goes to
		/// ErrColumNotFound; otherwise, for names A, B with B missing, the call returns null, not a
		/// partial array.
		/// </summary>
		private static int[] GetColumnIndexes(VirtualDataTable table, string[] columnNames, bool throwIfMissing)
		{
            int[] result = new int[columnNames.Length];
            for (int i = 0; i < result.Length; i++)
            {
                int column = table.GetColumn(columnNames[i]);
                if (column < 0)
                {
                    if (throwIfMissing) FlxMessages.ThrowException(FlxErr.ErrColumNotFound, columnNames[i], table.TableName);
                    else return null;
                }
                result[i] = column;
            }
            return result;
        }

		/// <summary>
		/// Matches on TableName only, following candidate.CreatedBy back step by step, so a table
		/// made from another one several steps back still matches. Two nulls match each other.
		/// </summary>
		private static bool IsSameOrDerived(VirtualDataTable table, VirtualDataTable candidate)
		{
			if (candidate == null) return table == null;
			if (table == null) return false;
			if (table.TableName == candidate.TableName) return true;
			return IsSameOrDerived(table, candidate.CreatedBy);
		}

		/// <summary>
		/// Unlike ToTuplePairs, a missing column is reported with this source's name instead of
		/// being returned as a negative index.
		/// </summary>
		public int ParseKeyword(string columnName)
		{
		    int column = fTable.GetColumn(columnName);
			if (column < 0) 
			{
				FlxMessages.ThrowException(FlxErr.ErrColumNotFound, columnName, OnExpression);
			}
		    return column;
		}

        public int ToTuplePairs(string columnName)
        {
            return fTable.GetColumn(columnName);
        }


	    public VirtualDataTable ConstantAnswer()
		{
			return fTable;
		}

        public CultureInfo HandlerDef
        {
            get
            {
                return fTable.Locale;
            }
        }

        public FlashTarget Param2
        {
            get
            {
                return fTable as FlashTarget;
            }
        }


        /// <summary>
        /// Row count after the master links are applied; CreatedOnUtc gives the state's own
        /// RowCount.
        /// </summary>
        internal int GetImports()
        {
            return fTableState.FilteredRowCount(fMasterLinks);
        }

        public void RShiftLong()
        {
            fTableState.MoveMasterRecord(fMasterLinks, LayoutMask);
        }

		public int CreatedOnUtc
		{
			get
			{
				return fTableState.RowCount;
			}
		}

        public int BestCandidate
        {
            get
            {
                return fTableState.Position;
            }
        }

        public void SyncBookmarks()
        {
            fTableState.Setting();
        }

        public void UrlEncode()
        {
            fTableState.WriteIndent();
        }

		public bool GetCookieToken()
		{
			return fTableState.Eof();
		}

		/// <summary>
		/// Reads the current row. Column -1 returns the row count even at EOF, because it is
		/// checked first. Among the other negative values, only PersonalInfo.AppendLink is
		/// accepted, and it returns the current position.
		/// </summary>
		public object DetectFileType(int column)
		{
			if (column == -1)
			{
				return fTableState.RowCount;
			}

			if (GetCookieToken()) FlxMessages.ThrowException(Core.FlxErr.ErrReadAfterEOF);

			if (column < 0) 
			{
				PersonalInfo pi = (PersonalInfo)column;
				if (pi == PersonalInfo.AppendLink) return fTableState.Position;
				FlxMessages.ThrowException(Core.FlxErr.ErrInternal);
			}

			return fTableState.GetValue(column);

		}

        /// <summary>
        /// Reads any row. Column -1 still returns the row count before any check. With 5 rows, row
        /// 5 gives ErrReadAfterEOF and row -1 gives ErrReadBeforeBOF. AppendLink returns the
        /// current position, not the requested row.
        /// </summary>
        public object TestUnaryPlus(int row, int column)
        {
            if (column == -1)
            {
                return fTableState.RowCount;
            }

            if (row >= CreatedOnUtc) FlxMessages.ThrowException(Core.FlxErr.ErrReadAfterEOF);
            if (row < 0) FlxMessages.ThrowException(Core.FlxErr.ErrReadBeforeBOF);

            if (column >= IsCompound) FlxMessages.ThrowException(Core.FlxErr.ErrInvalidColumn, column);
            if (column < 0)
            {
                PersonalInfo pi = (PersonalInfo)column;
                if (pi == PersonalInfo.AppendLink) return fTableState.Position;
                FlxMessages.ThrowException(Core.FlxErr.ErrInvalidColumn, column);
            }

            if (row == fTableState.Position) return fTableState.GetValue(column);
            return fTableState.GetValue(row, column);
        }

        public int IsCompound
        {
            get
            {
                return fTable.ColumnCount;
            }
        }

        public int SourceLevel
        {
            get
            {
                return fTable.FullDataSetColumnCount;
            }
        }

        internal int IfDefault(int column)
        {
            return fTable.GetFullDataSetColumn(column);
        }

        public string SetUpProvider(int column)
        {
            return fTable.GetColumnCaption(column);
        }

        public string OnExpression
        {
            get
            {
                return fName;
            }
        }


        /// <summary>
        /// A second call finds the state null and skips it; fTable is left untouched.
        /// </summary>
        public void Dispose()
        {
            if (fTableState != null) fTableState.Dispose();
            fTableState = null;
            GC.SuppressFinalize(this);
        }

        internal VirtualDataTable BeforeStop(string detailName, VirtualDataTable masterTable)
        {
            return fTable.GetDetail(detailName, masterTable);
        }

        internal bool GetContexts(TAggregateType aggregateType, int column, out double? result)
        {
            return fTableState.TryAggregate(aggregateType, column, out result);
        }

        internal bool ReconnectTo()
        {
            return fTableState.Eof();
        }

    }
}
