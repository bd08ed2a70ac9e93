/*
 * Int enum of fixed codes; the values are neither contiguous nor in declaration order.
 */
namespace FlexCel.Pdf
{
	internal enum GeoJsonObject : int
	{
		SendingBytes = 8204,
		LineVar = 8205,
		ContextName = 6042,
		SparseKey = 6070,
		DummyNamespace = 6086,
		NeedsRelayout = 6081,
		TestField1 = 6098
	}
}
