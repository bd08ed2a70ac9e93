/*
 * LINQ-backed table over an IQueryable<T> that fills in the two factory points its base class
 * needs. Derived tables, built from a new query, source and settings, are created as ObjMethod<T>
 * again. Each state it hands out is a Contributor<T> over the current Data, Fields and Filters.
 */
using System.Linq;

namespace FlexCel.Report
{
	internal class ObjMethod<T>: TLinqDataTable<T> 
	{

		public ObjMethod(string newTableName, VirtualDataTable childDataTable, IQueryable<T> data):
			base(newTableName, childDataTable, data)
		{ 
		}
		
		public ObjMethod(string newTableName, VirtualDataTable childDataTable, IQueryable<T> query, TLinqDataTable<T> source, string[] settings):  
			base(newTableName, childDataTable, query, source, settings)
		{
		}

		#region Abstract methods
        protected override VirtualDataTable CreateNewDataTable(string tableName, VirtualDataTable childDataTable, IQueryable<T> query, TLinqDataTable<T> source, string[] settings)
        {
            // Keeps derived tables the same type, so their states are also Contributor<T>.
            return new ObjMethod<T>(tableName, childDataTable, query, source, settings);
        }

		public override VirtualDataTableState CreateState(string controlName, TMasterDetailLink[] masterDetailProperties, TSplitLink joinedTableName)
		{
			return new Contributor<T>(this, Data, Fields, Filters, controlName, masterDetailProperties, joinedTableName);
		}
		#endregion
	}
}
