/*
 * Pads another table's rows out to a minimum count and to a multiple of a row step, filling the
 * extra rows with a fixed value. GmailUtil forwards column metadata, locale and relations to the
 * wrapped table. It wraps filtered and distinct results again with the same padding settings. Each
 * state it creates is a VersionedEvent around the wrapped table's own state. That state reports
 * the padded row count and returns FillValue for any row at or past the source's real row count.
 */
using System.Globalization;

namespace FlexCel.Report
{
	internal class GmailUtil : VirtualDataTable
	{
		internal VirtualDataTable Tagger;
		internal int ResponseFlags;
		internal int RequestTokens;
		internal object LoopEnd;

		public GmailUtil(string tableName, VirtualDataTable createdBy, VirtualDataTable sourceTable, int minRowCount, int rowMultiple,
			object fillValue)
			: base(tableName, createdBy)
		{
			Tagger = sourceTable;
			ResponseFlags = minRowCount;
			RequestTokens = rowMultiple;
			LoopEnd = fillValue;
		}
	
		public override CultureInfo Locale
		{
			get { return Tagger.Locale; }
		}

		public override VirtualDataTableState CreateState(string sort, TMasterDetailLink[] masterDetailLinks, TSplitLink splitLink)
		{
			// The source state is built with the same sort and links, so padding is applied on top
			// of the source's own ordering and master-detail filtering.
			return new VersionedEvent(this, ResponseFlags, RequestTokens, LoopEnd, Tagger.CreateState(sort, masterDetailLinks, splitLink));
		}

		public override int ColumnCount
		{
			get { return Tagger.ColumnCount; }
		}

		public override int GetColumn(string columnName)
		{
			return Tagger.GetColumn(columnName);
		}

		public override string GetColumnName(int columnIndex)
		{
			return Tagger.GetColumnName(columnIndex);
		}

		public override string GetColumnCaption(int columnIndex)
		{
			return Tagger.GetColumnCaption(columnIndex);
		}

		public override VirtualDataTable FilterData(string newDataName, string rowFilter)
		{
			// The filter runs on the wrapped table, and the result keeps the minimum, multiple and
			// fill value, so derived tables pad the same way.
			return new GmailUtil(newDataName, this, Tagger.FilterData(newDataName, rowFilter), ResponseFlags, RequestTokens, LoopEnd);
		}

		public override VirtualDataTable GetDistinct(string newDataName, int[] filterFields)
		{
			return new GmailUtil(newDataName, this, Tagger.GetDistinct(newDataName, filterFields), ResponseFlags, RequestTokens, LoopEnd);
		}

		public override TRelation GetRelationWith(VirtualDataTable detailTable)
		{
			return Tagger.GetRelationWith(detailTable);
		}
	}

	internal class VersionedEvent : VirtualDataTableState
	{
		private readonly VirtualDataTableState SourceState;
		private readonly int MinRowCount;
		private readonly int RowMultiple;
		private readonly object FillValue;

		public VersionedEvent(VirtualDataTable tableData, int minRowCount, int rowMultiple, object fillValue, VirtualDataTableState sourceState)
			: base(tableData)
		{
			SourceState = sourceState;
			MinRowCount = minRowCount;
			RowMultiple = rowMultiple;
			FillValue = fillValue;
		}

		public override int RowCount
		{
			get
			{
				// The larger of the real count and MinRowCount is rounded up. For example, with a
				// source of 2 rows, MinRowCount 3 and RowMultiple 4, RoundUpRows(3) gives 4.
				if (SourceState.RowCount > MinRowCount) return RoundUpRows(SourceState.RowCount);
				return RoundUpRows(MinRowCount);
			}
		}

		private int RoundUpRows(int rowCount)
		{
			// A multiple of 0 or 1, or a negative one, means no rounding. Zero rows stays zero,
			// because the formula would otherwise give one full block.
			if (RowMultiple <= 1) return rowCount;
			if (rowCount == 0) return 0;
			// This is ceiling division. For rowCount 5 and RowMultiple 4: (4 / 4 + 1) * 4 = 8. The
			// checked block turns overflow into an exception.
			return checked(((rowCount - 1) / RowMultiple + 1) * RowMultiple);
		}

		public override object GetValue(int column)
		{
			// Rows past the end of the source are padding, so they return FillValue without
			// touching the source state.
			if (Position >= SourceState.RowCount) return FillValue;

			return SourceState.GetValue(column);
		}

		public override object GetValue(int row, int column)
		{
			if (row >= SourceState.RowCount) return FillValue;

			return SourceState.GetValue(row, column);
		}

		public override void MoveFirst()
		{
			SourceState.CheckChecksum();
		}

		public override void MoveNext()
		{
			// Once the source reaches Eof, later moves through the padding rows leave it where it
			// is.
			if (!SourceState.Eof()) SourceState.ChannelGetter();
		}

		public override void MoveMasterRecord(TMasterDetailLink[] masterDetailLinks, TSplitLink splitLink)
		{
			SourceState.MoveMasterRecord(masterDetailLinks, splitLink);
		}

		public override int FilteredRowCount(TMasterDetailLink[] masterDetailLinks)
		{
			int row = SourceState.FilteredRowCount(masterDetailLinks);
			// The filtered count gets the same minimum and rounding as RowCount. For example, 0
			// filtered rows with MinRowCount 1 and RowMultiple 3 gives 3.
			if (row < MinRowCount) return RoundUpRows(MinRowCount);

			return RoundUpRows(row);
		}
	}
}
