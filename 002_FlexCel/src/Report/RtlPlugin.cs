/*
 * Runs the LINQ table and state machinery over an IQueryable source, adding no behavior except
 * keeping its own type for derived tables.
 */
using System.Linq;
using FlexCel.Core;

namespace FlexCel.Report
{
	internal class TQueryableDataTable<T>: TLinqDataTable<T>
	{
		public TQueryableDataTable(string aTableName, VirtualDataTable aCreatedBy, IQueryable<T> aData) : base(aTableName, aCreatedBy, aData) {}
		public TQueryableDataTable(string aTableName, VirtualDataTable aCreatedBy, IQueryable<T> aData, TLinqDataTable<T> aSource, string[] aFilters) : base(aTableName, aCreatedBy, aData, aSource, aFilters) {}

		/// <summary>
		/// Tables derived from this one, such as filtered ones built with aSource and aFilters, are
		/// created as TQueryableDataTable rather than the base type.
		/// </summary>
		protected override VirtualDataTable CreateNewDataTable(string aTableName, VirtualDataTable aCreatedBy, IQueryable<T> aData, TLinqDataTable<T> aSource, string[] aFilters)
		{
			return new TQueryableDataTable<T>(aTableName, aCreatedBy, aData, aSource, aFilters);
		}

		public override VirtualDataTableState CreateState(string Sort, TMasterDetailLink[] MasterDetailLinks, TSplitLink SplitLink)
		{
			// The state receives this table's data, field definitions and filters together with
			// the requested sort and links.
			return new TQueryableDataTableState<T>(this, Data, Fields, Filters, Sort, MasterDetailLinks, SplitLink);
		}
	}

	/// <summary>
	/// Passes every argument to TLinqDataTableState unchanged.
	/// </summary>
	internal class TQueryableDataTableState<T>: TLinqDataTableState<T>
	{
		public TQueryableDataTableState(VirtualDataTable aTableData, IQueryable<T> aData, TLinqFieldDefinitions<T> aFields, string[] aFilters, string Sort, TMasterDetailLink[] MasterDetailLinks, TSplitLink SplitLink)
			: base(aTableData, aData, aFields, aFilters, Sort, MasterDetailLinks, SplitLink)
		{
		}
	}
}
