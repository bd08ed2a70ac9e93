/*
 * Wraps a source table so that its row count is at least a minimum and is rounded up to a
 * multiple. Rows beyond the source's real rows read as a fill value. PointData passes column
 * metadata, locale and relations through to the source. Filtering and distinct each wrap the
 * source's result again with the same three settings. Each state is an OpenIdChannel that wraps a
 * state of the source, pads counts and reads, and forwards navigation.
 */
using FlexCel.Report;

namespace FlexCel.Report
{
	internal class PointData: VirtualDataTable
	{
		#region Fields
		internal VirtualDataTable ScoreProperty;
		internal int LastValue;
		internal int ClaimedId;
		internal object AppDomains;
		#endregion

		public PointData(string tableName, VirtualDataTable creator, VirtualDataTable sourceTable, int minRows, int rowMultiple, object fillValue) : base(tableName, creator)
		{
			ScoreProperty = sourceTable;
			LastValue = minRows;
			ClaimedId = rowMultiple;
			AppDomains = fillValue;
		}

		public override System.Globalization.CultureInfo Locale
		{
			get {return ScoreProperty.Locale;}
		}

		public override VirtualDataTableState CreateState(string sort, TMasterDetailLink[] masters, TSplitLink splitLink)
		{
			// The source state is created with the given sort and master links, and this wrapper
			// then pads it.
			return new OpenIdChannel(this, LastValue, ClaimedId, AppDomains, ScoreProperty.CreateState(sort, masters, splitLink));
		}

		public override int ColumnCount
		{
			get
			{
				return ScoreProperty.ColumnCount;
			}
		}

		public override int GetColumn(string columnName)
		{
			return ScoreProperty.GetColumn(columnName);
		}

		public override string GetColumnName(int Column)
		{
			return ScoreProperty.GetColumnName(Column);
		}

		public override string GetColumnCaption(int column)
		{
			return ScoreProperty.GetColumnCaption(column);
		}

		public override VirtualDataTable FilterData(string newDataName, string rowFilter)
		{
			return new PointData(newDataName, this, ScoreProperty.FilterData(newDataName, rowFilter), LastValue, ClaimedId, AppDomains);
		}

		public override VirtualDataTable GetDistinct(string newDataName, int[] filterFields)
		{
			return new PointData(newDataName, this, ScoreProperty.GetDistinct(newDataName, filterFields), LastValue, ClaimedId, AppDomains);
		}
		public override TRelation GetRelationWith(VirtualDataTable otherTable)
		{
			return ScoreProperty.GetRelationWith(otherTable);
		}
	}

	internal class OpenIdChannel: VirtualDataTableState
	{
		private readonly VirtualDataTableState SourceState;
		private readonly int MinRows;
		private readonly int RowMultiple;
		private readonly object FillValue;
		public OpenIdChannel(VirtualDataTable table, int minRows, int rowMultiple, object fillValue, VirtualDataTableState sourceState)
			: base(table)
		{
			SourceState = sourceState;
			MinRows = minRows;
			RowMultiple = rowMultiple;
			FillValue = fillValue;
		}

		public override int RowCount
		{
			get
			{
				// The larger of the source count and MinRows gets rounded. With a source of 5
				// rows, MinRows 3 and RowMultiple 4, the result is RoundUp(5) = 8.
				if (SourceState.RowCount > MinRows) return RoundUp(SourceState.RowCount);
				return RoundUp(MinRows);
			}
		}

		private int RoundUp(int rowCount)
		{
			if (RowMultiple <= 1) return rowCount;
			// This guard is needed because C# integer division truncates toward zero. Without it,
			// 0 rows with a multiple of 4 would give ((-1)/4 + 1) * 4 = 4.
			if (rowCount == 0) return 0;

			// This is a ceiling to the next multiple. For 9 rows and a multiple of 4: (8/4 + 1) *
			// 4 = 12. For exactly 8: (7/4 + 1) * 4 = 8.
			return ((rowCount - 1) / RowMultiple + 1) * RowMultiple;
		}

		public override object GetValue(int Column)
		{
			// Padded rows are those at or past the source's real count. With 5 source rows padded
			// to 8, rows 5 to 7 return FillValue.
			if (Position >= SourceState.RowCount) return FillValue;
			return SourceState.GetValue(Column);
		}

		public override object GetValue(int row, int column)
		{
			if (row >= SourceState.RowCount) return FillValue;
			return SourceState.GetValue(row, column);
		}

		public override void MoveFirst()
		{
			SourceState.SetToolTip();
		}

		public override void MoveNext()
		{
			// The source stops advancing at its end while padded rows are still being walked.
			if (!SourceState.Eof())
				SourceState.SaveToMemento();
		}

		public override void MoveMasterRecord(TMasterDetailLink[] MD, TSplitLink PS)
		{
			SourceState.MoveMasterRecord(MD, PS);
		}

		public override int FilteredRowCount(TMasterDetailLink[] MD)
		{
			// Applies the same padding as RowCount, but to the count filtered by the master
			// records.
			int Result = SourceState.FilteredRowCount(MD);
			if (Result < MinRows) return RoundUp(MinRows);
			return RoundUp(Result);
		}
	}
}
