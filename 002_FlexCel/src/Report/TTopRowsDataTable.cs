/*
 * Limits a table to at most MaxRows rows while passing columns, locale, relations, sorting and
 * movement through to a source table. Each state it creates wraps the state of the source and caps
 * its row counts. Filtered and distinct results are wrapped again with the same limit.
 */
using System;
using FlexCel.Core;


namespace FlexCel.Report
{
	internal class TTopRowsDataTable: VirtualDataTable
	{
		/// <summary>
		/// The table every column, locale and relation query is delegated to.
		/// </summary>
		internal VirtualDataTable Source;
		/// <summary>
		/// Upper bound on the rows the states of this table report.
		/// </summary>
		internal int MaxRows;

		public TTopRowsDataTable(string aTableName, VirtualDataTable aCreatedBy, VirtualDataTable aSource, int aMaxRows): base(aTableName, aCreatedBy)
		{
			Source = aSource;
			MaxRows = aMaxRows;
		}

		public override System.Globalization.CultureInfo Locale
		{
			get
			{
				return Source.Locale;
			}
		}

		/// <summary>
		/// The source state is built with the same sort, links and split link, then wrapped so only
		/// its row counts are capped.
		/// </summary>
		public override VirtualDataTableState CreateState(string aSort, TMasterDetailLink[] aMasterDetailLinks, TSplitLink aSplitLink)
		{
			return new TTopRowsDataTableState(this, MaxRows, Source.CreateState(aSort, aMasterDetailLinks, aSplitLink));
		}

		public override int ColumnCount
		{
			get {return Source.ColumnCount;}
		}

		public override int GetColumn(string aColumnName)
		{
			return Source.GetColumn(aColumnName);
		}


		public override string GetColumnName(int aColumnIndex)
		{
			return Source.GetColumnName(aColumnIndex);
		}

		public override string GetColumnCaption(int aColumnIndex)
		{
			return Source.GetColumnCaption(aColumnIndex);
		}

		/// <summary>
		/// The filter runs on the whole source before the limit, so the result holds the first
		/// MaxRows matching rows, not the matching rows among the first MaxRows.
		/// </summary>
		public override VirtualDataTable FilterData(String aNewTableName, string aRowFilter)
		{
			return new TTopRowsDataTable(aNewTableName, this, Source.FilterData(aNewTableName, aRowFilter), MaxRows);
		}

		public override TRelation GetRelationWith(VirtualDataTable aChildTable)
		{
			return Source.GetRelationWith(aChildTable);
		}

		/// <summary>
		/// Distinct values are likewise taken from the whole source and then capped at MaxRows.
		/// </summary>
		public override VirtualDataTable GetDistinct(string aNewTableName, int[] aColumnIndexes)
		{
			return new TTopRowsDataTable(aNewTableName, this, Source.GetDistinct(aNewTableName, aColumnIndexes), MaxRows);
		}
	}

	internal class TTopRowsDataTableState: VirtualDataTableState
	{
		readonly VirtualDataTableState Source;
		readonly int MaxRows;

		public TTopRowsDataTableState(VirtualDataTable aTableData, int aMaxRows, VirtualDataTableState aSource): base(aTableData)
		{
			Source = aSource;
			MaxRows = aMaxRows;
		}
		/// <summary>
		/// The smaller of the source count and MaxRows, e.g. 25 source rows with MaxRows 10 gives
		/// 10, and 4 rows gives 4.
		/// </summary>
		public override int RowCount
		{
			get
			{
				if (Source.RowCount < MaxRows) return Source.RowCount;
				return MaxRows;
			}
		}

		/// <summary>
		/// Values are read straight from the source; the cap is applied only through the reported
		/// row counts.
		/// </summary>
		public override object GetValue(int aColumn)
		{
			return Source.GetValue(aColumn);
		}
		public override object GetValue(int aRow, int aColumn)
		{
			return Source.GetValue(aRow, aColumn);
		}
		/// <summary>
		/// Movement is forwarded so that the source keeps the current row and Position reports it.
		/// </summary>
		public override void MoveFirst()
		{
			Source.GetChangesTo();
		}
		public override void MoveNext()
		{
			Source.ApplyModifiers();
		}

		public override int Position
		{
			get
			{
				return Source.Position;
			}
		}

		public override void MoveMasterRecord(TMasterDetailLink[] aMasterDetailLinks, TSplitLink aSplitLink)
		{
			Source.MoveMasterRecord(aMasterDetailLinks, aSplitLink);
		}

		/// <summary>
		/// The master-detail filtered count is capped the same way as RowCount, so a detail band
		/// also shows at most MaxRows rows per master record.
		/// </summary>
		public override int FilteredRowCount(TMasterDetailLink[] aMasterDetailLinks)
		{
			int r = Source.FilteredRowCount(aMasterDetailLinks);
			if (r < MaxRows) return r;
			return MaxRows;
		}
	}
}
