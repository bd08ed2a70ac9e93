/*
 * Int bit masks: Filter2 spans the low 16 bits, and the other members are single bits above it.
 */
namespace FlexCel.Pdf
{
	internal enum IntersectNode : int
	{
		Filter2 = 0xffff,
		PQQPTermType = 0x1000000,
		Epochs = 0x2000000,
		DispatchFn = 0x4000000,
		DefaultHeight = 0x8000000,
		RenamedField = 0x10000000,
		LeasedValue = 0x20000000,
		LastPrimitive = 0x80000,
		SENTINEL = 0x40000,
		ServerError = 0x20000,
		MemberRole = 0x10000,
		/// <summary>
		/// Properties equals the OR of MemberRole, ServerError, SENTINEL and LastPrimitive.
		/// </summary>
		Properties = 0xf0000,
	}
}
