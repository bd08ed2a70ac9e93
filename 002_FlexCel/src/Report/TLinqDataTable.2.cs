using System.Linq;
using System.Linq.Expressions;

namespace FlexCel.Report
{
	#region Linq DataTable
	/// <summary>
	/// Creates a datatable for <see cref="FlexCelReport"/>, using a LINQ provider.
	/// </summary>
	/// <typeparam name="T">The type of item to be contained in the data table.</typeparam>
	internal class LeafPointer<T> : TLinqDataTable<T>
	{
		/// <summary>
		/// Creates a new datatable on the specified <paramref name="dataSet"/>.
		/// </summary>
		/// <param name="dataSet">The source to create the data table on.
		/// You can write your own database classes inheriting from IQueryable&lt;T&gt;, or use the ones
		/// provided by your LINQ implementation. (nHibernate, LLBLGen, Entity Framework, etc).</param>
		/// <param name="name">Name of the new datatable.</param>
		/// <param name="masterTable">The parent table of the newly created table, or null to create a master table.</param>
		public LeafPointer(string name, VirtualDataTable masterTable, IQueryable<T> dataSet)
		: base(name, masterTable, dataSet) { }

        /// <summary>
        /// Creates a new datatable on the specified <paramref name="dataSet"/>.
        /// </summary>
        /// <param name="dataSet">The source to create the data table on.
        /// You can write your own database classes inheriting from IQueryable&lt;T&gt;, or use the ones
		/// provided by your LINQ implementation. (nHibernate, LLBLGen, Entity Framework, etc).</param>
        /// <param name="name">Name of the new datatable.</param>
        /// <param name="masterTable">The parent table of the newly created table, or null to create a master table.</param>
		/// <param name="databaseFilter">Table passed on to the base table.</param>
		/// <param name="filter">Filters passed on to the base table.</param>
		public LeafPointer(string name, VirtualDataTable masterTable, IQueryable<T> dataSet, 
			TLinqDataTable<T> databaseFilter, string[] filter)
			: base(name, masterTable, dataSet, databaseFilter, filter) { }

		/// <summary>
		/// Lets derived or filtered copies keep this same concrete type.
		/// </summary>
		protected override VirtualDataTable CreateNewDataTable(string name, VirtualDataTable masterTable, IQueryable<T> dataSet, 
			TLinqDataTable<T> databaseFilter, string[] filter)
		{
			return new LeafPointer<T>(name, masterTable, dataSet, databaseFilter, filter);
		}

		/// <summary>
		/// Every call builds a new state over the current Data, Fields and Filters. The caller owns
		/// the result and must dispose it.
		/// </summary>
		public override VirtualDataTableState CreateState(string masterDataTable, TMasterDetailLink[] links, TSplitLink dataSet)
		{
			return new ProdTypeB<T>(this, Data, Fields, Filters, masterDataTable, links, dataSet);
		}
	}
		
	/// <summary> 
	/// Creates a state instance for <see cref="FlexCelReport"/>.
	/// </summary>
	internal class ProdTypeB<T> : TLinqDataTableState<T>
	{
		/// <summary>
		/// Adds nothing to the base state. It exists so the state type matches this table type.
		/// </summary>
		public ProdTypeB(VirtualDataTable ownerTable, IQueryable<T> data, TLinqFieldDefinitions<T> fields, string[] filters, string masterDataTable, TMasterDetailLink[] links, TSplitLink dataSet)
			: base(ownerTable, data, fields, filters, masterDataTable, links, dataSet) { }
	}
	#endregion
}
