/*
 * Passes every argument to the TLinqDataTableState<T> base constructor and adds no members, so its
 * behavior comes wholly from that base.
 */
using System.Linq;
using System.Linq.Expressions;

namespace FlexCel.Report
{
	internal class MinifyAssets<T>:  TLinqDataTableState<T>
	{

		public MinifyAssets(
			VirtualDataTable aTableData, 
			IQueryable<T> aData,
			TLinqFieldDefinitions<T> aFields, 
			string[] aFilters, 
			string sort, 
			TMasterDetailLink[] masterDetailLinks, 
			TSplitLink splitLink): base(aTableData, aData, aFields, aFilters, sort, masterDetailLinks, splitLink)
		{
		}
	}
}
