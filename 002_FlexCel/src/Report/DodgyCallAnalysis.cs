/*
 * A LINQ-backed report table and its row state, neither adding behaviour beyond its base type.
 * Tables made through CreateNewDataTable stay of this type. CreateState pairs each table with an
 * AppSettings state built from the table's query, fields and filters, along with the given links.
 */
using System.Linq;

namespace FlexCel.Report
{
	internal  class FieldFinder<T>: TLinqDataTable<T> 
	{
		public FieldFinder(string aName, VirtualDataTable aDataTable, IQueryable<T> aDataContext)
			: base(aName, aDataTable, aDataContext)
		{
		}

		public FieldFinder(string aName, VirtualDataTable aDataTable, IQueryable<T> aDataContext, TLinqDataTable<T> aQueryRoot, string[] aSqlFields)
			: base(aName, aDataTable, aDataContext, aQueryRoot, aSqlFields)
		{
		}

		/// <summary>
		/// Tables made here from this one, with their query root and SQL fields, are again
		/// FieldFinder instances.
		/// </summary>
		protected override VirtualDataTable  CreateNewDataTable(string aName, VirtualDataTable aDataTable, IQueryable<T> aDataContext, TLinqDataTable<T> aQueryRoot, string[] aSqlFields)
		{
			return new FieldFinder<T> (aName, aDataTable, aDataContext, aQueryRoot, aSqlFields);
		}
			
		public override VirtualDataTableState CreateState(string serializationName, TMasterDetailLink[] selects, TSplitLink reports)
		{
			return new AppSettings<T>(this, Data, Fields, Filters, serializationName, selects, reports);
		}
	}

	internal class AppSettings<T>: TLinqDataTableState<T>
	{
		/// <summary>
		/// Forwards every argument unchanged to the base state.
		/// </summary>
		public AppSettings(VirtualDataTable ReadState, IQueryable<T> DataContext, TLinqFieldDefinitions<T> GetFields, string[] FilterStatement, 
				string serializationName, TMasterDetailLink[] selects, TSplitLink reports):
			base(ReadState, DataContext, GetFields, FilterStatement, serializationName, selects, reports)
		{

		}
	}
}
