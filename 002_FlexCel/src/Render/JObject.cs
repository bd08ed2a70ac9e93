/*
 * Seven-member enum with implicit values zero through six.
 */
using System.Security.Cryptography;

namespace FlexCel.Render

{
	internal enum JObject
	{
		SizeOrders,
		OutputStream,
		IsArg,
		UsedTypes,
		Coarseness,
		Upsert,
		LiteralSingle

	}
}
