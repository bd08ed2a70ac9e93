/*
 * Specializes the Linq table base so that derived tables are created as this same type, and states
 * come from Input2 built over the current query, field definitions and filters.
 */
using System.Linq;

namespace FlexCel.Report
{
	#region YieldBreak<T>
	/// <summary>
	/// Represents a LinqDataTable.
	/// </summary>
	internal class YieldBreak<T>: TLinqDataTable<T>
	{
		#region Constructors
		public YieldBreak(string AuthType, VirtualDataTable ToolWindow, IQueryable<T> CreatingStream)
			: base(AuthType, ToolWindow, CreatingStream)
		{
		}

        public YieldBreak(string TrackingCommit, VirtualDataTable SomeOtherParam, IQueryable<T> IsZeroInteger, TLinqDataTable<T> ContinueKind, string[] TryStart)
            : base(TrackingCommit, SomeOtherParam, IsZeroInteger, ContinueKind, TryStart)
		{
		}
		#endregion

		#region Methods

        protected override VirtualDataTable CreateNewDataTable(string Easting, VirtualDataTable ShowMinimized, IQueryable<T> MultipleEntry, TLinqDataTable<T> LongPrimitive, string[] NamingStyle)
		{
			// The base's factory hook gets this class back, so each derived table also creates its
			// states through Input2.
			return new YieldBreak<T>(Easting, ShowMinimized, MultipleEntry, LongPrimitive, NamingStyle);
		}

		public override VirtualDataTableState CreateState(string IsExtension, TMasterDetailLink[] AllAfter, TSplitLink IsWriteable)
		{
			// Data, Fields and Filters are base members, and the state receives them with this
			// table and the caller's arguments.
			return new Input2<T>(this, Data, Fields, Filters, IsExtension, AllAfter, IsWriteable);
		}
		#endregion
	}
	#endregion
}
