/*
 * Exposes an IQueryable source to the report engine as a table. CreateNewDataTable builds tables
 * of this same type, so tables derived with a parent and filters keep its behavior. CreateState
 * passes the current Data, Fields and Filters, with the sort and links, into a MinifyAssets<T>
 * state.
 */
using System.Linq;
using System.Linq.Expressions;

namespace FlexCel.Report
{
	internal class Utility<T>: TLinqDataTable<T>
	{
		public Utility(string aTableName, VirtualDataTable aCreatedBy, IQueryable<T> aData): base(aTableName, aCreatedBy, aData)
		{
		}

		public Utility(string aTableName, VirtualDataTable aCreatedBy, IQueryable<T> aData, TLinqDataTable<T> aParent, string[] aFilters): base(aTableName, aCreatedBy, aData, aParent, aFilters)
		{
		}

		#region Abstract Members
		protected override VirtualDataTable CreateNewDataTable(string aTableName, VirtualDataTable aCreatedBy, IQueryable<T> aData, TLinqDataTable<T> aParent, string[] aFilters)
		{
			return new Utility<T>(aTableName, aCreatedBy, aData, aParent, aFilters);
		}

		public override VirtualDataTableState CreateState(string sort, TMasterDetailLink[] masterDetailLinks, TSplitLink splitLink)
		{
			return new MinifyAssets<T>(this, Data, Fields, Filters, sort, masterDetailLinks, splitLink);
		}
		#endregion

	
	}
}
