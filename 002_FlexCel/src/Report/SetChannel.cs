/*
 * Row state for LinearClamped tables, passing every argument unchanged to TLinqDataTableState.
 */
using System.Linq;

namespace FlexCel.Report
{
	/// <summary>
	/// A state of a <see cref="LinearClamped{T}"/>.
	/// </summary>
	internal class SetChannel<T> : TLinqDataTableState<T>
	{
		public SetChannel(VirtualDataTable Owner, IQueryable<T> Data, 
			TLinqFieldDefinitions<T> Fields, string[] Filter, string OrderBy, 
			TMasterDetailLink[] MasterDetail, TSplitLink SplitLink): 
			base(Owner, Data, Fields, Filter, OrderBy, MasterDetail, SplitLink)
		{
		}
	}
}
