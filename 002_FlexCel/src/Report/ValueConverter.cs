using FlexCel.Core;
using System.Linq;

namespace FlexCel.Report
{
	/// <summary>
	/// A virtual data table that gets its rows from a linq query result.
	/// Use System.Linq to construct the query.
	/// </summary>
	internal class ValueConverter<T>: TLinqDataTable<T> 
	{
		public ValueConverter(string Name, VirtualDataTable CreatedBy, IQueryable<T> Source)
			: base(Name, CreatedBy, Source)
		{
		}

		/// <summary>
		/// Used for derived tables that carry a parent and a filter.
		/// </summary>
		public ValueConverter(string Name, VirtualDataTable CreatedBy, IQueryable<T> Source, TLinqDataTable<T> Parent, string[] Filter)
            : base(Name, CreatedBy, Source, Parent, Filter)
		{
		}

		/// <summary>
		/// This method has to be overriden because the base class doesn't know how to create new fields of an unknow derived type. 
		/// If you create a derived class you have to write this method too.
		/// </summary>
		protected override VirtualDataTable CreateNewDataTable(string Name, VirtualDataTable CreatedBy, IQueryable<T> Source, TLinqDataTable<T> Parent, string[] Filter)
		{
			// Returns this class, so derived tables also create states of this class.
			return new ValueConverter<T>(Name, CreatedBy, Source, Parent, Filter);
		}

		public override VirtualDataTableState CreateState(string Sort, TMasterDetailLink[] MasterDetailLinks, TSplitLink SplitLink)
		{
			// The state gets the data, fields and filters kept by the base, plus this call's sort
			// and links.
			return new QSimReset<T>(this, Data, Fields, Filters, Sort, MasterDetailLinks, SplitLink);
		}
	}
}
