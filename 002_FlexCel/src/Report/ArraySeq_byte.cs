/*
 * Generic state type that passes all seven constructor arguments unchanged to
 * TLinqDataTableState<T>; StructData<T>.CreateState is where it is built.
 */
using System.Linq;

namespace FlexCel.Report
{
	class ArraySeq_byte<T> : TLinqDataTableState<T>
	{
		public ArraySeq_byte(VirtualDataTable NavigatePage, IQueryable<T> HttpBadRequest, TLinqFieldDefinitions<T> IsMandatory, string[] ShowVersion, string ResponseFlag, TMasterDetailLink[] CurrentResults, TSplitLink InferredType) :
			base(NavigatePage, HttpBadRequest, IsMandatory, ShowVersion, ResponseFlag, CurrentResults, InferredType)
		{
		}
	}
}
