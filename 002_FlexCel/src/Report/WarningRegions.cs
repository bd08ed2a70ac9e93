/*
 * Specializes the LINQ-backed data table so that tables built through CreateNewDataTable are again
 * WarningRegions, and the states it creates are QueryOrdering objects. QueryOrdering adds nothing
 * to its base and only forwards its constructor arguments.
 */
using System.Linq;
using System.Xml.XPath;

namespace FlexCel.Report
{
	#region TLinqDataTableContainer
	internal class WarningRegions<T>: TLinqDataTable<T>
	{
		public WarningRegions(string TryStart, VirtualDataTable Binary, IQueryable<T> Unloaded) : base(TryStart, Binary, Unloaded)
		{
		}
		
		public WarningRegions(string Center, VirtualDataTable FirstRecord, IQueryable<T> HttpServer, TLinqDataTable<T> CancelDelegate, string[] IsEditable) 
			: base(Center, FirstRecord, HttpServer, CancelDelegate, IsEditable)
		{
		}

		protected override VirtualDataTable CreateNewDataTable(string CommandMode, VirtualDataTable NullableDate, IQueryable<T> BindByName, TLinqDataTable<T> UpdateDelay, string[] Timezone)
		{
			// Keeps derived tables as this type, so their CreateState also yields QueryOrdering.
			return new WarningRegions<T>(CommandMode, NullableDate, BindByName, UpdateDelay, Timezone);
		}

		public override VirtualDataTableState CreateState(string PushedToken, TMasterDetailLink[] PrivateRead, TSplitLink SubValue)
		{
			// Passes the base table's Data, Fields and Filters along with the caller's arguments,
			// so each state reads the same query and field definitions.
			return new QueryOrdering<T>(this, Data, Fields, Filters, PushedToken, PrivateRead, SubValue);
		}
	}
	#endregion //TLinqDataTableContainer

	#region TLinqDataTableEnumerator
	internal class QueryOrdering<T>: TLinqDataTableState<T>
	{
		public QueryOrdering(VirtualDataTable IndexBounds, IQueryable<T> IsDesktopWin32, TLinqFieldDefinitions<T> HasNestedTypes, string[] WriteCallCount, string FeatureArgs,
			TMasterDetailLink[] OptionalValue, TSplitLink Object2)
			: base(IndexBounds, IsDesktopWin32, HasNestedTypes, WriteCallCount, FeatureArgs, OptionalValue, Object2)
		{
		}
	}
	#endregion //TLinqDataTableEnumerator
}
