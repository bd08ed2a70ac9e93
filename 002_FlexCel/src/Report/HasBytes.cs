/*
 * Wraps a VirtualDataTable together with a state created from it. At construction it walks up the
 * parent bands and gathers master-detail links from each ancestor's data source: automatic
 * relations, manual relations from two lists, and at most one split link. The links and the sort
 * then build the state. After that, the band tree drives the state through BinaryToHex, GetTwoArgs
 * and ByteArrays, and reads values through HexDigit and SetHint. Dispose releases the state but
 * not the table.
 */
using System;
using System.Globalization;
using System.Data;
using FlexCel.Core;

namespace FlexCel.Report
{
	internal class HasBytes: IDisposable
	{
		private VirtualDataTable FTable;
		private VirtualDataTableState FTableState;
		private TMasterDetailLink[] FLinks;
		internal TSplitLink UsingScopes;
		private string FName;
	
		#region Constructors
		public HasBytes(string name, VirtualDataTable table, ManyRegSym relations, ManyRegSym extraRelations, BrowserFixture parentBand, string sort, ScriptState tables)
		{
			UsingScopes = null;
			
			BrowserFixture band = parentBand;
			SomethingC links = new SomethingC();

			// Walks from parentBand up to the root through Balance. Bands without a data source
			// add nothing, but the walk continues past them.
			while (band != null)
			{
				if (band.IsComplex != null)
				{
					TRelation relation = band.IsComplex.FTable.GetRelationWith(table);
					if (relation != null) links.LoadLayouts(band.IsComplex.FTableState, relation);

					SepCodSym splitState = band.IsComplex.FTableState as SepCodSym;
					// An ancestor whose split state names this dataset, compared
					// case-insensitively, becomes the split master. A second such ancestor throws.
					if (splitState != null && string.Equals(splitState.RewriteHtml, name, StringComparison.CurrentCultureIgnoreCase))
					{
						if (UsingScopes != null) FlxMessages.ThrowException(FlxErr.ErrSplitNeedsOnlyOneMaster, name, splitState.TableName, UsingScopes.ParentDataSource.TableName);
						UsingScopes = new TSplitLink(splitState, splitState.ExceptionInfo);
					}

					AddManualRelations(tables, table, relations, band, links);
					AddManualRelations(tables, table, extraRelations, band, links);
				}
				band = band.Balance;
			}

			// The links must be complete before CreateState, because the state is built from them.
			FLinks = links.ToArray();
			FTable = table;
			FTableState = table.CreateState(sort, FLinks, UsingScopes); 
			FTableState.Aborted = name;
			FName = name;
		}
		#endregion


		/// <summary>
		/// Each relation's master and detail datasets must exist, or the method throws. A relation
		/// applies only when the detail derives from detailTable and the master derives from this
		/// band's table. Columns are checked by name on the named datasets, which throws if one is
		/// missing. They are then resolved on the actual tables, where a missing column silently
		/// skips the relation.
		/// </summary>
		private static void AddManualRelations(ScriptState tables, VirtualDataTable detailTable, ManyRegSym relations, BrowserFixture band, SomethingC links)
		{
			foreach (AzureADHeader rel in relations)
			{
				DockedPane stMaster = tables.DivideInteger(rel.MidName);
				if (stMaster == null || stMaster.MessageBuilder == null) FlxMessages.ThrowException(FlxErr.ErrInvalidManualRelationshipDatasetNull, rel.MidName);

				DockedPane stDetail = tables.DivideInteger(rel.HeaderFontSize);
				if (stDetail == null || stDetail.MessageBuilder == null) FlxMessages.ThrowException(FlxErr.ErrInvalidManualRelationshipDatasetNull, rel.HeaderFontSize);

				if (ComesFrom(stDetail.MessageBuilder, detailTable) && ComesFrom(stMaster.MessageBuilder, band.IsComplex.FTable))
				{
					GetColumns(stMaster.MessageBuilder, rel.ByteProperty, true);
					GetColumns(stDetail.MessageBuilder, rel.ExtentCount, true);

					int[] parentCols = GetColumns(detailTable, rel.ExtentCount, false);
					int[] childCols = GetColumns(band.IsComplex.FTable, rel.ByteProperty, false);

					if (parentCols != null && childCols != null) 
						links.LoadLayouts(band.IsComplex.FTableState, new TRelation(band.IsComplex.FTable, detailTable, childCols, parentCols));
				}
			}
		}

		/// <summary>
		/// Returns column indexes in the order the names are given. A missing column throws when
		/// throwIfMissing is set; otherwise the whole array becomes null. For example, ["Id", "X"]
		/// with X absent returns null.
		/// </summary>
		private static int[] GetColumns(VirtualDataTable table, string[] columnNames, bool throwIfMissing)
		{
			int[] result = new int[columnNames.Length];

			for (int i = 0; i < result.Length; i++)
			{
				int childColumn = table.GetColumn(columnNames[i]);
				if (childColumn < 0) 
				{
					if (throwIfMissing) FlxMessages.ThrowException(FlxErr.ErrColumNotFound, columnNames[i], table.TableName);
					else return null;
				}

				result[i] = childColumn;
			}

			return result;
		}

		/// <summary>
		/// Follows source's CreatedBy chain looking for a table with the same TableName. For
		/// example, "Orders" matches a source named "OrdersFiltered" that was created by "Orders".
		/// A null source ends the chain, and both being null counts as a match.
		/// </summary>
		private static bool ComesFrom(VirtualDataTable table, VirtualDataTable source)
		{
			if (source == null) return table == null;
			if (table == null) return false;

			if (table.TableName == source.TableName) return true;
			return ComesFrom(table, source.CreatedBy);
		}

		/// <summary>
		/// Throws when the column is missing, whereas ReadChars returns the negative index
		/// unchanged.
		/// </summary>
		public int GetLine(string columnName)
		{
			int col = FTable.GetColumn(columnName);
			if (col < 0) FlxMessages.ThrowException(FlxErr.ErrColumNotFound, columnName, FileChunks);
			return col;
		}

		public int ReadChars(string columnName)
		{
			return FTable.GetColumn(columnName);
		}

		public VirtualDataTable HashAssemblies()
		{
			return FTable;
		}

		public CultureInfo ClientMode
		{
			get
			{	
				return FTable.Locale;
			}
		}

		public ClientBase UseProperties
		{
			get
			{
				return FTable as ClientBase;
			}
		}

		internal int Unnamed()
		{
			return FTableState.FilteredRowCount(FLinks);
		}

		public void BinaryToHex()
		{
			FTableState.MoveMasterRecord(FLinks, UsingScopes);
		}

		public int Chunks
		{
			get
			{
				return FTableState.RowCount;
			}
		}

		public int ServiceCtor
		{
			get
			{
				return FTableState.Position;
			}
		}

		public void GetTwoArgs()
		{
			FTableState.FormatRange();
		}

		public void ByteArrays()
		{
			FTableState.ReadFileRecord();
		}

		public bool ToUInt32()
		{
			return FTableState.Eof();
		}

		/// <summary>
		/// A column of -1 returns the row count even at end of data. Any other read past the end
		/// throws. The only other negative column accepted is AnchorTree, which returns the current
		/// position.
		/// </summary>
		public object HexDigit(int column)
		{
			if (column == -1) return FTableState.RowCount;

			if (ToUInt32()) FlxMessages.ThrowException(FlxErr.ErrReadAfterEOF);
			if (column < 0)
			{
				ContainsADest fIndex = (ContainsADest)column;
				if (fIndex != ContainsADest.AnchorTree) FlxMessages.ThrowException(FlxErr.ErrInternal);
				return FTableState.Position;
			}

			return FTableState.GetValue(column);
		}

		/// <summary>
		/// Same rules as HexDigit, but for any row. The row must lie between 0 and Chunks - 1 and
		/// the column below Invoked. The current row is read through the one-argument GetValue.
		/// </summary>
		public object SetHint(int row, int column)
		{
			if (column == -1) return FTableState.RowCount;

			if (row >= Chunks) FlxMessages.ThrowException(FlxErr.ErrReadAfterEOF);
			if (row < 0) FlxMessages.ThrowException(FlxErr.ErrReadBeforeBOF);
			if (column >= Invoked) FlxMessages.ThrowException(FlxErr.ErrInvalidColumn, column);
			if (column < 0)
			{
				ContainsADest fIndex = (ContainsADest)column;
				if (fIndex != ContainsADest.AnchorTree) FlxMessages.ThrowException(FlxErr.ErrInvalidColumn, column);
				return FTableState.Position;
			}

			if (row == FTableState.Position) return FTableState.GetValue(column);
			return FTableState.GetValue(row, column);
		}

		public int Invoked
		{
			get
			{
				return FTable.ColumnCount;
			}
		}

		public string JTokenReader(int column)
		{
			return FTable.GetColumnCaption(column);
		}

		public string FileChunks
		{
			get 
			{ 
				return FName;
			}
		}

		#region IDisposable Members
		/// <summary>
		/// Nulling FTableState makes a second Dispose do nothing. FTable itself is not disposed.
		/// </summary>
		public void Dispose()
		{
			if (FTableState != null) FTableState.Dispose();
			FTableState = null;

			GC.SuppressFinalize(this);
		}
		#endregion

		#region Friend

		internal VirtualDataTable NameConflict2(string name, VirtualDataTable table)
		{
			return FTable.GetDetail(name, table);
		}

		internal bool ExtensionTest1(TAggregateType aggregateType, int column, out double? result)
		{
			return FTableState.TryAggregate(aggregateType, column, out result);
		}

		internal bool CreateResult()
		{
			return FTableState.Eof();
		}
		#endregion
	}
}
