using System;
using System.Xml.XPath;
using System.Xml.Schema;
using System.Data;
using System.Globalization;
using FlexCel.Core;
using FlexCel.XlsAdapter;

namespace FlexCel.Report
{
	/// <summary>
	/// Settings for the data source.
	/// </summary>
	internal class JsonSettings: IDisposable
	{
		//Data
		private VirtualDataTable Table;
		private VirtualDataTableState TableState;
		private TMasterDetailLink[] MasterDetail;
		internal TSplitLink Split = null;
		private string TableName;

		/// <summary>
		/// Create a new Data Source.
		/// </summary>
		/// <param name="SplitMaster">The name of this data source. Split links pointing to this name make it their master.</param>
		/// <param name="TableInfo">Datatable object be repeated for each record in the datasource.</param>
		/// <param name="RowPropertiesGet">Manual relationships to apply between the datatables.</param>
		/// <param name="RowPropertiesSet">Additional manual relationships to apply between the datatables.</param>
		/// <param name="DbLinks">Table links that define how the datareader will move from one row to the next.</param>
		/// <param name="Name">Name of the value to return data from. It can be a datatable, a dotted name or any alias.</param>
		/// <param name="NameResolver">An object capable of resolving the datasets used in the relationships.</param>
		public JsonSettings(string SplitMaster, VirtualDataTable TableInfo, ImportAction RowPropertiesGet, ImportAction RowPropertiesSet, NameVariables DbLinks, string Name, CommandC NameResolver)
		{
			Split = null;

			NameVariables tdl = DbLinks;
			APersistentMap newLinks = new APersistentMap();

			// Walks the linked list of outer data sources; each one that has a data source
			// contributes its relation with this table, plus any manual relationships that apply
			// to it.
			while (tdl != null)
			{
				if (tdl.MsDateLocal != null)
				{
					TRelation r = tdl.MsDateLocal.Table.GetRelationWith(TableInfo);
					if (r != null)
						newLinks.HandleKey(tdl.MsDateLocal.TableState, r);

					MyEnum2 msl = tdl.MsDateLocal.TableState as MyEnum2;
					if (msl != null)
					{
						// A split link is created only when an outer source's name matches
						// SplitMaster, ignoring case under the current culture; a second match
						// throws, so a data source has at most one split master.
						if (string.Equals(msl.IsDecrement, SplitMaster, StringComparison.CurrentCultureIgnoreCase))
						{
							if (Split != null)
								FlxMessages.ThrowException(FlxErr.ErrSplitNeedsOnlyOneMaster, SplitMaster, msl.TableName, Split.ParentDataSource.TableName);

							Split = new TSplitLink(msl, msl.VersionMajor);
						}
					}

					// The get and set relationship lists are bound the same way, and their
					// relations are added to the same map as the automatic relation found above.
					BindSetMember(NameResolver, TableInfo, RowPropertiesGet, tdl, newLinks);
					BindSetMember(NameResolver, TableInfo, RowPropertiesSet, tdl, newLinks);
				}

				tdl = tdl.RandomGuid;
			}

			// MasterDetail and Split must be final before CreateState, because the state receives
			// them when it is built.
			MasterDetail = newLinks.ToArray();
			Table = TableInfo;
			TableState = TableInfo.CreateState(Name, MasterDetail, Split);
			TableState.LocalityName = SplitMaster;
			TableName = SplitMaster;
		}

		private static void BindSetMember(CommandC DataTablesDatasets, VirtualDataTable TableInfo, ImportAction Properties, NameVariables DbLinks, APersistentMap newLinks)
		{
			foreach (InstallHost p in Properties)
			{
				XshdElement ldOwning = DataTablesDatasets.BitAnd(p.KeepDragging);
				if (ldOwning == null || ldOwning.JobTitle == null)
					FlxMessages.ThrowException(FlxErr.ErrInvalidManualRelationshipDatasetNull, p.KeepDragging);
				XshdElement ldOwner = DataTablesDatasets.BitAnd(p.RecursionLimit);
				if (ldOwner == null || ldOwner.JobTitle == null)
					FlxMessages.ThrowException(FlxErr.ErrInvalidManualRelationshipDatasetNull, p.RecursionLimit);

				// A manual relationship applies only if this table descends from the owner dataset
				// and the outer table descends from the owning dataset, following CreatedBy up the
				// chain.
				if (AddScope(ldOwner.JobTitle, TableInfo) && //child is parent?
					AddScope(ldOwning.JobTitle, DbLinks.MsDateLocal.Table)) //parent is child?
				{
					// These two calls throw if a named column is missing from the declared
					// datasets, so an invalid relationship fails even when the tables below cannot
					// use it.
					ContainsPath(ldOwning.JobTitle, p.ConferenceCode, true);
					ContainsPath(ldOwner.JobTitle, p.PreRequest, true);
					int[] cols1 = ContainsPath(TableInfo, p.PreRequest, false);
					int[] cols2 = ContainsPath(DbLinks.MsDateLocal.Table, p.ConferenceCode, false);
					// A null array means a column is missing from the actual tables, and that
					// relationship is skipped without an error.
					if (cols1 != null && cols2 != null)
						newLinks.HandleKey(DbLinks.MsDateLocal.TableState, new TRelation(DbLinks.MsDateLocal.Table, TableInfo, cols2, cols1));
				}
			}

		}

		/// <summary>
		/// Maps names to column indexes. A missing column throws when testing is true and returns
		/// null otherwise. An empty name list gives an empty array.
		/// </summary>
		private static int[] ContainsPath(VirtualDataTable VTable, string[] ColumnNames, bool testing)
		{
			int[] res = new int[ColumnNames.Length];
			for (int i = 0; i < res.Length; i++)
			{
				int tgi = VTable.GetColumn(ColumnNames[i]);
				if (tgi < 0)
				{
					if (testing) FlxMessages.ThrowException(FlxErr.ErrColumNotFound, ColumnNames[i], VTable.TableName);
					else return null;
				}
				res[i] = tgi;
			}
			return res;
		}

		/// <summary>
		/// Returns true when Descendant has the same TableName as Ancestor or as one of its
		/// CreatedBy ancestors. Two nulls count as a match.
		/// </summary>
		private static bool AddScope(VirtualDataTable Ancestor, VirtualDataTable Descendant)
		{
			if (Descendant == null) return Ancestor == null;
			if (Ancestor == null) return false;
			if (Ancestor.TableName == Descendant.TableName)
				return true;

			return AddScope(Ancestor, Descendant.CreatedBy);
		}

		/// <summary>
		/// Returns the column number from a column name.
		/// </summary>
		/// <param name="ColumnName">Name of the column. Case sensitive. Throws an exception if the column doesn't exist.</param>
		/// <returns>A column index suitable for use with the GetData() method.</returns>
		public int HasOutput(string ColumnName)
		{
			int res = Table.GetColumn(ColumnName);
			if (res < 0) FlxMessages.ThrowException(FlxErr.ErrColumNotFound, ColumnName, InputType);
			return res;
		}

		/// <summary>
		/// Returns the column number from a column name.
		/// </summary>
		/// <param name="ColumnName">Name of the column. Case sensitive. Returns -1 if the column doesn't exist.</param>
		/// <returns>A column index suitable for use with the GetData() method.</returns>
		public int Indenting(string ColumnName)
		{
			return Table.GetColumn(ColumnName);
		}

		/// <summary>
		/// Returns the internal datatable. For internal use.
		/// </summary>
		/// <returns>The internal datatable.</returns>
		public VirtualDataTable MixinWithArgs()
		{
			return Table;
		}

		/// <summary>
		/// Returns the <see cref="System.Globalization.CultureInfo"/> of the internal datatable.
		/// </summary>
		public CultureInfo IsCapped
		{
			get
			{
				return Table.Locale;
			}
		}

		/// <summary>
		/// Returns the internal datatable as a <see cref="NumberExpr"/>, or null if it isn't one.
		/// </summary>
		public NumberExpr FileID
		{
			get
			{
				return Table as NumberExpr;
			}
		}

		/// <summary>
		/// Returns the number of rows of the internal datatable, considering all applied filters.
		/// </summary>
		/// <returns>The number of filtered rows of the internal datatable. This method returns -1 if the datatable can't be counted in this way.</returns>
		internal int Nominate()
		{
			return TableState.FilteredRowCount(MasterDetail);
		}

		/// <summary>
		/// Moves the reader to the records of the current master record.
		/// </summary>
		public void PopulatePerson()
		{
			TableState.MoveMasterRecord(MasterDetail, Split);
		}

		/// <summary>
		/// Returns the number of filtered rows.
		/// </summary>
		public int WriterType
		{
			get
			{
				return TableState.RowCount;
			}
		}

		/// <summary>
		/// Returns the current row index.
		/// </summary>
		public int HttpContext
		{
			get
			{
				return TableState.Position;
			}
		}

		/// <summary>
		/// Moves to the next row.
		/// </summary>
		public void GetVisualChild()
		{
			TableState.ReadRoles();
		}

		/// <summary>
		/// Makes sure data cached is loaded.
		/// </summary>
		public void EmitYieldBreak()
		{
			TableState.Evaluate();
		}

		/// <summary>
		/// Returns true if the row pointer is beyond the record set.
		/// </summary>
		/// <returns>True if the reader is at the end of the datatable</returns>
		public bool GetFromCache()
		{
			return TableState.Eof();
		}

		/// <summary>
		/// Returns the value of the current row in Columnn <paramref name="Column"/>.
		/// </summary>
		/// <returns>The value in column <paramref name="Column"/> at the internal datatable current row. To get the numeric value of 
		/// a column, you can test its type for System.Double, System.Decimal, etc.</returns>
		public object ResetDbType(int Column)
		{
			// Column -1 returns the row count and is checked before the end-of-data test, so
			// totals can still be read after the last row.
			if (Column == -1) return TableState.RowCount; //special cases for assigning totals.
			if (GetFromCache()) FlxMessages.ThrowException(FlxErr.ErrReadAfterEOF);
			// The only other negative column accepted is the one cast to SparkleDelay.Javascript,
			// which returns the current position; any other negative value throws an internal
			// error.
			if (Column < 0)
			{
				SparkleDelay tdc = (SparkleDelay)Column;
				if (tdc == SparkleDelay.Javascript) return TableState.Position;

				FlxMessages.ThrowException(FlxErr.ErrInternal);
			}

			return TableState.GetValue(Column);
		}

		/// <summary>
		/// Returns the value of the row in Columnn <paramref name="Column"/> and row <paramref name="Row"/>.
		/// </summary>
		/// <param name="Row">The 0 based row index of the internal datatable</param>
		/// <param name="Column">The  column index in the current datatable (column names can be converted to indices using <see cref="HasOutput"/> method)</param>
		/// <returns>The value in column <paramref name="Column"/> at the internal datatable current row. To get the numeric value of 
		/// a column, you can test its type for System.Double, System.Decimal, etc.</returns>
		public object FSharpDocument(int Row, int Column)
		{
			if (Column == -1) return TableState.RowCount; //special cases for assigning totals.
			// Row must lie in [0, WriterType); the row count check runs first, so a negative row
			// on an empty table reports read after end rather than before start.
			if (Row >= WriterType) FlxMessages.ThrowException(FlxErr.ErrReadAfterEOF);
			if (Row < 0) FlxMessages.ThrowException(FlxErr.ErrReadBeforeBOF);

			if (Column >= Denominator) FlxMessages.ThrowException(FlxErr.ErrInvalidColumn, Column);

			if (Column < 0)
			{
				SparkleDelay tdc = (SparkleDelay)Column;
				if (tdc == SparkleDelay.Javascript) return TableState.Position;

				FlxMessages.ThrowException(FlxErr.ErrInvalidColumn, Column);
			}			

			// The current row uses the single-argument GetValue; any other row goes through the
			// row and column overload.
			if (Row == TableState.Position)
				return TableState.GetValue(Column);

			return TableState.GetValue(Row, Column);
		}

		/// <summary>
		/// The number of columns in the internal datatable.
		/// </summary>
		public int Denominator
		{
			get
			{
				return Table.ColumnCount;
			}
		}

		/// <summary>
		/// The name of the column with index <paramref name="Column"/>
		/// </summary>
		/// <param name="Column">Column number.</param>
		/// <returns>The name of the column.</returns>
		public string GetExecutor(int Column)
		{
			return Table.GetColumnCaption(Column);
		}

		/// <summary>
		/// The name of the data table used in this data source.
		/// </summary>
		/// <remarks>Useful for error handling.</remarks>
		public string InputType
		{
			get
			{
				return TableName;
			}
		}


		/// <summary>
		/// Releases the datatable cursor.
		/// </summary>
		public void Dispose()
		{
			// TableState is set to null, so a second Dispose call does nothing.
			if (TableState != null) TableState.Dispose();
			TableState = null;
			System.GC.SuppressFinalize(this);
		}

		/// <summary>
		/// Only for internal use.
		/// </summary>
		internal VirtualDataTable GetValueFromY(string DetailName, VirtualDataTable ParentTable)
		{
			return Table.GetDetail(DetailName, ParentTable);
		}

		internal bool TestNewSyntax(TAggregateType AggregateType, int MinRow, out double? Result)
		{
			return TableState.TryAggregate(AggregateType, MinRow, out Result);
		}

		internal bool ToColor()
		{
			return TableState.Eof();
		}
	}
}
