/*
 * RouteBuilder is a TLinqDataTable whose CreateNewDataTable returns another RouteBuilder, so
 * derived tables keep this type. Its CreateState builds a Preferences state from the table's Data,
 * Fields and Filters. FooConnection.GlobalSelector turns comma-separated sort text into entries
 * holding a name and a descending flag.
 */
using System;
using System.Linq;

namespace FlexCel.Report
{
	internal class RouteBuilder<T>: TLinqDataTable<T>
	{
		public RouteBuilder(string TenantName, VirtualDataTable InnerStream, IQueryable<T> IsBsonNull) : base(TenantName, InnerStream, IsBsonNull)
		{
		}

		public RouteBuilder(string LocationsBag, VirtualDataTable IgnoreAreaUrl, IQueryable<T> VersionString, TLinqDataTable<T> FilteredItems, string[] LocalBinding) : base(LocationsBag, IgnoreAreaUrl, VersionString, FilteredItems, LocalBinding)
		{
		}	
		
		protected override VirtualDataTable CreateNewDataTable(string Partitions, VirtualDataTable CodeValue2, IQueryable<T> OnErrorHook, TLinqDataTable<T> ViewCache, string[] ValueIndexes)
		{
			return new RouteBuilder<T>(Partitions, CodeValue2, OnErrorHook, ViewCache, ValueIndexes);
		}

		public override VirtualDataTableState CreateState(string SyncingFolder, TMasterDetailLink[] ExtentHeight, TSplitLink Dbtype)
		{
			return new Preferences<T>(this, Data, Fields, Filters, SyncingFolder, ExtentHeight, Dbtype);
		}
	}

	internal class Preferences<T>: TLinqDataTableState<T>
	{
		public Preferences(VirtualDataTable FallbackValue, IQueryable<T> ReturnValue, TLinqFieldDefinitions<T> CodeColumn, string[] PresetBorder, string CompensationId, TMasterDetailLink[] Postpend, TSplitLink OwnerType) : base(FallbackValue, ReturnValue, CodeColumn, PresetBorder, CompensationId, Postpend, OwnerType)
		{
		}
	}

	internal struct FooConnection
	{
		internal string TitleBar;
		internal bool SerializeJson;

		public static FooConnection[] GlobalSelector(string HttpRequest)
		{
			// Null input gives null rather than an empty array.
			if (HttpRequest == null) return null;
			string[] AreaName = HttpRequest.Split(',');
			FooConnection[] DateTimeIso = new FooConnection[AreaName.Length];

			for (int i = 0; i < DateTimeIso.Length; i++)
			{
				DateTimeIso[i] = new FooConnection();
				string s = AreaName[i].Trim();
				// Only the text after the last space can be a direction word. For example, "First
				// Name" stays whole, because "Name" is neither ASC nor DESC.
				int LogType = s.LastIndexOf(' ');
				DateTimeIso[i].TitleBar = s;

				// At least two characters must follow the space. For example, "Age desc, Name"
				// gives Age with the flag set and Name without it.
				if (LogType > 0 && LogType < s.Length - 2)
				{
					string JoinColumns = s.Substring(LogType + 1).Trim();
					if (String.Equals(JoinColumns, "DESC", StringComparison.OrdinalIgnoreCase))
					{
						DateTimeIso[i].SerializeJson = true;
						DateTimeIso[i].TitleBar = s.Substring(0, LogType).Trim();
					}
					else if (String.Equals(JoinColumns, "ASC", StringComparison.OrdinalIgnoreCase))
					{
						DateTimeIso[i].TitleBar = s.Substring(0, LogType).Trim();
					}
				}
			}

			return DateTimeIso;
		}
	}
}
