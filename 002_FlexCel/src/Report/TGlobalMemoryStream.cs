/*
 * Specializes the LINQ-backed report data table so the tables and states that the base class
 * creates are of these derived types. CreateNewDataTable builds a TOSXLDataTable from the same
 * arguments. CreateState wraps the table's current Data, Fields and Filters in a
 * TOSXLDataTableState.
 */
using Foundation;

namespace FlexCel.Report
{
	internal class TOSXLDataTable<T> : TLinqDataTable<T>
	{
		public TOSXLDataTable(string expression, VirtualDataTable parent, System.Linq.IQueryable<T> source) 
			: base(expression, parent, source)
		{
		}

		public TOSXLDataTable(string expression, VirtualDataTable parent, System.Linq.IQueryable<T> source, TLinqDataTable<T> dataTableAsync, string[] ignoreGetDataTableSchema) 
			: base(expression, parent, source, dataTableAsync, ignoreGetDataTableSchema)
		{
		}

		/// <summary>
		/// Overriding this keeps child tables made by the base class of this derived type instead
		/// of the plain base type.
		/// </summary>
		protected override VirtualDataTable CreateNewDataTable(string expression, VirtualDataTable parent, System.Linq.IQueryable<T> source, TLinqDataTable<T> dataTableAsync, string[] ignoreGetDataTableSchema)
		{
			return new TOSXLDataTable<T>(expression, parent, source, dataTableAsync, ignoreGetDataTableSchema);
		}
	
		public override VirtualDataTableState CreateState(string ignoreExpression, TMasterDetailLink[] ignoreLinks, TSplitLink splitLink)
		{
			return new TOSXLDataTableState<T>(this, Data, Fields, Filters, ignoreExpression, ignoreLinks, splitLink);
}
	}

	/// <summary>
	/// Adds nothing to the base state; it is the type that CreateState returns.
	/// </summary>
	internal class TOSXLDataTableState<T>: TLinqDataTableState<T>
	{
		public TOSXLDataTableState(VirtualDataTable parent, System.Linq.IQueryable<T> data, TLinqFieldDefinitions<T> fields, string[] filters, string ignoreExpression, TMasterDetailLink[] ignoreLinks, TSplitLink splitLink) 
			: base(parent, data, fields, filters, ignoreExpression, ignoreLinks, splitLink)
		{
		}
	}
}
