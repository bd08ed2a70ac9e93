/*
 * Wraps one data table for report execution. It owns a VirtualDataTableState built from the table,
 * a sort, and the master links found in enclosing scopes, and exposes navigation, row counts and
 * value reads through that state. The constructor walks the chain of local DataBags outward,
 * collecting automatic relations, manual relations and at most one split link, and then freezes
 * them into Masters. Filtering and moving calls pass Masters and the split link back to the state.
 * Value reads check end of data and bounds before asking the state.
 */
using System;
using FlexCel.Core;
using System.Globalization;


namespace FlexCel.Report
{
	#region GlobalData

	/// <summary>
	/// GlobalData holds all globals for the current execution in a tree.
	/// </summary>
	class GlobalData : IDisposable
	{
		/// <summary>
		/// The table itself. Column lookups, captions and detail tables come from it, while the row
		/// position comes from State.
		/// </summary>
		VirtualDataTable Query;
		VirtualDataTableState State;
		/// <summary>
		/// Master links gathered once in the constructor. They are passed to the state when it is
		/// created and again on each filtered count or master move.
		/// </summary>
		TMasterDetailLink[] Masters;

		/// <summary>
		/// Set when an enclosing scope's state is a BranchingType whose CodeColumn equals this
		/// table name, ignoring case; otherwise it stays null.
		/// </summary>
		internal TSplitLink AllStream = null;
		string projectName;

        public GlobalData(string tableName, VirtualDataTable fdt, CombinerFunc relations, CombinerFunc moreRelations, DataBag locals, string sort, BecomeClone dataSources)
		{

			DataBag currLocal = locals;
			PongMessage links = new PongMessage();
			// Every enclosing scope is visited. Scopes with a null LocalType add no links, but the
			// walk still continues through their parents.
			while(currLocal != null)
			{
				if (currLocal.LocalType != null)
				{
					TRelation rel = currLocal.LocalType.Query.GetRelationWith(fdt);
					if (rel != null) links.ReadSection(currLocal.LocalType.State, rel);

					BranchingType brl = currLocal.LocalType.State as BranchingType;
					if (brl != null && string.Compare(tableName, brl.CodeColumn, StringComparison.CurrentCultureIgnoreCase) == 0)
					{
						// Only one enclosing scope may split this table. A second match raises
						// ErrSplitNeedsOnlyOneMaster, naming both candidate tables.
						if (AllStream != null)
							FlxMessages.ThrowException(FlxErr.ErrSplitNeedsOnlyOneMaster, tableName, brl.TableName, AllStream.ParentDataSource.TableName);

						AllStream = new TSplitLink(brl, brl.IsDecrement);
					}

					// Both relation lists are checked against every enclosing scope, so a manual
					// relation can link to any level that matches.
					AddManualRelations(dataSources, fdt, relations, currLocal, links);
					AddManualRelations(dataSources, fdt, moreRelations, currLocal, links);					
				}

				currLocal = currLocal.LoadedAssembly;
			}

			Masters = links.ToArray();

			Query = fdt;
			// Masters and AllStream are final from this point, and State keeps using them.
			State = fdt.CreateState(sort, Masters, AllStream);
			State.MockModule2 = tableName;
			projectName = tableName;
		}

		private static void AddManualRelations(BecomeClone dataSources, VirtualDataTable table, CombinerFunc relations, DataBag local, PongMessage links)
		{
			foreach (Counted rel in relations)
			{
				OpenIdButton childDetailLink = dataSources.ReadInterfaces(rel.DisposeCalled);
				// Both dataset names must resolve to a non-null table, even when the relation
				// turns out not to apply here.
				if (childDetailLink == null || childDetailLink.JobFiles == null) FlxMessages.ThrowException(FlxErr.ErrInvalidManualRelationshipDatasetNull, rel.DisposeCalled);

				OpenIdButton masterDetailLink = dataSources.ReadInterfaces(rel.ILRange);
				if (masterDetailLink == null || masterDetailLink.JobFiles == null) FlxMessages.ThrowException(FlxErr.ErrInvalidManualRelationshipDatasetNull, rel.ILRange);


				// The relation applies only in one case: the master dataset is the current table
				// or one it was derived from, and the detail dataset is the scope's query or one
				// of its ancestors. Matching is by table name along the CreatedBy chain.
				if (IsSameOrAncestor(masterDetailLink.JobFiles, table) && IsSameOrAncestor(childDetailLink.JobFiles, local.LocalType.Query))
				{
                    // The columns must exist in the declared datasets, so a misspelled column name
                    // raises ErrColumNotFound.
                    GetColumnIndexes(childDetailLink.JobFiles, rel.Jobtype, true);
                    GetColumnIndexes(masterDetailLink.JobFiles, rel.HasClrType, true);

					// The actual tables may lack those columns. In that case null comes back and
					// the relation is skipped with no error.
					int[] masterColumns = GetColumnIndexes(table, rel.HasClrType, false);
					int[] detailColumns = GetColumnIndexes(local.LocalType.Query, rel.Jobtype, false);

					if (masterColumns != null && detailColumns != null)
						links.ReadSection(local.LocalType.State, new TRelation(local.LocalType.Query, table, detailColumns, masterColumns));

				}
			}
		}

		private static int[] GetColumnIndexes(VirtualDataTable table, string[] columnNames, bool throwIfMissing)
		{
			// Maps the names to indexes in order. With throwIfMissing false, the first missing
			// name makes the whole result null rather than a partial array.
			int[] ret = new int[columnNames.Length];
			for (int i = 0; i < ret.Length; i++)
			{
				int col = table.GetColumn(columnNames[i]);
				if (col < 0)
				{
					if (throwIfMissing) 
                        FlxMessages.ThrowException(FlxErr.ErrColumNotFound, columnNames[i], table.TableName);
                    else
                        return null;
				}
				ret[i] = col;
			}
			return ret;
		}

		private static bool IsSameOrAncestor(VirtualDataTable table, VirtualDataTable candidate)
		{
			// Walks candidate up its CreatedBy chain, comparing table names. If the chain ends
			// first, the result is false unless table is also null. For example, a table created
			// from Orders matches Orders after one step.
			if (candidate == null) return table == null;
			if (table == null) return false;

			return table.TableName == candidate.TableName ? true : IsSameOrAncestor(table, candidate.CreatedBy);
		}

		public int BeginLoadState(string columnName)
		{
			// A missing column raises ErrColumNotFound with this table's name, whereas
			// CountInCommon returns the raw index without checking it.
			int col = Query.GetColumn(columnName);
			if (col < 0) FlxMessages.ThrowException(FlxErr.ErrColumNotFound, columnName, DarkColor);
			return col;
		}

        public int CountInCommon(string columnName)
        {
            return Query.GetColumn(columnName);
        }

		public VirtualDataTable IsZero()
		{
			return Query;
		}

		public CultureInfo FillText
		{
			get
			{
				return Query.Locale;
			}
		}

		public CloseFn IsInMemberBody
		{
			get
			{
				return Query as CloseFn;
			}
		}

		internal int ThenHasSingle()
		{
			return State.FilteredRowCount(Masters);
		}

		public void CreateThunk()
		{
			State.MoveMasterRecord(Masters, AllStream);
		}

		public int Lastname
		{
			get
			{
				return State.RowCount;
			}
		}

		///<summary>
		///Current row number.
		///</summary>
		public int Counter4
		{
			get
			{
				return State.Position;
			}
		}

		public void GetBlock()
		{
			State.CreateDB();
		}

        public void HandleTake()
        {
            State.ContentLength();
        }

		#region EOF
		///<summary>
		/// Checks if we have reached the end of the datatable.
		///</summary>
		public bool CreateCommand()
		{
			return State.Eof();
		}
		#endregion

		#region GetValue

		///<summary>
		///Gets a value from the virtual datatable. 
		///</summary>
		public object ProcessQueue(int column)
		{
            // Column -1 returns the row count before the end-of-data check, so it still works past
            // the last row.
            if (column == -1) return State.RowCount;
			if (CreateCommand()) FlxMessages.ThrowException(FlxErr.ErrReadAfterEOF);
			// Other negative columns are special codes. Only MongoGridFS.TenGen is accepted, and
			// it returns the current position.
			if (column < 0)
			{
				MongoGridFS Range = (MongoGridFS)column;
				if (Range == MongoGridFS.TenGen) return State.Position;

				FlxMessages.ThrowException(FlxErr.ErrInternal);
			}


			return State.GetValue(column);
		}

		///<summary>
		///Retrieves a value from the virtual datatable given row and column. Row must be between 0 and Value.RowCount - 1, Column must be between 0 and ColumnCount-1, 
		///</summary>
		public object LoadComments(int row, int column)
		{
            if (column == -1) return State.RowCount;

			// Unlike ProcessQueue, this reads any row in range, not just the current one. The row
			// must be at least 0 and below Lastname.
			if (row >= Lastname) FlxMessages.ThrowException(FlxErr.ErrReadAfterEOF);
			if (row < 0) FlxMessages.ThrowException(FlxErr.ErrReadBeforeBOF);
			
			if (column >= Verifier) FlxMessages.ThrowException(FlxErr.ErrInvalidColumn, column);
			if (column < 0)
			{
				MongoGridFS Range = (MongoGridFS)column;
				if (Range == MongoGridFS.TenGen) return State.Position;

                FlxMessages.ThrowException(FlxErr.ErrInvalidColumn, column);
			}
			
			// The current row is read through the current-row overload of GetValue.
			if (row == State.Position) return State.GetValue(column);

			return State.GetValue(row, column);
		}

		///<summary>
		///Checks how many columns does the virtual datatable has. 
		///</summary>
		public int Verifier
		{
			get
			{
				return Query.ColumnCount;
			}
		}

		///<summary>
		///Gets the column caption at position column.
		///</summary>
		public string AsNumberValue(int column)
		{
			return Query.GetColumnCaption(column);
		}

		///<summary>
		///Gets the name of the table used for initializing the engine.
		///</summary>
		public string DarkColor
		{
			get
			{
				return projectName;
			}
		}
		#endregion
		#region IDisposable Members

		public void Dispose()
		{
			if (State != null)
			{
				State.Dispose();
			}
			// Clearing State means a repeated Dispose skips the call to State.Dispose.
			State = null;

			GC.SuppressFinalize(this);
		}

		#endregion

		/// <summary>
		/// Returns the detail table of the virtual data table.
		/// </summary>
		internal VirtualDataTable GetTypedList(string name, VirtualDataTable table)
		{
			return Query.GetDetail(name, table);
		}

		/// <summary>
		/// Tries to calculate an aggregate over a column.
		/// </summary>
		internal bool AsInsert(TAggregateType aggregateType, int column, out double? result)
		{
			return State.TryAggregate(aggregateType, column, out result);
		}

        internal bool GetHTML()
        {
			return State.Eof();
        }
	}
	#endregion
}
