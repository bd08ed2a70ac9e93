/*
 * Wraps another table together with a count. MvxSourceStep forwards column metadata, locale and
 * relations unchanged to the wrapped table. Filtered and distinct results are wrapped again with
 * the same count. Each state it creates is a CookieState that receives this table, the count and
 * the wrapped table's own state.
 */
using System.Globalization;

namespace FlexCel.Report
{
	internal class MvxSourceStep : VirtualDataTable
	{
		internal VirtualDataTable JsPersistent;
		internal int DbBinaryType;

		public MvxSourceStep(string tableName, VirtualDataTable createdBy, VirtualDataTable sourceTable, int count)
			: base(tableName, createdBy)
		{
			JsPersistent = sourceTable;
			DbBinaryType = count;
		}
	
		public override CultureInfo Locale
		{
			get { return JsPersistent.Locale; }
		}

		public override VirtualDataTableState CreateState(string sort, TMasterDetailLink[] masterDetailLinks, TSplitLink splitLink)
		{
			// The source state gets the same sort and links before being handed to CookieState
			// with the count.
			return new CookieState(this, DbBinaryType, JsPersistent.CreateState(sort, masterDetailLinks, splitLink));
		}

		public override int ColumnCount
		{
			get { return JsPersistent.ColumnCount; }
		}

		public override int GetColumn(string columnName)
		{
			return JsPersistent.GetColumn(columnName);
		}

		public override string GetColumnName(int columnIndex)
		{
			return JsPersistent.GetColumnName(columnIndex);
		}

		public override string GetColumnCaption(int columnIndex)
		{
			return JsPersistent.GetColumnCaption(columnIndex);
		}

		public override VirtualDataTable FilterData(string newDataName, string rowFilter)
		{
			// The filter runs on the wrapped table, and the count carries over to the new wrapper.
			return new MvxSourceStep(newDataName, this, JsPersistent.FilterData(newDataName, rowFilter), DbBinaryType);
		}

		public override VirtualDataTable GetDistinct(string newDataName, int[] filterFields)
		{
			return new MvxSourceStep(newDataName, this, JsPersistent.GetDistinct(newDataName, filterFields), DbBinaryType);
		}

		public override TRelation GetRelationWith(VirtualDataTable detailTable)
		{
			return JsPersistent.GetRelationWith(detailTable);
		}
	}
}
