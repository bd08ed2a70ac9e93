/*
 * Four exclusive values numbered 0 to 3 in declaration order.
 */
namespace FlexCel.Pdf
{
	internal enum SkipAttribute
	{
		Lengths,
		NdProperty,
		IsSending,
		Transport
	}
}
