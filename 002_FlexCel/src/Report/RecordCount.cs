/*
 * Wraps another virtual table so that it reports at least a minimum number of rows, rounded up to
 * a whole multiple of a block size. Rows past the end of the source give a fixed fill value. The
 * table passes locale, columns and relations to its source. Filtering or taking distinct rows
 * wraps the derived source with the same settings. The state forwards moves to the source state
 * but stops advancing it once the source is at its end, so padding rows can be walked past the
 * real data.
 */
using System.Data;
using System.Globalization;

namespace FlexCel.Report
{
	internal class FieldState: VirtualDataTable
	{
		internal VirtualDataTable BufferWriter;
		internal int SutProvider;
		internal int ProxyTypes;
		internal object Insert;

		public FieldState(string tableName, VirtualDataTable creator, VirtualDataTable source, int minRows, int blockSize, object fillValue): base(tableName, creator)
		{
			BufferWriter = source;
			SutProvider = minRows;
			ProxyTypes = blockSize;
			Insert = fillValue;
		}

		public override CultureInfo Locale
		{
			get{return BufferWriter.Locale;}
		}

		/// <summary>
		/// The source state gets the same sort and links, and the wrapper adds the padding
		/// settings.
		/// </summary>
		public override VirtualDataTableState CreateState(string sort, TMasterDetailLink[] masterDetailLinks, TSplitLink splitLink)
		{
			return new BindableBase(this, SutProvider, ProxyTypes, Insert, BufferWriter.CreateState(sort, masterDetailLinks, splitLink));
		}

		public override int ColumnCount
		{
			get{return BufferWriter.ColumnCount;}
		}

		public override int GetColumn(string columnName)
		{
			return BufferWriter.GetColumn(columnName);
		}

		public override string GetColumnName(int columnIndex)
		{
			return BufferWriter.GetColumnName(columnIndex);
		}

		public override string GetColumnCaption(int columnIndex)
		{
			return BufferWriter.GetColumnCaption(columnIndex);
		}
		
		/// <summary>
		/// The filtered table keeps the minimum, block size and fill value, with this table as
		/// creator.
		/// </summary>
		public override VirtualDataTable FilterData(string newDataName, string rowFilter)
		{
			return new FieldState(newDataName, this, BufferWriter.FilterData(newDataName, rowFilter), SutProvider, ProxyTypes, Insert);
		}


		public override VirtualDataTable GetDistinct(string newDataName, int[] filterFields)
		{
			return new FieldState(newDataName, this, BufferWriter.GetDistinct(newDataName, filterFields), SutProvider, ProxyTypes, Insert);
		}

		public override TRelation GetRelationWith(VirtualDataTable child)
		{
			return BufferWriter.GetRelationWith(child);
		}
	}

	internal class BindableBase: VirtualDataTableState
	{
		private readonly VirtualDataTableState SourceState;
		private readonly int MinRows;
		private readonly int BlockSize;
		private readonly object FillValue;

		public BindableBase(VirtualDataTable tableData, int minRows, int blockSize, object fillValue, VirtualDataTableState sourceState): base(tableData)
		{
			SourceState = sourceState;
			MinRows = minRows;
			BlockSize = blockSize;
			FillValue = fillValue;
		}
		
		public override int RowCount
		{
			get 
			{
				// Pads to the larger of the source count and MinRows, then rounds. For example, 3
				// source rows with a minimum of 5 and block size 4 give RoundUp(5) = 8.
				if (SourceState.RowCount > MinRows)
					return RoundUp(SourceState.RowCount);

				return RoundUp(MinRows);
			}
		}

		/// <summary>
		/// A block size of 0 or 1 leaves the count unchanged, and zero stays zero. Otherwise, for
		/// example, 7 rows in blocks of 5 give ((7-1)/5+1)*5 = 10. Checked arithmetic throws
		/// OverflowException near int.MaxValue instead of wrapping.
		/// </summary>
		private int RoundUp(int rowCount)
		{
			if (BlockSize <= 1) return rowCount;
			if (rowCount == 0) return 0;
			checked
			{
				return ((rowCount - 1) / BlockSize + 1) * BlockSize;
			}
		}

		public override object GetValue(int column)
		{
			// Compares this state's Position with the source's count. Any row at or beyond the
			// real data returns FillValue for every column.
			if (Position >= SourceState.RowCount)
				return FillValue;

			return SourceState.GetValue(column);
		}

		public override object GetValue(int row, int column)
		{
			// The same rule applies by explicit row: indices at or past the source count give
			// FillValue.
			if (row >= SourceState.RowCount)
				return FillValue;

			return SourceState.GetValue(row, column);
		}

		public override void MoveFirst()
		{
			SourceState.ValidateNull();
		}

		public override void MoveNext()
		{
			// The source is advanced only while it has rows left, so stepping through padding rows
			// never moves it past its end.
			if(!SourceState.Eof())
				SourceState.ErrorMessage1();

		}

		public override void MoveMasterRecord(TMasterDetailLink[] masterDetailLinks, TSplitLink splitLink)
		{
			SourceState.MoveMasterRecord(masterDetailLinks, splitLink);
		}

		/// <summary>
		/// Uses the filtered source count under the same minimum and rounding. For example, 0
		/// filtered rows with a minimum of 0 give 0.
		/// </summary>
		public override int FilteredRowCount(TMasterDetailLink[] masterDetailLinks)
		{
			int result = SourceState.FilteredRowCount(masterDetailLinks);

			if (result < MinRows)
				return RoundUp(MinRows);
								
			return RoundUp(result);
		}
	}
}
