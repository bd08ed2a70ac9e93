/*
 * Four named constants with explicit, non-contiguous values; none equals 0.
 */
using FlexCel.Core;
namespace FlexCel.XlsAdapter
{
	internal enum SequencePoint
	{
		PreJitDeny = 5,
		SectTarget = 16,
		DataOffset = 32,
		RefreshButton = 64,
	}
}
