/*
 * Wraps another virtual table and limits how many rows it reports to a fixed maximum. The table
 * passes locale, columns and relations through to its source. Filtering or taking distinct rows
 * wraps the source's derived table in a new wrapper with the same limit. The state wraps the
 * source's state and caps only RowCount and FilteredRowCount. Values, movement and Position go
 * straight to the source state.
 */
using System.Data;
using System.Globalization;

namespace FlexCel.Report
{
	internal class RangeVariable: VirtualDataTable
	{
		internal VirtualDataTable ChildTokens;
		internal int ParentBlock;
		public RangeVariable(string tableName, VirtualDataTable creator, VirtualDataTable source, int maxRows): base(tableName, creator)
		{
			ChildTokens = source;
			ParentBlock = maxRows;
		}

		public override CultureInfo Locale
		{
			get{return ChildTokens.Locale;}
		}

		/// <summary>
		/// The source state is created with the same sort and links, then wrapped with the row
		/// limit.
		/// </summary>
		public override VirtualDataTableState CreateState(string sort, TMasterDetailLink[] masterDetailLinks, TSplitLink splitLink)
		{
			return new BsonInt32(this, ParentBlock, ChildTokens.CreateState(sort, masterDetailLinks, splitLink));
		}

		public override int ColumnCount
		{
			get{return ChildTokens.ColumnCount;}
		}

		public override int GetColumn(string columnName)
		{
			return ChildTokens.GetColumn(columnName);
		}

		public override string GetColumnName(int columnIndex)
		{
			return ChildTokens.GetColumnName(columnIndex);
		}

		public override string GetColumnCaption(int columnIndex)
		{
			return ChildTokens.GetColumnCaption(columnIndex);
		}
		
		/// <summary>
		/// The new table names this table as its creator and keeps the same maximum, so filtered
		/// data stays capped.
		/// </summary>
		public override VirtualDataTable FilterData(string newDataName, string rowFilter)
		{
			return new RangeVariable(newDataName, this, ChildTokens.FilterData(newDataName, rowFilter), ParentBlock);
		}

		public override VirtualDataTable GetDistinct(string newDataName, int[] filterFields)
		{
			return new RangeVariable(newDataName, this, ChildTokens.GetDistinct(newDataName, filterFields), ParentBlock);
		}

		public override TRelation GetRelationWith(VirtualDataTable child)
		{
			return ChildTokens.GetRelationWith(child);
		}
	}

	internal class BsonInt32: VirtualDataTableState
	{
		private readonly VirtualDataTableState SourceState;
		private readonly int MaxRows;
		public BsonInt32(VirtualDataTable tableData, int maxRows, VirtualDataTableState sourceState): base(tableData)
		{
			SourceState = sourceState;
			MaxRows = maxRows;
		}

		public override int RowCount
		{
			get 
			{
				// Takes the smaller count: a 25-row source with a maximum of 10 reports 10, and a
				// 4-row source reports 4.
				if (SourceState.RowCount < MaxRows)
					return SourceState.RowCount;
					
				return MaxRows;
			}
		}

		public override object GetValue(int column)
		{
			return SourceState.GetValue(column);
		}

		/// <summary>
		/// Any row index is passed through; the cap applies to counts, not to reads.
		/// </summary>
		public override object GetValue(int row, int column)
		{
			return SourceState.GetValue(row, column);
		}

		/// <summary>
		/// Both moves call the source state's own methods, so this state's position is the
		/// source's.
		/// </summary>
		public override void MoveFirst()
		{
			SourceState.ValidateNull();
		}

		public override void MoveNext()
		{
			SourceState.ErrorMessage1();
		}

		public override int Position
		{
			get 	
			{
				return SourceState.Position;
			}
		}

		public override void MoveMasterRecord(TMasterDetailLink[] masterDetailLinks, TSplitLink splitLink)
		{
			SourceState.MoveMasterRecord(masterDetailLinks, splitLink);
		}

		/// <summary>
		/// Caps the filtered count the same way RowCount does, taking the smaller of the two.
		/// </summary>
		public override int FilteredRowCount(TMasterDetailLink[] masterDetailLinks)
		{
			int result = SourceState.FilteredRowCount(masterDetailLinks);
			if (result < MaxRows) 
				return result;
					
			return MaxRows;
		}
	}
}
