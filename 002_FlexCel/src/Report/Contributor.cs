/*
 * Passes a LINQ query, its field definitions, filters and master-detail links unchanged to
 * TLinqDataTableState.
 */
using System.Linq;

namespace FlexCel.Report
{
	internal class Contributor<T>: TLinqDataTableState<T>
	{
		public Contributor(VirtualDataTable t, IQueryable<T> data, TLinqFieldDefinitions<T> Fields, string[] filters, string controlName, TMasterDetailLink[] masterDetailProperties, TSplitLink joinedTableName) : base(t, data, Fields, filters, controlName, masterDetailProperties, joinedTableName)
		{
		}

	}
}
