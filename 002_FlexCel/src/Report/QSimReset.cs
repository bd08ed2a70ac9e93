using FlexCel.Core;
using System.Linq;

namespace FlexCel.Report
{
	/// <summary>
	/// Iterator for a Linq2Sql Table and its filter.
	/// </summary>
	internal class QSimReset<T>: TLinqDataTableState<T> 
	{
		/// <summary>
		/// All arguments are passed unchanged to TLinqDataTableState.
		/// </summary>
		public QSimReset(VirtualDataTable Table, IQueryable<T> Source, TLinqFieldDefinitions<T> FieldDefinitions, string[] Filter, string Sort,
			TMasterDetailLink[] MasterDetailLinks, TSplitLink SplitLink)
            : base(Table, Source, FieldDefinitions, Filter, Sort, MasterDetailLinks, SplitLink)
		{
		}
	}
}
