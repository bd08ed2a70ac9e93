/*
 * Four members: BoxedFalse is implicitly 0, and the rest are explicit, 1 to 3.
 */
using FlexCel.Report;

namespace FlexCel.Render
{
	internal enum FormatChunk
	{
		BoxedFalse,
		OnKey = 1,
		CurrentMember = 2,
		FieldMapped = 3,
	}
}
