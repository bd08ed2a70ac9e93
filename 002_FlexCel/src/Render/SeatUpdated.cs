#if (COMPACTFRAMEWORK)
using FlexCel.Core;

#endif

namespace FlexCel.Render
{
	internal enum SeatUpdated
	{
		RemovePrefix,
		VnodeState,
		SWithMeta,
		SpacesRegex

	}
}
