using System;
using System.Globalization;
using FlexCel.Core;

namespace FlexCel.Report
{
	/// <summary>
	/// The data of a band: the state of its table, opened with the links to every master band above it, and the
	/// record the band is on.
	/// </summary>
	/// <remarks>
	/// It is created even if the report doesn't use this table, just to know the relation with the master table.
	/// </remarks>
	internal class TBandData : IDisposable
	{
		private readonly VirtualDataTable FTable;
		private VirtualDataTableState FState;
		private readonly TMasterDetailLink[] FMasterLinks;
		private readonly string FName;

		/// <summary>
		/// Link to the split table of a master band that splits this table in blocks, or null.
		/// </summary>
		internal readonly TSplitLink SplitLink;

		/// <summary>
		/// Opens the table for a band.
		/// </summary>
		/// <param name="name">Name of the data set, as the bands and split tables name it.</param>
		/// <param name="table">Table that holds the data.</param>
		/// <param name="relations">Relationships between data sets defined in the config sheet.</param>
		/// <param name="extraRelations">Relationships between data sets added from code.</param>
		/// <param name="master">Band that holds this one, or null. Every band from it to the root is a possible master.</param>
		/// <param name="sort">Sort of the data set.</param>
		/// <param name="report">Report where the data sets are registered.</param>
		public TBandData(string name, VirtualDataTable table, TRelationshipList relations, TRelationshipList extraRelations, TBand master, string sort, IReportDataSets report)
		{
			SplitLink = null;
			OAuthPrincipal links = new OAuthPrincipal();
			// Walks every band above this one and collects the links from each band's data to this table, both the
			// automatic ones and those of the two relationship lists.
			for (TBand band = master; band != null; band = band.MapParent)
			{
				TBandData masterData = band.Data;
				if (masterData == null) continue;

				TRelation relation = masterData.FTable.GetRelationWith(table);
				if (relation != null) links.OpenMethod(masterData.FState, relation);

				// Only one master may be the split table whose detail is this data set; a second one throws.
				TSplitRowsTableState splitState = masterData.FState as TSplitRowsTableState;
				if (splitState != null && string.Equals(splitState.FMessage, name, StringComparison.OrdinalIgnoreCase))
				{
					if (SplitLink != null)
						FlxMessages.ThrowException(FlxErr.ErrSplitNeedsOnlyOneMaster, name, splitState.TableName, SplitLink.ParentDataSource.TableName);
					SplitLink = new TSplitLink(splitState, splitState.FRowCount);
				}

				AddUserRelations(report, table, relations, masterData, links);
				AddUserRelations(report, table, extraRelations, masterData, links);
			}

			FMasterLinks = links.ToArray();
			FTable = table;
			// The state is created only after all links have been collected, since it receives the final link array.
			FState = table.CreateState(sort, FMasterLinks, SplitLink);
			FName = name;
		}

		private static void AddUserRelations(IReportDataSets report, VirtualDataTable table, TRelationshipList relations, TBandData masterData, OAuthPrincipal links)
		{
			if (relations == null) return;
			foreach (TRelationship rel in relations)
			{
				TReportDataSet masterEntry = report.SetReplayData(rel.MasterTable);
				if (masterEntry == null || masterEntry.Table == null) FlxMessages.ThrowException(FlxErr.ErrInvalidManualRelationshipDatasetNull, rel.MasterTable);
				TReportDataSet detailEntry = report.SetReplayData(rel.DetailTable);
				if (detailEntry == null || detailEntry.Table == null) FlxMessages.ThrowException(FlxErr.ErrInvalidManualRelationshipDatasetNull, rel.DetailTable);

				// The relation is applied only when its detail data set is this table, or one it was made from, and its
				// master data set is the master band's table.
				if (SameTable(detailEntry.Table, table) && SameTable(masterEntry.Table, masterData.FTable))
				{
					// These calls only check that the fields exist in the declared data sets and throw if one is missing.
					// The indexes that are kept come from the actual tables just below.
					GetColumns(masterEntry.Table, rel.MasterFields, true);
					GetColumns(detailEntry.Table, rel.DetailFields, true);

					int[] childColumns = GetColumns(table, rel.DetailFields, false);
					int[] parentColumns = GetColumns(masterData.FTable, rel.MasterFields, false);

					if (childColumns != null && parentColumns != null)
					{
						links.OpenMethod(masterData.FState, new TRelation(masterData.FTable, table, parentColumns, childColumns));
					}
				}
			}
		}

		/// <summary>
		/// A missing column throws when mustExist is true; otherwise the method returns null so the caller can skip the relation.
		/// </summary>
		private static int[] GetColumns(VirtualDataTable table, string[] columnNames, bool mustExist)
		{
			int[] result = new int[columnNames.Length];
			for (int i = 0; i < result.Length; i++)
			{
				int column = table.GetColumn(columnNames[i]);
				if (column < 0)
				{
					if (mustExist) FlxMessages.ThrowException(FlxErr.ErrColumNotFound, columnNames[i], table.TableName);
					else return null;
				}
				result[i] = column;
			}

			return result;
		}

		/// <summary>
		/// Follows CreatedBy links, so a table made from another one matches it by name.
		/// </summary>
		private static bool SameTable(VirtualDataTable declared, VirtualDataTable actual)
		{
			if (actual == null) return declared == null;
			if (declared == null) return false;
			if (declared.TableName == actual.TableName) return true;
			return SameTable(declared, actual.CreatedBy);
		}

		#region Columns
		/// <summary>
		/// Index of a column; throws when the table has no column of that name.
		/// </summary>
		internal int GetColumn(string columnName)
		{
			int result = FTable.GetColumn(columnName);
			if (result < 0) FlxMessages.ThrowException(FlxErr.ErrColumNotFound, columnName, FName);
			return result;
		}

		/// <summary>
		/// Name of the data set.
		/// </summary>
		internal string Name
		{
			get { return FName; }
		}

		/// <summary>
		/// Index of a column, or -1 when the table has no column of that name.
		/// </summary>
		internal int FindColumn(string columnName)
		{
			return FTable.GetColumn(columnName);
		}

		/// <summary>
		/// Number of columns of the table.
		/// </summary>
		internal int ColumnCount
		{
			get { return FTable.ColumnCount; }
		}

		/// <summary>
		/// Value of a column in the current record. Column -1 gives the record count and is allowed past the last
		/// record; column -2 gives the position.
		/// </summary>
		internal object GetValue(int column)
		{
			if (column == -1) return FState.RowCount;
			if (Eof()) FlxMessages.ThrowException(FlxErr.ErrReadAfterEOF);
			if (column < 0)
			{
				if (column == -2) return FState.Position;

				FlxMessages.ThrowException(FlxErr.ErrInternal);
			}
			return FState.GetValue(column);
		}

		/// <summary>
		/// Value of a column in any record. Column -1 gives the record count and column -2 the position.
		/// </summary>
		internal object GetValue(int row, int column)
		{
			if (column == -1) return FState.RowCount;
			if (row >= RowCount) FlxMessages.ThrowException(FlxErr.ErrReadAfterEOF);
			if (row < 0) FlxMessages.ThrowException(FlxErr.ErrReadBeforeBOF);
			if (column < 0)
			{
				if (column == -2) return FState.Position;

				FlxMessages.ThrowException(FlxErr.ErrInvalidColumn, column);
			}
			// The current record is read with the faster single-argument GetValue.
			if (row == FState.Position) return FState.GetValue(column);
			return FState.GetValue(row, column);
		}

		/// <summary>
		/// The map of a full data set tag ("*", "**", or a detail name before them).
		/// </summary>
		internal int GetFullDataSetMapId(string tag)
		{
			if (string.Equals(tag, ReportTag.StrFullDs, StringComparison.OrdinalIgnoreCase)
				|| string.Equals(tag, ReportTag.StrFullDsCaptions, StringComparison.OrdinalIgnoreCase))
				return FTable.GetFullDataSetMapId(string.Empty);

			// For a tag such as "Name." + StrFullDs, the name is the part before the dot, trimmed.
			if (tag.EndsWith("." + ReportTag.StrFullDs, StringComparison.OrdinalIgnoreCase))
			{
				return FTable.GetFullDataSetMapId(tag.Substring(0, tag.Length - 1 - ReportTag.StrFullDs.Length).Trim());
			}

			if (tag.EndsWith("." + ReportTag.StrFullDsCaptions, StringComparison.OrdinalIgnoreCase))
			{
				return FTable.GetFullDataSetMapId(tag.Substring(0, tag.Length - 1 - ReportTag.StrFullDsCaptions.Length).Trim());
			}
			FlxMessages.ThrowException(FlxErr.ErrInternal);
			return 0;
		}

		/// <summary>
		/// Number of columns of a full data set map.
		/// </summary>
		internal int FullDataSetColumnCount(int mapId)
		{
			return FTable.FullDataSetColumnCount(mapId);
		}

		/// <summary>
		/// Column of the table at a position of a full data set map.
		/// </summary>
		internal int GetFullDataSetColumn(int index, int mapId)
		{
			return FTable.GetFullDataSetColumn(index, mapId);
		}

		/// <summary>
		/// Caption of a column.
		/// </summary>
		internal string GetColumnCaption(int column)
		{
			return FTable.GetColumnCaption(column);
		}

		/// <summary>
		/// Culture of the table.
		/// </summary>
		internal CultureInfo q35e79001e9cc46c6a443f4b149bebf23
		{
			get { return FTable.Locale; }
		}

		/// <summary>
		/// The detail table that this band's table gives for a data set, or null if it gives none.
		/// </summary>
		internal VirtualDataTable GetDetail(string dataName, VirtualDataTable table)
		{
			return FTable.GetDetail(dataName, table);
		}

		/// <summary>
		/// The split table that this band reads, when the band's data set is a split; null otherwise.
		/// </summary>
		internal TSplitRowsTable SplitTable
		{
			get { return FTable as TSplitRowsTable; }
		}
		#endregion

		#region Records
		/// <summary>
		/// Number of records that belong to the current master records, without the split.
		/// </summary>
		internal int FilteredRowCount()
		{
			return FState.FilteredRowCount(FMasterLinks);
		}

		/// <summary>
		/// Reads the records that belong to the current master records (after a master moved).
		/// </summary>
		internal void MoveMasterRecord()
		{
			FState.MoveMasterRecord(FMasterLinks, SplitLink);
		}

		/// <summary>
		/// Number of records.
		/// </summary>
		internal int RowCount
		{
			get { return FState.RowCount; }
		}

		/// <summary>
		/// The current record, starting at 0.
		/// </summary>
		internal int Position
		{
			get { return FState.Position; }
		}

		/// <summary>
		/// Goes to the first record.
		/// </summary>
		internal void MoveFirst()
		{
			FState.GetChangesTo();
		}

		/// <summary>
		/// Goes to the next record.
		/// </summary>
		internal void MoveNext()
		{
			FState.AddGotoOrigin();
		}

		/// <summary>
		/// True when the band is past its last record.
		/// </summary>
		internal bool Eof()
		{
			return FState.Eof();
		}

		/// <summary>
		/// Aggregates a column over the records of the current master, when the table can do it by itself.
		/// </summary>
		internal bool TryAggregate(TAggregateType aggregateType, int column, out object result)
		{
			return FState.TryAggregate(aggregateType, column, out result);
		}
		#endregion

		#region IDisposable Members
		/// <summary>
		/// Only the state is disposed; the table is left alone.
		/// </summary>
		public void Dispose()
		{
			if (FState != null) FState.Dispose();
			FState = null;

			GC.SuppressFinalize(this);
		}
		#endregion
	}
}
