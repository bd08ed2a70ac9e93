/*
 * LINQ-backed data table over IQueryable<T>: the derived tables it creates are again
 * StructData<T>, and its row states are ArraySeq_byte<T> objects built from this table's Data,
 * Fields and Filters plus the caller's arguments.
 */
using System.Linq;
using System.Linq.Expressions;
using FlexCel.Core;


namespace FlexCel.Report
{
	class StructData<T> : TLinqDataTable<T>
	{
		public StructData(string ShowLines, VirtualDataTable KeysAsRegexs, IQueryable<T> IfToken) :
		base(ShowLines, KeysAsRegexs, IfToken)
		{
		}

		public StructData(string ShowMinimized, VirtualDataTable RoutePattern, IQueryable<T> MacKey, TLinqDataTable<T> OutputCache, string[] FixedToken) :
			base(ShowMinimized, RoutePattern, MacKey, OutputCache, FixedToken)
		{
		}

		protected override VirtualDataTable CreateNewDataTable(string Calendarname, VirtualDataTable AddedItems, IQueryable<T> IsVirtualCall, TLinqDataTable<T> Recipient, string[] Artist)
		{
			// Forwards every argument unchanged, so the derived table keeps this concrete type.
			return new StructData<T>(Calendarname, AddedItems, IsVirtualCall, Recipient, Artist);
		}

		public override VirtualDataTableState CreateState(string UrlPrefix, TMasterDetailLink[] Valuefff, TSplitLink FillShape)
		{
			return new ArraySeq_byte<T>(this, Data, Fields, Filters, UrlPrefix, Valuefff, FillShape);
		}
	}
}
