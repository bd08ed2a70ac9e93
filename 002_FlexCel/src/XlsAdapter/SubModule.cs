using FlexCel.Core;

namespace FlexCel.XlsAdapter
{
	/// <summary>
	/// The AUTOFILTER record (158): the filter criteria of one column of a sheet's autofilter (the column
	/// within the filtered range, the join of its two conditions and the conditions themselves). The
	/// sheet keeps these records in its autofilter store (InputTypeModel.CommitterID) as they were read,
	/// and writes them back as they are.
	/// </summary>
	internal class SubModule : LinearBase
	{
		internal SubModule(int id, byte[] data, EnumClass continuation) : base(id, data, continuation)
		{
		}
	}
}
