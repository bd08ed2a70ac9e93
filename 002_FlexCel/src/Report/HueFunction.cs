using FlexCel.Core;
using System.Linq;
using System.Linq.Expressions;

namespace FlexCel.Report
{
	/// <summary>
	/// A LINQ table state that adds nothing to TLinqDataTableState; it forwards every constructor
	/// argument unchanged.
	/// </summary>
	internal class HueFunction<T> : TLinqDataTableState<T>
	{

		public HueFunction(VirtualDataTable EncodeMessage, IQueryable<T> ElementName, TLinqFieldDefinitions<T> UniqueId, string[] Schema, string RequestedSeats, TMasterDetailLink[] ValueIndexes, TSplitLink MinVersion): 
			base(EncodeMessage, ElementName, UniqueId, Schema, RequestedSeats, ValueIndexes, MinVersion){}
	}
}
