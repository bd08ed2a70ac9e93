/*
 * FuncUtil<T> and CoreTick<T> subclass TLinqDataTable<T> and its state and add no logic beyond
 * tying the two together. CreateState passes the table's Data, Fields and Filters, plus the
 * caller's arguments, unchanged to CoreTick<T>.
 */
using System.Linq;

namespace FlexCel.Report
{
	internal class FuncUtil<T> : TLinqDataTable<T>
	{
		public FuncUtil(string MatchCase, VirtualDataTable BookName, IQueryable<T> IgnoreFailures): base(MatchCase, BookName, IgnoreFailures)
		{
		}

		public FuncUtil(string SimpleValue, VirtualDataTable ParameterType, IQueryable<T> IsBsonMaxKey, 
			TLinqDataTable<T> UpVotes, string[] Mapped3) : base(SimpleValue, ParameterType, IsBsonMaxKey, UpVotes, Mapped3)
		{
		}

		/// <summary>
		/// Any table the base class creates through this method is again a FuncUtil&lt;T&gt;, so
		/// its states are CoreTick&lt;T&gt; as well.
		/// </summary>
		protected override VirtualDataTable CreateNewDataTable(string AutoCrop, VirtualDataTable DataWorkQ, IQueryable<T> 
			UseDBLocks, TLinqDataTable<T> IntProperty3, string[] ModifierType)
		{
			return new FuncUtil<T>(AutoCrop, DataWorkQ, UseDBLocks, IntProperty3, ModifierType);
		}

		public override VirtualDataTableState CreateState(string ShowError, TMasterDetailLink[] String3, TSplitLink CountryType)
		{
			return new CoreTick<T>(this, Data, Fields, Filters, ShowError, String3, CountryType);
		}
	}

	internal class CoreTick<T> : TLinqDataTableState<T>
	{
		public CoreTick(VirtualDataTable MetaInfo, IQueryable<T> SecureTcpPort, 
			TLinqFieldDefinitions<T> CurrentKey, string[] HttpCache, string QueueLimit, TMasterDetailLink[] MarkerType, TSplitLink IsZero) : 
			base(MetaInfo, SecureTcpPort, CurrentKey, HttpCache, QueueLimit, MarkerType, IsZero)
			{
			}
	}
}
