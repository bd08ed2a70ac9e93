/*
 * Specializes the LINQ-backed data table for IQueryable sources. CreateNewDataTable is overridden
 * so that tables made through it with a parent and filters are again TLinqQueryDataTable.
 * CreateState hands the data, field definitions and filters to TLinqQueryDataTableState, which
 * passes them unchanged to the base state.
 */
using System.Linq;
using FlexCel.Core;

namespace FlexCel.Report
{
	internal class TLinqQueryDataTable<T>: TLinqDataTable<T>
	{

		public TLinqQueryDataTable(string aTableName, VirtualDataTable aCreatedBy, IQueryable<T> aData)
			: base(aTableName, aCreatedBy, aData)	{}

		public TLinqQueryDataTable(string aTableName, VirtualDataTable aCreatedBy, IQueryable<T> aData, TLinqDataTable<T> aParent, string[] aFilters)
			: base(aTableName, aCreatedBy, aData, aParent, aFilters) {}

		/// <summary>
		/// Returning this type rather than the base type keeps filtered tables made through this
		/// method on the IQueryable path.
		/// </summary>
		protected override VirtualDataTable CreateNewDataTable(string aTableName, VirtualDataTable aCreatedBy, IQueryable<T> aData, TLinqDataTable<T> aParent, string[] aFilters)
		{
			return new TLinqQueryDataTable<T>(aTableName, aCreatedBy, aData, aParent, aFilters);
		}

		public override VirtualDataTableState CreateState(string sort, TMasterDetailLink[] masterDetailLinks, TSplitLink splitLink)
		{
			return new TLinqQueryDataTableState<T>(this, Data, Fields, Filters, sort, masterDetailLinks, splitLink);
		}
	}

	internal class TLinqQueryDataTableState<T>: TLinqDataTableState<T>
	{
		public TLinqQueryDataTableState(VirtualDataTable aTableData, IQueryable<T> aData, TLinqFieldDefinitions<T> aFields, string[] aFilters, string sort, TMasterDetailLink[] masterDetailLinks, TSplitLink splitLink)
			: base(aTableData, aData, aFields, aFilters, sort, masterDetailLinks, splitLink) { }
	}
}
