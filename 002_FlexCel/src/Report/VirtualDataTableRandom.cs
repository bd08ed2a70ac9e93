/*
 * Wraps a source table so that it reports at most a given number of rows. SimpleNames passes
 * column metadata, locale and relations to the source. Filtering and distinct each wrap the
 * source's result again with the same cap. Each state is a SomeViewModel that forwards navigation,
 * position and values to a state of the source and caps only the counts it reports.
 */
namespace FlexCel.Report
{
	#region RandomTable

	internal class SimpleNames: VirtualDataTable
	{
		#region Fields
		internal VirtualDataTable Transformer;
		
		internal int IListOfT;
		#endregion

		public SimpleNames(string tableName, VirtualDataTable creator, VirtualDataTable sourceTable, int maxRows) : base(tableName, creator)
		{
			Transformer = sourceTable;
			IListOfT = maxRows;
		}

		public override System.Globalization.CultureInfo Locale
		{
			get {return Transformer.Locale;}
		}

		public override VirtualDataTableState CreateState(string sort, TMasterDetailLink[] masters, TSplitLink splitLink)
		{
			// The source state gets the sort and master links unchanged, and only the reported
			// count is capped.
			return new SomeViewModel(this, IListOfT, Transformer.CreateState(sort, masters, splitLink));
		}

		public override int ColumnCount
		{
			get
			{
				return Transformer.ColumnCount;
			}
		}

		public override int GetColumn(string columnName)
		{
			return Transformer.GetColumn(columnName);
		}

		public override string GetColumnName(int column)
		{
			return Transformer.GetColumnName(column);
		}

		public override string GetColumnCaption(int column)
		{
			return Transformer.GetColumnCaption(column);
		}

		public override VirtualDataTable FilterData(string newDataName, string rowFilter)
		{
			return new SimpleNames(newDataName, this, Transformer.FilterData(newDataName, rowFilter), IListOfT);
		}

		public override VirtualDataTable GetDistinct(string newDataName, int[] filterFields)
		{
			return new SimpleNames(newDataName, this, Transformer.GetDistinct(newDataName, filterFields), IListOfT);
		}
		public override TRelation GetRelationWith(VirtualDataTable otherTable)
		{
			return Transformer.GetRelationWith(otherTable);
		}
	}

	internal class SomeViewModel : VirtualDataTableState
	{
		private readonly VirtualDataTableState SourceState;
		private readonly int MaxRows;
		public SomeViewModel(VirtualDataTable table, int maxRows, VirtualDataTableState sourceState)
			: base(table)
		{
			SourceState = sourceState;
			MaxRows = maxRows;
		}

		public override int RowCount
		{
			get
			{
				// The count is the smaller of the source count and MaxRows. A source of 3 rows
				// under MaxRows 10 gives 3, and a MaxRows of 0 gives 0.
				if (SourceState.RowCount < MaxRows) return SourceState.RowCount;
				return MaxRows;
			}
		}

		public override object GetValue(int Column)
		{
			// Reads are not checked against MaxRows. Only the counts limit how many rows a caller
			// walks.
			return SourceState.GetValue(Column);
		}

		public override object GetValue(int row, int column)
		{
			return SourceState.GetValue(row, column);
		}

		public override void MoveFirst()
		{
			SourceState.SetToolTip();
		}

		public override void MoveNext()
		{
			// Unlike the padding state, this advances the source without first checking Eof.
			SourceState.SaveToMemento();
		}

		public override int Position
		{
			get
			{
				return SourceState.Position;
			}
		}

		public override void MoveMasterRecord(TMasterDetailLink[] MD, TSplitLink PS)
		{
			SourceState.MoveMasterRecord(MD, PS);
		}

		public override int FilteredRowCount(TMasterDetailLink[] MD)
		{
			// The same cap applies to the count filtered by master records. For example, 25
			// matching rows with MaxRows 10 gives 10.
			int Result = SourceState.FilteredRowCount(MD);
			if (Result < MaxRows) return Result;
			return MaxRows;
		}
	}
	#endregion
}
